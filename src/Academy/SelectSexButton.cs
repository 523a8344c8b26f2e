/*
 * Sex button that, when clicked, passes its inspector-set sex to the callback given to
 * SetSexDelegate.
 */
using UnityEngine;

namespace Academy {
	namespace CharacterMakeing {
		//! @brief 性別選択ボタン
		public class SelectSexButton : Academy.UI.DecisionButton {
			public delegate void PushSexTypeButton(CharacterMakeingController.SexType in_sex_type);
			private PushSexTypeButton push_sex_type_button_;

			/// <summary>
			/// Defaults to kMan; set per button in the inspector.
			/// </summary>
			[SerializeField] private CharacterMakeingController.SexType select_sex_type_ = CharacterMakeingController.SexType.kMan;

			public override void Click() {
				// Calls the delegate from SetSexDelegate, so it must be set before the first
				// click.
				push_sex_type_button_(select_sex_type_);
			}

			//! @brief 性別選択のデリゲート設定
			public void SetSexDelegate(PushSexTypeButton in_delegate) {
				push_sex_type_button_ = in_delegate;
			}

			public override void OnDestroy() {
				base.OnDestroy();

				push_sex_type_button_ = null;
			}
		}
	}
}
