	/*
	 * Sends an arcanaId to arcana/clearNewEvolve and shares the DispLockData reply type with
	 * ClearBigNewAPI and DispLockAPI. It differs from ClearBigNewAPI only in its endpoint, and its
	 * handlers defer to the base class without touching game state.
	 */
	using UnityEngine;
	using LitJson;
	using API;

namespace API
{
	public class ClearNewEvolveAPI : APIBase<ClearNewEvolveAPI.PostParam, DispLockData>
	{
		public const string	RequestPoint = "arcana/clearNewEvolve";

		public ClearNewEvolveAPI( MonoBehaviour in_mono )
		: base( in_mono )
		{
			SetAPIPath( RequestPoint );
			
			complete    = OnComplete;			// 成功時のコールバック
			error       = OnError;				// 失敗時のコールバック
		}
		
		protected override byte[] GetRequestData()
		{
			AES( null );
			
			return form.data;
		}

		protected override void OnComplete(byte[] in_response)
		{
			base.OnComplete(in_response);
		}

		protected override void OnError(ErrorData in_error_data)
		{
			base.OnError(in_error_data);
		}

		public class PostParam : BaseAPIRequest
		{
			public int arcanaId;
		};
	}
}
