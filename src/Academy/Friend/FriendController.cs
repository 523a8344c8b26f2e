/*
 * Builds and drives the friend scene. Initialize instantiates the friend list, search list and
 * search window prefabs through CreateObject, which records each one in object_list_, then
 * prepares, depth-orders and hides them. It also creates a character detail view outside that list
 * and hands itself and friend_state_ to the inner FriendList. Tab buttons call back into PushTab;
 * ChangeTab then hides every managed object, empties the friend list, updates the tab visuals and
 * badges, and moves friend_state_ to that tab's state. ChangeScene tears down the spawn pool and
 * closes every managed object, so Initialize must run before either.
 */
using Academy.CharacterDetail;
using API;
using GameTextBank;
using Academy.Common;
using Academy.UI;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Academy.Friend
{
    public class FriendController : SceneControllerBase
    {
        /// <summary>
        /// Instantiated once in Initialize under parent_; the instance becomes friend_list_object
        /// and its inner FriendList gets this controller and friend_state_.
        /// </summary>
        [SerializeField]
        private FriendListObject friend_list_object_prefab_;
        [SerializeField]
        private FriendSearchObject friend_search_object_prefab_;
        [SerializeField]
        private FriendSearchWindow friend_search_window_prefab_;
        [SerializeField]
        private ButtonData sort_button_;
        /// <summary>
        /// State machine shared with the inner FriendList: both ChangeTab and FriendList switch it
        /// with SetState&lt;T&gt;(), and Initialize enables it.
        /// </summary>
        [SerializeField]
        private FriendState friend_state_;
        /// <summary>
        /// Badge on the approval-pending tab; Initialize sets its back label to "0" and hides it,
        /// and ChangeTab shows it only on the kWait tab.
        /// </summary>
        [SerializeField]
        private FriendTabBach approval_pending_list_num_;
        /// <summary>
        /// Badge on the applying tab; it starts at "0" and hidden like the one above, and ChangeTab
        /// shows it only on the kApplying tab.
        /// </summary>
        [SerializeField]
        private FriendTabBach applying_list_num_;
        [SerializeField]
        private MoveCurveAnimation offset_move_;
        [SerializeField]
        private Transform parent_;
        /// <summary>
        /// Parent for the search window instance, kept apart from parent_, which holds the two list
        /// objects.
        /// </summary>
        [SerializeField]
        private Transform search_window_parend_;
        [SerializeField]
        private SpriteNumber friend_now_count_;
        [SerializeField]
        private SpriteNumber friend_max_count_;
        [SerializeField]
        private CharacterDetailController character_detail_controller_prefab_;
        [SerializeField]
        private UITexture bg_texture_;
        [SerializeField]
        private SetBinderTexture binder_texture_;
        /// <summary>
        /// TabSetUp indexes this list by the int value of FriendTabButton.TabType and reads indices
        /// 0 to 3, so this list and the two below need at least four entries in enum order.
        /// </summary>
        [SerializeField]
        private List<TabData> tab_list_ = new List<TabData>();
        [SerializeField]
        private List<UITexture> active_tab_list_ = new List<UITexture>();
        [SerializeField]
        private List<GameObject> inactive_tab_list_ = new List<GameObject>();
        [SerializeField]
        private Transform main_object_;

        /// <summary>
        /// Starts as the enum's default value, so a ChangeTab to that value before any other tab
        /// change returns without doing anything.
        /// </summary>
        private FriendTabButton.TabType current_tab_;
        /// <summary>
        /// Every object made by CreateObject, in creation order; Initialize, ChangeTab and
        /// ChangeScene iterate it, while objects from DetailCreateObject are never added.
        /// </summary>
        private List<FriendObjectBase> object_list_ = new List<FriendObjectBase>();
        
        /// <summary>
        /// フレンドリストオブジェクト
        /// </summary>
        public FriendListObject friend_list_object { get; private set; }
        /// <summary>
        /// フレンド検索オブジェクト
        /// </summary>
        public FriendSearchObject friend_search_object { get; private set; }
        /// <summary>
        /// フレンド検索ウィンドウ
        /// </summary>
        public FriendSearchWindow friend_search_window { get; private set; }
        /// <summary>
        /// ソートボタン
        /// </summary>
        public ButtonData sort_button
        {
            get { return sort_button_; }
        }
        /// <summary>
        /// 承認待ち一覧の数
        /// </summary>
        public FriendTabBach approval_pending_bach
        {
            get { return approval_pending_list_num_; }
        }
        /// <summary>
        /// 申請中一覧の数
        /// </summary>
        public FriendTabBach applying_list_bach
        {
            get { return applying_list_num_; }
        }
        /// <summary>
        /// オフセットアニメーション
        /// </summary>
        public MoveCurveAnimation offset_move
        {
            get { return offset_move_; }
        }
        /// <summary>
        /// 現在のタブの種類
        /// </summary>
        public FriendTabButton.TabType current_tab
        {
            get { return current_tab_; }
        }
        /// <summary>
        /// フレンド数
        /// </summary>
        public SpriteNumber friend_now_count
        {
            get { return friend_now_count_; }
        }
        /// <summary>
        /// フレンド数最大値
        /// </summary>
        public SpriteNumber friend_max_count
        {
            get { return friend_max_count_; }
        }
        public UITexture bg_texture
        {
            get { return bg_texture_; }
        }
        /// <summary>
        /// Created in Initialize through DetailCreateObject, so it is not prepared, depth-ordered,
        /// hidden or closed together with the managed objects.
        /// </summary>
        public CharacterDetailController character_detail_controller { get; private set; }
        public SetBinderTexture binder_texture
        {
            get { return binder_texture_; }
        }

        public override void Initialize()
        {
            base.Initialize();
            PoolCreate("FriendController", this.gameObject, true);

            // リストオブジェクト生成
            this.friend_list_object = this.CreateObject<FriendListObject>(this.friend_list_object_prefab_, this.parent_);
            this.friend_search_object = this.CreateObject<FriendSearchObject>(this.friend_search_object_prefab_, this.parent_);
            // The window goes under its own parent, but as a CreateObject result it is still in
            // object_list_, so the loop below prepares, depth-sets and hides it too.
            this.friend_search_window = this.CreateObject<FriendSearchWindow>(this.friend_search_window_prefab_, this.search_window_parend_);
            // Zero scale keeps the window invisible after creation; the Hide call below does not
            // touch scale.
            this.friend_search_window.transform.localScale = UnityEngine.Vector3.zero;

            // パネルのデプスセット
            int i = 2;
            foreach (var data in object_list_)
            {
                // Preparation must come first because it fills the panel and button lists that
                // SetPanelDepth and Hide walk.
                data.Preparation(this);
                data.SetPanelDepth(i);
                data.Hide(FriendObjectBase.HideStates.Hide);
                // Hide from the initial Default state shifts the object upward, so the local
                // position is set back to zero afterwards.
                data.transform.localPosition = Vector3.zero;
                i++;
            }
            
            this.character_detail_controller = this.DetailCreateObject<CharacterDetailController>(this.character_detail_controller_prefab_, this.transform);
            this.character_detail_controller.Initialize();
            
            GameSystem.button_controller.RemoveButtonList(this.friend_search_window.yes_button);
            GameSystem.button_controller.RemoveButtonList(this.friend_search_window.no_button);


            foreach (var data in tab_list_)
            {
                // Each tab button calls PushTab with its own TabType when pressed.
                data.button_.SetTabDelegate(this.PushTab);
            }

            //フレンドListに必要な情報をセットしておく
            friend_list_object.friend_list.controller = this;
            friend_list_object.friend_list.friend_state = friend_state_;

            this.friend_state_.enabled = true;

            // Both badges start at "0" and hidden; ChangeTab later shows the one for the selected
            // tab.
            this.approval_pending_list_num_.back_count_label.text = "0";
            this.applying_list_num_.back_count_label.text = "0";
            this.approval_pending_list_num_.SetActiveTabBach(false);
            this.applying_list_num_.SetActiveTabBach(false);
        }

        public override void ChangeScene()
        {
            base.ChangeScene();

            // AllDespown runs only while the pool reports spawned objects; the pool is then
            // destroyed and the reference dropped.
            if (spawn_pool_._spawned != null)
            {
                this.AllDespown();
            }
            Destroy(spawn_pool_);

            spawn_pool_ = null;

            // Each object's button callbacks are cleared before its Close runs.
            for (int i = 0; i < object_list_.Count; i++)
			{
                object_list_[i].AllDelegateClear();
                object_list_[i].Close();
            }
            
        }

        /// <summary>
        /// Makes the background fully opaque when in_active is true and fully transparent
        /// otherwise; the texture stays enabled either way.
        /// </summary>
        public void ChangeBg(bool in_active)
        {
            if (in_active)
            {
                bg_texture_.alpha = 1.0f;
            }
            else
            {
                bg_texture_.alpha = 0.0f;
            }
        }

        /// <summary>
        /// シーン遷移時に呼ばれる読み込んだAtlasに自動で当たり扱いを当てるコルーチン
        /// </summary>
        public IEnumerator LoadAtlas()
        {
            // FindObjectsOfType returns the active UISprites in the loaded scenes, and only those
            // whose atlas is still null are given one through SetAtlasFromName.
            List<UISprite> active_ui_sprites = new List<UISprite>(FindObjectsOfType<UISprite>());

            // タイミング上、UI編集画面で切り替わって無かった場合のみ切り替える処理
            foreach (var ui_sprite in active_ui_sprites.FindAll(p => p.atlas == null))
            {
                ui_sprite.SetAtlasFromName();
            }

            // Yields once, so a caller's coroutine resumes on the next frame.
            yield return 0;


        }

        /// <summary>
        /// フレンドコントローラーに管理されるオブジェクトの生成
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="prefab"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        public T CreateObject<T>(T prefab, Transform root) where T : FriendObjectBase
        {
            // Unity's transform.parent setter keeps the world transform, so the local scale is
            // reset to one after parenting.
            var instance = Instantiate(prefab) as T;
            instance.transform.parent = root;
            instance.transform.localScale = Vector3.one;
            // Being recorded here is what makes ChangeTab hide the object, Initialize depth-order
            // it and ChangeScene close it.
            object_list_.Add(instance);
            return instance;
        }

        /// <summary>
        /// フレンドコントローラーに管理されないオブジェクトの生成
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="prefab"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        private T DetailCreateObject<T>(T prefab, Transform root) where T : MonoBehaviour
        {
            // Performs the same instantiate, parent and scale steps as CreateObject, but never
            // adds the instance to object_list_.
            var instance = Instantiate(prefab) as T;
            instance.transform.parent = root;
            instance.transform.localScale = Vector3.one;

            return instance;
        }

        /// <summary>
        /// タブのデリゲートから呼ばれるタブを切り替えるメソッド
        /// </summary>
        /// <param name="in_tab_type"></param>
        private void PushTab(FriendTabButton.TabType in_tab_type)
        {
            this.ChangeTab(in_tab_type);
        }

        /// <summary>
        /// つながりの種類を別の種類に切り替える
        /// </summary>
        /// <param name="in_tab_type"></param>
        private void ChangeTab(FriendTabButton.TabType in_tab_type)
        {
            // Pressing the tab that is already selected does nothing.
            if (this.current_tab_ == in_tab_type)
            {
                return;
            }

            // All managed objects, the search window included, are hidden before the new tab is
            // set up.
            foreach (var item in this.object_list_)
            {
                item.Hide(FriendObjectBase.HideStates.Hide);
            }

            // リストの下じき化を防ぐために表示しているなら一度非表示にセット
            this.friend_list_object.no_friend_text_object.SetActive(false);
            // The friend list is emptied, its spawned items despawned and its position reset, so
            // the next tab starts from a blank list.
            this.friend_list_object.friend_list.ItemListClear();
            this.friend_list_object.friend_list.AllDespown();
            this.friend_list_object.friend_list.ResetPosition();

            // Updated before TabSetUp and the state change, so current_tab reports the new tab
            // from here on.
            this.current_tab_ = in_tab_type;
            this.TabSetUp(in_tab_type);
            friend_search_object.ActiveSNSButton(false);

            // Each tab shows at most one badge (kWait the approval-pending badge, kApplying the
            // applying badge) and selects its FriendState; a TabType not listed here changes
            // neither.
            switch (in_tab_type)
            {
                case FriendTabButton.TabType.kList:
                    this.approval_pending_list_num_.SetActiveTabBach(false);
                    this.applying_list_num_.SetActiveTabBach(false);

                    this.friend_state_.SetState<FriendState.FriendListConnectionState>();
                    break;

                case FriendTabButton.TabType.kWait:
                    this.approval_pending_list_num_.SetActiveTabBach(true);
                    this.applying_list_num_.SetActiveTabBach(false);

                    this.friend_state_.SetState<FriendState.FriendApprovalListConnectionState>();
                    break;

                case FriendTabButton.TabType.kApplying:
                    this.approval_pending_list_num_.SetActiveTabBach(false);
                    this.applying_list_num_.SetActiveTabBach(true);

                    this.friend_state_.SetState<FriendState.FriendApplyingListConnectionState>();
                    break;

                case FriendTabButton.TabType.kSearch:
                    this.approval_pending_list_num_.SetActiveTabBach(false);
                    this.applying_list_num_.SetActiveTabBach(false);

                    this.friend_state_.SetState<FriendState.FriendSearchState>();
                    break;
            }
        }

        /// <summary>
        /// タブのセットアップ
        /// </summary>
        /// <param name="in_tab_type"></param>
        private void TabSetUp(FriendTabButton.TabType in_tab_type)
        {

            // For the index equal to the tab's int value, the collider is disabled so the tab
            // cannot be pressed again, the active texture is shown and the inactive object hidden;
            // every other index gets the reverse. A TabType whose int value falls outside 0 to 3
            // leaves all four tabs inactive.
            for (int i = 0; i < 4; i++)
            {
                if (i == (int)in_tab_type)
                {
                    this.tab_list_[i].collider_.enabled = false;
                    this.active_tab_list_[i].enabled = true;
                    this.inactive_tab_list_[i].gameObject.SetActive(false);

                }
                else
                {
                    this.inactive_tab_list_[i].gameObject.SetActive(true);
                    this.tab_list_[i].collider_.enabled = true;
                    this.active_tab_list_[i].enabled = false;
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// タブのデータクラス
        /// </summary>
        [Serializable]
        public class TabData
        {
            //UnityEditorで設定
            public UISprite sprite_;
            /// <summary>
            /// Receives PushTab through SetTabDelegate in Initialize.
            /// </summary>
            public FriendTabButton button_;
            /// <summary>
            /// Disabled by TabSetUp while its tab is the selected one.
            /// </summary>
            public BoxCollider collider_;
        }

        /// <summary>
        /// ボタンのデータクラス
        /// </summary>
        [Serializable]
        public class ButtonData
        {
            //UnityEditorで設定
            public DecisionButton button_;
            /// <summary>
            /// Before FriendList opens a friend's details, it plays clip 0 on this animation and
            /// hides the button when the clip finishes.
            /// </summary>
            public MoveCurveAnimation animation_;
        }
    }
}
