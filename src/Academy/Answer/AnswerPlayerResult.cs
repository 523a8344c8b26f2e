/*
 * Shows the player's experience gain after an answer: a progress bar fills frame by frame,
 * level-ups are applied one at a time, and the parameter gains are shown at the end. Initialize
 * must run first, because it stores the manager that every other step uses and creates the
 * level-up effects. PlayerResultStart takes a snapshot of the user's parameters, queues the gained
 * experience and works out which skills the new levels unlock. After that, Update calls
 * IncreaseExp each frame until the queue is empty, or the skip button drains it at once.
 * LevelUpParameterView then writes the final values back to the user and enables the next-state
 * button.
 */
using Academy.Common;
using Academy.Skill;
using Academy.UI;
using CRI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Academy.Answer
{
    public class AnswerPlayerResult : MonoBehaviour
    {
        #region //Label
        [SerializeField]
        private UILabel exp_label_;
        [SerializeField]
        private UIProgressBar progress_;
        [SerializeField]
        private ButtonTemplate skip_button_object_;
        [SerializeField]
        private UILabel mp_label_;
        [SerializeField]
        private UILabel mp_up_label_;
        [SerializeField]
        private UILabel pp_label_;
        [SerializeField]
        private UILabel pp_up_label_;
        [SerializeField]
        private UILabel level_label_;
        [SerializeField]
        private UILabel level_up_label_;
        [SerializeField]
        private UILabel speed_label_;
        [SerializeField]
        private UILabel speed_up_label_;
        [SerializeField]
        private UILabel protection_label_;
        [SerializeField]
        private UILabel protection_up_label_;
        [SerializeField]
        private UILabel prophecy_label_;
        [SerializeField]
        private UILabel prophecy_up_label_;
        [SerializeField]
        private Transform effect_base_trans_;
        #endregion


        [SerializeField]
        private List<GameObject> arrow_list_ = new List<GameObject>();
        /// <summary>
        /// Set by Initialize; every method below reaches the scene controller through it, so none
        /// of them work before Initialize runs.
        /// </summary>
        private AnswerManager manager_;

        /// <summary>
        /// 現在のレベル
        /// </summary>
        private int current_level_;

        /// <summary>
        /// 開始時　レベル
        /// </summary>
        private int before_level_;

        /// <summary>
        /// 現在の　経験値
        /// </summary>
        private int current_exp_;

        /// <summary>
        /// 追加の　経験値
        /// </summary>
        private int add_exp_;

        /// <summary>
        /// 獲得の　経験値　表示速度
        /// </summary>
        private int add_exp_speed_;

        /// <summary>
        /// 現在のＭＰ
        /// </summary>
        private int current_mp_;

        /// <summary>
        /// 開始時のMP
        /// </summary>
        private int before_mp_;

        /// <summary>
        /// 現在のＰＰ
        /// </summary>
        private int current_pp_;

        /// <summary>
        /// 開始時のPP
        /// </summary>
        private int before_pp_;

        /// <summary>
        /// Created once by CreateEffectSet and switched on or off, never recreated, while the
        /// result is replayed.
        /// </summary>
        private GameObject levelup_text_eff_;
        private GameObject levelup_flash_eff_;

        /// <summary>
        /// Looping count-up sound started by PlayerResultStart and stopped by IncreaseExp once no
        /// experience is left to add.
        /// </summary>
        private CriAtomExPlayback loop_se_;
        private EffectDepthSet levelup_flash_depth_;

        /// <summary>
        /// 現在の　スピード
        /// </summary>
        private int current_speed_;

        /// <summary>
        /// 開始時の　スピード
        /// </summary>
        private int before_speed_;

        /// <summary>
        /// 現在の　防御力
        /// </summary>
        private int current_protection_;

        /// <summary>
        /// 開始時の　防御力
        /// </summary>
        private int before_protection_;

        /// <summary>
        /// 現在の　予言
        /// </summary>
        private int current_prophecy_;

        /// <summary>
        /// 開始時の　予言
        /// </summary>
        private int before_prophecy_;

        /// <summary>
        /// 追加スキルリスト
        /// </summary>
        private List<SkillData> skill_data_ = new List<SkillData>();

        /// <summary>
        /// レベルアップ演出終了
        /// </summary>
        private bool is_levelup_end_;

        /// <summary>
        /// ユーザーがレベルアップしたかどうか
        /// </summary>
        private bool user_levelup_flag_;

        /// <summary>
        /// ユーザーがスキルを新しく取得したか
        /// </summary>
        private bool user_new_skill_flag_;

        /// 作成したトランスフォーム
        private List<Transform> create_trans_list_ = new List<Transform>();

        /// <summary>初期化処理</summary>
        public void Initialize(AnswerManager manager)
        {
            // The object stays hidden until PlayerResultStart activates it.
            manager_ = manager;
            this.gameObject.SetActive(false);
            CreateEffectSet();
            // The skip button drains all pending experience in one call instead of over several
            // frames.
            skip_button_object_.SetDelegate(SkipLevelUp);
        }

        public void PlayerResultStart()
        {
            // Sets the flash effect's render queue to 3008 before it can be shown.
            if (manager_.scene_controller_.AnswerHitCheck() == true)
            { levelup_flash_depth_.ReSetQueue(3008); }
            else
            { levelup_flash_depth_.ReSetQueue(3008); }
            this.gameObject.SetActive(true);
            skip_button_object_.gameObject.SetActive(true);
            is_levelup_end_ = false;
            loop_se_ = AtomAudioPlayer.Play("ANSWER_USER_EXP_COUNT", true);
            before_mp_ = GameSystem.user.battle_param.max_mp;
            current_mp_ = before_mp_;
            before_pp_ = GameSystem.user.parameter.max_pp;
            current_pp_ = before_pp_;
            before_speed_ = GameSystem.user.parameter.speed;
            current_speed_ = before_speed_;
            before_prophecy_ = GameSystem.user.parameter.prophecy;
            current_prophecy_ = before_prophecy_;
            before_protection_ = GameSystem.user.parameter.protection;
            current_protection_ = before_protection_;

            current_level_ = GameSystem.user.parameter.level;
            before_level_ = current_level_;
            // Experience is stored as a running total, so the bar value is the total minus the
            // cumulative experience of the levels already passed. For example, a total of 1250
            // with a previous-level cumulative total of 1200 gives 50.
            current_exp_ = GameSystem.user.parameter.exp - AppGameData.temporary.user_data_table[current_level_ - 1].total_exp;
            var user_get_exp = manager_.scene_controller_.GetAnswerExp();

            // Queues the gain for animation. The user's stored total is raised at once, so the
            // saved data is correct even if the animation never finishes.
            AddExp(user_get_exp);
            GameSystem.user.parameter.exp += user_get_exp;
            GameSystem.user.LevelReflection();
            level_label_.text = "[000000]" + current_level_ + "[-]";
            mp_label_.text = "[000000]" + before_mp_ + "[-]";
            pp_label_.text = "[000000]" + before_pp_ + "[-]";
            speed_label_.text = "[000000]" + before_speed_ + "[-]";
            protection_label_.text = "[000000]" + before_protection_ + "[-]";
            prophecy_label_.text = "[000000]" + before_prophecy_ + "[-]";
            mp_up_label_.text = String.Empty;
            pp_up_label_.text = String.Empty;
            level_up_label_.text = String.Empty;
            speed_up_label_.text = String.Empty;
            protection_up_label_.text = String.Empty;
            prophecy_up_label_.text = String.Empty;
            for (int i = 0; i < arrow_list_.Count; ++i)
            {
                arrow_list_[i].SetActive(false);
            }

            // A level-up is detected by comparing the starting level with the level given in the
            // prediction answer data, not with the animated level.
            user_levelup_flag_ = false;
            user_new_skill_flag_ = false;
            skill_data_.Clear();
            //レベルアップしていたら
            if (current_level_ < AppGameData.temporary.prediction_answer_data.prediction.user_info.level)
            {
                user_levelup_flag_ = true;
                //スキル一覧を作成
                for (int i = current_level_ + 1; i < AppGameData.temporary.prediction_answer_data.prediction.user_info.level + 1; ++i)
                {
                    // Each gained level is checked, up to and including the predicted level. For
                    // example, going from 3 to 5 looks up levels 4 and 5 and adds every skill they
                    // grant.
                    var skill_data_list = UserDataManager.GetSkill(i);
                    //スキルを覚えていたら
                    if (skill_data_list.Count > 0)
                    {
                        user_new_skill_flag_ = true;
                        for (int j = 0; j < skill_data_list.Count; ++j)
                        {
                            skill_data_.Add(SkillManager.GetSkillData(skill_data_list[j]));
                        }
                    }
                }
            }
            SetUIData();
            // Lets Update start the per-frame count-up.
            this.enabled = true;
        }

        public bool UserLevelUpCheck()
        {
            return user_levelup_flag_;
        }

        public bool UserNewSkillCheck()
        {
            return user_new_skill_flag_;
        }

        public List<SkillData> GetNewSkillData()
        {
            return skill_data_;
        }

        public void LevelUpEffectReset()
        {
            levelup_text_eff_.gameObject.SetActive(false);
            levelup_flash_eff_.gameObject.SetActive(false);
        }

        /// <summary>エフェクトの開放</summary>
        public void DespownCreateEffect() {
            // Each effect is activated again before it is handed back to the effect manager, and
            // the list is then emptied so no transform is despawned twice.
            for (var i = 0; i < create_trans_list_.Count; ++i){
                create_trans_list_[i].gameObject.SetActive(true);
                manager_.scene_controller_.effect_manager.Despawn(create_trans_list_[i]);
            }
            create_trans_list_.Clear();
        }

        /// <summary>エフェクト生成処理</summary>
        private void CreateEffectSet() {
            if (levelup_text_eff_ == null) {
                // The null checks keep repeated calls from creating duplicate effects.
                var effect_trans = manager_.scene_controller_.effect_manager.Create("ef_answer_levelup");
                effect_trans.gameObject.SetActive(false);
                effect_trans.parent = effect_base_trans_;
                effect_trans.localScale = Vector3.one;
                levelup_text_eff_ = effect_trans.gameObject;
                create_trans_list_.Add(effect_trans);
            }
            if (levelup_flash_eff_ == null) {
                var effect_trans = manager_.scene_controller_.effect_manager.Create("ef_answer_levelup_flash");
                effect_trans.gameObject.SetActive(false);
                effect_trans.parent = effect_base_trans_;
                effect_trans.localScale = Vector3.one;
                levelup_flash_eff_ = effect_trans.gameObject;
                // Keeps the depth component so PlayerResultStart can set its render queue.
                levelup_flash_depth_ = effect_trans.GetComponent<EffectDepthSet>();
                create_trans_list_.Add(effect_trans);
            }
        }

        #region //GetUserDataTable

        /// <summary>
        /// Checks the current_level_ field against the table size; at or past the last row, there
        /// is no next requirement.
        /// </summary>
        private bool IsMaxLevel(int current_level)
        {
            if (AppGameData.temporary.user_data_table.Count() <= current_level_)
            { return true; }
            return false;
        }

        /// <summary>
        /// Returns the experience needed to clear the given level, or 0 at max level.
        /// </summary>
        private int GetUserDataTableExp(int current_level)
        {
            if (IsMaxLevel(current_level))
            {
                return 0;
            }
            return AppGameData.temporary.user_data_table[current_level].exp;
        }

        #endregion

        private void AddExp(int add_exp)
        {
            add_exp_ = add_exp;
            // Speed is in experience per second, set to one fifth of the level's requirement, so a
            // full bar takes about five seconds. For example, a requirement of 500 gives 100 per
            // second.
            add_exp_speed_ = GetUserDataTableExp(current_level_) / 5;
        }

        private void SkipLevelUp(int flag)
        {
            // Each call adds at least 1 experience, so the loop ends once the queue is empty and
            // the loop sound has been stopped.
            while (IncreaseExp())
            {
            }
        }

        public void SetActive(bool avtive)
        {
            this.gameObject.SetActive(avtive);
        }

        private bool IncreaseExp()
        {
            if (add_exp_ <= 0)
            {
                loop_se_.Stop();
                return false;
            }
            // Frame-rate scaled step. At 100 per second and a 0.016 s frame, this gives 1.6,
            // truncated to 1. The clamps below keep the step between 1 and the remaining amount,
            // and no larger than one level's requirement.
            int exp = (int)(add_exp_speed_ * Time.deltaTime);
            if (exp > GetUserDataTableExp(current_level_))
            {
                exp = GetUserDataTableExp(current_level_);
            }
            if(exp <= 0)
            {
                exp = 1;
            }
            if (add_exp_ < exp)
            {
                exp = add_exp_;
            }
            current_exp_ += exp;
            add_exp_ -= exp;


            // Once a level has been gained, both effects are switched on again on every tick.
            if (current_level_ > before_level_)
            {
                levelup_text_eff_.gameObject.SetActive(true);
                levelup_flash_eff_.gameObject.SetActive(true);
            }
            if (!IsMaxLevel(current_level_) && current_exp_ >= GetUserDataTableExp(current_level_))
            {
                // Overflow goes back into the queue so it is counted toward the next level. For
                // example, 480 plus a step of 30 against 500 puts 10 back and resets the bar to 0.
                add_exp_ += current_exp_ - GetUserDataTableExp(current_level_);
                current_exp_ = 0;
                // Reloads the user's parameters for the new level, and the current_ values are
                // read back from the user right after.
                UserDataManager.ParameterUpdate();

                current_level_++;
                // At max level, the animated level is pinned to the user's level and the queue is
                // cleared, which ends the count-up.
                if (IsMaxLevel(current_level_))
                {
                    current_level_ = GameSystem.user.parameter.level;
                    add_exp_ = 0;
                }
                current_mp_ = GameSystem.user.battle_param.max_mp;
                current_pp_ = GameSystem.user.parameter.max_pp;
                current_prophecy_ = GameSystem.user.parameter.prophecy;
                current_speed_ = GameSystem.user.parameter.speed;
                current_protection_ = GameSystem.user.parameter.protection;

                // The speed is recalculated so each level's bar still takes about five seconds.
                add_exp_speed_ = GetUserDataTableExp(current_level_) / 5;
                SetUIData();
                level_label_.text = "[000000]" + before_level_ + "[-]";
                level_up_label_.text = "[00ffff]" + current_level_ + "[-]";
                levelup_text_eff_.gameObject.SetActive(false);
                // Only the final level-up shows the text effect and the parameter gains.
                // Intermediate level-ups hide the text again.
                if (add_exp_ == 0)
                {
                    levelup_text_eff_.gameObject.SetActive(true);
                    levelup_flash_eff_.gameObject.SetActive(true);
                    LevelUpParameterView();
                }
                AtomAudioPlayer.Play("ANSWER_USER_LEVEL_UP", false);
            }
            // Updates the label and bar after every step, whether or not a level was gained.
            SetParameterBar();
            return true;
        }

        private void SetUIData()
        {
            SetParameterBar();
        }

        private void SetParameterBar()
        {
            // Shows the bar as experience within the level over the requirement, for example
            // "50/500" with a value of 0.1.
            exp_label_.text = String.Empty + current_exp_ + "/" + GetUserDataTableExp(current_level_);
            progress_.value = (float)current_exp_ / GetUserDataTableExp(current_level_);
        }

        private void LevelUpParameterView()
        {
            // Takes the level from the user data, which LevelReflection updated in
            // PlayerResultStart.
            current_level_ = GameSystem.user.parameter.level;
            if (current_level_ != before_level_)
            {
                // Arrows and the cyan new values appear only if the level changed. Otherwise the
                // up labels stay empty as PlayerResultStart left them.
                for (int i = 0; i < arrow_list_.Count; ++i)
                {
                    arrow_list_[i].SetActive(true);
                }
                mp_up_label_.text = "[00ffff]" + current_mp_ + "[-]";
                pp_up_label_.text = "[00ffff]" + current_pp_ + "[-]";
                speed_up_label_.text = "[00ffff]" + current_speed_ + "[-]";
                protection_up_label_.text = "[00ffff]" + current_protection_ + "[-]";
                prophecy_up_label_.text = "[00ffff]" + current_prophecy_ + "[-]";
            }
            // Writes the final max MP, max PP and level back to the user.
            GameSystem.user.battle_param.max_mp = current_mp_;
            GameSystem.user.parameter.max_pp = current_pp_;
            GameSystem.user.parameter.level = current_level_;
            skip_button_object_.gameObject.SetActive(false);

            manager_.NextStateButtonActive(true);
            // Stops Update from calling this again once the queue is empty.
            is_levelup_end_ = true;
        }

        void Update()
        {
            // While experience remains, each frame only advances the bar.
            if (IncreaseExp())
            {
                return;
            }

            // The result view can finish here when the queue empties without a level-up, or after
            // a skip, because IncreaseExp calls LevelUpParameterView directly only when a level-up
            // empties the queue.
            if (!is_levelup_end_)
            {
                LevelUpParameterView();
            }
        }

        void OnDestroy()
        {
            // Removes the skip delegate so the button no longer points at this destroyed
            // component.
            skip_button_object_.DelegateClear();
        }
    }
}
