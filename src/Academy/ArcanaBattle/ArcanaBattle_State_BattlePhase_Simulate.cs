/*
 * On entering the battle simulation state, this resets the round to zero when no turn has run yet,
 * then branches on battle type. For Major battles it may jump straight to the next state because
 * of a server skill error or an already fetched result; otherwise it clears the player skill
 * selection. Other battle types start the simulator and save a Battle resume point. Finally every
 * arcana object is refreshed and the animator moves on with BattleStatus set to summon.
 */
using UnityEngine;
using StateMachine;
using API;

namespace Academy.ArcanaBattle
{
	public class ArcanaBattle_State_BattlePhase_Simulate : SceneStateMachine<ArcanaBattleController>
	{
		//ステートに入る処理
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			
			base.OnStateEnter(animator, stateInfo, layerIndex);
			
			//未開始のラウンド以上ならラウンドを０に戻しておく
			if(animator.GetInteger("TotalTurn") < 0){
				// A negative TotalTurn means no turn has been played, so both the stored round and
				// its on-screen label start from zero.
				AppGameData.temporary.arcana_battle_container.battle_environment.battle_round = 0;
				controller.RoundLabelSet(0);
			}
			
			if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major ) {
				// ゲージスキル使用してバトルシミュレーターを通ってきた
				if( AppGameData.temporary.arcana_battle_container.ResponseCode == ErrorCode.EVENT_PLAYER_SKILL_ERROR ) {
					// クライアントでバトルを終了させるので
					_animator.SetBool( "Prophecy" , false  );
					_animator.SetTrigger("NextState");

					// Returning here skips the arcana refresh and the summon status below, so
					// BattleStatus keeps whatever value the animator already holds.
					return ;
				}
				// イベントダンジョン対戦結果を取得した
				if( AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result ) {
					// STATUS_RESULT steers the next transition toward the result; the early return
					// keeps the summon assignment below from overwriting it.
					_animator.SetInteger( "BattleStatus" , ArcanaBattleController.STATUS_RESULT );
					_animator.SetBool( "Prophecy" , false  );
					_animator.SetTrigger("NextState");

					return ;
				}

				// 依り代を禁止する
				AppGameData.temporary.arcana_battle_container.playerSkillId = 1;
				AppGameData.temporary.arcana_battle_container.playerSkillTargertArcanaIds = new System.Collections.Generic.List<int>();
				AppGameData.temporary.arcana_battle_container.useDeathblowArcanaIds = new System.Collections.Generic.List<int>();
			} else {
				//ゲームを開始する
				controller.simulater.SimulateStart();
			}

			// Major battles never save here; only the other types, which started the simulator
			// above, record the Battle resume point.
			if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != (int)GameData.BattleType.Major ) {
				//セーブ
				ArcanaBattleResume.BattleSave( BattleResumeState.Battle );
			}

			for(int i = 0 ; i < AppGameData.temporary.arcana_battle_container.arcana_objects.Count;i++){
				AppGameData.temporary.arcana_battle_container.arcana_objects[i].RefreshDisplay();
			}

			
			_animator.SetBool( "Prophecy" , false  );
			_animator.SetInteger( "BattleStatus" , ArcanaBattleController.STATUS_SUMMON );
			_animator.SetTrigger("NextState");
		}
		
		public override void OnStateExit(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
		{
			
			base.OnStateExit(animator, stateInfo, layerIndex);
		}
	}

}
