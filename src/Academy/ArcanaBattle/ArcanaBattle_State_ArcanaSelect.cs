/*
 * Handles the arcana selection step. On entry it shows the selection panel and wires its three
 * callbacks: confirm, back and avoid. Confirm stores the chosen party once, fades out the BGM and
 * runs a screen-fade sequence. That sequence ends by setting "BattleStatus" to -1, so the
 * Animator, not a trigger, makes the transition. Back hides the panel, shows the battle selection
 * window again, sets "BattleStatus" to -2 and fires "NextState". Avoid only sets the "Avoidance"
 * flag.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using Academy.Arcana;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_ArcanaSelect : StateMachine.SceneStateMachine<ArcanaBattleController>
	{
		//=============================================================================

		bool			is_push;

		//=============================================================================
		//
		//	ArcanaSelect.Start
		//
		//=============================================================================

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);
			
			Debug.Log("==========> ArcanaBattle_State_ArcanaSelect ");

			controller_.arcana_select.push_select_end	= (list) => Push(list);
			controller_.arcana_select.push_select_back	= () => Back();
			controller_.arcana_select.push_major_avoid	= () => Avoid();
			controller_.arcana_select.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.Display);

			// Reset on each entry so the panel can be confirmed again after a return to this
			// state.
			is_push = false;
		}

		//=============================================================================
		//
		//	ArcanaSelect.Exit
		//
		//=============================================================================

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
		}

		//=============================================================================
		//
		//	ArcanaSelect.Push
		//
		//=============================================================================

		private void Push(List<BattleArcanaData> list)
		{ 
			// Later confirm presses are ignored once one has been taken, so the party is stored
			// and the fade runs only once.
			if(is_push) {
				return;
			}

			is_push = true;

			// The selected list becomes the party arcana held in the shared battle container.
			AppGameData.temporary.arcana_battle_container.SetPartyArcana(list);

			controller_.StartCoroutine(Wait());

			// Attaches a fader to the BGM mixer and sets a fade-out time of 1000 before stopping
			// the BGM.
			var mixer = CRI.AtomAudioPlayer.GetBGMMixer();
			mixer.AttachFader();
			mixer.SetFadeOutTime(1000 , 0);
			CRI.AtomAudioPlayer.StopBGM();
		}

		//=============================================================================
		//
		//	ArcanaSelect.Back
		//
		//=============================================================================

		private void Back()
		{
			controller_.arcana_select.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.Hide);
			controller_.battle_select.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.MoveDisplay);
			
			controller_.meter.Hide(BattleObjectBase.HideStates.CptureDisplay);
			controller_.enemy_info.Hide(BattleObjectBase.HideStates.Display);

			// -2 marks a return to battle selection.
			_animator.SetInteger("BattleStatus", -2);
			_animator.SetTrigger("NextState");
		}

		void Avoid()
		{
			_animator.SetBool("Avoidance", true);
		}

		IEnumerator Wait()
		{
			// The fade-in, the effect and the 1.3 s wait run together before the fade-out starts.
			GameSystem.fade_controller.FadeOn(20 , 0.75f , new Color());

			controller_.StartCoroutine(FadeOutDownBGM());

			controller_.CreateRinsenEff();

			yield return new WaitForSeconds(1.3f);

			GameSystem.fade_controller.FadeOut(100 , 1.0f , 0.4f , new Color());

			// Checks once per frame until the fade controller reports no fade in progress.
			while(GameSystem.fade_controller.IsFade())
			{
				yield return null;
			}

			yield return new WaitForSeconds(0.1f);

			// -1 marks a confirmed party, and the Animator transitions on this value.
			_animator.SetInteger("BattleStatus", -1);
		}

		//フェードアウト
		IEnumerator FadeOutDownBGM()
		{
			// The loop has no yield, so it lowers the volume step by step within the same frame.
			// For example, with 1.0 and a deltaTime of 0.02 it takes 50 steps before the BGM is
			// stopped. One frame later the stored BGM volume is applied again, so the next BGM
			// plays at the player's level.
			float volume = PlayerPrefs.GetFloat("BGM", 1.0f);

			while(volume > 0.0f)
			{
				volume -= Time.deltaTime * 1.0f;
				CRI.AtomAudioPlayer.SetVolume("bgm" , volume);
			}
			CRI.AtomAudioPlayer.StopBGM();
			yield return true;
			CRI.AtomAudioPlayer.SetVolume("bgm" , PlayerPrefs.GetFloat("BGM", 1.0f));
		}
        
	}
}
