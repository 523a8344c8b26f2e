/*
 * Runs the battle selection window as a sub-state machine. On entering the sub-machine it resets
 * "BattleSelect", wires the four buttons and applies the Major or Minor fast-skip presentation
 * when the shared skip flag is set. It then shows the window and the capture meter and ends the
 * production meter. Each button writes a SelectButton value into the "BattleSelect" integer that
 * the Animator transitions read; Battle does so after a short delay, and Reserve may first call
 * the server. Reserve takes one of three paths: a first save, a return to the battle saved before
 * this one, or a re-save. Each network step retries through its error popup.
 */
using UnityEngine;

using System.Collections;

using Academy.Arcana;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_BattleSelect_SelectWindowOpen : StateMachine.SceneStateMachine<ArcanaBattleController>
	{
		/// <summary>
		/// Written to "BattleSelect" as an int. With None = -1 the rest count up: Battle 0, Reserve
		/// 1, Escape 2, Avoidance 3, Back 4.
		/// </summary>
		public enum SelectButton : int
		{
			None = -1,
			Battle,
			Reserve,
			Escape,
			Avoidance,
			Back,
		};

		/// <summary>
		/// 戦闘選択状態開始
		/// 各ボタンの設定などを行います（初回のみ）
		/// </summary>
		public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
		{
			base.OnStateMachineEnter(animator, stateMachinePathHash);

            animator.SetInteger("BattleSelect", (int)SelectButton.None);
            
			// The callbacks are passed in the order battle, escape, reserve, avoidance, which is
			// not the enum order.
			controller_.battle_select.SetSelectButton(() => PushBattle(), () => PushEscape(), () => PushReserve(), () => PushAvoidance());

			// The skip presentation applies only when is_fast_skip is set: TowerMajor battles get
			// MajorFastSkip and every other type gets MinorFastSkip.
			if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.TowerMajor && AppGameData.temporary.arcana_battle_container.is_fast_skip)
			{
				controller_.battle_select.MajorFastSkip();
			}
            else if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.TowerMajor && AppGameData.temporary.arcana_battle_container.is_fast_skip)
            {
                controller_.battle_select.MinorFastSkip();
            }

			controller_.battle_select.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.MoveDisplay);
			controller_.meter.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.CptureDisplay);

			controller_.meter.MeterButton(false);
			controller_.production_meter.ProductionEnd();
            
        }

		/// <summary>
		/// 戦闘選択状態終了
		/// </summary>
		public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
		{
			base.OnStateMachineExit(animator, stateMachinePathHash);
			//各ボタンの初期化（イベントの登録解除を行う）
			controller_.battle_select.AllDelegateClear();
		}

		/// <summary>
		/// 戦闘選択ウィンドウクローズ状態に入ったとき
		/// </summary>
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
			//ステートから抜けるときは選択なしにしておく
			// ※ SelectWindowOpenに再び入ってきたときにすぐに選択されないように
			_animator.SetInteger("BattleSelect", (int)SelectButton.None);
		}

		//============================================================================
		// act
		//============================================================================

		#region private method

		/// <summary>
		/// 戦闘選択状態を戦闘画面へ進める状態にする
		/// </summary>
		private void PushBattle() 
		{
			// Clears the window's callbacks first, so further presses do nothing while the delayed
			// selection is pending.
			controller_.battle_select.AllDelegateClear();

			controller_.battle_select.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.MoveHide);
			controller_.meter.Hide(Academy.ArcanaBattle.BattleObjectBase.HideStates.CptureHide);
			controller_.enemy_info.Hide(BattleObjectBase.HideStates.Hide);

			// The skip flag is cleared here, so it is already false when FewWait checks it on this
			// path.
			AppGameData.temporary.arcana_battle_container.is_fast_skip = false;

			controller_.StartCoroutine(FewWait(0.2f));
		}

		/// <summary>
		/// Waits for the meter's call_skip hook to clear only while fast skip is set. It then
		/// restarts the enemy info, waits ftime plus one frame end, and writes Battle (0).
		/// </summary>
		IEnumerator FewWait(float ftime = 0.2f)
		{
			if(AppGameData.temporary.arcana_battle_container.is_fast_skip)
			{
				while(controller_.production_meter.call_skip != null)
				{
					yield return new WaitForEndOfFrame();
				}
			}

			controller_.enemy_info.Restart();
			yield return new WaitForSeconds(ftime);
			yield return new WaitForEndOfFrame();

			_animator.SetInteger("BattleSelect", (int)SelectButton.Battle);
		}

		/// <summary>
		/// 戦闘選択状態を一時退却にに進める状態にする
		/// </summary>
		private void PushEscape() 
		{
			_animator.SetInteger("BattleSelect", (int)SelectButton.Escape);
		}

		/// <summary>
		/// 戦闘選択状態を一時保存中断に進める状態にする
		/// </summary>
		private void PushReserve() 
		{
			//一時保存するか判定
			if(!AppGameData.temporary.arcana_battle_container.battle_environment.saved)
			{
				_animator.SetInteger("BattleSelect", (int)SelectButton.Reserve);
			}
			else if(AppGameData.temporary.arcana_battle_container.battle_environment.battole_to_saved)
			{
				//一時保存済みの助っ人戦闘からの一時保存中断であれば、保存前のバトルに戻る
				//１つ戻って一時保存中画面へ移動
				controller_.StartCoroutine(BattleStartApi());
			}
			else
			{
				//通常の一時保存中断
				controller_.StartCoroutine(ResaveBattle());
			}
		}

		/// <summary>
		/// 戦闘選択状態を回避に進める状態にする
		/// </summary>
		private void PushAvoidance() 
		{
			_animator.SetInteger("BattleSelect", (int)SelectButton.Avoidance);
		}

		//============================================================================
		IEnumerator ResaveBattle()
		{
			// Moves the button controller to the next layer during the request; ResaveRetry steps
			// back first, so each retry starts from the same layer.
			GameSystem.button_controller.NextLayer();

			API.SavedBattleSaveAPI api = new API.SavedBattleSaveAPI(controller_);
			api.SetPostParam(new API.BattleSavePost{
				id = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id
			});
					
			yield return controller_.StartCoroutine(api.RequestToPost());
					
			int	error_code = 0;
					
			// Same code resolution as the other requests: data.code, otherwise error_data.code,
			// otherwise -1.
			if(api == null) {
				error_code = -1;
			} else if(api.data != null) {
				error_code = api.data.code;
			} else if(api.error_data != null) {
				error_code = api.error_data.code;
			} else {
				error_code = -1;
			}
					
			if(error_code == 0) {
				// Success writes Back (4) for the Animator to act on.
				_animator.SetInteger("BattleSelect", (int)SelectButton.Back);
			} else {
				API.ErrorCodeList.ErrorCodePopup(error_code, 100, ResaveRetry);
			}
		}

		void ResaveRetry(int flag)
		{
			GameSystem.button_controller.BackLayer();
			controller_.StartCoroutine(ResaveBattle());
		}
											  
		//============================================================================
		int before_battle_id;
		//============================================================================
		IEnumerator BattleStartApi()
		{
			// Keeps the current battle id, so that SavedBattle saves under it rather than under
			// what battle_environment holds after the load.
			before_battle_id = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;

			// Steps the button layer back here; BattleStartRetry moves it forward again before it
			// runs this coroutine again.
			GameSystem.button_controller.BackLayer();
			GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);

			// Loads enemy data for the battle saved before this one and reads the result from the
			// arcana manager's error_code.
			yield return controller_.StartCoroutine(GameSystem.arcana_manager.LoadEnemyData(true, -1, -1, AppGameData.temporary.arcana_battle_container.battle_environment.before_battle_id, false, true));

			if(GameSystem.arcana_manager.error_code == 0)
			{
				controller_.StartCoroutine(SavedBattle());
			}
			else
			{
				API.ErrorCodeList.ErrorCodePopup(GameSystem.arcana_manager.error_code, 100, BattleStartRetry);
			}
		}

		void BattleStartRetry(int flag)
		{
			GameSystem.button_controller.NextLayer();
			controller_.StartCoroutine(BattleStartApi());
		}

		IEnumerator SavedBattle()
		{
			var param = new API.BattleSavePost
			{
				id = before_battle_id,
			};

			API.SavedBattleSaveAPI api = new API.SavedBattleSaveAPI(controller_);
			api.SetPostParam(param);

			yield return controller_.StartCoroutine(api.RequestToPost());

			int	error_code = 0;

			if(api == null) {
				error_code = -1;
			} else if(api.data != null) {
				error_code = api.data.code;
			} else if(api.error_data != null) {
				error_code = api.error_data.code;
			} else {
				error_code = -1;
			}
			
			if(error_code == 0) {
				// On success it switches to the ArcanaBattle scene and clears both saved flags, so
				// the reloaded battle is no longer treated as saved.
				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ArcanaBattle);
				AppGameData.temporary.arcana_battle_container.battle_environment.saved = false;
				AppGameData.temporary.arcana_battle_container.battle_environment.battole_to_saved = false;
			} else {
				API.ErrorCodeList.ErrorCodePopup(error_code, 100, SavedBattleRetry);
			}
		}

		/// <summary>
		/// Restores the layer that the popup path removed, then saves again under the same stored
		/// id.
		/// </summary>
		void SavedBattleRetry(int flag)
		{
			GameSystem.button_controller.NextLayer();
			controller_.StartCoroutine(SavedBattle());
		}
		#endregion
	}
}
