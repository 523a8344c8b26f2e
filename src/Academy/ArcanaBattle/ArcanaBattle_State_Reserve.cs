/*
 * Runs the reservation step of a battle. It deletes the local resume save, posts the current
 * battle id through SavedBattleSaveAPI on the controller's coroutine runner, and branches on the
 * code that comes back. Code 0 fires "NextState" on the animator. Code 30016 opens the
 * controller's reserve list with this state's select and back handlers. Any other code shows an
 * error popup whose retry callback starts the request again.
 */
using UnityEngine;
using System.Collections;
using API;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_Reserve : StateMachine.SceneStateMachine<ArcanaBattleController>
	{
	
		public ArcanaBattle_State_Reserve()
		{
		}
	
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter( animator, stateInfo, layerIndex );
	
			Retry( 1 );
		}
		
		IEnumerator Async()
		{
			// Button input is pushed to a new layer while the request runs. It is popped again
			// before branching, so each outcome starts with the layer depth it had on entry.
			GameSystem.button_controller.NextLayer();
			GameSystem.scene_manager.ActiveLoadingIcon( true );
			
			ArcanaBattleResume.DeleteSave();
			
			SavedBattleSaveAPI api = new SavedBattleSaveAPI( StateMachine.SceneStateMachine<ArcanaBattleController>.controller_ );
			api.SetPostParam( new BattleSavePost(){ id = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id } );
			yield return StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.StartCoroutine( api.RequestToPost() );
	
			GameSystem.button_controller.BackLayer();
			
			// The code is taken from the success payload first, then from the error payload, and
			// falls back to -1. For example, with data null and error_data.code 30016, the
			// reserve-list branch runs.
			int error_code = 0;
			if( api == null )
			{
				error_code = -1; // エラー 不明
			}
			else if( api.data != null )
			{
				error_code = api.data.code;
			}
			else if( api.error_data != null )
			{
				error_code = api.error_data.code;
			}
			else
			{
				error_code = -1; // エラー 不明
			}
	
			switch( error_code )
			{
				case 0:
					// The 0 and 30016 paths turn off the loading icon here. The default path
					// leaves it on until Error has finished.
					GameSystem.scene_manager.ActiveLoadingIcon( false );
					_animator.SetTrigger("NextState");
					break;
					
				case 30016:	// 予約済みだった
					GameSystem.scene_manager.ActiveLoadingIcon( false );
					// The handlers are assigned before OpenList, so taps on the list are routed
					// back into this state.
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.reserve_list.push_list = PushSelect;
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.reserve_list.push_back = PushBack;
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.reserve_list.OpenList();
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.reserve_list.Hide( BattleObjectBase.HideStates.Display );
					break;
					
				default:
					StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.StartCoroutine( Error( error_code ) );
					break;
			}		
		}
		
		void Retry( int f )
		{
			StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.StartCoroutine( Async() );
		}
		
		IEnumerator Error( int error_code )
		{
			GameSystem.button_controller.NextLayer();

			// Waits five frames with input blocked before the popup appears.
			for( int i = 0; 5 > i; i ++ )
			{
				yield return true;
			}
			
			GameSystem.button_controller.BackLayer();

			// PushErrorEnd and Retry are passed as the popup's two callbacks. Retry ignores its
			// argument and restarts Async.
			API.ErrorCodeList.ErrorCodePopup( error_code, 100, PushErrorEnd, Retry, 100 );
			
			yield return new WaitForSeconds( 1.0f );
			
			GameSystem.scene_manager.ActiveLoadingIcon( false );
		}
	
		void PushErrorEnd( int flag ){}
	
		void PushSelect(){}
		
		void PushBack()
		{
			// Both handlers are cleared so the hidden list no longer calls into this state.
			// "Cancel" then moves the animator away.
			StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.reserve_list.push_list = null;
			StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.reserve_list.push_back = null;
			StateMachine.SceneStateMachine<ArcanaBattleController>.controller_.reserve_list.Hide( BattleObjectBase.HideStates.Hide );
			_animator.SetTrigger("Cancel");			
		}
	
	}
}
