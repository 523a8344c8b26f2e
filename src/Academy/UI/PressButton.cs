/*
 * A button for a drag-scrolled list. A press runs the delegate and turns child centering off. A
 * drag stops the scroll view's spring and turns centering back on.
 */
using UnityEngine;
using Academy;

namespace Academy.UI
{
	public class PressButton : ButtonTemplate
	{
		//ドラッグスクロールとして使っているスクロールビュー
		[SerializeField]
		private	UIScrollView	scroll_view_;
		//ドラッグスクロール時にセンタリングするためのスクリプト
		[SerializeField]
		private	UICenterOnChild	center_child_;

		//タッチ時はセンタリングを止める
		public override void Press()
		{
			CallDelegate();
			center_child_.enabled = false;			
		}
		//ドラッグ時に指の位置に最も近いオブジェクトをセンタリングする
		public void OnDrag()
		{
			//ドラッグでのスクロールの跳ね返りを止める
			scroll_view_.DisableSpring();
			center_child_.enabled = true;			
		}
	}
}
