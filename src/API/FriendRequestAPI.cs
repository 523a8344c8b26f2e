/*
 * Sends a friend request to the user named by targetFriendId through /friend/request and expects
 * only the base response fields back. It follows the shared pattern: the constructor registers the
 * path and callbacks, GetRequestData runs AES() before returning form.data, and OnComplete and
 * OnError pass straight through to APIBase.
 */
using UnityEngine;

namespace API
{
    /// <summary>
    /// リクエスト
    /// </summary>
    public class FriendRequestAPI : APIBase<FriendRequestAPI.PostData, BaseAPIResponse>
    {
        //	リクエストポイント
        private const string RequestPoint = "/friend/request";

        //	コンストラクタ
        public FriendRequestAPI(MonoBehaviour in_mono) : base(in_mono)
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
        protected override void OnComplete( byte[] in_response )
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
            /// Named targetFriendId here, while FriendRejectOrReleaseAPI and FriendSearchAPI use
            /// friendId and searchFriendId for their ids, so each request class must be filled
            /// through its own field name.
            /// </summary>
            public string targetFriendId; //対象フレンドID
        }

    }
}
