/*
 * Starts the arcana mix result display and advances the animator when the result UI reports either
 * a skip or the end of the mix; both handlers fire the same NextState trigger. The callbacks are
 * set on enter and cleared on exit, so later UI events no longer reach this state's animator.
 */
using UnityEngine;
using StateMachine;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_Result_ArcanaMix : SceneStateMachine<ArcanaBattleController>
	{
		//ステートに入る処理
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			
			base.OnStateEnter(animator, stateInfo, layerIndex);
			controller_.result.push_arcana_mix_end = PushMixEnd;
			controller_.result.push_skip = PushSkip;
			controller_.result.ArcanaMixStart();
		}
		
		public override void OnStateExit(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
		{
			
			base.OnStateExit(animator, stateInfo, layerIndex);
			controller_.result.push_arcana_mix_end = null;
			controller_.result.push_skip = null;
		}

		private void PushSkip() {
			_animator.SetTrigger("NextState");
		}
		
		private void PushMixEnd() {
			_animator.SetTrigger("NextState");
		}
	}

}
