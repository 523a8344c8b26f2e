/*
 * Restarts a battle. It marks the battle container as restarting, fades out, and once the fade
 * ends covers the screen with black and reloads minor enemy data for the current battle id. On
 * success it waits until finalizing has cleared, resets the restart flag and reloads the
 * ArcanaBattle scene. On failure an error popup calls Retry, which pops the input layers and runs
 * the load again.
 */
using UnityEngine;
using System.Collections;
using API;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_Restart : StateMachine.SceneStateMachine<ArcanaBattleController>
	{
	
		public ArcanaBattle_State_Restart()
		{
		}
	
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter( animator, stateInfo, layerIndex );
	
			AppGameData.temporary.arcana_battle_container.is_restart = true;
	
			GameSystem.fade_controller.FadeOut( 100, 1f, 0.4f, new Color() );
			
			StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.StartCoroutine( Async() );
		}

		IEnumerator Async()
		{
			while( GameSystem.fade_controller.IsFade() ){yield return null;}
			GameSystem.fade_controller.BackOn( Academy.UI.FadeController.BackType.kBlack, 0, 8, 0.7f, 0 );
			
			// Two input layers are pushed for the load. Retry pops both before rerunning Async, so
			// the depth stays level across repeated failures.
			GameSystem.button_controller.NextLayer();
			GameSystem.button_controller.NextLayer();
			yield return StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.StartCoroutine( GameSystem.arcana_manager.RestartLoadMinorEnemyData( AppGameData.temporary.arcana_battle_container.battle_environment.battle_id ) );
			
			if( GameSystem.arcana_manager.error_code == 0 )
			{
				Debug.LogWarning( "restart" );
				// The scene change is held each frame while is_finalize is true, so it does not
				// start before finalizing is done.
				while( AppGameData.temporary.arcana_battle_container.is_finalize ){ yield return new WaitForEndOfFrame(); }
				AppGameData.temporary.arcana_battle_container.is_restart = false;
				GameSystem.scene_manager.NextScene( (int)Academy.Common.SceneName.ArcanaBattle );
			}
			else
			{
				Debug.Log( "==========> restart error" );
				
				API.ErrorCodeList.ErrorCodePopup( GameSystem.arcana_manager.error_code, 100, Retry, null, 100 );
			}
		}
	
		void Retry( int flag )
		{
			GameSystem.button_controller.BackLayer();
			GameSystem.button_controller.BackLayer();
			StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.StartCoroutine( Async() );
		}
	
	}
}
