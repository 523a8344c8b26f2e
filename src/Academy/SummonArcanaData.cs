/*
 * Serializable records that group two lists of arcana entries. UserSummonArcanaData inherits every
 * field of GetSummonArcanaData and adds two more integers.
 */
using System.Collections.Generic;
using UnityEngine;
using Academy.Arcana;

namespace Academy
{
	namespace Summon
	{
		[System.Serializable]
		public class SummonArcanaData
		{
			public List<GetSummonArcanaData> get_summon_arcana_data;
			public List<UserSummonArcanaData> user_summon_arcana_data;

		}
		[System.Serializable]
		public class GetSummonArcanaData
		{
			public int arcana_id;
			public int rank;
			public int level;
			public int exp;
			public int evp;
			public int suit;
			public int number;
			public int new_flag;
		}

		[System.Serializable]
		public class UserSummonArcanaData : GetSummonArcanaData
		{
			public int mixid_count;
			public int evolution_flag;
		}

	}
}
