/*
 * Groups EnemyData, the record of one encountered enemy with its card, rank, capture counts and
 * reserve state, with the save and reserve path constants and a limit of 10 saves.
 */
using UnityEngine;
using System;

using Academy.Arcana;


namespace Academy.GameData
{
	public class BattleData
	{
		//############# バトル状況管理クラス #############//
		
		public class EnemyData
		{
			public int battle_id;

			public int battle_type = 1;
			public int boss_id_ = -1;

			public int rank_;
			public int capture_;
			public int max_capture_;
			
			public bool is_reverse;
			
			public int reserve_list_id_ = -1;
			public bool reserve_flag_;
			
			/// <summary>
			/// Set to local time when the object is constructed.
			/// </summary>
			public DateTime meet_time_ = DateTime.Now;
			
			public bool discovery;

			public int end_turn = -1;

			public BattleArcanaData arcana_data = new BattleArcanaData();
		}
		
		public const string save_path_ = "/BattleData";
		public const string reserve_path_ = "/ReserveData";
		public const int max_save = 10;
	}
}
