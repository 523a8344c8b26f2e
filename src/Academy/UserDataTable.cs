/*
 * Plain record of a player's level, experience, caps, computed stats and learned skill ids; skills
 * starts as an empty list, not null.
 */
using System.Collections.Generic;


namespace Academy
{
	public class UserDataTable
	{
		public int			level;				//!<	レベル
		public int			total_exp;			//!<	経験値総数
		public int			exp;				//!<	レベル別経験値
		public int			max_pp;				//!<	PPの上限
		public int			max_mp;				//!<	MPの上限
		public int			propecy_pow;		//!<	予言力(リキッド計算を行ったあとの値)
		public int			agi;				//!<	素早さ(リキッド計算を行ったあとの値)
		public int			protection;			//!<	加護
		public int			max_bet;			//!<	最大BET枚数
		public int			amethest;			//!<	アメチェスト
		public List<int>	skills = new List<int>();			//!<	覚えているスキル
	} // class UserDataTable
} // namespace Academy
