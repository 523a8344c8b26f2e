	/*
	 * Reports a cleared print challenge, identified by challengeId, to print/clear and parses the
	 * reply as PrintClear. As in the other simple APIs here, GetRequestData calls AES with no
	 * callback and the handlers only defer to the base.
	 */
	using UnityEngine;
	using LitJson;
	using API;

namespace API
{
	public class DailyPrintClear : APIBase<DailyPrintClear.PostParam, PrintClear>
	{
		public const string	RequestPoint = "print/clear";
			
		public DailyPrintClear( MonoBehaviour in_mono )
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
			public int challengeId;
		};
	}
}
