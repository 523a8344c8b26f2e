/*
 * Defines the result-detail reply for a prediction and the API that fetches it from
 * "prediction/answer". The reply nests one AnswerData that holds the answer choices, the correct
 * entries, the user answer rows and the caller's updated stats. number and predictId appear in all
 * three lists, so a caller can line up choices, correct answers and user answers through those two
 * fields.
 */
using UnityEngine;
using System;
using LitJson;
using Academy;

namespace API
{
    /// <summary>
    /// 結果照会詳細画面
    /// </summary>
    [Serializable]
    public class PredictionAnswerList : BaseAPIResponse
    {
        public AnswerData prediction;
    }

    [Serializable]
    public class AnswerData
    {
        /// <summary>
        /// The generic list types are written with their full namespace because this file has no
        /// using directive for System.Collections.Generic.
        /// </summary>
        public System.Collections.Generic.List<AnswerList> answerList;
        public System.Collections.Generic.List<CorrectList> correctList;
        public System.Collections.Generic.List<UserAnsList> userAnsList;
        public string head            ;
        public string detail          ;
        public int    type            ;
        public int    id              ;
        public string janAnswer       ;
        public UserInfo user_info     ;
        public int giveawayAmount     ;
        public int totalAmount        ;
        public int friendBonus        ;
        public bool cancelFlag        ;

        [Serializable]
        public class AnswerList
        {
            public int    id      ;
            public int    number  ;
            public double odsDefault ;
            public int    predictId ;
            public string text      ;
        };

        [Serializable]
        public class CorrectList
        {
            public int number  ;
            public int predictId ;
        }

        [Serializable]
        public class UserAnsList
        {
            public int bet        ;
            public int freeRideTo ;
            public int number     ;
            public double ods        ;
            public int predictId  ;
            public int userId     ;
            public int confidenceFlag ;
            public int cntFreeRidden;
        }

        [Serializable]
        public class UserInfo
        {
            public int agility         ;
            public int exp             ;
            public int godPower        ;
            public int level           ;
            public int maxMp           ;
            public int maxPp           ;
            public int nextExp         ;
            public int predictionPower ;
            /// <summary>
            /// These PP timing fields share names with the ones PredictionPredictAPI forwards to
            /// the header, but this API's OnComplete does not pass them anywhere.
            /// </summary>
            public int onePpRecoveryTime;
            public int ppRecoveryTime  ;
            public int getAmethyst     ;

        };
    }

    public class ProphecyAnswerAPI
        : APIBase<BaseAPIRequest, PredictionAnswerList>
    {
        public const string RequestPoint = "prediction/answer";

        public ProphecyAnswerAPI(MonoBehaviour in_mono) : base(in_mono)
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
            // AES is called with null instead of a callback that fills p["data"] as in
            // PredictionPredictAPI, so this method adds no data object.
            AES(null);

            return form.data;
        }

        protected override void OnComplete(byte[] in_response)
        {
            // This override adds no handling of its own, so any use of the parsed prediction
            // happens in the base class or in callers.
            base.OnComplete(in_response);
        }

        /// <summary>
        /// This override passes the error on to base.OnError. The base error handling
        /// therefore runs for this request.
        /// </summary>
        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }
    }

}
