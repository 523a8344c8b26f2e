/*
 * Runs the arcana selection screen shown before a battle: it loads the player's deck from the
 * server, lets the player fill a fixed row of slots from a list, and posts the chosen arcana
 * before handing them to a callback. Preparation wires the buttons. SelectOpen and CancelSelect
 * switch between the pre-screen row and the list. Select and Sort keep select_button_list_ in step
 * with the slot buttons by index. Decision turns the slots into select_arcana_list and starts
 * DeckDecision, which posts the deck, stores support and Major-battle data, waits for
 * UpdateUserArcanaData to refresh the user's arcana, and ends through SelectEnd(0). Shared flags
 * (error_code, is_card_loading_, is_push, is_back) gate re-entry between these coroutines and
 * button callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using API;
using Academy.Arcana;
using Academy.ArcanaBook;
using Academy.ArcanaBattle;
using Academy.Common;
using Academy.GameData;
using Academy.Popup;
using Academy.Shop;
using Academy.UI;

namespace Academy.ArcanaBattle {

[AddComponentMenu ("ArcanaBattle/BattleArcanaSelect")]
public partial class BattleArcanaSelect : BattleObjectBase {
	/// <summary>
	/// Sprite-name prefix for the list page title; PageChange appends the page clamped to 0 or 1.
	/// </summary>
	const	string			manual_title = "diversion_arcanalist_titele_0";

	[SerializeField] Transform 					buy_amethyst_prefab_;
	[SerializeField] SelectArcanaList			arcana_list_;
	[SerializeField] GameObject					select_parent_;			// 選択事前画面
	[SerializeField] GameObject					select_list_parent_;	// 選択リスト
	[SerializeField] ArcanaAutoSelectButton		auto_button0_;			// 自動選択
	[SerializeField] ArcanaAutoSelectButton		auto_button1_;			// 自動選択
	[SerializeField] ButtonTemplate				select_button_;			// 選択はじめ
	[SerializeField] ButtonTemplate				select_button_area_;	// 選択はじめ 事前エリア
	[SerializeField] ButtonTemplate				ok_button_;				// 決定
	[SerializeField] ButtonTemplate				cancel_button_;			// キャンセル
	[SerializeField] ButtonTemplate				back_button_;			// 戻る
	[SerializeField] UITexture					arcana_list_back_;		// リスト画面背景		// 非アクティブ時に発動したタップがこれに引っかかるように
	[SerializeField] UILabel					jack_label_;
	[SerializeField] SetBinderTexture			jack_binder_;
	[SerializeField] UIGrid						select_grid_;
	[SerializeField] GameObject					biginer_obj_;
	[SerializeField] UILabel					biginer_label_;
	[SerializeField] Transform					arcana_detail_prefab_;
	[SerializeField] UILabel					enemy_eval_;			// 敵評価
	[SerializeField] ManualSelect				manual_select_;
	/// <summary>
	/// Pre-screen row: CancelSelect copies each filled slot into the button with the same index
	/// here, and isSelected checks ids against this row.
	/// </summary>
	[SerializeField] List<ArcanaBattleSelectButton>	self_arcana_list_ = new List<ArcanaBattleSelectButton>();	// 選択後の一時攻撃アルカナリスト		// 5
	/// <summary>
	/// Slot buttons in the list screen; Preparation gives each its position as both index and
	/// return_flag, which Sort relies on.
	/// </summary>
	[SerializeField] List<ArcanaBattleSelectButton>	select_arcana_list_ = new List<ArcanaBattleSelectButton>();	// 選択後の一時攻撃アルカナリスト		// 5
	[SerializeField] MoveCurveAnimation				back_curve_00_;			// 戻る移動カーブ
	[SerializeField] MoveCurveAnimation				back_curve_01_;			// 戻る移動カーブ
	[SerializeField] List<UIPanel>					button_panels_ = new List<UIPanel>();
	[SerializeField] GameObject						tanporagora_info_;
	[SerializeField] AndroidBackKey 				android_back_key_;

	/// <summary>
	/// Played with curve 1 when the screen is displayed and curve 0 by Back, whose completion fires
	/// push_select_back.
	/// </summary>
	[SerializeField] MoveCurveAnimation				jack_move_;				// ジャックのポップ移動カーブ

	/// <summary>
	/// The first SelectOpen builds the arcana list and sets this; later opens only reactivate the
	/// existing list.
	/// </summary>
	bool												create_list_ = false;
	/// <summary>
	/// True from the start of UpdateUserArcanaData until its response parses successfully, so on a
	/// failed request it stays true and blocks SelectOpen and DeckDecision's wait loop.
	/// </summary>
	bool												is_card_loading_ = false;
	/// <summary>
	/// Parallel to select_arcana_list_: entry i is the list button whose arcana sits in slot i, or
	/// null when that slot is empty.
	/// </summary>
	List<ArcanaBattleSelectButton>						select_button_list_ = new List<ArcanaBattleSelectButton>();
	ArcanaDetileView									arcana_detail_;
	/// <summary>
	/// Counts open detail views; CreateArcanaDetail refuses while it is above zero, so only one
	/// view exists at a time.
	/// </summary>
	int													detail_count_ = 0;
	AmethystBuyMenuPop									amethyst_buy_;
	DeckDecisionResumeAPI								retryapi;

	public bool is_card_loading { get{ return is_card_loading_; } }
	/// <summary>
	/// Built by Decision with one entry per slot (null for an empty slot); DeckDecision reorders it
	/// and later swaps entries for master data.
	/// </summary>
	public List<BattleArcanaData> 	select_arcana_list	{ get; set; }
	public PushBackDelegate< List<BattleArcanaData> >	push_select_end { get; set; }
	public PushDelegate push_select_back { get; set; }
	public PushDelegate push_major_avoid { get; set; }
	public int				error_code{ get; set; }			// API実行結果コード

	//=========================================================================
	/// <summary>
	/// 準備
	/// </summary>
	//=========================================================================
	public override void Preparation( ArcanaBattleController in_controller )
	{
		// The two delegates are added by their current value, so they must be assigned before
		// Preparation; reassigning the properties later does not change what delegates_ holds.
		base.Preparation(in_controller);
		delegates_.Add(push_select_back);
		delegates_.Add(push_major_avoid);

		error_code = 0;

		ok_button_.SetDelegate( SelectEnd );
		// Return flag 1 makes SelectEnd take its Decision path instead of the end path that fires
		// push_select_end.
		ok_button_.return_flag = 1;
		ok_button_.ui_sprite.enabled = false;
		cancel_button_.SetDelegate( CancelSelect );
		cancel_button_.ui_sprite.enabled = false;
		arcana_list_back_.enabled = false;

		select_button_.SetDelegate( SelectOpen );
		select_button_area_.SetDelegate( SelectOpen );
		select_list_parent_.SetActive(false);

		auto_button0_.battle = battle_;
		auto_button1_.battle = battle_;

		arcana_list_.Preparation(battle_);

		back_button_.SetDelegate( Back );

		// The arrows' return flags are the target page numbers, which PageChange stores as the
		// current page.
		manual_select_.arrow_left.return_flag	= 0;
		manual_select_.arrow_right.return_flag	= 1;
		manual_select_.arrow_left.SetDelegate(PageChange);
		manual_select_.arrow_right.SetDelegate(PageChange);

		// Applies the stored page so the list position, title and arrows match it from the start.
		PageChange(manual_select_.page);


		is_back = false;
		is_push = false;

		// Each slot is cleared, gets its index, and a matching null entry is appended to
		// select_button_list_ so the two lists share indexes.
		for (var i = 0; i < select_arcana_list_.Count; i++)
		{
			((ArcanaButton)select_arcana_list_[i]).SetData((BattleArcanaData)null);
			select_arcana_list_[i].return_flag = i;
			select_arcana_list_[i].SetData();
			select_arcana_list_[i].SetSwipe();
			select_arcana_list_[i].index = i;
			select_button_list_.Add(null);
		}

		// Pre-screen buttons start empty; CancelSelect fills them later.
		for (var i = 0; i < self_arcana_list_.Count; i++)
		{
			((ArcanaButton)self_arcana_list_[i]).SetData((BattleArcanaData)null);
			self_arcana_list_[i].SetData();
		}

		// 敵評価セット
		if (enemy_eval_ != null) 
		{
			enemy_eval_.text = "ENEMY: " + AppGameData.temporary.arcana_battle_container.battle_environment.enemy_evol;
		}

		// Starts the looping arrow tweens once; PageChange only toggles the arrows' visibility.
		ArrowAnimation();
	}

	//=========================================================================
	/// <summary>
	/// 描画深度設定
	/// </summary>
	//=========================================================================
	public override void SetPanelDepth(int depth)
	{
		base.SetPanelDepth(depth);
		foreach (var p in button_panels_)
		{
			// Button panels sit one above the base depth; SwipeCard raises a slot's panel by one
			// while it is dragged and Sort lowers it again.
			p.depth = depth  + 1;
		}
	}

	//------------------------------------
	// Hide
	//------------------------------------
	public override void Hide(HideStates hide_status)
	{
		base.Hide( hide_status );
		// On display the screen returns to its pre-screen state: back button slides in, cancel
		// slides out, Jack pops in.
		if (hide_status == HideStates.Display)
		{
			SetBuckButton(true, 0);
			SetBuckButton(false, 1);
			jack_move_.StartAnimation( 1 );
		}

	}

	//=========================================================================
	/// <summary>
	/// 決定
	/// </summary>
	//=========================================================================
	public IEnumerator DeckDecision()
	{
		// A running Back animation blocks the request, because the screen is leaving.
		if (is_back) yield break;

		// Reset before the request so a failed or retried call leaves no stale first-strike value.
		AppGameData.temporary.arcana_battle_container.prior = 0;	// 先制フラグ初期化
		SelectButtonLock(true);

		// This button layer is popped after the response in both the retry and normal paths.
		GameSystem.button_controller.NextLayer();

		GameSystem.scene_manager.ActiveLoadingIcon(true);

		DeckDecisionAPI api = new DeckDecisionAPI(this);

		DeckDecisionPost post_data = new DeckDecisionPost();
		List<int> arcanas = new List<int>();
		List<BattleArcanaData> decide_list = new List<BattleArcanaData>();
		// Empty slots are posted as -1; the kept entries are moved to the front of
		// select_arcana_list and followed by null entries.
		for (int i = 0; i < select_arcana_list.Count; i++)
		{
			int id = -1;
			if (select_arcana_list[i] != null)
			{
				id = select_arcana_list[i].id;
				decide_list.Add(select_arcana_list[i]);
			}
			arcanas.Add( id );
		}
		int list_counts = select_arcana_list.Count();
		select_arcana_list.Clear();
		select_arcana_list.AddRange(decide_list);
		for (int i = decide_list.Count - 1; i < list_counts; i++)
		{
			select_arcana_list.Add(null);
		}

		// Only non-negative ids are sent, so empty slots never reach the server.
		post_data.arcanaId = arcanas.Where(ar => ar >= 0).ToList();

		api.SetPostParam(post_data);
		yield return StartCoroutine(api.RequestToPost());

		//--------------------
		// リトライチェック
		//--------------------
		bool ReConnect = false;
		// While the API reports a retry it waits RequestWaitTime per pass; any pass through marks
		// the run as reconnected.
		while(api.ReTryFlg){
			yield return new WaitForSeconds(api.RequestWaitTime);		// リクエスト待ち

			ReConnect = true;
			Debug.Log("復帰待ち...");
		}

		//--------------------------
		// リトライできた場合→後処理へ
		//--------------------------
		if(ReConnect){

			Debug.Log("リトライ...");
			AppGameData.temporary.arcana_battle_container.ResponseCode = -1;
			GameSystem.button_controller.BackLayer();
			ReconnectedRetry();

			yield break;
		}

		
		GameSystem.button_controller.BackLayer();

		error_code = 0;
		// Precedence: response code, else error response code, else -1.
		if (api == null) 
		{
			error_code = -1;
		}
		else if (api.data != null) 
		{
			error_code = api.data.code;
		}
		else if (api.error_data != null) 
		{
			error_code = api.error_data.code;
		}
		else
		{
			error_code = -1;
		}

		// A -999 response only hides the loading icon and stops; the select buttons stay locked
		// and is_push is not reset.
		if (api.data != null && api.data.code == -999)
		{
			GameSystem.scene_manager.ActiveLoadingIcon(false);

			yield break;
		}


		if (error_code == 0) 
		{
			DeckDecision data = api.data;

			// The helper's arcana id is split into suit and rank to build the support arcana with
			// its exp; friend data is read only when a helper exists.
			if (api.data.deck.help != null) 
			{
				int suit = GameSystem.arcana_manager.GetSuit((int)data.deck.help.arcanaId);
				int rank = GameSystem.arcana_manager.GetRank((int)data.deck.help.arcanaId);
				BattleArcanaData arcana = GameSystem.arcana_manager.CreateArcanaData(suit, rank, (int)data.deck.help.exp);
				AppGameData.temporary.arcana_battle_container.SetSupportArcana( arcana );

				if (data.deck.friendData != null) 
				{
					GameData.BattleFriendData friend = new GameData.BattleFriendData();
					friend.friendId = data.deck.friendData.friendId;
					friend.name = data.deck.friendData.name;
					friend.degree = data.deck.friendData.degree;
					friend.level = data.deck.friendData.level;
					friend.connection = data.deck.friendData.connection;
					friend.sex = data.deck.friendData.sex;
					friend.iconSrc = data.deck.friendData.iconSrc;
					AppGameData.temporary.arcana_battle_container.friend_data = friend;
					AppGameData.temporary.arcana_battle_container.battle_environment.is_support = true;

					battle_.battle_support.SetFriendData();
				}
			}

			// Called on every successful response, with or without a helper.
			battle_.battle_support.SetSupportArcanaData();

			// For Major battles the server's turn stacks are consumed from the front: one into
			// battle_stack if startArousal is positive, then up to two into prophecy_turn_stack.
			// Example: four stacks with startArousal 3 give startArousal 1, stack 0 to
			// battle_stack, stacks 1 and 2 as turns one and two, and stack 3 left unused.
			if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Major)
			{
				List<GameData.BattleTurnStack> battle_stack = new List<GameData.BattleTurnStack>();
				APIresponseToStack exchange = new APIresponseToStack();
				if (data.rv2 != null) 
				{
					if (data.rv2.all_stack != null && data.rv2.all_stack.Count > 0 ) 
					{
						battle_stack = exchange.ToStack(data.rv2);// 全ターン
					}
					if (data.rv2.startArousal > 0 && battle_stack != null &&  battle_stack.Count > 0 ) 
					{
						// Clamping to 1..1 stores any positive startArousal as 1.
						int startArousal = Mathf.Clamp(data.rv2.startArousal, 1, 1);
						AppGameData.temporary.arcana_battle_container.startArousal = startArousal;
						AppGameData.temporary.arcana_battle_container.battle_stack.Add(battle_stack[0]);
						battle_stack.RemoveAt(0);// 全蓄積から抜く
					}
					else
					{
						AppGameData.temporary.arcana_battle_container.startArousal = 0;
					}
					if (data.rv2.preemptiveAttack > 0) 
					{
						// Positive values are kept within 1..2, so 5 becomes 2.
						int prior = Mathf.Clamp(data.rv2.preemptiveAttack, 1, 2);
						AppGameData.temporary.arcana_battle_container.prior = prior;
					}
					else
					{
						AppGameData.temporary.arcana_battle_container.prior = 0;
					}
					if (battle_stack != null && battle_stack.Count > 0 ) 
					{
						AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Clear();
						AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Add(battle_stack[0]);// (1ターン目)
						battle_stack.RemoveAt(0);
						if (battle_stack != null && battle_stack.Count > 0 ) 
						{
							AppGameData.temporary.arcana_battle_container.prophecy_turn_stack.Add(battle_stack[0]);// (２ターン目)
							battle_stack.RemoveAt(0);
						}
					}
					// 大アルカナ津用プレイヤー数更新
					if (data.rv2.battlePlayerCount > AppGameData.temporary.arcana_battle_container.battle_environment.bigArcanaPlayerCount)
					{
						AppGameData.temporary.arcana_battle_container.battle_environment.bigArcanaPlayerCount = data.rv2.battlePlayerCount;
					}
				}
			}

			// Refreshes only the user's arcana parameters, without rebuilding the auto-select
			// buttons or Jack's text.
			yield return StartCoroutine(UpdateUserArcanaData());

			// A failed refresh leaves error_code nonzero and is_card_loading_ true, so this loop
			// waits until the error popup's retry succeeds.
			while (error_code != 0 || is_card_loading_)
			{
				yield return 0; 
			}
			
			// Each chosen entry is replaced by the entry of arcana_manager.arcana_data indexed by
			// its suit value.
			for (int i = 0; i < select_arcana_list.Count; i++)
			{
				if(select_arcana_list[i] != null){
					// マスターデータを参照する
					select_arcana_list[i] = GameSystem.arcana_manager.arcana_data[select_arcana_list[i].suit];
				}
			}
			// Flag 0 takes SelectEnd's end path, which passes select_arcana_list to
			// push_select_end.
			SelectEnd(0);
			battle_.chara_popup.Hide(HideStates.Hide);
			GameSystem.button_controller.BackLayer();
			is_push = false;

		}
		else if (error_code == 30022 || error_code == 30024) {		// 大魔王避け専用
			// The popup's callback is PushMajorAvoid; the select buttons stay locked on this path.
			GameSystem.scene_manager.ActiveLoadingIcon(false);

			string str = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_57").text;
			GameSystem.popup_manager.SetPopup(0, new Vector2(600.0f, 400.0f), true, false, str, PushMajorAvoid);

		}
		else if (error_code == 20112 || error_code == 20113)
		{
			// Shown with no callback, so the buttons stay locked and is_push stays set.
			GameSystem.scene_manager.ActiveLoadingIcon(false);

			ErrorCodeList.ErrorCodePopup(error_code, 100, null, null);
		}
		else 
		{
			// Any other code reopens selection: buttons unlocked, Decision allowed again, and the
			// confirmation popup closed if it is still shown.
			GameSystem.scene_manager.ActiveLoadingIcon(false);

			SelectButtonLock(false);
			is_push = false;
			if (battle_.chara_popup.hide != HideStates.Hide) 
			{
				PushCancel();
			}
		}

	}

	/// <summary>
	/// 決定通信失敗時にリトライ
	/// </summary>
	bool APIretry(DeckDecisionAPI _api , DeckDecisionPost post_data ,string EndPointAPI ){

		// Returns false only when the resume response names EndPointAPI; every other outcome
		// returns true.
		bool Retryexit = true;

		retryapi = new DeckDecisionResumeAPI(GameSystem.instance);			// 決定通信リトライ

		retryapi.SetPostParam(post_data);
		retryapi.RequestToPost();											// リトライ続ける

		if(retryapi != null && retryapi.data != null && retryapi.data.apiName != null && retryapi.data.apiName.Equals(EndPointAPI)){

			Retryexit = false;												// リトライ終了
		}

		return Retryexit;
	}

	/// <summary>
	/// 再接続後に決定通信をやり直す
	/// </summary>
	void ReconnectedRetry(){

		// Restarts the entire DeckDecision coroutine, including compacting select_arcana_list and
		// posting again.
		StartCoroutine(DeckDecision());
	}


	//=========================================================================
	/// <summary>
	/// 大魔王避けボタンを押した
	/// </summary>
	//=========================================================================
	public void PushMajorAvoid(int flag)
	{
		// Runs the avoid callback and pushes a new button layer.
		push_major_avoid();
		GameSystem.button_controller.NextLayer();
	}

	//=========================================================================
	/// <summary>
	/// アルカナ　回復
	/// </summary>
	//=========================================================================
	public IEnumerator RestRecover(int rest_arcana_id)
	{
		// Posts the arcana id to end its rest; on success the returned stats are written with
		// evaluation 0, the rest is cleared before and after that, and 30 amethyst are subtracted
		// locally.
		ArcanaRestRecoverAPI rest_api = new ArcanaRestRecoverAPI(this);
		RestRecoverPost post_data = new RestRecoverPost();

		post_data.arcanaId = rest_arcana_id;

		rest_api.SetPostParam(post_data);
		yield return StartCoroutine(rest_api.RequestToPost());

		error_code = 0;
		if (rest_api == null) 
		{
			error_code = -1;
		}
		else if (rest_api.data != null) 
		{
			error_code = rest_api.data.code;
		}
		else if (rest_api.error_data != null) 
		{
			error_code = rest_api.error_data.code;
		}
		else
		{
			error_code = -1;
		}

		if (error_code == 0)
		{
			GameSystem.arcana_manager.RestRecover(post_data.arcanaId);
			GameSystem.arcana_manager.SetUserArcanaParameter(post_data.arcanaId, 
					(int)rest_api.data.arcanaRest.hp,
					(int)rest_api.data.arcanaRest.pow,
					(int)rest_api.data.arcanaRest.def,
					(int)rest_api.data.arcanaRest.beauty,
					(int)rest_api.data.arcanaRest.speed,
					0);		// 評価値更新不要
			GameSystem.arcana_manager.RestRecover(post_data.arcanaId);

			GameSystem.user.item_data.amethyst -= 30;

		}
		else if (error_code == 20006)
		{
			// アメジストが足りない
			string str = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_36").text;
			// Both popup buttons route to BuyAmethystInButton, which opens the shop only for flag
			// 1.
			GameSystem.popup_manager.SetPopup(0, new Vector2(600.0f, 300.0f), true, true, str, BuyAmethystInButton, BuyAmethystInButton);

		}
		else 
		{
			ErrorCodeList.ErrorCodePopup(error_code, 100, null, null);
		}

	}
	void BuyAmethystInButton(int flag)
	{
		if (flag == 1)
		{
			// The shop opens 0.1 s later through Invoke rather than inside the popup callback.
			Invoke("BuyAmethystIn", 0.1f);
		}
	}
	void BuyAmethystIn()
	{
		// アメジスト購入画面
		GameSystem.button_controller.NextLayer();
		// The shop popup comes from the battle pool under this transform; BuyAmethystEndPush pops
		// the layer and returns it to the pool.
		var buy = battle_.PoolObjectCreate(buy_amethyst_prefab_);
		buy.transform.parent = this.transform;
		buy.position = Vector3.zero;
		buy.localScale = Vector3.one;
		amethyst_buy_ = buy.GetComponent<AmethystBuyMenuPop>();
		amethyst_buy_.AmethystMenuActive( 1000, BuyAmethystEndPush, 4 );
		// The store reports purchase failures through BuyError while the shop is open.
		GameSystem.store_manager.end_product_ = BuyError;
	}
	void BuyError(string error)
	{
		// Cleared first so the store callback runs once per registration.
		GameSystem.store_manager.end_product_ = null;
		if (!string.IsNullOrEmpty(error))
		{
			ErrorCodeList.ErrorCodePopup(-1, 100, BuyErrorEnd, null);
		}
	}
	void BuyErrorEnd(int flag)
	{
		StartCoroutine(WaitBuyErrorEnd());
	}
	IEnumerator WaitBuyErrorEnd()
	{
		// Waits one frame before closing the shop and dropping the reference.
		yield return true;
		BuyAmethystEndPush(0);
		amethyst_buy_ = null;
	}
	void BuyAmethystEndPush(int flag)
	{
		GameSystem.button_controller.BackLayer();
		battle_.PoolDespown( amethyst_buy_.transform );
	}

	public override void AllDelegateClear()
	{
		base.AllDelegateClear();
		push_select_end 	= null;
		push_select_back    = null;
	}

	IEnumerator loading_;
	/// <summary>
	/// Any earlier load still running is stopped, so only one Jack texture load is active and
	/// loading_ is null once it finishes.
	/// </summary>
	IEnumerator LoadTexture()
	{
		if (loading_ != null) 
		{
			StopCoroutine(loading_);
			loading_ = null;
		}
		loading_ = jack_binder_.LoadTexture(TextureList.GetFileName("TEACHER_JACKMAN"), p => {p.Apply();}, null);
		yield return StartCoroutine(loading_);
		loading_ = null;
	}

	public void SetJackText(string str)
	{
		jack_label_.text = str;
	}

	//=========================================================================
	/// <summary>
	/// 選択
	/// </summary>
	//=========================================================================
	public bool Select(ArcanaBattleSelectButton button)
	{
		// Toggles a list button: if it already fills a slot, that slot is emptied and false is
		// returned; otherwise it goes into the first empty slot unless the same arcana id is
		// already shown in the pre-screen row, returning true when placed. Example: slots [X,
		// null, null] with button Y fill slot 1 and return true; pressing Y again empties slot 1
		// and returns false. With no empty slot the result is false.
		bool result = false;

		if (select_button_list_.Exists(x => x == button))
		{
			int id = select_button_list_.IndexOf(button);
			select_button_list_[id] 	= null;
			((ArcanaButton)select_arcana_list_[id]).SetData((BattleArcanaData)null);
		}
		else if(select_button_list_.Exists(x => x == null))
		{
			bool is_selected = false;
			for (int i = 0; i < select_button_list_.Count; i++)
			{
				if (select_button_list_[i] == null) 
				{
					is_selected = isSelected(button.arcana_data);

					// 同じ選択は無し
					if (is_selected) 
					{
						break;
					}

					select_button_list_[i]	= button;
					select_arcana_list_[i].SetData(button.arcana_data);
					break;
				}
			}
			if (!is_selected) 
			{
				result = true;
			}
		}

		// The OK button then shows only when at least one slot is filled, unless the screen is
		// hidden.
		if (hide_status_ != HideStates.Hide) 
		{
			HideOkButton();
		}
		return result;
	}

	public bool isSelected(BattleArcanaData data)
	{
		if (data == null) 
		{
			return false;
		}

		// Compares ids with the pre-screen row only, not with the slots, and stops at the first
		// match.
		bool isSelected = false;

		for (var i = 0; i < self_arcana_list_.Count; i++)
		{
			isSelected = false;
			if (self_arcana_list_[i] != null && self_arcana_list_[i].arcana_data != null && self_arcana_list_[i].arcana_data.id == data.id)
			{
				isSelected = true;
				break;
			}
		}

		return isSelected;
	}
	public void isCancelSelect(BattleArcanaData data)
	{
		if (data == null) 
		{
			return;
		}
		// Clears the first pre-screen button with a matching id and unlinks it from this screen.
		for (var i = 0; i < self_arcana_list_.Count; i++)
		{
			if (self_arcana_list_[i] != null && self_arcana_list_[i].arcana_data != null && self_arcana_list_[i].arcana_data.id == data.id)
			{
				self_arcana_list_[i]._BattleArcanaSelect = null;
				self_arcana_list_[i].button_lock = false;
				((ArcanaButton)self_arcana_list_[i]).SetData((BattleArcanaData)null);
				break;
			}
		}
	}
	public void SwipeCard(int index)
	{
		// Raises the dragged slot's panel so it draws above the other slots; Sort lowers it when
		// the drag ends.
		button_panels_[index].depth++;
	}
	public void Sort(int index)
	{
		select_grid_.enabled = true;
		button_panels_[index].depth--;
		ArcanaBattleSelectButton target = select_arcana_list_[index];
		Vector3 target_pos	= target.local_pos;

		// A card dragged above y 120 leaves its slot: the slot is cleared and its list button is
		// told to drop the selection.
		if (target_pos.y > 120.0f)
		{
			((ArcanaButton)target).SetData((BattleArcanaData)null);

			select_button_list_[index].SerectRemove();
			select_button_list_[index]			= null;
			HideOkButton();
			return;
		}

		// The other slots are ordered by horizontal distance to the dropped card; the comparer
		// truncates the difference to int, so distances closer than one unit compare equal.
		var sort_list = select_arcana_list_.Where(a => a.index != index).ToList();
		sort_list.Sort((a, b) => {
				return (int)(Math.Abs(target_pos.x - a.local_pos.x) - Math.Abs(target_pos.x - b.local_pos.x));
			});
		ArcanaBattleSelectButton change 	= sort_list.First();

		// A swap happens only within 80 units. Example: card at x 95 with slots at 0, 120 and 240
		// gives distances 95, 25 and 145, so the slot at 120 is swapped; at 95 alone no swap would
		// happen.
		if (Math.Abs(target_pos.x - change.local_pos.x) < 80.0f)
		{
			var target_data	= target.arcana_data;
			var target_but	= select_button_list_[index];
			// Both the displayed data and the select_button_list_ entries are swapped; dropping
			// onto an empty slot leaves the source slot empty.
			if (change.arcana_data == null)
			{
				((ArcanaButton)target).SetData((BattleArcanaData)null);
				select_button_list_[index]			= null;
			}
			else
			{
				target.SetData(change.arcana_data);
				select_button_list_[index]			= select_button_list_[change.index];
			}
			change.SetData(target_data);
			select_button_list_[change.index]	= target_but;
		}
	}

	//=========================================================================
	/// <summary>
	/// アルカナ詳細作成
	/// </summary>
	//=========================================================================
	public void CreateArcanaDetail(Arcana.ArcanaData data)
	{
		// Only one detail view may be open; the counter is decremented when the view closes.
		if (detail_count_ > 0) 
		{
			return;
		}
		detail_count_++;

		var det = battle_.PoolObjectCreate( arcana_detail_prefab_ );
		det.parent		= GameSystem.ui_root;
		det.localScale	= Vector3.one;
		det.localPosition = Vector3.zero;
		arcana_detail_	= det.GetComponent<ArcanaDetileView>();
		arcana_detail_.ArcanaDetileViewActve( data, CloseArcanaDetail, 100, 5 );
	}
	void CloseArcanaDetail(int flag)
	{
		battle_.PoolDespown( arcana_detail_.transform );
		detail_count_--;
	}
	void DestoryArcanaDetail()
	{
		Destroy(arcana_detail_.gameObject);
		arcana_detail_ = null;
	}

	//=========================================================================
	/// <summary>
	/// 決定
	/// </summary>
	//=========================================================================
	bool is_push = false;
	void Decision()
	{
		// is_push blocks repeated presses until the confirmation popup opens, a request fails, or
		// the deck is sent.
		if (is_push) 
		{
			return;
		}

		is_push = true;
		SelectButtonLock(true);

		List<BattleArcanaData> self_list = new List<BattleArcanaData>();
		foreach(var a in select_button_list_) 
		{
			BattleArcanaData data = null; 
			if (a != null) 
			{
				// Each filled slot is resolved to master data through the list button's chara_id;
				// empty slots stay null.
				data = GameSystem.arcana_manager.arcana_data[a.chara_id]; 
			}
			self_list.Add( data );
		}
		select_arcana_list = self_list;

		// 確認
		if (select_arcana_list.Exists(a => a == null)) 
		{
			// With an empty slot the player confirms first: both accept callbacks run PushDecision
			// and cancel runs PushCancel, which pops the layer pushed here.
			is_push = false;
			GameSystem.button_controller.NextLayer();
			string str = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_49").text;
			battle_.chara_popup.SetData(str, true, PushDecision, PushCancel, PushDecision, true, true, false, false);
			battle_.chara_popup.Hide(HideStates.Display);
		}
		else 
		{
			PushDecision();
		}

	}

	void PushDecision()
	{
		// Clears the ArcanaSelect print flag before the request starts.
		battle_.player_command.PrintClearFlag(PlayerCommand.PrintID.ArcanaSelect);
		StartCoroutine(DeckDecision());
	}

	void PushCancel()
	{
		// Unlocks selection, closes the confirmation popup and pops its button layer.
		SelectButtonLock(false);
		battle_.chara_popup.Hide(HideStates.Hide);
		GameSystem.button_controller.BackLayer();
	}


	//=========================================================================
	/// <summary>
	/// 選択終了
	/// </summary>
	//=========================================================================
	void SelectEnd(int flag)
	{
		if (flag == 1) 
		{
			Decision();
		}
		else 
		{
			// End path: reached with flag 0 from DeckDecision, and with whatever flag the
			// auto-select buttons pass.
			GameSystem.button_controller.OutButtonFlagAll();

			arcana_list_.SliderActiveSet(false, 0);

			var self_arcana_list_clone = select_arcana_list.Where(a => a == null).ToList();
			for (var i = 0; i < self_arcana_list_clone.Count; i++)
			{
				self_arcana_list_clone[i] = new BattleArcanaData();
			}

			if (push_select_end != null)
			{
				push_select_end(select_arcana_list);
			}
		}
	}

	//------------------------------------
	// 動作ボタン表示
	//------------------------------------
	void SetBuckButton(bool active, int type)
	{
		// Type 0 drives the back button's curve and type 1 the cancel button's curve; activating
		// one also routes the Android back key to that button's OnClick.
		Vector3 pos;
		switch( type )
		{
		case 0:
			if (active)
			{
				android_back_key_.SetSendMessageObject(back_button_.gameObject, "OnClick");
			}
			pos							= back_curve_00_.transform.localPosition;
			// Before playing, x is reset to -200 when showing and 0 when hiding; curve 0 runs for
			// show and 1 for hide.
			pos.x = active ? -200.0f : 0.0f;
			back_curve_00_.transform.localPosition = pos;
			back_curve_00_.StartAnimation( active ? 0 : 1 );
			break;
		case 1:
			if (active)
			{
				android_back_key_.SetSendMessageObject(cancel_button_.gameObject, "OnClick");
			}
			pos							= back_curve_01_.transform.localPosition;
			pos.x = active ? -200.0f : 0.0f;
			back_curve_01_.transform.localPosition = pos;
			back_curve_01_.StartAnimation( active ? 0 : 1 );
			break;
		}
	}

	//=========================================================================
	/// <summary>
	/// キャンセル
	/// </summary>
	//=========================================================================
	void CancelSelect(int flag)
	{
		// Returns to the pre-screen: back shown, cancel hidden, OK, cancel and list background
		// disabled, and the list hidden.
		SetBuckButton(true, 0);
		SetBuckButton(false, 1);

		ok_button_.ui_sprite.enabled = false;
		cancel_button_.ui_sprite.enabled = false;
		arcana_list_back_.enabled = false;

		select_list_parent_.SetActive( false );
		select_parent_.SetActive( true );
		arcana_list_.gameObject.SetActive( false );

		bool is_selected = false;
		// Each filled slot is copied into the pre-screen button with the same index, unless that
		// arcana is already shown there; a 110x146 collider is added and the button linked to this
		// screen only if it has no collider yet.
		for (var i = 0; i < select_button_list_.Count; i++)
		{
			if (select_button_list_[i] != null)
			{
				is_selected = isSelected(select_button_list_[i].arcana_data);

				if (is_selected) 
				{
					continue;
				}
				self_arcana_list_[i].SetData(select_button_list_[i].arcana_data);
				if (self_arcana_list_[i].gameObject.transform.GetComponent<BoxCollider>() == null) 
				{
					self_arcana_list_[i].gameObject.AddComponent<BoxCollider>();
					BoxCollider box = self_arcana_list_[i].gameObject.transform.GetComponent<BoxCollider>();
					box.size = new Vector3(110.0f, 146.0f, 0.0f);
					self_arcana_list_[i]._BattleArcanaSelect = this;

				}
			}
			else
			{
				((ArcanaButton)self_arcana_list_[i]).SetData((BattleArcanaData)null);
			}
		}
	}

	//=========================================================================
	/// <summary>
	/// 選択
	/// </summary>
	//=========================================================================
	void SelectOpen(int flag)
	{
		// Refused while deck data is still loading or while Back is animating.
		if (is_card_loading)
		{//読み込みが終わってない
			return ;
		}
		if (is_back) 
		{
			return;
		}

		// Shows the cancel button and hides back, then swaps the pre-screen for the list.
		SetBuckButton(false, 0);
		SetBuckButton(true, 1);

		cancel_button_.ui_sprite.enabled = true;

		select_list_parent_.SetActive( true );
		arcana_list_back_.enabled = true;
		select_parent_.SetActive( false );

		// The first open builds the list from this screen; the pre-screen row is not cleared on
		// that pass.
		if (!create_list_)
		{
			create_list_ = true;

			arcana_list_.SetArcanaList( this );

		}
		else
		{
			// A hidden screen stops here, after the panels were already switched.
			if (hide_status_ == HideStates.Hide) 
			{
				return;
			}

			HideOkButton();

			arcana_list_.gameObject.SetActive( true );

			// The pre-screen row is emptied and its colliders removed, so CancelSelect can rebuild
			// them from the slots.
			for (var i = 0; i < self_arcana_list_.Count; i++)
			{
				self_arcana_list_[i]._BattleArcanaSelect = null;
				((ArcanaButton)self_arcana_list_[i]).SetData((BattleArcanaData)null);
				BoxCollider box = self_arcana_list_[i].gameObject.transform.GetComponent<BoxCollider>();
				if (box) 
				{
					Destroy(box);
				}
			}
		}
	}

	/// <summary>
	/// マニュアルページ変更
	/// </summary>
	void PageChange(int flag)
	{
		// The list springs to x = page × -640, so page 1 targets -640.
		manual_select_.page = flag;
		manual_select_.title.spriteName = manual_title + Mathf.Clamp(flag, 0, 1);
		arcana_list_.spring.target = arcana_list_.transform.localPosition;
		arcana_list_.spring.target.x = flag * -640.0f;
		arcana_list_.spring.enabled = true;
		int index = 0;
		// Counts entries in arcana_manager.arcana_data; when none past the first 56 is non-null,
		// both arrows are hidden, otherwise each arrow is hidden when its target page is the
		// current one (on page 0 only the right arrow shows).
		if(!GameSystem.arcana_manager.arcana_data.Where(ar => ++index > 56).ToList().Exists(ar => ar != null)){
			manual_select_.arrow_left.gameObject.SetActive(false);
			manual_select_.arrow_right.gameObject.SetActive(false);
		}else{
			manual_select_.arrow_left.gameObject.SetActive(flag != manual_select_.arrow_left.return_flag);
			manual_select_.arrow_right.gameObject.SetActive(flag != manual_select_.arrow_right.return_flag);
		}
	}

	//=========================================================================
	/// <summary>
	/// OKボタンを消す
	/// </summary>
	//=========================================================================
	void HideOkButton()
	{
		ok_button_.ui_sprite.enabled = select_button_list_.Exists(a => a != null);
	}

	public HideStates GetHideStatus()
	{
		return hide_status_;
	}

	#region Connect

	//=========================================================================
	/// <summary>
	/// デッキ選択時選択情報読み込み
	/// </summary>
	//=========================================================================
	public IEnumerator LoadDeckSelect()
	{
		// Full load: refreshes user arcana and also builds the auto-select buttons and Jack's
		// text; an error retries the same full load.
		return UpdateUserArcanaData(false, OnErrorLoadDeckSelect);
	}

	//=========================================================================
	/// <summary>
	/// デッキ選択通信
	/// </summary>
	//=========================================================================
	public IEnumerator UpdateUserArcanaData()
	{
		// Parameter-only refresh; an error retries the same refresh.
		return UpdateUserArcanaData(true, OnErrorUpdateUserArcanaData);
	}

	IEnumerator UpdateUserArcanaData(bool only_reflesh_user_arcana_param, ButtonTemplate.DelegateFlag err_callback)
	{
		// error_code and is_card_loading_ mark the request as unfinished until a successful parse,
		// which DeckDecision's wait loop depends on.
		error_code	= -1;

		is_card_loading_ = true;

		GameSystem.scene_manager.ActiveLoadingIcon(true);

		DeckSelectAPI api = new DeckSelectAPI(this); 

		DeckSelectPostData post_data = new DeckSelectPostData();
		// Major battles post type 3 and Dream battles type 2; other battle types keep the post
		// data's default.
		if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Major) 
		{
			post_data.type = 3;
		}
		else if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Dream)	// 夢誘い
		{
			post_data.type = 2;
		}
		api.SetPostParam(post_data);
		yield return StartCoroutine(api.RequestToPost());

		if (api == null) 
		{
			error_code = -1;
		}
		else if (api.data != null) 
		{
			error_code = api.data.code;
		}
		else if (api.error_data != null) 
		{
			error_code = api.error_data.code;
		}
		else
		{
			error_code = -1;
		}

		GameSystem.scene_manager.ActiveLoadingIcon(false);

		if (error_code == 0) 
		{

			DeckSelectData api_data = api.data;

			List<RestData> rest_list = new List<RestData>();
			List<int> week_up_list = new List<int>();
			// Each deck entry updates the user's arcana data and stats; entries with rest time
			// left become rest timers, and entries with weekFlag go to the weekly list.
			for (int i = 0; i <api_data.deck.self.Count; i++) 
			{
				int id 		= (int)api_data.deck.self[i].arcanaId;
				int exp		= (int)api_data.deck.self[i].exp;
				int evp		= (int)api_data.deck.self[i].evp;
				int disp_rank = api_data.deck.self[i].dispRank;		// 表示ランク
				string all_disp_rank = api_data.deck.self[i].allDispRank;	// 四種ランク
				GameSystem.arcana_manager.SetUserArcanaData(id, exp, evp, api_data.deck.self[i].isNew , api_data.deck.self[i].isEvolve, disp_rank, all_disp_rank, -1);
				GameSystem.arcana_manager.SetUserArcanaParameter(id, 
													(int)api_data.deck.self[i].hp, (int)api_data.deck.self[i].pow, (int)api_data.deck.self[i].def, (int)api_data.deck.self[i].beauty, (int)api_data.deck.self[i].speed,
													(int)api_data.deck.self[i].evalPoint);
				// 回復途中のアルカナ棄却
				int rest_time 	= (int)api_data.deck.self[i].restTime;
				if (rest_time > 0) 
				{
					RestData reat = new RestData();
					// recover_time is the local clock when the server's remaining seconds are read;
					// those seconds are kept as both the current and the starting time, counted
					// down from recover_time by RestTimeUpdate.
					DateTime date_time = DateTime.Now;
					reat.time	= rest_time;
					reat.default_time = rest_time;
					reat.id		= id;
					reat.recover_time = date_time;
					rest_list.Add(reat);
				}
				
				// 週間エボリューション有りフラグ
				if((int)api_data.deck.self[i].weekFlag > 0){
					week_up_list.Add(id);
				}
			}
			GameSystem.arcana_manager.SetRestDataList(rest_list);
			GameSystem.arcana_manager.SetWeekUpList(week_up_list);

			// Cleared only on success, after the rest and weekly lists are stored.
			is_card_loading_ = false;

			if (only_reflesh_user_arcana_param) 
			{
				yield break;
			}
			// Best and recommended decks are stored as suits; best feeds auto_button1_ and
			// recommended feeds auto_button0_.
			List<int> best_arcanas = new List<int>();
			for (int i = 0; i < api_data.deck.best.Count; i++)
			{
				int id 	= (int)api_data.deck.best[i].arcanaId;
				int suit = GameSystem.arcana_manager.GetSuit(id);
				best_arcanas.Add(suit);
			}
			auto_button1_.SetData(this, best_arcanas);
			auto_button1_.SetDelegate(SelectEnd);

			List<int> just_arcanas = new List<int>();
			for (int i = 0; i < api_data.deck.recommend.Count; i++)
			{
				int id 	= (int)api_data.deck.recommend[i].arcanaId;
				int suit = GameSystem.arcana_manager.GetSuit(id);
				just_arcanas.Add(suit);
			}
			auto_button0_.SetData(this, just_arcanas);
			auto_button0_.SetDelegate(SelectEnd);

			// ジャスト構成が最強保護なら隠す
			if (best_arcanas.TrueForAll( p => just_arcanas.Contains(p))) 
			{
				auto_button0_.transform.parent.gameObject.SetActive(false);
			}

			int beginner_rest	= (int)api_data.restBeginnerCnt;
			if (beginner_rest > 0) 
			{
				biginer_label_.text = string.Format( GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_56").text , beginner_rest);
				biginer_obj_.SetActive(true);
			}
			else
			{
				biginer_obj_.SetActive(false);
			}


			// Jack's line depends on how far the enemy's evaluation exceeds the sum of the best
			// deck's evaluations. Example: best 1000 and enemy 1600 give 60%, which passes 50 but
			// not 100, so BATTLE_TEXT_62 is chosen; enemy 900 gives -10%, so a fallback text is
			// used.
			string str = string.Empty;
			// 敵評価と味方を比較し変わる文章
			int best_eval 	= api_data.deck.best.ConvertAll(p=> (int)p.evalPoint).Sum();
			int enemy_eval	= AppGameData.temporary.arcana_battle_container.battle_environment.enemy_evol;

			if(IsEvalOver(best_eval, enemy_eval, 100))
			{
				// んー ちょっと巻き返し行ってみよ、似たり寄ったり行ってみるかぁ
				GameTextBank.TextTable table = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_63");
				str = table.text;
			}
			else if(IsEvalOver(best_eval, enemy_eval, 50))
			{
				// んー大丈夫だと思うー＊（うざい）
				GameTextBank.TextTable table = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_62");
				str = table.text;
			}
			else if(IsEvalOver(best_eval, enemy_eval, 0))
			{
				// 惜しい、、、あと一押し！（敵ギャル寄り）
				GameTextBank.TextTable table = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_61");
				str = table.text;
			}
			else if (beginner_rest > 0) 
			{	// 初心者戦
				GameTextBank.TextTable table = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_34");
				str		= string.Format(table.text, beginner_rest );
			}
			else
			{
				GameTextBank.TextTable table = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_35");
				str		= table.text;
			}

			// In Major battles the turn-limit text replaces whichever line was chosen above.
			if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Major) 
			{
				int max_turn = AppGameData.temporary.arcana_battle_container.battle_environment.major_turn; 
				str = string.Format( GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_68").text , max_turn);
			}

			StartCoroutine(LoadTexture());
			SetJackText(str);
		}
		else 
		{
			// The popup's callback reruns the same request variant, leaving is_card_loading_ true
			// until it succeeds.
			ErrorCodeList.ErrorCodePopup(error_code, 100, err_callback, null, 500, null);
		}
	}

	bool IsEvalOver(int best_eval, int enemy_eval, int limit)
	{
		// Percentage by which the enemy evaluation exceeds best_eval, rounded up; results are
		// logged as warnings on each call.
		int percentage = Mathf.CeilToInt(((float)(enemy_eval - best_eval) / (float)best_eval) * 100);
		bool result = percentage > limit;
		Debug.LogWarningFormat("EnemyEval:{0}, PlayerBestEval:{1}, percentage:{2} is more than {3}% ? -> {4}", enemy_eval, best_eval, percentage, limit, result);
		return result;
	}
	
	/// <summary>
	/// 矢印ボタン点滅アニメショーン
	/// </summary>
	void ArrowAnimation()
	{
		// Each arrow ping-pongs by arrow_move_pos over 0.5 s with arrow_curve, the left one toward
		// +x and the right one toward -x.
		manual_select_.left_pos_tween = UITweener.Begin<TweenPosition>(manual_select_.arrow_left_obj, 0.5f);	
		manual_select_.left_pos_tween.from 	= new Vector3(manual_select_.arrow_left_obj.transform.localPosition.x, 
			manual_select_.arrow_left_obj.transform.localPosition.y, manual_select_.arrow_left_obj.transform.localPosition.z);
		manual_select_.left_pos_tween.to 	= new Vector3(manual_select_.arrow_left_obj.transform.localPosition.x + manual_select_.arrow_move_pos,
			manual_select_.arrow_left_obj.transform.localPosition.y, manual_select_.arrow_left_obj.transform.localPosition.z);
		manual_select_.left_pos_tween.style = UITweener.Style.PingPong;
		manual_select_.left_pos_tween.animationCurve = manual_select_.arrow_curve;
		manual_select_.right_pos_tween = UITweener.Begin<TweenPosition>(manual_select_.arrow_right_obj, 0.5f);	
		manual_select_.right_pos_tween.from = new Vector3(manual_select_.arrow_right_obj.transform.localPosition.x, 
			manual_select_.arrow_right_obj.transform.localPosition.y, manual_select_.arrow_right_obj.transform.localPosition.z);
		manual_select_.right_pos_tween.to 	= new Vector3(manual_select_.arrow_right_obj.transform.localPosition.x - manual_select_.arrow_move_pos,
			manual_select_.arrow_right_obj.transform.localPosition.y, manual_select_.arrow_right_obj.transform.localPosition.z);
		manual_select_.right_pos_tween.style = UITweener.Style.PingPong;
		manual_select_.right_pos_tween.animationCurve = manual_select_.arrow_curve;
	}	
	/// <summary>
	/// アルカナ選別ボタンをロック
	/// </summary>
	/// <param name="is_lock"></param>
	void SelectButtonLock(bool is_lock)
	{
		// Locks or unlocks both auto-select buttons and every button in the list together.
		auto_button0_.SelectButtonLock(is_lock);
		auto_button1_.SelectButtonLock(is_lock);
		arcana_list_.AllSelectButtonLock(is_lock);
	}
	void OnErrorLoadDeckSelect(int flag)
	{
		StartCoroutine(LoadDeckSelect());
	}

	void OnErrorUpdateUserArcanaData(int flag)
	{
		StartCoroutine(UpdateUserArcanaData());
	}

	bool				is_back;
	void Back(int flag)
	{
		// is_back blocks SelectOpen and DeckDecision until Jack's leave animation finishes and
		// push_select_back runs.
		is_back = true;
		jack_move_.StartAnimation( 0, () => {
			is_back = false;
			push_select_back();
		});
	}

	[Serializable]
	class ManualSelect
	{
		public GameObject		main_obj;
		public AnimationCurve	arrow_curve;
		public ButtonTemplate	arrow_left;
		public ButtonTemplate	arrow_right;
		public GameObject		arrow_left_obj;
		public GameObject		arrow_right_obj;
		public TweenPosition	left_pos_tween;
		public TweenPosition	right_pos_tween;
		public UISprite			title;
		public int				page;
		public UIGrid			page_grid;
		public float			arrow_move_pos = 8.0f;
	}
}

	#endregion

	

	partial class BattleArcanaSelect
	{
		/// <summary>
		/// While the screen is shown, rest timers advance every frame and both button rows redraw
		/// their rest state.
		/// </summary>
		void Update()
		{
			if (hide_status_ == HideStates.Hide) 
			{
				return;
			}
			GameSystem.arcana_manager.RestTimeUpdate();

			foreach(var self_arcana in self_arcana_list_)
			{
				self_arcana.SetRest();
			}
			foreach(var self_arcana in select_arcana_list_)
			{
				self_arcana.SetRest();
			}
		}
	}

	partial class BattleArcanaSelect {
	/// <summary>
	/// Clears the arrow delegates and drops references to scene objects and lists after the base
	/// teardown.
	/// </summary>
	protected override void OnDestroy() 
	{ 
		base.OnDestroy();
		manual_select_.arrow_left.DelegateClear();
		manual_select_.arrow_right.DelegateClear();
		manual_select_.arrow_left 				= null;
		manual_select_.arrow_right 				= null;
		arcana_list_							= null;
		select_parent_							= null;
		select_list_parent_						= null;
		auto_button0_							= null;
		auto_button1_							= null;
		select_button_							= null;
		select_button_area_						= null;
		ok_button_								= null;
		cancel_button_							= null;
		back_button_							= null;
		arcana_list_back_						= null;
		jack_label_								= null;
		select_grid_							= null;
		self_arcana_list_.Clear();
		select_arcana_list_.Clear();
		self_arcana_list_ = null;
		select_arcana_list_ = null;
		push_select_end 						= null;
		button_panels_.Clear();
		button_panels_ 							= null;
		arcana_detail_prefab_ 					= null;
		enemy_eval_	= null;
		manual_select_ = null;
		select_button_list_.Clear();
		select_button_list_ = null;
		arcana_detail_ = null;
		tanporagora_info_ = null;
		android_back_key_ = null;
	}

}

}
