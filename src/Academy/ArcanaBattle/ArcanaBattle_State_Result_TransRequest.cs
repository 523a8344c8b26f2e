/*
 * Handles the transfer-result step of the arcana battle result screen as an animator state. On
 * entry it registers an end callback and starts the result view's transfer display. When that
 * display ends, NextState chooses the follow-up by writing EventBattleResult and firing NextState.
 * Flag 1 is used when an ordinary battle has a pending event arcana with a different id, flag 2
 * when an event battle has presents, and -1 otherwise.
 */
using UnityEngine;
using StateMachine;
using Academy.ArcanaBattle;
using Academy.GameData;
using API;


namespace Academy.ArcanaBattle
{
    public class ArcanaBattle_State_Result_TransRequest : SceneStateMachine<ArcanaBattleController>
    {
        //ステートに入ってきた時の処理
        //ラストのに到達した時に、イベントバトルかどうか分岐したい。
        public override void OnStateEnter(
            UnityEngine.Animator animator,
            UnityEngine.AnimatorStateInfo stateInfo,
            int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            controller_.result.push_trans_end = PushEnd;
            controller_.result.TransResultStart();
        }

        public override void OnStateExit(UnityEngine.Animator animator,
            UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator,
                             stateInfo, layerIndex);
            controller_.result.push_friend = null;
        }
        private void PushEnd()
        {
            NextState();
        }
        private void NextState()
        {
            int event_flag = -1;
            var arcana_container = AppGameData.temporary.arcana_battle_container;
            if (!arcana_container.is_event_battle)
            {
                var battle_environment = arcana_container.battle_environment;
                var event_battle = arcana_container.event_battle;
                // The event arcana must exist, have a non-negative id, and differ from the current
                // battle id. With id 7 against battle_id 7 the flag stays -1.
                if (event_battle.arcana != null
                    && event_battle.arcana.id > -1
                    && event_battle.arcana.id != battle_environment.battle_id)
                {
                    event_flag = 1;
                }
            }
            else
            {
                // A null list and an empty list both leave the flag at -1.
                if (arcana_container.event_present_list != null &&
                    arcana_container.event_present_list.Count > 0)
                    event_flag = 2;
            }
            // Unlike the friend-request state, this state never writes ArcanaType.
            _animator.SetInteger("EventBattleResult", event_flag);
            _animator.SetTrigger("NextState");
        }
    }
}
