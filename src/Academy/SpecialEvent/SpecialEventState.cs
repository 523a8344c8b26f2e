/*
 * Runs the special event screen as a state machine whose nested states each cover one step:
 * loading, setup, the idle main state, the printed-sheet recovery and bonus flows, the event
 * battle entry, and the voting and vote-reward flows. onUpdate forwards every frame to the current
 * state's OnProc, where API states poll flags set in their failure handlers and move on once the
 * popup closes. Many states run a coroutine through the state machine and call SetState when it
 * ends. States pass data through the owner's fields: talk_data_ tells ProcessTalkState what to
 * show next, csLogType picks what CSLogAPIState reports, and the vote fields carry server results
 * between vote states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CRI;
using Academy;
using Academy.UI;
using Academy.Shop;
using Academy.ArcanaBattle;

namespace Academy.SpecialEvent
{
    /// <summary>
    /// Owner and state machine in one object: SetOwner(this) makes each nested StateModule reach
    /// the scene controller and shared fields through state_machine.owner. States declared public
    /// can be named by code outside this class; the private ones are reached only from other states
    /// here.
    /// </summary>
    public class SpecialEventState : FSM.StateMachine<SpecialEventState>
    {
        #region Constructor

        /// <summary>
        /// Returns the runtime type's full name, for example
        /// "Academy.SpecialEvent.SpecialEventState", so a subclass would return its own name
        /// instead.
        /// </summary>
        public string PoolName { get { return this.GetType().ToString(); } }

        #endregion

        #region Definition

        /// <summary>
        /// Scene controller that every state goes through for popups, teachers, the balloon,
        /// buttons, save data and settings; it must be assigned in the inspector before onStart
        /// runs.
        /// </summary>
        [SerializeField]
        private SpecialEventController scene_controller_;
        /// <summary>
        /// Set again on each PlayButtonEffect call from the "body" child of the button effect
        /// object.
        /// </summary>
        private Animator button_anim_;
        /// <summary>
        /// Becomes true on the first pass through SetupState.OneOffSetup, so later passes from
        /// ResetState skip the event-specific setup such as the vote setup API.
        /// </summary>
        bool one_off_setup_;
        /// <summary>
        /// Makes AfterSetupState slide the header back button in only on the first pass; later
        /// resets leave it where it is.
        /// </summary>
        bool slide_in_backbutton_;

        /// <summary>
        /// Log type read by CSLogAPIState when it builds its request; each state sets it just
        /// before moving to CSLogAPIState.
        /// </summary>
        int csLogType;


        /// <summary>
        /// Bonus data from the last special bonus or total vote reward request; cleared before each
        /// such request and when the vote flow ends, so result states must check for null.
        /// </summary>
        API.EventSpecialBonus event_special_bonus_data_;
        /// <summary>投票総数</summary>
        public int vote_total_num_;
        /// <summary>イベント期間中いるか("true"ならボタン配置する、"false"は配置しない)</summary>
        bool is_event_open_;
        /// <summary>投票機能内の一時保存用のアーカナリスト</summary>
        List<Academy.Arcana.ArcanaData> vote_list_;
        /// <summary>投票結果情報</summary>
        API.EventVoteResultData vote_result_data_;
        /// <summary>投票総数に伴う報酬情報(総投票報酬獲得が行われたときに、リストからその都度削除していき空になったら交換終了)</summary>
        public List<API.EventVoteRewards> rewards_vote_total_list_;
        /// <summary>総投票報酬交換の現在の情報(交換した時に中身が空になる)</summary>
        public API.EventVoteRewards current_total_reward_data_;
        /// <summary>総投票報酬交換で選んだ報酬</summary>
        int decided_total_reward_id_;

        /// <summary>
        /// Shared talk setup that a state fills in just before it enters ProcessTalkState; the
        /// yes/no or select answer is written back into select_result_ here for the next state to
        /// read.
        /// </summary>
        TalkSetting talk_data_ = new TalkSetting();

        #endregion

        #region FSM Control

        /// <summary>
        /// Must run before any state runs, because every state reaches the owner through
        /// state_machine.owner.
        /// </summary>
        protected override void onAwake()
        {
            SetOwner(this);
        }

        /// <summary>
        /// Sets auto_close_balloon_ before InitState starts, since ProcessTalkState reads it and
        /// restores it to true only after a talk ends.
        /// </summary>
        protected override void onStart()
        {
            talk_data_.auto_close_balloon_ = true;
            SetState<InitState>();
        }

        /// <summary>
        /// Drives the current state's per-frame OnProc; the API states depend on this to notice
        /// that a popup has closed and to retry or change state.
        /// </summary>
        protected override void onUpdate()
        {
            mainState.OnProc();
        }

        protected override void onRelease()
        {
            
        }

        #endregion

        #region Coroutine

        /// <summary>
        /// Shows the shared button shine effect, plays its sound and waits until the effect
        /// animation's length has passed, then hides the object again; callers yield on it so the
        /// next step starts only after the effect ends.
        /// </summary>
        IEnumerator PlayButtonEffect()
        {
            GameObject button_effect = scene_controller_.button_effect;
            button_anim_ = button_effect.transform.FindChild("body").GetComponent<Animator>();
            button_effect.SetActive(true);
            // Waits one frame after activation, so the clip length is read only after the object
            // has been active for a frame.
            yield return 0;

            AtomAudioPlayer.Play("EVENT_BUTTON_SHINE", false, false);
            // Counts the clip length down with frame time; a 1.5 second clip takes about 90 frames
            // at 60 frames per second before the object is hidden.
            float effect_time = button_anim_.GetCurrentAnimatorStateInfo(0).length;
            while (effect_time > 0f)
                {
                    effect_time -= Time.deltaTime;
                    yield return 0;
                }

            button_effect.SetActive(false);
        }

        #endregion

        #region Function
        /// <summary>
        /// Thin wrapper over the scene controller's text lookup. Several callers compare the result
        /// with the tag itself and skip formatting when the two match.
        /// </summary>
        string GetEventTextBack(string tag)
        {
            return scene_controller_.GetEventTextBack(tag);
        }

        /// <summary>
        /// Maps the event error codes to text tags and shows them as an event popup; other codes,
        /// and a mapped tag whose text comes back empty, go to the generic API error popup. For
        /// example, 70000 with is_battle true shows EVENT_OUTSIDE_ARCANA_TIME and without it
        /// EVENT_OUTSIDE_PERIOD_OF_TIME, while 70002 has no case here and shows the generic popup.
        /// </summary>
        void ShowPopup(int error_code, bool is_battle = false)
        {
            string message = string.Empty;
            switch (error_code)
            {
                case 70000:
                    {
                        if(is_battle)
                            message = GetEventTextBack("EVENT_OUTSIDE_ARCANA_TIME");
                        else
                            message = GetEventTextBack("EVENT_OUTSIDE_PERIOD_OF_TIME");
                        break;
                    }
                case 70001:
                    {
                        message = GetEventTextBack("EVENT_DATA_EXCEPTION");
                        break;
                    }
                case 70003:
                    {
                        message = GetEventTextBack("EVENT_ALREADY_AGAIN_SPECIAL_PRINT");
                        break;
                    }
                case 70004:
                    {
                        message = GetEventTextBack("EVENT_NOT_YET_GET_SP_PRINT");
                        break;
                    }
                case 70005:
                    {
                        message = GetEventTextBack("EVENT_SHORTAGE_TICKET");
                        break;
                    }
                case 70006:
                    {
                        message = GetEventTextBack("EVENT_ALREADY_SP_REWARD_INFO");
                        break;
                    }
                case 70007:
                    {
                        message = GetEventTextBack("EVENT_SHORTAGE_AMETHYST");
                        break;
                    }
                case 20120:
                    {
                        message = GetEventTextBack("EVENT_VOTE_ERROR");
                        break;
                    }
            }

            // Message starts empty, so any code without a case (or with empty text) reaches
            // SetApiErrorPopup.
            if (message.Length > 0)
            {
                scene_controller_.SetPopup(message);
            }
            else
            {
                scene_controller_.SetApiErrorPopup(error_code);
            }
        }
        #endregion

        #region StateModule

        #region [AgainSpecialPrintModule] ...再生成モジュール

        /// <summary>
        /// Entry for recovering today's special printed sheet: it checks local save data and the
        /// daily print state before it allows the recovery API call.
        /// </summary>
        public class ProcessAgainSpecialPrintState : StateModule
        {
            public override void OnEnter()
            {
                GameSystem.button_controller.OutButtonFlagAll();
                state_machine.StartCoroutine(DirectionSync());
            }

            public override void OnProc()
            {
                
            }

            public override void OnExit()
            {
                
            }

            /// <summary>
            /// Picks one of three outcomes: already have or already recovered the sheet shows the
            /// 70003 popup and returns to MainState; not all daily prints achieved shows a reminder
            /// and returns to MainState; otherwise the recovery API runs.
            /// </summary>
            IEnumerator DirectionSync()
            {
                int event_number = state_machine.owner.scene_controller_.event_number;
                SpecialEventExternalData savedata = state_machine.owner.scene_controller_.savedata;
                bool have_sp_print = savedata.HasTodaySpecialPrint(event_number);
                bool recobaried_sp_print = savedata.IsGotTodaySpecialPrint(event_number);
                // True only when every print entry has achieved == 1; an empty print list also
                // counts as all achieved for TrueForAll.
                bool all_clear_print = GameSystem.daily_print.api_print_data.print.TrueForAll(p => p.achieved == 1);
                if(have_sp_print || recobaried_sp_print)
                {
                    //70003 : すでに再獲得済みなら
                    state_machine.owner.ShowPopup(70003);
                    // Waits for the player to close the popup before changing state, so the popup
                    // is not left over when MainState resets the button flags.
                    while(state_machine.owner.scene_controller_.active_event_popup)
                        yield return 0;

                    state_machine.owner.SetState<MainState>();
                }
                else if(!all_clear_print)
                {
                    //お知らせ
                    string text = state_machine.owner.GetEventTextBack("EVENT_SP_PRINT_REMIND_INFO");
                    state_machine.owner.scene_controller_.SetPopup(text);
                    while(state_machine.owner.scene_controller_.active_event_popup)
                        yield return 0;

                    state_machine.owner.SetState<MainState>();
                }
                else
                {
                    // Only reached when neither save flag is set and every print is achieved.
                    state_machine.owner.SetState<AgainSpecialPrintAPIState>();
                }

                yield return 0;
            }
        }


        /// <summary>
        /// Calls the print recovery API with eventFlag 1 and handles the result; OnProc reacts to
        /// the flags set in RequestFailure once the event popup has closed.
        /// </summary>
        class AgainSpecialPrintAPIState : StateModule
        {
            /// <summary>
            /// Flags set by RequestFailure; OnProc checks them in this order, so scene reload wins
            /// over return to main, which wins over retry.
            /// </summary>
            bool enabled_code70000_popup_;
            bool enabled_failure_popup_;
            bool enabled_non_clear_popup_;

            public override void OnEnter()
            {
                GameSystem.button_controller.OutButtonFlagAll();
                AgainSpecialPrintAPI();
            }

            /// <summary>
            /// Each branch also needs the popup to be gone, so the state changes only after the
            /// player closes the message that RequestFailure showed.
            /// </summary>
            public override void OnProc()
            {
                if (enabled_code70000_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<Code70000State>();
                }
                else if (enabled_non_clear_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<MainState>();
                }
                else if (enabled_failure_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    AgainSpecialPrintAPI();
                }
            }

            public override void OnExit()
            {

            }

            /// <summary>
            /// Clears the failure flag before each request so a retry is not started again on the
            /// next frame while this one is still pending.
            /// </summary>
            void AgainSpecialPrintAPI()
            {
                enabled_failure_popup_ = false;
                GameSystem.scene_manager.ActiveLoadingIcon(true);
                // Clears older bonus data so it cannot be shown as if it came from this request.
                state_machine.owner.event_special_bonus_data_ = null;
                API.PrintRecoveryAPI api = new API.PrintRecoveryAPI(state_machine);
                API.PrintRecoveryAPI.PostParam param = new API.PrintRecoveryAPI.PostParam();
                param.eventFlag = 1;
                api.SetPostParam(param);
                state_machine.StartCoroutine(Request<API.PrintRecoveryAPI.PostParam, API.PrintRecovery>(api));
            }

            /// <summary>
            /// On success the recovery is recorded in local save data, and then a talk with
            /// EVENT_AGAIN_PRINT runs before ResultAgainSpecialPrintState.
            /// </summary>
            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess(in_response);
                //再取得したイベントを保存する
                int event_number = state_machine.owner.scene_controller_.event_number;
                SpecialEventExternalData savedata = state_machine.owner.scene_controller_.savedata;
                savedata.SetFlagSpecialPrint(event_number);
                // Saves at once so the recovered flag lasts even if the scene ends; the local
                // remaining recovery count is then lowered with Mathf.Max as the floor, so 3
                // becomes 2 and 0 stays 0.
                savedata.Save();

                //ローカルの残再生数を再取得してるように見せたい
                GameSystem.user.user_info.eventSpRecovaryRest = Mathf.Max(GameSystem.user.user_info.eventSpRecovaryRest - 1, 0);

                GameSystem.scene_manager.ActiveLoadingIcon(false);
                SpecialEventState owner = state_machine.owner;
                owner.scene_controller_.teachers.SetMainPanelPriority(true);
                owner.talk_data_.talkable_state_ = true;
                owner.talk_data_.auto_close_ = false;
                owner.talk_data_.selectable_ = false;
                owner.talk_data_.talk_text_bank_base_ = "EVENT_AGAIN_PRINT";
                // Talk is set to stay open (auto_close_ false) and to show no choices;
                // ProcessTalkState resets the animation and parameter fields when it finishes.
                owner.SetState<ProcessTalkState<ResultAgainSpecialPrintState>>();
            }

            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure(in_response);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                // Code 0 shows nothing and sets no flag, so the state stays idle.
                if (in_response.code != 0)
                {
                    string message = string.Empty;
                    switch (in_response.code)
                    {
                        case 70000:     //イベント時間外
                        case 70001:     //イベントデータ不整合
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_code70000_popup_ = true;
                            break;
                        case 70002:     //お知らせ
                            message = state_machine.owner.GetEventTextBack("EVENT_SP_PRINT_REMIND_INFO");
                            state_machine.owner.scene_controller_.SetPopup(message);
                            enabled_non_clear_popup_ = true;
                            break;
                        case 70003:     //エラー
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_non_clear_popup_ = true;
                            break;
                        // These codes only show a popup and set no flag, so OnProc never moves on
                        // from this state by itself.
                        case 20041:
                        case 20111:
                        case 20112:
                            state_machine.owner.ShowPopup(in_response.code);
                            break;
                        // Any other code retries the request once the popup has closed, with no
                        // limit on retries.
                        default:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_failure_popup_ = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Plays the recovery result: the daily print scene, the button shine, and the print
        /// reopening, then logs type 55 and resets the scene.
        /// </summary>
        class ResultAgainSpecialPrintState : StateModule
        {
            /// <summary>
            /// 完了ボタンが押され、UI内に検査結果が表示されているシーン(cs.LogAPIが送信される)
            /// </summary>
            public override void OnEnter()
            {
                state_machine.StartCoroutine(DirectionSync());
            }

            public override void OnProc()
            {
                
            }

            public override void OnExit()
            {
                
            }

            IEnumerator DirectionSync()
            {
                // Waits for the daily print scene to report is_end before it touches the main
                // button panel.
                GameSystem.daily_print.InScene(null);
                while (!GameSystem.daily_print.is_end)
                    yield return true;

                // Raises the button panel depth to 201 only while the effect plays and then
                // restores it, so the effect is drawn on top and the panel keeps its normal depth
                // afterwards.
                int last_depth = state_machine.owner.scene_controller_.main_button_panel.depth;
                state_machine.owner.scene_controller_.main_button_panel.depth = 201;
                yield return state_machine.StartCoroutine(state_machine.owner.PlayButtonEffect());
                state_machine.owner.scene_controller_.main_button_panel.depth = last_depth;

                yield return state_machine.StartCoroutine(GameSystem.daily_print.OpenPrint(true, false));
                while (!GameSystem.daily_print.is_end)
                    yield return true;

                // csLogType must be set before CSLogAPIState is entered, because its request reads
                // it in OnEnter.
                state_machine.owner.csLogType = 55;
                state_machine.SetState<CSLogAPIState<ResetState>>();
            }
        }

        #endregion

        #region [SpecialBonusModule] ...特別ボーナスモジュール

        /// <summary>
        /// Entry for claiming the special event bonus: it requires today's special sheet both held
        /// and recovered, and all prints achieved, before it calls the bonus API.
        /// </summary>
        public class ProcessSpecialEventBonusState : StateModule
        {
            /// <summary>
            /// 再生成がされていれば特別ボーナスを貰います
            /// </summary>
            public override void OnEnter()
            {
                GameSystem.button_controller.OutButtonFlagAll();
                state_machine.StartCoroutine(DirectionSync());
            }

            public override void OnProc()
            {

            }

            public override void OnExit()
            {

            }


            /// <summary>
            /// Unlike the recovery check, missing either save flag shows the 70004 popup and resets
            /// the scene, not returning to MainState; an incomplete print set shows
            /// EVENT_REMIND_INFO and returns to MainState.
            /// </summary>
            IEnumerator DirectionSync()
            {
                int event_number = state_machine.owner.scene_controller_.event_number;
                SpecialEventExternalData savedata = state_machine.owner.scene_controller_.savedata;
                bool not_have_sp_print = !savedata.HasTodaySpecialPrint(event_number);
                bool not_recobaried_sp_print = !savedata.IsGotTodaySpecialPrint(event_number);
                bool all_clear_print = GameSystem.daily_print.api_print_data.print.TrueForAll(p => p.achieved == 1);

                if(not_have_sp_print || not_recobaried_sp_print)
                {
                    //70004 : 再生成出来なかったら
                    state_machine.owner.ShowPopup(70004);
                    while(state_machine.owner.scene_controller_.active_event_popup)
                        yield return 0;

                    state_machine.owner.SetState<ResetState>();
                }
                else if(!all_clear_print)
                {
                    //通常お知らせ
                    string text = state_machine.owner.GetEventTextBack("EVENT_REMIND_INFO");
                    state_machine.owner.scene_controller_.SetPopup(text);
                    while(state_machine.owner.scene_controller_.active_event_popup)
                        yield return 0;

                    state_machine.owner.SetState<MainState>();
                }
                else
                {
                    // Reached only when both save flags are set and every print entry is achieved.
                    state_machine.owner.SetState<EventSpecialBonusAPIState>();
                }

                yield return 0;
            }
        }

        /// <summary>
        /// Calls the special bonus API; success saves the reward flag and talks before showing the
        /// reward, and failure flags are polled in OnProc after the popup closes.
        /// </summary>
        class EventSpecialBonusAPIState : StateModule
        {
            bool enabled_code70000_popup_;
            bool enabled_failure_popup_;
            bool enabled_non_clear_popup_;
            /// <summary>
            /// Extra flag for codes that end in ResetState instead of MainState.
            /// </summary>
            bool enabled_popup_goto_reset_;

            public override void OnEnter()
            {
                GameSystem.button_controller.OutButtonFlagAll();
                GetEventSpecialBonusAPI();
            }

            public override void OnProc()
            {
                if (enabled_code70000_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<Code70000State>();
                }
                else if (enabled_non_clear_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<MainState>();
                }
                else if(enabled_popup_goto_reset_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<ResetState>();
                }
                else if (enabled_failure_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    GetEventSpecialBonusAPI();
                }
            }

            public override void OnExit()
            {

            }

            /// <summary>
            /// Same retry pattern as the recovery call: the failure flag is cleared first and older
            /// bonus data is discarded before the new request starts.
            /// </summary>
            void GetEventSpecialBonusAPI()
            {
                enabled_failure_popup_ = false;
                GameSystem.scene_manager.ActiveLoadingIcon(true);
                state_machine.owner.event_special_bonus_data_ = null;
                API.GetEventSpecialBonusAPI api = new API.GetEventSpecialBonusAPI(state_machine);
                state_machine.StartCoroutine(Request<BaseAPIRequest, API.EventSpecialBonus>(api));
            }

            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess(in_response);

                //特別ボーナス受取済みイベントを保存する
                int event_number = state_machine.owner.scene_controller_.event_number;
                SpecialEventExternalData savedata = state_machine.owner.scene_controller_.savedata;
                // Today's reward flag is stored locally right after success, before any talk, so
                // leaving the scene during the talk still keeps the record.
                savedata.SetFlagTodayEventReward(event_number);
                savedata.Save();
                
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                SpecialEventState owner = state_machine.owner;
                // Kept on the owner so ResultSpecialEventBonusState can put the reward names into
                // its popup text.
                owner.event_special_bonus_data_ = in_response as API.EventSpecialBonus;
                owner.scene_controller_.teachers.SetMainPanelPriority(true);
                owner.talk_data_.talkable_state_ = true;
                owner.talk_data_.auto_close_ = false;
                owner.talk_data_.selectable_ = false;
                owner.talk_data_.talk_text_bank_base_ = "EVENT_COMPLETE_PRINT";
                owner.SetState<ProcessTalkState<ResultSpecialEventBonusState>>();
            }

            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure(in_response);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                if (in_response.code != 0)
                {
                    string message = string.Empty;
                    switch (in_response.code)
                    {
                        case 70000:     //イベント時間外
                        case 70001:     //イベントデータ不整合
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_code70000_popup_ = true;
                            break;
                        case 70002:     //お知らせ
                            message = state_machine.owner.GetEventTextBack("EVENT_REMIND_INFO");
                            state_machine.owner.scene_controller_.SetPopup(message);
                            enabled_non_clear_popup_ = true;
                            break;
                        // 70006 maps to EVENT_ALREADY_SP_REWARD_INFO and returns to MainState
                        // after the popup.
                        case 70006:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_non_clear_popup_ = true;
                            break;
                        // 70004 maps to EVENT_NOT_YET_GET_SP_PRINT; 20118 has no text mapping and
                        // shows the generic API popup; both then reset the scene.
                        case 70004:
                        case 20118:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_popup_goto_reset_ = true;
                            break;
                        case 20041:
                        case 20111:
                        case 20112:
                            state_machine.owner.ShowPopup(in_response.code);
                            break;
                        default:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_failure_popup_ = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the special bonus result after the talk: button shine, reward popup with names,
        /// then logs type 75 and resets.
        /// </summary>
        class ResultSpecialEventBonusState : StateModule
        {
            /// <summary>
            /// 特別ボーナスを受取った時の結果
            /// </summary>
            public override void OnEnter()
            {
                state_machine.StartCoroutine(DirectionSync());
            }

            public override void OnProc()
            {
                
            }

            public override void OnExit()
            {
                
            }

            IEnumerator DirectionSync()
            {
                int last_depth = state_machine.owner.scene_controller_.main_button_panel.depth;
                state_machine.owner.scene_controller_.main_button_panel.depth = 201;
                yield return state_machine.StartCoroutine(state_machine.owner.PlayButtonEffect());
                state_machine.owner.scene_controller_.main_button_panel.depth = last_depth;

                string text = string.Empty;
                text = state_machine.owner.GetEventTextBack("EVENT_GET_SP_REWARD");
                // If the lookup returns the tag itself, the text is shown as it is without
                // formatting.
                if (text != "EVENT_GET_SP_REWARD")
                {
                    // Two empty slots for {0} and {1}; reward names fill them in list order, and a
                    // slot with no reward stays empty, so one reward named "A" gives the arguments
                    // "A" and "".
                    string[] reward_text = new string[]{ string.Empty, string.Empty };
                    API.EventSpecialBonus bonus_data = state_machine.owner.event_special_bonus_data_;
                    if (bonus_data != null)
                    {
                        List<API.SpecialBonusReward> presentList = state_machine.owner.event_special_bonus_data_.presentList;
                        for (int i = 0; i < presentList.Count; i++)
                        {
                            reward_text[i] = presentList[i].rewardName;
                        }
                    }

                    text = string.Format(text, reward_text[0], reward_text[1]);
                }


                AtomAudioPlayer.Play("EVENT_REWARD_POPUP", false, false);
                state_machine.owner.scene_controller_.SetPopup(text);
                while (state_machine.owner.scene_controller_.active_event_popup)
                    yield return 0;

                // Log type 75 is also used by both vote reward result states.
                state_machine.owner.csLogType = 75;
                state_machine.SetState<CSLogAPIState<ResetState>>();
            }
        }

        #endregion

        #region [InitModule] ...初期化モジュール

        /// <summary>
        /// First state after onStart: initializes the scene controller, loads daily print data if
        /// none is loaded yet, waits for the back button and the scene manager, and logs type 54
        /// before SetupState.
        /// </summary>
        public class InitState : StateModule
        {
            /// <summary>
            /// ここで全てのシーンに必要な情報を格納する
            /// </summary>
            public override void OnEnter() 
            {
                GameSystem.button_controller.OutButtonFlagAll();
                state_machine.owner.scene_controller_.Initialize();
                state_machine.StartCoroutine(DirectionSync());
            }

            public override void OnProc()
            {

            }

            public override void OnExit()
            {

            }

            IEnumerator DirectionSync()
            {
                //プリント情報を取得する
                bool need_initialize_print = (GameSystem.daily_print.api_print_data.print == null);
                // Print data is fetched only when the print list is null; an already loaded list,
                // even an empty one, is reused.
                if (need_initialize_print)
                {
                    //プリント情報の取得が終了するまでフェードを被せる
                    GameSystem.fade_controller.FadeOn(Academy.UI.FadeController.FadeType.FADE_BACK_ONLY_ALPHA,
                                                1f,
                                                UnityEngine.Color.clear);

                    // The first FadeOn covers the screen with a clear color while PrintSetData
                    // runs; the second FadeOn switches back to the black-only alpha fade type.
                    yield return state_machine.StartCoroutine(GameSystem.daily_print.PrintSetData());

                    //フェードを被せたのを元に戻す
                    GameSystem.fade_controller.FadeOn(Academy.UI.FadeController.FadeType.FADE_ALPHA_ONLY_BLACK,
                                                1f,
                                                UnityEngine.Color.clear);
                }

                //バックボタンのスライドがずれて出てくるのを防ぐ
                GameSystem.header.BackButtonAnimation(false);
                // Hides the back button and waits for its animation to stop before moving on, so
                // the later slide-in in AfterSetupState starts from a settled position.
                while (GameSystem.header.BackButtonAnimaIsMove())
                {
                    yield return null;
                }


                // Waits for the scene controller's manager to report completion, plus one more
                // frame, before logging.
                while (!state_machine.owner.scene_controller_.manager.is_complete)
                    yield return 0;

                yield return 0;
                state_machine.owner.csLogType = 54;
                state_machine.SetState<CSLogAPIState<SetupState>>();
            }
        }

        #endregion

        #region [SetupModule] ...初期化モジュール

        /// <summary>
        /// Runs the scene controller's Setup coroutine on every entry, both the first time and
        /// after each ResetState, then does the one-time event-specific setup.
        /// </summary>
        class SetupState : StateModule
        {
            /// <summary>
            /// 主にUI機構の初期化
            /// </summary>
            public override void OnEnter() 
            {
                state_machine.StartCoroutine(DirectionSync());
            }

            public override void OnProc()
            {

            }

            public override void OnExit()
            {

            }

            IEnumerator DirectionSync()
            {
                yield return state_machine.StartCoroutine(state_machine.owner.scene_controller_.Setup());
                // On the first pass with an "OnVote" button, OneOffSetup has already switched to
                // SetupVoteState and returns false, so AfterSetupState is not set here; in every
                // other case it continues to AfterSetupState.
                if (OneOffSetup())
                {
                    state_machine.SetState<AfterSetupState>();
                }

                yield return 0;
            }

            /// <summary>
            /// Returns true to mean "continue to AfterSetupState". Only the first call can branch
            /// by buttonInfo.function; later calls log and return true at once.
            /// </summary>
            bool OneOffSetup()
            {
                // The flag is set before the switch, so even a button function with no handler is
                // never checked again.
                if (state_machine.owner.one_off_setup_)
                {
                    Debug.Log("OneOffSetup already.");
                    return true;
                }
                state_machine.owner.one_off_setup_ = true;

                SpecialEventSettingData setting = state_machine.owner.scene_controller_.settings;
                if (null != setting.buttonInfo)
                {
                    switch (setting.buttonInfo.function)
                    {
                        // Vote events go through SetupVoteState, which reaches AfterSetupState
                        // itself once the vote setup API has finished.
                        case "OnVote":       //投票システム
                            state_machine.SetState<SetupVoteState>();
                            return false;
                        case "On****":       //他イベント
                            break;
                    }
                }

                // Also reached when buttonInfo is null or the function string matches no case.
                Debug.Log("OneOffSetup not correspondence.");
                return true;
            }
        }

        #endregion

        #region [AfterSetupModule] ...初期化後にやることモジュール

        /// <summary>
        /// Fades the scene in, plays the teacher entry, submits print clear and shows the print
        /// scene, then picks the next state: reset when the special sheet was just completed,
        /// leftover total vote rewards, or MainState.
        /// </summary>
        class AfterSetupState : StateModule
        {
            public override void OnEnter()
            {
                state_machine.StartCoroutine(DirectionSync());
            }

            public override void OnProc()
            {

            }

            public override void OnExit()
            {

            }

            /// <summary>
            /// Waits until the fade has finished and alpha is back to 0 before any animation
            /// starts.
            /// </summary>
            IEnumerator DirectionSync()
            {
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                GameSystem.fade_controller.FadeIn(true, 0.3f);
                while (GameSystem.fade_controller.IsFade() || GameSystem.fade_controller.FadeAlpha() > 0f)
                    yield return 0;

                SpecialEventState owner = state_machine.owner;

                owner.scene_controller_.teachers.StartAnimationMain(1);
                // Slides the back button in only once per state machine; later passes from
                // ResetState skip this and its wait.
                if(!owner.slide_in_backbutton_)
                {
                    owner.slide_in_backbutton_ = true;
                    GameSystem.header.BackButtonAnimation(true);
                    while (GameSystem.header.BackButtonAnimaIsMove())
                        yield return null;
                }

                while (owner.scene_controller_.teachers.is_busy_animation)
                    yield return 0;


                // Snapshot taken before PrintClearApi, requiring achieved and reward claimed on
                // each print; comparing it with the snapshot after the call finds a completion
                // that happened during this pass.
                bool last_achieved = GameSystem.daily_print.api_print_data.print.TrueForAll(p => p.achieved == 1 && p.getRewardFlag == 1);
                yield return state_machine.StartCoroutine(GameSystem.daily_print.PrintClearApi(11));
                GameSystem.daily_print.InScene(null);
                while (!GameSystem.daily_print.is_end)
                    yield return true;


                bool new_achieved = GameSystem.daily_print.api_print_data.print.TrueForAll(p => p.achieved == 1 && p.getRewardFlag == 1);
                // Only when the event setting has spPrintFlag and the prints went from not all
                // done to all done does the scene reset, so setup runs again with the new state; a
                // set that was already complete before does not cause a reset.
                if (owner.scene_controller_.settings.spPrintFlag && 
                    !last_achieved && new_achieved)
                {
                    state_machine.SetState<ResetState>();
                    yield break;
                }

                //前回に投票結果が残っていたら直接投票結果報酬に行く
                if (null != owner.rewards_vote_total_list_ && owner.rewards_vote_total_list_.Count > 0)
                {
                    // Reward data left from an earlier vote (or given by the setup API) goes
                    // straight to reward exchange before the main screen.
                    state_machine.SetState<StartDirectTotalVoteRewardCheckState>();
                    yield break;
                }

                // Default path: wait in MainState for input.
                state_machine.SetState<MainState>();
            }
        }

        #endregion

        #region [ResetModule] ...再シーン初期化モジュール

        /// <summary>
        /// Fades to black, then closes the balloon and vote selection and runs SetupState again;
        /// many flows use it as their common way back to a fresh screen.
        /// </summary>
        public class ResetState : StateModule
        {
            /// <summary>
            /// 再スタートをする時の初期化シーンです。
            /// </summary>

            public override void OnEnter()
            {
                // Starts a fade-out only when no fade is running, so entering during a fade does
                // not restart it; OnProc still waits for full black.
                if (GameSystem.fade_controller.IsFade() == false)
                {
                    GameSystem.fade_controller.FadeOut(FadeController.FadeType.FADE_ALPHA_ONLY_BLACK, 1.0f, 0.3f, Color.clear);
                }
            }

            public override void OnProc()
            {
                // Polled each frame; moves on only when no fade runs and alpha is exactly 1.0, so
                // a fade-out that stops short of full black keeps this state waiting.
                if(GameSystem.fade_controller.IsFade() == false    
                    && GameSystem.fade_controller.FadeAlpha() == 1.0f)
                {
                    GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
                    state_machine.owner.scene_controller_.balloon_obj.Close();
                    state_machine.owner.scene_controller_.main_button.CloseVoteSelection();
                    // SetupState then leads back to AfterSetupState, which fades in again.
                    state_machine.SetState<SetupState>();
                }
            }

            public override void OnExit()
            {
                
            }
        }

        #endregion

        #region [MainModule] ...メインモジュール

        /// <summary>
        /// Idle state where the buttons are active again; the flows are entered from outside this
        /// class through the public entry states.
        /// </summary>
        class MainState : StateModule
        {
            public override void OnEnter()
            {
                // Re-enables the buttons that the entry states disabled with OutButtonFlagAll.
                GameSystem.button_controller.ResetButtonFlagAll();
                Debug.Log("SpecialEventState MainState");
            }

            public override void OnProc()
            {
                
            }

            public override void OnExit()
            {
                
            }
        }

        #endregion

        #region [CSLogAPIModule] ...開催中UI鑑賞報告

        /// <summary>
        /// Sends the CS log API with the owner's csLogType and then moves to NEXT_STATE; any
        /// non-zero failure shows a popup and retries once it closes, so the flow continues only
        /// after a successful log.
        /// </summary>
        class CSLogAPIState<NEXT_STATE> : StateModule where NEXT_STATE : StateModule, new()
        {
            bool enabled_failure_popup_;

            public override void OnEnter()
            {
                GameSystem.button_controller.OutButtonFlagAll();
                CSLogAPI();
            }

            public override void OnProc()
            {
                if (enabled_failure_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    CSLogAPI();
                }
            }

            public override void OnExit()
            {

            }

            /// <summary>
            /// Clears the failure flag first so OnProc does not start a second request while this
            /// one is pending.
            /// </summary>
            void CSLogAPI()
            {
                enabled_failure_popup_ = false;

                GameSystem.scene_manager.ActiveLoadingIcon(true);

                API.CSLogAPI api = new API.CSLogAPI(state_machine);
                API.CSLogPostData post_param = new API.CSLogPostData();
                // Read here, so the type set by the previous state just before the transition is
                // the one sent.
                post_param.csLogType = state_machine.owner.csLogType;

                api.SetPostParam(post_param);

                state_machine.StartCoroutine(Request<API.CSLogPostData, API.CSLogResponseData>(api));

            }

            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess(in_response);

                GameSystem.scene_manager.ActiveLoadingIcon(false);
                state_machine.owner.SetState<NEXT_STATE>();
            }

            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure(in_response);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                if (in_response.code != 0)
                {
                    state_machine.owner.ShowPopup(in_response.code);
                    enabled_failure_popup_ = true;
                }
            }
        }

        #endregion

        #region [ProcessTalkModule] ...会話指定モジュール

        /// <summary>
        /// Runs one talk from a copy of the owner's talk_data_: optional teacher in-animations, the
        /// balloon text, an optional yes/no or select choice, optional out-animations, then
        /// NEXT_STATE. The answer is written to the owner's select_result_, which the next state
        /// reads.
        /// </summary>
        class ProcessTalkState<NEXT_STATE> : StateModule where NEXT_STATE : StateModule, new()
        {
            #region Variable
            SpecialEventBalloonObject balloon_obj_;
            SpecialEventSelectables selectables_;
            SpecialEventYesnotables yesnotables_;
            TalkSetting talk_data_ = new TalkSetting();
            #endregion
            #region Function
            public override void OnEnter()
            {
                balloon_obj_ = state_machine.owner.scene_controller_.balloon_obj;
                selectables_ = state_machine.owner.scene_controller_.selectables;
                yesnotables_ = state_machine.owner.scene_controller_.yesnotables;
                // TalkSetting is a struct, so this is a copy taken on entry; later changes to the
                // owner's fields are not seen here, and that is why the choice callbacks write to
                // the owner directly.
                talk_data_ = state_machine.owner.talk_data_;
                state_machine.StartCoroutine(DirectionSync());
            }

            public override void OnProc()
            {
                
            }

            public override void OnExit()
            {
                
            }

            IEnumerator DirectionSync()
            {
                // Talkable mode dims the screen, moves the buttons to a new layer and uses the
                // balloon; otherwise only the selector is shown, or one frame passes.
                if (talk_data_.talkable_state_)
                {
                    // Black back panel at depth 201 with alpha 0.7; it is removed only when
                    // auto_close_ is set, so later states remove it otherwise.
                    GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);
                    GameSystem.button_controller.NextLayer();

                    // Both in-animations can run together, and the talk starts only after the
                    // teachers have stopped animating.
                    if (talk_data_.active_main_in_animation_ || talk_data_.active_battle_in_animation_)
                    {
                        SpecialEventTeachers teachers = state_machine.owner.scene_controller_.teachers;
                        if (talk_data_.active_main_in_animation_)
                            teachers.StartAnimationMain(1);
                        if (talk_data_.active_battle_in_animation_)
                            teachers.StartAnimationBattle(1);

                        while (teachers.is_busy_animation)
                            yield return 0;
                    }

                    // The second argument keeps the balloon up after the text whenever a choice
                    // follows or auto_close_balloon_ is false; for example selectable_ true keeps
                    // it up even when auto_close_balloon_ is true.
                    balloon_obj_.Setup(talk_data_.talk_text_bank_base_,
                                       (talk_data_.selectable_ || talk_data_.yesnotable_ || !talk_data_.auto_close_balloon_),
                                       talk_data_.talk_text_params_);

                    while (balloon_obj_.is_busy)
                        yield return 0;

                    // The yes/no choice runs before the select choice, so with both flags set the
                    // player answers twice and the select answer overwrites the first.
                    if (talk_data_.yesnotable_)
                    {
                        yesnotables_.gameObject.SetActive(true);
                        yesnotables_.Setup(talk_data_.select_reverse_,
                                   talk_data_.select_backtype_,
                                   delegate(int f)
                                   {
                                       // The callback value 1 counts as yes; any other value
                                       // stores false.
                                       state_machine.owner.talk_data_.select_result_ = (f == 1);
                                   });

                        while (yesnotables_.is_busy)
                            yield return 0;

                        if (talk_data_.auto_close_ && talk_data_.auto_close_balloon_)
                            balloon_obj_.CloseBalloon();
                    }

                    if (talk_data_.selectable_)
                    {
                        selectables_.VisibleAmethyst(talk_data_.visible_select_now_amethyst_,
                                                     talk_data_.show_use_amethyst_num_);

                        selectables_.Setup(talk_data_.select_reverse_,
                                           talk_data_.select_backtype_,
                                           delegate(int f)
                                           {
                                               state_machine.owner.talk_data_.select_result_ = (f == 1);
                                           });

                        while (selectables_.is_busy)
                            yield return 0;

                        if (talk_data_.auto_close_ && talk_data_.auto_close_balloon_)
                            balloon_obj_.CloseBalloon();
                    }
                    else if (talk_data_.auto_close_)
                    {
                        if (talk_data_.auto_close_balloon_)
                            balloon_obj_.CloseBalloon();
                    }
                    else
                    {
                        // When there is neither a selector nor auto_close_, the balloon panel is
                        // reset so the next talk can use it; the balloon closes only if
                        // auto_close_balloon_ allows it.
                        balloon_obj_.ResetPanel();
                        if (talk_data_.auto_close_balloon_)
                            balloon_obj_.CloseBalloon();
                    }

                    if (talk_data_.active_main_out_animation_ || talk_data_.active_battle_out_animation_ )
                    {
                        SpecialEventTeachers teachers = state_machine.owner.scene_controller_.teachers;
                        if (talk_data_.active_main_out_animation_)
                            teachers.StartAnimationMain(0);
                        if (talk_data_.active_battle_out_animation_)
                            teachers.StartAnimationBattle(0);

                        while (teachers.is_busy_animation)
                            yield return 0;
                    }

                    // Only auto_close_ removes the dim panel and the balloon object; other talks
                    // leave them for the next state.
                    if (talk_data_.auto_close_)
                    {
                        GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
                        balloon_obj_.Close();
                    }
                }
                else if (talk_data_.selectable_)
                {
                    // Non-talkable selector mode: the amethyst line is shown, and the selector is
                    // never reversed here, whatever select_reverse_ says.
                    selectables_.VisibleAmethyst(talk_data_.visible_select_now_amethyst_,
                                                 talk_data_.show_use_amethyst_num_);

                    selectables_.Setup(false,
                                       talk_data_.select_backtype_,
                                       delegate(int f)
                                       {
                                           state_machine.owner.talk_data_.select_result_ = (f == 1);
                                       });

                    while (selectables_.is_busy)
                        yield return 0;
                }
                else
                {
                    // With neither talkable_state_ nor selectable_ set, the state waits one frame
                    // and moves on.
                    yield return 0;
                }

                // Only these fields go back to defaults; selectable_, yesnotable_, select_result_,
                // auto_close_ and the text base stay as they are, so LastMessage can read the last
                // answer and every caller has to set the flags it relies on.
                state_machine.owner.talk_data_.auto_close_balloon_ = true;
                state_machine.owner.talk_data_.talk_text_params_ = null;
                state_machine.owner.talk_data_.select_backtype_ = 0;
                state_machine.owner.talk_data_.active_main_in_animation_ = false;
                state_machine.owner.talk_data_.active_battle_in_animation_ = false;
                state_machine.owner.talk_data_.active_main_out_animation_ = false;
                state_machine.owner.talk_data_.active_battle_out_animation_ = false;
                state_machine.SetState<NEXT_STATE>();
            }
            #endregion
        }

        #endregion

        #region [Code70000Module] ...70000エラー

        /// <summary>
        /// Reloads the special event scene; flows go here after codes 70000 or 70001 when the event
        /// data can no longer be trusted.
        /// </summary>
        class Code70000State : StateModule
        {
            public override void OnEnter()
            {
                GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.SpecialEvent);
            }

            public override void OnProc()
            {

            }

            public override void OnExit()
            {

            }
        }

        #endregion

        #region [EventBattleModule] ...対戦モジュール

        /// <summary>
        /// Entry for the battle button. With 5 or more battle tickets it asks yes/no about using a
        /// ticket; with fewer it offers the 500 amethyst selector.
        /// </summary>
        public class ProcessEventBattleState : StateModule
        {
            /// <summary>
            /// 対戦ボタンが押された時
            /// </summary>
            public override void OnEnter()
            {
                GameSystem.button_controller.OutButtonFlagAll();
                SpecialEventState owner = state_machine.owner;
                owner.scene_controller_.teachers.battle_panel_enabled = true;
                owner.scene_controller_.teachers.SetBattlePanelPriority(true);
                int count = GameSystem.user.item_data.event_battle_ticket;
                // Example: 5 tickets takes the ticket talk, 4 takes the amethyst talk.
                if (count >= 5)
                {
                    owner.talk_data_.talkable_state_ = true;
                    owner.talk_data_.auto_close_ = false;
                    owner.talk_data_.selectable_ = false;
                    owner.talk_data_.yesnotable_ = true;
                    owner.talk_data_.active_battle_in_animation_ = true;
                    owner.talk_data_.is_useBattleTicket = true;
                    owner.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY_ISUSETICKET";
                    owner.SetState<ProcessTalkState<LastMessage>>();
                }
                else
                {
                    owner.talk_data_.talkable_state_ = true;
                    owner.talk_data_.auto_close_ = false;
                    owner.talk_data_.selectable_ = true;
                    owner.talk_data_.yesnotable_ = false;
                    owner.talk_data_.select_reverse_ = false;
                    owner.talk_data_.select_backtype_ = 0;
                    owner.talk_data_.active_battle_in_animation_ = true;
                    owner.talk_data_.visible_select_now_amethyst_ = true;
                    owner.talk_data_.show_use_amethyst_num_ = 500;
                    owner.talk_data_.is_useBattleTicket = false;
                    owner.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY_AMETHYST";
                    // Sets yesnotable_ false explicitly, because ProcessTalkState does not reset
                    // it and an earlier ticket talk may have left it true.
                    owner.SetState<ProcessTalkState<ReconfirmBattleAmethistState>>();
                }
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {

            }
        }

        /// <summary>
        /// Amethyst prompt reached when the player declined to use a ticket in LastMessage; same
        /// setup as the amethyst branch of ProcessEventBattleState but with
        /// EVENT_BATTLE_READY_ISUSEAMETHYST text.
        /// </summary>
        public class IsUseAmethist : StateModule
        {
            /// <summary>
            /// チケットがあるのにも関わらず、もう一回確認した状態、アメシストの利用
            /// </summary>
            public override void OnEnter()
            {
                GameSystem.button_controller.OutButtonFlagAll();
                SpecialEventState owner = state_machine.owner;
                owner.scene_controller_.teachers.battle_panel_enabled = true;
                owner.scene_controller_.teachers.SetBattlePanelPriority(true);
                owner.talk_data_.talkable_state_ = true;
                owner.talk_data_.auto_close_ = false;
                owner.talk_data_.selectable_ = true;
                owner.talk_data_.yesnotable_ = false;
                owner.talk_data_.select_reverse_ = false;
                owner.talk_data_.select_backtype_ = 0;
                owner.talk_data_.active_battle_in_animation_ = true;
                owner.talk_data_.visible_select_now_amethyst_ = true;
                owner.talk_data_.show_use_amethyst_num_ = 500;
                owner.talk_data_.is_useBattleTicket = false;
                owner.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY_ISUSEAMETHYST";
                owner.SetState<ProcessTalkState<ReconfirmBattleAmethistState>>();
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {

            }
        }

        /// <summary>
        /// Reads the amethyst answer: No resets the scene; Yes checks the header's amethyst count
        /// against 500 and either asks for final confirmation or offers to buy more.
        /// </summary>
        class ReconfirmBattleAmethistState : StateModule
        {
            /// <summary>
            /// 錬成の間に行くために、アメシストを利用してもいいか確認をするところに
            /// Yesを選択した際は確認用のワードが表示
            /// Noを選択した際は最初に戻す
            /// </summary>
            public override void OnEnter()
            {
                SpecialEventState owner = state_machine.owner;
                if (owner.talk_data_.select_result_)
                {
                    int own_amethyst = GameSystem.user.header_data.user_item_.amethyst;
                    // Example: 500 amethyst goes to the reversed confirmation before LastMessage;
                    // 499 goes to the shortage talk and BuyAmethystState.
                    if (own_amethyst >= 500)
                    {
                        owner.talk_data_.talkable_state_ = true;
                        owner.talk_data_.auto_close_ = false;
                        owner.talk_data_.selectable_ = true;
                        owner.talk_data_.yesnotable_ = false;
                        owner.talk_data_.select_reverse_ = true;
                        owner.talk_data_.select_backtype_ = 0;
                        owner.talk_data_.visible_select_now_amethyst_ = true;
                        owner.talk_data_.show_use_amethyst_num_ = 500;
                        owner.talk_data_.is_useBattleTicket = false;
                        owner.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY_RE_AMETHYST";
                        owner.SetState<ProcessTalkState<LastMessage>>();
                    }
                    else
                    {
                        // The shortage talk auto-closes, so the dim panel and balloon are removed
                        // before BuyAmethystState adds its own back panel.
                        owner.talk_data_.talkable_state_ = true;
                        owner.talk_data_.auto_close_ = true;
                        owner.talk_data_.selectable_ = true;
                        owner.talk_data_.yesnotable_ = false;
                        owner.talk_data_.select_reverse_ = true;
                        owner.talk_data_.select_backtype_ = 0;
                        owner.talk_data_.visible_select_now_amethyst_ = true;
                        owner.talk_data_.show_use_amethyst_num_ = 0;
                        owner.talk_data_.is_useBattleTicket = false;
                        owner.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY_SHORTAGE";
                        owner.SetState<ProcessTalkState<BuyAmethystState>>();
                    }
                }
                else
                {
                    owner.SetState<ResetState>();
                }
            }

            public override void OnProc()
            {

            }

            public override void OnExit()
            {

            }
        }

        /// <summary>
        /// After a Yes to the shortage talk, opens the amethyst store over a black back panel;
        /// closing the store or a purchase error popup resets the scene, and a No resets it at
        /// once.
        /// </summary>
        class BuyAmethystState : StateModule
        {
            public override void OnEnter()
            {
                if (state_machine.owner.talk_data_.select_result_)
                {
                    GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);
                    AmethystListOpen();
                }
                else
                {
                    state_machine.owner.SetState<ResetState>();
                }
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {

            }

            void AmethystListOpen()
            {
                // Assigned before the store opens, so a store error reaches this state's handler.
                GameSystem.store_manager.end_product_ = AmethystBuyCancelError;
                GameSystem.store_manager.BirthCheckOpen(true,
                                                        OnCloseStore,
                                                        600,
                                                        0,
                                                        false,
                                                        AmethystBuyError);
            }

            /// <summary>
            /// Shared close handler for the store and for the error popup; it closes the store and
            /// restarts the scene.
            /// </summary>
            void OnCloseStore(int f)
            {
                GameSystem.store_manager.Close();
                state_machine.owner.SetState<ResetState>();
            }

            /// <summary>
            /// A null error string is ignored; any other string is logged and shown as an error
            /// popup whose close handler is OnCloseStore.
            /// </summary>
            void AmethystBuyCancelError(string error)
            {
                if (error != null)
                {
                    Debug.LogError(error);
                    API.ErrorCodeList.ErrorCodePopup(-1, 550, null, OnCloseStore);
                }
            }

            /// <summary>
            /// Opens the store list again, so the player stays in the store.
            /// </summary>
            void AmethystBuyError(int flag)
            {
                AmethystListOpen();
            }
        }

        /// <summary>
        /// Last step before the battle API. It reads the previous talk's answer: a No to the ticket
        /// yes/no goes to the amethyst prompt, a No to a selector resets, and anything else shows
        /// EVENT_BATTLE_READY and calls the API.
        /// </summary>
        public class LastMessage : StateModule
        {
            /// <summary>
            /// 対戦に行くための会話と通信をしに行くシーン
            /// </summary>
            public override void OnEnter()
            {
                SpecialEventState owner = state_machine.owner;
                TalkSetting talkdata = state_machine.owner.talk_data_;
                // Relies on yesnotable_ and selectable_ still holding the values of the previous
                // talk, since ProcessTalkState does not reset them.
                if (talkdata.yesnotable_ && !talkdata.select_result_)
                {
                    //Yesnotable状態(チケットを使う説明)でNo
                    state_machine.owner.SetState<IsUseAmethist>();
                    return;
                }
                else if (talkdata.selectable_ && !talkdata.select_result_)
                {
                    //Selectable状態(不足状態)でNo
                    state_machine.owner.SetState<ResetState>();
                    return;
                }

                // Both choice flags are cleared so the closing talk shows no buttons and the next
                // state sees no stale choice mode.
                owner.scene_controller_.teachers.battle_panel_enabled = true;
                owner.scene_controller_.teachers.SetBattlePanelPriority(true);
                owner.talk_data_.talkable_state_ = true;
                owner.talk_data_.auto_close_ = false;
                owner.talk_data_.selectable_ = false;
                owner.talk_data_.yesnotable_ = false;
                owner.talk_data_.active_battle_in_animation_ = true;
                owner.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY";
                owner.SetState<ProcessTalkState<EventBattleAPIState>>();
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {

            }
        }

        /// <summary>
        /// Calls the start event battle API with the event arcana id and the payment type kept in
        /// talk_data_, then loads the battle scene on success.
        /// </summary>
        class EventBattleAPIState : StateModule
        {
            bool enabled_code70000_popup_;
            bool enabled_failure_popup_;
            bool enabled_non_clear_popup_;
            bool enabled_popup_goto_reset_;

            public override void OnEnter()
            {
                GameSystem.button_controller.OutButtonFlagAll();

                SpecialEventState owner = state_machine.owner;
                owner.scene_controller_.teachers.battle_panel_enabled = true;
                owner.scene_controller_.teachers.SetBattlePanelPriority(true);
                TalkSetting talkdata = state_machine.owner.talk_data_;
                // Read again on every retry from the owner's talk data, so each retry uses the
                // same payment type.
                bool isUsseTicket = talkdata.is_useBattleTicket;
                EventBattleAPI(isUsseTicket);
            }

            public override void OnProc()
            {
                if (enabled_code70000_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<Code70000State>();
                }
                else if (enabled_non_clear_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<MainState>();
                }
                else if (enabled_popup_goto_reset_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<ResetState>();
                }
                else if (enabled_failure_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    TalkSetting talkdata = state_machine.owner.talk_data_;
                    bool isUsseTicket = talkdata.is_useBattleTicket;
                    EventBattleAPI(isUsseTicket);
                }
            }

            public override void OnExit()
            {

            }

            void EventBattleAPI(bool is_useTicket)
            {
                enabled_failure_popup_ = false;
                GameSystem.scene_manager.ActiveLoadingIcon(true);
                API.StartEventBattleAPI api = new API.StartEventBattleAPI(state_machine);
                API.EventBattlePost postParam = new API.EventBattlePost();
                // The event arcana id is sent as eventFlag, cast to uint.
                postParam.eventFlag = (uint)state_machine.owner.scene_controller_.arcana_info.arcanaId;
                // useType 1 pays with a ticket and 2 with amethyst; is_useBattleTicket was set by
                // the state that showed the matching talk.
                if (is_useTicket)
                    postParam.useType = 1;
                else 
                    postParam.useType = 2;
                api.SetPostParam(postParam);
                state_machine.StartCoroutine(Request<API.EventBattlePost, API.EventBattleResponse>(api));
            }

            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess(in_response);

                GameSystem.scene_manager.ActiveLoadingIcon(false);

                state_machine.owner.SetState<ResultEventBattleState>();

            }

            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure(in_response);

                GameSystem.scene_manager.ActiveLoadingIcon(false);
                if (in_response.code != 0)
                {
                    switch (in_response.code)
                    {
                        // Unlike the other API states, an out-of-period answer here uses the
                        // battle wording (is_battle) and resets instead of reloading the scene.
                        case 70000:     //イベント時間外
                            state_machine.owner.ShowPopup(in_response.code, true);
                            enabled_popup_goto_reset_ = true;
                            break;
                        case 70001:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_code70000_popup_ = true;
                            break;
                        // 70005 shows EVENT_SHORTAGE_TICKET and returns to MainState without
                        // resetting.
                        case 70005:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_non_clear_popup_ = true;
                            break;
                        // 70007 shows EVENT_SHORTAGE_AMETHYST and resets the scene.
                        case 70007:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_popup_goto_reset_ = true;
                            break;
                        case 20041:
                        case 20111:
                        case 20112:
                            state_machine.owner.ShowPopup(in_response.code);
                            break;
                        default:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_failure_popup_ = true;
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// Saves a battle resume point marked as started and then switches to the arcana battle
        /// scene.
        /// </summary>
        class ResultEventBattleState : StateModule
        {
            public override void OnEnter()
            {
                ArcanaBattleResume.BattleSave(BattleResumeState.Start);
                GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ArcanaBattle);
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {
            }
        }

        #endregion

        #region [VoteSetupModule] ...投票イベントセットアップモジュール

        /// <summary>
        /// Step of the first setup for vote events: it runs the vote setup API with AfterSetupState
        /// as the next state.
        /// </summary>
        class SetupVoteState : StateModule
        {
            public override void OnEnter()
            {
                Debug.Log("SetupVoteState");
                state_machine.owner.SetState<SetupEventDataAPIState<AfterSetupState>>();
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Loads the vote setup data (total vote rewards, own total, open flag), updates the
        /// event's own button from the open flag, and then goes to NEXT_STATE; failures either
        /// reload the scene or retry.
        /// </summary>
        class SetupEventDataAPIState<NEXT_STATE> : StateModule where NEXT_STATE : StateModule, new()
        {
            bool enabled_code70000_popup_;
            bool enabled_failure_popup_;

            public override void OnEnter()
            {
                AgainAPI();
            }

            public override void OnProc()
            {
                if (enabled_code70000_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<Code70000State>();
                }
                else if (enabled_failure_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    AgainAPI();
                }
            }

            public override void OnExit()
            {

            }

            void AgainAPI()
            {
                enabled_failure_popup_ = false;
                GameSystem.scene_manager.ActiveLoadingIcon(true);
                API.EventSetupDataAPI api = new API.EventSetupDataAPI(state_machine);
                state_machine.StartCoroutine(Request<BaseAPIRequest, API.EventSetupDataAPI.Response>(api));
            }

            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess(in_response);

                API.EventSetupDataAPI.Response res = in_response as API.EventSetupDataAPI.Response;

                SpecialEventState owner = state_machine.owner;
                API.EventVoteSetupData data = res.userInfoResponse;
                // With a null userInfoResponse the owner's vote fields keep their old values.
                if (null != data)
                {
                    // A null reward list becomes an empty one, so AfterSetupState's check and
                    // TotalVoteRewardCheckState's Count can use it without another null check.
                    owner.rewards_vote_total_list_ = data.rewardsByVoteTotal;
                    if (owner.rewards_vote_total_list_ == null)
                        owner.rewards_vote_total_list_ = new List<API.EventVoteRewards>();

                    owner.vote_total_num_ = data.selfVoteTotalNumber;
                    owner.is_event_open_ = data.isEventOpen;
                }

                // The loading icon stays up until the unique button setup coroutine has finished.
                state_machine.StartCoroutine(SetActiveUniqueButton());
            }

            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure(in_response);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                if (in_response.code != 0)
                {
                    switch (in_response.code)
                    {
                        case 70000:
                        case 70001:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_code70000_popup_ = true;
                            break;
                        case 20041:
                        case 20111:
                        case 20112:
                            state_machine.owner.ShowPopup(in_response.code);
                            break;
                        default:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_failure_popup_ = true;
                            break;
                    }
                }
            }

            /// <summary>
            /// Lets the scene controller show or hide the event's own button by is_event_open_,
            /// then hides the loading icon and moves on.
            /// </summary>
            IEnumerator SetActiveUniqueButton()
            {
                SpecialEventState owner = state_machine.owner;
                yield return state_machine.StartCoroutine(owner.scene_controller_.SetActiveUniqueButton(owner.is_event_open_));

                GameSystem.scene_manager.ActiveLoadingIcon(false);

                owner.SetState<NEXT_STATE>();
            }
        }

        #endregion

        #region [StartVoteSelectionModule] ...投票選択画面に行くモジュール

        /// <summary>
        /// Entry for the vote button: with the main button active it prepares the vote list in the
        /// background and shows the attention talk; otherwise a popup explains whether the event is
        /// closed or the contest tickets are short.
        /// </summary>
        public class StartVoteSelectionState : StateModule
        {
            bool active_popup;
            public override void OnEnter()
            {
                GameSystem.button_controller.OutButtonFlagAll();
                SpecialEventState owner = state_machine.owner;
                SpecialEventMainButton main_button = owner.scene_controller_.main_button;
                // The active button check comes first; the closed-period text is used only when
                // the button is inactive and the event is not open, and any other inactive case is
                // treated as a ticket shortage.
                if (main_button.active_button)
                {
                    // Started without waiting; VoteSelectionMainState later waits on is_init_vote
                    // for this setup to finish.
                    state_machine.StartCoroutine(main_button.SetupVoteSelection());
                    owner.scene_controller_.teachers.SetMainPanelPriority(true);
                    owner.talk_data_.talkable_state_ = true;
                    owner.talk_data_.auto_close_ = true;
                    owner.talk_data_.selectable_ = false;
                    owner.talk_data_.yesnotable_ = false;
                    owner.talk_data_.active_main_out_animation_ = true;
                    owner.talk_data_.talk_text_bank_base_ = "EVENT_CONTEST_ATTENTION";
                    // The talk auto-closes and plays the main out-animation, then the vote info
                    // API loads the list before the selection screen.
                    owner.SetState<ProcessTalkState<VoteInfoAPIState<VoteSelectionMainState>>>();
                }
                else if (false == owner.is_event_open_)
                {
                    //イベント期間外
                    string text = state_machine.owner.GetEventTextBack("EVENT_NOT_OPEN_VOTE_SYSTEM");
                    owner.scene_controller_.SetPopup(text);
                    active_popup = true;
                }
                else
                {
                    //チケット足りない
                    string text = state_machine.owner.GetEventTextBack("EVENT_SHORTAGE_CONTEST_TICKET");
                    owner.scene_controller_.SetPopup(text);
                    active_popup = true;
                }
            }

            /// <summary>
            /// Returns to MainState only after the player closes the popup.
            /// </summary>
            public override void OnProc()
            {
                if (active_popup && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<MainState>();
                }
            }

            public override void OnExit()
            {

            }
        }

        #endregion

        #region [ExitVoteSelectionModule] ...投票終了モジュール

        /// <summary>
        /// Ends the vote flow: clears the bonus, vote result, reward list, current reward and
        /// chosen reward id on the owner, then resets the scene.
        /// </summary>
        public class ExitVoteSelectionState : StateModule
        {
            public override void OnEnter()
            {
                SpecialEventState owner = state_machine.owner;
                // Clearing rewards_vote_total_list_ to null stops AfterSetupState from sending the
                // player back into reward exchange after the reset.
                owner.event_special_bonus_data_ = null;
                owner.vote_result_data_ = null;
                owner.rewards_vote_total_list_ = null;
                owner.current_total_reward_data_ = null;
                owner.decided_total_reward_id_ = 0;
                owner.SetState<ResetState>();
            }

            public override void OnProc()
            {

            }

            public override void OnExit()
            {
            }
        }

        #endregion

        #region [VoteInfoAPIModule] ...投票情報取得モジュール

        /// <summary>
        /// Fetches the per-arcana vote totals and turns them into the owner's vote_list_ of arcana
        /// data sorted by suit, then moves to NEXT_STATE.
        /// </summary>
        class VoteInfoAPIState<NEXT_STATE> : StateModule where NEXT_STATE : StateModule, new()
        {
            bool enabled_code70000_popup_;
            bool enabled_failure_popup_;
            bool enabled_reset_popup_;

            public override void OnEnter()
            {
                AgainAPI();
            }

            /// <summary>
            /// Unlike other API states, retry is checked before reset here; the two flags are not
            /// set together by RequestFailure.
            /// </summary>
            public override void OnProc()
            {
                if (enabled_code70000_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<Code70000State>();
                }
                else if (enabled_failure_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    AgainAPI();
                }
                else if (enabled_reset_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<ResetState>();
                }
            }

            public override void OnExit()
            {

            }

            void AgainAPI()
            {
                enabled_failure_popup_ = false;
                GameSystem.scene_manager.ActiveLoadingIcon(true);
                API.EventVoteInfoAPI api = new API.EventVoteInfoAPI(state_machine);
                state_machine.StartCoroutine(Request<BaseAPIRequest, API.EventVoteInfoAPI.Response>(api));
            }

            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess(in_response);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                API.EventVoteInfoAPI.Response res = in_response as API.EventVoteInfoAPI.Response;
                state_machine.owner.vote_list_ = new List<Academy.Arcana.ArcanaData>();
                // Each entry is turned into arcana data through the arcana manager by its id; the
                // list is rebuilt from empty on each success.
                foreach (var arcana in res.infoResponse.votesTotal)
                {
                    Academy.Arcana.ArcanaData data = GameSystem.arcana_manager.GetArcanaData(arcana.arcanaId);
                    state_machine.owner.vote_list_.Add(data);
                }

                // Sorts by suit ascending by subtraction; suits 3 and 1 come out as 1 then 3.
                // Entries with the same suit have no set order, because List.Sort is not stable.
                state_machine.owner.vote_list_.Sort((a , b) =>
                {
                    return (a.suit - b.suit);
                });

                state_machine.owner.SetState<NEXT_STATE>();
            }

            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure(in_response);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                if (in_response.code != 0)
                {
                    switch (in_response.code)
                    {
                        case 70000:     //投票イベント外
                        case 70001:     //投票data取得失敗
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_code70000_popup_ = true;
                            break;
                        case 20041:
                        case 20111:
                        case 20112:
                            state_machine.owner.ShowPopup(in_response.code);
                            break;
                        // 20120 sets the reset flag without a popup, so the next OnProc resets the
                        // scene at once if no other event popup is showing.
                        case 20120:     //更新待ち状態
                            enabled_reset_popup_ = true;
                            break;
                        default:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_failure_popup_ = true;
                            break;
                    }
                }
            }
        }

        #endregion

        #region [VoteSelectionMainModule] ...投票選択モジュール

        /// <summary>
        /// Shows the vote selection list: dims the screen, waits for the main button's vote setup,
        /// opens the list at depth 210 with vote_list_, then hides the loading icon; it waits there
        /// for the decision state to be set from outside.
        /// </summary>
        class VoteSelectionMainState : StateModule
        {
            public override void OnEnter()
            {
                GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);
                GameSystem.scene_manager.ActiveLoadingIcon(true);
                Debug.Log("SpecialEventState VoteSelectionMainState");
                state_machine.StartCoroutine(Sync());
            }

            public override void OnProc()
            {

            }

            public override void OnExit()
            {

            }

            IEnumerator Sync()
            {
                SpecialEventMainButton main_button = state_machine.owner.scene_controller_.main_button;
                // is_init_vote is set by the SetupVoteSelection coroutine started earlier, so
                // without that step this loop never ends.
                while (!main_button.is_init_vote)
                {
                    yield return 0;
                }

                // Book depth 201 + 9 puts it above the black back panel at 201.
                main_button.vote_arcana_book.SetDepth(201 + 9);
                main_button.OpenVoteSelection(state_machine.owner.vote_list_, true);
                yield return 0;
                GameSystem.scene_manager.ActiveLoadingIcon(false);

            }
        }

        /// <summary>
        /// Entry for the vote decide button: with at least one vote in the temporary list it asks
        /// for confirmation; with none it shows a "select someone" popup and goes back to the
        /// selection list.
        /// </summary>
        public class DecisionVoteSelectionState : StateModule
        {
            bool active_popup;
            public override void OnEnter()
            {
                SpecialEventState owner = state_machine.owner;
                SpecialEventMainButton main_button = owner.scene_controller_.main_button;
                VoteArcanaList vote_book = main_button.vote_arcana_book;
                // List touches are turned off first, so the list cannot change while the
                // confirmation or popup shows.
                vote_book.SetActiveListCollider(false);
                // Lowers the book to depth 100 under the confirmation talk and shows the vote pop
                // for the confirmation.
                if (vote_book.vote_temp_list_count > 0)
                {
                    vote_book.SetDepth(100);
                    main_button.OpenPop(true);
                    owner.scene_controller_.teachers.SetMainPanelPriority(true);
                    owner.talk_data_.talkable_state_ = true;
                    owner.talk_data_.auto_close_ = false;
                    owner.talk_data_.selectable_ = true;
                    owner.talk_data_.yesnotable_ = false;
                    owner.talk_data_.select_reverse_ = false;
                    // select_backtype_ 1 is the main back type in TalkSetting's notes;
                    // ProcessTalkState sets it back to 0 afterwards.
                    owner.talk_data_.select_backtype_ = 1;     //×ボタンで戻る
                    owner.talk_data_.active_main_in_animation_ = true;
                    owner.talk_data_.visible_select_now_amethyst_ = false;
                    owner.talk_data_.show_use_amethyst_num_ = 0;
                    owner.talk_data_.talk_text_bank_base_ = "EVENT_CONTEST_VOTE";
                    owner.SetState<ProcessTalkState<ReconfirmVoteSelectionState>>();
                }
                else
                {
                    string text = state_machine.owner.GetEventTextBack("EVENT_VOTE_PLEASE_SELECT_SOMEONE");
                    owner.scene_controller_.SetPopup(text);
                    active_popup = true;
                }
            }

            /// <summary>
            /// Clears any old answer and steps back one button layer before showing the list again.
            /// </summary>
            public override void OnProc()
            {
                if (active_popup && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.talk_data_.select_result_ = false;
                    GameSystem.button_controller.BackLayer();
                    state_machine.owner.SetState<VoteSelectionMainState>();
                }
            }

            public override void OnExit()
            {

            }
        }

        /// <summary>
        /// Reads the vote confirmation: Yes sends the votes; No plays the teacher out-animation and
        /// on its end returns to the selection list with the temporary votes cleared.
        /// </summary>
        class ReconfirmVoteSelectionState : StateModule
        {

            public override void OnEnter()
            {
                SpecialEventMainButton main_button = state_machine.owner.scene_controller_.main_button;
                main_button.ClosePop();
                if (state_machine.owner.talk_data_.select_result_)
                {
                    state_machine.owner.SetState<VoteAPIState>();
                }
                else
                {
                    state_machine.owner.scene_controller_.balloon_obj.CloseBalloon();
                    
                    SpecialEventTeachers teachers = state_machine.owner.scene_controller_.teachers;
                    teachers.StartAnimationMain(0, OnEndAnimation);
                }
            }

            public override void OnProc()
            {

            }

            public override void OnExit()
            {

            }

            public void OnEndAnimation()
            {
                state_machine.owner.scene_controller_.balloon_obj.Close();
                // Two layer steps back here, against one in the total reward path, before the list
                // reopens.
                GameSystem.button_controller.BackLayer();
                GameSystem.button_controller.BackLayer();
                SpecialEventMainButton main_button = state_machine.owner.scene_controller_.main_button;
                main_button.vote_arcana_book.ResetVote();
                state_machine.owner.SetState<VoteSelectionMainState>();
            }
        }

        /// <summary>
        /// Sends the temporary votes, adds their total to the owner's vote count on success and
        /// keeps the result and reward list for the result states.
        /// </summary>
        class VoteAPIState : StateModule
        {
            bool enabled_code70000_popup_;
            bool enabled_failure_popup_;
            bool enabled_exit_vote_popup_;
            bool enabled_reset_vote_popup_;
            /// <summary>
            /// Sum of votes in the current request; it is used only when the request succeeds.
            /// </summary>
            int current_total_vote_num_;

            public override void OnEnter()
            {
                // Cleared before the request so ResultVotedState sees only data from this vote.
                state_machine.owner.vote_result_data_ = null;
                AgainAPI();
            }

            public override void OnProc()
            {
                if (enabled_code70000_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<Code70000State>();
                }
                else if (enabled_failure_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    AgainAPI();
                }
                else if (enabled_exit_vote_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<ExitVoteSelectionState>();
                }
                else if (enabled_reset_vote_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<ResetState>();
                }
            }

            public override void OnExit()
            {

            }

            void AgainAPI()
            {
                enabled_failure_popup_ = false;
                // Reset on every attempt so a retry does not count the same votes twice.
                current_total_vote_num_ = 0;
                GameSystem.scene_manager.ActiveLoadingIcon(true);
                API.EventVoteAPI api = new API.EventVoteAPI(state_machine);
                API.EventVoteAPI.Request postParam = new API.EventVoteAPI.Request();
                postParam.jsonUserVotes = new List<string>();
                List<ArcanaVoteData> temp_list = state_machine.owner.scene_controller_.main_button.vote_arcana_book.vote_temp_list;
                // Each entry is sent as its own JSON string with arcanaId and vote count; entries
                // with 2 and 3 votes add 5 to current_total_vote_num_.
                foreach (ArcanaVoteData a in temp_list)
                {
                    API.EventVoteData vote_data = new API.EventVoteData();
                    vote_data.arcanaId = a.arcana_id;
                    vote_data.vote = a.number;
                    postParam.jsonUserVotes.Add(LitJson.JsonMapper.ToJson(vote_data));
                    current_total_vote_num_ += a.number;
                }

                api.SetPostParam(postParam);
                state_machine.StartCoroutine(Request<API.EventVoteAPI.Request, API.EventVoteAPI.Response>(api));
            }

            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess(in_response);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                API.EventVoteAPI.Response res = in_response as API.EventVoteAPI.Response;
                SpecialEventState owner = state_machine.owner;
                state_machine.owner.vote_total_num_ += current_total_vote_num_;
                owner.vote_result_data_ = res.voteResponse;
                // The reward list comes from the vote result; a null result gives a null list,
                // which ResultVotedState then replaces with an empty one.
                owner.rewards_vote_total_list_ = (null != owner.vote_result_data_) ? owner.vote_result_data_.rewardsByVoteTotal : null;
                state_machine.owner.SetState<ResultVotedState>();
            }

            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure(in_response);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                if (in_response.code != 0)
                {
                    switch (in_response.code)
                    {
                        case 70000:     //投票イベント外
                        case 70001:     //投票データ取得失敗
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_code70000_popup_ = true;
                            break;
                        case 20041:
                        case 20111:
                        case 20112:
                            state_machine.owner.ShowPopup(in_response.code);
                            break;
                        // 20120 shows its popup (EVENT_VOTE_ERROR) and resets the scene, keeping
                        // the vote fields on the owner.
                        case 20120:     //更新待ち状態
                            //最初のシーンに戻る
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_reset_vote_popup_ = true;
                            break;
                        // 20119 ends the vote flow, clearing the vote data before the reset.
                        case 20119:     //リトライ超過
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_exit_vote_popup_ = true;
                            break;
                        default:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_failure_popup_ = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Lowers the local contest ticket count by the votes just sent and makes sure the result
        /// and reward list exist before the reward checks.
        /// </summary>
        class ResultVotedState : StateModule
        {
            public override void OnEnter()
            {
                SpecialEventState owner = state_machine.owner;
                List<ArcanaVoteData> temp_list = owner.scene_controller_.main_button.vote_arcana_book.vote_temp_list;
                // Example: temporary votes of 2 and 3 take 5 tickets off the local count.
                int count = temp_list.Sum(p => p.number);
                GameSystem.user.item_data.event_queen_contest_ticket -= count;
                // A vote with no result data gets an empty result with an empty totals list, so
                // later states can read it without null checks.
                if (null == owner.vote_result_data_)
                {
                    owner.vote_result_data_ = new API.EventVoteResultData();
                    owner.vote_result_data_.votesTotal = new List<API.EventVotedArcanaData>();
                }

                if (null == owner.rewards_vote_total_list_)
                {
                    owner.rewards_vote_total_list_ = new List<API.EventVoteRewards>();
                }

                owner.SetState<VoteSpRewardCheckState>();
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {

            }
        }

        /// <summary>
        /// Chooses between the special vote reward button and the completion talk, based on
        /// specialBonusFlag in the vote result.
        /// </summary>
        class VoteSpRewardCheckState : StateModule
        {
            public override void OnEnter()
            {
                SpecialEventState owner = state_machine.owner;
                // When specialBonusFlag is false the reward button is shown and the talk keeps its
                // balloon open while VoteSpRewardMainState waits for the button press; when it is
                // true the flow goes to the total vote rewards.
                if (!owner.vote_result_data_.specialBonusFlag)
                {
                    owner.scene_controller_.main_button.SetActiveVoteRewardButton(true, false);
                    owner.scene_controller_.teachers.SetMainPanelPriority(true);
                    owner.talk_data_.talkable_state_ = true;
                    owner.talk_data_.auto_close_ = false;
                    owner.talk_data_.auto_close_balloon_ = false;
                    owner.talk_data_.selectable_ = false;
                    owner.talk_data_.yesnotable_ = false;
                    owner.talk_data_.talk_text_bank_base_ = "EVENT_CONTEST_VOTE_SP_REWARD";
                    owner.SetState<ProcessTalkState<VoteSpRewardMainState>>();
                }
                else
                {
                    owner.scene_controller_.teachers.SetMainPanelPriority(true);
                    owner.talk_data_.talkable_state_ = true;
                    owner.talk_data_.auto_close_ = false;
                    owner.talk_data_.selectable_ = false;
                    owner.talk_data_.yesnotable_ = false;
                    owner.talk_data_.talk_text_bank_base_ = "EVENT_CONTEST_VOTE_COMPLETE";
                    owner.SetState<ProcessTalkState<TotalVoteRewardCheckState>>();
                }
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Waits for the reward button; it turns the button to its second active mode and stays
        /// until DecisionVoteSpRewardState is set from outside.
        /// </summary>
        class VoteSpRewardMainState : StateModule
        {
            public override void OnEnter()
            {
                Debug.Log("SpecialEventState VoteSpRewardMainState");
                state_machine.owner.scene_controller_.teachers.SetMainPanelPriority(true);
                state_machine.owner.scene_controller_.main_button.SetActiveVoteRewardButton(true, true);
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Entry for the special vote reward button: closes the balloon, puts the button back in
        /// its first mode, plays the shine effect, then shows the result.
        /// </summary>
        public class DecisionVoteSpRewardState : StateModule
        {
            public override void OnEnter()
            {
                state_machine.owner.scene_controller_.balloon_obj.CloseBalloon();
                state_machine.owner.scene_controller_.main_button.SetActiveVoteRewardButton(true, false);
                state_machine.StartCoroutine(Sync());
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {
            }

            public IEnumerator Sync()
            {
                yield return state_machine.StartCoroutine(state_machine.owner.PlayButtonEffect());
                state_machine.owner.SetState<ResultVoteSpRewardState>();
            }
        }

        /// <summary>
        /// Shows the special vote reward popup if the vote result carries bonus data, hides the
        /// reward button, logs type 75 and goes on to the total vote rewards.
        /// </summary>
        class ResultVoteSpRewardState : StateModule
        {
            public override void OnEnter()
            {
                state_machine.owner.scene_controller_.teachers.SetMainPanelPriority(102);
                state_machine.StartCoroutine(Sync());
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {
            }

            IEnumerator Sync()
            {
                API.EventSpecialBonus bonus_data = state_machine.owner.vote_result_data_.voteSpRewardBonus;
                // With no bonus data the popup is skipped, but the button still hides and the log
                // still runs.
                if (bonus_data != null)
                {
                    string text = string.Empty;
                    text = state_machine.owner.GetEventTextBack("EVENT_GET_SP_REWARD");
                    if (text != "EVENT_GET_SP_REWARD")
                    {
                        string[] reward_text = new string[] { string.Empty, string.Empty };
                        List<API.SpecialBonusReward> presentList = bonus_data.presentList;
                        for (int i = 0; i < presentList.Count; i++)
                        {
                            reward_text[i] = presentList[i].rewardName;
                        }

                        // Reward names fill {0} and {1} in list order, as in the special bonus
                        // result.
                        text = string.Format(text, reward_text[0], reward_text[1]);
                    }

                    AtomAudioPlayer.Play("EVENT_REWARD_POPUP", false, false);
                    state_machine.owner.scene_controller_.SetPopup(text);
                    while (state_machine.owner.scene_controller_.active_event_popup)
                        yield return 0;
                }

                state_machine.owner.scene_controller_.main_button.SetActiveVoteRewardButton(false, false);

                state_machine.owner.csLogType = 75;
                //最初に戻るのではなく、currentを取得するためにCSLogAPIの後ここに行く
                state_machine.SetState<CSLogAPIState<TotalVoteRewardCheckState>>();
            }
        }

        #endregion

        #region [Total-Vote-RewardModule] ...投票報酬
        /// <summary>
        /// Entry used by AfterSetupState when rewards are pending: dims the screen, waits for the
        /// vote selection setup, then starts the reward exchange.
        /// </summary>
        class StartDirectTotalVoteRewardCheckState : StateModule
        {
            public override void OnEnter()
            {
                GameSystem.button_controller.OutButtonFlagAll();
                GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);
                GameSystem.scene_manager.ActiveLoadingIcon(true);
                state_machine.StartCoroutine(WaitForVoteObject());
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {

            }

            IEnumerator WaitForVoteObject()
            {
                SpecialEventState owner = state_machine.owner;
                SpecialEventMainButton main_button = owner.scene_controller_.main_button;
                // Waits for the setup here, where the vote button path starts it without waiting,
                // so TotalVoteRewardMainState finds is_init_vote already set.
                yield return state_machine.StartCoroutine(main_button.SetupVoteSelection());
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                state_machine.SetState<TotalVoteRewardCheckState>();
                yield return 0;
            }
        }

        /// <summary>
        /// Takes the next total vote reward from the owner's list and offers it, or ends the vote
        /// flow when the list is empty. Each exchange comes back here through CSLogAPIState, so
        /// rewards are handled one at a time.
        /// </summary>
        class TotalVoteRewardCheckState : StateModule
        {
            public override void OnEnter()
            {
                SpecialEventState owner = state_machine.owner;
                SpecialEventMainButton main_button = owner.scene_controller_.main_button;
                // Removes any arcana list still spawned from the previous selection before a new
                // one opens.
                if (main_button.vote_arcana_book.vote_arcana_list.gameObject.activeSelf)
                {
                    main_button.vote_arcana_book.vote_arcana_list.DespownArcanaList();
                }

                // Needs rewards_vote_total_list_ to be non-null; the states that lead here make
                // sure of that.
                if (owner.rewards_vote_total_list_.Count > 0)
                {
                    // Sorts by vote threshold ascending and takes the lowest; a list of thresholds
                    // [100, 50] offers 50 first, then 100 on the next pass, then exits.
                    owner.rewards_vote_total_list_.Sort((a, b) =>
                    {
                        return a.achievedVoteNumber - b.achievedVoteNumber;
                    });

                    owner.current_total_reward_data_ = owner.rewards_vote_total_list_[0];
                    owner.rewards_vote_total_list_.RemoveAt(0);
                    Debug.Log("Open TotalVoteReward List : " + owner.current_total_reward_data_.achievedVoteNumber);
                    owner.scene_controller_.teachers.SetMainPanelPriority(true);
                    owner.talk_data_.talkable_state_ = true;
                    owner.talk_data_.auto_close_ = true;
                    owner.talk_data_.selectable_ = false;
                    owner.talk_data_.yesnotable_ = false;
                    owner.talk_data_.active_main_out_animation_ = true;
                    int num = owner.current_total_reward_data_.achievedVoteNumber;
                    // Reward type tag uses the threshold padded to three digits: 50 gives
                    // "EVENT_VOTE_ACHIEVED_REWARD_TYPE_050" and 5 gives "..._005".
                    string target = "EVENT_VOTE_ACHIEVED_REWARD_TYPE_" + num.ToString("D3");
                    // Talk parameters are the threshold and that reward type text, passed to the
                    // balloon as format values.
                    object[] param = { num, owner.scene_controller_.GetEventTextBack(target) };
                    owner.talk_data_.talk_text_params_ = param;
                    owner.talk_data_.talk_text_bank_base_ = "EVENT_VOTE_ACHIEVED_REWARD_PRESENT";
                    owner.SetState<ProcessTalkState<TotalVoteRewardMainState>>();
                }
                else
                {
                    Debug.Log("Finish TotalVoteRewardCheckState");
                    owner.scene_controller_.teachers.SetMainPanelPriority(102);
                    owner.SetState<ExitVoteSelectionState>();
                }
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Opens the arcana choices of the current total reward in the vote list in reward mode
        /// (second argument false) at depth 210, after the vote setup is ready.
        /// </summary>
        class TotalVoteRewardMainState : StateModule
        {
            public override void OnEnter()
            {
                GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);
                Debug.Log("SpecialEventState TotalVoteRewardMainState");
                state_machine.StartCoroutine(WaitForVoteObject());
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {
            }

            IEnumerator WaitForVoteObject()
            {
                SpecialEventState owner = state_machine.owner;
                SpecialEventMainButton main_button = owner.scene_controller_.main_button;
                // Same is_init_vote wait as the vote selection screen.
                while (!main_button.is_init_vote)
                {
                    yield return 0;
                }

                List<Academy.Arcana.ArcanaData> get_arcana_list = new List<Academy.Arcana.ArcanaData>();
                // Reward choices are built with CreateArcanaData from the reward's arcana ids,
                // where the vote list uses GetArcanaData.
                foreach (API.EventVoteRewardArcanaData arcana in owner.current_total_reward_data_.arcanaList)
                {
                    get_arcana_list.Add(GameSystem.arcana_manager.CreateArcanaData(arcana.arcanaId));
                }

                get_arcana_list.Sort((a, b) =>
                {
                    return (a.suit - b.suit);
                });

                main_button.vote_arcana_book.SetDepth(201 + 9);
                main_button.OpenVoteSelection(get_arcana_list, false);
                yield return 0;
            }
        }

        /// <summary>
        /// Entry for picking a reward arcana: it checks the picked arcana against the current
        /// reward's choices, keeps that entry's id and asks for confirmation.
        /// </summary>
        public class DecisionTotalVoteRewardSelectionState : StateModule
        {
            public override void OnEnter()
            {
                SpecialEventState owner = state_machine.owner;
                SpecialEventMainButton main_button = owner.scene_controller_.main_button;
                VoteArcanaList vote_book = main_button.vote_arcana_book;

                // Finds the choice whose arcanaId matches the book's selected arcana; with
                // duplicates the first match is used.
                API.EventVoteRewardArcanaData rewardArcana = owner.current_total_reward_data_.arcanaList.Find(p => p.arcanaId == vote_book.select_arcana_id);
                if (null != rewardArcana)
                {
                    // The reward entry's own id is stored, not the arcana id, and
                    // TotalVoteRewardAPIState sends it as rewardId.
                    owner.decided_total_reward_id_ = rewardArcana.id;
                    vote_book.SetActiveListCollider(false);
                    vote_book.SetDepth(100);
                    main_button.OpenPop(false);
                    owner.scene_controller_.teachers.SetMainPanelPriority(true);
                    owner.talk_data_.talkable_state_ = true;
                    owner.talk_data_.auto_close_ = false;
                    owner.talk_data_.selectable_ = true;
                    owner.talk_data_.yesnotable_ = false;
                    owner.talk_data_.select_reverse_ = false;
                    owner.talk_data_.select_backtype_ = 1;     //×ボタンで戻る
                    owner.talk_data_.visible_select_now_amethyst_ = false;
                    owner.talk_data_.active_main_in_animation_ = true;
                    owner.talk_data_.show_use_amethyst_num_ = 0;
                    owner.talk_data_.talk_text_bank_base_ = "EVENT_VOTE_ACHIEVED_CONFIRM";
                    owner.SetState<ProcessTalkState<ReconfirmTotalVoteRewardSelectionState>>();
                }
                else
                {
                    // A selection outside the current reward's choices ends the vote flow.
                    Debug.LogError("unauthorized data");
                    owner.SetState<ExitVoteSelectionState>();
                }
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {

            }
        }

        /// <summary>
        /// Reads the reward confirmation: Yes calls the exchange API; No raises the book back to
        /// depth 210 and, after the teacher out-animation, reopens the same reward's choices.
        /// </summary>
        class ReconfirmTotalVoteRewardSelectionState : StateModule
        {
            public override void OnEnter()
            {
                SpecialEventMainButton main_button = state_machine.owner.scene_controller_.main_button;
                main_button.ClosePop();
                if (state_machine.owner.talk_data_.select_result_)
                {
                    state_machine.owner.SetState<TotalVoteRewardAPIState>();
                }
                else
                {
                    main_button.vote_arcana_book.SetDepth(201 + 9);
                    state_machine.owner.scene_controller_.balloon_obj.CloseBalloon();
                    
                    SpecialEventTeachers teachers = state_machine.owner.scene_controller_.teachers;
                    teachers.StartAnimationMain(0, OnEndAnimation);
                }
            }

            public override void OnProc()
            {

            }

            public override void OnExit()
            {

            }

            /// <summary>
            /// The current reward stays in current_total_reward_data_, so the reopened list offers
            /// the same choices; it is not put back into the pending list.
            /// </summary>
            public void OnEndAnimation()
            {
                GameSystem.button_controller.BackLayer();
                state_machine.owner.scene_controller_.balloon_obj.Close();
                state_machine.owner.SetState<TotalVoteRewardMainState>();
            }
        }

        /// <summary>
        /// Exchanges the chosen total vote reward by rewardId and keeps the returned bonus data for
        /// the result popup.
        /// </summary>
        class TotalVoteRewardAPIState : StateModule
        {
            bool enabled_exit_vote_popup_;
            bool enabled_code70000_popup_;
            bool enabled_failure_popup_;
            bool enabled_reset_popup_;

            public override void OnEnter()
            {
                // Old bonus data is cleared so a failed exchange cannot show an earlier reward.
                state_machine.owner.event_special_bonus_data_ = null;
                AgainAPI();
            }

            public override void OnProc()
            {
                if (enabled_code70000_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<Code70000State>();
                }
                else if (enabled_failure_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    AgainAPI();
                }
                else if (enabled_exit_vote_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<ExitVoteSelectionState>();
                }
                else if (enabled_reset_popup_ && !state_machine.owner.scene_controller_.active_event_popup)
                {
                    state_machine.owner.SetState<ResetState>();
                }
            }

            public override void OnExit()
            {

            }

            void AgainAPI()
            {
                enabled_failure_popup_ = false;
                GameSystem.scene_manager.ActiveLoadingIcon(true);
                API.EventVoteSpRewardAPI api = new API.EventVoteSpRewardAPI(state_machine);
                API.EventVoteSpRewardAPI.Request postParam = new API.EventVoteSpRewardAPI.Request();
                postParam.rewardId = state_machine.owner.decided_total_reward_id_;
                api.SetPostParam(postParam);
                state_machine.StartCoroutine(Request<API.EventVoteSpRewardAPI.Request, API.EventSpecialBonus>(api));
            }

            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess(in_response);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                state_machine.owner.event_special_bonus_data_ = in_response as API.EventSpecialBonus;
                // The chosen id is cleared once used, so a later request cannot send it again.
                state_machine.owner.decided_total_reward_id_ = 0;
                state_machine.owner.SetState<ResultTotalVoteRewardState>();
            }

            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure(in_response);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                if (in_response.code != 0)
                {
                    switch (in_response.code)
                    {
                        case 70000:     //投票イベント外
                        case 70001:     //投票data取得失敗
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_code70000_popup_ = true;
                            break;
                        case 20041:
                        case 20111:
                        case 20112:
                            state_machine.owner.ShowPopup(in_response.code);
                            break;
                        // 20120 resets the scene while the pending reward list remains, so
                        // AfterSetupState sends the player back into the exchange.
                        case 20120:     //更新待ち状態
                            //最初のシーンに戻る
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_reset_popup_ = true;
                            break;
                        // Retry limit and already-exchanged codes both end the vote flow, clearing
                        // all pending rewards.
                        case 20121:     //リトライ超過
                        case 30003:     //交換済み
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_exit_vote_popup_ = true;
                            break;
                        default:
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_failure_popup_ = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the exchanged reward's name, dims the screen again and logs type 75 before the
        /// next reward is checked.
        /// </summary>
        class ResultTotalVoteRewardState : StateModule
        {
            public override void OnEnter()
            {
                state_machine.StartCoroutine(Sync());
            }

            public override void OnProc()
            {
            }

            public override void OnExit()
            {
            }

            public IEnumerator Sync()
            {
                string text = string.Empty;
                text = state_machine.owner.GetEventTextBack("EVENT_VOTE_ACHIEVED_REWARD_INFO");
                // The tag match check skips formatting when the text is missing; otherwise {0}
                // gets the first present's name, or an empty string when there is no bonus data.
                if (text != "EVENT_VOTE_ACHIEVED_REWARD_INFO")
                {
                    API.EventSpecialBonus bonus_data = state_machine.owner.event_special_bonus_data_;
                    if (null != bonus_data)
                    {
                        text = string.Format(text, bonus_data.presentList[0].rewardName);
                    }
                    else
                    {
                        text = string.Format(text, string.Empty);
                    }
                }

                AtomAudioPlayer.Play("EVENT_REWARD_POPUP", false, false);
                state_machine.owner.scene_controller_.SetPopup(text);
                while (state_machine.owner.scene_controller_.active_event_popup)
                    yield return 0;

                // The black panel is put back before the log call, so the next reward talk or the
                // exit starts over the same dim background.
                GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);

                //最初に戻るのではなく、currentを取得するためにCSLogAPIの後ここに行く
                state_machine.owner.csLogType = 75;
                // Goes back to TotalVoteRewardCheckState, which takes the next reward or ends the
                // flow.
                state_machine.SetState<CSLogAPIState<TotalVoteRewardCheckState>>();
            }
        }


        #endregion
        #endregion

        #region Structure

        /// <summary>
        /// Value type shared through the owner's talk_data_: states set the fields they need and
        /// enter ProcessTalkState, which works on a copy and writes back only select_result_ and
        /// the fields it resets at its end.
        /// </summary>
        struct TalkSetting
        {
            /// <summary>台詞を聞かせる状態</summary>
            public bool talkable_state_;
            /// <summary>表示が終わったら自動でバルーンを閉じる</summary>
            public bool auto_close_;
            /// <summary>バルーンを閉じるか</summary>
            public bool auto_close_balloon_;
            /// <summary>質問に答えれる状態</summary>
            public bool selectable_;
            /// <summary>質問に答えれる状態(Yesnoアイコン)</summary>
            public bool yesnotable_;
            /// <summary>選択ボタンの並びを逆にする</summary>
            public bool select_reverse_;
            /// <summary>選択結果</summary>
            public bool select_result_;
            /// <summary>[Selectable]戻りフラグの種類(off = 0 , main = 1 , battle = 2 )</summary>
            public int select_backtype_;
            /// <summary>メインの先生出現アニメーションの有無</summary>
            public bool active_main_in_animation_;
            /// <summary>バトルの先生出現アニメーションの有無</summary>
            public bool active_battle_in_animation_;
            /// <summary>メインの先生消失アニメーションの有無</summary>
            public bool active_main_out_animation_;
            /// <summary>バトルの先生消失アニメーションの有無</summary>
            public bool active_battle_out_animation_;
            /// <summary>[Selectable]総数行の有無</summary>
            public bool visible_select_now_amethyst_;
            /// <summary>[Selectable]使用ジュエル数変数</summary>
            public int show_use_amethyst_num_;
            /// <summary>会話パラメータ</summary>
            public object[] talk_text_params_;
            /// <summary>チケットを使うか(true = チケット , false = アメシスト )</summary>
            public bool is_useBattleTicket;
            /// <summary>会話するテキストの場所</summary>
            public string talk_text_bank_base_;
        }
        #endregion

    }

}
