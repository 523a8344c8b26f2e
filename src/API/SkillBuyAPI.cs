/*
 * API call to shop/skillBuy. On a zero result code it writes the returned gold and summed amethyst
 * into the shared header data and refreshes the header, in the same way as ShopBuyAPI.
 */
using Academy;
using UnityEngine;

namespace API
{
	public class SkillBuyAPI : APIBase<SkillBuyAPI.PostParam, SkillBuyData>
	{
		public const string RequestPoint = "shop/skillBuy";

		public SkillBuyAPI(MonoBehaviour in_mono) : base(in_mono)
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
				// Skips the amethyst update if either part is negative; otherwise it shows paid
				// plus free, so 40 and 10 give 50.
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
			public int buyItemId;
			public uint buyType;

			public int value;
		}

	}

	
}
