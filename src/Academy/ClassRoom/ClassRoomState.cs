/*
 * Drives the class room screen as a state machine whose nested states each own one step: a server
 * request, a shown panel, or a fade between views. Startup runs Initialize, which loads textures
 * and then chains ClassMemberListConnectState, TweetsDataConnection and FadeInState before
 * ClassMenberListState shows the list. Every state reaches the screen's panels through the owner's
 * controller_, taken from GameSystem.scene_controller in onAwake. Moves that pass through the fade
 * states are routed by next_state_name_ and return_state_name_, which must match the literal names
 * the switch statements test. Most connection states send their request in OnEnter, move on in
 * RequestSuccess, and show an error popup in RequestFailure whose code -1 re-enters the same state
 * to retry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Academy.UI;

namespace Academy.ClassRoom {
	//=========================================================================
	// ステート.
	public class ClassRoomState : FSM.StateMachine<ClassRoomState> {
		/// <summary>
		/// Set to true when ClassMemberListConnectState starts and back to false when
		/// ClassMenberListState starts. FadeInState reads it to choose between showing the member
		/// list directly and fetching the class data first.
		/// </summary>
		public bool is_class_room_connect_ = false;

		/// <summary>
		/// Every nested state reads and writes the screen panels through this controller, so the
		/// cast in onAwake must succeed before any state uses it.
		/// </summary>
		private ClassRoomController controller_ = null;
		/// <summary>
		/// Holds the web view created by CreateWebview until DeleteWebview clears it.
		/// </summary>
		private WebViewController web_view_ctr_ = null;

		/// <summary>
		/// Name of the last state that recorded itself here: Initialize,
		/// ClassMemberListConnectState, ClassMenberListState, ClassRankingState, or
		/// ClassRankingLogState. ClassMenberListState and ClassRankingLogState compare it to
		/// literal class names, so renaming those classes changes their behavior. SerializeField
		/// lets Unity show it in the inspector.
		/// </summary>
		[SerializeField]
		private string current_state = string.Empty;

		/// <summary>
		/// Tells ClassMenberState's back button where to return. Only "ClassMenberListState" and
		/// "PrivateRankingState" are handled, and any other value makes that back press change no
		/// state.
		/// </summary>
		public string return_state_name_ = string.Empty;
		/// <summary>
		/// Target read by FadeInState and FadeOutState once their fade has finished, so it must be
		/// set before either is entered. Both match only "ClassMenberListState", "ClassMenberState"
		/// and "PrivateRankingState". Any other value leaves the fade state polling with no
		/// transition.
		/// </summary>
		public string next_state_name_ = string.Empty;

		//=========================================================================
		// 初期化.
		protected override void onAwake() {
			// The machine is its own owner, so nested states reach the fields above through
			// state_machine.owner.
			this.SetOwner( this );
			// The explicit cast throws InvalidCastException if GameSystem.scene_controller is not
			// a ClassRoomController. The controller is initialized here, before any state uses it.
			this.controller_ = (ClassRoomController)GameSystem.scene_controller;
			this.controller_.Initialize();
		}

		//---------------------------------------------------------
		// 開始.
		protected override void onStart() {
			// The first state loads textures before any server request is sent.
			this.SetState< Initialize >();
		}

		//---------------------------------------------------------
		// 更新.
		protected override void onUpdate() {
			// Of the states here, FadeInState and FadeOutState use OnProc to poll the fade each
			// frame. The null check skips frames with no active state.
			if( this.mainState != null ) {
				this.mainState.OnProc();
			}
		}

		//---------------------------------------------------------
		// 解放実行.
		protected override void onRelease() {
			// Base release runs first. The controller is then finalized, and the header back
			// button is left with no handler.
			base.onRelease();
			this.controller_.Final();
			GameSystem.header.SetBackButton( null, (int)Academy.Header.Header.BackButtonFlag.DISPLAY );
		}

		/// <summary> ウェブビュー作成 </summary>
		private void CreateWebview( string url, WebViewController.PushCallback in_end, bool in_active = false ) {
			Debug.Log( "URL:" + url );
			// The view is created, initialized, pointed at the URL and drawn, in that order,
			// before the move button flag and the close callback are applied.
			this.web_view_ctr_ = GameSystem.CreateWebView();
			this.web_view_ctr_.Init( true );
			this.web_view_ctr_.LoadURL( url );
			this.web_view_ctr_.Draw( true );
			this.web_view_ctr_.MoveButtonActive( in_active );
			// RankingRuleState's in_end deletes this view, pops its button layer and returns to
			// ClassDetailState.
			this.web_view_ctr_.close_call_back = in_end;
		}

		/// <summary>  ウェブビュー削除 </summary>
		private void DeleteWebview() {
			// The view is removed through GameSystem, and the cached reference here is then
			// cleared.
			GameSystem.DeleteWebView();
			this.web_view_ctr_ = null;
		}

		//=========================================================================
		// ステート : 課題情報表示中.
		public class ClassDetailState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// Binds the four event menu buttons, shows the event menu and the event banner,
				// and sets the header and launcher. ClearDelegate unbinds the buttons on exit and
				// again at the start of each button handler.
				ClassRoomController cus = this.state_machine.owner.controller_;

				cus.event_menu.push_class_ranking_button		= PushClassRanking;
				cus.event_menu.push_solo_ranking_button		= PushPrivateRanking;
				cus.event_menu.push_ranking_rule_button		= PushRankingEventButton;
				cus.event_menu.push_ranking_reward_button		= PushRankingRewardButton;

				cus.event_menu.Hide( Academy.ClassRoom.ClassRoomObjectBase.HideStates.Display );

				cus.open_event.Hide( Academy.ClassRoom.ClassRoomObjectBase.HideStates.Display );

				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.SessionEvent );
				GameSystem.header.SetBackButton( BackButton, (int)Academy.Header.Header.BackButtonFlag.DISPLAY );
				GameSystem.header.BackButtonAnimation( (int)Header.Header.BackButtonAnimationFlag.DISPLAY );
				GameSystem.button_controller.ResetButtonFlagAll();
				// ClassMenberState's back button reads this value. With "PrivateRankingState" it
				// fades back into the private ranking instead of the member list.
				this.state_machine.owner.return_state_name_					= "PrivateRankingState";
				GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.RankingEvent );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
				this.ClearDelegate();
			}

			//---------------------------------------------------------
			// デリゲートクリア.
			private void ClearDelegate() {
				ClassRoomRankingButton sml = this.state_machine.owner.controller_.event_menu;

				sml.push_class_ranking_button		= null;
				sml.push_solo_ranking_button			= null;
				sml.push_ranking_rule_button			= null;
				sml.push_ranking_reward_button		= null;
			}

			//---------------------------------------------------------
			// 戻るボタン.
			private void BackButton( int flag ) {
				// Back hides both event panels and refetches the class data through
				// ClassMemberListConnectState instead of returning straight to the list.
				GameSystem.header.BackButtonAnimation( (int)Header.Header.BackButtonAnimationFlag.HIDE );
				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.ClassRoom );
				this.state_machine.owner.controller_.open_event.Hide( ClassRoomObjectBase.HideStates.Hide );
				this.state_machine.owner.controller_.event_menu.Hide( ClassRoomObjectBase.HideStates.Hide );
				this.state_machine.owner.SetState< ClassMemberListConnectState > ();
			}

			//---------------------------------------------------------
			// クラスランキングボタン.
			private void PushClassRanking() {
				this.ClearDelegate();

				// The class ranking is reached through ClassInformationUpdateConnectionState. It
				// refreshes the class data and sets the ranking window from the class rank before
				// ClassRankingConnectionState runs.
				this.state_machine.SetState< ClassInformationUpdateConnectionState >();
			}

			//---------------------------------------------------------
			// ソロランキングボタン.
			private void PushPrivateRanking() {
				this.ClearDelegate();

				ClassRoomRanking ranking_ = this.state_machine.owner.controller_.ranking;

				// The window starts two ranks before the player's private rank: privateRank 15
				// gives begin_rank 13 with 30 entries requested.
				int myRank = this.state_machine.owner.controller_.detail.class_room_information_data.privateRank;
				ranking_.begin_rank			= myRank - 2;
				ranking_.request_rank_count = 30;

				this.state_machine.owner.controller_.open_event.Hide( ClassRoomObjectBase.HideStates.Hide );
				this.state_machine.owner.controller_.event_menu.Hide( ClassRoomObjectBase.HideStates.Hide );
				// This path leaves is_friend_info_state unchanged. PrivateRankingState's back
				// button checks that flag to choose between ClassMenberState and ClassDetailState.
				this.state_machine.owner.SetState< PrivateRankingConnectionState >();
			}

			//---------------------------------------------------------
			// ランキングのイベントルールボタン.
			private void PushRankingEventButton() {
				this.ClearDelegate();

				// Both the rule button and the reward button switch the notice banner off before
				// leaving this state.
				this.state_machine.owner.controller_.open_event.notice_info.NoticeBannerActive( false );

				this.state_machine.owner.SetState< RankingRuleState >();
			}

			//---------------------------------------------------------
			// ランキングの報酬の見方ボタン.
			private void PushRankingRewardButton() {
				this.ClearDelegate();

				this.state_machine.owner.controller_.open_event.notice_info.NoticeBannerActive( false );

				this.state_machine.owner.SetState< RankingRewardState > ();
			}
		}

		//=========================================================================
		// ステート : フレンドリクエスト通信中.
		public class FriendRequestState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// Shows the loading icon and posts the friend id of the character detail currently
				// loaded. Both result handlers hide the icon again.
				GameSystem.scene_manager.ActiveLoadingIcon( true );

				Academy.CharacterDetail.CharacterDetailController cdc = this.state_machine.owner.controller_.character_detail_controller;

				API.FriendRequestAPI			api			= new API.FriendRequestAPI( this.state_machine );
				API.FriendRequestAPI.PostData	postData	= new API.FriendRequestAPI.PostData();

				// friendId is read from character_detail_data, so a character detail must already
				// be loaded when this state is entered.
				postData.targetFriendId = cdc.character_detail_data.friendId;

				api.SetPostParam( postData );

				this.state_machine.StartCoroutine( this.Request< API.FriendRequestAPI.PostData, BaseAPIResponse >( api ) );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}

			//---------------------------------------------------------
			// リクエスト成功.
			protected override void RequestSuccess( BaseAPIResponse in_response ) {
				base.RequestSuccess( in_response );

				GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.fade_controller.FadeOn( 0, 0.5f );
				// A fade backdrop is raised under the FRIEND_TEXT_15 message popup. ClosePopup
				// removes it.
				GameSystem.popup_manager.SetPopup( (int)Academy.Popup.PopupManager.PopupID.Default, new Vector2( 600, 300 ), true, false, GameTextBank.GameTextList.GetTable( "Friend", "FRIEND_TEXT_15" ).text, null, null, null, false, 100, ClosePopup );
			}

			//---------------------------------------------------------
			// リクエスト失敗.
			protected override void RequestFailure( BaseAPIResponse in_response ) {
				base.RequestFailure( in_response );

				GameSystem.scene_manager.ActiveLoadingIcon( false );

				GameSystem.fade_controller.FadeOn( 0, 0.5f );

				// Unlike most connection states here, every popup result goes to ClosePopup. The
				// request is not retried and the machine returns to ClassMenberState.
				API.ErrorCodeList.ErrorCodePopup( in_response.code, 100, null, ClosePopup, 100 );
			}

			//---------------------------------------------------------
			// ポップアップ閉じる.
			private void ClosePopup( int in_flag ) {
				GameSystem.fade_controller.FadeOff();

				this.state_machine.SetState< ClassMenberState >();
			}
		}

		//=========================================================================
		// ステート : クラス情報更新通信中.
		public class ClassInformationUpdateConnectionState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// The layer pushed here is popped by BackLayer in both RequestSuccess and
				// RequestFailure.
				GameSystem.scene_manager.ActiveLoadingIcon( true );
				GameSystem.button_controller.NextLayer();

				API.ClassRoomInformationAPI api = new API.ClassRoomInformationAPI( this.state_machine );
				// The request needs no post parameters, so BaseAPIRequest is the request type.
				this.state_machine.StartCoroutine( this.Request< BaseAPIRequest, API.ClassRoomInformationData >( api ) );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}

			#region API実行系
			//---------------------------------------------------------
			// リクエスト成功.
			protected override void RequestSuccess( BaseAPIResponse in_response ) {
				base.RequestSuccess( in_response );

				GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.button_controller.BackLayer();

				API.ClassRoomInformationData cril = (API.ClassRoomInformationData)in_response;

				ClassRoomController cus = this.state_machine.owner.controller_;
				// The same response goes to the member list, detail and ranking panels, so all
				// three hold the data from one fetch.
				cus.member_list.SetClassRoomInfoData( cril );
				cus.detail.SetClassRoomInfoData( cril );
				cus.ranking.SetClassRoomInfoData( cril );

				ClassDetail cd = cus.detail;
				ClassRoomRanking ranking_ = this.state_machine.owner.controller_.ranking;

				// These lines overwrite any begin_rank and request_rank_count the caller set:
				// class rank 12 gives begin_rank 10 with a count of 30.
				ranking_.begin_rank			= cd.class_room_information_data.rank - 2;
				ranking_.request_rank_count	= 30;

				cus.open_event.Hide( Academy.ClassRoom.ClassRoomObjectBase.HideStates.Hide );
				cus.event_menu.Hide( Academy.ClassRoom.ClassRoomObjectBase.HideStates.Hide );

				this.state_machine.owner.SetState< ClassRoomState.ClassRankingConnectionState > ();
			}

			//---------------------------------------------------------
			// リクエスト失敗.
			protected override void RequestFailure( BaseAPIResponse in_response ) {
				base.RequestFailure( in_response );

				GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.button_controller.BackLayer();
				// A black back covers the screen until the popup callback removes it.
				GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack, 0, 299 );

				ButtonTemplate.DelegateFlag delegateFlug= ( int in_code ) => {
					GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );

					// -1 re-enters this state and sends the request again. Any other code returns
					// to ClassDetailState.
					if( in_code == -1 ) {
						this.state_machine.SetState< ClassInformationUpdateConnectionState > ();
					}
					else {
						this.state_machine.SetState< ClassDetailState> ();
					}
				};

				API.ErrorCodeList.ErrorCodePopup( in_response.code, 550, null, delegateFlug, 100 );
			}
			#endregion
		}

		//=========================================================================
		// ステート : クラス班員リスト通信中.
		public class ClassMemberListConnectState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// Records its own name in current_state and sets is_class_room_connect_, so the
				// FadeInState reached after the tweet fetch goes straight to ClassMenberListState.
				this.state_machine.owner.current_state = this.GetType().Name;

				this.state_machine.owner.is_class_room_connect_ = true;

				API.ClassRoomInformationAPI api = new API.ClassRoomInformationAPI( this.state_machine );
				this.state_machine.StartCoroutine( this.Request< BaseAPIRequest, API.ClassRoomInformationData >( api ) );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}

			#region API実行系
			//---------------------------------------------------------
			// リクエスト成功.
			protected override void RequestSuccess( BaseAPIResponse in_response ) {
				base.RequestSuccess( in_response );

				API.ClassRoomInformationData cril = (API.ClassRoomInformationData)in_response;

				ClassRoomController cus = this.state_machine.owner.controller_;
				cus.member_list.SetClassRoomInfoData( cril );
				cus.detail.SetClassRoomInfoData( cril );
				cus.ranking.SetClassRoomInfoData( cril );
				// The SNS panel takes graduatingClass and classId from the same response.
				cus.sns.SetSnsText( cril.graduatingClass, cril.classId );
				
				GameSystem.scene_manager.ActiveLoadingIcon( false );

				// Success continues to TweetsDataConnection, which reads the member_list classId
				// set above. It then fades in toward the list named here.
				this.state_machine.owner.next_state_name_ = "ClassMenberListState";
				this.state_machine.owner.SetState< TweetsDataConnection > ();
			}

			//---------------------------------------------------------
			// リクエスト失敗.
			protected override void RequestFailure( BaseAPIResponse in_response ) {
				base.RequestFailure( in_response );

				GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.fade_controller.FadeOn( 0, 0.5f );

				API.ErrorCodeList.ErrorCodePopup( in_response.code, 550, null, CloseErrorPopup, 100 );
			}

			//-------------------------------------------
			// エラーポップアウト.
			private void CloseErrorPopup( int in_flag ) {
				// Every popup result, not only -1, re-enters this state and repeats the request.
				GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.fade_controller.FadeOff();

				this.state_machine.owner.SetState< ClassMemberListConnectState >();
			}
			#endregion
		}

		//=========================================================================
		// ステート : クラス班員リスト中.
		public class ClassMenberListState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// Clearing the flag means a later FadeInState toward the list fetches the class
				// data again first.
				this.state_machine.owner.is_class_room_connect_ = false;

				GameSystem.scene_manager.ActiveLoadingIcon( false );

				// The three header buttons stay off until the daily print check has finished and
				// the callback below turns them back on.
				GameSystem.header.AmethystBuyButtonActive( false );
				GameSystem.header.PrintButtonActive( false );
				GameSystem.header.PpRecoveryButtonActive( false );

				this.state_machine.owner.return_state_name_ = "ClassMenberListState";

				// The whole list setup runs inside the callback handed to
				// CheckDailyPrintClassRomm, not during OnEnter itself.
				this.state_machine.StartCoroutine(
					this.CheckDailyPrintClassRomm(  ()=> {
						this.SetDelegate ();

						ClassRoomController cus = this.state_machine.owner.controller_;

						// ClassRankingLogState's back button sets current_state to its own name
						// before entering here. In that case the button reset, the header buttons
						// and the panel display are skipped.
						if( this.state_machine.owner.current_state != "ClassRankingLogState" )
						{
							GameSystem.button_controller.ResetButtonFlagAll();

							GameSystem.header.AmethystBuyButtonActive( true );
							GameSystem.header.PrintButtonActive( true );
							GameSystem.header.PpRecoveryButtonActive( true );

							cus.sns.Hide( ClassRoomObjectBase.HideStates.Display );
							cus.member_list.Hide( ClassRoomObjectBase.HideStates.Display );
							cus.detail.Hide( ClassRoomObjectBase.HideStates.Display );
						}

						GameSystem.launcher.LauncherBadge( Launcher.Launcher.LauncherScene.ClassRoom, false );
						GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.ClassRoom );

						cus.member_list.ResetBalloon();

						// The major arcana popup check runs on each list setup, before
						// current_state is updated.
						this.MajorArcanaWinPopCheck();

						this.state_machine.owner.current_state = this.GetType().Name;

						if( GameSystem.instance.major_arcana_arert.CheckAlert() ) {
							// The alert window is opened with a callback that does nothing.
							GameSystem.instance.major_arcana_arert.OpenWindow( () => {
								return;
							} );
						}
					}
				));
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
				// ClearDelegate pushes a button layer and BackLayer pops one, so these two calls
				// cancel out in layer count.
				ClearDelegate();
				GameSystem.button_controller.BackLayer();
			}

			//---------------------------------------------------------
			// デリゲートクリア.
			private void ClearDelegate() {
				// Besides unbinding the five panel callbacks that SetDelegate binds, this pushes a
				// button layer with NextLayer.
				ClassRoomController cus = this.state_machine.owner.controller_;

				cus.member_list.push_member	= null;

				cus.detail.push_detail = null;
				cus.detail.pushschedule = null;

				cus.sns.push_press = null;
				cus.sns.push_release = null;

				GameSystem.button_controller.NextLayer();
			}

			//---------------------------------------------------------
			// デリゲートセット.
			private void SetDelegate() {
				// Binds the member tap, detail, schedule, and balloon press and release callbacks.
				// ClearDelegate resets exactly these five to null.
				ClassRoomController cus = this.state_machine.owner.controller_;

				cus.member_list.push_member	= this.PushMember;

				cus.detail.push_detail = this.PushDetail;
				cus.detail.pushschedule = this.PushSchedule;

				cus.sns.push_press = this.PushPress;
				cus.sns.push_release = this.PushRelese;
			}

			private IEnumerator CheckDailyPrintClassRomm( System.Action in_end ) {
				// Waits for the daily print clear request for the class members button. It then
				// hands in_end to daily_print.InScene, which decides when the list setup runs.
				yield return this.state_machine.StartCoroutine( GameSystem.daily_print.PrintClearApi( (int)Academy.DailyPrint.DailyPrintButtonBase.button_id.kClassMembers ) );
				GameSystem.daily_print.InScene( in_end );
			}

			//---------------------------------------------------------
			// 戻るボタン
			private void BackButton ( int flag ) {
				GameSystem.scene_manager.NextScene( (int)Academy.Common.SceneName.MyRoom );
			}

			//---------------------------------------------------------
			// クラスPメンバ選択.
			private void PushMember( API.ClassRoomInformationData.UserData param ) {
				this.ClearDelegate();

				// Stores the tapped member's id, cast to int, and marks the list as the back
				// target. FadeOutState then hides the list panels and enters ClassMenberState.
				this.state_machine.owner.controller_.user_id		= (int)param.userId;
				this.state_machine.owner.return_state_name_		= "ClassMenberListState";
				this.state_machine.owner.next_state_name_		= "ClassMenberState";

				this.state_machine.owner.SetState< FadeOutState >();
			}

			//---------------------------------------------------------
			// クラス情報詳細.
			private void PushDetail() {
				this.ClearDelegate();

				ClassRoomController cus = this.state_machine.owner.controller_;

				cus.sns.Hide( ClassRoomObjectBase.HideStates.Hide );
				cus.member_list.Hide( ClassRoomObjectBase.HideStates.Hide );
				cus.detail.Hide( ClassRoomObjectBase.HideStates.Hide );

				ClassDetail clDet = cus.detail;
				
				Academy.CharacterDetail.CharacterDetailController cdc = cus.character_detail_controller;
				// Builds a ClassMateData for the player from the user parameters and the class
				// data already fetched. Later views read the player's ranks from it without a new
				// request; for example, PrivateRankingState's my-ranking button reads privateRank
				// here.
				cdc.character_detail_data									= new API.ClassMateData();
				cdc.character_detail_data.userId							= GameSystem.user.parameter.user_id;
				cdc.character_detail_data.userName							= GameSystem.user.parameter.user_name;
				cdc.character_detail_data.sex								= GameSystem.user.parameter.sex;
				cdc.character_detail_data.rank								= clDet.class_room_information_data.rank;
				cdc.character_detail_data.privateRank						= clDet.class_room_information_data.privateRank;
				cdc.character_detail_data.contribution						= clDet.class_room_information_data.contribution;
				cdc.character_detail_data.bigArcanaPoint					= clDet.class_room_information_data.bigArcanaPoint;
				cdc.character_detail_data.classId							= clDet.class_room_information_data.classId;
				cdc.character_detail_data.classRankId						= clDet.class_room_information_data.classRankId;
				cdc.character_detail_data.colorId							= clDet.class_room_information_data.colorId;

				this.state_machine.owner.controller_.user_id				= GameSystem.user.parameter.user_id;
				this.state_machine.owner.SetState< ClassDetailState >();
			}

			//---------------------------------------------------------
			// スケジュール情報.
			private void PushSchedule() {
				// The schedule opens on the detail panel without a state change, so this state and
				// its bindings stay active.
				ClassDetail cd = this.state_machine.owner.controller_.detail;
				cd.OpenSchedule();
			}

			//---------------------------------------------------------
			// フキダシ操作.
			private void PushPress() {
				// Bound to the SNS panel's press: the balloon opens on press, and PushRelese
				// closes it on release.
				this.state_machine.owner.controller_.member_list.OpneBalloon();
			}

			//---------------------------------------------------------
			// フキダシ操作.
			private void PushRelese() {
				this.state_machine.owner.controller_.member_list.CloseBalloon();
			}

			//---------------------------------------------------------
			// 大アルカナ倒したポップ
			private void MajorArcanaWinPopCheck() {
				// A missing saved record is replaced with a default MajorPopView, whose
				// active_pop_ then decides whether the popup shows.
				GameSystem.MajorPopView pop = GameSystem.instance.LoadMajorArcanaPop();

				if( pop == null )
				{
					pop = new GameSystem.MajorPopView();
				}

				// The popup is built only when the major arcana HP is 0 and active_pop_ is 1.
				if( GameSystem.user.user_info.bigArcanaHp == 0 && pop.active_pop_ == 1 )
				{
					// The save comes before the arcana lookup, so it stays in place even when the
					// lookup returns null and the method returns without a popup.
					GameSystem.instance.SaveMajorArcanaPop( 0, 1 );

					Academy.Arcana.ArcanaData ArcanaData = GameSystem.arcana_manager.GetMajorArcanaData( GameSystem.user.user_info.bigArcanaId );
					if( ArcanaData == null )
					{
						Debug.LogWarning( "arcana data is null." );
						return;
					}

					// The text's format placeholders receive, in order, the suit name, the degree
					// and the arcana name.
					string pushText = string.Format( GameTextBank.GameTextList.GetTable( "MyRoom", "MAJOR_POP_TEXT_01" ).text, 
											GameSystem.arcana_manager.GetSuitData( ArcanaData.suit ).name,
											ArcanaData.degree,
											ArcanaData.name );

					// The black back raised under the popup is removed by MajorArcanaPopButton
					// when the popup closes.
					GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack, 0, 499 );
					GameSystem.popup_manager.SetPopup( 
						(int)Academy.Popup.PopupManager.PopupID.Default, 
						new Vector2( 600, 300 ),
						true, 
						false,
						pushText,
						null, null, null, true, 500, MajorArcanaPopButton );
				}
			}
			
			//---------------------------------------------------------
			// 大アルカナポップボタン
			private void MajorArcanaPopButton( int flag ) {
				GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
			}
		}

		//=========================================================================
		// ステート : クラスメンバ情報確認.
		public class ClassMenberState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.ClassmateRoom );

				ClassRoomController ctlc = this.state_machine.owner.controller_;

				// The launcher shows the profile page when the viewed user is the player and the
				// classmate page otherwise.
				if( ctlc.user_id == GameSystem.user.parameter.user_id ) {
					GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.Profile );
				}
				else {
					GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.ClassMate );
				}

				// StartCharacterDetail receives the user id, the major arcana found flag and three
				// callbacks: one that restores the background with ChangeBgTexture(false), the
				// back handler, and the solo ranking handler.
				ctlc.character_detail_controller.StartCharacterDetail( ctlc.user_id, true, false, GameSystem.user.user_info.bigArcanaFound, () => { ctlc.ChangeBgTexture( false );	}, BackButton, PushPrivateButton );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}

			//---------------------------------------------------------
			// ソロランキングボタン処理.
			private void PushPrivateButton( API.ClassMateData in_class_mate_data ) {
				ClassRoomRanking ranking_	= this.state_machine.owner.controller_.ranking;

				Academy.CharacterDetail.CharacterDetailController cdc	= this.state_machine.owner.controller_.character_detail_controller;

				// The solo ranking window starts two ranks before the viewed character's private
				// rank; 7 gives begin_rank 5 and count 30. is_friend_info_state makes
				// PrivateRankingState's back button fade back to this view.
				ranking_.begin_rank			= cdc.character_detail_data.privateRank - 2;
				ranking_.request_rank_count = 30;
				ranking_.is_friend_info_state = true;

				// FadeInState sees "PrivateRankingState", sets the title and enters
				// PrivateRankingConnectionState. Its OnEnter shows no list panels for that name.
				this.state_machine.owner.next_state_name_ = "PrivateRankingState";

				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.SoloRanking );

				ClassRoomController ctlc = this.state_machine.owner.controller_;
				ctlc.ChangeBgTexture( true );

				this.state_machine.owner.SetState< FadeInState >();
			}

			//---------------------------------------------------------
			// 戻るボタン.
			private void BackButton( API.ClassMateData in_class_mate_data ) {
				GameSystem.header.ResetBackButton();
				ClassRoomController ctlc = this.state_machine.owner.controller_;
				ctlc.ChangeBgTexture( true );

				// user_id reverts to the player's own id, whichever user was being viewed.
				ctlc.user_id = GameSystem.user.parameter.user_id;

				API.ClassMateData cmd = ctlc.character_detail_controller.character_detail_data;

				// When the detail shown belongs to the player, its introduction is copied into
				// every member icon with the player's id, and each icon refreshes, so the list
				// does not need a refetch.
				if( cmd.userId == GameSystem.user.parameter.user_id ) {
					this.UpdateMyUserIntroduction( cmd.introduction );
				}

				string m_return_state_name		= this.state_machine.owner.return_state_name_;
				// A return_state_name_ other than the two cases below leaves the machine in this
				// state after the header and background changes above.
				switch ( m_return_state_name ) {
					case "ClassMenberListState":
						this.state_machine.owner.next_state_name_ = "ClassMenberListState";

						GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.ClassRoom );
						GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.ClassRoom );
						this.state_machine.owner.SetState< FadeInState >();
						break;
					case "PrivateRankingState":
						this.state_machine.owner.next_state_name_ = "PrivateRankingState";

						GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.SoloRanking );
						this.state_machine.owner.SetState< FadeInState >();
						break;
				}
			}

			private void UpdateMyUserIntroduction( string in_message ) {
				List< CharaIconObject > l_chara_icon_obj_list = this.state_machine.owner.controller_.member_list.character_icon_object_list;
				var quary = from c in l_chara_icon_obj_list where c.member_param.userId == GameSystem.user.parameter.user_id select c;
				foreach( CharaIconObject itr in quary ) {
					itr.member_param.introduction = in_message;
					itr.UpdateParam();
				}
			}
		}

		//=========================================================================
		// ステート : クラスランキング通信中.
		public class ClassRankingConnectionState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				GameSystem.button_controller.NextLayer();
				GameSystem.scene_manager.ActiveLoadingIcon( true );

				ClassRoomRanking ranking_							= this.state_machine.owner.controller_.ranking;
				// Switches the ranking panel to the class list, then posts begin_rank and
				// request_rank_count as the requested window.
				ranking_.SetListType( ClassRoomRanking.ListType.ClassRanking );

				API.ClassClassRankingAPI.PostParam	postParam 		= new API.ClassClassRankingAPI.PostParam();
				postParam.beginRanking								= ranking_.begin_rank;
				postParam.rankingCount								= ranking_.request_rank_count;

				API.ClassClassRankingAPI api						= new API.ClassClassRankingAPI( this.state_machine );
				api.SetPostParam( postParam );
				this.state_machine.StartCoroutine( this.Request< API.ClassClassRankingAPI.PostParam, API.ClassClassRnakingData >( api ) );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
				// Among the connection states here, this is the one that calls RequestStop when it
				// exits.
				this.RequestStop ();
			}

			//---------------------------------------------------------
			// リクエスト成功.
			protected override void RequestSuccess( BaseAPIResponse in_response ) {
				base.RequestSuccess( in_response );
				GameSystem.button_controller.BackLayer();
				GameSystem.scene_manager.ActiveLoadingIcon( false );

				API.ClassClassRnakingData rankingData		= (API.ClassClassRnakingData)in_response;
				ClassRoomRanking ranking_ = this.state_machine.owner.controller_.ranking;
				// The ranking panel converts the response and builds its list before
				// ClassRankingState shows it.
				ranking_.CreateRankingList( ranking_.ConversionRankingData( rankingData ));

				this.state_machine.SetState< ClassRankingState>();
			}

			//---------------------------------------------------------
			// リクエスト失敗.
			protected override void RequestFailure( BaseAPIResponse in_response ) {
				base.RequestFailure( in_response );
				GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.fade_controller.FadeOn( 0, 0.5f );

				API.ErrorCodeList.ErrorCodePopup( in_response.code, 550, null, CloseErrorPopup, 100 );
			}

			//---------------------------------------------------------
			// エラーポップアップ閉じる.
			private void CloseErrorPopup( int in_code ) {
				GameSystem.fade_controller.FadeOff();

				// -1 retries the request. On either code the layer pushed in OnEnter is popped
				// here, because RequestFailure does not pop it on this path.
				if( in_code == -1 ) {
					GameSystem.button_controller.BackLayer();
					this.state_machine.SetState< ClassRankingConnectionState >();
				}
				else {
					GameSystem.button_controller.BackLayer();
					this.state_machine.SetState< ClassRankingState >();
				}
			}
		}

		//=========================================================================
		// ステート : クラスランキングログ通信中.
		public class ClassRankingLogConnection : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				GameSystem.scene_manager.ActiveLoadingIcon( true );
				GameSystem.button_controller.NextLayer();

				API.ClassRankingLogAPI api			= new API.ClassRankingLogAPI( this.state_machine );
				API.ClassRankingLogAPI.PostParam pp = new API.ClassRankingLogAPI.PostParam();

				// classId is read from the detail panel's class data, so a class data fetch must
				// have filled it before this state runs.
				pp.classId							= this.state_machine.owner.controller_.detail.class_room_information_data.classId;

				api.SetPostParam( pp );

				this.state_machine.StartCoroutine( this.Request< API.ClassRankingLogAPI.PostParam, API.ClassRankingLogData >( api ) );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}

			//---------------------------------------------------------
			// リクエスト成功.
			protected override void RequestSuccess( BaseAPIResponse in_response ) {
				base.RequestSuccess( in_response );
				GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.button_controller.BackLayer();

				API.ClassRankingLogData log_data= (API.ClassRankingLogData)in_response;
				ClassRoomLogRanking log			= this.state_machine.owner.controller_.log;
				log.CreateRankingLogList( log_data.classRankingLogs );

				this.state_machine.SetState< ClassRankingLogState >();
			}

			//---------------------------------------------------------
			// リクエスト失敗.
			protected override void RequestFailure( BaseAPIResponse in_response ) {
				base.RequestFailure( in_response );
				GameSystem.scene_manager.ActiveLoadingIcon( false );
				// Unlike ClassRankingConnectionState, this state pops its layer in RequestFailure,
				// before the popup opens.
				GameSystem.button_controller.BackLayer();
				GameSystem.fade_controller.FadeOn( 0, 0.5f );

				API.ErrorCodeList.ErrorCodePopup( in_response.code, 550, null, CloseErrorPopup, 100 );
			}

			//---------------------------------------------------------
			// エラーポップアップ閉じる.
			private void CloseErrorPopup( int in_code ) {
				ClassRoomLogRanking log			= this.state_machine.owner.controller_.log;

				GameSystem.fade_controller.FadeOff();

				if( in_code == -1 ) {
					this.state_machine.SetState< ClassRankingLogConnection >();
				}
				else {
					// Any code other than -1 shows the log state with an empty list instead of
					// retrying.
					List< API.ClassRankingLogData.RankingLogData > emptyLogData = new List< API.ClassRankingLogData.RankingLogData >();
					log.CreateRankingLogList( emptyLogData );
					this.state_machine.SetState< ClassRankingLogState >();
				}
			}
		}

		//=========================================================================
		// ステート : クラスランキングログ.
		public class ClassRankingLogState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// The log's back button is bound first. The black back, launcher and header
				// buttons changed here are restored in OnExit.
				this.state_machine.owner.controller_.log.SetBackButton( PushBackButton );

				GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack, 0, 299 );

				GameSystem.launcher.ActiveLauncher( false );
				GameSystem.header.HeaderButtonActive( false );

				ClassRoomLogRanking log			= this.state_machine.owner.controller_.log;
				log.Hide( ClassRoomObjectBase.HideStates.Display );

			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
				GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );

				GameSystem.header.HeaderButtonActive( true );
				GameSystem.launcher.ActiveLauncher( true );
			}

			//---------------------------------------------------------
			// BackButton.
			private void PushBackButton( int in_flag ) {
				ClassRoomLogRanking log			= this.state_machine.owner.controller_.log;

				log.Hide( ClassRoomObjectBase.HideStates.Hide );
				log.Close();

				// current_state still reads "ClassMenberListState" when the log was opened from
				// the member list. It is then set to this state's name so that
				// ClassMenberListState skips its panel setup on re-entry. Otherwise the log
				// returns to ClassRankingState.
				if( this.state_machine.owner.current_state == "ClassMenberListState" )
				{
					this.state_machine.owner.controller_.detail.class_schedule_list.ResetScheduleButtonLayer ();

					GameSystem.header.BackButtonAnimation( (int)Header.Header.BackButtonAnimationFlag.HIDE );
					this.state_machine.owner.current_state = this.GetType().Name;
					this.state_machine.owner.SetState<ClassRoomState.ClassMenberListState>();
				}
				else
				{
					this.state_machine.owner.SetState< ClassRankingState > ();
				}

			}
		}

		//=========================================================================
		// ステート : クラスランキング中.
		public class ClassRankingState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// Setup waits for the daily print check for the event ranking day. Only then are
				// the my and first buttons bound, the ranking shown and the header back button
				// set.
				this.state_machine.StartCoroutine(
					this.RankingPrintCheck( () => {
						ClassRoomRanking ranking_ = this.state_machine.owner.controller_.ranking;

						ranking_.my_button.SetDelegate( this.PushMyButton );
						ranking_.firest_button.SetDelegate( this.PushFirestButton );
						ranking_.Hide( ClassRoomObjectBase.HideStates.Display );

						GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.ClassRanking );
						GameSystem.header.BackButtonAnimation( (int)Header.Header.BackButtonAnimationFlag.DISPLAY );
						GameSystem.header.SetBackButton( BackButton, (int)Academy.Header.Header.BackButtonFlag.DISPLAY );
						GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.ClassRanking );

						this.state_machine.owner.current_state = this.GetType().Name;
					})
				);
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}

			//---------------------------------------------------------
			// デリゲートクリア.
			private void ClearDelegate() {
			}

			//---------------------------------------------------------
			// クラスランキング情報表示.
			private void PushMyRankingItem() {
				this.state_machine.owner.SetState< ClassRankingLogConnection >();
			}

			// BackButton押下.
			private void BackButton( int flag ) {
				// Back resets the window to begin_rank 1 with count 30 and closes the panel. It
				// goes to ClassMenberState when is_class_mate_room is set and to ClassDetailState
				// otherwise, and clears the flag on both paths.
				this.state_machine.owner.controller_.ranking.Hide( ClassRoomObjectBase.HideStates.Hide );

				ClassRoomRanking ranking_						= this.state_machine.owner.controller_.ranking;
				ranking_.begin_rank								= 1;
				ranking_.request_rank_count						= 30;
				ranking_.Close();

				ClassRoomController cus = this.state_machine.owner.controller_;

				if ( cus.is_class_mate_room ) {
					cus.is_class_mate_room = false;
					this.state_machine.owner.SetState< ClassMenberState > ();
				}
				else {
					cus.is_class_mate_room = false;
					this.state_machine.owner.SetState< ClassDetailState>();					
				}
			}

			// ファーストボタン押下.
			private void PushFirestButton( int in_flag ) {
				ClassRoomRanking ranking_ = this.state_machine.owner.controller_.ranking;
				ranking_.Close();

				// After the current list is cleared, begin_rank -1 and count 20 go straight to
				// ClassRankingConnectionState.
				ranking_.begin_rank = -1;
				ranking_.request_rank_count	= 20;  // 一覧に表示する数より多めにする.
				ranking_.ClearRankingList();

				this.state_machine.SetState< ClassRankingConnectionState > ();
			}

			// 自分ボタン押下.
			private void PushMyButton( int in_flag ) {
				ClassDetail cd = this.state_machine.owner.controller_.detail;

				ClassRoomRanking ranking_ = this.state_machine.owner.controller_.ranking;
				ranking_.Close();

				// ClassInformationUpdateConnectionState's success handler recomputes begin_rank as
				// rank - 2 and sets the count to 30, overwriting both values set here.
				ranking_.begin_rank = cd.class_room_information_data.rank - 2;
				ranking_.request_rank_count		= 20;  // 一覧に表示する数より多めにする.
				ranking_.ClearRankingList();

				this.state_machine.SetState<ClassInformationUpdateConnectionState>();
			}

			//---------------------------------------------------------
			// プリントチェック
			private IEnumerator RankingPrintCheck( System.Action in_end ) {
				// Same pattern as CheckDailyPrintClassRomm, with the event ranking day button id.
				yield return this.state_machine.owner.StartCoroutine( GameSystem.daily_print.PrintClearApi( (int)Academy.DailyPrint.DailyPrintButtonBase.button_id.kEventRankingDay ) );
				GameSystem.daily_print.InScene( in_end );
			}
		}

		//=========================================================================
		// ステート : フェードイン.
		public class FadeInState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				ClassRoomController cus = this.state_machine.owner.controller_;

				// Only the member list target shows its three panels before the fade, so they are
				// visible as the screen fades in.
				switch( this.state_machine.owner.next_state_name_ ) {
					case "ClassMenberListState":
						cus.member_list.Hide( ClassRoomObjectBase.HideStates.Display );
						cus.detail.Hide( ClassRoomObjectBase.HideStates.Display );
						cus.sns.Hide( ClassRoomObjectBase.HideStates.Display );
						break;
				}

				GameSystem.fade_controller.FadeIn( 0, 0, 0.3f );
			}

			//---------------------------------------------------------
			// 更新.
			public override void OnProc() {
				// Runs each frame until the fade finishes, then routes on next_state_name_. With
				// no matching name it keeps waiting here.
				if ( GameSystem.fade_controller.IsFade() == false ) {
					ClassRoomController cus = this.state_machine.owner.controller_;

					switch( this.state_machine.owner.next_state_name_ ) {
						case "ClassMenberListState":
							GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.ClassRoom );
							// True means ClassMemberListConnectState has already fetched the data
							// on this path, so the list is shown directly. Otherwise the data is
							// fetched first.
							if( this.state_machine.owner.is_class_room_connect_ ) {
								this.state_machine.owner.SetState< ClassMenberListState> ();
							}
							else {
								this.state_machine.owner.SetState< ClassMemberListConnectState > ();
							}
							break;
						case "ClassMenberState":
							// The fade states call ChangeBgTexture(false) before ClassMenberState
							// and ChangeBgTexture(true) before the list and the ranking.
							cus.ChangeBgTexture( false );
							this.state_machine.owner.SetState< ClassMenberState> ();
							break;
						case "PrivateRankingState":
							GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.SoloRanking );
							this.state_machine.owner.SetState< PrivateRankingConnectionState> ();
							break;
					}
				}
			}
			
			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}
		}

		//=========================================================================
		// ステート : フェードアウト.
		public class FadeOutState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				GameSystem.fade_controller.FadeOut( 100, 1, 0.3f );
			}

			//---------------------------------------------------------
			// 更新.
			public override void OnProc() {
				// After the fade, the list target refetches the class data, the private ranking
				// target passes on to FadeInState, and the member target hides the list panels
				// before ClassMenberState.
				if ( GameSystem.fade_controller.IsFade() == false ) {
					switch( this.state_machine.owner.next_state_name_ ) {
						case "ClassMenberListState":
							GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.ClassRoom );
							this.state_machine.owner.controller_.ChangeBgTexture( true );
							this.state_machine.owner.SetState< ClassMemberListConnectState> ();
							break;
						case "PrivateRankingState":
							GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.SessionEvent );
							this.state_machine.owner.controller_.ChangeBgTexture( true );
							this.state_machine.owner.SetState< FadeInState>();
							break;
						case "ClassMenberState":
							this.state_machine.owner.controller_.member_list.Hide( ClassRoomObjectBase.HideStates.Hide );
							this.state_machine.owner.controller_.detail.Hide( ClassRoomObjectBase.HideStates.Hide );
							this.state_machine.owner.controller_.sns.Hide( ClassRoomObjectBase.HideStates.Hide );

							GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.ClassmateRoom );
							this.state_machine.owner.controller_.ChangeBgTexture( false );
							this.state_machine.owner.SetState< ClassMenberState> ();
							break;
					}
				}
			}
			
			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}
		}

		//=========================================================================
		// ステート : 終了.
		public class Finalize : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// Clears the header back button when this state is entered.
				GameSystem.header.ResetBackButton();
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}
		}

		//=========================================================================
		// ステート : 起動.
		public class Initialize : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// Fades on, records its name, starts the BGM looping, pushes a button layer, sets
				// the header and launcher, then starts the load coroutine.
				GameSystem.fade_controller.FadeOn( 500, 1 );

				this.state_machine.owner.current_state = this.GetType().Name;

				CRI.AtomAudioPlayer.PlayBGM( "BGM_MYROOM", true );
				GameSystem.button_controller.NextLayer();

				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.ClassRoom );
				GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.ClassRoom );

				this.state_machine.StartCoroutine( this.LoadBinde() );
			}

			//---------
			// 読み込み : バインドデータ.
			private IEnumerator LoadBinde() {
				ClassRoomController l_controller = this.state_machine.owner.controller_;

				// The four loads run one after another, each waiting for the coroutine before it.
				yield return this.state_machine.StartCoroutine( l_controller.LoadBgTexture() );
				yield return this.state_machine.StartCoroutine( l_controller.detail.ScheduleWindowTextureLoad() );
				yield return this.state_machine.StartCoroutine( l_controller.log.LoadParchmentTexture() );
				yield return this.state_machine.StartCoroutine( l_controller.member_list.character_icon_bind_load.SetCRI( null ) );

				// With the list as target, the FadeInState reached after the tweet fetch enters
				// ClassMenberListState.
				this.state_machine.owner.next_state_name_ = "ClassMenberListState";
				this.state_machine.owner.SetState< ClassMemberListConnectState >();
			}

			//---------------------------------------------------------
			// 更新.
			public override void OnProc() {
			}
	
			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}
		}

		//=========================================================================
		// ステート : ロード処理用.
		public class LoadState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// Forwards straight to ClassMemberListConnectState and leaves next_state_name_
				// unchanged.
				this.state_machine.owner.SetState< ClassMemberListConnectState >();
			}
	
			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}
		}

		//=========================================================================
		// ステート : プライベートランキング通信中.
		public class PrivateRankingConnectionState : FSM.StateMachine< ClassRoomState >.StateModule {
			/// <summary>
			/// Cached on enter and cleared on exit. RequestSuccess reads it, so the response is
			/// expected to arrive while this state is still active.
			/// </summary>
			ClassRoomRanking class_room_ranking_	= null;
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// The posted window comes from the begin_rank and request_rank_count set by
				// whichever handler entered this state.
				GameSystem.scene_manager.ActiveLoadingIcon( true );
				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.SoloRanking );

				this.class_room_ranking_							= this.state_machine.owner.controller_.ranking;

				API.ClassPrivateRankingAPI			 api			= new API.ClassPrivateRankingAPI( this.state_machine );
				API.ClassPrivateRankingAPI.PostParam postParam		= new API.ClassPrivateRankingAPI.PostParam();

				postParam.beginRanking								= this.class_room_ranking_.begin_rank;
				postParam.rankingCount								= this.class_room_ranking_.request_rank_count;
				api.SetPostParam( postParam );
				this.state_machine.StartCoroutine( this.Request< API.ClassPrivateRankingAPI.PostParam, API.ClassPrivateRankingData >( api ) );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
				this.class_room_ranking_ = null;
			}

			//---------------------------------------------------------
			// リクエスト成功.
			protected override void RequestSuccess( BaseAPIResponse in_response ) {
				base.RequestSuccess( in_response );

				GameSystem.scene_manager.ActiveLoadingIcon( false );

				ClassRoomController cus				= this.state_machine.owner.controller_;

				API.ClassPrivateRankingData rd		= (API.ClassPrivateRankingData)in_response;

				// The old list is cleared before the new one is built. ConversionRankingData also
				// receives controller_.user_id with the response.
				this.class_room_ranking_.ClearRankingList();

				this.class_room_ranking_.CreateRankingList( this.class_room_ranking_.ConversionRankingData( cus.user_id, rd ));

				this.state_machine.SetState< PrivateRankingState>();
			}

			//---------------------------------------------------------
			// リクエスト失敗.
			protected override void RequestFailure( BaseAPIResponse in_response ) {
				base.RequestFailure( in_response );

					GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.fade_controller.FadeOn( 0, 0.5f );

				API.ErrorCodeList.ErrorCodePopup( in_response.code, 100, null, CloseErrorPopup, 100 );
			}

			//---------
			// エラーポップアップ閉じる.
			private void CloseErrorPopup( int in_code ) {
				GameSystem.fade_controller.FadeOff();

				// -1 retries. Any other code shows PrivateRankingState with the list it already
				// held, because ClearRankingList runs only on success.
				if( in_code == -1 ) {
					this.state_machine.SetState< PrivateRankingConnectionState >();
				}
				else {
					this.state_machine.SetState< PrivateRankingState >();
				}
			}
		}

		//=========================================================================
		// ステート : プライベートランキング中.
		public class PrivateRankingState : FSM.StateMachine< ClassRoomState >.StateModule {
			ClassRoomRanking	ranking_ = null;
			/// <summary>
			/// The count every button here uses when it resets or re-requests the window.
			/// </summary>
			int request_rank_count_ = 30;

			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// Rebinds the shared my and first buttons to private ranking handlers, since
				// ClassRankingState binds the same buttons to its class ranking handlers.
				this.ranking_ = this.state_machine.owner.controller_.ranking;

				this.ranking_.my_button.SetDelegate( this.PushMyRanking );
				this.ranking_.firest_button.SetDelegate( this.PushPrivateFirestRanking );
				this.ranking_.SetListType( ClassRoomRanking.ListType.PrivateRanking );
				this.ranking_.Hide( ClassRoomObjectBase.HideStates.Display );

				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.SoloRanking );
				
				GameSystem.header.SetBackButton( BackButton, (int)Academy.Header.Header.BackButtonFlag.DISPLAY );
				GameSystem.header.BackButtonAnimation( (int)Header.Header.BackButtonAnimationFlag.DISPLAY );
				GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.PrivateRanking );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}

			//---------------------------------------------------------
			// デリゲートクリア.
			private void ClearDelegate() {
			}

			//---------------------------------------------------------
			// 自分のランキングボタン.
			private void PushMyRanking( int in_flag ) {
				ClassRoomRanking ranking_					= this.state_machine.owner.controller_.ranking;

				// The rank comes from character_detail_data, the private rank of whichever
				// character was last loaded there; 4 gives begin_rank 2.
				int myRank = this.state_machine.owner.controller_.character_detail_controller.character_detail_data.privateRank;
				ranking_.begin_rank			= myRank - 2;
				ranking_.request_rank_count	= this.request_rank_count_;

				this.state_machine.owner.SetState< PrivateRankingConnectionState>();
			}

			//---------------------------------------------------------
			// ソロファーストランキングボタン.
			private void PushPrivateFirestRanking( int in_flag ) {
				ClassRoomRanking ranking_	= this.state_machine.owner.controller_.ranking;
				ranking_.Close();

				// The class ranking's first button sends -1, but this one starts from begin_rank
				// 1.
				ranking_.begin_rank			= 1;
				ranking_.request_rank_count	= this.request_rank_count_;
				this.state_machine.owner.SetState< PrivateRankingConnectionState>();
			}

			//---------------------------------------------------------
			// 戻るボタン.
			private void BackButton( int flag ) {
				ClassRoomRanking ranking_					= this.state_machine.owner.controller_.ranking;
				ranking_.Close();

				ranking_.begin_rank							= 1;
				ranking_.request_rank_count					= this.request_rank_count_;
				ranking_.Hide( ClassRoomObjectBase.HideStates.Hide );

				// is_friend_info_state, set by ClassMenberState's solo ranking button, fades back
				// to that member view; otherwise the machine goes to ClassDetailState. The flag is
				// cleared after either transition call.
				if( ranking_.is_friend_info_state ) {
					this.state_machine.owner.next_state_name_ = "ClassMenberState";
					this.state_machine.owner.SetState< FadeOutState > ();
				}
				else {
					this.state_machine.owner.SetState< ClassDetailState>();
				}

				ranking_.is_friend_info_state = false;
			}
		}

		//=========================================================================
		// ステート : クラスランキング報酬.
		public class RankingRewardState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// Pushes a button layer and raises a black back. PushOkButton's closing callback
				// undoes both.
				GameSystem.button_controller.NextLayer();
				GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack, 0, 500 );

				RankingRule l_ranking_rule = this.state_machine.owner.controller_.ranking_rule;
				l_ranking_rule.Hide( ClassRoomObjectBase.HideStates.Display );

				// The OK button is bound and its layer reset only after the message window reports
				// that it is open.
				l_ranking_rule.StartMessageWindow( "Events_reward_title", GameTextBank.GameTextList.GetTable( "ClassRoom", "CLASS_ROOM_RANKING_REWERD" ).text, () => {
					l_ranking_rule.ok_button.SetDelegate( PushOkButton );
					l_ranking_rule.ok_button.ResetLayer();
				} );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
				
			}


			private void PushOkButton( int in_flag ) {
				
				RankingRule l_ranking_rule = this.state_machine.owner.controller_.ranking_rule;

				// The layer pop, back removal and hide wait for the window to close, and
				// ClassDetailState is entered after them.
				l_ranking_rule.EndMessageWindow( () => {
					
					GameSystem.button_controller.BackLayer();
					GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
					l_ranking_rule.Hide( ClassRoomObjectBase.HideStates.Hide );

					this.state_machine.SetState< ClassDetailState > ();

				} );
			}
		}

		//=========================================================================
		// ステート : ランキングルール表示.
		public class RankingRuleState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// The layer pushed here is popped on both branches: in the web view's close
				// callback, or right after the external URL opens.
				GameSystem.button_controller.NextLayer();

				URL l_url = URLList.GetUrl("BigArcanaRule");
				string url = l_url.GetURL();

				// Rules marked for the web view open inside the app and return to the class detail
				// on close. Any other type opens the external browser and returns to the class
				// detail at once.
				if( (int)l_url.GetViewType() == ( int )URL.ViewType.Webview ) {
					// The final true makes the web view's move button active.
					this.state_machine.owner.CreateWebview( url, () => {
						this.state_machine.owner.DeleteWebview();
						GameSystem.button_controller.BackLayer();
						this.state_machine.SetState< ClassDetailState>();
					}, true);
				}
				else {
					Application.OpenURL( url );
					GameSystem.button_controller.BackLayer();
					this.state_machine.SetState< ClassDetailState>();
				}
				
			}
			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {

			}
		}

		//=========================================================================
		// ステート : クラススケジュール情報.
		public class ScheduleState : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				// Same pattern as RankingRewardState, but it plays ranking_rule's move_animation
				// with index 1 to open and 0 to close instead of a message window.
				GameSystem.button_controller.NextLayer();
				GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack, 0, 500 );

				RankingRule l_ranking_rule = this.state_machine.owner.controller_.ranking_rule;
				l_ranking_rule.Hide( ClassRoomObjectBase.HideStates.Display );

				l_ranking_rule.move_animation.StartAnimation( 1, () => {
					l_ranking_rule.ok_button.SetDelegate( PushOkButton );
					l_ranking_rule.ok_button.ResetLayer();
				} );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {

			}

			private void PushOkButton( int in_flag ) {
				
				RankingRule l_ranking_rule = this.state_machine.owner.controller_.ranking_rule;

				l_ranking_rule.move_animation.StartAnimation( 0, () => {
					GameSystem.button_controller.BackLayer();
					GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
					l_ranking_rule.Hide( ClassRoomObjectBase.HideStates.Hide );
					this.state_machine.SetState< ClassDetailState > ();
				} );
			}
		}

		//=========================================================================
		// ステート : つぶやき情報取得.
		public class TweetsDataConnection : FSM.StateMachine< ClassRoomState >.StateModule {
			//---------------------------------------------------------
			// 開始.
			public override void OnEnter() {
				GameSystem.button_controller.NextLayer();
				
				ClassRoomController cus = this.state_machine.owner.controller_;

				API.ClassTweetAPI.PostParam	postParam = new API.ClassTweetAPI.PostParam();
				// classId is read from member_list's class data, which ClassMemberListConnectState
				// set just before entering here.
				postParam.classId							= cus.member_list.class_room_information_data.classId;
				
				API.ClassTweetAPI api						= new API.ClassTweetAPI( this.state_machine );
				api.SetPostParam( postParam );
				this.state_machine.StartCoroutine( this.Request< API.ClassTweetAPI.PostParam, API.ClassTweetData >( api ) );
			}

			//---------------------------------------------------------
			// 終了.
			public override void OnExit() {
			}

			//---------------------------------------------------------
			// リクエスト成功.
			protected override void RequestSuccess( BaseAPIResponse in_response ) {
				base.RequestSuccess( in_response );

				GameSystem.button_controller.BackLayer();

				API.ClassTweetData ctd				= (API.ClassTweetData)in_response;
				ClassSNS sns_						= this.state_machine.owner.controller_.sns;
				// The tweets go to the SNS panel. FadeInState then follows next_state_name_, which
				// ClassMemberListConnectState set to the list.
				sns_.SetTweetData( ctd );
				this.state_machine.SetState< FadeInState>();
			}

			//---------------------------------------------------------
			// リクエスト失敗.
			protected override void RequestFailure( BaseAPIResponse in_response ) {
				base.RequestFailure( in_response );
				
				// Pops the layer from OnEnter and pushes a fresh one for the popup. The -1 branch
				// pops it again before re-entering, and re-entry pushes its own layer.
				GameSystem.button_controller.BackLayer();
				GameSystem.button_controller.NextLayer();
				
				API.ErrorCodeList.ErrorCodePopup( in_response.code, 550, null,
					( int in_code ) => {
						// Switches on the popup's in_code: -1 retries the tweet fetch and
						// any other code leaves the class room for scene 4.
						switch( in_code ) {
							case -1:
								GameSystem.button_controller.BackLayer();
								this.state_machine.SetState<ClassRoomState.TweetsDataConnection>();
								break;
							default:
								GameSystem.scene_manager.NextScene( (int)Academy.Common.SceneName.MyRoom );
								break;
						}
					}, 100 );
			}
		}

	}
}
