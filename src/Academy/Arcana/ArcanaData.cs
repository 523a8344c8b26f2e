/*
 * Describes a card. ArcanaData adds display text, base stats each paired with a growth value, and
 * lists of property and skill ids to the ids in BaseArcanaData. BattleArcanaData adds values used
 * in battle, such as ailment avoidance, attribute endurance, deathblow range and movie names. Both
 * Clone methods use MemberwiseClone, so a copy shares its List instances with the source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Academy.Arcana
{
	public class ArcanaData : BaseArcanaData
	{
		/// <summary>
		/// Shallow copy: allDispRank, propertys and skill_data are the same lists in both objects,
		/// so adding to one changes the other.
		/// </summary>
		public ArcanaData Clone()
		{
			return (ArcanaData)this.MemberwiseClone();
		}
		
		public string degree;
		public string name;
		public string description;
		public string designer;
		public int designer_degree;
		public int sex;
		public int job;
		public int type;
		public int isEvolve;
		public int isNew;
		public int dispRank;
		public List<int> allDispRank = new List<int>();

		public int hp;
		public int hp_growth;
		public int pow;
		public int pow_growth;
		public int def;
		public int def_growth;
		public int agi;
		public int agi_growth;
		public int beauty;
		public int beauty_growth;
		public int min_action_count;
		public int max_action_count;
		public int max_action_probability = 0;
		
		public List<int> propertys = new List<int>();
		public List<int> skill_data = new List<int>();
		
		public int max_exp;
		
		public int evp;
		
		public int max_evp;
	}
	
	public class BattleArcanaData : ArcanaData
	{
		/// <summary>
		/// バトル内の番号. 0-3 are the party's cards, 4 the enemy, 5 the player (巫女), 6 the
		/// classmate (SimulateCommon.GetTargetType and the stacks use the same numbers).
		/// </summary>
		public enum BattleType : int
		{
			enemy = 4,
			player = 5,
			classmate = 6,
		}

		public int eval_point = 0;
		public int arousal_probability;
		public int opening_arousal;
		public int personality;
		public int avoid = 0;
		
		public int poison_avoid;
		public int paralysis_avoid;
		public int bewitching_avoid;
		public int sleep_avoid;
		public int threat_avoid;
		public int curse_avoid;
		public int admire_avoid;
		public int powdown_avoid;
		public int defdown_avoid;
		
		
		public int physical_attr_endure;
		public int magic_attr_endure;
		public int coin_attr_endure;
		public int none_attr_endure;
		
		/// <summary>
		/// Hides ArcanaData.Clone so a call through a BattleArcanaData reference is typed as the
		/// battle class; either method copies the full runtime object, because MemberwiseClone
		/// keeps the object's actual type.
		/// </summary>
		public BattleArcanaData Clone()
		{
			return (BattleArcanaData)this.MemberwiseClone();
		}

		public int min_deathblow;
		public int max_deathblow;

		public int major_max_turn = 8;
		public int major_attack_wait;

		public string start_movie;
		public string wait_movie;
		public string effect_movie;

		public string all_disp_rank = string.Empty;
		public int action_type;
		public int enemy_actiont_ype;
	}
}
