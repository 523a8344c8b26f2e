/*
 * Finite-state machine for the title screen. InitState resets login and audio, wires the title,
 * data and BRIDGE buttons and moves to MainState, or to MaintenanceState when maintenance is
 * flagged. A title tap runs the BRIDGE token request, native session creation, the master-data
 * download and the resource install, then NextSceneState loads the Loading scene. Side branches
 * cover the data menu, the take-over confirmations and web view, the BRIDGE web view and the quit
 * prompt. States reach the serialized UI and the native token through state_machine.owner, and
 * most bracket their screen with NextLayer/BackLayer on the button controller.
 */
namespace Academy.Title
{
    /// <summary>
    /// The component is its own owner, so every nested state reaches these serialized fields and
    /// private helpers through state_machine.owner.
    /// </summary>
    public class TitleState : FSM.StateMachine<TitleState>
    {
        #region PublicVariables

        /// <summary>
        /// 使用テキストバンク名
        /// </summary>
        public const string TextBankSceneName = "Title";

        #endregion

        #region PrivateVariables

        [UnityEngine.SerializeField]
        private Academy.UI.ButtonTemplate title_button_;
        [UnityEngine.SerializeField]
        private Academy.UI.ButtonTemplate inheriting_button_;
        [UnityEngine.SerializeField]
        private Academy.UI.ButtonTemplate bridge_button_;
        [UnityEngine.SerializeField]
        private UIProgressBar progress_bar_;
        [UnityEngine.SerializeField]
        private UISprite touch_icon_;
        [UnityEngine.SerializeField]
        private mBaas.mBaasService push_controller_;
        [UnityEngine.SerializeField]
        private UISprite song_artist_;
        [UnityEngine.SerializeField]
        private TitlePopUp warning_pop_;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject data_cons_;
        [UnityEngine.SerializeField]
        private Maintenance	maintenance_;
        [UnityEngine.SerializeField]
        private Academy.UI.ButtonTemplate	cancel_button_;
        [UnityEngine.SerializeField]
        private Academy.UI.ButtonTemplate	backup_data_load_button_;
        [UnityEngine.SerializeField]
        private Academy.UI.ButtonTemplate	gamedata_clear_button_;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject		warning_pop_cancel_;

        // Webview
        WebViewController webViewObject;

        // 自拠クラス
        TitleController		controller;

        // Flag
        private bool		is_open_tap_icon = true;
        // Native Token
        private string      native_token_ = string.Empty;

        #endregion

        #region PublicMethods

        #endregion

        #region ProtectedMethods

        /// <summary>
        /// The owner must be registered before onStart enters InitState, because each state
        /// dereferences state_machine.owner in OnEnter.
        /// </summary>
        protected override void onAwake()
        {
            SetOwner(this);
        }

        protected override void onStart()
        {
            // The cast requires the active scene controller to be a TitleController. DataState
            // uses it to reach the Android back key.
            controller = (TitleController)GameSystem.scene_controller;

            SetState<InitState>();
        }

        protected override void onUpdate()
        {
            // Only the current state's OnProc runs each frame. States without per-frame work just
            // call the base.
            mainState.OnProc();
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// First of the two take-over confirmations. It darkens the background with the black back
        /// panel and shows a warning popup. OK continues to InheritingButtonLast; cancel goes to
        /// InheritingPopupClose, which only removes the panel.
        /// </summary>
        private void InheritingButton(int flag)
        {
            GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack);

            GameSystem.popup_manager.SetPopup(
                0,
                new UnityEngine.Vector2(600, 450),
                true,
                true,
                "[000000][ff0000]【※注意※】[-]\n\n現在のゲームデータを削除して\n引き継ぎが可能な状態にします。\n\n[ff0000]データバックアップ登録を\nしていない場合、現在のゲームの\n続きをプレイできなくなります。[-]\nよろしいですか？",
                InheritingButtonLast,
                InheritingPopupClose,
                null,
                false,
                100,
                null,
                UnityEngine.Color.white
            );
        }
        private void InheritingButtonLast(int flag)
        {
            StartCoroutine(InheritingButtonLastOpen());
            // The layer pushed here is the one TitlePopUp.PushButton pops when the second
            // confirmation closes.
            GameSystem.button_controller.NextLayer();
        }
        private System.Collections.IEnumerator InheritingButtonLastOpen()
        {
            // The second popup opens one frame later, after the first popup's OK callback has
            // returned.
            yield return true;

            // This pop-then-push pair leaves the net layer count unchanged.
            GameSystem.button_controller.BackLayer();
            GameSystem.button_controller.NextLayer();
            // Final confirmation on the scene's own TitlePopUp. OK reaches InheritingWebView;
            // cancel only removes the black back panel.
            warning_pop_.SetData("[ff0000]本当に現在のゲームデータを\n削除してもよいですか？[-]", InheritingWebView, InheritingPopupClose);
        }
        private void BRIDGEButton(int flag)
        {
            SetState<BRIDGEState>();
        }
        /// <summary>
        /// The title tap starts the login chain: the touch icon is hidden and the BRIDGE token
        /// request begins.
        /// </summary>
        private void TitleNextSceneButton(int flag)
        {
            StopCoroutine(ActiveTouchIcon());
            SetActiveTouchIcon(false);

            SetState<GetBridGetTokenConnectionState>();
        }

        // タッチアイコンの表示設定
        private void SetActiveTouchIcon(bool active)
        {
            // Clearing is_open_tap_icon also stops a still-waiting ActiveTouchIcon coroutine from
            // showing the icon later.
            touch_icon_.gameObject.SetActive(false);
            is_open_tap_icon = false;
        }

        private void InheritingWebView(int flag)
        {
            StartCoroutine(InheritingWebViewCoroutine());
        }
        /// <summary>
        /// Polls once per frame until no popup is active, then enters InheritingState. This keeps
        /// the web view from opening while a popup is still on screen.
        /// </summary>
        private System.Collections.IEnumerator InheritingWebViewCoroutine()
        {
            // ポップアップが閉じてから引き継ぎ画面を表示する
            while (GameSystem.popup_manager.PopupIsActive())
            {
                yield return 0;
            }

            SetState<InheritingState>();
        }

        /// <summary>
        /// Creates the web view through GameSystem, loads the URL and draws it, with active
        /// controlling its move button. webViewObject keeps the instance so the states can attach a
        /// close callback and DeleteWebview can release it.
        /// </summary>
        private void CreateWebview(string url, bool active = false)
        {
            webViewObject = GameSystem.CreateWebView();
            webViewObject.Init(true);
            webViewObject.LoadURL(url);
            webViewObject.Draw(true);
            webViewObject.MoveButtonActive(active);
        }

        /// <summary>
        /// Cancel path of both take-over confirmations; it only removes the black back panel pushed
        /// by InheritingButton.
        /// </summary>
        private void InheritingPopupClose(int flag)
        {
            GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
        }

        /// <summary>
        /// Called from InheritingState's web view close callback to report the take-over to the
        /// server.
        /// </summary>
        private void InheritingCloseWebView()
        {
            StartCoroutine(TakeOverApi());
        }
        /// <summary>
        /// Posts the take-over request and waits for it. Response code 0 leads to MainState. A
        /// nonzero code, an error body, or no data at all (reported as -1) shows the error popup,
        /// whose retry reruns this coroutine.
        /// </summary>
        private System.Collections.IEnumerator TakeOverApi()
        {
            API.TakeOverAPI api = new API.TakeOverAPI(controller);
            yield return StartCoroutine(api.RequestToPost());
            if (api.data != null)
            {
                // 正常終了
                if (api.data.code == 0)
                {
                    SetState<MainState>();
                }
                // 異常終了
                else
                {
                    API.ErrorCodeList.ErrorCodePopup(api.data.code, 100, null, RetryTakeOverApi, 100, null);
                }
            }
            else if (api.error_data != null)
            {
                API.ErrorCodeList.ErrorCodePopup(api.error_data.code, 100, null, RetryTakeOverApi, 100, null);
            }
            else
            {
                API.ErrorCodeList.ErrorCodePopup(-1, 100, null, RetryTakeOverApi, 100, null);
            }
        }

        /// <summary>
        /// After 2.5 seconds the touch icon is shown, but only if SetActiveTouchIcon has not
        /// cleared is_open_tap_icon in the meantime.
        /// </summary>
        private System.Collections.IEnumerator ActiveTouchIcon()
        {
            // 2.5秒待機して、アイコン点滅演出再生
            yield return new UnityEngine.WaitForSeconds(2.5f);

            touch_icon_.gameObject.SetActive(is_open_tap_icon);
        }

        private void RetryTakeOverApi(int flag)
        {
            StartCoroutine(TakeOverApi());
        }

        /// <summary>
        /// Destroys the web view through GameSystem and drops the reference, so the next
        /// CreateWebview starts with a fresh instance.
        /// </summary>
        private void DeleteWebview()
        {
            GameSystem.DeleteWebView();

            webViewObject = null;
        }


        #region FSM State

        /// <summary>
        /// Entry state, also re-entered from the data menu's cancel button. It only configures and
        /// then transitions, so it never remains current.
        /// </summary>
        public class InitState : FSM.StateMachine<TitleState>.StateModule
        {
            public override void OnEnter()
            {
                // ゲーム情報ログイン完了フラグ無効
                GameSystem.instance.is_login = false;

                GameSystem.scene_manager.ActiveLoadingIcon(false);

                // BGM stops, and both channels take the saved PlayerPrefs levels (default 1)
                // before MainState or MaintenanceState restarts music.
                CRI.AtomAudioPlayer.StopBGM();
                CRI.AtomAudioPlayer.SetVolume("bgm", UnityEngine.PlayerPrefs.GetFloat("BGM", 1f));
                CRI.AtomAudioPlayer.SetVolume("se", UnityEngine.PlayerPrefs.GetFloat("SE", 1f));

                // Buttons are wired only outside maintenance. In maintenance, MaintenanceState
                // disables all button input instead.
                if (!AppGameData.temporary.is_maintenance)
                {
                    GameSystem.tutorial_contrller.is_tutorial_lock = false;
                    state_machine.owner.title_button_.SetDelegate(state_machine.owner.TitleNextSceneButton);
                    // The data button opens the DataState menu rather than starting a take-over
                    // directly.
                    state_machine.owner.inheriting_button_.SetDelegate((int p) => { state_machine.SetState<TitleState.DataState>(); });
                    state_machine.owner.bridge_button_.SetDelegate(state_machine.owner.BRIDGEButton);
                    // The touch icon and progress bar start hidden, and the ActiveTouchIcon
                    // coroutine reveals the icon after its delay.
                    state_machine.owner.touch_icon_.gameObject.SetActive(false);
                    state_machine.owner.progress_bar_.gameObject.SetActive(false);
                    state_machine.owner.StartCoroutine(state_machine.owner.ActiveTouchIcon());
                    state_machine.SetState<MainState>();
                }
                else
                {
                    GameSystem.scene_manager.ActiveLoadingIcon(false);
                    state_machine.SetState<MaintenanceState>();
                }
            }

            public override void OnProc()
            {
                base.OnProc();
            }

            public override void OnExit()
            {

            }
        }

        /// <summary>
        /// Maintenance screen. Input is disabled, title BGM starts if it is not already playing,
        /// the black back panel is removed and the maintenance view is activated. Nothing in this
        /// state leaves it.
        /// </summary>
        public class MaintenanceState : FSM.StateMachine<TitleState>.StateModule
        {
            private CRI.AtomAudioMixer mixer;

            public override void OnEnter()
            {
                GameSystem.button_controller.OutButtonFlagAll();
                mixer = CRI.AtomAudioPlayer.GetBGMMixer();
                // BGM is started only when the mixer is not already playing, so entering from
                // another state does not restart the track.
                if (mixer.isPlaying != CRI.AtomAudioMixer.PlayStatus.Playing)
                {
                    mixer.AttachFader();
                    mixer.SetFadeOutTime(1000, 0);
                    mixer.SetVolume(UnityEngine.PlayerPrefs.GetFloat("BGM", 1f));
                    mixer.Play(
                        "bgm_i_v1",
                        "bgm00_sarah",
                        false,
                        true
                    );
                }
                GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
                state_machine.owner.maintenance_.Activate();
            }

            public override void OnProc()
            {
                base.OnProc();
            }

            public override void OnExit()
            {

            }
        }

        /// <summary>
        /// Idle title state. It starts title BGM if the mixer is silent and watches the Escape key
        /// for the quit prompt.
        /// </summary>
        public class MainState : FSM.StateMachine<TitleState>.StateModule
        {
            private GooglePlayServiceModule gps;

            /// <summary>
            /// False on the first OnProc after each entry, so Escape is ignored for that one frame.
            /// OnExit resets it for the next entry.
            /// </summary>
            private bool wait_;

            private CRI.AtomAudioMixer mixer;

            public override void OnEnter()
            {
                // BGMが止まってたら
                mixer = CRI.AtomAudioPlayer.GetBGMMixer();
                if (mixer.isPlaying != CRI.AtomAudioMixer.PlayStatus.Playing)
                {
                    mixer.AttachFader();
                    mixer.SetFadeOutTime(1000, 0);
                    mixer.SetVolume(UnityEngine.PlayerPrefs.GetFloat("BGM", 1f));
                    mixer.Play(
                        "bgm_i_v1",
                        "bgm00_sarah",
                        false,
                        true
                    );
                }
                gps = new GooglePlayServiceModule();
            }

            public override void OnProc()
            {
                // On Android, Unity reports the hardware back key as KeyCode.Escape.
                if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) && wait_ == true)
                {

                    state_machine.owner.SetState<TitleState.AppEndPopupState>();

                }
                wait_ = true;
            }

            public override void OnExit()
            {
                gps = null;
                wait_ = false;
            }
        }

        /// <summary>
        /// Quit confirmation. The OK and cancel callbacks only record the choice in is_ok_. The
        /// third callback reads it and either quits the application or returns to MainState, then
        /// removes the black back panel.
        /// </summary>
        public class AppEndPopupState : FSM.StateMachine<TitleState>.StateModule
        {
            private bool is_ok_;

            public override void OnEnter()
            {
                GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack);
                GameSystem.popup_manager.SetPopup(
                    0,
                    new UnityEngine.Vector2(600, 300),
                    true,
                    true,
                    "アプリを終了しますか？",
                    (int in_flag) => { is_ok_ = true; },
                    (int in_flag2) => { is_ok_ = false; },
                    null,
                    false,
                    100,
                    (int in_flag3) =>
                    {
                        if (is_ok_)
                        {
                            UnityEngine.Application.Quit();
                        }
                        else
                        {
                            state_machine.owner.SetState<TitleState.MainState>();
                        }
                        GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
                    }
                 );
            }

            public override void OnExit()
            {

            }
        }

        /// <summary>
        /// Data menu overlay with three buttons: cancel returns to InitState, backup-data load
        /// opens the take-over confirmations, and repair opens ClearState. OnExit hides the menu,
        /// clears the three delegates and pops the layer pushed in OnEnter.
        /// </summary>
        public class DataState : FSM.StateMachine<TitleState>.StateModule
        {
            public override void OnEnter()
            {
                state_machine.owner.data_cons_.SetActive(true);

                GameSystem.button_controller.NextLayer();

                // バックキー用
                state_machine.owner.controller.android_back_key.SetSendMessageObject(state_machine.owner.cancel_button_.gameObject, "OnClick");
                // Cancel re-enters InitState, which rewires the title buttons and lands in
                // MainState again.
                state_machine.owner.cancel_button_.SetDelegate((int p) => { state_machine.SetState<TitleState.InitState>(); });
                state_machine.owner.backup_data_load_button_.SetDelegate(state_machine.owner.InheritingButton);
                state_machine.owner.gamedata_clear_button_.SetDelegate((int p) => { ClearState(); });

                state_machine.owner.cancel_button_.ResetLayer();
                state_machine.owner.backup_data_load_button_.ResetLayer();
                state_machine.owner.gamedata_clear_button_.ResetLayer();
            }

            public override void OnProc()
            {
                base.OnProc();
            }

            public override void OnExit()
            {
                state_machine.owner.data_cons_.SetActive(false);
                state_machine.owner.cancel_button_.DelegateClear();
                state_machine.owner.backup_data_load_button_.DelegateClear();
                state_machine.owner.gamedata_clear_button_.DelegateClear();
                GameSystem.button_controller.BackLayer();
            }

            // リソース再度取得処理
            private void ClearState()
            {
                // Resource-repair confirmation. OK deletes every downloaded resource file and the
                // resource list, the story resource data and the BattleData file in the CRI save
                // folder, then returns to MainState. Cancel only removes the black back panel.
                GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack);
                GameSystem.popup_manager.SetPopup(
                    0,
                    new UnityEngine.Vector2(600, 500),
                    true,
                    true,
                    "[000000]原因不明のエラーが発生する、\nロードが終了しない、などの場合に\n各種リソースを再ダウンロードし\n修復を試みます。\n\n[ff0000]※プレイデータは消えません。[-]\n\nリソース修復を行いますか？[-]",
                    (int p) =>
                    {
                        // The using block disposes the downloader before the static
                        // ClearResourceFile removes its resource list file.
                        using (Downloader downloader = new Downloader("resource_list"))
                        {
                            downloader.LoadResourceList();
                            downloader.ClearResourceFileAll();
                        }

                        Downloader.ClearResourceFile("resource_list");
                        Academy.Story.StoryManager.DeleteAllStoryResouceData();

                        string path = System.IO.Path.Combine(CRI.BindModule.saveDataTargetPath, "BattleData");
                                
                        if (System.IO.File.Exists(path)) 
                        {
                            System.IO.File.Delete(path);
                        }

                        GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);

                        // Leaving for MainState runs this state's OnExit, which hides the menu and
                        // pops its layer.
                        state_machine.SetState<TitleState.MainState>();
                    },
		            (int p) => { GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack); return; },
                    null,
                    false,
                    100,
                    null,
                    UnityEngine.Color.white
                );
            }
        }

        /// <summary>
        /// Take-over web view. Game data is recreated and the daily fortune cleared before the page
        /// opens. The release server gets the take-over URL; other servers get the information URL.
        /// </summary>
        public class InheritingState : FSM.StateMachine<TitleState>.StateModule
        {
            public override void OnEnter()
            {
                GameSystem.button_controller.NextLayer();

                GameConfig.CreateGameData();
                AppGameData.temporary.daily_fortune = null;
                if (GameConfig.ConnectReleaseServer == GameConfig.ConnectReleaseServerType.kRelease)
                {
                    state_machine.owner.CreateWebview(GameConfig.BRIDGE_Inheriting, true);
                }
                else
                {
                    state_machine.owner.CreateWebview(GameConfig.BRIDGE_Information, true);
                }

                // WebViewからの戻り時の処理
                state_machine.owner.webViewObject.close_call_back = () =>
                                                                    {
                                                                        // ローカルストレージの全消去
                                                                        state_machine.owner.webViewObject.RemoveAllCookies();
                                                                        state_machine.owner.DeleteWebview();

                                                                        state_machine.owner.InheritingCloseWebView();
                                                                    };
            }

            public override void OnProc()
            {
                base.OnProc();
            }

            /// <summary>
            /// Removes the black back panel and pops the layer pushed in OnEnter.
            /// </summary>
            public override void OnExit()
            {
                GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);

                GameSystem.button_controller.BackLayer();
            }

            private void OnSucsessTakeOverApi()
            {
            }
        }

        /// <summary>
        /// BRIDGE page in a web view over the black back panel. The release server opens the
        /// official URL; other servers open the information URL. Closing the view returns to
        /// MainState, and the transition runs OnExit to undo the panel and the layer.
        /// </summary>
        public class BRIDGEState : FSM.StateMachine<TitleState>.StateModule
        {
            public override void OnEnter()
            {
                GameSystem.button_controller.NextLayer();

                GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack);
                if(GameConfig.ConnectReleaseServer == GameConfig.ConnectReleaseServerType.kRelease)
                {
                    state_machine.owner.CreateWebview(GameConfig.BRIDGE_Official, true);
                }
                else
                {
                    state_machine.owner.CreateWebview(GameConfig.BRIDGE_Information, true);
                }

                // WebViewからの戻り時の処理
                state_machine.owner.webViewObject.close_call_back = () =>
                {
                    state_machine.owner.DeleteWebview();

                    state_machine.SetState<TitleState.MainState>();
                };
            }

            public override void OnProc()
            {
                base.OnProc();
            }

            public override void OnExit()
            {
                GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);

                GameSystem.button_controller.BackLayer();
            }
        }

        /// <summary>
        /// First step of the login chain. With a layer pushed and the loading icon showing, it
        /// requests a BRIDGE token. Success stores nativeToken on the owner and moves to session
        /// creation. Failure shows an error popup whose retry re-enters this state.
        /// </summary>
        public class GetBridGetTokenConnectionState : FSM.StateMachine<TitleState>.StateModule
        {
            public override void OnEnter()
            {
                GameSystem.button_controller.NextLayer();

                GameSystem.scene_manager.ActiveLoadingIcon(true);

                state_machine.owner.song_artist_.gameObject.SetActive(false);

                API.GetBRIDGETokenAPI api = new API.GetBRIDGETokenAPI(state_machine);
                state_machine.StartCoroutine(Request<BaseAPIRequest, API.BridgeData>(api));

            }

            public override void OnExit()
            {
                RequestStop();
            }

            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess(in_response);

                // Each outcome pops the layer pushed in OnEnter, so pushes and pops stay paired
                // across retries.
                GameSystem.button_controller.BackLayer();

                API.BridgeData data = in_response as API.BridgeData;

                // nativeToken保持
                state_machine.owner.native_token_ = data.nativeToken;

                state_machine.SetState<GatewayNativeSessionCreateConnectionState>();
            }

            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure(in_response);
                // The loading icon is hidden only on failure. On success it stays visible into the
                // next request.
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                GameSystem.button_controller.BackLayer();

                // エラーポップアップ表示
                API.ErrorCodeList.ErrorCodePopup(in_response.code, 550, null, (int in_flag) => { state_machine.SetState<GetBridGetTokenConnectionState>(); });
            }
        }

        /// <summary>
        /// Second step of the login chain. It posts the stored native token to create a session.
        /// Success hides the loading icon and moves to DownloadState. Failure shows an error popup
        /// whose retry re-enters this state.
        /// </summary>
        public class GatewayNativeSessionCreateConnectionState : FSM.StateMachine<TitleState>.StateModule
        {
            public override void OnEnter()
            {
                GameSystem.button_controller.NextLayer();

                GameSystem.scene_manager.ActiveLoadingIcon(true);

                state_machine.owner.song_artist_.gameObject.SetActive(false);

                // API実行
                API.NativeSessionCreateData post_data = new API.NativeSessionCreateData
                {
                    nativeToken = state_machine.owner.native_token_,
                };

                API.GatewayNativeSessionCreateAPI api = new API.GatewayNativeSessionCreateAPI(state_machine);
                api.SetPostParam(post_data);
                state_machine.StartCoroutine(Request<API.NativeSessionCreateData, API.NativeSessionData>(api));

            }

            public override void OnExit()
            {
                RequestStop();
            }

            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess(in_response);

                GameSystem.button_controller.BackLayer();
                GameSystem.scene_manager.ActiveLoadingIcon(false);

                state_machine.SetState<DownloadState>();
            }

            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure(in_response);
                GameSystem.button_controller.BackLayer();
                GameSystem.scene_manager.ActiveLoadingIcon(false);

                // エラーポップアップ表示
                API.ErrorCodeList.ErrorCodePopup(in_response.code, 100, null, (int in_flag) => { state_machine.SetState<GatewayNativeSessionCreateConnectionState>(); });
            }
        }

        /// <summary>
        /// リソース情報を取得してバンドルを解凍する
        /// </summary>
        public class DownloadState : FSM.StateMachine<TitleState>.StateModule
        {
            /// <summary>
            /// Seconds the install progress may stay unchanged before the download-failure popup
            /// appears. The same value is also used as the height of this state's popups.
            /// </summary>
            private const float limit = 300f;
            /// <summary>
            /// realtimeSinceStartup when the progress last changed, when the stall popup was
            /// dismissed, or when the install started.
            /// </summary>
            float cnt;
            /// <summary>
            /// Progress value from the previous frame, used to detect a stall.
            /// </summary>
            float chk_value;
            /// <summary>
            /// True while the stall popup is open, so at most one is shown at a time.
            /// </summary>
            bool isPop;

            /// <summary>
            /// The running Download coroutine, kept so OnExit can stop it.
            /// </summary>
            System.Collections.IEnumerator download;

            /// <summary>
            /// androidResVer from the master data, written to the game config after Download
            /// finishes.
            /// </summary>
            private long resVer;

            /// <summary>
            /// Set only when OnEnter pushes a button layer, so OnExit pops only what was pushed.
            /// When an install is already running, the push is skipped.
            /// </summary>
            private bool layer_pushed_;

            public override void OnEnter()
            {
                // ローディング演出を表示
                GameSystem.scene_manager.ActiveLoadingIcon(true);
                state_machine.owner.SetActiveTouchIcon(false);

                //スリープ無効
                UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;

                // すでにインストールが完了してる場合はスキップ
                if (GameSystem.binder.isInstall)
                {
                    return;
                }

                GameSystem.button_controller.NextLayer();
                layer_pushed_ = true;

                state_machine.owner.song_artist_.gameObject.SetActive(false);
                state_machine.owner.progress_bar_.gameObject.SetActive(true);

                state_machine.owner.progress_bar_.value = 0;
                state_machine.owner.progress_bar_.alpha = 0;

                download = null;

                // The argument is ignored; the same method also serves as the error popup's retry
                // callback.
                RetryGetMasterDataAPI(1);

                state_machine.owner.touch_icon_.gameObject.SetActive(false);
            }

            /// <summary>
            /// Stall watchdog while installing. It maps binder.loading_progress (0–100) to a bar
            /// value from 0 to 1. Whenever the value changes, chk_value and cnt are reset. If it
            /// stays equal for limit seconds, one failure popup appears, and closing it restarts
            /// the timer. Example: progress stuck at 42 gives 0.42 every frame. After 300 s the
            /// popup shows; OK at time T sets cnt = T, so another 300 s without change is needed
            /// before it shows again.
            /// </summary>
            public override void OnProc()
            {
                base.OnProc();

                if (GameSystem.binder.isInstall)
                {
                    state_machine.owner.progress_bar_.value = GameSystem.binder.loading_progress / 100f;
                    if (state_machine.owner.progress_bar_.value == chk_value && !isPop)
                    {
                        if (UnityEngine.Time.realtimeSinceStartup - cnt >= limit && state_machine.owner.progress_bar_.value == chk_value)
                        {
                            isPop = true;
                            GameSystem.popup_manager.SetPopup(
                                0,
                                new UnityEngine.Vector2(600, limit),
                                true,
                                false,
                                "ダウンロードに失敗しました。\n通信環境のよい場所で\nお試しください。",
                                (int p) =>
                                {
                                    cnt = UnityEngine.Time.realtimeSinceStartup;
                                    isPop = false;
                                },
                                null,
                                null,
                                true
                            );
                        }
                    }
                    else
                    {
                        chk_value = state_machine.owner.progress_bar_.value;
                        cnt = UnityEngine.Time.realtimeSinceStartup;
                    }
                }
            }

            /// <summary>
            /// Stops a running Download, restores screen sleep and pops the layer only if OnEnter
            /// pushed one.
            /// </summary>
            public override void OnExit()
            {
                if (download != null)
                {
                    state_machine.StopCoroutine(download);
                    download = null;
                }

                UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
                if (layer_pushed_)
                {
                    GameSystem.button_controller.BackLayer();
                    layer_pushed_ = false;
                }
            }

            /// <summary>
            /// Response code -3 switches to MaintenanceState. Otherwise the server resource list
            /// drives the Download coroutine, and androidResVer is kept for saving at its end.
            /// </summary>
            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                base.RequestSuccess(in_response);

                // メンテナンス状態にする
                if (in_response.code == -3)
                {
                    state_machine.SetState<MaintenanceState>();
                    return;
                }

                // ローディング演出を表示
                GameSystem.scene_manager.ActiveLoadingIcon(true);

                API.MastarData data = in_response as API.MastarData;

                resVer = data.androidResVer;
                download = Download(data.resource);
                state_machine.StartCoroutine(download);
            }

            /// <summary>
            /// The popup's retry sends the master-data request again through RetryGetMasterDataAPI.
            /// </summary>
            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                base.RequestFailure(in_response);

                // エラーポップアップ表示
                API.ErrorCodeList.ErrorCodePopup(in_response.code, 100, null, RetryGetMasterDataAPI);
            }

            /// <summary>
            /// Without a network connection no request is sent. An error popup with code -1 appears
            /// instead, and its retry calls this method again, re-checking the connection each
            /// time.
            /// </summary>
            private void RetryGetMasterDataAPI(int index)
            {
                if(!Utility.IsNetworkConnecting())
                {
                    API.ErrorCodeList.ErrorCodePopup(-1, 100, null, RetryGetMasterDataAPI);
                    return;
                }

                API.GetMasterDataAPI api = new API.GetMasterDataAPI(state_machine);
                state_machine.StartCoroutine(Request<BaseAPIRequest, API.MastarData>(api));
            }

            /// <summary>
            /// Set by DownLoadStart and cleared by DownloadCancel. Download's size-prompt loop
            /// waits on it.
            /// </summary>
            private bool isDownload;

            /// <summary>
            /// Resets and hides the bar (alpha 0) and returns to MainState. The transition runs
            /// OnExit, which stops the Download coroutine.
            /// </summary>
            private void DownloadCancel(int index)
            {
                isDownload = false;
                state_machine.owner.progress_bar_.value = 0;
                state_machine.owner.progress_bar_.alpha = 0;
                state_machine.SetState<TitleState.MainState>();
            }
            /// <summary>
            /// Shows the bar from zero (alpha 1) and releases Download's wait on isDownload.
            /// </summary>
            private void DownLoadStart(int index)
            {
                isDownload = true;
                state_machine.owner.progress_bar_.value = 0;
                state_machine.owner.progress_bar_.alpha = 1;
            }

            /// <summary>
            /// リソース取得
            /// </summary>
            private System.Collections.IEnumerator Download(System.Collections.Generic.List<ResourceManager.ResourceCode> list)
            {
                // Index 2, the MB suffix, is the one used by the size prompt.
                string[] SizeFormat = { "B", "KB", "MB", "GB" };

                // The downloader loads its saved resource list, then SetResourceList receives the
                // server list. update_list and download_total_size are read only after that
                // coroutine completes.
                Downloader downloader = new Downloader("resource_list");
                downloader.LoadResourceList();
                yield return state_machine.StartCoroutine(downloader.SetResourceList(list));

                GameSystem.scene_manager.ActiveLoadingIcon(false);

                state_machine.owner.song_artist_.gameObject.SetActive(true);

                // リソースに1つ以上バンドルがあれば
                if (downloader.update_list.Count > 0)
                {
                    // MB単位に変更
                    int size = (int)(UnityEngine.Mathf.CeilToInt((float)downloader.download_total_size / UnityEngine.Mathf.Pow(1024, 2)));
                    // 端末の空き確認
                    if (StorageInfo.GetStorageAvailableByte() <= (ulong)downloader.download_total_size)
                    {
                        bool cancel = false;

                        GameSystem.popup_manager.SetPopup(
                            0,
                            new UnityEngine.Vector2(600, limit),
                            true,
                            false,
                            string.Format(
                                "空き容量がありません。",
                                size,
                                SizeFormat[2]
                            ),
                            (int p) => { cancel = true; DownloadCancel(0); },
                            null,
                            null,
                            true
                        );

                        // Holds here until the popup's OK sets cancel.
                        while (!cancel)
                        {
                            yield return null;
                        }
                        yield break;
                    }

                    // 50MB以上ならダイアログを出す
                    if (size >= 50)
                    {
                        GameSystem.popup_manager.SetPopup(
                            0,
                            new UnityEngine.Vector2(600, limit),
                            true,
                            true,
                            string.Format(
                                "{0}{1}以上のデータの\nダウンロードを行います。\nWi-Fi環境での実行をおすすめします。",
                                50,
                                SizeFormat[2]
                            ),
                            DownLoadStart,
                            DownloadCancel
                        );

                        // On cancel, DownloadCancel leaves the state and OnExit stops this
                        // coroutine, so the loop needs no exit of its own.
                        while (!isDownload)
                        {
                            yield return null;
                        }
                    }
                    else
                    {
                        DownLoadStart(0);
                    }

                    // Starts the stall timer that OnProc measures against limit.
                    cnt = UnityEngine.Time.realtimeSinceStartup;

                    // ダウンローダーを持った直列タスクを進行する
                    GameSystem.binder.SetInstallerSize((int)CRI.BindModule.LOADING_CHUNK_SIZE.LOADING_SMALL);
                    // The downloader goes to DownloadManager's queue with InstallComp and a
                    // resource-code setter as the task's callbacks.
                    DownloadManager.queue.Enqueue(new DownloadTask(downloader, InstallComp, (System.Collections.Generic.Dictionary<string, ResourceManager.ResourceCode> resource_list) => { ResourceManager.SetResourceCode(resource_list); }));

                    // ダウンロード終了チェック
                    while (DownloadManager.isDownload)
                    {
                        yield return null;
                    }
                }
                else
                {
                    // No download is needed: the black back panel is removed and the bar is filled
                    // and hidden.
                    GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
                    state_machine.owner.progress_bar_.value = 1;
					state_machine.owner.progress_bar_.gameObject.SetActive (false);

                    // アセットデータだけ更新する場合はレスポンスのリソースコードを適用
                    ResourceManager.SetResourceCode(downloader.resource_list);

                    // Disposed only on this branch. The other branch hands the downloader to the
                    // queued task instead.
                    downloader.Dispose();

                    state_machine.SetState<NextSceneState>();
                }

                // バインドルールの読み込み
                LoadBindRule();

                GameConfig.game_config_data.resVer = resVer;
                GameConfig.SaveGameData();
            }

            
            /// <summary>
            /// For each rule name, the decrypted code data is split on commas into that rule's
            /// list. Example: "a,,b" gives three entries, the middle one an empty string.
            /// </summary>
            private void LoadBindRule()
            {
                ResourceManager.BindRule.Init();
                foreach (string key in ResourceManager.BindRule.GetRuleNameList())
                {
                    UnityEngine.Debug.Log("Rule Key : " + key);
                    string rule_string = ResourceManager.GetDecryptCodeData(key);   // 複合化実施
                    System.Collections.Generic.List<string> rule_list = new System.Collections.Generic.List<string>(rule_string.Split(','));
                    ResourceManager.BindRule.SetRule(key, rule_list);
                }
            }

            /// <summary>
            /// Install finished. The bar is filled and hidden, the touch icon appears, and Sync
            /// waits for the tap that continues.
            /// </summary>
            private void InstallComp()
            {
                UnityEngine.Debug.Log("InstallComp");
                state_machine.owner.progress_bar_.value = 1;
                state_machine.owner.progress_bar_.gameObject.SetActive(false);
                state_machine.owner.touch_icon_.gameObject.SetActive(true);

                state_machine.StartCoroutine(Sync());
            }

            /// <summary>
            /// イメージが表示されるまで画面タッチのウェイト
            /// </summary>
            private System.Collections.IEnumerator Sync()
            {
                // Checks every frame for a release of mouse button 0. The first release removes
                // the black back panel and enters NextSceneState.
                while (true)
                {
                    if (UnityEngine.Input.GetMouseButtonUp(0))
                    {
                        GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
                        state_machine.SetState<NextSceneState>();
                        break;
                    }

                    yield return null;
                }
            }
        }

        /// <summary>
        /// Final state. It asks the scene manager to load the Loading scene and does nothing else.
        /// </summary>
        public class NextSceneState : FSM.StateMachine<TitleState>.StateModule
        {
            public override void OnEnter()
            {
                GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Loading);
            }

            public override void OnProc()
            {
                base.OnProc();
            }

            public override void OnExit()
            {
            }
        }
        #endregion
        #endregion
    }
}
