/*
 * Runs the in-app amethyst store on Android. A birth-date check comes first; then the store asks
 * the game server for the product list and asks Google for SKU details and unfinished purchases.
 * Unfinished purchases are settled before the rows are built. A purchase passes through three
 * steps: a server start call that returns a bridge transaction id, the Google purchase and
 * consume, and a server end call that sends the purchase receipt. Each pending purchase is saved
 * in GameConfig's purchase_trans_list, so a purchase cut off partway can be finished the next time
 * the store opens. Button layers, the loading icon and the black backing are pushed and popped in
 * pairs across these coroutines and callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Academy;
using Academy.Common;
using Academy.GameData;
using Academy.UI;
using Academy.Popup;
using PathologicalGames;
using UnityEngine;
using AppPurchase;
using API;

namespace Academy.Shop
{
    public class ItemStoreManager : MonoBehaviour
    {
		/// <summary>
		/// Scene key for GameTextList lookups; every purchase error popup reads
		/// SHOP_ACCOUNTING_TEXT_01 from this table.
		/// </summary>
		public const string TextBankSceneName = "Shop";
		/// <summary>
		/// GridScriptにリストを送るリスト
		/// </summary>
		List<ShopAmethystList> item_list = new List<ShopAmethystList>();
		/// <summary>
		/// プロダクト名で登録して商品名、アメジスト数の情報が入っている
		/// </summary>
		Dictionary<string, ShopAmethystBuyData> prodict_list = new Dictionary<string, ShopAmethystBuyData>();
		/// <summary>
		/// ポップオブジェクト
		/// </summary>
		BuyPopObject popup;
        /// <summary>
        /// グリッドペア単位を管理するprefab
        /// </summary>
        [SerializeField]
        UIGrid list_grid;
        /// <summary>
        /// グリッド単位を管理するprefab
        /// </summary>
        [SerializeField]
        UIGrid grid;
        /// <summary>
        /// アイテムStoreの商品
        /// </summary>
        [SerializeField]
        ShopAmethystList store_item_prefab;
        /// <summary>
        /// setupをactiveしている間を一度だけするための判定
        /// </summary>
        bool init_flag_ = false;
		/// <summary>
		/// ポップが置かれるtransformを格納
		/// </summary>
		Transform buy_pop_trans_;
		/// <summary>
		/// ボタンの数分のデリゲートをアタッチする
		/// </summary>
		[SerializeField]
		List<Academy.UI.DecisionButton> button;
		/// <summary>
		/// 閉じるボタン
		/// </summary>
		[SerializeField]
		Academy.UI.DecisionButton close_button = null;
		/// <summary>
		/// ポップアップ
		/// </summary>
		[SerializeField]
		BuyPopObject popup_prefab;

        /// <summary>
        /// Row transforms spawned from the item pool by CreateList. Close despawns each one and
        /// empties the list, so every spawned row must be added here.
        /// </summary>
        List<Transform> menu_trans_list_ = new List<Transform>();
        public delegate void RequestProductErrorCallbackRequestProductErrorCallback(string error);
        [SerializeField]
        GameObject store_base_obj_;
        [SerializeField]
        AccountingAgePopup age_popup_;
        /// <summary>
        /// Fade states captured at the start of Open. Error and close paths pass both to
        /// FadeSaveReset, which returns the screen to the fade it had before the store opened.
        /// </summary>
        FadeController.BackFadeParam fade_param_ = new FadeController.BackFadeParam();
        FadeController.BackFadeParam non_panel_fade_param_ = new FadeController.BackFadeParam();
        /// <summary>
        /// Arguments of the latest StoreEndAPI call, kept so OnRetry can resend the same end
        /// request after a network error. There is only one slot, so a later StoreEndAPI call
        /// replaces what a retry would resend.
        /// </summary>
        GameConfigData.PurchaseParameter temp_end_api_params_;
		bool temp_end_api_restore_;
        [SerializeField]
        UIPanel panel_;
        /// <summary>
        /// Copies of the BirthCheckOpen arguments. SetBirthFinish gets only an int flag, so it
        /// reads these to call Open with the same settings once a birth date is entered. Open also
        /// rewrites save_launcher_active_, and CreateList reads it.
        /// </summary>
        bool save_isCloseButton_;
        ButtonTemplate.DelegateFlag save_callback_;
        int save_panel_depth_ = 600;
        int save_sort_order_ = 0;
        bool save_launcher_active_ = false;

        /// <summary>
        /// Error handler passed to BirthCheckOpen. GetBirthApiErrorEnd calls it at most once and
        /// then clears it.
        /// </summary>
        ButtonTemplate.DelegateFlag error_collback_;

        /// <summary>
        /// Decremented whenever StoreEndAPI or a consume step finishes, whether it succeeds or
        /// fails.
        /// </summary>
        int product_cnt;

        [SerializeField]
        AndroidBackKey android_back_key_;

        [SerializeField]
        SetBinderTexture binder_texture_;
        [SerializeField]
        UITexture back_texture_;

        /// <summary>
        /// Holds whichever PrefabPool Initilize built last. Both pools are registered with the
        /// scene controller, which spawns and despawns by prefab transform.
        /// </summary>
        PrefabPool pool { get; set; }

        /// <summary>
        /// Entry point that checks the birth date before opening. The coroutine is started on
        /// GameSystem.instance rather than on this component because this GameObject may still be
        /// inactive here, and an inactive MonoBehaviour cannot start coroutines. The order is
        /// texture load, then the birth API, then either the age popup or Open.
        /// </summary>
        public void BirthCheckOpen(bool isCloseButton = false, ButtonTemplate.DelegateFlag callback = null, int panel_depth = 600, int sort_order = 0, bool launcher_active = false, ButtonTemplate.DelegateFlag error_callback = null)
        {
            GameSystem.instance.StartCoroutine(BaseTextureLoad(isCloseButton, callback, panel_depth, sort_order, launcher_active, error_callback));
            
        }

        public void InfometionClose()
        {
            age_popup_.InfometionClose();
        }

        public bool StoreIsActive()
        {
            // Uses activeSelf, so it reports this object's own flag even when a parent is
            // inactive.
            return gameObject.activeSelf;
        }

		void TransactionListButton(int flag)
		{
			// The URL entry's view type decides between the device browser and the in-game web
			// view. FundsButton follows the same pattern with another entry.
			var url = URLList.GetUrl("Transaction_Law");
			switch (url.GetViewType())
			{
			case URL.ViewType.Browser:
				Application.OpenURL(url.GetURL());
				break;
			default:
				CreateNoticeWebView(url.GetURL());
				break;
			}
		}
		void FundsButton(int flag)
		{
			var url = URLList.GetUrl("Settlement");
			switch (url.GetViewType())
			{
			case URL.ViewType.Browser:
				Application.OpenURL(url.GetURL());
				break;
			default:
				CreateNoticeWebView(url.GetURL());
				break;
			}
		}

		void CreateNoticeWebView(string url)
		{
			// The close callback drops the reference through CloseWebView, so a later button press
			// creates a fresh web view.
			webViewObject = GameSystem.CreateWebView();
			webViewObject.close_call_back = () => { CloseWebView(); };
			webViewObject.Init(true);
            webViewObject.LoadURL(url);
            webViewObject.Draw(true);
		}

		void CloseWebView()
		{
			GameSystem.DeleteWebView();
			webViewObject = null;
		}

        WebViewController webViewObject;

        public IEnumerator LoadTexture()
        {
            // Loads only when no texture is assigned yet, so later opens reuse the first
            // parchment. The callback applies the loaded binder and copies its texture into
            // back_texture_.
            if (back_texture_.mainTexture == null)
            {
                yield return GameSystem.instance.StartCoroutine(binder_texture_.LoadTexture(TextureList.GetFileName("PARCHMENT_00"), (p) => { p.Apply(); back_texture_.mainTexture = p.ui_tex.mainTexture; }, GameSystem.instance));

            }
            yield break;
        }

        /// <summary>
        /// オープンを呼び出すためのオブジェクト
        /// </summary>
        /// <returns></returns>
        private IEnumerator BaseTextureLoad(bool isCloseButton = false, ButtonTemplate.DelegateFlag callback = null, int panel_depth = 600, int sort_order = 0, bool launcher_active = false, ButtonTemplate.DelegateFlag error_callback = null)
        {
            // The background texture finishes loading before any of the store's own state changes.
            yield return GameSystem.instance.StartCoroutine(LoadTexture());
            error_collback_ = error_callback;
            panel_.depth = panel_depth;
            panel_.sortingOrder = sort_order;
            // The store is placed under the center anchor at unit scale while the birth check
            // runs. store_base_obj_ stays hidden until CreateList shows the finished list.
            transform.parent = GameSystem.center_anchor;
            transform.localScale = Vector3.one;
            gameObject.SetActive(true);
            store_base_obj_.SetActive(false);

            save_isCloseButton_ = isCloseButton;
            save_callback_ = callback;
            save_panel_depth_ = panel_depth;
            save_sort_order_ = sort_order;
            save_launcher_active_ = launcher_active;

            // Started on this component, which the SetActive(true) call above has just activated.
            StartCoroutine(GetBirthApi(isCloseButton, callback, panel_depth, sort_order, launcher_active));
        }

        private IEnumerator GetBirthApi(bool isCloseButton = false, ButtonTemplate.DelegateFlag callback = null, int panel_depth = 600, int sort_order = 0, bool launcher_active = false)
        {
            var api = new API.BridgeGetBirthAPI(this);
            GameSystem.scene_manager.ActiveLoadingIcon(true);
            // This NextLayer is paired with the BackLayer after the request and is popped on every
            // outcome.
            GameSystem.button_controller.NextLayer();
            yield return StartCoroutine(api.RequestToPost());
            GameSystem.scene_manager.ActiveLoadingIcon(false);
            // Takes the code from the success body, then from the error body, and uses -1 when
            // neither arrived. For example, a request with no response gives -1 and leads to the
            // error popup. The other API coroutines derive their code the same way.
            int error_code = 0;
            if(api == null)
            {
                error_code = -1;
            }
            else if (api.data != null)
            {
                error_code = (int)api.data.code;
            }
            else if (api.error_data != null)
            {
                error_code = (int)api.error_data.code;
            }
            else
            {
                error_code = -1;
            }

            GameSystem.button_controller.BackLayer();
            if (error_code == 0)
            {
                // A null birthYearMonth means no birth date is on record. The age popup asks for
                // it and then calls SetBirthFinish, which opens the store with the saved
                // arguments. Otherwise the store opens directly.
                if (api.data.birthYearMonth == null)
                {
                    age_popup_.SetBirthPopupActive(panel_depth, callback, SetBirthFinish, sort_order, launcher_active);
                }
                else
                {
                    Open(isCloseButton, callback, panel_depth, sort_order, launcher_active);
                }
            }
            else
            {
                // When the player closes the error popup, GetBirthApiErrorEnd runs.
                API.ErrorCodeList.ErrorCodePopup((int)error_code, 1000, GetBirthApiErrorEnd);
            }
 
        }

        private void SetBirthFinish(int flag)
        {
            Open(save_isCloseButton_, save_callback_, save_panel_depth_, save_sort_order_, save_launcher_active_);
        }

        /**
         * [isCloseButton false]   ショップを閉じるボタンを非表示にする
         * [isCloseButton true]    ショップを閉じるボタンを表示する
         */
        public void Open(bool isCloseButton = false, ButtonTemplate.DelegateFlag callback = null, int panel_depth = 600, int sort_order = 0, bool launcher_active = false)
        {
            // Captured on every open, before any fade changes, so that PurchaseClose and the error
            // paths can restore it.
            fade_param_ = GameSystem.fade_controller.GetFadeParam();
            non_panel_fade_param_ = GameSystem.fade_controller.GetNonPanelFadeParam();
            // Initilize runs once per component lifetime. It ends with Close, which deactivates
            // the object, so the SetActive(true) further down is what shows the store.
            if (init_flag_ == false)
            {
                Initilize();
                init_flag_ = true;
            }

            // When Google billing is not active, the caller's callback becomes the popup's button
            // handler and the method returns. In that case no layer is pushed and the store is not
            // shown.
            if (AppPurchase.PurchaseBase<GooglePurchase>.isActive == false)
            {
                string message = "Googleのアカウントに\nログインしていないため\nご利用できません。\nログイン後もう一度お試しください。";
                Academy.Popup.Popup popup = GameSystem.popup_manager.SetPopup(0, new Vector2(500.0f, 300.0f), true, false, message, null, null, null, false, 100, callback).GetComponent<Academy.Popup.Popup>();
                popup.SetDepth(1000, 100);
                return;
            }

            // The Android back key is routed to the close button only when that button is shown.
            // Close clears the routing.
            if (isCloseButton == true)
            {
                android_back_key_.SetSendMessageObject(close_button.gameObject, "OnClick");
            }

			save_launcher_active_ = launcher_active;
            // Paired with the BackLayer in CreateList after the list is built. On the store-list
            // error path, PurchaseClose pops it instead.
            GameSystem.button_controller.NextLayer();
            GameSystem.scene_manager.ActiveLoadingIcon(true);
            panel_.depth = panel_depth;
            panel_.sortingOrder = sort_order;
            transform.parent = GameSystem.center_anchor;
            transform.localScale = Vector3.one;
            close_button.gameObject.SetActive(isCloseButton);
            // The caller's callback runs when the close button is pressed, so the caller decides
            // what closing does.
            close_button.SetDelegate(callback);
            gameObject.SetActive(true);

            StartCoroutine(LoadAmethystOpen());
        }

        /// <summary>
        /// ストアを閉じる
        /// </summary>
        public void Close()
        {
            // Releases the back key that Open may have routed to the close button.
            android_back_key_.SetSendMessageObject(null, "OnClick");

            store_base_obj_.SetActive(true);

            // Empties the product dictionary and returns every pooled row, so the next Open
            // rebuilds everything from the APIs.
            prodict_list.Clear();
            foreach (var v in menu_trans_list_)
            {
                GameSystem.scene_controller.PoolDespown(v);
            }
            menu_trans_list_.Clear();
            item_list.Clear();
            // Moved back under GameSystem.instance; BaseTextureLoad and Open move it to the center
            // anchor again.
            transform.parent = GameSystem.instance.transform;
            transform.localScale = Vector3.one;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// ストアを開く処理コルーチン
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadAmethystOpen()
        {
            // The panel stays transparent while the texture may still be loading, so the store is
            // never drawn without its background.
            panel_.alpha = 0;
            yield return StartCoroutine(LoadTexture());
            panel_.alpha = 1;

            store_base_obj_.SetActive(false);

            // The store list request continues the open sequence, and CreateList finishes it.
            StartCoroutine(GetStoreListAPI());
        }

        void Awake()
        {
            // Billing is set up in Awake so that it is initialised before Open checks
            // PurchaseBase<GooglePurchase>.isActive.
            GooglePlayPurchase.Init(BillingSupportedCallback);
        }
        /**
         * 初期化処理
         */
        void Initilize()
        {
            // Row pool: limitInstances with limitAmount 10 caps the number of rows at ten, and
            // cullDespawned with cullAbove 1 trims despawned extras down to one.
            pool = new PrefabPool(store_item_prefab.transform);
            pool.cullDespawned = true;
            pool.cullAbove = 1;
            pool.limitAmount = 10;
            pool.limitInstances = true;
            GameSystem.scene_controller.PrefabPoolCreate(pool);

			// Buy popup pool, capped at one instance because only one popup is shown at a time.
			pool = new PrefabPool(popup_prefab.transform);
			pool.cullDespawned = true;
			pool.cullAbove = 1;
			pool.limitAmount = 1;
			pool.limitInstances = true;
			GameSystem.scene_controller.PrefabPoolCreate(pool);

			// The button list must hold at least three entries: 0 opens the settlement page, 1
			// opens the transaction law page, and 2 shows the birth information popup.
			button[0].SetDelegate(FundsButton);
			button[1].SetDelegate(TransactionListButton);
			button[2].SetDelegate(OpenWebview);
			// Close hides the store once setup is done. Open activates it again afterwards.
			Close();
        }

		void Start()
		{
		}

		/// <summary>
		/// 少し待ってから処理するコルーチンへのデリゲート呼び出し
		/// </summary>
		/// <returns></returns>
		IEnumerator WaitCallDelegate(Academy.UI.ButtonTemplate.DelegateFlag callback)
		{
			yield return new WaitForSeconds (1.0f);
			//デリゲートを実行させる
			callback(0);
		}

		void OpenWebview(int index)
		{
			// The store body is hidden while the birth information popup is up. CloseInfoButton
			// shows it again when the popup closes.
			store_base_obj_.SetActive(false);
            age_popup_.BirthInformationPopupActive(600, CloseInfoButton);
            age_popup_.SetDepth(panel_.depth, panel_.sortingOrder);
		}

        void CloseInfoButton(int index)
        {
            store_base_obj_.SetActive(true);
        }

        /**
         * リストの生成
         */
        void CreateList()
        {
            Debug.Log("*********************************************************************\n" +
                      "*********************************************************************\n" +
                      "*********************************************************************\n" +
                      "*********************************************************************\n" +
                      "*********************************************************************\n" +
                      "*********************************************************************\n" +
                      "*********************************************************************\n" +
                      "*********************************************************************\n" +
                      "*********************************************************************\n"
                    );
            // Last step of the open sequence: it pops the layer pushed in Open and hides the
            // loading icon.
            GameSystem.button_controller.BackLayer();
            GameSystem.scene_manager.ActiveLoadingIcon(false);
            if(save_launcher_active_ == true)
            {
                GameSystem.launcher.ActiveButton();
            }
            store_base_obj_.SetActive(true);
            // i is the position in the dictionary, and ToArray is rebuilt on each access. Products
            // Google did not return are skipped, but i still counts them. For example, with
            // entries A (no SKU), B and C, rows B and C get indices 1 and 2. PushItem uses that
            // index on ToArray, so the dictionary must stay unchanged between building the list
            // and a tap.
            for (int i = 0; i < prodict_list.Count; i++)
            {
                if (prodict_list.ToArray()[i].Value.active == false)
                {
                    continue; 
                }
                // Rows are spawned high above the view at y 1000. AddChild reparents them into the
                // grid, and Reposition lays them out.
                Transform trans = GameSystem.scene_controller.PoolObjectCreate(store_item_prefab.transform, Vector3.up * 1000.0f, Quaternion.identity);
                menu_trans_list_.Add(trans);
                ShopAmethystList item = trans.GetComponent<ShopAmethystList>();
                item.CreateAmethystData(prodict_list.ToArray()[i].Value, (p) => { PushItem(p); }, i);
                item_list.Add(item);
                list_grid.AddChild(trans);
                trans.localScale = Vector3.one;
            }
            grid.Reposition();
        }

		/// <summary>
		/// キャンセルボタン
		/// </summary>
		/// <param name="index"></param>
		void PushCancel(int index)
		{
			PopClose(index);
		}

		void PopClose(int index)
		{
			// Returns the buy popup to its pool, then undoes the layer and backing that PushItem
			// added.
			GameSystem.scene_controller.PoolDespown(buy_pop_trans_);
			PurchaseClose(0);
		}

		/// <summary>
		/// ストア側のブラックパネルとボタンレイヤーをもとに戻す処理
		/// </summary>
		/// <param name="index">Index.</param>
		void PurchaseClose(int index)
		{
            // Undoes one NextLayer and the black backing, and restores the fade captured in Open.
            // Each call must match one earlier NextLayer.
            GameSystem.scene_manager.ActiveLoadingIcon(false);
            GameSystem.fade_controller.FadeSaveReset(fade_param_, non_panel_fade_param_);
            GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
            GameSystem.button_controller.BackLayer();
		}

		/// <summary>
		/// アイテムが買われた時に呼ばれる
		/// </summary>
		/// <param name="index">Index.</param>
		void PushItem(int index)
		{
            // The new layer blocks the store buttons behind the popup. The black backing at depth
            // 601 and alpha 0.7 sits just above the store's default depth of 600.
            GameSystem.button_controller.NextLayer();
			//現在のストアを透明にする
            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 601, 0.7f, 0);

			// index is the dictionary position that CreateList gave the row.
			ShopAmethystBuyData buy_data = prodict_list.ToArray()[index].Value;

			//ポップアップを構築する
			buy_pop_trans_ = GameSystem.scene_controller.PoolObjectCreate(popup_prefab.transform);
			buy_pop_trans_.parent = transform;
			buy_pop_trans_.localScale = Vector3.one;
			buy_pop_trans_.localPosition = Vector3.zero;
			popup = buy_pop_trans_.GetComponent<BuyPopObject>();
			// Confirming starts BuyItem with this product's data. Cancelling calls PopClose. The
			// popup is drawn at depth 1000 with sort order 100.
			popup.Setup(buy_data, (p) => {
				StartCoroutine(BuyItem(buy_data));
			}, PopClose, 1000, 100);
        }

        /// <summary>
        /// 購入確定して購入シーケンスをやる
        /// </summary>
        /// <param name="buy_data"></param>
		IEnumerator BuyItem(ShopAmethystBuyData buy_data)
        {
            // The buy delegate is cleared first so that a second tap cannot start another
            // purchase. PopClose then pops the popup's layer and backing, and the new layer and
            // backing at depth 1000 cover the store for the whole purchase.
            popup.ClearBuyButtonDelegate();
            PopClose(0);
            GameSystem.button_controller.NextLayer();
            Debug.Log(buy_data.product_name);

            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 1000, 0.7f, 0);
            GameSystem.scene_manager.ActiveLoadingIcon(true);
            yield return StartCoroutine(BuyAmethystStartAPI(buy_data.product_name, (api) => 
            {
                // The pending entry is saved before the Google purchase starts, with its purchase
                // left null. PurchaseCallback later finds it by product id and that null purchase.
                List<GameConfigData.PurchaseParameter> param = GameConfig.game_config_data.purchase_trans_list;
                GameConfigData.PurchaseParameter pp = new GameConfigData.PurchaseParameter();
                pp.product_id = api.post_data.productId;
                pp.bridge_trans_id = api.data.bridgeTransId.ToString();
                param.Add(pp);
                GameConfig.SaveGameData();
                GooglePlayPurchase.PurchaseProduct(api.post_data.productId, PurchaseCallback);
            }, (error_code) => 
            {
                // On a start error, the layer pushed above is popped here. PushErrorEnd then hides
                // the loading icon and resets the fade.
                GameSystem.button_controller.BackLayer();
                API.ErrorCodeList.ErrorCodePopup((int)error_code, 1000, PushErrorEnd);
            }));
		}

        /// <summary>
        /// Calls exactly one of its callbacks once the request finishes: api_finish for code 0, or
        /// error with the nonzero code.
        /// </summary>
        IEnumerator BuyAmethystStartAPI(string productId, System.Action<API.BuyAmethystStartAPI> api_finish, System.Action<int> error)
        {
            API.BuyAmethystStartAPI api = new API.BuyAmethystStartAPI(this);
            API.BuyAmethystStartAPI.PostData data = new API.BuyAmethystStartAPI.PostData();
            data.productId = productId;
            api.SetPostParam(data);
            yield return StartCoroutine(api.RequestToPost());
            int error_code = 0;
            if (api.data != null)
            {
                error_code = (int)api.data.code;
            }
            else if (api.error_data != null)
            {
            	error_code = (int)api.error_data.code;
            }
            else
            {
            	error_code = -1;
            }
            switch (error_code)
            {
                case 0:
                    break;
                default:
                    error((int)error_code);
                    yield break;
            }

            if (api_finish != null)
            {
                api_finish(api);
            }
        }

        void PushErrorEnd(int flag)
        {
            GameSystem.scene_manager.ActiveLoadingIcon(false);
            GameSystem.fade_controller.FadeSaveReset(fade_param_, non_panel_fade_param_);
        }

        void GetBirthApiErrorEnd(int flag)
        {
            // Calls the caller's error handler only once, then drops it.
            if(error_collback_ != null)
            {
                error_collback_(0);
                error_collback_ = null;
            }
            transform.parent = GameSystem.instance.transform;
            transform.localScale = Vector3.one;
            GameSystem.scene_manager.ActiveLoadingIcon(false);
        }

        #region AMETHYST API

        /// <summary>
        /// ストアリストを取得する。
        /// </summary>
        /// <returns></returns>
        IEnumerator GetStoreListAPI()
        {
            // Cleared first so a reopen starts empty. Dictionary.Add throws if a productId appears
            // twice.
            prodict_list.Clear();

            API.GetIdAndroid api = new API.GetIdAndroid(this);
            yield return StartCoroutine(api.RequestToPost());
            Debug.LogWarning("GetStoreListAPI");

            int error_code = 0;
            if(api == null)
            {
                error_code = -1;
            }
            else if (api.data != null)
            {
                error_code = (int)api.data.code;
            }
            else if (api.error_data != null)
            {
                error_code = (int)api.error_data.code;
            }
            else
            {
                error_code = -1;
            }
            Debug.LogWarning("GetStoreListAPI error_code = " + error_code);
            switch (error_code)
            {
                case 0:
                    break;
                default:
                    GameSystem.scene_manager.ActiveLoadingIcon(false);
                    GameSystem.fade_controller.FadeSaveReset(fade_param_, non_panel_fade_param_);
                    // Error popup at depth 550. Closing it runs StoreListApiError, which pops
                    // Open's layer.
                    API.ErrorCodeList.ErrorCodePopup((int)error_code, 550, null, StoreListApiError);
                    yield break;
            }

            // Every product starts inactive. QueryInventoryCallback activates only those Google
            // returns SKU details for.
            for (int i = 0; i < api.data.products.Count; i++)
            {
                ShopAmethystBuyData buyData = new ShopAmethystBuyData();
                buyData.product_name = api.data.products[i].productId;
                buyData.amethyst_num = api.data.products[i].amethyst;
                buyData.bonus_amethyst_num = api.data.products[i].bonus;
                prodict_list.Add(buyData.product_name, buyData);
            }

            // Asks Google for SKU details and owned purchases for these product ids. The answer
            // arrives in QueryInventoryCallback.
            GooglePlayPurchase.QueryInventory(prodict_list.Select((p) => { return p.Value.product_name; }).ToArray(), QueryInventoryCallback);
        }

        void StoreListApiError(int flag)
        {
            // Pops the layer pushed in Open, then tells end_product_ that loading failed.
            PurchaseClose(0);

            if(end_product_ != null)
            {
                end_product_("error");
            }
        }

        /// <summary>
        /// Store End API呼び出し
        /// </summary>
        IEnumerator StoreEndAPI(GameConfigData.PurchaseParameter param, bool restore = false)
        {
            // Waits one second before every end request, including each one made during a restore.
            yield return new WaitForSeconds(1.0f);

			// Saved for OnRetry before the request, so a retry resends exactly this entry.
			temp_end_api_params_ = param;
			temp_end_api_restore_ = restore;
			
			API.BuyAmethystEndAPI api = new API.BuyAmethystEndAPI(this);
            API.BuyAmethystEndAPI.PostData data = new API.BuyAmethystEndAPI.PostData();
            GooglePurchase purchase = param.purchase;
            // The receipt JSON is encoded with Encoding.Default and then Base64. The bridge id
            // string is parsed as an int and cast to uint, so it must fit in an int.
            data.purchaseData = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(purchase.originalJson));
            data.dataSignature = purchase.signature;
			data.bridgeTransId = (uint)int.Parse(param.bridge_trans_id);
            Debug.LogWarning("StoreEndAPI ");
            api.SetPostParam(data);
            yield return StartCoroutine(api.RequestToPost());

            int error_code = 0;
            if (api.data != null)
            {
                error_code = (int)api.data.code;
            }
            else if (api.error_data != null)
            {
            	error_code = (int)api.error_data.code;
            }
            else
            {
            	error_code = -1;
            }

            Debug.LogWarning("EndAPI param = " + param);

            //restoreで20039が帰ってきたら古い情報なので削除
            if (error_code == API.ErrorCodeList.code20039)
            {
                if (restore)
                {
                    Debug.LogWarning("API.ErrorCodeList.code20039");
                    GameConfig.game_config_data.purchase_trans_list.Remove(param);
                    GameConfig.SaveGameData();
                    yield break;
                }
            }




            string pop_text = string.Empty;

            switch (error_code)
            {
                // On a network error the entry stays in the list. The popup's retry calls OnRetry,
                // which resends the saved parameters.
                case -1://ネットワークエラー
                    Debug.LogWarning("default API.ErrorCodeList." + error_code);
                    GameSystem.scene_manager.ActiveLoadingIcon(false);
                    API.ErrorCodeList.ErrorCodePopup((int)error_code, 1000, null, OnRetry);
                    yield break;
                case 0://購入完了
                    // On success the entry is removed and saved, and the payment is reported with
                    // quantity 1. This reads currencyCode and price from prodict_list, so the
                    // product must have been filled in by QueryInventoryCallback.
                    product_cnt--;
                    GameConfig.game_config_data.purchase_trans_list.Remove(param);
                    GameConfig.SaveGameData();
                    Debug.Log(string.Format("Item Name:{0}\nItem Num:{1}\ncurrencyCode:{2}\nprice:{3}", param.purchase.productId, 1, prodict_list[param.purchase.productId].currencyCode, double.Parse(prodict_list[param.purchase.productId].price)));
                    Partytrack.sendPayment(param.purchase.productId, 1, prodict_list[param.purchase.productId].currencyCode, double.Parse(prodict_list[param.purchase.productId].price));
                    Debug.LogWarning("API.ErrorCodeList.code0");
                    // A restore skips PurchaseClose because it runs under Open's layer, which
                    // CreateList pops.
                    if (!restore)
                    {
                        PurchaseClose(0);
                    }
                    yield break;
                // Handled like success and the entry is removed, but no payment is reported.
                case API.ErrorCodeList.code20117://決済は済んでいるが成功
                    product_cnt--;
                    GameConfig.game_config_data.purchase_trans_list.Remove(param);
                    GameConfig.SaveGameData();
                    Debug.Log(string.Format("Item Name:{0}\nItem Num:{1}\ncurrencyCode:{2}\nprice:{3}", param.purchase.productId, 1, prodict_list[param.purchase.productId].currencyCode, double.Parse(prodict_list[param.purchase.productId].price)));
                    if (!restore)
                    {
                        PurchaseClose(0);
                    }
                    yield break;
                default://それ以外
                    // The entry stays in purchase_trans_list. The popup shows the table text
                    // followed by the code in parentheses, and PushCancel closes it.
                    product_cnt--;
                    Debug.LogWarning("default API.ErrorCodeList." + error_code);
                    GameSystem.scene_manager.ActiveLoadingIcon(false);
                    GameSystem.fade_controller.FadeSaveReset(fade_param_, non_panel_fade_param_);
                    pop_text = GameTextBank.GameTextList.GetTable(TextBankSceneName,"SHOP_ACCOUNTING_TEXT_01").text + "(" + error_code + ")";
                    Academy.Popup.Popup pop = GameSystem.popup_manager.SetPopup(0, new Vector2(500.0f, 300.0f), true, false, pop_text, PushCancel).GetComponent<Academy.Popup.Popup>();
                    pop.SetDepth(1000, 100);
                    yield break;


            }
        }

        private void OnRetry(int index)
        {
            // Shows the loading icon again and repeats the last end request with the same
            // parameters and restore flag.
            GameSystem.scene_manager.ActiveLoadingIcon(true);
            StartCoroutine(StoreEndAPI(temp_end_api_params_, temp_end_api_restore_));
        }
        #endregion

        void BillingSupportedCallback(string error)
        {

        }

        /**
         * 全商品情報を取得した時のコールバック。Skusには中身が入ってる
         */
        void QueryInventoryCallback(string error, List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            Debug.Log(string.Format("Error:{0}\n", error));
            // If Google returns an error, PurchaseClose pops Open's layer and the list is never
            // built.
            if (error != null)
            {
                PurchaseClose(0);
                return;
            }

            foreach (GoogleSkuInfo sku in skus)
            {
                // Cuts the title just before its last parenthesis. For example, "Amethyst 100
                // (Game)" has '(' at index 13, and Substring(0, 12) gives "Amethyst 100".
                prodict_list[sku.productId].title = sku.title.Substring(0, sku.title.LastIndexOf('(') - 1);
                // The price string is reduced to its digits, and the result is stored both as the
                // int buy_money and as the string price.
                prodict_list[sku.productId].buy_money = int.Parse(Utility.GetTextForOnlyNumber(sku.price));
                prodict_list[sku.productId].active = true;
                prodict_list[sku.productId].price = Utility.GetTextForOnlyNumber(sku.price);
                prodict_list[sku.productId].currencyCode = sku.priceCurrencyCode;
            }
            // Unfinished purchases are settled before CreateList builds the rows.
            StartCoroutine(ReStore(purchases));
        }

        IEnumerator ReStore(List<GooglePurchase> purchases)
        {
            Debug.Log("-----------------ReStore-----------------------");
            // When Google reports no owned purchases, each saved entry is sent to StoreEndAPI in
            // restore mode. The loop runs backwards so that removals made by StoreEndAPI do not
            // shift entries not yet visited.
            if (purchases == null || purchases.Count <= 0)
            {
                //設定からすべて削除
                for (int i = GameConfig.game_config_data.purchase_trans_list.Count() - 1; i >= 0; i--)
                {
                    Debug.Log("Academy.GameConfig.game_config_data.purchase_trans_list[i].purchase:" + GameConfig.game_config_data.purchase_trans_list[i].purchase.ToString());

                    yield return StartCoroutine(StoreEndAPI(GameConfig.game_config_data.purchase_trans_list[i], true));
                }
                GameConfig.SaveGameData();
            }
            else
			{
				// Entries whose Google purchase never came back hold no receipt, so they are
				// dropped.
				for (int i = GameConfig.game_config_data.purchase_trans_list.Count() - 1; i >= 0; i--)
				{
					if (GameConfig.game_config_data.purchase_trans_list[i].purchase == null)
					{
						GameConfig.game_config_data.purchase_trans_list.RemoveAt(i);
					}
					else
					{
						Debug.Log("Academy.GameConfig.game_config_data.purchase_trans_list[i].purchase:" + GameConfig.game_config_data.purchase_trans_list[i].purchase.ToString());
					}
				}


				Debug.Log("Academy.GameConfig.game_config_data.purchase_trans_list Count : " + GameConfig.game_config_data.purchase_trans_list.Count);

                #region 設定とグーグルトランザクションを買い比べて一致するものがあるなら返品処理して設定から削除
                // For each saved entry whose product Google still reports, the matching Google
                // purchases are removed from the list so the later loop does not open a new
                // transaction for them. The saved entry is then ended.
                for (int i = GameConfig.game_config_data.purchase_trans_list.Count - 1; i >= 0; i--)
                {
                    if (purchases.Select(p => p.productId).Any(p => p == GameConfig.game_config_data.purchase_trans_list[i].purchase.productId))
                    {
                        List<GooglePurchase> trans_list = purchases.Where((p) => (p.productId == GameConfig.game_config_data.purchase_trans_list[i].purchase.productId)).ToList();
                        foreach (var trans in trans_list)
                        {
                            purchases.Remove(trans);
                        }
						yield return StartCoroutine(StoreEndAPI(GameConfig.game_config_data.purchase_trans_list[i], true));
                    }
                }
                #endregion
                // Any entries still left after these end calls are discarded here.
                GameConfig.game_config_data.purchase_trans_list.Clear();

				foreach (var transaction in GameConfig.game_config_data.purchase_trans_list.Select(p => p.purchase).ToList()) 
                {
                    Debug.Log("Academy.GameConfig.game_config_data.purchase_trans_list.purchase : " + transaction.ToString());
                }
                #region グーグル側に購入履歴が残ってるアイテムに対して消費して、課金する処理　設定にデータがない場合は再構築して必ず作る
                foreach (var purchase in purchases)
                {
                    Debug.Log("purchase : " + purchase.ToString());
                }

                // Google purchases with no saved entry get a new bridge transaction. Each one is
                // saved together with its purchase, consumed, and then ended.
                foreach (var google_purchase in purchases)
                {
                    bool is_ConsumeProduct = false;
                    bool is_ConsumeProduct_error = false;
                    GameConfigData.PurchaseParameter pp = null;
                    //消費を待つコルーチン
                    yield return StartCoroutine(BuyAmethystStartAPI(google_purchase.productId, (api) => 
                    {
                        GameConfigData.PurchaseParameter trans = new GameConfigData.PurchaseParameter();
                        trans.product_id = api.post_data.productId;
                        trans.bridge_trans_id = api.data.bridgeTransId.ToString();
                        trans.purchase = google_purchase;
                        pp = trans;
                        GameConfig.game_config_data.purchase_trans_list.Add(pp);
                        GameConfig.SaveGameData();
                        is_ConsumeProduct = true;
                    },
                    (error_code) => 
                    {
                        API.ErrorCodeList.ErrorCodePopup((int)error_code, 1000, PushErrorEnd);
                        is_ConsumeProduct = false;
                    }));
                    // pp stays null when the start API failed; its popup was already shown.
                    if (pp == null)
                    {
                        continue;
                    }
                    GooglePlayPurchase.ConsumeProduct(pp.product_id, (string error, GooglePurchase purchase) =>
					{
						if (error != null)
						{
							Debug.LogErrorFormat("Error:{0}", error);
							GameSystem.scene_manager.ActiveLoadingIcon(false);
							GameSystem.fade_controller.FadeSaveReset(fade_param_, non_panel_fade_param_);
							string message = GameTextBank.GameTextList.GetTable(TextBankSceneName, "SHOP_ACCOUNTING_TEXT_01").text;
							Academy.Popup.Popup popup = GameSystem.popup_manager.SetPopup(0, new Vector2(500.0f, 300.0f), true, false, message, PushCancel).GetComponent<Academy.Popup.Popup>();
							popup.SetDepth(1000, 100);
							product_cnt--;
							is_ConsumeProduct_error = true;
							is_ConsumeProduct = false;
						}
						else
						{
							Debug.Log(purchase.ToString());
							is_ConsumeProduct = false;
						}

                    });
                    // The flag is true only after a successful start, and the consume callback
                    // clears it. This loop holds the coroutine until consumption finishes.
                    while(is_ConsumeProduct)
                    {
                        yield return null;
                    }

                    //エラーが起きてたら処理を返す
                    if(is_ConsumeProduct_error)
                    {
                        continue;
                    }
                    yield return StartCoroutine(StoreEndAPI(pp, true));
                }
                #endregion
            }
            // Runs after every restore path, including those that showed error popups.
            CreateList();
        }

        void PurchaseCallback(string error, int response, GooglePurchase purchase)
        {
            if (error != null)
            {
                Debug.LogErrorFormat("Error:{0}", error);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                GameSystem.fade_controller.FadeSaveReset(fade_param_, non_panel_fade_param_);
                // The pending entry is found through the product id of the last purchase attempt
                // and removed, since no purchase arrived for it.
                GameConfigData.PurchaseParameter rem = GameConfig.game_config_data.purchase_trans_list.Find((p) => (p.product_id == AppPurchase.PurchaseBase<GooglePurchase>.last_purchase_id && p.purchase == null));
                GameConfig.game_config_data.purchase_trans_list.Remove(rem);
                GameConfig.SaveGameData();

                string pop_text = GameTextBank.GameTextList.GetTable(TextBankSceneName, "SHOP_ACCOUNTING_TEXT_01").text;
                Academy.Popup.Popup pop = GameSystem.popup_manager.SetPopup(0, new Vector2(500.0f, 300.0f), true, false, pop_text, PushCancel).GetComponent<Academy.Popup.Popup>();
                pop.SetDepth(1000, 100);
                return;
            }
            Debug.Log(string.Format("Response:{0}\nProductId:{1}\nPurchaseToken:{2}", response, purchase.productId, purchase.purchaseToken));
            // The purchase is attached to the pending entry and saved before consuming. If consume
            // or end then fails, the stored receipt is still there for ReStore on the next open.
            GameConfigData.PurchaseParameter param = GameConfig.game_config_data.purchase_trans_list.Find((p) => (p.product_id == purchase.productId && p.purchase == null));
            param.purchase = purchase;
            GameConfig.SaveGameData();
            GooglePlayPurchase.ConsumeProduct(purchase.productId, ConsumePurchaseCallback);

        }

        void ConsumePurchaseCallback(string error, GooglePurchase purchase)
        {
            // On a consume error the entry keeps its purchase and is not ended here.
            if (error != null)
            {
                Debug.LogErrorFormat("Error:{0}", error);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                GameSystem.fade_controller.FadeSaveReset(fade_param_, non_panel_fade_param_);
                string pop_text = GameTextBank.GameTextList.GetTable(TextBankSceneName, "SHOP_ACCOUNTING_TEXT_01").text;
                Academy.Popup.Popup pop = GameSystem.popup_manager.SetPopup(0, new Vector2(500.0f, 300.0f), true, false, pop_text, PushCancel).GetComponent<Academy.Popup.Popup>();
                pop.SetDepth(1000, 100);
                product_cnt--;
                return;
            }
            // Takes the first entry with this product id.
            GameConfigData.PurchaseParameter param = GameConfig.game_config_data.purchase_trans_list.Find((p) => (p.product_id == purchase.productId));
            StartCoroutine(StoreEndAPI(param));
        }
		
		void RestoreConsumePurchaseCallback(string error, GooglePurchase purchase)
        {
            if (error != null)
            {
                Debug.LogErrorFormat("Error:{0}", error);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                GameSystem.fade_controller.FadeSaveReset(fade_param_, non_panel_fade_param_);
                string pop_text = GameTextBank.GameTextList.GetTable(TextBankSceneName, "SHOP_ACCOUNTING_TEXT_01").text;
                Academy.Popup.Popup pop = GameSystem.popup_manager.SetPopup(0, new Vector2(500.0f, 300.0f), true, false, pop_text, PushCancel).GetComponent<Academy.Popup.Popup>();
                pop.SetDepth(1000, 100);
                product_cnt--;
                return;
            }
            GameConfigData.PurchaseParameter param = GameConfig.game_config_data.purchase_trans_list.Find((p) => (p.product_id == purchase.productId));
            StartCoroutine(StoreEndAPI(param, true));
        }

        IEnumerator Buy(GooglePurchase purchase)
        {
            API.BuyAmethystStartAPI api = new API.BuyAmethystStartAPI(this);
            API.BuyAmethystStartAPI.PostData data = new API.BuyAmethystStartAPI.PostData();
            data.productId = purchase.productId;
            api.SetPostParam(data);
            yield return StartCoroutine(api.RequestToPost());
            int error_code = 0;
            if (api.data != null)
            {
                error_code = (int)api.data.code;
            }
            else if (api.error_data != null)
            {
            	error_code = (int)api.error_data.code;
            }
            else
            {
            	error_code = -1;
            }
            switch (error_code)
            {
                case 0:
                    break;
                default:
                    yield break;
            }

            Debug.Log(string.Format("ProductId:{0}\nPurchaseToken:{1}", purchase.productId, purchase.purchaseToken));

            GameConfigData.PurchaseParameter param = GameConfig.game_config_data.purchase_trans_list.Find((p) => (p.product_id == purchase.productId && p.purchase == null));
            param.purchase = purchase;
            GameConfig.SaveGameData();
            GooglePlayPurchase.ConsumeProduct(param.product_id, RestoreConsumePurchaseCallback);
        }

        public void RequestProductErrorCallback(string error)
        {

        }

        /// <summary>
        /// Set by the caller. StoreListApiError calls it with "error" when the store list request
        /// fails.
        /// </summary>
        public RequestProductErrorCallbackRequestProductErrorCallback end_product_;
    }
}
