using API;
using Academy;
using LitJson;
using System;
using UnityEngine;
using System.Collections.Generic;


namespace API
{
    /// <summary>
    /// 個人ランキング情報取得
    /// </summary>
    [Serializable]
    public class ClassPrivateRankingData : BaseAPIResponse
    {
        /// <summary> ランキング情報 </summary>
        public List<PrivateRankingData> ranks;
        /// <summary> 情報取得時刻 </summary>
        public string summaryTime;
        /// <summary> 個人最大ランキング </summary>
        public int maxRank;

        /// <summary> 個人ランキングデータ </summary>
        public class PrivateRankingData
        {
            /// <summary> 順位 </summary>
            public int rank;
            /// <summary> ユーザー名 </summary>
            public string userName;
            /// <summary> レベル </summary>
            public int level;
            /// <summary> アイコンURL </summary>
            public string iconSrc;
            /// <summary> クラスID </summary>
            public int classId;
            /// <summary> クラス順位ID </summary>
            public int classRankId;
            /// <summary> クラスカラ－ID </summary>
            public int colorId;
            /// <summary> 貢献度 </summary>
            public int contribution;
            /// <summary> 自分か確認用 </summary>
            public bool isMySelf;
            /// <summary> ユーザーID </summary>
            public int userId;
            /// <summary> フレンド確認用 </summary>
            public bool isFriend;
            /// <summary> 表示順位確認 </summary>
            public int dispRank = -1;
        }

    }
}
