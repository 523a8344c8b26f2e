/*
 * Runs the summon-selection popup where the shop keeper offers normal, paid (amethyst) and Artemis
 * summons. Initialize wires the button callbacks and must run first, because almost every method
 * reads manager_. Each public select method hides or shows the option buttons, sets the balloon
 * text, and either waits for a button press or starts a summon coroutine directly. All three
 * summon coroutines follow the same steps: clear the manager's last API result, block button
 * input, wait for the summon API, unblock input, treat -1 in the result as failure, and hand the
 * data to the effect view. Amethyst counts, at 500 per pull, decide which paid buttons appear and
 * how many pulls the multi button requests. While a paid choice is open, the header back button is
 * bound to NormalCloseButton.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;
using Academy.Common;

namespace Academy.Summon {

	// 召喚選択の画面クラス
	public class SummonMarseillePopup : MonoBehaviour {

		#region 定数 - ENUM
		/// <summary>
		/// Each value is used as a pixel height for the balloon sprite through BalloonSizeSet.
		/// </summary>
		enum BalloonSize {
			Top				= 150,
			Summon			= 350,
			OneSummon		= 300,
			SummonMulti		= 400,
		};
		#endregion // 定数 - ENUM

		#region 構造体
		/// <summary>
		/// Pairs a texture tag, which TextureList turns into a file name, with the binder that
		/// loads that file during Initialize.
		/// </summary>
		[Serializable]
		private struct BinderFile {
			public string				tag_;
			public SetBinderTexture			binder_;
		}
		#endregion // 構造体

		#region フィールド - インスペクターで設定
		[SerializeField] private UILabel					chara_popup_label_;				// 吹き出し内のラベル
        [SerializeField] private UISprite                   balloon_sprite_;                // 吹き出し
        [SerializeField] private ButtonTemplate				normal_summon_ok_button_;		// 通常召喚の「決定」ボタン
		[SerializeField] private GameObject					normal_button_;					// 通常召喚の時のボタン
		[SerializeField] private GameObject					accounting_pop_obj_;			// レア召喚選択時の処理
		[SerializeField] private ButtonTemplate				accounting_one_button_;			// レア召喚1回ボタン
		[SerializeField] private ButtonTemplate				accounting_multi_button_;		// レア召喚10連ボタン
		[SerializeField]private SpriteNumber				multi_number_;					// レア召喚回数を表示
		[SerializeField] private GameObject					non_amethyst_obj_;				// 紫水晶が足りないとき用のオブジェクト
		[SerializeField] private ButtonTemplate				amethyst_yes_button_;			// 足りなかったときに具申出た時のYESボタン
		[SerializeField] private ButtonTemplate				amethyst_no_button_;			// 同じくNOボタン
		[SerializeField] private GameObject					multi_bonus_obj_;				// 10連ボタンの時にボーナスを表示するプレート
		[SerializeField] private SpriteNumber				one_amethyst_num_;				// 1回召喚時に使用する紫水晶
		[SerializeField] private SpriteNumber				multi_amethyst_num_;			// 10連召喚に使用する紫水晶
        [SerializeField] private GameObject                 square_obj_;                    // 正方形の透過画像
        [SerializeField] private GameObject                 multi_prompt_obj_;              // 紫水晶足りなかった時に出るヘルプ

        [SerializeField] private ButtonTemplate probability_button_;            // 確率ボタン
        [SerializeField] private List<BinderFile>			binders_;						// 表示するバインダーファイルの情報
		[SerializeField] private AndroidBackKey				android_back_key_;				// アンドロイドの戻るキー

		[SerializeField] private MoveCurveAnimation			marseill_move_;					// マルセイユの店長をイベントするクラス
		[SerializeField] private SummonGachaRatePopup   	gacha_rate_popup_prefab_;       // 召喚確率表示ポップアップ
		#endregion // フィールド - インスペクターで設定

		#region プロパティ
		public MoveCurveAnimation marseill_move {
			get { return this.marseill_move_; }
		}
		#endregion // プロパティ

		#region フィールド - インスペクターで設定しない
		/// <summary>
		/// Rate popups are created once per gacha id and then reused. ProbabilityButton rebuilds an
		/// entry whose popup compares equal to null, for example after it has been destroyed.
		/// </summary>
		private Dictionary<int, SummonGachaRatePopup>	gacha_rate_popup_dict_ = new Dictionary<int, SummonGachaRatePopup>();	// 召喚確率表示ポップアップ(Key:召喚ID)

		private SummonManager						manager_;						// マネージャー
		/// <summary>
		/// Set only by AccountingSummonSelect. RareSummonApiSet sends its id, and ProbabilityButton
		/// refuses to open while it is null.
		/// </summary>
		private API.GachaListData					gacha_list_data_;				// API召喚設定データ
		#endregion // フィールド - インスペクターで設定しない
		
		#region 公開メソッド (DefaultExecutionOrder順)
		/// <summary>
		/// Starts an asynchronous texture load for every binder entry, resets scale and label,
		/// registers every button callback and hides the header back button.
		/// </summary>
		public void Initialize(SummonManager manager){
			// rare用の画像を追加
			for(int i=0; i<this.binders_.Count; ++i) {
				BinderFile binder_file	= this.binders_[i];
				string file_name		= TextureList.GetFileName(binder_file.tag_);
				StartCoroutine(binder_file.binder_.LoadTexture(file_name, (SetBinderTexture p) => { p.Apply();}, null));
			}
			
			// Only the first non-null manager is kept. A later Initialize call with a different
			// manager leaves the old one in place.
			if(this.manager_ == null) {
				this.manager_ = manager;
			}
			
			// スケールを戻しておく
			transform.localScale = Vector3.one;
			SummonTopLabelSet();
			
			// 召喚回数に合わせたボタンを設定しておく
			this.accounting_one_button_.SetDelegate(AccountingOneButton);
			this.accounting_multi_button_.SetDelegate(AccountingMultiButton);
			this.normal_summon_ok_button_.SetDelegate(NormalSummonStartButton);
			this.amethyst_no_button_.SetDelegate(NormalCloseButton);
			this.amethyst_yes_button_.SetDelegate(AmethystBuyButton);
            this.probability_button_.SetDelegate(ProbabilityButton);
			
			// Passing false plays the hide animation; BackButtonAnimationEnd then clears the
			// header binding.
			CloseButtonActive(false);
		}

		// マルセイユのポップアップの表示も含めたアクティブ処理
		public void MarseillePopupActive(bool active){
			transform.gameObject.SetActive(active);
		}

		// タブ選択が戻って来た時
		public void MarseillePopupReset(){
			// 消していたポップアップを有効化しておいて
			transform.gameObject.SetActive(true);
			
			// ポップアップを召喚店長の時のポップアップのリセットを行う
			SummonTopLabelSet();
			CloseButtonActive(false);
			
			// Hides the paid options, so coming back to this tab shows only the shop keeper's top
			// message.
			this.accounting_one_button_.gameObject.SetActive(false);
			this.accounting_multi_button_.gameObject.SetActive(false);
            this.probability_button_.gameObject.SetActive(false);
            this.square_obj_.SetActive(false);
			this.multi_prompt_obj_.SetActive(false);
		}
        
		// 通常召喚を選んだ時の処理
		public void NormalSummonSelect(){
			// Dims the screen behind the popup. NormalCloseButton undoes this with BackOff using
			// the same back type.
			GameSystem.fade_controller.BackOn(FadeController.BackType.kNonePanel, -3, 0, 0.7f, 0);
			
			this.accounting_one_button_.gameObject.SetActive(false);
			this.accounting_multi_button_.gameObject.SetActive(false);
            this.probability_button_.gameObject.SetActive(false);
            this.square_obj_.SetActive(false);
			this.multi_prompt_obj_.SetActive(false);
            // Normal summon has no confirmation step: it calls the OK handler directly, which
            // starts NormalSummonApiSet and hides the normal list.
            NormalSummonStartButton(0);
		}
		
		// レア召喚を選んだ時の処理
		public void AccountingSummonSelect(API.GachaListData gacha_list_data){
			
			// 確率表示ポップアップで使用
			gacha_list_data_ = gacha_list_data;
			
			GameSystem.fade_controller.BackOn(FadeController.BackType.kNonePanel, -3, 0, 0.7f, 0);
			manager_.summon_type_select.TypeSelectActive(false);
			CloseButtonActive(true);
			
			// 必要な物を有効化しておく
			this.accounting_pop_obj_.SetActive(true);
			
			// 表示するラベルを指定
			string label_str = string.Empty;
			// rareGacha is checked before limitedGacha. If neither field equals 1, the label is
			// set to an empty string.
			if(gacha_list_data_.rareGacha == 1) {
				GameTextBank.TextTable table = GameTextBank.GameTextList.GetTable(
					manager_.TextBankSceneName, "SUMMON_MARSEILLE_TEXT_02");
				label_str = table.text;
			}
			else if(gacha_list_data_.limitedGacha == 1) {
				label_str = GameTextBank.GameTextList.GetTable(
					manager_.TextBankSceneName, "SUMMON_MARSEILLE_TEXT_05").text;
			}
			this.chara_popup_label_.text = label_str;
			
			// 召喚に必要な紫水晶があるかどうかをチェック
			AmethystNumCheck();
		}
        // アルテミス召喚を行ったときの処理
        public void ArtemisSummonSelect()
        {
            GameSystem.fade_controller.BackOn(FadeController.BackType.kNonePanel, -3, 0, 0.7f, 0);
            manager_.summon_type_select.TypeSelectActive(false);

            this.accounting_one_button_.gameObject.SetActive(false);
            this.accounting_multi_button_.gameObject.SetActive(false);
            this.probability_button_.gameObject.SetActive(false);
            this.square_obj_.SetActive(false);
            this.multi_prompt_obj_.SetActive(false);
            // Artemis summon skips confirmation and the amethyst check, and calls the API at once.
            ArtemisSummonStart();
        }
		// レア召喚で紫水晶が足りないときの処理
		public void AccountingSummonNonAmethyst(){
			GameSystem.fade_controller.BackOn(FadeController.BackType.kNonePanel, -3, 0, 0.7f, 0);
			manager_.summon_type_select.TypeSelectActive(false);
			
			this.accounting_pop_obj_.SetActive(false);
			this.non_amethyst_obj_.SetActive(true);
			// The Android back key now simulates a click on the NO button, which leads to
			// NormalCloseButton.
			this.android_back_key_.SetSendMessageObject(this.amethyst_no_button_.gameObject, "OnClick");
			
			CloseButtonActive(false);
			BalloonSizeSet((int)BalloonSize.Top);
			
			// 表示する文章を変更
			string label_str = GameTextBank.GameTextList.GetTable(
				manager_.TextBankSceneName, "SUMMON_MARSEILLE_TEXT_03").text;
			this.chara_popup_label_.text = label_str;
		}

		
		#endregion // 公開メソッド (DefaultExecutionOrder順)
		
		#region プライベートメソッド (処理順)

		// 召喚店長の時のラベルのセット
		private void SummonTopLabelSet(){
			string label_str = GameTextBank.GameTextList.GetTable(
				manager_.TextBankSceneName, "SUMMON_MARSEILLE_TEXT_04").text;
			this.chara_popup_label_.text = label_str;

			BalloonSizeSet((int)BalloonSize.Top);
		}

		// 召喚に必要な紫水晶があるかどうかのチェック
		private bool SummonAmethystCheck(){
			if(GameSystem.user.item_data.amethyst < 500) {
				return false;
			}
			return true;
		}

		// 紫水晶の個数を判断して必要な物を有効化
		private void AmethystNumCheck(){
			// With 1000 or more, at least two pulls are affordable, so the multi button is shown.
			// Below 1000 only the single button appears. At 499 the single button is still shown,
			// and pressing it routes to AccountingSummonNonAmethyst.
			if(GameSystem.user.item_data.amethyst >= 1000){

				// 召喚回数に合わせたボタンを有効化させておく
				BalloonSizeSet((int)BalloonSize.Top);
				
				this.accounting_one_button_.gameObject.SetActive(true);
				this.accounting_multi_button_.gameObject.SetActive(true);
                this.probability_button_.gameObject.SetActive(true);
                this.square_obj_.SetActive(true);
				// ボタンの位置を適性な位置に持っていく
				this.accounting_one_button_.transform.localPosition = new Vector3(0.0f, -145.0f, 0.0f);

				// 一旦オブジェクトは消しておく
				this.multi_bonus_obj_.SetActive(false);

				// 10連召喚で表示する紫水晶の個数
				int multi_numer = GameSystem.user.item_data.amethyst / 500;
				if(10 <= multi_numer) {
					multi_numer = 10;
					this.multi_bonus_obj_.SetActive(true);		// 特別に10連表示
                    this.multi_prompt_obj_.SetActive(false);    // 足りなかった時のヘルプも非表示
				} else {
                    this.multi_prompt_obj_.SetActive(true);     // 足りなかった時のヘルプの表示
                    this.multi_prompt_obj_.transform.localPosition = new Vector3(0.0f, -350.0f, 0.0f);  // 位置も変更しておく
				}
				this.multi_number_.SetNum(multi_numer);		// 10連の数値を表示する

				// 紫水晶の数を表示しておく
				this.one_amethyst_num_.SetNum(500);		// 1回の時の表示
				// The displayed total is always the pull count times 500, matching what
				// AccountingMultiButton will request.
				this.multi_amethyst_num_.SetNum(500 * multi_numer);	// 10連の時の表示

			} else {
				
				BalloonSizeSet((int)BalloonSize.Top);

				// 足りていなかったときの対応
				this.accounting_one_button_.gameObject.SetActive(true);
                this.probability_button_.gameObject.SetActive(true);
                this.accounting_multi_button_.gameObject.SetActive(false);
				// Same single-button position as the other branch. Only the prompt position
				// differs, because the multi button is hidden here.
				this.accounting_one_button_.transform.localPosition = new Vector3(0.0f, -145.0f, 0.0f);
                this.one_amethyst_num_.SetNum(500);
                this.square_obj_.SetActive(true);
                this.multi_prompt_obj_.SetActive(true);
                // -290 here versus -350 when the multi button is visible.
                this.multi_prompt_obj_.transform.localPosition = new Vector3(0.0f, -290.0f, 0.0f);

			}
		}

		// 「通常召喚」の時の・・・・　//
		// 戻るボタンを無効にしておく処理
		private void NormalCloseButton(int flag){
			SummonTopLabelSet();
			GameSystem.header.BackButtonAnimation(false, null);

			// 戻るボタンを無効化しておく
			CloseButtonActive(false);
			normal_button_.SetActive(false);		// 通常召喚時の
			this.accounting_one_button_.gameObject.SetActive(false);
			this.accounting_multi_button_.gameObject.SetActive(false);
            this.probability_button_.gameObject.SetActive(false);
            this.square_obj_.SetActive(false);
			this.multi_prompt_obj_.SetActive(false);
			this.non_amethyst_obj_.SetActive(false);
            manager_.summon_type_select.TypeSelectActive(true);
			this.android_back_key_.SetSendMessageObject(null, "OnClick");
			
			// 元に戻す
			GameSystem.fade_controller.BackOff(FadeController.BackType.kNonePanel);
		}

		// 「10連、１連　ボタン」の時・・・ //
		// 1回ボタン
		public void AccountingOneButton(int flag){
			// Below 500 amethyst, the shortage panel is shown instead of calling the API.
			if(SummonAmethystCheck()){
				GameSystem.header.ResetBackButton();
				
				// 紫水晶が必要数以上ある時
				StartCoroutine(RareSummonApiSet(1));
			} else {
				// 紫水晶が要求数以下の時
				AccountingSummonNonAmethyst();
			}
		}
		
		// 10連ボタン
		public void AccountingMultiButton(int flag){
			if(SummonAmethystCheck()){
				GameSystem.header.ResetBackButton();
				
				// スタートフラグが来たら召喚スタート
				int amethyst_numer = GameSystem.user.item_data.amethyst / 500;
				if(10 < amethyst_numer) amethyst_numer = 10;
                    
                // 紫水晶が必要数以上ある時
				StartCoroutine(RareSummonApiSet(amethyst_numer));
			} else {
				// 紫水晶が要求数以下の時
				AccountingSummonNonAmethyst();
			}
		}

		// 戻るボタンを有効にする処理
		private void CloseButtonActive(bool active){
			if(active) {
				GameSystem.header.SetBackButton(NormalCloseButton, 0);
				GameSystem.header.BackButtonAnimation(true, null);
			} else {
				GameSystem.header.BackButtonAnimation(false, BackButtonAnimationEnd);
			}
		}

		// 戻るボタンを無効にする処理
		private void BackButtonAnimationEnd(){
			GameSystem.header.ResetBackButton();
		}

		// 吹き出しのサイズを変更するための関数
		private void BalloonSizeSet(int size){
			this.balloon_sprite_.height = size;
		}

		// 通常召喚リストで選んだ後、決定ボタンが押された時の開始処理 /
		public void NormalSummonStartButton(int flag){
			StartCoroutine(NormalSummonApiSet());
			manager_.summon_type_select.NormalSummonActive(false);
		}

		// 通常召喚を元のリストのところで待っているのを表示するボタン
		public void NormalSummonActive(bool in_active){
			manager_.summon_type_select.NormalSummonActive(in_active);
		}

		// 召喚開始  //

		// アルテミス召喚の開始
		private void ArtemisSummonStart() {
			StartCoroutine(ArtemisSummonApiSet());
		}

		// 通常召喚で行うAPIの設定(ここだけAPI再送は無し)
		private IEnumerator NormalSummonApiSet(){
			manager_.summon_arcana_data.ClearApiSummonData();

			// API通信終了まで待機させます。
			GameSystem.button_controller.NextLayer();
			yield return StartCoroutine(manager_.summon_arcana_data.SummonApi(
				this, Common.GameData.SummonType.Normal, 1, -1));
			GameSystem.button_controller.BackLayer();

			API.RareGachaData summon_data = manager_.summon_arcana_data.GetApiSummonData();
			// A -1 in either amethyst field marks a failed request. The coroutine then stops and
			// leaves the popup as it is.
			if(IsSuccess(
				summon_data.amethyst, summon_data.freeAmethyst
				) == false) {
				// 失敗なのでここで終わり
				yield break;
			}

			// 召喚成功
			GameSystem.user.item_data.summon_ticket--;

			// 受け取ったデータ等を渡して　演出を行う場所に行かせるスクリプト側にはリストの結果が入る
			manager_.summon_effect_view.SummonStart(summon_data, Common.GameData.SummonType.Normal);

			// スタートを押した時の処理
			manager_.summon_type_select.TypeSelectActive(false);
		}
		
		// レア召喚で行うAPIの設定
		private IEnumerator RareSummonApiSet(int num){
			manager_.summon_arcana_data.ClearApiSummonData();
			
			// API通信終了まで待機させます。
			GameSystem.button_controller.NextLayer();
			yield return StartCoroutine(manager_.summon_arcana_data.SummonApi(
				this, Common.GameData.SummonType.Accounting, num, gacha_list_data_.id));
			GameSystem.button_controller.BackLayer();
			
			API.RareGachaData summon_data = manager_.summon_arcana_data.GetApiSummonData();
			if(IsSuccess(
				summon_data.amethyst, summon_data.freeAmethyst
				) == false) {
				// 失敗なのでここで終わり
				yield break;
			}

			// 受け取ったデータ等を渡して　演出を行う場所に行かせるスクリプト側にはリストの結果が入る
			manager_.summon_effect_view.SummonStart(summon_data, Common.GameData.SummonType.Accounting);
		}
		
		// アルテミス召喚召喚で行うAPIの設定
		private IEnumerator ArtemisSummonApiSet() {
			Debug.Log("アルテミス召喚のAPI");
			manager_.summon_arcana_data.ClearApiSummonData();
			
			// API通信終了まで待機させます。
			GameSystem.button_controller.NextLayer();
			yield return StartCoroutine(manager_.summon_arcana_data.SummonApi(
				this, Common.GameData.SummonType.Artemis, 1, -1));
			GameSystem.button_controller.BackLayer();
			
			API.RareGachaData summon_data = manager_.summon_arcana_data.GetApiSummonData();

			// Artemis results signal failure through moonFragment == -1 rather than through the
			// amethyst fields.
			if(summon_data.moonFragment == -1) {
				// 失敗なのでここで終わり
				yield break;
			}
			
			// 受け取ったデータ等を渡して　演出を行う場所に行かせるスクリプト側にはリストの結果が入る
			manager_.summon_effect_view.SummonStart(summon_data, Common.GameData.SummonType.Artemis);
		}
		
		// 紫水晶が足りないときの最後のボタン
		private void AmethystBuyButton(int flag){
			GameSystem.header.AmethystBuyPopCall();
		}

        // 確率ボタンが押された時の処理
        private void ProbabilityButton(int flag)
        {
			// gacha_list_data_ is set only when a paid gacha was chosen, so rates cannot open
			// before that.
			if(this.gacha_list_data_ == null) {
				Debug.LogError("Not find data.");
				return;
			}

			SummonGachaRatePopup rate_popup = null;
			// The null comparison also catches a cached popup whose Unity object has been
			// destroyed, and rebuilds it.
			if(!this.gacha_rate_popup_dict_.ContainsKey(this.gacha_list_data_.id)
				|| this.gacha_rate_popup_dict_[this.gacha_list_data_.id] == null
				) {
				// ポップアップを生成
				if(this.gacha_rate_popup_prefab_ == null) {
					Debug.LogError("Not set prefab.");
					return;
				}
				// The popup is parented to this object's parent, so it stays visible when this
				// object is deactivated below.
				rate_popup = this.gacha_rate_popup_prefab_.CreatePopup(
					this.gacha_list_data_.id, this.gacha_rate_popup_prefab_, this.transform.parent);
				if(rate_popup == null) {
					Debug.LogError("Failed to create popup.");
					return;
				}
				this.gacha_rate_popup_dict_[this.gacha_list_data_.id] = rate_popup;
				this.gacha_rate_popup_dict_[this.gacha_list_data_.id].Initialize(
					this.gacha_list_data_, manager_.summon_list_view.GetBinderTexture());
			}

			// ポップアップを開く
			this.gameObject.SetActive(false);
			this.gacha_rate_popup_dict_[this.gacha_list_data_.id].Open(ProbabilityBackButton);
        }

        // 確率ボタン用の戻るボタン
        private void ProbabilityBackButton()
        {
            this.gameObject.SetActive(true);
            // Rebinds the header back button to NormalCloseButton for the paid choice that is
            // still open.
            CloseButtonActive(true);
        }
		#endregion // プライベートメソッド (処理順)

		#region プライベートメソッド - その他 //
		// 召喚結果を返したデータが正常に届いたのかどうかのチェック
		private bool IsSuccess(int in_amethyst, int in_free_amethyst) {
			// Either field set to -1 counts as failure. All other values, including 0, count as
			// success.
			if(in_amethyst == -1 || in_free_amethyst == -1) {
				return false;
			}

			return true;
		}
		#endregion // プライベートメソッド - その他 //

		#region その他

		/// <summary>
		/// Resets the header back button and clears every button delegate, so no press can call
		/// into this destroyed object. It then drops all references.
		/// </summary>
		private void OnDestroy() {
            // 何も押せないようにしておく
            GameSystem.header.ResetBackButton();
			
			this.normal_summon_ok_button_.DelegateClear();
			this.accounting_one_button_.DelegateClear();
			this.accounting_multi_button_.DelegateClear();
			this.amethyst_yes_button_.DelegateClear();
			this.amethyst_no_button_.DelegateClear();
            this.probability_button_.DelegateClear();
			this.normal_summon_ok_button_	= null;
			this.accounting_one_button_		= null;
			this.accounting_multi_button_	= null;
			this.amethyst_yes_button_		= null;
			this.amethyst_no_button_		= null;
			this.probability_button_		= null;
			this.chara_popup_label_			= null;
			this.balloon_sprite_			= null;
			this.normal_button_				= null;
			this.multi_number_				= null;
			this.non_amethyst_obj_			= null;
			this.multi_bonus_obj_			= null;
			this.one_amethyst_num_			= null;
			this.multi_amethyst_num_		= null;
			this.square_obj_				= null;
			this.multi_prompt_obj_			= null;
			this.android_back_key_			= null;
			this.manager_					= null;
		}

		#endregion
	}
}
