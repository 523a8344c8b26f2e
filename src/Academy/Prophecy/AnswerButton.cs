/*
 * Answer button for a prophecy question. Initialize stores the answer, its index and the friend
 * ride count, creates a hit effect once under the button sprite, and fills the label, number
 * sprite, gold/odds label, ticket, flag and arcana icon through ButtonDataSet. Every frame, Update
 * runs OddsToggleChange. For answers with a bet, it alternates the main label between the answer
 * text and a bet price/odds text, fading out before each switch and back in after it. Clicks
 * report the answer index to ProphecyManager. Friend names and the balloon pop-up are set
 * separately through BalloonNameSet and BalloonActive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using API;

namespace Academy.Prophecy
{
    public class AnswerButton : UI.ButtonTemplate
    {
        private const int non_toglle_font_size_ = 24;   //!< 通常時のフォントサイズ
        /// <summary>
        /// The bet text uses the larger size; the answer text goes back to the normal size when the
        /// label switches back.
        /// </summary>
        private const int toglle_font_size_ = 28;       //!< 倍率表示時のフォントサイズ
        private const float fade_time_ = 0.5f;          //!< フェード時間

        [SerializeField]
        private UILabel ui_label_ = null;               //!< 回答ボタンのラベル
        [SerializeField]
        private UILabel gold_label_ = null;             //!< ゴールド賭けラベル	
        [SerializeField]
        private GameObject arcana_icon_ = null;         //!< アルカナアイコンの実態
        [SerializeField]
        private UISprite answer_num_sprite_ = null;     //!< ナンバーの実態
        [SerializeField]
        private GameObject prophecy_balloon_object_ = null;     //!< 予言の気球
        [SerializeField]
        private UILabel balloon_name_label_ = null;             //!< 予言の気球エリア内名前
        [SerializeField]
        private AnimationCurve label_curve_ = null;             //!< アニメーションカーブ
        [SerializeField]
        private UISprite ticket_sprite_ = null;         //!< チケットアイコン実体
        [SerializeField]
        private UISprite flag_sprite_ = null;           //!< フラグアイコン実体
        [SerializeField]
        private Academy.Common.BadgeNum ride_badge_ = null;
        [SerializeField]
        private UISprite ride_badge_sprite_ = null;     //!< 便乗バッジ

        /// <summary>
        /// ゴールド賭けと倍率の切り替わる時間
        /// </summary>
        private float toglle_time_ = 2.0f;
        
        /// <summary>
        /// Created once by EffectCreate and kept across later Initialize calls;
        /// AnswerHieEffectActive only shows or hides it.
        /// </summary>
        private GameObject answer_hit_effect_ = null;
        
        /// <summary>
        /// 質問データ
        /// </summary>
        private Academy.GameData.ProphecyData question_data_ = new Academy.GameData.ProphecyData();

        /// <summary>
        /// アニメーション補佐
        /// </summary>
        private TweenAlpha label_alpha_tween_ = null;
        
        /// <summary>
        /// ボタンに紐つく予言の回答
        /// </summary>
        private Academy.GameData.ProphecyAnswerData answer_data_ = null;

        /// <summary>
        /// Set only on the first Initialize; later calls keep the first manager even if a different
        /// one is passed.
        /// </summary>
        private ProphecyManager manager_ = null;        //!< 予言管理クラス
       
        /// <summary>
        /// 回答番号
        /// </summary>
        private int answer_num_ = 0;

        /// <summary>
        /// ゴールド賭けと倍率の切り替わるのを起動する
        /// </summary>
        private float toglle_timer_ = 0.0f;

        /// <summary>
        /// true → ゴールド, false → 倍率
        /// </summary>
        private bool  view_bet_odds_ = false;

        /// <summary>
        /// Marks that this cycle's fade-out has started, so the tweens are not restarted every
        /// frame between the fade point and the switch.
        /// </summary>
        private bool fade_out_flag_ = false;

        /// <summary>
        /// Number of friends riding on this answer; zero or less hides the ride badge sprite.
        /// </summary>
        private int badge_num_ = 0;

        /// <summary>
        /// num is the zero-based answer index. It is reported on click and shown as num + 1 on the
        /// number sprite (0 gives "number_question_01").
        /// </summary>
        public void Initialize(ProphecyManager manager, Academy.GameData.ProphecyAnswerData data, int num, API.FriendAnsNumsData ride_data)
        {
            answer_data_ = data;
            answer_num_ = num;
            // The question data comes from the manager passed to this call, while later text
            // lookups go through the stored manager_.
            question_data_ = manager.scene_controller_.GetQuestionData();
            
            // A missing ride entry is treated as zero riders for this answer.
            if (ride_data == null)
            {
                ride_data = new API.FriendAnsNumsData();
                ride_data.answerId = num;
                ride_data.num = 0;
            }
            badge_num_ = ride_data.num;

            // Start each setup from the answer view.
            view_bet_odds_ = false;
            toglle_timer_ = 0.0f;
            fade_out_flag_ = false;

            if (manager_ == null)
            {
                manager_ = manager;
            }
            // EffectCreate must come after manager_ is set, since it reaches the effect manager
            // through it.
            EffectCreate();
            ButtonDataSet();
        }

        /// <summary>
        /// 友達の名前を記入する
        /// </summary>
        public void BalloonNameSet(List<Academy.GameData.FriendProphecyData> friend_data)
        {
            // An empty list clears the label, and BalloonActive treats an empty label as "no
            // balloon".
            if (friend_data.Count == 0)
            {
                balloon_name_label_.text = string.Empty;
                return;
            }

            string other_count = string.Empty;
            // With three friends, the label shows the first friend's name followed by the
            // text-bank entry formatted with 2.
            if (friend_data.Count >= 2)
            {
                other_count = string.Format(GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "PROPHECY_FRIEND_01").text, friend_data.Count - 1);
            }

            balloon_name_label_.text = string.Format("{0}{1}", friend_data[0].name, other_count);
        }

        /// <summary>
        /// 友達の気球を可視化させる
        /// </summary>
        public void BalloonActive(bool active)
        {
            // With no name set, the balloon is always hidden, whichever value is passed.
            if (balloon_name_label_.text == string.Empty)
            {
                prophecy_balloon_object_.SetActive(false);
                return;
            }

            if (active)
            {
                // ScaleFrom jumps to the given scale and animates back to the current one, so this
                // pops the balloon from zero up to full size over 0.2 seconds.
                prophecy_balloon_object_.SetActive(true);
                prophecy_balloon_object_.transform.localScale = Vector3.one;
                Hashtable ht = new Hashtable();
                ht.Clear();
                ht.Add("islocal", true);
                ht.Add("scale", Vector3.zero);
                ht.Add("time", 0.2f);
                ht.Add("easetype", iTween.EaseType.easeOutQuint);

                iTween.ScaleFrom(prophecy_balloon_object_, ht);
            }
            else
            {
                prophecy_balloon_object_.SetActive(true);
                // For hiding, the balloon is kept active and set to zero scale, so ScaleFrom runs
                // from full size down to zero. BalloonActiveEnd then restores the scale and
                // deactivates the balloon.
                prophecy_balloon_object_.transform.localScale = Vector3.zero;

                Hashtable ht = new Hashtable();
                ht.Clear();
                ht.Add("islocal", true);
                ht.Add("scale", Vector3.one);
                ht.Add("time", 0.2f);
                ht.Add("easetype", iTween.EaseType.easeOutQuint);

                // iTween calls the completion method by name on the target object, so
                // BalloonActiveEnd must keep this name.
                ht.Add("oncomplete", "BalloonActiveEnd");
                ht.Add("oncompletetarget", this.gameObject);

                iTween.ScaleFrom(prophecy_balloon_object_, ht);
            }
        }

        public void AnswerHieEffectActive(bool active)
        {
            answer_hit_effect_.SetActive(active);
        }

        #region ButtonTemplateClassFunction
        public override void Click()
        {
            manager_.PushAnswerButton(answer_num_);
        }
        #endregion ButtonTemplateClassFunction

        private void EffectCreate()
        {
            Transform eff_tra = null;

            // The effect is created only once per button; later calls keep the existing one.
            if (answer_hit_effect_ == null)
            {
                eff_tra = manager_.scene_controller_.effect_manager.Create("ef_answer_flameflash");
                eff_tra.gameObject.SetActive(false);
                // The effect is parented at the base button sprite's origin with unit scale and
                // starts hidden.
                eff_tra.parent = ui_sprite_.gameObject.transform;
                eff_tra.localScale = Vector3.one;
                eff_tra.localPosition = Vector3.zero;
                answer_hit_effect_ = eff_tra.gameObject;
                eff_tra = null;
            }
        }
        
        private void BalloonActiveEnd()
        {
            prophecy_balloon_object_.transform.localScale = Vector3.one;
            prophecy_balloon_object_.SetActive(false);
        }

        private void ButtonDataSet()
        {
            // ボタンラベルに答えをセット
            ui_label_.fontSize = non_toglle_font_size_;
            // The answer text is wrapped in NGUI color markup, which sets black and closes with
            // "[-]".
            ui_label_.text = "[000000]" + answer_data_.answer_word + "[-]";

            // 便乗バッジセット
            ride_badge_.BadgeNumSet(badge_num_);
            // A count of zero or less hides the badge sprite; a positive count leaves its current
            // alpha unchanged.
            if (badge_num_ <= 0)
            {
                ride_badge_sprite_.alpha = 0.0f;
            }

            // 答えの番号をセットする
            answer_num_sprite_.spriteName = string.Format("number_question_{0:00}", answer_num_ + 1);
            
            // ベットつきの予言のだったら
            if (answer_data_.bet_price >= 0)
            {
                // 予言のギャンブルゴールド数セット
                if (!view_bet_odds_)
                {
                    // Right after Initialize, view_bet_odds_ is false, so the gold label starts
                    // with just the multiplier sign, and the odds are appended below.
                    gold_label_.text = "[000000]×";
                }
                else
                {
                    // A bet price of 1500 gives "×1,500G" here before the odds are appended.
                    gold_label_.text = "[000000]×" + answer_data_.bet_price.ToString("#,0") + "G";
                }

                //チケット使用可能かどうか
                if (answer_data_.free_ride_id > 0)
                {
                    // The ticket icon is shown only when the answer has a free ride id above zero.
                    ticket_sprite_.alpha = 1.0f;
                }
                else
                {
                    ticket_sprite_.alpha = 0.0f;
                }
            }
            // ベットなしだったら
            else
            {
                // ベットがあることが前提なので, 倍率表示は許可しない
                view_bet_odds_ = false;

                gold_label_.text = "[000000]×";
                // Answers without a bet also hide the badge object's own UISprite.
                ride_badge_.GetComponent<UISprite>().alpha = 0.0f;
            }

            // The odds get one decimal, for example 2.5 shows as "2.5". Rates of 10 or more are
            // wrapped in red, so 12 gives "[ff0000]12.0[-]".
            string odds = answer_data_.odds_rate.ToString("f1");
            // 倍率が10倍以上ならば文字を赤色に変更する
            if (answer_data_.odds_rate >= 10.0)
            {
                odds = "[ff0000]" + answer_data_.odds_rate.ToString("f1") + "[-]";
            }
            // The trailing "[-]" closes the black color opened at the start of the gold label.
            gold_label_.text += odds + "[-]";

            // ベットつきの予言なら
            if (answer_data_.bet_price >= 0)
            {
                // For bet answers, confidence_flag 1 picks the flagged sprite and shows the flag
                // icon; any other value picks the plain sprite and hides the flag.
                arcana_icon_.SetActive(true);
                //アルカナアイコン表示状態をセット
                if (answer_data_.confidence_flag == 1)
                {
                    SetSprite("prophecytest_choices_04");
                    flag_sprite_.alpha = 1.0f;
                }
                else
                {
                    SetSprite("prophecytest_choices_00");
                    flag_sprite_.alpha = 0.0f;
                }
            }
            else
            {
                // Answers without a bet use their own sprite and hide the arcana icon; the flag
                // alpha is left as it was.
                SetSprite("prophecytest_choices_01");
                arcana_icon_.SetActive(false);
            }
        }

        /// <summary>
        /// 倍率とゴールドの切り替え
        /// </summary>
        private void OddsToggleChange()
        {
            // The timer is held at zero for answers without a bet, so their label never switches.
            if (answer_data_.bet_price < 0)
            {
                toglle_timer_ = 0.0f;
                // ベット金額設定の無いものであれば切り替えを許可しない
                return;
            }
            
            toglle_timer_ += Time.deltaTime;
            // With toglle_time_ at 2.0, the 0.5-second fade-out starts at 1.5 seconds and ends as
            // the text switches at 2.0.
            if (toglle_timer_ >= toglle_time_ - 0.5f && !fade_out_flag_)
            {
                // Begin creates or reuses the tween, and from/to are then overridden so the fade
                // runs from full alpha down to zero on label_curve_.
                label_alpha_tween_ = TweenAlpha.Begin(ui_label_.gameObject, 0.5f, 1.0f);
                label_alpha_tween_.from = 1.0f;
                label_alpha_tween_.to = 0.0f;
                label_alpha_tween_.animationCurve = label_curve_;
                // The badge fades with the label only while it is fully visible.
                if (ride_badge_sprite_.alpha == 1.0f)
                {
                    label_alpha_tween_ = TweenAlpha.Begin(ride_badge_.gameObject, 0.5f, 1.0f);
                    label_alpha_tween_.from = 1.0f;
                    label_alpha_tween_.to = 0.0f;
                    label_alpha_tween_.animationCurve = label_curve_;
                }
                fade_out_flag_ = true;
            }
            // At the switch point, the label text flips to the other view and fades back in from
            // zero.
            if (toglle_timer_ >= toglle_time_)
            {
                // 文字切り替え
                if (view_bet_odds_)
                {
                    ui_label_.fontSize = non_toglle_font_size_;
                    ui_label_.text = "[000000]" + answer_data_.answer_word + "[-]";

                    label_alpha_tween_ = TweenAlpha.Begin(ui_label_.gameObject, 0.5f, 1.0f);
                    label_alpha_tween_.from = 0.0f;
                    label_alpha_tween_.to = 1.0f;
                    label_alpha_tween_.animationCurve = label_curve_;
                    
                    view_bet_odds_ = false;
                }
                else
                {
                    // フォントのサイズを少し変更する
                    ui_label_.fontSize = toglle_font_size_;

                    // The text-bank format receives the bet price with thousand separators and the
                    // bet odds with one decimal.
                    ui_label_.text = string.Format(GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "PROPHECY_ANSWER_01").text, answer_data_.bet_price.ToString("#,0"), answer_data_.bet_odds_rate.ToString("f1"));
                    
                    label_alpha_tween_ = TweenAlpha.Begin(ui_label_.gameObject, 0.5f, 1.0f);
                    label_alpha_tween_.from = 0.0f;
                    label_alpha_tween_.to = 1.0f;
                    label_alpha_tween_.animationCurve = label_curve_;
                    // The badge fades back in only when at least one friend rides on this answer.
                    if (badge_num_ > 0)
                    {
                        label_alpha_tween_ = TweenAlpha.Begin(ride_badge_.gameObject, 0.5f, 1.0f);
                        label_alpha_tween_.from = 0.0f;
                        label_alpha_tween_.to = 1.0f;
                        label_alpha_tween_.animationCurve = label_curve_;
                    }

                    view_bet_odds_ = true;
                }

                // Resetting both values restarts the cycle, so each view stays for about two
                // seconds, including its fade.
                toglle_timer_ = 0.0f;
                fade_out_flag_ = false;
            }
        }

        // -------------------------------------------------
        // Unity Functions
        // -------------------------------------------------
        void Update()
        {
            OddsToggleChange();
        }
    }
}
