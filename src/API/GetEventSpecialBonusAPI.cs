/*
 * Fetches the event special bonus from /common/eventSpecialBonus with a bare BaseAPIRequest and
 * produces the same EventSpecialBonus type that EventVoteSpRewardAPI returns. The constructor sets
 * the path and binds the callbacks, GetRequestData returns form.data after AES(), and completion
 * and errors are left entirely to APIBase.
 */
using UnityEngine;

namespace API
{
    /// <summary>
    /// イベント用の特別ボーナスを取得するAPI
    /// </summary>
    public class GetEventSpecialBonusAPI : APIBase<BaseAPIRequest, EventSpecialBonus>
    {
        //	リクエストポイント
        public const string RequestPoint = "/common/eventSpecialBonus";
		
        //	コンストラクタ
        public GetEventSpecialBonusAPI(MonoBehaviour in_mono) : base(in_mono)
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
            // AES() is still called before form.data is read, even though no request fields are
            // defined beyond BaseAPIRequest.
            AES();

            return form.data;
        }

        //==============================================================================
        //	通信完了時のコールバック
        //==============================================================================
        protected override void OnComplete(byte[] in_response)
        {
            // No field of the parsed EventSpecialBonus is copied into game state by this override.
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
