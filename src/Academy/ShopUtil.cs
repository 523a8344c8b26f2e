/*
 * Maps growth type codes 0 to 3 to a display name and to the matching stat field of an equipment
 * record.
 */
using UnityEngine;
using Academy.Equipment;

namespace Academy
{
	namespace Shop
	{
		public class ShopUtil
		{
			public const int GrowthTypeMP			= 0;
			public const int GrowthTypePropecy		= 1;
			public const int GrowthTypeProtection	= 2;
			public const int GrowthTypeAgi			= 3;

			/// <summary>
			/// An unknown code returns an empty string.
			/// </summary>
			public static string GetGrowthTypeName(int growth_type)
			{
				switch(growth_type)
				{
					case GrowthTypeMP:			return "最大MP";
					case GrowthTypePropecy:		return "予知力";
					case GrowthTypeProtection:	return "神加護";
					case GrowthTypeAgi:			return "素早さ";
					default:					return string.Empty;
				}
			}

			public static int GetGrowthStatus(int growth_type, EquipmentData data)
			{
				// Returns 0 for null data or an unknown code, so a caller cannot tell those cases
				// apart from a real stat of 0.
				if(data == null) return 0;

				switch(growth_type)
				{
					case GrowthTypeMP:			return data.mp;
					case GrowthTypePropecy:		return data.propecy;
					case GrowthTypeProtection:	return data.protection;
					case GrowthTypeAgi:			return data.agi;
					default:					return 0;
				}
			}
		}
	} // Shop
} // Academy
