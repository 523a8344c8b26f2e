/*
 * Parent state of battle selection: on each entry it sets "ArcanaType" to 0, and on exit it only
 * defers to the base class.
 */
using UnityEngine;


using Academy.Arcana;
using Academy.UI;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_BattleSelect : StateMachine.SceneStateMachine<ArcanaBattleController>
	{
		//=============================================================================
		//
		//	BattleSelect.Start
		//
		//=============================================================================
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			// Resets "ArcanaType" each time this state is entered, so transitions keyed on it
			// start again from type 0.
			animator.SetInteger("ArcanaType", 0);
		}

		//=============================================================================
		//
		//	BattleSelect.Exit
		//
		//=============================================================================
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
		}
	}
}
