/*
 * Runs the major-arcana result animation as an animator state and sends it to the next state when
 * that animation reports its end. On entry it registers the end callback, fills and starts the
 * view, and in battles of type 2 also feeds the major-arcana data into the regular result view. On
 * exit it hides the view and drops the callback.
 */
using UnityEngine;
using StateMachine;
using Academy.GameData;

namespace Academy.ArcanaBattle
{
    public class ArcanaBattle_State_Result_MajorResult : SceneStateMachine<ArcanaBattleController>
    {
        public override void OnStateEnter(
            UnityEngine.Animator animator,
            UnityEngine.AnimatorStateInfo stateInfo,
            int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            controller_.major_result.push_end = PushEnd;
            //アニメーション内で描画を透明にする
            controller_.major_result.Hide(BattleObjectBase.HideStates.Display);
            controller_.major_result.SetData();
            controller_.major_result.MoveStart();
            // セットしているのでリザルトに大アルカを流す

            if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2)
            {
                controller_.result.SetDataOfMajor();
            }
        }

        public override void OnStateExit(
            UnityEngine.Animator animator,
            UnityEngine.AnimatorStateInfo stateInfo,
            int layerIndex)
        {
            base.OnStateExit(animator,
                             stateInfo,
                             layerIndex);
            controller_.major_result.Hide(BattleObjectBase.HideStates.Hide);

            // The callback is removed, so a late end signal cannot fire NextState from another
            // state.
            controller_.major_result.push_end = null;
        }
        private void PushEnd()
        {
            _animator.SetTrigger("NextState");
        }
    }
}
