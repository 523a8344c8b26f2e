/*
 * Requests product ids from /product/getIdAndroid and receives a GetIdAndroidList. It mirrors
 * GetIdlosAPI, which calls /product/getIdIos, and differs only in path, request class and response
 * type. Both send no fields beyond BaseAPIRequest, apply AES() before returning form.data, and
 * forward both callbacks to APIBase.
 */
using UnityEngine;

namespace API
{
    public class GetIdAndroid : APIBase<GetIdAndroid.PostParam, GetIdAndroidList>
    {
        //	リクエストポイント
        public const string RequestPoint = "/product/getIdAndroid";

        //	コンストラクタ
        public GetIdAndroid(MonoBehaviour in_mono) : base(in_mono)
        {
            //	リクエストポイントを設定
            SetAPIPath(RequestPoint);
			
            //	デリゲートを登録
            this.complete = OnComplete;
            this.error = OnError;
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
            // The list is not stored here; the override only forwards to the base.
            base.OnComplete(in_response);
        }

        //==============================================================================
        //	通信エラー時のコールバック
        //==============================================================================
        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }

        public class PostParam : BaseAPIRequest
        {
            /// <summary>
            /// The explicit empty constructor adds no state, so a PostParam holds only what
            /// BaseAPIRequest defines.
            /// </summary>
            public PostParam() { }
        };
    }
}
