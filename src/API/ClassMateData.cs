using API;
using Academy;
using LitJson;
using System;
using UnityEngine;
using System.Collections.Generic;


namespace API
{
    /// <summary>
    /// クラスメイト情報取得
    /// </summary>
    [Serializable]
    public class ClassMateData : BaseAPIResponse
    {
        /// <summary> ユーザーID </summary>
        public int userId;

        /// <summary> ユーザー名 </summary>
        public string userName;

        /// <summary> 個人ランク順位 </summary>
        public int privateRank;

        /// <summary> 貢献度 </summary>
        public int contribution;

        /// <summary> 貢献度名（称号） </summary>
        public string degreeOfContribution;

        /// <summary> フレンドフラグ </summary>
        public bool isFriend;

        /// <summary> フレンドID </summary>
        public string friendId;

        /// <summary> クラスランク順位ID </summary>
        public int classRankId;

        /// <summary> クラス順位 </summary>
        public int rank;

        /// <summary> 大アルカナ討伐数 </summary>
        public int bigArcanaPoint;

        /// <summary> クラスカラ－ID </summary>
        public int colorId;

        /// <summary> クラスID </summary>
        public int classId;

        /// <summary> 自己紹介文 </summary>
        public string introduction;

        /// <summary> 称号 </summary>
        public List<DegreeData> degrees;

        /// <summary> 装備データ </summary>
        public EquipmentsData equipments;

        /// <summary> マフラー装備フラグ </summary>
        public int mufflerFlag;

        /// <summary> キャラクターの性別 </summary>
        public int sex;

        /// <summary> 個人最大順位 </summary>
        public int maxPrivateRank;
        /// <summary> クラス最大順位 </summary>
        public int maxClassRank;
        /// <summary> 表示個人順位 </summary>
        public int dispPrivateRank;
        /// <summary> 表示クラス順位 </summary>
        public int dispClassRank;

        /// <summary> 称号 </summary>
        public class DegreeData
        {
            /// <summary> 称号ID </summary>
            public int degreeId;

            /// <summary> 称号名 </summary>
            public string degreeName;
        }

        /// <summary> 装備データ </summary>
        public class EquipmentsData
        {
            /// <summary> 杖装備データ </summary>
            public BodyPartData wand;

            /// <summary> 帽子装備データ </summary>
            public BodyPartData hat;

            /// <summary> 服装装備データ </summary>
            public BodyPartData wear;

            /// <summary> マント装備データ </summary>
            public BodyPartData overcoat;

            /// <summary> 靴装備データ </summary>
            public BodyPartData shoes;

            /// <summary> アクセサリー装備データ </summary>
            public BodyPartData accessory;

            /// <summary> 髪型装備データ </summary>
            public BodyPartData hair;

            /// <summary> 顔装備データ </summary>
            public BodyPartData face;

            /// <summary> マスコット右データ </summary>
            public BodyPartData mascotR;

            /// <summary> マスコット左データ </summary>
            public BodyPartData mascotL;
        }

        /// <summary> 装備データ </summary>
        public class BodyPartData
        {

            /// <summary> アイテムID </summary>
            public int equipId;

            /// <summary> アイテム名 </summary>
            public string equipName;
        }

    }
}
