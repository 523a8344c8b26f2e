/*
 * Data records for a weighted lottery: a wrapper holding a list of entries, each giving a type, a
 * rank and its weight.
 */
using System.Collections.Generic;

namespace Academy.GameData
{
	public class SummonLotteryListData
	{
		public	List<SummonLotteryData>	data;

		//!	@brief		コンストラクタ
		public SummonLotteryListData()
		{
		}
	} // class SummonLotteryListData

	public class SummonLotteryData
	{
		public	int	type;	//!<	ガチャ種
		public	int	rank;	//!<	ランク
		public	int	weight;	//!<	重み

		//!	@brief		コンストラクタ
		public SummonLotteryData()
		{
		}
	} // class SummonLotteryData
} // namespace Academy
