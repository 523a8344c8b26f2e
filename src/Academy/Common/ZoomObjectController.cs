using UnityEngine;
using Academy.UI;
using Academy.CharacterDetail;

namespace Academy.Common
{
	public class ZoomObjectController : CharacterDetailBase
	{
		#region Serialize

		// UIPanel (Drag用.)
		[SerializeField] private UIPanel ui_panel_;

		// UIScrollView (Drag用.)
		[SerializeField] private UIScrollView ui_scroll_view_;

		// UITexture (イメージとしての表示)
		[SerializeField] private UITexture ui_texture_;

		// BoxCollider.
		[SerializeField] private BoxCollider box_collider_;

		// DragScrollView(アバター移動用).
		[SerializeField] private UIDragScrollView ui_drag_scroll_view_;

		// 決定ボタン.
		[SerializeField] private DecisionButton decision_button_;
		#endregion Serialize

		/// <summary>
		/// UIPanel
		/// </summary>
		public UIPanel ui_panel{ get{ return ui_panel_; } }

		/// <summary>
		/// UIScrollView
		/// </summary>
		public UIScrollView ui_scroll_view{ get{ return ui_scroll_view_; } }

		/// <summary>
		/// UITexture
		/// </summary>
		public UITexture ui_texture{ get{ return ui_texture_; } }

		/// <summary>
		/// BoxCollider
		/// </summary>
		public BoxCollider box_collider{ get{ return box_collider_; } }

		/// <summary>
		/// UIDragScrollView
		/// </summary>
		public UIDragScrollView ui_drag_scroll_view{ get{ return ui_drag_scroll_view_; } }

		/// <summary>
		/// DecisionButton
		/// </summary>
		public DecisionButton decision_button{ get{ return decision_button_; } }

		/// <summary>
		/// Resets the position and scale so a reused object starts at its parent's origin.
		/// </summary>
		public override void Initialize()
		{
			this.transform.localPosition = Vector3.zero;
			this.transform.localScale = Vector3.one;
		} // method

		public override void Release()
		{
		} // method

		/// <summary>
		/// 表示位置を初期化する.
		/// </summary>
		public void RestPosition()
		{
			/* UIPanel */
			ui_panel_.clipOffset = Vector2.zero;

			/* UIScrollView */
			ui_scroll_view_.SetDragAmount( 0.0f, 0.0f, false );
			// Goes through the property, so a missing drag view throws here; it may point at a
			// different scroll view than ui_scroll_view_.
			ui_drag_scroll_view.scrollView.SetDragAmount( 0.0f, 0.0f, false );
			// Clip offset, drag amounts and the transform are all reset together so the view and
			// the content stay aligned.
			this.transform.localPosition = Vector3.zero;
		} // method

		/// <summary>
		/// アバターのサイズを基本の大きさに戻す.
		/// </summary>
		public void ReSetZoomAvaterSize()
		{
			// The default zoom is 1.3 in each axis, not 1.
			ui_texture_.transform.localScale = new Vector3( 1.3f, 1.3f, 1.3f );
		} // method

		/// <summary>
		/// 破棄時.
		/// </summary>
		private void OnDestroy()
		{
			if ( ui_texture_ != null )
			{
				// The texture is dropped and button delegates are cleared so nothing keeps them
				// alive after destroy.
				ui_texture_.mainTexture = null;
			} // if

			if ( decision_button_ != null )
			{
				decision_button_.DelegateClear();
				decision_button_ = null;
			} // if

			if ( ui_drag_scroll_view_ != null )
			{
				ui_drag_scroll_view_ = null;
			} // if
		} // method
	} // class
} // namespace
