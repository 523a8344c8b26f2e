/*
 * Shows the player's saved (reserved) battles as a list of up to ten buttons and starts the battle
 * that is picked. Initialize must run first: it reads the saved battle data from the scene
 * controller, builds one pooled button per entry (capped at ten) and keeps them hidden. OpenList
 * either shows those buttons or, when there is no list, shows a popup whose callback is CloseList.
 * Picking a button posts a battle start request; on success the resume state is saved and the
 * scene moves to the battle, and on failure the pushed button layer is popped and an error popup
 * appears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Academy
{
	namespace MyRoom
	{
		public class ReserveBattle : MonoBehaviour
		{
			/// <summary>
			/// Template whose transform seeds the prefab pool; every list row is spawned from it.
			/// </summary>
			[SerializeField]
			private GameObject reserve_button_obuject_;

			[SerializeField]
			private Transform list_base_;

			[SerializeField]
			private GameObject list_base_sprite_;

			[SerializeField]
			private UIGrid grid_;

			[SerializeField]
			private UISlider slider_;

			[SerializeField]
			private UI.DecisionButton back_button_;

			[SerializeField]
			private UILabel reserve_count_label_;

            [SerializeField]
            private AndroidBackKey android_back_key_ = null;


			/// <summary>
			/// Set in Initialize; gives access to the scene controller, the text bank scene name
			/// and the room menu.
			/// </summary>
			private MyRoomManager manager_;
			/// <summary>
			/// Sized to the saved battle count but only indices 0 to 9 are filled, so an index here
			/// matches the index in savedBattle.
			/// </summary>
			private ReserveBattleButton[] list_button_;

			private System.Collections.IEnumerator loading_;


            // リクエストしたJSONデータ
            private API.SavedBattle saved_battle_data_ = new API.SavedBattle();


			public void Initialize( MyRoomManager manager )
			{
				manager_ = manager;
                // Replaces the default instance; later code checks savedBattle for null rather
                // than this object.
                saved_battle_data_ = manager_.scene_controller_.GetSavedBattleData();
				// The list stays hidden until OpenList.
				list_base_sprite_.SetActive( false );

				ButtonCreate();
				back_button_.SetDelegate( CloseList );

                if (saved_battle_data_.savedBattle != null)
				{
                    // For example, three saved battles give "3/10"; with no list the label keeps
                    // whatever text it had.
                    reserve_count_label_.text = saved_battle_data_.savedBattle.Count + "/10";
				}
			}

			void OnDestroy()
			{
                // Delegates are cleared so the back button and pooled rows no longer point at this
                // component's CloseList and SelectBattle.
                back_button_.DelegateClear();

                if (list_button_ != null)
                {
                    for (int i = 0; i < list_button_.Length; ++i)
                    {
                        // Entries past index 9 were never filled and stay null.
                        if (list_button_[i] != null)
                            list_button_[i].DelegateClear();
                        list_button_[i] = null;
                    }
                }

				reserve_button_obuject_= null;
				list_base_= null;
				list_base_sprite_= null;
				grid_= null;
				slider_= null;
				back_button_= null;
				reserve_count_label_= null;
				manager_= null;
				list_button_= null;
                saved_battle_data_ = null;
			}


			public void OpenList()
			{
				// This layer is popped by CloseList, which the empty-list popup path also reaches
				// because CloseList is its callback.
				GameSystem.button_controller.NextLayer();

                // 予約リストが存在しない場合
                if (saved_battle_data_.savedBattle == null)
				{
                    GameSystem.fade_controller.BackOn( UI.FadeController.BackType.kBlack, 0, 299, 0.7f, 2 );
					GameSystem.popup_manager.SetPopup( 0, new Vector2( 600f,350f ), true, false,
					                                  GameTextBank.GameTextList.GetTable( manager_.TextBankSceneName, "MYROOM_RESERVE" ).text, CloseList, null, null, true, 100, null);
					return;
				}

                // The Android back key now clicks the back button, which runs CloseList; CloseList
                // clears this target again.
                android_back_key_.SetSendMessageObject(back_button_.gameObject, "OnClick");
                list_base_.gameObject.SetActive( true );
				list_base_sprite_.SetActive( true );


                for (int i = 0; i < saved_battle_data_.savedBattle.Count; ++i)
				{
					// Same ten-entry cap as ButtonCreate, so no null entry is touched.
					if( i >= 10 )
						break;
					list_button_[i].ButtonActive(true);
				}
				// The grid is repositioned after the rows are shown so it lays out what was just
				// activated, and the slider goes back to its starting value.
				grid_.Reposition();
				slider_.value = 0f;
			}


			private void ButtonCreate()
			{
                // 予約リストが存在しない場合
                if (saved_battle_data_.savedBattle == null)
					return;

				// The pool limit equals the number of saved battles, even when only ten rows are
				// created.
				PathologicalGames.PrefabPool prefabs = new PathologicalGames.PrefabPool(reserve_button_obuject_.transform);
                prefabs.limitAmount = saved_battle_data_.savedBattle.Count;
				manager_.scene_controller_.PrefabPoolCreate( prefabs );


                // For example, twelve saved battles give an array of twelve whose last two slots
                // stay null.
                list_button_ = new ReserveBattleButton[saved_battle_data_.savedBattle.Count];

                for (int i = 0; i < saved_battle_data_.savedBattle.Count; ++i)
				{
					if( i >= 10 )
						break;
					Transform item = manager_.scene_controller_.PoolObjectCreate(reserve_button_obuject_.transform);
					item.localScale = Vector3.one;
					// Rows are parented under list_base_ so the grid arranges them.
					item.parent = list_base_;
					list_button_[i] = item.GetComponent<ReserveBattleButton>();
					// The row index is stored here; SelectBattle treats the int it receives as an
					// index into savedBattle.
					list_button_[i].return_flag = i;
					list_button_[i].SetDelegate( SelectBattle );
                    list_button_[i].Initialize(saved_battle_data_.savedBattle[i]);
					// Rows start hidden; OpenList activates them.
					list_button_[i].ButtonActive(false);
				}
			}


            private void SelectBattle(int flag)
			{
				// A further layer blocks input while the request runs; it is popped only on
				// failure, since success leaves the scene.
				GameSystem.button_controller.NextLayer();
                StartCoroutine(BattleStartApi(saved_battle_data_.savedBattle[flag].id));
			}

            private IEnumerator BattleStartApi(int battle_id)
            {
                API.BattleStartAPI api = new API.BattleStartAPI(this);

                API.BattleStartPost param = new API.BattleStartPost();
                param.savedBattleId = battle_id; // int. 予約バトルのID 必須
                param.battleId = -1; // int. バトルID 予約バトルを行っていない場合は指定の必要なし
                param.storyId = -1; // int. ストーリーID 予約バトルを行っていない場合は指定の必要なし
                param.predictId = -1; // int. 対戦予想クエストのID 予約バトルを行っていない場合は指定の必要なし

                api.SetPostParam(param);

                // Waits for the request to finish before reading data or error_data.
                yield return StartCoroutine(api.RequestToPost());


                // The result code comes from data, then error_data, and is -1 when neither is set;
                // only 0 counts as success.
                int error_code = 0;
                if (api.data != null)
                {
                    error_code = api.data.code;
                }
                else if (api.error_data != null)
                {
                    error_code = api.error_data.code;
                }
                else
                {
                    error_code = -1;
                }

                if (error_code == 0)
                {
                    // The resume state and the saved flag are set before the scene change so the
                    // battle scene starts as a saved battle.
                    ArcanaBattle.ArcanaBattleResume.BattleSave(ArcanaBattle.BattleResumeState.Start);
					AppGameData.temporary.arcana_battle_container.battle_environment.saved = true;

                    // Started by name, so the NextScene method must keep that exact name.
                    StartCoroutine("NextScene");
                }
                else
                {
                    GameSystem.button_controller.BackLayer();
                    API.ErrorCodeList.ErrorCodePopup(error_code, 100, delegate { });
                }
            }

            /// <summary>
            /// Requests the battle scene, then lifts the black backdrop one second later.
            /// </summary>
            private IEnumerator NextScene()
            {
                GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ArcanaBattle);

                yield return new WaitForSeconds(1f);

                GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
            }


			private void CloseList( int flag )
			{
                // Removes the back key target set by OpenList.
                android_back_key_.SetSendMessageObject(null, "OnClick");
				GameSystem.button_controller.BackLayer();
				list_base_.gameObject.SetActive( false );
				list_base_sprite_.SetActive( false );

				// Resets the battle menu label to its fixed text when the list closes.
				manager_.myroom_menu_.myroom_battle_menu.jack_label.text = GameTextBank.GameTextList.GetTable( manager_.TextBankSceneName, "MYROOM_JACK_TEXT_01" ).text;

				if( list_button_ != null )
				{
                    for (int i = 0; i < list_button_.Length; ++i )
					{
						// Stops at ten because later entries are null.
						if( i >= 10 )
							break;
						list_button_[i].ButtonActive(false);
					}
				}

                GameSystem.fade_controller.BackOn( UI.FadeController.BackType.kBlack, 0, 299, 0.7f, 0 );
			}
		}
	}
}
