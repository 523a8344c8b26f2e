/*
 * Builds and drives the character detail screen. Initialize creates the zoom controller, profile
 * window, user profile, friend profile and avatar panels under this transform through
 * CreateObject, builds the sex-and-birthday panel by hand, and hides both profiles. LoadResource
 * loads the two backgrounds once. StartCharacterDetail then records the target user, entry flags
 * and callbacks and switches detail_state_ to its initialization state last. The public properties
 * expose this shared state. Release, MakePixelPerfect and OnDestroy tear down or adjust what
 * Initialize created.
 */
using UnityEngine;
using Academy.Common;

namespace Academy.CharacterDetail
{
	public class CharacterDetailController : MonoBehaviour
    {
        /// <summary>
        /// Prefabs for the child panels: Initialize instantiates one copy of each, and the copies
        /// are exposed through the private-set properties.
        /// </summary>
        [SerializeField]
        private ZoomObjectController zoom_object_ctr_prefab_;
        [SerializeField]
        private ProfileWindow profile_window_prefab_;
        [SerializeField]
        private UserProfile user_prfile_prefab_;
        [SerializeField]
        private CharacterMakeing.UserSexAndBirthday user_sex_and_birthday_prefab_;
        [SerializeField]
        private FriendProfile friend_profile_prefab_ = null;
        [SerializeField]
        private CharacterDetailAvater character_detail_avater_prefab_ = null;
        /// <summary>
        /// キャラ詳細の状態
        /// </summary>
        [SerializeField]
        private CharacterDetailState detail_state_ = null;
        /// <summary>
        /// ユーザー名label
        /// </summary>
        [SerializeField]
        private UILabel user_name_label_ = null;
        /// <summary>
        /// 背景テクスチャー
        /// </summary>
        [SerializeField]
        private SetBinderTexture binder_texture_ = null;
        /// <summary>
        /// 背景テクスチャー
        /// </summary>
        [SerializeField]
        private UITexture bg_texture_ = null;
        /// <summary>
        /// ユーザー情報テクスチャー
        /// </summary>
        [SerializeField]
        private SetBinderTexture user_profile_bg_ = null;

        /// <summary>
        /// ズームオブジェクトコントローラー の取得
        /// </summary>
        public Common.ZoomObjectController zoom_object_ctr{ get; private set; }
        /// <summary>
        /// プロフィールウィンドウ の取得
        /// </summary>
        public ProfileWindow profile_window { get; private set; }
        /// <summary>
        /// ユーザープロフィール の取得
        /// </summary>
        public UserProfile user_profile { get; private set; }
        /// <summary>
        /// 性別と誕生日
        /// </summary>
        public CharacterMakeing.UserSexAndBirthday user_sex_and_birthday { get; private set; }
        /// <summary>
        /// フレンドプロフィール の取得
        /// </summary>
        public FriendProfile friend_profile { get; private set; }
        /// <summary>
        /// キャラ詳細のアバター の取得
        /// </summary>
        public CharacterDetailAvater character_detail_avater { get; private set; }
        /// <summary>
        /// キャラ詳細でクリックされたユーザのユーザID
        /// </summary>
		public int user_id { get; private set; }
        /// <summary>
        /// キャラ詳細データ
        /// </summary>
        public API.ClassMateData character_detail_data { get; set; }
        /// <summary>
        /// キャラ詳細終了通知デリゲート
        /// </summary>
        public CharacterDetailEndDelegate end_call { get; set; }
        /// <summary>
        /// キャラ詳細からプライベートランキング開始通知デリゲート
        /// </summary>
        public CharacterDetailEndDelegate push_private_ranking { get; private set; }

        /// <summary>
        /// キャラ詳細から戻るボタンの通知デリゲート
        /// </summary>
        public CharacterDetailEndDelegate push_back_button { get; private set; }
        /// <summary>
        /// ユーザー名ラベルの取得
        /// </summary>
        public UILabel user_name_label { get { return user_name_label_; } }
        /// <summary>
        /// 背景テクスチャー
        /// </summary>
        public UITexture bg_texture { get { return bg_texture_; } }
        /// <summary>
        /// 初回アバター読み込みか
        /// </summary>
        public bool is_first_avater_load { get; set; }
        /// <summary>
        /// クラスから呼び出されたか？
        /// </summary>
        public bool is_class { get; private set; }
        /// <summary>
        /// 呼び出された状態がユーザー情報詳細か？
        /// </summary>
        public bool is_profile { get; private set; }
        /// <summary>
        /// キャラ詳細開始前状態通知デリゲート
        /// </summary>
        public System.Action start_call { get; private set; }

        /// <summary>
        /// フレンド申請中か？
        /// </summary>
        public bool is_friend_request { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
		public void Initialize()
        {
            zoom_object_ctr = CreateObject<ZoomObjectController>(zoom_object_ctr_prefab_, transform);
            profile_window = CreateObject<ProfileWindow>(profile_window_prefab_, transform);
            user_profile = CreateObject<UserProfile>(user_prfile_prefab_, transform);
            // Both profiles start hidden; StartFriendProfile reactivates the friend profile when
            // it is shown.
            user_profile.gameObject.SetActive(false);
            friend_profile = CreateObject<FriendProfile>(friend_profile_prefab_, transform);
            friend_profile.gameObject.SetActive(false);
            character_detail_avater = CreateObject<CharacterDetailAvater>(character_detail_avater_prefab_, transform);
            // This panel does not go through CreateObject. It is instantiated, parented, set to
            // unit scale and moved to x -650 here, then prepared with null and put in its Hide
            // state.
            user_sex_and_birthday = Instantiate(user_sex_and_birthday_prefab_) as CharacterMakeing.UserSexAndBirthday;
            user_sex_and_birthday.transform.parent = transform;
            user_sex_and_birthday.transform.localScale = Vector3.one;
            user_sex_and_birthday.transform.localPosition = new Vector3(-650.0f, 0.0f, 0.0f);
            user_sex_and_birthday.Preparation(null);
            user_sex_and_birthday.Hide(CharacterMakeing.CharacterMakeingObjectBase.HideStates.Hide);
		    // Marks the next avatar load as the first; the setter is public so that whoever runs
		    // the load can clear it.
		    is_first_avater_load = true;
		}
        /// <summary>
        /// 背景を表示するか
        /// </summary>
        /// <param name="in_active">表示</param>
        public void ActiveBg(bool in_active)
        {
            // Alpha is 0 when hidden and 1 when shown; MakePixelPerfect resizes the widget to its
            // texture.
            bg_texture_.alpha = in_active == false ? 0.0f : 1.0f;
            bg_texture_.MakePixelPerfect();
        }
        /// <summary>
        /// 必要なアセットの読み込み処理
        /// </summary>
        /// <param name="in_end"></param>
        /// <returns></returns>
        public System.Collections.IEnumerator LoadResource(System.Action in_end)
        {
	        // Each background loads only while its widget has no texture, so a repeat call after a
	        // success skips both loads and goes straight to in_end.
	        if( binder_texture_.ui_tex.mainTexture == null ){
		        yield return StartCoroutine(binder_texture_.LoadTexture(TextureList.GetFileName("CLASS_MATE_ROOM_BG"), texture =>
		        {
		            texture.Apply();
		            // bg_texture_ is replaced by the loaded widget and kept at alpha 0, so it
		            // stays invisible until StartCharacterDetail or ActiveBg(true) raises it.
		            bg_texture_ = texture.ui_tex;
		            bg_texture_.alpha = 0.0f;
		            bg_texture_.MakePixelPerfect();
		        }, this));
	        }

			// This reads user_profile, so Initialize must have run first.
			if( user_profile.bg_texture.mainTexture == null ){
	            string l_texture_filename = TextureList.GetFileName("PARCHMENT_06");
	            // The loader is pointed at the user profile's widget before loading, so the
	            // parchment lands in that widget; the callback then writes the widget back into
	            // user_profile.
	            user_profile_bg_.ui_tex = user_profile.bg_texture;
	            yield return StartCoroutine(user_profile_bg_.LoadTexture(l_texture_filename, texture =>
	            {
	                texture.Apply();
	                user_profile.bg_texture = texture.ui_tex;
	                user_profile.bg_texture.MakePixelPerfect();
	            }, null));
			}	
            // in_end is called without a null check once both loads have finished or been skipped,
            // so callers must pass a delegate.
            in_end();
        }
        /// <summary>
        /// キャラ詳細開始
        /// </summary>
        /// <param name="in_user_id">ユーザID</param>
        /// <param name="in_is_class">クラスから呼ばれたか</param>
        /// <param name="in_is_profile">プロフィールから呼ばれたか</param>
        /// <param name="in_is_big_arcana">ゴールを表示するか</param>
        /// <param name="in_start">開始通知デリゲート</param>
        /// <param name="in_back_button">戻るボタン</param>
        /// <param name="in_private_ranking_button">プライベートランキング開始</param>
        public void StartCharacterDetail(
            int in_user_id,
            bool in_is_class,
            bool in_is_profile,
		    bool in_is_big_arcana,
            System.Action in_start,
            CharacterDetailEndDelegate in_back_button,
            CharacterDetailEndDelegate in_private_ranking_button
            )
        {
            // Every field is assigned before the state switch at the end, so the initialization
            // state, once entered, finds this call's user id, flags and delegates on the
            // controller.
            is_class = in_is_class;
            is_profile = in_is_profile;
            start_call = in_start;
            push_back_button = in_back_button;
            push_private_ranking = in_private_ranking_button;

            // The background is made fully visible whatever ActiveBg last set.
            bg_texture_.alpha = 1.0f;
            bg_texture_.MakePixelPerfect();

            // in_is_big_arcana only toggles the friend profile's goal section.
            friend_profile.SetFriendGoal(in_is_big_arcana);

            user_id = in_user_id;
            detail_state_.SetState<CharacterDetailState.InitializationState>();
        }
        /// <summary>
        /// 解放
        /// </summary>
        public void Release()
        {
            // Forwards Release to the five panels built by CreateObject; the sex-and-birthday
            // panel is not included.
            zoom_object_ctr.Release();
            profile_window.Release();
            user_profile.Release();
            friend_profile.Release();
            character_detail_avater.Release();
        }
        /// <summary>
        /// ピクセル最適化
        /// </summary>
        public void MakePixelPerfect()
        {
            // Applies NGUI's pixel-perfect adjustment to each of the same five panels.
            NGUITools.MakePixelPerfect(zoom_object_ctr.transform);
            NGUITools.MakePixelPerfect(profile_window.transform);
            NGUITools.MakePixelPerfect(user_profile.transform);
            NGUITools.MakePixelPerfect(friend_profile.transform);
            NGUITools.MakePixelPerfect(character_detail_avater.transform);
        }
        /// <summary>
        /// 子オブジェクト生成
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="prefab"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        private T CreateObject<T>(T prefab, Transform root) where T : CharacterDetailBase
        {
            // Setting transform.parent keeps the world position. Parenting before Initialize
            // therefore lets each panel set its local position and scale relative to root.
            T ret = Instantiate(prefab) as T;
            ret.transform.parent = root;
            ret.Initialize();
            return ret;
        }
        /// <summary>
        /// 破棄
        /// </summary>
        private void OnDestroy()
        {
            // Drops the four delegate references so this object stops holding the callers'
            // closures; none is invoked here.
            if (end_call != null)
            {
                end_call = null;
            }
            if (start_call != null)
            {
                start_call = null;
            }
            if (push_private_ranking != null)
            {
                push_private_ranking = null;
            }
            if (push_back_button != null)
            {
                push_back_button = null;
            }
        }
    }
}
