/*
 * Sends the battle/end request for the current battle and applies the server's answer to the
 * battle state held in AppGameData.temporary and to the ArcanaBattleController's major_result.
 * GetRequestData builds the JSON from post_data, and the base class hands the reply to OnComplete
 * or the failure to OnError. A -1 error opens a retry popup whose callback starts RetryProc. The
 * listed 300xx codes and a reply that throws ArgumentOutOfRangeException open an end popup.
 * ReTryFlg and AbnormalExceptionError connect these two paths. The end popup's callback,
 * PushErrorEnd, sets data.code to -999 and moves to the MyRoom scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Academy;
using Academy.ArcanaBattle;
using Academy.GameData;

namespace API
{
    public class BattleEndAPIv2 : APIBase<BattleEndRequestV2, BattleTurn>
    {
        public const string RequestPoint = "battle/end";

        public BattleTurn ResumeBuffer = null;

        /// <summary>
        /// Raised when a -1 error opens the retry popup. It is lowered only at the end of a
        /// RetryProc pass that finds the network up and no abnormal exception. While it is true,
        /// end-type error codes and parse failures show no end popup.
        /// </summary>
        public bool ReTryFlg = false;
        public float RequestWaitTime = 2f;


        /// <summary>
        /// Set only when base.OnComplete throws ArgumentOutOfRangeException and never cleared in
        /// this class. Once it is set, every RetryProc pass that gets past the connection check
        /// ends in the 20000 end popup.
        /// </summary>
        bool AbnormalExceptionError = false;

        // ---

        public BattleEndAPIv2(MonoBehaviour in_mono) : base(in_mono)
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
                // pv2 is attached when any checked field holds a non-empty value. playerSkillId
                // defaults to 1, so a default pv2 already sets the flag. rejectHelp is not
                // checked, but it is still serialized once any other field triggers the copy.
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

        /// <summary>
        /// The base class handles the error first, then a popup is chosen. -1 leads to the retry
        /// popup, the listed codes lead to the end popup, and any other code gets nothing further
        /// here.
        /// </summary>
        protected override void OnError(ErrorData in_error_data)
        {
            Debug.Log("BattleEndAPIv2 Response code:" + in_error_data.code);

            base.OnError(in_error_data);

            if (in_error_data.code == -1)
            {
                ReTryFlg = true;
                ErrorCodeList.ErrorCodePopup(-1, 100, null, PushErrorRetry, 100, null);
                return;
            }

            bool end_flg = false;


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

            // An end code that arrives during a pending retry is dropped; for example, 30005 with
            // ReTryFlg true shows no popup.
            if (end_flg == true)
            {
                if (ReTryFlg == false)
                {
                    ErrorCodeList.ErrorCodePopup(in_error_data.code, 100, null, PushErrorEnd, 100, null);
                }
            }

        }

        /// <summary>
        /// Callback of the retry popup. RetryProc may reopen this same popup, so the pair loops
        /// until a connection check succeeds.
        /// </summary>
        private void PushErrorRetry(int ErrCode)
        {
            GameSystem.instance.StartCoroutine(RetryProc(ErrCode));
        }

        /// <summary>
        /// Callback of the end popup. It marks the response with code -999, stops the BGM, starts
        /// four atlas texture loads as coroutines on scene_manager, then changes to MyRoom.
        /// </summary>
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
        /// Waits RequestWaitTime seconds (2 by default). If offline, it reopens the -1 retry popup
        /// and stops. After a parse failure, it shows the 20000 end popup and sets data.code to
        /// -999. Otherwise it clears ReTryFlg. The network check runs first, so an offline device
        /// returns to the retry popup even after a parse failure.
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
            try
            {
                // An ArgumentOutOfRangeException from the base parse is recorded for RetryProc.
                // Unless a retry is pending, it also shows the 20000 end popup. The return skips
                // all result handling.
                base.OnComplete(in_response);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                AbnormalExceptionError = true;
                if (ReTryFlg == false)
                {
                    ErrorCodeList.ErrorCodePopup(20000, 100, null, PushErrorEnd, 100, null);
                }
                return;
            }

            if (this.data.code == 0)
            {
                if (this.data.newmember != null)
                {
                    AppGameData.temporary.arcana_battle_container.battle_environment.new_members = this.data.newmember;
                }
                // The classmate name and damage are copied only together, and only when the name
                // is non-empty and the damage is positive. A name with damage 0 leaves both
                // earlier values in place.
                if (string.IsNullOrEmpty(this.data.classmate) == false
                    && this.data.classmateDamage > 0)
                {
                    AppGameData.temporary.arcana_battle_container.battle_environment.classmate_name = this.data.classmate;
                    AppGameData.temporary.arcana_battle_container.battle_environment.classmate_damage = this.data.classmateDamage;
                }
            }

            if (this.data.code == 0)
            {
                ArcanaBattleController arcana_battle_controller = (ArcanaBattleController)GameSystem.scene_controller;
                // is_get_result makes the result copy happen once per battle container. The first
                // reply with a giveaway sets it, and later replies leave major_result untouched.
                if (this.data.giveaway != null && AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result == false)
                {
                    AppGameData.temporary.arcana_battle_container.battle_environment.is_get_result = true;

                    arcana_battle_controller.major_result.result_data.total_damage = (int)this.data.giveaway.totalDamage;
                    arcana_battle_controller.major_result.result_data.discovery = (int)this.data.giveaway.discoveryPoint;
                    arcana_battle_controller.major_result.result_data.subjugation = (int)this.data.giveaway.subjugationPoint;

                    arcana_battle_controller.major_result.result_data.time_bonus = this.data.timeBonus;

                    arcana_battle_controller.major_result.result_data.personal_point = this.data.personalPoint;
                    arcana_battle_controller.major_result.result_data.personal_point_total = this.data.personalPointTotal;

                    arcana_battle_controller.major_result.result_data.class_point = this.data.classPoint;
                    arcana_battle_controller.major_result.result_data.class_point_total = this.data.classPointTotal;

                    arcana_battle_controller.major_result.result_data.activebattle_bonus = (int)this.data.giveaway.activebattleBonus;

                    if (this.data.arcana.hp <= 0
                        || this.data.winFlag == 1)
                    {
                        AppGameData.temporary.arcana_battle_container.battle_environment.is_win = true;

                        // On a win, classmate_damage is raised to at least the friend slot's
                        // temporary HP. For example, a stored 120 with GetTempHp 300 becomes 300,
                        // while 500 stays 500.
                        if (AppGameData.temporary.arcana_battle_container.battle_environment.classmate_damage
                            < AppGameData.temporary.arcana_battle_container.arcana_params[(int)ArcanaBattleController.BattleMemberPositonType.BATTLE_ARCANA_FRIEND].GetTempHp())
                        {
                            AppGameData.temporary.arcana_battle_container.battle_environment.classmate_damage
                                    = AppGameData.temporary.arcana_battle_container.arcana_params[(int)ArcanaBattleController.BattleMemberPositonType.BATTLE_ARCANA_FRIEND].GetTempHp();
                        }
                    }
                }

                // Only a non-empty list replaces the stored results; a null or empty battleResult
                // keeps the previous entries.
                if (this.data.battleResult != null
                    && this.data.battleResult.Count > 0)
                {
                    AppGameData.temporary.arcana_battle_container.battle_environment.battle_end_data_list_.Clear();
                    AppGameData.temporary.arcana_battle_container.battle_environment.battle_end_data_list_ = this.data.battleResult;
                }
            }
        }
    }
}
