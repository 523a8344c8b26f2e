/*
 * Fills the record table when the object starts. Record_elements copies twelve user counters into
 * a list of doubles. Start hands the first ten of them, formatted, to
 * MyRecordLabel.ObjectPlusLabel, which spawns a number label beside the matching record_head
 * entry. Two separate labels show the best record ranking and best hit magnification directly.
 */
using UnityEngine;
using Academy.Common;
using System.Collections.Generic;

namespace Academy.MyRecord
{
    /// <summary>
    /// マイ記録のTableの記録読み込みマネージャー.
    /// </summary>
    public class MyRecordTableManager : PoolControllerBace
    {
        /// <summary> The record_element.</summary>
        private class Record_elements
        {
            /// <summary> The number_list.</summary>
            public List<double> number_list = new List<double>();

            /// <summary> The user_info_data.</summary>
            private Common.UserParameter.UserInfoData user_info_data = GameSystem.user.user_info;

            /// <summary>
            /// Initialize this instance.
            /// </summary>
            public void Initialize()
            {
                // The list order is the display order: index i pairs with record_head[i]. Doubles
                // let the integer counts and the two rates share one list.
                number_list.Add(user_info_data.loginCnt);
                number_list.Add(user_info_data.totalPrediction);
                number_list.Add(user_info_data.hittimes);
                number_list.Add(user_info_data.hitrate);
                number_list.Add(user_info_data.successtimes);
                number_list.Add(user_info_data.successHitRate);
                number_list.Add(user_info_data.totalBattle);
                number_list.Add(user_info_data.arcanaCaptureCnt);
                number_list.Add(user_info_data.subdualtimes);
                number_list.Add(user_info_data.rareGachaCnt);
                number_list.Add(user_info_data.classMaxRanking);
                number_list.Add(user_info_data.maxRanking);
            }
        }

        /// <summary> The label_obj.</summary>
        [SerializeField]
        GameObject label_obj;

        /// <summary> The record_head.</summary>
        [SerializeField]
        GameObject[] record_head;

        /// <summary> The best_record_max_rank_.</summary>
        [SerializeField] private UILabel best_record_max_rank_;

        /// <summary> The best_hit_rate_.</summary>
        [SerializeField] private UILabel best_hit_rate_;

        /// <summary>The label_.</summary>
        private MyRecordLabel label_;

        //---------------------
        // MonoBehaviourMethod
        //---------------------

        void Start()
        {
            // label_obj must carry a MyRecordLabel, because every ObjectPlusLabel call below
            // spawns from it.
            label_ = label_obj.GetComponent<MyRecordLabel>();
            Record_elements record_num = new Record_elements();
            // A best ranking of 0 or less shows "-". The magnification always shows two decimals,
            // so 1.5 appears as "1.50".
            best_record_max_rank_.text = "[000000]" + (GameSystem.user.user_info.bestRecordRanking <= 0 ? "-" : GameSystem.user.user_info.bestRecordRanking.ToString("#,0")) + "[-]";
            best_hit_rate_.text = "[000000]" + GameSystem.user.user_info.bestHitMagnification.ToString("0.00") + "[-]";
            // Initialize must run before number_list is read, because the list starts empty.
            record_num.Initialize();
            // record_head needs at least ten entries. Counts use "#,0", so 1234 becomes "1,234",
            // and every label uses font size 26 at x 165 from its heading.
            label_.ObjectPlusLabel(record_head[0], record_num.number_list[0].ToString("#,0"), 26, 165);
            label_.ObjectPlusLabel(record_head[1], record_num.number_list[1].ToString("#,0"), 26, 165);
            label_.ObjectPlusLabel(record_head[2], record_num.number_list[2].ToString("#,0"), 26, 165);
            // The two rate entries, hitrate and successHitRate, go through Utility.ToRoundDown
            // with 2 before "0.00" formatting, so they always show two decimals.
            label_.ObjectPlusLabel(record_head[3], Utility.ToRoundDown(record_num.number_list[3], 2).ToString("0.00"), 26, 165);
            label_.ObjectPlusLabel(record_head[4], record_num.number_list[4].ToString("#,0"), 26, 165);
            label_.ObjectPlusLabel(record_head[5], Utility.ToRoundDown(record_num.number_list[5], 2).ToString("0.00"), 26, 165);
            label_.ObjectPlusLabel(record_head[6], record_num.number_list[6].ToString("#,0"), 26, 165);
            label_.ObjectPlusLabel(record_head[7], record_num.number_list[7].ToString("#,0"), 26, 165);
            label_.ObjectPlusLabel(record_head[8], record_num.number_list[8].ToString("#,0"), 26, 165);
            label_.ObjectPlusLabel(record_head[9], record_num.number_list[9].ToString("#,0"), 26, 165);
        }

    }
}
