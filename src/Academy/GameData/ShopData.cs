/*
 * Amethyst purchase options: counts with bonus, price as a number and as text with a currency
 * code, product name, title and an active flag.
 */
using System.Collections.Generic;

namespace Academy.GameData
{
	public class ShopData
	{
		private List<ShopAmethystBuyData> amethyst_data;
	}

	public class ShopAmethystBuyData
	{
		public int amethyst_num;
		public int bonus_amethyst_num;
		public int buy_money;
		public string price;
		public string product_name;
		public bool active;
		public string currencyCode;
		public string title = string.Empty;
	}
}
