/*
 * Connects the capture result UI to the animator: roulette end, capture end, new capture effect
 * and level-up end callbacks are set on enter. Battle types 4 and 5 end capture and fire Skip
 * without a roulette, Major ends capture and fires NextState, and any other type waits for the UI
 * callbacks. When capture ends, Skip or NextState is chosen by whether the capture is new. On
 * exit, the enemy arcana is hidden and the roulette and capture callbacks are removed.
 */
using UnityEngine;
using Academy.UI;
using StateMachine;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_Result_Capture : SceneStateMachine<ArcanaBattleController>
	{
		//ステートに入る処理
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			
			base.OnStateEnter(animator, stateInfo, layerIndex);
			controller_.result.push_roulette_end = PushRouletteEnd;
			controller_.result.push_capture_end = PushCaptureEnd;
			controller_.result.new_capture_update = NewCaptureEffect;
			// The level-up end event is sent to PushSkip, so it fires Skip and backs the fade off
			// to black.
			controller_.result.push_level_up_end = PushSkip;
			
			if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.Major ) {
				controller_.enemy_arcana.NameDisplay( false );
			}

			if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 5 ||
			   AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 4 ) {
				// ルーレットを始めない
				controller_.result.CaptureEnd();
				_animator.SetTrigger( "Skip" );
			} else if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major ) {
				controller_.result.CaptureEnd();
				_animator.SetTrigger( "NextState" );
			}
		}
		
		public override void OnStateExit(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			
			controller_.enemy_arcana.Hide( BattleObjectBase.HideStates.Hide );
			controller_.result.push_roulette_end = null;
			controller_.result.push_capture_end = null;
		}

		private void PushSkip() {
			_animator.SetTrigger( "Skip" );
			GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
		}

		private void PushRouletteEnd( bool capture ) {
			// A failed roulette opens nothing here; only a capture opens the capture result.
			if( capture ) {
				controller_.result.CaptureResultOpen();
			}
		}

		private void PushCaptureEnd() {
			// A capture that is not new goes to NextState; a new capture fires Skip instead.
			if( !controller_.result.is_new_capture ) {
				_animator.SetTrigger("NextState");
			} else {
				_animator.SetTrigger("Skip");
			}
		}

		private void NewCaptureEffect( float time ) {
			controller_.enemy_arcana.NewCaptureEffect( time );
		}
	}
}
