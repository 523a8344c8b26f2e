namespace Academy.ArcanaBattle
{
    using UnityEngine;
    using System.Linq;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.IO;
    using Academy.GameData;
    using Academy.Arcana;
    using Academy.Skill;

    /// <summary>
    /// Every per-slot list here shares one index scheme: slots below BattleType.enemy are party
    /// arcana, and enemy_id, player_id and classmait_id are the enemy, player and classmate slots.
    /// simulate_param_list_, turn_stacks_, arousals_ and base_seeds_ are all indexed this way,
    /// while randoms_ is indexed by RandmeName, so a new slot or stream has to be added to every
    /// list that uses the matching index.
    /// </summary>
    [AddComponentMenu("ArcanaBattle/BattleSimulate")]
    public class BattleSimulate : SimulateParameter
    {
        /// <summary>
        /// 乱数全体統制
        /// </summary>
        public enum RandmeName : int
        {
            /// <summary>
            /// Each value is both an index into randoms_ and an offset that GetBaseSeed adds to a
            /// slot's base seed, so the streams for one slot and turn all start from different
            /// seeds. With a base seed of 1234, Speed (value 14) seeds its stream with 1248 and
            /// SkillSelect (value 0) with 1234. Inserting a value in the middle shifts every later
            /// index and seed.
            /// </summary>
            SkillSelect = 0,       //スキル選択用乱数のindex
            DamageRange,           //ダメージの範囲用乱数のindex
            DamageSwing,           //ダメージの乱数のindex
            Critical,              //クリティカル判定用乱数のindex
            Debuff,                //状態異常判定用乱数のindex
            MinimumDamage,         //1ダメージ確定用展開のindex
            EnemySkillUse,         //魔王のスキル展開用乱数のindex
            Target,                //ターゲット判定用乱数のindex
            Miss,                  //ミス判定用乱数のindex
            Avoid,                 //回避判定用乱数のindex
            Arousal,               //各種ヤル気判定用乱数のindex
            AutoProphecy,          //予言判定用乱数のindex
            PriorAttack,           //先攻判定用乱数のindex
            Support,               //救援判定用乱数のindex
            Speed,                 //行動順用乱数のindex
            DamageSkillPointUp,    //ダメージを受けている時のスキルゲージ上昇用乱数のindex
            RoundSkillPointUp,     //ラウンド経過時のスキルゲージ上昇用乱数のindex
            GuardSkillChage,       //防御成功時のスキルゲージ上昇用乱数のindex
            ActionCount,           //行動回数抽選用乱数のindex
            Admire,                //メロメロ貫通判定用の乱数
            /// <summary>
            /// Count of streams. InitRandom creates exactly this many, and the reseeding loop in
            /// SimulateStart walks the same number with its literal num_d of 20.
            /// </summary>
            MaxNum,                //乱数数
        }

        private const int major_simulate_turn = 2;

        /// <summary>
        /// Min/max gauge-gain ranges per personality for four events: being hit, guarding, having a
        /// guard broken, and turn end. SetCommonValueFromLua fills all of them from four Lua arrays
        /// of six numbers each. GetDamageSkillPoint, GetDamageSkillPointOfGuard,
        /// GetDamageSkillPointOfGuardBroken and GetEndSkillPoint each pick one min/max pair by
        /// personality and draw between them.
        /// </summary>
        struct GetSkillPoint
        {
            /// <summary>
            /// 攻撃を受けてスキル上昇するポイント計算
            /// </summary>
            public int Damage_normal_min {get;set;}            //人格_通常 最小値
            public int Damage_normal_max {get;set;}            //人格_通常 最大値
            public int Damage_shortTemper_min {get;set;}       //人格_短気 最小値
            public int Damage_shortTemper_max {get;set;}       //人格_短気 最大値
            public int Damage_calm_min {get;set;}              //人格_温厚 最小値
            public int Damage_calm_max {get;set;}              //人格_温厚 最大値

            /// <summary>
            /// 防御に成功してスキル上昇するポイント計算
            /// </summary>
            public int Guard_normal_min {get;set;}             //人格_通常 最小値
            public int Guard_normal_max {get;set;}             //人格_通常 最大値
            public int Guard_shortTemper_min {get;set;}        //人格_短気 最小値
            public int Guard_shortTemper_max {get;set;}        //人格_短気 最大値
            public int Guard_calm_min {get;set;}               //人格_温厚 最小値
            public int Guard_calm_max {get;set;}               //人格_温厚 最大値

            /// <summary>
            /// ガードを破られてスキル上昇するポイント計算
            /// </summary>
            public int Guard_broken_normal_min {get;set;}      //人格_通常 最小値
            public int Guard_broken_normal_max {get;set;}      //人格_通常 最大値
            public int Guard_broken_shortTemper_min {get;set;} //人格_短気 最小値
            public int Guard_broken_shortTemper_max {get;set;} //人格_短気 最大値
            public int Guard_broken_calm_min {get;set;}        //人格_温厚 最小値
            public int Guard_broken_calm_max {get;set;}        //人格_温厚 最大値

            /// <summary>
            /// ターンエンド時にスキル上昇するポイント計算
            /// </summary>
            public int End_normal_min {get;set;}               //人格_通常 最小値
            public int End_normal_max {get;set;}               //人格_通常 最大値
            public int End_shortTemper_min {get;set;}          //人格_短気 最小値
            public int End_shortTemper_max {get;set;}          //人格_短気 最大値
            public int End_calm_min {get;set;}                 //人格_温厚 最小値
            public int End_calm_max {get;set;}                 //人格_温厚 最大値
        }



        /// <summary>
        /// A pending survival: the slot that GetSkillDamage left at 1 HP instead of killing it, and
        /// the index of the skill it happened in. SetSurvival turns each entry into a display
        /// action appended to that skill, then empties the list, so an entry lives for one skill at
        /// most.
        /// </summary>
        struct Surcicals
        {
            public int ID {get;set;}
            public int TargetSkillCount {get;set;}
        }

        //自動セレクト用定数
        private const int normal_skill_num = 7;
        /// <summary>
        /// Used as the full skill gauge (100) and as the 100 of many percentages in this class,
        /// such as genrand_N(0, max_skill_point) rolls, buff values divided by max_skill_point, and
        /// the neutral damage_swing value. Changing it changes both meanings at once.
        /// </summary>
        private const int max_skill_point = 100;
        /// <summary>
        /// Skill id of the basic attack. SimulateAttack falls back to it when no other slot yields
        /// targets, and only actions with this id can miss through ArcanaProperty.Miss.
        /// </summary>
        private const int normal_skill_id = 36;

        /// <summary>
        /// Indexed by ResetFlag. Any true entry makes the next SimulateStart discard every
        /// simulated turn and start again from the container's parameters; SimulateStart clears all
        /// entries as soon as it starts that rebuild.
        /// </summary>
        private List<bool> table_reset_ = new List<bool>();     //0:再抽選フラグ 1:救援フラグ　2:スキル再抽選フラグ 3:プレイヤースキル再抽選フラグ
        /// <summary>
        /// Number of turns that SetAction, SetEnd and SimulateStart fill. It also sizes every base
        /// seed list, which holds simulate_turn + 2 seeds per slot.
        /// </summary>
        private int simulate_turn = 15;                         //シミュレートするターン数
        /// <summary>
        /// Slot indices used throughout: enemy_id for the enemy, player_id for the player and
        /// classmait_id for the classmate; per-slot loops such as SetAction and SetEnd run over
        /// 0..enemy_id.
        /// </summary>
        private const int enemy_id = 4;                         //魔王のID
        private const int player_id = 5;                        //プレイヤーのID
        private const int classmait_id = 6;                     //クラスメイトのID
        /// <summary>
        /// Slot index of the special skill in an arcana's skill_data. It is also the point where
        /// SimulateAttack's slot search wraps back to 0, so ordinary slots are those below it.
        /// </summary>
        private const int special_skill = 6;                    //特技のスキル番号
        /// <summary>
        /// Deep copies of the container's skill items, rebuilt at the start of every simulated
        /// turn.
        /// </summary>
        public List<ArcanaBattleContainer.SkillItem> repair_playerskills_;
        public int repair_player_mp;

        /// <summary>
        /// Per-slot pre-drawn actions and turn-end entries; index t of a slot's action_stack is
        /// that slot's plan for simulated turn t.
        /// </summary>
        public List<TurnStackData> turn_stacks
        {
            get { return this.turn_stacks_; }
        }

        /// <summary>
        /// One speed order per simulated turn, aligned with full_stacks and shifted with it by
        /// SetStackOnec.
        /// </summary>
        public List<TurnActionOrder> action_order
        {
            get { return this.list_id_priority_; }
        }

        /// <summary>
        /// Holds the container's battle entry list itself, not a copy, so SetArcanaData writes
        /// straight through to the container. A null entry marks an empty slot, and many loops here
        /// skip or null out that slot.
        /// </summary>
        private List<BattleArcanaData> arcana_list_ = new List<BattleArcanaData>();
        /// <summary>
        /// Working parameters for the turn being simulated. A null entry mirrors an empty slot, and
        /// each turn's end state is cloned from here into full_stacks, so changes here never reach
        /// the live parameters until SetParamete copies them.
        /// </summary>
        private List<ArcanaObject.Parameter> simulate_param_list_ = new List<ArcanaObject.Parameter>();
        /// <summary>
        /// One pending-arousal flag per slot 0..enemy_id. GetSkillDamage sets it when a hit
        /// qualifies, and SetArousal consumes it after that slot's own action.
        /// </summary>
        private List<ArousalFlag> arousals_ = new List<ArousalFlag>();
        private bool is_arousal_ = false;
        /// <summary>
        /// Filled by GetSkillDamage while a skill resolves and emptied by SetSurvival at the end of
        /// that skill.
        /// </summary>
        private List<Surcicals> surcicals_ = new List<Surcicals>();
        /// <summary>
        /// Indexed by RandmeName. SetRandom replaces single streams with ones seeded from a slot
        /// and turn, and SimulateStart reseeds the rest from UnityEngine.Random every turn.
        /// </summary>
        private List<SimulateCommon.Rand> randoms_ = new List<SimulateCommon.Rand>();
        /// <summary>
        /// Per-slot list of base seeds, one per upcoming turn. GetBaseSeed reads [slot][turn], and
        /// UsedBaseSeed drops the front entry when a turn is consumed, so turn 0 always refers to
        /// the next turn to be shown.
        /// </summary>
        private List<List<int>> base_seeds_ = new List<List<int>>();
        /// <summary>
        /// Once either flag is true, IsBattleEnd returns true immediately; SimulateStart clears
        /// both when it rebuilds the timeline.
        /// </summary>
        private bool is_player_win_ = false;                //表示上プレイヤーが勝利するかを判定
        private bool is_enemy_win_ = false;                 //表示上プレイヤーが敗北するかを判定
        /// <summary>
        /// True only while the first simulated turn replays a correctly predicted enemy action.
        /// SimulateStart resets it after each turn, so later turns use fresh draws.
        /// </summary>
        public bool ProphecyResult = false;                 //予言の結果
        public int random_seed = 0;                         //リザルト乱数

        /// <summary>
        /// Must be assigned before Initialize, which calls Lua functions through Controller_.env;
        /// GetSkillDamage and SimulateStart read it too.
        /// </summary>
        public ArcanaBattleController Controller_{ get; set;}

        /// <summary>
        /// Re-read from the container on every access, so it follows any change to the battle type.
        /// </summary>
        bool is_major
        {
            get{
                bool is_legendBattle = false;
                if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Major){
                    is_legendBattle = true;
                }
                return is_legendBattle;
            }
        }

        #region スキル全体統制
        /// <summary>
        /// Turn being assembled by SimulateStart or OpeningArousal; it is added to full_stacks or
        /// to the container once complete.
        /// </summary>
        BattleTurnStack battle_stack_;
        /// <summary>
        /// Saved player action for ReloadPlayerSkill; null when nothing is saved.
        /// </summary>
        BattleTurnActionStack reseve_player_action_;
        /// <summary>
        /// First-strike side copied from the container by SetPriorAttack. Only the next simulated
        /// turn records it as preemptiveAttack, after which it is reset to 0.
        /// </summary>
        int battle_prior_ = 0;

        bool is_back_skill = false;         //誘惑流し発動フラグ
        int use_back_skill_arcana = 0;      //誘惑流し発動した魔道具

        bool is_support_flg = false;
        int is_support_index = 0;
        #endregion

        /// <summary>
        /// LUAからの計算結果格納用
        /// </summary>
        object[] LuaResult = new object[]{};

        /// <summary>
        /// 魔王がLUAの使用有無
        /// </summary>
        public bool is_Lua = false;

        /// <summary>
        /// 乱数決定用定数
        /// </summary>
        int damage_swing_critical_min = 100;
        /// <summary>
        /// All four swing bounds default to 100, which means no swing at all until
        /// SetCommonValueFromLua loads the real ranges.
        /// </summary>
        int damage_swing_critical_max = 100;
        int damage_swing_min          = 100;
        int damage_swing_max          = 100;

        /// <summary>
        /// ヤル気係数
        /// </summary>
        int arousal_pow_up   = 50;
        /// <summary>
        /// Arousal raises power by arousal_pow_up percent of damage, defence by arousal_def_up
        /// percent of default defence and beauty by arousal_beauty_up percent of default beauty;
        /// Lua overwrites all three.
        /// </summary>
        int arousal_def_up   = 100;
        int arousal_beauty_up = 100;

        /// <summary>
        /// スキルゲージチャージ係数
        /// </summary>
        int damage_guard_cond_of_charge = 1;
        /// <summary>
        /// GetSkillDamage grants guard gauge only when damage reaches damage_guard_cond_of_charge,
        /// and hit gauge only when unguarded damage reaches this value.
        /// </summary>
        int damage_min_cond_of_charge = 10;

        /// <summary>
        /// ヤル気条件確認値（%）
        /// </summary>
        int arousal_hp_percent = 40;
        /// <summary>
        /// A hit starts arousal when it deals at least arousal_hp_percent of max HP and leaves
        /// between 1 HP and arousal_hp_limit percent of max HP. With 1000 max HP and 900 current, a
        /// 400 hit leaving 500 does not qualify; with 450 current, the same hit leaving 50 does.
        /// </summary>
        int arousal_hp_limit = 10;

        /// <summary>
        /// スキルゲージ上昇数本体
        /// </summary>
        GetSkillPoint skillpoint_ = new GetSkillPoint();

        /// <summary>
        /// Read from an arcana's action_type, or enemy_actiont_ype for the enemy slot, to pick
        /// GetSkillOnec's slot draw. Only Saka weights the draw; every other value uses the uniform
        /// Heichi draw.
        /// </summary>
        public enum ActionType : int
        {
            Heichi = 0,     //平地
            Saka = 1,       //坂
            Gake = 2,       //崖
            Kaidan = 3,     //階段
            Kaiten_A = 4,   //回転Ａ
            Kaiten_B = 5,   //回転Ｂ
            Kaiten_C = 6,   //回転Ｃ
        }

        public enum RoundSkipType : int
        {
            /// <summary>
            /// Written by a successful resuscitation. On that slot's next action SimulateStart
            /// turns it into one skipped round shown with the Death type.
            /// </summary>
            DieSkip = -2,   //死亡を示す特殊値
        }

        /// <summary>
        /// カスタム時再抽選する種類
        /// </summary>
        public enum ResetFlag : int
        {
            /// <summary>
            /// Each value indexes table_reset_; MaxNum is the number of flags Initialize creates.
            /// </summary>
            ContinueFlag = 0,   //連戦再抽選フラグ
            SupportFlag,        //救援再抽選フラグ
            SkillFlag,          //スキルの再抽選フラグ
            PlayerSkillFlag,    //プレイヤースキルの再抽選フラグ
            MaxNum,             //フラグ数
        }

        /// <summary>
        ///  BattleSimulate初期化
        /// </summary>
        public void Initialize()
        {
            // Keeps the container's list by reference, so later changes to the entries are visible
            // here.
            arcana_list_ = AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list;

            // One false flag per ResetFlag. Callers index table_reset_ directly, so this list has
            // to exist before any setter or SimulateStart runs.
            for (int i = 0; i < (int)ResetFlag.MaxNum; i++)
            {
                table_reset_.Add(false);
            }

            // Arousal flags for slots 0..enemy_id, each with an id matching its list position.
            for (int i = 0; i <= (int)enemy_id; i++)
            {
                ArousalFlag arousal = new ArousalFlag();
                arousal.arousal = false;
                arousal.id = i;
                arousals_.Add(arousal);
            }

            // Loads swing ranges, arousal coefficients, charge thresholds and gauge ranges from
            // Lua; Controller_ and its env must already be set or this call fails.
            SetCommonValueFromLua();

            // Streams and seeds are created before the resume check, so a resumed battle still has
            // them for later draws.
            InitRandom();
            InitSeed();

            // A resume_state of 2 or more stops here, leaving turn_stacks_ empty and skipping the
            // first-strike draw.
            if (AppGameData.temporary.arcana_battle_container.resume_state >= 2) { return; }

            // Copies the battle type from the container for later checks.
            battle_type = AppGameData.temporary.arcana_battle_container.battle_environment.battle_type;

            //ターンエントリ
            for (int i = 0; i <= (int)player_id; i++)
            {
                // Creates entries for slots 0..player_id, six in all; the entry at classmait_id is
                // added only by the major branch below.
                TurnStackData turnStack = new TurnStackData();
                turn_stacks_.Add(turnStack);
            }

            //大魔王戦用にリストを追加
            if(is_major == true)
            {
                TurnStackData turnStack = new TurnStackData();
                turn_stacks_.Add(turnStack);
            }

            // Non-major battles draw the first-strike side now; SetPrior writes it into the
            // container, where SetPriorAttack later picks it up.
            if (is_major == false) { SetPrior(); }
        }

        /// <summary>
        /// 魔道具入れ替えをデータに反映させる
        /// </summary>
        public void SetChangeArcanaData(BattleArcanaData arcana, int index)
        {
            // The swapped arcana is written into the shared entry list, the simulated turns are
            // dropped, and table_reset_[1] (SupportFlag) forces SimulateStart to rebuild every
            // turn before the resume snapshot is saved.
            SetArcanaData(arcana,index);

            ResetTable(false);
            table_reset_[1] = true;

            SimulateStart();
            ArcanaBattleResume.BattleSave(BattleResumeState.Battle);
        }

        public void SetPriorAttack()
        {
            // The container value is consumed once: it is read and then reset to 0, so a second
            // call does nothing.
            battle_prior_ = AppGameData.temporary.arcana_battle_container.prior;
            AppGameData.temporary.arcana_battle_container.SetPrior(0);
            switch ((TargetType)battle_prior_)
            {
                case TargetType.player:
                    // ResetTable(false) drops the simulated turns; ActionOrder(1) makes sure
                    // orders exist for turns 0 and 1, then turn 0 keeps every actor except the
                    // enemy, so the enemy does not act in that turn.
                    ResetTable(false);
                    ActionOrder(1);
                    list_id_priority_[0].datas = list_id_priority_[0].datas.Where(a => a.id != (int)BattleArcanaData.BattleType.enemy).ToList();
                    break;
                case TargetType.enemy:
                    ResetTable(false);
                    ActionOrder(1);
                    // Turn 0 keeps only the enemy, so nobody else acts in it.
                    list_id_priority_[0].datas = list_id_priority_[0].datas.Where(a => a.id == (int)BattleArcanaData.BattleType.enemy).ToList();
                    break;
                case TargetType.none:
                    break;
            }
        }

        public void SetVictory()
        {
            // Publishes every simulated turn, and the last turn's parameter list becomes the
            // container's parameter list; SetParamete then writes that list's values onto its own
            // entries.
            AppGameData.temporary.arcana_battle_container.battle_stack = full_stacks;
            AppGameData.temporary.arcana_battle_container.arcana_params = full_stacks[full_stacks.Count - 1].param_stack;
            SetParamete(AppGameData.temporary.arcana_battle_container.arcana_params);
        }

        public void SetSupport()
        {
            // Clears the speed orders so ActionOrder rebuilds them, and flags a full rebuild for
            // the next SimulateStart.
            list_id_priority_.Clear();
            ResetTable(false);
            table_reset_[(int)ResetFlag.SupportFlag] = true;
        }

        public void Continue()
        {
            // Drops the simulated turns and raises ContinueFlag so the next SimulateStart rebuilds
            // from the current parameters.
            ResetTable(false);
            table_reset_[(int)ResetFlag.ContinueFlag] = true;
            // Clears the forced special-skill request of every party slot, so SimulateStart does
            // not see a pending special after a continue.
            for (int i = 0; i < (int)BattleArcanaData.BattleType.enemy; i++)
            {
                AppGameData.temporary.arcana_battle_container.arcana_params[i].use_skill = false;
            }
        }

        public void ResetTable(bool first_table_resarve)
        {
            // When the enemy slot has no pre-drawn actions nothing has been simulated yet, so
            // there is nothing to reset.
            if (turn_stacks_[enemy_id].action_stack.Count <= 0) { return; }

            // Saves the first pre-drawn action of slots 0..player_id before everything is cleared,
            // so the current turn's choices can be kept.
            List<TurnStackData> table_resaves = new List<TurnStackData>();
            for (int i = 0, max = (int)player_id + 1; i < max; i++)
            {
                table_resaves.Add(new TurnStackData());
                if (turn_stacks_[i].action_stack.Count > 0)
                { table_resaves[i].action_stack.Add(turn_stacks_[i].action_stack[0]); }
            }
            // Clears actions and end stacks of every slot, including a classmate entry, and all
            // simulated turns.
            for (int i = 0; i < turn_stacks_.Count; i++)
            {
                turn_stacks_[i].action_stack.Clear();
                turn_stacks_[i].end_stack.Clear();
            }
            full_stacks.Clear();

            // With false the cleared lists stay in place. With true, turn_stacks_ is replaced by
            // the saved list of player_id + 1 entries, each holding at most its first action and
            // no end stack.
            if (first_table_resarve == false) { return; }
            turn_stacks_ = table_resaves;
        }

        public int GetVictoryPercentage()
        {
            // Simulates lazily: a first call with no turns runs SimulateStart and saves resume
            // data. Otherwise it returns the value last set by IsBattleEnd, which is -1 when the
            // turn budget ran out with no winner.
            if (full_stacks.Count <= 0)
            {
                this.SimulateStart();
                ArcanaBattleResume.BattleSave(BattleResumeState.Battle);
            }
            return victory_percentage_;
        }

        /// <summary>
        /// 劇中ヤル気シミュレート
        /// </summary>
        public void OpeningArousal()
        {
            // Resumed battles keep their stored state, so no opening arousal is drawn.
            if(AppGameData.temporary.arcana_battle_container.resume_state >= 2)
            { return; }

            //プレイヤーレベルが規定以下なら何もしない
            if(GameSystem.user.parameter.level < 5){
                return;                
            }

            // InitRandom and InitSeed only add missing entries, so existing streams keep their
            // state and only absent seeds are created.
            InitRandom();
            InitSeed();

            //現在の体力等の取得。ここでは仮のパラメータに格納する
            List<ArcanaObject.Parameter> params_ = new List<ArcanaObject.Parameter>();
            // params_ is the container's list itself, so HP and skills changed below are written
            // straight into the live parameters.
            params_ = AppGameData.temporary.arcana_battle_container.arcana_params;

            battle_stack_ = new BattleTurnStack();

            // Only party slots can arouse at the opening; empty slots are skipped.
            for (int i =0; i < (int)BattleArcanaData.BattleType.enemy;i++)
            {
                if(null == GetArcanaData(i)){
                    continue;
                }

                BattleArcanaData arcana_ = GetArcanaData(i);
                int arousalup_ = 0;
                // ArcanaProperty.OpeningArousal adds a bonus to the arcana's own opening_arousal
                // chance.
                arousalup_ = ArcanaProperty.OpeningArousal(arcana_);

                // randoms_[10] is the Arousal stream. With opening_arousal 20 and a bonus of 10,
                // the arcana arouses when the draw from genrand_N(0, 100) is below 30.
                int prob = randoms_[10].genrand_N(0, max_skill_point);
                arousals_[i].arousal = 
                    GetArcanaData(i).opening_arousal + arousalup_ > prob;    //ヤル気発動するか判定
                if(arousals_[i].arousal == true)
                {
                    arousals_[i].arousal = true;                            //ヤル気を再度アクティブに

                    // The draw, the stream seed and its draw count are stored on the display
                    // action so the outcome can be reproduced when shown.
                    BattleTurnActionStack action_arousal_ = GetArousalAction(i);//ヤル気スキル取得
                    action_arousal_.skills[0].actions[0].reactions[0].arousal_probability = 
                                            prob;   //決定したヤル気有無を反映
                    action_arousal_.skills[0].actions[0].reactions[0].arousal_seed = randoms_[10].seed;
                    action_arousal_.skills[0].actions[0].reactions[0].arousal_seed_count = randoms_[10].count;

                    // hpup_ is the amount healed by filling HP, kept for the display reaction.
                    int hpup_ = params_[i].GetMaxHp() - params_[i].current_hp;
                    params_[i].current_hp = params_[i].GetMaxHp();      //HPを最大値に変更

                    // The arousal skill gets one extra turn of duration and goes into both the
                    // live held skills and t_receive_skills.
                    SkillData arousal_skill = new SkillData();
                    arousal_skill = SkillManager.GetArousalSkill();     //スキル情報（ヤル気）取得
                    arousal_skill.turn++;
                    params_[i].receive_skills.Add(arousal_skill);
                    params_[i].t_receive_skills.Add(arousal_skill);

                    // For each held skill, its type is appended once for every held skill of that
                    // type, so a type held twice appears four times in the display list.
                    for (int j = 0; j < params_[i].receive_skills.Count; j++)
                    {
                        for(int k = SkillManager.GetResaveSkills(params_[i].receive_skills, (SkillType)params_[i].receive_skills[j].type).Count, l = 0; l < k; l++)
                        {
                            action_arousal_.receive_skill_type.Add(params_[i].receive_skills[j].type);
                        }
                    }
                    action_arousal_.id = i;                             //ヤル気が発動する魔道具を登録

                    // One reaction per parameter slot. Only the arousing slot gets the negative
                    // fix_damage (a heal of hpup_) and the arousal skill; the others stay empty.
                    List<BattleReactionStack> reactions = new List<BattleReactionStack>();
                    
                    BattleReactionStack reaction = new BattleReactionStack();
                    for (int j = 0; j < params_.Count; j++)
                    {
                        reaction = new BattleReactionStack();
                        reaction.id = j;
                        if (j == i)
                        {
                            reaction.fix_damage = -hpup_;    //ヤル気が発動する魔道具の時だけ増加値を登録
                            reaction.r_receive_skills.Add(arousal_skill);
                            reaction.receive_skill_type.Add(arousal_skill.type);
                            reaction.buff_only_hit = true;
                        }
                        action_arousal_.skills[0].actions[0].reactions.Add(reaction);
                    }

                    battle_stack_.action_stack.Add(action_arousal_);
                }
                // The flag is cleared whether or not arousal fired, so nothing is left pending for
                // SetArousal.
                arousals_[i].arousal = false;                           //ダメージアクションが無くなるので、ヤル気解除

            }
            
            // If anyone aroused, this opening becomes the only stored turn: current parameters are
            // attached, earlier simulated turns are dropped, and SkillFlag forces SimulateStart to
            // rebuild from the raised HP.
            if(battle_stack_.action_stack.Count > 0)
            {
                for (int i = 0; i < params_.Count; i++)
                {
                    battle_stack_.param_stack.Add(params_[i]);                      //能力情報セット
                }

                full_stacks.Clear();
                AppGameData.temporary.arcana_battle_container.battle_stack.Clear();
                AppGameData.temporary.arcana_battle_container.battle_stack.Add(battle_stack_);
                
                table_reset_[(int)ResetFlag.SkillFlag] = true;            //ヤル気が発動するので再計算フラグを登録
            }
        }

        /// <summary>
        /// 予言自動発動判定
        /// </summary>
        public bool AutoProphecyAuthority()
        {
            // Reads the enemy's actions in the next simulated turn, so full_stacks must hold at
            // least one turn.
            List<BattleTurnActionStack> actions = full_stacks[0].action_stack.Where(a => a.id == (int)BattleArcanaData.BattleType.enemy).ToList();

            List<ArcanaObject.Parameter> params_ = AppGameData.temporary.arcana_battle_container.arcana_params;
            //魔王が行動しない&効かないスキルがあるなら、発動しない
            if (actions.Count <= 0 ||
                params_[(int)BattleArcanaData.BattleType.enemy].receive_skills.Exists(s => s.type == (int)SkillType.Admire) == true ||
                params_[(int )BattleArcanaData.BattleType.enemy].receive_skills.Exists(s => s.type == (int)SkillType.Paralysis) == true ||
                params_[(int )BattleArcanaData.BattleType.enemy].receive_skills.Exists(s => s.type == (int)SkillType.Threat) == true ||
                params_[(int )BattleArcanaData.BattleType.enemy].receive_skills.Exists(s => s.type == (int)SkillType.Curse) == true ||
                params_[(int )BattleArcanaData.BattleType.enemy].receive_skills.Exists(s => s.type == (int)SkillType.Sleep) == true)
            {
                return false;
            }
            
            float prob_ = 
                ((float)GameSystem.user.parameter.prophecy * 0.04f) + 10.0f;//予言値の4%＋10%
            // With a prophecy stat of 500 the chance is 500 × 0.04 + 10 = 30, compared with a draw
            // from genrand_N(0.0f, 100.0f) on the AutoProphecy stream (index 11).
            return prob_ > randoms_[11].genrand_N(0.0f, 100.0f);
        }
        
        public int SetProphecyQueue(bool is_right)
        {
            //幸運による補正（予言成否判定）
            int clumpMinValue = Mathf.FloorToInt(50 +
            GameSystem.user.parameter.prophecy * 0.1f +
            GameSystem.user.parameter.protection * 0.05f);
            // With prophecy 200 and protection 100 the floor is 50 + 20 + 5 = 75; the clamp keeps
            // it within 0..90.
            clumpMinValue = Mathf.Clamp(clumpMinValue, 0, 90);      //予言成功率下限・上限

            //予言の成否だけ決定
            int rand_ = -1;
            // A forced-correct call uses 100. Otherwise the value is drawn from the floor upward,
            // so a higher floor raises the chance that it beats the second draw.
            if(is_right == true)
            { rand_ = max_skill_point; }
            else
            { rand_ = randoms_[11].genrand_N(clumpMinValue, max_skill_point); }
            // Success needs the value to exceed a second draw from genrand_N(0, 100) on the same
            // stream; 100 wins whenever that draw is below 100.
            is_right = rand_ > randoms_[11].genrand_N(0, max_skill_point);

            BattleTurnActionStack action_;
            if(is_right == true)
            {
                // The enemy's first-turn action is deep-copied, so later simulation cannot change
                // the stored prophecy; it is null when the enemy has no action in that turn.
                ProphecyResult = true;
                if(full_stacks[0].action_stack.Exists(a => a.id == (int)BattleArcanaData.BattleType.enemy))
                {
                    action_ = full_stacks[0].action_stack.Where(a => a.id == (int)BattleArcanaData.BattleType.enemy).ToList()[0];
                    action_ = BattleSimulate.CopyUtility.DeepCopy(action_);     //コピーしておく
                }
                else
                {
                    action_ = null;
                }

            }
            else
            {
                // A wrong prophecy re-clones the live parameters and draws a new enemy action for
                // turn 0, resolving it at once with SimulateAttack on the clones.
                ProphecyResult = false;
                simulate_param_list_ = new List<ArcanaObject.Parameter>();
                for (int i = 0; i <= (int)enemy_id; i++)
                {
                    if(null == GetArcanaData(i))
                    {
                        simulate_param_list_.Add(null);
                        continue;
                    }
                    simulate_param_list_.Add(AppGameData.temporary.arcana_battle_container.arcana_params[i].Clone());
                }

                // Turn 0 becomes turn 0 again inside GetSkillOnec, which shifts and clamps the
                // turn.
                action_ = GetTurnActionOnec((int)BattleArcanaData.BattleType.enemy, 0);
                SimulateAttack(action_);
            }

            // The action, or null, is stored for SimulateAttack and SimulateReaction to replay
            // while ProphecyResult is true.
            AppGameData.temporary.arcana_battle_container.prophecy_turn_action = action_;
            AppGameData.temporary.arcana_battle_container.prophecy_nope = !ProphecyResult;
            // Returns the value used in the comparison, not the success flag.
            return rand_;
        }

        public BattleTurnStack GetNextTurnData()
        {
            // The next turn to show; full_stacks must not be empty.
            return full_stacks[0];
        }

        public void SetStackOnec()
        {
            // Publishes only the next turn and applies its end parameters to the live ones.
            AppGameData.temporary.arcana_battle_container.battle_stack.Clear();
            AppGameData.temporary.arcana_battle_container.battle_stack.Add(full_stacks[0]);

            // Drops the used base seed of each slot, so the seeds stay aligned with the new turn
            // 0.
            UsedBaseSeed();
            SetParamete(full_stacks[0].param_stack);

            // Every per-turn list loses its front entry together: full_stacks, list_id_priority_,
            // enemy_skill_wait_turns_ and each slot's action and end stacks, keeping index 0 as
            // the next turn in all of them.
            full_stacks.RemoveAt(0);
            list_id_priority_.RemoveAt(0);
            if (enemy_skill_wait_turns_.Count > 0)
            {
                enemy_skill_wait_turns_.RemoveAt(0);
            }

            for(int i = 0; i < turn_stacks_.Count; i++)
            {
                if (turn_stacks_[i].action_stack.Count > 0)
                {
                    turn_stacks_[i].action_stack.RemoveAt(0);
                }
                if (turn_stacks_[i].end_stack.Count > 0)
                {
                    turn_stacks_[i].end_stack.RemoveAt(0);
                }
            }
        }

        public void SetStackAll()
        {
            // Publishes all turns at once and takes the last turn's parameters as final. The first
            // entry is then removed from full_stacks, which is the same list the container now
            // holds.
            AppGameData.temporary.arcana_battle_container.battle_stack = full_stacks;
            AppGameData.temporary.arcana_battle_container.arcana_params = full_stacks[full_stacks.Count - 1].param_stack;
            SetParamete(full_stacks[full_stacks.Count - 1].param_stack);

            full_stacks.RemoveAt(0);
        }

        public void SupportStandby()
        {
            // Major battles always get support.
            if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Major)
            {
                AppGameData.temporary.arcana_battle_container.battle_environment.is_support = true;
                return;
            }

            // With total protection 300 the chance is 25 + 15 = 40 percent. Scaled by 100 it is
            // compared with a genrand_N(0, 10000) draw on the Support stream (index 13), so
            // support arrives when that draw is below 4000.
            float prob = 25.0f + (GameSystem.user.GetTotalProtection() * 0.05f);     // [%]で算出
            bool is_support = prob * 100 > randoms_[13].genrand_N(0, 10000);
            AppGameData.temporary.arcana_battle_container.battle_environment.is_support = is_support;
        }

        /// <summary>
        /// 勝利時の再シミュレートの再計算
        /// </summary>
        public void ReSimulate()
        {
            // Raises ContinueFlag so SimulateStart rebuilds every turn from the current
            // parameters.
            table_reset_[(int)ResetFlag.ContinueFlag] = true;
            SimulateStart();
        }

        /// <summary>
        /// シミュレートする関数
        /// </summary>
        public void SimulateStart()
        {
            // The counter inside Where keeps only the first BattleType.enemy entries, which are
            // the party slots.
            int arcana_num = 0;
            List<ArcanaObject.Parameter> params_ = AppGameData.temporary.arcana_battle_container.arcana_params.Where(a => arcana_num++ < (int)BattleArcanaData.BattleType.enemy).ToList();
            // A party arcana with a forced special pending forces a rebuild, so the special can be
            // placed in the current turn.
            table_reset_[(int)ResetFlag.SkillFlag] = params_.Exists(p => p.use_skill == true);  //強制発動時再計算

            //初回ならそれぞれの行動テーブルを作成する
            if (table_reset_.Exists(r => r == true) || full_stacks.Count <= 0)
            {
                // Rebuild path: all flags are cleared first, so a flag raised during this run
                // applies to the next call.
                for (int i = 0; i < table_reset_.Count; i++)
                {
                    table_reset_[i] = false;
                }

                // Win and loss flags are cleared so IsBattleEnd evaluates the new timeline.
                is_player_win_ = false;
                is_enemy_win_ = false;

                full_stacks.Clear();
                simulate_param_list_ = new List<ArcanaObject.Parameter>();
                // Starts from clones of the live container parameters; empty slots stay null so
                // indices match the entry list.
                for (int i = 0; i < arcana_list_.Count; i++)
                {
                    if (GetArcanaData(i) == null)
                    {
                        simulate_param_list_.Add(null);
                        continue;
                    }
                    simulate_param_list_.Add(AppGameData.temporary.arcana_battle_container.arcana_params[i].Clone());
                }

                // The enemy's special-skill wait carries over from the last recorded turn and is
                // raised to 1 if lower.
                if (enemy_skill_wait_turns_.Count > 0)  { enemy_skill_wait_turn_ = enemy_skill_wait_turns_[enemy_skill_wait_turns_.Count - 1]; }
                if (enemy_skill_wait_turn_ < 1)         { enemy_skill_wait_turn_ = 1; }
                enemy_skill_wait_turns_.Clear();

                // ResetTable(true) keeps each slot's first pre-drawn action, so the current turn's
                // choices survive while later turns are drawn again.
                ResetTable(true);
            }
            else
            {
                // Extend path: continues from clones of the last simulated turn's parameters and
                // appends new turns after it.
                simulate_param_list_ = new List<ArcanaObject.Parameter>();
                for (int i = 0; i < arcana_list_.Count; i++)
                {
                    if (GetArcanaData(i) == null)
                    {
                        simulate_param_list_.Add(null);
                        continue;
                    }
                    simulate_param_list_.Add(full_stacks[full_stacks.Count - 1].param_stack[i].Clone());
                }
            }

            // The container's shown turns are cleared. SetAction and SetEnd then top up each
            // slot's pre-drawn actions and end gains to simulate_turn entries.
            AppGameData.temporary.arcana_battle_container.battle_stack.Clear();
            SetAction();    //行動選択
            SetEnd();      //ターンエンド

            is_back_skill = false;  //誘惑流しはリセット
            use_back_skill_arcana = 0;

            // table_tmp is the number of turns already simulated, so the loop only fills the
            // remainder.
            int table_tmp = full_stacks.Count;

            for (int table_turn = table_tmp; table_turn < GetSimulateTurn(); table_turn++)
            {
                // CurrentTurn is read by SimulateAttack, SimulateReaction and GetSkillDamage as
                // the index for seeds, orders and stacks.
                CurrentTurn = table_turn;
                battle_stack_ = new BattleTurnStack();
                ActionOrder(table_turn);     //足の速さによる行動順を算出

                //skip_round（-2:戦闘不能。この値の時はターンが経過しないようにする）
                const int num_d = 20;          //乱数の数
                // Streams not listed below get a fresh UnityEngine.Random seed every turn. The
                // listed ones are reseeded per actor and turn through SetRandom from base seeds
                // instead.
                for (int j = 0; j < num_d; j++)
                {
                    if (j == (int)RandmeName.ActionCount
                        || j == (int)RandmeName.DamageRange
                        || j == (int)RandmeName.DamageSwing
                        || j == (int)RandmeName.DamageSkillPointUp
                        || j == (int)RandmeName.MinimumDamage
                        || j == (int)RandmeName.Avoid
                        || j == (int)RandmeName.Critical)            { continue; }
                    int rand_ = UnityEngine.Random.Range(0, 10000);
                    randoms_[j].seed = rand_;
                }
                // The seeds used this turn are stored on it so its arousal, avoidance, charge,
                // speed and first-strike results can be replayed.
                battle_stack_.arousalRandSeed = randoms_[(int)RandmeName.Arousal].seed;
                battle_stack_.avoidRandSeed = randoms_[(int)RandmeName.Avoid].seed;
                battle_stack_.chargeByRoundRandSeed = (int)GetBaseSeed(0, table_turn, RandmeName.RoundSkillPointUp);
                battle_stack_.predictCharge = Controller_.player_command.prophecy_up_ == true ? 1 : 0;
                battle_stack_.predictChargeRandSeed = Controller_.player_command.seed_;
                battle_stack_.speedRandSeed = (int)GetBaseSeed(0, table_turn, RandmeName.Speed);
                // The first-strike value is recorded only on the first turn of this run and reset
                // to 0 afterwards.
                battle_stack_.preemptiveAttack = battle_prior_;
                battle_prior_ = 0;
                battle_stack_.preemptiveAttackRandSeedc = randoms_[(int)RandmeName.PriorAttack].seed;
                is_back_skill = false;
                use_back_skill_arcana = 0;

                // turn_params_ keeps deep copies of the turn's starting parameters for the
                // rollback after a back skill.
                List<ArcanaObject.Parameter> turn_params_ = new List<ArcanaObject.Parameter>();
                repair_playerskills_= new List<ArcanaBattleContainer.SkillItem>();
                for (int j = 0; j < simulate_param_list_.Count; j++)
                {
                    if(null == GetArcanaData(j))
                    {
                        turn_params_.Add(null);
                        continue;
                    }
                    turn_params_.Add(BattleSimulate.CopyUtility.DeepCopy(simulate_param_list_[j]));
                }
                
                // Fresh copies of the player's skill items for this turn.
                foreach(ArcanaBattleContainer.SkillItem sValue in AppGameData.temporary.arcana_battle_container.skillItem)
                {
                    repair_playerskills_.Add(BattleSimulate.CopyUtility.DeepCopy(sValue));
                }
                
                // First pass over the turn order: special-skill choices are settled before any
                // action resolves.
                for (int j = 0; j < list_id_priority_[table_turn].datas.Count; j++)
                {
                    int action_set_num = list_id_priority_[table_turn].datas[j].id;
                    if (action_set_num >= (int)BattleArcanaData.BattleType.player) { continue; }    //プレイヤーとクラスメイトはスキップ
                    else if (action_set_num == (int)BattleArcanaData.BattleType.enemy && ProphecyResult == false)
                    {
                        if (simulate_param_list_[(int)action_set_num].GetCurrentSkillPoint() < max_skill_point &&
                            turn_stacks_[action_set_num].action_stack[table_turn].skills.Count > 0 &&
                            turn_stacks_[action_set_num].action_stack[table_turn].skills[0].actions.Count > 0 &&
                            turn_stacks_[action_set_num].action_stack[table_turn].skills[0].actions[0].skill_num == special_skill)  //スキルゲージが足りないのに特技が選ばれていたら選び直す
                        {
                            // The replacement comes from GetSkillOnec's normal slot draw, and the
                            // enemy's gauge and special request are cleared with it.
                            turn_stacks_[action_set_num].action_stack[table_turn].skills[0] =
                                                GetSkillOnec(action_set_num, table_turn, 0);
                            turn_stacks_[action_set_num].action_stack[table_turn].skills[0].use_special_skill = false;
                            simulate_param_list_[(int)action_set_num].use_skill = false;
                            simulate_param_list_[(int)action_set_num].SetCurrentSkillPoint(0);
                        }
                        else if (!(turn_stacks_[action_set_num].action_stack[table_turn].skills.Count > 0 &&
                                    turn_stacks_[action_set_num].action_stack[table_turn].skills[0].actions.Count > 0 &&
                                    turn_stacks_[action_set_num].action_stack[table_turn].skills[0].use_special_skill) &&
                                 simulate_param_list_[(int)action_set_num].GetCurrentSkillPoint() >= max_skill_point &&
                                 simulate_param_list_[(int)action_set_num].use_skill == false)
                        {
                            // Once the gauge is full and no special is queued, the enemy waits at
                            // least min_deathblow turns; after that each turn uses it with chance
                            // 1 in (max_deathblow − min_deathblow), and always once the wait
                            // reaches max_deathblow. With min 3 and max 6, from wait 3 a draw from
                            // genrand_N(0, 3) must come out below 1.
                            if (enemy_skill_wait_turn_ >= GetArcanaData(action_set_num).min_deathblow)
                            {
                                int distance_ = GetArcanaData(action_set_num).max_deathblow - GetArcanaData(action_set_num).min_deathblow;

                                if (distance_ < 1) { distance_ = 1; }
                                bool is_use = false;
                                if (randoms_[(int)RandmeName.EnemySkillUse].genrand_N(0, distance_) < 1)
                                {
                                    is_use = true;
                                }
                                if (is_use == true || enemy_skill_wait_turn_ >= GetArcanaData(action_set_num).max_deathblow)
                                {
                                    simulate_param_list_[(int)action_set_num].use_skill = true;
                                }
                                else
                                { enemy_skill_wait_turn_++; }
                            }
                            else { enemy_skill_wait_turn_++; }
                        }

                        // A flagged enemy swaps its first skill for the special slot, and the flag
                        // is consumed here.
                        if (simulate_param_list_[(int)action_set_num].use_skill == true &&
                            turn_stacks_[action_set_num].action_stack[table_turn].skills.Count > 0 &&
                            turn_stacks_[action_set_num].action_stack[table_turn].skills[0].actions.Count > 0)
                        {
                            turn_stacks_[action_set_num].action_stack[table_turn].skills[0] = GetSkillOnec(
                                                                                    (int)action_set_num, table_turn, 0, (int)special_skill);
                            turn_stacks_[action_set_num].action_stack[table_turn].skills[0].use_special_skill = true; //特性持ちスキルの強制使用
                            simulate_param_list_[(int)action_set_num].use_skill = false;
                        }
                        // The wait count is logged once per enemy turn, so SetStackOnec can shift
                        // it and a rebuild can resume from the last value.
                        enemy_skill_wait_turns_.Add(enemy_skill_wait_turn_);
                    }

                    //魔道具の特技の強制発動
                    if (action_set_num < (int)BattleArcanaData.BattleType.enemy && simulate_param_list_[action_set_num].use_skill == true
                        && turn_stacks_[action_set_num].action_stack[table_turn].skills.Count > 0)
                    {
                        // A party arcana with a forced special replaces its first skill with its
                        // special slot; the request is cleared on both the working and the live
                        // parameters.
                        turn_stacks_[action_set_num].action_stack[table_turn].skills[0] =
                                                    GetSkillOnec(action_set_num, table_turn, 0, special_skill);    //特性持ちスキルだけ変更
                        simulate_param_list_[action_set_num].use_skill = false;
                        params_[action_set_num].use_skill = false;

                        // Skill id 190 sets the back-skill state. The first arcana using it this
                        // turn is remembered, and its action is reduced to that single skill with
                        // one action.
                        bool is_back = turn_stacks_[action_set_num].action_stack[table_turn].skills[0].actions[0].skill_id == 190;
                        if (is_back)
                        {
                            if (is_back_skill == false)
                            {
                                use_back_skill_arcana = action_set_num;
                                is_back_skill = true;
                            }

                            List<BattleSkillStack> back_skill = new List<BattleSkillStack>();
                            back_skill.Add(BattleSimulate.CopyUtility.DeepCopy(turn_stacks_[action_set_num].action_stack[table_turn].skills[0]));
                            turn_stacks_[action_set_num].action_stack[table_turn].skills.Clear();
                            turn_stacks_[action_set_num].action_stack[table_turn].skills.Add(back_skill[0]);
                            turn_stacks_[action_set_num].action_stack[table_turn].action_count = 1;
                        }
                    }
                    else if (action_set_num < (int)BattleArcanaData.BattleType.enemy && simulate_param_list_[action_set_num].use_skill == true)
                    {
                        // A forced request with no skill to replace is simply cleared.
                        simulate_param_list_[action_set_num].use_skill = false;
                        params_[action_set_num].use_skill = false;
                    }
                }

                // Reorders the turn by each actor's first-action priority before marking who is
                // already out.
                CurrentActionOrder(table_turn);
                foreach (ActionOrderParameter value in list_id_priority_[table_turn].datas)
                {
                    // An actor whose arcana id is not found in the entry list is marked dead for
                    // this turn's order.
                    int id = GetArcanaData(value.id).id;

                    bool is_get = AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list.Where(x => x != null)
                        .ToList().Exists(x => x.id == id);
                    if (is_get == true)
                    {
                        value.is_die = simulate_param_list_[value.id].IsDie();
                    }
                    else
                    {
                        value.is_die = true;
                    }
                }

                //行動処理
                for (int j = 0; j < list_id_priority_[table_turn].datas.Count; j++)
                {
                    // Second pass: actions resolve in the final order.
                    int id_set = list_id_priority_[table_turn].datas[j].id;
                    BattleTurnActionStack action_stack_ = new BattleTurnActionStack();

                    //表示用テーブルから取得
                    if (id_set >= (int)BattleArcanaData.BattleType.player)
                    {
                        // Player and classmate actions are the single queued action at index 0,
                        // and taking it clears the queue, so they act only in the first turn of
                        // this run.
                        if (turn_stacks_[(int)id_set].action_stack.Count > 0)
                        {
                            action_stack_ = turn_stacks_[(int)id_set].action_stack[0];
                            turn_stacks_[(int)id_set].action_stack.Clear();
                        }
                        else
                        {
                            action_stack_ = null;
                        }
                    }
                    else
                    {
                        // Once the enemy is at 0 HP, no further party or enemy action resolves
                        // this turn.
                        if (simulate_param_list_[(int)BattleArcanaData.BattleType.enemy].current_hp <= 0)
                        {
                            continue;
                        }

                        action_stack_ = turn_stacks_[id_set].action_stack[table_turn];
                        // The display list of held status types is refreshed from the working
                        // parameters before acting.
                        action_stack_.receive_skill_type.Clear();

                        for (int i = 0; i < simulate_param_list_[id_set].receive_skills.Count; i++)
                        {
                            action_stack_.receive_skill_type.Add(simulate_param_list_[id_set].receive_skills[i].type);
                        }

                        // Dead actors resolve nothing; sleep, paralysis or threat empties the
                        // pre-drawn skills.
                        if (simulate_param_list_[(int)id_set].IsDie())
                        {
                            action_stack_ = null;
                        }
                        else if (SkillManager.IsBindSkill(simulate_param_list_[(int)id_set].receive_skills) == true )
                        {
                            if( SkillManager.IsResaveSkill(simulate_param_list_[(int)id_set].receive_skills,  SkillType.Sleep)       == true ||
                                SkillManager.IsResaveSkill(simulate_param_list_[(int)id_set].receive_skills,  SkillType.Paralysis)   == true ||
                                SkillManager.IsResaveSkill(simulate_param_list_[(int)id_set].receive_skills,  SkillType.Threat)      == true
                            )
                            {
                                turn_stacks_[id_set].action_stack[table_turn].skills.Clear();
                            }
                        }

                        // A DieSkip left by resuscitation becomes one skipped round shown with the
                        // Death type instead of type 44.
                        bool miss = (simulate_param_list_[id_set].skip_round == (int)RoundSkipType.DieSkip);
                        if( miss == true ) { simulate_param_list_[(int)id_set].skip_round = 1;}
                        //行動不能
                        if(simulate_param_list_[(int)id_set].skip_round > 0)
                        {
                            // Consumes one skipped round: durations still advance, the held skills
                            // are stored for display, and a one-turn marker of the shown type is
                            // added before moving on without attacking.
                            simulate_param_list_[(int)id_set].skip_round--;
                            int type_skill = (miss==false) ? 44 : (int)SkillType.Death;
                            turn_stacks_[(int)id_set].action_stack[(int)table_turn].id = id_set;
                            turn_stacks_[(int)id_set].action_stack[(int)table_turn].receive_skill_type.Add(type_skill);
                            battle_stack_.action_stack.Add(turn_stacks_[(int)id_set].action_stack[(int)table_turn]);

                            simulate_param_list_[(int)id_set].receive_skills =
                                SkillManager.TurnCourseSkill(simulate_param_list_[(int)id_set].receive_skills);
                            SetDisplaySkills(turn_stacks_[(int)id_set].action_stack[(int)table_turn].t_receive_skills, id_set);           //行動不能表示スキルの生成

                            SkillData sleep_skill = new SkillData();
                            sleep_skill.type = type_skill;
                            sleep_skill.turn = 1;
                            simulate_param_list_[(int)id_set].receive_skills.Add(sleep_skill);
                            continue;
                        }
                    }

                    //攻撃処理
                    SimulateAttack(action_stack_);

                    // A null action, as set for dead actors, resolves as a no-op and is not shown.
                    if(action_stack_ != null)
                        battle_stack_.action_stack.Add(action_stack_);


                    // 自動HP回復 start
                    if(action_stack_ != null && action_stack_.id < (int)BattleArcanaData.BattleType.player){

                        // Arcana with a recovery property heal themselves after acting;
                        // AutoSelfRecover returns null when nothing would be healed.
                        BattleArcanaData instance_ = GetArcanaData(action_stack_.id);
                        int recovery_ = ArcanaProperty.Recovery(instance_);
                        if(recovery_>0){
                            BattleTurnActionStack auto_recover_action_stack_ = new BattleTurnActionStack();
                            auto_recover_action_stack_ = AutoSelfRecover(recovery_,action_stack_.id);

                            if(auto_recover_action_stack_!=null)
                                battle_stack_.action_stack.Add(auto_recover_action_stack_);
                        }       
                    }
                    //自動回復 end

                    //スキル効果による効果時間の経過
                    if (id_set < (int)BattleArcanaData.BattleType.player)
                    {
                        // Skill durations of party and enemy actors tick down once per own action,
                        // and the held skills are copied for display.
                        simulate_param_list_[id_set].receive_skills =
                            SkillManager.TurnCourseSkill(simulate_param_list_[id_set].receive_skills);

                        SetDisplaySkills(turn_stacks_[id_set].action_stack[table_turn].t_receive_skills, id_set);
                    }

                    //ヤル気発生
                    if (id_set < (int)BattleArcanaData.BattleType.enemy &&
                        SkillManager.IsResaveSkill(simulate_param_list_[id_set].receive_skills,
                        SkillType.Arousal) == false)
                    {
                        // A pending arousal triggers after the arcana's own action unless it
                        // already holds Arousal.
                        SetArousal(battle_stack_, id_set, action_stack_);
                        SetDisplaySkills(turn_stacks_[id_set].action_stack[table_turn].t_receive_skills, id_set);
                    }

                }


                // At round end every slot with an end entry for this turn has skip_round cleared
                // and its round-based durations advanced.
                for (int i = 0; i <= enemy_id; i++)
                {
                    if (turn_stacks_[i].end_stack.Count <= table_turn) { continue; }
                    simulate_param_list_[(int)i].skip_round = 0;
                    simulate_param_list_[(int)i].receive_skills =
                                SkillManager.RoundCourseSkill(simulate_param_list_[(int)i].receive_skills);
                }

                // skill_point records each slot's gauge after the turn; it is used only if the
                // back skill rolls the turn back.
                List<int> skill_point = new List<int>();
                if (is_back_skill == true)
                {
                    // The rollback is cancelled if the back-skill user or the enemy died during
                    // the turn.
                    if (simulate_param_list_[use_back_skill_arcana].IsDie() == true
                        || simulate_param_list_[(int)enemy_id].IsDie() == true)
                    { is_back_skill = false; }
                    else
                    {
                        for (int i = 0; i < turn_params_.Count; i++)
                        {
                            if (turn_params_[i] == null)
                            {
                                skill_point.Add(0);
                                continue;
                            }
                            skill_point.Add(simulate_param_list_[i].GetCurrentSkillPoint());
                        }
                    }
                }

                // Rollback: parameters return to the turn's starting copies but keep the gauges
                // reached during the turn, and forced specials are cleared; the turn is still
                // stored, marked is_rollback.
                if (is_back_skill == true)
                {
                    battle_stack_.is_rollback = true;
                    this.simulate_param_list_.Clear();
                    for (int i = 0; i < turn_params_.Count; i++)
                    {
                        if (turn_params_[i] == null)
                        {
                            this.simulate_param_list_.Add(null);
                            continue;
                        }
                        this.simulate_param_list_.Add(BattleSimulate.CopyUtility.DeepCopy(turn_params_[i]));
                        this.simulate_param_list_[i].SetCurrentSkillPoint(skill_point[i]);

                        this.simulate_param_list_[i].use_skill = false;
                    }
                }

                //ターンエンド
                for (int i = 0; i <= enemy_id; i++)
                {
                    // Slots without an end entry for this turn, such as empty slots skipped by
                    // SetEnd, get no turn-end processing.
                    if (turn_stacks_[i].end_stack.Count <= table_turn) { continue; }
                    BattleEndStack end_stack = turn_stacks_[i].end_stack[table_turn];
                    SimulateTurnEnd(end_stack);   //ターンエンド処理
                    battle_stack_.end_stack.Add(end_stack);
                }

                // The end-of-turn parameters are cloned, so later turns cannot change this
                // snapshot.
                List<ArcanaObject.Parameter> params_tmp = new List<ArcanaObject.Parameter>();
                for (int j = 0; j < this.simulate_param_list_.Count; j++)
                {
                    if (this.simulate_param_list_[j] == null)
                    {
                        params_tmp.Add(null);
                        continue;
                    }
                    params_tmp.Add(this.simulate_param_list_[j].Clone());
                }
                battle_stack_.param_stack = params_tmp;
                full_stacks.Add(battle_stack_);

                // A confirmed prophecy only covers the first simulated turn.
                ProphecyResult = false;
                if (IsBattleEnd(table_turn) == true) { break; }
            }
        }

        /// <summary>
        /// バトルが終了するかどうか
        /// </summary>
        bool IsBattleEnd(int turn)
        {
            // A result already found in an earlier turn ends the loop at once.
            if (true == is_player_win_ || true == is_enemy_win_)
            { return true; }
            // First check runs on a deep copy of the snapshot with each slot's poison_damage added
            // back to its HP, clamped to 0..max HP.
            List<ArcanaObject.Parameter> param_stack = new List<ArcanaObject.Parameter>();
            for (int i = 0; i < full_stacks[turn].param_stack.Count; i++)
            {
                if (full_stacks[turn].param_stack[i] == null)
                {
                    param_stack.Add(null);
                    continue;
                }
                param_stack.Add(BattleSimulate.CopyUtility.DeepCopy(full_stacks[turn].param_stack[i]));
                // The end entry is matched to the parameter by battle_id.
                BattleEndStack end_stack = full_stacks[turn].end_stack.Where(d => d.id
                                    == full_stacks[turn].param_stack[i].battle_id).First();
                if (end_stack == null) { continue; }
                param_stack[param_stack.Count - 1].current_hp += end_stack.poison_damage;
                param_stack[param_stack.Count - 1].current_hp = Mathf.Clamp(
                    param_stack[param_stack.Count - 1].current_hp, 0,
                    param_stack[param_stack.Count - 1].GetMaxHp());
            }

            // The player wins when the enemy slot is at 0 HP; the enemy wins when no non-null
            // party slot has HP above 0.
            is_player_win_ = (param_stack[(int)BattleArcanaData.BattleType.enemy].current_hp <= 0);  //プレイヤーの勝利フラグ
            int int_ = 0;
            is_enemy_win_ = !param_stack.Where(a => int_++ < (int)BattleArcanaData.BattleType.enemy)
                                .Where(a => a != null)
                                    .ToList().Exists(a => a.current_hp > 0); //敗北フラグ
            if (is_player_win_ == true || is_enemy_win_ == true)
            {
                ArcanaObject.Parameter params_ = simulate_param_list_[(int)BattleArcanaData.BattleType.enemy];
                // victory_percentage_ is the share of enemy HP removed: with 1000 max HP and 250
                // left it is 100 − 25 = 75.
                victory_percentage_ = (int)(100.0f - ((float)param_stack[(int)BattleArcanaData.BattleType.enemy].current_hp / (float)params_.GetMaxHp() * 100.0f));
                return true;
            }

            // Second check uses the stored snapshot unchanged.
            is_player_win_ = (full_stacks[turn].param_stack[(int)BattleArcanaData.BattleType.enemy].current_hp <= 0);  //プレイヤーの勝利フラグ
            int_ = 0;
            is_enemy_win_ = !full_stacks[turn].param_stack.Where(a => int_++ < (int)BattleArcanaData.BattleType.enemy)
                                .Where(a => a != null)
                                .ToList().Exists(a => a.current_hp > 0); //敗北フラグ
            // Reaching simulate_turn turns with neither side winning yields -1.
            if (is_enemy_win_ == false && is_player_win_ == false && full_stacks.Count >= GetSimulateTurn())
            { victory_percentage_ = -1; }

            if(is_player_win_ || is_enemy_win_)
            {
                ArcanaObject.Parameter params_ = simulate_param_list_[(int)BattleArcanaData.BattleType.enemy];
                // Here the percentage comes from the working enemy HP instead of the copy.
                victory_percentage_ =  (int)(100.0f - ((float)params_.current_hp / (float)params_.GetMaxHp() * 100.0f));
                return true;
            }
            return false;
        }

        /// <summary>
        /// プレイヤーが行うスキル登録
        /// </summary>
        public void SetPlayerSkill(List<int> targets, int skill_id)
        {
            // Any earlier player choice and its flag are cleared first.
            ResetPlayerSkill();

            BattleSkillStack skill_stack = new BattleSkillStack();
            SkillData skill = SkillManager.GetSkillData(skill_id);
            int target_type = SimulateCommon.GetTargetType(player_id, skill);
            // An attack_count below 1 is treated as one hit.
            int attack_count = skill.attack_count;
            if (attack_count <= 0) { attack_count = 1; }

            int i;
            for (i = 0; i < attack_count; i++)
            {
                BattleActionStack action_stack = new BattleActionStack();
                action_stack.skill_num = 0;
                action_stack.skill_id = skill_id;
                // Difficulty, and for recovery skills the heal of value plus a min..max roll, come
                // from the Debuff stream; other skills store damage 0 here and get their damage at
                // resolution.
                action_stack.skill_difficulty = randoms_[(int)RandmeName.Debuff].genrand_N(0, max_skill_point);
                int damage = 0;
                if(skill.type == (int)SkillType.Recovery){
                    damage = skill.value + randoms_[(int)RandmeName.Debuff].genrand_N(
                                                                    skill.min_value, skill.max_value + 1);
                    action_stack.damage = damage;
                    action_stack.damage_seed = randoms_[(int)RandmeName.Debuff].seed;
                    action_stack.damage_seed_count = randoms_[(int)RandmeName.Debuff].count;
                }else{
                    action_stack.damage = damage;
                }
                action_stack.damage_minimum = 50 > randoms_[(int)RandmeName.MinimumDamage].genrand_N(0, max_skill_point);
                    //ダメージ最低条件50%判定
                action_stack.target_type = target_type;
                for (int j = 0; j < targets.Count; j++)
                { action_stack.targets.Add(targets[j]); }
                // A damage_swing of 100 means no swing.
                action_stack.damage_swing = max_skill_point;
                action_stack.priority = SkillManager.GetPriority(skill);
                skill_stack.actions.Add(action_stack);
            }

            // The action is queued at index 0 of the player's slot, which SimulateStart takes and
            // clears in its first turn.
            BattleTurnActionStack table_stack = new BattleTurnActionStack();
            table_stack.id = (int)BattleArcanaData.BattleType.player;
            table_stack.action_count = 1;
            table_stack.skills.Add(skill_stack);
            turn_stacks_[(int)player_id].action_stack.Add(table_stack);

            AppGameData.temporary.arcana_battle_container.use_player_skill = skill_id;
            // PlayerSkillFlag makes the next SimulateStart rebuild the timeline with this action.
            table_reset_[(int)ResetFlag.PlayerSkillFlag] = true;
            
            // Major battles also record the chosen skill and its targets in the container.
            if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Major)
            {
                AppGameData.temporary.arcana_battle_container.playerSkillId = skill_id;
                if (skill_stack.actions[0].targets != null && skill_stack.actions[0].targets.Count > 0)
                {
                    AppGameData.temporary.arcana_battle_container.playerSkillTargertArcanaIds = skill_stack.actions[0].targets;
                }
            }
        }
        
        public BattleTurnActionStack SimulateDebugSetPlayerSkill(List<int> targets, int skill_id)
        {
            // Builds and queues the same action as SetPlayerSkill, but neither clears an earlier
            // choice nor raises a rebuild flag, and returns the queued action.
            BattleSkillStack skill_stack = new BattleSkillStack();
            SkillData skill = SkillManager.GetSkillData(skill_id);
            int target_type = SimulateCommon.GetTargetType(player_id, skill);
            int attack_count = skill.attack_count;
            if (attack_count <= 0) { attack_count = 1; }

            int i;
            for (i = 0; i < attack_count; i++)
            {
                BattleActionStack action_stack = new BattleActionStack();
                action_stack.skill_num = 0;
                action_stack.skill_id = skill_id;
                action_stack.skill_difficulty = randoms_[(int)RandmeName.Debuff].genrand_N(0, max_skill_point);
                int damage = 0;
                if(skill.type == (int)SkillType.Recovery){
                    damage = skill.value + randoms_[(int)RandmeName.Debuff].genrand_N(
                                                                    skill.min_value, skill.max_value + 1);
                    action_stack.damage = damage;
                    action_stack.damage_seed = randoms_[(int)RandmeName.Debuff].seed;
                    action_stack.damage_seed_count = randoms_[(int)RandmeName.Debuff].count;
                }else{
                    action_stack.damage = damage;
                }
                action_stack.damage_minimum = 50 > randoms_[(int)RandmeName.MinimumDamage].genrand_N(0, max_skill_point);
                    //ダメージ最低条件50%判定
                action_stack.target_type = target_type;
                for (int j = 0; j < targets.Count; j++)
                { action_stack.targets.Add(targets[j]); }
                action_stack.damage_swing = max_skill_point;
                action_stack.priority = SkillManager.GetPriority(skill);
                skill_stack.actions.Add(action_stack);
            }

            BattleTurnActionStack table_stack = new BattleTurnActionStack();
            table_stack.id = (int)BattleArcanaData.BattleType.player;
            table_stack.action_count = 1;
            table_stack.skills.Add(skill_stack);
            turn_stacks_[(int)player_id].action_stack.Add(table_stack);
            return table_stack;
        }

        
        /// <summary>
        /// プレイヤーの何もしない行動データ
        /// </summary>
        public void SetPlayerNoneAction()
        {
            // Only acts when player_mp_recovery is positive, and not in major battles.
            ResetPlayerSkill();
            if (0<AppGameData.temporary.arcana_battle_container.player_mp_recovery) {
                //大魔王戦は行動選択型のため
                if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Major)
                {
                    return;
                }
                BattleSkillStack skill_stack = new BattleSkillStack();
                // Uses skill id 1 and target type 2 against the enemy slot with no damage, shown
                // with the SkillPointUp type.
                int skill_id = 1;
                int target_type = 2;
                int attack_count = 1;
                for (int j = 0; j < attack_count; j++)
                {
                    BattleActionStack action_stack = new BattleActionStack();
                    action_stack.skill_num = (int)0;
                    action_stack.skill_id =  (int)skill_id;
                    action_stack.skill_difficulty = randoms_[(int)RandmeName.Debuff].genrand_N(
                                                                    (int)0, (int)max_skill_point);
                    action_stack.damage = 0;
                    action_stack.damage_minimum = false;
                    action_stack.target_type = target_type;
                    action_stack.targets.Add((int)BattleArcanaData.BattleType.enemy);
                    action_stack.damage_swing = (int)max_skill_point;
                    action_stack.priority = 0;
                    skill_stack.actions.Add(action_stack);

                    BattleReactionStack reaction_stack = new BattleReactionStack();
                    reaction_stack.id = (int)BattleArcanaData.BattleType.enemy;
                    action_stack.reactions.Add(reaction_stack);
                }

                BattleTurnActionStack table_stack = new BattleTurnActionStack();
                table_stack.id = (int)BattleArcanaData.BattleType.player;
                table_stack.action_count = (int)1;
                table_stack.receive_skill_type.Add((int)SkillType.SkillPointUp);
                table_stack.skills.Add(skill_stack);
                turn_stacks_[(int)player_id].action_stack.Add(table_stack);
                // Also inserted at the front of the next simulated turn so it shows without
                // re-simulating; full_stacks must hold at least one turn.
                full_stacks[0].action_stack.Insert(0,table_stack);          //表示用を挿入
            }
        }

        public void SetPlayerMPrecoverAction(int skill_id, SkillType type){

            // The earlier player choice is cleared before anything is recorded.
            ResetPlayerSkill();
            
            //大魔王戦時はスキルIDのみ登録
            if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Major)
            {
                // Major battles only record the chosen skill id.
                AppGameData.temporary.arcana_battle_container.SetPlayerAction(skill_id);
                AppGameData.temporary.arcana_battle_container.playerSkillId = skill_id;
                return;
            }

            if (0<AppGameData.temporary.arcana_battle_container.player_mp_recovery) {
                
                // Same no-damage action as SetPlayerNoneAction, with the given skill id and
                // display type.
                BattleSkillStack skill_stack = new BattleSkillStack();
                int target_type = 2;
                int attack_count = 1;
                for (int j = 0; j < attack_count; j++)
                {
                    BattleActionStack action_stack = new BattleActionStack();
                    action_stack.skill_num = (int)0;
                    action_stack.skill_id =  (int)skill_id;
                    action_stack.skill_difficulty = randoms_[(int)RandmeName.Debuff].genrand_N(
                                                                    (int)0, (int)max_skill_point);
                    action_stack.damage = 0;
                    action_stack.damage_minimum = false;
                    action_stack.target_type = target_type;
                    action_stack.targets.Add((int)BattleArcanaData.BattleType.enemy);
                    action_stack.damage_swing = (int)max_skill_point;
                    action_stack.priority = 0;
                    skill_stack.actions.Add(action_stack);

                    BattleReactionStack reaction_stack = new BattleReactionStack();
                    reaction_stack.id = (int)BattleArcanaData.BattleType.enemy;
                    action_stack.reactions.Add(reaction_stack);
                }

                BattleTurnActionStack table_stack = new BattleTurnActionStack();
                table_stack.id = (int)BattleArcanaData.BattleType.player;
                table_stack.action_count = (int)1;
                table_stack.receive_skill_type.Add((int)type);
                table_stack.skills.Add(skill_stack);
                turn_stacks_[(int)player_id].action_stack.Add(table_stack);
                full_stacks[0].action_stack.Insert(0,table_stack);          //表示用を挿入
                    
                // The container is told which player action was chosen.
                AppGameData.temporary.arcana_battle_container.SetPlayerAction(skill_id);
            }
        }

        /// <summary>
        /// プレイヤーの行動データの一時保管
        /// </summary>
        public void ResevePlayerSkill()
        {
            // Keeps a reference to the queued player action so ReloadPlayerSkill can restore it.
            if (turn_stacks_[player_id].action_stack.Count > 0)
            {
                reseve_player_action_ = turn_stacks_[player_id].action_stack[0];
            }
        }

        /// <summary>
        /// スキルを使用しない時にデータを戻す
        /// </summary>
        public void ReloadPlayerSkill()
        {
            // Restores the saved action at index 0, re-adding a slot if the queue is empty, then
            // forgets the saved action.
            if (reseve_player_action_ == null) { return; }

            if (turn_stacks_[player_id].action_stack.Count <= 0)
            {
                turn_stacks_[player_id].action_stack.Add(reseve_player_action_);
            }
            turn_stacks_[player_id].action_stack[0] = reseve_player_action_;
            reseve_player_action_ = null;
        }

        /// <summary>
        /// プレイヤーの行動データのリセット
        /// </summary>
        public void ResetPlayerSkill()
        {
            // Empties the player's queue and its rebuild flag, and resets the container's player
            // action.
            turn_stacks_[player_id].action_stack.Clear();
            table_reset_[(int)ResetFlag.PlayerSkillFlag] = false;
            
            AppGameData.temporary.arcana_battle_container.SetPlayerAction(0);
            if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Major)
            {
                // Major battles reset to skill id 1 with empty target and special lists.
                AppGameData.temporary.arcana_battle_container.playerSkillId = 1;
                AppGameData.temporary.arcana_battle_container.playerSkillTargertArcanaIds = new List<int>();
                AppGameData.temporary.arcana_battle_container.useDeathblowArcanaIds = new List<int>();
            }
        }

        /// <summary>
        /// クラスメイトスキルの使用判定
        /// </summary>
        public void SetClassmateAttack()
        {
            // Runs only while classmate_damage is positive and consumes it, so each stored amount
            // is queued once.
            if (AppGameData.temporary.arcana_battle_container.battle_environment.classmate_damage <= 0) { return; }

            // The action carries skill id -3 and the stored amount as fixed damage on the enemy;
            // SimulateReaction uses the classmate's stored damage as is.
            int skill_id = -3;
            SkillData skill = SkillManager.GetClassmateSkill();
            int damage = AppGameData.temporary.arcana_battle_container.battle_environment.classmate_damage;
            AppGameData.temporary.arcana_battle_container.battle_environment.classmate_damage = 0;    //シミュレート終了後すぐリセット

            BattleActionStack action_stack = new BattleActionStack();
            action_stack.skill_num = 0;
            action_stack.skill_id = skill_id;
            action_stack.skill_difficulty = max_skill_point;
            action_stack.damage = damage;
            action_stack.damage_minimum = false;
            action_stack.target_type = SimulateCommon.GetTargetType((int)BattleArcanaData.BattleType.enemy, skill);
            action_stack.targets.Add((int)BattleArcanaData.BattleType.enemy);
            action_stack.damage_swing = max_skill_point;
            action_stack.priority = 0;

            BattleReactionStack reaction_stack = new BattleReactionStack();
            reaction_stack.buff_only_hit = true;
            reaction_stack.id = (int)BattleArcanaData.BattleType.enemy;
            reaction_stack.avoid = false;
            reaction_stack.arousal_probability = 0;
            reaction_stack.add_skill_point = 0;
            reaction_stack.fix_damage = damage;
            action_stack.reactions.Add(reaction_stack);

            BattleSkillStack skill_stack = new BattleSkillStack();
            skill_stack.actions.Add(action_stack);

            BattleTurnActionStack table_stack = new BattleTurnActionStack();
            table_stack.id = (int)BattleArcanaData.BattleType.classmate;
            table_stack.action_count = 1;
            table_stack.skills.Add(skill_stack);

            // Queued at the classmate slot and taken by SimulateStart like the player's action.
            turn_stacks_[(int)classmait_id].action_stack.Add(table_stack);
        }

        /// <summary>
        /// クラスメイトスキルの使用判定リセット
        /// </summary>
        public void ResetClassmateSkill()
        {
            // Empties the classmate queue and also clears PlayerSkillFlag.
            turn_stacks_[(int)classmait_id].action_stack.Clear();
            table_reset_[(int)ResetFlag.PlayerSkillFlag] = false;
        }

        /// <summary>
        /// 攻撃処理のシミュレート
        /// </summary>
        void SimulateAttack(BattleTurnActionStack action_stack)
        {
            // is_phy_skip turns false when a confirmed prophecy replaces a random check.
            bool is_phy_skip = true;
            // A null action, as given for dead actors, does nothing.
            if (action_stack == null)                       { return; }
            if (action_stack.id < (int)BattleArcanaData.BattleType.player &&
                (simulate_param_list_[action_stack.id].IsDie() || SkillManager.IsBindSkill(simulate_param_list_[action_stack.id].receive_skills)))
            {
                if(simulate_param_list_[action_stack.id].IsDie() == true){  //死亡時は敵に認識されない
                    action_stack = null;
                    return;
                }
                // Sleep, paralysis, threat or admire stop the attack entirely.
                if(SkillManager.IsBindSkill(simulate_param_list_[action_stack.id].receive_skills) == true){
                    if( SkillManager.IsResaveSkill(simulate_param_list_[action_stack.id].receive_skills,SkillType.Sleep) ||
                        SkillManager.IsResaveSkill(simulate_param_list_[action_stack.id].receive_skills,SkillType.Paralysis) ||
                        SkillManager.IsResaveSkill(simulate_param_list_[action_stack.id].receive_skills,SkillType.Threat) ||
                        SkillManager.IsResaveSkill(simulate_param_list_[action_stack.id].receive_skills,SkillType.Admire) == true
                    ){ return; }    //攻撃をしない

                    if(SkillManager.IsResaveSkill(
                        simulate_param_list_[action_stack.id].receive_skills,
                        SkillType.Curse) == true
                    ){ 
                        // While a prophecy is confirmed, the enemy's curse check is skipped and
                        // only an empty skill list ends the action.
                        if (ProphecyResult == true && action_stack.id == (int)BattleArcanaData.BattleType.enemy
                            && AppGameData.temporary.arcana_battle_container.prophecy_turn_action != null)
                        {
                            is_phy_skip = false;
                            if (action_stack.skills.Count == 0) { return; }
                        }
                        
                        if (is_phy_skip == true)
                        {
                            // Curse makes the action fail when a genrand_N(0, 100) Debuff draw is
                            // below the curse value; with value 30, draws below 30 clear every
                            // skill.
                            int prob_ = SkillManager.GetBuffValue(
                                simulate_param_list_[action_stack.id].receive_skills,
                                SkillType.Curse);
                            if( randoms_[(int)RandmeName.Debuff].genrand_N(
                                            0, max_skill_point) < prob_ )
                            {
                                action_stack.skills.Clear();
                                return; 
                            }
                        }
                    }
                }
            }

            // Streams are reseeded from the actor and CurrentTurn, so the same actor and turn give
            // the same damage, selection, gauge, avoidance and admire draws.
            SetRandom(action_stack.id, CurrentTurn, RandmeName.DamageRange, 0);
            SetRandom(action_stack.id, CurrentTurn, RandmeName.SkillSelect, 0);
            SetRandom(action_stack.id, CurrentTurn, RandmeName.DamageSkillPointUp, 0);

            SetRandom(action_stack.id, CurrentTurn, RandmeName.Avoid, 0);       //攻撃系_回避
            SetRandom(action_stack.id, CurrentTurn, RandmeName.Admire, 0);      //攻撃系_メロメロ無効貫通

            // An action with no skills, emptied earlier or never drawn, draws a fresh one for this
            // turn.
            if (action_stack.skills.Count <= 0)
            {
                BattleTurnActionStack action_one = new BattleTurnActionStack();
                action_one = GetTurnActionOnec(action_stack.id, CurrentTurn);

                action_stack.skills = action_one.skills;
                action_stack.action_count = action_one.action_count;
            }

            for (int skill_count = 0; skill_count < action_stack.skills.Count; skill_count++)
            {
                BattleSkillStack skill_stack = action_stack.skills[skill_count];
                for (int j = 0; j < skill_stack.actions.Count; j++)
                {
                    BattleActionStack action = skill_stack.actions[j];
                    // Target handling applies to party, enemy and player actions; the classmate
                    // keeps its preset target.
                    if (action_stack.id <= (int)BattleArcanaData.BattleType.player)
                    {
                        SkillData skill = SkillManager.GetSkillData(skill_stack.actions[j].skill_id);
                        if (skill.type == (int)SkillType.Message) { continue; } //スキルがメッセージの時はターゲット選択スキップ
                        bool is_special_skill = action.skill_num == special_skill;
                        // Targets are worked out again from the pre-drawn list and the current
                        // state.
                        skill_stack.actions[j].targets = GetTarget(
                            action.target_type, action_stack.id, skill, skill_stack.actions[j].targets, is_special_skill);

                        // is_back is true when no party arcana is alive; the search below runs
                        // only while at least one is.
                        bool is_back = !simulate_param_list_.Where(p => p != null)
                                                            .Where(p => p.battle_id < (int)BattleArcanaData.BattleType.enemy)
                                                            .ToList().Exists(p => p.IsDie() == false);
                        //攻撃できない時ターゲットがいないなら補正
                        if (is_special_skill == false && action_stack.id < (int)BattleArcanaData.BattleType.player && j <= 0 && is_back == false)
                        {
                            //ターゲットがいないなら検索やり直す
                            if (skill_stack.actions[j].targets.Count <= 0 && j <= 0)
                            {
                                // When the first hit has no target, the actor's slots are tried in
                                // order from its current one, up to 10 attempts, until a slot
                                // yields targets for every hit; the slot number wraps back to 0
                                // before the special slot.
                                BattleArcanaData data = GetArcanaData(action_stack.id);
                                int num = action.skill_num;
                                if (num >= special_skill) { num = 0; }
                                int tmp = num;

                                int spare_id = 0;
                                List<int> new_targets = new List<int>();

                                int break_num = 10;
                                int card_type = 0;
                                bool is_loop;
                                while (true)
                                {
                                    is_loop = false;
                                    skill_stack.actions.Clear();
                                    spare_id = data.skill_data[(int)num];
                                    skill = SkillManager.GetSkillData(spare_id);

                                    BattleSkillStack single_skill = GetSkillOnec(action_stack.id, CurrentTurn, j, num);
                                    card_type = SimulateCommon.GetTargetType(action_stack.id, skill);
                                    for (int shost = 0; shost < single_skill.actions.Count; shost++)
                                    {
                                        single_skill.actions[shost].skill_id = spare_id;
                                        new_targets = single_skill.actions[shost].targets;
                                        new_targets = GetTarget(card_type, action_stack.id, skill, new_targets);
                                        if (new_targets.Count <= 0)
                                        {
                                            is_loop = true;
                                            break;
                                        }
                                        single_skill.actions[shost].targets = new_targets;
                                        skill_stack.actions.Add(single_skill.actions[shost]);
                                    }

                                    num++;
                                    if (num >= special_skill)
                                    {
                                        num = 0;
                                    }

                                    break_num--;
                                    if (break_num < 1)  { break; }      //退出
                                    if (num - 1 == tmp) { continue; }
                                    if (is_loop == false) { break; }
                                }
                                // num now points at the slot that succeeded; if that is the
                                // starting slot its targets are dropped and the basic attack is
                                // used.
                                num--;      //余分な処理を一つ打ち消し
                                num = Mathf.Clamp(num, 0, data.skill_data.Count - 1);
                                if (tmp == num)     { new_targets.Clear(); }                //すでに通ったルートならターゲットをクリア

                                //通常攻撃
                                if(new_targets.Count <= 0)
                                {
                                    // Fallback to the basic attack from the slot
                                    // SelectNormalAttack finds; its targets are drawn afresh.
                                    skill_stack.actions.Clear();
                                    skill = SkillManager.GetSkillData(normal_skill_id);
                                    int tmp_skill_num = SelectNormalAttack(action_stack.id);
                                    BattleSkillStack single_skill = GetSkillOnec(action_stack.id, CurrentTurn, j, tmp_skill_num, normal_skill_id);
                                    for (int shost = 0; shost < single_skill.actions.Count; shost++)
                                    {
                                        single_skill.actions[shost].skill_id = normal_skill_id;
                                        single_skill.actions[shost].targets = new_targets;
                                        skill_stack.actions.Add(single_skill.actions[shost]);
                                    }
                                    new_targets = new List<int>();
                                    card_type = SimulateCommon.GetTargetType(action_stack.id, skill);
                                    new_targets = GetTarget(card_type, action_stack.id, skill, new_targets);
                                }
                                
                                // With no targets the first hit's targets are cleared and this hit
                                // is skipped; if the rebuilt list is shorter than j, the whole
                                // skill is cleared and the attack ends.
                                if (new_targets.Count  <= 0)
                                {
                                    skill_stack.actions[0].targets.Clear();
                                    continue;
                                }
                                else
                                {
                                    if (skill_stack.actions.Count > j)
                                    {
                                        action = skill_stack.actions[j];
                                    }
                                    else
                                    {
                                        skill_stack.actions.Clear();
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                if (skill_stack.actions.Count > 0 && skill_stack.actions[j].targets.Count <= 0 && j > 0)
                                {
                                    for (int l = skill_stack.actions.Count - 1; l > 0; l--)
                                    {
                                        if (skill_stack.actions[l].reactions.Count <= 0)
                                        {
                                            skill_stack.actions.RemoveAt(l);
                                        }
                                    }
                                                                    
                                    return;
                                }
                            }
                        }
                    }

                    // action is re-read because the list may have been rebuilt above.
                    action = skill_stack.actions[j];
                    //重ねがけできない自己対象スキルを選び直す
                    if (action_stack.id < (int)BattleArcanaData.BattleType.player)
                    {
                        // Self-targeting ordinary skills are chosen again when a target already
                        // holds more than one of the skill's status and IsResaveDouble is true for
                        // it; the search and basic-attack fallback follow the same pattern as the
                        // target search above.
                        SkillData skill = SkillManager.GetSkillData(skill_stack.actions[j].skill_id);
                        bool is_self = SkillManager.IsSelfSkill(skill);
                        if (true  == is_self && action.skill_num < special_skill
                                && skill_stack.actions[j].targets.Count > 0 && j <= 0 )
                        {
                            BattleArcanaData action_arucana = GetArcanaData(action_stack.id);
                            for (int k = 0; k < skill_stack.actions[j].targets.Count; k++)
                            {
                                
                                int arucana_id = skill_stack.actions[j].targets[k];
                                SkillData new_skill = SkillManager.GetSkillData(skill_stack.actions[j].skill_id);
                                int skill_num = skill_stack.actions[j].skill_num;
                                bool is_resave_num = SkillManager.IsResaveSkill(
                                    simulate_param_list_[arucana_id].receive_skills,
                                    (SkillType)new_skill.type);
                                bool is_resave_double = SkillManager.IsResaveDouble(new_skill);
                                if (is_resave_num == true && is_resave_double == true)
                                {
                                    int prob_resave = SkillManager.GetResaveSkills(
                                        simulate_param_list_[arucana_id].receive_skills,
                                        (SkillType)new_skill.type).Count;
                                    if (prob_resave > 1)
                                    {
                                        int tmp_skill_num = skill_num;
                                        if (tmp_skill_num >= special_skill) { tmp_skill_num = 0; }
                                        int tmp_num = tmp_skill_num;

                                        int tmp_spare_id = 0;
                                        List<int> new_targets = new List<int>();

                                        int break_num = 10;
                                        int card_type = 0;
                                        bool is_loop;
                                        while (true)
                                        {
                                            is_loop = false;
                                            skill_stack.actions.Clear();
                                            tmp_spare_id = action_arucana.skill_data[(int)tmp_skill_num];
                                            new_skill = SkillManager.GetSkillData(tmp_spare_id);

                                            card_type = SimulateCommon.GetTargetType(action_stack.id, new_skill);
                                            BattleSkillStack tmp_skill_stack = GetSkillOnec
                                                        (action_stack.id, CurrentTurn, j, tmp_skill_num);

                                            for (int l = 0; l < tmp_skill_stack.actions.Count; l++)
                                            {
                                                for (int m = 0; m < tmp_skill_stack.actions[l].targets.Count; m++)
                                                {
                                                    arucana_id = tmp_skill_stack.actions[l].targets[m];
                                                    is_resave_num = SkillManager.IsResaveSkill(
                                                        simulate_param_list_[arucana_id].receive_skills,
                                                        (SkillType)new_skill.type);
                                                    is_resave_double = SkillManager.IsResaveDouble(new_skill);

                                                    if (is_resave_num == true && is_resave_double == true)
                                                    {
                                                        prob_resave = SkillManager.GetResaveSkills(
                                                            simulate_param_list_[arucana_id].receive_skills,
                                                            (SkillType)new_skill.type).Count;
                                                        if (prob_resave > 1)
                                                        {
                                                            is_loop = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (is_loop == true) { break; }

                                                tmp_skill_stack.actions[l].skill_id = tmp_spare_id;
                                                skill_stack.actions.Add(tmp_skill_stack.actions[l]);

                                                new_targets = tmp_skill_stack.actions[l].targets;
                                                new_targets = GetTarget(card_type, action_stack.id, new_skill, new_targets);

                                                is_loop = false;
                                            }
                                            tmp_skill_num++;
                                            // Reaching the special slot wraps to slot 0 and forces
                                            // one more attempt.
                                            if (tmp_skill_num >= special_skill && new_targets.Count >= 0)
                                                { tmp_skill_num = 0; is_loop = true; }
                                            
                                            break_num--;
                                            if(break_num < 1)   { break; }  //退出
                                            if(tmp_num == tmp_skill_num - 1)   { continue; }
                                            if (is_loop == false) { break; }
                                        }
                                        tmp_skill_num--;
                                        tmp_skill_num = Mathf.Clamp(
                                            tmp_skill_num, 0, action_arucana.skill_data.Count - 1);

                                        if (tmp_num == tmp_skill_num)
                                        {
                                            new_targets.Clear();
                                        }
                                        if(new_targets.Count  <= 0)
                                        {
                                            skill_stack.actions.Clear();
                                            new_skill = SkillManager.GetSkillData(normal_skill_id);
                                            int tmp_skill_num_spere_t = SelectNormalAttack(action_stack.id);
                                            BattleSkillStack single_skill = GetSkillOnec
                                                        (action_stack.id, CurrentTurn, j, tmp_skill_num_spere_t, normal_skill_id);
                                            tmp_spare_id = normal_skill_id;
                                            tmp_skill_num = single_skill.actions[0].skill_num;
                                            for (int shost = 0; shost < single_skill.actions.Count; shost++)
                                            {
                                                single_skill.actions[shost].skill_id = tmp_spare_id;
                                                skill_stack.actions.Add(single_skill.actions[shost]);
                                            }
                                            new_targets = new List<int>();
                                            card_type = SimulateCommon.GetTargetType(action_stack.id, new_skill);
                                            new_targets = GetTarget(card_type, action_stack.id, new_skill, new_targets);
                                        }

                                        // The chosen slot, id, target type, targets and a fresh
                                        // CreateDamage value are written back onto the action.
                                        skill_stack.actions[j].targets = new_targets;
                                        
                                        action.skill_num = tmp_skill_num;
                                        action.skill_id = tmp_spare_id;
                                        skill_stack.actions[j].skill_id = tmp_spare_id;
                                        action.target_type = card_type;
                                        action.targets = new_targets;
                                        action.damage = CreateDamage(action_arucana, new_skill);    //ダメージの登録

                                        if (new_targets.Count <= 0)
                                        {
                                            skill_stack.actions[0].targets.Clear();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    action = skill_stack.actions[j];

                    if (action_stack.id <= (int)BattleArcanaData.BattleType.player)
                    {
                        // Reactions are rebuilt to follow the target list: an existing reaction
                        // for a target is kept, otherwise GetReaction draws a new one.
                        SkillData action_skill = SkillManager.GetSkillData(skill_stack.actions[j].skill_id);
                        List<BattleReactionStack> reactions = skill_stack.actions[j].reactions;
                        skill_stack.actions[j].reactions = new List<BattleReactionStack>();
                        for (int l = 0; l < skill_stack.actions[j].targets.Count; l++)
                        {
                            int target_id = skill_stack.actions[j].targets[l];
                            if (reactions.Exists(r => r.id == target_id) == false)
                            {
                                BattleReactionStack reaction = GetReaction(target_id, false, action_stack.id);
                                skill_stack.actions[j].reactions.Add(reaction);
                            }
                            else
                            {
                                BattleReactionStack reaction = reactions.Where(r => r.id == target_id).First();
                                skill_stack.actions[j].reactions.Add(reaction);
                            }
                        }

                        // Second pass aligns reactions with targets by position, replacing any
                        // entry whose id does not match.
                        for (int m = 0; m < skill_stack.actions[j].targets.Count; m++)
                        {
                            if ((m + 1 > action.targets.Count)) { continue; }
                            if (action.targets == null) { continue; }
                            int target_id = action.targets[m];
                            if(GetArcanaData(target_id) == null){
                                Debug.LogWarning("not arcana data");
                            }

                            if (skill_stack.actions[j].reactions.Count <= m)
                            {
                                BattleReactionStack reaction = GetReaction(target_id, false, action_stack.id);
                                skill_stack.actions[j].reactions.Add(reaction);
                            }
                            else if (skill_stack.actions[j].reactions[m].id != target_id)
                            {
                                BattleReactionStack reaction = GetReaction(target_id, false, action_stack.id);
                                skill_stack.actions[j].reactions[m] = reaction;
                            }
                            else if (skill_stack.actions[j].reactions[m] == null)
                            {
                                BattleReactionStack reaction = GetReaction(target_id, false, action_stack.id);
                                skill_stack.actions[j].reactions.Add(reaction);
                            }
                        }
                        
                        if (action_stack.id < (int)BattleArcanaData.BattleType.player)
                        {
                            List<BattleReactionStack> p_reactions = new List<BattleReactionStack>();
                            // With a confirmed prophecy the enemy reuses the stored reactions'
                            // beauty draws.
                            if (ProphecyResult == true && action_stack.id == (int)BattleArcanaData.BattleType.enemy)
                            {
                                BattleTurnActionStack p_action = AppGameData.temporary.arcana_battle_container.prophecy_turn_action;
                                if (p_action != null && p_action.skills != null && p_action.skills.Count > skill_count
                                    && p_action.skills[skill_count].actions != null
                                    && p_action.skills[skill_count].actions.Count > j)
                                { p_reactions = p_action.skills[skill_count].actions[j].reactions; }
                            }    
                                
                            // Only actors whose StatusEndure for Sleep is above 0 can be put under
                            // Admire here, and only on the first hit while not already under it.
                            bool is_strauss_vory_halsen = ArcanaProperty.StatusEndure(GetArcanaData(action_stack.id), (int)SkillType.Sleep) > 0.0f;
                            if (is_strauss_vory_halsen == true && j == 0 && skill_stack.actions[0] != null
                                && SkillManager.IsResaveSkill(simulate_param_list_[action_stack.id].receive_skills, SkillType.Admire) == false)
                            {
                                List<BattleReactionStack> reaction_ids = new List<BattleReactionStack>();
                                reaction_ids.AddRange(skill_stack.actions[j].reactions);
                                if (reaction_ids.Count > 0)
                                {
                                    int highest_beauty = -1;
                                    int largest_target = -1;
                                    int largest_beauty_id = -1;
                                    int current_beauty = 0;
                                    int target_i = -1;
                                    // Picks the living opposing target with the highest current
                                    // beauty among reactions that hold no status types yet.
                                    for (int i = 0; i < reaction_ids.Count; i++)
                                    {
                                        if (ProphecyResult == true && action_stack.id == (int)BattleArcanaData.BattleType.enemy
                                            && p_reactions != null && p_reactions.Count > i)
                                        { reaction_ids[i].beauty_probability = p_reactions[i].beauty_probability; }

                                        if (simulate_param_list_[reaction_ids[i].id].IsDie() == true) { continue; }

                                        target_i = reaction_ids[i].id;
                                        if (action_stack.id != target_i && false == IsAlly(action_stack.id, target_i)
                                                    && reaction_ids[i].receive_skill_type.Count <= 0)
                                        {
                                            current_beauty = GetCurrentBeauty(target_i);
                                            if (highest_beauty < current_beauty)
                                            {
                                                highest_beauty = current_beauty;
                                                largest_target = target_i;
                                                largest_beauty_id = i;
                                            }
                                        }
                                    }

                                    if (largest_beauty_id >= 0 && largest_target >= 0 &&
                                        action_stack.id != largest_target && false == IsAlly(action_stack.id, largest_target))
                                    {
                                        BattleReactionStack reaction_stack = new BattleReactionStack();
                                        reaction_stack = reaction_ids[largest_beauty_id];

                                        int beauty = GetCurrentBeauty(action_stack.id);
                                        // Chance: beauty gap × 5, clamped to 0..5000, times the
                                        // actor's Admire endurance, against the reaction's
                                        // 0..10000 beauty draw. A gap of 500 with endurance 1.0
                                        // gives 2500.
                                        int distance_ = (highest_beauty - beauty) * 5;
                                        distance_ = Mathf.Clamp(distance_, 0, 5000);
                                        float endure_ = ArcanaProperty.StatusEndure(GetArcanaData(action_stack.id), (int)SkillType.Admire);
                                        if (distance_ * endure_ > reaction_stack.beauty_probability)
                                        {
                                            // On success the actor gains Admire, keeps only its
                                            // first hit with a single reaction retargeted at the
                                            // admired target, shortens its skill list and stops
                                            // the attack.
                                            action_skill = new SkillData();
                                            action_skill.type = (int)SkillType.Admire;
                                            action_skill.turn = SkillManager.GetSkillTurn(action_skill.type);
                                            SkillManager.AddResaveSkill(simulate_param_list_[action_stack.id].receive_skills, action_skill);
                                            action_stack.receive_skill_type.Add((int)SkillType.Admire);

                                            int remove_num = skill_stack.actions.Count - 1;
                                            if (skill_stack.actions.Count > 1)
                                            {
                                                skill_stack.actions.RemoveRange(1, remove_num);
                                            }


                                            skill_stack.actions[0].reactions[0].id = reaction_stack.id;
                                            if (skill_stack.actions[0].reactions.Count > 1)
                                            {
                                                int remove_num2 = skill_stack.actions[0].reactions.Count - 1;
                                                skill_stack.actions[0].reactions.RemoveRange(1, remove_num2);
                                            }

                                            int skill_count_max = action_stack.skills.Count - 1;
                                            if (skill_count >= skill_count_max) { skill_count = skill_count_max; }
                                            else { skill_count++; }

                                            int remove_num3 = action_stack.skills.Count - skill_count;
                                            if (action_stack.skills.Count > 1 && action_stack.skills.Count > skill_count && action_stack.skills.Count > skill_count_max)
                                            {
                                                action_stack.skills.RemoveRange(skill_count, remove_num3);
                                            }

                                            return;
                                        }
                                    }
                                }
                            }


                            // After a special skill the gauge is emptied, except for party arcana
                            // using skill 190 that are not the remembered back-skill user; an
                            // enemy special also resets its wait to 1.
                            if (action.skill_num == special_skill && action_stack.id < (int)BattleArcanaData.BattleType.player)
                            {
                                //誘惑流し使用時、誘惑流し使用対象ではなかったらスキルゲージを残す
                                if (!(action_stack.id < (int)BattleArcanaData.BattleType.enemy
                                    && true == is_back_skill && action.skill_id == 190
                                    && use_back_skill_arcana != action_stack.id))
                                {
                                    simulate_param_list_[action_stack.id].SetCurrentSkillPoint(0);
                                    simulate_param_list_[action_stack.id].use_skill = false;
                                }

                                //魔王が特技を使ったら待ちターンをリセット
                                if (action_stack.id == (int)BattleArcanaData.BattleType.enemy)
                                {
                                    enemy_skill_wait_turn_ = 1;
                                    enemy_skill_wait_turns_.Add(enemy_skill_wait_turn_);
                                }
                            }
                        }

                        //誘惑で物理攻撃を外す
                        if (action_stack.id < (int)BattleArcanaData.BattleType.player)
                        {
                            // Bewitching makes each reaction of a physical attack miss when a Miss
                            // draw is below the bewitch value; a miss zeroes damage, minimum flag,
                            // difficulty and that reaction's swing, which SimulateReaction later
                            // reads as avoided.
                            if (SkillManager.IsResaveSkill(
                                        simulate_param_list_[action_stack.id].receive_skills, SkillType.Bewitching)
                            )
                            {
                                SkillData attack_skill = SkillManager.GetSkillData(action.skill_id);
                                if (attack_skill.physics_attack == true)
                                {
                                    // With a confirmed prophecy the enemy takes the stored action
                                    // instead of rolling; the replacement only changes this call's
                                    // parameter.
                                    if (ProphecyResult == true && action_stack.id == (int)BattleArcanaData.BattleType.enemy)
                                    {
                                        if (AppGameData.temporary.arcana_battle_container.prophecy_turn_action != null)
                                        { action_stack = AppGameData.temporary.arcana_battle_container.prophecy_turn_action; }
                                    }
                                    else
                                    {
                                        int prob_resave = SkillManager.GetBuffValue
                                            (simulate_param_list_[action_stack.id].receive_skills, SkillType.Bewitching);

                                        for (int i = 0; i < skill_stack.actions[j].reactions.Count; i++)
                                        {
                                            if (randoms_[(int)RandmeName.Miss].genrand_N(0, max_skill_point) < prob_resave)
                                            {
                                                action.damage = 0;
                                                action.damage_minimum = false;
                                                action.skill_difficulty = 0;
                                                skill_stack.actions[j].reactions[i].damage_swing = 0;
                                            }
                                        }
                                    }
                                }
                            }
                            //回避
                            is_phy_skip = true;
                            if (action.skill_id == normal_skill_id)  //回避は通常攻撃のみ
                            {
                                // Misses use the same zeroing, with ArcanaProperty.Miss as the
                                // chance.
                                BattleArcanaData instance_ = GetArcanaData(action_stack.id);
                                //ミス率取得
                                int probability_ = ArcanaProperty.Miss(instance_);

                                if (ProphecyResult == true && action_stack.id == (int)BattleArcanaData.BattleType.enemy
                                    && probability_ > 0 && AppGameData.temporary.arcana_battle_container.prophecy_turn_action != null)
                                { action_stack = AppGameData.temporary.arcana_battle_container.prophecy_turn_action; is_phy_skip = false; }

                                if(is_phy_skip == true)
                                {
                                    for (int i = 0; i < skill_stack.actions[j].reactions.Count; i++)
                                    {
                                        if (randoms_[(int)RandmeName.Miss].genrand_N(0, max_skill_point) < probability_)           //ミスの発生
                                        {
                                            action.damage = 0;
                                            action.damage_minimum = false;
                                            action.skill_difficulty = 0;
                                            skill_stack.actions[j].reactions[i].damage_swing = 0;
                                        }
                                    }
                                }
                            }

                        }
                    }
                    action = skill_stack.actions[j];


                    //２撃目以降はクリティカルなし
                    if (j > 0)
                    {
                        // 1000 lies above any 0..100 critical roll, so GetSkillDamage's critical
                        // comparison fails unless the critical value exceeds 1000.
                        action.critical_probability = 1000;
                    }
                    //反応処理
                    for (int m = 0; m < skill_stack.actions[j].reactions.Count; m++)
                    {
                        BattleReactionStack reaction = skill_stack.actions[j].reactions[m];
                        SimulateReaction(skill_stack.actions[j], reaction, action_stack.id, skill_count, j, m); //反応処理
                    }
                }
                // Survivals recorded while resolving this skill are appended to it as extra
                // actions.
                SetSurvival(skill_stack);   //耐え攻撃
            }
        }

        /// <summary>
        /// 反応処理
        /// </summary>
        void SimulateReaction(BattleActionStack action_stack, BattleReactionStack reaction_stack, int attacker_id, int skill_count, int a_count, int reaction_i)
        {
            // Each reaction starts clean: pending arousal and every per-hit result field are
            // reset.
            arousals_[reaction_stack.id].arousal = false;     //ヤル気をリセット

            reaction_stack.buff_only_hit = false;

            reaction_stack.guard_atatus = 0;
            reaction_stack.add_skill_point = 0;
            reaction_stack.damage_skill_point = 0;
            reaction_stack.guard_skill_point = 0;
            reaction_stack.guard_break_skill_point = 0;
            reaction_stack.is_die = 0;
            reaction_stack.is_resuscitation = 0;
            reaction_stack.barrier_damage = 0;

            SkillData skill = SkillManager.GetSkillData(action_stack.skill_id);
            float value = 0.0f;

            int damage = 0;
            if (attacker_id == classmait_id)   //加算値（登録されたダメージをそのまま使う）
            {
                damage = action_stack.damage;
            }
            else
            {
                // Other attackers roll damage again with CreateDamage(fix: true), which uses the
                // seeded DamageRange stream.
                damage = CreateDamage(GetArcanaData(attacker_id), skill, true);    //一発ダメージ計算
            }
            bool is_avoid = false;
            // A zero stored damage with a positive roll means a miss or bewitch already zeroed the
            // action; the roll is then not stored and the reaction is marked is_miss.
            if (action_stack.damage == 0 && damage > 0)
            {
                is_avoid = true;
            }
            if (!is_avoid)
            {
                reaction_stack.base_damage = damage;
                action_stack.damage = damage;   //抽選したダメージを格納
            }
            reaction_stack.is_miss = is_avoid ? 1 : 0;
            
            // With a confirmed prophecy the enemy's reaction takes the stored manage, swing and
            // avoid values.
            if (ProphecyResult == true && attacker_id == (int)BattleArcanaData.BattleType.enemy)
            {
                BattleTurnActionStack p_action = AppGameData.temporary.arcana_battle_container.prophecy_turn_action;
                if (p_action != null && p_action.skills != null && p_action.skills.Count > skill_count
                    && p_action.skills[skill_count].actions != null && p_action.skills[skill_count].actions.Count > a_count
                    && p_action.skills[skill_count].actions[a_count].reactions != null
                    && p_action.skills[skill_count].actions[a_count].reactions.Count > reaction_i)
                {
                    reaction_stack.manage_probability = p_action.skills[skill_count].actions[a_count].reactions[reaction_i].manage_probability;
                    reaction_stack.damage_swing = p_action.skills[skill_count].actions[a_count].reactions[reaction_i].damage_swing;
                    reaction_stack.avoid = p_action.skills[skill_count].actions[a_count].reactions[reaction_i].avoid;
                }
            }

            if(attacker_id == (int)BattleArcanaData.BattleType.player)      //プレイヤーの時は眠りは反映
            {
                // Player skill id 9 or type 15 can wake a sleeping target; a target that wakes
                // still skips its next round.
                if (skill.id == 9 || skill.type == 15)
                {
                    if (SkillManager.IsResaveSkill(
                        simulate_param_list_[reaction_stack.id].receive_skills,SkillType.Sleep) == true)    //眠りに関しては別
                    {
                        SkillManager.SleepAttackCure(simulate_param_list_[reaction_stack.id].receive_skills, 0);
                        if (!SkillManager.IsResaveSkill(
                        simulate_param_list_[reaction_stack.id].receive_skills, SkillType.Sleep))
                        {
                            simulate_param_list_[reaction_stack.id].skip_round = 1; //眠りから覚めたターンは行動不能
                            SetDisplaySkills(reaction_stack.r_receive_skills, reaction_stack.id);

                        }
                    }
                }
            }
            // Self-target skills end in this block and never reach the damage path.
            if (SkillManager.IsSelfSkill(skill))
            {
                if (skill.type == (int)SkillType.Resuscitation && simulate_param_list_[reaction_stack.id].IsDie())  //蘇生
                {
                    // Resuscitation fails when skill.probability is at or below the manage value.
                    float managepro = SimulateCommon.GetManageProbability(action_stack.skill_difficulty, reaction_stack.manage_probability);
                    if (skill.probability <= managepro)     //失敗
                    {
                        SetReactionSkills(reaction_stack);
                        return;
                    }

                    reaction_stack.buff_only_hit = true;
                    // A revive restores half of max HP through a negative fix_damage, so 800 max
                    // HP from 0 gives 400. Gauge, special request and all held skills are cleared,
                    // and DieSkip shows a Death round on the next action.
                    reaction_stack.fix_damage = -simulate_param_list_[reaction_stack.id].GetMaxHp() / 2;  //元に戻す分
                    reaction_stack.receive_skill_type.Add((int)SkillType.Death);
                    int tmp_hp = simulate_param_list_[reaction_stack.id].current_hp;
                    tmp_hp = tmp_hp - reaction_stack.fix_damage;
                    tmp_hp = Mathf.Clamp(tmp_hp, 0, simulate_param_list_[reaction_stack.id].GetMaxHp());
                    simulate_param_list_[reaction_stack.id].current_hp = tmp_hp;
                    simulate_param_list_[reaction_stack.id].SetCurrentSkillPoint(0);    //特技のスキル量も0にしておく
                    simulate_param_list_[reaction_stack.id].use_skill = false;
                    reaction_stack.add_skill_point = 0;
                    simulate_param_list_[reaction_stack.id].skip_round = (int)RoundSkipType.DieSkip;
                    simulate_param_list_[reaction_stack.id].receive_skills.Clear();      //スキルもクリア
                    reaction_stack.is_resuscitation = 1;
                    SetReactionSkills(reaction_stack);
                    return;
                }
                else if (skill.type == (int)SkillType.SkillPointUp && !simulate_param_list_[reaction_stack.id].IsDie()) //ゲージ上昇（死亡時は行わない）
                {
                    // A player item (id 10001 and above) used on a full gauge is recorded for
                    // rollback and has no effect.
                    if (attacker_id == (int)BattleArcanaData.BattleType.player 
                        && simulate_param_list_[reaction_stack.id].GetCurrentSkillPoint() >= max_skill_point && skill.id >= 10001) {
                            //プレイヤーのアイテムが無駄になる時のロールバックフラグ
                            AppGameData.temporary.arcana_battle_container.playerItemRollBackSkillID = skill.id;
                            action_stack.skill_difficulty = 0;
                            is_arousal_ = false;
                            reaction_stack.avoid = false;
                            SetReactionSkills(reaction_stack);
                            return;
                    }

                    BattleArcanaData arcana_ = GetArcanaData(reaction_stack.id);
                    int chargeup_ = ArcanaProperty.Charge(arcana_);
                    //スキルゲージ上昇スキルをうけた
                    value = skill.value * (max_skill_point + chargeup_) * 0.01f;
                    int skill_point_up = (int)value;
                    simulate_param_list_[reaction_stack.id].AddCurrentSkillPoint(skill_point_up);
                    reaction_stack.add_skill_point = skill_point_up;
                    reaction_stack.buff_only_hit = true;
                }
                else if (!simulate_param_list_[reaction_stack.id].IsDie())         //その他スキル（死亡時は行わない）
                {
                    // The skill is cloned so its duration can change without touching the shared
                    // skill data.
                    skill = skill.clone();
                    skill.turn = SkillManager.GetSkillTurn(skill.type);
                    if (attacker_id <= (int)BattleArcanaData.BattleType.enemy)
                    {
                        List<SkillData> skills = new List<SkillData>();
                        skills.Add(skill);
                        if (SkillManager.IsBuffSkill(skills) == true) { skill.turn++; }  //バフ系は一回プラスしておく（後で１減らして）
                    }

                    //付与前のスキルを控えておく
                    List<SkillData> spare_skill = new List<SkillData>();
                    // A copy of the held skills before this one is added, used to count earlier
                    // stacks.
                    if(null != simulate_param_list_[reaction_stack.id].receive_skills){
                        foreach(SkillData s_skill in simulate_param_list_[reaction_stack.id].receive_skills)
                        { spare_skill.Add((SkillData)s_skill.clone()); }
                    }

                    simulate_param_list_[reaction_stack.id].receive_skills = SkillManager.AddResaveSkill(simulate_param_list_[reaction_stack.id].receive_skills, skill);
                    SetDisplaySkills(reaction_stack.r_receive_skills, (int)reaction_stack.id);
                    if (attacker_id == (int)BattleArcanaData.BattleType.player)
                    {
                        if (skill.type == (int)SkillType.PowUp || skill.type == (int)SkillType.PowDown
                            || skill.type == (int)SkillType.DefUp || skill.type == (int)SkillType.DefDown)    //強化・弱体系は２重がけあり
                        {
                            int prob_resave = SkillManager.GetResaveSkillCount(spare_skill, (SkillType)skill.type);   //スキルが既に入っている回数
                            
                            // A player stat buff with value above 1 is added a second time if the
                            // target held at most one before; otherwise a player item is marked
                            // for rollback.
                            if (skill.value > 1 && prob_resave <= 1)
                            {

                                SkillData skill_clone = (SkillData)skill.clone();
                                skill_clone.turn = skill.turn;
                                simulate_param_list_[reaction_stack.id].receive_skills.Add(skill_clone);
                                SetDisplaySkills(reaction_stack.r_receive_skills, (int)reaction_stack.id);
                            }
                            else if (skill.id >= 10001)   //アイテム
                            {
                                AppGameData.temporary.arcana_battle_container.playerItemRollBackSkillID = skill.id;
                                action_stack.skill_difficulty = 0;
                            }
                        }
                    }

                    // Recovery and MpDrain heal by the action's damage, clamped to max HP.
                    if (skill.type == (int)SkillType.Recovery || skill.type == (int)SkillType.MpDrain)
                    {
                        reaction_stack.fix_damage = -action_stack.damage;   //回復量をHPに反映
                        int recover_hp = simulate_param_list_[reaction_stack.id].current_hp;
                        recover_hp = recover_hp - reaction_stack.fix_damage;
                        recover_hp = Mathf.Clamp(recover_hp, 0, simulate_param_list_[reaction_stack.id].GetMaxHp());
                        simulate_param_list_[reaction_stack.id].current_hp = recover_hp;
                    }
                    reaction_stack.buff_only_hit = true;
                }
                else if (attacker_id == (int)BattleArcanaData.BattleType.player && reaction_stack.id < (int)BattleArcanaData.BattleType.enemy)   //死亡している対象へのアイテム使用
                {
                    // Player items raising gauge or power on a dead party arcana are marked for
                    // rollback.
                    if (skill.type == (int)SkillType.SkillPointUp || skill.type == (int)SkillType.PowUp)
                    {
                        if (skill.id >= 10001)   //アイテム
                        {
                            AppGameData.temporary.arcana_battle_container.playerItemRollBackSkillID = skill.id;
                            action_stack.skill_difficulty = 0;
                        }
                    }
                }
                
                // Self-target skills never arouse and are never avoided.
                is_arousal_ = false;
                reaction_stack.avoid = false;
                SetReactionSkills(reaction_stack);
                return;
            }                           //自己対象スキルはここまで

            if (is_avoid == true)                             //通常攻撃は回避判定
            {
                // GetAvoidance rolls the target's dodge; magic and non-attribute skills cannot be
                // avoided.
                reaction_stack.avoid = GetAvoidance(GetArcanaData(reaction_stack.id), reaction_stack.id);
                if (skill.magic_attack == true || skill.none_attr_attack == true)   { reaction_stack.avoid = false; }               //魔法か無属性なら回避しない
            }
            // An avoided physical attack deals 0 only when the target is alive and not bound.
            if (reaction_stack.avoid == true && skill.physics_attack == true         //回避可能な物理攻撃の場合
                && !simulate_param_list_[reaction_stack.id].IsDie()    //死んでいない
                && !SkillManager.IsBindSkill(                                   //行動がそもそも可能か
                    simulate_param_list_[reaction_stack.id].receive_skills))
            {
                reaction_stack.fix_damage = 0;
                SetReactionSkills(reaction_stack);
                return;
            }
            reaction_stack.avoid = false;
            //ダメージの算出
            reaction_stack.fix_damage = GetSkillDamage(action_stack, reaction_stack, attacker_id, skill_count);

            #region ダメージ反映
            // HP is clamped to 0..max after damage (a negative fix_damage heals), and the gained
            // gauge is clamped to 0..100.
            int hp_num = simulate_param_list_[reaction_stack.id].current_hp;
            hp_num = hp_num - reaction_stack.fix_damage;
            hp_num = Mathf.Clamp(hp_num, 0, simulate_param_list_[reaction_stack.id].GetMaxHp());
            simulate_param_list_[reaction_stack.id].current_hp = hp_num;
            simulate_param_list_[reaction_stack.id].AddCurrentSkillPoint(reaction_stack.add_skill_point);
            simulate_param_list_[reaction_stack.id].SetCurrentSkillPoint(Mathf.Clamp(simulate_param_list_[reaction_stack.id].GetCurrentSkillPoint(), 0, max_skill_point));
            #endregion

            // A damaging normal attack may wake a sleeper using the reaction's manage value; a
            // woken target skips its next round.
            if (reaction_stack.fix_damage > 0 && skill.normal_attack == true
                && SkillManager.IsResaveSkill(simulate_param_list_[reaction_stack.id].receive_skills, SkillType.Sleep) == true)
            {
                SkillManager.SleepAttackCure(simulate_param_list_[reaction_stack.id].receive_skills, reaction_stack.manage_probability);
                if (!SkillManager.IsResaveSkill(simulate_param_list_[reaction_stack.id].receive_skills, SkillType.Sleep)) {
                    simulate_param_list_[reaction_stack.id].skip_round = 1; //眠りから覚めたターンは行動不能
                    SetDisplaySkills(reaction_stack.r_receive_skills, reaction_stack.id);
                }
            }
            if (!simulate_param_list_[reaction_stack.id].IsDie()  && skill.type != (int)SkillType.Normal)     //死亡時は状態異常は当たらない
            {
                // Status needs buff_only or real damage: skill.probability × StatusDisorder ×
                // StatusEndure must exceed the manage value built from the difficulty and manage
                // draw.
                if (skill.buff_only == true || reaction_stack.fix_damage > 0)
                {
                    float probability = ArcanaProperty.StatusDisorder(GetArcanaData(reaction_stack.id), skill.type);
                    float endure = ArcanaProperty.StatusEndure(GetArcanaData(reaction_stack.id), skill.type);
                    float managepro = SimulateCommon.GetManageProbability(action_stack.skill_difficulty, reaction_stack.manage_probability);
                    if (skill.probability * probability * endure > managepro)       //状態異常発生
                    {
                        skill = skill.clone();
                        skill.turn = SkillManager.GetSkillTurn(skill.type);

                        //先攻時の初ターンかどうかの判定
                        bool is_boss_special = false;
                        // is_boss_special marks the first turn of a first strike: prior 1 covers
                        // the enemy slot, prior 2 the others.
                        if(AppGameData.temporary.arcana_battle_container.prior > 0 && CurrentTurn == 0 )
                        {
                            if(AppGameData.temporary.arcana_battle_container.prior == 1 && reaction_stack.id
                                == (int)BattleArcanaData.BattleType.enemy
                                )
                            { is_boss_special = true; }
                            if(AppGameData.temporary.arcana_battle_container.prior == 2 && reaction_stack.id
                                != (int)BattleArcanaData.BattleType.enemy
                                )
                            { is_boss_special = true; }
                        }

                        // If the attacker acts after the target in this turn's order, or in the
                        // first-strike case, AgiUp and AgiDown last one extra turn, since the
                        // target's action for this turn already passed.
                        if (list_id_priority_[CurrentTurn].datas.Exists(a => a.id == attacker_id) == true && list_id_priority_[CurrentTurn].datas.Exists(a => a.id == reaction_stack.id) == true)
                        {
                            int num_a = list_id_priority_[CurrentTurn].datas.IndexOf(
                                            list_id_priority_[CurrentTurn].datas.Where(a => a.id == attacker_id).First());
                            int num_b = list_id_priority_[CurrentTurn].datas.IndexOf(
                                            list_id_priority_[CurrentTurn].datas.Where(a => a.id == reaction_stack.id).First());
                            if (num_a > num_b && turn_stacks_[reaction_stack.id].action_stack[CurrentTurn] != null && skill.turn > 0 || 
                                true == is_boss_special)
                            {
                                if(skill.type == (int)SkillType.AgiUp || skill.type == (int)SkillType.AgiDown)
                                { skill.turn = SkillManager.GetSkillTurn((int)skill.type) + 1; }    //増減は1ターンプラス
                            }
                        }

                        // AddResaveSkill returns the new held list, which replaces the old one.
                        simulate_param_list_[reaction_stack.id].receive_skills = SkillManager.AddResaveSkill(simulate_param_list_[reaction_stack.id].receive_skills, skill);
                        SetDisplaySkills(reaction_stack.r_receive_skills, (int)reaction_stack.id);
                        reaction_stack.buff_only_hit = true;
                    }
                }
            }
            SetReactionSkills(reaction_stack);
        }

        /// <summary>
        /// スキルリストの登録
        /// </summary>
        /// <param name="reaction_stack"></param>
        void SetReactionSkills(BattleReactionStack reaction_stack)
        {
            // Copies the target's held status types onto the reaction for display; every exit of
            // SimulateReaction ends here.
            int i = reaction_stack.id;
            reaction_stack.receive_skill_type.Clear();
            for (int j = 0; j < simulate_param_list_[i].receive_skills.Count; j++)
            {
                reaction_stack.receive_skill_type.Add(simulate_param_list_[i].receive_skills[j].type);
            }

        }

        /// <summary>
        /// Replaces the list with one deep-copied held-skill list per slot; null slots and slots
        /// holding nothing get an empty list so indices match.
        /// </summary>
        List<List<SkillData>> SetDisplaySkills(List<List<SkillData>> skills, int id)
        {
            if (skills == null) { return skills; }
            skills.Clear();
            for (int i = 0; i < simulate_param_list_.Count; i++)
            {
                List<SkillData> skill = new List<SkillData>();
                if (simulate_param_list_[i] == null)
                {
                    skills.Add(skill);
                    continue;
                }
                if (simulate_param_list_[i].receive_skills == null || simulate_param_list_[i].receive_skills.Count <= 0)
                {
                    skills.Add(skill);
                    continue;
                }
                foreach (SkillData r_skill in simulate_param_list_[i].receive_skills)
                {
                    SkillData new_skill = BattleSimulate.CopyUtility.DeepCopy(r_skill);
                    skill.Add(new_skill);
                }
                skills.Add(skill);
            }
            return skills;
        }

        /// <summary>
        /// Replaces the list with deep copies of one slot's held skills; a null list is left as is.
        /// </summary>
        List<SkillData> SetDisplaySkills(List<SkillData> skills, int id)
        {
            if (skills == null) { return skills; }
            skills.Clear();
            foreach (SkillData r_skill in simulate_param_list_[id].receive_skills)
            {
                SkillData new_skill = BattleSimulate.CopyUtility.DeepCopy(r_skill);
                skills.Add(new_skill);
            }
            return skills;
        }

        /// <summary>
        /// 現在の魅力値を計算する
        /// </summary>
        int GetCurrentBeauty(int id)
        {
            // Buffs scale the default beauty, not the current one. With default 200 and
            // arousal_beauty_up 100, arousal adds 200 × 100 / 100 = 200; the integer division runs
            // before the float conversion.
            BattleArcanaData default_data = SimulateCommon.GetDefaultArcanaData(GetArcanaData(id), id);
            int beauty = GetArcanaData(id).beauty;
            if (SkillManager.IsResaveSkill(simulate_param_list_[id].receive_skills, SkillType.Arousal) == true &&
                !simulate_param_list_[id].IsDie())
            {

                float value = default_data.beauty * arousal_beauty_up / max_skill_point;
                int beauty_up = (int)value;
                beauty += beauty_up;
            }
            if (SkillManager.IsResaveSkill(simulate_param_list_[id].receive_skills, SkillType.BeautyUp) == true &&
                !simulate_param_list_[id].IsDie())
            {
                int beauty_up = (
                    default_data.beauty *
                    SkillManager.GetBuffValue(simulate_param_list_[id].receive_skills, SkillType.BeautyUp) / max_skill_point);
                beauty += beauty_up;
            }

            return beauty;
        }

        int GetCurrentSpeed(int id)    //AgiUp時の完全算出
        {
            // Current agi plus default agi × AgiUp value / 100: default 120 with AgiUp 25 adds 30.
            BattleArcanaData default_data = SimulateCommon.GetDefaultArcanaData(GetArcanaData(id), id);
            int agi = GetArcanaData(id).agi;
            if (SkillManager.IsResaveSkill(simulate_param_list_[id].receive_skills, SkillType.AgiUp) == true &&
                !simulate_param_list_[id].IsDie())
            {
                int agi_up = (
                    default_data.agi *
                    SkillManager.GetBuffValue(simulate_param_list_[id].receive_skills, SkillType.AgiUp) / max_skill_point);
                agi += agi_up;
            }

            return agi;
        }

        /// <summary>
        /// Same AgiUp bonus, added to the given speed instead of the arcana's agi.
        /// </summary>
        int GetCurrentSpeed(int id, int speed)    //差分算出
        {
            BattleArcanaData default_data = SimulateCommon.GetDefaultArcanaData(GetArcanaData(id), id);
            if (SkillManager.IsResaveSkill(simulate_param_list_[id].receive_skills, SkillType.AgiUp) == true &&
                !simulate_param_list_[id].IsDie())
            {
                int agi_up = (
                    default_data.agi *
                    SkillManager.GetBuffValue(simulate_param_list_[id].receive_skills, SkillType.AgiUp) / max_skill_point);
                speed += agi_up;
            }

            return speed;
        }

        /// <summary>
        /// ターンエンド処理
        /// </summary>
        void SimulateTurnEnd(BattleEndStack end_stack)
        {
            // A dead slot loses its gauge and takes no poison.
            int id = end_stack.id;
            if (simulate_param_list_[id].IsDie())
            {
                simulate_param_list_[id].SetCurrentSkillPoint(0);
                return;
            }
            // The pre-drawn end gain is added and clamped to 0..100.
            simulate_param_list_[id].AddCurrentSkillPoint(end_stack.end_skill_point);
            simulate_param_list_[id].SetCurrentSkillPoint
                                        (Mathf.Clamp(simulate_param_list_[id].GetCurrentSkillPoint(), 0, max_skill_point));

            // Deadly poison gives poison_type 4 and plain poison 3; HP is clamped and the display
            // HP values updated.
            end_stack.poison_damage = SkillManager.GetPoisonDamage(simulate_param_list_[id].receive_skills);
            end_stack.poison_type = 0;
            if (end_stack.poison_damage > 0)
            {
                bool resave_skill = SkillManager.IsResaveSkill(simulate_param_list_[id].receive_skills, SkillType.Poison);
                bool resave_skill_dead = SkillManager.IsResaveSkill(simulate_param_list_[id].receive_skills, SkillType.DeadlyPoison);
                if (resave_skill_dead == true)  { end_stack.poison_type = 4; }
                else if (resave_skill == true)  { end_stack.poison_type = 3; }

                int hp_num = simulate_param_list_[id].current_hp;
                hp_num -= end_stack.poison_damage;
                hp_num = Mathf.Clamp(hp_num, 0, simulate_param_list_[id].GetMaxHp());

                simulate_param_list_[id].current_hp = hp_num;
                simulate_param_list_[id].SetTempHp(hp_num); //表示用もおいておく
                simulate_param_list_[id].SetMoveHp(hp_num); //表示用もおいておく
            }
        }

        /*==========================================================*/
        //乱数バックアップ対応版ラッパ関数　抽選処理
        /*==========================================================*/
        void SetAction()
        {
            // Adds one action per slot 0..enemy_id per pass until the enemy slot holds
            // simulate_turn actions; the turn passed is the slot's next 1-based index.
            while (turn_stacks_[enemy_id].action_stack.Count < GetSimulateTurn())
            {
                for (int i = 0; i < enemy_id + 1; i++)
                {
                    BattleTurnActionStack action_stack = GetTurnActionOnec(
                                                i, turn_stacks_[i].action_stack.Count + 1);
                    turn_stacks_[i].action_stack.Add(action_stack);
                }
            }
        }

        BattleTurnActionStack GetTurnActionOnec(int index, int turn)
        {
            // An empty slot gets an action with count 0.
            BattleArcanaData data = GetArcanaData(index);
            BattleTurnActionStack action_stack = new BattleTurnActionStack();
            if (data == null)
            {
                action_stack.action_count = 0;
                turn_stacks_[index].action_stack.Add(action_stack);
                return action_stack;
            }
            // Each stream is reseeded from this slot's base seed for this turn.
            SetRandom(index, turn, RandmeName.DamageRange, 0);
            SetRandom(index, turn, RandmeName.SkillSelect, 0);
            SetRandom(index, turn, RandmeName.Avoid, 0);
            SetRandom(index, turn, RandmeName.DamageSwing, 0);
            SetRandom(index, turn, RandmeName.MinimumDamage, 0);
            SetRandom(index, turn, RandmeName.ActionCount, 0);
            
            action_stack.id = (int)index;
            // Action count is max_action_count when max_action_probability is at least the
            // genrand_N(0, 100) draw, else min_action_count; a probability of 30 gives the max for
            // draws up to 30.
            bool is_max = data.max_action_probability 
                            >= randoms_[(int)RandmeName.ActionCount].genrand_N(0, (int)max_skill_point);
            int action_count;
            if (true == is_max)
            {
                action_count = data.max_action_count;
            }
            else
            {
                action_count = data.min_action_count;
            }
            action_stack.action_count = action_count;
            // SkillSelect and DamageRange are reseeded again before their seeds are recorded on
            // the action.
            SetRandom(index, turn, RandmeName.SkillSelect, 0);
            SetRandom(index, turn, RandmeName.DamageRange, 0);
            action_stack.skill_seed = randoms_[(int)RandmeName.SkillSelect].seed;
            action_stack.damage_seed = randoms_[(int)RandmeName.DamageRange].seed;

            for (int count = 0; count < action_count; count++)
            {
                BattleSkillStack skill_stack = GetSkillOnec(index, turn, count);
                action_stack.skills.Add(skill_stack);
            }
            return action_stack;
        }

        /// <summary>
        /// シミュレート前の先行抽選
        /// </summary>
        void SetPrior()
        {
            // Resumed battles and battle type 4 draw no first strike.
            if (AppGameData.temporary.arcana_battle_container.resume_state >= 2) { return; }
            if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 4){ return; }

            int prior = (int)TargetType.none;
            // Player chance is (200 + protection × 4) out of 10000, enemy chance 200 out of 10000;
            // both or neither give none. Protection 100 gives 600, or 6 percent.
            bool player_priority_flag  = 200 + GameSystem.user.parameter.protection * 4
                                            > randoms_[(int)RandmeName.PriorAttack].genrand_N(0, 10000); //幸運
            bool enemy_priority_flat   = 200 > randoms_[(int)RandmeName.PriorAttack].genrand_N(0, 10000);

            if (player_priority_flag == true && enemy_priority_flat == true) { prior = (int)TargetType.none; }
            else if(player_priority_flag == true) { prior = (int)TargetType.player; }
            else if(enemy_priority_flat  == true) { prior = (int)TargetType.enemy;  }
            
            AppGameData.temporary.arcana_battle_container.SetPrior(prior);

            return;
        }

        int SelectNormalAttack(int index)
        {
            // Returns the first slot holding normal_skill_id, or -1 if none, which GetSkillOnec
            // treats as a request to draw a slot.
            int result = 0;
            bool criteria_determination = false;
            BattleArcanaData data = GetArcanaData(index);
            for (int i = 0; i < data.skill_data.Count; i++)
            {
                if (data.skill_data[i] == normal_skill_id)
                {
                    result = i;
                    criteria_determination = true;
                    break;
                }
            }
            if (criteria_determination)
            {
                return result;
            }
            return -1;
        }

        /// <summary>
        /// 重み付き抽選
        /// </summary>
        int getRate(int data, int[] list) {
            // Walks the weights in order: each is subtracted from the running total, and the first
            // index where the total drops below the draw is chosen. Weights {3000, 2400, …} give
            // index 0 for draws above 7000 and index 1 for 4601..7000; a draw of 0 runs past the
            // end and is clamped to the last index.
            int max = 0;
            foreach (var v in list) { max += v; }
            int n = max;
            int range = 0;
            foreach (var d in list)
            {
                if ((n = n - d) < data)
                {
                    break;
                }
                range++;
            }
            if (list.Count() <= range) { range = list.Count() - 1; }    //Index範囲超える死守仕様
            return range;
        }

        // アルゴリズム名：等確率で選ぶアルゴリズム
        int[] GetSkillOnec_Heichi(int index, int turn, int count, int skill_num = -1, int skill_id = -1){
            // Draws the slot with genrand_N(0, 6) on the SkillSelect stream reseeded for this
            // slot, turn and action; count draws are discarded first, so each action in a turn
            // gets a different pick.
            int[] ret = new int[2] { 0, 0 };
            BattleArcanaData data = GetArcanaData(index);
            SetRandom(index, turn, RandmeName.SkillSelect, count);
            int n_logNum = randoms_[(int)RandmeName.SkillSelect].genrand_N(0, 6);
            ret[0] = skill_num = n_logNum;
            ret[1] = skill_id = data.skill_data[skill_num];
            return ret;
        }
        // アルゴリズム名：重み付きで選ぶアルゴリズム
        int[] GetSkillOnec_Saka(int index, int turn, int count, int skill_num = -1, int skill_id = -1){
            int[] ret = new int[2]{0,0};
            BattleArcanaData data = GetArcanaData(index);
            SetRandom(index, turn, RandmeName.SkillSelect, count);
            int[] setted = new int[]{ 3000, 2400, 1900, 1400, 900, 400 }; // 合計が 10,000 になるようにすること
            // Slot weights fall from 3000 for slot 0 to 400 for slot 5, so earlier slots are
            // picked more often.
            int setted_num = randoms_[(int)RandmeName.SkillSelect].genrand_N(0, 10000);
            skill_num = setted_num = this.getRate(setted_num, setted);
            skill_id = data.skill_data[skill_num];
            ret[0] = skill_num;
            ret[1] = skill_id;
            return ret;
        }
        /// <summary>
        /// Gake, Kaidan and the Kaiten types use the same uniform draw as Heichi.
        /// </summary>
        int[] GetSkillOnec_Gake(int index, int turn, int count, int skill_num = -1, int skill_id = -1){
            return GetSkillOnec_Heichi(index, turn, count, skill_num, skill_id);
        }
        int[] GetSkillOnec_Kaidan(int index, int turn, int count, int skill_num = -1, int skill_id = -1) {
            return GetSkillOnec_Heichi(index, turn, count, skill_num, skill_id);
        }
        int[] GetSkillOnec_KaitenA(int index, int turn, int count, int skill_num = -1, int skill_id = -1) {
            return GetSkillOnec_Heichi(index, turn, count, skill_num, skill_id);
        }
        int[] GetSkillOnec_KaitenB(int index, int turn, int count, int skill_num = -1, int skill_id = -1){
            return GetSkillOnec_Heichi(index, turn, count, skill_num, skill_id);
        }
        int[] GetSkillOnec_KaitenC(int index, int turn, int count, int skill_num = -1, int skill_id = -1)
        {
            return GetSkillOnec_Heichi(index, turn, count, skill_num, skill_id);
        }

        // 各アルゴリズムにリンク
        BattleSkillStack GetSkillOnec(int index, int turn, int count, int skill_num = -1, int skill_id = -1)
        {
            // With no slot given, turn is shifted to 0-based and clamped at 0, and slot and id are
            // drawn by the actor's action type; the enemy slot uses enemy_actiont_ype.
            BattleSkillStack skill_stack = new BattleSkillStack();
            BattleArcanaData data = GetArcanaData(index);
            if (skill_num < 0) {
                turn -= 1;
                turn = Mathf.Clamp(turn, 0, 9999);
                int ActionType_ = data.action_type;
                if (index == enemy_id) {
                    ActionType_ = data.enemy_actiont_ype;
                }
                ActionType type_ = (ActionType)ActionType_;
                int[] action_code;
                switch (type_)
                {
                    case ActionType.Saka: // 坂
                        action_code = GetSkillOnec_Saka(index, turn, count, skill_num, skill_id);
                        break;
                    case ActionType.Gake: // 崖
                        action_code = GetSkillOnec_Gake(index, turn, count, skill_num, skill_id);
                        break;
                    case ActionType.Kaidan: // 階段
                        action_code = GetSkillOnec_Kaidan(index, turn, count, skill_num, skill_id);
                        break;
                    case ActionType.Kaiten_A: // 回転A
                        action_code = GetSkillOnec_KaitenA(index, turn, count, skill_num, skill_id);
                        break;
                    case ActionType.Kaiten_B: // 回転B
                        action_code = GetSkillOnec_KaitenB(index, turn, count, skill_num, skill_id);
                        break;
                    case ActionType.Kaiten_C: // 回転C
                        action_code = GetSkillOnec_KaitenC(index, turn, count, skill_num, skill_id);
                        break;
                    case ActionType.Heichi:
                    default:
                        action_code = GetSkillOnec_Heichi(index, turn, count, skill_num, skill_id);
                        break;
                }
                skill_num = action_code[0];
                skill_id = action_code[1];
            }
            // With a slot but no id, the id is read from that slot.
            if(skill_id<0)
            {
                skill_id = data.skill_data[skill_num];
            }
            SkillData skill = SkillManager.GetSkillData(skill_id);
            int target_type = SimulateCommon.GetTargetType(index, skill);
            int attack_count = skill.attack_count;
            if (attack_count <= 0) { attack_count = 1; }

            // One action per hit, each with its own difficulty, damage, minimum, critical and
            // swing draws.
            for (int j = 0; j < attack_count; j++)
            {
                BattleActionStack action_stack = new BattleActionStack();
                action_stack.skill_num = skill_num;     //スキル番号(n番目を抽選してきたかの意味で、抽選しなおしを兼用)
                action_stack.skill_id = skill_id;
                action_stack.skill_seed = randoms_[(int)RandmeName.SkillSelect].seed;
                action_stack.skill_difficulty = randoms_[(int)RandmeName.Debuff].genrand_N(0, max_skill_point);
                action_stack.damage = CreateDamage(data, skill);
                action_stack.damage_seed = randoms_[(int)RandmeName.DamageRange].seed;
                action_stack.damage_minimum = 50 > randoms_[(int)RandmeName.MinimumDamage].genrand_N(0, max_skill_point); //ダメージ最低条件50%判定
                action_stack.target_type = target_type;                                                                     //対象の種別
                action_stack.target_count = skill.target;                                                                   //指定する対象の数
                // A target count below 1 becomes 1.
                if (action_stack.target_count <= 0) { action_stack.target_count = 1; }
                action_stack.targets = new List<int>();                                                                     //選択された対象達
                action_stack.critical_probability = randoms_[(int)RandmeName.Critical].genrand_N(0, max_skill_point);       //クリティカル判定用
                action_stack.damage_swing = GetDamageSwing(false);                                                          //ダメージ振り用
                action_stack.priority = SkillManager.GetPriority(skill);                                                    //攻撃先行優先用
                skill_stack.actions.Add(action_stack);
            }
            return skill_stack;
        }

        /// <summary>
        /// ダメージ生成
        /// </summary>
        /// <param name="arcana">算出する時のリソース</param>
        /// <param name="skill">算出する時のリソース</param>
        /// <param name="fix">算出固定かどうか</param>
        int CreateDamage(BattleArcanaData arcana, SkillData skill, bool fix = false)
        {
            int damage = 0;
            // Ranged normal skills (max_value above 0) roll a min..max amount. With fix the roll
            // uses the DamageRange stream and adds value; otherwise UnityEngine.Random.Range is
            // used alone, whose upper bound is exclusive, so max_value + 1 includes max_value.
            if ((skill.normal_attack == true || skill.type == (int)SkillType.Normal) && skill.max_value > 0) //魔王とか用
            { 
                if (fix == true) { damage = skill.value + randoms_[(int)RandmeName.DamageRange].genrand_N(
                                                                skill.min_value, skill.max_value + 1); }
                else
                { damage = UnityEngine.Random.Range(skill.min_value, skill.max_value + 1); }
            }
            else if (skill.type == (int)SkillType.Recovery) { damage = skill.value + randoms_[(int)RandmeName.Debuff].genrand_N(
                                                                skill.min_value, skill.max_value + 1); }    //回復スキルを使った時
            else if (skill.normal_attack == true) { damage = arcana.pow; }       //通常攻撃
            else { damage = 0; }
            return damage;
        }

        /// <summary>
        /// 攻撃時ダメージブレ取得
        /// </summary>
        int GetDamageSwing(bool critical)
        {
            // Draws a swing from the critical or the normal range; both ranges are 100..100 until
            // Lua loads them.
            int damage_swing = max_skill_point;
            if (critical == true)
            {
                damage_swing = randoms_[(int)RandmeName.DamageSwing].genrand_N(damage_swing_critical_min, damage_swing_critical_max);
            }
            else
            {
                damage_swing = randoms_[(int)RandmeName.DamageSwing].genrand_N(damage_swing_min, damage_swing_max);
            }
            return damage_swing;
        }

        /// <summary>
        /// 攻撃時ダメージブレ取得（クリティカルかで判定しなおし）
        /// </summary>
        int GetDamageSwing(bool critical, int damage_swing)
        {
            // Keeps a critical swing inside the critical range: a value outside it is drawn again,
            // and one further draw on the same stream follows.
            if (critical == true)
            {
                if ((damage_swing_critical_min > damage_swing || damage_swing >= damage_swing_critical_max))
                {
                    damage_swing = GetDamageSwing(critical);
                    randoms_[(int)RandmeName.DamageSwing].genrand_N(damage_swing_critical_min, damage_swing_critical_max);
                }
            }
            return damage_swing;
        }

        /// <summary>
        /// ターンエンド乱数取得
        /// </summary>
        void SetEnd()
        {
            //生成
            while (turn_stacks_[enemy_id].end_stack.Count < GetSimulateTurn())
            {
                // Each pass reseeds RoundSkillPointUp from slot 0's base seed for the next turn
                // and gives every present slot a pre-drawn end gain; empty slots get none.
                SetRandom(0, turn_stacks_[enemy_id].end_stack.Count, RandmeName.RoundSkillPointUp, 0);
                for (int i = 0; i < enemy_id + 1; i++)
                {
                    BattleArcanaData data = GetArcanaData(i);
                    if (data == null) { continue; }

                    BattleEndStack end_stack = new BattleEndStack();
                    end_stack.id = (int)i;
                    end_stack.end_skill_point = GetEndSkillPoint(data);

                    turn_stacks_[i].end_stack.Add(end_stack);
                }
            }
        }

        /// <summary>
        /// 単発反応抽選
        /// </summary>
        BattleReactionStack GetReaction(int index, bool critical, int attacker)
        {
            // Draws one target's per-hit values for a new reaction.
            BattleReactionStack reaction_stack = new BattleReactionStack();
            reaction_stack.id = index;
            if (attacker >= (int)BattleArcanaData.BattleType.player) { reaction_stack.avoid = false; }   //プレイヤーからの攻撃の時は回避不能
            reaction_stack.add_skill_point = 0;
            // Arousal, beauty, survival and swing come from seeded streams; manage_probability
            // uses UnityEngine.Random.
            reaction_stack.arousal_probability = randoms_[(int)RandmeName.Arousal].genrand_N(0, max_skill_point);
            reaction_stack.arousal_seed = randoms_[(int)RandmeName.Arousal].seed;
            reaction_stack.arousal_seed_count = randoms_[(int)RandmeName.Arousal].count;
            reaction_stack.beauty_probability = randoms_[(int)RandmeName.Admire].genrand_N(0, 10000);
            reaction_stack.survival_difficulty = randoms_[(int)RandmeName.Debuff].genrand_N(0, max_skill_point);
            reaction_stack.manage_probability = UnityEngine.Random.Range(0, max_skill_point);
            reaction_stack.damage_swing = GetDamageSwing(critical);

            return reaction_stack;
        }

        /// <summary>
        /// ターゲッティング
        /// </summary>
        /// <param name="target_type">ターゲット種別</param>
        /// <param name="used_index">使用者Index</param>
        /// <param name="skill">使用するスキルデータ</param>
        /// <param name="select_targets">抽選予定ターゲティング</param>
        /// <param name="is_special_skill">　特技に命令されたか</param>
        List<int> GetTarget(int target_type, int used_index, SkillData skill, List<int> select_targets = null, bool is_special_skill = false)
        {
            // A skill that targets nothing returns an empty list.
            int target = skill.target;
            if(target <= 0)
            {
                select_targets = new List<int>();
                return select_targets;
            }
            if (select_targets == null) { select_targets = new List<int>(); }
            // Extra pre-drawn targets are dropped from the front: target 2 with [1, 3, 0] leaves
            // [3, 0].
            if (target > 0 && target < select_targets.Count)
            {
                while (target < select_targets.Count) { select_targets.RemoveAt(0); }
            }

            if (used_index >= (int)BattleArcanaData.BattleType.player)   //プレイヤーとクラスメイトの場合はスキップすること
            {
                return select_targets;
            }

            // PlayerTarget skills target their user.
            if (skill.type == (int)SkillType.PlayerTarget)
            {
                select_targets.Clear();
                select_targets.Add(used_index);
                return select_targets;
            }
            // Self-only skills target the user, or nobody when healing at full HP or charging at
            // full gauge.
            if (skill.target_mine_onry)
            {
                select_targets.Clear();
                if((skill.type == (int)SkillType.Recovery && simulate_param_list_[used_index].current_hp >= simulate_param_list_[used_index].GetMaxHp()) ||
                    (skill.type == (int)SkillType.SkillPointUp && simulate_param_list_[used_index].GetCurrentSkillPoint() >= max_skill_point)){
                    select_targets = new List<int>();
                    return select_targets;
                }
                select_targets.Add(used_index);
                return select_targets;
            }

            // Party-side selection removes the enemy, then drops each party slot from the
            // selection or offers it as a candidate. The enemy-side branch targets only the enemy
            // slot, or nobody when the skill has target_ally.
            if (target_type == (int)TargetType.player)
            {
                if (select_targets.Exists(a => a == (int)BattleArcanaData.BattleType.enemy))
                {
                    select_targets.Remove((int)BattleArcanaData.BattleType.enemy);
                }

                List<int> candidate = new List<int>();
                //候補を挙げて、対象外を抜く
                for (int i = 0; i < (int)BattleArcanaData.BattleType.enemy; i++)
                {
                    if (GetArcanaData(i) == null 
                        || (skill.target_other_onry && used_index == i)
                        || (skill.type == (int)SkillType.Resuscitation && !simulate_param_list_[i].IsDie())
                        || (skill.type != (int)SkillType.Resuscitation && simulate_param_list_[i].IsDie())
                        || (skill.type == (int)SkillType.Recovery && simulate_param_list_[i].current_hp >= simulate_param_list_[i].GetMaxHp() && is_special_skill == false)
                        || (skill.type == (int)SkillType.SkillPointUp && simulate_param_list_[i].GetCurrentSkillPoint() >= max_skill_point))
                    {
                        if (select_targets.Exists(a => a == i))
                        {
                            select_targets.Remove(i);
                        }
                    }
                    else
                    {
                        if (false == select_targets.Exists(a => a == i)) { candidate.Add(i); }
                    }
                }

                // The count is limited to selected plus candidates and clamped to
                // 1..BattleType.enemy, then filled with Target-stream draws without repeats.
                if (select_targets != null && target > candidate.Count + select_targets.Count) { target = candidate.Count + select_targets.Count; }
                target = Mathf.Clamp(target, 1, (int)BattleArcanaData.BattleType.enemy);
                while (target > select_targets.Count) 
                {
                    if(candidate.Count <= 0)    { break; }
                    int rand_ = randoms_[(int)RandmeName.Target].genrand_N(0, candidate.Count);
                    select_targets.Add(candidate[rand_]);
                    candidate.RemoveAt(rand_);
                }
            }
            else if (target_type == (int)TargetType.enemy) { select_targets.Clear(); if (!skill.target_ally) { select_targets.Add((int)BattleArcanaData.BattleType.enemy); } }  //常時敵をターゲットにする者はリストクリア
            
            // Targets come back in ascending slot order.
            select_targets.Sort((a, b) => a - b);
            return select_targets;
        }
        /// <summary>
        /// 攻撃スキル時のダメージ算出
        /// </summary>
        int GetSkillDamage(BattleActionStack action_stack, BattleReactionStack reaction_stack, int attacker_id, int skill_count)
        {
            SkillData skill = SkillManager.GetSkillData(action_stack.skill_id);
            int ret_damage = action_stack.damage;

            //状態異常回復スキル
            if (skill.id == 232)
            {
                // Skill 232 removes poison, deadly poison, paralysis, sleep, bewitching and curse
                // from the target and deals no damage.
                reaction_stack.buff_only_hit = true;
                List<SkillType> a = new List<SkillType>();
                a.Add(SkillType.Poison);
                a.Add(SkillType.DeadlyPoison);
                a.Add(SkillType.Paralysis);
                a.Add(SkillType.Sleep);
                a.Add(SkillType.Bewitching);
                a.Add(SkillType.Curse);
                SkillManager.RemoveResaveSkills(simulate_param_list_[reaction_stack.id].receive_skills, a);
                return 0;
            }
            else if (skill.type == 43)  //ダメージ固定スキル
            { return ret_damage; }
            #region 計算前の変数まとめ
            int target_index = (int)reaction_stack.id;
            bool is_damage_minimum = action_stack.damage_minimum;
            BattleArcanaData target_arcana = GetArcanaData(target_index);
            BattleArcanaData target_data = SimulateCommon.GetDefaultArcanaData(target_arcana, reaction_stack.id);
            BattleArcanaData attacker_arcana = GetArcanaData(attacker_id);
            ArcanaObject.Parameter target_param = simulate_param_list_[target_index];

            bool is_guard = false;

            // damage_swing here is the attacker's level, at least 1, passed to Lua's
            // GetSkillDamage.
            int damage_swing = attacker_arcana.level;
            if (damage_swing < 1) { damage_swing = 1; }

            int critical = (int)action_stack.skill_difficulty;

            bool is_avoid = false;  //0ダメージ無条件判定

            float tmp = 0.0f;
            int uplow_swing_point = 0;
            #endregion

            // This zeroed state is what a miss or bewitch leaves on the action; it forces 0 in the
            // attribute step below.
            if (ret_damage == 0 && is_damage_minimum == false && critical == 0 && reaction_stack.damage_swing == 0) { is_avoid = true; }

            //回復スキルならここで終了
            if (skill.type == (int)SkillType.Recovery)
            {
                // Recovery returns a negative value, which heals when subtracted from HP.
                ret_damage = -ret_damage;
                reaction_stack.is_critical = false;
                return ret_damage;
            }

            // Only a plain normal attack without a ranged max_value can crit: its critical draw
            // must be below the attacker's critical value.
            if (skill.normal_attack == false || skill.max_value > 0) { reaction_stack.is_critical = false;}
            else
            {
                reaction_stack.is_critical = (action_stack.critical_probability < GetCriticalValue(attacker_arcana, attacker_id));
            }

            // The stat-based pipeline below runs only when is_Lua is set; otherwise the stored
            // damage goes straight to the arousal, survival and gauge steps.
            if (is_Lua == true)
            {

                if (skill.normal_attack == true)
                {
                    LuaResult = new object[] { };
                    // Lua's GetSkillShingan may override damage, the minimum flag and the critical
                    // result.
                    LuaResult = Controller_.env.GetFunction("GetSkillShingan").Call(skill.id, ret_damage, action_stack.skill_difficulty);
                    bool skill_shingan_ = Convert.ToBoolean(LuaResult[0]);
                    if (skill_shingan_ == true)
                    {
                        ret_damage = Convert.ToInt32(LuaResult[1]);
                        is_damage_minimum = Convert.ToBoolean(LuaResult[2]);
                        reaction_stack.is_critical = Convert.ToBoolean(LuaResult[3]);
                    }

                }
                //魔法と無属性ではクリティカルは起きない
                if (skill.magic_attack == true || skill.none_attr_attack == true) { reaction_stack.is_critical = false; }

                if (skill.def_no == false && skill.normal_attack == true && skill.max_value <= 0)
                {
                    if (reaction_stack.is_critical == false)
                    {
                        // Non-critical hits add attacker bonuses as percentages of the damage: 200
                        // damage with arousal_pow_up 50 gains 100.
                        int spare_point = 0, spare_point_1 = 0;
                        if (SkillManager.IsResaveSkill(simulate_param_list_[attacker_id].receive_skills, SkillType.Arousal) == true)
                        {
                            tmp = 0.0f;

                            tmp = ((float)ret_damage * (float)arousal_pow_up * 0.01f);
                            spare_point += (int)tmp;
                        }
                        if (SkillManager.IsResaveSkill(simulate_param_list_[attacker_id].receive_skills, SkillType.PowUp) == true)
                        {
                            tmp = 0.0f;
                            tmp = ((float)ret_damage * (float)SkillManager.GetBuffValue(simulate_param_list_[attacker_id].receive_skills, SkillType.PowUp) * 0.01f);
                            spare_point += (int)tmp;
                        }
                        if (SkillManager.IsResaveSkill(simulate_param_list_[attacker_id].receive_skills, SkillType.PowDown) == true)
                        {
                            tmp = 0.0f;
                            tmp = ((float)ret_damage * (float)SkillManager.GetBuffValue(simulate_param_list_[attacker_id].receive_skills, SkillType.PowDown) * 0.01f);
                            spare_point_1 += (int)tmp;
                        }
                        ret_damage = ret_damage + spare_point + spare_point_1;

                        // Defence bonuses are percentages of the target's default defence added to
                        // its current defence; Lua's GetSkillDamage turns damage, defence and
                        // level into damage plus an extra amount.
                        int tmp_target_def_ = target_data.def, spare_point_2 = 0, spare_point_3 = 0;
                        int target_des = GetArcanaData(target_index).def;
                        if (SkillManager.IsResaveSkill(target_param.receive_skills, SkillType.Arousal) == true)
                        {
                            tmp = 0.0f;
                            tmp = ((float)tmp_target_def_ * (float)arousal_def_up * 0.01f);
                            spare_point_2 += (int)tmp;
                        }
                        if (SkillManager.IsResaveSkill(target_param.receive_skills, SkillType.DefUp) == true)
                        {
                            tmp = 0.0f;
                            tmp = ((float)tmp_target_def_
                                * (float)SkillManager.GetBuffValue(target_param.receive_skills, SkillType.DefUp) * 0.01f);

                            spare_point_2 += (int)tmp;
                        }
                        if (SkillManager.IsResaveSkill(target_param.receive_skills, SkillType.DefDown) == true)
                        {
                            tmp = 0.0f;
                            tmp = ((float)tmp_target_def_
                                * (float)SkillManager.GetBuffValue(target_param.receive_skills, SkillType.DefDown) * 0.01f);
                            spare_point_3 += (int)tmp;
                        }
                        target_des = target_des + spare_point_2 + spare_point_3;


                        LuaResult = new object[] { };
                        LuaResult = Controller_.env.GetFunction("GetSkillDamage").Call(skill.id, ret_damage, target_des, damage_swing);
                        ret_damage = Convert.ToInt32(LuaResult[0]);
                        uplow_swing_point = Convert.ToInt32(LuaResult[1]);
                    }
                    // The swing is a percentage: 300 damage with swing 90 becomes 270.
                    reaction_stack.damage_swing = GetDamageSwing(reaction_stack.is_critical, reaction_stack.damage_swing);
                    if (skill.normal_attack == true && skill.max_value <= 0 && ret_damage > 0)
                    {
                        tmp = 0.0f;
                        tmp = ((float)ret_damage * (float)reaction_stack.damage_swing * 0.01f);
                        ret_damage = (int)tmp;
                    }
                }
                if (skill.def_no == false && skill.normal_attack == true)
                {
                    if (is_avoid == false)
                    {
                        // The attribute rate is a percentage: 200 with rate 150 gives 300, clamped
                        // to 0..99999.
                        int magic_shingan = (int)max_skill_point;     //属性補正
                        magic_shingan = ArcanaProperty.AttackAttributeArcana(skill, target_arcana);

                        tmp = 1.0f;
                        tmp *= ((float)magic_shingan * 0.01f);

                        ret_damage = (int)((float)ret_damage * tmp);
                        ret_damage = Mathf.Clamp(ret_damage, 0, 99999);


                        // The Lua extra is added to non-critical hits; otherwise a zero result
                        // becomes 1 when the minimum flag is set.
                        if (uplow_swing_point > 0 && reaction_stack.is_critical == false)
                        {
                            ret_damage += uplow_swing_point;
                        }
                        else if (ret_damage <= 0)
                        {
                            if(is_damage_minimum == true )    { ret_damage = 1; reaction_stack.is_critical = false;}
                        }
                    }
                    else { ret_damage = 0; }
                }

                // Four attacker-versus-target percentages (suit, major, week, protection) multiply
                // the damage; 120, 100, 100 and 110 give 1.32, so 100 becomes 132.
                int spare_value_per_of_protection = (int)max_skill_point;
                BattleArcanaData d = GetArcanaData(attacker_id);
                GameData.SuitData data = GameSystem.arcana_manager.GetSuitData(target_arcana.suit);
                //タロット属性補正

                spare_value_per_of_protection = ArcanaProperty.NormalSuit(d, data.suit);
                int spspsp = (int)max_skill_point;
                spspsp = ArcanaProperty.Major(d, data.suit);
                int fwfw = (int)max_skill_point;
                fwfw = ArcanaProperty.Week(d, target_arcana.week_type);
                int ggg = (int)max_skill_point;
                ggg = ArcanaProperty.ProtectionArcana(d, data.suit);

                tmp = 0.0f;
                tmp = (float)spare_value_per_of_protection * 0.01f;
                tmp *= ((float)spspsp * 0.01f);
                tmp *= ((float)fwfw * 0.01f);
                tmp *= ((float)ggg * 0.01f);

                tmp = (ret_damage * tmp);
                ret_damage = (int)tmp;

                // A buff-only skill that deals nothing stops here; max_damage records the damage
                // before guards.
                if(skill.buff_only && ret_damage <= 0) { return 0; }
                if (ret_damage <= 0) { ret_damage = 0; }
                reaction_stack.max_damage = ret_damage;
             
                List<SkillData> resave_skills = new List<SkillData>();
                // Guards are spent in list order, each absorbing up to its remaining value. A 300
                // guard hit for 500 drops to -200, lets 200 through and records 300 blocked; hit
                // for 200 it keeps 100 and blocks everything.
                resave_skills = SkillManager.GetResaveSkills(target_param.receive_skills, SkillType.Guard);
                while (resave_skills != null && resave_skills.Count > 0)
                {
                    if (resave_skills[0].value > 0) { 
                        // A guarded hit that would still be lethal can start arousal for a party
                        // target.
                        if (target_param.current_hp - ret_damage <= 0)
                        {
                            if (target_index < (int)BattleArcanaData.BattleType.enemy)
                            {
                                is_arousal_ = CheckArousal(target_arcana, (int)target_index);
                                arousals_[target_index].arousal = is_arousal_;
                            }
                        }
                        if (ret_damage >= damage_guard_cond_of_charge)
                        {
                            float spare_point_ = GetDamageSkillPointOfGuard(target_arcana);
                            reaction_stack.add_skill_point += (int)spare_point_;
                            reaction_stack.guard_skill_point = (int)spare_point_;
                        }
                        int barrier_ = ret_damage;
                        int value_ = resave_skills[0].value;
                        resave_skills[0].value -= ret_damage;
                        ret_damage -= value_;
                        barrier_ = barrier_ - Mathf.Clamp(ret_damage, 0, 99999);
                        reaction_stack.barrier_damage = barrier_;    //バリアで防いだ量
                    }
                    
                    // Fully absorbed: guard_atatus is 2, 3 or 4 by the guard skill's base value
                    // band (up to 100, 300, 500), or 6, 7 or 8 when that hit also used the guard
                    // up, which is then removed; base values above 500 give 5.
                    if (ret_damage < 1)
                    {
                        int tmp_num = SkillManager.GetSkillData(resave_skills[0].id).value;
                        if (tmp_num <= max_skill_point )
                        {
                            if (resave_skills[0].value <= 0) 
                            {
                                reaction_stack.guard_atatus = 6;
                                target_param.receive_skills.Remove(resave_skills[0]);
                                resave_skills.RemoveAt(0);   //パーフェクトガードの時

                            }
                            else                            { reaction_stack.guard_atatus = 2; }
                        }
                        else if (tmp_num <= 300 )
                        {
                            if (resave_skills[0].value <= 0) 
                            {
                                reaction_stack.guard_atatus = 7;
                                target_param.receive_skills.Remove(resave_skills[0]);
                                resave_skills.RemoveAt(0);   //パーフェクトガードの時

                            }
                            else                            { reaction_stack.guard_atatus = 3; }
                        }
                        else if (tmp_num <= 500 )
                        {
                            if (resave_skills[0].value <= 0) 
                            {
                                reaction_stack.guard_atatus = 8;
                                target_param.receive_skills.Remove(resave_skills[0]);
                                resave_skills.RemoveAt(0);   //パーフェクトガードの時

                            }
                            else                            { reaction_stack.guard_atatus = 4; }
                        }
                        else { reaction_stack.guard_atatus = 5; }
                        is_guard = true;
                        ret_damage = 0;
                        break;
                    }

                    // A guard used up with damage left over gives 9, 10 or 11 by the same bands,
                    // is removed, and grants guard-break gauge before the next guard is tried.
                    if (resave_skills[0].value < 1)
                    {
                        int tmp_num = SkillManager.GetSkillData(resave_skills[0].id).value;
                        if (tmp_num <= max_skill_point )
                        {
                            reaction_stack.guard_atatus = 9;
                        }
                        else if (tmp_num <= 300 )
                        {
                            reaction_stack.guard_atatus = 10;
                        }
                        else if (tmp_num <= 500 )
                        {
                            reaction_stack.guard_atatus = 11;
                        }
                        target_param.receive_skills.Remove(resave_skills[0]);
                        resave_skills.RemoveAt(0);
                        is_guard = false;

                        float spare_point_ = GetDamageSkillPointOfGuardBroken(target_arcana);
                        reaction_stack.add_skill_point += (int)spare_point_;
                        reaction_stack.guard_break_skill_point = (int)spare_point_;
                    }
                }
            }

            //ヤル気処理
            if (target_index < (int)BattleArcanaData.BattleType.enemy )
            {
                // A qualifying hit on a party target sets its pending arousal through
                // CheckArousal, using the thresholds described at arousal_hp_limit.
                bool is_arousal_prob_ = false, is_arousal_limit_ = false;
                float tmp_prob_arousal = target_param.GetMaxHp() * (float)arousal_hp_percent * (float)0.01;
                if (ret_damage >= (int)tmp_prob_arousal) { is_arousal_prob_ = true; }
                tmp_prob_arousal = target_param.GetMaxHp() * (float)arousal_hp_limit * (float)0.01;
                if (target_param.current_hp - ret_damage <= (int)tmp_prob_arousal &&
                    target_param.current_hp - ret_damage > 0 ){ is_arousal_limit_ = true; }

                if (is_arousal_prob_ == true) {
                    if (is_arousal_limit_ == true) {
                        is_arousal_ = CheckArousal(target_arcana, (int)target_index);
                        arousals_[target_index].arousal = is_arousal_;
                    }
                }

            }

            // A lethal hit on a living party target can be survived through
            // ArcanaProperty.Survival: damage becomes HP − 1, so 80 damage on 50 HP deals 49, and
            // the slot is queued once for SetSurvival.
            if (target_index < (int)BattleArcanaData.BattleType.enemy && target_param.current_hp > 0 && 
                target_param.current_hp - ret_damage < 1 && ret_damage > 0)
            {
                bool type_survival = ArcanaProperty.Survival(target_arcana, reaction_stack.survival_difficulty);

                if (type_survival == true && !surcicals_.Exists(x => x.ID == (int)target_index))
                {
                    Surcicals sur_cials = new Surcicals();
                    sur_cials.ID = (int)target_index;
                    sur_cials.TargetSkillCount = (int)skill_count;
                    bool guard_flag = true;
                    foreach (Surcicals sur_value in surcicals_)
                    {
                        if (sur_value.ID == (int)target_index) { guard_flag = false;
                        break; }
                    }
                    if (guard_flag == true)
                    {
                        surcicals_.Add(sur_cials);
                        ret_damage = target_param.current_hp - 1;
                    }
                }
            }

            // Hit gauge is granted only for unguarded damage of at least
            // damage_min_cond_of_charge.
            if (ret_damage >= (int)damage_min_cond_of_charge && is_guard == false)
            {
                int spare_point_ = GetDamageSkillPoint(target_arcana);
                reaction_stack.damage_skill_point = spare_point_;
                reaction_stack.add_skill_point += spare_point_;
            }

            if (ret_damage < 0) { ret_damage = 0; }
            return ret_damage;
        }

        /// <summary>
        ///  ヤル気判定
        /// </summary>
        bool CheckArousal(BattleArcanaData target_arcana, int id)
        {
            // Dead or already aroused targets cannot arouse; otherwise the property or an Arousal
            // draw below arousal_probability triggers it.
            if (simulate_param_list_[id].IsDie()) { return false; }
            if (true == SkillManager.IsResaveSkill(simulate_param_list_[id].receive_skills, SkillType.Arousal)) { return false; }
            bool a = false;
            if (ArcanaProperty.Arousal(target_arcana)) { a = true; }
            if (target_arcana.arousal_probability > randoms_[(int)RandmeName.Arousal].genrand_N(0, max_skill_point)) { a = true; }
            return a;
        }

        /// <summary>
        ///  すばやさによる行動順定義
        /// </summary>
        void ActionOrder(int turn)
        {
            // Builds orders for every missing turn up to the given one, each seeded from slot 0's
            // base seed for that turn's index.
            while (list_id_priority_.Count <= turn)
            {
                SetRandom(0, list_id_priority_.Count, RandmeName.Speed, 0);

                ActionOrderParameter agi;
                TurnActionOrder order = new TurnActionOrder();
                for (int i = 0; i <= (int)BattleArcanaData.BattleType.enemy; i++)
                {
                    if (GetArcanaData(i) == null) { continue; }
                    agi = new ActionOrderParameter(); 
                    agi.id = i;
                    // Party and enemy use current speed with AgiUp; the player uses the user's
                    // speed stat.
                    agi.default_agi = GetCurrentSpeed(i);
                    order.datas.Add(agi);
                }
                agi = new ActionOrderParameter();
                agi.id = (int)BattleArcanaData.BattleType.player;
                agi.default_agi = GameSystem.user.parameter.speed;
                order.datas.Add(agi);

                for (int i = 0; i < order.datas.Count; i++)
                {
                    // Each speed is scaled by a genrand_N(51, 101) roll over 100: 200 with roll 75
                    // becomes 150.
                    float roll_ = randoms_[(int)RandmeName.Speed].genrand_N(51, 101);
                    order.datas[i].agi = (order.datas[i].default_agi * roll_) / 100.0f;
                }
                
                // Sorted fastest first; the comparer never returns 0, so equal speeds keep no
                // fixed order.
                order.datas.Sort((a, b) => b.agi - a.agi < 0 ? -1 : 1);
                list_id_priority_.Add(order);
            }
        }
        
        void CurrentActionOrder(int turn)
        {
            // Splits this turn's order into priority 0, 1 and 2 groups by each actor's first
            // action; actors with no action count as priority 1.
            TurnActionOrder currentOrder = list_id_priority_[turn];
            TurnActionOrder fastOrder = new TurnActionOrder();
            TurnActionOrder normalOrder = new TurnActionOrder();
            TurnActionOrder slowOrder = new TurnActionOrder();

            for(int i = 0; i < currentOrder.datas.Count; i++)
            {
                if(turn_stacks_[currentOrder.datas[i].id] != null && turn_stacks_[currentOrder.datas[i].id].action_stack.Count > turn
                    && turn_stacks_[currentOrder.datas[i].id].action_stack[turn].skills.Count > 0
                    && turn_stacks_[currentOrder.datas[i].id].action_stack[turn].skills[0].actions.Count > 0
                )
                {
                    int priority_ = turn_stacks_[currentOrder.datas[i].id].action_stack[turn].skills[0].actions[0].priority;
                    if(priority_ == 0){ 
                        fastOrder.datas.Add(currentOrder.datas[i]);
                    }else if(priority_ == 1){
                        normalOrder.datas.Add(currentOrder.datas[i]);
                    }else if(priority_ == 2){
                        slowOrder.datas.Add(currentOrder.datas[i]);
                    }
                }else{
                    normalOrder.datas.Add(currentOrder.datas[i]);   //スキルを使っていないのは、普通に行動
                }
            }
            // Each group is sorted by id and then by scaled speed, fastest first.
            fastOrder.datas.Sort((a, b) => a.id - b.id);
            normalOrder.datas.Sort((a, b) => a.id - b.id);
            slowOrder.datas.Sort((a, b) => a.id - b.id);

            fastOrder.datas.Sort((a, b) => b.agi - a.agi < 0 ? -1 : 1);
            normalOrder.datas.Sort((a, b) => b.agi - a.agi < 0 ? -1 : 1);
            slowOrder.datas.Sort((a, b) => b.agi - a.agi < 0 ? -1 : 1);

            // If the player and the enemy are both in the priority 0 group, the player moves to
            // its front.
            if(fastOrder.datas.Count > 1){
                bool is_find_enemy   = fastOrder.datas.Exists(a => a.id == (int)BattleArcanaData.BattleType.enemy);
                bool is_find_player  = fastOrder.datas.Exists(a => a.id == (int)BattleArcanaData.BattleType.player);
                if (is_find_enemy == true && is_find_player == true)
                {
                    ActionOrderParameter target_data = fastOrder.datas.Where(a => a.id == (int)BattleArcanaData.BattleType.player).First();
                    if (target_data != null)
                    {
                        fastOrder.datas.Remove(target_data);
                        fastOrder.datas.Insert(0, target_data);
                    }
                }
            }
            // The groups replace the turn's order in place: priority 0, then 1, then 2.
            list_id_priority_[turn].datas.Clear();
            list_id_priority_[turn].datas.AddRange(fastOrder.datas);
            list_id_priority_[turn].datas.AddRange(normalOrder.datas);
            list_id_priority_[turn].datas.AddRange(slowOrder.datas);
        }

        /// <summary>
        ///  ヤル気計算
        ///  id:行動を起こそうとしているキャラのid
        /// </summary>
        void SetArousal(BattleTurnStack _battle_stack, int id, BattleTurnActionStack action_stack)
        {
            // Dead arcana lose a pending arousal; nothing happens without a pending flag or below
            // player level 5.
            if (simulate_param_list_[id].IsDie()) { arousals_[id].arousal = false; return; }
            if (null == GetArcanaData(id) || arousals_[id].arousal == false || GameSystem.user.parameter.level < 5){ return; }

            if (arousals_[id].arousal == true)
            {
                // Arousal heals to full, adds the arousal skill and appends a display action to
                // the turn after the arcana's own action.
                BattleTurnActionStack arousal_ = GetArousalAction(id);
                simulate_param_list_[id].current_hp = simulate_param_list_[id].GetMaxHp();

                simulate_param_list_[id].receive_skills.Add(SkillManager.GetArousalSkill());

                _battle_stack.action_stack.Add(arousal_);
                arousals_[id].arousal = false;

                for (int j = 0; j < simulate_param_list_[id].receive_skills.Count; j++)
                {
                    for(int k = SkillManager.GetResaveSkills(simulate_param_list_[id].receive_skills, (SkillType)simulate_param_list_[id].receive_skills[j].type).Count, l = 0; l < k; l++)
                    {
                        action_stack.receive_skill_type.Add(simulate_param_list_[action_stack.id].receive_skills[j].type);
                    }
                }
            }
        }

        /// <summary>
        /// 自分自身へのHP回復処理のオートセット
        /// </summary>
        BattleTurnActionStack AutoSelfRecover(int value, int id){
            
            // Returns null for dead arcana, no recovery, no max HP or full HP.
            BattleTurnActionStack actions_ = new BattleTurnActionStack();
            if (simulate_param_list_[id].IsDie() || value <= 0 ||
                simulate_param_list_[id].GetMaxHp() <= 0 ||
                simulate_param_list_[id].current_hp >= simulate_param_list_[id].GetMaxHp()
                ){
                return null;
            }
            // Heals by the recovery amount clamped to max HP; the display action uses skill id -2
            // and the MpDrain type.
            int damage_ = value;
            int tmp_num = simulate_param_list_[id].current_hp;
            tmp_num = tmp_num + damage_;
            tmp_num = Mathf.Clamp(tmp_num, 0, simulate_param_list_[id].GetMaxHp());
            simulate_param_list_[id].current_hp = tmp_num;

            SkillData skill = SkillManager.GetAutoSelfRecoverSkill();

            BattleActionStack action_stack = new BattleActionStack();
            action_stack.skill_num = 0;
            action_stack.skill_id = -2;
            action_stack.skill_difficulty = 0;
            action_stack.damage = damage_;
            action_stack.damage_minimum = false;
            action_stack.target_type = SimulateCommon.GetTargetType(id, skill);
            action_stack.targets.Add(id);
            action_stack.damage_swing = max_skill_point;
            action_stack.priority = 1;

            BattleReactionStack reaction_stack = new BattleReactionStack();
            reaction_stack.buff_only_hit = true;
            reaction_stack.id = id;
            reaction_stack.avoid = false;
            reaction_stack.arousal_probability = 0;
            reaction_stack.add_skill_point = 0;
            reaction_stack.fix_damage = -(damage_);
            reaction_stack.receive_skill_type.Add((int)SkillType.MpDrain);
            action_stack.reactions.Add(reaction_stack);

            BattleSkillStack skill_stack = new BattleSkillStack();
            skill_stack.actions.Add(action_stack);

            actions_.id = id;
            actions_.action_count = 1;
            actions_.skills.Add(skill_stack);
            actions_.receive_skill_type.Add((int)SkillType.MpDrain);

            for (int i = 0; i < simulate_param_list_[id].receive_skills.Count; i++)
            {
                actions_.receive_skill_type.Add(simulate_param_list_[id].receive_skills[i].type);
            }

            // The auto-recover skill is added to the held skills after the display list is built.
            simulate_param_list_[id].receive_skills.Add(SkillManager.GetAutoSelfRecoverSkill());

            return actions_;
        }

        /// <summary>
        ///  耐え系発動
        /// </summary>
        void SetSurvival(BattleSkillStack skill_stack)
        {
            // Each survivor is set to 1 HP, loses all held skills and gets a display action
            // appended to this skill.
            foreach (Surcicals sur_value in surcicals_)
            {
                int damage_ = 1;
                simulate_param_list_[sur_value.ID].current_hp = 1;

                simulate_param_list_[sur_value.ID].receive_skills.Clear();

                SkillData skill = SkillManager.GetSurvivalSkill();

                BattleActionStack action_stack = new BattleActionStack();
                action_stack.skill_num = 0;
                action_stack.skill_id = skill.id;
                action_stack.skill_difficulty = 0;
                action_stack.damage = damage_;
                action_stack.damage_minimum = false;
                action_stack.target_type = SimulateCommon.GetTargetType(sur_value.ID, skill);
                action_stack.targets.Add(sur_value.ID);
                action_stack.damage_swing = max_skill_point;
                action_stack.priority = 1;

                BattleReactionStack reaction_stack = new BattleReactionStack();
                reaction_stack.buff_only_hit = true;
                reaction_stack.id = sur_value.ID;
                reaction_stack.avoid = false;
                reaction_stack.arousal_probability = 0;
                reaction_stack.add_skill_point = 0;
                reaction_stack.fix_damage = 0;
                reaction_stack.receive_skill_type.Add(skill.type);
                reaction_stack.is_die = 0;
                action_stack.reactions.Add(reaction_stack);

                skill_stack.actions.Add(action_stack);
            }
            surcicals_ = new List<Surcicals>();
        }

        /// <summary>
        /// ヤル気発動時の行動データ
        /// </summary>
        BattleTurnActionStack GetArousalAction(int id)
        {
            // Display-only action: a self reaction with negative damage equal to max HP shows a
            // full heal, while callers change the HP itself.
            SkillData skill = SkillManager.GetArousalSkill();
            skill.turn++;
            BattleActionStack action_stack = new BattleActionStack();
            action_stack.skill_num = 0;
            action_stack.skill_id = 0;
            action_stack.skill_difficulty = 0;
            action_stack.damage = -simulate_param_list_[id].GetMaxHp();
            action_stack.damage_minimum = false;
            action_stack.target_type = SimulateCommon.GetTargetType(id, skill);
            action_stack.targets.Add(id);
            action_stack.damage_swing = max_skill_point;
            action_stack.priority = 1;

            BattleReactionStack reaction_stack = new BattleReactionStack();
            reaction_stack.buff_only_hit = true;
            reaction_stack.id = id;
            reaction_stack.avoid = false;
            reaction_stack.arousal_probability = 0;
            reaction_stack.add_skill_point = 0;
            reaction_stack.fix_damage = -simulate_param_list_[id].GetMaxHp();
            action_stack.reactions.Add(reaction_stack);

            BattleSkillStack skill_stack = new BattleSkillStack();
            skill_stack.actions.Add(action_stack);

            BattleTurnActionStack actions = new BattleTurnActionStack();
            actions.id = id;
            actions.action_count = 1;
            actions.skills.Add(skill_stack);

            return actions;
        }

        /// <summary>
        /// 味方判定
        /// </summary>
        bool IsAlly(int attacker, int target)
        {
            // Party slots are allies of each other, player and classmate attackers count as allies
            // of everyone, and any slot is its own ally.
            bool ret = false;
            if (attacker < (int)BattleArcanaData.BattleType.enemy && target < (int)BattleArcanaData.BattleType.enemy ||
                attacker == (int)BattleArcanaData.BattleType.player || attacker == (int)BattleArcanaData.BattleType.classmate || attacker == target)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// スキルポイント上昇値 被ダメージ時
        /// </summary>
        /// <returns></returns>
        int GetDamageSkillPoint(BattleArcanaData arcana)
        {
            // Personality picks the min/max range, and an unknown personality leaves 0..0. The
            // draw is scaled by charge: 10 with charge 20 gives 10 × 120 × 0.01 = 12.
            int point_min_ = 0;
            int point_max_ = 0;
            switch (arcana.personality)     //  0:通常 1:短気 2:温厚
            {
                case (int)Academy.Common.GameData.ArcanaPersonality.Normal:
                    point_min_ = skillpoint_.Damage_normal_min;
                    point_max_ = skillpoint_.Damage_normal_max;
                    break;
                case (int)Academy.Common.GameData.ArcanaPersonality.ShortTemper:
                    point_min_ = skillpoint_.Damage_shortTemper_min;
                    point_max_ = skillpoint_.Damage_shortTemper_max;
                    break;
                case (int)Academy.Common.GameData.ArcanaPersonality.Calm:
                    point_min_ = skillpoint_.Damage_calm_min;
                    point_max_ = skillpoint_.Damage_calm_max;
                    break;
            }

            int damage_point = randoms_[(int)RandmeName.DamageSkillPointUp].genrand_N(point_min_, point_max_);
            int charge_ = ArcanaProperty.Charge(arcana);
            float tmp = 0.0f;
            tmp = ((float)damage_point * ((float)max_skill_point + (float)charge_) * 0.01f);
            int charge_calc_ = (int)tmp;
            return charge_calc_;
        }

        /// <summary>
        /// スキルポイント上昇値 防御時
        /// </summary>
        /// <returns></returns>
        int GetDamageSkillPointOfGuard(BattleArcanaData arcana)
        {
            // Same scaling as GetDamageSkillPoint, with the guard ranges and the GuardSkillChage
            // stream.
            int point_min_ = 0;
            int point_max_ = 0;
            switch (arcana.personality)     //  0:通常 1:短気 2:温厚
            {
                case (int)Academy.Common.GameData.ArcanaPersonality.Normal:
                    point_min_ = skillpoint_.Guard_normal_min;
                    point_max_ = skillpoint_.Guard_normal_max;
                    break;
                case (int)Academy.Common.GameData.ArcanaPersonality.ShortTemper:
                    point_min_ = skillpoint_.Guard_shortTemper_min;
                    point_max_ = skillpoint_.Guard_shortTemper_max;
                    break;
                case (int)Academy.Common.GameData.ArcanaPersonality.Calm:
                    point_min_ = skillpoint_.Guard_calm_min;
                    point_max_ = skillpoint_.Guard_calm_max;
                    break;
            }

            int damage_point = randoms_[(int)RandmeName.GuardSkillChage].genrand_N(point_min_, point_max_);
            int charge_ = ArcanaProperty.Charge(arcana);
            float tmp = 0.0f;
            tmp = ((float)damage_point * ((float)max_skill_point + (float)charge_) * 0.01f);
            int charge_calc_ = (int)tmp;
            return charge_calc_;
        }


        /// <summary>
        /// スキルポイント上昇値 ガード崩し被ダメ時
        /// </summary>
        int GetDamageSkillPointOfGuardBroken(BattleArcanaData arcana)
        {
            // Guard-break ranges, drawn from the same GuardSkillChage stream as guard gains.
            int point_min_ = 0;
            int point_max_ = 0;
            switch (arcana.personality)     //  0:通常 1:短気 2:温厚
            {
                case (int)Academy.Common.GameData.ArcanaPersonality.Normal:
                    point_min_ = skillpoint_.Guard_broken_normal_min;
                    point_max_ = skillpoint_.Guard_broken_normal_max;
                    break;
                case (int)Academy.Common.GameData.ArcanaPersonality.ShortTemper:
                    point_min_ = skillpoint_.Guard_broken_shortTemper_min;
                    point_max_ = skillpoint_.Guard_broken_shortTemper_max;
                    break;
                case (int)Academy.Common.GameData.ArcanaPersonality.Calm:
                    point_min_ = skillpoint_.Guard_broken_calm_min;
                    point_max_ = skillpoint_.Guard_broken_calm_max;
                    break;
            }

            int damage_point = randoms_[(int)RandmeName.GuardSkillChage].genrand_N(point_min_, point_max_);
            int charge_ = ArcanaProperty.Charge(arcana);
            float tmp = 0.0f;
            tmp = ((float)damage_point * ((float)max_skill_point + (float)charge_) * 0.01f);
            int charge_calc_ = (int)tmp;
            return charge_calc_;
        }

        /// <summary>
        /// スキルポイント上昇値 ターンエンド時
        /// </summary>
        int GetEndSkillPoint(BattleArcanaData arcana)
        {
            // Uses the RoundSkillPointUp stream that SetEnd reseeds per turn.
            int point_min_ = 0;
            int point_max_ = 0;
            switch (arcana.personality)     //  0:通常 1:短気 2:温厚
            {
                case (int)Academy.Common.GameData.ArcanaPersonality.Normal:
                    point_min_ = skillpoint_.End_normal_min;
                    point_max_ = skillpoint_.End_normal_max;
                    break;
                case (int)Academy.Common.GameData.ArcanaPersonality.ShortTemper:
                    point_min_ = skillpoint_.End_shortTemper_min;
                    point_max_ = skillpoint_.End_shortTemper_max;
                    break;
                case (int)Academy.Common.GameData.ArcanaPersonality.Calm:
                    point_min_ = skillpoint_.End_calm_min;
                    point_max_ = skillpoint_.End_calm_max;
                    break;
            }

            int end_point = randoms_[(int)RandmeName.RoundSkillPointUp].genrand_N(point_min_, point_max_);
            int charge_ = ArcanaProperty.Charge(arcana);
            float tmp = 0.0f;
            tmp = ((float)end_point * ((float)max_skill_point + (float)charge_) * 0.01f);
            int charge_calc_ = (int)tmp;
            return charge_calc_;
        }

        /// <summary>
        /// 回避率
        /// </summary>
        bool GetAvoidance(BattleArcanaData arcana, int index)
        {
            // Base avoid plus property plus AvoidanceUp buff, compared with an Avoid draw: 15 + 5
            // + 10 dodges when the draw is below 30.
            int point_avoid = arcana.avoid;
            point_avoid += ArcanaProperty.Avoidance(arcana);
            if (true == SkillManager.IsResaveSkill(simulate_param_list_[index].receive_skills, SkillType.AvoidanceUp) &&
                    !simulate_param_list_[index].IsDie()
            )
            {
                point_avoid += SkillManager.GetBuffValue(simulate_param_list_[index].receive_skills, SkillType.AvoidanceUp);
            }
            bool a = point_avoid > randoms_[(int)RandmeName.Avoid].genrand_N(0, max_skill_point);

            return a;
        }

        /// <summary>
        /// クリティカル発生率
        /// </summary>
        bool GetCritical(BattleArcanaData arcana, int index)
        {
            // Adds to ArcanaProperty.Critical a CriticalUp share computed with integer division by
            // max_skill_point, then compares with a Critical draw.
            int point_critical = 0;
            if (SkillManager.IsResaveSkill(simulate_param_list_[index].receive_skills, SkillType.CriticalUp) &&
                    !simulate_param_list_[index].IsDie())
            {
                float value_ = ArcanaProperty.Critical(arcana);
                float value2_ = SkillManager.GetBuffValue(simulate_param_list_[index].receive_skills, SkillType.CriticalUp) / max_skill_point;
                point_critical = (int)(value_ * value2_);
            }

            int critical_ = ArcanaProperty.Critical(arcana) + point_critical;
            bool ret = critical_ > randoms_[(int)RandmeName.Critical].genrand_N(0, max_skill_point);

            return ret;
        }

        int GetCriticalValue(BattleArcanaData arcana, int index)
        {
            // Property critical plus the CriticalUp buff value; GetSkillDamage compares it with
            // the action's pre-drawn critical roll.
            int point_critical = 0;
            if (SkillManager.IsResaveSkill(simulate_param_list_[index].receive_skills, SkillType.CriticalUp) &&
                    !simulate_param_list_[index].IsDie())
            {
                int value_ = SkillManager.GetBuffValue(simulate_param_list_[index].receive_skills, SkillType.CriticalUp);
                point_critical += value_;
            }

            int critical_value_ = ArcanaProperty.Critical(arcana) + point_critical;
            return critical_value_;
        }

        /// <summary>
        /// 能力を反映
        /// </summary>
        void SetParamete(List<ArcanaObject.Parameter> set_param)
        {
            // Copies HP, gauge, skip rounds and held skills onto the live container parameters;
            // the skill list is assigned by reference.
            for (int i = 0; i < set_param.Count; i++)
            {
                if (set_param[i] == null) { continue; }
                ArcanaObject.Parameter param = AppGameData.temporary.arcana_battle_container.arcana_params[i];
                param.current_hp = set_param[i].current_hp;
                param.SetCurrentSkillPoint(set_param[i].GetCurrentSkillPoint());
                param.skip_round = set_param[i].skip_round;
                param.receive_skills = set_param[i].receive_skills;
            }
        }

        /// <summary>
        /// 最終能力反映
        /// </summary>
        void SetParameteVictory(List<ArcanaObject.Parameter> set_param)
        {
            // Same copy as SetParamete, but skip_round is left unchanged.
            for (int i = 0; i < set_param.Count; i++)
            {
                if (set_param[i] == null) { continue; }
                ArcanaObject.Parameter param = AppGameData.temporary.arcana_battle_container.arcana_params[i];
                param.current_hp = set_param[i].current_hp;
                param.SetCurrentSkillPoint(set_param[i].GetCurrentSkillPoint());
                param.receive_skills = set_param[i].receive_skills;
            }
        }

        BattleArcanaData GetArcanaData(int index)
        {
            // Player and classmate slots, and indices outside the list, yield a new empty
            // BattleArcanaData; empty party slots return their null entry.
            try
            {
                if (index >= (int)BattleArcanaData.BattleType.player)
                {
                    return new BattleArcanaData();
                }
                else
                {
                    return arcana_list_[index];
                }
            }
            catch
            {
                return new BattleArcanaData();
            }
        }

        int GetArcanIndex(int id)
        {
            // First index whose arcana has the given id, or -1.
            int index;
            if (arcana_list_.Exists(x => x.id == id))
            {
                index = arcana_list_.IndexOf(arcana_list_.Where(x => x.id == id).ToList()[0]);
            }
            else
            {
                index = -1;
            }
            return index;
        }

        void SetArcanaData(BattleArcanaData arcana, int index)
        {
            // Writes into the container's entry list, since arcana_list_ refers to it.
            arcana_list_[index] = arcana;
        }

        /// <summary>
        /// The turn budget shared by SetAction, SetEnd, SimulateStart and the seed lists.
        /// </summary>
        int GetSimulateTurn()
        {
            return this.simulate_turn;
        }

        void InitRandom()
        {
            // Creates only missing streams, each seeded from UnityEngine.Random, so repeated calls
            // keep existing streams.
            while (randoms_.Count < (int)RandmeName.MaxNum)
            {
                int rand_ = UnityEngine.Random.Range(0, 10000);
                randoms_.Add(new SimulateCommon.Rand(rand_));
            }
        }

        void InitSeed()
        {
            // Makes sure seed lists exist for slots 0..classmait_id before topping them up.
            while (base_seeds_.Count <= classmait_id)
            {
                base_seeds_.Add(new List<int>());
            }
            SetBaseSeed();
        }

        void SetBaseSeed()
        {
            // Each slot keeps at least simulate_turn + 2 seeds, 17 by default.
            for (int i = 0; i <= classmait_id; i++)
            {
                while (base_seeds_[i].Count <= GetSimulateTurn() + 1)
                {
                    base_seeds_[i].Add(UnityEngine.Random.Range(0, 10000));
                }
            }
        }

        /// <summary>
        /// 使った乱数のインデックスをシフトする
        /// </summary>
        void UsedBaseSeed()
        {
            // Drops the front seed of slots 0 through BattleType.enemy + 1, then tops every list
            // back up.
            for (int i = 0; i <= (int)BattleArcanaData.BattleType.enemy+1; i++)
            {
                base_seeds_[i].RemoveAt(0);
            }
            SetBaseSeed();
        }

        public ulong GetBaseSeed(int index, int turn, RandmeName type)
        {
            // Grows the lists on demand, so any slot or turn yields a seed; the result is the
            // stored seed plus the stream's enum value.
            while (base_seeds_.Count <= index + 1)
            {
                base_seeds_.Add(new List<int>());
            }
            while (base_seeds_[index].Count <= turn + 1)
            {
                base_seeds_[index].Add(UnityEngine.Random.Range(0, 10000));
            }
            ulong ret;
            try
            {
                // The sum is at most 9999 + 19, so the ulong cast never sees a negative value.
                ret = (ulong)(base_seeds_[index][turn] + (int)type);
            }
            catch
            {
                Debug.LogError("seed error: index"+base_seeds_.Count+":" + index + " turn" + base_seeds_[index].Count + ":" + turn);
                ret = 0;
            }
            return ret;
        }

        void  SetRandom(int index, int turn, RandmeName type, int use_count)
        {
            // Replaces the stream with one seeded for this slot, turn and kind, then discards
            // use_count draws.
            randoms_[(int)type] = new SimulateCommon.Rand((int)GetBaseSeed(index, turn, type));
            for (int i = 0; i < use_count; i++)
            {
                randoms_[(int)type].genrand_N(0);
            }
        }

        /*==========================================================*/
        //乱数バックアップ対応版ラッパ Lua呼出キャッシュ
        /*==========================================================*/
        void SetCommonValueFromLua()
        {
            // Each Lua function returns a fixed-position array: 4 swing bounds, 3 arousal
            // coefficients, 2 charge thresholds, four blocks of 6 personality gain ranges, and 2
            // arousal HP percentages.
            LuaResult = new object[] { };
            LuaResult = Controller_.env.GetFunction("GetDamageSwingRange").Call();
            damage_swing_critical_min = Convert.ToInt32(LuaResult[0]);
            damage_swing_critical_max = Convert.ToInt32(LuaResult[1]);
            damage_swing_min          = Convert.ToInt32(LuaResult[2]);
            damage_swing_max          = Convert.ToInt32(LuaResult[3]);

            LuaResult = new object[] { };
            LuaResult = Controller_.env.GetFunction("GetArousalUp").Call();
            arousal_pow_up   = Convert.ToInt32(LuaResult[0]);
            arousal_def_up   = Convert.ToInt32(LuaResult[1]);
            arousal_beauty_up = Convert.ToInt32(LuaResult[2]);

            LuaResult = new object[] { };
            LuaResult = Controller_.env.GetFunction("GetCondDamagePoint").Call();
            damage_guard_cond_of_charge = Convert.ToInt32(LuaResult[0]);
            damage_min_cond_of_charge   = Convert.ToInt32(LuaResult[1]);

            LuaResult = new object[] { };
            LuaResult = Controller_.env.GetFunction("GetDamageSkillPoint").Call();
            skillpoint_.Damage_normal_min            = Convert.ToInt32(LuaResult[0]);
            skillpoint_.Damage_normal_max            = Convert.ToInt32(LuaResult[1]);
            skillpoint_.Damage_shortTemper_min       = Convert.ToInt32(LuaResult[2]);
            skillpoint_.Damage_shortTemper_max       = Convert.ToInt32(LuaResult[3]);
            skillpoint_.Damage_calm_min              = Convert.ToInt32(LuaResult[4]);
            skillpoint_.Damage_calm_max              = Convert.ToInt32(LuaResult[5]);

            LuaResult = new object[] { };
            LuaResult = Controller_.env.GetFunction("GetDamageSkillPointOfGuard").Call();
            skillpoint_.Guard_normal_min       = Convert.ToInt32(LuaResult[0]);
            skillpoint_.Guard_normal_max       = Convert.ToInt32(LuaResult[1]);
            skillpoint_.Guard_shortTemper_min  = Convert.ToInt32(LuaResult[2]);
            skillpoint_.Guard_shortTemper_max  = Convert.ToInt32(LuaResult[3]);
            skillpoint_.Guard_calm_min         = Convert.ToInt32(LuaResult[4]);
            skillpoint_.Guard_calm_max         = Convert.ToInt32(LuaResult[5]);

            LuaResult = new object[] { };
            LuaResult = Controller_.env.GetFunction("GetDamageSkillPointOfGuardBroken").Call();
            skillpoint_.Guard_broken_normal_min        = Convert.ToInt32(LuaResult[0]);
            skillpoint_.Guard_broken_normal_max        = Convert.ToInt32(LuaResult[1]);
            skillpoint_.Guard_broken_shortTemper_min   = Convert.ToInt32(LuaResult[2]);
            skillpoint_.Guard_broken_shortTemper_max   = Convert.ToInt32(LuaResult[3]);
            skillpoint_.Guard_broken_calm_min          = Convert.ToInt32(LuaResult[4]);
            skillpoint_.Guard_broken_calm_max          = Convert.ToInt32(LuaResult[5]);

            LuaResult = new object[] { };
            LuaResult = Controller_.env.GetFunction("GetEndSkillPoint").Call();
            skillpoint_.End_normal_min         = Convert.ToInt32(LuaResult[0]);
            skillpoint_.End_normal_max         = Convert.ToInt32(LuaResult[1]);
            skillpoint_.End_shortTemper_min    = Convert.ToInt32(LuaResult[2]);
            skillpoint_.End_shortTemper_max    = Convert.ToInt32(LuaResult[3]);
            skillpoint_.End_calm_min           = Convert.ToInt32(LuaResult[4]);
            skillpoint_.End_calm_max           = Convert.ToInt32(LuaResult[5]);

            LuaResult = new object[] { };
            LuaResult = Controller_.env.GetFunction("GetArousalCheck").Call();
            arousal_hp_percent  = Convert.ToInt32(LuaResult[0]);
            arousal_hp_limit    = Convert.ToInt32(LuaResult[1]);
        }

        public void Destroy()
        {
            // Clears the simulation state and drops the controller and Lua result references.
            table_reset_.Clear();
            arcana_list_.Clear();
            simulate_param_list_.Clear();
            list_id_priority_.Clear();
            turn_stacks_.Clear();
            battle_stack_ = null;
            arousals_.Clear();
            enemy_skill_wait_turns_.Clear();
            reseve_player_action_ = null;
            full_stacks.Clear();
            Controller_ = null;

            LuaResult = null;
        }

        /// <summary>
        /// 深いコピーをするクラス
        /// </summary>
        public class CopyUtility
        {
            /// <summary>
            /// 深いコピー
            /// </summary>
            public static T DeepCopy<T>(T original)
            {
                // Round-trips the object through BinaryFormatter in memory, so the result shares
                // no references with the original; the type and everything it references must be
                // serializable.
                var stream = new MemoryStream();
                try
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(stream, original);
                    stream.Position = 0;
                    return (T)formatter.Deserialize(stream);
                }
                finally
                {
                    stream.Close();
                }
            }
        }
    }
}
