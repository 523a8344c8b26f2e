/*
 * Shows a multi-digit number on a row of digit drums, with drum 0 holding the ones digit. Up and
 * down arrow presses play a sound and are then passed to arrow_push as signed codes.
 */
using System;
using UnityEngine;
using Academy.UI;
using Academy.Prophecy;

namespace Academy.Commen {
	public class CountUpDrumRoll : MonoBehaviour {
		[SerializeField]
		AnswerDrumRollNum[] drum_roll_num_;		// 今押した番号

		[SerializeField]
		ButtonTemplate[] up_button_;			// 上のボタン

		[SerializeField]
		ButtonTemplate[] down_button_;			// 下のボタン

		public Action<int> arrow_push;			// 矢印を押した時の処理


		/// <summary>
		/// 中央の数字を取得
		/// </summary>
		/// <returns>中央の数字</returns>
		public int GetDrumNum() {
			string num = string.Empty;

			// Reading from the highest index down puts the most significant digit first, so drums
			// 0..2 showing 5, 2, 1 give "125".
			for( int i = drum_roll_num_.Length - 1; i >= 0; i-- ) {
				num += drum_roll_num_[i].GetCenterNum().ToString();
			}

			return int.Parse( num );
		}


		/// <summary>
		/// Drumに数字をセットする
		/// </summary>
		/// <param name="num">数字</param>
		public void DrumNumSet( int num ) {
			// Padding gives one character per drum, so 7 on three drums becomes "007" and its
			// first character goes to the highest drum. A longer number is not cut, and only its
			// leading digits are read.
			string num_string = num.ToString().PadLeft( drum_roll_num_.Length, '0' );
			int digit_num = drum_roll_num_.Length - 1;

			for( int i = 0; i < drum_roll_num_.Length; i++ ) {
				drum_roll_num_[digit_num].NumSet( int.Parse( num_string.Substring( i, 1 ) ) );
				digit_num--;
			}
		}


		/// <summary>
		/// 矢印の上ボタンを押したら
		/// </summary>
		/// <param name="num">数値</param>
		void ArrowButtonPush( int num ) {
			CRI.AtomAudioPlayer.Play( "PROPHECY_DRUMROLL", false, false );
			if( arrow_push != null ) {
				arrow_push.Invoke( num );
			}
		}


		// Use this for initialization
		void Awake() {
			for( int i = 0; i < up_button_.Length; i++ ) {
				up_button_[i].SetDelegate( ArrowButtonPush );
				// Up button i reports i + 1 and down button i reports -(i + 1), for example 2 and
				// -2 at index 1. down_button_ must be at least as long as up_button_.
				up_button_[i].return_flag = i + 1;

				down_button_[i].SetDelegate( ArrowButtonPush );
				down_button_[i].return_flag = ( i + 1 ) * -1;
			}
		}
	}
}
