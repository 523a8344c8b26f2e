/*
 * Runs the command-selection phase of an arcana battle as an Animator state-machine behaviour. On
 * entry it binds the handlers in this class to the controller's command panel, meter and arcana
 * taps. It then either jumps straight to results or opens the UI and starts resume, prophecy-up or
 * victory-meter presentation. Three fields hold skill-targeting state, shared by PushSkillOpen,
 * the closures built in PushSkillSelect, PushClose and PushSkillCansel. Each arcana's push_click
 * is switched between ArcanaSkillOpen, a target-pick lambda and null, and that choice decides what
 * a tap means. Handlers leave the phase by setting the "Prophecy" and "BattleStatus" parameters
 * and firing "NextState" or "Escape", and OnStateMachineExit clears what entry bound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy.Skill;
using Academy.UI;
namespace Academy
{
	namespace ArcanaBattle
	{
		/// <summary>
		/// Every handler reaches the scene through the base class's controller_ and _animator, and
		/// reads per-battle data from AppGameData.temporary.arcana_battle_container, so they only
		/// work while that container holds the current battle.
		/// </summary>
		public class ArcanaBattle_State_BattlePhase_CommandSelect : StateMachine.SceneStateMachine<ArcanaBattleController>
		{
			/// <summary>
			/// True while the player-skill panel is collecting targets. ArcanaSkillOpen returns at
			/// once while it is set, so tapping an arcana mid-selection cannot open that arcana's
			/// own skill panel.
			/// </summary>
			private bool player_skill_command_open = false;
			/// <summary>
			/// Number of targets the chosen skill needs, copied from skill.target in
			/// PushSkillSelect. The pick lambda commits once the picked list reaches this count,
			/// and every open, close and commit path resets it to 0.
			/// </summary>
			private int player_skill_target_max;
			/// <summary>
			/// Battle ids picked so far, used as indexes into arcana_objects. The list is cleared
			/// on each open, close, new skill and commit, so it never carries picks from one skill
			/// to the next.
			/// </summary>
			private List<int> player_skill_target_list = new List<int>();

			/// <summary>
			/// resume_state の比較値: the BattleResumeState a battle was resumed from, and
			/// out_battle (-1) once the resume has been dealt with.
			/// </summary>
			private static class _ResumeState
			{
				/// <summary>
				/// Also the threshold at entry: resume handling runs for any resume_state not below
				/// this value, and ResumeStart then matches the exact value to choose its branch.
				/// </summary>
				public const int in_battle = (int)BattleResumeState.Battle;
				public const int in_battle_result = (int)BattleResumeState.InBattle;
				public const int in_scenario = (int)BattleResumeState.Continue;
				public const int out_battle = -1;
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  ステートに入ったときに呼ばれます
			*	@param  animator			animator
			*	@param  stateMachinePathHash	stateMachinePathHash
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
			{
				base.OnStateMachineEnter (animator, stateMachinePathHash);
				// All of these are cleared by AllDelegateClear in OnStateMachineExit, so each
				// entry must bind them again. They are bound before the early exits below, so they
				// stay bound even when the phase is skipped.
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.push_watch = PushWatch;
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.push_skill_open = PushSkillOpen;
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.push_skill_cansel = PushSkillCansel;
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.push_prophecy = PushProphecy;
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.push_skill_select = PushSkillSelect;
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.push_skill_close = PushClose;
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.push_prophecy_up_end = PushProphecyUpEnd;

				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.push_arcana_skill_decision = PushArcanaSkillDecision;
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.push_arcana_skill_cansel = PushArcanaSkillCansel;

				// The meter's victory button routes to PushVictory. That method sets this delegate
				// to null once the auto battle starts, so a second tap cannot start a second run.
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.victory_button = PushVictory;


				// 初期
				animator.SetInteger ("BattleStatus", 0);

				// リトル・アルカナサーバン
				if( AppGameData.temporary.arcana_battle_container.ResponseCode == 30022 ){
					// The container already carries response code 30022, so the UI is not opened.
					// BattleStatus 1 with NextState moves on at once.
					animator.SetInteger ("BattleStatus", 1);
					animator.SetTrigger ("NextState");
					return;
				}

				// 戦闘終了
				if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major && AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result == true){
					// A Major battle whose result is already fetched writes code 30022 into the
					// container, so later entries take the branch above. It then leaves the same
					// way.
					AppGameData.temporary.arcana_battle_container.ResponseCode = 30022;
					animator.SetInteger ("BattleStatus", 1);
					animator.SetTrigger ("NextState");
					return;
				}

				if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major){
					// Only Major battles show the count meter, with the capture meter set from
					// bigArcanaPlayerCount.
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.CountMeterOn();
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.SetCaptureMeter(AppGameData.temporary.arcana_battle_container.battle_environment.bigArcanaPlayerCount);
				}

				// Runs only after both early exits, so a skipped phase never slides the panels in
				// or hands taps to ArcanaSkillOpen through Sync.
				UserInterfaceOpen();

				// 再開対応
				if( AppGameData.temporary.arcana_battle_container.resume_state >= _ResumeState.in_battle ){
					foreach(ArcanaObject obj in AppGameData.temporary.arcana_battle_container.arcana_objects){
						// On resume, each arcana's move HP is set to its current HP and AddDamage
						// is called with 0, the same pair used for the enemy gauge further down.
						obj.parameter.SetMoveHp(obj.parameter.current_hp);
						obj.AddDamage (0);
					}
					// Started on the controller, which hosts coroutines for this behaviour.
					// ResumeStart yields once before acting, so its fades run after the rest of
					// this method has finished.
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.StartCoroutine(ResumeStart ());
				}

				// 敵がゲージ0で開始時の謎バグの応急処置
				if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major
					&& AppGameData.temporary.arcana_battle_container.battle_environment.current_round <= 0 ){
					// For a Major battle at round 0 or below, the enemy's move HP is reset from
					// battle_environment.enemy_hp and redrawn with a zero AddDamage.
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.enemy_arcana.parameter.SetMoveHp(AppGameData.temporary.arcana_battle_container.battle_environment.enemy_hp);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.enemy_arcana.AddDamage(0);
				}

				//プロフェシーの加算。敵異常攻撃や冥王弾の被弾時でのプロフェシー加算演出を行う
				if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major) 
				{
					if (AppGameData.temporary.arcana_battle_container.is_add_prophecyCount) 
					{
						// The flag is consumed before the animation starts, so re-entering the
						// state does not play the prophecy-up again.
						AppGameData.temporary.arcana_battle_container.is_add_prophecyCount = false;

						StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.current_prophecy_point = AppGameData.temporary.arcana_battle_container.prophecyCount;
						// The container's count is clamped to 0..3. For example, 5 becomes 3 and
						// -1 becomes 0.
						StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.current_prophecy_point = Mathf.Clamp(StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.current_prophecy_point, 0, 3);

						foreach (ArcanaCardObject arcana in StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_party.card_list) {
							// All buttons are disabled and the meter is hidden for the prophecy-up
							// animation. PushProphecyUpEnd enables the command buttons again and
							// brings the meter back when it ends.
							arcana.ActiveAllButton (false);
						}
						StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.ActiveAllButton (false);
						StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.PlayProphecyUp ();
						StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide(BattleObjectBase.HideStates.MoveHide);
					}
				} 
				else if( animator.GetInteger ("TotalTurn") > 0 && AppGameData.temporary.arcana_battle_container.abs_prophecy_authority ){
					foreach (ArcanaCardObject arcana in StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_party.card_list) {
						arcana.ActiveAllButton (false);
					}
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.AddProphecyPoint ();
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.ActiveAllButton (false);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.PlayProphecyUp ();
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide(BattleObjectBase.HideStates.MoveHide);
				} else {
					// With no prophecy animation, the victory meter shows the simulator's
					// percentage right away. The animated branches defer this to
					// PushProphecyUpEnd.
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.SetVictryMeter(StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.simulater.GetVictoryPercentage ());
				}
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  ステートから出るときに呼ばれます
			*	@param  animator			animator
			*	@param  stateMachinePathHash	stateMachinePathHash
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
			{
				base.OnStateMachineExit (animator, stateMachinePathHash);
				foreach(ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects)
				{
					// Every arcana loses its delegates and buttons, and push_click is set to null,
					// so taps made while another state runs reach none of this class's handlers.
					arcana.AllDelegateClear ();
					arcana.ActiveAllButton (false);
					arcana.push_click = null;
				}
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.AllDelegateClear ();
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.AllDelegateClear ();
				// On leaving, the meter is fully hidden and its button disabled, while the command
				// panel is only half hidden.
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide(BattleObjectBase.HideStates.MoveHide);
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.MeterButton (false);
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.Hide (BattleObjectBase.HideStates.MoveHalfHide);
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  ステートに入ったときに呼ばれます
			*	@param  animator			animator
			*	@param  stateInfo	stateInfo
			*	@param  layerIndex  layerIndex
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				base.OnStateEnter (animator, stateInfo, layerIndex);
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  ステートで毎フレーム呼ばれます
			*	@param  animator			animator
			*	@param  stateInfo	stateInfo
			*	@param  layerIndex  layerIndex
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				base.OnStateUpdate (animator, stateInfo, layerIndex);
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  ステートから出た時に呼ばれます
			*	@param  animator			animator
			*	@param  stateInfo	stateInfo
			*	@param  layerIndex  layerIndex
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				base.OnStateExit (animator, stateInfo, layerIndex);
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  UI Open処理
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void UserInterfaceOpen()
			{
				//--------------------------------------------------
				// 戦闘開始演出スキップした場合はミドルアルカナUIを設定
				//--------------------------------------------------
				if(AppGameData.temporary.arcana_battle_container.startproduction_skiped == true)
				{
					// After a skipped opening, Display is applied and then MoveHideFast, for the
					// command panel and for the meter. The flag is reset below, so only the first
					// entry after the skip takes this path.
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.Hide (BattleObjectBase.HideStates.Display);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.Hide (BattleObjectBase.HideStates.MoveHideFast);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide (BattleObjectBase.HideStates.Display);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide (BattleObjectBase.HideStates.MoveHideFast);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.MeterButton (true);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_party.Hide (BattleObjectBase.HideStates.Display);
					AppGameData.temporary.arcana_battle_container.startproduction_skiped = false;
				}
				//--------------------------------------------------
				// ミドルアルカナUI Open
				//--------------------------------------------------
				else
				{
					// Normal path: the command panel and meter use MoveDisplay, and the party is
					// shown directly.
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.Hide (BattleObjectBase.HideStates.MoveDisplay);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide (BattleObjectBase.HideStates.MoveDisplay);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.MeterButton (true);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_party.Hide (BattleObjectBase.HideStates.Display);
				}
				// Runs on both paths, so status, HP, skills and tap handlers are refreshed on
				// every entry that opens the UI.
				Sync ();
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  同期処理
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void Sync()
			{
				foreach (ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects) 
				{
					arcana.SetDisplayStatus ();
					arcana.SyncHP ();
					arcana.SyncSkill (); 

					// From here a tap on any arcana opens its own skill through ArcanaSkillOpen,
					// until skill targeting or the prophecy path replaces the handler.
					arcana.push_click = ArcanaSkillOpen;

				}
				// 冥王
				if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major && AppGameData.temporary.arcana_battle_container.barrier_params != null ){
					//アニメーションさせる時はswitch
					AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp = AppGameData.temporary.arcana_battle_container.barrier_params[0].current_hp;
					// Only the first barrier entry is used, and the percentage is rounded up. For
					// example, temp_hp 1 with max_hp 300 gives 100×1/300 ≈ 0.33, which becomes 1,
					// so any remaining barrier shows at least 1.
					int t = Mathf.CeilToInt( ( 100.0f * AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp ) / AppGameData.temporary.arcana_battle_container.barrier_params[0].max_hp );
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.SetMajorBarrierMeter(t,false);
				}
			}
				
			//------------------------------------------------------------------------------
			/**
			*	@brief  Watchコマンド選択
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void PushWatch()
			{
				// Takes the non-prophecy route: it hides the meter, clears the probability flag,
				// sets Prophecy false, then fires NextState.
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide (BattleObjectBase.HideStates.MoveHide);
				//プロフェシーの計算を終了しボタン処理をリセット
				AppGameData.temporary.arcana_battle_container.is_prophecy_probability = false;
				_animator.SetBool ("Prophecy", false);
				_animator.SetTrigger ("NextState");
			}
				
			//------------------------------------------------------------------------------
			/**
			*	@brief  Skill Open処理
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void PushSkillOpen()
			{
				// 受付開始
				player_skill_command_open = true;
				// Starts a fresh selection with no required count and no picks. PushSkillSelect
				// sets the real count when a skill is chosen.
				player_skill_target_max = 0;
				player_skill_target_list.Clear ();
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  Skill キャンセル処理
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void PushSkillCansel()
			{
				// 受付終了
				player_skill_command_open = false;
				// クリアー
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.simulater.ResetPlayerSkill ();
				// After the simulator's player skill is reset, icons go off and push_click is set
				// to null. This method does not restore ArcanaSkillOpen, while PushClose does.
				foreach(ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects)
				{
					arcana.ActiveSelectIcon (false, false);
					arcana.push_click = null;
				}
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  Close処理
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void PushClose()
			{
				// 受付終了
				player_skill_command_open = false;

				foreach(ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects)
				{
					arcana.ActiveSelectIcon (false, false);
					// Unlike cancel, closing gives every arcana its skill-open tap back and drops
					// any partial picks.
					arcana.push_click = ArcanaSkillOpen;
				}

				player_skill_target_max = 0;
				player_skill_target_list.Clear ();
			}
				
			//------------------------------------------------------------------------------
			/**
			*	@brief  Skill選択
			*	@param  skill_id
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void PushSkillSelect(int skill_id)
			{
				// The lookup comes before the id check, but its result is only used after the
				// early return.
				SkillData skill = SkillManager.GetSkillData (skill_id);
				
				// リアル・MP回復の場合
				if( skill_id == AppGameData.temporary.arcana_battle_container.use_player_skill ){
					// Choosing the skill id stored in use_player_skill records player action 0 and
					// starts no targeting.
					AppGameData.temporary.arcana_battle_container.SetPlayerAction( 0 );
					return;
				}
				//対象スキルのTargetを取得
				List<int> targets = SkillManager.GetPlayerSelectTarget(skill);
				// skill.target serves two purposes: it is the count of targets to pick, and it is
				// compared with BattleSideType.Player to mean the whole party.
				player_skill_target_max = skill.target;
				player_skill_target_list.Clear ();
				// Leftover ArcanaSkillOpen handlers and target lambdas from an earlier skill are
				// removed, so only the handlers set below can fire.
				foreach(ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects)
				{
					arcana.push_click = null;
					arcana.AllDelegateClear ();
				}
				//--------------------------------------------------
				// マジカル・MP回復の特殊処理
				//--------------------------------------------------
				if (skill.type == (int)SkillType.MPRecoveryShare) 
				{
					// MP-share skills go through the confirmation dialog as a party skill, with no
					// per-arcana picking.
					skill.target = (int)BattleSideType.Player;


					// The dialog calls this with a flag. A flag of 0 is passed back to
					// ConfirmationSelect and nothing is decided. Any other value stores
					// skill.value as player_mp_recovery, registers an MPRecovery action under
					// skill.id, and then runs the same reset as a committed pick.
					Academy.UI.ButtonTemplate.DelegateFlag result = (int flag) => 
					{
						if( flag == 0 ){
							StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.ConfirmationSelect( flag );
							return;
						}
						AppGameData.temporary.arcana_battle_container.player_mp_recovery = skill.value;
						StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.simulater.SetPlayerMPrecoverAction(skill.id, SkillType.MPRecovery);
						StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.DecisionPlayerSkill ();
						foreach(ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects)
						{
							arcana.ActiveSelectIcon (false, false);
							arcana.push_click = null;
							arcana.AllDelegateClear ();
							arcana.push_click = ArcanaSkillOpen;
						}

						player_skill_target_max = 0;
						player_skill_target_list.Clear ();
						// The reset gives taps back to ArcanaSkillOpen, empties the targeting
						// fields and calls SkillOutAreaSelect(-1), so the next skill starts clean.
						StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.SkillOutAreaSelect (-1);
						player_skill_command_open = false;
						return;
					};
					// The dialog receives the user's max MP and the command panel's current MP
					// alongside the skill and callback. Nothing is decided until it calls result.
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.skill_confirmation.SetPlayerSkillData(StateMachine.SceneStateMachine<ArcanaBattleController>.controller , skill , result, GameSystem.user.battle_param.max_mp, StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.current_mp );
					return;
				}
				

				// 味方全体の場合はそのまま
				if (player_skill_target_max == (int)BattleSideType.Player) 
				{
					// Whole-party skills use the targets from GetPlayerSelectTarget unchanged once
					// confirmed, following the same flag rule as the MP branch.
					Academy.UI.ButtonTemplate.DelegateFlag result = (int flag) => 
					{
						if( flag == 0 ){
							StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.ConfirmationSelect( flag );
							return;
						}
						StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.simulater.SetPlayerSkill (targets, skill_id);
						StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.DecisionPlayerSkill ();
						foreach(ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects)
						{
							arcana.ActiveSelectIcon (false, false);
							arcana.push_click = null;
							arcana.AllDelegateClear ();
							arcana.push_click = ArcanaSkillOpen;
						}

						player_skill_target_max = 0;
						player_skill_target_list.Clear ();
						StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.SkillOutAreaSelect (-1);
						player_skill_command_open = false;
						return;
					};
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.skill_confirmation.SetPlayerSkillData(StateMachine.SceneStateMachine<ArcanaBattleController>.controller , skill , result, GameSystem.user.battle_param.max_mp, StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.current_mp );
					return;
				}
					
				// 個別指定はアイデンティファイ立ち上げ
				foreach(int battle_id in targets)
				{
					// Each battle id is used as an index into arcana_objects, so the ids must
					// match positions in that list. Every candidate shows its icon with the second
					// flag true until it is picked.
					AppGameData.temporary.arcana_battle_container.arcana_objects [battle_id].ActiveSelectIcon (true,true);
					AppGameData.temporary.arcana_battle_container.arcana_objects [battle_id].push_click = (int battle_id_back) => 
					{
						// Taps are ignored once the list is already longer than the required
						// count.
						if( player_skill_target_max < player_skill_target_list.Count ) return;
						// A tap toggles: the first tap adds the id, flips its icon and plays sound
						// and effect, and a second tap removes it and restores the icon. For
						// example, with a target count of 2, tapping 3 then 5 gives [3,5] and
						// commits, while tapping 3 twice leaves [].
						if (!player_skill_target_list.Contains (battle_id_back)) {
							player_skill_target_list.Add (battle_id_back);
							AppGameData.temporary.arcana_battle_container.arcana_objects [battle_id_back].ActiveSelectIcon (true,false);
							CRI.AtomAudioPlayer.Play("BATTLE_TARGET_SELECT");
							StateMachine.SceneStateMachine<ArcanaBattleController>.controller.effect_manager.BattleEffectPlay("ef_battle_skill_selection", battle_id_back, true, 2f, false);
						} else {
							player_skill_target_list.Remove (battle_id_back);
							AppGameData.temporary.arcana_battle_container.arcana_objects [battle_id_back].ActiveSelectIcon (true,true);
						}
						// When the count is reached, the picks go to the simulator first and are
						// cleared afterwards, along with the rest of the reset.
						if( player_skill_target_max == player_skill_target_list.Count ){
							StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.simulater.SetPlayerSkill (player_skill_target_list, skill_id);
							StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.DecisionPlayerSkill ();
							foreach (ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects) {
								arcana.ActiveSelectIcon (false, false);
								arcana.push_click = null;
								arcana.AllDelegateClear ();
								arcana.push_click = ArcanaSkillOpen;
							}
							
							player_skill_target_max = 0;
							player_skill_target_list.Clear ();
							StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.SkillOutAreaSelect (-1);
							player_skill_command_open = false;
						}
					};
				}
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  アルカナスキル表示
			*	@param  index
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void ArcanaSkillOpen( int index )
			{
				// Ignored while a player skill is collecting targets, so a tap there goes only to
				// a pick lambda.
				if (player_skill_command_open == true)
					return;
				// If this arcana is already set to use its skill, the tap cancels that with
				// UseArcanaSkill(false) instead of opening the panel.
				if( AppGameData.temporary.arcana_battle_container.arcana_objects[index].parameter.use_skill == true ){
					AppGameData.temporary.arcana_battle_container.arcana_objects[index].UseArcanaSkill(false);
					return;
				}

				//スキルの使用人数無制限に対応する為、事前に全キャラのデリゲートをnull
				foreach (ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects) {
					// Every tap is removed while the panel is open. PushArcanaSkillDecision and
					// PushArcanaSkillCansel give them back, so this pair must follow each open.
					arcana.push_click = null;
				}
				
				Debug.Log (string.Format ("Index:{0} Skill Push", index));
				ArcanaObject tmp_obj= AppGameData.temporary.arcana_battle_container.arcana_objects[index];


				// The panel shows the last entry of the arcana's skill_data, so that list must not
				// be empty. GetSkillMax supplies the limit.
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.OpenArcanaSkill (index, tmp_obj.arcana.skill_data[tmp_obj.arcana.skill_data.Count-1], AppGameData.temporary.arcana_battle_container.arcana_objects[index].GetSkillMax ());
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  アルカナスキル使用
			*	@param  index
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void PushArcanaSkillDecision( int index )
			{
				// Confirms the skill for this arcana, then gives every arcana its skill-open tap
				// back.
				AppGameData.temporary.arcana_battle_container.arcana_objects[index].UseArcanaSkill (true);
				//スキルの使用人数無制限に対応する為、戻った時点で全キャラのデリゲートをActive
				foreach (ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects) {
					arcana.push_click = ArcanaSkillOpen;
				}
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  アルカナスキルキャンセル
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void PushArcanaSkillCansel()
			{
				//スキルの使用人数無制限に対応する為、戻った時点で全キャラのデリゲートをActive
				foreach (ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects) {
					// Cancelling only restores the taps that ArcanaSkillOpen removed and changes
					// no skill flags.
					arcana.push_click = ArcanaSkillOpen;
				}
			}
			
			//------------------------------------------------------------------------------
			/**
			*	@brief  Prophecyアップ演出終了
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void PushProphecyUpEnd()
			{
				
				// プロフェシー表示
				foreach (ArcanaCardObject arcana in StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_party.card_list) {
					// Ends the lockout set at entry. Party card buttons stay off, while command
					// buttons return, the prophecy button is refreshed and the meter comes back
					// with the victory percentage.
					arcana.ActiveAllButton (false);
				}
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.ActiveAllButton (true);
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.UpdataProphecyButton ();
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide(BattleObjectBase.HideStates.MoveDisplay);
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.SetVictryMeter (StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.simulater.GetVictoryPercentage ());
			}
				
			//------------------------------------------------------------------------------
			/**
			*	@brief  Prophecyコマンド選択
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void PushProphecy()
			{
				// The button controller moves to its next layer and arcana taps are removed, then
				// Prophecy true with NextState takes the prophecy route.
				GameSystem.button_controller.NextLayer ();
				foreach(ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects)
				{
					arcana.push_click = null;
				}
				_animator.SetBool ("Prophecy", true);
				_animator.SetTrigger ("NextState");
			}
				
			//------------------------------------------------------------------------------
			/**
			*	@brief  勝利送りクリック
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void PushVictory()
			{
				// Major battles always fire Escape from the victory button.
				if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major ){
					_animator.SetTrigger ("Escape");
					return;
				}
				// Other battles fire Escape below 100 percent. At 100 or above, the rest of the
				// battle is played out automatically toward the result state.
				if (StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.simulater.GetVictoryPercentage () < 100) {
					_animator.SetTrigger ("Escape");
				} else {
					//アルカナ戦闘と内容が同じ為、専用処理とする」
					//勝利に入る前に何かと邪魔になるのでクリアー
					GameSystem.button_controller.NextLayer();
					// The effect movie, meter, command panel, arcana taps and all buttons are
					// cleared before the auto battle starts.
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.movie_player_effect.Stop();
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.movie_player_effect.gameObject.SetActive(false);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide (BattleObjectBase.HideStates.MoveHide);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.Hide (BattleObjectBase.HideStates.MoveHide);
					foreach(ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects)
					{
						arcana.push_click = null;
					}
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_command.ActiveAllButton (false);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.player_party.ActiveAllButton (false);
					// The auto battle runs at double speed. BattleAction sets the time scale back
					// to 1 after it finishes.
					GameSystem.scene_manager.SetTimeScale (2f);
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.StartCoroutine (BattleAction ());
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.victory_button = null;
					//戦闘中止を使用不可に設定
					AppGameData.temporary.arcana_battle_container.is_victory = true;
				}
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief プロフェシー中の相手動作計算
			*	@param  start_wait
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			IEnumerator ProphecySimulate(float start_wait)
			{
				// Only waits for start_wait seconds.
				yield return new WaitForSeconds (start_wait);
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief プロフェシー中の相手動作計算
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void ProphecyPushContinue()
			{
				// Starts ProphecySimulate with a 0.3 second wait on the controller.
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.StartCoroutine (ProphecySimulate (0.3f));
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief  プロフェシーの確率表示を終了しプロフェシーの表示に戻る
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private void ProphecyPushEnd()
			{
				
			}
				
			//------------------------------------------------------------------------------
			/**
			*	@brief  戦闘ルーチンの進行
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			IEnumerator BattleAction()
			{
				Debug.Log (AppGameData.temporary.arcana_battle_container.battle_stack.Count);
				// SetVictory runs before AutoBattle plays battle_stack. Yielding on the returned
				// coroutine holds this one until AutoBattle ends.
				StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.simulater.SetVictory ();
				yield return StateMachine.SceneStateMachine<ArcanaBattleController> .controller_.StartCoroutine(StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.AutoBattle(AppGameData.temporary.arcana_battle_container.battle_stack));
				// The time scale is restored before the wait, so the 2 second pause runs at normal
				// speed.
				GameSystem.scene_manager.SetTimeScale (1.0f);
				yield return new WaitForSeconds(2f);

				// リザルトステートに遷移させる
				_animator.SetInteger ("BattleStatus", 1);
				// Leaves with BattleStatus 1, the same exit the early-result paths at entry use.
				_animator.SetTrigger ("NextState");
			}

			//------------------------------------------------------------------------------
			/**
			*	@brief	再開の為のコルーチン
			*	@param  なし
			*	@return なし
			*/
			//------------------------------------------------------------------------------
			private IEnumerator ResumeStart()
			{
				// Yields once, so the body runs on a later frame, after OnStateMachineEnter has
				// returned.
				yield return true;
				// Battle and InBattle resumes set resume_state to out_battle, fade in from black
				// and hide the loading icon. InBattle also resets the command panel with
				// clear_isMove and SeeButton(0).
				if (AppGameData.temporary.arcana_battle_container.resume_state == _ResumeState.in_battle) {
					AppGameData.temporary.arcana_battle_container.resume_state = _ResumeState.out_battle;
					GameSystem.fade_controller.BackOff (FadeController.BackType.kBlack);
					GameSystem.fade_controller.FadeOn (FadeIndex.kLocal_Battle_Transition, 1f, Color.black);
					GameSystem.fade_controller.FadeIn (false, 0.3f);
					GameSystem.scene_manager.ActiveLoadingIcon (false);
				} else if (AppGameData.temporary.arcana_battle_container.resume_state == _ResumeState.in_battle_result) {
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller.player_command.clear_isMove ();
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller.player_command.SeeButton (0);
					AppGameData.temporary.arcana_battle_container.resume_state = _ResumeState.out_battle;
					GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
					GameSystem.fade_controller.FadeOn (FadeIndex.kLocal_Battle_Transition, 1f, Color.black);
					GameSystem.fade_controller.FadeIn(false,0.3f);
					GameSystem.scene_manager.ActiveLoadingIcon (false);
				} else if (AppGameData.temporary.arcana_battle_container.resume_state == _ResumeState.in_scenario) {
					// A Continue resume only resets the command panel. It neither changes
					// resume_state nor runs the fade.
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller.player_command.clear_isMove ();
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller.player_command.SeeButton (0);
				}
				yield break;
			}
		}
	}
}
