using API;
using Academy;
using LitJson;
using System;
using UnityEngine;
using System.Collections.Generic;


namespace API
{
    /// <summary>
    /// クラスツイート取得
    /// </summary>
    [Serializable]
    public class ClassTweetData : BaseAPIResponse
    {
        /// <summary> クラスのツイート </summary>
        public List<TweetsData> tweets = new List<TweetsData>();


        /// <summary> ツイート情報 </summary>
        public class TweetsData
        {
            /// <summary> ユーザーの名前 </summary>
            public string name;

            /// <summary> ユーザーのアカウント </summary>
            public string account;

            /// <summary> ツイート内容 </summary>
            public string text;

            /// <summary> ツイートの時間 </summary>
            public int tweetDate;
        }

    }
}
