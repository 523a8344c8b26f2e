using API;
using Academy;
using LitJson;
using System;
using UnityEngine;
using System.Collections.Generic;


namespace API
{
    /// <summary>
    /// クラスランキング情報取得
    /// </summary>
    [Serializable]
    public class ClassClassRnakingData : BaseAPIResponse
    {
        /// <summary> ランキング情報 </summary>
        public List<ClassRankingData> ranks;
        /// <summary> 情報取得時刻 </summary>
        public string summaryTime;
        /// <summary> クラス最大ランキング </summary>
        public int maxRank;


        /// <summary>
        /// dispRank starts at -1, so a reply without that key can be told apart from a real rank.
        /// </summary>
        public class ClassRankingData
        {
            /// <summary> 順位 </summary>
            public int rank;
            /// <summary> クラス順位ID </summary>
            public int classRankId;
            /// <summary> クラスID </summary>
            public int classId;
            /// <summary> クラスカラ－ID </summary>
            public int colorId;
            /// <summary> 大アルカナ討伐回数 </summary>
            public int bigArcanaPoint;
            /// <summary> 自クラスフラグ </summary>
            public bool isMyClass;
            /// <summary> 表示順位確認 </summary>
            public int dispRank = -1;
        }
    }
}
