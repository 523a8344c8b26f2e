/*
 * Requests the "prediction/jan" endpoint and receives a JanText reply. The constructor fixes the
 * path and routes the error and completion callbacks to the overrides below, which hand straight
 * off to the base class.
 */
using UnityEngine;
using LitJson;
using Academy;

namespace API
{
    /// <summary>
    /// 予言関連の身分詳細画面
    /// </summary>
    public class PredictionJanTextAPI
        : APIBase<PredictionJanTextAPI.PostData, JanText>
    {
        public const string RequestPoint = "prediction/jan";

        public PredictionJanTextAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath(RequestPoint);

            error = OnError;
            complete = OnComplete;

        }

        protected override byte[] GetRequestData()
        {
            // AES gets null rather than a callback, so this method adds no fields of its own
            // before form.data is read.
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

        public class PostData : BaseAPIRequest
        {
            public int predictionId;
            public int answerFlag;
        }
    }

}
