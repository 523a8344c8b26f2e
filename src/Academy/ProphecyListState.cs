/*
 * Runs the prophecy list scene as a state machine whose nested states reach the scene's
 * ProphecyListController through state_machine.owner.prophecy_list. onStart enters Initialize,
 * which starts the controller's list connection. Load then waits for the controller's next_state
 * to read LoadEnd, CreateList builds the list, and a fade-in leads to the answer prompt. The
 * prompt either requests the answer list, which moves to the Answer scene when a prediction comes
 * back, or passes through the major arcana win check and the daily print into Wait. Wait polls for
 * the controller's Exit flag to reach Finalize, and onUpdate drives each state's OnProc.
 */
namespace Academy {
	namespace ProphecyList {
		public class ProphecyListState : FSM.StateMachine<ProphecyListState> {

			/// <summary>
			/// Set in onStart before the first SetState, so every state can use it.
			/// </summary>
			private ProphecyListController prophecy_list;
			/// <summary>
			/// Only Initialize, Load, CreateList, Wait and Finalize write their type name here; the
			/// other states leave the previous value.
			/// </summary>
			[UnityEngine.SerializeField]
			private string current_state = string.Empty;		//!< 現在のステートの名前
			public enum EventFlag {
				FINISH,
				Exit,
				LoadEnd,
				Default		//!< イベント無し (ProphecyListController の初期値)
			}

			/// <summary>
			/// Registers this instance as owner so the nested states can reach its private fields
			/// through state_machine.owner.
			/// </summary>
			protected override void onAwake() {
				SetOwner(this);
				UnityEngine.Debug.Log(current_state);
			}

			protected override void onStart() {
				// The cast throws if the scene's controller is not a ProphecyListController; it
				// runs before SetState so Initialize already sees prophecy_list.
				prophecy_list = (ProphecyListController)GameSystem.scene_controller;
				SetState<Initialize>();
			}

			protected override void onUpdate() {
				// mainState is null until the first SetState, so updates before that do nothing.
				if( mainState != null ) {
					mainState.OnProc();
				}
			}

			/// <summary>
			/// Requests the prediction answer list; a non-null prediction switches to the Answer
			/// scene, while a null one or a failed request shows an error popup.
			/// </summary>
			public class ProphecyListAnswerConnectionState : StateModule {
				public override void OnEnter () {
					GameSystem.scene_manager.ActiveLoadingIcon(true);
					// Pushes a button layer while the request runs; RequestSuccess and
					// RequestFailure each pop it with BackLayer.
					GameSystem.button_controller.NextLayer();

					API.ProphecyAnswerAPI prophecy_answer_api = new API.ProphecyAnswerAPI(state_machine);
					state_machine.StartCoroutine(Request<BaseAPIRequest, API.PredictionAnswerList>(prophecy_answer_api));
				}

				public override void OnExit () { }

				protected override void RequestSuccess(BaseAPIResponse in_response)
				{
					base.RequestSuccess(in_response);
					GameSystem.scene_manager.ActiveLoadingIcon(false);
					GameSystem.button_controller.BackLayer();
					API.PredictionAnswerList predictionanswer_list = in_response as API.PredictionAnswerList;
					// The response is stored before the check, so the temporary data holds it even
					// when prediction is null.
					AppGameData.temporary.prediction_answer_data = predictionanswer_list;
					if(AppGameData.temporary.prediction_answer_data.prediction != null) {
						GameSystem.scene_manager.current_scene_id = (int)Academy.Common.SceneName.ProphecyList;
						GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Answer);
					} else {
						// With no prediction, darken the screen behind an error popup with code
						// -1; closing it removes the backdrop and falls back to Wait.
						GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 299, 0.7f, 0);
						API.ErrorCodeList.ErrorCodePopup(-1, 550, null,
						                                 (int in_code) => {
							GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
							state_machine.SetState<Wait>();
						});
					}
				}

				protected override void RequestFailure(BaseAPIResponse in_response)
				{
					base.RequestFailure(in_response);
					GameSystem.scene_manager.ActiveLoadingIcon(false);
					GameSystem.button_controller.BackLayer();
					API.ErrorCodeList.ErrorCodePopup(in_response.code, 550, null,
					                                 (int in_code) => {
						// A popup result of -1 re-enters this state, whose OnEnter sends the
						// request again with a fresh loading icon and button layer; any other
						// result goes to Wait.
						if(in_code == -1) {
							state_machine.SetState<ProphecyListAnswerConnectionState>();
						} else {
							state_machine.SetState<Wait>();
						}
					});
				}

			}

			/// <summary>
			/// Either offers the player the answer request or skips straight to the major arcana
			/// win check.
			/// </summary>
			public class ProphecyListAnswerPlayQuestionState : StateModule {
				public override void OnEnter () {
					GameSystem.button_controller.NextLayer();
					// A badge of zero or below, or a set block flag, skips the prompt; the flag is
					// cleared here, so it suppresses only one entry, and the layer pushed just
					// above is popped at once.
					if (GameSystem.user.user_info.answerWaitBadge <= 0 || AppGameData.temporary.is_answer_matching_block_) {
						GameSystem.button_controller.BackLayer();
						AppGameData.temporary.is_answer_matching_block_ = false;
						state_machine.SetState<ProphecyListMajorArcanaWinPopupState>();
					}else{
						ShowPopup();
					}
				}

				public override void OnExit () { }

				private void ShowPopup()
				{
					GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 299, 0.7f, 0);
					Academy.Popup.PopupManager popup_manager = GameSystem.popup_manager;
					// Runs when the popup closes: it removes the backdrop and pops the layer
					// pushed in OnEnter, then sends flag 0 to the answer request and flag 1 to the
					// win check; any other flag is only logged and the state does not change.
					UI.ButtonTemplate.DelegateFlag func =
					(int in_flag) => {
						GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
						
						GameSystem.button_controller.BackLayer();
						switch(in_flag) {
						case 0 :
							state_machine.SetState<ProphecyListAnswerConnectionState>();
							break;
						case 1 :
							state_machine.SetState<ProphecyListMajorArcanaWinPopupState>();
							break;
						default :
							UnityEngine.Debug.LogError("in_flag : " + in_flag);
							break;
						}
						// Resets the popup code to kOk after the routing above.
						GameSystem.popup_manager.SetCode((int)Common.YesNoFlag.kOk);
					};
					popup_manager.SetPopup(
						(int)Academy.Common.YesNoFlag.kOk,
						new UnityEngine.Vector2(600f, 350f),
						true,
						true,
						GameTextBank.GameTextList.GetTable("ProphecyList", "PROPHECYLIST_TEXT_07").text,
						(int in_flag) => {
							// The yes and no handlers only record kOk or kNo as the popup code;
							// the state change happens in func.
							GameSystem.popup_manager.SetCode((int)Common.YesNoFlag.kOk);
						},
						(int in_flag) => {
							GameSystem.popup_manager.SetCode((int)Common.YesNoFlag.kNo);
						},
						null,
						false,
						550,
						func);
				}

			}

			/// <summary>
			/// Builds the list on the controller and enters the fade-in within the same OnEnter.
			/// </summary>
			public class CreateList : StateModule {
				public override void OnEnter () {
					state_machine.owner.current_state = GetType().FullName;
					state_machine.owner.prophecy_list.CreateList();
					state_machine.owner.SetState<ProphecyListFadeInState>();
				}

				public override void OnExit () { }
			}

			public class ProphecyListDailyPrintState : StateModule {

				public override void OnEnter () {
					// Stays here until the daily print reports completion through its callback,
					// then moves to Wait.
					GameSystem.daily_print.InScene(() => {
						state_machine.SetState<Wait>();
					});
				}

				public override void OnExit () { }
			}

			public class ProphecyListFadeInState : StateModule {
				public override void OnEnter () {
					GameSystem.fade_controller.FadeIn(0, 0.0f, 0.3f, default(UnityEngine.Color), false);
				}

				public override void OnProc () {
					// Polled on each update; the prompt opens only after the fade started in
					// OnEnter has finished.
					if (!GameSystem.fade_controller.IsFade()) {
						state_machine.SetState<ProphecyListState.ProphecyListAnswerPlayQuestionState>();
					}
				}
				public override void OnExit () { }
			}

			public class Finalize : StateModule {
				public override void OnEnter () {
					state_machine.owner.current_state = GetType().FullName;
				}

				/// <summary>
				/// Called on every update for as long as Finalize is the current state.
				/// </summary>
				public override void OnProc () {
					state_machine.owner.prophecy_list.Final();
				}

				public override void OnExit () { }
			}

			public class Initialize : StateModule {
				public override void OnEnter () {
					state_machine.owner.current_state = GetType().FullName;

					GameSystem.launcher.ChangeLauncherInformation(Academy.Launcher.Launcher.InfomationPage.ProphecyTest);
					ProphecyListController prophecy_controller = state_machine.owner.prophecy_list;
					// The controller is initialized before its connection coroutine starts; the
					// coroutine's callback hides the loading icon and moves to Load.
					prophecy_controller.Initialize();
					state_machine.StartCoroutine(
						prophecy_controller.ProphecyListConnection(
						() => {
						GameSystem.scene_manager.ActiveLoadingIcon(false);
						state_machine.owner.SetState<ProphecyListState.Load>();
						}
						)
					);
				}

				public override void OnExit () { }
			}

			public class Load : StateModule {
				public override void OnEnter () {
					state_machine.owner.current_state = GetType().FullName;
				}

				public override void OnProc () {
					// next_state is set by the controller; this state stays current until it reads
					// LoadEnd.
					if (state_machine.owner.prophecy_list.next_state == EventFlag.LoadEnd) {
						state_machine.owner.SetState<ProphecyListState.CreateList>();
					}
				}

				public override void OnExit () { }
			}

			public class ProphecyListMajorArcanaWinPopupState : StateModule {
				public override void OnEnter () {
					// The controller runs the callback after its win popup check, which moves on
					// to the daily print.
					state_machine.owner.prophecy_list.MajorArcanaWinPopCheck(() => {
						state_machine.SetState<ProphecyListDailyPrintState>();
					});
				}

				public override void OnExit () { }
			}

			public class Wait : StateModule {
				
				public override void OnEnter () {
					state_machine.owner.current_state = GetType().FullName;
				}

				public override void OnProc () {
					// Checked on every update: the alert window opens whenever CheckAlert returns
					// true, independent of the exit check below.
					if(GameSystem.instance.major_arcana_arert.CheckAlert()) {
						GameSystem.instance.major_arcana_arert.OpenWindow(() => {});
					}
					// An Exit flag from the controller ends the scene through Finalize.
					if (state_machine.owner.prophecy_list.next_state == EventFlag.Exit) {
						state_machine.owner.SetState<Finalize>();
					}
				}

				public override void OnExit () { }

			}
		}
	}
}
