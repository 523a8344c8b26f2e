/*
 * Starts the experience result display and advances the animator only when the level-up end
 * callback fires after every level-up has finished. The callback is detached on exit.
 */
using UnityEngine;
using StateMachine;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_Result_ArcanaResult : SceneStateMachine<ArcanaBattleController>
	{
		//ステートに入る処理
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			
			base.OnStateEnter(animator, stateInfo, layerIndex);
			controller_.result.push_level_up_end = PushLevelUpEnd;
			controller_.result.ExpResultStart();
		}
		
		public override void OnStateExit(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
		{
			
			base.OnStateExit(animator, stateInfo, layerIndex);
			controller_.result.push_level_up_end = null;
		}

		private void PushLevelUpEnd() {
			// A call made before is_all_level_up is true returns without a trigger, so the state
			// waits for a later call.
			if( !controller_.result.is_all_level_up ) {
				return;
			}
			_animator.SetTrigger("NextState");
		}
	}
}
