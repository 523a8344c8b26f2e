	/*
	 * Reads the user's amethyst balance from /bridge/getAmethyst, stores data.hasAmethyst in the
	 * header data, and then refreshes the header display.
	 */
	using UnityEngine;
	using LitJson;
	using API;

namespace API
{
	public class GetAmethystAPI : APIBase<BaseAPIRequest, GetAmethystData>
	{
		const string	RequestPoint = "/bridge/getAmethyst";			// リクエストポイント

		public GetAmethystAPI( MonoBehaviour in_mono )
		: base( in_mono )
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

			// Runs for every completed reply whatever data.code is, unlike BuyAmethystEndAPI,
			// which writes only on code 0.
			Academy.GameSystem.user.header_data.user_item_.amethyst = data.hasAmethyst;
			Academy.GameSystem.header.SetData(false);
		}

        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }
	}
}
