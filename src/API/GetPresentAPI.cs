/*
 * Claims presents through present/getPresent, sending a present id and an all-get flag. On a
 * non-zero response code it shows an error popup whose completion handler backs out one UI layer.
 * A zero code returns at once, leaving the parsed GetPresentList as base.OnComplete produced it.
 */
using LitJson;
using UnityEngine;

namespace API
{
    /// <summary>
    /// Get present APIに送るPostデータ
    /// </summary>
    public class GetPresentPost : BaseAPIRequest
    {
        public int presentId;
        /// <summary>
        /// Sent as an int; this class gives no meaning to particular values.
        /// </summary>
        public int allGetFlag;
    }

    public class GetPresentAPI : APIBase<GetPresentPost, GetPresentList>
    {
        //	リクエストポイント
        public const string RequestPoint = "present/getPresent";
        
        //	コンストラクタ
        public GetPresentAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            //	リクエストポイントを設定
            SetAPIPath(RequestPoint);
            
            //	デリゲートを登録します
            complete = this.OnComplete;
            error = this.OnError;
        }

        //==============================================================================
        //	データ通信用の生データを返す
        //==============================================================================
        protected override byte[] GetRequestData()
        {
            AES();

            return form.data;
        }

        //==============================================================================
        //	通信エラー時のコールバック
        //==============================================================================
        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }

        //==============================================================================
        //	通信完了時のコールバック
        //==============================================================================
        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);

            // ロード成功
            if (data.code == 0)
            {
                return;
            }

            // エラーコード周りの処理
            ErrorCodeList.ErrorCodePopup(data.code, 100, PushErrorEnd, null, 100);
            return;
        }

        /// <summary>
        /// The flag is ignored, so every popup result leads to the same BackLayer call.
        /// </summary>
        private void PushErrorEnd(int flag)
        {
            Academy.GameSystem.button_controller.BackLayer();
        }

    }
}
