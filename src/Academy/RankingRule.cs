/*
 * Shows a message window with a title sprite and text, slid in and out by a MoveCurveAnimation.
 * Preparation loads the ranking rule text from the text table. StartMessageWindow can then replace
 * the title and text before playing the show animation, and EndMessageWindow plays the hide
 * animation; each passes its callback on to the animation.
 */
using UnityEngine;

namespace Academy
{
	namespace ClassRoom
	{
		public class RankingRule
		: ClassRoomObjectBase
		{
			#region SerializeField

			[SerializeField]
			private Common.MoveCurveAnimation move_animation_ = null;

			[SerializeField]
			private UILabel rule_text_label_ = null;

			[SerializeField]
			private Academy.UI.DecisionButton ok_button_ = null;

			[SerializeField]
			private Common.SetBinderTexture binder_texture_ = null;

			[SerializeField]
			private UISprite title_sprite_ = null;

			#endregion // SerializeField

			#region property
			//==========================================================================
			// プロパティ.

			/// <summary>
			/// 移動オブジェクト
			/// </summary>
			/// <returns>移動オブジェクト.</returns>
			public Common.MoveCurveAnimation move_animation
			{
				get { return move_animation_; }
			}
			/// <summary>
			/// OKボタン
			/// </summary>
			/// <returns>OKボタン.</returns>
			public Academy.UI.DecisionButton ok_button
			{
				get { return ok_button_; }
			}
			/// <summary>
			/// テクスチャバインダー
			/// </summary>
			/// <returns>テクスチャバインダー.</returns>
			public Common.SetBinderTexture binder_texture
			{
				get { return binder_texture_; }
			}

			#endregion // property

			#region Method

			/// <summary>
			/// 準備処理.
			/// </summary>
			/// <param name="in_controller">ClassRoom制御を行う.</param>
			public override void Preparation(ClassRoomController in_controller)
			{
				// 基底 準備処理.
				base.Preparation(in_controller);

				// インスペクタで設定したテキストの反映.
				rule_text_label_.text = GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_RANKING_RULE").text; ;
			}

			public override void Close()
			{
				base.Close();
			}

			/// <summary>
			/// Left empty and without a base call, so hide requests leave this window untouched; it
			/// is closed through EndMessageWindow instead.
			/// </summary>
			public override void Hide(HideStates hide_status)
			{
			}

			public void StartMessageWindow(string in_title_sprite_name, string in_message, System.Action in_end)
			{
				title_sprite_.spriteName = in_title_sprite_name;
				rule_text_label_.text = in_message;
				move_animation_.StartAnimation((int)Academy.Common.MoveCurveAnimation.DisplayMode.show, in_end);
			}

			public void EndMessageWindow(System.Action in_end)
			{
				move_animation_.StartAnimation((int)Academy.Common.MoveCurveAnimation.DisplayMode.hide, in_end);
			}

			/// <summary>
			/// Clears the OK button's delegates before dropping the reference to it; the other
			/// references are simply set to null.
			/// </summary>
			private void OnDestroy()
			{
				move_animation_ = null;
				rule_text_label_ = null;
				binder_texture_ = null;
				if(ok_button_ != null)
				{
					ok_button_.DelegateClear();
					ok_button_ = null;
				}
			}
			
			#endregion // Method
		}
	}
}
