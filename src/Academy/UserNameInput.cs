/*
 * Name-entry step. Preparation places the step at a fixed local position and fills the warning
 * label from the text table. StartUserNameInput opens the on-screen keyboard with the caller's
 * result and pictogram callbacks, and SetUserNameText writes the chosen name to the label that
 * input_name reads back. Its Hide override turns the whole GameObject, its panels and its buttons
 * on or off, without the base class's 10-unit move.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.Common;
using GameTextBank;

namespace Academy {
	namespace CharacterMakeing {

		//---------------------------------------
		//! @brief ユーザー名入力クラス
		//---------------------------------------
		public class UserNameInput : CharacterMakeingObjectBase {
			[SerializeField] private InputKeyBoard keyboard_ = null;			// 文字入力
			[SerializeField] private UILabel user_name_label_ = null;			// ユーザー名表示ラベル
			[SerializeField] private Academy.UI.DecisionButton name_input_area_button_ = null;	// ボタンの位置
			[SerializeField] private BoxCollider input_area_collider_ = null;			// ボタンの位置
			/// <summary>
			/// Default names for each sex, exposed through properties; this class does not read
			/// them.
			/// </summary>
			[SerializeField] private List<string> default_man_user_name_list_ =new List<string>();		// 男の初期名リスト
			[SerializeField] private List<string> default_woman_user_name_list_ =new List<string>();	// 女の初期名リスト
			[SerializeField] private MoveCurveAnimation move_animation_ = null;	// 文字場所の移動
			public MoveCurveAnimation move_animation { get { return move_animation_; } }

			public UnityEngine.BoxCollider input_area_collider { get { return input_area_collider_; } }

			[SerializeField] private MoveCurveAnimation warning_popup_animarion_ = null;	// 警告ポップアップアニメーション
			[SerializeField] private UILabel warning_text_label_ = null;	// 警告テキスト
			public MoveCurveAnimation warning_popup_animarion { get { return warning_popup_animarion_; } }

			//! @brief 入力箇所ボタン
			public Academy.UI.DecisionButton name_input_area_button { get { return name_input_area_button_; } }

			//! @brief デフォルトのユーザー名リスト取得
			public List<string> default_man_user_name_list { get { return default_man_user_name_list_; } }
			public List<string> default_woman_user_name_list { get { return default_woman_user_name_list_; } }

			//! @brief ユーザーの名を返す
			public string input_name { get { return user_name_label_.text; } }

			//! @brief 各要素の準備
			public override void Preparation(CharacterMakeingController in_controller) {
				base.Preparation(in_controller);
				// Fixed local position (-20, 380, 0), set each time the step is prepared.
				transform.localPosition = new Vector3(-20.0f, 380.0f, 0.0f);

				// The warning text comes from the CharacterMake table entry
				// CHARACTER_MAKE_TEXT_07.
				warning_text_label_.text = GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_07").text;
			}

			//! @brief 虫食い状態にする
			public override void Hide(HideStates hide_status) {
				// 現状より前に出る时
				switch (hide_status) {
				// Only Display and Hide are handled; MoveDisplay and MoveHide do nothing, and
				// hide_status_ is never updated here, unlike the base version.
				case HideStates.Display:
					gameObject.SetActive(true);
					if (ui_panels_ != null) {
						for (int i = 0; i < ui_panels_.Length; ++i) {
							ui_panels_[i].enabled = true;
						}
					}
					if (buttons_ != null) {
						for (int i = 0; i < buttons_.Length; ++i) {
							buttons_[i].ResetLayer();
						}
					}
					break;

				case HideStates.Hide:
					// Hide deactivates the GameObject as well as disabling panels and moving
					// buttons out of their layer.
					gameObject.SetActive(false);
					if (ui_panels_ != null) {
						for (int i = 0; i < ui_panels_.Length; ++i) {
							ui_panels_[i].enabled = false;
						}
					}
					if (buttons_ != null) {
						for (int i = 0; i < buttons_.Length; ++i) {
							buttons_[i].OutLayer();
						}
					}
					break;
				}
			}

			//! @brief 入力開始
			public void StartUserNameInput(
				string in_message,
				InputKeyBoard.DelegateResult in_result_method,
				InputKeyBoard.DelegateResult in_pictogram
			) {
				Debug.Log("***** UserNameInput::StartUserNameInput  *****");

				// Single-line input on the default keyboard type with autocorrection; in_message
				// becomes the keyboard's message text.
				InputKeyBoard.InputKeyBoardData in_key_board_data = new InputKeyBoard.InputKeyBoardData();
				in_key_board_data.messge_text_ = in_message;
				in_key_board_data.keyboard_type_ = TouchScreenKeyboardType.Default;
				in_key_board_data.autocorrection_ = true;
				in_key_board_data.multiline_ = false;

				// Both callbacks are passed through unchanged; the label is not updated here, so
				// callers set it with SetUserNameText.
				keyboard_.InputStart(in_key_board_data, in_result_method, in_pictogram);
			}

			//! @breif ラベルに文字を設定する
			public void SetUserNameText(string in_user_name) {
				user_name_label_.text = in_user_name;
			}

			//! @brief 破棄される時
			void OnDestroy() {
				// The keyboard reference is dropped and the input button's delegates are cleared
				// so nothing calls back into a destroyed step.
				keyboard_ = null;

				if (name_input_area_button_ != null) {
					name_input_area_button_.DelegateClear();
					name_input_area_button_ = null;
				}
			}
		}
	}
}
