/*
 * Runs the scrolling record pages. Initialize gives atlas-less sprites their atlas, spawns the
 * page indicator beside the scroll view and wires its arrows to LeftArrowButton and
 * RightArrowButton. It then fills the ranking list, the radar chart and the record sheet. Every
 * frame, CameraRotate derives the page from this object's x position and, while not dragging,
 * pushes changes to the indicator. The arrow handlers and CameraRotate share current_page_ as the
 * index into scroll_collider_. The disable and destroy handlers reset the header back button and
 * the fade state.
 */
using UnityEngine;
using System.Collections;
using Academy.UI;
using System.Collections.Generic;
using Academy.Common;

namespace Academy.MyRecord
{
    /// <summary>
    /// マネージャー.
    /// </summary>
    public class MyRecordManager : ManagerBase<MyRecordController>
    {
        /// <summary>
        /// Scroll_count_obj_.
        /// </summary>
        [SerializeField]
        private Transform scroll_count_obj_;

        /// <summary>
        /// Scroll_collider_.
        /// </summary>
        [SerializeField]
        private BoxCollider[] scroll_collider_;

        /// <summary>
        /// Page_count_.
        /// </summary>
        [SerializeField]
        private int page_count_;

        /// <summary>
        /// Ranking_obj_.
        /// </summary>
        [SerializeField]
        private RecodeRanking ranking_obj_;
        /// <summary>
        /// Gets the ranking object.
        /// </summary>
        /// <value>The ranking object.</value>
        public RecodeRanking ranking_obj
        {
            get { return ranking_obj_; }
        }

        [SerializeField]
        private List<BinderData> binder_data_list_ = new List<BinderData>();

        [SerializeField]
        private GameObject ranking_object_;

        [SerializeField]
        private List<Transform> record_item_list_ = new List<Transform>();

        /// <summary>
        /// This is the width of one page along x. It is negative because later pages shift this
        /// transform left.
        /// </summary>
        private float scroll_width_ = -700;

        /// <summary>
        /// The scroll_view_.
        /// </summary>
        private UIScrollView scroll_view_;

        /// <summary>
        /// The center_.
        /// </summary>
        private UICenterOnChild center_;
        /// <summary>
        /// Gets the center.
        /// </summary>
        /// <value>The center.</value>
        public UICenterOnChild center
        {
            get { return center_; }
        }

        /// <summary>
        /// The number of page_num.
        /// </summary>
        private Academy.Common.PageNumList page_count_obj_;
        /// <summary>
        /// Gets the number of the page_num.
        /// </summary>
        /// <value>The number of the page_num.</value>
        public PageNumList page_num_list
        {
            get { return page_count_obj_; }
        }

        /// <summary>
        /// 現在いるpage
        /// </summary>
        private int current_page_;

        [SerializeField]
        private MyRecordRank my_record_rank_;

        /// <summary>
        /// Gets my record rank.
        /// </summary>
        public MyRecordRank my_record_rank
        {
            get { return my_record_rank_; }
        }

        [SerializeField]
        private MyRecordChart my_record_chart_;

        [SerializeField]
        private MyRecordSheet1 my_record_sheet1_;

        /// <summary>
        /// It starts at 1 so that the first CameraRotate at page 0 sees a change and sets the
        /// indicator.
        /// </summary>
        private int old_view_count_ = 1;

        [System.Serializable]
        public class BinderData
        {
            public SetBinderTexture binder_;

            public string tag_name_ = string.Empty;
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public override void Initialize(MyRecordController controller)
        {
            base.Initialize(controller);
            transform_.localScale = Vector3.one;
            center_ = GetComponent<UICenterOnChild>();
            scroll_view_ = GetComponent<UIScrollView>();

            List<UISprite> sprite = new List<UISprite>();
            // This scans every UISprite in the scene, not only those under this object, and lets
            // each one with a null atlas resolve its atlas by name.
            sprite.AddRange(FindObjectsOfType<UISprite>());
            List<UISprite> sprite_atlas = sprite.FindAll((UISprite p) => { return p.atlas == null; });
            foreach (var i in sprite_atlas)
            {
                i.SetAtlasFromName();
            }

            // プールを作成して登録
            Transform pool = scene_controller_.PoolObjectCreate(scroll_count_obj_.transform);
            // The indicator is parented to this object's parent, not to this object: the scroll
            // view moves this transform, so a child would scroll away with the pages.
            pool.parent = base.transform.parent;
            pool.localPosition = Vector3.zero;
            pool.localScale = Vector3.one;
            page_count_obj_ = pool.GetComponent<PageNumList>();
            page_count_obj_.Initialize(page_count_);
            page_count_obj_.SetPageNum(0, false);
            page_count_obj_.SetArrowDelegate(LeftArrowButton, RightArrowButton);
            page_count_obj_.IconSpriteSet(3);

            //現在のページを0に
            current_page_ = 0;
            // Like the indicator, the ranking object is moved out from under the scrolled
            // transform.
            ranking_obj_.InitList();
            ranking_obj_.transform.parent = transform.parent;
            // CreateChart must come before SetAnswerCount, which uses the label component that
            // CreateChart looks up.
            my_record_chart_.CreateChart();
            my_record_chart_.SetAnswerCount();
            my_record_sheet1_.SetRecord();

        }

        public IEnumerator LoadRankingItem(System.Action in_end)
        {
            foreach (var binder_data in binder_data_list_)
            {
                // Textures load one after another. Each LoadTexture coroutine finishes before the
                // next starts, and its callback applies the loaded texture.
                yield return StartCoroutine(binder_data.binder_.LoadTexture(TextureList.GetFileName(binder_data.tag_name_), (SetBinderTexture p) => p.Apply(), null));
            }
            // After one more frame, ranking_object_ is hidden and in_end is called if one was
            // given.
            yield return 0;
            ranking_object_.SetActive(false);
            if (in_end != null)
            {
                in_end();
            }
        }


        /// <summary>
        /// マイ記録のpage遷移センターon
        /// </summary>
        public void MyRecodePageCenterOn()
        {
            // This jumps back to the first page. CameraRotate recomputes current_page_ as the view
            // moves.
            center_.CenterOn(scroll_collider_[0].transform);
        }

        /// <summary>
        /// Actives the scroll arrow.
        /// </summary>
        /// <param name="in_active">If set to <c>true</c> in_active.</param>
        public void ActiveScrollArrow(bool in_active)
        {
            page_count_obj_.SetArrowColliderActive(in_active);
        }

        /// <summary>
        /// Acrives the scroll view.
        /// </summary>
        /// <param name="in_active">If set to <c>true</c> in_active.</param>
        public void AcriveScrollView(bool in_active)
        {
            scroll_view_.enabled = in_active;
        }

        /// <summary>
        /// 状態.
        /// </summary>
        void Update()
        {
            CameraRotate();
        }

        /// <summary>
        /// Raises the disable event.
        /// </summary>
        void OnDisable()
        {
            // Leaving the screen resets the fade panel and the header's back button.
            GameSystem.fade_controller.BackOff(FadeController.BackType.kNonePanel);
            GameSystem.header.ResetBackButton();
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        void OnDestroy()
        {
            scroll_count_obj_ = null;
            scroll_collider_ = null;
            ranking_obj_ = null;
            scroll_view_ = null;
            center_ = null;
            page_count_obj_ = null;
            // The references are cleared, and the header's back button handler is set to null with
            // 0 when this object is destroyed.
            GameSystem.header.SetBackButton(null, 0);
        }

        /// <summary>
        /// 戻るボタン
        /// </summary>
        void BackButton(int flag)
        {
            GameSystem.header.BackButtonAnimation();
            GameSystem.scene_manager.NextScene((int)SceneName.MyRoom);
        }

        /// <summary>
        /// 戻る矢印を押したとき
        /// </summary>
        void LeftArrowButton(int flag)
        {
            // The pre-decrement changes current_page_ before indexing, so from page 2 this centers
            // scroll_collider_[1]. The index must stay inside the collider array, so this must not
            // run on the first page, nor RightArrowButton on the last.
            center_.CenterOn(scroll_collider_[--current_page_].transform);
        }

        /// <summary>
        /// 進む矢印を押したとき
        /// </summary>
        void RightArrowButton(int flag)
        {
            center_.CenterOn(scroll_collider_[++current_page_].transform);
        }

        /// <summary>
        /// カメラの回転
        /// </summary>
        void CameraRotate()
        {
            // The cast truncates toward zero: x = -1400 gives page 2, and x = -1000 gives 1.43, so
            // page 1. This runs every frame and overwrites current_page_, and the arrow handlers
            // step from that value.
            current_page_ = (int)(transform.localPosition.x / scroll_width_);
            // The indicator updates only when dragging has stopped and the page differs from the
            // last one shown.
            if (!scroll_view_.isDragging)
            {
                if (current_page_ != old_view_count_)
                {
                    page_count_obj_.SetPageNum(current_page_, false);
                    old_view_count_ = current_page_;
                }
            }
        }
    }
}
