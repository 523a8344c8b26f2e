/*
 * Loads the present box from "present/list" into a PresentList. The constructor binds both
 * callbacks and the request body comes from AES with no added fields. The success and error
 * overrides only call the base handlers.
 */
using UnityEngine;
using LitJson;
using Academy;

namespace API
{
    /// <summary>
    /// プレゼントボックス
    /// </summary>
    public class PresentListAPI
        : APIBase<BaseAPIRequest, PresentList>
    {
        public const string RequestPoint = "present/list";

        public PresentListAPI(MonoBehaviour in_mono) : base(in_mono)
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
