/*
 * Treats a row of DrumRollNum reels as the digits of one number, with index 0 as the least
 * significant digit. DrumNumSet spreads a number across the reels and GetDrumNum reads it back.
 * Awake wires each up and down arrow to ArrowButtonPush with a signed, one-based column flag.
 * InitializeScrollView re-enables each column's centering whenever its scroll view stops moving.
 */
using UnityEngine;
using CRI;

namespace Academy.UI {
public class DrumRoll : MonoBehaviour {
	[SerializeField]
	private DrumRollNum[] drum_roll_num_;
	[SerializeField]
	private ButtonTemplate[] up_button_;
	[SerializeField]
	private ButtonTemplate[] down_button_;

	public void InitializeScrollView(System.Collections.Generic.List<UIPanel> panel_list) {
		// Each check returns at the first mismatch, so a missing component on column n leaves
		// columns before n already subscribed and the rest unwired.
		if(panel_list == null) {
			Debug.LogWarning("Data is null.");
			return;
		}

		//ドラムロールの列数とパネルの数同じかどうか
		if(drum_roll_num_ == null || drum_roll_num_.Length != panel_list.Count) {
			Debug.LogWarning("Invalid object.");
			return;
		}

		//列数分チェックをかける
		UIScrollView check_scroll;
		for(int i = 0; i < panel_list.Count ;i++) {
			//スクロールビューがついているか不安なのでチェック
			check_scroll = panel_list[i].GetComponent<UIScrollView>();
			if(check_scroll == null) {
				Debug.LogWarning("Not set component.");
				return;
			}

			UICenterOnChild center_on_child = drum_roll_num_[i].GetComponent<UICenterOnChild>();
			if(center_on_child == null) {
				Debug.LogWarning("Not set component.");
				return;
			}
			// The lambda captures this column's center_on_child. Calling this method again adds a
			// second handler to each scroll view.
			check_scroll.onStoppedMoving += () => {
				if(center_on_child.enabled == false) {
					center_on_child.enabled = true;
				}
			};
		}
	}

	/// <summary>
	/// Reads from the last reel down to reel 0, so the string is most significant digit first. With
	/// three reels showing 0, 4, 2 (from index 2 down to 0), "042" parses to 42.
	/// </summary>
	public int GetDrumNum() {
		string set_num = string.Empty;
		for(int i = (drum_roll_num_.Length - 1) ;i >= 0; i--) {
			set_num += drum_roll_num_[i].GetCenterNum();
		}
		return int.Parse(set_num);
	}

	public void DrumNumSet(int num, bool is_fast = false) {
		// Left-pads with zeros to one character per reel. For 42 on three reels this gives "042":
		// character 0 goes to reel 2, '4' to reel 1, and '2' to reel 0.
		string set_num = num.ToString().PadLeft(drum_roll_num_.Length, '0');
		int array_count = drum_roll_num_.Length - 1;
		for(int i = 0; i < drum_roll_num_.Length; i++) {
			drum_roll_num_[array_count].NumSet(int.Parse(set_num.Substring(i, 1)), is_fast);
			array_count--;
		}
	}



	private void ArrowButtonPush(int num) {
		AtomAudioPlayer.Play("PROPHECY_DRUMROLL", false, false);

		// A negative flag -n means "down" on column n-1 and a positive n means "up" on column n-1,
		// matching the return_flag values that Awake sets.
		if(num < 0) {
			num *= -1;
			drum_roll_num_[num - 1].ReelNumMove(false);
		}
		else {
			drum_roll_num_[num - 1].ReelNumMove(true);
		}
	}

	private void Awake() {
		// The loop is bounded by up_button_, so down_button_ must have at least as many entries.
		// Button i is tied to reel i, which is why the flag is i + 1 rather than i.
		for(int i = 0; i < up_button_.Length ;i++) {
			up_button_[i].SetDelegate(ArrowButtonPush);
			up_button_[i].return_flag = i + 1;
			down_button_[i].SetDelegate(ArrowButtonPush);
			down_button_[i].return_flag = -(i + 1);
		}
	}
}
}
