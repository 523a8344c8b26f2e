/*
 * Sends a friend code to /friend/reject and expects only base response fields back; this one
 * endpoint serves both rejecting a pending request and removing an existing friend. The
 * constructor sets the path and binds the callbacks, the request bytes come from form.data after
 * AES(), and both callbacks forward unchanged to APIBase.
 */
using UnityEngine;

namespace API
{ 
    /// <summary>
    /// 拒否 or フレンド解除
    /// </summary>
    public class FriendRejectOrReleaseAPI : APIBase<FriendRejectOrReleaseAPI.PostData, BaseAPIResponse>
    {
        //	リクエストポイント
        private const string RequestPoint = "/friend/reject";

        //	コンストラクタ
        public FriendRejectOrReleaseAPI(MonoBehaviour in_mono) : base(in_mono)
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
        //	通信完了時のコールバック
        //==============================================================================
        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);
        }

        //==============================================================================
        //	通信エラー時のコールバック
        //==============================================================================
        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }

        public class PostData : BaseAPIRequest
        {
            /// <summary>
            /// The same field drives both outcomes; this class sends no flag telling the server
            /// which of the two actions is meant.
            /// </summary>
            public string friendId;	//フレンドコード
        }

    }
}
