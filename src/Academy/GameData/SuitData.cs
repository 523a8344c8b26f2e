/*
 * Plain data record pairing an id and name with suit and number.
 */
namespace Academy.GameData
{
	public class SuitData
	{
		public int		id;
		public string	name;
		public int		suit;
		public int		number;

		//!	@brief		コンストラクタ
		public SuitData()
		{
		}
	} // class SuitData
} // namespace Academy
