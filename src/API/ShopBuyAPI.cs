/*
 * API call to shop/buy. On a zero result code it copies the returned currency into the shared user
 * header data and then refreshes the header display.
 */
using Academy;
using LitJson;
using UnityEngine;

namespace API
{
	public class ShopBuyAPI : APIBase<ShopBuyAPI.PostParam, ShopBuyData>
	{
		public const string RequestPoint = "shop/buy";

		public ShopBuyAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			SetAPIPath(RequestPoint);
			complete = OnComplete;
			error = OnError;
		}

		protected override byte[] GetRequestData()
		{
			AES();
			return form.data;
		}

		protected override void OnComplete(byte[] in_response)
		{
			base.OnComplete(in_response);

			if (data.code == 0)
			{
				// A value still at its -1 default in ShopBuyData skips its update. The shown
				// amethyst is paid plus free, so 120 and 30 give 150.
				if (data.amethyst >= 0 && data.freeAmethyst >= 0)
				{
					GameSystem.user.header_data.user_item_.amethyst = data.amethyst + data.freeAmethyst;
				}

				if (data.gold >= 0)
				{
					GameSystem.user.header_data.user_item_.money = data.gold;
				}

				GameSystem.header.SetData();
			}
		}

		protected override void OnError(ErrorData in_error_data)
		{
			base.OnError(in_error_data);
		}
		
		public class PostParam : BaseAPIRequest
		{
			public uint buyItemId;
			public uint buyType;
		}

	}

	
}
