/*
 * Drives the My Room event battle button. Initialize picks the first banner that qualifies as a
 * battle event, turns its URL into an event number and records the current time, or sets is_nodata
 * when no banner qualifies. startEvent flags loading and moves the state manager into InitState.
 * Setup then loads the setting file for that event number, asks the settings for arcana info valid
 * now, and shows either the event button with its banner texture or the non-event button, plus the
 * ticket count. Popups use depth 400, and active_event_popup tracks whether one is open.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;
using API;
using System.Text;
using Academy.ArcanaBook;
using Academy.Common;
using Academy;
using Academy.UI;
using Academy.SpecialEvent;
using System.Collections.Generic;

namespace Academy.MyRoom
{
    /// <summary>
    /// マイルームのイベントコントローラ
    /// </summary>
    public class MyRoomSpecialEventController : SceneControllerBase
    {
        
        private enum EventButtonType
        {
            kEventButtonTypeNone,    // なし
            kEventButtonTypePrint,   // プリント演習
            kEventButtonTypeReward,  // 報酬
            kEventButtonTypeUnique,  // ユニーク演習
        }
        
        /// <summary>
        /// Event number 7 gives setting_data_07.json; values of two or more digits are written as
        /// they are, so 12 gives setting_data_12.json.
        /// </summary>
        public	const string	SettingFileNameFmt	= "setting_data_{0:00}.json";
        public	const int 		BattlePrice			= 500;
        
        public	const int  		v116SpPrintEventNumber		= 3;
        public	const int		v120SpPrintEventNumber		= 5;

        /// <summary>State Manager</summary>
        [SerializeField]
        MyRoomSpecialEventState state_;

        /// <summary>イベントボタン表示用テクスチャ</summary>
        [SerializeField]
        SetBinderTexture event_button_tex_;
        
        [SerializeField]
        GameObject event_battle_waku_obj_;
        
        /// <summary>バトルボタン</summary>
        [SerializeField]
        DecisionButton event_battle_button_;
        [SerializeField]
        GameObject event_battle_button_obj_;
        [SerializeField]
        GameObject nonevent_battle_button_obj_;

        [SerializeField]
        DecisionButton nonevent_battle_button_;
        
        /// <summary>料金表示渡</summary>
        [SerializeField]
        GameObject ticket_;

        /// <summary>優待券所持数</summary>
        [SerializeField]
        UILabel ticket_num_;

        /// <summary>イベント選択肢</summary>
        [SerializeField]
        SpecialEventSelectables selectables_;

        /// <summary>イベント選択肢</summary>
        [SerializeField]
        SpecialEventYesnotables yesnotables_;
        
        /// <summary>ジャックさんポップアップ</summary>
		[SerializeField]
		public UILabel jack_text_;
		[SerializeField]
		public UITexture jack_texture_;
		[SerializeField]
		public GameObject jack_blackback_;
		[SerializeField]
	    public DecisionButton jack_ok_;
		[SerializeField]
	    public UISprite jack_baloon1_;
		[SerializeField]
        public UISprite jack_baloon2_;
		[SerializeField]
		public UISprite jack_baloon3_;
        
		/// <summary>★Assetbundle格納</summary>
	    AssetBundle asset_bundle_;
	    
	    /// <summary>
	    /// Stays 0 until Initialize finds a qualifying banner; from then on it holds the value
	    /// EventsReplaceList derives from that banner's URL.
	    /// </summary>
	    int event_number_;

        /// <summary>現在日時</summary>
        DateTime now_date_;
        
        SpecialEventSettingData settings_;

        ArcanaInfo current_arcana_info_;

        API.BannerInformationData current_banner_info_;

        //----
        
        int default_main_button_depth_;
        
		public bool is_load;
		public bool is_nodata;
		/// <summary>
		/// イベント番号
		/// </summary>
	    public int event_number
	    {
	        get{ return this.event_number_; }
	    }

        public bool is_season_event 
        {
            // True for every event number except 1, including 0 when no event banner was found.
            get { return (event_number_ != 1); }
        }

		public bool	active_event_popup{ private set; get; }

        public SpecialEventSelectables selectables
        {
            get { return this.selectables_; }
        }

		public SpecialEventYesnotables yesnotables
		{
			get { return this.yesnotables_; }
		}
		
        public SpecialEventSettingData settings
        {
            get { return this.settings_; }
        }
        
        public ArcanaInfo arcana_info 
        {
            get { return this.current_arcana_info_; }
        }

        /// <summary>
        /// A banner qualifies only if it has type 2 and a non-empty URL that maps to a nonzero
        /// event number other than 1, 3 and 5. For example, a type-2 banner mapping to 4 passes,
        /// while one mapping to 5, or one with an empty URL, does not.
        /// </summary>
        bool is_BattleBanner( API.BannerInformationData p )
        {
            bool ret = true;
            int n = 0;
            if (!string.IsNullOrEmpty (p.url)) {
                n = EventsReplaceList.GetEventNumber( p.url );
            } else {
                ret = false;
            }

            if (n == 0) {
                ret = false;
            }

            if (p.type != 2) {
                ret = false;
            }

            // イベント演習・報酬演習 除外
            if (n == 1 || n == 5) {
                ret = false;
            } else if (n == 3) {
                ret = false;
            }

            return ret;
        }

        int _getBattleEventBanner()
        {
            // Returns the index of the first qualifying banner, or -1 when the list is null or
            // nothing qualifies; banners after the first match are not examined.
            int idx = -1;
            if (GameSystem.user.banner_info != null) {
                
                for( int i = 0; i < GameSystem.user.banner_info.Count; ++ i ) {
                    API.BannerInformationData data = GameSystem.user.banner_info[i];
                    if (is_BattleBanner( data )) {
                        idx = i;
                        break;
                    }
                }
            }

            return idx;
        }

		/// <summary>
		/// イベントで呼ばれる
		/// </summary>
		public IEnumerator startEvent()
		{
			// is_load stays true from here until Setup has chosen which battle button to show.
			is_load = true;
			is_nodata = false;
			this.state_.SetState<MyRoomSpecialEventState.InitState>();

			yield break;
		}
        
        /// <summary>
        /// （演習開始時に実行）イベント情報を隠す
        /// </summary>
        public void Hide()
        {
            this.ticket_.SetActive(false);
        }

        /// <summary>
        /// initialize
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // With no qualifying banner, Initialize stops here: is_nodata is set, and the time,
            // the button delegates and the selectables are never set up, so Setup has to take its
            // no-data branch.
            int idx = _getBattleEventBanner();
            if( 0 > idx ) {
                Debug.Log("====> イベントバトルが存在しない");
				is_nodata = true;
				return;
            }
            event_number_ = 0;

            current_banner_info_ = GameSystem.user.banner_info[idx];
            event_number_ = EventsReplaceList.GetEventNumber( current_banner_info_.url );
			Debug.LogFormat("EventNo.{0}, URL : {1}", event_number_, current_banner_info_.url );

            // 現在日時を取得
            now_date_ = System.DateTime.Now;

            // delegateを設定
            this.event_battle_button_.SetDelegate(this.OnBattleButton);
            this.nonevent_battle_button_.SetDelegate(this.OnNonBattleButton);
            
			this.selectables_.Initialize();
			this.yesnotables_.Initialize();
        }
        /// <summary>
        /// 終了処理
        /// </summary>
        public override void Final()
        {
            base.Final();

			// Drops the held references and hides the event battle frame; this also runs from
			// OnDestroy.
			this.state_ = null;
            
            this.ticket_num_ = null;

			this.settings_ = null;
			this.current_arcana_info_ = null;
			this.current_banner_info_ = null;
            
            this.event_battle_waku_obj_.SetActive(false);
        }
        
        /// <summary>
        /// シーン切り替え時
        /// </summary>
        public override void ChangeScene()
        {
            base.ChangeScene();
            
            this.event_battle_button_.DelegateClear();
			
			this.selectables_.Release();
			this.yesnotables_.Release();
			
			// AssetBundle.Unload(true) also destroys the assets loaded from the bundle, so nothing
			// loaded from it may be used after this call.
			if(this.asset_bundle_ != null)asset_bundle_.Unload(true);
            
			this.event_battle_button_ = null;
			this.selectables_ = null;
			this.yesnotables_ = null;
			
			this.asset_bundle_ = null;

            AllDespown();
        }

	    public IEnumerator Setup()
	    {
			string filename = string.Empty;

			// The frame is shown in every branch; which button appears inside it depends on the
			// loaded data.
			this.event_battle_waku_obj_.SetActive(true);
			if(is_nodata == false)
			{
				yield return this.StartCoroutine(LoadEventData());
				// A null result means the settings hold no arcana info for now_date_, which routes
				// to the non-event button.
				this.current_arcana_info_ = this.settings_.GetArcanaInfo(now_date_);
				bool enabled_battle = (this.current_arcana_info_ != null);
				if(enabled_battle == true)
				{
					this.nonevent_battle_button_obj_.SetActive(false);
					this.event_battle_button_obj_.SetActive(true);


					// is_load is cleared only inside the callback, after the banner texture is
					// applied; the other two branches clear it immediately.
					yield return this.StartCoroutine(this.event_button_tex_.LoadTexture(arcana_info.banner, delegate(SetBinderTexture p)
					{
						p.Apply();
						is_load = false;
						
					}));
				}
				else
				{
					this.event_battle_button_obj_.SetActive(false);
					this.nonevent_battle_button_obj_.SetActive(true);
					is_load = false;
				}
			}
			else
			{
				this.event_battle_button_obj_.SetActive(false);
				this.nonevent_battle_button_obj_.SetActive(true);
				is_load = false;
			}
			
			//チケット所持数更新
			string text = this.GetEventTextBack("EVENT_BATTLE_TICKET_NUM");
			// The ticket count is formatted in only when the returned text differs from the tag
			// itself; otherwise the text is shown unformatted.
			if(text != "EVENT_BATTLE_TICKET_NUM")
			{
				int	ticket_num	= GameSystem.user.item_data.event_battle_ticket;
				text = string.Format(text,ticket_num);
			}
			this.ticket_num_.text = text;
			
			//チケット表示
			this.ticket_.SetActive(true);
	    }
	    
	    IEnumerator LoadEventData()
	    {
			//設定ファイル
		
			string	setting_filename	= string.Format(SettingFileNameFmt, event_number_);

			// The binder keeps loaded bytes in load_files under the file name, so a missing key
			// afterwards means the file did not load.
			yield return this.StartCoroutine(GameSystem.binder.LoadFile(this, setting_filename));

			if(GameSystem.binder.load_files.ContainsKey(setting_filename) == false)
			{
				// Falls back to an empty settings object so that Setup can still call
				// GetArcanaInfo on it.
				this.settings_ = new SpecialEventSettingData();
				Debug.LogError("setting file is not found.");
				yield break;                
			}
			//バインダーから持ってきたファイルをJsonに変換する変数
			string json = Encoding.UTF8.GetString(GameSystem.binder.load_files[setting_filename]);
			Debug.Log(json);
			// LitJson maps the JSON fields onto SpecialEventSettingData by name.
			this.settings_ = JsonMapper.ToObject<SpecialEventSettingData>(json);
			
			if(this.settings_.buttonInfo == null)
			{
				Debug.LogWarning("buttonInfo param is null.");
				// A missing buttonInfo becomes a button with blank strings and zero values, so
				// later reads of it need no null check.
				this.settings_.buttonInfo= new SettingButton(string.Empty, string.Empty, string.Empty, 0, 0);
			}

			//ファイル削除
			GameSystem.binder.RemoveFile(setting_filename);
	    }
		
		//ポップアップ呼び出し
		public void SetPopup(string text)
		{
			// Backdrop at depth 399, below the popup at 400.
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 400 - 1, 0.7f, (int)FadeController.ColorPattern.kColorGray);
			
			// Shown at depth 400 with OnClosePopup as the close callback; active_event_popup stays
			// true until that callback runs.
			GameSystem.popup_manager.SetPopup((int)Academy.Popup.PopupManager.PopupID.Default, new Vector2(600, 350), true, false, text, null, null, null, true,
			                                  400, this.OnClosePopup, default(Color), default(Vector3));
			
			this.active_event_popup = true;
		}
		
		//SetPopの表示修正(errorコードの場合)
		public void SetApiErrorPopup(int code)
		{
			// Uses the same depth and close callback as SetPopup, so both kinds of popup clear
			// active_event_popup the same way.
			API.ErrorCodeList.ErrorCodePopup(code, 400, null, this.OnClosePopup);
			this.active_event_popup = true;
		}
	
	    /// <summary>
        /// イベントのポップアップで使用するためのテキストを取得
        /// </summary>
        public string GetEventTextBack(string tag)
        {
			string s = string.Empty;

            s = GameTextBank.GameTextList.GetTable("Event", tag).text;

            // A missing or empty entry logs a warning and yields an empty string, which callers
            // pass on as popup or label text.
            if (String.IsNullOrEmpty(s))
            {
				Debug.LogWarning("GameTextList is not exist tag : "+tag);
				s = string.Empty;
            }

            return s;
        }

		/// <summary>
        /// ポップを閉じる
        /// </summary>
        private void OnClosePopup(int flag)
        {
			// On close, the black backdrop is set again at depth 201, below the popup's 400,
			// rather than switched off.
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f);

			this.active_event_popup = false;
        }

        /// <summary>
        /// バトルボタン押下時の処理
        /// </summary>
        private void OnBattleButton(int flag)
        {
			// The button layer advances before the state manager enters the event battle state.
			GameSystem.button_controller.NextLayer();

			this.state_.SetState<MyRoomSpecialEventState.MyRoomProcessEventBattleState>();
        }

        /// <summary>
        /// イベント終了のポップを表示
        /// </summary>
        private void OnNonBattleButton(int flag)
        {
            // The non-event button only opens a popup showing the EVENT_OUTSIDE_ARCANA_TIME text.
            string text_str = GetEventTextBack("EVENT_OUTSIDE_ARCANA_TIME");
            SetPopup(text_str);
        }

        public override void OnDestroy()
        {
            // Final runs before the base teardown, so the references it clears are already gone
            // when the base runs.
            Final();
            base.OnDestroy();
        }
    }
}
