/*
 * Experience table for cards: a list of tables, each a list of rows with step difference, amount
 * needed and running total.
 */
using System.Collections.Generic;

namespace Academy.GameData
{
	//アルカナの経験値テーブル
	public class ArcanaExpTable
	{
		public List<ExpTable> tables = new List<ExpTable>();
	}

	public class ExpTable
	{
		public List<ExpData> table = new List<ExpData>();
	}

	public class ExpData
	{
		public int difference;
		public int need;
		public int total;
	}
}
