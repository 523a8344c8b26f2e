using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;
using Academy.Common;

namespace Academy.Header {
	/// <summary>
	/// ヘッダー
	/// Kept by GameSystem across scenes under the header anchor. It shows the page title, the
	/// back button, the user's PP, money, amethyst and main title, the daily print stamps, and
	/// the print, PP recovery and amethyst buy buttons.
	/// </summary>
	public class Header : MonoBehaviour {
		/// <summary>
		/// ページタイトル (the sprite of the title image has the value's name)
		/// </summary>
		public enum PageTitle {
			MyRoom,
			ClassRoom,
			ClassmateRoom,
			ClassRanking,
			SoloRanking,
			DeadlineRanking,
			SessionEvent,
			Gasha,
			Shop,
			CoordinateBuy,
			HairBuy,
			ItemBuy,
			Othet,
			Present,
			Profile,
			PropecyList,
			AnswerList,
			PastProblem,
			ArcanaBook,
			MajorArcana,
			MinorArcana,
			SpMajorArcana,
			SpMinorArcana,
			BookShelf,
			MyRecord,
			Friend,
			Tutorial,
		}
		/// <summary>
		/// 戻るボタンのアニメーション (IN: slides into view, OUT: slides out)
		/// </summary>
		public enum BackButtonAnim {
			IN,
			OUT,
		}
		/// <summary>
		/// 戻るボタンのアニメーション (the int form of BackButtonAnim)
		/// </summary>
		public enum BackButtonAnimationFlag {
			DISPLAY,
			HIDE,
		}
		/// <summary>
		/// 戻るボタンの設定
		/// </summary>
		public enum BackButtonFlag {
			DISPLAY,
		}
		/// <summary>
		/// PP回復ポップアップの種類 (PpRecovery: from the recovery button, ShortagePp: PP too low to go on)
		/// </summary>
		public enum PpPopupType {
			PpRecovery,
			ShortagePp,
		}

		//ページタイトル
		[SerializeField]
		private UISprite page_title_;
		//戻るボタン
		[SerializeField]
		private DecisionButton back_button_;
		//戻るボタンの出入り (point 0: shown, point 1: hidden)
		[SerializeField]
		private MoveCurveAnimation back_button_anima_;
		//ユーザー情報
		[SerializeField]
		private UILabel pp_label_;
		[SerializeField]
		private UILabel money_label_;
		[SerializeField]
		private UILabel amethyst_label_;
		[SerializeField]
		private UILabel degree_label_;
		//ボタン
		[SerializeField]
		private DecisionButton print_button_;
		[SerializeField]
		private DecisionButton pp_recovery_button_;
		[SerializeField]
		private DecisionButton amethyst_buy_button_;
		//プリントのスタンプ
		[SerializeField]
		private List<GameObject> print_stamps_ = new List<GameObject>();
		//アメジスト購入
		[SerializeField]
		private Academy.Popup.AmethystBuyMenuPop amethyst_buy_menu_;
		//ヘッダーエフェクト
		[SerializeField]
		private GameObject header_effect_prefab_;
		//ポップアップのデプス
		[SerializeField]
		private int popup_depth_ = 300;

		private GameObject header_effect_;
		private bool is_later_reset_ = false;
		private bool is_pp_recovery_ = false;
		private ButtonTemplate.DelegateFlag pp_recover_end_;
		private ButtonTemplate.DelegateFlag pp_recover_cancel_;

		/// <summary>
		/// 初期化: binds the header's own buttons and hides the page title.
		/// </summary>
		public void Initialize() {
			print_button_.SetDelegate(PushPrintButton);
			pp_recovery_button_.SetDelegate((int flag) => { PpRecoverPopupStart(PpPopupType.PpRecovery, null, null); });
			amethyst_buy_button_.SetDelegate((int flag) => { AmethystBuyPopCall(); });
			ResetBackButton();
			PageTitleDelete();
		}

		/// <summary>
		/// 表示データの更新: PP, money and amethyst from GameSystem.user. GameSystem passes true
		/// when a scene loads, the purchase paths false; both refresh the same values.
		/// </summary>
		public void SetData(bool is_scene_start = false) {
			SetPpLabel();
			money_label_.text = GameSystem.user.item_data.money.ToString("#,0");
			amethyst_label_.text = GameSystem.user.item_data.amethyst.ToString("#,0");
		}

		/// <summary>
		/// メイン称号の表示 (-1: none)
		/// </summary>
		public void SetDegree() {
			degree_label_.text = GameSystem.degree_list_data.GetDegree(GameSystem.user.parameter.main_degree);
		}

		/// <summary>
		/// ページタイトルの表示
		/// </summary>
		public void PageTitleIdSet(PageTitle in_page_title) {
			page_title_.spriteName = in_page_title.ToString();
			page_title_.gameObject.SetActive(true);
		}

		/// <summary>
		/// ページタイトルの消去
		/// </summary>
		public void PageTitleDelete() {
			page_title_.gameObject.SetActive(false);
		}

		/// <summary>
		/// 戻るボタンの処理を設定 (only BackButtonFlag.DISPLAY is used): the back button is put on the current
		/// layer, since screens set it after pushing a button layer for themselves (e.g. the option screen).
		/// </summary>
		public void SetBackButton(ButtonTemplate.DelegateFlag in_delegate, int in_flag = (int)BackButtonFlag.DISPLAY) {
			is_later_reset_ = false;
			back_button_.SetDelegate(in_delegate);
			if (in_flag == (int)BackButtonFlag.DISPLAY) back_button_.ResetLayer();
		}

		/// <summary>
		/// 戻るボタンを無効にする: its delegate is dropped, so a push does nothing.
		/// </summary>
		public void ResetBackButton() {
			is_later_reset_ = false;
			back_button_.SetDelegate(null);
		}

		/// <summary>
		/// 戻るボタンを後で無効にする: when the running animation ends, or now if none runs.
		/// </summary>
		public void LaterBackButton() {
			if (BackButtonAnimaIsMove()) {
				is_later_reset_ = true;
			} else {
				ResetBackButton();
			}
		}

		/// <summary>
		/// 戻るボタンの出入り (true: in, false: out); in_end runs when it stops.
		/// </summary>
		public void BackButtonAnimation(bool in_display, Action in_end = null) {
			BackButtonAnimation(in_display ? (int)BackButtonAnimationFlag.DISPLAY : (int)BackButtonAnimationFlag.HIDE, in_end);
		}
		public void BackButtonAnimation(BackButtonAnim in_anim, Action in_end) {
			BackButtonAnimation((int)in_anim, in_end);
		}
		public void BackButtonAnimation(int in_flag = (int)BackButtonAnimationFlag.HIDE, Action in_end = null) {
			back_button_anima_.StartAnimation(in_flag, () => {
				if (is_later_reset_) {
					ResetBackButton();
				}
				if (in_end != null) {
					in_end();
				}
			});
		}

		/// <summary>
		/// 戻るボタンが動いているか
		/// </summary>
		public bool BackButtonAnimaIsMove() {
			return back_button_anima_.enabled;
		}

		/// <summary>
		/// 戻るボタンを現在のレイヤーに戻す
		/// </summary>
		public void BackButtonLayerReset() {
			back_button_.ResetLayer();
		}

		/// <summary>
		/// Moves the header off screen instead of disabling it, as Launcher.LauncherActiveNonDisable does.
		/// </summary>
		public void HeaderActiveNonDisable(bool active) {
			if (active) {
				gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			} else {
				gameObject.transform.localPosition = new Vector3(0.0f, 10000.0f, 0.0f);
			}
		}

		/// <summary>
		/// ヘッダーのボタン (print, PP recovery, amethyst buy) を押せるようにする / 押せなくする
		/// </summary>
		public void HeaderButtonActive(bool active) {
			PrintButtonActive(active);
			PpRecoveryButtonActive(active);
			AmethystBuyButtonActive(active);
		}
		public void PrintButtonActive(bool active) {
			ButtonActive(print_button_, active);
		}
		public void PpRecoveryButtonActive(bool active) {
			ButtonActive(pp_recovery_button_, active);
		}
		public void AmethystBuyButtonActive(bool active) {
			ButtonActive(amethyst_buy_button_, active);
		}

		/// <summary>
		/// プリントのスタンプ表示 (one flag per print theme)
		/// </summary>
		public void SetActivePrintStamps(List<bool> is_stamped) {
			for (int i = 0; i < print_stamps_.Count && i < is_stamped.Count; ++i) {
				print_stamps_[i].SetActive(is_stamped[i]);
			}
		}

		/// <summary>
		/// PP情報の設定: the PP, the time (unix seconds) it is full again, and the seconds one PP takes.
		/// </summary>
		public void ApiPpDataSet(int in_pp, int in_recovery_time, int in_one_recovery_time) {
			GameSystem.user.parameter.pp = in_pp;
			GameSystem.user.parameter.pp_recovery_time_ = in_recovery_time;
			GameSystem.user.parameter.one_pp_recovery_time_ = in_one_recovery_time;
			is_pp_recovery_ = true;
			SetPpLabel();
		}

		/// <summary>
		/// PP回復ポップアップ: OK spends amethyst on the server (PPRecoverAPI) and then calls
		/// in_end; cancel, or a failed request, calls in_cancel.
		/// </summary>
		public void PpRecoverPopupStart(PpPopupType in_type, ButtonTemplate.DelegateFlag in_end, ButtonTemplate.DelegateFlag in_cancel) {
			pp_recover_end_ = in_end;
			pp_recover_cancel_ = in_cancel;
			string text = string.Format("アメジストを{0}個使って\n予知力を回復しますか？", AppGameData.temporary.pp_recovery);
			if (in_type == PpPopupType.ShortagePp) {
				text = "予知力が足りません。\n" + text;
			}
			bool pp_excess = GameSystem.user.parameter.pp >= GameSystem.user.parameter.max_pp;
			GameSystem.popup_manager.SetPpPopup(new Vector2(560, 420), true, true, false, pp_excess, text, PushPpRecoverOk, PushPpRecoverCancel, null, popup_depth_);
		}

		/// <summary>
		/// アメジスト購入ポップアップ
		/// </summary>
		public void AmethystBuyPopCall() {
			GameSystem.button_controller.NextLayer();
			amethyst_buy_menu_.AmethystMenuActive(popup_depth_, AmethystBuyEnd);
		}

		/// <summary>
		/// お金の増減 (the user's money and its display)
		/// </summary>
		public void IncreaseMoneyNum(int num) {
			GameSystem.user.item_data.money += num;
			money_label_.text = GameSystem.user.item_data.money.ToString("#,0");
		}

		/// <summary>
		/// ヘッダーエフェクトの作成 (once)
		/// </summary>
		public void CreateHeaderEffect() {
			if (header_effect_ != null) {
				return;
			}
			header_effect_ = (GameObject)Instantiate(header_effect_prefab_);
			header_effect_.transform.parent = transform;
			header_effect_.transform.localScale = Vector3.one;
			header_effect_.transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Counts PP back up while it is below the maximum: one PP each one_pp_recovery_time_
		/// seconds before the time it is full again.
		/// </summary>
		private void Update() {
			if (!is_pp_recovery_) {
				return;
			}
			Academy.Common.UserParameter.Parameter param = GameSystem.user.parameter;
			if (param.pp >= param.max_pp || param.one_pp_recovery_time_ <= 0) {
				return;
			}
			long rest = param.pp_recovery_time_ - TimeUtility.Now();
			int pp = param.max_pp - (int)((rest + param.one_pp_recovery_time_ - 1) / param.one_pp_recovery_time_);
			if (pp > param.pp) {
				param.pp = Mathf.Min(pp, param.max_pp);
				SetPpLabel();
			}
		}

		private void SetPpLabel() {
			pp_label_.text = GameSystem.user.parameter.pp + "/" + GameSystem.user.parameter.max_pp;
		}

		private void ButtonActive(ButtonTemplate button, bool active) {
			if (active) {
				button.ResetLayer();
			} else {
				button.OutLayer();
			}
		}

		private void PushPrintButton(int flag) {
			GameSystem.button_controller.NextLayer();
			StartCoroutine(GameSystem.daily_print.OpenPrint());
		}

		private void PushPpRecoverOk(int flag) {
			StartCoroutine(PpRecoverApi(flag));
		}

		private void PushPpRecoverCancel(int flag) {
			if (pp_recover_cancel_ != null) {
				pp_recover_cancel_(flag);
			}
		}

		private IEnumerator PpRecoverApi(int flag) {
			API.PPRecoverAPI api = new API.PPRecoverAPI(this);
			api.SetPostParam(new API.PPRecoverPost());
			GameSystem.scene_manager.ActiveLoadingIcon(true);
			GameSystem.button_controller.NextLayer();
			yield return StartCoroutine(api.RequestToPost());
			GameSystem.button_controller.BackLayer();
			GameSystem.scene_manager.ActiveLoadingIcon(false);

			int error_code = -1;
			if (api.data != null) {
				error_code = api.data.code;
			} else if (api.error_data != null) {
				error_code = api.error_data.code;
			}
			if (error_code == 0) {
				if (pp_recover_end_ != null) {
					pp_recover_end_(flag);
				}
			} else {
				API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, PushPpRecoverCancel);
			}
		}

		private void AmethystBuyEnd(int flag) {
			GameSystem.button_controller.BackLayer();
			SetData(false);
		}
	}
}
