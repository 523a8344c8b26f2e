/*
 * Catalog entry for one part, plus a flag for the current pick.
 */
using UnityEngine;
using Academy.Common;
using Academy.Equipment;

namespace Academy.CharacterMakeing {
	public class ChangeOfClothesData : EquipmentBaseData {

		public bool is_select_item;

	}
}
