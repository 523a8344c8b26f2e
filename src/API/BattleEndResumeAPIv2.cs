/*
 * Calls battle/resume with the same request fields as battle/end and reads the reply, whose
 * apiName names a call. When that name is battle/end and the code is 0, OnComplete compares the
 * reply's token with the battle environment's token. A different token keeps code 0 and stores the
 * response in ResumeBuffer; a matching token rewrites the code to -2. OnError only defers to the
 * base class, so this call shows no retry or end popups of its own.
 */
using UnityEngine;

using Academy;

namespace API
{
    public class BattleEndResumeAPIv2 : APIBase<BattleEndRequestV2, BattleTurnResume>
    {
        public const string RequestPoint = "battle/resume";
        /// <summary>
        /// The apiName value that triggers the token check in OnComplete.
        /// </summary>
        public const string CheckRequestPoint = "battle/end";

        public BattleTurn ResumeBuffer = null;

        // ---

        public BattleEndResumeAPIv2(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath(RequestPoint);

            error = OnError;
            complete = OnComplete;
        }

        protected override byte[] GetRequestData()
        {
            // Builds the same keys under the same conditions as the battle/end request, including
            // the pv2 check.
            AES(p => {
                LitJson.JsonData postData = new LitJson.JsonData();
                postData.SetJsonType(LitJson.JsonType.Object);
                if (string.IsNullOrEmpty(post_data.token) == false)
                {
                    postData["token"] = post_data.token;
                }
                if (post_data.bigArcanaBattleId > 0)
                {
                    postData["bigArcanaBattleId"] = post_data.bigArcanaBattleId;
                }
                if (post_data.type >= 0)
                {
                    postData["type"] = post_data.type;
                }

                // Pv2
                bool pv2_flag = false;
                if(post_data.pv2 != null) {

                    if(post_data.pv2.useProphecy > 0) pv2_flag = true;
                    if(post_data.pv2.playerSkillId > 0) pv2_flag = true;
                    if(post_data.pv2.playerSkillTargertArcanaIds != null
                       && post_data.pv2.playerSkillTargertArcanaIds.Count > 0) pv2_flag = true;
                    if(post_data.pv2.useDeathblowArcanaIds != null
                       && post_data.pv2.useDeathblowArcanaIds.Count > 0) pv2_flag = true;
                    if(post_data.pv2.helpArcanaDeckPos >= 0) pv2_flag = true;

                    if(pv2_flag == true) {
                        string tmp = Academy.Common.JsonControl.ToJson(post_data.pv2);
                        postData["pv2"] = LitJson.JsonMapper.ToObject(tmp);
                    }
                }
            });


            return form.data;
        }

        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
        }


        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);
            Debug.Log("==========> /battle/resume OnComplete");
            // data is checked for null before its fields are read. Any other apiName, or a
            // non-zero code, leaves data exactly as the base class produced it.
            if (data != null && data.code == 0
                && data.apiName != null && data.apiName.Equals(CheckRequestPoint))
            {
                // セッションID起因の不具合を防止
                if (data.response.token != AppGameData.temporary.arcana_battle_container.battle_environment.token)
                {
                    // Response code 0 タイムアウト発生
                    data.code = 0;
                    // ResumeBuffer is written only on this path, so after a -2 result it still
                    // holds whatever it held before.
                    ResumeBuffer = this.data.response;
                }
                else
                {
                    // 整合性あり データ無し
                    data.code = -2;
                }
            }


        }
    }
}
