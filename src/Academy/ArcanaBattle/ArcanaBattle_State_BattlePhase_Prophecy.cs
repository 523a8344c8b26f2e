/*
 * Drives the prophecy step of the battle state: on entry it decides whether a prophecy preview
 * plays, and if not it fires NextState at once. For battle_type 2 the preview needs no result held
 * yet and either the Prophecy bool or autoProphecy set. Other types need the Prophecy bool, or
 * TotalTurn above 0 together with simulator authority. A chosen preview hides the meter and
 * command panel, shows battle_Prophecy and runs a simulate coroutine that fades in mono_tone and
 * plays one action through ProphecyAction, and the container's prophecy_skip flag can cut it
 * short. The battle_Prophecy callbacks either replay the simulation (continue) or restore the UI
 * and advance the animator (end).
 */
using UnityEngine;
using System.Collections;
using StateMachine;

namespace Academy.ArcanaBattle
{
        // 予言
    public class ArcanaBattle_State_BattlePhase_Prophecy : SceneStateMachine<ArcanaBattleController>
    {
        /// <summary>
        /// Copy of the animator's Prophecy bool taken on enter. It decides how the probability and
        /// the turn are chosen, and whether OnStateExit resets the prophecy flags.
        /// </summary>
        private bool prophecy_type_;
        /// <summary>
        /// Lead-in before the first simulation, split into five 0.05 s waits so prophecy_skip is
        /// checked between them.
        /// </summary>
        private float ProphecySimulateWait = 0.25f;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            animator.SetInteger("BattleStatus", 0);
            prophecy_type_ = animator.GetBool("Prophecy");

            if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2)
            {
                bool result = AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result;
                // When is_get_result is set the preview never plays, even with the Prophecy bool
                // on.
                if (!result && (prophecy_type_ || AppGameData.temporary.arcana_battle_container.autoProphecy > 0))
                {
                    ProphecyV2();
                    return;
                }
            }
            else
            {
                if (prophecy_type_ == false)
                {
                    // Without the Prophecy bool, the command panel is asked for prophecy authority
                    // before the automatic check below.
                    controller_.player_command.GetProphecyAuthority();
                }
                bool turn = (animator.GetInteger("TotalTurn") > 0);
                bool abs = (AppGameData.temporary.arcana_battle_container.abs_prophecy_authority == false);
                bool auto = (controller_.simulater.AutoProphecyAuthority() == true);
                // Auto prophecy needs all three conditions: TotalTurn above 0,
                // abs_prophecy_authority false and simulator authority. The Prophecy bool alone is
                // also enough. For example, after PreAttack sets TotalTurn to -1, auto prophecy is
                // skipped on the first entry.
                if ((abs && turn && auto) || prophecy_type_ == true)
                {
                    Prophecy();
                    return;
                }
            }
            animator.SetTrigger("NextState");
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);
            // Only a run that was not forced clears the cached probability, so the next entry
            // computes it again. For type 2 it also clears autoProphecy so the automatic preview
            // does not repeat.
            if (prophecy_type_ == false)
            {
                AppGameData.temporary.arcana_battle_container.is_prophecy_probability = false;
                if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2)
                {
                    AppGameData.temporary.arcana_battle_container.autoProphecy = 0;
                }
            }
            // The enemy name is shown on every exit, whichever path was taken.
            controller_.enemy_arcana.NameDisplay(true);
        }

        private void Prophecy()
        {
            // The probability is computed only while is_prophecy_probability is false; later
            // entries reuse the stored value until OnStateExit clears the flag.
            if (AppGameData.temporary.arcana_battle_container.is_prophecy_probability == false)
            {
                AppGameData.temporary.arcana_battle_container.is_prophecy_probability = true;
                AppGameData.temporary.arcana_battle_container.prophecy_probability = controller_.simulater.SetProphecyQueue(prophecy_type_);
            }

            // The callbacks are reassigned on every start, so battle_Prophecy calls back into the
            // V1 handlers of this state.
            controller_.battle_Prophecy.push_continue = ProphecyPushContinue;
            controller_.battle_Prophecy.push_end = ProphecyPushEnd;

            controller_.meter.Hide(BattleObjectBase.HideStates.MoveHide);
            controller_.meter.MeterButton(false);
            controller_.player_command.Hide(BattleObjectBase.HideStates.MoveHalfHide);
            controller_.battle_Prophecy.Hide(BattleObjectBase.HideStates.Display);
            controller_.battle_Prophecy.BattleProphecyStart(AppGameData.temporary.arcana_battle_container.battle_environment.reverse, prophecy_type_, AppGameData.temporary.arcana_battle_container.prophecy_probability);

            CRI.AtomAudioPlayer.Play("BATTLE_PROPHECY_CUTIN_03", false, false);

            controller_.StartCoroutine(ProphecySimulate(ProphecySimulateWait));
        }

        private void ProphecyV2()
        {
            if (AppGameData.temporary.arcana_battle_container.is_prophecy_probability == false)
            {
                AppGameData.temporary.arcana_battle_container.is_prophecy_probability = true;
                // autoProphecyProbability is cached on the first run. A forced prophecy then
                // overrides it with 100 every time.
                AppGameData.temporary.arcana_battle_container.prophecy_probability = AppGameData.temporary.arcana_battle_container.autoProphecyProbability;
            }

            if (prophecy_type_ == true)
            {
                AppGameData.temporary.arcana_battle_container.prophecy_probability = 100;
            }

            // Continue goes to the V2 handler, so a replay chooses its turn from
            // prophecy_turn_stack again; end shares ProphecyPushEnd.
            controller_.battle_Prophecy.push_continue = ProphecyPushContinueV2;
            controller_.battle_Prophecy.push_end = ProphecyPushEnd;

            controller_.meter.Hide(BattleObjectBase.HideStates.MoveHide);
            controller_.meter.MeterButton(false);
            controller_.player_command.Hide(BattleObjectBase.HideStates.MoveHalfHide);
            controller_.battle_Prophecy.Hide(BattleObjectBase.HideStates.Display);
            controller_.battle_Prophecy.BattleProphecyStart(AppGameData.temporary.arcana_battle_container.battle_environment.reverse, prophecy_type_, AppGameData.temporary.arcana_battle_container.prophecy_probability);

            CRI.AtomAudioPlayer.Play("BATTLE_PROPHECY_CUTIN_03", false, false);
            controller_.StartCoroutine(ProphecySimulateV2(ProphecySimulateWait));
        }

        /// <summary>
        /// Checks skill points and waits out the lead-in. It then raises tone_volume by
        /// Time.deltaTime each frame until it reaches 1, about one second from 0, and awaits
        /// ProphecyAction on the stored prophecy_turn_action. After a further pause of up to 0.5 s
        /// it hides battle_info and shows the percentage.
        /// </summary>
        private IEnumerator ProphecySimulate(float start_wait)
        {
            controller_.CheckSkillPoint();

            // With a start_wait of 0, as ContinueWait passes, the lead-in and its skip checks are
            // left out.
            if (0.0f < start_wait)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (AppGameData.temporary.arcana_battle_container.prophecy_skip)
                    {
                        // On skip the remaining steps are jumped, and prophecy_skip leaves the UI
                        // in the same end state as a full run.
                        prophecy_skip(false);
                        yield break;
                    }
                    yield return new WaitForSeconds(start_wait / 5.0f);
                }
            }

            // If tone_volume is already 1 from an earlier run, this loop ends at once.
            while (controller_.mono_tone.tone_volume < 1.0f)
            {
                if (AppGameData.temporary.arcana_battle_container.prophecy_skip)
                {
                    prophecy_skip(false);
                    yield break;
                }
                controller_.mono_tone.tone_volume += Time.deltaTime;
                yield return null;
            }

            yield return controller_.StartCoroutine(controller_.ProphecyAction(AppGameData.temporary.arcana_battle_container.prophecy_turn_action, AppGameData.temporary.arcana_battle_container.prophecy_nope));

            if (!AppGameData.temporary.arcana_battle_container.prophecy_skip)
            {
                // Five 0.1 s waits with a skip check in each make the closing pause stop as soon
                // as prophecy_skip is set.
                for (int i = 0; i < 5; i++)
                {
                    if (AppGameData.temporary.arcana_battle_container.prophecy_skip)
                    {
                        break;
                    }
                    yield return new WaitForSeconds(0.1f);
                }
            }
            controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
            controller_.battle_Prophecy.DisplayPercentage(true);
        }

        /// <summary>
        /// Same timing and skip handling as ProphecySimulate, but it first chooses
        /// prophecy_turn_action from the prophecy_turn_stack that GetPreAttackMajor filled.
        /// </summary>
        private IEnumerator ProphecySimulateV2(float start_wait)
        {
            controller_.CheckSkillPoint();
            if (0.0f < start_wait)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (AppGameData.temporary.arcana_battle_container.prophecy_skip)
                    {
                        prophecy_skip(false);
                        yield break;
                    }
                    yield return new WaitForSeconds(start_wait / 5.0f);
                }
            }

            while (controller_.mono_tone.tone_volume < 1.0f)
            {
                if (AppGameData.temporary.arcana_battle_container.prophecy_skip)
                {
                    prophecy_skip(false);
                    yield break;
                }
                controller_.mono_tone.tone_volume += Time.deltaTime;
                yield return null;
            }

            // A null or empty stack clears the action, so ProphecyAction receives null.
            if (AppGameData.temporary.arcana_battle_container.prophecy_turn_stack == null || AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Count <= 0)
            {
                Debug.LogWarning("再生できる予知結果がありません.");
                AppGameData.temporary.arcana_battle_container.prophecy_turn_action = null;
            }
            if (AppGameData.temporary.arcana_battle_container.prophecy_turn_stack != null && AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Count > 0)
            {
                // A run that is not forced prefers the second stored turn when two exist, and
                // otherwise the first; a forced run always uses the first. For example, with two
                // turns an auto prophecy plays turn 1 and a forced one plays turn 0. If the chosen
                // entry is null, the previous prophecy_turn_action stays.
                if (prophecy_type_ == false)
                {
                    if (AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Count > 1)
                    {
                        if (AppGameData.temporary.arcana_battle_container.prophecy_turn_stack[1] != null)
                        {
                            if (AppGameData.temporary.arcana_battle_container.prophecy_turn_stack[1].action_stack == null)
                            {
                                AppGameData.temporary.arcana_battle_container.prophecy_turn_action = null;
                            }
                            else
                            {
                                // Only the first action of the chosen turn is previewed.
                                AppGameData.temporary.arcana_battle_container.prophecy_turn_action = AppGameData.temporary.arcana_battle_container.prophecy_turn_stack[1].action_stack[0];
                            }
                        }
                    }
                    else
                    {
                        if (AppGameData.temporary.arcana_battle_container.prophecy_turn_stack[0] != null)
                        {
                            if (AppGameData.temporary.arcana_battle_container.prophecy_turn_stack[0].action_stack == null)
                            {
                                AppGameData.temporary.arcana_battle_container.prophecy_turn_action = null;
                            }
                            else
                            {
                                AppGameData.temporary.arcana_battle_container.prophecy_turn_action = AppGameData.temporary.arcana_battle_container.prophecy_turn_stack[0].action_stack[0];
                            }
                        }
                    }
                }
                else
                {
                    if (AppGameData.temporary.arcana_battle_container.prophecy_turn_stack[0] != null)
                    {
                        
                        if (AppGameData.temporary.arcana_battle_container.prophecy_turn_stack[0].action_stack == null)
                        {
                            AppGameData.temporary.arcana_battle_container.prophecy_turn_action = null;
                        }
                        else
                        {
                            AppGameData.temporary.arcana_battle_container.prophecy_turn_action = AppGameData.temporary.arcana_battle_container.prophecy_turn_stack[0].action_stack[0];
                        }
                    }
                }
            }
            yield return controller_.StartCoroutine(controller_.ProphecyAction(AppGameData.temporary.arcana_battle_container.prophecy_turn_action, AppGameData.temporary.arcana_battle_container.prophecy_nope));

            if (!AppGameData.temporary.arcana_battle_container.prophecy_skip)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (AppGameData.temporary.arcana_battle_container.prophecy_skip)
                    {
                        break;
                    }
                    yield return new WaitForSeconds(0.1f);
                }
            }
            controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
            controller_.battle_Prophecy.DisplayPercentage(true);
        }

        /// <summary>
        /// Puts the UI straight into the end-of-simulation state: full mono tone, info panel hidden
        /// and percentage shown.
        /// </summary>
        private void prophecy_skip(bool is_major)
        {
            if (is_major == true)
            {
            }
            controller_.mono_tone.tone_volume = 1.0f;
            controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
            controller_.battle_Prophecy.DisplayPercentage(true);
        }

        /// <summary>
        /// Before a replay, every arcana object's display, HP and skill are synced again, and the
        /// percentage is hidden while the replay runs.
        /// </summary>
        private void ProphecyPushContinueV2()
        {
            foreach (ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects)
            {
                arcana.SetDisplayStatus();
                arcana.SyncHP();
                arcana.SyncSkill();
                arcana.ChangeDisplayStatus(true, true, 2f);
            }

            controller_.battle_Prophecy.DisplayPercentage(false);
            controller_.StartCoroutine(ContinueWaitV2());
        }
        /// <summary>
        /// The 0.5 s pause is skipped when prophecy_skip is set. Skill points are restored before
        /// the replay, which runs with no lead-in.
        /// </summary>
        private IEnumerator ContinueWaitV2()
        {
            if (!AppGameData.temporary.arcana_battle_container.prophecy_skip)
            {
                yield return new WaitForSeconds(0.5f);
            }
            controller_.RestoreSkillPoint();
            controller_.StartCoroutine(ProphecySimulateV2(0));
        }
        private void ProphecyPushContinue()
        {
            foreach (ArcanaObject arcana in AppGameData.temporary.arcana_battle_container.arcana_objects)
            {
                arcana.SetDisplayStatus();
                arcana.SyncHP();
                arcana.SyncSkill();
                arcana.ChangeDisplayStatus(true, true, 2f);
            }

            controller_.battle_Prophecy.DisplayPercentage(false);
            controller_.StartCoroutine(ContinueWait());
        }
        private IEnumerator ContinueWait()
        {
            if (!AppGameData.temporary.arcana_battle_container.prophecy_skip)
            {
                yield return new WaitForSeconds(0.5f);
            }
            controller_.RestoreSkillPoint();
            controller_.StartCoroutine(ProphecySimulate(0));
        }

        /// <summary>
        /// A data value of 100 or more also backs out one button layer. Ending restores skill
        /// points, closes battle_Prophecy and brings back the meter and command panel. It then
        /// fires NextState and clears the Prophecy bool, so the next entry is not forced.
        /// </summary>
        private void ProphecyPushEnd(int data)
        {
            if (data >= 100)
            {
                GameSystem.button_controller.BackLayer();
            }

            controller_.RestoreSkillPoint();
            controller_.battle_Prophecy.End();
            controller_.meter.Hide(BattleObjectBase.HideStates.MoveDisplay);
            controller_.meter.MeterButton(true);
            controller_.player_command.Hide(BattleObjectBase.HideStates.MoveDisplay);
            controller_.battle_Prophecy.Hide(BattleObjectBase.HideStates.Hide);

            _animator.SetTrigger("NextState");
            _animator.SetBool("Prophecy", false);
        }
    }
}
