using API;
using Academy;
using LitJson;
using System;
using UnityEngine;
using System.Collections.Generic;


namespace API
{
    /// <summary>
    /// クラスランキングログ取得
    /// </summary>
    [Serializable]
    public class ClassRankingLogData : BaseAPIResponse
    {
        /// <summary> ランキングのログ </summary>
        public List<RankingLogData> classRankingLogs;

        /// <summary> ランキングのログデータ </summary>
        public class RankingLogData
        {
            /// <summary> ユーザー名 </summary>
            public string userName;

            /// <summary> アルカナ名 </summary>
            public string arcanaName;

            /// <summary> レベル </summary>
            public int level;

            /// <summary> 結果 </summary>
            public RankingLogResultData result;

            /// <summary> 発見日時 </summary>
            public string actionTime;

            /// <summary> ユーザーID </summary>
            public uint userId;
        }

        /// <summary> ランキングログ結果 </summary>
        public class RankingLogResultData
        {
            /// <summary> 種類 </summary>
            public int type;

            /// <summary> Damage </summary>
            public int damage;
        }
    }
}
