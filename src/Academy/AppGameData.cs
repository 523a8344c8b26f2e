/*
 * Holds the single AppGameData component that the game reaches through static accessors. Through
 * it, every caller shares one Temporary object holding the loaded tables and play state.
 * Initialize must run before any static accessor, because each accessor dereferences instance_.
 * SaveGame writes temporary_ as JSON into PlayerPrefs, and LoadGame reads that key back and
 * replaces temporary_.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

using Academy.GameData;
using Academy.Arcana;
using Academy.Skill;
using Academy.ArcanaBattle;
using Academy.ProphecyList;
using Academy.Common;

namespace Academy
{
	public class AppGameData : MonoBehaviour
	{
		public Temporary temporary_;

		private static AppGameData instance_;
		
		public static AppGameData instance { get { return instance_; } }

		public static Temporary temporary { get { return instance_.temporary_; } }

		[SerializeField]
		private Font font_;
		public static Font ui_font { get { return instance_.font_; } }

		/// <summary>
		/// Only the first caller becomes instance_; a later component calling this does not replace
		/// it.
		/// </summary>
		public void Initialize()
		{
			if (instance_ == null)
			{
				instance_ = this;
			}
			
			TempDataImport();
		}
 
		/********//// ロード・セーブ処理 ////********/
		
		//############# ロード処理 #############//
		public void LoadGame()
		{
			// The key is the full type name of temporary_ (for example "Academy.Temporary"), the
			// same key SaveGame writes, so temporary_ must already be non-null here.
			string temporary_data = PlayerPrefs.GetString(temporary_.GetType().ToString());
			temporary_ = JsonControl.ToObject<Temporary>(temporary_data);
		}
		
		//############# セーブ処理 #############//
		public void SaveGame()
		{	
			string temporary = JsonControl.ToJson(temporary_);

			PlayerPrefs.SetString(temporary_.GetType().ToString(), temporary);
			// Writes PlayerPrefs to disk now instead of waiting for the application to quit.
			PlayerPrefs.Save();
		}
		
		public void TempDataImport()
		{
		}
		
		/********//// テストデータセット ////********/

		//魔力データ
		public static void SetArcanaData(string str)
		{
			// Each of these setters replaces the whole table on the shared Temporary with the
			// parsed result; nothing is merged with earlier data.
			temporary.arcana_data = JsonControl.ToObject<List<BattleArcanaData>>(str);
		}
		//主要アルカナスキルデータ
		public static void SetSkillData(string str)
		{
			temporary.skill_data = JsonControl.ToObject<List<SkillData>>(str);
		}
		//ユーザーデータテーブル
		public static void SetUserData(string str)
		{
			temporary.user_data_table = JsonControl.ToObject<List<UserDataTable>>(str);
		}
		//スートデータ
		public static void SetSuitData(string str)
		{
			temporary.arcana_suit_data = JsonControl.ToObject<List<SuitData>>(str);
		}
		//アルカナの経験値テーブル
		public static void SetExpData(string str)
		{
			temporary.arcana_exp_table = JsonControl.ToObject<ArcanaExpTable>(str);
		}
		//アルカナのランク情報
		public static void SetRankData(string str)
		{
			temporary.arcana_rank_table = JsonControl.ToObject<List<RankData>>(str);
		}
		//アルカナの成長情報
		public static void SetGrowData(string str)
		{
			temporary.arcana_growth_table = JsonControl.ToObject<List<ArcanaGrowthData>>(str);
		}
		//アルカナの特性情報
		public static void SetPropertyData(string str)
		{
			temporary.arcana_property_data = JsonControl.ToObject<List<NameData>>(str);
		}
	}
}
