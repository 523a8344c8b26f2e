/*
 * Calls "user/releaseTitle" and parses the reply as ReleaseTitleData. The constructor binds both
 * callbacks, AES builds the body with no added fields, and the overrides only call the base
 * handlers.
 */
using UnityEngine;
using LitJson;
using Academy;

namespace API
{
    /// <summary>
    /// タイトル解放
    /// </summary>
    public class ReleaseTitleAPI
        : APIBase<BaseAPIRequest, ReleaseTitleData>
    {
        public const string RequestPoint = "user/releaseTitle";

        public ReleaseTitleAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath(RequestPoint);

            complete = OnComplete;
            error = OnError;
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
