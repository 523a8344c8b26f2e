/*
 * Drives the end of a battle: it hides the battle UI, decides whether to send the battle end
 * request to the server, and then shows the result panel. OnStateMachineEnter fires the Exit
 * trigger right away and runs Async as a coroutine, so the server call and the effects continue
 * while the animator moves on. Async posts the request; accepted codes lead to NextState, and any
 * other code opens a popup whose close handler, PushErrorEnd, starts Async again. NextState plays
 * a win effect that the screen button can cut short through PushSkip, loads the end textures and
 * fires NextState. When a battle is resumed past state 6, ResumeSetup restores the roulette or
 * capture screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Academy;
using Academy.UI;
using Academy.GameData;
using static Academy.Common.GameData;
using API;
using StateMachine;

namespace Academy.ArcanaBattle {
	public class ArcanaBattle_State_Result : SceneStateMachine<ArcanaBattleController>
	{
		/// <summary>
		/// Holds the animator while an error popup is open, so PushErrorEnd can start Async again
		/// with it; it is cleared once that retry starts.
		/// </summary>
		private Animator		animator_;
		/// <summary>
		/// Only PushSkip sets this, and doing so ends the win-effect wait in NextState early.
		/// </summary>
		private bool			skip;
		/// <summary>
		/// Win effect created in NextState; PushSkip or the end of the wait destroys it.
		/// </summary>
		private GameObject		eff;
		
		//----------------------------------------------------------------------
		// Message
		//----------------------------------------------------------------------
		//ステートマシンに入る処理
		public override void OnStateMachineEnter (Animator animator , int stateMachinePathHash ) {
			base.OnStateMachineEnter (animator , stateMachinePathHash );

			int last_resume_state = AppGameData.temporary.arcana_battle_container.resume_state;
			if( AppGameData.temporary.arcana_battle_container.IsStateEndAPI() ) {
				// EndAPIを投げた後なのでフェードアップだけ

				GameSystem.scene_manager.ActiveLoadingIcon( false );
				GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
				GameSystem.fade_controller.FadeOn( 10 , 1.0f , Color.black );
				GameSystem.fade_controller.FadeIn( false , 0.3f );
			} else {
				// resume_state values up to 6 mean the end request has not been confirmed. Below
				// 5, and only for non-Major battles, is_win is recomputed from whether
				// arcana_params[4] has hp at or below zero. Then resume_state is cleared to -1 and
				// the EndAPIStart point is saved.
				if( last_resume_state <= 6 ) {
					if( last_resume_state < 5 && AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.Major ) {
						AppGameData.temporary.arcana_battle_container.battle_environment.is_win = AppGameData.temporary.arcana_battle_container.arcana_params[4].current_hp <= 0;
					}
					// 再開中
					AppGameData.temporary.arcana_battle_container.resume_state = -1;
					// APIを投げる途中保存
					ArcanaBattleResume.BattleSave( BattleResumeState.EndAPIStart );
				}
			}

			controller_.player_command.Hide( BattleObjectBase.HideStates.MoveHide );
			controller_.player_command.player_command_panel_.enabled = false;
			controller_.meter.Hide( BattleObjectBase.HideStates.MoveHide );
			controller_.meter.UIPaneloff( );

			controller_.RoundLabelUpdate( false );
			controller_.enemy_arcana.InterfaceDisplay( false );
			controller_.enemy_arcana.active_buff_status = false;
			controller_.enemy_arcana.ChangeDisplayStatus( false , false , 0.0f );
			
			// Async runs synchronously up to its first yield, so it sees any resume_state reset
			// made above; the Exit trigger fires without waiting for the server.
			controller_.StartCoroutine( Async( animator , false ) );
			animator.SetTrigger("Exit");
		}
		//ステートに入る処理
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			
			base.OnStateEnter(animator, stateInfo, layerIndex);
		}
		
		//ステートマシンの出る処理
		public override void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
			base.OnStateMachineExit(animator, stateMachinePathHash);
			
			controller_.result.Hide( BattleObjectBase.HideStates.Hide );
		}

		// 実際にサーバと通信するルーチン
		private IEnumerator Async( Animator animator , bool retry = false ) {
			// This may already be -1 if OnStateMachineEnter cleared it. For example, an entry with
			// resume_state 4 leaves -1 here, so the check for a value above 5 fails.
			int last_resume_state = AppGameData.temporary.arcana_battle_container.resume_state;

			ArcanaBattleController battle = (ArcanaBattleController)GameSystem.scene_controller;

			ArcanaBattleContainer.BattleEnvironment environment = AppGameData.temporary.arcana_battle_container.battle_environment;

			bool is_reserve_end_api = false;
			// With an animator, STATUS_END sends the request only when last_resume_state is 5 or
			// less and the battle is won. Any other status sends only for STATUS_SUMMON with a
			// win. Without an animator, the retry flag decides. Example: STATUS_SUMMON, is_win
			// true and is_get_result false means the request is sent.
			if( animator != null ) {
				int status = animator.GetInteger("BattleStatus");
				if( status == ArcanaBattleController.STATUS_END ) {
					// 途中再開でバトルを戦い終えた
					if( last_resume_state > 5 ) {
						// EndAPI は送らない
						is_reserve_end_api = false;
					} else {
						// EndAPIを送る
						is_reserve_end_api = environment.is_win;
					}
				} else {
					// 自分が勝利したらEndAPIを叩く
					is_reserve_end_api = status == ArcanaBattleController.STATUS_SUMMON && environment.is_win;
				}
			} else {
				// リトライ
				is_reserve_end_api = retry;
			}

			// イベントバトル結果取得済みなら送らない
			is_reserve_end_api &= !environment.is_get_result;

			if( is_reserve_end_api ) {
				BattleEndAPI api = new BattleEndAPI( controller_ );
				BattleEndRequest post = new BattleEndRequest();
				post.id									 	= environment.battle_id;
				post.arcanaId								= AppGameData.temporary.arcana_battle_container.battle_enemy.id;
				post.type									= environment.battle_type;
				post.predictId								= environment.prophecy_id;
				post.endFlag								= 1;
				// Major battles post the real total damage, the token and a winFlag taken from
				// major_kill; other types post fixed damage and winFlag -1.
				if( environment.battle_type == (int)GameData.BattleType.Major ) {
					post.damage								= environment.total_damage;
					post.token									= environment.token;
					post.bigArcanaBattleId						= environment.battle_id;

					if( environment.major_kill ) {
						post.winFlag							= 1;
					} else {
						post.winFlag							= 0;
					}
				} else {
					post.damage								= 99999;
					post.winFlag								= -1;
				}

				// スキルアイテム
				APIrequestSkillItem apiresultSkillItem = new APIrequestSkillItem();
				post.skillItemData.Clear() ;
				// The list is cleared and then replaced by what SetPostSkillItem returns when
				// given it.
				post.skillItemData								= apiresultSkillItem.SetPostSkillItem( post.skillItemData );

				api.SetPostParam( post );
				yield return controller_.StartCoroutine( api.RequestToPost() );

				// data is checked before error_data, so a reply that carries both uses data's
				// code; a reply with neither becomes UNDEFINED.
				int  error_code = 0;
				if( api == null ) {
					error_code = API.ErrorCode.UNDEFINED;
				} else if( api.data != null ) {
					error_code = api.data.code;
				} else if( api.error_data != null ) {
					error_code = api.error_data.code;
				} else {
					error_code = API.ErrorCode.UNDEFINED;
				}

				controller.battle_info.Hide( BattleObjectBase.HideStates.Hide );

				// Each accepted code resets the used item counts, clears resume_state, saves
				// EndAPIResult and continues to the result. Any other code opens a popup whose
				// close restarts Async through PushErrorEnd.
				if( error_code == ErrorCode.SUCCESS_CODE || error_code == ErrorCode.EVENT_PLAYER_SKILL_ERROR || error_code == ErrorCode.EVENT_GET_BATTLE_RESULT_ERROR || error_code == ErrorCode.EVENT_SEND_BATTLE_RESULT_ERROR || error_code == 20051 ) {
					apiresultSkillItem.UsedItemCountReset();
					//再開ステートを戻す
					AppGameData.temporary.arcana_battle_container.resume_state = -1;
					// 結果画面に行ける途中保存
					ArcanaBattleResume.BattleSave( BattleResumeState.EndAPIResult );

					yield return controller_.StartCoroutine( NextState(animator) );
				} else if( error_code == 20005 ) {
					// Stored so PushErrorEnd can hand the same animator back to Async.
					this.animator_ = animator;
					ErrorCodeList.ErrorCodePopup(error_code, 100, PushErrorEnd, null, 100, null);
				} else {
					this.animator_ = animator;
					ErrorCodeList.ErrorCodePopup(error_code, 100, PushErrorEnd, null, 100, null);
				}
			} else {
				// At resume state 6, the enemy gets its die material and a 1.25 second last-shot
				// wait before the result sequence.
				if( last_resume_state == 6 ) {
					controller_.lastshot_waittime = 0.0f;
					controller_.enemy_arcana.SetDieMatelial( true );
					controller_.lastshot_waittime = 1.25f;
				}

				yield return controller_.StartCoroutine( NextState(animator) );

				// Above 6, ResumeSetup restores the roulette or capture screens after NextState
				// has shown the result panel.
				if( last_resume_state > 6 ) {
					// 常駐データ作成
					yield return controller_.StartCoroutine( ResumeSetup(animator) );
				}
			}
		}
		
		/// <summary>
		/// Turns off the screen button and its collider so it cannot fire again, sets skip to end
		/// the wait loop in NextState, and destroys the effect early.
		/// </summary>
		private void PushSkip( int flag ) {
			controller.screen_button.gameObject.SetActive( false );
			controller.screen_button.DelegateClear();
			BoxCollider _collider = controller.screen_button.gameObject.transform.GetComponent< BoxCollider >();
			if( _collider ) {
				_collider.enabled = false;
			}
			
			skip = true;
			if( eff ) {
				GameObject.Destroy( eff );
			}
		}
		
		private IEnumerator NextState( Animator animator ) {
			// Below 7, a won battle first gets the skippable win effect and the BGM stop; at 7 or
			// above, this goes straight to the texture swap. Example: resume_state -1 with a win
			// waits at most 40 passes of 0.1 seconds.
			if( AppGameData.temporary.arcana_battle_container.resume_state < 7 ) {
				// シーン遷移前以外で実行
				if( AppGameData.temporary.arcana_battle_container.battle_environment.is_win ) {
					if( controller.screen_button != null ) {
						controller.screen_button.gameObject.SetActive( true );
						controller.screen_button.SetDelegate( PushSkip );
						BoxCollider _collider = controller.screen_button.gameObject.transform.GetComponent< BoxCollider >();
						if( _collider ) {
							_collider.enabled = true;
						}
					}
					eff = controller_.CreateWinEff();
					CRI.AtomAudioPlayer.StopBGM();

					float _time = 0;
					while( !skip && _time < 4.0f ) {
						// Each loop waits 0.1 s and adds that wait to the elapsed time.
						// The 4-second limit therefore counts the time spent waiting.
						_time += 0.1f;
						yield return new WaitForSeconds( 0.1f );
					}

					GameObject.Destroy( eff );
				}
				yield return true;
			}
			
			controller_.player_party.Hide( BattleObjectBase.HideStates.Hide );
			if( controller_.lose_eff != null ) {
				controller_.lose_eff.SetActive( false );
			}
			
			// The start atlas is unloaded before the end atlas loads, and a garbage collection
			// runs before the result panel is built.
			controller_.UnLoadStartAtlasTexture();
			yield return controller_.StartCoroutine( controller_.LoadEndAtlasTexture() );
			System.GC.Collect();
			yield return true;

			// The screen button is turned off again on every path, so a skip press cannot reach
			// the result panel.
			controller.screen_button.gameObject.SetActive( false );
			controller.screen_button.DelegateClear();
			BoxCollider _collider2 = controller.screen_button.gameObject.transform.GetComponent< BoxCollider >();
			if( _collider2 ) {
				_collider2.enabled = false;
			}

			controller_.result.SetData();
			controller_.result.Hide( BattleObjectBase.HideStates.Display );
			if( controller_.lose_eff != null ) {
				controller_.lose_eff.SetActive( false );
			}
			
			animator.SetTrigger( "NextState" );
		}

		private IEnumerator ResumeSetup( Animator animator ) {
			int resume_state = AppGameData.temporary.arcana_battle_container.resume_state;

			bool is_roulette = AppGameData.temporary.arcana_battle_container.IsStateRoulette();
			// Defaults to 1 when there is no roulette result, so a resume at state 10 without a
			// result opens the capture screen.
			int capture_result = 1;
			if( AppGameData.temporary.arcana_battle_container.battle_environment.roulette_result != null ) {
				capture_result = AppGameData.temporary.arcana_battle_container.battle_environment.roulette_result.captureResult;
			}

			if( is_roulette ) {
				// ルーレット中
				if( controller_.result.roulette_probability >= 100 ) {
					controller_.result.HideRouletteStopButton();
				}
				while( controller_.result.IsMoveRouletteMeter() ) {
					yield return 00;
				}

			} else if( resume_state == 10 ) {
				// 結果再開中
				if( capture_result == 1 ) {
					controller_.result.resume_setCaptureData();
					controller_.result.HideExceptCaptureResult();
				} else {
					controller_.result.HideExceptNonCaptureResult();
				}
			}

			GameSystem.scene_manager.ActiveLoadingIcon( false );
			// Only a resumed failed capture skips the fade-in; every other path waits for the fade
			// to finish before opening screens.
			if( resume_state == 10 && capture_result == 0 ) {
				// 捕獲失敗
			} else {
				GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
				GameSystem.fade_controller.FadeOn( 10 , 1.0f , Color.black );
				GameSystem.fade_controller.FadeIn( false , 0.3f );
				while( GameSystem.fade_controller.IsFade() ) {
					yield return 00;
				}
			}

			if( resume_state == 10 ) {
				GameSystem.button_controller.ResetButtonFlagAll();
				if( capture_result == 1 ) {
					controller_.result.CaptureResultOpen();
				} else {
					controller_.result.NotCaptureResultOpen();
				}
			} else if( is_roulette ) {
				// ルーレットから
				yield return new WaitForSeconds( 0.5f );
				GameSystem.button_controller.ResetButtonFlagAll();
				controller_.result.ResumeRoulette();
			}
		}

		/// <summary>
		/// Starts Async again with retry set, then drops the stored animator.
		/// </summary>
		private void PushErrorEnd( int flag ) {
			controller_.StartCoroutine( Async( animator_ , true ) );
			animator_ = null;
		}
	}
}
