/*
 * Entry state of the battle phase, which sets up the battle from the pre-battle screen. It
 * destroys the selection UI, starts the start BGM, and builds the entry list: four player cards,
 * then the enemy. It then applies any support swap, awaits skill, Lua and effect loading, and sets
 * the parameters and HP for the party and the enemy. Next it plays or skips the entry animations,
 * initializes the simulator and saves resume data. Last it prepares the Major barrier meter or the
 * Minor effect movie. After half a second it fires NextState.
 */
using UnityEngine;
using System.Collections;
using CRI;

using Academy;
using Academy.Arcana;
using StateMachine;
namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_BattlePhase_BattleStart : SceneStateMachine<ArcanaBattleController>
	{
		public override void OnStateEnter(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);
			// Clears a NextState trigger left pending from earlier, so this state is not skipped
			// before its coroutine ends.
			animator.ResetTrigger("NextState");

			controller_.StartCoroutine(UserInterfaceOpen());
		}

		public override void OnStateExit(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			// BattleStatus is reset to 0 on the way out.
			_animator.SetInteger("BattleStatus", 0);
		}

		/// <summary>
		/// DestroyStanby runs on each component before its GameObject is destroyed.
		/// UnloadUnusedAssets comes last, so assets those objects referenced can be released.
		/// </summary>
		private void DestroyStartObjects()
		{
			controller.arcana_select.DestroyStanby();
			controller.enemy_info.DestroyStanby();
			controller.production_meter.DestroyStanby();
			controller.battle_select.DestroyStanby();
			Object.Destroy(controller.arcana_select.gameObject);
			Object.Destroy(controller.enemy_info.gameObject);
			Object.Destroy(controller.production_meter.gameObject);
			Object.Destroy(controller.battle_select.gameObject);
			Resources.UnloadUnusedAssets();
		}

		private IEnumerator UserInterfaceOpen()
		{
			DestroyStartObjects();
			System.GC.Collect();
			// Yields one frame, because Object.Destroy completes at the end of the frame rather
			// than immediately.
			yield return true;

			if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major) 
			{
				AtomAudioPlayer.PlayBGM("BGM_MAJOR_BATTLE_START", true);
			}
			else
			{
				AtomAudioPlayer.PlayBGM("BGM_MINOR_BATTLE_START", true);
			}

			controller_.player_party.SetArcanaData();

			// Built before the support swap below. Slots 0 to 3 are the player cards and slot 4 is
			// the enemy, so card_list needs at least four entries.
			BattleArcanaData[] list = new BattleArcanaData[]
			{
				controller_.player_party.card_list[0].arcana,
				controller_.player_party.card_list[1].arcana,
				controller_.player_party.card_list[2].arcana,
				controller_.player_party.card_list[3].arcana,
				controller_.enemy_arcana.arcana,
			};

			int support_target = AppGameData.temporary.arcana_battle_container.battle_environment.support_target;

			// A negative support_target means no support. Otherwise it is used directly as a
			// card_list index.
			if (support_target >= 0) 
			{
				BattleArcanaData support = AppGameData.temporary.arcana_battle_container.battle_support;
				AppGameData.temporary.arcana_battle_container.CheangeArcana(support_target, support);
				controller_.player_party.card_list[support_target].SetArcana(support);
			}

			// Clear followed by AddRange replaces the previous entries instead of appending to
			// them.
			AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list.Clear();
			AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list.AddRange(list);

			// These loads run one after another, each awaited before the next begins.
			// DisposeBinder runs only after all of them.
			yield return controller_.StartCoroutine(controller_.skill_manager.PreSetSkills());
			yield return controller_.StartCoroutine(controller_.skill_manager.PreLoadLuaSkillFile());
			yield return controller_.StartCoroutine(controller_.skill_manager.PreLoadLuaSkillFileOfReserveSupport());
			yield return controller_.StartCoroutine(controller_.effect_manager.LoadEffectAll());

			yield return true;

			controller.effect_manager.DisposeBinder();

			GameSystem.fade_controller.FadeIn(100, 0, 0.3f , default(Color) , false);

			AnimatorParamReset();

			controller_.damage_pop.Hide(BattleObjectBase.HideStates.Display);
			controller_.skill_manager.Hide(BattleObjectBase.HideStates.Display);
			controller_.effect_manager.Hide(BattleObjectBase.HideStates.Display);
			controller_.player_command.UpdataProphecyButton();

			// Adds one parameter per entry index. The next loop gives player card i
			// arcana_params[i], and the last element is used for the enemy.
			for (int i = 0; i < AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list.Count; i++)
			{
				AppGameData.temporary.arcana_battle_container.AddArcanaParameter(i);
			}

			for (var i = 0; i < controller_.player_party.card_list.Count; i++)
			{
				controller_.player_party.card_list[i].SetArcanaData(i, AppGameData.temporary.arcana_battle_container.arcana_params[i]);
			}
			// With the five entries built above, params_last is 4 when arcana_params holds one
			// item per entry.
			int params_last = AppGameData.temporary.arcana_battle_container.arcana_params.Count - 1;


			controller_.enemy_arcana.SetReversePosition();	
			// The enemy's max HP comes from the environment and is written before the parameters
			// are cloned into enemy_arcana.
			AppGameData.temporary.arcana_battle_container.arcana_params[params_last].max_hp_ = AppGameData.temporary.arcana_battle_container.battle_environment.enemy_max_hp;

			controller_.enemy_arcana.SetParameterClone(AppGameData.temporary.arcana_battle_container.arcana_params[params_last]);
			if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major) 
			{
				// In a Major battle the saved enemy HP is written after the clone, followed by
				// AddDamage with zero damage.
				AppGameData.temporary.arcana_battle_container.arcana_params[params_last].current_hp = AppGameData.temporary.arcana_battle_container.battle_environment.enemy_hp;
				controller_.enemy_arcana.AddDamage(0);
			}
			controller_.enemy_arcana.parameter.battle_id = 0x04;
			controller_.enemy_arcana.UpdateParameter();
			controller_.enemy_arcana.InterfaceDisplay(true);
			controller_.meter.SetReversPosition(AppGameData.temporary.arcana_battle_container.battle_environment.reverse);

			// In a fresh battle (is_none_resume) each arcana plays its entry animation. A resumed
			// battle sends CutEntryAnimation instead.
			foreach (var obj in AppGameData.temporary.arcana_battle_container.arcana_objects)
			{
				obj.SyncSkill();
				if (AppGameData.temporary.arcana_battle_container.is_none_resume)
				{
					obj.EntryAnimation();
					continue;
				}
				obj.SendMessage("CutEntryAnimation");
			}

			controller_.production_battleStart.Hide(BattleObjectBase.HideStates.Display);
			controller_.production_battleStart.ProductionStart();

			// Both battle types initialize the simulator, but only Minor battles also start the
			// simulation here.
			if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major) 
			{
				controller_.simulater.Initialize();
			} 
			else 
			{
				controller_.simulater.Initialize();
				controller_.simulater.SimulateStart();
			}

			// Resume data is saved only after the simulator is initialized, with the state set to
			// Battle.
			ArcanaBattleResume.BattleSave(BattleResumeState.Battle);
			

			if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major) 
			{
				controller_.major_info.Hide(BattleObjectBase.HideStates.Display);
				// The barrier is shown as a percentage rounded up: a barrier HP of 333 out of 1000
				// gives 33.3, which becomes 34.
				int barrier_value = Mathf.CeilToInt(AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_hp * 100f / AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_max_hp);
				controller_.meter.SetMajorBarrierMeter(barrier_value, false);
				controller.movie_player_effect.SetPanelDepth(controller.enemy_arcana.main_panel_depth);
				controller.enemy_arcana.SetPanelDepth(controller.enemy_arcana.main_panel_depth - 1);
			}
			else
			{
				// The movie panel sits at the enemy's main depth and the enemy is moved one below
				// it, but this happens only if SetFile succeeds.
				if (controller.movie_player_effect.SetFile(null, System.IO.Path.Combine(CRI.BindModule.installTargetPath, "leaf.usme"), CriManaPlayer.SetMode.LOAD_AND_START)) 
				{
					controller.movie_player_effect.SetPanelDepth(controller.enemy_arcana.main_panel_depth);
					controller.enemy_arcana.SetPanelDepth(controller.enemy_arcana.main_panel_depth - 1);
					Debug.LogWarning("display effect movie");
				}
			}


			controller_.RoundLabelSet(AppGameData.temporary.arcana_battle_container.battle_environment.battle_round);
			controller_.player_party.Hide(BattleObjectBase.HideStates.Display);

			controller_.battle_continue.ReSaveModeSet(controller_.enemy_arcana.arcana.id);

			// NextState fires half a second after the setup finishes.
			yield return new WaitForSeconds(0.5f);

			_animator.SetTrigger("NextState");
		}

		/// <summary>
		/// Clears Prophecy and TotalTurn before the battle begins.
		/// </summary>
		private void AnimatorParamReset()
		{
			_animator.SetBool("Prophecy", false);
			_animator.SetInteger("TotalTurn", 0);
		}
	} 
}
