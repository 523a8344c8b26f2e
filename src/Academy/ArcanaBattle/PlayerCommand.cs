/*
 * Runs the player's side of the arcana battle command bar: the MP display, prophecy points and
 * their button, the paged player-skill list with its confirmation panel, the arcana skill
 * confirmation, and the watch button that commits a turn. Preparation must run first, after the
 * push_* handlers are assigned, because it copies them, reads saved or fresh MP, wires the buttons
 * and seeds the per-battle random generator. Button handlers change local state and shared
 * arcana_battle_container fields, then call the push_* handlers so the controller can react. Daily
 * print conditions are collected as flags during the battle and reported through the PrintClear
 * coroutine. Update moves move_mp_ toward current_mp_ every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Academy.Common;
using Academy.UI;
using Academy.GameData;
using Academy.Skill;

namespace Academy.ArcanaBattle
{
    [AddComponentMenu("ArcanaBattle/PlayerCommand")]
    public class PlayerCommand : BattleObjectBase
    {

        /// <summary>
        /// Inspector-set references for the MP label and slider, plus two parallel per-slot lists
        /// for prophecy points. UpdataProphecyButton indexes both lists with the same slot index,
        /// so the flashing list needs at least as many entries as the base list.
        /// </summary>
        [System.Serializable]
        private class ParameterUI
        {
            public UILabel mp_;
            public UISlider mp_slider_;
            public List<UISprite> prophecy_point_base_ = new List<UISprite>();
            public List<GameObject> prophecy_point_flashing_ = new List<GameObject>();
        }

        /// <summary>
        /// One skill page: the grid that holds that page's skill panels, and the transform that
        /// page centering scrolls to. Destroying a surplus page removes the grid's parent object.
        /// </summary>
        [System.Serializable]
        private class SkillListObject
        {
            public UIGrid skill_list_left;
            public Transform base_trans_;
        }

        /// <summary>
        /// Prefabs spawned through battle_.PoolObjectCreate: the skill confirmation panel, one
        /// skill panel per list entry, and the prophecy cut-in.
        /// </summary>
        [System.Serializable]
        private class CreatePrefab
        {
            public Transform skill_confirmation;
            public Transform chara_pop;
            public Transform command;
            public Transform chage_prophecy_cutin;
        }

        /// <summary>
        /// Round limits for the three turn-count print conditions. A win within that many rounds
        /// clears the print with the matching PrintID value; for example, a win in round 4 clears
        /// 19 and 20 but not 21.
        /// </summary>
        private enum LimitTurn : int
        {
            PrintID_19 = 10,
            PrintID_20 = 5,
            PrintID_21 = 3,
        }

        /// <summary>
        /// Values equal the daily print ids that PrintClear passes to PrintClearApi as literals, so
        /// the two must stay in step.
        /// </summary>
        public enum PrintID : int
        {
            TurnLimit_0 = 19,
            TurnLimit_1 = 20,
            TurnLimit_2 = 21,
            Propecy = 22,
            AutoButtole = 23,
            SpecialSkill = 25,
            ArcanaSelect = 27,
            Guard = 28,
            Recovery = 29
        }

        /// <summary>
        /// Conditions met during this battle. PrintClearFlag only ever sets them to true, and
        /// PrintClear reads them to decide which prints to report.
        /// </summary>
        [System.Serializable]
        public class PrintFlags
		{
            public bool is_propecy_ = false;
            public bool is_auto_battle_ = false;
            public bool is_arcana_select_ = false;
            public bool is_use_special_skill_ = false;
            public bool is_use_guard_ = false;
            public bool is_use_recovery_ = false;
        }

        private const int max_skill_list_ = 2;
        /// <summary>
        /// Exclusive-looking upper bound handed to the random draw in GetProphecyAuthority.
        /// </summary>
        private const int max_prophecy_ = 100;
        /// <summary>
        /// Highest prophecy point count; Add and Sub clamp to 0..3.
        /// </summary>
        private const int max_prophecy_point_ = 3;
        private const string button_sprite_name_ = "btl_btn_0";
        private const int maxPlayerItemCounts = 99;
        [SerializeField]
        private CreatePrefab create_prefabs_;
        [SerializeField]
        private GameObject foot_obj_;
        [SerializeField]
        private ButtonTemplate prophecy_button_;
        [SerializeField]
        private ButtonTemplate see_button_;
        [SerializeField]
        private ButtonTemplate command_button_;
        [SerializeField]
        private GameObject see_button_effect_;
        [SerializeField]
        private ParameterUI parameter_;
        [SerializeField]
        private GameObject command_list_;
        [SerializeField]
        private ButtonTemplate skill_out_button_;
        [SerializeField]
        private ButtonTemplate skill_out_area_;
        [SerializeField]
        private GameObject command_panel_ef_;
        [SerializeField]
        private UIScrollView scroll_view_;
        [SerializeField]
        private AnimatedAlpha chaged_prophecy_effect_;
        [SerializeField]
        private GameObject chaged_prophecy_effect2_;
        [SerializeField]
        private AnimatedAlpha chaged_prophecy_effect3_;
        [SerializeField]
        private SkillConfirmation arcana_skill_confirmation_;
        [SerializeField]
        private GameObject command_base_;
        [SerializeField]
        public UIPanel player_command_panel_;
        [SerializeField]
        private MpBar mp_bar_;
        [SerializeField]
        private PageNumList skill_page_num_;
        [SerializeField]
        private UICenterOnChild skill_page_center_;
        private UserParameter user_param_;
        /// <summary>
        /// Per-battle generator seeded in Preparation from seed_; within this class only
        /// GetProphecyAuthority draws from it.
        /// </summary>
        private SimulateCommon.Rand random;
        public int seed_ { get; set; }
        /// <summary>
        /// Value that trails current_mp_ one point at a time in MpBarUpdate and is handed to the
        /// skill panels; AddMp and Preparation snap it to current_mp_.
        /// </summary>
        private int move_mp_ = 0;
        private int current_mp_ = 0;
        /// <summary>
        /// Seconds accumulated toward the next one-point step of move_mp_.
        /// </summary>
        private float mp_delay_ = 0f;
        [SerializeField]
        private List<SkillListObject> skill_list_obj = new List<SkillListObject>();
        /// <summary>
        /// Panel spawned by CommandSelect and returned to the pool by ConfirmationSelect; null
        /// while no panel is open.
        /// </summary>
        private SkillConfirmation skill_confirmation_ = null;
        /// <summary>
        /// Index into skill_data_list_, not a skill id, of the skill last opened for confirmation.
        /// MpBarUpdate uses its MP cost to set the step rate.
        /// </summary>
        private int use_skill_id_ = 0;
        [SerializeField]
        private float fade_vol_ = 0.5f;
        private int current_prophecy_point_ = 0;
        public bool prophecy_up_ { get; set; }
        private bool is_prophecy_up_ = false;
        private bool is_hide_ = false;
        /// <summary>
        /// True from the first prophecy press in a turn until BattleStart clears it.
        /// </summary>
        private bool used_prophecy_ = false;
        /// <summary>
        /// One-shot flag set by AddContinueProphecyPoint. The next GetProphecyAuthority grants
        /// authority without a roll and clears it.
        /// </summary>
        private bool continue_prophecy_ = false;
        /// <summary>
        /// Index into battle_.player_party.card_list of the arcana whose confirmation panel is
        /// open.
        /// </summary>
        private int use_skill_arcana_id_ = 0;
        /// <summary>
        /// Page currently shown in the skill list, kept in step by the arrow buttons and by
        /// centering.
        /// </summary>
        private int view_skill_page_ = 0;
        /// <summary>
        /// True while the foot bar tween started by Hide runs. The prophecy, watch and command
        /// buttons ignore presses until MoveComp or clear_isMove resets it.
        /// </summary>
        private bool is_move;
        /// <summary>
        /// Skill panels built once by OpenCommandList, in the same row-major order as
        /// skill_data_list_, so index i in both lists refers to the same skill.
        /// </summary>
        public List<SkillPanel> skill_panel_list_ = new List<SkillPanel>();
        private List<SkillData> skill_data_list_ = new List<SkillData>();
        private List<int> skill_list_ = new List<int>();
        /// <summary>
        /// Page count. SetPlayerSkillData replaces this default with the number of skills divided
        /// by 4, rounded up.
        /// </summary>
        private int max_page_ = 4;
        private PrintFlags print_flags_ = new PrintFlags();
        public GameObject foot_obj { get { return foot_obj_; } }
        public bool is_hide { get { return is_hide_; } }

        //--- ここから本編 ---
        public bool used_prophecy
        {
            get { return used_prophecy_; }
            set { used_prophecy_ = value; }
        }

        /// <summary>
        /// Preparation sets it to 0, and the first prophecy press in a turn sets it to 1.
        /// </summary>
        public int use_prophecy { get; set; }
        public int current_prophecy_point { get { return current_prophecy_point_; } set { current_prophecy_point_ = value; } }
        public bool is_prophecy_up { get { return is_prophecy_up_; } }
        public int current_mp { get { return current_mp_; } set { current_mp_ = value; } }
        public SkillConfirmation skill_confirmation { get { return skill_confirmation_; } }

        public PrintFlags print_flags
		{
            get { return print_flags_; }
            set { print_flags_ = value; }
        }

        public PushDelegate push_prophecy { get; set; }
        public PushDelegate push_watch { get; set; }
        public PushDelegate push_skill_open { get; set; }
        public PushDelegate push_skill_close { get; set; }
        public PushDelegate push_skill_cansel { get; set; }
        public PushDelegate push_skill_use { get; set; }
        public PushBackDelegate<int> push_skill_select { get; set; }
        public PushDelegate push_prophecy_up_end { get; set; }
        public PushBackDelegate<int> push_arcana_skill_decision { get; set; }
        public PushDelegate push_arcana_skill_cansel { get; set; }

        /// <summary>
        /// Must run before any button can fire, since it binds every handler and sets the starting
        /// MP that SetMPGauge divides by.
        /// </summary>
        public override void Preparation(ArcanaBattleController in_controller)
        {
            base.Preparation(in_controller);

            // Adds the handler values as they are at this moment; assigning a push_* property
            // later does not change these entries, so the controller has to set them before
            // calling Preparation.
            delegates_.Add(push_prophecy);
            delegates_.Add(push_watch);
            delegates_.Add(push_skill_open);
            delegates_.Add(push_skill_close);
            delegates_.Add(push_skill_cansel);
            delegates_.Add(push_skill_use);

            user_param_ = GameSystem.user;
            // A resume_state below 2 starts fresh: MP comes from the user's total and is stored as
            // the battle's max_mp, and one prophecy point is granted. Otherwise current_mp_ is
            // expected to have been restored through the current_mp property, and only the
            // trailing value is synced to it.
            if (AppGameData.temporary.arcana_battle_container.resume_state < 2)
            {
                current_mp_ = user_param_.GetTotalMP();
                AppGameData.temporary.arcana_battle_container.battle_environment.max_mp = current_mp_;
                move_mp_ = current_mp_;
                current_prophecy_point_ = 1;
            }
            else
			{
                move_mp_ = current_mp_;
            }

            // SetMPGauge divides by max_mp, so max_mp must already be set; the fresh branch above
            // does this.
            mp_bar_.SetData(battle_);
            SetMPGauge();

            prophecy_button_.SetDelegate(new ButtonTemplate.DelegateFlag(ProphecyButton));
            see_button_.SetDelegate(new ButtonTemplate.DelegateFlag(SeeButton));
            command_button_.SetDelegate(new ButtonTemplate.DelegateFlag(OpenCommandList));
            skill_out_area_.SetDelegate(SkillOutAreaSelect);
            skill_out_button_.SetDelegate(SkillOutAreaSelect);

            skill_page_num_.SetArrowDelegate(SkillPageLeftButton, SkillPageRightButton);
            skill_page_center_.onCenter = SkillPageOnCenter;

            Debug.LogWarning("***** " + battle_.player_party.party_ui_panel.sortingOrder + " *****");
            use_prophecy = 0;
            this.enabled = true;
            chaged_prophecy_effect2_.SetActive(false);
            // Random.Range with int arguments excludes the upper bound, so the seed lies in 0 to
            // 9999.
            seed_ = UnityEngine.Random.Range(0, 10000);
            random = new SimulateCommon.Rand(seed_);
        }

        public override void AllDelegateClear()
        {
            base.AllDelegateClear();

            // The base clears only the copies Preparation put in delegates_, so the handlers themselves are cleared here.
            push_prophecy = push_watch = push_skill_open = push_skill_close = push_skill_cansel = push_skill_use = null;
            push_skill_select = null;
        }

        // プレイヤースキルを設定
        public void SetPlayerSkillData(List<int> skill_list)
        {
            skill_list_ = skill_list;
            for (int i = 0; i < skill_list_.Count; i++)
            {
                SkillData sk = SkillManager.GetSkillData(skill_list_[i]);
                skill_data_list_.Add(sk);
            }

            skill_data_list_.Sort(delegate (SkillData a, SkillData b)
            {
                return a.sort_id - b.sort_id;
            });

            // Pages are the count divided by 4, rounded up. Nine skills give 9 / 4 = 2 with
            // remainder 1, so 3 pages; eight give exactly 2; none give 0.
            max_page_ = skill_data_list_.Count / 4;
            if(0 < skill_data_list_.Count % 4)
                max_page_++;
            skill_page_num_.Initialize(max_page_);
            skill_page_num_.IconSpriteSet(2);
            skill_page_num_.SetPageNum(0);

            // Surplus inspector pages are destroyed from the end until max_page_ remain. When
            // there are fewer inspector pages than max_page_, nothing is added.
            if (skill_list_obj.Count > max_page_)
            {
                for (int i = skill_list_obj.Count - 1; i >= max_page_; i--)
                {
                    GameObject.Destroy(skill_list_obj[i].skill_list_left.transform.parent.gameObject);
                    skill_list_obj.RemoveAt(i);
                }
            }
            // With one page or none there is nothing to scroll between.
            if(max_page_ <= 1)
            {
                scroll_view_.enabled = false;
            }
        }

        // コマンドを選択
        public void CommandSelect(int flag)
        {
            if(skill_data_list_[flag].id != AppGameData.temporary.arcana_battle_container.use_player_skill)
			{
                // This layer sits on top of the one pushed by OpenCommandList; ConfirmationSelect
                // pops one or both of them depending on the outcome.
                GameSystem.button_controller.NextLayer();
                battle_.player_party.CardPositionDress(2);
                battle_.player_party.SetArcanaSortOder(5);

                Transform tra = battle_.PoolObjectCreate(create_prefabs_.skill_confirmation);
                tra.parent = transform;
                tra.localScale = Vector3.one;
                skill_confirmation_ = tra.GetComponent<SkillConfirmation>();
                // The panel receives max_mp and current_mp_ and reports its result to
                // ConfirmationSelect.
                skill_confirmation_.SetPlayerSkillData(battle_, skill_data_list_[flag], ConfirmationSelect, AppGameData.temporary.arcana_battle_container.battle_environment.max_mp, current_mp_);

                use_skill_id_ = flag;
                command_list_.SetActive(false);
                // Called without a null check, so push_skill_select must be assigned before any
                // skill panel is pressed.
                push_skill_select(skill_data_list_[flag].id);
            }
            else
			{
                // Resets the player action with 0 and puts the command button back to its unset
                // look.
                AppGameData.temporary.arcana_battle_container.SetPlayerAction(0);
                ChangeButtonDisplay(false);

                // 絶望の一撃か
                if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != 2)
                {
                    SkillData sk = SkillManager.GetSkillData(skill_data_list_[flag].id);
                    // For this type, the entry in full_stacks[0] is removed when its first skill's
                    // first action carries this skill id. Only the first such entry goes; entries
                    // with no skills or no actions are skipped, and if none matches, nothing is
                    // removed.
                    if (sk.type == 47)
                    {
                        int i, count;
                        // 自分を検索
                        int p_action = -1;
                        var stack = battle_.simulater.full_stacks[0];
                        count = stack.action_stack.Count();
                        for (i = 0; i < count; i++)
                        {
                            var ac_stack = stack.action_stack[i];
                            if (0 < ac_stack.skills.Count)
                            {
                                var sk_stack = ac_stack.skills[0];
                                if (0 < sk_stack.actions.Count)
                                {
                                    var act = sk_stack.actions[0];
                                    // とりあえずスキルのIDで求める
                                    if (act.skill_id == skill_data_list_[flag].id)
                                    {
                                        p_action = i;
                                        break;
                                    }
                                }
                            }
                        }
                        if (0 <= p_action)
                        {
                            battle_.simulater.full_stacks[0].action_stack.RemoveAt(p_action);
                        }
                    }
                }
            }
        }

        // スキルを選択したときにボタンを制御
        public void DecisionPlayerSkill()
        {
            ConfirmationSelect(2);
            ChangeButtonDisplay(true);
        }

        /// <summary>
        /// flag 0 cancels back to the skill list, and any positive flag confirms and closes the
        /// list. A negative flag runs only the shared steps. Every call pops one layer and resets
        /// the arcana sort order, and any open confirmation panel is returned to the pool.
        /// </summary>
        public void ConfirmationSelect(int flag)
        {
            // Pops the layer that CommandSelect pushed.
            GameSystem.button_controller.BackLayer();
            battle_.player_party.SetArcanaSortOder(0);
            if (flag == 0)
            {
                command_list_.SetActive(true);
                battle_.player_party.CardPositionDress(1);
                ChangeButtonDisplay(false);
                if (push_skill_cansel != null)
                {
                    push_skill_cansel();
                }
            }
            else if (0 < flag)
            {
                // Confirm path: removes the dim, restores the bar and cards, hides the selection
                // icon on every card, and pops the second layer, the one OpenCommandList pushed.
                GameSystem.fade_controller.FadeIn(0, 0, 0.3f);
                command_base_.SetActive(true);
                battle_.player_party.CardPositionDress(0);

                for (int i = 0; i < battle_.player_party.card_list.Count; i++)
                {
                    battle_.player_party.card_list[i].ActiveSelectIcon(false);
                }

                GameSystem.button_controller.BackLayer();
            }

            // Null when no panel was spawned, for example when DecisionPlayerSkill runs without a
            // prior CommandSelect; then nothing is despawned.
            if (skill_confirmation_ != null)
            {
                battle_.PoolDespown(skill_confirmation_.transform);
                skill_confirmation_ = null;
            }
        }

        /// <summary>
        /// Closes the skill list from the outside area or the close button by undoing
        /// OpenCommandList. It fades back in, returns the sort order from 5 to 0, puts the cards
        /// and bar back, and pops the one layer that was pushed.
        /// </summary>
        public void SkillOutAreaSelect(int flag)
        {
            GameSystem.fade_controller.FadeIn(0, 0, 0.3f);
            player_command_panel_.sortingOrder = 0;
            battle_.player_party.CardPositionDress(0);
            command_base_.SetActive(true);
            command_list_.SetActive(false);
            GameSystem.button_controller.BackLayer();

            if (push_skill_close != null)
            {
                push_skill_close();
            }
        }

        // 絶対予知の権利を得る
        public void GetProphecyAuthority()
        {
            if (continue_prophecy_ == true)
            {
                continue_prophecy_ = false;
                AppGameData.temporary.arcana_battle_container.abs_prophecy_authority = true;
                prophecy_up_ = true;
            }
            else if (!battle_.auto_battle)
            {
                float per = GameSystem.user.parameter.prophecy * 0.05f + 1f;
                per = Mathf.Clamp(per, 0f, 40f);
                AppGameData.temporary.arcana_battle_container.abs_prophecy_authority = per > random.genrand_N(0, max_prophecy_);
                prophecy_up_ = AppGameData.temporary.arcana_battle_container.abs_prophecy_authority;
                Debug.Log(string.Format("絶対予知権限取得確率 {0}%", per));
            }
        }

        // 予知ポイントを増やす
        public void AddProphecyPoint()
        {
            current_prophecy_point_++;
            current_prophecy_point_ = Mathf.Clamp(current_prophecy_point_, 0, max_prophecy_point_);
            AppGameData.temporary.arcana_battle_container.abs_prophecy_authority = false;
        }

        // 予知ポイントを減らす
        public void SubProphecyPoint()
        {
            current_prophecy_point_--;
            current_prophecy_point_ = Mathf.Clamp(current_prophecy_point_, 0, max_prophecy_point_);
            AppGameData.temporary.arcana_battle_container.abs_prophecy_authority = false;
        }

        /// <summary>
        /// true shows the see-button effect and the command sprite ending in 6; false hides the
        /// effect and uses the sprite ending in 1.
        /// </summary>
        public void ChangeButtonDisplay(bool is_set_skill)
        {
            see_button_effect_.SetActive(is_set_skill);
            if (is_set_skill)// set skill
            {
                command_button_.ui_sprite.spriteName = 
                    button_sprite_name_ + "6";
            }
            else
            {
                command_button_.ui_sprite.spriteName = 
                    button_sprite_name_ + "1";
            }
        }

        // 予知ボタンステータス変化
        public void UpdataProphecyButton()
        {
            for (int i = 0; i < parameter_.prophecy_point_base_.Count; i++)
            {
                if (current_prophecy_point_ > i)
                {
                    parameter_.prophecy_point_base_[i].spriteName = "btl_f_02";
                }
                else
                {
                    parameter_.prophecy_point_base_[i].spriteName = "btl_f_00";
                }

                if (current_prophecy_point_ >= i && used_prophecy_)
                {
                    parameter_.prophecy_point_flashing_[i].SetActive(true);
                }
                else
                {
                    parameter_.prophecy_point_flashing_[i].SetActive(false);
                }
            }

            if (current_prophecy_point_ > 0 || used_prophecy_)
            {
                prophecy_button_.ui_sprite.spriteName = button_sprite_name_ + "2";
            }
            else
            {
                prophecy_button_.ui_sprite.spriteName = button_sprite_name_ + "4";
            }
        }

        // 予知ポイント上昇演出
        public void PlayProphecyUp()
        {
            chaged_prophecy_effect2_.SetActive(true);
            TweenAlpha tween_alpha = chaged_prophecy_effect2_.GetComponent<TweenAlpha>();
            TweenScale tween_scale = chaged_prophecy_effect2_.GetComponent<TweenScale>();

            tween_alpha.gameObject.SetActive(true);
            tween_alpha.ResetToBeginning();
            tween_alpha.Play();
            tween_scale.gameObject.SetActive(true);
            tween_scale.ResetToBeginning();
            tween_scale.Play();

            chaged_prophecy_effect2_.transform.localScale = new Vector3(0f, 0f, 0f);

            CRI.AtomAudioPlayer.Play("BATTLE_PROPHECY_COUNT_UP");

            chaged_prophecy_effect_.alpha = 1f;
            chaged_prophecy_effect_.gameObject.SetActive(true);

            Hashtable ht = new Hashtable();
            ht.Add("from", 1);
            ht.Add("to", 0);
            ht.Add("delay", 0.5f);
            ht.Add("time", 1.2f);
            // iTween calls these methods by name on this gameObject, so renaming ProphecyUp or
            // ProphecyUpEnd breaks the callbacks.
            ht.Add("onupdate", "ProphecyUp");
            ht.Add("oncomplete", "ProphecyUpEnd");
            ht.Add("easetype", iTween.EaseType.easeOutCubic);
            iTween.ValueTo(gameObject, ht);
            chaged_prophecy_effect_.gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
            ht.Clear();
            ht.Add("x", 4f);
            ht.Add("y", 4f);
            ht.Add("delay", 0.5f);
            ht.Add("time", 1.4f);
            ht.Add("islocal", true);
            ht.Add("easetype", iTween.EaseType.easeOutCubic);
            iTween.ScaleTo(chaged_prophecy_effect_.gameObject, ht);

            // Invoke also resolves the method by name, after the same 0.5 s delay the tweens use.
            Invoke("ProphecyUpStart", 0.5f);
        }

        /// <summary>
        /// After the base call, switches on the inherited hide_status_. The Move states tween
        /// foot_obj_ to local y 0, -100 or -160 at speed 250 and set is_move until MoveComp runs.
        /// Hide snaps to -160 and MoveHideFast snaps world y to 0; both return without a tween, so
        /// is_move is left as it was. Display tweens to y 0 without touching the button layers.
        /// </summary>
        public override void Hide(HideStates hide_status)
        {
            base.Hide(hide_status);
            float distance_y = 0f;
            float vector_time = 250f;

            // 見せ方によって移動先と戦闘コマンド予知スキルボタンの透明度
            switch (hide_status_)
            {
                case HideStates.Display:
                    break;
                case HideStates.MoveDisplay:
                    distance_y = 0f;
                    for (int i = 0; i < buttons_.Length; i++)
                    {
                        buttons_[i].ResetLayer();
                    }
                    break;
                case HideStates.MoveHalfHide:
                    distance_y = -100f;
                    for (int i = 0; i < buttons_.Length; i++)
                    {
                        buttons_[i].OutLayer();
                    }
                    break;
                case HideStates.MoveHide:
                    distance_y = -160f;
                    for (int i = 0; i < buttons_.Length; i++)
                    {
                        buttons_[i].OutLayer();
                    }
                    break;
                case HideStates.Hide:
                    foot_obj_.transform.localPosition = new Vector3(0f, -160f, 0f);
                    for (int i = 0; i < buttons_.Length; i++)
                    {
                        buttons_[i].OutLayer();
                    }
                    return;
                case HideStates.MoveHideFast:
                    distance_y = 0f;
                    for (int i = 0; i < buttons_.Length; i++)
                    {
                        buttons_[i].ResetLayer();
                    }
                    foot_obj_.transform.position = new Vector3(foot_obj_.transform.position.x, 0f, foot_obj_.transform.position.z);
                    return;
                default:
                    Debug.LogError("select hide type none");
                    return;
            }

            // The effect is on only when the bar is moved fully into view.
            command_panel_ef_.SetActive(
                hide_status_ == HideStates.MoveDisplay ||
                hide_status_ == HideStates.MoveHideFast);

            // 位置調整
            Hashtable ht = new Hashtable();
            ht.Add("y", distance_y);
            ht.Add("speed", vector_time);
            ht.Add("islocal", true);
            ht.Add("easetype", iTween.EaseType.easeOutCirc);
            // oncompletetarget is needed because the tween runs on foot_obj_, while MoveComp lives
            // on this object.
            ht.Add("oncomplete", "MoveComp");
            ht.Add("oncompletetarget", gameObject);
            is_move = true;
            iTween.MoveTo(foot_obj_, ht);
        }

        private void MoveComp()
		{
            is_move = false;
		}

        // アルカナスキル使用確認用パネル表示
        public void OpenArcanaSkill(int index, int skill_id, bool use_skill)
        {
            GameSystem.fade_controller.FadeOut(2, fade_vol_, 0.3f);
            use_skill_arcana_id_ = index;
            arcana_skill_confirmation_.gameObject.SetActive(true);
            command_base_.SetActive(false);
            arcana_skill_confirmation_.SetArcanaSkillData(skill_id, ArcanaSkillCommand, use_skill);
        }

        /// <summary>
        /// Records a condition in print_flags_. The turn-limit ids do nothing here because
        /// PrintClear checks rounds directly. SpecialSkill is met when any arcana param with
        /// battle_id below 4 has use_skill set; Guard and Recovery compare the chosen player
        /// skill's type with 35 and 33. Flags are never reset here, so a condition met in one turn
        /// stays met.
        /// </summary>
        public void PrintClearFlag(PrintID id)
		{
            switch (id)
			{
                case PrintID.TurnLimit_0:
                    break;
                case PrintID.TurnLimit_1:
                    break;
                case PrintID.TurnLimit_2:
                    break;
                case PrintID.Propecy:
                    print_flags_.is_propecy_ = true;
                    break;
                case PrintID.AutoButtole:
                    print_flags_.is_auto_battle_ = true;
                    break;
                case PrintID.SpecialSkill:
                    var is_use_special_skill = AppGameData.temporary.arcana_battle_container.arcana_params.Where(
                        pr => pr.battle_id < 4).ToList().Exists(pr => pr.use_skill == true);
                    if (is_use_special_skill)
                    {
                        Debug.Log("Use arcana special skill");
                        print_flags_.is_use_special_skill_ = true;
                    }
                    break;
                case PrintID.ArcanaSelect:
                    print_flags_.is_arcana_select_ = true;
                    break;
                case PrintID.Guard:
                    var sk1 = SkillManager.GetSkillData(AppGameData.temporary.arcana_battle_container.use_player_skill);
                    var is_use_guard = sk1.type == 35;
                    if (is_use_guard)
                    {
                        Debug.Log("Use player skill guard");
                        print_flags_.is_use_guard_ = true;
                    }
                    break;
                case PrintID.Recovery:
                    var sk2 = SkillManager.GetSkillData(AppGameData.temporary.arcana_battle_container.use_player_skill);
                    var is_use_recovery = sk2.type == 33;
                    if (is_use_recovery)
                    {
                        Debug.Log("Use player skill recovery");
                        print_flags_.is_use_recovery_ = true;
                    }
                    break;
                default:
                    Debug.LogError("none print type");
                    break;
            }
        }

        /// <summary>
        /// Loads print data first if it is missing, then reports each met condition one request at
        /// a time, waiting for each before the next. Round and auto battle conditions count only on
        /// a win; the others count on any outcome. Rounds up to 3 clear 19, 20 and 21; rounds 4 and
        /// 5 clear 19 and 20; rounds 6 to 10 clear 19.
        /// </summary>
        public IEnumerator PrintClear(MonoBehaviour mono)
        {
            if (GameSystem.daily_print.api_print_data.print == null)
            {
                yield return mono.StartCoroutine(GameSystem.daily_print.PrintSetData());
                // is_battle is set only when the data had to be loaded here.
                GameSystem.daily_print.is_battle = true;
            }

            var battle = AppGameData.temporary.arcana_battle_container.battle_environment;
            if (battle.is_win)
            {
                if (battle.battle_round_counter_ <= (int)LimitTurn.PrintID_19)
				{
                    Debug.Log("Battle PrintClear ID:" + 19);
                    yield return mono.StartCoroutine(GameSystem.daily_print.PrintClearApi(19));
                }

                if (battle.battle_round_counter_ <= (int)LimitTurn.PrintID_20)
                {
                    Debug.Log("Battle PrintClear ID:" + 20);
                    yield return mono.StartCoroutine(GameSystem.daily_print.PrintClearApi(20));
                }

                if (battle.battle_round_counter_ <= (int)LimitTurn.PrintID_21)
                {
                    Debug.Log("Battle PrintClear ID:" + 21);
                    yield return mono.StartCoroutine(GameSystem.daily_print.PrintClearApi(21));
                }

                if (print_flags_.is_auto_battle_)
                {
                    Debug.Log("Battle PrintClear ID:" + 23);
                    yield return mono.StartCoroutine(GameSystem.daily_print.PrintClearApi(23));
                }
            }

            if (print_flags_.is_propecy_)
			{
                Debug.Log("Battle PrintClear ID:" + 22);
                yield return mono.StartCoroutine(GameSystem.daily_print.PrintClearApi(22));
            }

            if (print_flags_.is_use_special_skill_)
			{
                Debug.Log("Battle PrintClear ID:" + 25);
                yield return mono.StartCoroutine(GameSystem.daily_print.PrintClearApi(25));
            }

            if (print_flags_.is_arcana_select_)
			{
                Debug.Log("Battle PrintClear ID:" + 27);
                yield return mono.StartCoroutine(GameSystem.daily_print.PrintClearApi(27));
            }

            if (print_flags_.is_use_guard_)
			{
                Debug.Log("Battle PrintClear ID:" + 28);
                yield return mono.StartCoroutine(GameSystem.daily_print.PrintClearApi(28));
            }

            if (print_flags_.is_use_recovery_)
			{
                Debug.Log("Battle PrintClear ID:" + 29);
                yield return mono.StartCoroutine(GameSystem.daily_print.PrintClearApi(29));
            }

            yield return 0;
        }

        // アルカナスキルの使用を確定させるか否か
        private void ArcanaSkillCommand(int flag)
        {
            if (flag == 1)
            {
                GameSystem.fade_controller.FadeIn(0, 0, 0.3f);
                push_arcana_skill_decision(use_skill_arcana_id_);
            }
            else
            {
                GameSystem.fade_controller.FadeIn(0, 0, 0.3f);
                push_arcana_skill_cansel();
                battle_.player_party.card_list[use_skill_arcana_id_].SetActiveUseSkill(false);
            }

            arcana_skill_confirmation_.gameObject.SetActive(false);
            command_base_.SetActive(true);
        }

        // 予知ボタンイベント
        private void ProphecyButton(int flag)
        {
            if (push_prophecy == null)
            {
                return;
            }

            if (AppGameData.temporary.arcana_battle_container.is_victory)
            {
                return;
            }

            // 移動中は無視
            if (is_move)
			{
                return;
			}

            // ポイント足りないか、投げたあとか
            if (current_prophecy_point_ <= 0 && used_prophecy_ == false)
            {
                return;
            }

            // 状態をきりかえる
            if (!used_prophecy_)
            {
                used_prophecy_ = true;
                use_prophecy = 1;
                current_prophecy_point_--;
                PrintClearFlag(PrintID.Propecy);
                if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2)
				{
                    AppGameData.temporary.arcana_battle_container.useProphecy = 1;
				}
                // Saving after the decrement stores the point as already spent.
                ArcanaBattleResume.BattleSave(BattleResumeState.Battle);
            }

            UpdataProphecyButton();
            push_prophecy();
        }

        // 次のターンを見る
        public void SeeButton(int flag)
        {
            if (push_watch == null)
            {
                return;
            }

            if (AppGameData.temporary.arcana_battle_container.is_victory)
            {
                return;
            }

            // 移動中は無視
            if (is_move)
            {
                return;
            }

            // プレイヤーのMPを戦闘シュミレーターに設定
            battle_.simulater.repair_player_mp = current_mp;

            PrintClearFlag(PrintID.SpecialSkill);
            PrintClearFlag(PrintID.Guard);
            PrintClearFlag(PrintID.Recovery);

            SetMPGauge();

            BattleStart();

            push_watch();
            AppGameData.temporary.arcana_battle_container.battle_environment.current_round++;
        }

        // 戦闘コマンドリストを開く
        private void OpenCommandList(int flag)
        {
            if (push_skill_open == null)
            {
                return;
            }

            if (AppGameData.temporary.arcana_battle_container.is_victory)
            {
                return;
            }

            // 移動中は無視
            if (is_move)
            {
                return;
            }

            GameSystem.button_controller.NextLayer();
            GameSystem.fade_controller.FadeOut(2, fade_vol_, 0.3f);
            command_base_.SetActive(false);

            battle_.player_party.CardPositionDress(1);
            player_command_panel_.sortingOrder = 5;

            // Panels are pooled once and reused on later openings. index counts the skills placed
            // so far: with 6 skills and 2 pages, page 0 gets 4 panels and page 1 gets 2. A page
            // missing from skill_list_obj gets no panels.
            if (skill_panel_list_.Count == 0)
            {
                int index = 0;
                for (int i = 0; i < max_page_; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        index++;
                        if (skill_data_list_.Count < index)
                            break;
                        if (skill_list_obj.Count - 1 < i)
                            break;
                        Transform tra = battle_.PoolObjectCreate(create_prefabs_.command);
                        tra.parent = skill_list_obj[i].skill_list_left.transform;
                        tra.localScale = Vector3.one;
                        skill_panel_list_.Add(tra.GetComponent<SkillPanel>());
                    }
                }
            }

            // Expects skill_list_obj to hold at least max_page_ pages.
            for (int i = 0; i < max_page_; i++)
            {
                skill_list_obj[i].skill_list_left.enabled = true;
            }

            command_list_.SetActive(true);
            SetPlayerSkill();

            push_skill_open();
        }

        // プレイヤースキルデータを設定
        private void SetPlayerSkill()
        {
            for (int i = 0; i < 4 * max_page_; i++)
            {
                if (skill_data_list_.Count <= i)
                {
                    break;
                }

                int index = i;
                skill_panel_list_[i].SetData(skill_data_list_[index], move_mp_, this);
                skill_panel_list_[i].SetDelegate(new ButtonTemplate.DelegateFlag(CommandSelect));
                skill_panel_list_[i].return_flag = index;
            }
        }

        // MPゲージのデータ設定
        private void SetMPGauge()
        {
            parameter_.mp_.text = (string.Empty + current_mp_ + "/" + AppGameData.temporary.arcana_battle_container.battle_environment.max_mp);
            parameter_.mp_slider_.value = (float)current_mp_ / AppGameData.temporary.arcana_battle_container.battle_environment.max_mp;
        }

        // 戦闘を実行
        private void BattleStart()
        {
            battle_.player_party.SetArcanaSortOder(0);
            Hide(HideStates.MoveHalfHide);

            // 予知ボタンを制御
            if (used_prophecy_)
            {
                used_prophecy_ = false;
            }
            UpdataProphecyButton();

            // シミュレーターに使用したスキルを書き込む
            if (AppGameData.temporary.arcana_battle_container.resume_state >= 2)
            {
                if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != 2)
                {
                    var controller = (ArcanaBattleController)GameSystem.scene_controller;
                    if (controller.simulater.full_stacks != null)
                    {
                        var stack = controller.simulater.full_stacks[0];
                        foreach (BattleTurnActionStack ba_st in stack.action_stack)
                        {
                            if (ba_st.id == 5)
                            {
                                foreach (var sk_st in ba_st.skills)
                                {
                                    foreach (var act in sk_st.actions)
                                    {
                                        int id = act.skill_id;
                                        if (10001 <= id)
                                            AppGameData.temporary.arcana_battle_container.use_player_skill = id;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            int skill_id = AppGameData.temporary.arcana_battle_container.use_player_skill;
            // 棄権しなかった場合
            if (0 < skill_id)
            {
                var sk = SkillManager.GetSkillData(skill_id);
                if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != 2)
				{
                    current_mp_ -= sk.mp;

                    // 絶望の一撃ならば回復量を設定
                    if (sk.type == 47)
                    {
                        AppGameData.temporary.arcana_battle_container.player_mp_recovery = sk.value;
                    }
                }
            }
            // 棄権したらMP回復
            else if(skill_id == 0)
            {
                // AIとの対戦時はMPは変更しない
                if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != 2)
				{
                    // Int Random.Range excludes the upper bound, so the +1 makes max_value
                    // reachable. The amount is then cut to fit: with current 80, max 100 and a
                    // roll of 30, 80 + 30 - 100 = 10 is over the max, so mp becomes 20.
                    int mp = UnityEngine.Random.Range(SkillManager.GetSkillData(1).min_value, SkillManager.GetSkillData(1).max_value + 1);
                    if (current_mp_ + mp - AppGameData.temporary.arcana_battle_container.battle_environment.max_mp > 0)
                    {
                        mp = AppGameData.temporary.arcana_battle_container.battle_environment.max_mp - current_mp_;
                    }
                    // Only the recovery amount is stored; current_mp_ is not raised here.
                    AppGameData.temporary.arcana_battle_container.player_mp_recovery = mp;
                    battle_.simulater.SetPlayerNoneAction();
                }
            }
            ChangeButtonDisplay(false);
        }

        /// <summary>
        /// Returns false when MP is already at max_mp, recording skillID in
        /// playerItemRollBackSkillID; returns true otherwise.
        /// </summary>
        public bool CheckMp(int skillID)
		{
            if (current_mp_ >= AppGameData.temporary.arcana_battle_container.battle_environment.max_mp)
			{
                AppGameData.temporary.arcana_battle_container.playerItemRollBackSkillID = skillID;
                return false;
			}
            return true;
		}

        // mpを補充
        public void AddMp(int add_mp)
        {
            current_mp_ += add_mp;
            current_mp_ = Mathf.Clamp(current_mp_, 0, AppGameData.temporary.arcana_battle_container.battle_environment.max_mp);
            move_mp_ = current_mp_;
            SetMPGauge();
        }

        // 予知チャンス到来演出
        private void ProphecyUpStart()
        {
            Transform go = battle_.PoolObjectCreate(create_prefabs_.chage_prophecy_cutin);
            go.parent = transform;
            go.localScale = Vector3.one;
            battle_.EffectRescaling(go);
            if (!AppGameData.temporary.arcana_battle_container.battle_environment.reverse)
            {
                go.localPosition = Vector3.up * 150f;
            }
            else
            {
                go.localPosition = Vector3.zero;
            }
            UpdataProphecyButton();
        }

        // 予知ポイント上昇透明度補完用
        private void ProphecyUp(float value)
        {
            chaged_prophecy_effect_.alpha = value;
        }

        // 予知ポイント上昇演出が終わった後
        private void ProphecyUpEnd()
        {
            chaged_prophecy_effect2_.SetActive(false);
            iTween.Stop(chaged_prophecy_effect_.gameObject);
            chaged_prophecy_effect_.gameObject.SetActive(false);
            chaged_prophecy_effect_.transform.localScale = Vector3.zero;
            is_prophecy_up_ = false;

            if (push_prophecy_up_end != null)
            {
                push_prophecy_up_end();
            }
        }

        // スキルが回復系だったら回復し、ゲージ上昇
        private void MpBarUpdate()
        {
            if (skill_data_list_.Count <= 0)
            {
                return;
            }

            mp_delay_ += Time.deltaTime;
            int sk_mp = skill_data_list_[use_skill_id_].mp;
            float sec = 1;
            if (sk_mp > 0)
            {
                sec = 1f / sk_mp;
            }

            // 回復
            if (move_mp_ < current_mp_ && mp_delay_ > sec)
            {
                move_mp_++;
                SetMPGauge();
                mp_delay_ -= sec;
            }
            // 減少
            else if (move_mp_ > current_mp_ && mp_delay_ > sec)
            {
                move_mp_--;
                SetMPGauge();
                mp_delay_ -= sec;
            }
        }

        /// <summary>
        /// Raises current MP to max without touching move_mp_ or the gauge; the next MpBarUpdate
        /// step redraws the gauge.
        /// </summary>
        public void PlayerMPMAX()
		{
            current_mp_ = AppGameData.temporary.arcana_battle_container.battle_environment.max_mp;
		}

        /// <summary>
        /// Makes the next GetProphecyAuthority call a guaranteed grant.
        /// </summary>
        public void AddContinueProphecyPoint()
		{
            continue_prophecy_ = true;
		}

        /// <summary>
        /// Steps one page back, wrapping from page 0 to the last page; with 3 pages, 0 goes to 2.
        /// </summary>
        private void SkillPageLeftButton(int flag)
        {
            view_skill_page_--;
            if (view_skill_page_ < 0)
            {
                view_skill_page_ = max_page_ - 1;
            }

            skill_page_num_.SetPageNum(view_skill_page_);

            skill_page_center_.CenterOn(skill_list_obj[view_skill_page_].base_trans_);
        }

        /// <summary>
        /// Steps one page forward, wrapping from the last page to 0.
        /// </summary>
        private void SkillPageRightButton(int flag)
        {
            view_skill_page_++;
            if (view_skill_page_ >= max_page_)
            {
                view_skill_page_ = 0;
            }

            skill_page_num_.SetPageNum(view_skill_page_);

            skill_page_center_.CenterOn(skill_list_obj[view_skill_page_].base_trans_);
        }

        /// <summary>
        /// Called by UICenterOnChild when a page settles in the centre. The page object's name must
        /// be "page" followed by its index, or int.Parse throws.
        /// </summary>
        private void SkillPageOnCenter(GameObject go)
        {
            int center_page = int.Parse(go.name.Replace("page", string.Empty));
            view_skill_page_ = center_page;
            skill_page_num_.SetPageNum(view_skill_page_);
        }

        private void Update()
        {
            // MPゲージアップデート
            MpBarUpdate();
        }

        /// <summary>
        /// Clears the handlers, drops the scene references and empties the lists after the base
        /// teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            AllDelegateClear();

            create_prefabs_ = null;
            foot_obj_ = null;
            prophecy_button_ = null;
            see_button_ = null;
            command_button_ = null;
            see_button_effect_ = null;
            parameter_ = null;
            command_list_ = null;
            skill_out_button_ = null;
            skill_out_area_ = null;
            command_panel_ef_ = null;
            scroll_view_ = null;
            chaged_prophecy_effect_ = null;
            arcana_skill_confirmation_ = null;
            command_base_ = null;
            player_command_panel_ = null;
            mp_bar_ = null;
            skill_page_num_ = null;
            skill_page_center_ = null;
            user_param_ = null;

            skill_panel_list_.Clear();
            skill_data_list_.Clear();
            skill_list_obj.Clear();
            skill_list_.Clear();
            skill_confirmation_ = null;
        }

        /// <summary>
        /// Clears the moving flag from outside, as MoveComp does, so the buttons accept presses
        /// again.
        /// </summary>
        public void clear_isMove()
        {
            is_move = false;
        }
    }
}
