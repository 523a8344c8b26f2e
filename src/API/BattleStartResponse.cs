/*
 * Serializable response holding pp values and recovery timings, plus join presents that can each
 * carry arcana, equipment or reward totals.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class UserInfoPpData : BaseAPIResponse
	{
		public int pp;

		public int maxPp;

		public int ppRecoveryTime;

		public int onePpRecoveryTime;

		public List<SpecialQuestionPresent> joinPresent;
	}

	[Serializable]
	public class SpecialQuestionPresent
	{
		public int rewardType;

		public int rewardQuantity;

		public int totalAmethyst;

		public int totalGold;

		/// <summary>
		/// getArcana and userArcana share the PresentArcanaData shape.
		/// </summary>
		public PresentArcanaData getArcana;

		public PresentArcanaData userArcana;
		
		public PresentEquipData getEquip;
	}

	[Serializable]
	public class PresentArcanaData
	{
		public int arcanaId;

		public int suitId;

		public int number;

		public int rank;
	}

	[Serializable]
	public class PresentEquipData
	{
		public int equipId;

		public string name;
	}
}
