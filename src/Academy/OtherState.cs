/*
 * Runs the "Other" menu screen as a finite state machine in which each nested StateModule class
 * handles one step: loading, the idle menu, option loading and saving, purchase history, notices,
 * presents, profile, a warning, and web pages. The MonoBehaviour hooks start InitState, which
 * loads textures and binds the menu buttons, then fades in, passes through MajorArcanaState and
 * settles in MainState. Most button handlers push a button layer, clear the button delegates and
 * disable the header buttons before they switch to a sub-state. Most sub-states end by setting
 * MainState, whose OnEnter binds the delegates again and re-enables the header once the button
 * list has slid back. Nested states reach shared data through state_machine.owner: the controller,
 * the option menu, the pooled prefabs, the current web view and current_state_.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CRI;

using Academy.UI;
using Academy.Arcana;

namespace Academy
{
    namespace Other
    {
        /// <summary>
        /// Inherits FSM.StateMachine parameterised on itself, so one object is both the machine and
        /// the owner. Because the state classes are nested here, they can read and write this
        /// class's private fields and call its private methods through state_machine.owner.
        /// </summary>
        public class OtherState : FSM.StateMachine<OtherState>
        {
            public string current_state
            {
                get { return current_state_; }
            }

            /// <summary>
            /// Stays empty until InitState.OnEnter stores its own type name.
            /// </summary>
            private string current_state_ = string.Empty;
            private OtherController controller;
            /// <summary>
            /// Set by CreateWebview and cleared by DeleteWebview; IsWebViewCreate reports whether
            /// it is currently non-null.
            /// </summary>
            private WebViewController webViewObject;

            /// <summary>
            /// Menu buttons assigned in the Unity Inspector. SetUpButtonDelegate binds each of them
            /// to one of the private handlers below, so every field must be assigned before
            /// InitState finishes loading.
            /// </summary>
            [SerializeField]
            private ButtonTemplate official_button_ = null;
            [SerializeField]
            private ButtonTemplate notice_button_ = null;
            [SerializeField]
            private ButtonTemplate present_button_ = null;
            [SerializeField]
            private ButtonTemplate school_guidanec_ = null;
            [SerializeField]
            private ButtonTemplate option_button_ = null;
            [SerializeField]
            private ButtonTemplate contact_button_ = null;
            [SerializeField]
            private ButtonTemplate inheriting_button_ = null;
            [SerializeField]
            private ButtonTemplate title_button_ = null;
            [SerializeField]
            private ButtonTemplate profile_button_ = null;
            [SerializeField]
            private ButtonTemplate buy_history_button_ = null;
            [SerializeField]
            private ButtonTemplate prophecy_rule_button_ = null;
            [SerializeField]
            private ButtonTemplate acceptable_use_policy_button_ = null;
            [SerializeField]
            private ButtonTemplate copyright_notation_button_ = null;

            /// <summary>
            /// Option panel. InitState hides it, OptionButton shows it, and OptionState's back
            /// button hides it again before the settings are saved.
            /// </summary>
            [SerializeField]
            private OptionMenu option_menu_ = null;
            /// <summary>
            /// Spawned from the scene controller's pool each time NoticeState is entered, and
            /// returned to the pool in NoticeState.OnExit.
            /// </summary>
            [SerializeField]
            private Transform notice_prefab_ = null;
            /// <summary>
            /// Spawned from the pool by PresentState, which also hands present_badge_ to the new
            /// PresentBox instance.
            /// </summary>
            [SerializeField]
            private Transform present_prefab_ = null;
            [SerializeField]
            private Academy.Common.PresentBadge present_badge_ = null;

            /// <summary>
            /// SetOwner(this) runs before any state is set, so state_machine.owner resolves inside
            /// every state. GetComponent searches only this GameObject, so OtherController must sit
            /// on the same object.
            /// </summary>
            protected override void onAwake() 
            {
                SetOwner(this);
                controller = GetComponent<OtherController>();
            }

            /// <summary>
            /// The controller is initialised first because InitState immediately uses
            /// controller.TextureLoad and buy_history_object.
            /// </summary>
            protected override void onStart()
            {
                controller.Initialize();
                SetState<InitState>();
            }

            protected override void onUpdate()
            {
                // The guard skips the call while no state has been set. Otherwise each frame runs
                // the active state's OnProc, which is how StartFadeInState,
                // ProfileStartFadeInState and ProfileEndFadeInState poll for a fade to end.
                if (mainState != null) {
                    mainState.OnProc();
                }
            }

            /// <summary>
            /// Teardown order matters. First the base release runs, then the active state's OnExit
            /// lets it stop requests, despawn pooled objects or delete a web view, then
            /// controller.Final runs. The button delegates are cleared while the references are
            /// still set, and only then are the fields nulled; nulling them first would make
            /// ButtonDelegateRelease dereference null.
            /// </summary>
            protected override void onRelease()
            {
                base.onRelease();

                mainState.OnExit();

                controller.Final();

                ButtonDelegateRelease();
                official_button_ = null;
                notice_button_ = null;
                present_button_ = null;
                option_button_ = null;
                contact_button_ = null;
                inheriting_button_ = null;
                title_button_ = null;
                profile_button_ = null;
                prophecy_rule_button_ = null;
                acceptable_use_policy_button_ = null;
                copyright_notation_button_ = null;

                option_menu_ = null;
                notice_prefab_ = null;
                present_prefab_ = null;

                // Resets the back button on the shared header, which OptionState and
                // BuyHistoryIdleState reassign while this screen is active.
                GameSystem.header.ResetBackButton();
            }

            /// <summary>
            /// Called by the menu handlers before they leave MainState, and again on release.
            /// Afterwards taps on the listed buttons stop reaching the handlers until
            /// SetUpButtonDelegate binds them again on the next MainState entry.
            /// </summary>
            public void ButtonDelegateRelease()
            {
                official_button_.DelegateClear();
                notice_button_.DelegateClear();
                present_button_.DelegateClear();
                option_button_.DelegateClear();
                contact_button_.DelegateClear();
                inheriting_button_.DelegateClear();
                title_button_.DelegateClear();
                profile_button_.DelegateClear();
                prophecy_rule_button_.DelegateClear();
                acceptable_use_policy_button_.DelegateClear();
                copyright_notation_button_.DelegateClear();
            }

            /// <summary>
            /// Wraps each handler in a ButtonTemplate.DelegateFlag and binds it to its button. It
            /// runs at the end of InitState's loading and on every MainState entry, so returning to
            /// the menu restores input after ButtonDelegateRelease. Handlers receive an int flag
            /// that most of them ignore.
            /// </summary>
            public void SetUpButtonDelegate()
            {
                official_button_.SetDelegate (new ButtonTemplate.DelegateFlag (OfficialButton));
                notice_button_.SetDelegate (new ButtonTemplate.DelegateFlag (NoticeButton));
                present_button_.SetDelegate (new ButtonTemplate.DelegateFlag (PresentButton));
                option_button_.SetDelegate (new ButtonTemplate.DelegateFlag (OptionButton));
                contact_button_.SetDelegate (new ButtonTemplate.DelegateFlag (ContactButton));
                inheriting_button_.SetDelegate (new ButtonTemplate.DelegateFlag (InheritingButton));
                title_button_.SetDelegate (new ButtonTemplate.DelegateFlag (TitleBackButton));
                profile_button_.SetDelegate (new ButtonTemplate.DelegateFlag (ProfileButton));
                school_guidanec_.SetDelegate (new ButtonTemplate.DelegateFlag (SchoolGuidanec));
                buy_history_button_.SetDelegate (new ButtonTemplate.DelegateFlag (PushBuyHistoryButton));
                prophecy_rule_button_.SetDelegate (new ButtonTemplate.DelegateFlag (ProphecyRuleButton));
                acceptable_use_policy_button_.SetDelegate (new ButtonTemplate.DelegateFlag (AcceptableUsePolicyButton));
                copyright_notation_button_.SetDelegate (new ButtonTemplate.DelegateFlag (CopyrightNotationButton));
            }

            /// <summary>
            /// True while a web view made by CreateWebview has not yet been removed by
            /// DeleteWebview. ContactState.OnExit uses it to decide whether there is a view to
            /// delete.
            /// </summary>
            public bool IsWebViewCreate()
            {
                return (webViewObject != null) ? true : false;
            }

            /// <summary>
            /// The three rule-page handlers share one sequence: push a button layer, drop the menu
            /// delegates, disable the header buttons, then enter the state that opens the URL.
            /// </summary>
            private void ProphecyRuleButton(int in_flag)
            {
                GameSystem.button_controller.NextLayer();
                ButtonDelegateRelease();

                HeaderActive(false);
                SetState<ProphecyRuleState>();
            }

            private void AcceptableUsePolicyButton(int in_flag)
            {
                GameSystem.button_controller.NextLayer();
                ButtonDelegateRelease();

                HeaderActive(false);
                SetState<AcceptableUsePolicyState>();
            }

            private void CopyrightNotationButton(int in_flag)
            {
                GameSystem.button_controller.NextLayer();
                ButtonDelegateRelease();

                HeaderActive(false);
                SetState<CopyrightNotationState>();
            }

            /// <summary>
            /// The state switch waits until cs_log_controller.CsLogConnectionStart invokes its
            /// callback; the numeric argument is passed through unchanged. OfficialState.OnExit
            /// pops the layer pushed here.
            /// </summary>
            private void OfficialButton(int flag)
            {
                GameSystem.button_controller.NextLayer();

                HeaderActive(false);
                ButtonDelegateRelease();

                owner.controller.cs_log_controller.CsLogConnectionStart(() => {
                    SetState<OfficialState>();
                }, 71);
            }

            /// <summary>
            /// Both move animations start with argument 1, but only list 0's completion is awaited.
            /// Its callback enters BuyHistoryConnectionState, so the request starts once list 0 has
            /// moved. BuyHistoryIdleState.BuyHistoryOpenEnd later pops the layer pushed here.
            /// </summary>
            private void PushBuyHistoryButton(int in_flag)
            {
                GameSystem.button_controller.NextLayer();

                HeaderActive(false);
                ButtonDelegateRelease();

                owner.controller.move_animation_list[1].StartAnimation(1);
                owner.controller.move_animation_list[0].StartAnimation(1, () => {

                    SetState<BuyHistoryConnectionState>();
                });
            }

            /// <summary>
            /// Leaves this screen for the BookShelf scene without changing state, pushing a layer
            /// or clearing delegates. The temporary book data (0, 1) and fix_book_shelf_scroll_ are
            /// written before NextScene is called.
            /// </summary>
            private void SchoolGuidanec(int in_flag)
            {
                AppGameData.temporary.last_select_book_data_ = new BookShelf.TemporaryLastBookData(0, 1);
                AppGameData.temporary.fix_book_shelf_scroll_ = true;

                GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.BookShelf);
            }

            /// <summary>
            /// The notice and present handlers push no layer and keep the delegates bound.
            /// NoticeState and PresentState call NextLayer in their own OnEnter instead.
            /// </summary>
            private void NoticeButton(int flag)
            {
                HeaderActive(false);
                SetState<NoticeState>();
            }

            private void PresentButton(int flag)
            {
                HeaderActive(false);
                SetState<PresentState>();
            }

            /// <summary>
            /// The option panel is activated before the list slides out. OptionLoadConnectionState
            /// starts once list 0's animation completes, and it fills the panel before OptionState
            /// shows it.
            /// </summary>
            private void OptionButton(int flag)
            {
                GameSystem.button_controller.NextLayer();
                ButtonDelegateRelease();

                HeaderActive(false);
                owner.option_menu_.gameObject.SetActive(true);
                owner.controller.move_animation_list[1].StartAnimation(1);
                owner.controller.move_animation_list[0].StartAnimation(1, () => {
                    SetState<OptionLoadConnectionState>();
                });
            }

            private void ContactButton(int flag)
            {
                GameSystem.button_controller.NextLayer();
                ButtonDelegateRelease();

                HeaderActive(false);
                SetState<ContactState>();
            }

            /// <summary>
            /// Leads to WarningState, which shows a warning text and, on OK, moves to
            /// RegistrationState.
            /// </summary>
            private void InheritingButton(int flag)
            {
                GameSystem.button_controller.NextLayer();
                ButtonDelegateRelease();

                HeaderActive(false);
                SetState<WarningState>();
            }

            /// <summary>
            /// ProfileStartFadeInState slides the list out and fades the screen before
            /// ProfileInitState opens the character detail.
            /// </summary>
            private void ProfileButton(int flag)
            {
                GameSystem.button_controller.NextLayer();
                ButtonDelegateRelease();

                HeaderActive(false);
                SetState<ProfileStartFadeInState>();
            }

            /// <summary>
            /// Stops the BGM here, before TitleState pushes a layer, fades the sound and loads the
            /// Title scene.
            /// </summary>
            private void TitleBackButton(int flag)
            {
                AtomAudioPlayer.StopBGM();
                SetState<TitleState>();
            }

            // ウェブビューの作成
            // url: 表示するURL
            // active: ボタン有無
            // in_end: 終了時に実行されるコールバック関数
            private void CreateWebview(string url, WebViewController.PushCallback in_end, bool in_active = false)
            {
                // Makes a new view through GameSystem, then initialises, loads and draws it.
                // Move-button visibility comes from in_active, which is false when omitted, and
                // in_end becomes close_call_back. The page states pass callbacks that call
                // DeleteWebview, or rely on OnExit, before returning to MainState.
                Debug.Log ("URL:" + url);
                webViewObject = GameSystem.CreateWebView();
                webViewObject.Init (true);
                webViewObject.LoadURL (url);
                webViewObject.Draw (true);
                webViewObject.MoveButtonActive (in_active);

                webViewObject.close_call_back = in_end;
            }

            // ウェブビューの作成
            // url: 表示するURL
            // java_script: 実行するJavaScript
            private void CreateWebview(string url, string java_script)
            {
                // This overload runs java_script after LoadURL and before Draw. It assigns no
                // close callback and leaves the move-button setting untouched.
                webViewObject = GameSystem.CreateWebView();
                webViewObject.Init (true);
                webViewObject.LoadURL (url);
                webViewObject.EvaluateJS(java_script);
                webViewObject.Draw (true);
            }

            // ウェブビューの削除
            private void DeleteWebview()
            {
                // GameSystem.DeleteWebView takes no argument and is not given webViewObject.
                // Clearing the field afterwards makes IsWebViewCreate return false.
                GameSystem.DeleteWebView();

                webViewObject = null;
            }

            // ヘッダーのボタンを有効にする
            // in_active: ヘッダーを有効にする
            private void HeaderActive(bool in_active)
            {
                // Toggles the print, PpRecovery and amethyst purchase header buttons together.
                // Handlers turn them off before leaving the menu, and MainState turns them on
                // after the list has slid back.
                GameSystem.header.PrintButtonActive (in_active);
                GameSystem.header.PpRecoveryButtonActive (in_active);
                GameSystem.header.AmethystBuyButtonActive (in_active);
            }

            /// <summary>
            /// Opens the acceptable use page, either in an in-app web view with its move button
            /// shown or in the system browser.
            /// </summary>
            public class AcceptableUsePolicyState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    state_machine.owner.current_state_ = GetType().Name;

                    URL url = URLList.GetUrl("UseRule");
                    string url_string = url.GetURL();

                    // Only ViewType.Webview opens in-app here, so any other view type goes to the
                    // external browser. The other page states test for Browser instead, which
                    // sends every non-Browser type to a web view.
                    if(url.GetViewType() == URL.ViewType.Webview) {

                        // Passes true so the view shows its move button. Closing the view runs
                        // this callback, which deletes the view before leaving the state.
                        state_machine.owner.CreateWebview(url_string, () => {

                            state_machine.owner.DeleteWebview();
                            // BackLayer undoes the NextLayer from the menu button before
                            // returning; the browser branch below does the same.
                            GameSystem.button_controller.BackLayer();
                            state_machine.SetState<MainState>();

                        }, true);

                    } else {

                        // Application.OpenURL hands the page to the system browser and does not
                        // wait, so the state returns to the menu at once.
                        Application.OpenURL(url_string);
                        GameSystem.button_controller.BackLayer();
                        state_machine.SetState<MainState>();
                    }
                }

                public override void OnExit()
                {
                }
            }

            /// <summary>
            /// Fetches amethyst balances and deposit history, stores them on the controller's
            /// BuyHistoryObject, then moves to BuyHistoryIdleState. OnExit calls RequestStop for
            /// the case where the state is left before a response arrives.
            /// </summary>
            public class BuyHistoryConnectionState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    API.GetAmethystAPI get_amethyst_api_ = new API.GetAmethystAPI(state_machine);

                    // Request is parameterised with the request and response types; the result
                    // comes back through the RequestSuccess and RequestFailure overrides below.
                    state_machine.StartCoroutine(Request<BaseAPIRequest, API.GetAmethystData>(get_amethyst_api_));
                }

                public override void OnExit()
                {
                    RequestStop();
                }

                protected override void RequestSuccess(BaseAPIResponse in_response)
                {
                    base.RequestSuccess(in_response);

                    API.GetAmethystData result = in_response as API.GetAmethystData;

                    BuyHistoryObject l_buy_history = state_machine.owner.controller.buy_history_object;
                    // "#,0" groups thousands and shows no decimals: 1234567 becomes "1,234,567"
                    // and 0 becomes "0". The Replace swaps the Arabic thousands separator, which
                    // some cultures produce, for a comma.
                    l_buy_history.toll_number = string.Format("{0:#,0}", result.hasPaidAmethyst).Replace("٬", ",");
                    l_buy_history.free_number = string.Format("{0:#,0}", result.hasFreeAmethyst).Replace("٬", ",");
                    // Kept on the object so BuyHistoryIdleState can build the list after the panel
                    // opens.
                    l_buy_history.deposit_data_list = result.deposit;

                    state_machine.SetState<BuyHistoryIdleState>();
                }

                protected override void RequestFailure(BaseAPIResponse in_response)
                {
                    base.RequestFailure(in_response);

                    // The popup receives the response code. The close handler below branches on
                    // in_response.code captured here, not on the flag the popup passes in.
                    API.ErrorCodeList.ErrorCodePopup(
                        in_response.code,
                        100,
                        null,
                        (int in_flag) => {

                            switch(in_response.code)
                            {
                                // Code -1 sets this same state again to repeat the request. Any
                                // other code slides the menu back with argument 0 and returns to
                                // MainState when list 0 finishes.
                                case -1:
                                    state_machine.SetState<BuyHistoryConnectionState>();
                                    break;

                                default:
                                    state_machine.owner.controller.move_animation_list[1].StartAnimation(0);
                                    state_machine.owner.controller.move_animation_list[0].StartAnimation(0, () => {
                                        state_machine.SetState<MainState>();
                                    });
                                    break;
                            }
                        },
                        100,
                        null
                    );
                }
            }

            /// <summary>
            /// Shows the purchase history panel filled by BuyHistoryConnectionState and installs a
            /// header back button that closes it.
            /// </summary>
            public class BuyHistoryIdleState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    BuyHistoryObject l_buy_history = state_machine.owner.controller.buy_history_object;
                    // BuyHistoryOpenEnd runs when the panel has finished opening.
                    l_buy_history.OpenBuyHistory(BuyHistoryOpenEnd);
                }

                public override void OnExit()
                {
                }

                private void BuyHistoryOpenEnd()
                {
                    // Pops the layer PushBuyHistoryButton pushed, now that the panel is open.
                    GameSystem.button_controller.BackLayer();

                    BuyHistoryObject l_buy_history = state_machine.owner.controller.buy_history_object;
                    // Rows come from deposit_data_list, which the connection state stored on the
                    // same object.
                    l_buy_history.CreateBuyHistoryList(l_buy_history.deposit_data_list);

                    state_machine.owner.HeaderActive(true);
                    // The back button pushes a new layer and disables the header buttons while the
                    // panel closes. BackButtonAnimation(1) plays here, while the (0) variant below
                    // runs when the button is installed. BuyHistoryCloseEnd pops this layer.
                    GameSystem.header.SetBackButton(
                        (int in_flag) => {
                            GameSystem.button_controller.NextLayer();
                            state_machine.owner.HeaderActive(false);
                            l_buy_history.CloseBuyHistory(BuyHistoryCloseEnd);
                            GameSystem.header.BackButtonAnimation(1);
                        }
                    );
                    GameSystem.header.BackButtonAnimation(0);
                }

                /// <summary>
                /// After the panel has closed, the menu slides back with argument 0. The back
                /// button's layer is popped only when list 0 finishes, right before MainState.
                /// </summary>
                private void BuyHistoryCloseEnd()
                {
                    OtherController l_controller = state_machine.owner.controller;
                    l_controller.move_animation_list[1].StartAnimation(0);
                    l_controller.move_animation_list[0].StartAnimation(0, ()=> {
                        GameSystem.button_controller.BackLayer();
                        state_machine.SetState<MainState>();
                    });
                }
            }

            /// <summary>
            /// Looks up the user's BRIDGE information first, because the contact URL is built from
            /// its nativeTagName, then opens that URL in the browser or in a web view.
            /// </summary>
            public class ContactState : FSM.StateMachine<OtherState>.StateModule
            {
                /// <summary>
                /// Holds the lookup response from RequestSuccess until OnExit clears it.
                /// </summary>
                API.BRIDGEUserInformation result;

                public override void OnEnter()
                {
                    API.BRIDGEPeopleGetAPI bridgepeoplegetapi = new API.BRIDGEPeopleGetAPI(state_machine);
                    state_machine.StartCoroutine(Request<BaseAPIRequest, API.BRIDGEUserInformation>(bridgepeoplegetapi));
                }

                public override void OnExit()
                {
                    // OpenWebview's close callback only changes state, so the web view is deleted
                    // here when the state exits.
                    if (state_machine.owner.IsWebViewCreate()) {
                        state_machine.owner.DeleteWebview();
                    }

                    result = null;
				}

                protected override void RequestSuccess(BaseAPIResponse in_response)
                {
                    base.RequestSuccess(in_response);

                    result = in_response as API.BRIDGEUserInformation;

                    Debug.Log("BridgeTagName:" + result.data.nativeTagName);
                    URL url = URLList.GetUrl("Contact");

                    // The response's nativeTagName is the third argument to GetURL. Browser opens
                    // externally and returns at once; any other view type goes through
                    // OpenWebview.
                    string url_string = url.GetURL(string.Empty, 80, result.data.nativeTagName);

                    if(url.GetViewType() == URL.ViewType.Browser) {

                        Application.OpenURL(url_string);
                        state_machine.SetState<MainState>();

                    } else {
                        
                        OpenWebview(url_string);
                    }
                }

                protected override void RequestFailure(BaseAPIResponse in_response)
                {
                    base.RequestFailure(in_response);
                    // FadeOn(0) stays on while the error popup is shown; CloseErrorPopup turns it
                    // off before choosing the next state.
                    GameSystem.fade_controller.FadeOn(0);

                    API.ErrorCodeList.ErrorCodePopup(
                        in_response.code,
                        550,
                        null,
                        CloseErrorPopup,
                        100,
                        null
                    );
                }

                /// <summary>
                /// Branches on the code the popup passes back. -1 repeats the lookup by setting
                /// this state again; any other value returns to MainState.
                /// </summary>
                private void CloseErrorPopup( int in_code )
				{
                    GameSystem.fade_controller.FadeOff();

                    switch(in_code)
                    {
                        case -1:
                            state_machine.SetState<ContactState>();
                            break;

                        default:
                            state_machine.SetState<MainState>();
                            break;
                    }
				}

                /// <summary>
                /// Passes true so the view shows its move button; the web view is deleted in
                /// OnExit, not in this callback.
                /// </summary>
                private void OpenWebview(string url)
                {
                    state_machine.owner.CreateWebview(url, () => {
                        state_machine.SetState<MainState>();
                    }, true);
                }
            }

            public class CopyrightNotationState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    state_machine.owner.current_state_ = GetType().Name;

                    URL url = URLList.GetUrl("CopyrightNotation");

                    if (url.GetViewType() == URL.ViewType.Browser) {

                        Application.OpenURL(url.GetURL());
                        state_machine.SetState<MainState>();

                    } else {
                        
                        state_machine.owner.CreateWebview(url.GetURL(), () => {

                            state_machine.owner.DeleteWebview();
                            state_machine.SetState<MainState>();

                        }, false);
                    }
                }

                public override void OnExit()
                {
                }
            }

            /// <summary>
            /// First state. It records its name and loads the background textures in a coroutine,
            /// with a button layer pushed for the duration.
            /// </summary>
            public class InitState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    GameSystem.button_controller.NextLayer();

                    state_machine.owner.current_state_ = GetType().Name;
                    state_machine.StartCoroutine (BgTextureLoad ());
                }

                public override void OnExit()
                {
                }

                /// <summary>
                /// Waits for the controller's TextureLoad coroutine to finish. It then hides the
                /// option panel, binds the button delegates and initialises the purchase history
                /// object, removes the loading icon and pops the layer from OnEnter.
                /// </summary>
                private IEnumerator BgTextureLoad()
                {
                    yield return state_machine.StartCoroutine(state_machine.owner.controller.TextureLoad());

                    state_machine.owner.option_menu_.gameObject.SetActive (false);

                    state_machine.owner.SetUpButtonDelegate();

                    BuyHistoryObject l_buy_history_obj = state_machine.owner.controller.buy_history_object;
                    l_buy_history_obj.Initialization();

                    GameSystem.scene_manager.ActiveLoadingIcon(false);
                    GameSystem.button_controller.BackLayer();

                    // When entered via the present button, the presents open directly after any
                    // running fade instead of going through StartFadeInState; PresentState then
                    // fades in by itself. The coroutine runs on the scene controller, not on this
                    // state machine.
                    if (AppGameData.temporary.is_present_button) {
                        GameSystem.scene_controller.StartCoroutine(PresentOpen());
                    } else {
                        state_machine.SetState<StartFadeInState>();
                    }
                }

                /// <summary>
                /// Waits one frame. Then, for each frame while a fade is running, it calls
                /// OutButtonFlagAll, and once the fade ends it enters PresentState.
                /// </summary>
                private IEnumerator PresentOpen()
                {
                    yield return true;

                    while(GameSystem.fade_controller.IsFade())
                    {
                        GameSystem.button_controller.OutButtonFlagAll();
                        yield return true;
                    }
                    state_machine.SetState<PresentState>();
                }
            }

            /// <summary>
            /// Idle menu. It records its name, binds all button delegates, sets the launcher
            /// information page and slides the list back in with argument 0.
            /// </summary>
            public class MainState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    state_machine.owner.current_state_ = GetType().Name;

                    state_machine.owner.SetUpButtonDelegate();

                    GameSystem.launcher.ChangeLauncherInformation (Launcher.Launcher.InfomationPage.Other);

                    OtherController l_controller = state_machine.owner.controller;
                    l_controller.move_animation_list[1].StartAnimation(0);
                    // When list 0 finishes, the header buttons come back and ResetButtonFlagAll
                    // runs. If CheckAlert returns true, the major arcana alert window also opens,
                    // with an empty close callback.
                    l_controller.move_animation_list[0].StartAnimation(0, ()=> {
                        state_machine.owner.HeaderActive(true);
                        GameSystem.button_controller.ResetButtonFlagAll();
                        if (GameSystem.instance.major_arcana_arert.CheckAlert()) {
                            GameSystem.instance.major_arcana_arert.OpenWindow (() => {
                            });
                        }
                    });
                }

                public override void OnExit()
                {
                }
            }

            /// <summary>
            /// Entered from StartFadeInState. It shows a popup about the user's major arcana when
            /// its HP is 0 and the stored pop flag is 1; otherwise it goes straight to MainState.
            /// </summary>
            public class MajorArcanaState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    MajorArcanaWinPopCheck();
                }

                public override void OnProc()
                {
                }

                public override void OnExit()
                {
                }

                private void MajorArcanaWinPopCheck()
                {
                    // A null result from LoadMajorArcanaPop falls back to a new MajorPopView, so
                    // the check below then reads that object's active_pop_.
                    GameSystem.MajorPopView l_data = GameSystem.instance.LoadMajorArcanaPop() ?? new GameSystem.MajorPopView();

                    if (GameSystem.user.user_info.bigArcanaHp == 0 && l_data.active_pop_ == 1)
                    {
                        // SaveMajorArcanaPop(0, 1) is written before the text is built, so it is
                        // stored even when the arcana data lookup below returns null.
                        GameSystem.instance.SaveMajorArcanaPop(0, 1);
                        ArcanaData l_arcana_data = GameSystem.arcana_manager.GetMajorArcanaData(GameSystem.user.user_info.bigArcanaId);

                        if (l_arcana_data == null) {
                            Debug.LogWarning("arcana data is null.");
                            return;
                        }

                        string l_depth_2_text_id = "MAJOR_POP_TEXT_01";
                        // The text table entry is a format string; the suit name, degree and
                        // arcana name fill placeholders 0, 1 and 2 in that order.
                        string l_text = string.Format(GameTextBank.GameTextList.GetTable("MyRoom", l_depth_2_text_id).text, GameSystem.arcana_manager.GetSuitData(l_arcana_data.suit).name, l_arcana_data.degree,  l_arcana_data.name);

                        // The black backdrop is given depth 499, one below the 500 passed to
                        // SetPopup. MajorArcanaPopButton removes the backdrop before returning to
                        // MainState.
                        GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 499, 0.7f, 0);

                        GameSystem.popup_manager.SetPopup
                        (
                            0,
                            new Vector2(600, 300),
                            true,
                            false,
                            l_text,
                            null,
                            null,
                            null,
                            true,
                            500,
                            MajorArcanaPopButton
                        );

                    }
                    else
                    {
                        state_machine.SetState<MainState>();
                    }
                }

                private void MajorArcanaPopButton(int flag)
                {
                    GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
                    state_machine.SetState<MainState>();
                }
            }

            /// <summary>
            /// Shows the notice banner over a black backdrop, or a popup with OTHER_TEXT_03 when
            /// the banner cannot be shown.
            /// </summary>
            public class NoticeState : FSM.StateMachine<OtherState>.StateModule
            {
                private MyRoom.NoticeInfo notice_ = null;

                public override void OnEnter()
                {
                    GameSystem.launcher.ChangeLauncherInformation (Launcher.Launcher.InfomationPage.Notice);

                    // Creates a pooled instance of notice_prefab_ and resets it to unit scale;
                    // OnExit returns it to the pool.
                    Transform l_notice_trans = GameSystem.scene_controller.PoolObjectCreate(state_machine.owner.notice_prefab_);
                    l_notice_trans.localScale = Vector3.one;

                    notice_ = l_notice_trans.GetComponent<MyRoom.NoticeInfo>();

                    int l_window_depth = 500;
                    int l_panel_depth  = 1;

                    // The backdrop uses window depth 500 and panel depth 1. The notice panel is
                    // then given 501 and 1, one step above it.
                    GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, l_panel_depth, l_window_depth, 0.7f, 0);

                    GameSystem.button_controller.NextLayer();
                    // NoticeBannerActive(true) reports whether the banner was shown. If it was
                    // not, a second layer is pushed and a popup appears whose button pops one
                    // layer and returns to MainState.
                    if (notice_.NoticeBannerActive(true)) {
                        notice_.SetPanelDepth(l_window_depth + 1, l_panel_depth);
                        notice_.push_end = PushEnd;

                    } else {
                        GameSystem.button_controller.NextLayer();
                        GameSystem.popup_manager.SetPopup (
                            0,
                            new Vector2(600, 300),
                            true,
                            false,
                            GameTextBank.GameTextList.GetTable("Other", "OTHER_TEXT_03").text,
                            null,
                            null,
                            null,
                            true,
                            100,
                            (int in_flag) => {
                                GameSystem.button_controller.BackLayer();
                                state_machine.SetState<MainState>();
                            }
                        );
                    }
                }

                /// <summary>
                /// Runs for both branches, so the banner, the pooled object and the backdrop are
                /// cleaned up however the state is left.
                /// </summary>
                public override void OnExit()
                {
                    notice_.NoticeBannerActive(false);

                    GameSystem.scene_controller.PoolDespown(notice_.transform);

                    GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);

                    notice_ = null;
                }

                /// <summary>
                /// Assigned to the notice's push_end when the banner is shown.
                /// </summary>
                public void PushEnd()
                {
                    state_machine.SetState<MainState>();
                }
            }

            /// <summary>
            /// Opens the official page in the system browser or in a web view without the move
            /// button.
            /// </summary>
            public class OfficialState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    state_machine.owner.current_state_ = GetType().Name;

                    URL url = URLList.GetUrl("Other");

                    if(url.GetViewType() == URL.ViewType.Browser) {

                        Application.OpenURL(url.GetURL());
                        state_machine.SetState<MainState>();

                    } else {

                        state_machine.owner.CreateWebview(url.GetURL(), () => {

                            state_machine.owner.DeleteWebview();
                            state_machine.SetState<MainState>();

                        }, false);
                    }
                }

                /// <summary>
                /// Pops the layer OfficialButton pushed, whichever branch ran.
                /// </summary>
                public override void OnExit()
                {
                    GameSystem.button_controller.BackLayer();
                }
            }

            /// <summary>
            /// Loads the option settings from the server with the loading icon shown, fills the
            /// option panel, then enters OptionState.
            /// </summary>
            public class OptionLoadConnectionState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    GameSystem.scene_manager.ActiveLoadingIcon(true);

                    API.OptionLoadAPI optionloadapi = new API.OptionLoadAPI(state_machine);
                    state_machine.StartCoroutine(Request<BaseAPIRequest, API.OptionData>(optionloadapi));
                }

                public override void OnExit()
                {
                    RequestStop();
                }

                protected override void RequestSuccess(BaseAPIResponse in_response)
                {
                    base.RequestSuccess(in_response);

                    GameSystem.scene_manager.ActiveLoadingIcon(false);

                    API.OptionData opt_data = in_response as API.OptionData;

                    OptionMenu l_option_menu = state_machine.owner.option_menu_;
                    l_option_menu.option_data = opt_data;
                    // The volume sliders read BGM and SE from PlayerPrefs, with 1 as the default
                    // for a missing key.
                    l_option_menu.bgm.value = PlayerPrefs.GetFloat("BGM", 1);
                    l_option_menu.se.value = PlayerPrefs.GetFloat("SE", 1);

                    // FONT 1 checks mm_font and FONT 2 checks gm_font. A missing key reads as 0,
                    // which leaves both unchecked. Set is then called with each value.
                    l_option_menu.mm_font.value = (PlayerPrefs.GetInt("FONT") == 1) ? true : false;
                    l_option_menu.gm_font.value = (PlayerPrefs.GetInt("FONT") == 2) ? true : false;
                    l_option_menu.mm_font.Set(l_option_menu.mm_font.value);
                    l_option_menu.gm_font.Set(l_option_menu.gm_font.value);

                    state_machine.SetState<OptionState>();
                }

                protected override void RequestFailure(BaseAPIResponse in_response)
                {
                    base.RequestFailure(in_response);

                    GameSystem.scene_manager.ActiveLoadingIcon(false);

                    // The close handler's code -1 sets this state again to reload the options; any
                    // other value returns to MainState.
                    API.ErrorCodeList.ErrorCodePopup(in_response.code, 550,
                        null,
                        PushErrorPopupClose,
                        100 ,
                        null
                    );

                }

                private void PushErrorPopupClose( int in_code )
                {
                    switch(in_code)
                    {
                        case -1:
                            state_machine.SetState<OptionLoadConnectionState>();
                            break;

                        default:
                            state_machine.SetState<MainState>();
                            break;
                    }
                }
            }

            /// <summary>
            /// Posts the push notice toggles to the server and, only after it accepts them, stores
            /// the local settings.
            /// </summary>
            public class OptionSaveConnectionState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    GameSystem.scene_manager.ActiveLoadingIcon(true);

                    OptionMenu l_option_menu = state_machine.owner.option_menu_;

                    API.OptionSaveAPI.PostParam post_param = new API.OptionSaveAPI.PostParam();
                    // Each toggle is sent as 1 when checked and 0 otherwise.
                    post_param.bigArcanaPushNoticeFlag = l_option_menu.push_major_arcana.value ? 1 : 0;
                    post_param.openAnswerPushNoticeFlag = l_option_menu.push_prodict_answer.value ? 1 : 0;

                    API.OptionSaveAPI option_api = new API.OptionSaveAPI(state_machine);
                    option_api.SetPostParam(post_param);
                    state_machine.StartCoroutine(Request<API.OptionSaveAPI.PostParam, BaseAPIResponse>(option_api));
                }

                public override void OnExit()
                {
                    RequestStop();
                }

                protected override void RequestSuccess(BaseAPIResponse in_response)
                {
                    base.RequestSuccess(in_response);

                    OptionMenu l_option_menu = state_machine.owner.option_menu_;
                    // Local values are written only on success: the push flags go into temporary
                    // data, and FONT is stored as 1 when mm_font is checked and 2 otherwise, so
                    // after a save the key is never 0. BGM and SE are stored as well.
                    AppGameData.temporary.big_arcana_push_notice_flag_  = l_option_menu.push_major_arcana.value     ? 1 : 0;
                    AppGameData.temporary.open_answer_push_notice_flag_ = l_option_menu.push_prodict_answer.value  ? 1 : 0;
                    PlayerPrefs.SetInt("FONT", l_option_menu.mm_font.value ? 1: 2);
                    PlayerPrefs.SetFloat("BGM", l_option_menu.bgm.value);
                    PlayerPrefs.SetFloat("SE", l_option_menu.se.value);

                    GameSystem.scene_manager.ActiveLoadingIcon(false);
                    state_machine.SetState<MainState>();
                }

                protected override void RequestFailure(BaseAPIResponse in_response)
                {
                    base.RequestFailure(in_response);

                    GameSystem.scene_manager.ActiveLoadingIcon(false);

                    API.ErrorCodeList.ErrorCodePopup(in_response.code, 100,
                        null,
                        PushErrorPopupClose,
                        100,
                        null
                    );
                }

                /// <summary>
                /// -1 re-enters the state, which rebuilds the parameters from the current toggles
                /// and posts again. Any other code returns to MainState without writing
                /// PlayerPrefs.
                /// </summary>
                private void PushErrorPopupClose(int in_code)
                {
                    switch(in_code)
                    {
                        case -1:
                            state_machine.SetState<OptionSaveConnectionState>();
                            break;

                        default:
                            state_machine.SetState<MainState>();
                            break;
                    }
                }
            }

            /// <summary>
            /// Shows the option panel and installs the header back button that closes it and
            /// triggers the save.
            /// </summary>
            public class OptionState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    // The layer pushed here is popped in OnExit.
                    GameSystem.button_controller.NextLayer();
                    GameSystem.header.SetBackButton(BackButton);
                    GameSystem.header.BackButtonAnimation(0);

                    OptionMenu l_option_menu = state_machine.owner.option_menu_;
                    l_option_menu.gameObject.SetActive(true);
                    // Refreshes the panel after OptionLoadConnectionState has set option_data and
                    // the controls; header buttons return when the slide-in ends.
                    l_option_menu.UpdateOptionCheck();
                    l_option_menu.move_animation.StartAnimation(1, ()=> {
                        state_machine.owner.HeaderActive(true);
                    });

                    // launcher information
                    GameSystem.launcher.ChangeLauncherInformation (Launcher.Launcher.InfomationPage.Option);
                }

                public override void OnExit()
                {
                    GameSystem.button_controller.BackLayer();
                }

                /// <summary>
                /// The panel is deactivated only after its slide-out animation ends, and then the
                /// save state starts.
                /// </summary>
                private void BackButton( int flag )
                {
                    state_machine.owner.HeaderActive(false);
                    GameSystem.header.BackButtonAnimation(1);

                    OptionMenu l_option_menu = state_machine.owner.option_menu_;
                    l_option_menu.move_animation.StartAnimation(0, ()=> {
                        state_machine.owner.option_menu_.gameObject.SetActive(false);
                        state_machine.SetState<OptionSaveConnectionState>();
                    });
                }
            }

            /// <summary>
            /// Shows the present list from a pooled prefab, either from the menu or directly from
            /// InitState.
            /// </summary>
            public class PresentState : FSM.StateMachine<OtherState>.StateModule
            {
                private PresentBox present_ = null;

                public override void OnEnter()
                {
                    GameSystem.button_controller.NextLayer();

                    Transform l_present_trans = GameSystem.scene_controller.PoolObjectCreate(state_machine.owner.present_prefab_);
                    l_present_trans.localScale = Vector3.one;

                    present_ = l_present_trans.GetComponent<PresentBox>();
                    present_.badge = state_machine.owner.present_badge_;

                    present_.OpenList();
                    present_.push_end = PushEnd;

                    // is_present_button is true when InitState routed straight here. In that case
                    // the scene id is set to -1, the flag is cleared so later openings from the
                    // menu take the normal path, and the screen fades in because StartFadeInState
                    // was skipped.
                    present_.is_myroom_presents = AppGameData.temporary.is_present_button;
                    if (AppGameData.temporary.is_present_button) {
                        GameSystem.scene_manager.current_scene_id = -1;
                        AppGameData.temporary.is_present_button = false;
                        GameSystem.fade_controller.FadeIn(true, 0.3f);
                    }

                    state_machine.owner.HeaderActive(true);
                }

                /// <summary>
                /// Clears the reference and reactivates the launcher button when leaving.
                /// </summary>
                public override void OnExit()
                {
                    present_ = null;
                    GameSystem.launcher.ActiveButton();
                }

                public void PushEnd()
                {
                    state_machine.SetState<MainState>();
                }
            }

            /// <summary>
            /// After the profile closes, this state switches the background with ChangeBg(true) and
            /// fades in. OnProc polls each frame until the fade ends, then enters MainState.
            /// </summary>
            public class ProfileEndFadeInState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    OtherController l_controller = state_machine.owner.controller;
                    l_controller.ChangeBg(true);

                    GameSystem.fade_controller.FadeIn(true, 0.3f);
                }

                public override void OnProc()
                {
                    if (!GameSystem.fade_controller.IsFade()) {
                        state_machine.SetState<MainState>();
                    }
                }

                public override void OnExit()
                {
                }
            }

            /// <summary>
            /// Opens the character detail for the current user's id together with bigArcanaFound.
            /// The first callback sets the Profile page title and launcher page, and PushBackButton
            /// handles leaving.
            /// </summary>
            public class ProfileInitState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    Academy.CharacterDetail.CharacterDetailController l_controller = state_machine.owner.controller.character_detail_contrller;
                    l_controller.StartCharacterDetail(
                        GameSystem.user.parameter.user_id,
                        false,
                        true,
                        GameSystem.user.user_info.bigArcanaFound,
                        ()=> {
                            GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.Profile);
                            GameSystem.launcher.ChangeLauncherInformation (Launcher.Launcher.InfomationPage.Profile);
                        },
                        PushBackButton,
                        null
                    );
                }

                public override void OnExit()
                {
                }

                private void PushBackButton(API.ClassMateData in_detail_data)
                {
                    // Sets the header page title back to Othet before the fade-in state runs.
                    GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.Othet);

                    state_machine.SetState<ProfileEndFadeInState>();
                }
            }

            /// <summary>
            /// Slides the button list out, starts a fade once list 0 has moved, and enters
            /// ProfileInitState when that fade ends.
            /// </summary>
            public class ProfileStartFadeInState : FSM.StateMachine<OtherState>.StateModule
            {
                /// <summary>
                /// OnProc checks this flag before IsFade. IsFade is false until ButtonListMoveEnd
                /// starts the fade, so without the flag the state would move on before the list had
                /// finished moving.
                /// </summary>
                private bool is_move_end_ = false;

                public override void OnEnter()
                {
                    state_machine.owner.controller.move_animation_list[1].StartAnimation(1);
                    state_machine.owner.controller.move_animation_list[0].StartAnimation(1, ButtonListMoveEnd);
                }

                public override void OnProc()
                {
                    if (is_move_end_) {
                        if (!GameSystem.fade_controller.IsFade()) {
                            state_machine.SetState<ProfileInitState>();
                        }
                    }
                }

                private void ButtonListMoveEnd()
                {
                    is_move_end_ = true;
                    // Sets the flag first, so OnProc can start testing IsFade once this fade is
                    // running; the arguments are passed as they stand.
                    GameSystem.fade_controller.FadeOut(100, 1f, 0.3f);
                }

                public override void OnExit()
                {
                }
            }

            /// <summary>
            /// Opens the prophecy rule page in the system browser or in a web view without the move
            /// button.
            /// </summary>
            public class ProphecyRuleState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    state_machine.owner.current_state_ = GetType().Name;

                    URL url = URLList.GetUrl("ProphecyRule");

                    if(url.GetViewType() == URL.ViewType.Browser) {

                        Application.OpenURL(url.GetURL());
                        state_machine.SetState<MainState>();

                    } else {
                        
                        state_machine.owner.CreateWebview(url.GetURL(), () => {

                            state_machine.owner.DeleteWebview();
                            state_machine.SetState<MainState>();

                        }, false);
                    }
                }

                public override void OnExit()
                {
                }
            }

            /// <summary>
            /// Opens the BRIDGE registration page after WarningState. Webview opens in-app with the
            /// move button; any other type opens the external browser. Both paths pop a layer and
            /// return to MainState.
            /// </summary>
            public class RegistrationState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    URL url = URLList.GetUrl("BRIDGE_Registration");
                    string url_string = url.GetURL();

                    if(url.GetViewType() == URL.ViewType.Webview) {

                        state_machine.owner.CreateWebview(url_string, () => {
                            state_machine.owner.DeleteWebview();
                            GameSystem.button_controller.BackLayer();
                            state_machine.SetState<MainState>();

                        }, true);

                    } else {

                        Application.OpenURL(url_string);
                        GameSystem.button_controller.BackLayer();
                        state_machine.SetState<MainState>();
                    }

                    // Removes the black backdrop raised by WarningState. In the web view branch
                    // this runs right after the view is created, not when it is closed.
                    GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
                }

                public override void OnExit()
                {
                }
            }

            /// <summary>
            /// Shows a warning text over a black backdrop before the registration page opens.
            /// </summary>
            public class WarningState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    // The backdrop at depth 500 stays up until RegistrationState removes it.
                    GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 500, 0.7f, 0);

                    OtherController l_controller = state_machine.owner.controller;

                    l_controller.move_animation_list[0].StartAnimation(1);
                    // Here list 1 carries the completion callback, so the warning starts when list
                    // 1 finishes.
                    l_controller.move_animation_list[1].StartAnimation(1, ButtonListMoveEnd);
                }

                public override void OnExit()
                {
                }

                private void ButtonListMoveEnd()
                {
                    OtherController l_controller = state_machine.owner.controller;
                    // The OK button is enabled only once WarningInEnd runs, after the text has
                    // appeared.
                    l_controller.warning_text_ctr.StartWarningText
                    (
                        GameTextBank.GameTextList.GetTable("Other", "OTHER_TEXT_01").text,
                        WarningPopupOkButton,
                        WarningInEnd
                    );
                }

                /// <summary>
                /// OK hides the warning; WarningOutEnd then moves to RegistrationState.
                /// </summary>
                private void WarningPopupOkButton(int in_flag)
                {
                    OtherController l_controller = state_machine.owner.controller;
                    l_controller.warning_text_ctr.EndWarningText(WarningOutEnd);
                }

                private void WarningInEnd()
                {
                    OtherController l_controller = state_machine.owner.controller;
                    l_controller.warning_text_ctr.ActiveOkButton();
                }

                private void WarningOutEnd()
                {
                    state_machine.SetState<RegistrationState>();
                }
            }

            /// <summary>
            /// Fades the screen in after InitState. OnProc polls each frame until IsFade is false,
            /// then moves to MajorArcanaState.
            /// </summary>
            public class StartFadeInState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    GameSystem.fade_controller.FadeIn(true, 0.3f);
                }

                public override void OnProc()
                {
                    if (!GameSystem.fade_controller.IsFade()) {
                        state_machine.SetState<MajorArcanaState>();
                    }
                }

                public override void OnExit()
                {
                }
            }

            /// <summary>
            /// Pushes a layer, fades the sound out over one second and switches to the Title scene;
            /// TitleBackButton has already stopped the BGM.
            /// </summary>
            public class TitleState : FSM.StateMachine<OtherState>.StateModule
            {
                public override void OnEnter()
                {
                    GameSystem.button_controller.NextLayer();

                    GameSystem.sound_manager.FadeOut(1f);
                    GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Title, true, false);
                }

                public override void OnExit()
                {
                }
            }
        }
    }
}
