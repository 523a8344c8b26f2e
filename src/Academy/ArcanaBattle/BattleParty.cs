/*
 * Holds the player's four arcana cards. Preparation registers a pool for the card prefab with the
 * controller, spawns four cards in a row under this object and lays them out for the normal or
 * reversed view. SetArcanaData then fills card i with entry i of the battle arcana list. The other
 * methods adjust the sorting order and vertical placement of the cards already built.
 */
using System.Collections.Generic;
using UnityEngine;

using Academy.Common;

namespace Academy.ArcanaBattle
{
    [AddComponentMenu("ArcanaBattle/BattleParty")]
	public class BattleParty : BattleObjectBase {
        public enum Position {
            Default,
            Reverse
        };
        
        /**
         * インスペクタ設定変数
         */
        [SerializeField] Transform card_prefab_;
        [SerializeField] UIPanel party_ui_panel_;

        /**
         * プライベート変数
         */
        private Transform _transform;
        private List<ArcanaCardObject> _card_list;

        /**
         * プロパティ
         */
        public List<ArcanaCardObject> card_list { get { return _card_list; } }
        public UIPanel party_ui_panel { get { return party_ui_panel_; } }

        /// <summary>
        /// Status text is ordered above the status effect, which sits above the panel: sort order 5
        /// gives status 7 and effect 6. With evenness, all three share the panel's order.
        /// </summary>
        public void SetArcanaSortOder(int in_sort_oder, bool in_evenness = false) {
            int status_sort_num = 2;
            int status_effect_sort_num = 1;
            if(in_evenness == true) {
                status_sort_num = 0;
                status_effect_sort_num = 0;
            }

            party_ui_panel_.sortingOrder = in_sort_oder;
            foreach(ArcanaCardObject card in _card_list) {
                card.arcana_card.SetStatusSortingOrder(party_ui_panel_.sortingOrder + status_sort_num);
                card.arcana_card.SetStatusEffectSortingOrder(party_ui_panel_.sortingOrder + status_effect_sort_num);
            }
        }

        public override void Preparation(ArcanaBattleController in_controller) {
            base.Preparation(in_controller);

            _transform = transform;
            _card_list = new List<ArcanaCardObject>();
            // The pool is registered before spawning so that PoolObjectCreate can take cards from
            // it.
            PathologicalGames.PrefabPool prefab_pool = new PathologicalGames.PrefabPool(card_prefab_);
            battle_.PrefabPoolCreate(prefab_pool);

            for (long loop = 0, count = 1; loop < 4; ++loop, ++count) {
                Transform obj_cache = battle_.PoolObjectCreate(card_prefab_);
                obj_cache.parent = transform;
                obj_cache.localScale = Vector3.one;

                Vector3 card_pos = Vector3.zero;
                
                // Spaces the cards 155 units apart, centred on zero: loop 0 to 3 gives x -232.5,
                // -77.5, 77.5 and 232.5.
                card_pos.x = (loop - 2) * 155.0f + 77.5f;
                

                obj_cache.localPosition = card_pos;
                ArcanaCardObject card_cache = obj_cache.GetComponent<ArcanaCardObject>();
                card_cache.Preparation(battle_);
                _card_list.Add(card_cache);
            }
            
            // Replaces the positions set in the loop with the layout for the current view.
            SetPosition(AppGameData.temporary.arcana_battle_container.battle_environment.reverse);
        }

        /// <summary>
        /// Expects battle_arcana_list to have at least four entries; only the first four are used.
        /// </summary>
        public void SetArcanaData() {
            for(long loop = 0; loop < 4; ++loop) {
                _card_list[(int)loop].SetArcana(AppGameData.temporary.arcana_battle_container.battle_arcana_list[(int)loop]);
            }
        }

		/// <summary>
		/// Applies only in the normal view. Type 0 returns every card to its stored old_position_y,
		/// and types 1 and 2 set the middle two cards to world y -0.2 and -0.3; other values do
		/// nothing. These are world positions, unlike the local ones set by SetPosition.
		/// </summary>
		public void CardPositionDress(int in_dress_type)
		{
			if(AppGameData.temporary.arcana_battle_container.battle_environment.reverse == true) {
                return;
            }
			switch(in_dress_type){
            case 0:
                foreach(ArcanaCardObject card in _card_list) {
                    Vector3 card_pos = card.transform.position;
                    card.transform.position = new Vector3(card_pos.x, card.old_position_y, card_pos.z);
                }
                break;
			case 1:
				for(int loop = 0; loop < _card_list.Count; ++loop) {
					if(loop == 1 || loop == 2) {
						Vector3 card_pos = _card_list[loop].transform.position;
						_card_list[loop].transform.position = new Vector3(card_pos.x, -0.2f, card_pos.z);
					}
				}
				break;
			case 2:
				for(int loop = 0; loop < _card_list.Count; ++loop) {
					if(loop == 1 || loop == 2) {
						Vector3 card_pos = _card_list[loop].transform.position;
						_card_list[loop].transform.position = new Vector3(card_pos.x, -0.3f, card_pos.z);
					}
				}
				break;
			}

		}
        /**
         * プライベートメソッド
         */
        private void SetPosition(bool is_reverse) {
            // Reversed view: the party sits at local y 320, and the middle cards are pushed
            // outward by 6.5 and raised to 110, so x -77.5 becomes -84.
            if(is_reverse == true) {
                _transform.localPosition = Vector3.up * 320.0f;
                for(int count = 0; count < 4; ++count) {
                    Vector3 tmp_pos = Vector3.zero;
                    tmp_pos.x = (count - 2) * 155.0f + 77.5f;
                    if(count == 1 || count == 2) {
                        tmp_pos.x = tmp_pos.x + (tmp_pos.x > 0 ? 6.5f : -6.5f);
                        tmp_pos.y = 110.0f;
                    }
                    _card_list[count].transform.localPosition = tmp_pos;
                }
            }
            else {
                // Normal view: the party sits at local y -115, and the middle cards are pulled
                // inward by 1 and lowered to -110, so x 77.5 becomes 76.5. The outer cards stay at
                // y 0.
                _transform.localPosition = Vector3.up * -115.0f;
                for(int count = 0; count < 4; ++count) {
                    Vector3 tmp_pos = Vector3.zero;
                    tmp_pos.x = (count - 2) * 155.0f + 77.5f;
                    if(count == 1 || count == 2) {
                        tmp_pos.x = tmp_pos.x + (tmp_pos.x > 0 ? -1.0f : 1.0f);
                        tmp_pos.y = -110.0f;
                    }
                    _card_list[count].transform.localPosition = tmp_pos;
                }
            }
        }

        /// <summary>
        /// Drops the references after the base class has cleared the button delegates.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            _transform = null;
            _card_list = null;
            card_prefab_ = null;
            party_ui_panel_=null;
        }
    }
}
