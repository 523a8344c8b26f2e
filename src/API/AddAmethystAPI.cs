/*
 * Posts an amethyst amount to add, using the shared encrypted envelope. On completion it copies
 * the returned totalAmethyst into the user's header data and refreshes the header display.
 */
using UnityEngine;

using Academy;
using Academy.GameData;


namespace API
{
	public class AddAmethystAPI : APIBase<AddAmethystAPI.PostParam, AddAmethystData>
	{
		public class PostParam : BaseAPIRequest
		{
			/// <summary>
			/// Serialized under this exact name as a key inside the encrypted data.
			/// </summary>
			public int addAmethystNum;
		}
		public const string RequestPoint="/common/addAmethyst";
		public AddAmethystAPI(UnityEngine.MonoBehaviour in_mono):base(in_mono)
		{
			//APIパスを指定
			SetAPIPath(RequestPoint);

			//完了通知指定
			complete = OnComplete;

			//エラー通知指定
			error = OnError;
		}

		protected override byte[] GetRequestData()
		{
			//暗号化
			AES ();

			return form.data;
		}

		protected override void OnComplete( byte[] in_response )
		{
			//エラーチェック+バージョンチェック+デシリアライズ
			base.OnComplete( in_response );

			// ヘッダー情報のアメジスト数更新
			GameSystem.user.header_data.user_item_.amethyst = data.totalAmethyst;
			GameSystem.header.SetData( false );
		}

		protected override void OnError( ErrorData in_error_data )
		{
			//エラー通知処理
			base.OnError( in_error_data );

		}
	}
}
