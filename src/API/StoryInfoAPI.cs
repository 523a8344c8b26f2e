using UnityEngine;
using LitJson;
using Academy;

namespace API
{
	/// <summary>
	/// Fetches the story chapter list and caches it for StoreReadCompleteAPI, which looks episodes
	/// up in it.
	/// </summary>
	public class StoryInfoAPI : APIBase<BaseAPIRequest, StoryList> 
	{
		/// <summary>
		/// リクエストポイント
		/// </summary>
		public const string RequestPoint = "/story/info";

		/// <summary>
		/// Create POST parameters.
		/// </summary>
		/// <returns>byte [] data </ returns>
		protected override byte[] GetRequestData()
		{
			AES();
			return form.data;
		}

		
		/// <summary>
		/// constructor.
		/// </summary>
		/// <param name = "_MonoBehaviour"> _MonoBehaviour. </ param>
		public StoryInfoAPI( MonoBehaviour _MonoBehaviour ) : base(_MonoBehaviour) 
		{
			SetAPIPath(RequestPoint);

			error = OnError;
			complete = OnComplete;
		}
		
		
		/// <summary>
		/// Create OnComplet.
		/// </summary>
		/// <returns> Create OnComplet from byte [] data.  </ returns>
		/// <param name = "_response"> _response. </ param>
		protected override void OnComplete( byte[] _response )
		{
			base.OnComplete(_response);
			// Replaces the cached list without checking data.code, so an error response can leave
			// it holding whatever the parse produced, possibly null.
			AppGameData.temporary.story_chapter_info_list_ = data.chapters;
		}
		
		
		/// <summary>
		/// OnError要求クラス.
		/// </summary>
		/// <param name = "_ErrorData"> _ErrorData. </ param>
		protected override void OnError(ErrorData _error_data)
		{
			base.OnError(_error_data);
		} 	
	}
}
