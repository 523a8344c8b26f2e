using System;using UnityEngine;
using LitJson;
using Academy;


namespace API
{
	/// <summary>
	/// Sends a player's answer to a story question. No client state is changed on completion.
	/// </summary>
	public class StoryAnswerAPI : APIBase<StoryAnswerAPI.PostData, BaseAPIResponse> 
	{
		/// <summary>
		/// リクエストポイント
		/// </summary>
		public const string RequestPoint = "story/answer";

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
		public StoryAnswerAPI( MonoBehaviour _MonoBehaviour ) : base(_MonoBehaviour) 
		{
			SetAPIPath(RequestPoint);

			error	 = OnError;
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

			// A non-zero code or a non-null response both end processing, so a success without a
			// response also does nothing more here.
			if ( data.code != 0 )
					return ;			
			
			if ( data.response != null )		// 初回クリアでない場合
				return ;
			
		}
		
		
		/// <summary>
		/// OnError要求クラス.
		/// </summary>
		/// <param name = "_ErrorData"> _ErrorData. </ param>
		protected override void OnError(ErrorData _error_data)
		{
			base.OnError(_error_data);
		} 
		

			
	
		/// <summary>
		/// The unsigned fields mean negative values cannot be sent.
		/// </summary>
		public class PostData : BaseAPIRequest
		{	// POST必須データ //
			public uint chapter;
			public uint story;
			
			// 回答者専用データ //
			public uint question;			// 質問>問題番号 0~5
			public string answer;			// 回答内容
		}
	}
}
