/*
 * Shows a row of page indicator icons with left and right arrows for a paged view. Initialize
 * spawns icons from the scene pool up to the page count, lets the grid arrange them, caches the
 * arrow sprites and starts a back-and-forth tween on each arrow. It must run before SetPageNum,
 * IconSpriteSet or SetArrowViewActive, which use those cached sprites. SetPageNum marks one icon
 * as current and, while arrow_active_ is set, shows or hides each arrow with its collider, and
 * ResetPageCount returns the icons so Initialize can build the row again.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.UI;

namespace Academy.Common
{
    public class PageNumList : MonoBehaviour
    {
		/// <summary>
		/// Distance each arrow swings in its tween.
		/// </summary>
		[SerializeField]
		private float													arrow_move_pos_															= 8.0f;
        /// <summary>
        /// ページアイコン。
        /// </summary>
        [SerializeField]
        private Transform                                               icon_obj_;
        /// <summary>
        /// Filled in step with icon_obj_list_, so index n is the icon for page n.
        /// </summary>
        [SerializeField]
        private List<UISprite>                                          icon_sprite_;
        /// <summary>
        /// 左矢印。
        /// </summary>
        [SerializeField]
        private GameObject                                              left_arrow_;
        /// <summary>
        /// 右矢印。
        /// </summary>
        [SerializeField]
        private GameObject                                              right_arrow_;
        [SerializeField]
        private Transform                                               icon_parent_;
        [SerializeField]
        private ButtonTemplate                                          left_arrow_button_;
        [SerializeField]
        private ButtonTemplate                                          right_arrow_button_;
        [SerializeField]
        private BoxCollider                                             left_collider_;
        [SerializeField]
        private BoxCollider                                             right_collider_;
        [SerializeField]
        private UIGrid                                                  grid_;
        [SerializeField]
        private AnimationCurve arrow_curve_;

        private List<Transform>                                         icon_obj_list_                                          = new List<Transform>();
        private int                                                     page_count_                                             = 0;
		private int                                                     active_page_                                            = 0;
        private string                                                  off_sprite_name_                                        = "page_off";
        private string                                                  on_sprite_name_                                         = "page_on";
		private UISprite												left_arrow_sprite_;
		private UISprite												right_arrow_sprite_;
		/// <summary>
		/// Cleared by SetArrowViewActive(false); while false, SetPageNum leaves both arrows as they
		/// are.
		/// </summary>
		private bool                                                    arrow_active_                                           = true;
		private TweenPosition											left_pos_tween_;
		private TweenPosition											right_pos_tween_;

		public GameObject left_arrow
		{
			get { return left_arrow_; }
		}

		public GameObject right_arrow
		{
			get{ return right_arrow_; }
		}

        /// <summary>
        /// 初期化処理。
        /// </summary>
        /// <param name="page_count">ページ数。</param>
        public void Initialize( int page_count )
        {
            // The count only grows here, from the current count up to page_count: with 3 icons and
            // page_count 5, two are spawned, while a smaller page_count spawns and removes
            // nothing.
            for( int i = page_count_; i < page_count; ++i )
            {
                Transform icon_obj = GameSystem.scene_controller.PoolObjectCreate( icon_obj_ );
                icon_obj.parent = icon_parent_;
                icon_obj.localPosition = Vector3.zero;
                icon_obj.localScale = Vector3.one;

                UISprite icon_sprite = icon_obj.GetComponent<UISprite>();
                icon_obj_list_.Add( icon_obj );
                icon_sprite_.Add( icon_sprite );
            }
            page_count_ = page_count;

            // The grid arranges the new icons, which were all placed at the parent's origin above.
            grid_.Reposition();

			left_arrow_sprite_ = left_arrow_.GetComponent<UISprite>();
			right_arrow_sprite_ = right_arrow_.GetComponent<UISprite>();
            // The tweens start from the arrows' current local positions.
            ArrowAnimation();
        }

        /// <summary>
        /// 初期化処理。
        /// </summary>
        public void ResetPageCount()
        {
            for( int i = 0; i < icon_obj_list_.Count; ++i )
            {
                // Without a scene controller the icons stay where they are, yet the lists below
                // are cleared anyway.
                if( GameSystem.scene_controller != null )
                {
                    GameSystem.scene_controller.PoolDespown( icon_obj_list_[i] );
                    icon_obj_list_[i].parent = base.gameObject.transform;
                }
            }
            page_count_ = 0;
            icon_obj_list_.Clear();
            icon_sprite_.Clear();
        }

        /// <summary>
        /// 現在のページ設定。
        /// </summary>
        /// <param name="page">page数。</param>
		public void SetPageNum( int page, bool is_loop = false )
        {
            // page is a zero-based index into icon_sprite_ and must be below the icon count.
            active_page_ = page;
			PageIconActiveSet( active_page_, is_loop );
        }

        /// <summary>
        /// 矢印デリゲート。
        /// </summary>
        /// <param name="left_delegate">左矢印処理。</param>
        /// <param name="right_delegate">右矢印処理。</param>
        public void SetArrowDelegate( ButtonTemplate.DelegateFlag left_delegate, ButtonTemplate.DelegateFlag right_delegate )
        {
            left_arrow_button_.SetDelegate( left_delegate );
            right_arrow_button_.SetDelegate( right_delegate );
        }

        /// <summary>
        /// 矢印がタップ出来るかどうか。
        /// </summary>
        /// <param name="active">タップ有効。</param>
        public void SetArrowColliderActive( bool active )
        {
            // Only tapping changes; the arrow sprites keep their current alpha.
            left_collider_.enabled = active;
            right_collider_.enabled = active;
        }

        /// <summary>
        /// 矢印が描画するのがどうか。
        /// </summary>
        public void SetArrowViewActive( bool active )
        {
            if( active == true )
            {
                left_arrow_sprite_.alpha = 1.0f;
                right_arrow_sprite_.alpha = 1.0f;
                left_collider_.enabled = true;
                right_collider_.enabled = true;
            }
            else
            {
                left_arrow_sprite_.alpha = 0.0f;
                right_arrow_sprite_.alpha = 0.0f;
                left_collider_.enabled = false;
                right_collider_.enabled = false;
            }
            // Recorded so later SetPageNum calls respect this choice.
            arrow_active_ = active;
        }

        /// <summary>
        /// 削除。
        /// </summary>
        private void OnDestroy()
        {
            // Clears the callbacks given through SetArrowDelegate when this object is destroyed.
            left_arrow_button_.DelegateClear();
            right_arrow_button_.DelegateClear();
        }

        /// <summary>
        /// アイコンスプライトの深度値を設定。
        /// </summary>
        /// <param name="depth">設定したい深度値。</param>
        public void IconSpriteSet( int depth )
        {
            for( int i = 0; i < icon_sprite_.Count; ++i )
            {
                icon_sprite_[i].depth = depth;
            }

			// The arrows share the icons' depth; their sprites are cached by Initialize.
			left_arrow_sprite_.depth = depth;
			right_arrow_sprite_.depth = depth;
        }

		/// <summary>
		/// 矢印アニメーションの作成。
		/// </summary>
		private void ArrowAnimation()
		{
			// Each arrow ping-pongs over 0.5 s between its position and a point arrow_move_pos_
			// away; with the default 8, a left arrow at x = -100 swings between -100 and -92.
			left_pos_tween_ = UITweener.Begin<TweenPosition>( left_arrow_, 0.5f );
			left_pos_tween_.from = new Vector3( left_arrow_.transform.localPosition.x, left_arrow_.transform.localPosition.y, left_arrow_.transform.localPosition.z );
			left_pos_tween_.to = new Vector3( left_arrow_.transform.localPosition.x + arrow_move_pos_, left_arrow_.transform.localPosition.y, left_arrow_.transform.localPosition.z );
			left_pos_tween_.style = UITweener.Style.PingPong;
			left_pos_tween_.animationCurve = arrow_curve_;

			right_pos_tween_ = UITweener.Begin<TweenPosition>( right_arrow_, 0.5f );
			right_pos_tween_.from = new Vector3( right_arrow_.transform.localPosition.x, right_arrow_.transform.localPosition.y, right_arrow_.transform.localPosition.z );
			// The right arrow moves the opposite way, toward smaller x.
			right_pos_tween_.to = new Vector3( right_arrow_.transform.localPosition.x - arrow_move_pos_, right_arrow_.transform.localPosition.y, right_arrow_.transform.localPosition.z );
			right_pos_tween_.style = UITweener.Style.PingPong;
			right_pos_tween_.animationCurve = arrow_curve_;
		}

		/// <summary>
		/// ページカウント分のスプライトを表示にする。
		/// </summary>
		public void SetPageCountSpriteActive( bool active )
		{
			for( int i = 0; i < icon_obj_list_.Count; ++i )
			{
                icon_obj_list_[i].gameObject.SetActive( active );
			}
		}

        /// <summary>
        /// 矢印形ボタン切り替え。
        /// </summary>
        public void ArrorButtonLayer( bool layer_set )
        {
            if( layer_set == true )
            {
                left_arrow_button_.ResetLayer();
                right_arrow_button_.ResetLayer();
            }
            else
            {
                left_arrow_button_.OutLayer();
                right_arrow_button_.OutLayer();
            }
        }

        /// <summary>
        /// 現在のページのアイコンを切り替える処理。
        /// </summary>
        /// <param name="active_page">現在のページ数。</param>
		private void PageIconActiveSet( int active_page, bool is_loop = false )
        {
            foreach( UISprite target in icon_sprite_ )
            {
                target.spriteName = off_sprite_name_;
            }
            // Every icon is set to the off name first, so exactly one icon shows the on name.
            icon_sprite_[active_page].spriteName = on_sprite_name_;

            if( arrow_active_ )
            {

				// Looping pages can always wrap, so both arrows show unless there is only one
				// page.
				if( is_loop )
				{
					if( page_count_ == 1 )
					{
						left_collider_.enabled = false;
						left_arrow_sprite_.alpha = 0.0f;
						right_collider_.enabled = false;
						right_arrow_sprite_.alpha = 0.0f;
					}
					else
					{
						right_collider_.enabled = true;
						right_arrow_sprite_.alpha = 1.0f;
						left_collider_.enabled = true;
						left_arrow_sprite_.alpha = 1.0f;
					}
				}
				else
				{
					// Example with 3 pages, not looping: page 0 hides the left arrow, page 1 shows
					// both and page 2 hides the right; with one page, page 0 is both first and
					// last, so both hide.
					if( active_page == page_count_ - 1 )
					{
						right_collider_.enabled = false;
						right_arrow_sprite_.alpha = 0.0f;
					}
					else
					{
						right_collider_.enabled = true;
						right_arrow_sprite_.alpha = 1.0f;
					}

					if( active_page == 0 )
					{
						left_collider_.enabled = false;
						left_arrow_sprite_.alpha = 0.0f;
					}
					else
					{
						left_collider_.enabled = true;
						left_arrow_sprite_.alpha = 1.0f;
					}
				}
           }
        }
    }
}
