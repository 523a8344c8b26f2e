/*
 * Holds the game's shared in-memory state: master tables parsed from JSON, current prophecy and
 * prediction lists and selections, the arcana battle container, story, fortune and notification
 * values, and the user's cards. AppGameData owns one instance, fills its tables through its
 * Set*Data methods, and saves or loads the whole object as JSON in PlayerPrefs. Most fields start
 * null and are set elsewhere; degree_list, skillItem, the texture path list and both card lists
 * start as empty lists.
 */
using UnityEngine;
using System.Collections.Generic;

using Academy.Common;
using Academy.ProphecyList;
using Academy.BookShelf;
using Academy.Arcana;
using Academy.ArcanaBattle;
using Academy.GameData;
using Academy.Skill;
using Academy.Equipment;
using API;

namespace Academy
{
	[System.Serializable]
	public class Temporary
	{
		public void SetSelectProphecyData(int in_index)
		{
			// Stores a reference, not a copy, so changes to select_prophecy_data show in the list;
			// the list must be loaded and in_index in range, or this throws.
			select_prophecy_data = current_prediction_prophecy_data_list[in_index];
		}
		
		public List<DegreeData> degree_list = new List<DegreeData>();

		public UserCharacter user_character;

		public bool is_maintenance;

		//今回予言データ
		public List<ProphecyData> current_prediction_prophecy_data_list;

		public List<FriendProphecyDataList> current_prophecy_friend_data_list;

		//今回選んだ予言データ
		public ProphecyData select_prophecy_data;

		public List<FriendProphecyData> select_prophecy_friend_data;

		//予言リストのソートタイプ
		public ProphecyListController.SortType prophecy_list_sort_type;
		
		//装備データ
		public List<EquipmentData> equipment_data_list;
		
		//大アルカナ
		public List<BigArcanaData> major_arcana_list;

		public List<int> sp_major_arcana_list;

		//本棚データ
		public BookShelf.TemporaryLastBookData last_select_book_data_= new BookShelf.TemporaryLastBookData(-1, -1);

		//ユーザーデータテーブル
		public List<UserDataTable> user_data_table;
		
		//アルカナの特性情報
		public List<NameData> arcana_property_data;
		
		//スートテータ
		public List<SuitData> arcana_suit_data;
		
		//アルカナの経験値テーブル
		public ArcanaExpTable arcana_exp_table;
		//アルカナのランク情報
		public List<RankData> arcana_rank_table;
		//アルカナの成長情報
		public List<ArcanaGrowthData> arcana_growth_table;
		
		//アルカナデータ
		public List<BattleArcanaData> arcana_data;
		
		//スキルデータ
		public List<Academy.Skill.SkillData> skill_data;
		
		//蔵書棚スクロールをここから来たら解除するか
		public bool fix_book_shelf_scroll_;

		//個人ランキングログ
		public UserRankingLogData ranking_log_data;

		public PredictionData select_prediction_data;

		public List<PredictionData> current_prediction_data_list;

		public SummonLotteryListData summon_lottery_list_data;

		public List<Academy.Common.GameData.SkillItem> skillItem = new List<Academy.Common.GameData.SkillItem>();

		//回答選ぶために
		public PredictionAnswerList prediction_answer_data;

		//アルカナバトルコンテナ
		public ArcanaBattleContainer arcana_battle_container;

		//バウンティ回想編で負けた
		public bool is_none_resume_event_battle;
		
		public List<API.Reward> story_chapter_reward_temp_list_;

		public List<int> open_character_introduce_list_;
		public List<int> open_character_introduce_temp_list_;
		//サーバーから落としてきたテクスチャのパス
		public List<string> download_texture_path_list_ = new List<string>();
		//現在受けている章情報リスト
		public List<API.Chapter> story_chapter_info_list_;
		
		public int current_event_banner_index_;

		public string session_id;
		
		//今日の占い結果
		public DailyFortuneData daily_fortune;

		//回復にかかる時間と値
		public float pp_recovery_rate;
		public int pp_recovery;
		public bool login_flag;

		//有料ガチャボタンを出すか
		public bool is_present_button;

		//起動時から立ち絵演出の間にバトルに行ったかどうか
		public bool is_from_battle_in_story_;
		
		public string login_date_;

		public string major_arcana_win_name_ = string.Empty;
		public int major_arcana_win_state_;
		public bool major_arcana_win_;
		
		//予言受付中プッシュ通知の設定
		public int big_arcana_push_notice_flag_;
		//回答開始プッシュ通知の設定
		public int open_answer_push_notice_flag_;

		public bool is_answer_matching_block_;
		
		private List<UserCardData> user_card_list_ = new List<UserCardData>();
		/// <summary>
		/// Returns the same private list every time; callers cannot replace it, but they can add,
		/// remove and change its cards.
		/// </summary>
		public List<UserCardData> user_card_list{get{return user_card_list_;}}

		private List<UserCardData> battle_party_list_ = new List<UserCardData>();
		/// <summary>
		/// Works the same way as user_card_list, for the battle party.
		/// </summary>
		public List<UserCardData> battle_party_list{get{return battle_party_list_;}}

	}
}
