using System;
using System.Collections;
using UnityEngine;
using Academy.UI;
using Academy.Arcana;

namespace Academy.ArcanaBattle
{
	/// <summary>
	/// 戦闘結果. The result states (ArcanaBattle_State_Result*) open its panels in turn:
	/// experience, capture roulette and its result, fusion, friend request and transfer. Each
	/// panel's button sets the flags and calls the push delegate the state has set.
	/// </summary>
	[AddComponentMenu("ArcanaBattle/ResultObject")]
	public class ResultObject : BattleObjectBase
	{
		[SerializeField] GameObject exp_panel_ = null;				// 経験値
		[SerializeField] GameObject roulette_panel_ = null;			// 捕獲ルーレット
		[SerializeField] GameObject capture_panel_ = null;			// 捕獲成功
		[SerializeField] GameObject not_capture_panel_ = null;		// 捕獲失敗
		[SerializeField] GameObject mix_panel_ = null;				// 合成
		[SerializeField] GameObject friend_panel_ = null;			// フレンド申請
		[SerializeField] GameObject trans_panel_ = null;			// 移籍
		[SerializeField] ResultArcana[] result_arcana_ = null;		// 経験値パネルのアルカナ (パーティの並び)

		[SerializeField] ButtonTemplate exp_button_ = null;
		[SerializeField] ButtonTemplate roulette_stop_button_ = null;
		[SerializeField] ButtonTemplate capture_button_ = null;
		[SerializeField] ButtonTemplate not_capture_button_ = null;
		[SerializeField] ButtonTemplate mix_button_ = null;
		[SerializeField] ButtonTemplate friend_yes_button_ = null;
		[SerializeField] ButtonTemplate friend_no_button_ = null;
		[SerializeField] ButtonTemplate trans_button_ = null;
		[SerializeField] ButtonTemplate skip_button_ = null;

		/// <summary> ルーレットのメーターが目盛りまで動く時間 </summary>
		const float roulette_meter_time = 1.0f;
		/// <summary> 新規捕獲の演出時間 </summary>
		const float new_capture_time = 1.0f;

		float roulette_meter_rest_;
		bool is_roulette_request_;

		public PushDelegate push_level_up_end { get; set; }
		public PushBackDelegate<bool> push_roulette_end { get; set; }
		public PushDelegate push_capture_end { get; set; }
		public PushBackDelegate<float> new_capture_update { get; set; }
		public PushDelegate push_arcana_mix_end { get; set; }
		public PushBackDelegate<bool> push_friend { get; set; }
		public PushDelegate push_trans_end { get; set; }
		public PushDelegate push_skip { get; set; }

		/// <summary> 全員のレベルアップ演出が終わった </summary>
		public bool is_all_level_up { get; private set; }
		/// <summary> 捕獲したアルカナが新規 (合成なし) </summary>
		public bool is_new_capture { get; private set; }
		/// <summary> 捕獲率 (100 以上は必ず捕獲) </summary>
		public int roulette_probability { get; private set; }

		public override void Preparation(ArcanaBattleController in_controller)
		{
			base.Preparation(in_controller);

			exp_button_.SetDelegate(PushExp);
			roulette_stop_button_.SetDelegate(PushRouletteStop);
			capture_button_.SetDelegate(PushCapture);
			not_capture_button_.SetDelegate(PushCapture);
			mix_button_.SetDelegate(PushMix);
			friend_yes_button_.SetDelegate(PushFriendYes);
			friend_no_button_.SetDelegate(PushFriendNo);
			trans_button_.SetDelegate(PushTrans);
			skip_button_.SetDelegate(PushSkip);
			OpenPanel(null);
		}

		/// <summary>
		/// 結果の設定. The result opens on the capture roulette, whose rate is the capture meter of
		/// the battle; the capture state ends it at once for the battles without a capture.
		/// </summary>
		public void SetData()
		{
			is_all_level_up = false;
			is_new_capture = false;
			is_roulette_request_ = false;
			roulette_probability = AppGameData.temporary.arcana_battle_container.battle_environment.capture;
			ResumeRoulette();
		}

		/// <summary>
		/// 大アルカナ戦の結果. The big arcana is never captured.
		/// </summary>
		public void SetDataOfMajor()
		{
			roulette_probability = 0;
		}

		/// <summary>
		/// 経験値: each party card's gauge runs from the client's card to the exp its battle/end row gives (a card
		/// without a row, the friend's, shows none).
		/// </summary>
		public void ExpResultStart()
		{
			is_all_level_up = false;
			OpenPanel(exp_panel_);
			var container = AppGameData.temporary.arcana_battle_container;
			var rows = container.battle_environment.battle_end_data_list_;
			ResultArcana.max_arcana = 0;
			ResultArcana.end_arcana = 0;
			for (int i = 0; i < result_arcana_.Length; i++) {
				BattleArcanaData entry = container.battle_arcana_entry_list[i];
				API.BattleEndData row = entry == null ? null : rows.Find(r => r.arcanaId == entry.id);
				result_arcana_[i].gameObject.SetActive(row != null);
				if (row == null) {
					continue;
				}
				ResultArcana.max_arcana++;
				BattleArcanaData card = GameSystem.arcana_manager.GetHasArcanaData(row.arcanaId);
				result_arcana_[i].SetParameter(card);
				result_arcana_[i].AddExp(row.exp - card.exp);
			}
		}

		public void ArcanaMixStart()
		{
			OpenPanel(mix_panel_);
		}

		/// <summary>
		/// フレンド申請. Without a helper in the battle, or with one already the player's friend (connection not 0, 知人),
		/// there is nothing to ask, so it is skipped.
		/// </summary>
		public void FriendRequestStart()
		{
			if (AppGameData.temporary.arcana_battle_container.friend_data == null || AppGameData.temporary.arcana_battle_container.friend_data.connection != 0) {
				PushSkip(0);
				return;
			}
			OpenPanel(friend_panel_);
		}

		public void TransResultStart()
		{
			OpenPanel(trans_panel_);
		}

		/// <summary>
		/// ルーレット: the meter moves up to the rate, then waits for the stop button; at 100 or
		/// more there is no stop button and the roulette stops by itself.
		/// </summary>
		public void ResumeRoulette()
		{
			OpenPanel(roulette_panel_);
			roulette_stop_button_.gameObject.SetActive(roulette_probability < 100 && !is_roulette_request_);
			roulette_meter_rest_ = roulette_meter_time;
		}

		public bool IsMoveRouletteMeter()
		{
			return roulette_meter_rest_ > 0.0f;
		}

		public void HideRouletteStopButton()
		{
			roulette_stop_button_.gameObject.SetActive(false);
		}

		/// <summary> 捕獲の終了 </summary>
		public void CaptureEnd()
		{
			roulette_meter_rest_ = 0.0f;
			OpenPanel(null);
		}

		public void CaptureResultOpen()
		{
			OpenPanel(capture_panel_);
			if (is_new_capture && new_capture_update != null) {
				new_capture_update(new_capture_time);
			}
		}

		public void NotCaptureResultOpen()
		{
			OpenPanel(not_capture_panel_);
		}

		/// <summary>
		/// 再開時の捕獲データ: taken from the saved roulette result.
		/// </summary>
		public void resume_setCaptureData()
		{
			SetCaptureData(AppGameData.temporary.arcana_battle_container.battle_environment.roulette_result);
		}

		public void HideExceptCaptureResult()
		{
			OpenPanel(capture_panel_);
		}

		public void HideExceptNonCaptureResult()
		{
			OpenPanel(not_capture_panel_);
		}

		void Update()
		{
			if (exp_panel_.activeSelf && !is_all_level_up) {
				is_all_level_up = Array.TrueForAll(result_arcana_, r => !r.gameObject.activeSelf || r.is_animeend);
			}
			if (roulette_meter_rest_ > 0.0f) {
				roulette_meter_rest_ -= Time.deltaTime;
				if (roulette_meter_rest_ <= 0.0f && roulette_probability >= 100) {
					StartCoroutine(RouletteRequest());
				}
			}
		}

		/// <summary>
		/// Shows one panel (or none) and closes the others.
		/// </summary>
		void OpenPanel(GameObject panel)
		{
			GameObject[] panels = { exp_panel_, roulette_panel_, capture_panel_, not_capture_panel_, mix_panel_, friend_panel_, trans_panel_ };
			foreach (GameObject p in panels) {
				p.SetActive(p == panel);
			}
		}

		void SetCaptureData(API.GetRouletteResponse roulette)
		{
			// A card fused into one already owned goes on to the fusion; a new one does not.
			is_new_capture = roulette != null && roulette.captureResult == 1 && roulette.mixedArcanaData == null;
		}

		/// <summary>
		/// 捕獲の抽選はサーバー (battle/arcanaGetRoulette).
		/// </summary>
		IEnumerator RouletteRequest()
		{
			if (is_roulette_request_) {
				yield break;
			}
			is_roulette_request_ = true;
			var environment = AppGameData.temporary.arcana_battle_container.battle_environment;
			var api = new API.BattleArcanaGetRouletteAPI(this);
			var post = new API.GetRoulettePost();
			post.battleId = environment.battle_id;
			api.SetPostParam(post);
			yield return StartCoroutine(api.RequestToPost());

			environment.roulette_result = api.data;
			SetCaptureData(api.data);
			while (IsMoveRouletteMeter()) {
				yield return null;
			}
			bool capture = api.data != null && api.data.captureResult == 1;
			if (!capture) {
				NotCaptureResultOpen();
			} else {
				// 捕獲したアルカナ (合成なら合成後) を手持ちへ, as the present box adds a card.
				API.MixedArcanaData got = api.data.mixedArcanaData ?? api.data.getArcanaData;
				GameSystem.arcana_manager.SetUserArcanaData(got.id, got.exp, got.evp, is_new_capture ? 1 : -1, -1, -1, got.allDispRank);
			}
			if (push_roulette_end != null) {
				push_roulette_end(capture);
			}
		}

		/// <summary>
		/// While the gauges run the button skips them; once every gauge has run it ends the panel.
		/// </summary>
		void PushExp(int flag)
		{
			if (!is_all_level_up) {
				foreach (ResultArcana r in result_arcana_) {
					if (r.gameObject.activeSelf) {
						r.SkipLevelUp();
					}
				}
				return;
			}
			OpenPanel(null);
			if (push_level_up_end != null) {
				push_level_up_end();
			}
		}

		void PushRouletteStop(int flag)
		{
			HideRouletteStopButton();
			StartCoroutine(RouletteRequest());
		}

		void PushCapture(int flag)
		{
			OpenPanel(null);
			if (push_capture_end != null) {
				push_capture_end();
			}
		}

		void PushMix(int flag)
		{
			OpenPanel(null);
			if (push_arcana_mix_end != null) {
				push_arcana_mix_end();
			}
		}

		void PushFriendYes(int flag)
		{
			OpenPanel(null);
			// The request goes to the battle's friend as the class room sends one (friend/request); the flow goes on meanwhile.
			API.FriendRequestAPI api = new API.FriendRequestAPI(this);
			api.SetPostParam(new API.FriendRequestAPI.PostData { targetFriendId = AppGameData.temporary.arcana_battle_container.friend_data.friendId });
			StartCoroutine(api.RequestToPost());
			if (push_friend != null) {
				push_friend(true);
			}
		}

		void PushFriendNo(int flag)
		{
			OpenPanel(null);
			if (push_friend != null) {
				push_friend(false);
			}
		}

		void PushTrans(int flag)
		{
			OpenPanel(null);
			if (push_trans_end != null) {
				push_trans_end();
			}
		}

		void PushSkip(int flag)
		{
			OpenPanel(null);
			if (push_skip != null) {
				push_skip();
			}
		}
	}
}
