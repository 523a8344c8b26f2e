using UnityEngine;
using LitJson;
using Academy;

namespace API
{
    /// <summary>
    /// TakeOver API.
    /// </summary>
    public class TakeOverAPI : APIBase<TakeOverAPI.PostParam, TakeOverData>
    {
        /// <summary>
        /// REQUESTPOINT.
        /// </summary>
        public const string RequestPoint = "/user/takeover";

        /// <summary>
        /// Initializes a new instance of the <see cref="API.TakeOverAPI"/> class.
        /// </summary>
        /// <param name="_MonoBehaviour"> MonoBehaviour. </ param>
        public TakeOverAPI(MonoBehaviour _MonoBehaviour) : base(_MonoBehaviour)
        {
            // Account transfer runs before a user id exists, so AES encryption and the app and
            // resource version checks are turned off for this call.
            SetAPIPath(RequestPoint);

            complete = OnComplete;
            error = OnError;

            isAES = false;  //<AESのAPI送信を無効にする
            isAppVerChk = false;  //<アプリバージョンチェックを無効にする
            isResVerChk = false;  //<リソースバージョンチェックを無効にする
        }

        /// <summary>
        /// GetRequestData.
        /// </summary>
        /// <returns> byte[] data. </ returns>
        protected override byte[] GetRequestData()
        {
            PostParam post_param = new PostParam();

            // The body is plain JSON under the acaData field; no encryption is applied because
            // isAES is false.
            form.AddField("acaData", JsonMapper.ToJson(post_param));

            return form.data;
        }

        /// <summary>
        /// Act when Complete.
        /// </summary>
        /// <returns>  </ returns>
        /// <param name="_response"> _response. </ param>
        protected override void OnComplete(byte[] _response)
        {
            base.OnComplete(_response);
            // A user id of 0 means no account was matched, and the stored id is left unchanged.
            if (data.userId == 0)
            {
                return;
            }
            // The id is saved straight away so that the transfer survives an app restart.
            GameConfig.SetUserID(data.userId.ToString());

            // 念のため。
            GameConfig.SaveGameData();
        }

        /// <summary>
        /// Act on Error.
        /// </summary>
        /// <returns>  </ returns>
        /// <param name="_ErrorData"> _ErrorData. </ param>
        protected override void OnError(ErrorData _error_data)
        {
            base.OnError(_error_data);
        }

        /// <summary>
        /// Post data.
        /// </summary>
        public class PostParam : BaseAPIRequest
        {
            /// <summary>
            /// Initialised from GameConfig.UUID when the PostParam is constructed, at request time.
            /// </summary>
            public string uuid = GameConfig.UUID;      // UUID
            public int deviceType = 2;
        }
    }
}
