/*
 * Serializable list of special bonus rewards; rewardId is typed as object rather than as a number.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class EventSpecialBonus : BaseAPIResponse
	{
		public List<SpecialBonusReward> presentList;
	}

	[Serializable]
	public class SpecialBonusReward
	{
		public int rewardType;

		public object rewardId;

		public int rewardQuantity;

		public string rewardName;
	}
}
