/*
 * Requests the gacha lineup from gacha/list with a bare BaseAPIRequest and receives a GachaList.
 * The constructor wires the path and callbacks, GetRequestData applies AES() before returning
 * form.data, and the completion and error overrides only forward to APIBase.
 */
using UnityEngine;

using static Academy.ResourceManager;


namespace API
{
	public class GachaListAPI : APIBase<BaseAPIRequest, GachaList>
	{
		//	リクエストポイント
		public const string RequestPoint = "gacha/list";
		
		//	コンストラクタ
		public GachaListAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			//	リクエストポイントを設定
			SetAPIPath(RequestPoint);
			
			//	デリゲートを登録
			complete = this.OnComplete;
			error = this.OnError;
		}

		
		//==============================================================================
		//	データ通信用の生データを返す
		//==============================================================================
		protected override byte[] GetRequestData()
		{
			// Even with no request fields of its own, the form still goes through AES() before its
			// bytes are returned.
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
	}
}
