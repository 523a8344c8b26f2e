using API;
using Academy;
using LitJson;
using System;
using UnityEngine;
using System.Collections.Generic;


namespace API
{
    /// <summary>
    /// クラス部屋情報取得
    /// </summary>
    [Serializable]
    public class ClassRoomInformationData : BaseAPIResponse
    {
        /// <summary> クラスID </summary>
        public int classId;
        /// <summary> クラスカラーID </summary>
        public int colorId;
        /// <summary> クラス報酬ID </summary>
        public int classRankId;
        /// <summary> クラス順位 </summary>
        public int rank;
        /// <summary> 個人順位 </summary>
        public int privateRank;
        /// <summary> クラス表示順位 </summary>
        public int dispClassRank;
        /// <summary> 個人表示順位 </summary>
        public int dispPrivateRank;
        /// <summary> 貢献度 </summary>
        public int contribution;
        /// <summary> クラスポイント計 </summary>
        public int classTotal;
        /// <summary> 大アルカナ討伐回数 </summary>
        public int bigArcanaPoint;
        /// <summary> 予言諸侯 </summary>
        public List<UserData> users;
        /// <summary> 卒業人数 </summary>
        public int graduatingClass;
        /// <summary> 対戦スケジュール </summary>
        public List<SchedulesData> schedules = new List<SchedulesData>();

        /// <summary> ユーザーデータ </summary>
        public class UserData : IComparable
        {

            /// <summary> ユーザーID </summary>
            public uint userId;
            /// <summary> 性別 </summary>
            public int sex;
            /// <summary> アイコンURL </summary>
            public string iconSrc;
            /// <summary> ユーザー名</summary>
            public string userName;
            /// <summary> レベル</summary>
            public int level;
            /// <summary> 貢献度名(称号)</summary>
            public string degreeOfContribution;
            /// <summary> 称号</summary>
            public int degreeId;
            /// <summary> 称号名</summary>
            public string degreeName;
            /// <summary> 自己紹介文 </summary>
            public string introduction;
            /// <summary> フレンドか </summary>
            public bool isFriend;

            /// <summary>
            /// Orders users by userId. The ids are unsigned, so the subtraction is done in uint
            /// before the cast to int.
            /// </summary>
            public int CompareTo(System.Object obj)
            {
                // The argument is cast straight to UserData. Passing any other type throws
                // InvalidCastException.
                return (int)(userId - ((UserData)obj).userId);
            }
        }

        /// <summary> 対戦スケジュール </summary>
        public class SchedulesData
        {
            /// <summary> 開始時間 </summary>
            public uint startTime;

            /// <summary> 終了時間 </summary>
            public uint endTime;

            /// <summary> ぼかし解除時間 </summary>
            public uint blurTime;

            /// <summary> 対戦スケジュール対戦中か </summary>
            public bool nowBattle;

            /// <summary> 現在時刻 </summary>
            public uint nowTime;

            /// <summary> この対戦で撃破された占い師のユーザーID </summary>
            public int koUserId = -1;

            /// <summary> この対戦で発見された占い師のユーザーID </summary>
            public int foundUserId = -1;
        }

    }
}
