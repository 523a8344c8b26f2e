/*
 * Drives the personal record screen as a state machine. InitializeState loads ranking items and
 * fades in. IdleState waits for the daily print check before it enables the record view and the
 * reward and ranking buttons. The ranking branch fetches the player's own record, then a page of
 * ranking rows, before RankingState shows the list. Pressing a row in RecodeRankingList moves
 * through ProfileStartFadeOut and ProfileIdleState, and closing the profile returns through
 * DetailEndFadeInState to RankingState. Every state reaches the UI through the controller_ set in
 * onAwake, and onUpdate forwards each frame to the current state's OnProc, which the fade states
 * poll.
 */
using System.Collections;
using API;
using UnityEngine;
using Academy.UI;

namespace Academy.MyRecord
{
	/// <summary>
	/// The machine is its own owner through SetOwner(this) in onAwake, so states reach controller_,
	/// next_state and the webview helpers through state_machine.owner.
	/// </summary>
	public class MyRecordState : FSM.StateMachine<MyRecordState>
	{
		#region nested

		#region base_state

		//! 初期化
		public class InitializeState : StateModule
		{
			/// <summary>
			/// Sets the BGM, header and launcher, then hides the scroll arrow and view. Nothing
			/// shows until LoadRankingItem's callback turns off the loading icon and moves to
			/// FadeInState.
			/// </summary>
			public override void OnEnter()
			{
				CRI.AtomAudioPlayer.PlayBGM( "BGM_MYROOM", true );
				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.MyRecord );
				GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.MyRecord );

				MyRecordController controller = state_machine.owner.controller_;

				controller.Initialize();

				MyRecordManager manager = controller.myrecord_manager_;

				manager.ActiveScrollArrow( false );
				manager.AcriveScrollView( false );

				state_machine.StartCoroutine( manager.LoadRankingItem( () => 
				{
					GameSystem.scene_manager.ActiveLoadingIcon( false );
					state_machine.SetState<FadeInState>();
				}));
			}

			public override void OnExit()
			{
			}
		}

		//! フェードイン
		public class FadeInState : StateModule
		{
			public override void OnEnter()
			{
				GameSystem.fade_controller.FadeIn( 0, 0.0f, 0.3f, default(Color), false );
				GameSystem.fade_controller.BackOn( FadeController.BackType.kNonePanel, -1, -3, 0.7f );
			}

			/// <summary>
			/// Polled every frame from onUpdate. The switch to IdleState waits until the fade
			/// controller reports the fade has finished, so idle setup never starts mid fade.
			/// </summary>
			public override void OnProc()
			{
				if( !GameSystem.fade_controller.IsFade() )
				{
					state_machine.owner.SetState<IdleState>();
				}
			}

			public override void OnExit()
			{
			}
		}

		//! アイドル状態
		public class IdleState : StateModule
		{
			//! 印刷を行った際に記録するTrigger
			private const int daily_print_is_my_record_ = 10;

			public override void OnEnter()
			{
				// The title is set again because IdleState is re-entered after StartRankingList
				// has switched the header to the deadline ranking title.
				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.MyRecord );
				state_machine.StartCoroutine( CheckMyRecordPrint() );
			}

			/// <summary>
			/// 日替わり印刷できるかチェック
			/// </summary>
			private IEnumerator CheckMyRecordPrint()
			{
				// The back button, record view and reward button are set up only after
				// PrintClearApi has finished and the daily print scene reports is_end, so none of
				// them is wired while that flow is running.
				yield return state_machine.StartCoroutine(GameSystem.daily_print.PrintClearApi(daily_print_is_my_record_));
				GameSystem.daily_print.InScene(null);
				while(!GameSystem.daily_print.is_end)
				{
					// Yields one frame per check until the daily print flow sets is_end.
					yield return null;
				}

				MyRecordController controller = state_machine.owner.controller_;
				GameSystem.header.SetBackButton( PushBackButton );
				GameSystem.header.BackButtonAnimation(0);
				controller.myrecord_manager_.gameObject.SetActive( true );
				controller.myrecord_manager_.page_num_list.gameObject.SetActive( true );

				MyRecordManager manager = controller.myrecord_manager_;

				// 表彰ボタンの処理
				manager.ActiveScrollArrow( true );
				manager.AcriveScrollView( true );

				MyRecordRank rank = state_machine.owner.controller_.myrecord_manager_.my_record_rank;
				// The ranking button now leads to StartRankingList. RankingState hides this button
				// and PushRankingListBackButton shows it again.
				rank.ranking_button.SetDelegate( StartRankingList );

				// The reward delegate is bound only in the completion callback of animation 0.
				// OnExit unbinds it and plays animation 1, which mirrors this entry.
				controller.reward_button_move.StartAnimation( 0, () =>	
				{
					controller.reward_button.SetDelegate( ( int in_flag) => { state_machine.SetState<RewardWebViewState>(); });
					controller.reward_button.ResetLayer();
				});
			}

			public override void OnExit()
			{
				MyRecordController controller = state_machine.owner.controller_;

				controller.reward_button.OutLayer();
				// Unbinding here means the reward button cannot start RewardWebViewState while
				// another state is current.
				controller.reward_button.SetDelegate( null );
				controller.reward_button_move.StartAnimation( 1, null );
			}

			/// <summary>
			/// LogoButtonを押したとき
			/// </summary>
			/// <param name="flag"></param>
			private void PushBackButton( int flag )
			{
				// Plays back-button animation 1 and leaves the scene for MyRoom; no state change
				// is made here.
				GameSystem.header.BackButtonAnimation(1);
				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.MyRoom);
			}

			/// <summary>
			/// 時間境界ランキングを開く
			/// </summary>
			public void StartRankingList( int in_flag )
			{
				// Switches the launcher and header to the deadline ranking, recenters the record
				// page and hides its scroll UI before ranking_obj is shown. Its rows are filled
				// later by RankingConnectionState.
				GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.PeriodProphecyRecord );
				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.DeadlineRanking );
				MyRecordManager manager = state_machine.owner.controller_.myrecord_manager_;
				manager.MyRecodePageCenterOn();
				manager.ActiveScrollArrow( false );
				manager.AcriveScrollView( false );
				manager.ranking_obj.gameObject.SetActive( true );

				state_machine.SetState<MyRecodeConnectionState>();
			}
		}

		#endregion

		#region ranking

		//! マイレコード取得時の通信State
		public class MyRecodeConnectionState : StateModule
		{
			public override void OnEnter()
			{ 
				// This NextLayer is paired with the BackLayer in RequestSuccess or RequestFailure,
				// and the loading icon stays on for the same span.
				GameSystem.button_controller.NextLayer();
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				GetPrivateProphecyRankingAPI api = new GetPrivateProphecyRankingAPI(state_machine);
				state_machine.StartCoroutine(Request<BaseAPIRequest, MyRecodeData>(api));
			}

			public override void OnExit()
			{
				// Stops a request that is still running if the state is left before a response
				// arrives.
				RequestStop();
			}

			protected override void RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);
				GameSystem.button_controller.BackLayer();
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				MyRecordController controller = state_machine.owner.controller_;
				controller.myrecord_manager_.ranking_obj.my_recode_data = in_response as MyRecodeData;
				RecodeRanking ranking = controller.myrecord_manager_.ranking_obj;
				// 表示させるため、調整
				ranking.begin_rank = controller.myrecord_manager_.ranking_obj.my_recode_data.id;
				if( ranking.begin_rank - 2 < 0 )
				{
					ranking.begin_rank = 0;
				}
				else
				{
					ranking.begin_rank = ranking.begin_rank - 2;
				}
				state_machine.SetState<RankingConnectionState>();
			}

			protected override void RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);
				// BackLayer pops the layer from OnEnter, then NextLayer opens one for the error
				// popup. The popup callback pops that layer before it retries this state.
				GameSystem.button_controller.BackLayer();
				GameSystem.button_controller.NextLayer();
				GameSystem.scene_manager.ActiveLoadingIcon(false);

				GameSystem.fade_controller.FadeOn( 0, 0.5f, default(Color) );

				ErrorCodeList.ErrorCodePopup(
					in_response.code, 
					550, 
					null,
					( int in_flag ) =>
					{
						GameSystem.fade_controller.FadeOff();
						GameSystem.button_controller.BackLayer();
						state_machine.SetState<MyRecodeConnectionState>();
					});
			}
		}

		//! ランキングリスト取得時の通信State
		public class RankingConnectionState : StateModule
		{
			public override void OnEnter()
			{ 
				GameSystem.button_controller.NextLayer();
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				// begin_rank comes from MyRecodeConnectionState. rank_count keeps the last value
				// set on ranking_obj: 50 from InitList, or 30 or 20 after the top or own-rank
				// buttons.
				RecodeRanking manager = state_machine.owner.controller_.myrecord_manager_.ranking_obj;
				GetRecordRankingAPI.PostParam postParam = new GetRecordRankingAPI.PostParam();
				postParam.beginRank = manager.begin_rank;
				postParam.rankingCount = manager.rank_count;
				GetRecordRankingAPI api = new GetRecordRankingAPI(state_machine);
				api.SetPostParam( postParam );
				state_machine.StartCoroutine(Request<GetRecordRankingAPI.PostParam, RecodeRankingData>(api));
			}

			public override void OnExit()
			{
				RequestStop();
			}

			protected override void RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);
				GameSystem.button_controller.BackLayer();
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				MyRecordController controller = state_machine.owner.controller_;

				RecodeRanking ranking = controller.myrecord_manager_.ranking_obj;
				RecodeRankingData data = in_response as RecodeRankingData;
				ranking.SetSummaryTime( data.summaryTime );
				// The old rows are closed before the new page is built, and is_load is cleared so
				// RecodeRanking.Update can start paging.
				ranking.CloseRecodeList();
				ranking.CreateRecodeList( data.ranks );
				ranking.is_load = false;

				state_machine.SetState<RankingState>();
			}

			protected override void RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);
				GameSystem.button_controller.BackLayer();
				GameSystem.button_controller.NextLayer();
				GameSystem.scene_manager.ActiveLoadingIcon(false);

				GameSystem.fade_controller.FadeOn( 0, 0.5f, default(Color) );

				ErrorCodeList.ErrorCodePopup(
					in_response.code, 
					550, 
					null,
					( int in_code ) =>
					{
						GameSystem.fade_controller.FadeOff();
						GameSystem.button_controller.BackLayer();
						// A popup result of -1 retries the ranking request; any other result goes
						// back to IdleState.
						switch( in_code )
						{
						case -1:
							state_machine.SetState<RankingConnectionState>();
							break;
						default:
							state_machine.SetState<IdleState>();
							break;
						}
					});
			}
		}

		//! ランキングリスト通常状態
		public class RankingState : StateModule
		{
			public override void OnEnter()
			{
				MyRecordManager recode_manager = state_machine.owner.controller_.myrecord_manager_;
				GameSystem.header.SetBackButton( PushRankingListBackButton );
				GameSystem.header.BackButtonAnimation(0);
				// This state is entered from RankingConnectionState and again from
				// DetailEndFadeInState after a profile closes, so the record page is recentered
				// and its scroll UI and ranking button are hidden each time.
				recode_manager.MyRecodePageCenterOn();
				recode_manager.ActiveScrollArrow( false );
				recode_manager.AcriveScrollView( false );
				recode_manager.ranking_obj.gameObject.SetActive( true );
				recode_manager.my_record_rank.ranking_button.gameObject.SetActive( false );
			}

			public override void OnExit()
			{
				// Clears the back button so PushRankingListBackButton is not called from other
				// states.
				GameSystem.header.SetBackButton( null );
			}

			/// <summary>
			/// マイレコードに戻るボタンを押したとき
			/// </summary>
			/// <param name="in_flag"></param>
			public void PushRankingListBackButton( int in_flag )
			{
				// Undoes RankingState's setup. It shows the ranking button again, empties and
				// hides the ranking list, and returns to IdleState, which re-enables the record
				// view's scroll arrow and view.
				MyRecordManager recode_manager = state_machine.owner.controller_.myrecord_manager_;
				recode_manager.ActiveScrollArrow( true );
				recode_manager.AcriveScrollView( false );
				recode_manager.ActiveScrollArrow( false );
				RecodeRanking ranking = state_machine.owner.controller_.myrecord_manager_.ranking_obj;
				ranking.recode_manager.my_record_rank.ranking_button.gameObject.SetActive( true );
				ranking.CloseRecodeList();
				ranking.gameObject.SetActive( false );

				state_machine.SetState<IdleState>();
			}
		}

		#endregion

		#region webview

		//! 表彰ボタンのアニメーション後のステート
		public class RewardWebViewState : StateModule
		{
			public override void OnEnter()
			{
				// One layer is opened for the reward page and popped before each return to
				// IdleState.
				GameSystem.button_controller.NextLayer();

				URL url_info = URLList.GetUrl("PeriodOrderReward");

				string target_url = url_info.GetURL();

				URL.ViewType type = url_info.GetViewType();

				// The URL entry decides whether the page opens in the in-app webview or through
				// Application.OpenURL. The webview path returns to IdleState from its close
				// callback, while the external path returns at once.
				if ( type == URL.ViewType.Webview )
				{
					state_machine.owner.CreateWebview( target_url, ()=>
					{
						state_machine.owner.DeleteWebview();
						GameSystem.button_controller.BackLayer();
						state_machine.SetState<IdleState>();
					}, true );	
				}
				else
				{
					Application.OpenURL( target_url );
					GameSystem.button_controller.BackLayer();
					state_machine.SetState<IdleState>();
				}
			}

			public override void OnExit()
			{
			}
		}

		#endregion

		#region prophecy_profile

		//! クラスメイトのプロフィールに入った時のフェードアウト状態
		public class ProfileStartFadeOut : StateModule
		{
			public override void OnEnter()
			{
				// Fades out before the profile opens; OnProc moves to ProfileIdleState once the
				// fade ends.
				GameSystem.fade_controller.FadeOut( 100, 1.0f, 0.3f, default(Color) );
			}

			public override void OnProc()
			{
				if( !GameSystem.fade_controller.IsFade() )
				{
					state_machine.owner.SetState<ProfileIdleState>();
				}
			}

			public override void OnExit()
			{
			}
		}

		//! プロフィールの通知開始前からプロフィールを閉じた時のフェードインのState
		public class DetailEndFadeInState : StateModule
		{
			public override void OnEnter()
			{
				// Same fade-in as FadeInState, but it ends in RankingState because it follows a
				// closed profile.
				GameSystem.fade_controller.FadeIn( 0, 0.0f, 0.3f, default(Color), false );
				GameSystem.fade_controller.BackOn( FadeController.BackType.kNonePanel, -1, -3, 0.7f );
			}

			public override void OnProc()
			{
				if( !GameSystem.fade_controller.IsFade() )
				{
					state_machine.owner.SetState<RankingState>();
				}
			}

			public override void OnExit()
			{
			}
		}

		//! プロフィールの通知開始前からプロフィールを閉じたときの状態
		public class ProfileIdleState : StateModule
		{
			public override void OnEnter()
			{
				MyRecordController controller = state_machine.owner.controller_;
				CharacterDetail.CharacterDetailController detail_controller = controller.character_detail_controller;
				// Opens the profile of the user_id that RecodeRankingList stored when a row was
				// pressed. PushBackButton is given for both closing callbacks, so either way the
				// record UI is restored and the machine returns through DetailEndFadeInState.
				detail_controller.StartCharacterDetail( controller.myrecord_manager_.ranking_obj.user_id, false, false, GameSystem.user.user_info.bigArcanaFound, StartCharacterDetail, PushBackButton, PushBackButton );
			}

			public override void OnExit()
			{
				GameSystem.header.ResetBackButton();
			}

			/// <summary>
			/// プロフィールが開始したとき
			/// </summary>
			private void StartCharacterDetail()
			{
				// Runs once the profile has started. It hides the record page, page list and
				// ranking list and switches the background; PushBackButton restores all of them.
				MyRecordController controller = state_machine.owner.controller_;
				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.ClassmateRoom );
				controller.myrecord_manager_.gameObject.SetActive( false );
				controller.myrecord_manager_.page_num_list.gameObject.SetActive( false );
				controller.myrecord_manager_.ranking_obj.gameObject.SetActive(false);
				controller.ChangeBg( false );
			}

			/// <summary>
			/// プロフィールを閉じたとき
			/// </summary>
			private void PushBackButton(ClassMateData in_detail_data)
			{
				MyRecordController controller = state_machine.owner.controller_;
				GameSystem.header.PageTitleIdSet( Header.Header.PageTitle.MyRecord );
				controller.myrecord_manager_.gameObject.SetActive( true );
				controller.myrecord_manager_.page_num_list.gameObject.SetActive( true );
				controller.myrecord_manager_.ranking_obj.gameObject.SetActive(true);
				controller.ChangeBg( true );
				state_machine.owner.SetState<DetailEndFadeInState>();
			}
		}



		#endregion
		#endregion

		#region property

		//! 次のState用
		public string next_state { get; set; }

		#endregion

		//! カレントのState名
		private string current_state_ = string.Empty;
		//! メインコントローラー
		private MyRecordController controller_ = null;

		//! WebViewコントローラー
		private WebViewController web_view_ctr_ = null;

		/// <summary>
		/// ゲームシーンコントローラーの初期化
		/// </summary>
		protected override void onAwake()
		{
			// 所有者を設定
			SetOwner(this);
			// ゲームシーンコントローラーの取得
			controller_ = (MyRecordController)GameSystem.scene_controller;
		}
		
		/// <summary>
		/// ゲームシーンコントローラーの開始
		/// </summary>
		protected override void onStart()
		{
			// ステートマシーンのセット
			SetState<InitializeState>();
		}
		
		/// <summary>
		/// ゲームシーンコントローラーの更新
		/// </summary>
		protected override void onUpdate()
		{
			// ステートマシーンの処理
			if (mainState != null)
			{
				// States that poll, such as the fade states, advance only through this per-frame
				// call.
				mainState.OnProc();
			}
		}

		/// <summary>
		/// 廃棄時の処理
		/// </summary>
		protected override void onRelease()
		{
			// The base release runs first, then the scene controller's Final.
			base.onRelease();
			controller_.Final();
		}

		/// <summary>
		/// ウェブビュー作成
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="in_end">終了っした時の処理</param>
		/// <param name="in_active">アクティブ化するかしないか</param>
		private void CreateWebview( string url, WebViewController.PushCallback in_end, bool in_active = false )
		{
			Debug.Log("URL:" + url );
            // GameSystem creates the webview, and only one controller is kept in web_view_ctr_.
            // in_end becomes the close callback, which RewardWebViewState uses to call
            // DeleteWebview and return to IdleState.
            web_view_ctr_ = GameSystem.CreateWebView();
            web_view_ctr_.Init(true);
            web_view_ctr_.LoadURL(url);
            web_view_ctr_.Draw(true);
			web_view_ctr_.MoveButtonActive( in_active );
			web_view_ctr_.close_call_back = in_end;
		}

		/// <summary>
		/// ウェブビュー削除
		/// </summary>
		private void DeleteWebview()
		{
			// Deletion goes through GameSystem, and the field is cleared so the deleted controller
			// is not reused.
			GameSystem.DeleteWebView();
            web_view_ctr_ = null;
		}
	}
}
