/*
 * Wraps an ArcanaListView and also owns the scroll bar and two panels. Building the list shows the
 * scroll bar and despawning hides it. Depth goes to both panels, and the clip size goes to the
 * view and the bar.
 */
using UnityEngine;
using Academy.Common;
using Academy.UI;

namespace Academy.ArcanaBook
{
	/// <summary>
	/// 大アルカナリスト処理
	/// </summary>
	public class ArcanaList : MonoBehaviour
	{
		[SerializeField]
		private ArcanaListView	arcana_list_view_;
		[SerializeField]
		private UISprite			scroll_bar_sprite_;
		[SerializeField]
		private GameObject		scroll_bar_object_;
		[SerializeField]
		private UIPanel				ui_panel_;
		[SerializeField]
		private UIPanel				arcana_ui_panel_;

		public ArcanaList(){}

		public void UiPanelDepthSet(int depth){
			ui_panel_.depth	= depth;
			arcana_ui_panel_.depth = depth;
		}
		public void DespownArcanaList(){
			scroll_bar_object_.SetActive( false );
		}
		public void ArcanaButtonSetDelegate( int id, ButtonTemplate.DelegateFlag mathod){
			arcana_list_view_.ArcanaButtonSetDelegate( id, mathod );
		}
		public int GetArcanaListCount()
		{
			return arcana_list_view_.GetArcanaListCount();
		}
		public void ArcanaListView( bool num_create ){
			arcana_list_view_.CreateArcanaList( num_create );
			scroll_bar_object_.SetActive( true );
		}

		public void ScrollClipSet( Vector2 clip_size )
		{
			arcana_list_view_.ScrollHeightSet( clip_size );
			// The bar sprite takes the clip height, truncated to int, so it matches the scrollable
			// area.
			scroll_bar_sprite_.height = (int)clip_size.y;
		}
		
	}
}
