/*
 * Restarts an event battle. It sends one log request for each recorded skill use, clears the
 * command panel's skill text, rebuilds battle start data from the event battle arcana and writes
 * it into the battle container. Then it fades out and loads the ArcanaBattle scene again.
 * SetEventBattleData changes data only when the event arcana exists with an id above -1; otherwise
 * the scene reloads with the container as it was.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Academy.ArcanaBattle;
using Academy.GameData;
using API;
using StateMachine;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_Result_EventBattleRestart : SceneStateMachine<ArcanaBattleController>
	{
		//ステートに入る処理
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);
			Debug.LogWarning("restart for event battle");
			controller_.StartCoroutine(Async());
		}

		private IEnumerator Async() {
			//----------------------------------------
			// CSログ API
			yield return controller_.StartCoroutine( AsyncCSLog( controller_ ) );


			//----------------------------------------
			// コマンドパネルでのスキルテキスト表示を消す
			if( controller_.player_command ) {
				yield return controller_.StartCoroutine( controller_.player_command.PrintClear( controller_ ) );
			}
			// The data is rebuilt before the fade and the scene load, so the reloaded scene starts
			// from it.
			SetEventBattleData();

			GameSystem.fade_controller.FadeOut( 100 , 1f , 0.5f , default( Color ) ); //fade_time = 0.5f;
			while( GameSystem.fade_controller.IsFade() || GameSystem.fade_controller.FadeAlpha() < 1.0f ) {
				yield return 00;
			}

			GameSystem.scene_manager.NextScene( (int)Academy.Common.SceneName.ArcanaBattle );
		}

		/// <summary>
		/// イベントチャレンジ用BattleStartデータを作成しアリーナバトルのデータを上書きする
		/// </summary>
		private void SetEventBattleData() {
			ArcanaBattleContainer container = AppGameData.temporary.arcana_battle_container;
			BattleEndEventArcana battle_end_event_arcana = container.event_battle.arcana;
			BattleEndUserInfo battle_end_userinfo = container.event_battle.user_info;
			// With no arcana, or an id of -1 or below, nothing is overwritten and no resume point
			// is saved.
			if( battle_end_event_arcana != null && battle_end_event_arcana.id > -1 ) {
				BattleStartData battle_data = new BattleStartData();

				battle_data.arcana							= new API.EnemyArcana();
				battle_data.arcana.id						= battle_end_event_arcana.id;
				// Battle type 5 is one the capture result state ends without a roulette.
				battle_data.arcana.type						= 5;
				battle_data.arcana.maxHp					= (int)battle_end_event_arcana.maxHp;
				battle_data.arcana.upsideDownFlag			= battle_end_event_arcana.upsideDownFlag;
				battle_data.arcana.captureRate				= battle_end_event_arcana.captureRate;
				battle_data.arcana.skills					= battle_end_event_arcana.skills;
				battle_data.arcana.actionCount				= battle_end_event_arcana.actionCount;
				battle_data.arcana.pow						= battle_end_event_arcana.pow;
				battle_data.arcana.def						= battle_end_event_arcana.def;
				battle_data.arcana.beauty					= battle_end_event_arcana.beauty;
				battle_data.arcana.speed					= battle_end_event_arcana.speed;
				battle_data.arcana.totalEval				= battle_end_event_arcana.totalEval;
				
				// These casts turn a negative source value into a large uint.
				battle_data.arcana.arcanaId				= (uint)battle_end_event_arcana.arcanaId;
				battle_data.arcana.rank					= (uint)battle_end_event_arcana.rank;
				battle_data.arcana.suitId					= (uint)battle_end_event_arcana.suit;
				battle_data.arcana.number					= (uint)battle_end_event_arcana.number;

				// USERINFO
				battle_data.user_info						= new API.UserInfoPpData();
				battle_data.user_info.maxPp					= GameSystem.user.parameter.max_pp;
				battle_data.user_info.pp					= GameSystem.user.parameter.pp;
				battle_data.user_info.ppRecoveryTime		= GameSystem.user.parameter.pp_recovery_time_;
				battle_data.user_info.onePpRecoveryTime		= GameSystem.user.parameter.one_pp_recovery_time_;

				battle_data.message							= string.Empty;
				battle_data.barrier						= null;			// null
				
				battle_data.majorTurn					= 0;			// ０固定
				battle_data.token							= string.Empty;
				battle_data.discovery						= 0;			//発見フラグ（０以外ならだめ）

				//==================================================
				//スキルアイテム
				if( container.skillItem != null && container.skillItem.Count > 0 ) {
					AppGameData.temporary.skillItem.Clear();
					for( int i = 0; i < container.skillItem.Count; i++ ) {
						Academy.Common.GameData.SkillItem data = new Academy.Common.GameData.SkillItem();
						data.itemId							= container.skillItem[ i ].itemId;
						data.quantity							= container.skillItem[ i ].quantity;
						data.skillId							= container.skillItem[ i ].skillId;
						data.use							= 0; // 再戦時はリセットする
						AppGameData.temporary.skillItem.Add( data );

					}
					Debug.Log( "=====> SetEventBattleData Academy.AppGameData.temporary.skillItem : " + AppGameData.temporary.skillItem.Count );
				}
				// Both values are read before OnAPICompleteBattleSetting and written back after
				// it, so they carry over no matter what that call stores.
				int return_point = container.battle_environment.return_point;
				bool is_tutorial = container.battle_environment.is_tutorial;
				//-----------------------------------------------------------------------------
				// バトル情報格納処理
				// アリーナバトルのデータを上書きする
				API.BattleStartAPI.OnAPICompleteBattleSetting( battle_data , null );

				// イベントチャレンジ用にコンテナ情報を上書き

				AppGameData.temporary.is_none_resume_event_battle = true;

				// アリーナバトルの時のデータを同じように入れなおす
				AppGameData.temporary.arcana_battle_container.battle_environment.return_point = return_point;
				AppGameData.temporary.arcana_battle_container.battle_environment.is_tutorial = is_tutorial;

				// The container is marked as a resumable event battle, and the Start resume point
				// is then saved for the new battle.
				AppGameData.temporary.arcana_battle_container.is_none_resume = false;
				AppGameData.temporary.arcana_battle_container.is_event_battle= true;

				ArcanaBattleResume.BattleSave( BattleResumeState.Start );
			}
		}
		/// <summary>
		/// Posts one log request, of type 66 with the skill id, for each counted use, and waits for
		/// each request before the next. Example: entries with counts 2 and 1 send three requests.
		/// The list is then cleared so the uses are not sent again; an empty list only yields once.
		/// </summary>
		private IEnumerator AsyncCSLog( MonoBehaviour mono ) {
			/** パフォタイムデータ取得 **/
			List<ArcanaBattleContainer.UseSkillCounter> used_skill_id_list = AppGameData.temporary.arcana_battle_container.used_skill_id_list;
			if( used_skill_id_list.Count > 0 ) {
				foreach( ArcanaBattleContainer.UseSkillCounter cnt in used_skill_id_list ) {
					for( int i = 0; i < cnt.count; i++ ) {
						CSLogAPI api = new CSLogAPI( controller_ );
						CSLogPostData param = new CSLogPostData();
						param.csLogType = 66;
						param.param = cnt.id;
						api.SetPostParam( param );
						yield return mono.StartCoroutine( api.RequestToPost() );
					}
				}
				used_skill_id_list.Clear();
			} else {
				yield return 0;
			}
		}
	}
}
