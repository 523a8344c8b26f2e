/*
 * Runs the pre-emptive attack step of the battle state machine. On entering the state it reads the
 * container's prior value as a TargetType: for enemy or player it starts a coroutine, and for
 * anything else it fires the NextState trigger at once. Battles with battle_type 2 take the
 * PreAttackV2 path. That path posts a round request through GetPreAttackMajor, keeps the first
 * returned turn in battle_stack and up to two more in prophecy_turn_stack, shows the cut-in, plays
 * the turn and writes barrier and deck values back through SetVictoryWithParam. Other battle types
 * use PreAttack, which only asks the simulator for the prior attack and shows the cut-in. Both
 * paths end by setting TotalTurn and NextState on the animator, and OnStateExit hides the cut-in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using StateMachine;
using Academy.GameData;

namespace Academy.ArcanaBattle
{
    // 先制攻撃
    public class ArcanaBattle_State_BattlePhase_PreemptiAttack : SceneStateMachine<ArcanaBattleController>
    {
        /// <summary>
        /// Any prior value other than none, enemy or player falls to default and advances straight
        /// away, so no coroutine starts and OnStateExit only hides the cut-in.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // BaseClassのOnStateEnter（）を呼び出す
            base.OnStateEnter(animator, stateInfo, layerIndex);
            // prior is held as a number and cast here, so the switch below compares it against the
            // enum members.
            TargetType target_type = (TargetType)AppGameData.temporary.arcana_battle_container.prior;
            // Only battle_type 2 sends a request to the server in this state; every other type
            // keeps the locally simulated PreAttack.
            if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2)
            {
                switch (target_type)
                {
                    case TargetType.none:
                        _animator.SetTrigger("NextState");
                        break;
                    case TargetType.enemy:
                    case TargetType.player:
                        {
                            // The coroutine runs on the controller, so it continues after this
                            // callback returns and fires NextState itself when it finishes.
                            controller_.StartCoroutine(PreAttackV2(target_type));
                        }
                        break;
                    default:
                        _animator.SetTrigger("NextState");
                        break;
                }
            }
            else
            {
                switch (target_type)
                {
                case TargetType.none:
                    _animator.SetTrigger("NextState");
                    break;
                case TargetType.enemy:
                case TargetType.player:
                    {
                        // Same hand-off as the type 2 branch, but no request is made, so the turn
                        // comes from the simulator alone.
                        controller_.StartCoroutine(PreAttack(target_type));
                    }
                    break;
                default:
                    _animator.SetTrigger("NextState");
                    break;
                }
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // BaseClassのOnStateExit（）を呼び出す
            base.OnStateExit(animator, stateInfo, layerIndex);
            // Hiding on exit covers every way out of the state, including the early NextState
            // triggers where no cut-in was ever shown.
            controller_.battle_cutin.Hide(BattleObjectBase.HideStates.Hide);
        }

        /// <summary>
        /// Fixed timing: the simulator sets the prior attack, the cut-in appears 1.2 s later, and
        /// the state ends 1.4 s after that, 2.6 s in all. TotalTurn is set to -1 here, unlike the 0
        /// written by PreAttackV2.
        /// </summary>
        IEnumerator PreAttack(TargetType target_type)
        {
            controller_.simulater.SetPriorAttack();
            yield return new WaitForSeconds(1.2f);
            controller_.battle_cutin.Hide(BattleObjectBase.HideStates.Display);
            controller_.battle_cutin.CreateCutin(target_type);
            yield return new WaitForSeconds(1.4f);
            _animator.SetInteger("TotalTurn", -1);
            _animator.SetTrigger("NextState");
        }

        IEnumerator PreAttackV2(TargetType target_type)
        {
            BattleTurnStack turn_data = new BattleTurnStack();
            // GetPreAttackMajor fills the shared battle_stack and ResponseCode, and both are read
            // just below, so the request must be awaited rather than only started.
            yield return controller_.StartCoroutine(GetPreAttackMajor(target_type));
            // If the request left ResponseCode at 30022, the cut-in and turn playback are skipped
            // and the state advances with TotalTurn 0.
            if (AppGameData.temporary.arcana_battle_container.ResponseCode == 30022)
            {
                _animator.SetInteger("TotalTurn", 0);
                _animator.SetTrigger("NextState");
                yield break;
            }

            // With no turn to play, the state still advances with TotalTurn 0, so the animator
            // does not wait forever in this state.
            if (AppGameData.temporary.arcana_battle_container.battle_stack == null ||
               AppGameData.temporary.arcana_battle_container.battle_stack.Count <= 0)
            {
                _animator.SetInteger("TotalTurn", 0);
                _animator.SetTrigger("NextState");
                yield break;
            }
            // Only the first turn is played here; the further turns from the same response went
            // into prophecy_turn_stack.
            turn_data = AppGameData.temporary.arcana_battle_container.battle_stack[0];

            yield return new WaitForSeconds(1f);

            controller_.battle_cutin.Hide(BattleObjectBase.HideStates.Display);
            controller_.battle_cutin.CreateCutin(target_type);

            yield return new WaitForSeconds(1.4f);

            // The cut-in slides half out of view before ArcanaAction plays the turn's
            // action_stack, and the next step waits until those actions are done.
            controller_.battle_cutin.Hide(BattleObjectBase.HideStates.MoveHalfHide);
            yield return controller_.StartCoroutine(controller_.ArcanaAction(turn_data.action_stack));

            // The round counter is set to 1 after the pre-emptive turn, before receive skills are
            // updated from that same turn.
            AppGameData.temporary.arcana_battle_container.battle_environment.battle_round = 1;
            controller_.RoundUpdateReceiveSkills(turn_data);

            
            // SetVictoryWithParam copies the turn's barrier, HP and skill values into the
            // container before the info panel is hidden.
            yield return controller_.StartCoroutine(SetVictoryWithParam(turn_data));
            controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveHide);

            // The played turn is removed so later states do not replay it; the Count guard keeps
            // RemoveAt from throwing on an empty list.
            if (AppGameData.temporary.arcana_battle_container.battle_stack.Count > 0)
            {
                AppGameData.temporary.arcana_battle_container.battle_stack.RemoveAt(0);
            }
            _animator.SetInteger("TotalTurn", 0);
            _animator.SetTrigger("NextState");
        }

        /// <summary>
        /// Posts the round request with playerSkillId set to 0, over the 1 that GetMajorRoundPost
        /// writes, and waits while the API reports ReTryFlg. On success it refreshes the token and
        /// splits the returned turns between battle_stack and prophecy_turn_stack.
        /// </summary>
        IEnumerator GetPreAttackMajor(TargetType target_type)
        {
            API.BattleEndAPIv2 api = new API.BattleEndAPIv2(controller_);
            API.BattleEndRequestV2 post = GetMajorRoundPost();
            post.pv2.playerSkillId = 0;
            api.SetPostParam(post);
            yield return controller_.StartCoroutine(api.RequestToPost());

            int error_code = 0;
            bool ReConnect = false;
            // Each pass sleeps for RequestWaitTime. A single pass is enough to send the whole
            // request again through ReconnectedRetry instead of reading this response.
            while (api.ReTryFlg == true)
            {
                yield return new WaitForSeconds(api.RequestWaitTime);
                ReConnect = true;
            }

            if (ReConnect)
            {
                // -1 clears any earlier 30022 so the retried request's outcome decides the flow.
                // The retry is awaited, so PreAttackV2 continues only once it has finished.
                AppGameData.temporary.arcana_battle_container.ResponseCode = -1;
                yield return ReconnectedRetry(target_type);
                yield break;
            }

            // error_code comes from data.code when a response body exists, otherwise from
            // error_data.code, otherwise -1, so -1 stands for neither part coming back.
            if (api == null)
            {
                error_code = -1;
            }
            else if (api.data != null)
            {
                error_code = api.data.code;
            }
            else if (api.error_data != null)
            {
                error_code = api.error_data.code;
            }
            else
            {
                error_code = -1;
            }

            // A data code of -999 ends the request silently, with no popup, no token update and no
            // stack change.
            if (api.data != null && api.data.code == -999)
            {
                yield break;
            }
            else 
            if (error_code == -1)
            {
                // A response with no readable code is reported under the fixed code 20000, with
                // AbnormalEnd handed to the popup.
                API.ErrorCodeList.ErrorCodePopup(20000, 100, null, AbnormalEnd);
                yield break;
            }

            if (error_code == 0)
            {
                // The token is replaced only when a non-empty one arrives; otherwise the next
                // request reuses the current token.
                if (api.data.token != null && api.data.token.Length > 0)
                {
                    AppGameData.temporary.arcana_battle_container.battle_environment.token = api.data.token;
                }

                // A ResponseCode already at 30022 stops here, after the token update but before
                // any stack change.
                if (AppGameData.temporary.arcana_battle_container.ResponseCode == 30022)
                {
                    yield break;
                }

                // A missing rv2 block, on a battle already flagged is_get_result, sets
                // ResponseCode to 30022, which makes PreAttackV2 skip playback.
                if (api.data.rv2 == null && AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result)
                {
                    AppGameData.temporary.arcana_battle_container.ResponseCode = 30022;
                    yield break;
                }

                // The arcana hp at zero or below marks the battle as won before the turns are
                // unpacked.
                if (api.data.arcana.hp <= 0)
                {
                    AppGameData.temporary.arcana_battle_container.battle_environment.is_win = true;
                }

                APIresponseToStack exchange = new APIresponseToStack();
                 List<BattleTurnStack> battle_stack = new List<BattleTurnStack>();

                // When all_stack is null or empty nothing below runs, so battle_stack and
                // prophecy_turn_stack keep their earlier contents.
                if (api.data.rv2.all_stack != null && api.data.rv2.all_stack.Count > 0)
                {
                    battle_stack = exchange.ToStack(api.data.rv2);
                    // The enemy and player branches split the turns the same way. For example, 4
                    // turns from ToStack put turn 0 in battle_stack, turns 1 and 2 in
                    // prophecy_turn_stack and drop turn 3. With a single turn, prophecy_turn_stack
                    // ends up cleared and empty.
                    if (target_type == TargetType.enemy)
                    {
                        AppGameData.temporary.arcana_battle_container.battle_stack.Clear();
                        AppGameData.temporary.arcana_battle_container.battle_stack.Insert(0, battle_stack[0]);
                        battle_stack.RemoveAt(0);
                        AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Clear();

                        if (battle_stack != null && battle_stack.Count > 0)
                        {
                            AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Add(battle_stack[0]);
                            battle_stack.RemoveAt(0);
                            if (battle_stack != null && battle_stack.Count > 0)
                            {
                                AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Add(battle_stack[0]);
                                battle_stack.RemoveAt(0);
                            }
                        }
                    }
                    else if (target_type == TargetType.player)
                    {
                        AppGameData.temporary.arcana_battle_container.battle_stack.Clear();
                        AppGameData.temporary.arcana_battle_container.battle_stack.Insert(0, battle_stack[0]);
                        battle_stack.RemoveAt(0);
                        AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Clear();

                        if (battle_stack != null && battle_stack.Count > 0)
                        {
                            AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Add(battle_stack[0]);
                            battle_stack.RemoveAt(0);
                            if (battle_stack != null && battle_stack.Count > 0)
                            {
                                AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Add(battle_stack[0]);
                                battle_stack.RemoveAt(0);
                            }
                        }
                    }
                    else
                    {
                        API.ErrorCodeList.ErrorCodePopup(20000, 100, null, AbnormalEnd);
                    }
                }
            }
            else
            {
                // Any other non-zero code is shown through the popup under that same code.
                API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, AbnormalEnd);
            }
        }

        /// <summary>
        /// Returns the started Coroutine so the caller can yield on it; each retry builds and posts
        /// a fresh request.
        /// </summary>
        Coroutine ReconnectedRetry(TargetType target_type)
        {
            return controller_.StartCoroutine(GetPreAttackMajor(target_type));
        }

        /// <summary>
        /// Stops the BGM, starts texture loads for four atlas types on GameSystem.scene_manager,
        /// then switches the scene to MyRoom.
        /// </summary>
        void AbnormalEnd(int Flag)
        {
            CRI.AtomAudioPlayer.StopBGM();
            GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.DailyPrint));
            GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.Divination));
            GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.Header));
            GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.NoticeInfo));

            float TestTime = 6.0f;
            while (TestTime > 0.0f)
            {
                TestTime -= Time.deltaTime;
            }
            GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.MyRoom);
        }

        /// <summary>
        /// Builds the request from battle_environment's token, battle_id and battle_type. It sets
        /// no prophecy, no skill targets, no deathblow arcana and a helpArcanaDeckPos of -1;
        /// callers may override fields afterwards, as GetPreAttackMajor does with playerSkillId.
        /// </summary>
        API.BattleEndRequestV2 GetMajorRoundPost()
        {
            API.BattleEndRequestV2 post = new API.BattleEndRequestV2();
            post.token = AppGameData.temporary.arcana_battle_container.battle_environment.token;
            post.bigArcanaBattleId = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;
            post.type = AppGameData.temporary.arcana_battle_container.battle_environment.battle_type;
            post.pv2.useProphecy = 0;
            post.pv2.playerSkillId = 1;
            post.pv2.playerSkillTargertArcanaIds = null;
            post.pv2.useDeathblowArcanaIds = null;
            post.pv2.helpArcanaDeckPos = -1;
            return post;
        }

        /// <summary>
        /// Copies the barrier's temp_hp into current_hp and shows it as a percentage. It then
        /// applies each param_stack entry with battle_id 0 to 4 to the deck slot of that index.
        /// </summary>
        IEnumerator SetVictoryWithParam(BattleTurnStack data)
        {
            Mathf.Clamp(AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp, 0, AppGameData.temporary.arcana_battle_container.barrier_params[0].max_hp);
            AppGameData.temporary.arcana_battle_container.barrier_params[0].current_hp = AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp;
            // For example, temp_hp 333 of max_hp 1000 gives 33.3, which CeilToInt turns into 34,
            // so any barrier HP above zero shows at least 1 percent.
            int parsent = Mathf.CeilToInt(100f * AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp / AppGameData.temporary.arcana_battle_container.barrier_params[0].max_hp);
            SceneStateMachine<ArcanaBattleController>.controller.meter.SetMajorBarrierMeter(parsent, false);

            if (data.param_stack == null)
            {
                yield break;
            }
            if (data.param_stack.Count <= 0)
            {
                yield break;
            }

            for (int i = 0; i < data.param_stack.Count; i++)
            {
                // battle_id is used directly as the index into both arcana_params and
                // arcana_objects.
                int deck_number = data.param_stack[i].battle_id;

                // サポートアルカナ以外のターンレスはスキップ
                if (deck_number > 4)
                    continue;
                // The support slot named by helpArcanaDeckPos is fully restored: HP goes back to
                // max on both the param and the object, received skills are cleared and the
                // display is refreshed. A negative helpArcanaDeckPos never matches a slot.
                if (AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos > -1 && deck_number == AppGameData.temporary.arcana_battle_container.helpArcanaDeckPos)
                {
                    AppGameData.temporary.arcana_battle_container.arcana_params[deck_number].current_hp = AppGameData.temporary.arcana_battle_container.arcana_params[deck_number].GetMaxHp();
                    Mathf.Clamp(AppGameData.temporary.arcana_battle_container.arcana_params[deck_number].current_hp, 1, AppGameData.temporary.arcana_battle_container.arcana_params[deck_number].GetMaxHp());
                    AppGameData.temporary.arcana_battle_container.arcana_objects[deck_number].parameter.current_hp = AppGameData.temporary.arcana_battle_container.arcana_params[deck_number].GetMaxHp();
                    AppGameData.temporary.arcana_battle_container.arcana_objects[deck_number].parameter.SetMaxHp(AppGameData.temporary.arcana_battle_container.arcana_params[deck_number].GetMaxHp());
                    AppGameData.temporary.arcana_battle_container.arcana_objects[deck_number].parameter.SetTempHp(AppGameData.temporary.arcana_battle_container.arcana_params[deck_number].GetMaxHp());

                    AppGameData.temporary.arcana_battle_container.arcana_objects[deck_number].parameter.receive_skills.Clear();
                    AppGameData.temporary.arcana_battle_container.arcana_objects[deck_number].parameter.t_receive_skills.Clear();
                    AppGameData.temporary.arcana_battle_container.arcana_objects[deck_number].parameter.use_skill = false;
                    AppGameData.temporary.arcana_battle_container.arcana_objects[deck_number].SyncReceiveSkills(new List<Skill.SkillData>());
                    AppGameData.temporary.arcana_battle_container.arcana_objects[deck_number].SetDisplayStatus();
                }
                else
                {
                    // Every other slot takes current_hp and the skill point from the server entry,
                    // and the object's skill point is set as both temp and current.
                    AppGameData.temporary.arcana_battle_container.arcana_params[deck_number].current_hp = data.param_stack[i].current_hp;
                    AppGameData.temporary.arcana_battle_container.arcana_params[deck_number].current_skill_point_ = data.param_stack[i].current_skill_point_;
                    AppGameData.temporary.arcana_battle_container.arcana_objects[deck_number].parameter.SetTempSkillPoint(data.param_stack[i].current_skill_point_);
                    AppGameData.temporary.arcana_battle_container.arcana_objects[deck_number].parameter.SetCurrentSkillPoint(data.param_stack[i].current_skill_point_);

                    AppGameData.temporary.arcana_battle_container.arcana_objects[deck_number].parameter.use_skill = false;
                }
            }

            // Slot 4 at zero HP or below also marks a win, and its current and temp HP are pinned
            // to 0.
            if (AppGameData.temporary.arcana_battle_container.arcana_params[4].current_hp <= 0)
            {
                AppGameData.temporary.arcana_battle_container.battle_environment.is_win = true;
                AppGameData.temporary.arcana_battle_container.arcana_params[4].current_hp = 0;
                AppGameData.temporary.arcana_battle_container.arcana_params[4].SetTempHp(0);

            }
            // Yielding a plain value lets Unity resume the coroutine on the next frame, and the
            // caller's yield waits until that happens.
            yield return true;
        }
    }
}
