/*
 * Queries prediction/friendAnsNum with a prediction id and receives a FriendAnsNum response.
 * Request building and response handling are left to APIBase, with AES() applied to the form
 * before its bytes are returned.
 */
using UnityEngine;

namespace API
{
	public class FreeRideFrendAPI : APIBase<FreeRideParam, FriendAnsNum>
	{
		//	リクエストポイント
		public const string RequestPoint = "prediction/friendAnsNum";
		
		//	コンストラクタ
		public FreeRideFrendAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			//	リクエストポイントを設定
			SetAPIPath(RequestPoint);
			
			//	デリゲートを登録します
			error = OnError;
			// Both delegates point at the overrides below, which only forward to the base, so the
			// behaviour is the base class's.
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
	}

	public class FreeRideParam : BaseAPIRequest
	{
		/// <summary>
		/// Declared uint here, while OddsPostData in GetPredictionTestOdsAPI carries its prediction
		/// id as int.
		/// </summary>
		public uint predictionId;
	}
}
