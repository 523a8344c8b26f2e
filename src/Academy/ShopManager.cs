/*
 * Builds and owns the shop screen's five UI parts: the main menu, amethyst menu, costume purchase
 * menu, reprint menu and the no-amethyst popup. Initialize spawns each part from its serialized
 * prefab through the scene controller's pools, parents it under this object, and initializes it
 * with this manager. The parts then reach each other through the read-only properties here.
 * DespownShopPrefab returns all five to their pools and clears every reference.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using Academy.Common;

using Academy.GameData;

namespace Academy
{
	namespace Shop
	{
        public class ShopManager : ManagerBase<ShopController>
        {
            /// <summary>
            /// Prefab transforms used as pool sources; each Create method builds a pool from one of
            /// them and spawns an instance.
            /// </summary>
            [SerializeField]
            private Transform main_menu_trans_;
            [SerializeField]
            private Transform amethyst_menu_trans_;
            [SerializeField]
            private Transform coordinate_buy_menu_trans_;
            [SerializeField]
            private Transform print_again_menu_trans_;
            [SerializeField]
            private Transform non_amethyst_pop_trans_;
            [SerializeField]
            private ShopTeacher shop_teacher_;


            /// <summary>
            /// Spawned instances. These are null until Initialize and null again after
            /// DespownShopPrefab.
            /// </summary>
            private ShopMainManu shop_main_menu_;
            private ShopAmethystMenu amethyst_menu_;
            private ShopCoordinateBuyMenu coordinate_buy_menu_;
            private ShopPrintAgainMenu print_again_menu_;
            private ShopNonAmethystPop non_amethyst_pop_;

            /// <summary>
            /// Text bank scene key that the parts use for text lookups through TextBankSceneName.
            /// </summary>
            private const string TextBankSceneName_ = "Shop";

            public ShopMainManu shop_main_menu { get { return shop_main_menu_; } }
            public ShopAmethystMenu amethyst_menu { get { return amethyst_menu_; } }
            public ShopCoordinateBuyMenu coordinate_buy_menu { get { return coordinate_buy_menu_; } }
            public ShopPrintAgainMenu print_again_menu { get { return print_again_menu_; } }
            public ShopNonAmethystPop non_amethyst_pop { get { return non_amethyst_pop_; } }
            public ShopTeacher shop_teacher { get { return shop_teacher_; } }
            public string TextBankSceneName { get { return TextBankSceneName_; } }

            /// <summary>
            /// base.Initialize runs first because every Create method goes through
            /// scene_controller_. The main menu's handlers reach the other parts only on later
            /// taps, after all five have been created.
            /// </summary>
            public override void Initialize(ShopController controller)
            {
                base.Initialize(controller);

                CreateMainMenu();
                CreateAmethystMenu();
                CreateCoordinateBuyMenu();
                CreatePrintAgainMenu();
                CreateNonAmethystPop();
            }

            // AMETYSTDATA 取得
            public List<ShopAmethystBuyData> GetBuyAmethystData()
            {
                return scene_controller_.GetBuyAmethystData();
            }

            /// <summary>
            /// Returns the five instances to their pools, then nulls both the prefab references and
            /// the instances. Afterwards the accessors return null and the Create methods have no
            /// prefab left to use.
            /// </summary>
            public void DespownShopPrefab()
            {
                scene_controller_.PoolDespown(shop_main_menu_.transform);
                scene_controller_.PoolDespown(amethyst_menu_.transform);
                scene_controller_.PoolDespown(coordinate_buy_menu_.transform);
                scene_controller_.PoolDespown(print_again_menu_.transform);
                scene_controller_.PoolDespown(non_amethyst_pop_.transform);

                main_menu_trans_ = null;
                amethyst_menu_trans_ = null;
                coordinate_buy_menu_trans_ = null;
                print_again_menu_trans_ = null;
                non_amethyst_pop_trans_ = null;

                shop_main_menu_ = null;
                amethyst_menu_ = null;
                coordinate_buy_menu_ = null;
                print_again_menu_ = null;
                non_amethyst_pop_ = null;
            }

            /// <summary>
            /// Registers a pool for the main menu prefab and spawns one instance. The instance is
            /// reparented under this transform and its local scale reset to one so it follows this
            /// object's scale, then its component is fetched and initialized. The other four Create
            /// methods repeat these steps for their own prefab and component type.
            /// </summary>
            private void CreateMainMenu()
            {
                PrefabPool pool = new PrefabPool(main_menu_trans_);
                scene_controller_.PrefabPoolCreate(pool);

                var obj_trans = scene_controller_.PoolObjectCreate(main_menu_trans_);
                obj_trans.parent = transform;
                obj_trans.localScale = Vector3.one;
                shop_main_menu_ = obj_trans.GetComponent<ShopMainManu>();
                shop_main_menu_.Initialize(this);
            }

            private void CreateAmethystMenu()
            {
                PrefabPool pool = new PrefabPool(amethyst_menu_trans_);
                scene_controller_.PrefabPoolCreate(pool);

                var obj_trans = scene_controller_.PoolObjectCreate(amethyst_menu_trans_);
                obj_trans.parent = transform;
                obj_trans.localScale = Vector3.one;
                amethyst_menu_ = obj_trans.GetComponent<ShopAmethystMenu>();
                amethyst_menu_.Initialize(this);
            }

            private void CreateCoordinateBuyMenu()
            {
                PrefabPool pool = new PrefabPool(coordinate_buy_menu_trans_);
                scene_controller_.PrefabPoolCreate(pool);

                var obj_trans = scene_controller_.PoolObjectCreate(coordinate_buy_menu_trans_);
                obj_trans.parent = transform;
                obj_trans.localScale = Vector3.one;
                coordinate_buy_menu_ = obj_trans.GetComponent<ShopCoordinateBuyMenu>();
                coordinate_buy_menu_.Initialize(this);
            }

            private void CreatePrintAgainMenu()
            {
                PrefabPool pool = new PrefabPool(print_again_menu_trans_);
                scene_controller_.PrefabPoolCreate(pool);

                var obj_trans = scene_controller_.PoolObjectCreate(print_again_menu_trans_);
                obj_trans.parent = transform;
                obj_trans.localScale = Vector3.one;
                print_again_menu_ = obj_trans.GetComponent<ShopPrintAgainMenu>();
                print_again_menu_.Initialize(this);
            }

            private void CreateNonAmethystPop()
            {
                PrefabPool pool = new PrefabPool(non_amethyst_pop_trans_);
                scene_controller_.PrefabPoolCreate(pool);

                var obj_trans = scene_controller_.PoolObjectCreate(non_amethyst_pop_trans_);
                obj_trans.parent = transform;
                obj_trans.localScale = Vector3.one;
                non_amethyst_pop_ = obj_trans.GetComponent<ShopNonAmethystPop>();
                non_amethyst_pop_.Initialize(this);
            }
        }
	}
}
