/*
 * Implements one endless numeric wheel: a fixed set of PullDownItem objects shows consecutive
 * values from a min..max list. Scrolling shifts the values instead of moving the items. Init
 * builds the value list and spawns the items, and Reset or SetUp writes values so slot 5 shows the
 * requested number. Update watches the scroll panel, and each time it moves a full cell it snaps
 * the panel back and rotates the values with wraparound. Open and Close drive PullDownAnimation
 * and toggle scrolling and item colliders. While open, Update closes the wheel after 1.5 s without
 * a touch, or right after a short touch.
 */
using Academy.UI;
using System.Collections.Generic;
using UnityEngine;

namespace Academy.Birthday {
	public class PullDownController : MonoBehaviour {
		/// <summary>
		/// Seconds the wheel may stay open without a touch before Update closes it.
		/// </summary>
		const float OPEN_TIME = 1.5f;

		[SerializeField]
		GameObject parent_;						// GameObjectの親

		[SerializeField]
		GameObject item_prefab_;				// PullDownItemのprefab

		/// <summary>
		/// Slot 5 is read and centred elsewhere, so this needs to be at least 6 for those accesses
		/// to succeed.
		/// </summary>
		[SerializeField]
		int item_max_ = 5;						// アイテムの作る数

		[SerializeField]
		UISprite back_ground_sprite_;			// 背景スプライト


		[SerializeField]
		UIGrid ui_grid_;						// グリッド

		[SerializeField]
		UICenterOnChild ui_center_on_child_;	// 一番近いオブジェクトにドラッグで自動移動

		[SerializeField]
		UIPanel ui_panel_;						// scrollClip

		[SerializeField]
		UIScrollView scroll_view_;				// スクロールビュー

		[SerializeField]
		bool is_roundness_ = true;				// 丸みを付けるかどうか

		[SerializeField]
		DecisionButton button_;					// 決定ボタン

		[SerializeField]
		PullDownAnimation pull_down_animatin_;	// プルダウンアニメション

		int max_index_;
		int min_index_;
		float open_timer_;		// プルダウンが開いている時間

		/// <summary>
		/// touch_count_ counts frames with a touch down, not separate touches; second_touch_timer_
		/// adds up time from the second such frame onward.
		/// </summary>
		float second_touch_timer_;
		int touch_count_;

		bool is_touching_;		// タッチしているかどうか
		bool is_touch_open_;	// 2回タッチしたか

		List<int> pull_down_data_list_ = new List<int>();		// プルダウンに入れるデータリスト
		List<PullDownItem> pull_down_item_list_ = new List<PullDownItem>();	// 生成したプルダウンアイテムのリスト

		/// <summary>
		/// Holds the value one below the one shown in the first item, since
		/// UpdatePullDownItem(index_) writes index_ + 1 into slot 0.
		/// </summary>
		int index_ = 1;			// 配列管理番号


		/// <summary>
		/// 決定ボタン
		/// </summary>
		public DecisionButton button {
			get {
				return button_;
			}
		}


		/// <summary>
		/// プルダウンの動きを管理するやつ
		/// </summary>
		public PullDownAnimation pull_down_animation {
			get {
				return pull_down_animatin_;
			}
		}


		/// <summary>
		/// プルダウンのリスト
		/// </summary>
		public List<int> pull_down_data_list {
			get {
				return pull_down_data_list_;
			}
		}


		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="in_max">プルダウンの最大値</param>
		/// <param name="in_min">プルダウンの最小値</param>
		/// <param name="in_start_index">最初に表示したい番号</param>
		public void Init( int in_max, int in_min, int in_start_index ) {
			max_index_ = in_max;
			min_index_ = in_min;
			index_ = in_start_index;

			// Values run from min to max inclusive; for example Init(12, 1, 0) yields 1..12.
			pull_down_data_list_.Clear();
			for( int i = min_index_; i <= max_index_; i++ ) {
				pull_down_data_list_.Add( i );
			}

			// Create appends item_max_ new items on every call and gives them no values; Reset or
			// SetUp writes the numbers.
			Create(in_start_index);
			ui_grid_.Reposition();
			ui_center_on_child_.CenterOn( pull_down_item_list_[5].transform );

			enabled = true;

			// The wheel starts closed, with no dragging or item hits until Open.
			ActivePullDownItemCollider( false );
			scroll_view_.enabled = false;
		}


		/// <summary>
		/// セットアップ
		/// </summary>
		/// <param name="in_star_index">最初の数字</param>
		public void SetUp( int in_star_index ) {
			// Starting five values back makes slot 5 show in_star_index.
			int data_num = in_star_index - 5;

			{

				// A start below the first value wraps from the end. With days 1..30 and start 1,
				// -4 becomes 30 - 4 = 26, so the slots read 26..30 and then 1. With months 1..12
				// and start 4, -1 becomes 11, giving 11, 12, 1, 2, 3, 4.
				if( data_num < pull_down_data_list_[0] ) {
					data_num = pull_down_data_list_[pull_down_data_list_.Count - 1] + data_num;


					index_ = data_num - 1;
					if( index_ == 0 ) {
						index_ = 1;
					}


				} else {
					// index_ is set one below the first slot's value to match UpdatePullDownItem,
					// and a result of 0 is raised to 1.
					index_ = data_num - 1;
					if( index_ == 0 ) {
						index_ = 1;
					}
				}
			}

			// Values past the last entry wrap to the first. Year example: list 1900 to the current
			// year with start 1985 gives 1980..1985 across slots 0..5.
			foreach( PullDownItem item in pull_down_item_list_ ) {
				if( data_num > pull_down_data_list_[pull_down_data_list_.Count - 1] ) {
					data_num = pull_down_data_list_[0];
				}
				item.SetPullDownItemData( data_num );

				data_num++;
			}
		}


		/// <summary>
		/// リセット
		/// </summary>
		/// <param name="in_max">プルダウンの最大値</param>
		/// <param name="in_min">プルダウンの最小値</param>
		/// <param name="in_start_index">開始時に表示したい配列番号</param>
		public void Reset( int in_max, int in_min, int in_start_index ) {


			// Unlike Init, this reuses the existing items, so it can be called again to change the
			// range, as CheckDaysInMonth does for the day wheel.
			max_index_ = in_max;
			min_index_ = in_min;
			pull_down_data_list_.Clear();
			for( int i = min_index_; i <= max_index_; i++ ) {
				pull_down_data_list_.Add( i );
			}

			SetUp( in_start_index );
			ui_grid_.Reposition();
			ui_center_on_child_.CenterOn( pull_down_item_list_[5].transform );
		}


		/// <summary>
		/// pulldownitemのcolliderをonにするか
		/// </summary>
		/// <param name="in_active"></param>
		void ActivePullDownItemCollider( bool in_active ) {
			// Scrolling and item hits are switched together, so a closed wheel cannot be dragged.
			scroll_view_.enabled = in_active;
			foreach( PullDownItem item in pull_down_item_list_ ) {
				item.box_collider.enabled = in_active;
			}
		}


		/// <summary>
		/// 開く
		/// </summary>
		public void Open() {
			// Scrolling and colliders come on at once, before the opening animation finishes.
			ui_grid_.Reposition();
			scroll_view_.enabled = true;
			pull_down_animatin_.Open();
			ActivePullDownItemCollider( true );
		}


		/// <summary>
		/// 閉じる
		/// </summary>
		public void Close() {
			// Slot 5 is centred both before and after the closing animation so it stays the
			// selection even after a partial drag. The touch counters go back to zero for the next
			// open.
			ui_center_on_child_.CenterOn( pull_down_item_list_[5].transform );
			pull_down_animatin_.Close( () => {
				ui_center_on_child_.CenterOn( pull_down_item_list_[5].transform );
			} );
			second_touch_timer_ = 0;
			touch_count_ = 0;
			ActivePullDownItemCollider( false );
		}


		/// <summary>
		/// すでに閉じている状況
		/// </summary>
		public void NowClose() {
			// Resets the background sprite to unit scale and applies the closed clip region
			// without any animation.
			back_ground_sprite_.transform.localScale = Vector3.one;
			second_touch_timer_ = 0;
			touch_count_ = 0;
			pull_down_animatin_.NowClose();
			ActivePullDownItemCollider( false );
		}


		/// <summary>
		/// PullDownItemを作る
		/// </summary>
		void Create( int in_start_index ) {
			for( int i = 0; i < item_max_; i++ ) {
				GameObject item_object = NGUITools.AddChild( parent_, item_prefab_ );

				PullDownItem item = item_object.GetComponent<PullDownItem>();
				item.pull_down_contrller = this;
				// Items are stacked 40 units apart going down, with slot 0 at the top.
				item.transform.localPosition = new Vector3( 0, -40 * i, 0 );

				pull_down_item_list_.Add( item );

				// Each name combines the owner's name and the slot index, so items of different
				// wheels can be told apart in the hierarchy.
				item_object.name = gameObject.name + "PullDownItem" + i;
			}
		}


		/// <summary>
		/// PullDownItemのデータを取得
		/// </summary>
		/// <param name="in_index"></param>
		public PullDownItem GetPullDownItemData( int in_index ) {
			// Returns null only when the list itself is null; an index beyond the created items
			// throws.
			if( pull_down_item_list_ == null ) {
				return null;
			}

			return pull_down_item_list_[in_index];
		}


		/// <summary>
		/// pulldownItemのcolliderのon offを設定する
		/// </summary>
		/// <param name="active">アクティブかどうか</param>
		public void PullDownItemCollider( bool active ) {
			// Unlike ActivePullDownItemCollider, this leaves the scroll view as it is.
			for( int i = 0; i < pull_down_item_list_.Count; i++ ) {
				pull_down_item_list_[i].box_collider.enabled = active;
			}
		}


		// Update is called once per frame
		void Update() {
			// The panel's offset shows how far it has been dragged since the last snap.
			float pos = ui_panel_.transform.localPosition.y;

			// On a full cell upward, the panel snaps back and every value advances by one, with
			// index_ past the last value wrapping to the first. Example with days 1..30: index_ 30
			// becomes 31, wraps to 1, and the slots then read 2, 3 and so on.
			if( pos >= ui_grid_.cellHeight ) {
				ResetScrollPosition();

				index_++;
				if( index_ > pull_down_data_list_[pull_down_data_list_.Count - 1] ) {
					index_ = pull_down_data_list_[0];
				}
				UpdatePullDownItem( index_ );

				// Any row shift counts as activity and restarts the idle timer.
				open_timer_ = 0;
			} else if( pos <= -ui_grid_.cellHeight ) {
				ResetScrollPosition();

				index_--;
				if( index_ < pull_down_data_list_[0] ) {
					index_ = pull_down_data_list_[pull_down_data_list_.Count - 1];
				}
				UpdatePullDownItem( index_ );

				open_timer_ = 0;
			}

			// Auto-close and tap handling run only while the wheel is open.
			if( !pull_down_animatin_.is_close ) {
				if( is_touching_ ) {
					open_timer_ = 0;
				} else {
					open_timer_ += Time.deltaTime;
					// After OPEN_TIME seconds without a touch, the wheel closes itself and
					// recentres slot 5 once the animation ends.
					if( open_timer_ >= OPEN_TIME ) {
						touch_count_ = 0;
						open_timer_ = 0;
						second_touch_timer_ = 0;
						ActivePullDownItemCollider( false );
						pull_down_animatin_.Close( () => {
							ui_center_on_child_.CenterOn( pull_down_item_list_[5].transform );
						} );
					}
				}


				// Only the first touch is inspected, and it counts as held in any phase except
				// Ended or Canceled.
				if( 0 < Input.touchCount ) {
					touch_count_++;
					if( touch_count_ >= 2 ) {
						second_touch_timer_ += Time.deltaTime;
					}

					Touch touch = Input.GetTouch( 0 );


					if( touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled ) {
						is_touching_ = true;
					} else {
						is_touching_ = false;
					}

				} else {
					// On release, a touch seen for at least two frames with at most 0.5 s after
					// its second frame sets open_timer_ to OPEN_TIME. The next frame then closes
					// the wheel; a longer hold only clears the timer.
					if( touch_count_ >= 2 ) {
						if( second_touch_timer_ <= 0.5f ) {
							is_touching_ = false;
							open_timer_ = OPEN_TIME;
							second_touch_timer_ = 0;
						} else {
							second_touch_timer_ = 0;
						}
						touch_count_ = 0;
					}
				}
			}
		}


		/// <summary>
		/// 位置をリセットする
		/// </summary>
		void ResetScrollPosition() {
			// Position and clip offset both return to zero, so the next drag is measured from the
			// original origin.
			ui_panel_.transform.localPosition = Vector3.zero;
			ui_panel_.clipOffset = Vector2.zero;
		}


		/// <summary>
		/// PullDownItemを更新
		/// </summary>
		/// <param name="in_index">インデックス</param>
		void UpdatePullDownItem( int in_index ) {
			// Slot 0 gets in_index + 1 and each later slot one more, wrapping past the last value
			// to the first. For example, 27 on days 1..30 yields 28, 29, 30, 1, 2, 3.
			int data_num = in_index + 1;

			foreach( PullDownItem pull_down_item in pull_down_item_list_ ) {
				if( data_num > pull_down_data_list_[pull_down_data_list_.Count - 1] ) {
					data_num = pull_down_data_list_[0];
				}
				pull_down_item.SetPullDownItemData( data_num );

				data_num++;
			}
		}
		

		void OnDestroy() {
			// Clears the button's delegate so the button no longer calls into this destroyed
			// controller.
			button_.SetDelegate( null );
			button_ = null;
		}
	}
}
