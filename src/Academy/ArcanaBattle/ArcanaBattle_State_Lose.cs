/*
 * Handles a lost battle. On entry it shows the lose effect and wires the continue and cancel
 * callbacks. Continue removes the effect, resets BattleStatus to 0 and fires NextState. Cansel
 * stops all audio and fires Escape.
 */
using UnityEngine;

namespace Academy.ArcanaBattle
{
    public class ArcanaBattle_State_Lose : StateMachine.SceneStateMachine<ArcanaBattleController>
    {
        public ArcanaBattle_State_Lose()
        {
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            controller_.CreateLoseEff();

            controller_.battle_continue.push_continue = Continue;
            controller_.battle_continue.push_cancel = Cansel;
        }

        void Continue()
        {
            controller_.DeleteLoseEff();
            _animator.SetInteger("BattleStatus", 0);
            _animator.SetTrigger("NextState");
        }

        void Cansel()
        {
            CRI.AtomAudioPlayer.StopAll();
            _animator.SetTrigger("Escape");
        }
    }
}
