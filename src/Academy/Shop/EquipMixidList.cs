/*
 * Fills one row of the equipment-combine list: an icon chosen from the equipment id, the name with
 * its plus level, and up to four stat rows. EquipDataSet clears every stat row first. With no
 * result, it lists the item's own positive stats through EquipParameterText using Shop text bank
 * formats. With a result, MixidEquipParameterText shows each stat as a before and after pair, and
 * the level shown comes from the result. Stat rows are packed from index 0 in the fixed order mp,
 * agility, predictionPower, godPower.
 */
using UnityEngine;
using Academy.Shop;

namespace Academy.Shop
{
    /// <summary>
    /// Equip mixid list.
    /// </summary>
    public class EquipMixidList : MonoBehaviour
    {
        //Textbank name
        private const string TextBankSceneName = "Shop";

        [SerializeField] private UISprite icon_sprite_;
        /// <summary>
        /// status_label_, status_plus_label_ and status_plus_obj_ are parallel, one entry per row.
        /// The reset loop walks status_plus_obj_.Length, so the other two arrays need at least that
        /// many entries.
        /// </summary>
        [SerializeField] private UILabel[] status_label_;
        [SerializeField] private UILabel[] status_plus_label_;
        [SerializeField] private GameObject[] status_plus_obj_;
        [SerializeField] private UILabel equip_name_label_;
        [SerializeField] private UILabel equip_name_plus_;
        [SerializeField] private GameObject equip_plus_obj_;

        /// <summary>
        /// Sets the equip mixid.
        /// </summary>
        public void EquipDataSet(API.UserEquipData equip_data, API.UserEquipData result_equip_data = null)
        {
            string equip_id = equip_data.equipId.ToString();

            int equip_type;

            // The second and third characters of the id give the type: id 1050001 reads "05",
            // parsed as 5, which picks the clothes icon. Ids shorter than three characters throw
            // here. A type missing from the switch leaves the previous sprite in place.
            char temp = equip_id[1];

            equip_type = int.Parse (temp.ToString () + equip_id [2].ToString ());

            switch (equip_type) {
            case 11:
                icon_sprite_.spriteName = "icon_Accessory_00";
                break;
            case 6:
                icon_sprite_.spriteName = "icon_cloak_00";
                break;
            case 5:
                icon_sprite_.spriteName = "icon_clothes_00";
                break;
            case 8:
                icon_sprite_.spriteName = "icon_shoes_00";
                break;
            case 10:
                icon_sprite_.spriteName = "icon_wand_00";
                break;
            case 12:
                icon_sprite_.spriteName = "icon_mascot_00";
                break;
            default:
                break;
            }

            // Clears every row first, so a reused list item shows nothing left over from earlier
            // data.
            for (int i = 0; i < status_plus_obj_.Length; i++)
            {
                status_plus_obj_[i].SetActive(false);
                status_plus_label_[i].text = string.Empty;
                status_label_[i].text = string.Empty;
            }

            if (result_equip_data == null)
            {
                EquipParameterText(equip_data);

                // Level 0 or below hides the plus marker. The name gets the same NGUI color tag
                // either way.
                if (equip_data.level <= 0)
                {
                    equip_name_label_.text = string.Format("[000000]{0}[-]", equip_data.name);
                    equip_name_plus_.text = string.Empty;
                    equip_plus_obj_.SetActive(false);
                }
                else
                {
                    equip_name_label_.text = string.Format("[000000]{0}[-]", equip_data.name);
                    equip_name_plus_.text = equip_data.level.ToString();
                    equip_plus_obj_.SetActive(true);
                }

            }
            else
            {
                // In comparison mode the plus marker always shows, with the result's level.
                MixidEquipParameterText(equip_data, result_equip_data);

                equip_name_label_.text = string.Format("[000000]{0}[-]", equip_data.name);
                equip_name_plus_.text = result_equip_data.level.ToString();
                equip_plus_obj_.SetActive(true);
            }
        }

        private void EquipParameterText(API.UserEquipData equip_data)
        {
            // count is the next free row. With mp 0, agility 3 and godPower 2, agility lands in
            // row 0 and godPower in row 1, leaving the later rows empty.
            int count = 0;

            if (equip_data.mp > 0)
            {
                // Each format string comes from the Shop text bank and takes the stat value as
                // {0}.
                status_label_[count].text = string.Format(GameTextBank.GameTextList.GetTable(TextBankSceneName, "SHOP_COORDINATE_PARAM_04").text, equip_data.mp);
                count++;
            }
            if (equip_data.agility > 0)
            {
                status_label_[count].text = string.Format(GameTextBank.GameTextList.GetTable(TextBankSceneName, "SHOP_COORDINATE_PARAM_05").text, equip_data.agility);
                count++;
            }

            if (equip_data.predictionPower > 0)
            {
                status_label_[count].text = string.Format(GameTextBank.GameTextList.GetTable(TextBankSceneName, "SHOP_COORDINATE_PARAM_02").text, equip_data.predictionPower);
                count++;
            }

            if (equip_data.godPower > 0)
            {
                status_label_[count].text = string.Format(GameTextBank.GameTextList.GetTable(TextBankSceneName, "SHOP_COORDINATE_PARAM_03").text, equip_data.godPower);
                count++;
            }
        }

        private void MixidEquipParameterText(API.UserEquipData equip_data, API.UserEquipData result_equip_data)
        {
            // Rows are picked by the result's positive stats, not the current item's. Current
            // agility 3 with result agility 5 shows 3 in status_label_ and 5 in the enabled plus
            // label beside it. A stat that is 0 before but positive after still gets a row, which
            // shows 0.
            int count = 0;

            if (result_equip_data.mp > 0)
            {
                status_label_[count].text = string.Format("[000000]最大MP + {0} → [-]", equip_data.mp);
                status_plus_obj_[count].SetActive(true);
                status_plus_label_[count].text = result_equip_data.mp.ToString();
                count++;
            }
            if (result_equip_data.agility > 0)
            {
                status_label_[count].text = string.Format("[000000]素早さ + {0} → [-]", equip_data.agility);
                status_plus_obj_[count].SetActive(true);
                status_plus_label_[count].text = result_equip_data.agility.ToString();
                count++;
            }

            if (result_equip_data.predictionPower > 0)
            {
                status_label_[count].text = string.Format("[000000]予知力 + {0} → [-]", equip_data.predictionPower);
                status_plus_obj_[count].SetActive(true);
                status_plus_label_[count].text = result_equip_data.predictionPower.ToString();
                count++;
            }

            if (result_equip_data.godPower > 0)
            {
                status_label_[count].text = string.Format("[000000]神のご加護 + {0} → [-]", equip_data.godPower);
                status_plus_obj_[count].SetActive(true);
                status_plus_label_[count].text = result_equip_data.godPower.ToString();
                count++;
            }
        }
    }
}
