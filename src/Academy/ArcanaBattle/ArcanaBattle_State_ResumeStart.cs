/*
 * Starts a resumed battle. It hides the arcana select, battle select, meter and enemy info, then
 * sets the animator's BattleStatus from the saved resume_state and fires "NextState". Resume
 * states 2 to 4 set -1, states 5 and above set 4, and any other value leaves BattleStatus
 * untouched. In both setting branches, a reversed battle environment first flips the enemy arcana
 * and moves the meter to its reversed position.
 */
using UnityEngine;
using Academy;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_ResumeStart : StateMachine.SceneStateMachine<ArcanaBattleController>
	{
		public ArcanaBattle_State_ResumeStart()
		{
		}
	
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);
	
	       	StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.arcana_select.Hide( BattleObjectBase.HideStates.Hide );
	       	StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.battle_select.Hide( BattleObjectBase.HideStates.Hide );
	       	StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide( BattleObjectBase.HideStates.Hide );
	       	StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.enemy_info.Hide( BattleObjectBase.HideStates.Hide );
			
			// 途中復帰なので、決着がついた場所から始める。
			int resume_state = AppGameData.temporary.arcana_battle_container.resume_state;
			// Example: resume_state 3 gives BattleStatus -1, 6 gives 4, and 0 or 1 sets nothing,
			// so the animator keeps its current value.
			if( resume_state == 2 || resume_state == 3 || resume_state == 4 )
			{
				if( AppGameData.temporary.arcana_battle_container.battle_environment.reverse )
				{
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.enemy_arcana.SetReverse( true );
	        		StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.enemy_arcana.SetReverseRotation();
	       	   		// In a reversed battle the meter is move-hidden and placed at its reversed
	       	   		// position before the status is chosen.
	       	   		StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide( BattleObjectBase.HideStates.MoveHide );
	       	   		StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.SetReversPosition( true );
				}
				_animator.SetInteger( "BattleStatus", -1 );
			}
			else if( resume_state >= 5 )
			{
				if( AppGameData.temporary.arcana_battle_container.battle_environment.reverse )
				{
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.enemy_arcana.SetReverse( true );
	        		StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.enemy_arcana.SetReverseRotation();
	       	   		StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.Hide( BattleObjectBase.HideStates.MoveHide );
	       	   		StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.meter.SetReversPosition( true );
				}
				_animator.SetInteger( "BattleStatus", 4 );
			}
			// The trigger fires for every resume_state, including values that set no BattleStatus.
			_animator.SetTrigger( "NextState" );
		}
	
		/// <summary>
		/// Exit adds nothing to the base behaviour.
		/// </summary>
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
		}
	}
}
