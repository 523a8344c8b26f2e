/*
 * Fills one shop list row from an EquipmentData record: name, description, category icon, price
 * labels and a growth bonus line. SetData picks a normal and a sold-out icon name by category, and
 * by color for materials. It then decides whether the item is sold out and applies either the
 * sold-out look or the priced look. For hair, the sold-out flag is rewritten from the hair the
 * user has equipped, so the caller's data object is changed. OnDestroy drops the serialized UI
 * references and clears the button delegate.
 */
using UnityEngine;
using System;
using Academy.Equipment;

namespace Academy
{
    namespace Shop
    {
        public class ShopCoordinateList : MonoBehaviour
        {
            /// <summary>
            /// Row button; SetData replaces its delegate only for sold-out items and leaves it
            /// unchanged otherwise.
            /// </summary>
            [SerializeField]
            private Academy.UI.ButtonTemplate button_;
            /// <summary>
            /// Inspector-bound group of labels and sprites the row writes to; SetData dereferences
            /// every field without checks, so each must be assigned in the prefab.
            /// </summary>
            [SerializeField]
            private ParametarObj param_obj_ = new ParametarObj();

            private const string TextBankSceneName = "Shop";

            /// <summary>
            /// One bonus-stat line: a container object plus its labels. SetData toggles the
            /// container and fills only the name and status labels.
            /// </summary>
            [Serializable]
            private class PlusParams
            {
                public GameObject plus_param_;
                public UILabel plus_;
                public UILabel plus_name_;
                public UILabel plus_status_;
            }

            [Serializable]
            private class ParametarObj
            {
                public UILabel name_;
                public UILabel prophecy_status_label_;
                public UILabel gold_num_label_;
                public UILabel amethyst_num_label_;
                public UISprite gold_icon_sprite_;
                public UISprite amethyst_icon_sprite_;
                public GameObject new_icon_object_;
                public UISprite sold_out_sprite_;
                public UISprite base_sprite_;
                public UISprite icon_sprite_;
                /// <summary>
                /// Two bonus slots exist, but SetData fills only the first; the second is hidden in
                /// both branches.
                /// </summary>
                public PlusParams plus_param0_;
                public PlusParams plus_param1_;
            }

            /// <summary>
            /// Configures the row for one item. The row is switched off while it is rewritten and
            /// switched back on at the end, whichever branch runs. Fields read from data: name,
            /// description, category, color, id, soldout, is_new, gold_buy, amethyst_buy and
            /// growth_type.
            /// </summary>
            public void SetData(EquipmentData data)
            {
                gameObject.SetActive(false);

                param_obj_.name_.text = data.name;
                param_obj_.prophecy_status_label_.text = data.description;

                // Both names stay empty for a category the switch does not list, so such an item
                // is given an empty sprite name.
                string sprite_name = string.Empty;
                string sold_out_sprite_name = string.Empty;
                switch (data.category)
                {
                    case (int)CharacterAvatar.EquipCategory.hair:
                        sprite_name = "icon_hair_00";
                        sold_out_sprite_name = "icon_hair_01";
                        break;

                    case (int)CharacterAvatar.EquipCategory.material:
                        // Materials pick their normal icon by color, and any unlisted color falls
                        // back to the gray icon. The sold-out icon is gray for every color.
                        switch (data.color)
                        {
                            case (int)Colors.kType.kYellow:
                                sprite_name = "icon_item_yellow";
                                break;

                            case (int)Colors.kType.kRed:
                                sprite_name = "icon_item_red";
                                break;

                            case (int)Colors.kType.kGreen:
                                sprite_name = "icon_item_green";
                                break;

                            case (int)Colors.kType.kBlue:
                                sprite_name = "icon_item_blue";
                                break;

                            case (int)Colors.kType.kPurple:
                                sprite_name = "icon_item_purple";
                                break;

                            default:
                                sprite_name = "icon_item_gray";
                                break;
                        }
                        sold_out_sprite_name = "icon_item_gray";
                        break;

                    case (int)CharacterAvatar.EquipCategory.accessory:
                        sprite_name = "icon_Accessory_00";
                        sold_out_sprite_name = "icon_Accessory_01";
                        break;

                    case (int)CharacterAvatar.EquipCategory.cloak:
                        sprite_name = "icon_cloak_00";
                        sold_out_sprite_name = "icon_cloak_01";
                        break;

                    case (int)CharacterAvatar.EquipCategory.cloth:
                        sprite_name = "icon_clothes_00";
                        sold_out_sprite_name = "icon_clothes_01";
                        break;

                    case (int)CharacterAvatar.EquipCategory.Shoes:
                        sprite_name = "icon_shoes_00";
                        sold_out_sprite_name = "icon_shoes_01";
                        break;

                    case (int)CharacterAvatar.EquipCategory.cane:
                        sprite_name = "icon_wand_00";
                        sold_out_sprite_name = "icon_wand_01";
                        break;
                }
                // Resizes the icon widget to the native pixel size of its sprite.
                param_obj_.icon_sprite_.MakePixelPerfect();

                //表示設定
                if(data.category == (int)CharacterAvatar.EquipCategory.material)
                    param_obj_.sold_out_sprite_.spriteName = "shop_itemsoldout";
                else
                    param_obj_.sold_out_sprite_.spriteName = "shop_soldout";

                // For hair, sold out means currently equipped: the user's avatar slot at the hair
                // index is compared by id, and soldout is overwritten with 1 or 0 on the caller's
                // EquipmentData. Other categories keep the soldout value they arrived with.
                if(data.category == (int)CharacterAvatar.EquipCategory.hair && data.id == GameSystem.user.avatar.avatars[(int)CharacterAvatar.EquipCategory.hair].avatar_id)
                {
                    data.soldout = 1;
                }
                else if(data.category == (int)CharacterAvatar.EquipCategory.hair && data.id != GameSystem.user.avatar.avatars[(int)CharacterAvatar.EquipCategory.hair].avatar_id)
                {
                    data.soldout = 0;
                }

                // Sold-out look: the new badge is hidden, the sold-out stamp is shown, both prices
                // are hidden through alpha, the sold-out icon and the shoplist_03 frame are used,
                // and both bonus lines are hidden.
                if(data.soldout == 1)
                {
                    param_obj_.new_icon_object_.SetActive(false);
                    // The row button is pointed at SoldOutButton, which does nothing, so tapping a
                    // sold-out row runs no purchase handler from this class.
                    button_.SetDelegate(SoldOutButton);

                    param_obj_.sold_out_sprite_.alpha = 1.0f;

                    param_obj_.gold_icon_sprite_.alpha = 0.0f;
                    param_obj_.gold_num_label_.alpha = 0.0f;

                    param_obj_.amethyst_icon_sprite_.alpha = 0.0f;
                    param_obj_.amethyst_num_label_.alpha = 0.0f;

                    param_obj_.icon_sprite_.spriteName = sold_out_sprite_name;
                    param_obj_.base_sprite_.spriteName = "shoplist_03";

                    param_obj_.plus_param0_.plus_param_.SetActive(false);
                    param_obj_.plus_param1_.plus_param_.SetActive(false);
                }
                else
                {
                    param_obj_.new_icon_object_.SetActive(data.is_new);
                    param_obj_.sold_out_sprite_.alpha = 0.0f;
                    param_obj_.icon_sprite_.spriteName = sprite_name;
                    param_obj_.base_sprite_.spriteName = "shoplist_00";

                    // Two fixed slots in the icons' local space, both at x 120: the upper slot at
                    // y 0 and the lower slot at y -35.
                    Vector3 goldPos = new Vector3(120.0f, 0.0f, 0.0f);
                    Vector3 ametystPos = new Vector3(120.0f, -35.0f, 0.0f);
                    // A price of zero or less hides that currency's label and icon. A positive
                    // price is shown with thousands separators; for example, gold 12345 becomes
                    // "12,345G".
                    if( data.gold_buy <= 0 ){
                        param_obj_.gold_num_label_.alpha = 0.0f;
                        param_obj_.gold_icon_sprite_.alpha = 0.0f;
                    }else{
                        param_obj_.gold_num_label_.alpha = 1.0f;
                        param_obj_.gold_icon_sprite_.alpha = 1.0f;
                        param_obj_.gold_num_label_.text = data.gold_buy.ToString( "#,0" ) + "G";
                    }

                    if( data.amethyst_buy <= 0 ){
                        param_obj_.amethyst_num_label_.alpha = 0.0f;
                        param_obj_.amethyst_icon_sprite_.alpha = 0.0f;
                    }else{
                        param_obj_.amethyst_num_label_.alpha = 1.0f;
                        param_obj_.amethyst_icon_sprite_.alpha = 1.0f;
                        param_obj_.amethyst_num_label_.text = data.amethyst_buy.ToString( "#,0" ) + "こ";
                    }

                    // Icon placement by price, where the first matching branch wins. Gold 0 and
                    // amethyst 300 puts the amethyst icon in the lower slot. Gold 500 and amethyst
                    // 0 moves the gold icon down to the lower slot. Both positive puts gold on top
                    // and amethyst below. With both at 0 the first branch runs, and both icons are
                    // already hidden by alpha.
                    if (data.gold_buy <= 0 && data.amethyst_buy >= 0)
                    {
                        param_obj_.amethyst_icon_sprite_.transform.localPosition = ametystPos;
                    }
                    else if (data.gold_buy >= 0 && data.amethyst_buy <= 0)
                    {
                        param_obj_.gold_icon_sprite_.transform.localPosition = ametystPos;
                    }
                    else if (data.gold_buy >= 0 && data.amethyst_buy >= 0)
                    {
                        param_obj_.gold_icon_sprite_.transform.localPosition = goldPos;
                        param_obj_.amethyst_icon_sprite_.transform.localPosition = ametystPos;
                    }



                    // The bonus line is shown only when ShopUtil reports a positive value for the
                    // item's growth type; for zero or a negative value it is hidden.
                    int num = ShopUtil.GetGrowthStatus( data.growth_type, data );
                    if( num <= 0 ){
                        param_obj_.plus_param0_.plus_param_.SetActive(false);
                    }else{
                        param_obj_.plus_param0_.plus_name_.text = ShopUtil.GetGrowthTypeName( data.growth_type );
                        param_obj_.plus_param0_.plus_status_.text = num.ToString();
                        param_obj_.plus_param0_.plus_param_.SetActive(true);
                    }

                    param_obj_.plus_param1_.plus_param_.SetActive(false);
                }

                gameObject.SetActive(true);
            }

            private void SoldOutButton(int flag)
            {

            }

            /// <summary>
            /// Releases references when the row is destroyed. The nested bonus slots are cleared
            /// before param_obj_ is nulled, and the button delegate is cleared before the button
            /// reference is dropped, because each step reaches through the object that is nulled
            /// after it.
            /// </summary>
            private void OnDestroy()
            {
                param_obj_.name_ = null;
                param_obj_.prophecy_status_label_ = null;
                param_obj_.gold_num_label_ = null;
                param_obj_.amethyst_num_label_ = null;
                param_obj_.gold_icon_sprite_ = null;
                param_obj_.amethyst_icon_sprite_ = null;
                param_obj_.new_icon_object_ = null;
                param_obj_.sold_out_sprite_ = null;
                param_obj_.base_sprite_ = null;
                param_obj_.icon_sprite_ = null;

                param_obj_.plus_param0_.plus_ = null;
                param_obj_.plus_param0_.plus_name_ = null;
                param_obj_.plus_param0_.plus_status_ = null;
                param_obj_.plus_param0_ = null;

                param_obj_.plus_param1_.plus_ = null;
                param_obj_.plus_param1_.plus_name_ = null;
                param_obj_.plus_param1_.plus_status_ = null;
                param_obj_.plus_param1_ = null;

                param_obj_ = null;

                button_.DelegateClear();
                button_ = null;
            }
        }
    }
}
