/*
 * Saves two push notice flags to /common/optionSave. The flags travel in PostParam and the body is
 * built through AES. The reply is read as a plain BaseAPIResponse, and both handlers only defer to
 * the base class, so no local state is updated here.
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
    /// オプションの保存API
    /// </summary>
    public class OptionSaveAPI : APIBase<OptionSaveAPI.PostParam, BaseAPIResponse>
    {
        private const string RequestPoint = "/common/optionSave";

        /// <summary>
        /// インスタンス作成
        /// </summary>
        /// <param name="in_mono">通信処理を行うためのMonoBehaviour</param>
        /// <returns>インスタンス</returns>
        public OptionSaveAPI( MonoBehaviour in_mono ) : base( in_mono )
        {
            SetAPIPath( RequestPoint );
            complete = OnComplete;
            error = OnError;
        }

        public class PostParam : BaseAPIRequest
        {
            /// <summary>
            /// These are the same two flags that OptionLoadAPI copies into AppGameData.temporary on
            /// load.
            /// </summary>
            public int bigArcanaPushNoticeFlag;
            public int openAnswerPushNoticeFlag;
        }

        protected override byte[] GetRequestData()
        {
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
