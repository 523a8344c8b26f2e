/*
 * Serializable login payload and the records nested inside it. LoginUserData is the root, carrying
 * the user profile, banners, personal info, owned arcana, big arcana, today's fortune, ranking log
 * and launcher entries. UserInformation holds level, experience, pp, currencies, degrees, items
 * and equipment lists, and two nested classes describe the worn equipment slot by slot. Some types
 * here are reused by other responses, such as DegreeListData in ReleaseTitleData and
 * EquipListsData in the shop item list.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class LoginUserData : BaseAPIResponse
	{
		public uint sendFreeGachaTicket;

		public uint sendFreeRideTicket;

		public UserInformation user_info;

		public List<BannerInformationData> banner_info;

		public PersonalInfo personal_info;

		public List<ArcanaData> user_arcana;

		public List<BigArcanaData> user_big_arcana;

		public TodayFortune today_fortune;

		public UserRankingLogData user_ranking_log;

		public List<LauncherInfoData> launcher_info;

		public bool firstLoginFlag;

		public string date;
		
		public int eventPrintCount;
	}

	[Serializable]
	public class UserInformation
	{
		public string name;
		public string introduction;

		public int sex;

		public string className;

		/// <summary>
		/// Level, experience, pp and currency values are unsigned here, while the shop responses
		/// use signed ints with -1 defaults.
		/// </summary>
		public uint level;

		public uint exp;

		public uint nextExp;

		public uint pp;

		public uint maxPp;

		public uint onePpRecoveryTime;

		public uint ppRecoveryTime;

		public uint gold;

		public uint amethyst;

		public uint userId;

		public string friendId;

		public int mufflerFlag;

		/// <summary>
		/// degree and degreeList both use the DegreeListData type.
		/// </summary>
		public List<DegreeListData> degree;

		public List<DegreeListData> degreeList;

		public List<myItemLists> myItemList;

		public List<EquipListsData> myEquipLists;

		public EquipmentData equipment;

		public int ppRecovery;

		/// <summary>
		/// Kept as a string, unlike the int ppRecovery above.
		/// </summary>
		public string ppRecoveryRate;

		public int hairId;

		public int faceId;

		public int colorId;

		/// <summary>
		/// Worn equipment, with one EquipmentPartData for each of ten slots, each giving only an
		/// equip id and a name.
		/// </summary>
		public class EquipmentData
		{
			public EquipmentPartData wand;

			public EquipmentPartData hat;

			public EquipmentPartData wear;

			public EquipmentPartData overcoat;

			public EquipmentPartData shoes;

			public EquipmentPartData accessory;

			public EquipmentPartData hair;
			
			public EquipmentPartData face;

			public EquipmentPartData mascotR;

			public EquipmentPartData mascotL;
		}

		public class EquipmentPartData
		{
			public int equipId;

			public string equipName;
		}
	}

	[Serializable]
	public class UserRankingLogData
	{
		/// <summary>
		/// Class colors arrive as two separate code strings, one for L and one for R.
		/// </summary>
		public string classColorCodeL;
		
		public string classColorCodeR;
		
		public int classId;

		public int classRank;

		public int classRankId;

		public int nowClassRankId;

		public int classRankIdPresent;

		public int classRankPresent;

		public int predictionHittimes;

		public int predictionRank;

		public int predictionSuccesstimes;

		public int privateContribution;

		public int privateRank;

		public int privateRankPresent;

		public int termRank;

		public int termRankPresent;
		
		public int graduatingClass;
	}

	[Serializable]
	public class PersonalInfo
	{
		public int sex;

		public string birthday;
	}

	[Serializable]
	public class BannerInformationData
	{
		public string big;

		public string small;

		public string summon;

		public int type;

		public string url;
	}

	[Serializable]
	public class LauncherInfoData
	{
		public int index;

		public bool bigarcanaFlag;

		public int priority;

		/// <summary>
		/// Initialized empty so that a fresh instance has a non-null message and page list.
		/// </summary>
		public string message = string.Empty;

		public int type;

		public List<int> page = new List<int>();
	}

	[Serializable]
	public class DegreeListData
	{
		public int id;

		public string degreeName;

		public uint degreeId;

		public int page;

		public int sort;

		public string explanation;

		public bool reward;
	}

	[Serializable]
	public class TodayFortuneData : BaseAPIResponse
	{
		public TodayFortune today_fortune;
	}

	/// <summary>
	/// Derives from BaseAPIResponse itself, so it can be read on its own or wrapped in
	/// TodayFortuneData above.
	/// </summary>
	[Serializable]
	public class TodayFortune : BaseAPIResponse
	{
		public uint id;

		public string number;

		public string arcanaName;

		public uint position;

		public string keyword;

		public string detail;

		public uint rewardRank;

		public string poComment;
	}

	/// <summary>
	/// Keeps type as a string, while the quantity and add fields are unsigned amounts.
	/// </summary>
	[Serializable]
	public class myItemLists
	{
		public uint itemId;

		public string type;

		public uint quantity;

		public uint addMp;

		public uint addPredictionPower;

		public uint addGodPower;
	}

	/// <summary>
	/// Equipment entry shared by UserInformation.myEquipLists and ShopGetItemList.equip; it
	/// combines stats, prices, level and flags such as soldout and newFlag.
	/// </summary>
	[Serializable]
	public class EquipListsData
	{
		public int agility;

		public int arcanaCaptureUp;

		public int barrierBreak;

		public int buyAmethyst;

		public int buyGold;

		public string description;

		public int equipId;

		public int godPower;

		public int growthType;

		public int level;

		public int mp;

		public string name;

		public int predictionPower;

		public int rank;

		public int takeOffAmount;

		public int soldout;
		
		public int newFlag;
	}

	[Serializable]
	public class BigArcanaData
	{
		public int arcanaId;

		public int isNew;
	}
}
