/*
 * Serializable shape of a version-2 battle response, held as plain nested data with no logic. The
 * root carries a list of turn stacks, and each turn splits into actions, end-of-turn effects and
 * per-arcana parameters. Actions nest further as skills, then skill actions, then reactions.
 * SkillData, a type paired with a turn count, is reused at the action, reaction and parameter
 * levels.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class BattleResponseV2
	{
		public int add_mp;

		public List<BattleTurnStack> all_stack;

		public int autoProphecy;

		public int autoProphecyProbability;
		
		public int startArousal;

		public int preemptiveAttack;

		public int prophecyCount;

		public bool isUseSkill;

		/// <summary>
		/// Starts at 1 rather than 0 on a fresh instance.
		/// </summary>
		public int battlePlayerCount = 1;
	}

	[Serializable]
	public class BattleTurnStack
	{
		public List<BattleTurnActionStack> action_stack;

		public List<BattleEndStack> end_stack;

		public List<ArcanaParameter> param_stack;
	}

	[Serializable]
	public class BattleTurnActionStack
	{
		public int id;

		public List<BattleSkillStack> skills;

		public List<SkillData> receive_skill_type;

		/// <summary>
		/// A list of SkillData lists, unlike the flat receive_skill_type list above.
		/// </summary>
		public List<List<SkillData>> t_receive_skills;

		public int is_rollback;
	}

	[Serializable]
	public class BattleSkillStack
	{
		public int id;

		public int use_special_skill;

		public List<BattleActionStack> actions;
	}

	[Serializable]
	public class BattleActionStack
	{
		public int skill_id;

		public List<BattleReactionStack> reactions;
	}

	[Serializable]
	public class BattleReactionStack
	{
		public int id;

		public int fix_damage;

		public int buff_only_hit;

		public int avoid;

		public int add_skill_point;

		public List<SkillData> r_receive_skills;

		public int guard_atatus;

		public int barrier_damage;

		public int barriar_hp;

		public int critical;
	}

	[Serializable]
	public class SkillData
	{
		public int type;

		public int turn;
	}

	[Serializable]
	public class BattleEndStack
	{
		public int id;

		public int end_skill_point;

		public int poison_damage;

		public int poison_type;
	}

	[Serializable]
	public class ArcanaParameter
	{
		public int current_hp;
		
		public int battle_id;

		public int skip_round;
		
		public List<SkillData> t_receive_skills;

		public int temp_hp_;

		public int max_hp_;

		public int current_skill_point_;

		public int temp_skill_point_;
        
        public int use_skill;
	}
}
