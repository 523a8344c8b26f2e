/*
 * Serializable shapes for friends' prophecy results: a list wrapper, one friend's name, level,
 * icon and genre and overall percentages, and that friend's answers with amount, confidence and
 * free-ride fields.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy.GameData
{
	[System.Serializable]
	public class FriendProphecyDataList
	{
		/// <summary>
		/// Starts as an empty list, while friend_answer_data below stays null until assigned.
		/// </summary>
		public List<FriendProphecyData> friend_prophecy_list = new List<FriendProphecyData>();
	}

	[System.Serializable]
	public class FriendProphecyData
	{
		public string name;
		public int friend_id;
		public int level;

		public float genre_percent;
		public float all_percent;
		public string iconSrc;
		public List<FriendAnswerData> friend_answer_data;
	}

	[System.Serializable]
	public class FriendAnswerData
	{
		public int free_ride_to;
		public int friend_amount;
		public int friend_confident_flg;
		public int friend_free_ridden;
		public int friend_anser_id;
	}
}
