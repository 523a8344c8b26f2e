/*
 * One daily fortune result: the drawn card, its position, keyword, detail text and reward rank,
 * plus an is_check flag.
 */
using UnityEngine;

namespace Academy.GameData
{
	/**
	 * 占いで使われるデータ
	 */
	public class DailyFortuneData
	{
		public int id;
		public string number;
		public string arcanaName;
		public int position;
		public string keyword;
		public string detail;
		public int rewardRank;
		public string poComment;

		public bool is_check;
	}
}
