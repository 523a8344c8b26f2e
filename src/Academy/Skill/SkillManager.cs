/*
 * Static skill rules for the arcana battle: these methods build skill records, choose targets and
 * maintain each fighter's list of active effects (the resave list). AddResaveSkill adds an effect:
 * it cancels opposite effects, clears cured ailments and merges stacks of the same type through
 * SkillCheckWithTurnUpdate. TurnCourseSkill and RoundCourseSkill then count durations down on two
 * disjoint sets of types. Values held in Lua are fetched through Controller_.env, so Controller_
 * must be set first. Each Lua call overwrites the shared LuaResult, and most list methods modify
 * the list they receive and return that same instance.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

using Academy;
using Academy.ArcanaBattle;
using static Academy.ArcanaBattle.ArcanaObject;
using Academy.Arcana;

namespace Academy.Skill
{	
    /// <summary>
    /// スキルAPIクラス
    /// </summary>
    public class SkillManager
    {
        /// <summary>
        /// Luaから取得した数値.
        /// </summary>
        private static object[] LuaResult = new object[0];
        /// <summary>
        /// バトルコントローラー参照.
        /// </summary>
		public static ArcanaBattleController Controller_ { get; set; }
        /// <summary>
        /// スキルデータ取得.
        /// </summary>
        /// <returns>The skill data.</returns>
        /// <param name="skill_id">Skill identifier.</param>
        public static SkillData GetSkillData(int skill_id)
        {
			// Ids 0, -3 and -4 produce built-in records; every other id is looked up in the skill
			// table. Example: id -2 logs a warning and becomes 36, and id 500 with no table entry
			// also yields skill 36.
			SkillData skill = null;
			if (skill_id == 0) {
				skill = GetArousalSkill();	// 覚醒
			}
			else if (skill_id == -3) {
                skill = GetClassmateSkill();	// 僚友
			}else if (skill_id == -4) {
                skill = GetSurvivalSkill();	// 生き残り特性
			}else{
                if (skill_id < 0)
                {
                    Debug.LogWarning("警告：skillidが不正.");
                    skill_id = 36;  // すっからかんの素振り
                }

                // The table is scanned twice: once by Exists and once by Where/First. Both scans
                // use the same id, so First cannot fail here.
                if (AppGameData.temporary.skill_data.Exists((s) => s.id == skill_id))
                    skill = AppGameData.temporary.skill_data.Where((s) => s.id == skill_id).First();
                else
                {
                    // The fallback assumes the table contains id 36; if it does not, First throws
                    // InvalidOperationException.
                    skill = AppGameData.temporary.skill_data.Where((s) => s.id == 36).First();
                    Debug.LogWarning("警告：skilldataが見つかりません.");
                }
			}

            return skill;
        }
        /// <summary>
        /// 覚醒スキルデータ取得.
        /// </summary>
        /// <returns>The skill data.</returns>
        public static SkillData GetArousalSkill()
        {
            SkillData skill = new SkillData();
            skill.id = 0;
            skill.type = (int)SkillType.Arousal;
            // The turn comes from Lua through GetSkillTurn, so building this record requires
            // Controller_ and gives a random turn on each call.
            skill.turn = GetSkillTurn((int)SkillType.Arousal);
            skill.normal_attack = false;
            skill.buff_only = true;
            skill.target = 1;
            skill.attack_count = 1;
            skill.name = "覚醒";
            skill.min_turn = 3;
            skill.max_turn = 6;

            return skill;
        }
        /// <summary>
        /// 専用スキルデータ取得.
        /// </summary>
        /// <returns>The skill data.</returns>
        public static SkillData GetClassmateSkill()
        {
            // This record and the two below are built without Lua, so they work before Controller_
            // is set; only their type, flags and name distinguish them.
            SkillData skill = new SkillData();
            skill.id = -3;
			skill.type = (int)SkillType.ClassmateSkillAttack;
            skill.turn = 0;
            skill.normal_attack = true;
            skill.physics_attack = false;
            skill.buff_only = false;
            skill.target = 1;
            skill.attack_count = 1;
            skill.name = string.Empty;
            skill.min_turn = 0;
            skill.max_turn = 0;

            return skill;
        }
        public static SkillData GetAutoSelfRecoverSkill()
        {
            SkillData skill = new SkillData();
            skill.id = 131;
            skill.type = (int)SkillType.AutoSelfRecoverHp;
            skill.turn = 0;
            skill.normal_attack = false;
            skill.buff_only = true;
            skill.target = 1;
            skill.attack_count = 1;
            skill.name = "自動HP回復";
            skill.min_turn = 1;
            skill.max_turn = 1;

            return skill;
        }
        /// <summary>
        /// 生き残りスキルデータ取得.
        /// </summary>
        /// <returns>The skill data.</returns>
        public static SkillData GetSurvivalSkill()
        {
            // min_turn and max_turn are not assigned here, so they keep SkillData's defaults.
            SkillData skill = new SkillData();
            skill.id = -4;
            skill.type = (int)SkillType.SurvivalHpUp;
            skill.turn = 0;
            skill.normal_attack = false;
            skill.buff_only = true;
            skill.target = 1;
            skill.attack_count = 1;
            skill.name = "生き残り特性";

            return skill;
        }
        /// <summary>
        /// 使用対象が自分のスキルかどうか.
        /// スキル使用予定が、自分にかかるスキルならtrue.
        /// </summary>
        /// <returns><c>true</c>, if self skill was ised, <c>false</c> otherwise.</returns>
        /// <param name="skill">Skill.</param>
        public static bool IsSelfSkill(SkillData skill)
        {
            // Returns true when the type is one of a fixed set of cures, up-buffs, barriers,
            // resurrection, arousal and self-buffs. CureKatharsis is not in the set;
            // GetPlayerSelectTarget handles it in a branch of its own.
            bool is_self = false;
            if (skill.type == (int)SkillType.Cure ||
                skill.type == (int)SkillType.CurePoison ||
                skill.type == (int)SkillType.CureSleep ||
                skill.type == (int)SkillType.CureCurse ||
                skill.type == (int)SkillType.CureParaly ||
                skill.type == (int)SkillType.CureThreat ||
                skill.type == (int)SkillType.CureBewitched ||
                skill.type == (int)SkillType.CureAdmire ||
                skill.type == (int)SkillType.BarrierAdd ||
                skill.type == (int)SkillType.AgiUp ||
                skill.type == (int)SkillType.DefUp ||
                skill.type == (int)SkillType.PowUp ||
                skill.type == (int)SkillType.AvoidanceUp ||
                skill.type == (int)SkillType.CriticalUp ||
                skill.type == (int)SkillType.BeautyUp ||
                skill.type == (int)SkillType.RoundOption ||
                skill.type == (int)SkillType.AutoSelfRecoverHp ||
                skill.type == (int)SkillType.Resurrection ||
                skill.type == (int)SkillType.CureDeadlyPoison ||
                skill.type == (int)SkillType.Barrier ||
                skill.type == (int)SkillType.Arousal ||
                skill.type == (int)SkillType.SelfBuff)
            {
                is_self = true;
            }

            return is_self;
        }
		/// <summary>
		/// プレイヤーによるスキル使用の対象を取得.
		/// </summary>
		/// <returns>The player select target.</returns>
		/// <param name="skill">Skill.</param>
		public static List<int> GetPlayerSelectTarget(SkillData skill)
		{
			// Indices 0 to 3 refer to entries of arcana_params, and 4 is the single target used
			// for non-self skills. arcana_params must therefore hold at least four entries
			// whenever a self skill is passed in.
			List<int> select_index_list = new List<int>();
            List<Parameter> parameter = AppGameData.temporary.arcana_battle_container.arcana_params;

            if (IsSelfSkill(skill))
            {
                for (int i = 0; i < 4; ++i)
                {
                    // Barrier, BarrierAdd, CriticalUp, AvoidanceUp and Cure skip dead slots.
                    // Self-skill types that fall through every branch, such as AgiUp, list all
                    // four slots whether dead or alive.
                    if (skill.type == (int)SkillType.Barrier ||
                        skill.type == (int)SkillType.BarrierAdd ||
                        skill.type == (int)SkillType.CriticalUp ||
                        skill.type == (int)SkillType.AvoidanceUp ||
                        skill.type == (int)SkillType.Cure)
                    {
                        // 死亡はスキップ
                        if (parameter[i].IsDie()) continue;
                    }
                    else if (skill.type == (int)SkillType.Resurrection)
                    {
                        // 生存している場合はスキップ
                        if (!parameter[i].IsDie()) continue;
                        // A resurrection target must be dead and also have a max HP above zero; a
                        // slot failing either test is left out.
                        if (!(parameter[i].GetMaxHp() > 0)) continue;
                    }
                    else if (skill.type >= (int)SkillType.CurePoison &&
                        skill.type <= (int)SkillType.CureAdmire)
                    {
                        // This range test relies on the enum placing the cure-ailment types
                        // contiguously from CurePoison to CureAdmire.
                        if (parameter[i].IsDie()) continue;		// 死亡はスキップ
                    }
                    select_index_list.Add(i);
                }
            }
            else if (skill.type == (int)SkillType.CureKatharsis)
            {
                // カタルシスはバリア持っている本人だけ
                if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_id == skill.barrier_id)
                {
                    // Katharsis targets index 4 only when the current battle_id equals the skill's
                    // barrier_id; otherwise the list stays empty.
                    select_index_list.Add(4);
                }
            }
            else
            {
                select_index_list.Add(4);
            }
            // 特例
            int id = skill.id;
            bool r_guard = false;
            // 単体対象時はWガードに対応する
            if (select_index_list.Count < 2 && skill.target == 2)
            {
                LuaResult = new object[0];
                // The empty array assigned just above is replaced at once by the Lua result; only
                // element 0 is read, as a bool.
                LuaResult = Controller_.env.GetFunction("GetWGuard").Call(id);
                r_guard = Convert.ToBoolean(LuaResult[0]);
            }
			if (r_guard) {
				select_index_list.Clear ();
			}
			return select_index_list;
		}
		/// <summary>
		/// 赤字の種類でリストを取得.
		/// </summary>
		/// <returns>The resave skills.</returns>
		/// <param name="resave_skills">Resave skills.</param>
		/// <param name="type">Type.</param>
        public static List<SkillData> GetResaveSkills(List<SkillData> resave_skills, SkillType type)
        {
            // A new filtered list is returned, except that an empty input returns the same
            // instance. A null input throws.
            if (resave_skills.Count <= 0) return resave_skills;
            List<SkillData> skills = resave_skills.Where((s) => s.type == (int)type).ToList();

            return skills;
        }
		/// <summary>
		/// 指定タイプの赤字を除外した残りの赤字を取得.
		/// </summary>
		/// <returns>The resave skills.</returns>
		/// <param name="resave_skills">Resave skills.</param>
		/// <param name="type">Type.</param>
		public static List<SkillData> RemoveResaveSkills(List<SkillData> resave_skills, List<SkillType> type)
		{
			// At most one entry is removed per element of type, always the first match, and the
			// input list is modified. Example: [Poison, Poison, AgiUp] with [Poison] becomes
			// [Poison, AgiUp]. Listing Poison twice removes both.
			if (resave_skills.Count <= 0) return resave_skills;
			if (type.Count <= 0) return resave_skills;
			for(int i=0; i<type.Count; i++){
				if (resave_skills.Exists((s) => s.type == (int)type[i]))
				{
					SkillData skill = resave_skills.Where((s) => s.type == (int)type[i]).First();
					resave_skills.Remove(skill);
				}
			}
			return resave_skills;
		}
        /// <summary>
        /// 赤字が存在するかどうか.
        /// </summary>
		/// <returns><c>true</c>, if resave skill was ised, <c>false</c> otherwise.</returns>
		/// <param name="resave_skills">Resave skills.</param>
		/// <param name="type">Type.</param>
		public static bool IsResaveSkill(List<SkillData> resave_skills, SkillType type)
		{
			// An empty list gives false without a scan; a null list throws.
			if (resave_skills.Count <= 0) return false;
			return resave_skills.Exists((s) => s.type == (int)type);
		}
		/// <summary>
		/// 赤字が存在するかどうか.
		/// </summary>
		/// <returns><c>true</c>, if resave skill was ised, <c>false</c> otherwise.</returns>
		/// <param name="resave_skills">Resave skills.</param>
		/// <param name="type">Type.</param>
		public static bool IsResaveSkill(List<int> resave_skills, SkillType type)
		{
			// Same test, for lists that hold raw type ids instead of SkillData.
			if (resave_skills.Count <= 0) return false;
			return resave_skills.Exists((s) => s == (int)type);
		}
		/// <summary>
		/// 赤字の数を取得.
		/// </summary>
		/// <returns>The resave skill count.</returns>
		/// <param name="resave_skills">Resave skills.</param>
		/// <param name="type">Type.</param>
		public static int GetResaveSkillCount(List<SkillData> resave_skills, SkillType type)
		{
			// Counts every entry of the type, so stacked copies each add one.
			if (resave_skills.Count <= 0) return 0;
			return resave_skills.Where((s) => s.type == (int)type).ToList().Count();
		}
        /// <summary>
        /// 戦特が存在するかどうか.
        /// </summary>
        /// <returns><c>true</c>, if resave skill was ised, <c>false</c> otherwise.</returns>
        /// <param name="resave_skills">Resave skills.</param>
        public static bool IsBindSkill(List<SkillData> resave_skills)
        {
            // The bind set is Sleep, Curse, Paralysis, Threat and Admire; Bewitching is not in it,
            // although GetBindSkillType does check it.
            bool is_bind = IsResaveSkill(resave_skills, SkillType.Sleep) ||
                           IsResaveSkill(resave_skills, SkillType.Curse) ||
                           IsResaveSkill(resave_skills, SkillType.Paralysis) ||
                           IsResaveSkill(resave_skills, SkillType.Threat) ||
                           IsResaveSkill(resave_skills, SkillType.Admire);
            return is_bind;
        }
        /// <summary>
        /// 付与存在するかどうか.
        /// </summary>
        /// <returns><c>true</c>, if resave skill was ised, <c>false</c> otherwise.</returns>
        /// <param name="resave_skills">Resave skills.</param>
        public static bool IsBuffSkill(List<SkillData> resave_skills)
        {
            // The same six up-types that GetBuffSkillTypeList returns.
            bool is_bind = IsResaveSkill(resave_skills, SkillType.AgiUp) ||
                           IsResaveSkill(resave_skills, SkillType.AvoidanceUp) ||
                           IsResaveSkill(resave_skills, SkillType.BeautyUp) ||
                           IsResaveSkill(resave_skills, SkillType.CriticalUp) ||
                           IsResaveSkill(resave_skills, SkillType.DefUp) ||
                           IsResaveSkill(resave_skills, SkillType.PowUp);
            return is_bind;
        }
        /// <summary>
        /// 付与存在するかどうか.
        /// </summary>
        /// <returns><c>true</c>, if resave skill was ised, <c>false</c> otherwise.</returns>
        /// <param name="resave_skills">Resave skills.</param>
        public static bool IsDeBuffSkill(List<SkillData> resave_skills)
        {
            // The thirteen types checked here include all six down-types plus the ailments. Admire
            // is not among them, and the set is wider than GetDeBuffSkillTypeList.
            bool is_bind = IsResaveSkill(resave_skills, SkillType.AgiDown) ||
                           IsResaveSkill(resave_skills, SkillType.AvoidanceDown) ||
                           IsResaveSkill(resave_skills, SkillType.BeautyDown) ||
                           IsResaveSkill(resave_skills, SkillType.CriticalDown) ||
                           IsResaveSkill(resave_skills, SkillType.DefDown) ||
                           IsResaveSkill(resave_skills, SkillType.PowDown) ||
                           IsResaveSkill(resave_skills, SkillType.Poison) ||
                           IsResaveSkill(resave_skills, SkillType.DeadlyPoison) ||
                           IsResaveSkill(resave_skills, SkillType.Paralysis) ||
                           IsResaveSkill(resave_skills, SkillType.Threat) ||
                           IsResaveSkill(resave_skills, SkillType.Curse) ||
                           IsResaveSkill(resave_skills, SkillType.Bewitching) ||
                           IsResaveSkill(resave_skills, SkillType.Sleep);
            return is_bind;
        }
        /// <summary>
        /// 二重かけを許可するスキル判定.
        /// </summary>
        /// <returns><c>true</c>, if resave double was ised, <c>false</c> otherwise.</returns>
        /// <param name="skill">Skill.</param>
        public static bool IsResaveDouble(SkillData skill)
        {
            bool is_double = false;
            LuaResult = new object[0];
            // Lua decides per skill id whether stacking is allowed; element 0 is converted to
            // bool.
            LuaResult = Controller_.env.GetFunction("IsResaveDouble").Call(skill.id);
            is_double = Convert.ToBoolean(LuaResult[0]);
            return is_double;
        }
        /// <summary>
        /// バフタイプだけをリストにして返してくれます
        /// そのままFor文で回す想定
        /// </summary>
        /// <param name="skilltypelist"></param>
        /// <returns></returns>
        public static List<SkillType> GetBuffSkillTypeList(List<SkillType> skilltypelist)
        {
            // The types are appended to the caller's list and that same list is returned, so
            // calling this twice on one list duplicates every entry.
            skilltypelist.Add(SkillType.AgiUp);
            skilltypelist.Add(SkillType.AvoidanceUp);
            skilltypelist.Add(SkillType.BeautyUp);
            skilltypelist.Add(SkillType.CriticalUp);
            skilltypelist.Add(SkillType.DefUp);
            skilltypelist.Add(SkillType.PowUp);
            return skilltypelist;
        }
        /// <summary>
        /// デバフタイプだけをリストにして返してくれます。
        /// そのままFor文で回す想定
        /// </summary>
        /// <param name="skilltypelist"></param>
        /// <returns></returns>
        public static List<SkillType> GetDeBuffSkillTypeList(List<SkillType> skilltypelist)
        {
            // Nine types are appended: the ailments plus DefDown and PowDown. AgiDown,
            // AvoidanceDown, BeautyDown and CriticalDown are absent, so SkillCheckWithTurnUpdate
            // appends those without merging turns.
            skilltypelist.Add(SkillType.Poison);
            skilltypelist.Add(SkillType.DeadlyPoison);
            skilltypelist.Add(SkillType.Paralysis);
            skilltypelist.Add(SkillType.Threat);
            skilltypelist.Add(SkillType.Sleep);
            skilltypelist.Add(SkillType.Curse);
            skilltypelist.Add(SkillType.Bewitching);
            skilltypelist.Add(SkillType.DefDown);
            skilltypelist.Add(SkillType.PowDown);

            return skilltypelist;
        }
        /// <summary>
        /// 特定のデバフを取得.
        /// </summary>
        /// <returns>The debuff skill type.</returns>
        /// <param name="resave_skills">Resave skills.</param>
        public static SkillType GetBindSkillType(List<SkillData> resave_skills)
        {
            // The checks run in priority order, and the first type found wins. Example: a list
            // holding Curse and Sleep returns Sleep. The result is None when no bind type is
            // present.
            SkillType type = SkillType.None;
            if (IsResaveSkill(resave_skills, SkillType.Sleep))
            {
                type = SkillType.Sleep;
            }
            else if (IsResaveSkill(resave_skills, SkillType.Curse))
            {
                type = SkillType.Curse;
            }
            else if (IsResaveSkill(resave_skills, SkillType.Paralysis))
            {
                type = SkillType.Paralysis;
            }
            else if (IsResaveSkill(resave_skills, SkillType.Threat))
            {
                type = SkillType.Threat;
            }
            else if (IsResaveSkill(resave_skills, SkillType.Bewitching))
            {
                type = SkillType.Bewitching;
            }
            else if (IsResaveSkill(resave_skills, SkillType.Admire))
            {
                type = SkillType.Admire;
            }

            return type;
        }
        /// <summary>
        /// 赤字コストを取得.
        /// </summary>
        /// <returns>The skill turn.</returns>
        /// <param name="type">Type.</param>
        public static int GetSkillTurn(int type)
        {
            int turn = 0;
            int min = 0;
            int max = 0;

            LuaResult = new object[0];
            // Lua returns the range for the given type: element 0 is the minimum and element 1 the
            // maximum.
            LuaResult = Controller_.env.GetFunction("GetSkillTurn").Call(type);
            min = Convert.ToInt32(LuaResult[0]);
            max = Convert.ToInt32(LuaResult[1]);
            if (min != max)
            {
                // The int overload of Random.Range excludes its maximum. Example: min 3 and max 6
                // give 3, 4 or 5, never 6. When min equals max, max is returned as is.
                turn = UnityEngine.Random.Range(min, max);
            }
            else
            {
                turn = max;
            }

            return turn;
        }
        /// <summary>
        /// ターン側の消費処理.
        /// </summary>
        /// <returns>The course skill.</returns>
        /// <param name="resave_skills">Resave skills.</param>
        public static List<SkillData> TurnCourseSkill(List<SkillData> resave_skills)
        {
            // The loop walks backwards so that RemoveAt does not shift entries still to be
            // visited.
            if (resave_skills.Count <= 0) return resave_skills;

            for (int i = resave_skills.Count - 1; i >= 0; i--)
            {
                if (resave_skills[i].type == (int)SkillType.Buff5   ||
                    resave_skills[i].type == (int)SkillType.Buff3   ||
                    resave_skills[i].type == (int)SkillType.Buff7   ||
                    resave_skills[i].type == (int)SkillType.Buff6   ||
                    resave_skills[i].type == (int)SkillType.Buff4   ||
                    resave_skills[i].type == (int)SkillType.Buff8   ||
                    resave_skills[i].type == (int)SkillType.AvoidanceUp   ||
                    resave_skills[i].type == (int)SkillType.CriticalUp   ||
                    resave_skills[i].type == (int)SkillType.BeautyUp   ||
                    resave_skills[i].type == (int)SkillType.AgiUp   ||
                    resave_skills[i].type == (int)SkillType.PowUp   ||
                    resave_skills[i].type == (int)SkillType.AvoidanceDown   ||
                    resave_skills[i].type == (int)SkillType.DefUp   ||
                    resave_skills[i].type == (int)SkillType.CriticalDown)
                {
                    // Only the fourteen listed types lose a turn here. Example: an AgiUp entry at
                    // turn 1 drops to 0 and is removed, while a Poison entry is left for
                    // RoundCourseSkill.
                    resave_skills[i].turn--;
                    if (resave_skills[i].turn <= 0)
                    {
                        resave_skills.RemoveAt(i);
                    }       
                }
            }

            return resave_skills;
        }
        /// <summary>
        /// ラウンド側の消費処理.
        /// </summary>
        /// <returns>The course skill.</returns>
        /// <param name="resave_skills">Resave skills.</param>
        public static List<SkillData> RoundCourseSkill(List<SkillData> resave_skills)
        {
            // This is the exact complement of TurnCourseSkill's type set: listed types are skipped
            // and every other type loses one turn per call. The two lists must stay identical, or
            // a type would tick twice or never.
            if (resave_skills.Count <= 0) return resave_skills;
            for (int i = resave_skills.Count - 1; i >= 0; i--)
            {
                if (resave_skills[i].type == (int)SkillType.Buff5 ||
                    resave_skills[i].type == (int)SkillType.Buff3 ||
                    resave_skills[i].type == (int)SkillType.Buff7 ||
                    resave_skills[i].type == (int)SkillType.Buff6 ||
                    resave_skills[i].type == (int)SkillType.Buff4 ||
                    resave_skills[i].type == (int)SkillType.Buff8 ||
                    resave_skills[i].type == (int)SkillType.AvoidanceUp ||
                    resave_skills[i].type == (int)SkillType.CriticalUp ||
                    resave_skills[i].type == (int)SkillType.BeautyUp ||
                    resave_skills[i].type == (int)SkillType.AgiUp ||
                    resave_skills[i].type == (int)SkillType.PowUp ||
                    resave_skills[i].type == (int)SkillType.AvoidanceDown ||
                    resave_skills[i].type == (int)SkillType.DefUp ||
                    resave_skills[i].type == (int)SkillType.CriticalDown)
                {
                    continue;
                }
                resave_skills[i].turn--;
                if (resave_skills[i].turn <= 0)
                {
                    resave_skills.RemoveAt(i);
                }

            }
            return resave_skills;
        }
        /// <summary>
        /// 攻撃によって睡眠が解除される判定.
        /// </summary>
        /// <returns>The attack cure.</returns>
        /// <param name="resave_skills">Resave skills.</param>
        public static List<SkillData> SleepAttackCure(List<SkillData> resave_skills, int RandomManage)
        {
            // The caller supplies the roll. Any value below 25 wakes the fighter by removing every
            // Sleep entry; for example, 24 wakes and 25 keeps sleeping.
            if (resave_skills.Count <= 0 || !IsResaveSkill(resave_skills, SkillType.Sleep)) return resave_skills;

            if(RandomManage < 25)
            {
                // GetResaveSkills returns a separate list here, so draining it while removing from
                // resave_skills is valid.
                List<SkillData> sleep_skills = GetResaveSkills(resave_skills, SkillType.Sleep);
                while (sleep_skills.Count > 0)
                {
                    resave_skills.Remove(sleep_skills[0]);
                    sleep_skills.RemoveAt(0);
                }
            }
            return resave_skills;
        }
        /// <summary>
        /// 赤字追加.
        /// </summary>
        /// <returns>The resave skill.</returns>
        /// <param name="resave_skills">Resave skills.</param>
        /// <param name="skill">Skill.</param>
        public static List<SkillData> AddResaveSkill(List<SkillData> resave_skills, SkillData skill)
        {
            // A None skill is ignored, and the list is returned unchanged.
            if (skill.type == (int)SkillType.None) { }
            else if (skill.type == (int)SkillType.Barrier && IsResaveSkill(resave_skills, (SkillType)skill.type))
            {
                //バリア
                SkillData barrier_old = resave_skills.Where((s) => s.type == (int)SkillType.Barrier).First();
                // Only the first existing barrier is compared. A new barrier with a strictly
                // larger value replaces it; an equal or smaller one is discarded.
                if (barrier_old.value < skill.value)
                {
                    resave_skills.Remove(barrier_old);
                    resave_skills.Add(skill);
                }
            }
            else if (skill.type >=  (int)SkillType.CurePoison && skill.type <= (int)SkillType.CureAdmire)
            {
                //状態異常回復
                int cure_skill_type = skill.type - (int)SkillType.CurePoison + (int)SkillType.Poison;
                // The mapping works by offset: a cure type n places after CurePoison removes the
                // ailment n places after Poison. The cure itself is never added to the list.
                if (resave_skills.Exists((s) => s.type == cure_skill_type))
                {
                    //回復スキルとデバフが一致したらデバフを削除
                    List<SkillData> cure_skill_del = resave_skills.Where((s) => s.type == cure_skill_type).ToList();
                    while (cure_skill_del.Count > 0)
                    {
                        resave_skills.Remove(cure_skill_del[0]);
                        cure_skill_del.RemoveAt(0);
                    }
                }
                //毒回復は猛毒も解除
                cure_skill_type = (int)SkillType.DeadlyPoison;
                // CurePoison also clears DeadlyPoison, which is not reached through the offset
                // mapping.
                if (skill.type == (int)SkillType.CurePoison && resave_skills.Exists((s) => s.type == cure_skill_type))
                {
                    //回復スキルとデバフが一致したらデバフを削除
                    List<SkillData> cure_skill_del = resave_skills.Where((s) => s.type == cure_skill_type).ToList();
                    while (cure_skill_del.Count > 0)
                    {
                        resave_skills.Remove(cure_skill_del[0]);
                        cure_skill_del.RemoveAt(0);
                    }
                }
            }
            else if (skill.type >= (int)SkillType.AvoidanceDown && skill.type <= (int)SkillType.DefDown)
            {
                //対応する上昇効果が存在したら相殺して1つ削除
                int delete_skill_type = skill.type - (int)SkillType.AvoidanceDown + (int)SkillType.AvoidanceUp;
                // A down-type maps by offset to its up counterpart. If that counterpart exists,
                // exactly one copy is removed and the new debuff is not added, so the two cancel
                // out.
                if (resave_skills.Exists((s) => s.type == delete_skill_type))
                {
                    List<SkillData> delete_skill_del = resave_skills.Where((s) => s.type == delete_skill_type).ToList();
                    if (delete_skill_del.Count > 0)
                    {
                        resave_skills.Remove(delete_skill_del[0]);
                    }
                }
                else if (resave_skills.Exists((s) => s.type == skill.type))
                {
                    //同じ赤字が存在したらターン数をマージ
                    resave_skills = SkillCheckWithTurnUpdate(resave_skills, skill);

                }else{
                    //存在しなかったら単純追加
                    resave_skills.Add(skill);
                }
            }
            else if (skill.type >= (int)SkillType.AvoidanceUp && skill.type <= (int)SkillType.DefUp)
            {
                //対応する低下効果が存在したら相殺して1つ削除
                int delete_skill_type = skill.type - (int)SkillType.AvoidanceUp + (int)SkillType.AvoidanceDown;
                // This mirrors the down-type branch: an up-type first cancels one matching
                // down-type, then merges with an existing copy, and otherwise is added.
                if (resave_skills.Exists((s) => s.type == delete_skill_type))
                {
                    List<SkillData> delete_skill_del = resave_skills.Where((s) => s.type == delete_skill_type).ToList();
                    if (delete_skill_del.Count > 0)
                    {
                        resave_skills.Remove(delete_skill_del[0]);
                    }
                }
                else if (resave_skills.Exists((s) => s.type == skill.type))
                {
                    //同じ赤字が存在したらターン数をマージ
                    resave_skills = SkillCheckWithTurnUpdate(resave_skills, skill);
                }
                else
                {
                    //存在しなかったら単純追加
                    resave_skills.Add(skill);
                }
            }
            else if (resave_skills.Exists((s) => s.type == skill.type))
            {
                //同じ赤字
                resave_skills = SkillCheckWithTurnUpdate(resave_skills, skill);
            }
            else
            {
                // This point is reached only when no entry of the same type exists yet.
                // DeadlyPoison replaces every Poison entry, and a new Poison is ignored while
                // DeadlyPoison is present.
                if (skill.type == (int)SkillType.DeadlyPoison && resave_skills.Exists((s) => s.type == (int)SkillType.Poison) )
                {
                    //猛毒かつ毒が存在した場合は毒を削除して猛毒を入れる
                    List<SkillData> delete_skill_del = resave_skills.Where((s) => s.type == (int)SkillType.Poison).ToList();
                    while (delete_skill_del.Count > 0)
                    {
                        resave_skills.Remove(delete_skill_del[0]);
                        delete_skill_del.RemoveAt(0);
                    }
                    resave_skills.Add(skill);
                }
                else if (skill.type == (int)SkillType.Poison && resave_skills.Exists((s) => s.type == (int)SkillType.DeadlyPoison))
                {
                    //毒かつ猛毒が存在した場合は追加しない
                    return resave_skills;
                }else{
                    resave_skills.Add(skill);
                }
            }
            // Every path returns the same list instance, because SkillCheckWithTurnUpdate also
            // appends in place.
            return resave_skills;
        }

        /// <summary>
        /// 同じ赤字が存在したら、ターン比較を行い新しいターン数を追加.
        /// </summary>
        /// <param name="resave_skills">Resave skills.</param>
        /// <param name="skill">Skill.</param>
        private static List<SkillData> SkillCheckWithTurnUpdate(List<SkillData> resave_skills, SkillData skill)
        {
            // For types in the buff or debuff lists, every existing entry of the type and the new
            // one receive the largest turn among them, and the new entry is appended, so stacks
            // grow. Example: AgiUp at turn 2 plus a new AgiUp at turn 4 gives two entries at turn
            // 4; existing 5 with new 3 gives two at 5.
            int new_turn = skill.turn;
            //赤字コストの比較
            bool is_same_value = false;
            List<SkillType> skilltypelist = new List<SkillType>();
            // A fresh list is built on each call because GetBuffSkillTypeList appends rather than
            // replaces.
            GetBuffSkillTypeList(skilltypelist);
            foreach (SkillType skilltype in skilltypelist)
            {
                if (skill.type == (int)skilltype)
                {
                    for (int i = 0; i <  resave_skills.Count; i++)
                    {
                        if (resave_skills[i].type == skill.type &&
                            resave_skills[i].turn > new_turn)
                        {
                            new_turn = resave_skills[i].turn;
                        }
                    }
                    for (int i = 0; i < resave_skills.Count; i++)
                    {
                        if (resave_skills[i].type == skill.type)
                        {
                            resave_skills[i].turn = new_turn;
                        }
                    }
                    skill.turn = new_turn;
                    resave_skills.Add(skill);
                    is_same_value = true;
                    break;
                }
            }
            // The debuff pass runs only when the type matched no buff.
            if (is_same_value == false)
            {
                skilltypelist = new List<SkillType>();
                GetDeBuffSkillTypeList(skilltypelist);
                foreach (SkillType skilltype in skilltypelist)
                {
                    if (skill.type == (int)skilltype)
                    {
                        for (int i = 0; i < resave_skills.Count; i++)
                        {
                            if (resave_skills[i].type == skill.type &&
                                resave_skills[i].turn > new_turn)
                            {
                                new_turn = resave_skills[i].turn;
                            }
                        }
                        for (int i = 0; i < resave_skills.Count; i++)
                        {
                            if (resave_skills[i].type == skill.type)
                            {
                                resave_skills[i].turn = new_turn;
                            }
                        }
                        skill.turn = new_turn;
                        resave_skills.Add(skill);
                        is_same_value = true;
                        break;
                    }
                }
            }
            //その他の赤文字
            if (is_same_value == false)
            {
                // Types in neither list, such as AgiDown, are appended with their own turn and
                // without touching existing entries.
                resave_skills.Add(skill);
            }
            return resave_skills;
        }
        /// <summary>
        /// 毒ダメージを取得.
        /// </summary>
        /// <returns>The poison damage.</returns>
        /// <param name="resave_skills">Resave skills.</param>
        public static int GetPoisonDamage(List<SkillData> resave_skills)
        {
            // Stack counts don't matter; only presence counts, and DeadlyPoison takes precedence
            // over Poison. Lua elements 0 and 1 give the Poison range, 2 and 3 the DeadlyPoison
            // range. Example: 10 and 20 yield 10 to 19, because the int Random.Range excludes its
            // maximum.
            if (resave_skills.Count <= 0) return 0;
            List<SkillData> poison_skills = resave_skills.Where((s) => s.type == (int)SkillType.Poison).ToList();
            List<SkillData> poison_deadly_skills = resave_skills.Where((s) => s.type == (int)SkillType.DeadlyPoison).ToList();;

            int damage = 0;
            if (poison_deadly_skills.Count > 0)
            {
                LuaResult = new object[0];
                LuaResult = Controller_.env.GetFunction("GetPoisonDamage").Call();
                int deadly_min = Convert.ToInt32(LuaResult[2]);
                int deadly_max = Convert.ToInt32(LuaResult[3]);
                damage = UnityEngine.Random.Range(deadly_min, deadly_max);
            }else if (poison_skills.Count > 0)
            {
                LuaResult = new object[0];
                LuaResult = Controller_.env.GetFunction("GetPoisonDamage").Call();
                int poison_min    = Convert.ToInt32(LuaResult[0]);
                int poison_max    = Convert.ToInt32(LuaResult[1]);
                damage = UnityEngine.Random.Range(poison_min, poison_max);
            }
            return damage;
        }
        /// <summary>
        /// 優先度(ソート用)
        /// </summary>
        /// <returns>The priority.</returns>
        /// <param name="skill">Skill.</param>
        public static int GetPriority(SkillData skill)
        {
            // Barrier gets 0, skill id 190 gets 2, and everything else gets 1, so an ascending
            // sort puts barriers first and id 190 last.
            int priority = 1;
            if (skill.type == (int)SkillType.Barrier)
            {
                priority = 0;          //バリア展開を先に使う
            }
            else if (skill.id == 190)
            {
                priority = 2;   //ラストレイン
            }
            else
            {
                priority = 1;
            }
            return priority;
        }
		/// <summary>
		/// バフ赤字の値を取得
		/// </summary>
		/// <returns>The buff value.</returns>
		/// <param name="resave_skills">Resave skills.</param>
		/// <param name="type">Type.</param>
		public static int GetBuffValue(List<SkillData> resave_skills, SkillType type)
		{
			// The number of stacks sent to Lua is capped at MAX. Example: three AgiUp entries
			// count as 2.
			const int MAX = 2;
			// A null or empty list gives 0 without calling Lua, and so does a list with no entry
			// of the type.
			if (resave_skills == null || resave_skills.Count <= 0) return 0;
			int count = GetResaveSkills(resave_skills, type).Count;
			count = Mathf.Clamp(count, 0, MAX);
            int value = 0;
            if (count <= 0) return value;
            
			LuaResult = new object[0];
			// Lua receives the type id and the capped count and returns the value in element 0.
			LuaResult = Controller_.env.GetFunction("GetBuffValue").Call((int)type, count);

			value = Convert.ToInt32(LuaResult[0]);
            
			return value;

		}

    }
}
