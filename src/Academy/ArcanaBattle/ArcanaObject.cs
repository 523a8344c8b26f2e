/*
 * Drives one battle unit's on-screen state: an HP bar with a fading damage trail, a skill gauge,
 * and status icons that rotate through active debuffs and buffs. Battle logic pushes changes in
 * through AddDamage, the skill-point sync methods, SyncReceiveSkills and SetDisplayStatus or
 * SetDisplayOnlyStatus. Each frame, Update first steps the icon rotation and then UpdateParameter
 * redraws the bars from the shared Parameter object. Parameter keeps committed values (current_hp,
 * current_skill_point_) beside in-battle working values (temp_hp_, temp_skill_point_), and the
 * bars read the working ones. Most public methods dereference parameter without a check, so
 * SetParameterClone must run before them.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Academy;
using Academy.Skill;
using Academy.Arcana;
using Academy.Effect;
using CRI;

namespace Academy.ArcanaBattle
{
    [AddComponentMenu("ArcanaBattle/ArcanaObject")]
    public class ArcanaObject : BattleObjectBase
    {
        /// <summary>
        /// Full skill gauge. The bar shows temp skill points divided by this, and reaching it
        /// lights the max effect and plays the max sound.
        /// </summary>
        protected const int max_skill_point = 100;
        /// <summary>
        /// Seconds a status icon stays up before the rotation moves on. PlayCritical reuses it as
        /// the critical effect's lifetime.
        /// </summary>
        private const float status_update_time = 1.5f;

        protected TweenPosition tween_pos;
        protected TweenScale tween_scale;

        /// <summary>
        /// Index into display_debuff of the icon now shown. ChangeDisplayStatus advances it and
        /// wraps it to 0.
        /// </summary>
        protected int current_display_debuff;
        protected int current_display_buff;

        /// <summary>
        /// Countdown shared by the debuff and buff rotations. When it reaches zero, both advance
        /// together and it is refilled to status_update_time.
        /// </summary>
        protected float status_delay_time;

        /// <summary>
        /// Running time fed to the move_status_bar curve while the skill bar climbs. Only the
        /// damage branch of AddDamage resets it to 0.
        /// </summary>
        private float skill_bar_time_;

        private ArcanaStatus _status;
        public ArcanaStatus status
        {
            get
            {
                return _status;
            }
        }

        /// <summary>
        /// Sprite indexes for the status icons, rebuilt by SetDisplayStatus and
        /// SetDisplayOnlyStatus. Debuff entries start at 1, and the buff index 0 is added for
        /// Arousal.
        /// </summary>
        protected List<int> display_debuff = new List<int>();
        protected List<int> display_buff = new List<int>();

        [SerializeField]
        protected UISprite debuff_status_sprite;
        [SerializeField]
        protected UISprite[] debuff_status_obj;
        [SerializeField]
        protected UISprite buff_status_sprite;

        [SerializeField]
        protected GameObject debuff_effect_obj;
        /// <summary>
        /// Effect objects matched to sprite indexes offset by one: index 1 turns on element 0, and
        /// an index past the end of the list turns none on.
        /// </summary>
        [SerializeField]
        protected List<GameObject> debuff_status_effects = new List<GameObject>();
        [SerializeField]
        protected List<GameObject> buff_status_effects = new List<GameObject>();

        /// <summary>
        /// Supplies the move_status_bar curve that sets how fast the skill bar climbs.
        /// </summary>
        [SerializeField]
        protected ArcanaAnimation animation_data;

        [SerializeField]
        protected UILabel hp_label;
        [SerializeField]
        protected UISlider hp_bar;
        /// <summary>
        /// Trails behind hp_bar after a hit. It holds the pre-hit HP ratio and fades out as
        /// parameter's alpha HP drains.
        /// </summary>
        [SerializeField]
        protected UISlider hp_damage_bar;
        [SerializeField]
        protected UISlider skill_bar;
        [SerializeField]
        protected GameObject skill_max_ef;
        [SerializeField]
        protected UILabel name_label;
        [SerializeField]
        protected UILabel lv_label;
        [SerializeField]
        protected BattleEffectAlcana effect_arcana;

        [SerializeField]
        protected Material default_material;
        [SerializeField]
        protected Material mono_material;

        [SerializeField]
        protected Transform critical_effect_;

        public string br = System.Environment.NewLine;

        public BattleArcanaData arcana { get; private set; }
        public Parameter parameter { get; private set; }
        public bool is_reverse { get; private set; }
        public EfffectTargetMarker target_marker { get; private set; }
        /// <summary>
        /// Passed as is_active to ChangeDisplayStatus every frame. False hides the status icons
        /// unless a call forces them.
        /// </summary>
        public bool active_buff_status { get; set; }
        /// <summary>
        /// Each gesture delegate receives parameter.battle_id, so one handler can tell units apart.
        /// </summary>
        public PushBackDelegate<int> push_press { get; set; }
        public PushBackDelegate<int> push_release { get; set; }
        public PushBackDelegate<int> push_click { get; set; }

        /// <summary>
        /// Caches the target marker found among child objects. It then resets the status to None,
        /// which hides the debuff icon, empties the skill bar and enables status icons.
        /// </summary>
        public override void Preparation(ArcanaBattleController in_controller)
        {
            base.Preparation(in_controller);
            target_marker = GetComponentInChildren<EfffectTargetMarker>();
            SetStatus(ArcanaStatus.None);
            skill_bar.value = 0.0f;
            active_buff_status = true;
        }

        public void SetReverse(bool isReverse)
        {
            is_reverse = isReverse;
        }

        public virtual void SetArcana(BattleArcanaData in_data)
        {
            arcana = in_data;
        }

        public void ChangeArcana(BattleArcanaData in_data)
        {
            SetArcana(in_data);
        }

        /// <summary>
        /// Keeps the given instance itself, not a copy, so AddDamage and the sync methods also
        /// change the caller's object.
        /// </summary>
        public void SetParameterClone(Parameter in_param)
        {
            parameter = in_param;
        }

        /// <summary>
        /// Returns a copy via Parameter.Clone. The receive_skills entries are cloned one by one,
        /// while t_receive_skills starts empty in the copy.
        /// </summary>
        public Parameter GetParameterClone()
        {
            return parameter.Clone();
        }

        public virtual void SetSpriteDepth(int depth)
        {
            
        }

        public virtual void ResetSpriteDepth()
        {

        }

        public virtual IEnumerator LoadArousalTexture()
        {
            yield return null;
        }

        public virtual void ArousalTextureDestry()
        {
            
        }

        /// <summary>
        /// Checks the in-battle list t_receive_skills, not receive_skills, and matches on the
        /// skill's int type.
        /// </summary>
        public bool IsReceiveSkillType(SkillType type)
        {
            var result = parameter.t_receive_skills.Exists(sk => sk.type == (int)type);
            return result;
        }

        /// <summary>
        /// Shows the arcana's name and runs Die(false). In this class, Die stops the animation only
        /// when called with true.
        /// </summary>
        public virtual void ArcanaSetup()
        {
            name_label.text = arcana.name;
            Die(false);
        }

        /// <summary>
        /// Called every frame through OnUpdate. With no parameter, it draws nothing.
        /// </summary>
        public void UpdateParameter()
        {
            if (parameter == null)
            {
                return;
            }

            // The HP bar follows the working temp HP rather than the committed current_hp.
            SetHP(parameter.GetMaxHp(), parameter.GetTempHp());

            // AddDamage sets alpha HP to 5, and it drains 9 per second here. The bar's alpha is
            // clamped to 1, so the bar stays opaque for about 0.44 s (5 down to 1) and then fades
            // to zero within roughly 0.11 s more.
            if (parameter.GetAlphaHp() > 0)
            {
                parameter.SetAlphaHp(parameter.GetAlphaHp() - 9 * Time.deltaTime);
                hp_damage_bar.alpha = Mathf.Clamp01(parameter.GetAlphaHp());
            }

            // Example: 45 temp points give a target of 0.45.
            float next_skill = parameter.GetTempSkillPoint() / (float)max_skill_point;
            // While below the target, the bar grows by the curve's value at the running time. An
            // overshoot is corrected on the next frame by the else branch, which also snaps the
            // bar down at once when points drop, such as after UseSkill.
            if (skill_bar.value < next_skill)
            {
                skill_bar.value += animation_data.move_status_bar.Evaluate(skill_bar_time_ += Time.deltaTime);
            }
            else
            {
                skill_bar.value = parameter.GetTempSkillPoint() / (float)max_skill_point;
            }
        }

        /// <summary>
        /// Spends a full gauge. ChageSyncSkill(-100) applies even at 0 HP, because its early return
        /// only skips non-negative amounts.
        /// </summary>
        public virtual void UseSkill()
        {
            ChageSyncSkill(-100);
            skill_max_ef.SetActive(false);
        }

        /// <summary>
        /// Lights the max effect only when temp skill points reach 100; at 99 it stays off.
        /// </summary>
        public virtual void RefreshDisplay()
        {
            skill_max_ef.SetActive(parameter.GetTempSkillPoint() >= max_skill_point);
        }

        #region FromCalculateThreadToUpdateThreadCommand
        /// <summary>
        /// Negative damage is healing: it tweens temp HP from its value to value minus damage over
        /// 0.5 s, calling HPRecoveryUpdate at each step. Example: temp 40 and damage -30 tween from
        /// 40 to 70, and SetTempHp caps each step at max HP.
        /// </summary>
        public void AddDamage(int damage)
        {
            if (damage < 0)
            {
                var param = new Hashtable();
                param.Add("from", parameter.GetTempHp());
                param.Add("to", parameter.GetTempHp() - damage);
                param.Add("delay", 0);
                param.Add("time", 0.5f);
                param.Add("onupdate", "HPRecoveryUpdate");
                param.Add("easetype", iTween.EaseType.easeOutCubic);
                iTween.ValueTo(gameObject, param);
            }
            else
            {
                // A hit restarts the skill-bar easing from the start of the curve.
                skill_bar_time_ = 0.0f;

                // These values are sync at the end of battle.
                parameter.SetMoveHp(parameter.GetTempHp());
                // Move HP was set to the pre-hit value just above, so the damage trail begins
                // where the HP bar was. Example: max 200, temp 120 and damage 50 give move 120 and
                // temp 70. The trail then shows 0.6 while hp_bar drops to 0.35 on the next update.
                parameter.SetTempHp(parameter.GetTempHp() - damage);
                parameter.SetTempHp(Mathf.Clamp(parameter.GetTempHp(), 0, parameter.GetMaxHp()));

                // Reaching exactly 0 calls Die(true), which stops the animation. Any HP left calls
                // Die(false).
                if (parameter.GetTempHp() == 0)
                {
                    Die(true);
                }
                else
                {
                    Die(false);
                }

                //アルファ値を5より少ないかまたは大きくないと、マックスHPからアルファ値が左端から徐々に進む
                parameter.SetAlphaHp(5.0f);
                // The trail keeps this ratio until the next hit; only its alpha changes in
                // between.
                hp_damage_bar.value = parameter.GetMoveHp() / (float)parameter.GetMaxHp();
            }
        }

        /// <summary>
        /// Receives each tweened value through iTween's onupdate message. SetTempHp clamps it to
        /// between 0 and max HP.
        /// </summary>
        public void HPRecoveryUpdate(int value)
        {
            parameter.SetTempHp(value);
        }

        /// <summary>
        /// Throws away in-battle HP changes by copying the committed current_hp into both temp and
        /// move HP, so the bar and the trail match.
        /// </summary>
        public void SyncHP()
        {
            parameter.SetTempHp(parameter.current_hp);
            parameter.SetMoveHp(parameter.current_hp);
        }

        /// <summary>
        /// Resets temp points to the committed skill points, then refreshes the icons. The max
        /// sound plays only if skill_max was still false and the committed value is 100.
        /// </summary>
        public void SyncSkill()
        {
            // These values are sync at the end of battle.
            parameter.SetTempSkillPoint(parameter.GetCurrentSkillPoint());

            // Clearing skill_max lets ActiveSkillMaxIcon treat the next full gauge as a new
            // transition and play the sound again.
            if (GetSkillMax() == false)
            {
                parameter.skill_max = false;
            }

            ActiveUseSkillIcon(false);
            ActiveSkillMaxIcon(GetSkillMax(), GetUseSkillActivate());
        }

        /// <summary>
        /// AddTempSkillPoint clamps only the delta, to between -100 and 100, not the stored sum. So
        /// 80 + 50 stores 130 while the getters report 100, and a later -100 leaves 30.
        /// </summary>
        public void ChageSyncSkill(int skill_point)
        {
            // A unit at 0 HP gains no points, but negative amounts still go through.
            if (parameter.GetTempHp() <= 0 && skill_point >= 0)
            {
                return;
            }

            parameter.AddTempSkillPoint(skill_point);

            if (GetSkillMax() == false)
            {
                parameter.skill_max = false;
            }

            ActiveUseSkillIcon(false);
            ActiveSkillMaxIcon(GetSkillMax(), GetUseSkillActivate());
        }

        /// <summary>
        /// Unlike ChageSyncSkill, the stored sum is clamped to between 0 and 100, which drops any
        /// excess. A unit at 0 HP is skipped for every amount, negative ones included.
        /// </summary>
        public void EndSyncSkill(int skill_point)
        {
            if (parameter.GetTempHp() <= 0)
            {
                return;
            }

            parameter.AddTempSkillPoint(skill_point);
            parameter.SetTempSkillPoint(Mathf.Clamp(parameter.GetTempSkillPoint(), 0, max_skill_point));

            ActiveSkillMaxIcon(parameter.GetTempSkillPoint() >= max_skill_point, GetUseSkillActivate());
        }

        /// <summary>
        /// Replaces t_receive_skills with the given entries as the same references, not copies.
        /// Null or empty input leaves the list empty.
        /// </summary>
        public void SyncReceiveSkills(List<SkillData> skills)
        {
            parameter.t_receive_skills.Clear();

            if (skills == null || skills.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < skills.Count; ++i)
            {
                parameter.t_receive_skills.Add(skills[i]);
            }
        }
        #endregion

        /// <summary>
        /// Writes the ratio to hp_bar. The label is optional and shows current over max, such as
        /// 70/200.
        /// </summary>
        public void SetHP(int max_value, int current_value)
        {
            hp_bar.value = current_value / (float)max_value;

            if (hp_label == null)
            {
                return;
            }

            hp_label.text = string.Format("{0}/{1}", current_value, max_value);
        }

        /// <summary>
        /// Sets a plain ratio with no easing, unlike UpdateParameter.
        /// </summary>
        public void SetSkill(int max_value, int current_value)
        {
            skill_bar.value = current_value / (float)max_value;
        }

        /// <summary>
        /// Based on temp points. Stored values above 100 still count as full, because the getter
        /// caps them.
        /// </summary>
        public bool GetSkillMax()
        {
            return parameter.GetTempSkillPoint() >= max_skill_point;
        }

        /// <summary>
        /// Uses temp HP, whereas Parameter.IsDie reads current_hp, so the two can disagree until
        /// the committed values are synced.
        /// </summary>
        public void ArcanaDie()
        {
            Die(parameter.GetTempHp() <= 0);
        }

        /// <summary>
        /// Same test as ArcanaDie, without calling Die.
        /// </summary>
        public bool IsArcanaDie()
        {
            return parameter.GetTempHp() <= 0;
        }

        public virtual void EntryAnimation()
        {
        }

        public virtual void ActiveStatusAnimation()
        {
        }
    
        public virtual void WaitAnimation()
        {
        }
    
        public virtual void MoveAttackAnimation()
        {
        }
    
        public virtual void AttackAnimation()
        {
        }

        public virtual void AvoidAnimation()
        {
        }

        public virtual void StopAnimation()
        {
        }

        public virtual void DamageAnimation()
        {
        }

        /// <summary>
        /// Takes the critical effect from the battle pool and adds an EndTimeDespawnEffect if the
        /// spawned object lacks one. It then sets the effect's lifetime to status_update_time,
        /// which is 1.5 s.
        /// </summary>
        public virtual void PlayCritical()
        {
            var critical = battle_.PoolObjectCreate(critical_effect_);
            var component = critical.GetComponent<EndTimeDespawnEffect>();

            if (component == null)
            {
                component = critical.gameObject.AddComponent<EndTimeDespawnEffect>();
            }

            component.SetTime(status_update_time);
        }

        /// <summary>
        /// The bars are switched with SetActive, while the name and level labels only change alpha.
        /// </summary>
        public virtual void InterfaceDisplay(bool isActive)
        {
            SkillDisplay(isActive);
            HPDisplay(isActive);
            NameDisplay(isActive);
            LvDisplay(isActive);
        }

        public void HPDisplay(bool isActive)
        {
            hp_bar.gameObject.SetActive(isActive);
        }

        public void SkillDisplay(bool isActive)
        {
            skill_bar.gameObject.SetActive(isActive);
        }

        public void NameDisplay(bool isActive)
        {
            name_label.alpha = (!isActive) ? 0 : 1;
        }

        /// <summary>
        /// lv_label is optional; without it, this does nothing.
        /// </summary>
        public void LvDisplay(bool isActive)
        {
            if (lv_label != null)
            {
                lv_label.alpha = (!isActive) ? 0 : 1;
            }
        }

        /// <summary>
        /// Sets the flag on parameter first, then lets the icon hook show it.
        /// </summary>
        public virtual void UseArcanaSkill(bool isUseSkill)
        {
            parameter.use_skill = isUseSkill;
            ActiveUseSkillIcon(isUseSkill);
        }

        public virtual void ActiveSelectIcon(bool active, bool alpha = false)
        {
        }

        public virtual void ActiveUseSkillIcon(bool active)
        {
        }

        /// <summary>
        /// Plays the max sound only on the change from not-max to max, guarded by
        /// parameter.skill_max. Repeated calls while full stay silent, and any call with active
        /// false rearms the sound.
        /// </summary>
        public virtual void ActiveSkillMaxIcon(bool active, bool use_skill)
        {
            if (active && parameter.skill_max == false)
            {
                parameter.skill_max = true;
                AtomAudioPlayer.Play("BATTLE_SKILL_MAX", false, false);
            }
            else if (active == false)
            {
                parameter.skill_max = false;
            }
        }

        /// <summary>
        /// Base units report false.
        /// </summary>
        public virtual bool GetUseSkillActivate()
        {
            return false;
        }

        public virtual void SetReverseRotation()
        {

        }

        public virtual void SetReversePosition()
        {

        }

        #region Animation
        /// <summary>
        /// Update runs this every frame with forcing false and add_time 0. SetDisplayStatus and
        /// SetDisplayOnlyStatus pass forcing true and add_time 2. Since the timer never starts
        /// above 1.5, subtracting more than 2 drives it negative, so both rotations step at once.
        /// </summary>
        public virtual void ChangeDisplayStatus(bool is_active, bool forcing = false, float add_time = 0)
        {
            if(parameter == null)
            {
                return;
            }

            // When a frame takes over a second (fps below 1) and the timer has not yet run out,
            // the whole update is skipped.
            var dtime = Time.deltaTime;
            var fps = 1 / dtime;
            status_delay_time -= dtime + add_time;
            if(fps < 1 && status_delay_time > 0) // 表示サボリ
            {
                return;
            }

            // Debuff icon: hidden when disabled and not forced. Otherwise, 0 HP always shows index
            // 8, an empty list hides the icon when forced or once the timer runs out, and
            // remaining debuffs rotate on each timer expiry.
            if (!is_active && !forcing)
            {
                if (debuff_status_sprite.gameObject.activeInHierarchy)
                    debuff_status_sprite.gameObject.SetActive(false);

                if (debuff_effect_obj.activeInHierarchy)
                    debuff_effect_obj.SetActive(false);
            }
            else if (parameter.GetTempHp() <= 0)
            {
                // A unit at 0 HP shows index 8 on every call, whatever the timer, overriding the
                // debuff list.
                debuff_status_sprite.alpha = 1.0f;

                if (!debuff_status_sprite.gameObject.activeInHierarchy)
                    debuff_status_sprite.gameObject.SetActive(true);

                if (!debuff_effect_obj.activeInHierarchy)
                    debuff_effect_obj.SetActive(true);

                ChangeDebuffStatus(8);
            }
            else if (display_debuff.Count <= 0)
            {
                if (forcing || status_delay_time <= 0.0f)
                {
                    if (debuff_status_sprite.gameObject.activeInHierarchy)
                        debuff_status_sprite.gameObject.SetActive(false);

                    if (debuff_effect_obj.activeInHierarchy)
                        debuff_effect_obj.SetActive(false);
                }
            }
            else if (status_delay_time <= 0.0f)
            {
                // Increments before reading, so with three debuffs the shown entry runs 1, 2, 0, 1
                // and so on, and with one it stays at 0. The wrap also resets a stale index after
                // the list shrank.
                current_display_debuff++;
                if (current_display_debuff >= display_debuff.Count)
                {
                    current_display_debuff = 0;
                }

                ChangeDebuffStatus(display_debuff[current_display_debuff]);

                if (!debuff_status_sprite.gameObject.activeInHierarchy)
                    debuff_status_sprite.gameObject.SetActive(true);

                if (!debuff_effect_obj.activeInHierarchy)
                    debuff_effect_obj.SetActive(true);

                debuff_status_sprite.alpha = 1.0f;
            }

            // Buffs follow the same pattern, except that 0 HP hides the buff icon instead of
            // showing a fixed one.
            if (!is_active && !forcing)
            {
                if (buff_status_sprite.gameObject.activeInHierarchy)
                    buff_status_sprite.gameObject.SetActive(false);
            }
            else if (parameter.GetTempHp() <= 0 || display_buff.Count <= 0)
            {
                if (forcing || status_delay_time <= 0.0f)
                {
                    if (buff_status_sprite.gameObject.activeInHierarchy)
                        buff_status_sprite.gameObject.SetActive(false);
                }
            }
            else if (status_delay_time <= 0.0f)
            {
                current_display_buff++;
                if (current_display_buff >= display_buff.Count)
                {
                    current_display_buff = 0;
                }

                ChangeBuffStatus(display_buff[current_display_buff]);

                if (!buff_status_sprite.gameObject.activeInHierarchy)
                    buff_status_sprite.gameObject.SetActive(true);

                buff_status_sprite.alpha = 1.0f;
            }

            // Refilled only after both sections have read the expired timer, so debuffs and buffs
            // advance on the same tick.
            if (status_delay_time <= 0.0f)
                status_delay_time = status_update_time;
        }

        /// <summary>
        /// Builds the sprite name from a two-digit index, so 9 gives btl_status_09. It turns every
        /// debuff effect off, then turns on the one at index minus one if it exists.
        /// </summary>
        public virtual void ChangeDebuffStatus(int index, int args1 = 0, int args2 = 0)
        {
            debuff_status_sprite.spriteName = string.Format("{0}{1:D2}", "btl_status_", index);

            for (int i = 0; i < debuff_status_effects.Count; ++i)
            {
                if (debuff_status_effects[i] != null)
                    debuff_status_effects[i].SetActive(false);
            }

            // Sprite index 1 maps to the first effect. Index 0 becomes -1 and turns nothing on.
            index--;
            if (index >= 0 && index < debuff_status_effects.Count && debuff_status_effects[index] != null)
            {
                debuff_status_effects[index].SetActive(true);
            }
        }

        /// <summary>
        /// Works like ChangeDebuffStatus on the buff lists. The Arousal index 0 gives btl_status_00
        /// and no effect object.
        /// </summary>
        public virtual void ChangeBuffStatus(int index)
        {
            buff_status_sprite.spriteName = string.Format("{0}{1:D2}", "btl_status_", index);

            for (int i = 0; i < buff_status_effects.Count; ++i)
            {
                if (buff_status_effects[i] != null)
                    buff_status_effects[i].SetActive(false);
            }

            index--;
            if (index >= 0 && index < buff_status_effects.Count && buff_status_effects[index] != null)
            {
                buff_status_effects[index].SetActive(true);
            }
        }

        public virtual void ChangeDisplayStatusProphecy(List<int> receive_skills)
        {
        }

        public virtual void ChangeDebuffStatusProphecy(int index, int args1 = 0, int args2 = 0)
        {
        }

        public virtual void ChangeDebuffStatusProphecyReset()
        {
        }
        #endregion

        /// <summary>
        /// Empties both icon lists and turns every status effect off. The sprites themselves are
        /// hidden by a later ChangeDisplayStatus once the timer runs out.
        /// </summary>
        public void ResetBuffStatus()
        {
            display_debuff.Clear();
            display_buff.Clear();

            for (int i = 0; i < buff_status_effects.Count; ++i)
            {
                if (buff_status_effects[i] != null)
                    buff_status_effects[i].SetActive(false);
            }

            for (int i = 0; i < debuff_status_effects.Count; ++i)
            {
                if (debuff_status_effects[i] != null)
                    debuff_status_effects[i].SetActive(false);
            }
        }

        /// <summary>
        /// Revives at full HP: clears icons and effects, calls Die(false), restores parameter
        /// through Continue and returns to the wait animation.
        /// </summary>
        public virtual void Continue()
        {
            ResetBuffStatus();
            Die(false);
            if (parameter != null)
            {
                parameter.Continue();
            }
            WaitAnimation();
        }

        /// <summary>
        /// Like Continue, but it keeps the icon lists and effects, and parameter.Survival sets temp
        /// and move HP to 1 instead of full.
        /// </summary>
        public virtual void Survival()
        {
            Die(false);
            if (parameter != null)
            {
                parameter.Survival();
            }
            WaitAnimation();
        }

        /// <summary>
        /// Only Die(true) does anything here: it stops the animation. The call is ignored when
        /// there is no parameter, or when the environment's battle type is 2 and this unit's
        /// battle_id is 4.
        /// </summary>
        public virtual void Die(bool isDie)
        {
            if (parameter == null)
            {
                return;
            }

            if ((int)AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 && parameter.battle_id == 4)
            {
                return;
            }

            if (isDie)
            {
                StopAnimation();
            }
        }

        public virtual void SetDieMatelial(bool is_die)
        {
        }

        /// <summary>
        /// Flipped on every OnPress, so the calls alternate between Press and Release.
        /// </summary>
        protected bool is_press;

        #region EventCommand
        /// <summary>
        /// Builds the icon lists straight from a list of int skill types instead of from parameter.
        /// Each debuff type from Poison to Amnesia adds its int value minus 2, and a type listed
        /// several times still adds one entry.
        /// </summary>
        public void SetDisplayOnlyStatus(List<int> skills)
        {
            display_debuff.Clear();
            display_buff.Clear();

            for (var skill_type = SkillType.Poison; skill_type <= SkillType.Amnesia; ++skill_type)
            {
                if (skills.Exists(s => s == (int)skill_type))
                {
                    display_debuff.Add(((int)skill_type - 3) + 1);
                }
            }

            // Stacking types are counted and capped at 2, so one PowDown adds 9 and two or more
            // add 10. DefDown gives 11 or 12, and PowUp, DefUp, AgiUp, AvoidanceUp, BeautyUp and
            // CriticalUp give 13 or 14, 15 or 16, 17 or 18, 19 or 20, 21 or 22, and 23 or 24.
            var power_down_count = skills.Where(s => s == (int)SkillType.PowDown).Count();
            power_down_count = Mathf.Clamp(power_down_count, 0, 2);
            if (power_down_count > 0)
            {
                display_debuff.Add(8 + power_down_count);
            }

            var defence_down_count = skills.Where(s => s == (int)SkillType.DefDown).Count();
            defence_down_count = Mathf.Clamp(defence_down_count, 0, 2);
            if (defence_down_count > 0)
            {
                display_debuff.Add(10 + defence_down_count);
            }

            if (skills.Exists(s => s == (int)SkillType.Arousal))
            {
                display_buff.Add(0);
            }

            var pow_up_count = skills.Where(s => s == (int)SkillType.PowUp).Count();
            pow_up_count = Mathf.Clamp(pow_up_count, 0, 2);
            if (pow_up_count > 0)
            {
                display_buff.Add(12 + pow_up_count);
            }

            var def_up_count = skills.Where(s => s == (int)SkillType.DefUp).Count();
            def_up_count = Mathf.Clamp(def_up_count, 0, 2);
            if (def_up_count > 0)
            {
                display_buff.Add(14 + def_up_count);
            }

            var agi_up_count = skills.Where(s => s == (int)SkillType.AgiUp).Count();
            agi_up_count = Mathf.Clamp(agi_up_count, 0, 2);
            if (agi_up_count > 0)
            {
                display_buff.Add(16 + agi_up_count);
            }

            var avoidance_up_count = skills.Where(s => s == (int)SkillType.AvoidanceUp).Count();
            avoidance_up_count = Mathf.Clamp(avoidance_up_count, 0, 2);
            if (avoidance_up_count > 0)
            {
                display_buff.Add(18 + avoidance_up_count);
            }

            var beauty_up_count = skills.Where(s => s == (int)SkillType.BeautyUp).Count();
            beauty_up_count = Mathf.Clamp(beauty_up_count, 0, 2);
            if (beauty_up_count > 0)
            {
                display_buff.Add(20 + beauty_up_count);
            }

            var critical_up_count = skills.Where(s => s == (int)SkillType.CriticalUp).Count();
            critical_up_count = Mathf.Clamp(critical_up_count, 0, 2);
            if (critical_up_count > 0)
            {
                display_buff.Add(22 + critical_up_count);
            }

            // With both lists empty, no refresh is forced, so icons already shown stay until the
            // timer next runs out.
            if (display_debuff.Count > 0 || display_buff.Count > 0)
            {
                ChangeDisplayStatus(true, true, 2.0f);
            }
        }

        /// <summary>
        /// Uses the same index mapping as SetDisplayOnlyStatus, but reads
        /// parameter.t_receive_skills through IsReceiveSkillType and SkillManager.
        /// </summary>
        public void SetDisplayStatus()
        {
            //HPが0以下だとディスアクティブにする。
            if (parameter.IsDie() && parameter.GetTempHp() <= 0)
            {
                return;
            }

            display_debuff.Clear();

            for (var skill_type = SkillType.Poison; skill_type <= SkillType.Amnesia; ++skill_type)
            {
                if (IsReceiveSkillType(skill_type))
                {
                    display_debuff.Add(((int)skill_type - 3) + 1);
                }
            }

            // Counts what SkillManager.GetResaveSkills returns for each type, capped at 2 as in
            // SetDisplayOnlyStatus.
            var power_down_count = SkillManager.GetResaveSkills(parameter.t_receive_skills, SkillType.PowDown).Count();
            power_down_count = Mathf.Clamp(power_down_count, 0, 2);
            if (power_down_count > 0)
            {
                display_debuff.Add(8 + power_down_count);
            }

            var defence_down_count = SkillManager.GetResaveSkills(parameter.t_receive_skills, SkillType.DefDown).Count();
            defence_down_count = Mathf.Clamp(defence_down_count, 0, 2);
            if (defence_down_count > 0)
            {
                display_debuff.Add(10 + defence_down_count);
            }

            display_buff.Clear();

            if (SkillManager.IsResaveSkill(parameter.t_receive_skills, SkillType.Arousal))
            {
                display_buff.Add(0);
            }

            var pow_up_count = SkillManager.GetResaveSkills(parameter.t_receive_skills, SkillType.PowUp).Count();
            pow_up_count = Mathf.Clamp(pow_up_count, 0, 2);
            if (pow_up_count > 0)
            {
                display_buff.Add(12 + pow_up_count);
            }

            var def_up_count = SkillManager.GetResaveSkills(parameter.t_receive_skills, SkillType.DefUp).Count();
            def_up_count = Mathf.Clamp(def_up_count, 0, 2);
            if (def_up_count > 0)
            {
                display_buff.Add(14 + def_up_count);
            }

            var agi_up_count = SkillManager.GetResaveSkills(parameter.t_receive_skills, SkillType.AgiUp).Count();
            agi_up_count = Mathf.Clamp(agi_up_count, 0, 2);
            if (agi_up_count > 0)
            {
                display_buff.Add(16 + agi_up_count);
            }

            var avoidance_up_count = SkillManager.GetResaveSkills(parameter.t_receive_skills, SkillType.AvoidanceUp).Count();
            avoidance_up_count = Mathf.Clamp(avoidance_up_count, 0, 2);
            if (avoidance_up_count > 0)
            {
                display_buff.Add(18 + avoidance_up_count);
            }

            var beauty_up_count = SkillManager.GetResaveSkills(parameter.t_receive_skills, SkillType.BeautyUp).Count();
            beauty_up_count = Mathf.Clamp(beauty_up_count, 0, 2);
            if (beauty_up_count > 0)
            {
                display_buff.Add(20 + beauty_up_count);
            }

            var critical_up_count = SkillManager.GetResaveSkills(parameter.t_receive_skills, SkillType.CriticalUp).Count();
            critical_up_count = Mathf.Clamp(critical_up_count, 0, 2);
            if (critical_up_count > 0)
            {
                display_buff.Add(22 + critical_up_count);
            }

            if (display_debuff.Count > 0 || display_buff.Count > 0)
            {
                ChangeDisplayStatus(true, true, 2.0f);
            }
        }

        /// <summary>
        /// Forwards this unit's battle_id to push_press. Nothing happens when no handler is set.
        /// </summary>
        protected virtual void Press()
        {
            if (push_press != null)
            {
                push_press(parameter.battle_id);
            }
        }

        protected virtual void Release()
        {
            if (push_release != null)
            {
                push_release(parameter.battle_id);
            }
        }

        protected virtual void Click()
        {
            if (push_click != null)
            {
                push_click(parameter.battle_id);
            }
        }

        //プレスされる時のイベント
        private void OnPress()
        {
            // Toggles instead of reading a pressed state, so the first call fires Press and the
            // next fires Release.
            is_press = !is_press;

            if (is_press)
            {
                Press();
            }
            else
            {
                Release();
            }
        }

        //クリックの時のイベント
        private void OnClick()
        {
            Click();
        }
        #endregion

        protected virtual void OnUpdate()
        {
            UpdateParameter();
        }

        //毎フレームの処理
        private void Update()
        {
            // Status icons update before the bars each frame. Subclasses extend the bar step by
            // overriding OnUpdate.
            ChangeDisplayStatus(active_buff_status);

            OnUpdate();
        }

        /// <summary>
        /// Drops references to the serialized objects and empties the effect lists after the base
        /// cleanup.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            tween_pos = null;
            tween_scale = null;
            display_debuff.Clear();
            display_buff.Clear();
            debuff_status_sprite = null;
            buff_status_sprite = null;
            debuff_effect_obj = null;
            debuff_status_effects.Clear();
            buff_status_effects.Clear();
            animation_data = null;
            hp_label = null;
            hp_bar = null;
            hp_damage_bar = null;
            skill_bar = null;
            skill_max_ef = null;
            name_label = null;
            lv_label = null;
            effect_arcana = null;
            default_material = null;
            mono_material = null;
        }

        /// <summary>
        /// Stores the status before dispatching, so each hook can read status. An unlisted value
        /// logs an error but stays stored.
        /// </summary>
        public void SetStatus(ArcanaStatus in_status)
        {
            _status = in_status;

            switch (status)
            {
                case ArcanaStatus.None: None(); break;
                case ArcanaStatus.Miss: Miss(); break;
                case ArcanaStatus.Arousal: Arousal(); break;
                case ArcanaStatus.Poison: Poison(); break;
                case ArcanaStatus.DeadlyPoison: DeadlyPoison(); break;
                case ArcanaStatus.Paralysis: Paralysis(); break;
                case ArcanaStatus.Threat: Threat(); break;
                case ArcanaStatus.Sleep: Sleep(); break;
                case ArcanaStatus.Curse: Curse(); break;
                case ArcanaStatus.Bewitching: Bewitching(); break;
                case ArcanaStatus.Admire: Admire(); break;
                case ArcanaStatus.PoisonCure: PoisonCure(); break;
                case ArcanaStatus.ParalysisCure: ParalysisCure(); break;
                case ArcanaStatus.ThreatCure: ThreatCure(); break;
                case ArcanaStatus.SleepCure: SleepCure(); break;
                case ArcanaStatus.CurseCure: CurseCure(); break;
                case ArcanaStatus.BewitchingCure: BewitchingCure(); break;
                case ArcanaStatus.AdmireCure: AdmireCure(); break;
                case ArcanaStatus.PowDown: PowDown(); break;
                case ArcanaStatus.DefDown: DefDown(); break;
                case ArcanaStatus.AgiDown: AgiDown(); break;
                case ArcanaStatus.BeautyDown: BeautyDown(); break;
                case ArcanaStatus.AvoidanceDown: AvoidanceDown(); break;
                case ArcanaStatus.CounterDown: CounterDown(); break;
                case ArcanaStatus.ChargeDown: ChargeDown(); break;
                case ArcanaStatus.CriticalDown: CriticalDown(); break;
                case ArcanaStatus.PowUp: PowUp(); break;
                case ArcanaStatus.DefUp: DefUp(); break;
                case ArcanaStatus.AgiUp: AgiUp(); break;
                case ArcanaStatus.BeautyUp: BeautyUp(); break;
                case ArcanaStatus.AvoidanceUp: AvoidanceUp(); break;
                case ArcanaStatus.CounterUp: CounterUp(); break;
                case ArcanaStatus.ChargeUP: ChargeUP(); break;
                case ArcanaStatus.CriticalUp: CriticalUp(); break;
                case ArcanaStatus.Recovery: Recovery(); break;
                case ArcanaStatus.Resuscitation: Resuscitation(); break;
                case ArcanaStatus.Guard: Guard(); break;
                case ArcanaStatus.BarrierAttack: BarrierAttack(); break;
                case ArcanaStatus.BarrierRemoval: BarrierRemoval(); break;
                case ArcanaStatus.BarrierRepair: BarrierRepair(); break;
                default:
                    Debug.LogError("skill type mismatch");
                    break;
            }
        }

        /// <summary>
        /// Hides the debuff icon through alpha; the sprite object stays active.
        /// </summary>
        protected virtual void None()
        {
            debuff_status_sprite.alpha = 0.0f;
        }

        protected virtual void Miss() { }
        protected virtual void Arousal() { }
        protected virtual void Poison() { }
        protected virtual void DeadlyPoison() { }
        protected virtual void Paralysis() { }
        protected virtual void Threat() { }
        protected virtual void Sleep() { }
        protected virtual void Curse() { }
        protected virtual void Bewitching() { }
        protected virtual void Admire() { }
        protected virtual void PoisonCure() { }
        protected virtual void ParalysisCure() { }
        protected virtual void ThreatCure() { }
        protected virtual void SleepCure() { }
        protected virtual void CurseCure() { }
        protected virtual void BewitchingCure() { }
        protected virtual void AdmireCure() { }
        protected virtual void PowDown() { }
        protected virtual void DefDown() { }
        protected virtual void AgiDown() { }
        protected virtual void BeautyDown() { }
        protected virtual void AvoidanceDown() { }
        protected virtual void CounterDown() { }
        protected virtual void ChargeDown() { }
        protected virtual void CriticalDown() { }
        protected virtual void PowUp() { }
        protected virtual void DefUp() { }
        protected virtual void AgiUp() { }
        protected virtual void BeautyUp() { }
        protected virtual void AvoidanceUp() { }
        protected virtual void CounterUp() { }
        protected virtual void ChargeUP() { }
        protected virtual void CriticalUp() { }
        protected virtual void Recovery() { }
        protected virtual void Resuscitation() { }
        protected virtual void Guard() { }
        protected virtual void BarrierAttack() { }
        protected virtual void BarrierRemoval() { }
        protected virtual void BarrierRepair() { }

        public enum MaxNum
        {
            max_skill_point = 100,
            /// <summary>
            /// Cap for Parameter's alpha HP. AddDamage sets alpha HP to this value of 5.
            /// </summary>
            max_hp_alpha = 5,
        }

        /// <summary>
        /// Shared HP and skill-point state for one unit, with committed values beside the working
        /// temp values that the bars show. Getters and setters clamp: HP to between 0 and max HP,
        /// skill points to between 0 and 100.
        /// </summary>
        [System.Serializable]
        public class Parameter
        {
            /// <summary>
            /// Stays -1 until assigned. Die and the gesture delegates use it.
            /// </summary>
            public int battle_id = -1;

            public int current_hp;
            public List<SkillData> receive_skills = new List<SkillData>();
            public int skip_round;

            /// <summary>
            /// In-battle copy of received skills. The status icons read it, and SyncReceiveSkills
            /// refills it.
            /// </summary>
            public List<SkillData> t_receive_skills = new List<SkillData>();

            public int temp_hp_;

            // HP
            public int max_hp_;
            public int current_skill_point_; // スキルポイント
            public int temp_skill_point_;

            public bool use_skill;
            public bool skill_max;

            /// <summary>
            /// Level the damage trail starts from after a hit.
            /// </summary>
            protected float move_hp_;
            /// <summary>
            /// Drain timer for the trail's fade, from 0 to 5.
            /// </summary>
            protected float alpha_hp_;
            protected float move_skill_point_; // 動いているスキルポイント

            /// <summary>
            /// Order matters: max HP is set first because the other HP setters clamp to it, so an
            /// arcana with hp 300 gets 300 everywhere instead of 0. Null data changes nothing. It
            /// returns this so calls can be chained.
            /// </summary>
            public Parameter SetData(ArcanaData arcana_data)
            {
                if (arcana_data != null)
                {
                    SetMaxHp(arcana_data.hp);
                    SetMoveHp(arcana_data.hp);
                    SetTempHp(arcana_data.hp);
                    current_hp = arcana_data.hp;

                    SetCurrentSkillPoint(0);
                    SetSkillPoint(0);

                    use_skill = false;
                    receive_skills.Clear();
                    skip_round = 0;
                }
                return this;
            }

            /// <summary>
            /// MemberwiseClone copies the value fields. receive_skills is rebuilt with cloned
            /// entries, so the copy shares none of them, and t_receive_skills becomes a fresh empty
            /// list.
            /// </summary>
            public Parameter Clone()
            {
                var clone = (Parameter)MemberwiseClone();
                clone.receive_skills = new List<SkillData>();
                clone.t_receive_skills = new List<SkillData>();
                for (int i = 0; i < receive_skills.Count; ++i)
                {
                    clone.receive_skills.Add(receive_skills[i].clone());
                }

                return clone;
            }

            public void Continue()
            {
                current_hp = GetMaxHp();
                SetTempHp(GetMaxHp());
                SetMoveHp(GetMaxHp());
                skip_round = 0;
                receive_skills.Clear();
                t_receive_skills.Clear();
            }

            /// <summary>
            /// Sets working HP to 1, clamped so that a max HP of 0 gives 0. current_hp is left
            /// unchanged.
            /// </summary>
            public void Survival()
            {
                SetTempHp(1);
                SetMoveHp(1);
                skip_round = 0;
                receive_skills.Clear();
                t_receive_skills.Clear();
            }

            //一時的なHP
            public int GetTempHp()
            {
                // Clamps on read as well, so lowering max HP later also caps the returned value.
                return Mathf.Clamp(temp_hp_, 0, max_hp_);
            }

            //マックスHP * 一時的なHPからコマンドバトルアルカナのHPのHPバーを表示
            public void SetTempHp(int value)
            {
                temp_hp_ = Mathf.Clamp(value, 0, max_hp_);
            }

            public int GetMaxHp()
            {
                return Mathf.Clamp(max_hp_, 0, int.MaxValue);
            }
            public void SetMaxHp(int value)
            {
                max_hp_ = Mathf.Clamp(value, 0, int.MaxValue);
            }

            //アルカナのマックスHPのHPバーを表示
            public float GetMoveHp()
            {
                return Mathf.Clamp(move_hp_, 0, max_hp_);
            }

            //マックスHP * HpからコマンドバトルアルカナのHPのHPバーを表示
            public void SetMoveHp(float value)
            {
                move_hp_ = Mathf.Clamp(value, 0, max_hp_);
            }

            //コマンドアルカナが持っているダメッージのアルファー値
            public float GetAlphaHp()
            {
                return Mathf.Clamp(alpha_hp_, 0, ((int)ArcanaObject.MaxNum.max_hp_alpha));
            }

            public void SetAlphaHp(float value)
            {
                alpha_hp_ = Mathf.Clamp(value, 0, ((int)ArcanaObject.MaxNum.max_hp_alpha));
            }

            //アルカナのスキルポイントを表示
            public float GetSkillPoint()
            {
                // Capped by the stored temp points, so the moving value never shows more than the
                // working total.
                return Mathf.Clamp(move_skill_point_, 0, temp_skill_point_);
            }

            //マックスHP * 一時的なスキルポイントからコマンドバトルアルカナのHPのHPバーを表示
            public void SetSkillPoint(float value)
            {
                move_skill_point_ = Mathf.Clamp(value, 0, temp_skill_point_);
            }

            //スキルポイント取得
            public int GetCurrentSkillPoint()
            {
                return Mathf.Clamp(current_skill_point_, 0, ArcanaObject.max_skill_point);
            }

            //スキルポイント設定
            public void SetCurrentSkillPoint(int value)
            {
                current_skill_point_ = Mathf.Clamp(value, 0, ArcanaObject.max_skill_point);
            }

            //スキルポイント加算
            public void AddCurrentSkillPoint(int value)
            {
                // Only the increment is clamped, and negatives become 0, so this cannot lower
                // points. The stored sum can pass 100 while GetCurrentSkillPoint caps it.
                current_skill_point_ += Mathf.Clamp(value, 0, ArcanaObject.max_skill_point);
            }

            //スキルポイント取得
            public int GetTempSkillPoint()
            {
                return Mathf.Clamp(temp_skill_point_, 0, ArcanaObject.max_skill_point);
            }

            //スキルポイント設定
            public void SetTempSkillPoint(int value)
            {
                temp_skill_point_ = Mathf.Clamp(value, 0, ArcanaObject.max_skill_point);
            }
            //スキルポイント加算
            public void AddTempSkillPoint(int value)
            {
                // Negative increments down to -100 per call are allowed here. The stored sum
                // itself is not clamped.
                temp_skill_point_ += Mathf.Clamp(value, -1 * ArcanaObject.max_skill_point, ArcanaObject.max_skill_point);
            }

            /// <summary>
            /// Reads the committed current_hp, not temp HP.
            /// </summary>
            public bool IsDie()
            {
                return current_hp <= 0;
            }
        }

        /// <summary>
        /// Property-based variant of Parameter with the same clamping rules and private backing
        /// fields. It declares its own constants instead of using ArcanaObject's.
        /// </summary>
        [System.Serializable]
        public class ParameterBarrier
        {
            public const int max_hp_alpha = 5;
            public const int max_skill_point = 100;

            //コマンドのバトルアルカナのHP設定
            private int current_hp_;
            public int barrier_status;

            public int battle_id = -1;
            public bool use_skill;
            public bool skill_max;

            private float alpha_hp_;

            //一時的なHP
            private int temp_hp_;

            // HP
            private int max_hp_;
            private float move_hp_;
            private int current_skill_point_; // スキルポイント
            private int temp_skill_point_;
            private float move_skill_point_; // 動いているスキルポイント
            public List<SkillData> receive_skills = new List<SkillData>();

            /// <summary>
            /// Sets max_hp first, as Parameter.SetData does, though every value here is 0.
            /// </summary>
            public ParameterBarrier()
            {
                max_hp = 0;
                move_hp = 0;
                temp_hp = 0;
                current_hp = 0;

                current_skill_point = 0;
                move_skill_point = 0;

                use_skill = false;
                receive_skills.Clear();
            }

            /// <summary>
            /// Null data leaves every value at zero and battle_id at -1. Otherwise max_hp is
            /// assigned first, so the other HP setters are not clamped to 0.
            /// </summary>
            public ParameterBarrier(ArcanaData arcana_data)
            {
                if (arcana_data == null)
                {
                    return;
                }

                max_hp = arcana_data.hp;
                move_hp = arcana_data.hp;
                temp_hp = arcana_data.hp;
                current_hp = arcana_data.hp;

                current_skill_point = 0;
                move_skill_point = 0;

                use_skill = false;
                receive_skills.Clear();
            }

            /// <summary>
            /// receive_skills is rebuilt with cloned entries so the copy shares none of them.
            /// </summary>
            public ParameterBarrier Clone()
            {
                var clone = (ParameterBarrier)MemberwiseClone();
                clone.receive_skills = new List<SkillData>();
                for (int i = 0; i < receive_skills.Count; ++i)
                {
                    clone.receive_skills.Add(receive_skills[i].clone());
                }

                return clone;
            }

            /// <summary>
            /// Restores all three HP values to max but, unlike Parameter.Continue, keeps received
            /// skills and skill points.
            /// </summary>
            public void Continue()
            {
                current_hp = max_hp;
                temp_hp = max_hp;
                move_hp = max_hp;
            }

            public int current_hp
            {
                get
                {
                    return Mathf.Clamp(current_hp_, 0, max_hp_);
                }
                set
                {
                    current_hp_ = Mathf.Clamp(value, 0, max_hp_);
                }
            }

            //一時的なHP
            public int temp_hp
            {
                get
                {
                    return Mathf.Clamp(temp_hp_, 0, max_hp_);
                }

                //マックスHP * 一時的なHPからコマンドバトルアルカナのHPのHPバーを表示
                set
                {
                    temp_hp_ = Mathf.Clamp(value, 0, max_hp_);
                }
            }

            public int max_hp
            {
                get
                {
                    return Mathf.Clamp(max_hp_, 0, int.MaxValue);
                }
                set
                {
                    max_hp_ = Mathf.Clamp(value, 0, int.MaxValue);
                }
            }

            //アルカナのマックスHPのHPバーを表示
            public float move_hp
            {
                get
                {
                    return Mathf.Clamp(move_hp_, 0, max_hp_);
                }

                //マックスHP * HpからコマンドバトルアルカナのHPのHPバーを表示
                set
                {
                    move_hp_ = Mathf.Clamp(value, 0, max_hp_);
                }
            }

            //コマンドアルカナが持っているダメッージのアルファー値
            public float alpha_hp
            {
                get
                {
                    return Mathf.Clamp(alpha_hp_, 0, max_hp_alpha);
                }
                set
                {
                    alpha_hp_ = Mathf.Clamp(value, 0, max_hp_alpha);
                }
            }

            //スキルポイント取得
            public int current_skill_point
            {
                get
                {
                    return Mathf.Clamp(current_skill_point_, 0, max_skill_point);
                }
                set
                {
                    current_skill_point_ = Mathf.Clamp(value, 0, max_skill_point);
                }
            }

            //スキルポイント取得
            public int temp_skill_point
            {
                get
                {
                    return Mathf.Clamp(temp_skill_point_, 0, max_skill_point);
                }
                set
                {
                    temp_skill_point_ = Mathf.Clamp(value, 0, max_skill_point);
                }
            }

            //アルカナのスキルポイントを表示
            public float move_skill_point
            {
                // Capped by the raw temp_skill_point_ field.
                get
                {
                    return Mathf.Clamp(move_skill_point_, 0, temp_skill_point_);
                }

                //マックスHP * 一時的なスキルポイントからコマンドバトルアルカナのHPのHPバーを表示
                set
                {
                    move_skill_point_ = Mathf.Clamp(value, 0, temp_skill_point_);
                }
            }

            /// <summary>
            /// Same test as IsDie, exposed as a property.
            /// </summary>
            public bool is_die
            {
                get
                {
                    return current_hp <= 0;
                }
            }

            public bool IsDie()
            {
                return current_hp <= 0;
            }
        }
    }
}
