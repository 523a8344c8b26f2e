/*
 * Animator state for a battle-start web API call. Its enter and exit handlers pass straight to the
 * APIStateMachine base.
 */
using StateMachine;
using API;

namespace Academy.State
{
    //webapi リクエストした時にAPIでもステートを利用する


    public class State_BattleStartAPI : APIStateMachine<BattleStartAPI>
    {
        public override void OnStateEnter(UnityEngine.Animator animator,
            UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator,
                              stateInfo, layerIndex);
        }
        public override void OnStateExit(UnityEngine.Animator animator,
            UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator,
                             stateInfo, layerIndex);
        }
        /// <summary>
        /// Builds a request with battleId set to -1 and nothing else filled in.
        /// </summary>
        private BattleStartPost SetPostData()
        {
            //Post内容
            var requestData = new BattleStartPost();
            requestData.battleId = -1; // バトルidが-1の場合ファイター対戦
            return requestData;
        }
    }
}
