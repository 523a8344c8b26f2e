using UnityEngine;
using UnityEngine.Events;

namespace Academy.Common
{
	public class CustomUIScrollView : UIScrollView
	{
		public UnityEvent scroll_bar_value_update_;

		/// <summary>
		/// Update the scroll bars, if any.
		/// </summary>
		public override void UpdateScrollbars(bool recalculateBounds)
		{
			// Replaces NGUI's own scrollbar update. Listeners do the update and recalculateBounds
			// is ignored.
			if (scroll_bar_value_update_ != null)
			{
				scroll_bar_value_update_.Invoke();
			}
		}

		/// <summary>
		/// Scroll bar value that in edit on inspector
		/// </summary>
		public void OnScrollBar()
		{

		}
	}
}
