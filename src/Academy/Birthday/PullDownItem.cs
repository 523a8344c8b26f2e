/*
 * Provides the item shown in each wheel slot and a button subclass whose collider is turned off
 * whenever it is enabled. The item stores its value only as two-digit label text and reads it back
 * by parsing that label.
 */
using Academy.UI;
using UnityEngine;

namespace Academy.Birthday {
	public class PullDownItem : BasePullDownItem<int> {
		[SerializeField]
		UILabel number_label_;	// 数字表示用ラベル

		[SerializeField]
		BoxCollider box_collider_;

		[SerializeField]
		PullDownItemButton button_;

		float angle_;			// ドラム的にくるくるする角度


		public float angle {
			set {
				angle_ = value;
			}
			get {
				return angle_;
			}
		}


		public BoxCollider box_collider {
			get {
				return box_collider_;
			}
		}


		/// <summary>
		/// Parses the label text, so "04" written by SetPullDownItemData reads back as 4.
		/// </summary>
		public int number {
			get {
				return int.Parse( number_label_.text );
			}
		}


		public DecisionButton button {
			get {
				return button_;
			}
		}


		/// <summary>
		/// PullDownItemのデータをセットする
		/// </summary>
		/// <param name="in_data">表示する数字</param>
		public override void SetPullDownItemData( int in_data ) {
			base.SetPullDownItemData(in_data);
			// D2 pads to at least two digits, so 4 becomes "04" and 1985 stays "1985".
			number_label_.text = in_data.ToString("D2");
			enabled = true;
		}


		void Awake() {
			enabled = false;
		}
	}


	public class PullDownItemButton : DecisionButton {
		/// <summary>
		/// Does not call the base OnEnable; it only disables the collider each time the component
		/// is enabled.
		/// </summary>
		public override void OnEnable() {
			collider.enabled = false;
		}
	}
}
