/*
 * Runs the action phase of an arcana battle as an Animator state. On entry it either plays a
 * locally simulated turn or, for battle type 2, asks the server for the round result, converts the
 * reply into turn stacks and plays the first of them. The work runs in coroutines started on
 * controller_; they play the stacks through controller_.ArcanaAction and EndArcanaAction, then
 * pick an outcome and report it to the Animator through the BattleStatus integer and the
 * NextState, Escape or Exit parameters. All battle data is shared through
 * AppGameData.temporary.arcana_battle_container, which these methods read and rewrite throughout.
 * Server errors and the continue dialog call back into the class through ErrorCodePopup and
 * battle_continue delegates.
 */
using UnityEngine;
using GameData = Academy.GameData;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using ArcanaObject = Academy.ArcanaBattle.ArcanaObject;
using Academy;
using UI = Academy.UI;
using Skill = Academy.Skill;

namespace Academy {

	namespace ArcanaBattle {

		/// <summary>
		/// Animator state behaviour whose controller_ is the ArcanaBattleController. Coroutines are
		/// started on controller_ rather than on this object, so they run on the controller.
		/// </summary>
		public class ArcanaBattle_State_BattlePhase_Action : StateMachine.SceneStateMachine<ArcanaBattleController> {

			private API.BattleEndAPIv2 api;
			private API.BattleEndRequestV2 post;
			private API.BattleEndResumeAPIv2 retryapi;

			/// <summary>
			/// True while BattleSupportCancelBattleEnd has a request in flight. BattleActionV2
			/// polls it every frame before moving on to the result, and AbnormalEnd clears it as
			/// well.
			/// </summary>
			private bool waitingFunc = false;

			// 逃走前の待機時間.
			[SerializeField]
			private float lose_wait_time_ = 1.5f;
			// コンティニュー表示までの時間.
			[SerializeField]
			private float continue_wait_time_ = 2f;

			/// <summary>
			/// Chooses between the server-driven path for battle type 2 and the locally simulated
			/// path for every other type. On the local path the simulation is started and saved as
			/// InBattle before the turn plays.
			/// </summary>
			public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
				base.OnStateEnter(animator, stateInfo, layerIndex);

				if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2){
					controller_.StartCoroutine(MajorRoundStartV2());
				}else{
					controller_.simulater.SimulateStart();

					ArcanaBattleResume.BattleSave(BattleResumeState.InBattle);

					controller_.simulater.SetStackOnec();
					// The continue dialog's callbacks are wired before BattleAction starts.
					// ContinueWait later shows that dialog, and its buttons land in Continue or
					// PushCancel.
					controller_.battle_continue.continue_complete = Continue;
					controller_.battle_continue.push_cancel = PushCancel;
					controller_.StartCoroutine(BattleAction());

					// Raises the player party's sort order for the duration of the action;
					// OnStateExit passes false to undo it.
					controller_.player_party.SetArcanaSortOder(0, true);
				}
			}

			/// <summary>
			/// Runs on every exit from the state, whatever outcome triggered it. It hides the
			/// battle info panel and shows the enemy name again for non-type-2 battles that were
			/// not won.
			/// </summary>
			public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
				base.OnStateExit(animator, stateInfo, layerIndex);

				controller_.battle_info.Hide(BattleObjectBase.HideStates.Hide);
				if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != 2 && !AppGameData.temporary.arcana_battle_container.battle_environment.is_win) {
					controller_.enemy_arcana.NameDisplay(true);
				}
				// Counts one turn per pass through this state, for example TotalTurn 3 becomes 4.
				_animator.SetInteger("TotalTurn", _animator.GetInteger("TotalTurn") + 1);
				controller_.player_party.SetArcanaSortOder(0, false);

				// Resets the chosen player action to 0 so the next command phase starts with none.
				AppGameData.temporary.arcana_battle_container.SetPlayerAction(0);
			}

			/// <summary>
			/// Type-2 round flow. If the stored response code is 30022 it only shows a popup. If no
			/// result has been received yet, it builds and posts the round request, retries on
			/// reconnect, and applies the reply to the container. It then splits the converted
			/// turns into one turn to play plus up to two prophecy turns, and plays them through
			/// BattleActionV2. If a result is already held, it either signals a win or ends through
			/// MajorEnd.
			/// </summary>
			private IEnumerator MajorRoundStartV2() {
				if (AppGameData.temporary.arcana_battle_container.ResponseCode == 30022)
				{
					API.ErrorCodeList.ErrorCodePopup(30022, 100, null, PushTimeOver);
					yield break;
				}

                // 次ターンのダメージ値をすでにAPIから受け取り済みなら、APIリクエストは送らない
                if (!AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result)
				{
					// -1 means no help arcana. Only a non-negative position stored in the
					// container is copied into the request.
					int helpArcanaDeckPos = -1;
					if (AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos > -1){
						helpArcanaDeckPos = AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos;
					}

					API.BattleEndAPIv2 api = new API.BattleEndAPIv2(controller_);
					API.BattleEndRequestV2 post = GetMajorRoundPostV2();
					if (helpArcanaDeckPos > -1) {
						post.pv2.helpArcanaDeckPos = helpArcanaDeckPos;
					}

					// The request's skill item list is rebuilt from current item usage. After a
					// successful reply, UsedItemCountReset clears those counts so they are not
					// sent twice.
					APIrequestSkillItem toSkillItemData = new APIrequestSkillItem();
					post.skillItemData.Clear();
					post.skillItemData = toSkillItemData.SetPostSkillItem(post.skillItemData);

					int error_code = 0;
					bool ReConnect = false;

					API.BattleTurn rdata = new API.BattleTurn();

					api.SetPostParam(post);
					yield return controller_.StartCoroutine (api.RequestToPost ());

					// Each pass waits RequestWaitTime while the API reports a retry. Any retry
					// marks ReConnect, so the whole coroutine is restarted through
					// ReconnectedRetry with ResponseCode set to -1, and the request is rebuilt
					// from the container's current state.
					while (api.ReTryFlg) {
						yield return new WaitForSeconds (api.RequestWaitTime);                        // 規定時間処理待ち
						ReConnect = true;
					}
					if (ReConnect) {
						AppGameData.temporary.arcana_battle_container.ResponseCode = -1;
						ReconnectedRetry ();
						yield break;
					}

					// Resolves one error code: the success body's code if present, otherwise the
					// error body's code, otherwise -1. A value of 0 means success.
					if (api == null) {
						error_code = -1;
					} else if (api.data != null) {
						error_code = api.data.code;
					} else if (api.error_data != null) {
						error_code = api.error_data.code;
					} else {
						error_code = -1;
					}
					if (error_code == 0) {
						rdata = api.data;

						// The token is replaced only by a non-empty one, so a reply without a
						// token keeps the previous token for the next request.
						if (rdata.token != null) {
							if (rdata.token.Length > 0) {
								AppGameData.temporary.arcana_battle_container.battle_environment.token = rdata.token;
							}
						}

						toSkillItemData.UsedItemCountReset();
						controller_.updatePlayerSkillQuantity(rdata.skillItem);

						// Because && binds tighter than ||, this reads as (rv2 is null and a
						// result is already held) or the stored response code is 30022. Either
						// case ends in the time-over popup.
						if (rdata.rv2 == null && AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result || AppGameData.temporary.arcana_battle_container.ResponseCode == 30022) 
						{
							API.ErrorCodeList.ErrorCodePopup(30022, 100, null, PushTimeOver);
							yield break;
						}

						AppGameData.temporary.arcana_battle_container.battle_environment.player_isUseSkill = false;
						AppGameData.temporary.arcana_battle_container.battle_environment.player_isUseSkill = rdata.rv2.isUseSkill;

						// Clearing the position after a successful send keeps GetMajorRoundPostV2
						// from asking for help again in the next round.
						if (AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos > -1) {
							AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos = -1;
						}

						//巫女のみ放ったターンはリカバリーアクション再生
						AppGameData.temporary.arcana_battle_container.player_mp_recovery = 0;
						// A negative add_mp is applied to the player's MP right away. Zero or
						// positive values are instead shown by inserting a recovery action into
						// the first turn further down.
						AppGameData.temporary.arcana_battle_container.player_mp_recovery = rdata.rv2.add_mp;
						if (rdata.rv2.add_mp < 0)
						{
							controller_.player_command.AddMp(AppGameData.temporary.arcana_battle_container.player_mp_recovery);
						}

						AppGameData.temporary.arcana_battle_container.autoProphecy = rdata.rv2.autoProphecy;
						AppGameData.temporary.arcana_battle_container.autoProphecyProbability = rdata.rv2.autoProphecyProbability;
						AppGameData.temporary.arcana_battle_container.prophecyCount = rdata.rv2.prophecyCount;
						// current_prophecyCount was captured from the player's prophecy points
						// when the request was built. For example, 2 before the request and 3 in
						// the reply sets the flag. This code never sets it back to false.
						if (AppGameData.temporary.arcana_battle_container.current_prophecyCount < AppGameData.temporary.arcana_battle_container.prophecyCount) {
							AppGameData.temporary.arcana_battle_container.is_add_prophecyCount = true;
						}

						//BattlePlayerCountが多い呪印ならそちらに差し替え
						if (rdata.rv2.battlePlayerCount > AppGameData.temporary.arcana_battle_container.battle_environment.bigArcanaPlayerCount) {
							AppGameData.temporary.arcana_battle_container.battle_environment.bigArcanaPlayerCount = rdata.rv2.battlePlayerCount;
						}

						List<GameData.BattleTurnStack> battle_stack = new List<GameData.BattleTurnStack>();
						APIresponseToStack exchange = new APIresponseToStack();
						// A non-empty stack is converted and split. An empty or missing stack goes
						// to the else branch, which treats it as either a finished win or an
						// error.
						if ((rdata.rv2.all_stack != null) && (rdata.rv2.all_stack.Count > 0)) {

							battle_stack = exchange.ToStack(rdata.rv2);

							//周回予言用のスタックに代入、ターンスタックから予言分取り除く
							AppGameData.temporary.arcana_battle_container.battle_stack.Clear();
							if((battle_stack != null) && (battle_stack.Count > 0))
							{
								// When MP was gained and no player skill was chosen (id 0, or the
								// default 1 that GetMajorRoundPostV2 sends), a plain recovery
								// action is put at the front of the first turn so it plays before
								// any arcana action. player_mp_recovery is at least 1 here, so
								// SetPlayerNoneAction does not return null.
								if((rdata.rv2.add_mp >= 1) && (AppGameData.temporary.arcana_battle_container.playerSkillId <= 1))
								{
									GameData.BattleTurnActionStack action_stack = new GameData.BattleTurnActionStack();
									action_stack = SetPlayerNoneAction();

									if(action_stack != null)
									{
										AppGameData.temporary.arcana_battle_container.player_mp_recovery = rdata.rv2.add_mp;
										battle_stack[0].action_stack.Insert(0, action_stack);
									}
								}
								// sd is read only inside the next condition. Because &&
								// short-circuits, sd.type is only evaluated once add_mp is 0 and
								// the skill id is 10001 or more.
								int skill_id = AppGameData.temporary.arcana_battle_container.playerSkillId;
								Skill.SkillData sd = Skill.SkillManager.GetSkillData(skill_id);
								// Skill ids of 10001 and above get a recovery action built for
								// that skill in two cases: skill type 47 with no MP gained, or any
								// skill with MP gained. Ids from 2 to 10000 get no inserted
								// action.
								if((rdata.rv2.add_mp == 0) && 
									(AppGameData.temporary.arcana_battle_container.playerSkillId >= 10001) && 
									(sd.type == 47) )
								{
									GameData.BattleTurnActionStack action_stack = new GameData.BattleTurnActionStack();
									action_stack = SetPlayerMPrecoverAction(AppGameData.temporary.arcana_battle_container.playerSkillId);

									if(action_stack != null)
									{
										AppGameData.temporary.arcana_battle_container.player_mp_recovery = rdata.rv2.add_mp;
										battle_stack[0].action_stack.Insert(0, action_stack);
									}
								}
								else if ((rdata.rv2.add_mp >= 1) && (AppGameData.temporary.arcana_battle_container.playerSkillId >= 10001)) {
									GameData.BattleTurnActionStack action_stack = new GameData.BattleTurnActionStack();
									action_stack = SetPlayerMPrecoverAction(AppGameData.temporary.arcana_battle_container.playerSkillId);

									if(action_stack != null){
										AppGameData.temporary.arcana_battle_container.player_mp_recovery = rdata.rv2.add_mp;
										battle_stack[0].action_stack.Insert(0,action_stack);
									}
								}

								// The list was cleared above, so inserting at 0 makes this turn
								// its only element.
								AppGameData.temporary.arcana_battle_container.battle_stack.Insert(0, battle_stack[0]);
								battle_stack.RemoveAt(0);
							}

							AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Clear();
							if((battle_stack != null) && (battle_stack.Count > 0))
							{
								AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Add(battle_stack[0]);
								battle_stack.RemoveAt(0);
								if((battle_stack != null) && (battle_stack.Count > 0))
								{
									AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Add(battle_stack[0]);
									battle_stack.RemoveAt(0);
								}
							}
						} 
						else {

							// error_code is 0 in this branch. A held winning result moves on as a
							// win; anything else shows the popup and escapes through PushErrorEnd.
							if (AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result && AppGameData.temporary.arcana_battle_container.battle_environment.is_win) {
								AppGameData.temporary.major_arcana_win_ = true;
								AppGameData.temporary.arcana_battle_container.battle_environment.is_win = true;
								_animator.SetInteger("BattleStatus", 1);
								_animator.SetTrigger("NextState");
								yield break;
							}
							API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, PushErrorEnd);
							yield break;
						}

						// Plays only if a turn was stored. Before playing it refreshes the
						// attacking and joining players, reloads player skills and re-wires the
						// continue callbacks.
						if(AppGameData.temporary.arcana_battle_container.battle_stack.Count > 0)
						{
							controller_.major_info.SetAttackPlayer();
							controller_.major_info.SetJoiningPlayer();
							controller_.simulater.ReloadPlayerSkill();
							controller_.battle_continue.continue_complete = Continue;
							controller_.battle_continue.push_cancel = PushCancel;
							yield return controller_.StartCoroutine(BattleActionV2(rdata));

							controller_.player_party.SetArcanaSortOder(0, true);

							// BattleActionV2 may already have fired its own trigger; this repeats
							// the win signal when the container holds a winning result.
							if (AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result && AppGameData.temporary.arcana_battle_container.battle_environment.is_win) {
								AppGameData.temporary.major_arcana_win_ = true;
								AppGameData.temporary.arcana_battle_container.battle_environment.is_win = true;
								_animator.SetInteger("BattleStatus", 1);
								_animator.SetTrigger("NextState");
								yield break;
							}
						}
					}
					else {
						API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, PushErrorEnd);
						yield break;
					}
				}
				else
				{
					// A result is already held, so no request is sent. A win goes to the next
					// state, and anything else shows the end message.
					if (AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result && AppGameData.temporary.arcana_battle_container.battle_environment.is_win) {
						AppGameData.temporary.major_arcana_win_ = true;
						AppGameData.temporary.arcana_battle_container.battle_environment.is_win = true;
						_animator.SetInteger("BattleStatus", 1);
						_animator.SetTrigger("NextState");
						yield break;
					}
					CRI.AtomAudioPlayer.StopBGM();
					controller_.StartCoroutine (MajorEnd());
				}
			}

			/// <summary>
			/// Starts a fresh MajorRoundStartV2. The caller ends itself right after with yield
			/// break, so only one copy keeps running.
			/// </summary>
			void ReconnectedRetry()
			{
				controller_.StartCoroutine(MajorRoundStartV2());
			}

			/// <summary>
			/// Retry entry for BattleSupportCancelBattleEnd, started as a new coroutine in the same
			/// way as ReconnectedRetry.
			/// </summary>
			void ReconnectedRetryBattleSupportCancelBattleEnd()
			{
				controller_.StartCoroutine(BattleSupportCancelBattleEnd());
			}

			/// <summary>
			/// Sends a round that plays nothing and rejects help (rejectHelp 1, helpArcanaDeckPos
			/// -1). On a retry, waitingFunc stays true and the restarted copy clears it, so the
			/// polling loop in BattleActionV2 keeps waiting through the retry.
			/// </summary>
			private IEnumerator BattleSupportCancelBattleEnd()
			{
				waitingFunc = true;

				yield return new WaitForEndOfFrame();
				// The help position is cleared before makeNoneRoundPostV2 runs, so that method
				// does not copy a position into the request.
				AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos = -1;

				API.BattleEndAPIv2 api = new API.BattleEndAPIv2(controller_);
				API.BattleEndRequestV2 post = makeNoneRoundPostV2();
				post.pv2.helpArcanaDeckPos = -1;
				post.pv2.rejectHelp = 1;

				int error_code = 0;
				bool ReConnect = false;

				API.BattleTurn rdata = new API.BattleTurn();

				api.SetPostParam (post);
				yield return controller_.StartCoroutine (api.RequestToPost ());

				while (api.ReTryFlg) {
					yield return new WaitForSeconds (api.RequestWaitTime);   // 規定時間処理待ち
					ReConnect = true;
				}
				if (ReConnect) {
					AppGameData.temporary.arcana_battle_container.ResponseCode = -1;
					ReconnectedRetryBattleSupportCancelBattleEnd ();
					yield break;
				}

				if (api == null) {
					error_code = -1;
				} else if (api.data != null) {
					error_code = api.data.code;
				} else if (api.error_data != null) {
					error_code = api.error_data.code;
				} else {
					error_code = -1;
				}

				//支援呪印キャンセル戦闘終わり&戦闘病棟側がキャンセルを先に処理できていた場合、次の進行を中止
				if (api.data != null && api.data.code == -999) {
					waitingFunc = false;
					yield break;
				}

				// The popup does not stop this coroutine. Execution falls through and clears
				// waitingFunc below like every other outcome, and AbnormalEnd runs later from the
				// popup.
				if (error_code == -1) {
					//何もできないのでエラーメッセージで強制終了
					API.ErrorCodeList.ErrorCodePopup(20000, 100, null, AbnormalEnd);
				}

				//成功でも失敗でもgetResultへ
				if (error_code == 0) {
					waitingFunc = false;
					yield break;
				}

				//エラーの場合も普段通りの流し
				waitingFunc = false;
				yield break;
			}

			/// <summary>
			/// Popup callback for the -1 case. It stops the music, starts four texture loads on the
			/// scene manager rather than on this state, and switches to the MyRoom scene.
			/// </summary>
			private void AbnormalEnd(int Flag){
				waitingFunc = false;

				CRI.AtomAudioPlayer.StopBGM();
				GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.DailyPrint));
				GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.Divination));
				GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.Header));
				GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.NoticeInfo));

				for(float i=6.0f;i>0.0f;i-= Time.deltaTime){}

				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.MyRoom);
			}

			/// <summary>
			/// CheckBattleEnd returns true when the round succeeded and no result is held yet,
			/// which means the battle continues. Any other case goes to MajorEnd; on an error code,
			/// CheckBattleEnd has already shown its popup as well.
			/// </summary>
			private IEnumerator MajorRoundActionEnd(API.BattleTurn data) {
				if (CheckBattleEnd(data)) {
					//予言呪印が返ってきてたらスタック代入
					GameData.ArcanaBattleContainer ABC = AppGameData.temporary.arcana_battle_container;
					if (ABC.is_startGetProphecyAPI){
						// Waits one frame at a time until getprophecy_recv is non-null. The
						// received prophecy turns, when present, replace the ones split off in
						// MajorRoundStartV2, and the received data and the flag are then cleared.
						while (ABC.battle_environment.getprophecy_recv == null){
							yield return new WaitForEndOfFrame();
						}
						if (ABC.battle_environment.getprophecy_recv.prophecy_turn_stack != null){
							ABC.prophecy_turn_stack = ABC.battle_environment.getprophecy_recv.prophecy_turn_stack;
						}
						ABC.battle_environment.getprophecy_recv = null;
						ABC.is_startGetProphecyAPI = false;
					}

					_animator.SetTrigger("NextState");
				} else {
					CRI.AtomAudioPlayer.StopBGM();
					controller_.StartCoroutine (MajorEnd());
				}
			}

			/// <summary>
			/// Results: code 0 with no result held is true, code 0 with a result held is false, and
			/// any other code shows an error popup that escapes through PushErrorEnd and returns
			/// false.
			/// </summary>
			private bool CheckBattleEnd(API.BattleTurn data) {

				if (data.code == 0 && !AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result) {
					return true;
				} else if (data.code == 0 && AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result) {
					return false;
				} else {
					int error_code = data.code;
					API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, PushErrorEnd);
					return false;
				}
			}
			
			private class DieArcana{
				public int id;
				public int order;
				public bool is_resuscitation;
			}

			//生死をパラメータから全部最新の値に更新する
			private IEnumerator SetVictoryWithParam(API.BattleTurn api){

				//初期化から現在値代入
				Mathf.Clamp(AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp, 0, AppGameData.temporary.arcana_battle_container.barrier_params[0].max_hp);
				AppGameData.temporary.arcana_battle_container.barrier_params[0].current_hp = AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp;
				// The meter shows a rounded-up percentage. For example, temp 250 of max 1000 gives
				// 25, and temp 1 of max 1000 gives ceil(0.1), which is 1.
				int parsent = Mathf.CeilToInt((100.0f * AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp / AppGameData.temporary.arcana_battle_container.barrier_params[0].max_hp));
				controller.meter.SetMajorBarrierMeter(parsent, false);

				// These early exits return before any slot is touched, so the server HP check at
				// the end is skipped too.
				if(AppGameData.temporary.arcana_battle_container.battle_stack == null){
					yield break;
				}
				if (AppGameData.temporary.arcana_battle_container.battle_stack[0].param_stack == null) {
					yield break;
				}
				if (AppGameData.temporary.arcana_battle_container.battle_stack[0].param_stack.Count <= 0) {
					yield break;
				}

				for(int i = 0; i < AppGameData.temporary.arcana_battle_container.battle_stack[0].param_stack.Count; i++){

					int battle_id = AppGameData.temporary.arcana_battle_container.battle_stack [0].param_stack [i].battle_id;
					//battle_idが想定外の値ならスキップ
					if (battle_id < 0 || battle_id > 4) {
						continue;
					}

					//支援呪印なら最大HPを回復
					if(AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos > -1 && battle_id == AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos){

						//予言で変化する現在HP,現在順行値を初期化
						AppGameData.temporary.arcana_battle_container.arcana_params[battle_id].current_hp = AppGameData.temporary.arcana_battle_container.arcana_params[battle_id].GetMaxHp();
						Mathf.Clamp(AppGameData.temporary.arcana_battle_container.arcana_params[battle_id].current_hp, 1, AppGameData.temporary.arcana_battle_container.arcana_params[battle_id].GetMaxHp());
						AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].parameter.SetMaxHp(AppGameData.temporary.arcana_battle_container.arcana_params[battle_id].GetMaxHp());
						AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].parameter.SetTempHp(AppGameData.temporary.arcana_battle_container.arcana_params[battle_id].GetMaxHp());
						AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].parameter.receive_skills.Clear();
						AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].parameter.t_receive_skills.Clear();
						AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].parameter.use_skill = false;
						AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].SyncReceiveSkills(new List<Skill.SkillData>());
						AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].SetDisplayStatus();

					}else{
						//予言で変化する最大HP
						AppGameData.temporary.arcana_battle_container.arcana_params[battle_id].max_hp_ = AppGameData.temporary.arcana_battle_container.battle_stack [0].param_stack [i].max_hp_;
						AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].parameter.SetMaxHp(AppGameData.temporary.arcana_battle_container.arcana_params[battle_id].GetMaxHp());

						//予言によるHP回復（死亡時処理の前に）
						AppGameData.temporary.arcana_battle_container.arcana_params[battle_id].current_hp = AppGameData.temporary.arcana_battle_container.battle_stack [0].param_stack [i].current_hp;

						//予言で変化する現在順行値
						AppGameData.temporary.arcana_battle_container.arcana_params[battle_id].current_skill_point_ = AppGameData.temporary.arcana_battle_container.battle_stack [0].param_stack [i].current_skill_point_;
						// The snapshot's skill point is written as both the temporary and the
						// current value, so the two stay equal after the turn.
						AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].parameter.SetTempSkillPoint(AppGameData.temporary.arcana_battle_container.battle_stack [0].param_stack [i].current_skill_point_);
						AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].parameter.SetCurrentSkillPoint(AppGameData.temporary.arcana_battle_container.battle_stack [0].param_stack [i].current_skill_point_);
						AppGameData.temporary.arcana_battle_container.arcana_objects[battle_id].parameter.use_skill = false;
					}
				}

				// This uses the server's reported HP, so a win is recorded even if the local slot
				// still shows HP.
				if(api.arcana.hp <= 0){
					AppGameData.temporary.arcana_battle_container.battle_environment.is_win = true;
					AppGameData.temporary.arcana_battle_container.arcana_params[4].current_hp = 0;
					AppGameData.temporary.arcana_battle_container.arcana_params[4].SetTempHp(0);
				}

				// Yielding a plain value makes Unity resume the caller on the next frame.
				yield return true;
			}

			/// <summary>
			/// Builds the round request from container state and also changes that state. It resets
			/// useProphecy to 0, records the current prophecy points for the check in
			/// MajorRoundStartV2, and rebuilds useDeathblowArcanaIds. A skill id of 0 or less is
			/// sent as 1 with no targets.
			/// </summary>
			private API.BattleEndRequestV2 GetMajorRoundPostV2() {

				API.BattleEndRequestV2 post = new API.BattleEndRequestV2();

				post.token = AppGameData.temporary.arcana_battle_container.battle_environment.token;
				post.bigArcanaBattleId = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;
				post.type = AppGameData.temporary.arcana_battle_container.battle_environment.battle_type;

				if(AppGameData.temporary.arcana_battle_container.useProphecy > 0){
					post.pv2.useProphecy = AppGameData.temporary.arcana_battle_container.useProphecy;
				}
				AppGameData.temporary.arcana_battle_container.useProphecy = 0;
				AppGameData.temporary.arcana_battle_container.current_prophecyCount = controller_.player_command.current_prophecy_point;

				if (AppGameData.temporary.arcana_battle_container.playerSkillId > 0) {
					post.pv2.playerSkillId = AppGameData.temporary.arcana_battle_container.playerSkillId;
					post.pv2.playerSkillTargertArcanaIds = AppGameData.temporary.arcana_battle_container.playerSkillTargertArcanaIds;
				}else{
					post.pv2.playerSkillId = 1;
				}
				AppGameData.temporary.arcana_battle_container.useDeathblowArcanaIds.Clear();
				// Collects the index of every arcana object whose use_skill is set. For example,
				// objects 0 and 2 set gives [0, 2].
				for (int i = 0; i < AppGameData.temporary.arcana_battle_container.arcana_objects.Count; i++) {
					if (AppGameData.temporary.arcana_battle_container.arcana_objects[i].parameter.use_skill) {
						AppGameData.temporary.arcana_battle_container.useDeathblowArcanaIds.Add(i);
					}
				}

				post.pv2.useDeathblowArcanaIds = AppGameData.temporary.arcana_battle_container.useDeathblowArcanaIds;

				if(AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos > -1){
					post.pv2.helpArcanaDeckPos = AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos;
				}

				return post;
			}

			/// <summary>
			/// Same header and prophecy handling as GetMajorRoundPostV2, but it always sends skill
			/// 1 with an empty deathblow list and no targets.
			/// </summary>
			private API.BattleEndRequestV2 makeNoneRoundPostV2() {
				API.BattleEndRequestV2 post = new API.BattleEndRequestV2();

				post.token = AppGameData.temporary.arcana_battle_container.battle_environment.token;
				post.bigArcanaBattleId = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;
				post.type = AppGameData.temporary.arcana_battle_container.battle_environment.battle_type;

				if(AppGameData.temporary.arcana_battle_container.useProphecy > 0){
					post.pv2.useProphecy = AppGameData.temporary.arcana_battle_container.useProphecy;
				}
				AppGameData.temporary.arcana_battle_container.useProphecy = 0;
				AppGameData.temporary.arcana_battle_container.current_prophecyCount = controller_.player_command.current_prophecy_point;

				post.pv2.playerSkillId = 1;
				AppGameData.temporary.arcana_battle_container.useDeathblowArcanaIds.Clear();
				post.pv2.useDeathblowArcanaIds = AppGameData.temporary.arcana_battle_container.useDeathblowArcanaIds;

				if(AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos > -1){
					post.pv2.helpArcanaDeckPos = AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos;
				}

				return post;
			}

			/// <summary>
			/// Builds a single zero-damage action for actor 5 that targets slot 4 with skill 1 and
			/// receive type 32. It returns null only when player_mp_recovery is negative.
			/// </summary>
			public GameData.BattleTurnActionStack SetPlayerNoneAction(){

				if(AppGameData.temporary.arcana_battle_container.player_mp_recovery < 0)
				{
					return null;
				}

				GameData.BattleSkillStack skill_stack = new GameData.BattleSkillStack();

				int skill_id = 1;	//スキルだけど区別はつけない
				int target_type = 2;	//巫女

				// The loop runs exactly once (cnt is 1), producing one action with one reaction.
				for (int i = 0, cnt = 1; i < cnt; ++i) {

					GameData.BattleActionStack acction_stack = new GameData.BattleActionStack();
					acction_stack.skill_num = 0;
					acction_stack.skill_id = skill_id;
					acction_stack.skill_difficulty = 0;
					acction_stack.damage = 0;
					acction_stack.damage_minimum = false;
					acction_stack.target_type = target_type;
					acction_stack.targets.Add(4);	//巫女は４
					acction_stack.damage_swing = 100;
					acction_stack.priority = 0;   //優先順位アクション

					skill_stack.actions.Add(acction_stack);

					GameData.BattleReactionStack react = new GameData.BattleReactionStack();
					react.id = 4;

					acction_stack.reactions.Add(react);
				}

				GameData.BattleTurnActionStack action_one = new GameData.BattleTurnActionStack();

				action_one.id = 5;	//巫女は５
				action_one.action_count = 1;
				action_one.receive_skill_type.Add(32);	//マイナス解放アクション
				action_one.skills.Add(skill_stack);

				return action_one;
			}

			/// <summary>
			/// Same shape as SetPlayerNoneAction, but it uses the given skill id and receive type
			/// 47, and it never returns null.
			/// </summary>
			public GameData.BattleTurnActionStack SetPlayerMPrecoverAction(int skill_id){

				GameData.BattleSkillStack skill_stack = new GameData.BattleSkillStack();

				int target_type = 2;	//巫女

				for (int i = 0, cnt = 1; i < cnt; ++i) {

					GameData.BattleActionStack acction_stack = new GameData.BattleActionStack();
					acction_stack.skill_num = 0;
					acction_stack.skill_id = skill_id;
					acction_stack.skill_difficulty = 0;
					acction_stack.damage = 0;
					acction_stack.damage_minimum = false;
					acction_stack.target_type = target_type;
					acction_stack.targets.Add(4);	//巫女は４
					acction_stack.damage_swing = 100;
					acction_stack.priority = 0;   //優先順位アクション	//ไม่ลำดับความสำคัญ

					skill_stack.actions.Add(acction_stack);

					GameData.BattleReactionStack react = new GameData.BattleReactionStack();
					react.id = 4;

					acction_stack.reactions.Add(react);
				}

				GameData.BattleTurnActionStack action_one = new GameData.BattleTurnActionStack();

				action_one.id = 5;	//巫女は５	//Miko คือ 5
				action_one.action_count = 1;
				action_one.receive_skill_type.Add(47);	//พลัง MP（＋）スキル
				action_one.skills.Add(skill_stack);

				return action_one;
			}

			/// <summary>
			/// Error popup callback: stops the music and leaves through Escape with BattleStatus 2.
			/// The flag argument is ignored.
			/// </summary>
			private void PushErrorEnd(int flag){
				CRI.AtomAudioPlayer.StopBGM();
				_animator.SetInteger ("BattleStatus", 2);
				_animator.SetTrigger ("Escape");
			}

			/// <summary>
			/// Time-over popup callback: stops the music and moves on with BattleStatus 1, the same
			/// signal the win paths send.
			/// </summary>
			private void PushTimeOver(int flag) {
				CRI.AtomAudioPlayer.StopBGM();
				_animator.SetInteger("BattleStatus", 1);
				_animator.SetTrigger("NextState");
			}

			/// <summary>
			/// Plays each stored turn, stopping as soon as battle_finish is set after either the
			/// action stage or the end stage. It then applies the parameters and picks the first
			/// matching outcome in this order: enemy beaten, party wiped out, battle_finish,
			/// otherwise continue through MajorRoundActionEnd.
			/// </summary>
			private IEnumerator BattleActionV2(API.BattleTurn data){

				foreach (GameData.BattleTurnStack turn_data in AppGameData.temporary.arcana_battle_container.battle_stack) {
					yield return controller_.StartCoroutine(controller_.ArcanaAction(turn_data.action_stack, turn_data));
					if(controller_.battle_finish){
						break;
					}
					yield return controller_.StartCoroutine(controller_.EndArcanaAction(turn_data.end_stack, turn_data));
					if(controller_.battle_finish){
						break;
					}
				}

				//全部アニメし終えてからパラメータのセットをする
				yield return new WaitForEndOfFrame();
				yield return controller_.StartCoroutine(SetVictoryWithParam(data));
				yield return new WaitForEndOfFrame();

				bool major_arcana_win = false;

				//勝ち判定（体力０を見る）
				if (AppGameData.temporary.arcana_battle_container.battle_stack[0].param_stack != null) {
					ArcanaObject.Parameter enemy_param = new ArcanaObject.Parameter();
					// enemy_param is null when the first turn has no entry with battle_id 4, which
					// leaves major_arcana_win false.
					enemy_param = AppGameData.temporary.arcana_battle_container.battle_stack[0].param_stack.FirstOrDefault(a => a.battle_id == 4);

					// Both current and temporary HP must be 0 or below for this check to count as
					// a win.
					if (enemy_param != null && enemy_param.current_hp <= 0 && enemy_param.GetTempHp() <= 0) {
						major_arcana_win = true;
						AppGameData.temporary.arcana_battle_container.battle_environment.is_win = true;
						AppGameData.temporary.arcana_battle_container.arcana_params[4].current_hp = 0;
						AppGameData.temporary.arcana_battle_container.arcana_params[4].SetTempHp(0);
					}
				}

				yield return new WaitForEndOfFrame ();

				//敵を倒した
				if (controller_.enemy_arcana.parameter.IsDie() || controller_.enemy_arcana.parameter.GetTempHp() <= 0 || major_arcana_win || AppGameData.temporary.arcana_battle_container.battle_environment.is_win || data.arcana.hp <= 0 || data.winFlag == 1) {
					AppGameData.temporary.arcana_battle_container.battle_environment.is_win = true;
					_animator.SetInteger("BattleStatus", 1);
					_animator.SetTrigger("NextState");
					yield break;
				}
				//全滅
				else if (controller_.player_party.card_list.Where(p => p.parameter.GetTempHp() > 0).Count() == 0) {
					CRI.AtomAudioPlayer.StopBGM();
					yield return controller_.StartCoroutine(BattleLose());

					//支援呪印キャンセルか
					if (AppGameData.temporary.arcana_battle_container.BigArcanaBattleSupportCancel) {
						//1秒のウェイト入れ
						yield return new WaitForSeconds(1.0f);

						// 強制支援大呪印トラップの場合API呼び出し
						yield return controller_.StartCoroutine(BattleSupportCancelBattleEnd());

						//1秒のウェイト入れ
						yield return new WaitForSeconds(1.0f);

						// APIも送ってくる前にしてリザルトに移動しないように
						while (waitingFunc) {
							yield return new WaitForEndOfFrame();
						}

						yield return new WaitForSeconds(3.0f);

					}else{
						yield return new WaitForSeconds(5.0f);
					}

					//共通な後処理
					_animator.SetInteger("BattleStatus", 1);
					_animator.SetTrigger("NextState");
					yield break;
				}
				//全部おわっていないのにかかわらず出てくる不具合、ここで無理やり終わらせる
				else if (controller_.battle_finish) {
					CRI.AtomAudioPlayer.StopBGM();
					controller_.StartCoroutine(MajorEnd());
					yield break;
				}

				yield return controller_.StartCoroutine(MajorRoundActionEnd(data));
			}

			/// <summary>
			/// Local-simulation path; it does not check battle_finish. Enemy dead gives a win, and
			/// a party with no living card loses: battle type 4 goes straight to BattleLose, other
			/// types show the continue dialog through ContinueWait. A held result ends through
			/// MajorEnd, and otherwise it fires NextState without changing BattleStatus.
			/// </summary>
			private IEnumerator BattleAction() {
				foreach (GameData.BattleTurnStack turn_data in AppGameData.temporary.arcana_battle_container.battle_stack) {
					yield return controller_.StartCoroutine(controller_.ArcanaAction(turn_data.action_stack, turn_data));
					yield return controller_.StartCoroutine(controller_.EndArcanaAction(turn_data.end_stack, turn_data));
				}
				if (controller_.enemy_arcana.parameter.IsDie() || controller_.enemy_arcana.parameter.GetTempHp() <= 0) {
					_animator.SetInteger("BattleStatus", 1);
					_animator.SetTrigger("NextState");
				} else if (controller_.player_party.card_list.Where(p => !p.parameter.IsDie()).Count() == 0) {
					CRI.AtomAudioPlayer.StopBGM();
					if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 4) {
						controller_.StartCoroutine(BattleLose());
					} else {
						controller_.StartCoroutine(ContinueWait());
					}
				} else if (AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result) {
					CRI.AtomAudioPlayer.StopBGM();
					controller_.StartCoroutine(MajorEnd());
				} else {
					_animator.SetTrigger("NextState");
				}
			}

			/// <summary>
			/// A resume_state of 4 undoes the black fade and loading icon and resets the state to
			/// -1. Otherwise it records the current amethyst count and saves a Continue resume
			/// point. With the default fields, the dialog appears 1.5 + 2 = 3.5 s after the black
			/// backdrop.
			/// </summary>
			private IEnumerator ContinueWait() {
				if (AppGameData.temporary.arcana_battle_container.resume_state == 4) {
					AppGameData.temporary.arcana_battle_container.resume_state = -1;
					GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
					GameSystem.fade_controller.FadeOn(10, 1.0f, Color.black);
					GameSystem.fade_controller.FadeIn(false, 0.3f);
					GameSystem.scene_manager.ActiveLoadingIcon(false);
				} else {
					AppGameData.temporary.arcana_battle_container.battle_environment.after_amethyst = GameSystem.user.item_data.amethyst;
					ArcanaBattleResume.BattleSave(BattleResumeState.Continue);
				}
				GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 15, 15, 0.7f, 0);

				yield return new WaitForSeconds(lose_wait_time_);
				controller_.CreateLoseEff();

				yield return new WaitForSeconds(continue_wait_time_);
				controller_.battle_continue.Hide(BattleObjectBase.HideStates.Display);
				controller_.battle_continue.ContinueStart();
			}

			/// <summary>
			/// Same lead-in as ContinueWait, but it ends in PushCancel, so no continue is offered.
			/// </summary>
			private IEnumerator BattleLose() {
				if (AppGameData.temporary.arcana_battle_container.resume_state == 4) {
					AppGameData.temporary.arcana_battle_container.resume_state = -1;
					GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
					GameSystem.fade_controller.FadeOn(10, 1.0f, Color.black);
					GameSystem.fade_controller.FadeIn(false, 0.3f);
					GameSystem.scene_manager.ActiveLoadingIcon(false);
				} else {
					AppGameData.temporary.arcana_battle_container.battle_environment.after_amethyst = GameSystem.user.item_data.amethyst;
					ArcanaBattleResume.BattleSave(BattleResumeState.Continue);
				}
				GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 15, 15, 0.7f, 0);

				yield return new WaitForSeconds(lose_wait_time_);
				controller_.CreateLoseEff();

				yield return new WaitForSeconds(continue_wait_time_);
				PushCancel();
			}

			/// <summary>
			/// Continue-dialog callback: restores the battle, fills MP, adds the continue prophecy
			/// points and clears the dialog delegates. It re-enters the flow with BattleStatus 0.
			/// </summary>
			private void Continue() {
				controller_.Continue();
				GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
				CRI.AtomAudioPlayer.StopAll();
				CRI.AtomAudioPlayer.PlayBGM("BGM_BATTLE_CONTINUE_ON", true);
				controller_.DeleteLoseEff();
				controller_.simulater.Continue();
				controller_.player_command.PlayerMPMAX();
				controller_.player_command.AddContinueProphecyPoint();
				controller_.battle_continue.AllDelegateClear();
				_animator.SetInteger("BattleStatus", 0);
				controller_.battle_continue.Hide(BattleObjectBase.HideStates.Hide);
				_animator.SetTrigger("NextState");
			}

			/// <summary>
			/// Cancel callback, also reached from BattleLose: clears and hides the dialog, then
			/// reports the battle end through BattleEnd.
			/// </summary>
			private void PushCancel() {
				GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
				controller_.battle_continue.AllDelegateClear();
				controller_.battle_continue.Hide(BattleObjectBase.HideStates.Hide);
				controller_.StartCoroutine(BattleEnd());
			}

			/// <summary>
			/// With a held winning result it signals BattleStatus 1 and NextState; a held result
			/// without a win sends no signal.
			/// </summary>
			private IEnumerator MajorEnd(API.BattleTurn data) {

				if (AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result) {
					if (AppGameData.temporary.arcana_battle_container.battle_environment.is_win) {
						_animator.SetInteger("BattleStatus", 1);
						_animator.SetTrigger("NextState");
					}
				}else {
					MajorEnd();
				}
				yield break;
			}

			/// <summary>
			/// Shows the end message from the Battle text table on the info panel, waits 2.5 s,
			/// then signals BattleStatus 1 and NextState.
			/// </summary>
			private IEnumerator MajorEnd() {
				controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);

				controller_.battle_info.SetEnemyMessage(GameTextBank.GameTextList.GetTable("Battle","BATTLE_TEXT_55").text);

				yield return new WaitForSeconds(2.5f);

				_animator.SetInteger("BattleStatus", 1);
				_animator.SetTrigger("NextState");
			}

			/// <summary>
			/// Plays the deathblow effect at depth 4000, waits 5 s, then sets the Animator's Exit
			/// flag.
			/// </summary>
			private IEnumerator MajorFraudEnd() {
				controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);

				GameObject eff = controller_.effect_manager.CreateSetDepht("ef_battle_deathblow_arcana_00", 4000, 0).gameObject;

				yield return new WaitForSeconds(5.0f);

				_animator.SetBool("Exit", true);
			}

			/// <summary>
			/// The resume save is deleted first, in every case. Only non-type-2 battles with no
			/// held result go on to report an escape (win 0, end 1, escaped 1, damage 0).
			/// </summary>
			private IEnumerator BattleEnd() {
				ArcanaBattleResume.DeleteSave();

				GameData.ArcanaBattleContainer ABC = AppGameData.temporary.arcana_battle_container;

				if (ABC.battle_environment.battle_type != 2 && !ABC.battle_environment.is_get_result) {
					API.BattleEndAPI api = new API.BattleEndAPI(controller_);
					API.BattleEndRequest post = new API.BattleEndRequest();

					post.id = ABC.battle_environment.battle_id;

					post.arcanaId = ABC.battle_enemy.id;
					post.predictId = ABC.battle_environment.prophecy_id;
					post.damage = 0;
					post.type = ABC.battle_environment.battle_type;
					post.winFlag = 0;
					post.endFlag = 1;
					post.escapedFlag = 1;
					post.token = ABC.battle_environment.token;
					post.bigArcanaBattleId = ABC.battle_environment.battle_id;

					APIrequestSkillItem toSkillItemData = new APIrequestSkillItem();
					post.skillItemData.Clear();
					post.skillItemData = toSkillItemData.SetPostSkillItem(post.skillItemData);

					api.SetPostParam(post);
					yield return controller_.StartCoroutine (api.RequestToPost ());

					int error_code = 0;
					if (api == null) {
						error_code = -1;
					} else if (api.data != null) {
						error_code = api.data.code;
					} else if (api.error_data != null) {
						error_code = api.error_data.code;
					} else {
						error_code = -1;
					}

					//支援呪印キャンセル30022,移籍した後の20051は支援できないメッセージが出る
					if (error_code == 0 || error_code == 30022 || error_code == 30024 || error_code == 20051) {
						toSkillItemData.UsedItemCountReset();
						_animator.SetInteger("BattleStatus", 2);
						_animator.SetTrigger("Escape");
					}else {
						// Any other code shows a popup whose callback runs BattleEnd again,
						// repeating the save deletion and the request until an accepted code
						// arrives.
						API.ErrorCodeList.ErrorCodePopup(error_code, 100, PushBattleEndErrorEnd);
					}
				}
			}

			private void PushBattleEndErrorEnd(int flag) {
				controller_.StartCoroutine(BattleEnd());
			}
		}
	}
}
