/*
 * Serializable result of receiving presents, grouped into five lists by kind: amethyst, gold,
 * items, arcana and equipment. Amethyst and gold entries pair a value with an add value, and item
 * entries also carry a total quantity. Arcana entries pair the received arcana with the user's
 * arcana record, which adds a mixed count and an evolution flag. Equipment entries hold get, user
 * and old UserEquipData snapshots.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class GetPresentList : BaseAPIResponse
	{
		public List<GetPresentAmethyst> get_amethyst;

		public List<GetPresentGold> get_gold;

		public List<GetPresentItem> get_item;

		public List<GetPresentArcanaData> get_arcana;

		public List<GetPresentEquipData> get_equip;
	}

	[Serializable]
	public class GetPresentAmethyst
	{
		public int amethyst;

		public int addAmethyst;
	}

	[Serializable]
	public class GetPresentGold
	{
		public int gold;

		public int addGold;
	}

	[Serializable]
	public class GetPresentArcanaData
	{
		public GetPresentArcana get_arcana;

		public GetPresentUserArcana user_arcana;
	}

	[Serializable]
	public class GetPresentArcana
	{
		public int arcanaId;

		public int suitId;

		public int number;

		public int rank;

		public int exp;

		public int evp;

		public int level;

		public string allDispRank;
	}

	[Serializable]
	public class GetPresentUserArcana
	{
		public int arcanaId;

		public int suitId;

		public int number;

		public int rank;

		public int exp;

		public int evp;

		public int level;

		public int mixedCnt;

		public int evolutionFlag;

		public string allDispRank;
	}

	[Serializable]
	public class GetPresentEquipData
	{
		public UserEquipData get_equip;

		public UserEquipData user_equip;

		/// <summary>
		/// The same three-snapshot layout also appears in ShopBuyData.
		/// </summary>
		public UserEquipData old_equip;
	}

	[Serializable]
	public class GetPresentItem
	{
		public int itemId;

		public string itemName;

		public int quantity;

		public int addQuantity;

		public int totalQuantity;
	}
}
