/*
 * Sex-selection step: Preparation sets the user's sex parameter to woman and shows the woman check
 * mark, and ChangeSexTypeCheckMark later swaps the marks for the chosen sex. Its Hide override is
 * empty, so the controller's show and hide calls leave this step's panels, buttons and position
 * unchanged.
 */
using System.Collections;
using UnityEngine;
using Academy.Common;

namespace Academy {
	namespace CharacterMakeing {
		//----------------------------------
		//! @brief 性別選択クラス
		//----------------------------------
		public class SelectSex : CharacterMakeingObjectBase {
			/// <summary>
			/// ChangeSexTypeCheckMark does not use kOther; it takes the controller's two-value
			/// SexType instead.
			/// </summary>
			public enum SexType : int {
				kMan = 1,
				kWoman = 2,
				kOther = 3
			}

			[SerializeField] private SelectSexButton select_man_button_ = null;	// 男ボタン
			[SerializeField] private SelectSexButton select_woman_button_ = null;	// 女ボタン
			[SerializeField] private GameObject man_check_object_ = null;	// 男の時に付けるマーク
			[SerializeField] private GameObject woman_check_object_ = null;	// 女の時に付けるマーク
			[SerializeField] private MoveCurveAnimation move_curve_animation_ = null;	// 性別選択の移動

			public SelectSexButton select_man_button { get { return select_man_button_; } set { select_man_button_ = value;} }
			public SelectSexButton select_woman_button { get { return select_woman_button_; } set { select_woman_button_ = value;} }
			public MoveCurveAnimation move_curve_animation { get { return move_curve_animation_; } }
			public IEnumerator enumerator { get; set; }

			//! @brief 性別選択チェックマーク変更
			public void ChangeSexTypeCheckMark(CharacterMakeingController.SexType in_sex_type) {
				// Any value other than kMan or kWoman leaves both marks unchanged.
				switch (in_sex_type) {
				case CharacterMakeingController.SexType.kMan:
					man_check_object_.SetActive(true);
					woman_check_object_.SetActive(false);
					break;

				case CharacterMakeingController.SexType.kWoman:
					man_check_object_.SetActive(false);
					woman_check_object_.SetActive(true);
					break;
				}
			}

			//! @brief 各要素の準備
			public override void Preparation(CharacterMakeingController in_controller) {
				base.Preparation(in_controller);

				// Stored as the integer 2, so woman is selected until something changes it.
				GameSystem.user.parameter.sex = (int)CharacterMakeingController.SexType.kWoman;
				ChangeSexTypeCheckMark(CharacterMakeingController.SexType.kWoman);
			}

			//! @brief 虫食い状態にする
			public override void Hide(HideStates hide_status) {

			}

			//! @brief OnDestroy
			public void OnDestroy() {
				// Button delegates are cleared on destroy so the buttons stop calling back here.
				if (select_man_button_ != null) {
					select_man_button_.DelegateClear();
					select_man_button_ = null;
				}
				if (select_woman_button_ != null) {
					select_woman_button_.DelegateClear();
					select_woman_button_ = null;
				}
			}
		}
	}
}
