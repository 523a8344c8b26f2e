/*
 * Requests class rankings from /class/classRanking and parses the reply as ClassClassRnakingData.
 * PostParam carries a beginRanking start position and a rankingCount. GetRequestData passes no
 * callback to AES, and the handlers only forward to the base class.
 */
using UnityEngine;
using LitJson;
using API;

namespace API
{
	public class ClassClassRankingAPI : APIBase<ClassClassRankingAPI.PostParam, ClassClassRnakingData>
	{
		public const string	RequestPoint = "/class/classRanking";

		public ClassClassRankingAPI(
			MonoBehaviour in_mono )
		: base(
			in_mono )
		{
			SetAPIPath( RequestPoint );
			
			error       = OnError;		// 失敗時のコールバック
			complete    = OnComplete;	// 成功時のコールバック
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
			public int beginRanking;
			public int rankingCount;
		};
	}
}
