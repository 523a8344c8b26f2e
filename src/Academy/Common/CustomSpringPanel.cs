/*
 * Extends SpringPanel to pull the panel back when the slider's value reaches or passes either end.
 * When the first touch ends or is cancelled, or when nothing touches the screen, a value of 1 or
 * more targets y = scroll_max and a value of 0 or less targets scroll_min_, and the panel advances
 * toward that target each frame. During a drag past either end, the scroll view's iOS drag
 * emulation is switched on, and in the other cases it is switched off.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Academy.Common
{
	public class CustomSpringPanel : SpringPanel
	{
		[SerializeField]
		private UISlider scroll_bar_;
		[SerializeField]
		private CustomUIScrollView scroll_view_;
		[SerializeField]
		private Vector3 scroll_min_ = Vector3.zero;

		public float scroll_max { get; set; }

		private void Update()
		{
			float scroll_y = scroll_bar_.value;

			// 触られているかどうか
			if(Input.touchCount > 0)
			{
				// Only the first touch is read. Further touches do not affect the spring.
				Touch touch = Input.GetTouch(0);

				// ドラッグしていない場合
				if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					if(scroll_view_ != null)
					{
						scroll_view_.iOSDragEmulation = false;
					}

					//スクロールの上下限を超えていた場合
					if(scroll_y >= 1.0f)
					{
						target	= new Vector3(0.0f, scroll_max, 0.0f);
						AdvanceTowardsPosition();
					}
					else if(scroll_y <= 0.0f)
					{
						target	= scroll_min_;
						AdvanceTowardsPosition();
					}
				}
				//ドラッグしていた場合
				else
				{
					//スクロールの上下限を超えていた場合
					if(scroll_y >= 1.0f || scroll_y <= 0.0f)
					{
						if(scroll_view_ != null)
						{
							scroll_view_.iOSDragEmulation = true;
						}
					}
				}
			}
			//触られていない場合
			else
			{
				if(scroll_view_ != null)
				{
					scroll_view_.iOSDragEmulation = false;
				}

				//スクロールの上下限を超えていた場合
				if(scroll_y >= 1.0f)
				{
					target	= new Vector3(0.0f, scroll_max, 0.0f);
					AdvanceTowardsPosition();
				}
				else if(scroll_y <= 0.0f)
				{
					target	= scroll_min_;
					AdvanceTowardsPosition();
				}
			}
		}
	}
}
