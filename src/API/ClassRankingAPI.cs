using UnityEngine;
using LitJson;
using API;

namespace API
{
	/// <summary>
	/// Calls the same endpoint as ClassClassRankingAPI but without paging fields, parsed as
	/// its ranking reply (ClassClassRnakingData).
	/// </summary>
	public class ClassRankingAPI : APIBase<BaseAPIRequest, ClassClassRnakingData>
	{
		public const string RequestPoint = "/class/classRanking";
		
		public ClassRankingAPI(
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
