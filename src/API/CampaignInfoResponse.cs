/*
 * Serializable campaign status response, where the ongoing flag is an int rather than a bool.
 */
using System;

namespace API
{
	[Serializable]
	public class CampaignInfoResponse : BaseAPIResponse
	{
		public int isCampaignOngoing;

		public int mustEntryMoney;

		public int chargeMoneyInWorld;

		public string uniqueCode;
	}
}
