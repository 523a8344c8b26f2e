/*
 * Shows a one-button popup with three text lines at a given panel depth and reports its closing
 * through an optional callback. The back key presses OK while it is open.
 */
using UnityEngine;
using Academy.UI;
using Academy.Common;

namespace Academy.MyRoom
{
	public class MyRoomDegreePopup : MonoBehaviour {
		/// <summary>ポップアップオブジェクト</summary>
		[SerializeField]
		private GameObject pop_obj_;
		[SerializeField]
		private UIPanel panel_;
		[SerializeField]
		private UILabel description_label_;
		[SerializeField]
		private UILabel degree_label_;
		[SerializeField]
		private UILabel bottom_label_;
		[SerializeField]
		private ButtonTemplate ok_button_;
		[SerializeField]
		private AndroidBackKey android_back_key_;

		private bool is_active_;
		private ButtonTemplate.DelegateFlag end_delegate_;

		/// <summary>
		/// Pointing the back key at OK means either route runs Close. A new end_delegate replaces
		/// any earlier one, and depth sets the panel's drawing order.
		/// </summary>
		public void DegreePopupActive(int depth, string description_text, string degree_text, string bottom_text, ButtonTemplate.DelegateFlag end_delegate = null) {
			android_back_key_.SetSendMessageObject(ok_button_.gameObject, "OnClick");
			pop_obj_.SetActive(true);
			ok_button_.SetDelegate(Close);
			panel_.depth = depth;
			description_label_.text = description_text;
			degree_label_.text = degree_text;
			bottom_label_.text = bottom_text;
			end_delegate_ = end_delegate;
			is_active_ = true;
		}

		public bool PopupIsActive() {
			return is_active_;
		}

		/// <summary>
		/// The incoming flag is ignored, and the callback always receives 0.
		/// </summary>
		private void Close(int flag) {
			android_back_key_.SetSendMessageObject(null, "OnClick");
			pop_obj_.SetActive(false);
			ok_button_.DelegateClear();
			is_active_ = false;
			// end_delegate_ is cleared before the call, so a popup opened from the callback keeps
			// the callback passed to it.
			ButtonTemplate.DelegateFlag end_delegate = end_delegate_;
			end_delegate_ = null;
			if(end_delegate != null) {
				end_delegate(0);
			}
		}
	}
}
