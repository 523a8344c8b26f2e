/*
 * Runs the first-time sex selection and birthday entry page and collects the choices in a
 * SexAndBirthdayData object. Preparation wires both sex buttons to PushSexButton, initializes the
 * birthday input, creates the data with sex preset to 2 and the date fields at -1, fills three
 * labels with localized text, and routes the Android back key to the cancel button. Nothing in
 * this class sets year, month or day; CheckBirthday only reports whether all three have left -1.
 * The caller attaches handlers to the OK and back buttons through SetActiveOkButton and
 * SetActiveCancelButton, and Close detaches the sex delegates and the back key target.
 */
using UnityEngine;
using Academy.Common;
using Academy.UI;
using Academy.Birthday;
using System.Collections.Generic;

namespace Academy.CharacterMakeing
{
	///初回性別選択＆誕生日入力ページ
	public class UserSexAndBirthday : CharacterMakeingObjectBase {
		///男ボタン
		[SerializeField]
		private SelectSexButton man_button_				= null;
		///女ボタン
		[SerializeField]
		private SelectSexButton woman_button_			= null;
		///男チェック画像
		[SerializeField]
		private GameObject man_check_					= null;
		///女チェック画像
		[SerializeField]
		private GameObject woman_check_					= null;
		///OKボタン
		[SerializeField]
		private DecisionButton ok_button_				= null;
		///戻るボタン
		[SerializeField]
		private DecisionButton cancel_button_			= null;
		///ウィンドウ移動アニメーション
		[SerializeField]
		private MoveCurveAnimation move_animation_		= null;
		///OKボタン画像
		[SerializeField]
		private UISprite ok_button_sprite_				= null;
		///誕生日テキストリスト
		[SerializeField]
		private List<UILabel> birthday_text_list_		= new List<UILabel>();
		///誕生日入力ウィンドウのスクリプト
		[SerializeField]
		private BirthdayInput birthday_input_			= null;
		///誕生日入力アラートメッセージ
		[SerializeField][Multiline]
		private string birthday_input_warning_text_		= string.Empty;
		///AndroidのBackKeyデリゲート呼び出し用スクリプト
		[SerializeField]
		private AndroidBackKey android_back_key_ = null;
		/// 誕生日と性別のサーバー送信用データ変数
		private SexAndBirthdayData sex_and_birthday_data_	= null;

		///サーバー送信用データアクセサ
		public SexAndBirthdayData sex_and_birthday_data { get { return sex_and_birthday_data_; } }
		///OKボタンアクセサ
		public DecisionButton ok_button		{ get { return ok_button_; } }
		///戻るボタンアクセサ
		public DecisionButton cancel_button	{ get { return cancel_button_; } }
		///ウィンドウの移動アニメーション変数
		public MoveCurveAnimation move_animation { get { return move_animation_; } }
		///誕生日入力ウィンドウのスクリプトアクセサ
		public BirthdayInput birthday_input 	{ get { return birthday_input_; } }
		///誕生日入力アラートメッセージアクセサ
		public string birthday_input_warning_text { get{ return birthday_input_warning_text_; } }

		/////////////////////////////////////////////////
		//初期化処理
		/////////////////////////////////////////////////
		public override void Preparation(CharacterMakeingController in_controller)
		{
			base.Preparation (in_controller);
			//ボタンに命令の割り当て 
			man_button_.SetSexDelegate(PushSexButton);
			woman_button_.SetSexDelegate(PushSexButton);

			//誕生日入力初期化
			birthday_input_.Init();

			// A new data object is made on every Preparation, so any earlier choice is discarded;
			// sex 2 matches the woman branch of PushSexButton, but the checkmarks are only updated
			// once ResetSexButton or a button press runs.
			sex_and_birthday_data_		= new SexAndBirthdayData();
			//女
			sex_and_birthday_data_.sex	= 2;
			for(int i=0; i<3; i++) {
				// For i = 0, 1, 2 the keys end in _02, _03 and _04, so birthday_text_list_ must
				// hold at least three labels.
				birthday_text_list_[i].text = GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_0" + (i+2).ToString()).text;
			}

			// Sends OnClick to the cancel button, so the Android back key acts like pressing back
			// on this page.
			android_back_key_.SetSendMessageObject(
				cancel_button_.gameObject, "OnClick");
		}
		///ウィンドウを表示・非表示
		public override void Hide(HideStates hide_status)
		{
			base.Hide (hide_status);

			switch(hide_status) {
				case HideStates.Hide:
					// Both branches put the window back at x = -650; Display then resets the sex
					// button layers and rebinds the back key before activating the object.
					this.transform.localPosition = new Vector3(-650, 0, 0);
					gameObject.SetActive(false);
					break;
				case HideStates.Display:
					man_button_.ResetLayer();
					woman_button_.ResetLayer();

					this.transform.localPosition = new Vector3(-650, 0, 0);
					// Rebound on every Display because Close points the back key at null.
					android_back_key_.SetSendMessageObject(
						cancel_button_.gameObject, "OnClick");
					gameObject.SetActive(true);
					break;
			}
		}
		/// クローズ
		public override void Close ()
		{
			// Only the back key target is restored later, by Display; the sex delegates come back
			// only through Preparation.
			man_button_.SetSexDelegate(null);
			woman_button_.SetSexDelegate(null);
			android_back_key_.SetSendMessageObject(
				null, "OnClick");
		}

		/////////////////////////////////////////////////
		//
		//セットやゲットやアクセサ
		//
		/////////////////////////////////////////////////
		///誕生日の入力チェック
		public bool CheckBirthday() {
			// -1 marks an unset field: year 2000, month 4 and day -1 gives false. Only presence is
			// checked, not whether the date exists.
			if(sex_and_birthday_data_.year  != -1 &&
			   sex_and_birthday_data_.month != -1 &&
			   sex_and_birthday_data_.day   != -1) {
				return true;
			}
			return false;
		}
		///性別選択ボタンのリセット
		public void ResetSexButton() {
			// Reuses the woman branch, giving sex 2 with only the woman checkmark shown.
			PushSexButton(CharacterMakeingController.SexType.kWoman);
		}
		///OKボタンをアクティブ状態に変更
		public void SetActiveOkButton(bool in_active, DecisionButton.DelegateFlag in_method = null, bool in_gray = false) {
			// Any open birthday picker is closed first; in_gray true shows the grey sprite and
			// disables the collider so the button cannot be clicked, and false restores both.
			ok_button_.SetDelegate(in_method);
			birthday_input_.AllBirthdayClose();
			if(in_gray == true) {
				ok_button_sprite_.spriteName = "button_ketteiGray";
				if(ok_button_.collider != null) {
					ok_button_.collider.enabled = false;
				}
			} else {
				ok_button_sprite_.spriteName = "button_kettei";
				if(ok_button_.collider != null) {
					ok_button_.collider.enabled = true;
				}
			}
		}
		///戻るボタンをアクティブ状態に変更 
		public void SetActiveCancelButton(DecisionButton.DelegateFlag in_method = null) {
			// Unlike the OK button, the cancel button is always made active here.
			cancel_button_.SetDelegate(in_method);
			birthday_input_.AllBirthdayClose();
			cancel_button_.gameObject.SetActive(true);
		}
		/////////////////////////////////////////////////
		//
		//プッシュボタン
		//
		/////////////////////////////////////////////////
		///なんのボタンが押されたか
		private void PushSexButton(CharacterMakeingController.SexType in_type) {
			// Every sex press closes the birthday pickers first; man stores 1 and woman 2, and any
			// other SexType value leaves the data and checkmarks unchanged.
			birthday_input_.AllBirthdayClose();
			switch(in_type) {
				case CharacterMakeingController.SexType.kMan:
					sex_and_birthday_data_.sex = 1;
					man_check_.SetActive(true);
					woman_check_.SetActive(false);
				break;
				case CharacterMakeingController.SexType.kWoman:
					sex_and_birthday_data_.sex = 2;
					man_check_.SetActive(false);
					woman_check_.SetActive(true);
					break;
			}
		}
		/// 破棄
		void OnDestroy()
		{
			// Clears the delegates of all four buttons and drops the references.
			if(this.ok_button_ != null)
			{
				this.ok_button_.DelegateClear();
				this.ok_button_ = null;
			}
			if(this.cancel_button_ != null)
			{
				this.cancel_button_.DelegateClear();
				this.cancel_button_ = null;
			}
			if(this.man_button_ != null)
			{
				this.man_button_.SetSexDelegate(null);
				this.man_button_.DelegateClear();
				this.man_button_ = null;
			}
			if(this.woman_button_ != null)
			{
				this.woman_button_.SetSexDelegate(null);
				this.woman_button_.DelegateClear();
				this.woman_button_ = null;
			}

		}

		/////////////////////////////////////////////////
		//
		//データクラス
		//
		/////////////////////////////////////////////////
		public class SexAndBirthdayData {
			///性別
			public int sex	 = -1;
			///生誕年
			public int year  = -1;
			///生誕月
			public int month = -1;
			///生誕日
			public int day	 = -1;
		}
	}
}
