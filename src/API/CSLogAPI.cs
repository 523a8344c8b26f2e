	/*
	 * Sends a customer-support log entry to cslog/set using CSLogPostData and reads a
	 * CSLogResponseData back. On result code 0 it writes the boolean CsLogResponse to the Unity
	 * debug log. Other codes, and errors, get only the base handling.
	 */
	using UnityEngine;
	using LitJson;
	using API;

namespace API
{
	public class CSLogAPI : APIBase<CSLogPostData, CSLogResponseData>
	{
		public const string RequestPoint = "cslog/set";
		public CSLogPostData post_data_;
		
		public CSLogAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			SetAPIPath(RequestPoint);

			error = OnError;
			complete = OnComplete;
		}
		
		protected override byte[] GetRequestData()
		{
			AES(null);
			return form.data;
		}

		protected override void OnComplete(byte[] in_response)
		{
			base.OnComplete(in_response);

			if(data.code == 0)
			{
				Debug.Log( data.CsLogResponse ? "CsLogResponse : true" : "CsLogResponse : false");
			}
		}

        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }

	}
}
