/*
 * Serializable skill shop entry with the same fields as EquipHairData, minus the sell time and
 * plus a skillId.
 */
using System;

namespace API
{
    [Serializable]
    public class EquipSkillData
    {
        public int buyAmethyst;

        public int buyGold;

        public int id;

        public string name;

        public int newFlag;

        public string description;
        
        public int skillId;
    }
}
