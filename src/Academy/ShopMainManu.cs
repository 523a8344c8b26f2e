/*
 * Drives the shop's top menu and its costume sub-menu. Initialize stores the manager, binds each
 * button to a handler by its list index, and shows the main menu. Main menu taps route to the
 * amethyst, costume, hair, reprint, PP recovery and item screens that ShopManager holds; most hide
 * this menu once the teacher animation finishes. Costume taps map to an equipment category and
 * open the costume list for it. The header back button is rebound per screen, and MenuBackButton
 * returns from the costume sub-menu.
 */
using Academy.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Academy
{
    namespace Shop
    {
        public class ShopMainManu : MonoBehaviour
        {
            [Serializable]
            private struct BinderFile
            {
                public string tag_;
                public Common.SetBinderTexture binder_;
            }

            /// <summary>
            /// Values match positions in main_button_list_ because each button's return_flag is its
            /// list index, so the inspector order must follow this enum.
            /// </summary>
            private enum MainMenuList
            {
                Ametyst,
                CoordinateBuy,
                HairBuy,
                PrintAgain,
                PpRecovery,
                ItemBuy,
            }

            /// <summary>
            /// The same order rule applies to coordinate_buy_button_list_; CoordinateBuyButton maps
            /// these values to equipment categories.
            /// </summary>
            public enum CoordinateBuyMenuList
            {
                Wand,
                Cloak,
                Clothes,
                Shoes,
                Accessories,
            }

            // manager_
            ShopManager manager_;

            // menu parent object
            [SerializeField]
            private GameObject menu_base_object_;

            // main manu　// coordinate buy menu
            [SerializeField]
            private GameObject main_menu_object_;
            [SerializeField]
            private GameObject coordinate_buy_menu_object_;

            [SerializeField]
            private List<ButtonTemplate> main_button_list_ = new List<ButtonTemplate>();
            [SerializeField]
            private List<ButtonTemplate> coordinate_buy_button_list_ = new List<ButtonTemplate>();

            // menu scroll view
            [SerializeField]
            private UIScrollView main_menu_scroll_;
            [SerializeField]
            private UIScrollView coordinate_buy_menu_scroll_;

            /// <summary>
            /// manager_ must be set before MainMenuView runs, because MainMenuView reads the shop
            /// list data through it via CanBuyItem.
            /// </summary>
            public void Initialize(ShopManager manager)
            {
                /* 初期化 */
                manager_ = manager;

                // ボタンへのデリゲート登録
                SetMenuButtonDelegate();

                // 初期表示
                MainMenuView();
            }

            // メインメニューの有効無効設定 // ミニゲームの際など
            public void MenuBaseActive(bool active)
            {
                menu_base_object_.SetActive(active);
            }

            /// <summary>
            /// Shows the main menu and hides the costume sub-menu. The item button uses
            /// shop_itembtn_00 when skill items are on sale and shop_itembtn_01 when there are
            /// none.
            /// </summary>
            public void MainMenuView()
            {
                main_menu_object_.SetActive(true);

                if (CanBuyItem())
                {
                    main_button_list_[(int)MainMenuList.ItemBuy].ui_sprite.spriteName = "shop_itembtn_00";
                }
                else
                {
                    main_button_list_[(int)MainMenuList.ItemBuy].ui_sprite.spriteName = "shop_itembtn_01";
                }

                coordinate_buy_menu_object_.SetActive(false);

                main_menu_scroll_.ResetPosition();

                GameSystem.header.HeaderButtonActive(true);
            }

            // 衣装購入メニュー
            public void CoordinateBuyMenuView()
            {
                // Switches to the costume sub-menu, points the header back button at
                // MenuBackButton and animates the button in.
                main_menu_object_.SetActive(false);
                coordinate_buy_menu_object_.SetActive(true);

                GameSystem.header.SetBackButton(MenuBackButton, 0);
                GameSystem.header.BackButtonAnimation(true, null);

                coordinate_buy_menu_scroll_.ResetPosition();
            }

            /// <summary>
            /// Back from the costume sub-menu: the main menu is restored first, then the back
            /// button animates out and is reset only once that animation ends.
            /// </summary>
            private void MenuBackButton(int flag)
            {
                MainMenuView();
                GameSystem.header.BackButtonAnimation(false, BackButtonAnimationEnd);
            }

            private void BackButtonAnimationEnd()
            {
                GameSystem.header.ResetBackButton();
            }

            // ボタンへのデリゲート登録
            private void SetMenuButtonDelegate()
            {
                // main button
                for (int i = 0; i < main_button_list_.Count; i++)
                {
                    // The list index becomes the flag passed back on a tap, so MainMenuButton and
                    // CoordinateBuyButton can switch on it.
                    main_button_list_[i].return_flag = i;
                    main_button_list_[i].SetDelegate(MainMenuButton);
                }

                // cordinate button
                for (int i = 0; i < coordinate_buy_button_list_.Count; i++)
                {
                    coordinate_buy_button_list_[i].return_flag = i;
                    coordinate_buy_button_list_[i].SetDelegate(CoordinateBuyButton);
                }

            }

            /// <summary>
            /// Dispatches on the tapped main button's index. Most branches set the launcher
            /// information page, then play teacher animation 0 and open the next screen in its
            /// completion callback.
            /// </summary>
            private void MainMenuButton(int flag)
            {
                switch (flag)
                {
                    case (int)MainMenuList.Ametyst:
                        GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.PurchaseAmethyst, null);
                        // After animation 0, the amethyst menu gets a back delegate that plays
                        // animation 1 and then opens a speech balloon line. The header back button
                        // is pointed at the amethyst menu, this menu is hidden, and the amethyst
                        // menu is shown with no end callback.
                        manager_.shop_teacher.StartAnimation(0, () =>
                        {
                            // 購入メニュー終了デリゲート登録処理
                            manager_.amethyst_menu.SetBackButtonDelegate((in_flag) =>
                                {
                                    manager_.shop_teacher.StartAnimation(1, () =>
                                        {
                                        manager_.shop_teacher.speech_balloon.Open(GameTextBank.GameTextList.GetTable("Shop", "SHOP_CAITLYN_TEXT_04").text, 255, 150, null);
                                        });
                                });

                            GameSystem.header.SetBackButton(manager_.amethyst_menu.BackButton, 0);

                            MenuBaseActive(false);
                            manager_.amethyst_menu.AmethystMenuView(null);
                        });

                        break;

                    case (int)MainMenuList.CoordinateBuy:
                        GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.ClothesBuy, null);
                        CoordinateBuyMenuView();
                        break;
                        
                    case (int)MainMenuList.HairBuy:
                        GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.HairArrange, null);
                        GameSystem.button_controller.NextLayer();
                        manager_.shop_teacher.StartAnimation(0, () =>
                        {
                            MenuBaseActive(false);
                            manager_.coordinate_buy_menu.HairBuyListView();
                        });
                        break;

                    case (int)MainMenuList.PrintAgain:
                        GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.PrintBuy, null);
                        // Clears the amethyst menu's back delegate, then sets a header back
                        // handler that closes the store information and store views and re-shows
                        // the reprint popup with the header buttons active. The reprint popup is
                        // also shown right away, below.
                        manager_.amethyst_menu.SetBackButtonDelegate( null );
                        GameSystem.header.SetBackButton((_) =>
                        {
                            GameSystem.store_manager.InfometionClose();
                            GameSystem.store_manager.Close();
                            MenuBaseActive(false);
                            manager_.print_again_menu.PrintPopViewActive(true);

                            GameSystem.header.BackButtonAnimation(false, null);
                            GameSystem.header.HeaderButtonActive(true);
                        }, 0);
                        MenuBaseActive(false);
                        manager_.print_again_menu.PrintPopViewActive(true);
                        break;

                    case (int)MainMenuList.PpRecovery:
                        GameSystem.header.PpRecoverPopupStart(Header.Header.PpPopupType.PpRecovery, (_) =>
                        {
                        }, null);
                        break;

                    case (int)MainMenuList.ItemBuy:
                        // Availability is read once and used for both checks, so the layer change
                        // and opening the item list always happen together.
                        bool can_use = CanBuyItem();

                        if (can_use)
                        {
                            GameSystem.button_controller.NextLayer();
                        }

                        if (can_use)
                        {
                            manager_.shop_teacher.StartAnimation(0, () =>
                            {
                                GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.SkillItem, null);
                                MenuBaseActive(false);
                                manager_.coordinate_buy_menu.ItemBuyListView();
                            });
                        }
                        else
                        {
                            // With no skill items, a black backdrop fades in and a default popup
                            // shows a message. CanNotBuyItemEnd is passed as the popup's callback
                            // and fades the backdrop out again.
                            string message = GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "SHOP_CAITLYN_TEXT_11").text;

                            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 49, 0.7f, 0);
                            GameSystem.popup_manager.SetPopup((int)Academy.Popup.PopupManager.PopupID.Default, new Vector2(600, 300), true, false, message, null, null, null, true, 50, new ButtonTemplate.DelegateFlag(CanNotBuyItemEnd));
                        }
                        break;
                }
            }

            /// <summary>
            /// Hides the menu, maps the button index to an equipment category, and opens the
            /// costume list for it after teacher animation 0. An index outside the enum leaves the
            /// category at max; the raw flag is passed on as well.
            /// </summary>
            private void CoordinateBuyButton(int flag)
            {
                MenuBaseActive(false);
                var select_category_ = CharacterAvatar.EquipCategory.max;
                switch (flag)
                {
                    case (int)CoordinateBuyMenuList.Wand:
                        select_category_ = CharacterAvatar.EquipCategory.cane;
                        break;
                    case (int)CoordinateBuyMenuList.Cloak:
                        select_category_ = CharacterAvatar.EquipCategory.cloak;
                        break;
                    case (int)CoordinateBuyMenuList.Clothes:
                        select_category_ = CharacterAvatar.EquipCategory.cloth;
                        break;
                    case (int)CoordinateBuyMenuList.Shoes:
                        select_category_ = CharacterAvatar.EquipCategory.Shoes;
                        break;
                    case (int)CoordinateBuyMenuList.Accessories:
                        select_category_ = CharacterAvatar.EquipCategory.accessory;
                        break;
                }

                GameSystem.button_controller.NextLayer();
                GameSystem.header.BackButtonAnimation(1, null);
                manager_.shop_teacher.StartAnimation(0, () =>
                {
                    manager_.coordinate_buy_menu.CoordinateBuyListView(select_category_, flag);
                });
            }

            /// <summary>
            /// Returns true only when the shop list data has a non-null, non-empty skill
            /// collection.
            /// </summary>
            private bool CanBuyItem()
            {
                if (manager_.scene_controller_.shop_list_api_data.skill == null || !manager_.scene_controller_.shop_list_api_data.skill.Any())
                {
                    return false;
                }
                return true;
            }

            private void CanNotBuyItemEnd(int flag)
            {
                GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
            }

            /// <summary>
            /// Each button's delegate is cleared before its slot is nulled and the list is emptied,
            /// then the other references are dropped.
            /// </summary>
            private void OnDestroy()
            {
                menu_base_object_ = null;

                main_menu_object_ = null;

                coordinate_buy_menu_object_ = null;

                for (int i = 0; i < main_button_list_.Count; i++)
                {
                    main_button_list_[i].DelegateClear();
                    main_button_list_[i] = null;
                }
                main_button_list_.Clear();
                main_button_list_ = null;

                for (int i = 0; i < coordinate_buy_button_list_.Count; i++)
                {
                    coordinate_buy_button_list_[i].DelegateClear();
                    coordinate_buy_button_list_[i] = null;
                }
                coordinate_buy_button_list_.Clear();
                coordinate_buy_button_list_ = null;

                main_menu_scroll_ = null;
                coordinate_buy_menu_scroll_ = null;

                manager_ = null;
            }
        }
    }
}
