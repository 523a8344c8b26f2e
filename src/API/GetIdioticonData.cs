/*
 * Serializable product list in which each product pairs a productId string with amethyst and bonus
 * amounts.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class GetIdlosDataList : BaseAPIResponse
	{
		public List<GetIdlosData> products;
	}

	[Serializable]
	public class GetIdlosData
	{
		public int amethyst;

		public int bonus;

		public string productId;
	}
}
