/*
 * Looks up a user by friend id through /friend/search and maps the reply onto FriendSearchData. No
 * searching happens on the client: the constructor registers the path and callbacks,
 * GetRequestData returns form.data after AES(), and the overrides leave all completion and error
 * handling to APIBase.
 */
using UnityEngine;


namespace API
{
    /// <summary>
    /// ユーザー検索
    /// </summary>
    public class FriendSearchAPI : APIBase<FriendSearchAPI.PostData, FriendSearchData>
    {
        //	リクエストポイント
        private const string RequestPoint = "/friend/search";
		
        //	コンストラクタ
        public FriendSearchAPI(MonoBehaviour in_mono) : base(in_mono)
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
            // This override stores nothing into game state; the parsed FriendSearchData is left to
            // the base class.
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
            /// This is the only search criterion sent, and the class applies no trimming or
            /// validation to it before the request is built.
            /// </summary>
            public string searchFriendId;	//検索対象者のフレンドID
        }
    }
}
