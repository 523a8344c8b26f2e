/*
 * Requests product ids from /product/getIdIos and receives a GetIdlosDataList, following the same
 * flow as GetIdAndroid. The constructor sets the path and callbacks, GetRequestData runs AES() and
 * returns form.data, and both callbacks defer to APIBase.
 */
using UnityEngine;

namespace API
{
    public class GetIdlosAPI : APIBase<GetIdlosAPI.PostParam, GetIdlosDataList>
    {
        //	リクエストポイント
        public const string RequestPoint = "/product/getIdIos";

        //	コンストラクタ
        public GetIdlosAPI(MonoBehaviour in_mono) : base(in_mono)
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
            // AES() runs first so that form.data, read next, reflects it.
            AES();

            return form.data;
        }
		
        //==============================================================================
        //	通信完了時のコールバック
        //==============================================================================
        protected override void OnComplete(byte[] in_response)
        {
            // This override only forwards; no product ids are written to game state here.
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
            /// Adds no fields, so it holds nothing beyond BaseAPIRequest members.
            /// </summary>
            public PostParam() { }
        };
    }
}
