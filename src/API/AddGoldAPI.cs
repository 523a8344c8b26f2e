/*
 * Posts a gold amount to add, using the shared encrypted envelope. On completion it writes the
 * returned totalGold into the header's money field and refreshes the header display.
 */
using UnityEngine;

using Academy;
using Academy.GameData;


namespace API
{
	public class AddGoldAPI : APIBase<AddGoldAPI.PostParam, AddGoldData>
	{
		public class PostParam : BaseAPIRequest
		{
			/// <summary>
			/// Serialized under this exact name as a key inside the encrypted data.
			/// </summary>
			public int addGoldNum;
		}
		public const string RequestPoint="/common/addGold";
		public AddGoldAPI(UnityEngine.MonoBehaviour in_mono):base(in_mono)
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

			GameSystem.user.header_data.user_item_.money = data.totalGold;
			GameSystem.header.SetData( false );
		}

		protected override void OnError( ErrorData in_error_data )
		{
			//エラー通知処理
			base.OnError( in_error_data );

		}
	}
}
