/*
 * Calls "prediction/tweet" for a prediction's detail and receives PredictionTweetData. The
 * constructor binds the completion and error callbacks to overrides that defer entirely to the
 * base class.
 */
using UnityEngine;
using LitJson;
using Academy;

namespace API
{
    /// <summary>
    /// 占い詳細画面
    /// </summary>
    public class PredictionTweetAPI
        : APIBase<PredictionTweetAPI.PostParam, PredictionTweetData>
    {
        public const string RequestPoint = "prediction/tweet";

        public PredictionTweetAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath(RequestPoint);

            complete = OnComplete;
            error    = OnError;
        }

        #region postパラメーター

        public class PostParam : BaseAPIRequest
        {
            public int predictionId;
        }

        #endregion

        protected override byte[] GetRequestData()
        {
            // AES runs before form.data is read, so the returned bytes are whatever the form holds
            // after AES has finished.
            AES(null);

            return form.data;
        }

        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }

        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);
        }
    }

}
