/*
 * Drives the special event scene. Initialize derives the event number from the current banner URL,
 * sets up the header, BGM and launcher, binds the five buttons, and initializes the save-data
 * singleton and the child objects. The Setup coroutine then loads the event settings, textures,
 * main-button choice, effect bundle, battle availability and teachers, in that order, because the
 * later steps read settings_. Button handlers pass the work to the SpecialEventState machine,
 * while popups and the web view are handled here. ChangeScene releases the children and unloads
 * the effect bundle; Final saves the event data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Academy;
using Academy.Common;
using static Academy.Common.ExternalData;
using Academy.Launcher;
using Academy.Story;
using Academy.UI;
using LitJson;

using ButtonDelegate = Academy.UI.ButtonTemplate.DelegateFlag;

namespace Academy.SpecialEvent
{
    public class SpecialEventController : SceneControllerBase
    {
        /// <summary>
        /// The event number is written with two digits, so event 7 gives setting_data_07.json.
        /// </summary>
        public const string SettingFileNameFmt = "setting_data_{0:00}.json";
        public const int BattlePrice = 500;
        /// <summary>
        /// Event numbers that LoadEventData treats specially: 3 keeps beginner settings but takes
        /// arcanaInfo from its file, and 5 uses beginner settings only.
        /// </summary>
        public const int v116SpPrintEventNumber = 3;
        public const int v120SpPrintEventNumber = 5;

        // Cpk からロードするエフェクト用のBundle
        AssetBundle asset_bundle_;

        [SerializeField] SpecialEventState state_;
        [SerializeField] SpecialEventTextureManager manager_;
        [SerializeField] UIPanel main_button_panel_;
        [SerializeField] SpecialEventMainButton main_button_;
        [SerializeField] SetBinderTexture title_tex_;
        [SerializeField] SetBinderTexture background_tex_;
        [SerializeField] SetBinderTexture event_button_tex_;
        [SerializeField] DecisionButton event_story_button_;
        [SerializeField] DecisionButton event_rule_button_;
        [SerializeField] DecisionButton event_battle_button_;
        [SerializeField] DecisionButton get_reward_button_;
        [SerializeField] DecisionButton special_print_button_;
        [SerializeField] UILabel ticket_num_;
        [SerializeField] UILabel rest_recovary_01_;
        [SerializeField] UILabel rest_recovary_02_;
        [SerializeField] UILabel rest_recovary_value_;
        [SerializeField] SpecialEventRuleObject special_rule_obj_;
        [SerializeField] SpecialEventBalloonObject balloon_obj_;
        [SerializeField] SpecialEventTeachers teachers_;
        [SerializeField] SpecialEventSelectables selectables_;
        [SerializeField] SpecialEventYesnotables yesnotables_;
        [SerializeField] Transform button_effect_root_;
        [SerializeField] UISprite decorate_sprite_;

        WebViewController web_view_obj_;
        GameObject button_effect_;
        GameObject ticket_game_object_;
        UISprite get_reward_sprite_;
        UISprite special_print_sprite_;

        int event_number_;
        DateTime now_date_;
        SpecialEventExternalData save_data_;
        SpecialEventSettingData settings_;
        ArcanaInfo current_arcana_info_;
        API.BannerInformationData current_banner_info_;

        public int event_number {
            get { return event_number_; }
        }
        /// <summary>
        /// Only event number 1 counts as non-season; an unresolved number 0 counts as a season
        /// event.
        /// </summary>
        public bool is_season_event {
            get { return event_number_ != 1; }
        }
        public bool active_event_popup { get; private set; }

        public SpecialEventTextureManager manager { get { return manager_; } }
        public UIPanel main_button_panel { get { return main_button_panel_; } }
        public SpecialEventBalloonObject balloon_obj { get { return balloon_obj_; } }
        public SpecialEventTeachers teachers { get { return teachers_; } }
        public SpecialEventSelectables selectables { get { return selectables_; } }
        public SpecialEventYesnotables yesnotables { get { return yesnotables_; } }
        public GameObject button_effect { get { return button_effect_; } }
        public SpecialEventMainButton main_button { get { return main_button_; } }

        public SpecialEventExternalData savedata { get { return save_data_; } }
        public SpecialEventSettingData settings { get { return settings_; } }
        public ArcanaInfo arcana_info { get { return current_arcana_info_; } }

        /// <summary>
        /// Vote totals live on the state machine's owner; these properties pass reads and writes
        /// through to it.
        /// </summary>
        public API.EventVoteRewards current_total_reward { get { return state_.owner.current_total_reward_data_; } }

        public int vote_total_num {
            get { return state_.owner.vote_total_num_; }
            set { state_.owner.vote_total_num_ = value; }
        }

        int default_main_button_depth_;

        public bool active_unique_button { get { return main_button_.active_button; } }

        public override void Initialize()
        {
            base.Initialize();
            event_number_ = 0;

            // Indexes the user's banner list with the index chosen before the scene was entered.
            // If the URL is empty or unmatched, event_number_ stays 0, an error is logged and
            // initialization carries on with 0.
            current_banner_info_ = GameSystem.user.banner_info[AppGameData.temporary.current_event_banner_index_];
            if (!string.IsNullOrEmpty(current_banner_info_.url))
            {
                event_number_ = EventsReplaceList.GetEventNumber(current_banner_info_.url);
                Debug.LogFormat("EventNo.{0}, URL : {1}", event_number_, current_banner_info_.url);
            }
            if (event_number_ == 0) Debug.LogError("not found event number!");

            // Captured once. Setup uses it to pick the arcana info, so a session that crosses
            // midnight keeps its starting date.
            now_date_ = DateTime.Now;

            CRI.AtomAudioPlayer.PlayBGM("BGM_SPECIAL_EVENT", true);
            GameSystem.header.SetBackButton( OnHeaderBackButton, 0 );
            GameSystem.header.PageTitleDelete();
            GameSystem.launcher.time_line.ResetAll();

            if(is_season_event)
            {
                GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.SeasonEvents);
            }
            else
            {
                GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.SeasonEvents);
            }

            GameSystem.fade_controller.BackOff();

            event_story_button_.SetDelegate(OnStoryButton);
            event_rule_button_.SetDelegate(OnRuleButton);
            event_battle_button_.SetDelegate(OnBattleButton);
            get_reward_button_.SetDelegate(OnGetRewardButton);
            special_print_button_.SetDelegate(OnSpPrintButton);

            PoolCreate(this.GetType().ToString(), gameObject, false);

            // Remembered so that Setup can restore the main button panel depth in the special
            // print branch.
            default_main_button_depth_ = main_button_panel.depth;

            get_reward_sprite_ = get_reward_button_.GetComponent<UISprite>();
            special_print_sprite_ = special_print_button_.GetComponent<UISprite>();

            // This is the ticket label's parent, so toggling it shows or hides the whole ticket
            // display.
            ticket_game_object_ = ticket_num_.transform.parent.gameObject;

            // 初期化
            save_data_ = SpecialEventExternalData.Instance;
            // Finds or creates the stored record for this event, which current_event_data then
            // exposes to Setup.
            save_data_.SetupCurrentEventData(event_number_);
            manager_.Initialize();
            teachers_.Initialize();
            special_rule_obj_.Initialize(this);
            balloon_obj_.Initialize(teachers_);
            selectables_.Initialize();
            yesnotables_.Initialize();
        }

        /// <summary>
        /// Writes the event save data to storage before dropping the references.
        /// </summary>
        public override void Final()
        {
            base.Final();

            manager_.Final();
            save_data_.Save();

            state_ = null;
            manager_ = null;
            main_button_panel_ = null;
            ticket_num_ = null;
            button_effect_root_ = null;
            ticket_game_object_ = null;
            get_reward_sprite_ = null;
            special_print_sprite_ = null;
            save_data_ = null;
            settings_ = null;
            current_arcana_info_ = null;
            current_banner_info_ = null;
        }

        /// <summary>
        /// Clears the web view and every button delegate, releases the child objects and destroys
        /// the effect instance. Unload(true) also unloads the objects loaded from the bundle. Child
        /// references are nulled only after their Release calls.
        /// </summary>
        public override void ChangeScene()
        {
            base.ChangeScene();

            DeleteWebview();
            main_button_.Clear();
            event_story_button_.DelegateClear();
            event_rule_button_.DelegateClear();
            event_battle_button_.DelegateClear();
            get_reward_button_.DelegateClear();
            special_print_button_.DelegateClear();

            special_rule_obj_.Release();
            balloon_obj_.Release();
            teachers_.Release();
            selectables_.Release();
            yesnotables_.Release();

            if (button_effect_ != null) Destroy(button_effect_);
            if (asset_bundle_ != null) asset_bundle_.Unload(true);

            main_button_ = null;
            event_story_button_ = null;
            event_rule_button_ = null;
            event_battle_button_ = null;
            get_reward_button_ = null;
            special_print_button_ = null;
            special_rule_obj_ = null;
            balloon_obj_ = null;
            teachers_ = null;
            selectables_ = null;
            yesnotables_ = null;
            button_effect_ = null;
            asset_bundle_ = null;

            AllDespown();
        }

        /// <summary>
        /// LoadEventData must finish first, because LoadAtlas and every later step read settings_.
        /// </summary>
        public IEnumerator Setup()
        {
            string filename = string.Empty;

            // ロード開始
            // イベントデータの確定
            yield return StartCoroutine(LoadEventData());

            // 画像のロード開始
            yield return StartCoroutine(LoadAtlas());

            if (settings_.spPrintFlag)
            {
                save_data_.CheckSpecialPrintParam(event_number_);

                main_button_panel.depth = default_main_button_depth_;

                rest_recovary_value_.transform.parent.gameObject.SetActive(true);
                rest_recovary_01_.text = GetEventTextBack("EVENT_REST_SP_PRINT_RECOVERY01");
                rest_recovary_02_.text = GetEventTextBack("EVENT_REST_SP_PRINT_RECOVERY02");
                rest_recovary_value_.text = GameSystem.user.user_info.eventSpRecovaryRest.ToString();

                // True only when every daily print entry has achieved equal to 1; for an empty
                // print list, TrueForAll returns true.
                var all_clear_print = GameSystem.daily_print.api_print_data.print.TrueForAll(p => p.achieved == 1);

                // active_button only chooses between the enabled and the disabled sprite names
                // below; the button itself is shown either way.
                bool active_button = all_clear_print && !save_data_.current_event_data.gotTodayEventReward;
                // A print drawn today with its reward still uncollected shows the reward button.
                // Otherwise the print button is shown, dimmed if a print was already drawn today.
                bool have_sp_print = save_data_.HasTodaySpecialPrint(event_number_);
                if(have_sp_print)
                {
                    ActiveMainButton(EventButtonType.kEventButtonTypeReward);
                    // HasTodaySpecialPrint already implies a print today, so this step leaves
                    // active_button unchanged.
                    active_button &= save_data_.IsGotTodaySpecialPrint(event_number_);
                    get_reward_sprite_.spriteName = active_button ? "Events_btn_03" : "Events_btn_05";
                }
                else
                {
                    ActiveMainButton(EventButtonType.kEventButtonTypePrint);
                    active_button &= !save_data_.IsGotTodaySpecialPrint(event_number_);
                    special_print_sprite_.spriteName = active_button ? "Events_btn_02" : "Events_btn_04";
                }
            }
            else
            {
                rest_recovary_value_.transform.parent.gameObject.SetActive(false);
                // A non-empty function name in buttonInfo turns on the unique main button, which
                // sends taps to OnMainButton and runs its own Setup.
                if(settings_.buttonInfo.function != string.Empty)
                {
                    ActiveMainButton(EventButtonType.kEventButtonTypeUnique);
                    main_button_.SetDelegate(OnMainButton);
                    yield return StartCoroutine(main_button_.Setup(this));
                }
                else
                {
                    ActiveMainButton(EventButtonType.kEventButtonTypeNone);
                    main_button_.SetDelegate(null);
                }
            }

            yield return StartCoroutine(LoadEffectAssetBundle());

            decorate_sprite_.gameObject.SetActive(settings_.festivalFlag);

            // Null when no arcana entry matches now_date_, which hides the battle button's parent
            // and the ticket display.
            current_arcana_info_ = settings_.GetArcanaInfo(now_date_);
            bool enabled_battle = (current_arcana_info_ != null);

            event_battle_button_.transform.parent.gameObject.SetActive(enabled_battle);
            ticket_game_object_.SetActive(enabled_battle);

            if(enabled_battle)
            {
                var text = GetEventTextBack("EVENT_BATTLE_TICKET_NUM");
                // The ticket count is formatted into the text only when the lookup returned
                // something other than the bare tag.
                if(text != "EVENT_BATTLE_TICKET_NUM")
                {
                    var ticket_num = GameSystem.user.item_data.event_battle_ticket;
                    text = string.Format(text, ticket_num);
                }
                ticket_num_.text = text;

                yield return StartCoroutine( event_button_tex_.LoadTexture(arcana_info.banner, p =>
                {
                    p.Apply();
                }));
            }

            manager_.Setup();
            yield return StartCoroutine(teachers_.Setup(settings_.leftChara, settings_.rightChara));

        }

        /// <summary>
        /// Shows at most one of the reward, print and unique buttons; None hides all three.
        /// </summary>
        void ActiveMainButton(EventButtonType type)
        {
            bool active_print = type == EventButtonType.kEventButtonTypePrint;
            bool active_reward = type == EventButtonType.kEventButtonTypeReward;
            bool active_unique = type == EventButtonType.kEventButtonTypeUnique;

            get_reward_button_.gameObject.SetActive(active_reward);
            special_print_button_.gameObject.SetActive(active_print);

            main_button_.gameObject.SetActive(active_unique);
        }

        public IEnumerator SetActiveUniqueButton(bool base_active)
        {
            yield return StartCoroutine(main_button_.SetActiveButton(base_active));
        }

        /// <summary>
        /// Does nothing while a web view already exists. Closing the view calls OnCloseWebview,
        /// which deletes it and resets the button flags.
        /// </summary>
        public void CreateWebview(string url)
        {
            if(web_view_obj_ == null) {
                web_view_obj_ = GameSystem.CreateWebView();
                web_view_obj_.Init(true);
                web_view_obj_.close_call_back = OnCloseWebview;
                web_view_obj_.LoadURL(url);
                web_view_obj_.Draw(true);
                web_view_obj_.MoveButtonActive(true);
            }
        }

        void DeleteWebview()
        {
            if( web_view_obj_ != null ){
                // The callback is cleared first so that deleting the view does not call back into
                // OnCloseWebview.
                web_view_obj_.close_call_back = null;
                GameSystem.DeleteWebView();
                web_view_obj_ = null;
            }
        }

        /// <summary>
        /// Loads the button effect once per scene and returns at once if it already exists.
        /// </summary>
        IEnumerator LoadEffectAssetBundle()
        {
            if (button_effect_ != null) yield break;

            string cpk_name = "SpecialEventEffect_Android.cpk";
            string effect_name = "ef_events_button";

            // Retries the load on each pass until a bundle comes back, so a bundle that never
            // loads keeps this coroutine waiting.
            while (asset_bundle_ == null)
            {
                yield return StartCoroutine(EffectForAssetBundle.LoadAssetBundle(GameSystem.binder, this, cpk_name, effect_name, ab => asset_bundle_ = ab));
            }

            var request_asset = asset_bundle_.LoadAssetAsync(effect_name + ".prefab");
            while (!request_asset.isDone) yield return 0;
            GameObject obj = Instantiate(request_asset.asset) as GameObject;
            request_asset = null;
            obj.SetActive(false);

            Transform trans = obj.transform;
            trans.parent = button_effect_root_;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            // Cancels the root's world scale so the effect keeps unit world scale; a root with
            // lossy x of 0.0025 gives a local scale of 400. Only x is read, so the root is treated
            // as uniformly scaled.
            float scale = (1f / button_effect_root_.lossyScale.x);
            trans.localScale = Vector3.one * scale;

            button_effect_ = obj;
        }

        IEnumerator LoadEventData()
        {
            // The non-season event and event 5 use the built-in beginner settings and load no
            // file.
            if (!is_season_event || event_number_ == v120SpPrintEventNumber)
            {
                settings_ = SpecialEventSettingData.BeginnerData();
                yield break;
            }

            if (event_number_ == v116SpPrintEventNumber)
            {
                // Event 3 starts from beginner settings and copies only arcanaInfo from its file;
                // if the file is missing, the beginner settings stay as they are.
                settings_ = SpecialEventSettingData.BeginnerData();
                var file116 = string.Format(SettingFileNameFmt, event_number_);

                yield return StartCoroutine(GameSystem.binder.LoadFile(this, file116));
                if (!GameSystem.binder.load_files.ContainsKey(file116))
                {
                    Debug.LogError("setting file is not found.");
                    yield break;
                }
                var json116 = Encoding.UTF8.GetString(GameSystem.binder.load_files[file116]);
                var temp_settings = JsonMapper.ToObject<SpecialEventSettingData>(json116);
                GameSystem.binder.RemoveFile(file116);

                settings_.arcanaInfo = temp_settings.arcanaInfo;
                yield break;
            }

            var setting_filename = string.Format(SettingFileNameFmt, event_number_);

            yield return StartCoroutine(GameSystem.binder.LoadFile(this, setting_filename));

            if (!GameSystem.binder.load_files.ContainsKey(setting_filename))
            {
                // A missing file gives default settings, so the later steps still have an object
                // to read.
                settings_ = new SpecialEventSettingData();
                Debug.LogError("setting file is not found.");
                yield break;
            }

            var json = Encoding.UTF8.GetString(GameSystem.binder.load_files[setting_filename]);
            Debug.Log(json);
            settings_ = JsonMapper.ToObject<SpecialEventSettingData>(json);

            // Setup compares buttonInfo.function, so a null buttonInfo is replaced here by an
            // empty default.
            if(settings_.buttonInfo == null) {
                Debug.LogWarning("buttonInfo param is null.");
                settings_.buttonInfo = new SettingButton(string.Empty, string.Empty, string.Empty, 0, 0);
            }

            // Frees the loaded bytes from the binder once they have been parsed.
            GameSystem.binder.RemoveFile(setting_filename);
        }

        /// <summary>
        /// Loads the title and background textures, then finds every UISprite in the scene whose
        /// atlas is null and has it set its atlas from its own name. It ends by waiting one frame.
        /// </summary>
        IEnumerator LoadAtlas()
        {
            yield return StartCoroutine( title_tex_.LoadTexture(settings_.title, p => p.Apply()) );
            yield return StartCoroutine( background_tex_.LoadTexture(settings_.background, p => p.Apply()));

            // 使用しているUISpriteを全て列挙して、テクスチャの指定抜けを補填する
            var active_ui_sprites = new List<UISprite>(FindObjectsOfType<UISprite>());
            // アトラステクスチャのアタッチが外れているもののみアトラスをアタッチする
            active_ui_sprites.FindAll(p => p.atlas == null).ForEach(ui_sprite => ui_sprite.SetAtlasFromName());

            yield return 0;
        }

        public void SetPopup(string text)
        {
            // Puts a dim black overlay behind the popup. active_event_popup stays true until
            // OnClosePopup removes the overlay and clears the flag.
            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f, 0);
            GameSystem.popup_manager.SetPopup(0, new Vector2(600, 350), true, false, text, null, null, null, true, 400, OnClosePopup);
            active_event_popup = true;
        }

        public void SetApiErrorPopup(int code)
        {
            // Uses the same overlay and close handling as SetPopup, with the popup chosen from the
            // API error code.
            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f, 0);
            API.ErrorCodeList.ErrorCodePopup(code, 400, null, OnClosePopup, 100, null);
            active_event_popup = true;
        }

        /// <summary>
        /// Looks up a tag in the Event table; an empty or null result is logged and returned as an
        /// empty string.
        /// </summary>
        public string GetEventTextBack(string tag)
        {
            var text = string.Empty;
            text = GameTextBank.GameTextList.GetTable("Event", tag).text;
            if(string.IsNullOrEmpty(text)) {
                Debug.LogWarning("GameTextList is not exist tag : " + tag);
                text = string.Empty;
            }
            return text;
        }

        void OnClosePopup(int flag)
        {
            GameSystem.fade_controller.BackOff();
            active_event_popup = false;
        }

        /// <summary>
        /// The vote handlers only switch the state machine; the states themselves do the work.
        /// </summary>
        public void OnVoteDicisionButton(int flag)
        {
            GameSystem.button_controller.NextLayer();
            state_.SetState<SpecialEventState.DecisionVoteSelectionState>();
        }

        public void OnVoteBackButton(int flag)
        {
            GameSystem.button_controller.OutButtonFlagAll();
            state_.SetState<SpecialEventState.ExitVoteSelectionState>();
        }

        public void OnVoteSpRewardDicisionIcon(int flag)
        {
            state_.SetState<SpecialEventState.DecisionVoteSpRewardState>();
        }

        public void OnVoteTotalRewardDicisionIcon(int flag)
        {
            state_.SetState<SpecialEventState.DecisionTotalVoteRewardSelectionState>();
        }

        /// <summary>
        /// Coming back from ArcanaBattle or Story goes to MyRoom; any other previous scene is
        /// returned to directly.
        /// </summary>
        void OnHeaderBackButton(int flag)
        {
            GameSystem.header.BackButtonAnimation(false, () => GameSystem.header.ResetBackButton());

            var before_scene_id = GameSystem.scene_manager.before_scene_id;
            if(before_scene_id == (int)SceneName.ArcanaBattle) {
                GameSystem.scene_manager.NextScene((int)SceneName.MyRoom);
            }
            else if(before_scene_id == (int)SceneName.Story) {
                GameSystem.scene_manager.NextScene((int)SceneName.MyRoom);
            }
            else {
                GameSystem.scene_manager.NextScene(GameSystem.scene_manager.before_scene_id);
            }
        }

        /// <summary>
        /// Records the event number for the story scene before switching to it.
        /// </summary>
        void OnStoryButton(int flag)
        {
            GameSystem.button_controller.OutButtonFlagAll();
            StoryManager.SetSpecialEventStory(event_number_);
            GameSystem.scene_manager.NextScene((int)SceneName.Story);
        }

        void OnRuleButton(int flag)
        {
            GameSystem.button_controller.OutButtonFlagAll();
            special_rule_obj_.Open();
        }

        /// <summary>
        /// Each handoff calls OutButtonFlagAll first; ResetButtonFlagAll in OnCloseWebview is the
        /// only reset in this class.
        /// </summary>
        void OnBattleButton(int flag)
        {
            GameSystem.button_controller.OutButtonFlagAll();
            state_.SetState<SpecialEventState.ProcessEventBattleState>();
        }

        void OnSpPrintButton(int flag)
        {
            GameSystem.button_controller.OutButtonFlagAll();
            state_.SetState<SpecialEventState.ProcessAgainSpecialPrintState>();
        }

        void OnGetRewardButton(int flag)
        {
            GameSystem.button_controller.OutButtonFlagAll();
            state_.SetState<SpecialEventState.ProcessSpecialEventBonusState>();
        }

        void OnMainButton(int flag)
        {
            GameSystem.button_controller.OutButtonFlagAll();
            state_.SetState<SpecialEventState.StartVoteSelectionState>();
        }

        enum EventButtonType
        {
            kEventButtonTypeNone,
            kEventButtonTypePrint,
            kEventButtonTypeReward,
            kEventButtonTypeUnique,
        }

        /// <summary>
        /// Runs Final before the base teardown, so the event data is saved when the object is
        /// destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            Final();
            base.OnDestroy();
        }

        void OnCloseWebview(){
            DeleteWebview();
            GameSystem.button_controller.ResetButtonFlagAll();
        }
    }
}
