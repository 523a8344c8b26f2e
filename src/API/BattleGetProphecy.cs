/*
 * Requests battle/getProphecy with the same request fields and pv2 rules as battle/end and parses
 * the reply into a BattleTurn through the base class. Beyond parsing, it handles only failures. A
 * -1 code opens a retry popup that loops through RetryProc until the network is up. The listed
 * 300xx codes, and a reply that throws ArgumentOutOfRangeException, open an end popup whose
 * callback returns to MyRoom with data.code set to -999. ReTryFlg suppresses end popups while a
 * retry is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Academy;
using Academy.ArcanaBattle;
using Academy.GameData;

using LitJson;

namespace API
{
    public class BattleGetProphecy : APIBase<BattleEndRequestV2, BattleTurn>
    {
        public const string RequestPoint = "battle/getProphecy";

        public BattleTurn ResumeBuffer = null;

        /// <summary>
        /// True from a -1 error until RetryProc finds the network connected and no abnormal
        /// exception recorded.
        /// </summary>
        public bool ReTryFlg = false;
        public float RequestWaitTime = 2f;


        /// <summary>
        /// Set only by OnComplete's catch and never cleared here. Once set, RetryProc turns a
        /// successful connection check into the 20000 end popup.
        /// </summary>
        bool AbnormalExceptionError = false;

        // ---

        public BattleGetProphecy(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath(RequestPoint);

            error = OnError;
            complete = OnComplete;
        }

        protected override byte[] GetRequestData()
        {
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

                    // pv2 is attached when any checked field is set. Because playerSkillId
                    // defaults to 1, a default pv2 is attached unless playerSkillId is set to 0 or
                    // below and the other checks also fail.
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
            Debug.Log("BattleGetProphecy Response code:" + in_error_data.code);

            base.OnError(in_error_data);

            if (in_error_data.code == -1)
            {
                ReTryFlg = true;
                ErrorCodeList.ErrorCodePopup(-1, 100, null, PushErrorRetry, 100, null);
                return;
            }

            bool end_flg = false;


            // Only these codes lead to the end popup and so to MyRoom. For example, 30010 shows
            // it, while 30001 or 30006 falls to default and gets no popup from this class.
            switch (in_error_data.code)
            {
                case 30002:
                case 30003:
                case 30004:
                case 30005:
                case 30007:
                case 30008:
                case 30010:
                case 30015:
                case 30017:
                case 30018:
                case 30019:
                case 30100:
                    end_flg = true;
                    break;
                default:
                    end_flg = false;
                    break;
            }

            if (end_flg == true)
            {
                if (ReTryFlg == false)
                {
                    ErrorCodeList.ErrorCodePopup(in_error_data.code, 100, null, PushErrorEnd, 100, null);
                }
            }

        }

        /// <summary>
        /// Retry popup callback; RetryProc may reopen the same popup, so the pair loops until a
        /// connection check succeeds.
        /// </summary>
        private void PushErrorRetry(int ErrCode)
        {
            GameSystem.instance.StartCoroutine(RetryProc(ErrCode));
        }

        private void PushErrorEnd(int ErrCode)
        {
            data.code = -999;
            CRI.AtomAudioPlayer.StopBGM();

            GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.DailyPrint));
            GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.Divination));
            GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.Header));
            GameSystem.scene_manager.StartCoroutine(GameSystem.atlas_controller.LoadTexture(AtlasController.TextureType.NoticeInfo));

            float time = 6.0f;
            while (time > 0)
            {
                time -= Time.deltaTime;
            }

            GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.MyRoom);
        }

        /// <summary>
        /// The network check runs before the abnormal-exception check, so an offline device goes
        /// back to the retry popup even after a parse failure. Only a connected pass with no
        /// failure recorded clears ReTryFlg.
        /// </summary>
        IEnumerator RetryProc(int ErrCode)
        {
            yield return new WaitForSeconds(RequestWaitTime);

            bool isCon = Utility.IsNetworkConnecting();
            if (isCon == false)
            {
                ErrorCodeList.ErrorCodePopup(-1, 100, null, PushErrorRetry, 100, null);
                yield break;
            }

            if (AbnormalExceptionError == true)
            {
                ErrorCodeList.ErrorCodePopup(20000, 100, null, PushErrorEnd, 100, null);
                data.code = -999;
                yield break;
            }

            ReTryFlg = false;

            yield break;
        }


        protected override void OnComplete(byte[] in_response)
        {
            // Unlike BattleEndAPIv2, nothing follows the parse, so a successful reply is left in
            // data exactly as the base class filled it.
            try
            {
                base.OnComplete(in_response);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                AbnormalExceptionError = true;
                if(ReTryFlg == false)
                {
                    ErrorCodeList.ErrorCodePopup(20000, 100, null, PushErrorEnd, 100, null);
                }
            }
        }
    }
}
