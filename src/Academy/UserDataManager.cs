/*
 * Static helpers that derive the player's level, stats, skills and amethyst totals from the rows
 * of AppGameData.temporary.user_data_table and write results onto GameSystem.user. Index-based
 * lookups treat row level-1 as the row of a level. ParameterUpdate combines GetCurrentLevel and
 * GetNextExp to refresh the stored parameters from experience.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Academy.Common;

namespace Academy {
    /// <summary>
    /// ユーザーデータ管理クラス
    /// </summary>
    public class UserDataManager {
        public static void ParameterUpdate () {
            UserParameter user = GameSystem.user;

            // レベル計算
            int current_lv = GetCurrentLevel(GameSystem.user.parameter.exp);
            // Stats are taken from the level the exp reaches.
            var params_id = current_lv - 1;
            
            //必要exp
            user.parameter.max_exp = GetNextExp(current_lv);

            //各能力値
            user.parameter.max_pp = AppGameData.temporary.user_data_table[params_id].max_pp;
            user.parameter.speed = AppGameData.temporary.user_data_table[params_id].agi;
            user.parameter.prophecy = AppGameData.temporary.user_data_table[params_id].propecy_pow;
            user.parameter.protection = AppGameData.temporary.user_data_table[params_id].protection;

            // バトル上でのMaxMPを更新
            user.battle_param.max_mp = AppGameData.temporary.user_data_table[params_id].max_mp;
            
        }

        public static int GetCurrentExp(int exp, int level) {
            // Experience earned within the current level: the total minus the total_exp of that
            // level's row.
            var current_exp = exp - AppGameData.temporary.user_data_table[level - 1].total_exp;
            return current_exp;
        }

        public static int GetTotalExp(int exp, int level) {
            // Inverse of GetCurrentExp: adds the level's total_exp back.
            var current_total_exp = exp + AppGameData.temporary.user_data_table[level - 1].total_exp;
            return current_total_exp;
        }

        public static int GetNextExp(int level) {
            var current_next_exp = AppGameData.temporary.user_data_table[level].exp;
            return current_next_exp;
        }

        public static int GetCurrentLevel(int exp) {
            // Takes the last row in table order whose total_exp is within exp. For example, with
            // totals 0, 100 and 250 and exp 180, the row with total 100 gives the level.
            var current_result = AppGameData.temporary.user_data_table.Where(u => u.total_exp <= exp).ToList();
            var current_level = current_result[current_result.Count - 1].level;
            return current_level;
        }

        public static int GetAmethest(int from_level, int to_level) {
            // Sums amethest over rows with a level above from_level and up to to_level, so 2 to 4
            // adds levels 3 and 4, and from_level >= to_level gives 0.
            var amethyst_result = AppGameData.temporary.user_data_table.Where(u => u.level > from_level).ToList();
            amethyst_result = amethyst_result.Where(u => u.level <= to_level).ToList();

            int amethyst = 0;
            for (var i = 0; i < amethyst_result.Count; i++) {
                amethyst += amethyst_result[i].amethest;
            }

            return amethyst;
        }

        // skillリストで取得
        public static List<int> GetSkills() {
            var skill_list = new List<int>();

            var current_skills = AppGameData.temporary.user_data_table.Where(u => u.level <= GameSystem.user.parameter.level).ToList();
            // Rows without any positive skill are dropped, but each kept row contributes every
            // entry, zeros included.
            current_skills = current_skills.Where(u => u.skills.Exists(sk => sk > 0) == true).ToList();

            for (var i = 0; i < current_skills.Count; i++) {
                var row_skills = new List<int>(current_skills[i].skills);
                if (row_skills.Exists(x => x == 1)) {
                    // Skill 1 is left out of a copy of the row, so the table keeps it. Only the
                    // first occurrence is removed.
                    row_skills.Remove(1);
                }

                for (var j = 0; j < row_skills.Count; j++) {
                    var skill = row_skills[j];
                    skill_list.Add(skill);
                }
            }

            return skill_list;
        }

        // lv. で指定したlvのskill獲得
        public static List<int> GetSkill(int level) {
            var new_skill_list = new List<int>();

            // Same as GetSkills for exactly one level, without removing skill 1.
            var current_skills = AppGameData.temporary.user_data_table.Where(u => u.level == level).ToList();
            current_skills = current_skills.Where(u => u.skills.Exists(sk => sk > 0) == true).ToList();

            for (var i = 0; i < current_skills.Count; i++) {
                for (var j = 0; j < current_skills[i].skills.Count; j++) {
                    var skill = current_skills[i].skills[j];
                    new_skill_list.Add(skill);
                }
            }

            return new_skill_list;
        }

        // 全スキル取得（タイトルの最初に覚えてるスキル取得）
        public static List<int> GetAllSkills() {
            var all_skills = new List<int>();

            var skills = AppGameData.temporary.user_data_table;
            // Ignores the player's level and returns skills from every row, with duplicates kept.
            skills = skills.Where(u => u.skills.Exists(sk => sk > 0) == true).ToList();
            for (var i = 0; i < skills.Count; i++) {
                for (var j = 0; j < skills[i].skills.Count; j++) {
                    var skill = skills[i].skills[j];
                    all_skills.Add(skill);
                }
            }

            return all_skills;
        }

        // Amethyst変更
        public static void AddAmethest(int add_amethest) {
            // AddAmethest and UseAmethyst change the stored count by the given amount, and
            // SetAmethest overwrites it.
            GameSystem.user.item_data.amethyst += add_amethest;
        }

        public static void UseAmethyst(int use_amethest) {
            GameSystem.user.item_data.amethyst -= use_amethest;
        }

        public static void SetAmethest(int amethest) {
            GameSystem.user.item_data.amethyst = amethest;
        }

    }
}
