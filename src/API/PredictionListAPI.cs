/*
 * Defines the prediction-mail list reply types and the API that fetches them from
 * "prediction/list". A call sends a request with no extra fields. After the base class has handled
 * the reply, GetPredictionData hands the parsed prediction list to callers.
 */
using UnityEngine;
using System;
using LitJson;
using Academy;
using System.Collections.Generic;

namespace API
{
    /// <summary>
    /// 占いメール一覧
    /// </summary>
    [Serializable]
    public class PredictionTestList : BaseAPIResponse
    {
        public List<PredictionData> prediction;
    }

    [Serializable]
    public class PredictionData
    {
        public int id;
        public int newFlag;
        public int predictFlag;
        public int type;
        public uint time;
        public string head;
        public string detail;
        public string jan;
        public int releaseDate;
        public int odsFixingTime;
        public int onceAnswerFlag;
        public List<AnswerList> answerlist;
        /// <summary>
        /// This resolves to the nested PredictionData.FriendData below, not to the top-level
        /// API.FriendData, because C# finds nested types first. The nested one lacks the
        /// friendAmount, friendAnserId and friendConfidentFlg fields.
        /// </summary>
        public List<FriendData> friend;
        public EnemyData enemy;
        public int predictionPossibleCnt;
        /// <summary>
        /// Initialised to "0", so a PredictionData built without a value for this field holds that
        /// string instead of null.
        /// </summary>
        public string          tweetId       = "0";

        [Serializable]
        public class AnswerList
        {
            public int id;
            public string text;
            public int amount;
            public double amountOds;
            public int confidenceFlag;
            public int freeRideTo;
        }

        [Serializable]
        public class EnemyData
        {
            public int suit;
            public int number;
            public int rank;
        }

        [Serializable]
        public class FriendData
        {
            public int friendId;
            public double friendAllPercent;
            public double friendJanePercent;
            public int friendLevel;
            public string friendName;
            public string iconSrc;
            public List<FriendAnswerData> friendAnswers;
        }

        [Serializable]
        public class FriendAnswerData
        {
            public int freeRideTo;
            public int friendAmount;
            public int friendConfidentFlg;
            public int friendFreeRidden;
            public int friendAnserId;
        }
    }

    public class PredictionListAPI
        : APIBase<BaseAPIRequest, PredictionTestList>
    {
        public const string RequestPoint = "prediction/list";

        public PredictionListAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath(RequestPoint);

            error = OnError;
            complete = OnComplete;
        }

        #region postパラメーター

        public class PostParam : BaseAPIRequest
        {

        }

        #endregion

        protected override byte[] GetRequestData()
        {
            // AES receives no callback, so this method puts nothing into the request beyond what
            // AES and the base class add themselves.
            AES(null);

            return form.data;
        }

        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);
        }

        /// <summary>
        /// Returns the list held by the current reply object, not a copy, so edits made by callers
        /// change the stored data.
        /// </summary>
        public List<PredictionData> GetPredictionData()
        {
            return data.prediction;
        }
    }

}
