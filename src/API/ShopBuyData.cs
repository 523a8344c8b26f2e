/*
 * Serializable shop purchase result with three equipment snapshots, plus UserEquipData, which the
 * present responses also use. The currency fields and addGold/totalGold start at -1, and
 * ShopBuyAPI.OnComplete treats -1 currency as no update.
 */
using System;

namespace API
{
	[Serializable]
	public class ShopBuyData : BaseAPIResponse
	{
		public int gold = -1;

		public int amethyst = -1;

		public int freeAmethyst = -1;

		public UserEquipData get_equip;

		public UserEquipData user_equip;

		public UserEquipData old_equip;

		public int result;
	}

	[Serializable]
	public class UserEquipData
	{
		public int agility;

		public int equipId;

		public int godPower;

		public int gold;

		public int growthType;

		public int level;

		public int mp;

		public int predictionPower;

		public int addGold = -1;

		public int totalGold = -1;

		public string name;

		public int arcanaCaptureUp;

		public int barrierBreak;
		
		public string description;
	}
}
