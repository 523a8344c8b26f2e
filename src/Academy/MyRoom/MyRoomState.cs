/*
 * Drives the my-room scene through two states: InitState loads assets, posts API requests and
 * shows a fixed series of popups one after another, then hands control to MainState, which only
 * hides the loading icon and resets button flags. InitState's LoadResource coroutine is the spine,
 * and each check coroutine it starts must finish before the next one begins. Error popups either
 * restart LoadResource with retry set, which skips the one-time asset and avatar loading, or send
 * the player to the title scene. The release-title response in release_api_ is shared by
 * LoadResource, ReleaseDegreeCheck and the title popup callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FSM;

namespace Academy.MyRoom
{
	public class MyRoomState : StateMachine<MyRoomState> {
		/// <summary>
		/// Scene controller cached in onStart before InitState is entered; InitState reaches it
		/// through state_machine.owner.my_room.
		/// </summary>
		private MyRoomController my_room;
		public enum EventFlag
		{
			FINISH = 0
		}
		/// <summary>
		/// Loading and login-popup sequence; it ends either by switching to MainState or by
		/// stopping at an error popup whose button restarts or leaves the scene.
		/// </summary>
		public class InitState : StateModule {
			/// <summary>
			/// Filled by LoadResource on every run, then consumed entry by entry in
			/// ReleaseDegreeCheck and read by ReleaseTitleButton.
			/// </summary>
			private API.ReleaseTitleAPI release_api_;
			private API.ProphecyAnswerAPI answer_api_;
			private	API.OptionLoadAPI option_load_api_;

			private bool answer_data_flag_ = false;
			/// <summary>
			/// Set when the tutorial-finished request fails; LoadResource clears it at its start
			/// and stops early if it is set after TutorialSequenceConnect returns.
			/// </summary>
			private bool is_tutorial_load_ = false;
			/// <summary>
			/// Keeps launcher.Setup to one call per InitState instance, even though
			/// ReleaseDegreeCheck calls itself once for each further title.
			/// </summary>
			private bool badge_check_flag_ = false;
			public override void OnEnter() {
				GameSystem.launcher.time_line.ResetAll ();
				// Coroutines run on the state machine's MonoBehaviour; the first run passes
				// retry=false so the one-time loading happens.
				state_machine.StartCoroutine(LoadResource(false));
			}
			public override void OnProc() {
			}
			public override void OnExit() {
				// After the tutorial battle, the menu button is pressed with the scroll object
				// hidden, and previous_sequence is cleared so this branch runs once.
				if(GameSystem.tutorial_contrller.previous_sequence == Academy.Tutorial.TutorialContrller.TutorialSequence.kBattle) {
					GameSystem.fade_controller.FadeIn(true);
					state_machine.owner.my_room.myroom_manager_.myroom_menu_.ScrollObjectActiveSet(false);
					state_machine.owner.my_room.myroom_manager_.myroom_menu_.myroom_button_.ButtonMenuPush();
					GameSystem.tutorial_contrller.previous_sequence = Academy.Tutorial.TutorialContrller.TutorialSequence.kNone;
				} else {
					state_machine.owner.my_room.myroom_manager_.myroom_menu_.ScrollObjectActiveSet(true);
					GameSystem.fade_controller.FadeIn(true);
				}

				GameSystem.launcher.ChangeLauncherInformation (Academy.Launcher.Launcher.InfomationPage.MyRoom);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
			}

			/// <summary>
			/// チュートリアル終了の挨拶
			/// </summary>
			public IEnumerator TutorialSequenceConnect(){
				GameSystem.scene_manager.ActiveLoadingIcon(true);

				API.TutorialFinishedAPI l_api = new API.TutorialFinishedAPI(state_machine);

				yield return state_machine.StartCoroutine(l_api.RequestToPost());

				GameSystem.scene_manager.ActiveLoadingIcon(false);
				//エラー
				if( l_api.data == null || l_api.data.code != 0){
					GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 299, 0.7f, 0);

					// Code chosen for the popup: response data present gives data.code; otherwise
					// error_data.code; if both are null, -1.
					API.ErrorCodeList.ErrorCodePopup(l_api.data == null ? l_api.error_data == null ? -1 : l_api.error_data.code : l_api.data.code, 550, null, CloseTutorialFinishedConnectErrorPopup, 100);
					//エラーポップ表示中はチュートリアル情報取得できても保存させない
					is_tutorial_load_ = true;
					yield break;
				}
			}

			private void CloseTutorialFinishedConnectErrorPopup(int in_flag){
				// Retry run: reloads only the API-driven part, because atlas, textures and avatar
				// were loaded on the first run.
				state_machine.StartCoroutine(LoadResource(true));
			}


			private IEnumerator LoadResource(bool retry) {
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				
				GameSystem.header.SetDegree();

				//強制ロード
				is_tutorial_load_ = false;

				// One-time loading; the atlas must be loaded before Initialize, and the avatar
				// binding must finish before its texture is made.
				if( retry == false ){
					//一回だけ初期ローディング
					yield return state_machine.StartCoroutine(state_machine.owner.my_room.LoadAtlas());
					state_machine.owner.my_room.Initialize();

					GameSystem.button_controller.OutButtonFlagAll();

					state_machine.owner.my_room.myroom_manager_.myroom_menu_.ScrollObjectActiveSet(false);
					yield return state_machine.StartCoroutine( state_machine.owner.my_room.LoadTexture() );


					CharacterCoordinator l_char_coordinator = GameObject.FindObjectOfType(typeof(CharacterCoordinator)) as CharacterCoordinator;
					l_char_coordinator.Init(true);
					l_char_coordinator.CustomAvatar();
					yield return state_machine.StartCoroutine( l_char_coordinator.LoadBind() );
					yield return state_machine.StartCoroutine( l_char_coordinator.MakeTex(null) );

					//処理終了
					l_char_coordinator = null;

				}

				//シーン読み込み通知
				GameSystem.button_controller.OutButtonFlagAll();
				release_api_ = null;
				// A new request object on each run, so a retry never reads the previous response.
				release_api_ = new API.ReleaseTitleAPI( state_machine.owner );
				yield return state_machine.StartCoroutine( release_api_.RequestToPost() );
				//再度読み込む
				yield return state_machine.StartCoroutine( state_machine.owner.my_room.myroom_manager_.DegreeTextureLoad() );

				// Example: a response with code 0 gives 0 (success); no response but error data
				// with code 7 gives 7; neither gives -1, which later selects the retry popup
				// instead of the return-to-title popup.
				int l_degree_error_code = 0;
				if( release_api_.data != null ){
					l_degree_error_code = release_api_.data.code;
				}
				else if( release_api_.error_data != null ){
					l_degree_error_code = release_api_.error_data.code;
				}
				else{
					l_degree_error_code = -1;
				}
				
				
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				
				// BGM depends only on whether bigArcana is null.
				if( GameSystem.user.user_info.bigArcana == null ){
					//大アル以外の対戦はここで終了
					CRI.AtomAudioPlayer.PlayBGM("BGM_MYROOM", true);
				}
				else{
					//大アル敗北済み
					CRI.AtomAudioPlayer.PlayBGM("BGM_BATTLE_ENEMY_VIEW", true);
				}

				//バッジチェック
				state_machine.owner.my_room.myroom_manager_.myroom_menu_.myroom_button_.RefreshBadge();

				//不要なリソース解放
				Resources.UnloadUnusedAssets();
				//GCされやすくGCを飛ばす
				System.GC.Collect();

				//フェードが動いてるなら待機
				while( GameSystem.fade_controller.IsFade() == true ){
					// Waits for the running fade so the later popups do not overlap it.
					yield return null;
				}
				//チュートリアル終了挨拶
				yield return state_machine.StartCoroutine( TutorialSequenceConnect() );

				//チュートリアルの情報をロードしていたらここで終了
				if( is_tutorial_load_ == true ){
					// The tutorial error popup is already up, and its close callback restarts
					// LoadResource, so this run ends without the later checks.
					GameSystem.fade_controller.FadeIn(true);
					yield break;
				}

				//フェード解除
				GameSystem.fade_controller.FadeIn(true);

				//称号エラー
				if( l_degree_error_code != 0){
					// The black backing at depth 299 sits behind the popup; for -1 the button
					// retries the load, and for any other code it returns to the title scene;
					// either way this state stays InitState.
					GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 299, 0.7f, 0);

					if( l_degree_error_code == -1 ){
						API.ErrorCodeList.ErrorCodePopup(l_degree_error_code, 300, null, CodeErrorPopButton, 100);
					}
					else{
						API.ErrorCodeList.ErrorCodePopup(l_degree_error_code, 300, ErrorPopButton, null, 100);
					}
					yield break;
				}
				//初回ログインだけ今日の占い
				if( GameSystem.user.is_first_login && AppGameData.temporary.daily_fortune != null && AppGameData.temporary.daily_fortune.is_check == false ){
					yield return state_machine.StartCoroutine( DivinationCheck() );
				}

				//お知らせ表示
				yield return state_machine.StartCoroutine( NoticeInfoCheck() );
				//ランキング結果チェック
				yield return state_machine.StartCoroutine( ClassRankingCheck());
				//称号チェック
				yield return state_machine.StartCoroutine( ReleaseDegreeCheck() );
				//日めくり確認
				yield return state_machine.StartCoroutine( DailyPrintCheck() );

				//大アル解放チェック
				yield return state_machine.StartCoroutine( MajorArcanaCheck() );

				//大アル勝利判定チェック
				yield return state_machine.StartCoroutine( MajorArcanaWinCheck());

				answer_api_ = null;
				release_api_ = null;
				option_load_api_ = null;

				MyRoomController l_my_room = (MyRoomController)GameSystem.scene_controller;
				GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
				yield return state_machine.StartCoroutine( state_machine.owner.my_room.ReserveBattleApi() );
				//取得できるまで待つ
				while( state_machine.owner.my_room.GetResaveBattleApiErrorCode() == -1 ){
					yield return null;
				}
				l_my_room.myroom_manager_.myroom_menu_.OpenBattleList();


				l_my_room.myroom_manager_.myroom_menu_.drag_check_flag = true;
				// Clearing the login flag keeps the login-only branches in NoticeInfoCheck and
				// DailyPrintCheck from running on later passes.
				AppGameData.temporary.login_flag = false;
				state_machine.owner.SetState<MainState>();
			}

			private void ErrorPopButton(int flag) {
				// Button of the popup for non -1 title errors: leaves for the title scene and
				// removes the black backing.
				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Title, true, false);
				GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
			}

			private void CodeErrorPopButton(int flag) {
				state_machine.StartCoroutine(LoadResource(true));
			}

			/// <summary>
			/// Callback of each title popup; ReleaseDegreeCheck removes an entry before showing it,
			/// so Count is 0 only when the last popup closes, and only then is degree_list rebuilt
			/// from userTitle.
			/// </summary>
			private void ReleaseTitleButton(int flag) {
				if (release_api_.data.releaseTitle.Count == 0) {
					GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);

					AppGameData.temporary.degree_list.Clear();

					for (int l_i = 0; l_i < release_api_.data.userTitle.Count; l_i++) {
						GameData.DegreeData l_degree_data = new GameData.DegreeData();
						l_degree_data.id				= (int)release_api_.data.userTitle[l_i].degreeId;
						l_degree_data.name				= release_api_.data.userTitle[l_i].degreeName;
						// Server page and sort values are 1-based and stored 0-based, e.g. page 3
						// gives consonant_id 2.
						l_degree_data.consonant_id		= release_api_.data.userTitle[l_i].page - 1;
						l_degree_data.sort_id			= release_api_.data.userTitle[l_i].sort - 1;
						l_degree_data.explanation		= release_api_.data.userTitle[l_i].explanation;
						AppGameData.temporary.degree_list.Add(l_degree_data);
					}
				}
			}

			private void ClassChangeButton(int flag) {
				GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
			}
          
           
			/// <summary>
			/// Starts the major-arcana info display and waits until its finish flag is set; Unity
			/// treats a yielded true like null and resumes next frame.
			/// </summary>
			private IEnumerator MajorArcanaCheck() {
				MyRoomController l_my_room = (MyRoomController)GameSystem.scene_controller;
				l_my_room.myroom_manager_.myroom_menu_.myroom_battle_menu.SetMajorInfo(true);

				while( l_my_room.myroom_manager_.myroom_menu_.myroom_battle_menu.major_info_finish == false ){
					yield return true;
				}
			}
			private IEnumerator MajorArcanaWinCheck() {
				MyRoomController l_my_room = (MyRoomController)GameSystem.scene_controller;

				GameSystem.MajorPopView l_data = GameSystem.instance.LoadMajorArcanaPop();
				// With no saved popup state, a fresh default object is used so the flag checks
				// below have something to read.
				if (l_data == null) {
					l_data = new GameSystem.MajorPopView();
				}

				// With the arcana at 0 HP, active_pop_ takes precedence over jack_active_pop_; in
				// every other case the win popup is called with false, and the wait below relies
				// on major_win_finish being set.
				if (GameSystem.user.user_info.bigArcanaHp == 0
					 && l_data.active_pop_ == 1) {
					l_my_room.myroom_manager_.myroom_menu_.myroom_battle_menu.MajorArcanaWinPopup(true);
                } else if (GameSystem.user.user_info.bigArcanaHp == 0
                    && l_data.jack_active_pop_ == 1) {
                    l_my_room.myroom_manager_.myroom_menu_.myroom_battle_menu.MajorArcanaPopButton(0);
                }
                else {
                    l_my_room.myroom_manager_.myroom_menu_.myroom_battle_menu.MajorArcanaWinPopup(false);
                }

				while( l_my_room.myroom_manager_.myroom_menu_.myroom_battle_menu.major_win_finish == false ){
					yield return true;
				}
			}

			private IEnumerator DivinationCheck() {
				// The backing goes at depth 1499 and the divination panel at 1500, so the panel
				// draws just above its backing.
				GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 1499, 0.7f, 0);

				state_machine.owner.my_room.daily_divination.SetDepth(1500);
				state_machine.owner.my_room.daily_divination.Open();
				while( state_machine.owner.my_room.daily_divination.is_finish == false ){
					yield return null;
				}
				GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);

				//一度だけの表記切り替えをオンにしておく
				AppGameData.temporary.daily_fortune.is_check = true;
			}

			private IEnumerator DailyPrintCheck() {
				//ログイン後に1回表示
				if( GameSystem.daily_print.is_title == false ){
					GameSystem.daily_print.is_title = true;
					if( AppGameData.temporary.login_flag == true && GameSystem.user.is_first_login == true){
						GameSystem.button_controller.NextLayer();

						yield return state_machine.StartCoroutine( GameSystem.daily_print.OpenPrint(true, false) );
						while( GameSystem.daily_print.is_end == false ){
							yield return null;
						}
					}
					else if( AppGameData.temporary.login_flag == true ){
						if( GameSystem.daily_print.is_battle == true){
							//対戦後の挨拶分岐
							GameSystem.daily_print.is_battle = false;
							GameSystem.daily_print.InScene();
							while( GameSystem.daily_print.is_end == false ){
								yield return null;
							}
						}
						else{
							yield return state_machine.StartCoroutine( GameSystem.daily_print.PrintSetData() );
						}
					}
				}
				else{
					// On later passes only the in-scene print is shown and awaited; header stamps
					// are set on every path.
					GameSystem.daily_print.InScene();
					while( GameSystem.daily_print.is_end == false ){
						yield return null;
					}
				}

				GameSystem.daily_print.SetHeaderStamps();
			}

			/// <summary>
			/// ランキング結果があれば演出を行う
			/// </summary>
			/// <returns>The ranking.</returns>
			IEnumerator ClassRankingCheck(){

				// The class-change popup shows whenever ranking data exists; the rank reward popup
				// follows only if either present count is above 0, and clearing the data
				// afterwards keeps both from showing again.
				if( AppGameData.temporary.ranking_log_data != null ){

					//クラスチェンジの判定
					state_machine.owner.my_room.myroom_manager_.reward_popup_.OpenStart( Academy.RewardPopup.RewardType.ClassChange, AppGameData.temporary.ranking_log_data );
					//終わるまで待つ
					while( state_machine.owner.my_room.myroom_manager_.reward_popup_.IsOpen() == true ){
						yield return null;
					}

					//ランクアップ報酬の判定
					if( AppGameData.temporary.ranking_log_data.classRankPresent > 0 || AppGameData.temporary.ranking_log_data.privateRankPresent > 0 ){
						state_machine.owner.my_room.myroom_manager_.reward_popup_.OpenStart( Academy.RewardPopup.RewardType.Rank, AppGameData.temporary.ranking_log_data );
						//終わるまで待つ
						while( state_machine.owner.my_room.myroom_manager_.reward_popup_.IsOpen() == true ){
							yield return null;
						}
					}


					//通知済みへ
					AppGameData.temporary.ranking_log_data = null;
				}

				//ポップアップが開かれているのなら処理を抜けるまで待つ
				while (GameSystem.popup_manager.PopupIsActive() == true) {
					yield return null;
				}

			}


			/// <summary>
			/// 反映文確認
			/// </summary>
			/// <returns></returns>
			IEnumerator ReleaseDegreeCheck(){
				// Shows the first released title, removes it before the popup so the count
				// reflects what is left, then recurses for the rest; three titles give three
				// popups in list order.
				if (release_api_.data.releaseTitle != null && release_api_.data.releaseTitle.Count > 0) {
					if( badge_check_flag_ == false ){
						GameSystem.launcher.Setup();
						badge_check_flag_ = true;
					}

					//ポップアップを表示させる
					string degree_text		= string.Format("[b][i]{0}[/i][/b]", release_api_.data.releaseTitle[0].degreeName);
					string description_text	= release_api_.data.releaseTitle[0].explanation;
					string bottom_text 		= string.Empty;
					if (release_api_.data.releaseTitle[0].reward) {
						bottom_text 		= GameTextBank.GameTextList.GetTable("Popup", "DEGREE_POP_TEXT_01").text;
					} else {
						bottom_text 		= string.Empty;
					}
					
					release_api_.data.releaseTitle.RemoveAt(0);
					
					//お知らせの表示
					GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0, 199, 0.7f, 0);
					state_machine.owner.my_room.myroom_manager_.degree_pop.DegreePopupActive(200, description_text, degree_text, bottom_text, ReleaseTitleButton);
					while (state_machine.owner.my_room.myroom_manager_.degree_pop.PopupIsActive() == true) {
						yield return null;
					}

					while (release_api_.data.releaseTitle.Count != 0) {
						yield return state_machine.StartCoroutine( ReleaseDegreeCheck() );
					}
				}

				//ポップアップが開かれているのなら処理を抜けるまで待つ
				while (GameSystem.popup_manager.PopupIsActive() == true) {
					yield return null;
				}
			}

			IEnumerator NoticeInfoCheck() {
				//新着お知らせ表示(ログイン時のみ)
				if (GameSystem.user.is_first_login == true && AppGameData.temporary.login_flag == true) {
					GameSystem.button_controller.NextLayer();

					int l_depth = 500;
					int l_sort	= 0;
					//フェードのバックを呼び出し
					GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, l_sort, l_depth, 0.7f, 0);
					state_machine.owner.my_room.myroom_manager_.notice_info_.NoticeBannerActive(true);
					state_machine.owner.my_room.myroom_manager_.notice_info_.SetPanelDepth(l_depth + 1, l_sort);
					while (state_machine.owner.my_room.myroom_manager_.notice_info_.NoticeBannerIsActive() == true) {
						yield return true;
					}

					GameSystem.button_controller.BackLayer();
					GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
				}
			}

		}
		
		public class MainState : StateModule {
			public override void OnEnter() {
				// Final state; InitState switches here once all login popups and the
				// reserve-battle request are done.
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				GameSystem.button_controller.ResetButtonFlagAll();
			}
			public override void OnProc() {
			}
			public override void OnExit() {
			}
		}

		protected override void onAwake() {
			// ステートマシンが自身を保持
			SetOwner(this);
		}

		protected override void onStart() {
			my_room = (MyRoomController)GameSystem.scene_controller;
			
			// my_room is set before InitState is entered because InitState's coroutine reads it.
			SetState<InitState>();
		}

		protected override void onUpdate() {
			// Both OnProc bodies are empty, so all per-frame work in these states happens in
			// coroutines.
			mainState.OnProc();
		}
	}
}
