/*
 * Serializable shop catalog made of four lists: equipment, hair, skills and the user's skill
 * items.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class ShopGetItemList : BaseAPIResponse
	{
		public List<EquipListsData> equip;

		public List<EquipHairData> hair;

		public List<EquipSkillData> skill;

		public List<EquipUserSkillItem> userSkillItem;
	}
}
