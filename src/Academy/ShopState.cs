/*
 * Runs the shop scene as a chain of states on a state machine that owns itself. On start it
 * fetches the shop item list from the server, then sets up the controller, loads atlases, binders
 * and the teacher and avatar textures, fades in, plays the teacher's entrance, handles the daily
 * print shop stamp and ends in the idle state with the main menu shown. Each state starts the next
 * one from a callback or at the end of a coroutine. Every state reaches the ShopController through
 * state_machine.owner.shop, which onStart fills in. A failed item fetch offers a retry or a move
 * to MyRoom.
 */
using UnityEngine;
using System.Collections;
using FSM;
using Academy.UI;
using Academy.Equipment;

using Academy.Arcana;

using Academy.Launcher;

namespace Academy
{
	namespace Shop
	{
		public class ShopState : StateMachine<ShopState>
		{
			/// <summary>
			/// Set in onStart by casting the current scene controller, so that controller must be a
			/// ShopController. Every state reads this field.
			/// </summary>
			ShopController shop = null;

			public enum EventFlag
			{
				FINISH,
			}

			//ログなどにのこる。
			[SerializeField]
			string current_state = string.Empty;

			protected override void onAwake()
			{
				// Makes this object its own owner, so states reach shop and current_state through
				// state_machine.owner.
				SetOwner(this);

				//ログなどにのこる。
				Debug.Log(current_state);
			}

			protected override void onStart()
			{
				shop = (ShopController)GameSystem.scene_controller;
				// This is the first state; each later state is reached only through another
				// state's transition.
				SetState<ShopGetItemConnectionState>();	//サーバーから情報を取る
			}

			protected override void onUpdate()
			{
				// States that poll every frame, such as FadeInState, depend on this forwarding.
				// When no state is set, nothing runs.
				if(mainState != null)
				{
					mainState.OnProc();
				}
			}

			//プリント
			public class DailyPrintState : StateModule
			{
				public override void OnEnter()
				{
					// The end callback handed to InScene is what moves to IdleState, so the idle
					// state is reached only when the daily print scene work calls it.
					state_machine.StartCoroutine(CheckDailyPrintShop(() =>
					{
						state_machine.SetState<ShopState.IdleState>();
					}));
				}

				public override void OnExit()
				{
				}

				private IEnumerator CheckDailyPrintShop(System.Action in_end)
				{
					// The shop stamp clear request finishes before InScene is called.
					yield return state_machine.StartCoroutine(GameSystem.daily_print.PrintClearApi(DailyPrintModule.DailyPrint.ShopStamp));
					GameSystem.daily_print.InScene(in_end);
				}
			};

			//フェードインして終了
			public class FadeInState : StateModule
			{
				public override void OnEnter()
				{
					GameSystem.fade_controller.FadeIn(0, 0.0f, 0.3f, default(Color), false);
				}

				public override void OnProc()
				{
					// Waits until the fade started in OnEnter has finished, then starts the
					// entrance staging.
					if (!GameSystem.fade_controller.IsFade())
					{
						state_machine.SetState<ShopState.StartStagingState>();
					}
				}

				public override void OnExit()
				{
				}
			};

			public class IdleState : StateModule
			{
				public override void OnEnter()
				{
					ShopController controller = state_machine.owner.shop;
					controller.shop_manager.shop_main_menu.MenuBaseActive(true);
					controller.shop_manager.shop_main_menu.MainMenuView();

					// The major arcana alert window opens over the menu only when CheckAlert
					// reports an alert; its close callback does nothing.
					if(GameSystem.instance.major_arcana_arert.CheckAlert())
					{
						GameSystem.instance.major_arcana_arert.OpenWindow(() => {});
					}
				}

				public override void OnExit()
				{
				}
			};

			public class InitializeState : StateModule
			{
				public override void OnEnter()
				{
					//ログなどにのこる。
					state_machine.owner.current_state = GetType().FullName;

					// Controller setup runs before the back button animation, and loading starts
					// only when that animation's callback fires.
					state_machine.owner.shop.Initialize();
					GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.Purchase);
					GameSystem.header.BackButtonAnimation(false, () => {
						GameSystem.header.ResetBackButton();
						state_machine.SetState<LoadResourceState>();
					});
				}

				public override void OnExit()
				{
				}
			};

			//リソースロード
			public class LoadResourceState : StateModule
			{
				public override void OnEnter()
				{
					ShopController l_controller = state_machine.owner.shop;

					// The avatar coordinator is set up before loading, so that LoadBind and
					// MakeTex in LoadResource work on an initialized avatar.
					CharacterCoordinator l_character_coordinator = l_controller.shop_manager.coordinate_buy_menu.character_coordinator;
					l_character_coordinator.Init(false);
					l_character_coordinator.CustomAvatar();

					// The completion callback finishes the avatar texture, shows the main menu and
					// makes it pixel perfect, and only then starts the fade in.
					state_machine.StartCoroutine(LoadResource(() => {
						state_machine.owner.shop.shop_manager.coordinate_buy_menu.AvaterTextuteLoadEnd();
						l_controller.shop_manager.shop_main_menu.MenuBaseActive(true);
						NGUITools.MakePixelPerfect(l_controller.shop_manager.shop_main_menu.transform);
						state_machine.SetState<FadeInState>();
					}));
				}

				public override void OnExit()
				{
				}

				/// <summary>
				/// Each load is awaited in turn. The order matters at the end, where the avatar is
				/// bound, its texture is composed, and the result is combined with the teacher
				/// texture.
				/// </summary>
				private IEnumerator LoadResource(System.Action in_end)
				{
					ShopController l_controller = state_machine.owner.shop;

					//アトラスの一括ロード
					yield return state_machine.StartCoroutine(l_controller.LoadAtlas());

					//アトラス以外をロードする
					yield return state_machine.StartCoroutine(l_controller.LoadBinder());

					//先生ロード
					yield return state_machine.StartCoroutine(l_controller.shop_manager.shop_teacher.LoadTexture(state_machine));

					//姫ロード
					yield return state_machine.StartCoroutine(l_controller.shop_manager.coordinate_buy_menu.character_coordinator.LoadBind());
					yield return state_machine.StartCoroutine(l_controller.shop_manager.coordinate_buy_menu.character_coordinator.MakeTex(null));	//テクスチャ合成
					yield return state_machine.StartCoroutine(l_controller.shop_manager.coordinate_buy_menu.TeacherTextureLoad());					//トップテクスチャと先生テクスチャを合成
					in_end();
				}
			};

			//ショップアイテム一覧取得
			public class ShopGetItemConnectionState : StateModule
			{
				public override void OnEnter()
				{
					// The loading icon and button layer set here are undone in both RequestSuccess
					// and RequestFailure.
					GameSystem.scene_manager.ActiveLoadingIcon(true);
					GameSystem.button_controller.NextLayer();

					//サーバーから取得
					API.ShopGetItemAPI api = new API.ShopGetItemAPI(state_machine);
					state_machine.StartCoroutine(Request<API.ShopGetItemAPI.PostParam, API.ShopGetItemList>(api));
				}

				public override void OnExit()
				{
					// Stops any request that is still running when this state is left.
					RequestStop();
				}

				protected override void RequestSuccess(BaseAPIResponse in_response)
				{
					base.RequestSuccess(in_response);
					GameSystem.scene_manager.ActiveLoadingIcon(false);
					GameSystem.button_controller.BackLayer();
					// The response is stored with an as cast, so a response of any other type
					// leaves shop_list_api_data null.
					state_machine.owner.shop.shop_list_api_data = in_response as API.ShopGetItemList;
					state_machine.SetState<InitializeState>();
					return;
				}

				protected override void RequestFailure(BaseAPIResponse in_response)
				{
					base.RequestFailure(in_response);
					GameSystem.scene_manager.ActiveLoadingIcon(false);
					GameSystem.button_controller.BackLayer();

					ButtonTemplate.DelegateFlag dele_normal = (int in_code) =>
					{
						// Code -1 from the popup re-enters this state and fetches again; every
						// other code leaves the shop for the MyRoom scene.
						if (in_code == -1)//再接続
						{
							state_machine.SetState<ShopGetItemConnectionState>();
						}
						else//ホームに戻る
						{
							GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.MyRoom);
						}
						return;
					};
					API.ErrorCodeList.ErrorCodePopup(in_response.code, 550, null, dele_normal, 100);
					return;
				}
			};

			public class Initialize : StateModule
			{
				public override void OnEnter()
				{
				}

				public override void OnProc()
				{
				}

				public override void OnExit()
				{
					GameSystem.scene_manager.ActiveLoadingIcon(false);
				}

				IEnumerator LoadResource()
				{
					GameSystem.button_controller.OutButtonFlagAll();

					while(!state_machine.owner.shop.shop_manager.coordinate_buy_menu.load_texture_flag)
					{
						yield return null;
					}

					// シーン内ポップ
					MajorArcanaWinPopCheck();
				}

				/// <summary>
				/// 大アルカナ勝利ポップ
				/// </summary>
				void MajorArcanaWinPopCheck()
				{
					// Falls back to a new MajorPopView when nothing is loaded, so the check below
					// never reads null.
					GameSystem.MajorPopView pop = GameSystem.instance.LoadMajorArcanaPop();
					if (pop == null) { pop = new GameSystem.MajorPopView(); }

					// The popup is shown only when bigArcanaHp is 0 and active_pop_ is 1.
					// SaveMajorArcanaPop runs before the arcana lookup, so the save happens even
					// when the lookup returns null and nothing is shown.
					if(GameSystem.user.user_info.bigArcanaHp == 0 && pop.active_pop_ == 1)
					{
						GameSystem.button_controller.OutButtonFlagAll();
						GameSystem.instance.SaveMajorArcanaPop(0, 1);

						ArcanaData arcana_data	= GameSystem.arcana_manager.GetMajorArcanaData(GameSystem.user.user_info.bigArcanaId);
						if(arcana_data == null)
						{
							Debug.LogWarning("arcana data is null.");
							return;
						}
						// The text entry is formatted with the suit name, the degree and the
						// arcana name as its first three arguments, in that order.
						string message = string.Format(GameTextBank.GameTextList.GetTable("MyRoom", "MAJOR_POP_TEXT_01").text,
							GameSystem.arcana_manager.GetSuitData(arcana_data.suit).name, arcana_data.degree, arcana_data.name);

						GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, (int)BackGroundCameraGL.Depth.kWebviewInfoWindow, 0.7f, 0);
						GameSystem.popup_manager.SetPopup(0, new Vector2(600.0f, 300.0f), true, false,
							message, null, null, null, true, 500, MajorArcanaPopButton);
					}
				}

				/// <summary>
				/// Removes the black backdrop and restores the button flags that OutButtonFlagAll
				/// cleared before the popup opened.
				/// </summary>
				private void MajorArcanaPopButton(int flag)
				{
					GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
					GameSystem.button_controller.ResetButtonFlagAll();
				}
			};

			//メインメニュー
			public class MainMenu : StateModule
			{
				public override void OnEnter()
				{
					//ログなどにのこる。
					state_machine.owner.current_state = GetType().FullName;
				}

				public override void OnProc()
				{
				}

				public override void OnExit()
				{
				}
			};

			//演出の開始
			public class StartStagingState : StateModule
			{
				public override void OnEnter()
				{
					ShopController l_controller = state_machine.owner.shop;
					// The speech balloon opens and the daily print state begins only after the
					// teacher's move animation at index 1 has ended.
					l_controller.shop_manager.shop_teacher.StartAnimation(1, () =>
					{
						GameTextBank.TextTable text_tabel = GameTextBank.GameTextList.GetTable("Shop", "SHOP_CAITLYN_TEXT_04");
						l_controller.shop_manager.shop_teacher.speech_balloon.Open(text_tabel.text, 255, 150);
						state_machine.SetState<DailyPrintState>();
					});
				}

				public override void OnExit()
				{
				}
			};
		}
	} // Shop
} // Academy
