/*
 * Fetches friend information from /friend/info, using listType to choose which list to return, and
 * maps the reply onto FriendInformationData. The class adds no logic of its own: the constructor
 * registers the path and callbacks, GetRequestData calls AES() before handing back form.data, and
 * both callbacks forward to the base.
 */
using UnityEngine;

namespace API
{
    public class FriendInformationAPI : APIBase<FriendInformationAPI.PostData, FriendInformationData>
    {
        //	リクエストポイント
        private const string RequestPoint = "/friend/info";
		
        //	コンストラクタ
        public FriendInformationAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            //	リクエストポイントを設定
            SetAPIPath(RequestPoint);

            //	デリゲートを登録します
            complete = OnComplete;
            error = OnError;
        }


        //==============================================================================
        //	データ通信用の生データを返す
        //==============================================================================
        protected override byte[] GetRequestData()
        {
            // AES() must come before the read of form.data on the next line, because the returned
            // bytes are taken from form afterwards.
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
            /// This is a uint, so negative list types cannot be expressed; only the value 0 is
            /// documented beside the field.
            /// </summary>
            public uint listType;	//情報タイプ：0=リクエスト
        }

    }
}
