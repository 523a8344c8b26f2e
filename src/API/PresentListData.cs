/*
 * Serializable present listing in which each entry has a type and type id, a quantity, DateTime
 * start and end values, title and message text, and an int received flag.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class PresentList : BaseAPIResponse
	{
		public List<PresentListData> present_list;
	}

	[Serializable]
	public class PresentListData
	{
		public int presentId;

		public int presentType;

		public int presentTypeId;

		public int presentQuantity;

		public DateTime presentDate;

		public DateTime presentEndDate;

		public string title;

		public string message;

		public int received;
	}
}
