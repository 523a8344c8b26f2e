/*
 * Runs the prediction answer-check screen as a state machine whose modules, nested here, each
 * handle one step of loading, presentation or a server request. Control starts at
 * LoadResourceState, which first fetches a prediction list if none is cached. It then loads
 * resources and commentary text, plays the roulette and the hit or miss result, and shows player
 * results. A closing request decides between the prophecy list, the arcana battle scene or the
 * clan-transfer sequence. Two values are shared. AppGameData.temporary.prediction_answer_data
 * holds the answer data, and the controller's next_state is set to WAIT on entry and polled in
 * OnProc until something changes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.Skill;

namespace Academy.Answer
{
	/// <summary>
	/// Acts as both the machine and its own owner, so every nested module reaches the scene
	/// controller through state_machine.owner.answer. onUpdate drives the current module once per
	/// frame.
	/// </summary>
	public class AnswerState : FSM.StateMachine<AnswerState>
	{
		/// <summary>
		/// These are the values the modules write to and poll on answer.next_state. WAIT is stored
		/// on entry to most modules, TRUE and FALSE are written only by AnswerHitCheckState, and
		/// the OnProc methods move on when they see NEXT, FINISH or SKIP. FINISH is the value 0.
		/// </summary>
		public enum EventFlag
		{
			FINISH	= 0,
			TRUE,
			FALSE,

			WAIT,
			SKIP,
			NEXT
		};
		
		/// <summary>
		/// This is the scene controller cast from GameSystem.scene_controller in onStart. It is
		/// null before onStart, so no module may run earlier.
		/// </summary>
		private AnswerController answer;
		
		public AnswerState()
		{
		}
		
		protected override void onAwake()
		{
			// Making the machine its own owner is what makes state_machine.owner.answer resolve to
			// this instance's field.
			SetOwner(this);
		}

		protected override void onStart()
		{
			// This is a direct cast, so it throws an InvalidCastException if the active scene
			// controller is not an AnswerController.
			answer = (AnswerController)GameSystem.scene_controller;
			// The answer field has to be assigned before this call, because
			// LoadResourceState.OnEnter reads it at once.
			this.SetState<LoadResourceState>();
		}

		protected override void onUpdate()
		{
			// Only the current module's OnProc runs each frame, so every polling check on
			// next_state happens here.
			mainState.OnProc();	
		}


		#region 通信
		//================================================================================
		/**
		 * @brief 予知答え合わせ完了通信
		 */
		public class AnswerDoneConnectionState : StateModule
		{	
			/// <summary>
			/// It posts completion for the cached prediction id and then picks the scene exit. It
			/// is reached from AnswerResetState, or from MyRoomInfoConnectionState after a
			/// battle-start request.
			/// </summary>
			public override void OnEnter()
			{
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				
				API.AnswerDoneAPI.PostParam post = new API.AnswerDoneAPI.PostParam();
				// This dereferences prediction, so it needs the answer data to hold a prediction.
				// PredictionAnswerConnectionState only resumes loading when that holds.
				post.predictionId = AppGameData.temporary.prediction_answer_data.prediction.id;

				API.AnswerDoneAPI request = new API.AnswerDoneAPI(state_machine);
				request.SetPostParam(post);

				state_machine.StartCoroutine(Request<BaseAPIRequest, BaseAPIResponse>(request));
			}

			public override void OnExit()
			{
			}

			/// <summary>
			/// The checks run in a fixed priority order: the cancel flag, then a hit, then a clan
			/// transfer, then the fallback. For example, a hit with TransClanCheck also true goes
			/// to ArcanaBattleState, because the hit check comes first.
			/// </summary>
			protected override void RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				
				AnswerController answer_controller = state_machine.owner.answer;
				// A cancelled answer resets the temporary data and updates the waiting count, just
				// like a plain miss. It never reaches the battle or the transfer.
				if( answer_controller.GetAnswerCancelFlag() == true )
				{
					answer_controller.TemporaryResetData();
					state_machine.SetState<UpdateAnswerCountConnectionState>();
				}
				else if( answer_controller.AnswerHitCheck() == true )
				{
					// The battle resume point is saved before the battle is entered. Clan transfer
					// saves the same Start value too.
					ArcanaBattle.ArcanaBattleResume.BattleSave(ArcanaBattle.BattleResumeState.Start);
					state_machine.SetState<ArcanaBattleState>();
				}
				else if( answer_controller.TransClanCheck() == true )
				{
					ArcanaBattle.ArcanaBattleResume.BattleSave(ArcanaBattle.BattleResumeState.Start);
					state_machine.SetState<TransClanState>();
				}
				else
				{
					answer_controller.TemporaryResetData();
					state_machine.SetState<UpdateAnswerCountConnectionState>();
				}
			}

			/// <summary>
			/// Any error code retries this same request by re-entering the module, so the user
			/// cannot leave this state through the popup.
			/// </summary>
			protected override void RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				
				API.ErrorCodeList.ErrorCodePopup(
					in_response.code,
					550,
					null,
					( int in_code ) =>
					{
						state_machine.SetState<AnswerDoneConnectionState>();
					} 
				);
			}
		}


		//================================================================================
		/**
		 * @brief 予言情報接続
		 */
		public class PredictionAnswerConnectionState : StateModule
		{
			public override void OnEnter()
			{
				// This clears the block flag that UpdateAnswerCountConnectionState sets when the
				// user declines another answer. A fresh fetch therefore always starts unblocked.
				AppGameData.temporary.is_answer_matching_block_ = false;
				
				API.ProphecyAnswerAPI request = new API.ProphecyAnswerAPI(state_machine);
				state_machine.StartCoroutine(Request<BaseAPIRequest, API.PredictionAnswerList>(request));
			}

			public override void OnExit()
			{
			}

			protected override void RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);
				
				// The cached data is replaced by whatever arrives, so a later LoadResourceState
				// entry sees non-null data and does not fetch again.
				API.PredictionAnswerList prediction_answer_list = in_response as API.PredictionAnswerList;
				AppGameData.temporary.prediction_answer_data = prediction_answer_list;

				// With a pending prediction, the scene id is set to the prophecy list's and loading
				// starts in place. Without one, it leaves for the prophecy list.
				if( AppGameData.temporary.prediction_answer_data.prediction != null )
				{
					GameSystem.scene_manager.current_scene_id = (int)Academy.Common.SceneName.ProphecyList;
					state_machine.SetState<LoadResourceState>();
				}
				else
				{
					GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ProphecyList);
				}
			}

			protected override void RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);
				
				// After a failure, a popup code of -1 retries the fetch. Any other code gives up
				// and goes to the prophecy list scene.
				UI.ButtonTemplate.DelegateFlag delegate_flag = delegate( int in_code ){
					if( in_code == -1 )
					{
						state_machine.SetState<PredictionAnswerConnectionState>();
					}
					else
					{
						GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ProphecyList);
					}
					
				};
				
				API.ErrorCodeList.ErrorCodePopup(
					in_response.code,
					550,
					null,
					delegate_flag
				);
			}
		}
		
		
		//================================================================================
		/**
		 * @brief 占い文読み上げ通信
		 */
		public class PredictionJanTextConnectionState : StateModule
		{
			public override void OnEnter()
			{
				// It asks for the commentary text for the cached prediction id. The result is
				// stored on the controller before InitializeState runs.
				API.PredictionJanTextAPI.PostData post = new API.PredictionJanTextAPI.PostData();
				post.answerFlag = 2;
				post.predictionId = AppGameData.temporary.prediction_answer_data.prediction.id;
				API.PredictionJanTextAPI request = new API.PredictionJanTextAPI(state_machine);
				
				request.SetPostParam(post);
				state_machine.StartCoroutine(Request< API.PredictionJanTextAPI.PostData, API.JanText>(request));
			}

			public override void OnExit()
			{
			}
			protected override void RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);
				
				API.JanText jan_text = in_response as API.JanText;
				// jan_text_data must be set here before InitializeState calls Initialize, since
				// this is the only place in the file that assigns it.
				state_machine.owner.answer.jan_text_data = jan_text;

				// Retries on failure re-enter this module, so InitializeState is only reached
				// after a successful response.
				state_machine.SetState<InitializeState>();
			}

			protected override void RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);
				
				API.ErrorCodeList.ErrorCodePopup(
					in_response.code,
					550,
					null,
					( int in_code ) =>
					{
						state_machine.SetState<PredictionJanTextConnectionState>();
					} 
				);
			}
		}


		//================================================================================
		/**
		 * @brief 推薦勝利状態更新
		 */
		public class UpdateAnswerCountConnectionState : StateModule
		{
			public override void OnEnter()
			{
				// NextLayer is paired with a BackLayer call in both RequestSuccess and
				// RequestFailure. Any new exit path must also call BackLayer; a popup lowers its own
				// layer when it closes.
				GameSystem.button_controller.NextLayer();
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				
				API.UserInfoAPI request = new API.UserInfoAPI(state_machine);
				state_machine.StartCoroutine(Request< API.UserInfoAPI.PostParam,API.UserInfoDataList>(request));
			}

			public override void OnExit()
			{
			}

			protected override void RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				GameSystem.button_controller.BackLayer();

				// A positive answerWaitBadge means more answers are waiting. The user is asked
				// whether to go on. At zero, the screen leaves for the prophecy list without
				// asking.
				if( GameSystem.user.user_info.answerWaitBadge > 0 )
				{
					// The background is darkened for the popup and lifted again in the closing
					// callback, whichever choice was made.
					GameSystem.fade_controller.BackOn( UI.FadeController.BackType.kBlack,0,299,0.7f, 0);
					// The two button callbacks only record a popup code: the first records 0 and
					// the second records 1. The closing callback then acts on the flag it receives
					// and resets the code to 0.
					GameSystem.popup_manager.SetPopup(
						0,
						new Vector2( 600,350 ),
						true,
						true,
						GameTextBank.GameTextList.GetTable( "ProphecyList" , "PROPHECYLIST_TEXT_07" ).text,
						( int in_flag ) =>
						{
							GameSystem.popup_manager.SetCode( 0 );							
						},
						( int in_flag ) =>
						{
							GameSystem.popup_manager.SetCode( 1 );
						},
						null,
						false,
						(int)550,
						( int in_flag ) =>
						{
							GameSystem.fade_controller.BackOff( UI.FadeController.BackType.kBlack );
							switch( in_flag )
							{
							// Case 0 marks the scene as the prophecy list and fetches the next
							// prediction, which restarts loading within this screen.
							case 0:
								GameSystem.scene_manager.current_scene_id = (int)Academy.Common.SceneName.ProphecyList;
								state_machine.SetState<PredictionAnswerConnectionState>();
								break;
							// Case 1 sets the block flag before leaving, so the prophecy list
							// scene can see that answering was declined.
							case 1:
								AppGameData.temporary.is_answer_matching_block_ = true;
								GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ProphecyList);
								break;
							default:
								Debug.LogError( "in_flag : " + in_flag );
								break;
							}
							
							GameSystem.popup_manager.SetCode( 0 );	
							
						}
					);	
				}
				else
				{
					GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ProphecyList);
				}	
			}
			

			protected override void RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				GameSystem.button_controller.BackLayer();
				
				API.ErrorCodeList.ErrorCodePopup(
					in_response.code,
					550,
					null,
					( int in_code ) =>
					{
						// A popup code of -1 retries the count update. Any other code abandons it
						// and goes to the prophecy list.
						if( in_code == -1 )
						{
							state_machine.SetState<UpdateAnswerCountConnectionState>();
						}
						else
						{
							GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ProphecyList);
						}
					} 
				);
			}
			
		}


		//================================================================================
		/**
		 * @brief マイルーム情報再取得接続
		 */
		public class MyRoomInfoConnectionState : StateModule
		{
			public override void OnEnter()
			{
				// This refreshes user info after the battle-start request. It uses the same
				// NextLayer and BackLayer pairing as UpdateAnswerCountConnectionState, with
				// BackLayer on both result paths.
				GameSystem.button_controller.NextLayer();
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				
				API.UserInfoAPI request = new API.UserInfoAPI(state_machine);
				state_machine.StartCoroutine(Request< API.UserInfoAPI.PostParam, API.UserInfoDataList>(request));
			}

			public override void OnExit()
			{
			}

			protected override void RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				GameSystem.button_controller.BackLayer();
				// The refreshed user info is not inspected. Success simply continues to the
				// completion request.
				state_machine.SetState<AnswerDoneConnectionState>();
			}

			protected override void RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				GameSystem.button_controller.BackLayer();
				
				API.ErrorCodeList.ErrorCodePopup(
					in_response.code,
					550,
					null,
					( int in_code ) =>
					{
						// A code of -1 retries the refresh. Any other code skips it and still
						// posts completion, so a failed refresh does not block the answer from
						// being closed.
						if( in_code == -1 )
						{
							state_machine.SetState< MyRoomInfoConnectionState>();
						}
						else
						{
							state_machine.SetState<AnswerDoneConnectionState>();
						}
					} 
				);
			}
			
		}
		//================================================================================
		#endregion


		#region ステートモジュール
		//================================================================================
		/**
		 * @brief 初期化ステート
		 */
		public class InitializeState : StateModule
		{			
			public override void OnEnter()
			{
				// Initialize runs after the commentary text is stored. The answer effects load as
				// a coroutine, and its callback starts the production.
				AnswerController aAC = state_machine.owner.answer;
				aAC.Initialize();

				// SetState is called from the coroutine's completion callback, so ProductionState
				// begins on the frame the effect load finishes and not on entry.
				state_machine.StartCoroutine(
					aAC.answer_manager.LoadAnswerEffect(() => 
                    {
						state_machine.owner.SetState<ProductionState>();
					}
				));
			}

			public override void OnExit()
			{
			}

		}
		
		
		//================================================================================
		/**
		 * @brief リソース読み込み
		 */
		public class LoadResourceState : StateModule
		{
			public override void OnEnter()
			{
				// The background music is stopped here, and AnswerListViewState starts the answer
				// music again.
				CRI.AtomAudioPlayer.StopBGM();
				
				// WAIT is set first so that no stale flag from an earlier pass can trigger a
				// polling module before the flow reaches it.
				state_machine.owner.answer.next_state = EventFlag.WAIT;
				
				AnswerController aAC = state_machine.owner.answer;
				
				//予知情報が作成されて無い場合はリストより取得しに行く
				if( AppGameData.temporary.prediction_answer_data != null )
				{
					// The answer data is copied into the controller before the resources load.
					aAC.MyRoomAnswerDataSet();
					state_machine.StartCoroutine(this.ResourceCoroutine());
				}
				else
				{
					state_machine.SetState<PredictionAnswerConnectionState>();
				}
			}

			public override void OnExit()
			{
			}

			//================================================================================
			/**
			 * @brief リソースロードのコルーチン
			 */
			IEnumerator ResourceCoroutine()
			{
				AnswerController aAC = state_machine.owner.answer;
				
				// It waits for the controller's resource load. The callback moves on to fetching
				// the commentary text, so the order is resources, then text, then Initialize.
				yield return state_machine.StartCoroutine(
					aAC.LoadResource( () => 
                    {
						state_machine.SetState< PredictionJanTextConnectionState>();
					} 
				));
			}
		}
		
		//================================================================================
		/**
		 * @brief 演出 
		 */
		public class ProductionState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "ProductionState OnEnter" );
				
				// This starts the opening presentation and shows the answer panel, the commentary
				// figure, the list and the skip button. The list view state is entered on either
				// FINISH or SKIP.
				state_machine.owner.answer.answer_manager.answer_production.AnswerProductionStart();
				
				//待機状態に
				state_machine.owner.answer.next_state = EventFlag.WAIT;

				//コメントジャンパー出現
				state_machine.owner.answer.answer_manager.question_panel.AnswerPanelActiveSet( true );
				state_machine.owner.answer.answer_manager.question_panel.AnswerPanelJyanActiveSet( true );
				
				//リストビューのアクティベートを行う
				state_machine.owner.answer.answer_manager.AnswerListActive( true );
				state_machine.owner.answer.answer_manager.SkipStateButtonActive( true );
			}

			public override void OnProc()
			{
				// FINISH and SKIP are handled the same way here. Only the roulette state tells a
				// skip apart from a natural finish.
				if( state_machine.owner.answer.next_state == EventFlag.FINISH || 
				   	state_machine.owner.answer.next_state == EventFlag.SKIP)
				{
					state_machine.owner.SetState<AnswerListViewState>();
				}
			}

			public override void OnExit()
			{
				// OnExit always ends the production and hides the skip button, so a skip and a
				// finish leave the same screen state.
				state_machine.owner.answer.answer_manager.answer_production.AnswerProductionExit();
				
				state_machine.owner.answer.answer_manager.SkipStateButtonActive( false );
			}
		}
		
		
		//================================================================================
		/**
		 * @brief  演出待機
		 */
		 public class AnswerListViewState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerListViewState OnEnter" );
				
				// It shows the answer panel and the Next button, and slides in the commentary. It
				// then waits for NEXT and branches on the cancel flag.
				state_machine.owner.answer.next_state = EventFlag.WAIT;
				
				//リストビューのアクティベートを行う
				state_machine.owner.answer.answer_manager.question_panel.AnswerPanelActiveSet( true );
				
				//次ボタンをアクティベートする
				state_machine.owner.answer.answer_manager.NextStateButtonActive( true );
				
				//ジャン解説スライドイン
				state_machine.owner.answer.answer_manager.question_panel.JyanSlideInAnima();
				
				CRI.AtomAudioPlayer.PlayBGM( "BGM_ANSWER", true );
			}
			
			public override void OnProc()
			{
				if( state_machine.owner.answer.next_state == EventFlag.NEXT )
				{
					// A cancelled answer goes to the cancel effect and skips the roulette and the
					// hit check entirely.
					if(state_machine.owner.answer.GetAnswerCancelFlag() == false )
					{
						state_machine.owner.SetState<AnswerListRouletteState>();	
					}
					else
					{
						state_machine.owner.SetState<AnswerCancelState>();
					}
				}
			}
			
			public override void OnExit()
			{
			}
		}
		
		//================================================================================
		/**
		 * @brief ルーレットキャンセル演出
		 */
		 public class AnswerCancelState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerCancelState OnEnter" );
				
				// It hides the commentary figure and the Next button and plays the cancel effect.
				// On NEXT it goes straight to the commentary state, skipping all results.
				state_machine.owner.answer.next_state = EventFlag.WAIT;
				
				//リストビューのアクティベートを行う
				state_machine.owner.answer.answer_manager.question_panel.AnswerPanelJyanActiveSet( false );

				state_machine.owner.answer.answer_manager.NextStateButtonActive( false );

				//前演出の消去と、エフェクト演出を開始する
				state_machine.owner.answer.answer_manager.answer_production.AnswerCancelEffect();

			}

			public override void OnProc()
			{
				// AnswerJyanTextState then sees the cancel flag and routes to AnswerResetState.
				if( state_machine.owner.answer.next_state == EventFlag.NEXT )
				{
					state_machine.owner.SetState<AnswerJyanTextState>();
				}
			}
			
			public override void OnExit()
			{
				//次ボタンを非表示にする
				state_machine.owner.answer.answer_manager.NextStateButtonActive( false );
			}
		}
		
		//================================================================================
		/**
		 * @brief ルーレット演出
		 */
		 public class AnswerListRouletteState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerListRouletteState OnEnter" );
				
				// It starts the list flash with the Next button hidden and the skip button shown.
				// OnExit hides the skip button again.
				state_machine.owner.answer.next_state = EventFlag.WAIT;
				
				//リストビューのアクティベートを行う
				state_machine.owner.answer.answer_manager.question_panel.AnswerPanelJyanActiveSet( false );

				//リスト部のフラッシュを開始する
				state_machine.owner.answer.answer_manager.answer_production.AnswerFlashStart();
				
				state_machine.owner.answer.answer_manager.NextStateButtonActive( false );
				state_machine.owner.answer.answer_manager.SkipStateButtonActive( true );
			}

			public override void OnProc()
			{
				// A natural FINISH goes directly to the hit check.
				if(state_machine.owner.answer.next_state == EventFlag.FINISH)
				{
					state_machine.owner.SetState<AnswerHitCheckState>();
				}
				else if( state_machine.owner.answer.next_state == EventFlag.SKIP)
				{
					// A SKIP first calls AnswerFlashSkipExit to end the flash early. Both paths
					// then arrive at the same hit check.
					state_machine.owner.answer.answer_manager.answer_production.AnswerFlashSkipExit();
					state_machine.owner.SetState<AnswerHitCheckState>();
				}
			}
			
			public override void OnExit()
			{
				state_machine.owner.answer.answer_manager.SkipStateButtonActive( false );
			}
		}
		
		//================================================================================
		/**
		 * @brief 予知が的中 or 大アルカナ or はずれによって分ける
		 */
		 public class AnswerHitCheckState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerHitCheckState OnEnter" );
				
				// WAIT is overwritten right away by TRUE or FALSE. The first OnProc after entry
				// therefore always leaves this state.
				state_machine.owner.answer.next_state = EventFlag.WAIT;
				
				//的中判定
				if( state_machine.owner.answer.AnswerHitCheck() == true )
				{
					//的中状態
					state_machine.owner.answer.next_state = EventFlag.TRUE;	
				}
				else
				{
					//はずれ
					state_machine.owner.answer.next_state = EventFlag.FALSE;
				}
				
			}

			public override void OnProc()
			{
				// Only TRUE and FALSE are matched here, and these are the only values OnEnter can
				// leave.
				if( state_machine.owner.answer.next_state == EventFlag.TRUE )
				{
					//的中演出に行く
					state_machine.owner.SetState<AnswerHitTrueState>();
				}
				else if(state_machine.owner.answer.next_state == EventFlag.FALSE )
				{
					//はずれ演出に行く
					state_machine.owner.SetState<AnswerHitFalseState>();
				}
				
			}
			
			public override void OnExit()
			{
			}
		}
		
		
		//================================================================================
		/**
		 * @brief 的中演出
		 */
		 public class AnswerHitTrueState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerHitTrueState OnEnter" );
				
				// It starts the hit effect and then waits for NEXT before moving on to the odds
				// result.
				state_machine.owner.answer.next_state = EventFlag.WAIT;
				
				//的中演出用エフェクトをアクティベートする
				state_machine.owner.answer.answer_manager.answer_production.AnswerHitEffectStart();			
			}

			public override void OnProc()
			{
				if( state_machine.owner.answer.next_state == EventFlag.NEXT )
				{
					state_machine.owner.SetState<AnswerOddsResultState>();
				}
			}
			
			/// <summary>
			/// On exit, the avatar fades in and a black background goes up. The background stays
			/// through the odds and player results and is removed by BackOff when the result chain
			/// ends.
			/// </summary>
			public override void OnExit()
			{
				//変動アバター表示	
				state_machine.owner.answer.answer_manager.answer_production.AvaterFadeIn();
				GameSystem.fade_controller.BackOn( UI.FadeController.BackType.kBlack,0,8,0.7f, 0);
				
			}
		}
		
		//================================================================================
		/**
		 * @brief はずれ演出
		 */
		 public class AnswerHitFalseState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerHitFalseState OnEnter" );
				
				// It starts the miss effect and waits for NEXT. The next step is a pass-through
				// state that leads to the player result.
				state_machine.owner.answer.next_state = EventFlag.WAIT;
				
				//外れ演出用エフェクトをアクティベートする
				state_machine.owner.answer.answer_manager.answer_production.AnswerMissEffectStart();	
			}

			public override void OnProc()
			{
				if( state_machine.owner.answer.next_state == EventFlag.NEXT )
				{
					state_machine.owner.SetState<AnswerHitFalseAvaterState>();
				}
			}
			
			public override void OnExit()
			{
				//漫才用アバター表示	
				state_machine.owner.answer.answer_manager.answer_production.AvaterFadeIn();
				// The same black background as the hit path goes up here, so both paths arrive at
				// AnswerPlayerResultState with it showing.
				GameSystem.fade_controller.BackOn( UI.FadeController.BackType.kBlack,0,8,0.7f, 0);
				
				state_machine.owner.answer.answer_manager.NextStateButtonActive( false );
			}
		}
		
		//================================================================================
		/**
		 * @brief はずれアバター演出
		 */
		 public class AnswerHitFalseAvaterState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerHitFalseState OnEnter" );
				
				// FINISH is set on entry, so the first OnProc moves on to the player result. This
				// state only adds the exit step that hides the Next button.
				state_machine.owner.answer.next_state = EventFlag.FINISH;
			}

			public override void OnProc()
			{
				if( state_machine.owner.answer.next_state == EventFlag.FINISH )
				{
					state_machine.owner.SetState< AnswerPlayerResultState>();
				}
			}
			
			public override void OnExit()
			{
				state_machine.owner.answer.answer_manager.NextStateButtonActive( false );
			}
		}
		
		
		//================================================================================
		/**
		 * @brief 的中オッズの計算
		 */
		 public class AnswerOddsResultState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerOddsResultState OnEnter" );
				
				// It hides the Next button, switches off the hit effect and starts the odds
				// display.
				state_machine.owner.answer.answer_manager.NextStateButtonActive( false );
				
				//演出エフェクトを解除
				state_machine.owner.answer.answer_manager.answer_production.CongratulationEffectDisable();
				
				//オッズスクリプトをアクティベートする
				state_machine.owner.answer.answer_manager.AnswerOddsResultStart();
				
				// next_state is reset to WAIT only after AnswerOddsResultStart returns, so any
				// value stored during that call is replaced.
				state_machine.owner.answer.next_state = EventFlag.WAIT;
			}

			/// <summary>
			/// On NEXT, this state goes to the player result. Its OnExit hides the Next button and
			/// switches off the confetti effect and the odds display.
			/// </summary>
			public override void OnProc()
			{
				if( state_machine.owner.answer.next_state == EventFlag.NEXT )
				{
					state_machine.owner.SetState<AnswerPlayerResultState>();
				}
			}
			
			public override void OnExit()
			{
				state_machine.owner.answer.answer_manager.NextStateButtonActive( false );
				state_machine.owner.answer.answer_manager.answer_production.ConfettiEffectDisable();
				state_machine.owner.answer.answer_manager.odds_result.AnswerOddsDesable();
			}
		}
		
		//================================================================================
		/**
		 * @brief プレイヤー演出
		 */
		 public class AnswerPlayerResultState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerPlayerResultState OnEnter" );
				
				// The player result starts first and WAIT is set after it. On NEXT, it branches to
				// the level-up popup or straight to the commentary.
				state_machine.owner.answer.answer_manager.player_result.PlayerResultStart();
				
				state_machine.owner.answer.next_state = EventFlag.WAIT;
			}

			public override void OnProc()
			{
				if( state_machine.owner.answer.next_state == EventFlag.NEXT )
				{
					// A level-up leads to AnswerPlayerLevelUpState, which may in turn lead to
					// AnswerPlayerNewSkillState. Without one, the flow goes straight to the
					// commentary.
					if( state_machine.owner.answer.answer_manager.player_result.UserLevelUpCheck() == true )
					{
						//ユーザーレベルアップの演出がある
						state_machine.owner.SetState<AnswerPlayerLevelUpState>();
						
					}
					else
					{
						state_machine.owner.SetState<AnswerJyanTextState>();
					}
					
				}
			}
			
			public override void OnExit()
			{
				// Cleanup is skipped when a level-up follows, because the result panel and the
				// black background stay up for the popups. The last state in the chain removes
				// them: LevelUp when there is no new skill, NewSkill when its list runs out.
				if( state_machine.owner.answer.answer_manager.player_result.UserLevelUpCheck() == false )
				{
					state_machine.owner.answer.answer_manager.NextStateButtonActive( false );
					
					state_machine.owner.answer.answer_manager.player_result.SetActive(false);
					
					GameSystem.fade_controller.BackOff( UI.FadeController.BackType.kBlack );
					
				}				
			}
		}
		
		//================================================================================
		/**
		 * @brief プレイヤーレベルアップ演出
		 */
		 public class AnswerPlayerLevelUpState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerPlayerLevelUpState OnEnter" );
				
				// The popup closes through PopupNextButton, which sets NEXT. OnProc then chooses
				// between new-skill popups and the commentary.
				state_machine.owner.answer.answer_manager.NextStateButtonActive( false );
				
				state_machine.owner.answer.next_state = EventFlag.WAIT;
			
				// The text table entry is a format string, and the amethyst gain from the
				// prediction's user_info is placed into it.
				string nowText = string.Format( GameTextBank.GameTextList.GetTable( "AnswerOn" , "USER_LEVELUP_TEXT_01" ).text , AppGameData.temporary.prediction_answer_data.prediction.user_info.getAmethyst );
				
				GameSystem.fade_controller.BackOn( UI.FadeController.BackType.kBlack,0,299,0.7f, 0);
				// PopupNextButton is passed as the popup's final callback. In this module, that
				// callback is what moves the flow on.
				GameSystem.popup_manager.SetPopup(
					0              ,
					new Vector2( 600,400 ),
					true           ,
					false          ,//no_close_button
					nowText                 , 
					null			 ,
					null			  ,
					null  ,//内ボタンのテクスチャID
					true,
					300,
					PopupNextButton );
			}

			public override void OnProc()
			{
				if( state_machine.owner.answer.next_state == EventFlag.NEXT )
				{
					
					// UserNewSkillCheck is called again in OnExit. Both calls must agree so that
					// cleanup runs only when no skill popup follows.
					if( state_machine.owner.answer.answer_manager.player_result.UserNewSkillCheck() == true )
					{
						state_machine.owner.SetState<AnswerPlayerNewSkillState>();
					}
					else
					{
						state_machine.owner.SetState<AnswerJyanTextState>();
					}
				}
			}
			
			public override void OnExit()
			{
				// This mirrors AnswerPlayerResultState: the result panel and background stay up
				// while skill popups remain.
				if( state_machine.owner.answer.answer_manager.player_result.UserNewSkillCheck() == false )
				{
					state_machine.owner.answer.answer_manager.NextStateButtonActive( false );
					
					state_machine.owner.answer.answer_manager.player_result.SetActive(false);
					
					GameSystem.fade_controller.BackOff( UI.FadeController.BackType.kBlack );
				}
			}
			
			/// <summary>
			/// The flag argument is ignored, so any way of closing the popup moves the flow on.
			/// </summary>
			void PopupNextButton( int flag )
			{
				state_machine.owner.answer.next_state = EventFlag.NEXT;
			}
		}
		
		//================================================================================
		/**
		 * @brief プレイヤー演出
		 */
		 public class AnswerPlayerNewSkillState : StateModule
		{
			/// <summary>
			/// It holds the new skills still to show. Each entry shows skill_data[0] and then
			/// removes it, and OnProc re-enters this state while entries remain.
			/// </summary>
			List<SkillData> skill_data = new List<SkillData>();
			
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerPlayerNewSkillState OnEnter" );

				state_machine.owner.answer.answer_manager.NextStateButtonActive( false );
				
				state_machine.owner.answer.next_state = EventFlag.WAIT;

				// The list is fetched only while it is empty. For example, with two new skills the
				// first entry shows skill A and leaves one. The next entry, with Count at 1, shows
				// skill B and leaves zero, and NEXT then goes to the commentary.
				if( skill_data.Count == 0 )
				{
					skill_data = state_machine.owner.answer.answer_manager.player_result.GetNewSkillData();
				}
				
				// This needs at least one entry. The flow only arrives here when UserNewSkillCheck
				// is true. The table text is followed by the skill name and the description, each
				// wrapped in color-tag markup.
				string nowText =  string.Format( GameTextBank.GameTextList.GetTable( "AnswerOn" , "USER_LEVELUP_TEXT_02" ).text + "\n\n\n[0000ff]{0}[-]" + "\n\n[000000]{1}[-]" , skill_data[0].name , skill_data[0].description );
				
				GameSystem.fade_controller.BackOn( UI.FadeController.BackType.kBlack,0,299,0.7f, 0);
				GameSystem.popup_manager.SetPopup(
					0              ,
					new Vector2( 600,400 ),
					true           ,
					false          ,//no_close_button
					nowText                 , 
					null			 ,
					null			  ,
					null  ,//内ボタンのテクスチャID
					true,
					300,
					PopupNextButton,
					Color.white );
				
				// The entry is removed after the popup is set up, so the Count checks in OnProc
				// and OnExit see the number of skills still to show.
				skill_data.Remove( skill_data[0] );
			}

			public override void OnProc()
			{
				if( state_machine.owner.answer.next_state == EventFlag.NEXT )
				{
					if(skill_data.Count == 0 )
					{
						state_machine.owner.SetState<AnswerJyanTextState>();
					}
					else
					{
						state_machine.owner.SetState<AnswerPlayerNewSkillState>();
					}
				}
			}
			
			public override void OnExit()
			{
				// Cleanup runs only on the exit after the last skill. An exit that leads back into
				// this state keeps the panel and background up.
				if( skill_data.Count == 0 )
				{
					state_machine.owner.answer.answer_manager.NextStateButtonActive( false );
					
					state_machine.owner.answer.answer_manager.player_result.SetActive(false);
					
					GameSystem.fade_controller.BackOff( UI.FadeController.BackType.kBlack );
				}
			}
			
			void PopupNextButton( int flag )
			{
				state_machine.owner.answer.next_state = EventFlag.NEXT;
			}
			
		}
		
		//================================================================================
		/**
		 * @brief ジャン解説
		 */
		 public class AnswerJyanTextState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "AnswerJyanTextState OnEnter" );
				
				// This resets the production and shows the commentary popup. On NEXT it applies
				// the same routing priority as AnswerDoneConnectionState, but the battle and
				// transfer paths pass through a battle-start request first.
				state_machine.owner.answer.answer_manager.answer_production.ProductionReset();	
				
				//コメントの表示
				state_machine.owner.answer.AnswerCommentPopup();
				
				state_machine.owner.answer.next_state = EventFlag.WAIT;
			}

			public override void OnProc()
			{
				// A hit goes through ReviewState before the battle-start request, while a clan
				// transfer goes straight to it. A cancel, or neither a hit nor a transfer, ends
				// through AnswerResetState.
				if( state_machine.owner.answer.next_state == EventFlag.NEXT )
				{
					
					//答え合わせ次へ
					if(state_machine.owner.answer.GetAnswerCancelFlag() == true )
					{
						state_machine.owner.SetState<AnswerResetState>();
					}
					else if(state_machine.owner.answer.AnswerHitCheck() == true )
					{
						state_machine.owner.SetState< ReviewState>();
					}
					else if(state_machine.owner.answer.TransClanCheck() == true )
					{
						state_machine.owner.SetState< BattleStartConnectionState>();
					}
					else
					{
						state_machine.owner.SetState<AnswerResetState>();
					}
				}
			}
			
			public override void OnExit()
			{
			}
		}		
		
		//================================================================================
		/**
		 * @brief 予言的中復習演出
		 */
		 public class ReviewState : StateModule
		{
			public override void OnEnter()
			{
				// It shows the review commentary and the prophecy effect, swaps the jingle for the
				// lighting sound and waits for NEXT.
				Debug.LogWarning( "ReviewState OnEnter");
				state_machine.owner.answer.answer_manager.NextStateButtonActive(false);

				state_machine.owner.answer.answer_manager.answer_production.ReviewJyanPopupSetActive(true);
				state_machine.owner.answer.prophecy_effect_object.SetActive(true);
				state_machine.owner.answer.BattleLightEffectSet();
				state_machine.owner.answer.answer_manager.answer_production.JingleSeStop();
				state_machine.owner.answer.LightingSePlay();

				state_machine.owner.answer.next_state = EventFlag.WAIT;
			}

			public override void OnProc()
			{
				if(state_machine.owner.answer.next_state == EventFlag.NEXT)
				{
					// The next step is the battle-start request. The lighting sound started here
					// is stopped later in ArcanaBattleState.
					state_machine.owner.SetState< BattleStartConnectionState>();
				}
			}
			
			public override void OnExit()
			{
				state_machine.owner.answer.answer_manager.NextStateButtonActive(false);
				state_machine.owner.answer.answer_manager.answer_production.ReviewJyanPopupSetActive(false);
			}
		}

		//================================================================================
		/**
		 * @brief 予言結果後の演出
		 */
		 public class ArcanaBattleLightingState : StateModule
		{
			/// <summary>
			/// This is the number of seconds the lighting effect plays before the popup state takes
			/// over.
			/// </summary>
			const float Wait = 2.0f;
			/// <summary>
			/// This field accumulates Time.deltaTime. It is reset to zero before the transition so
			/// that a later entry counts from zero.
			/// </summary>
			float time_count_ = 0.0f;

			public override void OnEnter()
			{
				Debug.LogWarning( "ArcanaBattleLightingState OnEnter");
				state_machine.owner.answer.prophecy_effect_object.SetActive(true);
				state_machine.owner.answer.BattleLightEffectSet();
				state_machine.owner.answer.answer_manager.answer_production.JingleSeStop();
				state_machine.owner.answer.LightingSePlay();

				state_machine.owner.answer.next_state = EventFlag.WAIT;
			}

			public override void OnProc()
			{
				// Frames add time until the total reaches Wait. For example, at 0.5 seconds per
				// frame, four frames bring it to 2.0, and the fifth call transitions.
				if(time_count_ < Wait)
				{
					time_count_ += Time.deltaTime;
					return;
				}

				time_count_ = 0.0f;
				state_machine.owner.SetState<ArcanaBattleJyanPopupState>();
			}
			
			public override void OnExit()
			{
			}
		}

		//================================================================================
		/**
		 * @brief 予言結果オーバーコメント演出
		 */
		 public class ArcanaBattleJyanPopupState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "ArcanaBattleJyanPopupState OnEnter" );

				// The popup is activated inside a coroutine. Once NEXT arrives, the flow moves on
				// to the battle-start request.
				state_machine.StartCoroutine(
					state_machine.owner.answer.answer_manager.answer_production
					.BattleJyanPopupSetActive(true));

				state_machine.owner.answer.next_state = EventFlag.WAIT;
			}

			public override void OnProc()
			{
				if(state_machine.owner.answer.next_state == EventFlag.NEXT)
				{
					state_machine.owner.SetState<BattleStartConnectionState>();
				}
			}
			
			public override void OnExit()
			{
			}
		}

		/**
		 * @brief 予言結果後の演出
		 */
		 public class ArcanaBattleState : StateModule
		{
			public override void OnEnter()
			{
				Debug.LogWarning( "ArcanaBattleState OnEnter" );
				// The temporary data is reset and the lighting, the spawned effects and the avatar
				// are cleared before the scene change is requested.
				state_machine.owner.answer.TemporaryResetData();
				state_machine.owner.answer.LightingSeStop();
				state_machine.owner.answer.answer_manager.DespownCreateEffect();
				state_machine.owner.answer.answer_manager.answer_production.AvaterDestory();

				//大アルｂ予兆ファイルをロードして、戦闘予告に行く
				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ArcanaBattle);
				state_machine.owner.answer.next_state = EventFlag.WAIT;
			}

			public override void OnProc()
			{
				// While the enemy data is still loading, OnProc returns early. Once loading is
				// done, BackOff runs on every frame that this state stays current.
				if(GameSystem.arcana_manager.is_enemy_data_loading == true)
				{
					return;
				}
				GameSystem.fade_controller.BackOff( UI.FadeController.BackType.kBlack );
			}
			
			public override void OnExit()
			{				
			}
		}
		
		
		//================================================================================
		/**
		 * @brief 瞑想クランに移行
		 */
		 public class TransClanState : StateModule
		{
			/// <summary>
			/// It stops the jingle, resets the temporary data, hides the answer panel and starts
			/// the transfer animation. OnProc never changes state, so the flow stays here while
			/// that animation runs.
			/// </summary>
			public override void OnEnter()
			{
				Debug.LogWarning( "TransClanState OnEnter" );
				state_machine.owner.answer.answer_manager.answer_production.JingleSeStop();
				state_machine.owner.answer.TemporaryResetData();
				
				//リストビューを非表示にする
				state_machine.owner.answer.answer_manager.question_panel.AnswerPanelActiveSet( false );
				
				//クラン変更演出
				state_machine.owner.answer.answer_manager.trans_production.TransAnimaStart();
				state_machine.owner.answer.next_state = EventFlag.WAIT;
			}

			public override void OnProc()
			{
			}
			
			public override void OnExit()
			{				
			}
		}
		
		//================================================================================
		/**
		 * @brief 予言リセット
		 */
		 public class AnswerResetState : StateModule
		{
			public override void OnEnter()
			{
				state_machine.owner.answer.answer_manager.answer_production.JingleSeStop();
				// FINISH is stored and the completion request is entered straight away from
				// OnEnter, so this state never reaches OnProc.
				state_machine.owner.answer.next_state = EventFlag.FINISH;
				state_machine.owner.SetState<AnswerDoneConnectionState>();
			}

			public override void OnExit()
			{
			}
		}
		#endregion
		
		#region 通信
		//================================================================================
		/**
		 * @brief 戦闘開始通信
		 */
		public class BattleStartConnectionState : StateModule
		{
			public override void OnEnter()
			{
				// It posts a battle start for the cached prediction id with fixed values in the
				// other fields. On success, it loads the clan transfer if one applies and then
				// refreshes user info.
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				
				AnswerController answer_controller = state_machine.owner.answer;
				
				// Only predictId comes from game data. The -1 and 1 values are sent as they are.
				API.BattleStartPost post = new API.BattleStartPost();
				post.predictId = AppGameData.temporary.prediction_answer_data.prediction.id;
				post.storyId = -1;
				post.escape = -1;
				post.battleId = -1;
				post.bigArcanaEscapeFlag = 1;

				API.BattleStartAPI request = new API.BattleStartAPI(state_machine);
				request.SetPostParam(post);

				state_machine.StartCoroutine(Request<API.BattleStartPost, API.BattleStartData>(request));
			}

			public override void OnExit()
			{
			}

			/// <summary>
			/// MyRoomInfoConnectionState is only entered after TransClasnLoad's callback runs. Any
			/// clan data is therefore loaded before the completion request makes its
			/// TransClanCheck.
			/// </summary>
			protected override void RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);

				//変更クランシーン移行
				state_machine.StartCoroutine(TransClasnLoad(()=>
				{
					//マイルーム情報接続へ
					state_machine.SetState<MyRoomInfoConnectionState>();	
				}));
				
			}

			/// <summary>
			/// Any error code repeats the battle-start request by re-entering this module.
			/// </summary>
			protected override void RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				
				API.ErrorCodeList.ErrorCodePopup(
					in_response.code,
					550,
					null,
					( int in_code ) =>
					{
						state_machine.SetState<BattleStartConnectionState>();
					} 
				);
			}
			//================================================================================
			/**
			 * @brief クランチェンジロード
			 */
			System.Collections.IEnumerator TransClasnLoad( System.Action in_end )
			{	
				// The transfer load runs only when TransClanCheck is true, and it is awaited
				// before in_end is called.
				AnswerController answer_controller = state_machine.owner.answer;
				if(answer_controller.TransClanCheck() == true )
				{
					yield return state_machine.StartCoroutine(
					answer_controller.TransClanLoad()
					);
				}
				// in_end is called on both branches, so a hit without a transfer still continues
				// to the user info refresh.
				in_end();
			}
		}
		#endregion
	}
}
