/*
 * Shows the weekly record. Awake fills the hitrate and successtimes labels from user info and
 * loads the fixed texts. Awake and every Update call SetRankedPosition, which writes the rank
 * text, moves the my_position marker along a banded scale and prints the week's start and end as
 * month/day. OnDestroy clears the ranking button's delegates after the base cleanup.
 */
using UnityEngine;
using Academy.Common;
using Academy.UI;
using System;
using System.Collections.Generic;

namespace Academy.MyRecord
{
    /// <summary>
    /// My record rank.
    /// </summary>
    public class MyRecordRank : MyRecordLabel
    {
        /// <summary>
        /// Number_label.
        /// </summary>
        [SerializeField]
        private UILabel[] num_label;

        /// <summary>
        /// My position.
        /// </summary>
        [SerializeField]
        private Transform my_position;

        /// <summary>
        /// Current_text.
        /// </summary>
        [SerializeField]
        private UILabel current_text;

        /// <summary>
        /// Period_text.
        /// </summary>
        [SerializeField]
        private UILabel period_text;

        /// <summary>
        /// Ranking_button_.
        /// </summary>
        [SerializeField]
        private DecisionButton ranking_button_;
        /// <summary>
        /// Gets the ranking_button.
        /// </summary>
        /// <value>The ranking_button.</value>
        public DecisionButton ranking_button
        {
            get { return ranking_button_; }
        }

        /// <summary> The description label.</summary>
        [SerializeField] private UILabel description_label_;

        /// <summary> The special label.</summary>
        [SerializeField] private UILabel special_label_;

        /// <summary> The excellence label.</summary>
        [SerializeField] private UILabel excellence_label_;

        /// <summary> The current label.</summary>
        [SerializeField] private UILabel current_label_;

        /// <summary> The update time label.</summary>
        [SerializeField] private UILabel update_time_label_;

        /// <summary> The reward_label_list.</summary>
        [SerializeField]
        private List<UILabel> reward_label_list_ = new List<UILabel>();

        private MyRecordController myrec_;

        /// <summary>
        /// 記録.
        /// </summary>
        private class Record
        {
            /// <summary>
            /// The times.
            /// </summary>
            public List<int> times = new List<int>();

            /// <summary>
            /// The user_info_data.
            /// </summary>
            private Common.UserParameter.UserInfoData user_info_data = GameSystem.user.user_info;

            /// <summary>
            /// Initialize this instance.
            /// </summary>
            public void Initialize()
            {
                times.Add(user_info_data.weekly_info.hitrate);
                times.Add(user_info_data.weekly_info.successtimes);
            }
        }

        //----------------------
        //	MonoBehaviour 
        //----------------------

        void Awake()
        {
            Record record = new Record();
            record.Initialize();
            // times holds hitrate at [0] and successtimes at [1], so num_label can have at most
            // two entries.
            for (int i = 0; i < num_label.Length; i++)
            {
                num_label[i].text = record.times[i].ToString();
            }

            // 自分の順位
            SetRankedPosition();

            // マイ記録-表示
            // マイ記録-説明
            description_label_.text = GameTextBank.GameTextList.GetTable("MyRecord", "MY_RECORD_TEXT_01").text;
            // マイ記録-特級
            special_label_.text = GameTextBank.GameTextList.GetTable("MyRecord", "MY_RECORD_TEXT_02").text;
            // マイ記録-優等
            excellence_label_.text = GameTextBank.GameTextList.GetTable("MyRecord", "MY_RECORD_TEXT_03").text;
            // マイ記録-現在
            current_label_.text = GameTextBank.GameTextList.GetTable("MyRecord", "MY_RECORD_TEXT_05").text;
            // マイ記録-更新時間
            update_time_label_.text = GameTextBank.GameTextList.GetTable("MyRecord", "MY_RECORD_TEXT_07").text;

            // マイ記録-ランキング報酬
            foreach (var i in reward_label_list_)
            {
                i.text = GameTextBank.GameTextList.GetTable("MyRecord", "MY_RECORD_TEXT_06").text;
            }

        }

        void Update()
        {
            // This runs every frame, so changes to weekly_info show without reopening the screen.
            // Each call also re-reads the text table and re-parses both dates.
            SetRankedPosition();
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            // DelegateClear removes the button's handlers before the reference is dropped; the
            // null check covers an unassigned button.
            if (ranking_button_ != null)
            {
                ranking_button_.DelegateClear();
                ranking_button_ = null;
            }
        }

        /// <summary>
        /// Sets the ranked position.
        /// </summary>
        private void SetRankedPosition()
        {
            var user_info_data = GameSystem.user.user_info;

            // The marker's y runs from range_max (168) at rank 1 toward range_low (-186) near rank
            // 100, in three bands with different step sizes.
            float range_max = 168;
            float range_mid = 100;
            float range_mid_low = -20;
            float range_low = -186;
            float range_max_times = 50;
            float range_mid_times = 15;

            int rank = user_info_data.weekly_info.nowRecord;
            float rank_position = 0;

            // One step is added per rank above 1. Ranks 1-14 step 68/14 ≈ 4.857, ranks 15-50 step
            // 120/35 ≈ 3.429, and ranks above 50 (skipping i = 99) step 166/49 ≈ 3.388. Rank 15
            // lands at y = 100, rank 51 at about -23.4 and rank 100 at about -186.0. Rank 0 or 1
            // adds nothing and stays at 168.
            for (int i = 1; i < rank; i++)
            {
                if (i < range_mid_times)
                {
                    rank_position += (range_max - range_mid) / (range_mid_times - 1);
                }
                else if (i <= range_max_times)
                {
                    rank_position += (range_mid - range_mid_low) / (range_max_times - range_mid_times);
                }
                else if (i != 99)
                {
                    rank_position += (range_mid_low - range_low) / (range_max_times - 1);
                }
            }

            // Ranks 0 and 100 both format with 1. Ranks 1-50 use TEXT_01 with the rank itself, and
            // ranks above 50 use TEXT_02 with 100 - rank, so rank 70 shows 30.
            if (rank == 0)
            {
                current_text.text = string.Format(GameTextBank.GameTextList.GetTable("MyRecord", "MYRECORD_RANK_TEXT_01").text, 1);
            }
            else if (rank == 100)
            {
                current_text.text = string.Format(GameTextBank.GameTextList.GetTable("MyRecord", "MYRECORD_RANK_TEXT_02").text, 1);
            }
            else if (rank <= 50)
            {
                current_text.text = string.Format(GameTextBank.GameTextList.GetTable("MyRecord", "MYRECORD_RANK_TEXT_01").text, rank.ToString());
            }
            else
            {
                current_text.text = string.Format(GameTextBank.GameTextList.GetTable("MyRecord", "MYRECORD_RANK_TEXT_02").text, (100 - rank).ToString());
            }
            // Only y changes; x is kept and z is forced to 0.
            my_position.localPosition = new Vector3(my_position.localPosition.x, range_max - rank_position, 0);
            DateTime start_date = DateTimeConvert(user_info_data.weekly_info.startDate);
            DateTime end_date = DateTimeConvert(user_info_data.weekly_info.endDate);
            // Dates print as month/day pairs joined by a full-width tilde, with no year.
            period_text.text = start_date.Month + "/" + start_date.Day + "～" + end_date.Month + "/" + end_date.Day;
        }

        /// <summary>
        /// Numbers the name of the byte wide change.
        /// </summary>
        /// <returns>The byte wide change.</returns>
        /// <param name="num">Number.</param>
        string NumberByteChangeWide(string num)
        {
            // Each ASCII digit maps to its full-width form and other characters are left as they
            // are. The order does not matter, because no replacement produces an ASCII digit.
            num = num.Replace("1", "１");
            num = num.Replace("2", "２");
            num = num.Replace("3", "３");
            num = num.Replace("4", "４");
            num = num.Replace("5", "５");
            num = num.Replace("6", "６");
            num = num.Replace("7", "７");
            num = num.Replace("8", "８");
            num = num.Replace("9", "９");
            num = num.Replace("0", "０");
            return num;
        }

        /// <summary>
        /// 日付データを変換する.
        /// </summary>
        /// <returns>The time convert.</returns>
        DateTime DateTimeConvert(string in_date)
        {
            // Hyphens become slashes before DateTime.Parse, which reads the string with the
            // current culture and throws FormatException if it cannot parse it.
            string date = in_date.Replace("-", "/");
            return DateTime.Parse(date);
        }

        string DateInterdiction(string date)
        {
            // Hyphens become slashes, and every occurrence of the current year followed by a slash
            // is removed.
            return date.Replace("-", "/").Replace(DateTime.Now.Year.ToString() + "/", string.Empty);
        }

        MyRecordController myrec
        {
            get
            {
                // The controller is cached lazily. If the scene controller is not a
                // MyRecordController, the as-cast yields null and the lookup is retried on the
                // next access.
                if (myrec_ == null)
                {
                    myrec_ = GameSystem.scene_controller as MyRecordController;
                }
                return myrec_;
            }
        }
    }
}
