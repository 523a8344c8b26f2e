/*
 * Sends an ncmbId to the user/ncmbIdRegist endpoint. The constructor sets the path and hooks the
 * handlers, and GetRequestData builds the body through AES with no extra parameters. Both
 * OnComplete and OnError only defer to the base class, so the reply changes no game state here.
 */
using LitJson;
using UnityEngine;

#pragma warning disable 0414
#pragma warning disable 0219
#pragma warning disable 0169
#pragma warning disable 0108
namespace API
{
    /// <summary>
    /// NCMB ID登録用クラス
    /// </summary>
    public class NCMBRegistAPI : APIBase<NCMBRegistAPI.PostParam, BaseAPIResponse>
    {
        public const string RequestPoint = "user/ncmbIdRegist";

        /// <summary>
        /// インスタンス作成
        /// </summary>
        /// <param name="in_mono">通信処理を行うためのMonoBehaviour</param>
        /// <returns>インスタンス</returns>
        public NCMBRegistAPI( MonoBehaviour in_mono ) : base( in_mono )
        {
            SetAPIPath( RequestPoint );

            complete = OnComplete;
            error = OnError;
        }

        public class PostParam : BaseAPIRequest
        {
            /// <summary>
            /// The id to register, sent as part of the post parameters.
            /// </summary>
            public string ncmbId;
        }

        protected override byte[] GetRequestData()
        {
            // AES is called without a callback, so unlike the login request no nativeSessionId is
            // added here.
            AES();
            return form.data;
        }

        protected override void OnComplete( byte[] in_response )
        {
            base.OnComplete( in_response );
        }

        /// <summary>
        /// エラー の処理
        /// </summary>
        protected override void OnError( ErrorData in_error_data )
        {
            base.OnError( in_error_data );
        }
    }
}
