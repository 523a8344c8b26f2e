/*
 * Requests "/class/privateRanking" and parses the reply as ClassRoomInformationData. AES builds
 * the body with no extra fields, and both success and error handling are left to the base class.
 */
using UnityEngine;
using LitJson;
using Academy;

namespace API
{
    /// <summary>
    /// 卒業制作ランキング
    /// </summary>
    public class PrivateRankingAPI
        : APIBase<BaseAPIRequest, ClassRoomInformationData>
    {
        public const string RequestPoint = "/class/privateRanking";

        public PrivateRankingAPI(MonoBehaviour in_mono) : base(in_mono)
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

        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }
    }

}
