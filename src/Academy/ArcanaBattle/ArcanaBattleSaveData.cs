/*
 * Holds one battle snapshot that ArcanaBattleResume serialises to JSON, encrypts and reads back.
 * BattleSave fills the controller, simulator and event fields only past Start. In a Start file the
 * initialised fields therefore keep the values set here, so player_mp stays -1 while simulater and
 * player_skills stay null.
 */
using UnityEngine;
using System.Collections.Generic;
using API;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattleSaveData
	{
		public string app_version;
		/// <summary>
		/// A BattleResumeState stored as an int. IsSaveData rejects values below Start, and
		/// GetState returns the value unchanged.
		/// </summary>
		public int battle_state;

		public SimulateParameter simulater;

		public Academy.GameData.BattleFriendData friend_data;
		public Academy.GameData.ArcanaBattleContainer.BattleEnvironment battle_environment;
		public List<Academy.Arcana.BattleArcanaData> battle_arcana_list;
		public Academy.Arcana.BattleArcanaData battle_support;
		public Academy.Arcana.BattleArcanaData battle_enemy;
		public List<Academy.Arcana.BattleArcanaData> battle_arcana_entry_list;
		public List<ArcanaObject.Parameter> arcana_params = new List<ArcanaObject.Parameter>();

		public List<int> player_skills;

		public BattleEndEventBattle event_battle = new BattleEndEventBattle();
		public List<SpecialBonusReward> event_present_list = new List<SpecialBonusReward>();
		public List<Academy.GameData.ArcanaBattleContainer.UseSkillCounter> used_skill_id_list = new List<Academy.GameData.ArcanaBattleContainer.UseSkillCounter>(); 

		public bool is_event_battle;


		public bool use_prophecy;
		public int prophecy_count;
		public int stop_probability;

		public PlayerCommand.PrintFlags print_flags = new PlayerCommand.PrintFlags();

		/// <summary>
		/// Stays -1 in files written for Start, and BattleLoad restores it only for later states.
		/// </summary>
		public int player_mp = -1;

		public List<Academy.GameData.ArcanaBattleContainer.SkillItem> skillItem = new List<Academy.GameData.ArcanaBattleContainer.SkillItem>();

		public ArcanaBattleSaveData()
		{
		}

		/// <summary>
		/// Runs at garbage collection and only clears references; it does not touch the file.
		/// </summary>
		~ArcanaBattleSaveData()
		{
			friend_data = null;
			battle_environment = null;
			battle_support = null;
			battle_enemy = null;
			battle_arcana_list = null;
			battle_arcana_entry_list = null;
			arcana_params = null;
			player_skills = null;
			event_battle = null;
			event_present_list = null;
			used_skill_id_list = null;
		}
	}
}
