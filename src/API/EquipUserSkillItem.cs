/*
 * Serializable pair of an item id and a quantity.
 */
using System;

namespace API
{
	[Serializable]
	public class EquipUserSkillItem
	{
		public int itemId;

		public int quantity;
	}
}
