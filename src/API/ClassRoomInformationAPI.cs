/*
 * Gets class information from /class/info as ClassRoomInformationData. It posts the plain
 * BaseAPIRequest type, so it declares no parameters of its own, and both handlers only forward to
 * the base class.
 */
using UnityEngine;
using LitJson;
using API;

namespace API
{
	public class ClassRoomInformationAPI : APIBase<BaseAPIRequest, ClassRoomInformationData>
	{
		public const string RequestPoint = "/class/info";
		
		public ClassRoomInformationAPI(
			MonoBehaviour in_mono )
		: base(
			in_mono )
		{
			SetAPIPath( RequestPoint );
			
			error       = OnError;
			complete    = OnComplete;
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
	}
}
