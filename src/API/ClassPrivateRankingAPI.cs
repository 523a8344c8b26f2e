	/*
	 * Requests private rankings from /class/privateRanking over a window given by beginRanking and
	 * rankingCount, and parses the reply as ClassPrivateRankingData. It has the same shape as
	 * ClassClassRankingAPI except for the path and reply type, and the handlers only defer to the
	 * base.
	 */
	using UnityEngine;
	using LitJson;
	using API;

namespace API
{
	public class ClassPrivateRankingAPI : APIBase<ClassPrivateRankingAPI.PostParam, ClassPrivateRankingData>
	{
		public const string RequestPoint = "/class/privateRanking";
		
		public ClassPrivateRankingAPI(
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
