/*
 * Runs the summon scene as a state machine. onStart takes the scene controller as a
 * SummonController and enters Initialize; onUpdate forwards each frame to the current state's
 * OnProc. Initialize turns header buttons off, loads the atlas and background textures, and
 * requests the gacha list. On success it builds the scene, waits for textures, the fade-in and the
 * daily print, and shows a major arcana popup when due before switching to Top. Top plays an
 * opening animation and only then turns header buttons back on.
 */
using System.Collections;
using UnityEngine;
using Academy.UI;
using Academy.Summon;
using Academy.Tutorial;
using Academy.Arcana;

namespace Academy
{
	namespace Summon
	{
		public class SummonState : FSM.StateMachine<SummonState>
		{	
			public enum EventFlag
			{
				FINISH
			}

			private SummonController summon;
			/// <summary>
			/// Holds the full type name of the active state, written by each state's OnEnter.
			/// </summary>
			[SerializeField]
			private string current_state = string.Empty;

			protected override void onAwake()
			{
				SetOwner(this);
				Debug.Log(current_state);
			}

			protected override void onStart()
			{
				// The cast throws unless the active scene controller is a SummonController.
				summon = (SummonController)GameSystem.scene_controller;

				SetState<Initialize>();
			}

			protected override void onUpdate()
			{
				mainState.OnProc();
			}

			public class Initialize : StateModule
			{
				public override void OnEnter()
				{
					state_machine.owner.current_state = GetType().FullName;

					GameSystem.header.AmethystBuyButtonActive(false);
					GameSystem.header.PpRecoveryButtonActive(false);
					GameSystem.header.PrintButtonActive(false);
					state_machine.StartCoroutine(LoadCheck());

					GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.Summons);
				}

				public override void OnProc() { }
				public override void OnExit() { }

				//Utility
				private IEnumerator LoadCheck()
				{
					// The atlas, the background textures and the list request run strictly one
					// after another.
					yield return state_machine.StartCoroutine(state_machine.owner.summon.LoadAtlas());
					yield return state_machine.StartCoroutine(state_machine.owner.summon.BackLoadTexture());
					yield return state_machine.StartCoroutine(SummonListApi());
				}

				private IEnumerator SummonListApi()
				{
					API.GachaListAPI gacha_list_api = new API.GachaListAPI(state_machine.owner);
					yield return state_machine.owner.StartCoroutine(gacha_list_api.RequestToPost());

					int error_code = 0;

					// A missing response becomes code -1, which selects the retry path below; any
					// other non-zero code selects the close path.
					if (gacha_list_api.data == null) error_code = -1;
					else error_code = gacha_list_api.data.code;

					if (error_code == 0)
					{
						state_machine.owner.summon.Initialize();
						state_machine.owner.summon.manager.gacha_list_api_data = gacha_list_api.data;


						//--------------------------------------------
						// シーン別ロジック処理
						//--------------------------------------------
						state_machine.owner.summon.manager.CreateTypeSelectPrefab();

						GameSystem.button_controller.OutButtonFlagAll();
						CRI.AtomAudioPlayer.PlayBGM("BGM_SUMMON");

						yield return state_machine.StartCoroutine(GameSystem.daily_print.PrintClearApi(6));

						// Waits frame by frame until the effect view reports that its texture has
						// loaded.
						while (state_machine.owner.summon.manager.summon_effect_view.texture_load_flag == false)
						{
							yield return null;
						}


						yield return null;
						GameSystem.scene_manager.ActiveLoadingIcon(false);

						GameSystem.fade_controller.FadeIn(0, 0, 0.3f, Color.black, true);
						while (GameSystem.fade_controller.IsFade() == true)
						{
							yield return null;
						}

						GameSystem.daily_print.InScene();
						// Header buttons are switched off again after InScene; Top turns them back
						// on.
						GameSystem.header.PrintButtonActive(false);
						GameSystem.header.PpRecoveryButtonActive(false);
						GameSystem.header.AmethystBuyButtonActive(false);
						while (GameSystem.daily_print.is_end == false)
						{
							yield return null;
						}

						yield return state_machine.StartCoroutine(MajorArcanaWinPopCheck());
						state_machine.owner.SetState<SummonState.Top>();
					}
					else if (error_code != -1)
					{
						// On a server-reported error, closing the popup clears the fade and
						// re-enters Initialize, which repeats all loading from the start.
						GameSystem.fade_controller.FadeOn(0, 0.5f, default(Color));
						API.ErrorCodeList.ErrorCodePopup(error_code,100,null,CloseSummonListErrorPopup,100);
					}
					else
					{
						// When there is no response, the popup's callback re-sends only the list
						// request.
						GameSystem.fade_controller.FadeOn(0, 0.5f, default(Color));
						API.ErrorCodeList.ErrorCodePopup(error_code,100,null,RetrySummonListErrorPopup,100);
					}
				}

				private IEnumerator MajorArcanaWinPopCheck()
				{
					// Buttons stay locked until ResetButtonFlagAll, which runs on both exit paths
					// below.
					GameSystem.button_controller.OutButtonFlagAll();
					GameSystem.MajorPopView file_data = GameSystem.instance.LoadMajorArcanaPop();
					if (file_data == null)
					{
						file_data = new GameSystem.MajorPopView();
					}

					// The popup shows only when bigArcanaHp is 0 and the saved active_pop_ is 1.
					// The state (0, 1) is saved before the popup appears.
					if (GameSystem.user.user_info.bigArcanaHp == 0 && file_data.active_pop_ == 1)
					{
						GameSystem.instance.SaveMajorArcanaPop(0, 1);

						ArcanaData arcana_data = GameSystem.arcana_manager.GetMajorArcanaData(GameSystem.user.user_info.bigArcanaId);
						if (arcana_data == null)
						{
							Debug.LogWarning("arcana data is null.");
							GameSystem.button_controller.ResetButtonFlagAll();
							yield break;
						}

						string pop_text = string.Format(GameTextBank.GameTextList.GetTable("MyRoom", "MAJOR_POP_TEXT_01").text
							, GameSystem.arcana_manager.GetSuitData(arcana_data.suit).name, arcana_data.degree, arcana_data.name);
						// The black backdrop opened here is closed by MajorArcanaPopButton when
						// the popup's button is used.
						GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 499, 0.7f, 0);
						GameSystem.popup_manager.SetPopup((int)Academy.Popup.PopupManager.PopupID.Default, new Vector2(600, 300), true, false
							, pop_text, null, null, null, true, 500, MajorArcanaPopButton, default(Color));
					}

					// Waits while any popup is active, and passes at once when none was opened.
					while (GameSystem.popup_manager.PopupIsActive() == true)
					{
						yield return null;
					}

					GameSystem.button_controller.ResetButtonFlagAll();
				}


				//CallBack
				private void MajorArcanaPopButton(int flag)
				{
					GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
				}

				private void CloseSummonListErrorPopup(int in_code)
				{
					GameSystem.fade_controller.FadeOff();
					state_machine.SetState<SummonState.Initialize>();
				}

				private void RetrySummonListErrorPopup(int in_code)
				{
					state_machine.StartCoroutine(SummonListApi());
				}
			}

			//Main
			public class Top : StateModule
			{
				public override void OnEnter()
				{
					state_machine.owner.current_state = GetType().FullName;
					var manager = state_machine.owner.summon;
					// Header buttons return only after the animation finishes and, when CheckAlert
					// is true, after the alert window's callback runs.
					manager.manager.summon_marseille_popup.marseill_move.StartAnimation(1, ()=>{
						if(GameSystem.instance.major_arcana_arert.CheckAlert())
						{
							GameSystem.instance.major_arcana_arert.OpenWindow(()=>{
								GameSystem.header.HeaderButtonActive(true);
							});
						}else{
							GameSystem.header.HeaderButtonActive(true);
						}

					});
				}

				public override void OnProc() { }
				public override void OnExit() { }
			}
		}
	}
}
