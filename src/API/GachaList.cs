/*
 * Serializable gacha catalog in which each GachaListData entry holds a name, a banner, date
 * strings, int gacha-type fields, campaign info and two rate lists. GachaRate gives one rate per
 * rank with a display order, while GachaRateDetail gives one rate per individual arcana. Both keep
 * the rate as a string.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class GachaList : BaseAPIResponse
	{
		public List<GachaListData> gachaList;
	}

	[Serializable]
	public class GachaListData
	{
		public int id;

		public string name;

		public int normalGacha;

		public int rareGacha;

		public int artemisGacha;

		public int limitedGacha;

		public string banner;

		public string startDate;

		public string endDate;

		public string[] campaign_info;

		public List<GachaRate> gachaRate;

		public List<GachaRateDetail> gachaRateDetail;
	}

	[Serializable]
	public class GachaRate
	{
		public int rank;

		public string rate;

		public int dispOrder;
	}

	[Serializable]
	public class GachaRateDetail
	{
		public int arcanaId;

		public int rank;

		public int suitId;

		public int number;

		public string name;

		public string rate;

		public int correction;

		public int attributeId;
	}
}
