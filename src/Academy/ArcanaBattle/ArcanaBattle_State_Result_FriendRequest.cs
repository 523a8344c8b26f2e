/*
 * Drives the friend-request step of the arcana battle result screen as an animator state. On entry
 * it hands two callbacks to the controller's result UI and starts the request display. Either a
 * direct skip or a finished request, after a short delay, leads to NextState. NextState reads the
 * temporary battle container and sets animator parameters that choose the following state.
 */
using StateMachine;
using Academy.ArcanaBattle;
using Academy.GameData;
using API;

namespace Academy.ArcanaBattle
{
    public class ArcanaBattle_State_Result_FriendRequest : SceneStateMachine<ArcanaBattleController>
    {
        //ステートに入ってきた時の処理
        //ラストのに到達した時に、イベントバトルかどうか分岐したい。
        public override void OnStateEnter(
            UnityEngine.Animator animator,
            UnityEngine.AnimatorStateInfo stateInfo,
            int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // Both callbacks end in NextState, so the screen moves on whether the player sends a
            // request or skips it.
            controller_.result.push_friend = PushFriendEnd;
            controller_.result.push_skip = PushSkip;
controller_.result.FriendRequestStart();
        }

        public override void OnStateExit(UnityEngine.Animator animator,
            UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator,
                             stateInfo, layerIndex);
            // Only push_friend is cleared here, and only when a result object still exists.
            if (controller_.result != null)
            {
                controller_.result.push_friend = null;
            }
        }
        private void PushSkip()
        {
            NextState();
        }

        private void NextState()
        {
            // -1 means no follow-up: an ordinary battle with no pending event arcana, or an event
            // battle with no presents.
            int event_flag = -1;
            var arcana_container = AppGameData.temporary.arcana_battle_container;
            if (!arcana_container.is_event_battle)
            {
                var battle_environment = arcana_container.battle_environment;
                var event_battle = arcana_container.event_battle;
                // Example: an ordinary battle with battle_id 3 and an event arcana with id 5 gives
                // flag 1, but the same id 3, or an id of -1, leaves it at -1.
                if (event_battle.arcana != null
                    && event_battle.arcana.id > -1
                    && event_battle.arcana.id != battle_environment.battle_id)
                {
                    event_flag = 1;
                }
            }
            else
            {
                // Inside an event battle, flag 2 is set only when the present list exists and has
                // at least one entry.
                if (arcana_container.event_present_list != null &&
                    arcana_container.event_present_list.Count > 0)
                    event_flag = 2;
            }

            if (arcana_container.is_event_battle)
            {
                // ArcanaType is written only for event battles; in other battles it keeps whatever
                // value the animator already holds.
                _animator.SetInteger("ArcanaType", 3);
            }

            _animator.SetInteger("EventBattleResult", event_flag);
            // The trigger is fired after both integers are set, so the transition evaluates the
            // new values.
            _animator.SetTrigger("NextState");
        }
        //フレンドリクエスト終了
        private void PushFriendEnd(bool isFriend)
        {
            float wait_time = 0.3f;
            // A sent request waits 1.0 s before moving on, and anything else waits 0.3 s.
            if (isFriend)
                wait_time = 1.0f;
            else
                wait_time = 0.3f;
            
            // The coroutine runs on controller_, and the state advances only when the wait ends.
            controller_.StartCoroutine(Wait(wait_time));
        }
        private System.Collections.IEnumerator Wait(float wait_time)
        {
            yield return new UnityEngine.WaitForSeconds(wait_time);
            PushSkip();
        }
    }
}
