/*
 * Request body that names a single campaign by its integer id.
 */
using System;

namespace API
{
	[Serializable]
	public class CampaignInfoRequest : BaseAPIRequest
	{
		public int campaignId;
	}
}
