/*
 * Turns a battle server response into the client's turn stacks and builds the classmate attack
 * action. ToStack walks each turn's actions, skills, actions and reactions, copying fields,
 * turning integer flags into booleans and clamping ids into enum ranges. It then appends
 * end-of-turn and parameter entries. Along the way it writes positive classmate reaction damage
 * into the shared battle_environment.classmate_damage. SetClassmateAttack reads that value and
 * resets it to zero, so ToStack has to run first for that attack to carry damage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Academy.GameData;
using Academy.Skill;

namespace Academy
{
  namespace ArcanaBattle
  {
    /// <summary>
    /// サーバ情報をスタックに変換
    /// </summary>
    public class APIresponseToStack
    {
      public APIresponseToStack()
      { }

      /// <summary>
      /// サーバ情報をスタックに変換
      /// </summary>
      public List<Academy.GameData.BattleTurnStack> ToStack(API.BattleResponseV2 rv2)
      {
        // A null response yields null rather than an empty list, so callers must check the result.
        if (rv2 == null)
        {
          Debug.LogWarning("APIresponseToStack:rv2 is null");
          return null;
        }
        List<Academy.GameData.BattleTurnStack> stack_list = new List<BattleTurnStack>();

        for (var t = 0; t < rv2.all_stack.Count; t++)
        {
          var turn_stack = new Academy.GameData.BattleTurnStack();
          // Starts false and becomes true if any action in this turn has is_rollback above 0.
          turn_stack.is_rollback = false;

          // A turn whose action list is null is dropped entirely, including its end and parameter
          // stacks, so the result can have fewer entries than all_stack.
          if (rv2.all_stack[t].action_stack == null) { continue; }

          var action_count = rv2.all_stack[t].action_stack.Count;

          for (var a = 0; a < action_count; a++)
          {

            if (rv2.all_stack[t].action_stack[a] == null) { continue; }

            var action_stack = new Academy.GameData.BattleTurnActionStack();

            action_stack.id = rv2.all_stack[t].action_stack[a].id;
            // Out-of-range ids are pinned to the range ends: a negative id becomes 0, and any id
            // above CLASSMATE_SKILL becomes CLASSMATE_SKILL, which then also sets classmate_flag.
            action_stack.id = Mathf.Clamp(action_stack.id, 0, (int)BattleActionType.CLASSMATE_SKILL);

            bool classmate_flag = false;
            // classmate_flag is taken from this clamped id before the skill loop may overwrite
            // action_stack.id, so it still reflects the original action type for every skill,
            // action and reaction below.
            if (action_stack.id == (int)(BattleActionType.CLASSMATE_SKILL))
            {
              classmate_flag = true;
            }

            if (rv2.all_stack[t].action_stack[a].is_rollback > 0)
            {
              turn_stack.is_rollback = true;
            }

            //スキルチェンジ
            for (var st = 0; st < rv2.all_stack[t].action_stack[a].receive_skill_type.Count; st++)
            {
              var t_skill_data = new Academy.Skill.SkillData();
              t_skill_data.type = rv2.all_stack[t].action_stack[a].receive_skill_type[st].type;
              t_skill_data.turn = rv2.all_stack[t].action_stack[a].receive_skill_type[st].turn;

              action_stack.receive_skill_type.Add(t_skill_data.type);
            }

            //複数人スキルチェンジ
            if (rv2.all_stack[t].action_stack[a].t_receive_skills != null)
            {
              var target_receive_skill_count = rv2.all_stack[t].action_stack[a].t_receive_skills.Count;
              for (var ts = 0; ts < target_receive_skill_count; ts++)
              {
                var t_skill_data_list = new List<Academy.Skill.SkillData>();
                // A null or empty target entry still adds an empty list, so positions in
                // t_receive_skills keep matching positions in the server's list.
                if (rv2.all_stack[t].action_stack[a].t_receive_skills[ts] != null && rv2.all_stack[t].action_stack[a].t_receive_skills[ts].Count > 0)
                {
                  foreach (var temp in rv2.all_stack[t].action_stack[a].t_receive_skills[ts])
                  {
                    var t_skill_data = new Academy.Skill.SkillData();
                    t_skill_data.type = temp.type;
                    t_skill_data.turn = temp.turn;
                    t_skill_data_list.Add(t_skill_data);
                  }

                  action_stack.t_receive_skills.Add(t_skill_data_list);
                }
                else
                {
                  action_stack.t_receive_skills.Add(t_skill_data_list);
                }
              }

              if (action_stack.t_receive_skills.Count < 4)
              {
                var empty_list = new List<SkillData>();
                var sub = action_stack.t_receive_skills.Count - 1;
                for (int loop_count = sub; loop_count < BattleConst.PartyCount; loop_count++)
                {
                  action_stack.t_receive_skills.Add(empty_list);
                }
              }
            }

            var skill_count = rv2.all_stack[t].action_stack[a].skills.Count;
            for (var s = 0; s < skill_count; s++)
            {
              if (rv2.all_stack[t].action_stack[a].skills[s] == null) { continue; }

              var skill_stack = new Academy.GameData.BattleSkillStack();

              // When a skill's id differs from the current action id, the action id is replaced by
              // it and clamped between PLAYER_COUNTER_ATTACK and ENEMY_SKILL_B; with several
              // skills, the last differing one decides the action id.
              if (rv2.all_stack[t].action_stack[a].skills[s].id != action_stack.id)
              {
                action_stack.id = rv2.all_stack[t].action_stack[a].skills[s].id;
                
                action_stack.id = (int)Mathf.Clamp((int)action_stack.id, (int)BattleActionType.PLAYER_COUNTER_ATTACK, (int)BattleActionType.ENEMY_SKILL_B);
              }
              
              // Integer flags from the server become booleans as value > 0, so zero and negative
              // values both mean false; the same rule is used for buff_only_hit, avoid and
              // critical below.
              if (rv2.all_stack[t].action_stack[a].skills[s].use_special_skill > 0)
              {
                skill_stack.use_special_skill = true;
              }
              else
              {
                skill_stack.use_special_skill = false;
              }

              var action_list_stack_count = rv2.all_stack[t].action_stack[a].skills[s].actions.Count;
              for (var ac = 0; ac < action_list_stack_count; ac++)
              {
                if (rv2.all_stack[t].action_stack[a].skills[s].actions[ac] == null) { continue; }

                var action_list_stack = new Academy.GameData.BattleActionStack();
                action_list_stack.skill_id = rv2.all_stack[t].action_stack[a].skills[s].actions[ac].skill_id;

                // Classmate actions use BattleConst.ClassmateSkillId in place of whatever skill id
                // the server sent.
                if (classmate_flag)
                {
                  action_list_stack.skill_id = BattleConst.ClassmateSkillId;
                }

                // Every action under a special skill gets skill_num SPECIAL; otherwise skill_num
                // is not set here.
                if (skill_stack.use_special_skill)
                {
                  action_list_stack.skill_num = (int)BattleSkillType.SPECIAL;
                }

                var reactions_stack_count = rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions.Count;
                for (var re = 0; re < reactions_stack_count; re++)
                {
                  var reaction_stack = new Academy.GameData.BattleReactionStack();
                  reaction_stack.id = rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].id;
                  // Reaction ids are clamped into the participant range PLAYER_0_ to ENEMY_0_.
                  reaction_stack.id = Mathf.Clamp(reaction_stack.id, (int)BattleParticipantType.PLAYER_0_, (int)BattleParticipantType.ENEMY_0_);

                  reaction_stack.fix_damage = rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].fix_damage;

                  // Each positive classmate reaction damage overwrites the shared value, so with
                  // several such reactions the last one wins; a zero damage leaves the earlier
                  // value in place.
                  if (classmate_flag && reaction_stack.fix_damage > 0)
                  {
                    AppGameData.temporary.arcana_battle_container.battle_environment.classmate_damage = reaction_stack.fix_damage;
                  }

                  if (rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].buff_only_hit > 0)
                  {
                    reaction_stack.buff_only_hit = true;
                  }
                  else
                  {
                    reaction_stack.buff_only_hit = false;
                  }

                  // For classmate actions this overrides the server's flag and forces
                  // buff_only_hit to true.
                  if (classmate_flag)
                  {
                    reaction_stack.buff_only_hit = true;
                  }

                  if (rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].avoid > 0)
                  {
                    reaction_stack.avoid = true;
                  }
                  else
                  {
                    reaction_stack.avoid = false;
                  }

                  reaction_stack.add_skill_point = rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].add_skill_point;
                  reaction_stack.guard_atatus = rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].guard_atatus;
                  reaction_stack.barrier_damage = rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].barrier_damage;
                  reaction_stack.barriar_hp = rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].barriar_hp;

                  //強制クリティカル
                  if (rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].critical > 0)
                  {
                    reaction_stack.is_critical = true;
                  }
                  else
                  {
                    reaction_stack.is_critical = false;
                  }

                  // Each received skill is recorded twice: its type in receive_skill_type and its
                  // type and turn in r_receive_skills.
                  var bs_sc_stack_count = rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].r_receive_skills.Count;
                  for (var bs_sc = 0; bs_sc < bs_sc_stack_count; bs_sc++)
                  {
                    var t_skill_data = new Academy.Skill.SkillData();
                    t_skill_data.type = rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].r_receive_skills[bs_sc].type;
                    t_skill_data.turn = rv2.all_stack[t].action_stack[a].skills[s].actions[ac].reactions[re].r_receive_skills[bs_sc].turn;

                    reaction_stack.receive_skill_type.Add(t_skill_data.type);
                    reaction_stack.r_receive_skills.Add(t_skill_data);
                  }
                  action_list_stack.reactions.Add(reaction_stack);
                }

                skill_stack.actions.Add(action_list_stack);
              }

              action_stack.skills.Add(skill_stack);
            }
            turn_stack.action_stack.Add(action_stack);
          }

          //-----------------------------------
          //ターン終了時
          //-----------------------------------
          if (rv2.all_stack[t].end_stack != null)
          {

            var end_stack_count = rv2.all_stack[t].end_stack.Count;
            for (var e = 0; e < end_stack_count; e++)
            {
              var end_tate = new Academy.GameData.BattleEndStack();
              
              end_tate.id = rv2.all_stack[t].end_stack[e].id;
              
              // End entries are clamped into the participant range, unlike parameter entries
              // below, which are skipped when out of range.
              end_tate.id = Mathf.Clamp(end_tate.id, (int)BattleParticipantType.PLAYER_0_, (int)BattleParticipantType.ENEMY_0_);

              end_tate.end_skill_point = rv2.all_stack[t].end_stack[e].end_skill_point;
              end_tate.poison_damage = rv2.all_stack[t].end_stack[e].poison_damage;
              end_tate.poison_type = rv2.all_stack[t].end_stack[e].poison_type;

              turn_stack.end_stack.Add(end_tate);
            }
          }

          //------------------------------------
          //パラメータ
          //------------------------------------
          if (rv2.all_stack[t].param_stack != null)
          {

            var param_count = rv2.all_stack[t].param_stack.Count;
            for (var p = 0; p < param_count; p++)
            {

              if (rv2.all_stack[t].param_stack[p] == null) { continue; }


              var battle_id = rv2.all_stack[t].param_stack[p].battle_id;
              // Out-of-range battle ids are dropped rather than clamped, e.g. a battle_id above
              // ENEMY_0_ produces no parameter entry.
              if (battle_id < (int)BattleParticipantType.PLAYER_0_ || battle_id > (int)BattleParticipantType.ENEMY_0_)
              {
                continue;
              }

              var param = new ArcanaObject.Parameter();
              param.current_hp = rv2.all_stack[t].param_stack[p].current_hp;
              param.battle_id = rv2.all_stack[t].param_stack[p].battle_id;
              param.skip_round = rv2.all_stack[t].param_stack[p].skip_round;
              param.temp_hp_ = rv2.all_stack[t].param_stack[p].temp_hp_;
              param.max_hp_ = rv2.all_stack[t].param_stack[p].max_hp_;
              param.current_skill_point_ = rv2.all_stack[t].param_stack[p].current_skill_point_;
              param.temp_skill_point_ = rv2.all_stack[t].param_stack[p].current_skill_point_;
              // use_skill starts false for every converted parameter.
              param.use_skill = false;
              if (rv2.all_stack[t].param_stack[p].t_receive_skills != null && rv2.all_stack[t].param_stack[p].t_receive_skills.Count > 0)
              {
                var skill_receive_count = rv2.all_stack[t].param_stack[p].t_receive_skills.Count;
                for (var srs = 0; srs < skill_receive_count; srs++)
                {
                  var rv_skill = new Academy.Skill.SkillData();

                  rv_skill.type = rv2.all_stack[t].param_stack[p].t_receive_skills[srs].type;
                  rv_skill.turn = rv2.all_stack[t].param_stack[p].t_receive_skills[srs].turn;
                  param.t_receive_skills.Add(rv_skill);
                  // The same SkillData instance goes into both lists, so changing one entry's
                  // fields shows up in the other list too.
                  param.receive_skills.Add(rv_skill);
                }
              }

              turn_stack.param_stack.Add(param);
            }
          }

          stack_list.Add(turn_stack);
        }

        return stack_list;
      }

      /// <summary>
      /// 同期攻撃
      /// </summary>
      public BattleTurnActionStack SetClassmateAttack()
      {
        // Reading then zeroing classmate_damage consumes the damage stored by ToStack, so a second
        // call before the next ToStack builds an attack with 0 damage.
        var skill_id = BattleConst.ClassmateSkillId;
        var classmate_skill = SkillManager.GetClassmateSkill();
        var damage = AppGameData.temporary.arcana_battle_container.battle_environment.classmate_damage;
        AppGameData.temporary.arcana_battle_container.battle_environment.classmate_damage = 0;

        var action_stack = new BattleActionStack();
        action_stack.skill_num = 0;
        action_stack.skill_id = skill_id;
        action_stack.skill_difficulty = 100;
        action_stack.damage = damage;
        action_stack.damage_minimum = false;
        // The only target is ENEMY_0_, and the target type is derived from that participant and
        // the classmate skill.
        action_stack.target_type = SimulateCommon.GetTargetType((int)BattleParticipantType.ENEMY_0_, classmate_skill);
        action_stack.targets.Add((int)BattleParticipantType.ENEMY_0_);
        action_stack.damage_swing = 100;
        action_stack.priority = 0;

        var reaction_stack = new Academy.GameData.BattleReactionStack();
        reaction_stack.buff_only_hit = true;
        reaction_stack.id = (int)(BattleParticipantType.ENEMY_0_);
        reaction_stack.avoid = false;
        reaction_stack.arousal_probability = 0;
        reaction_stack.add_skill_point = 0;
        // The reaction repeats the stored damage as fixed damage and, like converted classmate
        // reactions, is marked buff_only_hit with avoid false.
        reaction_stack.fix_damage = damage;

        action_stack.reactions.Add(reaction_stack);


        var skill_stack = new Academy.GameData.BattleSkillStack();
        skill_stack.actions.Add(action_stack);

        // The result is one CLASSMATE_SKILL turn action wrapping one skill, one action and one
        // reaction.
        var turn_stack = new Academy.GameData.BattleTurnActionStack();
        turn_stack.id = (int)BattleActionType.CLASSMATE_SKILL;
        turn_stack.action_count = 1;
        turn_stack.skills.Add(skill_stack);

        return turn_stack;
      }

    }

  }// namespace ArcanaBattle
}// namespace Academy
