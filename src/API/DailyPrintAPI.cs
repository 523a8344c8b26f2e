/*
 * Fetches today's print from /story/todayPrint as DailyPrintDataList and applies any reward it
 * carries to the user's header amethyst and money.
 */
using UnityEngine;
using LitJson;
using API;

namespace API
{
	public class DailyPrintAPI : APIBase<BaseAPIRequest, DailyPrintDataList>
	{
		public const string	RequestPoint = "/story/todayPrint";			// リクエストポイント
		
		public DailyPrintAPI( MonoBehaviour in_mono )
		: base( in_mono )
		{
			SetAPIPath( RequestPoint );

			error       = OnError;		// 失敗時のコールバック
			complete    = OnComplete;	// 成功時のコールバック
		}

		protected override byte[] GetRequestData()
		{
			AES( null );

			return form.data;
		}
		
		protected override void OnComplete(byte[] in_response)
		{
			base.OnComplete(in_response);

			// Only positive totals overwrite the stored values. For example, totalAmethyst 0 with
			// totalGold 500 sets money to 500 and keeps amethyst as it was. The header is
			// refreshed whenever a reward is present.
			if (this.data.reward != null)
			{
				if (data.reward.totalAmethyst > 0)
				{
					Academy.GameSystem.user.header_data.user_item_.amethyst = this.data.reward.totalAmethyst;
				}

				if (data.reward.totalGold > 0)
				{
					Academy.GameSystem.user.header_data.user_item_.money = this.data.reward.totalGold;
				}
				Academy.GameSystem.header.SetData(false);
			}
		}

		protected override void OnError(ErrorData in_error_data)
		{
        }
	}
}
