/*
 * Shows a modal yes/no or yes-only popup over a black backdrop and disables colliders while the
 * popup is open. Whichever button is pressed removes the backdrop, runs its stored callback, and
 * then clears both callbacks, so delegates must be set again before the next Open. Colliders come
 * back only through ResetCollider.
 */
using UnityEngine;
using Academy;
using Academy.UI;
using Academy.Popup;

namespace Academy.Story
{
	public class DialogObject : MonoBehaviour
	{
		public delegate void DialogCallback();

		public enum DialogType
		{
			kDialogTypeYesAndNo = 0,
			kDialogTypeYesOnly,
		}

		[SerializeField]
		StoryColliderEnabled collider_enabled_;

		bool active_event_popup = false;
		public bool is_open { get { return active_event_popup; } }

		DialogCallback callback_yes_;
		DialogCallback callback_no_;

		public void SetDelegateYesButton( DialogCallback callback ) { callback_yes_ = callback; }
		public void SetDelegateNoButton( DialogCallback callback ) { callback_no_ = callback; }

		public void Open( string text, DialogType dialog_type )
		{
			active_event_popup = true;
			bool enabled_yes_button = false;
			bool enabled_no_button = false;
			switch( dialog_type ) {
			case DialogType.kDialogTypeYesAndNo:
				enabled_yes_button = true;
				enabled_no_button = true;
				break;

			case DialogType.kDialogTypeYesOnly:
				enabled_yes_button = true;
				break;
			}
			// Saves the collider state and disables it. ResetCollider restores it through Load.
			collider_enabled_.Save( false );
			GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack, 0, 209, 0.70f, 0 );

			GameSystem.popup_manager.SetPopup( (int)Academy.Popup.PopupManager.PopupID.Default, new Vector2( 600, 350 ), enabled_yes_button, enabled_no_button, text
												, new ButtonTemplate.DelegateFlag( OnOk )
												, new ButtonTemplate.DelegateFlag( OnCancel ), null, !enabled_no_button, 400 );
		}

		/// <summary>
		/// The callbacks are cleared after the chosen one returns, and is_open turns false at that
		/// point.
		/// </summary>
		void OnOk( int f )
		{
			GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
			if( callback_yes_ != null )
				callback_yes_();
			active_event_popup = false;
			callback_yes_ = null;
			callback_no_ = null;
		}
		void OnCancel( int f )
		{
			GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
			if( callback_no_ != null )
				callback_no_();
			active_event_popup = false;
			callback_yes_ = null;
			callback_no_ = null;
		}

		public void ResetCollider()
		{
			//	ボタンタッチ中にpopupボタン
			//	ニックネーム入力（入力やめる（no））
			//	→その後にタッチできない。その修正。
			collider_enabled_.Load();
		}

		void OnDestroy()
		{
			collider_enabled_ = null;
			callback_yes_ = null;
			callback_no_ = null;
		}
	}
}
