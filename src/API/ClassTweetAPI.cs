/*
 * Fetches tweets for a class, chosen by classId, from /class/tweet as ClassTweetData. Unlike most
 * of these APIs, its RequestPoint is private, so other code cannot read the path through this
 * class.
 */
using UnityEngine;
using LitJson;
using API;

namespace API
{
	public class ClassTweetAPI : APIBase<ClassTweetAPI.PostParam, ClassTweetData>
	{
		private const string RequestPoint = "/class/tweet";

		public ClassTweetAPI(
			MonoBehaviour in_mono )
		: base(
			in_mono )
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
			public int classId;
		};
	}
}
