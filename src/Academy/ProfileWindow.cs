/*
 * Shows a character's self-introduction as up to three rows of 7 characters and lets the player
 * edit it with an on-screen keyboard, then saves it to the server. StartEditProfile dims the
 * screen, pushes a button layer, stores the finish callback and opens the keyboard. KeyBoardResult
 * strips newlines, cuts input over 21 characters after a notice popup, and starts UserUpdate.
 * UserUpdate posts the text; on success it reformats the label and calls the stored callback,
 * otherwise it shows an error popup whose retry flag resends the same text.
 */
using API;
using System;
using System.Collections;
using System.Collections.Generic;
using Academy.Common;
using UnityEngine;

namespace Academy {
	public class ProfileWindow : CharacterDetail.CharacterDetailBase {
		[SerializeField] private UI.DecisionButton edit_button_ = null;
		[SerializeField] private UILabel profile_label_ = null;
		[SerializeField] private Common.InputKeyBoard input_ = null;

		/// <summary>
		/// Finish callback stored by StartEditProfile; UserUpdate invokes it only after a
		/// successful save, passing the formatted label text.
		/// </summary>
		private System.Action<string> end_ = null;

		//==============================================
		// プロパティ
		//==============================================

		// 編集ボタン
		public UI.DecisionButton edit_button { get { return edit_button_; } }

		// 自己紹介
		public string profile_label
		{
			get { return profile_label_.text; }
			// Newlines are removed before reformatting, so text that was already wrapped is not
			// wrapped twice.
			set { profile_label_.text = Profile(value.Replace("\n", string.Empty)); }
		}

		//==============================================
		// メソッド
		//==============================================

		//------------------------------
		// 初期化
		//------------------------------
		public override void Initialize()
		{
			// Fixed placement and unit scale for this detail panel.
			transform.localPosition = new Vector3(80, 200, 0);
			transform.localScale = Vector3.one;
		}

		//------------------------------
		// 解放処理
		//------------------------------
		public override void Release()
		{
		}

		//------------------------------
		// 自己紹介をかたどる処理
		//------------------------------
		public string Profile(string in_message)
		{
			var l_profile = string.Empty;
			in_message = in_message.Replace("\n", string.Empty);
			// Example: a 17-character text becomes the first 7 characters plus a newline, then the
			// next 7 plus a newline, then the last 3; an empty text returns an empty string.
			if(in_message.Length > 0) l_profile += in_message.Substring(0, (in_message.Length < 7) ? in_message.Length : 7) + "\n";
			if(in_message.Length > 7) l_profile += in_message.Substring(7, (in_message.Length < 14) ? in_message.Length - 7 : 7) + "\n";
			// The third row holds at most 7 characters, so anything past character 21 is dropped.
			if(in_message.Length > 14) l_profile += in_message.Substring(14, (in_message.Length < 21) ? in_message.Length - 14 : 7);
			return l_profile;
		}

		//------------------------------
		// プロフィール編集開始
		//------------------------------
		public void StartEditProfile(string in_troduction, Action<string> in_end)
		{
			GameSystem.fade_controller.FadeOn(0, 0.5f);
			GameSystem.button_controller.NextLayer();
			end_ = in_end;
			InputKeyBoard.InputKeyBoardData l_data = new InputKeyBoard.InputKeyBoardData();
			l_data.messge_text_ = in_troduction.Replace("\n", string.Empty);
			input_.InputStart(l_data, KeyBoardResult);
		}

		//------------------------------
		// キーボード結果
		//------------------------------
		private void KeyBoardResult(string in_message)
		{
			in_message = in_message.Replace("\n", string.Empty);

			// 21 is the full capacity of the three 7-character rows built by Profile.
			if(in_message.Length > 21) {
				GameSystem.fade_controller.FadeOn(0, 0.5f);
				GameSystem.popup_manager.SetPopup(0, new Vector2(600, 400), true, false, GameTextBank.GameTextList.GetTable("Profile", "PROFILE_TEXT_01").text, null, null, null, true, 100, (int in_flag) => {
					GameSystem.button_controller.BackLayer();
					GameSystem.fade_controller.FadeOff();
					// The popup result flag is ignored; only the first 21 characters are saved.
					StartCoroutine(UserUpdate(in_message.Substring(0, 21)));
				});
			}
			else {
				GameSystem.fade_controller.FadeOff();
				GameSystem.button_controller.BackLayer();
				StartCoroutine(UserUpdate(in_message));
			}
		}

		//------------------------------
		// ユーザー情報更新
		//------------------------------
		private IEnumerator UserUpdate(string in_message)
		{
			GameSystem.button_controller.NextLayer();
			GameSystem.scene_manager.ActiveLoadingIcon(true);

			UserUpdateAPI l_api = new UserUpdateAPI(this);
			var l_message = in_message.Replace("\n", string.Empty);
			l_api.UpdateIntroduction(l_message);
			// Waits for the post to finish before reading the response data.
			yield return StartCoroutine(l_api.RequestToPost());

			GameSystem.scene_manager.ActiveLoadingIcon(false);
			// Code 0 means success; a missing response counts as failure.
			if(l_api.data != null && l_api.data.code == 0) {
				profile_label_.text = Profile(l_message);
				GameSystem.button_controller.BackLayer();
				if(end_ != null) end_(profile_label_.text);
			}
			else {
				string l_error_message = null;
				// Only a missing response or code 10002 gets the profile text as the popup
				// message; other codes pass null.
				if(l_api.data == null || l_api.data.code == 10002) l_error_message = GameTextBank.GameTextList.GetTable("Profile", "PROFILE_TEXT_01").text;
				GameSystem.button_controller.BackLayer();
				GameSystem.fade_controller.FadeOn(0, 0.5f);
				GameSystem.button_controller.NextLayer();
				// -1 is passed as the code when no response data came back.
				ErrorCodeList.ErrorCodePopup(((l_api.data == null) ? -1 : l_api.data.code), 100, null, (int in_flag) => {
					switch(in_flag) {
					case -1:
						// Retries with the same text. The new UserUpdate pushes its own button
						// layer before the BackLayer below pops the popup's layer.
						StartCoroutine(UserUpdate(in_message));
						break;
					}
					GameSystem.fade_controller.FadeOff();
					GameSystem.button_controller.BackLayer();
				}, 50, l_error_message);
			}
		}

		//------------------------------
		// ライフサイクル - 破棄
		//------------------------------
		private void OnDestroy()
		{
			if(edit_button_ != null) {
				edit_button_.DelegateClear();
				edit_button_ = null;
			}
			if(edit_button_ != null) {
				edit_button_.DelegateClear();
				edit_button_ = null;
			}
			edit_button_ = null;
			profile_label_ = null;
		}
	}
}
