/*
 * Looks up a classmate by userId at /class/classmate and parses the reply as ClassMateData.
 * GetRequestData calls AES with no callback, so this class adds no JSON of its own, and both
 * handlers only defer to the base class.
 */
using UnityEngine;
using LitJson;
using API;

namespace API
{
	public class ClassMateInformationAPI : APIBase<ClassMateInformationAPI.PostParam, ClassMateData>
	{
		public const string	RequestPoint = "/class/classmate";

		public ClassMateInformationAPI(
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

		public class PostParam : BaseAPIRequest
		{
			public int userId;
		};
	}
}
