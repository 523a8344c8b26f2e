/*
 * Loads the user's option settings from /common/optionLoad. When the result code is 0, it copies
 * the big arcana and open answer push notice flags into AppGameData.temporary. Any other code
 * leaves the stored flags unchanged, and errors go to the base handler.
 */
using LitJson;
using Academy;
using Academy.GameData;
using UnityEngine;

#pragma warning disable 0414
#pragma warning disable 0219
#pragma warning disable 0169
#pragma warning disable 0108
namespace API
{
    /// <summary>
    /// オプションの読み込みAPI
    /// </summary>
    public class OptionLoadAPI : APIBase<BaseAPIRequest, OptionData>
    {
        private const string RequestPoint = "/common/optionLoad";

        /// <summary>
        /// インスタンス作成
        /// </summary>
        /// <param name="in_mono">通信処理を行うためのMonoBehaviour</param>
        /// <returns>インスタンス</returns>
        public OptionLoadAPI( MonoBehaviour in_mono ) : base( in_mono )
        {
            SetAPIPath( RequestPoint );
            complete = OnComplete;
            error = OnError;
        }

        protected override byte[] GetRequestData()
        {
            AES();
            return form.data;
        }

        protected override void OnComplete( byte[] in_response )
        {
            base.OnComplete( in_response );
            // Only a zero code copies the flags, and they are stored exactly as the server sends
            // them.
            if (data.code == 0)
            {
                // オプションロード
                AppGameData.temporary.big_arcana_push_notice_flag_ = data.optionLoad.bigArcanaPushNoticeFlag;
                AppGameData.temporary.open_answer_push_notice_flag_ = data.optionLoad.openAnswerPushNoticeFlag;
            }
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
