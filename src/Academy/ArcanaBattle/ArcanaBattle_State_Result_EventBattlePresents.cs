/*
 * Fades the screen out, waits until the fade has finished and is fully opaque, then pauses half a
 * second before showing the event reward popup. The popup text is the BATTLE_EVENT_REWARDS table
 * entry formatted with the first two reward names. A sound plays with the popup, and closing it
 * fires the NextState trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;
using Academy.ArcanaBattle;
using Academy.GameData;
using API;
using static Academy.Common.GameData;
using StateMachine;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_Result_EventBattlePresents : SceneStateMachine<ArcanaBattleController>
	{
		//ステートに入る処理
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);
			controller_.StartCoroutine(Async());
		}

		private IEnumerator Async() {
			GameSystem.fade_controller.FadeOut(0, 1f , 0.5f , default( Color ) ); //fade_time = 0.5f;
			// Both conditions are needed: the loop keeps going until the fade reports done and the
			// alpha has reached 1.
			while( GameSystem.fade_controller.IsFade() || GameSystem.fade_controller.FadeAlpha() < 1.0f ) {
				yield return 00;
			}
			yield return new WaitForSeconds(0.5f);
			ResultPopup();

		}
		private void ResultPopup() {
			ArcanaBattleContainer container = AppGameData.temporary.arcana_battle_container;
			string message = string.Empty;
			message = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_EVENT_REWARDS").text;

			// There are two slots for Format's two arguments. With fewer rewards the rest stay
			// empty, and rewards past the second are dropped. Example: one reward named A gives
			// Format(message, "A", "").
			string [] rewardnames = { string.Empty, string.Empty};
			List<API.SpecialBonusReward> lists = container.event_present_list;
			for( int i = 0; i < lists.Count && i < rewardnames.Length; i ++ ) {
				rewardnames[i]					   = lists[ i ].rewardName;
			}

			// 文言調整
			message							   = string.Format( message, rewardnames[ 0 ], rewardnames[ 1 ] );

			CRI.AtomAudioPlayer.Play("EVENT_REWARD_POPUP");	// SE
			GameSystem.popup_manager.SetPopup( (int)Academy.Popup.PopupManager.PopupID.Default ,
			                                  new Vector2( 600.0f, 350.0f ),
			                                  true,
			                                  false,
			                                  message,
			                                  null,
			                                  null,
			                                  null,
			                                  true,
			                                  400,
			                                  OnClosePopup,
			                                  default( Color ),
			                                  Vector3.zero );
		}
		
		private void OnClosePopup (int f)
		{
			_animator.SetTrigger("NextState");
		}
	}
}
