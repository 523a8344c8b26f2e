/*
 * Tracks which grid child is centred in a scroll list by comparing this transform's current
 * position against the start position each frame. Start measures the cell width from the first
 * child's BoxCollider plus space_, sets up the clip panel and fixes the scroll and grid direction.
 * Update then calls the horizontal or vertical tracker, which moves canter_object_id_ up or down
 * one step at a time and shifts the panel's clip offset by one cell to match.
 */
using UnityEngine;

namespace Academy.UI
{
	public class ScrollController : MonoBehaviour
	{
		/*============================
		データ
		============================*/
		[SerializeField]
		private UIPanel		ui_panel_;			//ScrollPanelのアタッチ先
		[SerializeField]
		private UIScrollView	ui_scroll_view_;	//ScrollPanelのアタッチ先
		[SerializeField]
		private UIGrid			ui_grid_;			//このスクロールバーの動かし方
		/// <summary>
		/// Increasing canter_object_id_ stops at childCount - beginning_ - 1.
		/// </summary>
		[SerializeField]
		private int				beginning_;			//移動開始時の前のデータベース番号の場所までスティックを切り替えないようにする処理の数
		/// <summary>
		/// Decreasing canter_object_id_ stops once it reaches this value.
		/// </summary>
		[SerializeField]
		private int				termination_;		//要素最後尾から中央までの移動に使う最後尾の数
		[SerializeField]
		private int				space_;				//子要素の間の横幅
		[SerializeField]
		private float			switch_distance_ = 100.0f; //要素の中央からどのくらい動いたら動かしてるselect_numberが変動するか
		[SerializeField]			
		private	Direction		direction_;			//横移動か縦移動か
		private	int				canter_object_id_;
		private	Vector3			base_position_ = new Vector3();
		private	Vector2			ui_panel_offset_ = new Vector2();
		private Vector2			ui_panel_center_ = new Vector2();
		private Vector2			ui_panel_size_ = new Vector2();
		/// <summary>
		/// Set after each step and cleared only when the offset comes back near a cell centre, or
		/// near the next one. This stops one drag from stepping more than once.
		/// </summary>
		private	bool			change_flag_;

		//中央にある要素の番号
		public	int				canter_object_id
		{
			get
			{
				return canter_object_id_;
			}
		}
		
		//スクロールパネルの位置、大きさの確定と設定
		public	void SetPamelRange()
		{
			ui_panel_.clipOffset	= ui_panel_offset_;
			ui_panel_.SetRect(ui_panel_center_.x, ui_panel_center_.y, ui_panel_size_.x, ui_panel_size_.y);
		}

		/*==================
			スクロールバーが動いた時に中央になる要素の番号切り替え用の関数
			横スクロール専用
		==================*/
		private void ChangeCenterObjectLeft()
			{
				// The offset is measured from the centre of the current cell. Example with
				// cellWidth 220 and switch_distance_ 100: at id 0, a move of -110 steps to id 1.
				// That leaves the offset at 110, which lies outside both reset bands, so the flag
				// blocks any stepping back. At -220 the offset is 0, and the flag clears.
				float differ_x = transform.localPosition.x - base_position_.x + canter_object_id_ * ui_grid_.cellWidth;
				if( ( differ_x > -switch_distance_ && differ_x < switch_distance_  ) ||
					( differ_x <= -ui_grid_.cellWidth + switch_distance_ || differ_x >= ui_grid_.cellWidth - switch_distance_) )
				{
					change_flag_ = false;
				}
				else if(change_flag_ == true)
				{
					return;
				}
					
				//距離がいかにあったら番号が足して現在のスクロールバーの位置から引いて数を割り出す
				//中央よりも横のものに近くなると番号が増える
				if( differ_x <= -switch_distance_ && canter_object_id_ < transform.childCount - beginning_ - 1)
				{
					//スクロールバーの大きさ自体も次の要素があらわれるまで足す
					ui_panel_offset_.x = ui_panel_.clipOffset.x - ui_grid_.cellWidth;
					SetPamelRange();
					//要素の番号を一つたす
					canter_object_id_++;
					//切り替えフラグON
					change_flag_ = true;
				}
				//反対側に動いたら番号が減る
				else if( differ_x >= switch_distance_  && canter_object_id_ > termination_)
				{
					//スクロールバーの大きさ自体も前の要素があらわれるまで戻す
					ui_panel_offset_.x = ui_panel_.clipOffset.x + ui_grid_.cellWidth;
					SetPamelRange();
					//要素の番号を一つ引く
					canter_object_id_--;
					//切り替えフラグON
					change_flag_ = true;
				}
			}


		/*==================
			スクロールバーが動いた時に中央になる要素の番号切り替え用の関数
			縦スクロール専用
		==================*/
		private void ChangeCenterObjectTop()
		{
			float differ_y = transform.localPosition.y - base_position_.y + canter_object_id_ * ui_grid_.cellHeight;
			// Same as the horizontal tracker, but measured along y using cellHeight.
			if( ( differ_y > -switch_distance_ && differ_y < switch_distance_  ) ||
				( differ_y <= -ui_grid_.cellHeight + switch_distance_ || differ_y >= ui_grid_.cellHeight - switch_distance_) )
			{
				change_flag_ = false;
			}
			else if(change_flag_ == true)
			{
				return;
			}

			//距離がいかにあったら番号が足して現在のスクロールバーの位置から引いて数を割り出す
			//中央よりも上のものに近くなると番号が増える
			if( differ_y <= -switch_distance_ && canter_object_id_ < transform.childCount - beginning_ - 1)
			{
				//スクロールバーの大きさ自体も次の要素があらわれるまで足す
				ui_panel_offset_.y = ui_panel_.clipOffset.y - ui_grid_.cellHeight;
				SetPamelRange();
				//要素の番号を一つたす
				canter_object_id_++;
				change_flag_ = true;
			}
			//反対側に動いたら番号が減る
			else if( differ_y >= switch_distance_ && canter_object_id_ > termination_ )
			{
				//スクロールバーの大きさ自体も前の要素があらわれるまで戻す
				ui_panel_offset_.y = ui_panel_.clipOffset.y + ui_grid_.cellHeight;
				SetPamelRange();
				//要素の番号を一つ引く
				canter_object_id_--;
				change_flag_ = true;
			}
		}
		
		//上位要素からグリッドのスクロールのバーの出し方とスクロールのさせ方を取ってくる
		private void SetDirection()
		{
			switch( direction_ )
			{
				case Direction.Horizontal:
					ui_scroll_view_.movement = UIScrollView.Movement.Horizontal;
					ui_grid_.arrangement = UIGrid.Arrangement.Horizontal;
					break;
				case Direction.Vertical:
					ui_scroll_view_.movement = UIScrollView.Movement.Vertical;
					ui_grid_.arrangement = UIGrid.Arrangement.Vertical;
					break;
			}
			// Direction is fixed once here, not set every frame.
			ui_grid_.enabled = true;
		}
		
		private void Start()
		{
			//このスクロールが移動時に動く初期のポジションを取得
			base_position_ = transform.localPosition;
			// The cell width comes from the first child's BoxCollider. Without one it is 0, and
			// only space_ separates the cells.
			float cell = 0f;
			if(transform.GetChild(0).GetComponent<BoxCollider>() != null)
			{
				cell = transform.GetChild(0).GetComponent<BoxCollider>().size.x;
			}

			ui_grid_.cellWidth = cell + space_;
			//スクロールパネルの表示される領域の中央座標を確定
			ui_panel_center_.x = ( ui_grid_.cellWidth * transform.childCount - ui_grid_.cellWidth ) / 2;
			//スクロールパネルの表示される領域の大きさが要素の大きさに空間の大きさを足したもの掛ける数下中央表示に使わない数　要素ひとつの大きさを足したもの
			ui_panel_size_.x = ui_grid_.cellWidth * (transform.childCount - 1) + cell;
			
			//スクロールパネルの設定をここで固定
			SetPamelRange();
			
			//スクロールバーのスクロールの仕方とスクロールバーの出し方の確定 直たび行うと計算のしすぎで重いので
			//平行、垂直のスクロールに固定
			SetDirection();
		}

		private void Update()
		{
			//direction_が Horizontal なら ChangeCenterObjectLeft
			//direction_が Vertical なら ChangeCenterObjectTop
			switch( direction_ )
			{
				case Direction.Horizontal:
					ChangeCenterObjectLeft();
					break;
				case Direction.Vertical:
					ChangeCenterObjectTop();
					break;
			}
		}

		enum Direction
		{
			Horizontal,//横スクロールするバー
			Vertical		//縦スクロールするバー
		}
	}
}
