/*
 * Posts a battleId and a count to battle/captureUp and parses the reply into CaptureUpData, which
 * has capture rate, amethyst counts and user info. Only the shared base steps run on completion.
 */
using UnityEngine;


using Academy;
using Academy.GameData;


using API;

namespace API
{
	public class CaptureUpPost : BaseAPIRequest
	{
		public int battleId;
		/// <summary>
		/// Serialized under this name inside the encrypted data, next to battleId.
		/// </summary>
		public int cnt;
	}
	public class CaptureUpData : BaseAPIResponse
	{
		public int captureRate;
		public int amethyst;

		public int	freeAmethyst;
		public UserInformation user_info;
	}

	public class BattleCaptureUpAPI : APIBase<CaptureUpPost,CaptureUpData>
	{
		public const string RequestPoint="battle/captureUp";
		public BattleCaptureUpAPI(UnityEngine.MonoBehaviour in_mono):base(in_mono)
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
		
		protected override void OnError( ErrorData in_error_data )
		{
			//エラー通知処理
			base.OnError( in_error_data );
		}

		protected override void OnComplete( byte[] in_response )
		{
			//エラーチェック+バージョンチェック+デシリアライズ
			base.OnComplete( in_response );

		}
	}
}
