/*
 * Requests a window of the record ranking from /common/getRecordRanking, starting at beginRank and
 * spanning rankingCount entries, and parses the result into RecodeRankingData. Everything else is
 * the shared flow: path and callbacks set in the constructor, AES() before form.data is returned,
 * and both callbacks forwarded to APIBase.
 */
using LitJson;
using UnityEngine;


namespace API
{
    public class GetRecordRankingAPI : APIBase<GetRecordRankingAPI.PostParam, RecodeRankingData>
    {
        //	リクエストポイント
        public const string RequestPoint = "/common/getRecordRanking";

        //	コンストラクタ
        public GetRecordRankingAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            //	リクエストポイントを設定
            SetAPIPath(RequestPoint);
			
            //	デリゲートを登録します
            this.error = OnError;
            // complete is bound after error here, the reverse of most constructors; the two
            // assignments do not depend on each other.
            complete = OnComplete;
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

        public class PostParam : BaseAPIRequest
        {
            /// <summary>
            /// beginRank and rankingCount are not range-checked in this class.
            /// </summary>
            public int beginRank;
            public int rankingCount;
        }
    }
}
