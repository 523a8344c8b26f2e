/*
 * Shows the prize breakdown for a prophecy result. AnswerOddsResultSet fills in the bet, odds and
 * free-ride numbers, credits the payout to the header at once, and slides four rows in from the
 * left with staggered delays. When the last row lands, Update adds a time-scaled step each frame
 * to both the displayed payout and the displayed running total until the payout reaches its final
 * value. The skip button jumps straight to the final values. At the end the manager's next button
 * appears, and if there was a payout, the looping count sound and the gold effect stop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Academy.GameData;
using Academy.UI;
using Academy.Common;
using CRI;

namespace Academy.Answer
{
    public class AnswerOddsResult : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.GameObject skip_button_object_;
        [SerializeField]
        Academy.UI.ButtonTemplate skip_button_;

        [SerializeField]
        UnityEngine.GameObject bet_total_hit_object_;
        [SerializeField]
        Academy.Common.SpriteNumber bet_number_;
        [SerializeField]
        Academy.Common.SpriteNumber total_bet_number_;

        [SerializeField]
        UnityEngine.GameObject odd_bonus_object_;
        [SerializeField]
        Academy.Common.SpriteNumber big_odds_number_;
        [SerializeField]
        Academy.Common.SpriteNumber min_odds_number_;

        [SerializeField]
        UnityEngine.GameObject free_bonus_object_;
        [SerializeField]
        UnityEngine.GameObject free_odds_obj_;
        [SerializeField]
        UnityEngine.GameObject free_non_line_obj_;
        [SerializeField]
        Academy.Common.SpriteNumber free_ride_num_;
        [SerializeField]
        Academy.Common.SpriteNumber free_big_num_;
        [SerializeField]
        Academy.Common.SpriteNumber free_min_num_;

        [SerializeField]
        Academy.Common.SpriteNumber get_number_;

        [SerializeField]
        UnityEngine.GameObject now_money_object_;
        [SerializeField]
        Academy.Common.SpriteNumber now_momey_number_;

        [SerializeField]
        UnityEngine.GameObject flag_obj_;

        /// <summary>
        /// Roughly the seconds the count-up takes, since each frame adds deltaTime / gauge_time_ of
        /// the payout.
        /// </summary>
        [SerializeField]
        float gauge_time_;

        AnswerManager manager_;

        /// <summary>
        /// The question's giveaway amount, which is the final value the payout counter stops at.
        /// </summary>
        int get_num_;
        /// <summary>
        /// The payout and running total currently displayed; Update steps both by the same amount.
        /// </summary>
        int view_get_num_;
        int view_now_num_;
        /// <summary>
        /// The question's total amount, which is the value the running total is snapped to when
        /// counting ends.
        /// </summary>
        int total_num_;

        /// <summary>
        /// Set only when the slide-in finishes, and cleared once the count reaches the payout.
        /// </summary>
        bool count_down_flag_;

        /// <summary>
        /// Assigned only when the payout is positive, and stopped only in that same case.
        /// </summary>
        CriAtomExPlayback loop_se_;

        GameObject money_eff_obj_;

        /// <summary>
        /// Effects spawned here; DespownCreateEffect returns each of them to the effect manager and
        /// empties the list.
        /// </summary>
        List<Transform> create_trans_list_ = new List<Transform>();

        /// <summary>
        /// Starts hidden; AnswerOddsResultSet shows it. The gold effect is spawned only once, while
        /// money_eff_obj_ is null.
        /// </summary>
        public void Initialize(AnswerManager manager)
        {
            manager_ = manager;
            gameObject.SetActive(false);
            CreateEffectSet();
            skip_button_.SetDelegate(AnswerOddsSkip);
        }

        public void AnswerOddsResultSet(ProphecyAnswerData data, List<ProphecyAnswerData> data_list)
        {
            ProphecyData now_question_data = manager_.scene_controller_.GetQuestionData();

            // Doubles the rate on the passed answer object itself, so the doubled value is visible
            // to anyone else holding that object.
            if (manager_.scene_controller_.AnswerConfidenceHitCheck())
                data.bet_odds_rate *= 2;

            gameObject.SetActive(true);
            float bat_odds_rate = (float)data.bet_odds_rate;

            // The rate is split into an integer part and its first decimal digit through a decimal
            // remainder. For example, 2.5 shows as 2 and 5, and 2.57 as 2 and 5.
            big_odds_number_.SetNum(Mathf.FloorToInt((float)data.bet_odds_rate));
            min_odds_number_.SetNum((int)((decimal)data.bet_odds_rate % 1 * 10));

            bet_number_.SetNum(data.bet_price);

            //回収額
            get_num_ = now_question_data.giveawayAmount;
            //全体の予言大の金額
            total_num_ = now_question_data.totalAmount;

            flag_obj_.SetActive(manager_.scene_controller_.AnswerConfidenceHitCheck());

            // Bets from every answer are added up; negative bet prices are left out.
            int total_get_bet = 0;
            for (int cnt = 0; cnt < data_list.Count; cnt++)
            {
                if (data_list[cnt].bet_price >= 0)
                    total_get_bet = total_get_bet + data_list[cnt].bet_price;
            }
            total_bet_number_.SetNum(total_get_bet);

            //現ベット数更新
            GameSystem.header.IncreaseMoneyNum(get_num_);
            //現ベット数を加算する前までの金額
            view_now_num_ = now_question_data.totalAmount - now_question_data.giveawayAmount;
            now_momey_number_.SetNum(now_question_data.totalAmount - now_question_data.giveawayAmount);

            if (data.cnt_free_ridden <= 0)
            {
                free_odds_obj_.SetActive(false);
                free_non_line_obj_.SetActive(true);
            }
            else if (data.cnt_free_ridden > 0)
            {
                free_odds_obj_.SetActive(true);
                free_non_line_obj_.SetActive(false);
                free_ride_num_.SetNum(data.cnt_free_ridden);
                // Adding 10 produces a two-digit value whose digits fill the big and small slots.
                // For example, 3 free rides gives 13, shown as 1 and 3.
                int bonus_num = 10 + data.cnt_free_ridden;
                free_big_num_.SetNum(int.Parse(bonus_num.ToString().Substring(0, 1)));
                free_min_num_.SetNum(int.Parse(bonus_num.ToString().Substring(1, 1)));
            }

            OddsResultAnimation();
        }

        public void AnswerOddsDesable()
        {
            gameObject.SetActive(false);
        }

        public void DespownCreateEffect()
        {
            for (int cnt = 0; cnt < create_trans_list_.Count; cnt++)
            {
                // Each effect is switched back on before being handed to the effect manager.
                create_trans_list_[cnt].gameObject.SetActive(true);
                manager_.scene_controller_.effect_manager.Despawn(create_trans_list_[cnt]);
            }
            create_trans_list_.Clear();
        }

        void CreateEffectSet()
        {
            if (money_eff_obj_ == null)
            {
                Transform trans = manager_.scene_controller_.effect_manager.Create("ef_answer_gold_get");
                trans.gameObject.SetActive(false);
                trans.parent = transform;
                // Scaled up to 568 on each axis and pinned near the lower-right of this view.
                trans.localScale = new Vector3(568, 568, 568);
                trans.localPosition = new Vector3(306f, -307f, 0f);
                money_eff_obj_ = trans.gameObject;
                create_trans_list_.Add(trans);
            }
        }

        void AnswerOddsSkip(int flag)
        {
            // Jumps the displayed values to their finals; the next Update then takes the end
            // branch, because the step is at least 1.
            view_get_num_ = get_num_;
            view_now_num_ = total_num_;
        }

        /// <summary>
        /// Four rows slide in from x = -1000, starting at delays of 0, 0.1, 0.2 and 0.5 seconds.
        /// Each plays the bar sound when it starts, and the last calls OddsResultAnimationEnd when
        /// it finishes. The callbacks are found by name on this gameObject.
        /// </summary>
        void OddsResultAnimation()
        {
            Hashtable args = new Hashtable();
            float psoition_x = -1000;
            args.Add("islocal", true);
            args.Add("x", psoition_x);
            args.Add("time", 0.3f);
            args.Add("easetype", iTween.EaseType.easeOutQuart);
            args.Add("onstart", "BarSePlay");
            args.Add("onstarttarget", gameObject);
            iTween.MoveFrom(bet_total_hit_object_, args);
            args.Clear();
            args.Add("islocal", true);
            args.Add("x", psoition_x);
            args.Add("time", 0.3f);
            args.Add("delay", 0.1f);
            args.Add("easetype", iTween.EaseType.easeOutQuart);
            args.Add("onstart", "BarSePlay");
            args.Add("onstarttarget", gameObject);
            iTween.MoveFrom(odd_bonus_object_, args);
            args.Clear();
            args.Add("islocal", true);
            args.Add("x", psoition_x);
            args.Add("time", 0.3f);
            args.Add("delay", 0.2f);
            args.Add("easetype", iTween.EaseType.easeOutQuart);
            args.Add("onstart", "BarSePlay");
            args.Add("onstarttarget", gameObject);
            iTween.MoveFrom(free_bonus_object_, args);
            args.Clear();
            args.Add("islocal", true);
            args.Add("x", psoition_x);
            args.Add("time", 0.3f);
            args.Add("delay", 0.5f);
            args.Add("easetype", iTween.EaseType.easeOutQuart);
            args.Add("onstart", "BarSePlay");
            args.Add("onstarttarget", gameObject);
            args.Add("oncomplete", "OddsResultAnimationEnd");
            args.Add("oncompletetarget", gameObject);
            iTween.MoveFrom(now_money_object_, args);
        }

        /// <summary>
        /// Starts the count-up. The coin loop and effect run only when there is something to count.
        /// </summary>
        void OddsResultAnimationEnd()
        {
            count_down_flag_ = true;
            if (get_num_ > 0)
            {
                money_eff_obj_.SetActive(true);
                loop_se_ = AtomAudioPlayer.Play("ANSWER_ODDS_MONEY_COUNT", true);
            }
            skip_button_object_.SetActive(true);
        }

        void BarSePlay()
        {
            CRI.AtomAudioPlayer.Play("ANSWER_ODDS_BAR", false);
        }

        void OnDestroy()
        {
            skip_button_.DelegateClear();
            money_eff_obj_ = null;
        }

        void Update()
        {
            if (count_down_flag_)
            {
                // For example, a payout of 3000, gauge_time_ of 2 and a 0.016-second frame give 24
                // per frame. The minimum of 1 means even a zero payout finishes on the first
                // frame.
                int add_num = (int)(Time.deltaTime * get_num_ / gauge_time_);
                if (add_num <= 0)
                    add_num = 1;
                view_get_num_ += add_num;
                view_now_num_ += add_num;

                //　回収額以上
                if ((view_get_num_) >= (get_num_))
                {
                    count_down_flag_ = false;
                    view_get_num_ = get_num_;
                    // The values are snapped, so overshoot from the last step never shows.
                    view_now_num_ = total_num_;
                    skip_button_object_.SetActive(false);
                    manager_.NextStateButtonActive(true);
                    if (get_num_ > 0)
                    {
                        AtomAudioPlayer.Play("ANSWER_ODDS_MONEY_COUNT_END", false);
                        loop_se_.Stop();
                        money_eff_obj_.SetActive(false);
                    }
                }
                get_number_.SetNum(view_get_num_);
                now_momey_number_.SetNum(view_now_num_);
            }
        }
    }
}
