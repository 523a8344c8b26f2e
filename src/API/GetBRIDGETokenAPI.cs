/*
 * Calls login/getToken with no request body and saves the sessionId from the BridgeData reply into
 * GameConfig.SessionID. It is sent without AES. Its OnError override is empty, so a failure leaves
 * SessionID as it was and runs none of the base error handling.
 */
using LitJson;
using UnityEngine;


namespace API
{
	public class GetBRIDGETokenAPI : APIBase<
		BaseAPIRequest, BridgeData>
	{
		//	リクエストポイント
		public const string RequestPoint = "login/getToken";
		
		//	コンストラクタ
		public GetBRIDGETokenAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			//	リクエストポイントを設定
			SetAPIPath(RequestPoint);
			
			//	デリゲートを登録
			error = this.OnError;
			complete = this.OnComplete;

			//最初の通信はAES暗号化を行わない
			isAES = false;
		}
		
		//==============================================================================
		//	データ通信用の生データを返す
		//==============================================================================
		protected override byte[] GetRequestData()
		{
			// Returning null means no form fields, not even AES output, are produced for this
			// request.
			return null;
		}


		//==============================================================================
		//	通信が正常終了したら呼ばれる
		//==============================================================================
		protected override void OnComplete( byte[] in_response )
		{
			base.OnComplete(in_response);
			Academy.GameConfig.SessionID = data.sessionId;
		}
		
		//==============================================================================
		//	通信に失敗したら呼ばれる
		//==============================================================================
		protected override void OnError( ErrorData in_error_data )
		{
		}
		
	}
}
