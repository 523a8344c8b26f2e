/*
 * Rows for card growth and rank tables, plus class and personal ranking entries; PersonRankingData
 * extends a class row with the player's name, level and self and friend flags.
 */
using UnityEngine;

using Academy.ClassRoom;

namespace Academy.GameData
{
	public class ArcanaGrowthData
	{
		public int lebel;
		/// <summary>
		/// Starts as five zeros.
		/// </summary>
		public int[] growth = new int[5]; 
	}
	
	public class RankData
	{
		//ランク
		public int rank;
		//獲得evp
		public int get_evp;
		//必要evp
		public int need_evp;
		//今以下のランクのアクションスタック持ってたら次のランクに行けるevp
		public int next_need_evp;
		
		///次のランクに行ける時の合算値
		public int next_total_evp;

		public int sale_gold;
		public int max_level;
	}

	#region ランキングデータ

	public class ClassRankingData
	{
		public int rank;
		/// <summary>
		/// -1 until a display rank is assigned.
		/// </summary>
		public int dispRank=-1;
		public int classId;
		public int class_color;
		public int class_rank;
		public int point;
		public int maxRank;
		public bool applicable;
	}

	public class PersonRankingData : ClassRankingData
	{
		public string name;
		public int level;
		public int userId;
		public bool is_self;
		public bool isFriend;
		public ClassRoomRanking.ListType list_type;
	}
	#endregion
}
