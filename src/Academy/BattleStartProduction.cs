/*
 * Runs the opening battle production and ends it either by a timed call or by the skip button.
 * ProductionStart sets Skip as the skip callback and schedules End after 1.7 seconds. Both paths
 * clear the delegates and destroy this object. Skip also marks the start as skipped and moves
 * characters and UI straight to their final state.
 */
using UnityEngine;
using Academy.GameData;

namespace Academy
{
	namespace ArcanaBattle
	{
		/// <summary> 戦闘シーン開始時に再生される演出の制御 </summary>
		[AddComponentMenu("ArcanaBattle/BattleStartProduction")]
		public class BattleStartProduction : BattleObjectBase
		{
			
			/// <summary> スキップボタンの判定エリア </summary>
			[SerializeField]	Academy.UI.ButtonTemplate			skip_area_;
			
			/// <summary> スキップするためのデリゲート </summary>
			public PushDelegate			call_skip{ get; set; }

			/// <summary> スキップが押されたとき立つフラグ </summary>
			public bool						is_skippushed{ get; set; }

			public override void Preparation(ArcanaBattleController in_controller)
			{
				base.Preparation(in_controller);
				// Only before the Battle resume state; a resumed battle never wires the skip
				// button.
				if( AppGameData.temporary.arcana_battle_container.resume_state < ArcanaBattleContainer.ResumeState.Battle)
				{
					//	スキップボタンを押されてたらスキップするのでスキップデリゲートを追加
					delegates_.Add(call_skip);
					skip_area_.SetDelegate(SkipButton);
				}
			}

			/// <summary>
			/// The flag argument is ignored. The callback is null-checked because ProductionEnd and
			/// Skip clear it.
			/// </summary>
			void SkipButton(int flag){
				if(call_skip != null)
				{ call_skip(); }
				is_skippushed = true;
			}

			public void ProductionStart()
			{
				// Reset here so that only Skip sets it true.
				AppGameData.temporary.arcana_battle_container.startproduction_skiped = false;
				SetSkipButton(Skip);
				Invoke("End", 1.7f);
			}

			void Skip()
			{
				//	スキップ関数の消しこみ
				call_skip = null;
				AllDelegateClear();

				ProductionEnd();
				is_skippushed = true;

				AppGameData.temporary.arcana_battle_container.startproduction_skiped = true;

				pos_init();
			}

			void End()
			{
				//	デリケートのクリア
				AllDelegateClear();

				ProductionEnd();
			}

			/// <summary>
			/// Sets the entries to null but keeps the list length, so indices held elsewhere stay
			/// valid.
			/// </summary>
			public virtual void AllDelegateClear()
			{
				for( int i=0;i<delegates_.Count;i++ )
				{
					if( delegates_[i] != null )
						delegates_[i] = null;
				}
			}

			/// <summary>
			/// Cuts entry animations on active arcana objects and snaps the command panel and meter
			/// into view. Display comes before MoveHideFast in both pairs.
			/// </summary>
			void pos_init()
			{
				foreach(ArcanaObject a in AppGameData.temporary.arcana_battle_container.arcana_objects)
				{
					if(a.isActiveAndEnabled){
						a.SendMessage("CutEntryAnimation");
					}
				}

				battle_.player_command.Hide( HideStates.Display );
				battle_.player_command.Hide( HideStates.MoveHideFast );

				battle_.meter.Hide( HideStates.Display );
				battle_.meter.Hide( HideStates.MoveHideFast );
			}

			/// <summary> デリゲートのセットと初期化 </summary>
			public void SetSkipButton(PushDelegate method)
			{
				call_skip = method;
				is_skippushed = false;
			}

			/// <summary> 演出の終了処理 </summary>
			public void ProductionEnd()
			{
				// Destroying this object also stops the pending End call.
				call_skip = null;
				skip_area_.gameObject.SetActive(false);
				GameObject.Destroy(this.gameObject);
			}

			protected override void OnDestroy() {
				base.OnDestroy();
				skip_area_ = null;
			}
		}

	} //namespace ArcanaBattle

} //namespace Academy
