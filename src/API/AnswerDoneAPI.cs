/*
 * Sends an encrypted request to prediction/answerDone and only runs the shared parse and
 * maintenance steps on the reply. Errors are ignored by the empty OnError.
 */
using UnityEngine;


using Academy;
using Academy.GameData;


using API;

namespace API
{
	public class AnswerDoneAPI : APIBase<BaseAPIRequest,BaseAPIResponse>
	{
		/// <summary>
		/// post_data is typed as BaseAPIRequest, and PostParam derives from it, so an instance with
		/// predictionId can be passed to SetPostParam.
		/// </summary>
		public class PostParam : BaseAPIRequest
		{
			public int predictionId;
		}
		public const string RequestPoint="prediction/answerDone";
		public AnswerDoneAPI(UnityEngine.MonoBehaviour in_mono):base(in_mono)
		{
			//APIパスを指定
			SetAPIPath(RequestPoint);
			
			//エラー通知指定
			error = OnError;
			
			//完了通知指定
			complete = OnComplete;
		}
		
		protected override byte[] GetRequestData()
		{
			//暗号化
			AES();
			
			return form.data;
		}
		
		protected override void OnComplete( byte[] in_response )
		{
			//エラーチェック+バージョンチェック+デシリアライズ
			base.OnComplete( in_response );

		}
		
		protected override void OnError( ErrorData in_error_data )
		{
		}
	}
}
