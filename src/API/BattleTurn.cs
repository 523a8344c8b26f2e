/*
 * Serializable battle-turn responses. BattleTurn bundles the version-2 battle stack, end results,
 * win flag, points and rewards. BattleTurnResume wraps one BattleTurn together with an API name,
 * and RestRecovery carries a single arcana.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class BattleTurn : BaseAPIResponse
	{
		public string token;

		public string classmate;

		public int classmateDamage;

		public List<string> newmember;

		public BattleResponseV2 rv2;

		public List<BattleEndData> battleResult;

		public MajorResultData giveaway;

		public BattleArcana arcana;

		public int winFlag;

		public int timeBonus;

		public int personalPoint;

		public int personalPointTotal;

		public int classPoint;

		public int classPointTotal;

		public BattleEndEventBattle eventBattle;

		public List<SpecialBonusReward> presentList;

		public List<SkillItem> skillItem;
	}

	[Serializable]
	public class BattleTurnResume : BaseAPIResponse
	{
		public string apiName;

		public BattleTurn response;
	}

	[Serializable]
	public class RestRecovery : BaseAPIResponse
	{
		public BattleArcana arcanaRest;
	}
}
