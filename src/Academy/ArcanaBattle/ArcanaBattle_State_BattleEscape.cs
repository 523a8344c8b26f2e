/*
 * Deletes the saved battle on the server when the player escapes. Success fires "NextState"; any
 * failure shows an error popup whose callback sends the same request again.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Academy.UI;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_BattleEscape : StateMachine.SceneStateMachine<ArcanaBattleController>
	{
		//=============================================================================
		//
		//	BattleEscape.Start
		//
		//=============================================================================
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			controller_.StartCoroutine(Async());
		}

		IEnumerator Async()
		{
			API.SavedBattleDeleteAPI api = new API.SavedBattleDeleteAPI(controller_);
			
			api.SetPostParam(new API.SavedBattleDeletePost{id = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id});
			yield return controller_.StartCoroutine(api.RequestToPost());

			// The result code comes from data if it is present, otherwise from error_data, and is
			// -1 when neither is present; only 0 counts as success.
			int error_code = 0;

			if(api == null) {
				error_code = -1;
			}
			else if(api.data != null) {
				error_code = api.data.code;
			}
			else if(api.error_data != null) {
				error_code = api.error_data.code;
			}
			else {
				error_code = -1;
			}

			if(error_code == 0) 
			{
				_animator.SetTrigger("NextState");
			} 
			else 
			{
				API.ErrorCodeList.ErrorCodePopup(error_code, 100, PushErrorEnd);
			}
		}

		/// <summary>
		/// The flag is ignored: each dismissal of the popup runs the request again.
		/// </summary>
		void PushErrorEnd(int flag)
		{
			controller_.StartCoroutine(Async());
		}
	}
}
