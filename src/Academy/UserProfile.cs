/*
 * User profile panel, shown as a character detail view. StartUserProfile activates the panel and
 * assigns the birthday-registration and today's-fortune button handlers. It then shows either the
 * registered birthday and sex or the registration button, based on the global personal info. It
 * fills rank, point and class labels and icons from the passed data and slides the panel in.
 * UpdateProfile refreshes only the birthday-dependent part, while CloseUserProfiel slides the
 * panel out, runs the caller's callback and deactivates it. Awake gives the daily-divination
 * prefab to its helper, and OnDestroy drops references and clears button handlers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy
{
    public class UserProfile : CharacterDetail.CharacterDetailBase
    {
        /// <summary>
        /// プロフィールデータ
        /// </summary>
        public class UserProfileData
        {
            public int user_id = 0;                 //!< ユーザID
            /// <summary>
            /// Formatted to three digits for the color icon, so 5 selects "classcolor_005".
            /// </summary>
            public int class_color = 0;             //!< クラスカラー
            public int class_number = 0;            //!< クラス番号
            /// <summary>
            /// Used minus one in the rank icon and frame sprite names, so type 1 selects
            /// "classroom_rankIcon00" and "classroom_classcolor_frame_00".
            /// </summary>
            public int class_rank_type = 0;         //!< クラスランク区分
            public string birthday = null;          //!< 誕生日
            public int sex = 0;                     //!< 性別
            public int class_rank = 0;              //!< クラスランク
            public int class_point = 0;             //!< ポイント
            public int private_rank = 0;            //!< プライベートランク
            public int private_point = 0;           //!< プライベートポイント
            public string introduction = null;      //!< 自己紹介文
            /// <summary>
            /// Values of zero or less are shown as "-" instead of a number.
            /// </summary>
            public int dispPrivateRank = 0;         //!< プライベートランク表示値
            /// <summary>
            /// Same rule as dispPrivateRank: zero or less shows "-".
            /// </summary>
            public int dispClassRank = 0;           //!< クラスランク表示値
            public int maxPrivateRank = 0;          //!< プライベート上限
            public int maxClassRank = 0;            //!< クラス上限
        }

        #region Inspector
        [SerializeField]
        private UILabel birthday_label_ = null;                         //!< 誕生日表記ラベル
        [SerializeField]
        private UILabel sex_lable_ = null;                              //!< 性別ラベル
        [SerializeField]
        private UILabel class_ranking_label_   = null;                 //!< クラスランクラベル
        [SerializeField]
        private UILabel class_point_label_     = null;                 //!< クラスポイントラベル
        [SerializeField]
        private UILabel private_ranking_label_ = null;                 //!< プライベートランクラベル
        [SerializeField]
        private UILabel private_point_label_   = null;                 //!< プライベートポイントラベル
        [SerializeField]
        private UILabel class_number_label_    = null;                 //!< クラス番号ラベル
        [SerializeField]
        private UISprite class_icon_frame_     = null;                 //!< クラス枠アイコン
        [SerializeField]
        private UISprite class_icon_color_     = null;                 //!< クラス色アイコン
        [SerializeField]
        private UISprite class_rank_icon_      = null;                 //!< クラスランクアイコン
        [SerializeField]
        private Common.MoveCurveAnimation move_animation_ = null;       //!< アニメーション
        [SerializeField]
        private UI.DecisionButton birthday_button_     = null;          //!< 誕生日登録ボタン
        /// <summary>
        /// Shown when a birthday is registered and hidden otherwise, all switched together by
        /// SetBirthdayLabelObject.
        /// </summary>
        [SerializeField]
        private List<GameObject> birthday_object_      = new List<GameObject>();    //!< 誕生日かプロフィール を切り替え
        [SerializeField]
        private UI.DecisionButton today_fortune_button_    = null;      //!< 今日の運勢ボタン
        [SerializeField]
        private Transform daily_divination_obj_ = null;
        [SerializeField]
        private UITexture bg_texture_ = null;
        #endregion


        #region Fields
        /// <summary>
        /// Created with the component; Awake gives it the prefab transform it creates from.
        /// </summary>
        private DailyDivination.DailyDivination daily_divination_ = new DailyDivination.DailyDivination(); 
        #endregion

        #region Accessor
        public DailyDivination.DailyDivination daily_divination
        {
            get { return daily_divination_; }
        }
        
        /// <summary>
        /// テクスチャへの参照を取得
        /// </summary>
        public UITexture bg_texture
        {
            get { return bg_texture_; }
            // The setter lets callers swap the background texture reference this panel exposes.
            set { bg_texture_ = value; }
        }

        #endregion


        #region Functions
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Initialize only places the panel at a fixed local offset with unit scale; it does
            // not activate the panel.
            transform.localPosition = new Vector3(-440.0f, -50.0f, 0.0f);
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void Release()
        {
        }

        /// <summary>
        /// プロフィールを開始
        /// </summary>
        public void StartUserProfile(UserProfileData in_profile_data, UI.ButtonTemplate.DelegateFlag in_today_fortune, UI.ButtonTemplate.DelegateFlag in_ok_button, System.Action in_end)
        {
            // アクティブに
            gameObject.SetActive(true);

            //誕生日ボタン
            birthday_button_.SetDelegate(in_ok_button);

            //今日の運勢ボタン
            today_fortune_button_.SetDelegate(in_today_fortune);
            
            // 誕生日が登録済みなら
            if (GameSystem.user.personal_info != null && GameSystem.user.personal_info.birthday != null)
            {
                // A registered birthday hides the registration button and shows today's fortune.
                // Sex 1 selects one text-bank entry for the sex label, and any other value selects
                // the other.
                birthday_button_.gameObject.SetActive(false);
                today_fortune_button_.gameObject.SetActive(true);

                // 性別表記文字を変更
                sex_lable_.text = GameSystem.user.personal_info.sex == 1 ?
                                  GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_15").text :
                                  GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_16").text;

                // 誕生日文字を変更
                birthday_label_.text = GameSystem.user.personal_info.birthday;

                SetBirthdayLabelObject(true);
            }
            else
            {
                // Without personal info or a birthday, only the registration button is shown and
                // the birthday objects are hidden.
                birthday_button_.gameObject.SetActive(true);
                today_fortune_button_.gameObject.SetActive(false);
                SetBirthdayLabelObject(false);
            }

            // クラスランク
            class_ranking_label_.text = in_profile_data.dispClassRank > 0 ? in_profile_data.dispClassRank.ToString("#,0") : "-";
            
            // クラスポイント
            class_point_label_.text = in_profile_data.class_point.ToString("#,0");
            
            // プライベートランク
            private_ranking_label_.text = in_profile_data.dispPrivateRank > 0 ? in_profile_data.dispPrivateRank.ToString("#,0") : "-";
            
            // プライベートポイント
            private_point_label_.text = in_profile_data.private_point.ToString("#,0");
            
            // クラス番号
            class_number_label_.text = in_profile_data.class_number.ToString("#,0") + GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_03").text;

            // クラスランクアイコン
            class_rank_icon_.spriteName = string.Format("classroom_rankIcon{0:D2}", in_profile_data.class_rank_type - 1);
            // The rank and point labels above use thousand separators, so 12345 shows as "12,345",
            // and ranks of zero or less show "-". MakePixelPerfect resizes the rank icon to the
            // chosen sprite's own pixel size.
            class_rank_icon_.MakePixelPerfect();

            // クラスカラーアイコン
            class_icon_color_.spriteName = string.Format("classcolor_{0:D3}", in_profile_data.class_color);

            // クラスカラー枠アイコン
            class_icon_frame_.spriteName = string.Format("classroom_classcolor_frame_{0:D2}", in_profile_data.class_rank_type - 1);

            // 移動開始
            move_animation_.StartAnimation(1, in_end);
        }

        /// <summary>
        /// 情報更新
        /// </summary>
        public void UpdateProfile()
        {
            // This repeats the birthday branch of StartUserProfile without touching ranks, icons
            // or button handlers, so it can refresh the panel after the personal info changes.
            if (GameSystem.user.personal_info != null && GameSystem.user.personal_info.birthday != null)
            {
                birthday_button_.gameObject.SetActive(false);
                today_fortune_button_.gameObject.SetActive(true);

                // 誕生日文字を変更
                birthday_label_.text = GameSystem.user.personal_info.birthday;

                // 性別表記文字を変更
                sex_lable_.text = GameSystem.user.personal_info.sex == 1 ?
                                  GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_15").text :
                                  GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_16").text;

                SetBirthdayLabelObject(true);
            }
            else
            {
                birthday_button_.gameObject.SetActive(true);
                today_fortune_button_.gameObject.SetActive(false);

                SetBirthdayLabelObject(false);
            }
        }

        /// <summary>
        /// プロフィールを終了
        /// </summary>
        public void CloseUserProfiel(System.Action in_end)
        {
            // 終了を受け取る実態
            System.Action end = () =>
            {
                // end 終了処理があるなら
                if (in_end != null)
                {
                    // Unlike StartUserProfile, a null callback is allowed here.
                    in_end();
                }

                // Deactivation comes after the callback, so the callback still runs while the
                // panel is active.
                gameObject.SetActive(false);
            };

            // 移動開始
            move_animation_.StartAnimation(0, end);
        }

        /// <summary>
        /// 誕生日表示オブジェクトの切り替え
        /// </summary>
        private void SetBirthdayLabelObject(bool in_active)
        {
            // Every object in the list gets the same active state.
            foreach (GameObject obj in birthday_object_)
            {
                obj.SetActive(in_active);
            }
        }

        #endregion


        #region UnityMethod
        /// <summary>
        /// 起動
        /// </summary>
        private void Awake()
        {
            // The prefab must be handed over before the daily divination helper is used.
            daily_divination_.create_prefab_ = daily_divination_obj_;
        }
        
        /// <summary>
        /// References are dropped on destruction. Only the buttons and the list are null-checked,
        /// because they need a call before release.
        /// </summary>
        void OnDestroy()
        {
            birthday_label_ = null;
            sex_lable_ = null;
            class_ranking_label_ = null;
            class_point_label_ = null;
            private_ranking_label_ = null;
            private_point_label_ = null;
            class_number_label_ = null;
            class_icon_frame_ = null;
            class_icon_color_ = null;
            class_rank_icon_ = null;
            move_animation_ = null;
            if (birthday_button_ != null)
            {
                // Clearing the handler keeps the button from still pointing at the delegate passed
                // in through StartUserProfile.
                birthday_button_.DelegateClear();
                birthday_button_ = null;
            }

            if (birthday_object_ != null)
            {
                birthday_object_.Clear();
                birthday_object_ = null;
            }

            if (today_fortune_button_ != null)
            {
                today_fortune_button_.DelegateClear();
                today_fortune_button_ = null;
            }
        } 
        #endregion
    }
}
