/*
 * Fetches the result-inquiry list from "/prediction/answerWaitList" as AnswerWaitData. The request
 * adds no fields of its own, and both callbacks route to handlers that leave the work to the base
 * class.
 */
using UnityEngine;
using LitJson;
using Academy;

namespace API
{
    /// <summary>
    /// 結果照会画面
    /// </summary>
    public class PredictionWaitList : APIBase<BaseAPIRequest, AnswerWaitData>
    {
        public const string RequestPoint = "/prediction/answerWaitList";

        public PredictionWaitList(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath(RequestPoint);

            error = OnError;
            complete = OnComplete;

        }

        protected override byte[] GetRequestData()
        {
            AES(null);

            return form.data;
        }

        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);
        }

        #region postパラメーター

        public class PostParam : BaseAPIRequest
        {

        }

        #endregion
    }

}
