/*
 * Plays the enemy-appearance production and then hands control back to the Animator by firing
 * "NextState". On entry it shows the production meter and creates the Meter coroutine without
 * starting it. It then runs Minor or Major, chosen by isMajor, and those start Meter either
 * directly or from the meter's fade_end callback after a reverse presentation. Meter plays the
 * enemy reverse in/out animations, shows the capture meter for non-tower battles, runs the
 * roulette for _wait_time and fires "NextState". The skip buttons shorten _wait_time, set the
 * shared is_fast_skip flag and start FewWait, which waits for isProductionFinish and fires
 * "NextState" only if Meter has not already done so.
 */
using UnityEngine;
using System.Collections;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_AppearedProduction : StateMachine.SceneStateMachine<ArcanaBattleController>
	{
		/// <summary>
		/// Holds the Meter coroutine from OnStateEnter until it finishes, a skip stops it, or the
		/// state exits; the callbacks and both paths check it for null, so they start it only while
		/// it is still pending.
		/// </summary>
		private IEnumerator				meter;
		/// <summary>
		/// The running Minor or Major coroutine; Minor clears it when it ends and PushSkip clears
		/// it too.
		/// </summary>
		private IEnumerator				state;

		/// <summary>
		/// When true, OnStateEnter runs Major instead of Minor.
		/// </summary>
		public bool						isMajor = false;

		/// <summary>
		/// Set by Meter when it ends or by PushSkip; FewWait polls it every frame before going on.
		/// </summary>
		private bool					isProductionFinish = false;

		/// <summary>
		/// Set once Meter has fired "NextState", so FewWait does not fire the trigger a second
		/// time.
		/// </summary>
		private bool					is_nextstate = false;

		/// <summary>
		/// Base time unit for the production: with 3 the opening wait is 10 × 0.3 = 3 s, the
		/// roulette lasts 3 s and the follow-up waits are 1.5 s. Skips set it to 0.25, and
		/// OnStateEnter does not restore it; only Major puts 3 back, and only for non-tower types.
		/// </summary>
		private float					_wait_time = 3f;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			controller_.production_meter.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.Display);
			
			is_nextstate = false;
			isProductionFinish = false;

			// Created but not started: Minor and Major start it later, either directly or through
			// fade_end.
			meter = Meter();

			if(!isMajor)
			{
				state = Minor();
				controller_.StartCoroutine(state);
			}
			else
			{
				state = Major();
				controller_.StartCoroutine(state);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);

			// -1 is SelectButton.None, so the selection window does not act on a stale choice when
			// it is entered next.
			_animator.SetInteger("BattleSelect", -1);
			// Drops every callback and the skip hook registered during this production, so nothing
			// fires after the state is left.
			controller_.production_meter.AllDelegateClear();
			controller_.production_meter.SetActiveMeter(false);
			controller_.production_meter.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.Hide);
			controller_.production_meter.call_skip = null;
			meter = null;
		}

		IEnumerator Minor()
		{
			// During the opening wait a skip goes to FastSkip; Meter later swaps the button to
			// PushSkip.
			controller_.production_meter.SetSkipButton(() => FastSkip());
			controller_.production_meter.SetMeterPosition(AppGameData.temporary.arcana_battle_container.battle_environment.reverse);

			if(meter != null)
			{
				if(AppGameData.temporary.arcana_battle_container.battle_environment.reverse)
				{
					// Runs when the reverse presentation ends: it turns the enemy arcana and
					// starts the fade, whose end callback below launches Meter.
					controller_.production_meter.reverse_start_end = () =>
					{
						controller_.enemy_arcana.SetReverseRotation();

						controller_.production_meter.FafeOpenStart();
						controller_.enemy_arcana.ReverseEncounterAnimation(true, true);
					};

					if(meter != null)
					{
						controller_.production_meter.fade_end = () => 
						{
							if(meter != null)
							{
								controller_.StartCoroutine(meter);
							}
						};
					}

					// Waits in ten slices instead of one, and each slice reads _wait_time again.
					// If a skip sets it to 0.25 after four slices (1.2 s), the last six take only
					// 0.025 s each.
					for(int i = 0; i < 10; i++)
					{
						yield return new WaitForSeconds(_wait_time * 0.1f);
					}

					// After a fast skip, ReverseStart is not called; FastSkip has already called
					// ReverseSkip on the meter.
					if(!AppGameData.temporary.arcana_battle_container.is_fast_skip)
					{
						controller_.production_meter.ReverseStart();
					}

					controller_.enemy_info.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.Display);

					if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.TowerMajor) {
						controller_.enemy_info.major_showAnime();
					}
				}
				else
				{
					for(int i = 0; i < 10; i++)
					{
						yield return new WaitForSeconds(_wait_time * 0.1f);
					}

					controller_.enemy_info.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.Display);
					
					if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.TowerMajor) {
						controller_.enemy_info.major_showAnime();
					}

					// Without a reverse there is no fade callback, so Meter starts here after
					// another half unit (1.5 s by default).
					yield return new WaitForSeconds(_wait_time * 0.5f);

					
					if(meter != null)
					{
						controller_.StartCoroutine(meter);
					}
				}
			}

			// Minor does not fire "NextState" itself; Meter or FewWait does that.
			state = null;
		}

		IEnumerator Major()
		{
			controller_.production_meter.SetMeterPosition(AppGameData.temporary.arcana_battle_container.battle_environment.reverse);

            // For Tower and TowerMultiside, _wait_time keeps whatever value it already has; all
            // other types go back to 3.
            if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.Tower
                && AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.TowerMultiside)
			{
				_wait_time = 3f;
			}

			if(meter != null)
			{
				if(AppGameData.temporary.arcana_battle_container.battle_environment.reverse)
				{
					controller_.production_meter.reverse_start_end = () =>
					{
						controller_.enemy_arcana.SetReverseRotation();

						controller_.production_meter.FafeOpenStart();
						controller_.enemy_arcana.ReverseEncounterAnimation(true , true);
					};

					if(meter != null)
					{
						controller_.production_meter.fade_end = () => 
						{
							if(meter != null)
							{
								controller_.StartCoroutine(meter);
							}
						};
					}

					for(int i = 0; i < 10; i++)
					{
						yield return new WaitForSeconds(_wait_time * 0.1f);
					}

					if(!AppGameData.temporary.arcana_battle_container.is_fast_skip)
					{
						controller_.production_meter.ReverseStart();
					}

					controller_.enemy_info.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.Display);
				}
				else
				{
					for(int i = 0; i < 10; i++)
					{
						yield return new WaitForSeconds(_wait_time * 0.1f);
					}

					controller_.enemy_info.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.Display);

					yield return new WaitForSeconds(_wait_time * 0.5f);

					if(meter != null)
					{
						controller_.StartCoroutine(meter);
					}
				}
			}

			// Major fires the trigger as soon as its own waits end, while any Meter it started
			// keeps running on the controller.
			_animator.SetTrigger("NextState");
		}

		IEnumerator Meter()
		{
			// Waits for the duration returned by the enemy encounter animation call before showing
			// the reverse info.
			yield return new WaitForSeconds(controller_.enemy_arcana.ReverseEncounterAnimation(AppGameData.temporary.arcana_battle_container.battle_environment.reverse, false));

			controller_.enemy_info.ReverseOn(AppGameData.temporary.arcana_battle_container.battle_environment.reverse);

			// When the skip flag is set, the reverse in, out and display times all drop to 0.1
			// before the animations read them.
			if(AppGameData.temporary.arcana_battle_container.is_fast_skip)
			{
				controller_.enemy_info.reverse_time.in_ = 0.1f;
				controller_.enemy_info.reverse_time.out_ = 0.1f;
				controller_.enemy_info.reverse_time.display_ = 0.1f;
			}

			yield return new WaitForSeconds(controller_.enemy_info.ReverseInAnimation());

			yield return new WaitForSeconds(controller_.enemy_info.ReverseOutAnimation());

			// From here the skip button goes to PushSkip, which stops this coroutine outright.
			controller_.production_meter.SetSkipButton(() => PushSkip());
			controller_.production_meter.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.Display);

            // Tower, TowerMajor and TowerMultiside battles show no capture meter; every other type
            // shows it filled from the environment's capture value.
            if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.Tower
                && AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.TowerMajor
                && AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.TowerMultiside)
			{
				controller_.production_meter.SetActiveMeter(true);
				controller_.production_meter.SetMeter(AppGameData.temporary.arcana_battle_container.battle_environment.capture);
			}

			// Roulette run time: 3 s by default, or 0.25 s after a skip.
			yield return new WaitForSeconds(_wait_time);
			//ルーレットを止めたとき
			controller_.production_meter.RouletteEnd();

            if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.Tower
                && AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.TowerMajor
                && AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.TowerMultiside)
			{
				// Only non-tower battles hold for another half unit after the roulette stops,
				// before moving on.
				yield return new WaitForSeconds(_wait_time * 0.5f);

				controller_.production_meter.AllDelegateClear();
            
				is_nextstate = true;
				_animator.SetTrigger("NextState");
			}
			else
			{
				controller_.production_meter.AllDelegateClear();

				is_nextstate = true;
				_animator.SetTrigger("NextState");
			}

			// Clears both presentation callbacks so a late fade cannot restart a finished Meter.
			controller_.production_meter.reverse_start_end = null;
			controller_.production_meter.fade_end = null;

			meter = null;

			isProductionFinish = true;
		}

		/// <summary>
		/// Stops Meter mid-run and marks the production finished, so FewWait goes on after 0.2 s
		/// and fires "NextState", because is_nextstate is still false.
		/// </summary>
		void PushSkip()
		{
			_wait_time = 0.25f;

			controller_.production_meter.AllDelegateClear();

			AppGameData.temporary.arcana_battle_container.is_fast_skip = true;
			controller_.production_meter.call_skip = null;

			controller_.production_meter.RouletteEnd();

			if(meter != null) {
				controller_.StopCoroutine(meter);
			}

			state = null;
			meter = null;

			isProductionFinish = true;

			controller_.StartCoroutine(FewWait(0.2f));
		}

		/// <summary>
		/// Used during the opening wait. It stops nothing, but the shorter _wait_time speeds up the
		/// pending waits, and FewWait then waits for Meter to set isProductionFinish.
		/// </summary>
		void FastSkip()
		{
			controller_.production_meter.AllDelegateClear();

			if(AppGameData.temporary.arcana_battle_container.battle_environment.reverse)
			{
				controller_.production_meter.ReverseSkip();
			}

			_wait_time = 0.25f;

			AppGameData.temporary.arcana_battle_container.is_fast_skip = true;
			controller_.production_meter.call_skip = null;

			controller_.production_meter.RouletteEnd();
			controller_.production_meter.ProductionEnd();

			controller_.StartCoroutine(FewWait(0.2f));
		}

		/// <summary>
		/// Polls once per frame until the production is finished, then shows the TowerMajor
		/// animation, waits ftime and fires "NextState" unless Meter already has.
		/// </summary>
		IEnumerator FewWait(float ftime = 0.2f)
		{
			while(!isProductionFinish)
			{
				yield return new WaitForEndOfFrame();
			}

			//このタイミングでMajor
			if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.TowerMajor)
			{
				controller_.enemy_info.major_showAnime();
			}

			yield return new WaitForSeconds(ftime);

			if(!is_nextstate)
			{
				_animator.SetTrigger("NextState");
			}
		}
	}
}
