/*
 * Starts a battle through battle/start and turns the reply into a fresh ArcanaBattleContainer in
 * AppGameData.temporary. GetRequestData writes each BattleStartPost field only when it passes its
 * own threshold and nests the result under p["data"]. OnComplete copies the result code into
 * arcana_manager.error_code and, on code 0, calls the static OnAPICompleteBattleSetting. That
 * method updates PP and the header, builds the battle environment, fills the enemy's stats and
 * action counts, sets up barrier data for battle type 2 and copies skill items. A -1 error with
 * predictId -1 gets a retry popup handled by RetryProc.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using Academy.Common;
using Academy.GameData;
using Academy;

namespace API
{
    public class BattleStartAPI : APIBase<BattleStartPost, BattleStartData>
    {
        public const string RequestPoint = "battle/start";
        /// <summary>
        /// Seconds RetryProc waits before checking the network.
        /// </summary>
        public float RequestWaitTime = 1f;
        public int RetryCnt = 9999;
        public BattleStartData re_BattleStartData;
        public bool ReTryFlg = false;

        /// <summary>
        /// When true, a -1 error never opens the retry popup, even with predictId -1.
        /// </summary>
        public bool NonErrorPop = false;

        public BattleStartAPI(MonoBehaviour in_mono) : base(in_mono)
        {
            SetAPIPath(RequestPoint);

            error = OnError;//API視点のOnError
            complete = OnComplete;//API視点のOnComplete
        }

        protected override byte[] GetRequestData()
        {
            AES(p => {
                LitJson.JsonData postData = new LitJson.JsonData();
                postData.SetJsonType(LitJson.JsonType.Object);
                // Thresholds differ per field. predictId, storyId and battleId are sent when 0 or
                // above, and escape when 1 or above. The remaining ids and flags are sent only
                // when above 0. With BattleStartPost's defaults, the big-arcana flags and ids and
                // escape are omitted.
                if (post_data.predictId >= 0)
                {
                    postData["predictId"] = post_data.predictId;
                }
                if (post_data.storyId >= 0)
                {
                    postData["storyId"] = post_data.storyId;
                }
                if (post_data.battleId >= 0)
                {
                    postData["battleId"] = post_data.battleId;
                }
                if (post_data.escape >= 1)
                {
                    postData["escape"] = post_data.escape;
                }
                if (post_data.savedBattleId > 0)
                {
                    postData["savedBattleId"] = post_data.savedBattleId;
                }
                if(post_data.bigArcanaFindFlag>0)
                {
                    postData["bigArcanaFindFlag"] = post_data.bigArcanaFindFlag;
                }
                if(post_data.bigArcanaResetFlag>0)
                {
                    postData["bigArcanaResetFlag"] = post_data.bigArcanaResetFlag;
                }
                if(post_data.bigArcanaId > 0)
                {
                    postData["bigArcanaId"] = post_data.bigArcanaId;
                }
                if (post_data.bigArcanaEscapeFlag > 0)
                {
                    postData["bigArcanaEscapeFlag"] = post_data.bigArcanaEscapeFlag;
                }
                if (post_data.bigArcanaBattleId > 0)
                {
                    postData["bigArcanaBattleId"] = post_data.bigArcanaBattleId;
                }

                // Unlike the battle/end builders, the fields are nested under a data key of the
                // outer object p.
                p["data"] = postData;
                });

            return form.data;
        }

        protected override void OnError(ErrorData in_error_data)
        {
            base.OnError(in_error_data);
            GameSystem.arcana_manager.error_code = error_data.code;

            // ピックアップスキップされた場合のみ
            if (post_data != null
                && post_data.predictId == -1 && in_error_data.code == -1 && !this.NonErrorPop)
            {
                // ReTryFlg is raised before the popup and lowered by RetryProc once the network is
                // back.
                ReTryFlg = true;
                ErrorCodeList.ErrorCodePopup(-1, 100, null, PushErrorRetry, 100, null);
            }
        }

        private void PushErrorRetry(int ErrCode)
        {
            GameSystem.instance.StartCoroutine(RetryProc(ErrCode));
        }

        /// <summary>
        /// After RequestWaitTime seconds, it sets is_ResumePauseThru and checks the network. If
        /// offline, it reopens the retry popup and returns, so that flag stays true into the next
        /// pass. If online, it sets data.code to -2 from a locally built ErrorData, then clears
        /// ReTryFlg and is_ResumePauseThru.
        /// </summary>
        IEnumerator RetryProc(int ErrCode)
        {

            yield return new WaitForSeconds(RequestWaitTime);
            GameSystem.instance.is_ResumePauseThru = true;
            bool isCon = Utility.IsNetworkConnecting();
            if (isCon == false)
            {
                ErrorCodeList.ErrorCodePopup(-1, 100, null, PushErrorRetry, 100, null);
                yield break;
            }

            ErrorData dummy_error_data = new ErrorData() { code = -2, messages = new string[] { "retry NG code -2." } };

            data.code = dummy_error_data.code;

            ReTryFlg = false;
            GameSystem.instance.is_ResumePauseThru = false;
            yield break;
        }

        /// <summary>
        /// Code 30014 only clears the enemy-data loading flag, code 0 runs the full setup, and any
        /// other code leaves the battle state untouched.
        /// </summary>
        protected override void OnComplete(byte[] in_response)
        {
            base.OnComplete(in_response);
            GameSystem.arcana_manager.error_code = this.data.code;

            if (this.data.code == 30014)
            {
                GameSystem.arcana_manager.is_enemy_data_loading = false;
            }
            else if (this.data.code == 0)
            {
                BattleStartAPI.OnAPICompleteBattleSetting(this.data , this.post_data);
            }
        }

        /// <summary>
        /// Reads only its arguments and global game state. post_data may be null; then prophecy_id
        /// is left at the environment's initial value and battle_type comes from data.arcana.type.
        /// </summary>
        public static void OnAPICompleteBattleSetting(BattleStartData data , BattleStartPost post_data)
        {
            GameSystem.user.parameter.pp = data.user_info.pp;
            GameSystem.user.parameter.one_pp_recovery_time_ = data.user_info.onePpRecoveryTime;
            // A recovery time is set only when PP is below max. At or above max, pp_recovery_time_
            // keeps its previous value, and the header receives whatever it holds.
            if (GameSystem.user.parameter.pp < GameSystem.user.parameter.max_pp)
            {
                if (data.user_info.ppRecoveryTime > 0)
                {
                    GameSystem.user.parameter.pp_recovery_time_ = data.user_info.ppRecoveryTime;
                }
                else
                {
                    // When ppRecoveryTime is 0 or less, full recovery is computed locally: missing
                    // PP times seconds per PP, minus one second, added to now. For example, max
                    // 10, pp 7 and 300 seconds per PP give 899 seconds from now.
                    int pp_recovery_second = (GameSystem.user.parameter.max_pp - GameSystem.user.parameter.pp) * data.user_info.onePpRecoveryTime;
                    pp_recovery_second = pp_recovery_second - 1;
                    DateTime pp_recovery_date_time = DateTime.Now;
                    pp_recovery_date_time = pp_recovery_date_time.AddSeconds((double)pp_recovery_second);
                    GameSystem.user.parameter.pp_recovery_time_ = (int)TimeUtility.FromDateTime(pp_recovery_date_time);
                }
            }
            GameSystem.header.ApiPpDataSet(GameSystem.user.parameter.pp, GameSystem.user.parameter.pp_recovery_time_, GameSystem.user.parameter.one_pp_recovery_time_);

            // A new container replaces any earlier battle's state, so everything below starts from
            // that container's initial values.
            AppGameData.temporary.arcana_battle_container = new ArcanaBattleContainer();
            AppGameData.temporary.arcana_battle_container.is_none_resume = true;

            ArcanaBattleContainer.BattleEnvironment battle_environment = new ArcanaBattleContainer.BattleEnvironment();
            if (GameSystem.scene_manager.current_scene_id == (int)SceneName.Prophecy)
            {
                // ArcanaBattle_State_Finalize reads return point 3 as "back to Prophecy".
                battle_environment.return_point = 3;
            }

            if (data.playerSkills != null)
            {
                for (int i = 0; i < data.playerSkills.Count; i++)
                {
                    battle_environment.player_skills.Add(data.playerSkills[i].skillId);
                }
            }

            battle_environment.capture = data.arcana.captureRate;
            battle_environment.reverse = data.arcana.upsideDownFlag == 1 ? true : false;
            battle_environment.resave_battle_num = data.isOverSavedBattleMaxNum;
            battle_environment.battle_id = data.arcana.id;
            if (post_data != null)
            {
                battle_environment.prophecy_id = post_data.predictId;
            }
            battle_environment.message = data.message;
            if (post_data != null)
            {
                if (post_data.storyId >= 0)
                {
                    battle_environment.battle_type = (int)Academy.GameData.BattleType.Story;
                }
                else
                {
                    battle_environment.battle_type = data.arcana.type;
                }
            }
            else
            {
                battle_environment.battle_type = data.arcana.type;
            }

            int arcana_id = (int)data.arcana.arcanaId;
            // Arcana ids 505 to 526 inclusive force battle_type 6, overriding both the story type
            // and the server type. This runs before the environment is stored and before the
            // battle_type == 2 checks.
            if (arcana_id >= 505 && arcana_id <= 526) battle_environment.battle_type = 6;
            AppGameData.temporary.arcana_battle_container.battle_environment = battle_environment;

            Academy.Arcana.BattleArcanaData enemy_arcana_data = GameSystem.arcana_manager.GetEnemyArcanaData(arcana_id);
            enemy_arcana_data.hp = data.arcana.maxHp;
            enemy_arcana_data.pow = (int)data.arcana.pow;
            enemy_arcana_data.def = (int)data.arcana.def;
            enemy_arcana_data.beauty = (int)data.arcana.beauty;
            enemy_arcana_data.agi = (int)data.arcana.speed;
            enemy_arcana_data.eval_point = (int)data.arcana.totalEval;
            AppGameData.temporary.arcana_battle_container.battle_environment.enemy_evol = (int)data.arcana.totalEval;
            // The value is divided by 1000 as a float; for example, 1500 becomes 1.5.
            AppGameData.temporary.arcana_battle_container.battle_environment.major_attack_wait = enemy_arcana_data.major_attack_wait / 1000f;

            // A positive hp is used as is, otherwise maxHp; the next check then caps it at maxHp,
            // and enemy_max_hp is always maxHp. For example, hp 0 with maxHp 500 gives 500, hp 600
            // gives 500, and hp 300 gives 300.
            if (data.arcana.hp > 0)
            {
                AppGameData.temporary.arcana_battle_container.battle_environment.enemy_hp = (int)data.arcana.hp;
            }
            else
            {
                AppGameData.temporary.arcana_battle_container.battle_environment.enemy_hp = data.arcana.maxHp;
                AppGameData.temporary.arcana_battle_container.battle_environment.enemy_max_hp = data.arcana.maxHp;
            }
            if (data.arcana.hp > data.arcana.maxHp)
            {
                AppGameData.temporary.arcana_battle_container.battle_environment.enemy_max_hp = data.arcana.maxHp;
                AppGameData.temporary.arcana_battle_container.battle_environment.enemy_hp = data.arcana.maxHp;
            }
            else
            {
                AppGameData.temporary.arcana_battle_container.battle_environment.enemy_max_hp = data.arcana.maxHp;
            }

            // For battle type 2, the enemy data's hp is the current hp from the reply rather than
            // the maxHp set above.
            if (battle_environment.battle_type == 2)
            {
                enemy_arcana_data.hp = (int)data.arcana.hp;
            }

            // 行動回数. 少数上位2桁表現
            int min_action_count = 0;
            int max_action_count = 0;
            int max_action_probability = 0;
            // The integer part is the minimum action count. A fractional part sets
            // max_action_count to one more than the minimum and max_action_probability to the
            // fraction as a percent. int.Parse throws if either part is not an integer.
            string[] arr_actionCount = data.arcana.actionCount.Split('.');
            min_action_count = int.Parse(arr_actionCount[0]);

            if (arr_actionCount.Length > 1)
            {
                bool first_0_delete = true;
                int delete_0_cnt = 0;

                // Leading zeros of the fraction are stripped and counted, keeping at least one
                // digit. For example, "05" becomes "5" with one zero counted, and "0" stays "0".
                while (first_0_delete)
                {
                    first_0_delete = arr_actionCount[1].Length > 1 && arr_actionCount[1][0] == '0';
                    if (first_0_delete)
                    {
                        arr_actionCount[1] = arr_actionCount[1].Substring(1);
                        delete_0_cnt++;
                    }
                }

                float parcent_probability = (float)int.Parse(arr_actionCount[1]);

                // The digits are shifted below 1, then divided by 10 once more per stripped zero.
                // "2.5" gives 0.5 and 50, "1.25" gives 0.25 and 25, and "1.025" gives 0.025 and 2
                // after truncation.
                while (parcent_probability >= 1)
                {
                    parcent_probability = parcent_probability / 10;
                }

                for (; delete_0_cnt > 0; delete_0_cnt--)
                {
                    parcent_probability = parcent_probability / 10;
                }

                max_action_probability = (int)(parcent_probability * 100);
                max_action_count = min_action_count + 1;
            }
            else
            {
                // With no fraction, for example "3", min and max are both 3 and the probability is
                // 100.
                max_action_probability = 100;
                max_action_count = min_action_count;
            }

            enemy_arcana_data.min_action_count = min_action_count;
            enemy_arcana_data.max_action_count = max_action_count;
            enemy_arcana_data.max_action_probability = max_action_probability;

            AppGameData.temporary.arcana_battle_container.SetEnemyArcana(enemy_arcana_data);
            GameSystem.arcana_manager.is_enemy_data_loading = false;

            // Skill ids replace the enemy data's skills only when exactly seven are sent; any
            // other count keeps the skill_data returned by GetEnemyArcanaData.
            if (data.arcana.skills.Count == 7)
            {
                enemy_arcana_data.skill_data = data.arcana.skills;
            }

            // Type 2 setup adds one barrier entry and stores turn, barrier, level and token data.
            // BattleEndResumeAPIv2 later compares its reply's token with the token stored here.
            if (battle_environment.battle_type == 2)
            {
                AppGameData.temporary.arcana_battle_container.barrier_params.Add(new Academy.ArcanaBattle.ArcanaObject.ParameterBarrier());
                AppGameData.temporary.arcana_battle_container.battle_environment.major_turn = data.majorTurn;
                AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_type = data.barrier.id;
                AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_name = data.barrier.name;
                AppGameData.temporary.arcana_battle_container.battle_environment.token = data.token;
                AppGameData.temporary.arcana_battle_container.battle_environment.discovery = data.discovery == 1 ? true : false;

                BigArcanaData bigArcanaData = new BigArcanaData();
                bigArcanaData.arcanaId = arcana_id;
                bigArcanaData.isNew = 1;
                GameSystem.arcana_manager.SetMajoArcanaData(bigArcanaData);

                AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_hp = data.barrier.hp;
                // The barrier max HP is the larger of hp and maxHp; for example, hp 120 with maxHp
                // 100 gives a max of 120.
                if (data.barrier.hp > data.barrier.maxHp)
                {
                    AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_max_hp = data.barrier.hp;
                }
                else
                {
                    AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_max_hp = data.barrier.maxHp;
                }

                // The win name joins the suit name, degree and name with single spaces.
                string name = GameSystem.arcana_manager.GetSuitData(enemy_arcana_data.suit).name + " " + enemy_arcana_data.degree + " " + enemy_arcana_data.name;
                AppGameData.temporary.major_arcana_win_name_ = name;
                // barrier_params[0] exists at least because of the Add above; its current and temp
                // HP both start at the barrier's hp.
                AppGameData.temporary.arcana_battle_container.barrier_params[0].max_hp = AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_max_hp;
                AppGameData.temporary.arcana_battle_container.barrier_params[0].current_hp = AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_hp;
                AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp = AppGameData.temporary.arcana_battle_container.battle_environment.major_barriar_hp;
                AppGameData.temporary.arcana_battle_container.battle_environment.major_lv = data.arcana.lv;
                AppGameData.temporary.arcana_battle_container.battle_environment.major_lvMax = data.arcana.lvMax;
                AppGameData.temporary.arcana_battle_container.battle_environment.major_isMasterMode = data.arcana.isMasterMode;
            }


            // The battle container's list is always cleared. AppGameData.temporary.skillItem is
            // cleared only when the reply has a skillItem list, so a null list leaves the older
            // temporary items in place.
            AppGameData.temporary.arcana_battle_container.skillItem.Clear();
            if (data.skillItem != null)
            {
                AppGameData.temporary.skillItem.Clear();

                // Each item is copied into two separate objects, one per list, both with use reset
                // to 0.
                for (int i = 0; i < data.skillItem.Count; i++)
                {
                    ArcanaBattleContainer.SkillItem skillItem = new ArcanaBattleContainer.SkillItem();
                    Academy.Common.GameData.SkillItem skillItem2 = new Academy.Common.GameData.SkillItem();
                    skillItem.itemId = data.skillItem[i].itemId;
                    skillItem.quantity = data.skillItem[i].quantity;
                    skillItem.skillId = data.skillItem[i].skillId;
                    skillItem.use = 0;
                    skillItem2.itemId = data.skillItem[i].itemId;
                    skillItem2.quantity = data.skillItem[i].quantity;
                    skillItem2.skillId = data.skillItem[i].skillId;
                    skillItem2.use = 0;
                    AppGameData.temporary.arcana_battle_container.skillItem.Add(skillItem);
                    AppGameData.temporary.skillItem.Add(skillItem2);

                    Debug.Log("=====> battleStartAPI itemId:" + skillItem.itemId + " quantity:" + skillItem.quantity + " skillId:" + skillItem.skillId);
                }
            }
        }
    }
	


	/// <summary>
	/// Fields without an initializer default to 0, so predictId, storyId and battleId are sent as 0
	/// unless set negative.
	/// </summary>
	public class BattleStartPost : BaseAPIRequest
	{
        public int battleId;
		public int predictId;
        public int storyId;
        public int escape;
        public int savedBattleId;
        public int bigArcanaEscapeFlag = 0;

        public int bigArcanaFindFlag = -1; // 0 or 1で受け付ける
        public int bigArcanaResetFlag = -1; // 0 or 1で受け付ける
        public int bigArcanaId = -1;
        public int bigArcanaBattleId = -1;
    }

	public class BattleStartData : BaseAPIResponse
	{
		public EnemyArcana arcana;
        public UserInfoPpData user_info;
        public string message;
        
        public Barrier barrier;
        public int majorTurn;
        public string token;
        public List<UserSkill> playerSkills;
        public int discovery;
        public int isOverSavedBattleMaxNum;

        public List<SkillItem> skillItem;
    }

    public class UserSkill
    {
        public int skillId;
        public int level;
        public int damage;
    }

    public class EnemyArcana : BattleArcana
    {
        public int id;
        public int type;
        public int maxHp;
        public int upsideDownFlag;
        public int captureRate;
        public int amethyst;
        public List<int> skills;
        /// <summary>
        /// Parsed as an integer part and optional fractional digits, for example "2.5".
        /// </summary>
        public string actionCount;

        public int lv = 1;
        public int lvMax = 15;
        public bool isMasterMode = false;
    }

    public class Barrier
    {
        public int id;
        public string name;
        public int hp;
        public int maxHp;
    }
}
