/*
 * Identity and progress fields shared by every card: id, suit, number, rank, level, experience and
 * sprite.
 */
using UnityEngine;

namespace Academy.Arcana
{
	public class BaseArcanaData
	{
		public int id;
		public int suit;
		public int number;
		public int rank;
		public int level;
		public int exp;
		public int week_type;
		public int sprite_id;
	}
}
