	/*
	 * Sends an arcanaId with a dispRank to arcana/dispLock and parses the reply as DispLockData.
	 * GetRequestData calls AES with no callback, and both handlers only defer to the base class.
	 */
	using UnityEngine;
	using LitJson;
	using API;
	using Live2D;

namespace API
{
	public class DispLockAPI : APIBase<DispLockAPI.PostParam, DispLockData>
	{
		public const string	RequestPoint = "arcana/dispLock";
			
		public DispLockAPI( MonoBehaviour in_mono )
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
			public int dispRank;
		};
	}
}
