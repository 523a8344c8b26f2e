/*
 * Animator state that plays the opening arousal attacks and then moves the animator on. In a Major
 * battle with startArousal above zero and a non-empty battle_stack, it runs only the first stacked
 * turn and removes that turn. Otherwise it calls the simulator's OpeningArousal and runs every
 * stacked turn in order. Each turn waits for ArcanaAction, sets battle_round to 1 and applies
 * RoundUpdateReceiveSkills. When the stack is empty, NextState fires at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy;
using Academy.GameData;
using Academy.Arcana;
using StateMachine;
namespace Academy.ArcanaBattle
{
	/// <summary>
	/// アルカナバトルアニメーターの状態管理クラス
	/// </summary>
	public class ArcanaBattle_State_BattlePhase_ArousalAttack : SceneStateMachine<ArcanaBattleController>
	{
		public override void OnStateEnter(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Major) 
			{
				// Both conditions are needed: startArousal alone is not enough, because the
				// overload below reads battle_stack[0].
				if (AppGameData.temporary.arcana_battle_container.startArousal > 0 && AppGameData.temporary.arcana_battle_container.battle_stack.Count > 0) 
				{
					controller_.StartCoroutine(AroAttack(AppGameData.temporary.arcana_battle_container.battle_stack[0]));
				}
				else 
				{
					_animator.SetTrigger("NextState");
				}
			}
			else 
			{
				// The stack count is checked only after OpeningArousal returns.
				controller_.simulater.OpeningArousal();
				if (AppGameData.temporary.arcana_battle_container.battle_stack.Count > 0) 
				{
					controller_.StartCoroutine(AroAttack());
				}
				else 
				{
					_animator.SetTrigger("NextState");
				}
			}
		}

		public override void OnStateExit(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
		}

		private IEnumerator AroAttack()
		{
			foreach (BattleTurnStack turn_data in AppGameData.temporary.arcana_battle_container.battle_stack)
			{
				// Each turn's action coroutine finishes before battle_round is written and skills
				// are updated, so turns never overlap.
				yield return controller_.StartCoroutine(controller_.ArcanaAction(turn_data.action_stack));
				AppGameData.temporary.arcana_battle_container.battle_environment.battle_round = 1;
				controller_.RoundUpdateReceiveSkills(turn_data);
			}

			// battle_info is hidden with three HideStates in this order, after all turns finish.
			controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
			controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);
			controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveHideFast);

			// TotalTurn is zeroed before NextState is triggered, so the next state starts from a
			// turn count of 0.
			_animator.SetInteger("TotalTurn", 0);
			_animator.SetTrigger("NextState");
		}

        private IEnumerator AroAttack(BattleTurnStack turn_data)
        {
            yield return controller_.StartCoroutine(controller_.ArcanaAction(turn_data.action_stack));
            AppGameData.temporary.arcana_battle_container.battle_environment.battle_round = 1;
            controller_.RoundUpdateReceiveSkills(turn_data);

            controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveHide);
            controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveDisplay);
            controller_.battle_info.Hide(BattleObjectBase.HideStates.MoveHideFast);

            // The guard keeps RemoveAt(0) from throwing ArgumentOutOfRangeException if the stack
            // has become empty.
            if(AppGameData.temporary.arcana_battle_container.battle_stack.Count > 0) 
            {
                AppGameData.temporary.arcana_battle_container.battle_stack.RemoveAt(0);
            }

            _animator.SetInteger("TotalTurn", 0);
            _animator.SetTrigger("NextState");
        }


	} 

}
