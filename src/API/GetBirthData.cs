/*
 * Serializable response with a birth year-month string and the amount of money charged this month.
 */
using System;

namespace API
{
	[Serializable]
	public class GetBirthData : BaseAPIResponse
	{
		public string birthYearMonth;

		public int chargeMoneyThisMonth;
	}
}
