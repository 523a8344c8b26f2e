/*
 * Scroll-list controller for record ranking entries, whose fetching is driven by a
 * RecordRankingState machine. Initialize resets the requested start rank and count to 0.
 * StartRecordRanking stores the end callback and moves the machine to its initial state, which at
 * once sends a ranking request built from begin_rank and rank_count.
 */
namespace Academy.RecordRanking
{
    #region using

    using System;
    using API;
    using Common;
    using UI;
    using UnityEngine;

    #endregion // using

    /// <summary>
    /// ランキングコントローラー.
    /// </summary>
    public class RecordRankingController : BaseUpdateScrollList<RecodeRankingData.RecodeData>
    {
        #region field

        [SerializeField]
        private UILabel summary_time_label_;

        [SerializeField]
        private RecordRankingState state_;

        private System.Action record_ranking_end_;

        #endregion // field

        #region property

        /// <summary>
        /// 記録ランキング終了時のコールバック.
        /// </summary>
        public System.Action record_ranking_end
        {
            get
            {
                return record_ranking_end_;
            }
        }
        
        #endregion // property

        #region public method

        /// <summary>
        /// 初期化.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            begin_rank = 0;
            rank_count = 0;
        }

        /// <summary>
        /// ランキング開始.
        /// </summary>
        public void StartRecordRanking( System.Action in_record_ranking_end )
        {
            // Replaced on each start, so only the latest callback is kept.
            record_ranking_end_ = in_record_ranking_end;
            state_.SetState<RecordRankingState.InitializeState>();
        }

        #endregion // public method
    }
}
