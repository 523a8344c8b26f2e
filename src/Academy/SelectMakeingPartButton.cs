/*
 * Button that passes its inspector-set part type to a stored callback when clicked.
 */
using UnityEngine;

namespace Academy {
	namespace CharacterMakeing {
		//! @brief 使用する画像を選択するボタン
		public class SelectMakeingPartButton : Academy.UI.DecisionButton {
			public delegate void PushSelectMakingPartButton(int in_party_type);
			private PushSelectMakingPartButton push_select_makeing_part_button_;

			/// <summary>
			/// Part type handed to the callback; set per button in the inspector.
			/// </summary>
			[SerializeField] private int select_makeing_part_type_ = 0;

			public override void Click() {
				push_select_makeing_part_button_(select_makeing_part_type_);
			}

			public override void OnDestroy() {
				base.OnDestroy();

				push_select_makeing_part_button_ = null;
			}
		}
	}
}
