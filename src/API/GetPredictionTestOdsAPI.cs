/*
 * Fetches answer odds for a prediction from prediction/getOds and maps them onto AnswerOdsData,
 * whose OdsList carries a time value and one OdsData per answer. No OnError override is declared
 * here, so error = OnError binds the inherited APIBase handler.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace API
{
    /// <summary>
    /// 占い師を使用したときのオッズ取得
    /// </summary>
    public class GetPredictionTestOdsAPI : APIBase<OddsPostData, AnswerOdsData>
    {
        public const string RequestPoint = "prediction/getOds";
        
        public GetPredictionTestOdsAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            //	リクエストポイントを設定
            SetAPIPath(RequestPoint);
			
            //	デリゲートを登録します
            error = OnError;
            complete = OnComplete;
        }

        protected override byte[] GetRequestData()
        {
            AES();
            return form.data;
        }

        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);
        }
    }

    public class OddsPostData : BaseAPIRequest
    {
        public int predictionId;
    }

    public class AnswerOdsData : BaseAPIResponse
    {
        public OdsList ods;
    }

    [System.Serializable]
    public class OdsList
    {
        public int time;
        public List<OdsData> answerList;

        [System.Serializable]
        public class OdsData
        {
            public int answerId;
            /// <summary>
            /// Held as a double; trend is a string whose values are not interpreted here.
            /// </summary>
            public double ods;
            public string trend;
        }
    }
}
