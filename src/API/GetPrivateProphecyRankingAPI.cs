/*
 * Calls /common/info with a bare BaseAPIRequest and parses the reply as MyRecodeData. The
 * constructor sets the path and callbacks, GetRequestData returns form.data after AES(), and the
 * completion and error overrides forward to APIBase without touching game state.
 */
using LitJson;
using UnityEngine;


namespace API
{
    public class GetPrivateProphecyRankingAPI : APIBase<BaseAPIRequest, MyRecodeData>
    {
        //	リクエストポイント
        public const string RequestPoint = "/common/info";

        //	コンストラクタ
        public GetPrivateProphecyRankingAPI(MonoBehaviour in_mono) : base(in_mono)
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
            // AES() must run before form.data is read on the following line.
            AES();

            return form.data;
        }

        //==============================================================================
        //	通信完了時のコールバック
        //==============================================================================
        protected override void OnComplete(byte[] in_response)
        {
            // The parsed MyRecodeData is not copied anywhere by this override.
            base.OnComplete(in_response);
        }


        //==============================================================================
        //	通信エラー時のコールバック
        //==============================================================================
        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }
    }
}
