using System.Collections.Generic;
using UnityEngine;
using Academy.UI;

namespace Academy.UICommon
{
	/// <summary>
	/// Builds its NGUI panel, scroll view, grid and centering components at runtime, so Initialize
	/// must run before any setter here.
	/// </summary>
	public class UIScrollManager : MonoBehaviour
	{
		private UIPanel ui_panel_;
		private UIScrollView ui_scrolle_view_;
		private UIGrid ui_grid_;
		private UICenterOnChild center_child_;

		public UIPanel ui_panel{ get{ return ui_panel_; } }
		public UIScrollView ui_scrolle_view{ get{ return ui_scrolle_view_; } }
		public UIGrid ui_grid{ get{ return ui_grid_; } }
		public UICenterOnChild ui_center{ get{ return center_child_; } }

		public virtual void Initialize()
		{
			// AddComponent is called unconditionally, so a second Initialize on the same object
			// adds duplicate components.
			ui_panel_ = this.gameObject.AddComponent<UIPanel>();
			ui_scrolle_view_ = this.gameObject.AddComponent<UIScrollView>();
			ui_grid_ = this.gameObject.AddComponent<UIGrid>();
			center_child_ = this.gameObject.AddComponent<UICenterOnChild>();
		} // method

		/// <summary>
		/// データ破棄.
		/// </summary>
		public virtual void Finalized()
		{
			// The centering component is not cleared here, and none of the added components are
			// removed from the object.
			ui_grid_ = null;
			ui_scrolle_view_ = null;
			ui_panel_ = null;
		} // method

		/// <summary>
		/// SetGridArrangement
		/// </summary>
		public void SetGridArrangement( UIGrid.Arrangement in_arrangement )
		{
			ui_grid_.arrangement = in_arrangement;
		} // method

		/// <summary>
		/// SetScrollViewMovement
		/// </summary>
		public void SetScrollViewMovement( UIScrollView.Movement in_movement )
		{
			/* UIScrollView */
			ui_scrolle_view_.movement = in_movement;
		} // method

		/// <summary>
		/// ResetPosition
		/// </summary>
		public void ResetPosition()
		{
			ui_scrolle_view_.ResetPosition();
		} // method

		/// <summary>
		/// SetHorizontalScrollBar
		/// </summary>
		public void SetHorizontalScrollBar( UIProgressBar in_scroll_bar )
		{
			ui_scrolle_view_.horizontalScrollBar = in_scroll_bar;
		} // method

		/// <summary>
		/// SetVerticalScrollBar
		/// </summary>
		public void SetVerticalScrollBar( UIProgressBar in_scroll_bar )
		{
			ui_scrolle_view_.verticalScrollBar = in_scroll_bar;
			this.SwitchScrollBar();
		} // method

		/// <summary>
		/// 右端に表示するスクロールバー.
		/// </summary>
		public void SetVerticalScrollBar( UIProgressBar in_scroll_bar, float in_scroll_bar_width_size )
		{
			// Places the bar at the panel's right edge: for a clip region with x 0 and width 400
			// and a bar width of 20, local x is 0 + 400/2 - 20 = 180.
			in_scroll_bar.transform.localPosition
				= new Vector3(
						ui_panel_.finalClipRegion.x + ( ui_panel_.finalClipRegion.z / 2.0f ) - in_scroll_bar_width_size,
						ui_panel_.finalClipRegion.y,
						0.0f
					);
			// Linking happens after positioning so the bar is already in place when the scroll
			// view starts driving it.
			ui_scrolle_view_.verticalScrollBar = in_scroll_bar;

			this.SwitchScrollBar();
		} // method

		/// <summary>
		/// スクロールバーの監視を追加.
		/// </summary>
		public void SetupScrollBar()
		{
			if ( ui_scrolle_view_ == null
			 || ui_scrolle_view_.verticalScrollBar == null )
			{
				return;
			} // if

			// Only one ScrollBarSetup is ever added, however often this is called.
			ScrollBarSetup scroll_bar_setup = this.gameObject.GetComponent<ScrollBarSetup>();
			if ( scroll_bar_setup != null )
			{
				return;
			} // if

			this.gameObject.AddComponent<ScrollBarSetup>();
		} // method

		/// <summary>
		/// スクロールバーの設定.
		/// UIScrollViewとScrollBarの連結.
		/// </summary>
		private void SwitchScrollBar()
		{
			if ( ui_scrolle_view_ == null
			 || ui_scrolle_view_.verticalScrollBar == null )
			{
				return;
			} // if

			// Re-points an existing onChange delegate from a prefab's scroll view to this one
			// instead of adding a new delegate.
			List<EventDelegate> on_change_list = ui_scrolle_view_.verticalScrollBar.onChange;
			if ( on_change_list == null
			 || on_change_list.Count <= 0 )
			{
				return;
			} // if

			foreach ( EventDelegate store_event_change in on_change_list )
			{
				// Assumes every delegate has a non-null target; a null target throws here.
				UIScrollView setup_scroll_view = store_event_change.target.GetComponent<UIScrollView>();
				if ( setup_scroll_view == null )
				{
					continue;
				} // if

				store_event_change.target = ui_scrolle_view_;
				// Only the first delegate aimed at a scroll view is retargeted.
				break;
			} // for
		} // method
	} // class
} // namespace
