/*
 * Drives a three-wheel birthday picker built from year, month and day PullDownController
 * instances. Init fills each wheel with its range and places 1985-04-01 in the centre slot. It
 * also wires each wheel's button so that opening one closes the other two, and can assign panel
 * sorting orders. The selected date is read from item slot 5 of each wheel, which is the slot the
 * controllers centre on. Between Init and End the component is enabled, and Update checks every
 * frame that the day wheel fits the chosen month, rebuilding it when it does not.
 */
using Academy.Prophecy;
using Academy.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Academy.Birthday {
	public class BirthdayInput : MonoBehaviour {
		/// <summary>
		/// Lowest year offered; the year wheel runs from here up to the current year.
		/// </summary>
		const int min_year_ = 1900;	// 最低年

		[SerializeField]
		PullDownController year_pull_down_;		// 年pulldowncontroler

		[SerializeField]
		PullDownController month_pull_down_;	// 月pulldowncontroler

		[SerializeField]
		PullDownController day_pull_down_;		// 日pulldowncontroler

		[SerializeField]
		UIPanel ui_panel_;							// UIPanel

		[SerializeField]
		bool is_sort_order_scene_;				// ソート順番をシーン用割り当て

		[SerializeField]
		List<UIPanelList> ui_panel_list_ = new List<UIPanelList>();	// uiPanelの一列ごとのリスト


		/// <summary>
		/// 誕生日入力の年を取得
		/// </summary>
		public int year {
			get {
				// Slot 5 is the item the controller centres on, so its number is the visible
				// selection.
				return year_pull_down_.GetPullDownItemData( 5 ).number;
			}
		}


		/// <summary>
		/// 誕生日入力の月を取得
		/// </summary>
		public int month {
			get {
				return month_pull_down_.GetPullDownItemData( 5 ).number;
			}
		}


		/// <summary>
		/// 誕生日入力の日を取得
		/// </summary>
		public int day {
			get {
				return day_pull_down_.GetPullDownItemData( 5 ).number;
			}
		}


		/// <summary>
		/// 初期化、誕生日入力の初期状態に戻す
		/// </summary>
		public void Init() {
			// Enabling starts the per-frame day check in Update, which Awake keeps off until this
			// point.
			enabled = true;

			// PullDownのリストを作成
			year_pull_down_.Init( DateTime.Now.Year, min_year_, 0 );
			month_pull_down_.Init( 12, 1, 0 );
			day_pull_down_.Init( DateTime.DaysInMonth( 1985, 4 ), 1, 0 );


			// Init only builds ranges and items without writing values; Reset then fills the slots
			// so slot 5 shows 1985, 4 and 1. The day range comes from April 1985, so it holds 30
			// days until CheckDaysInMonth adjusts it.
			year_pull_down_.Reset( DateTime.Now.Year, min_year_, 1985 );
			month_pull_down_.Reset( 12, 1, 4 );
			day_pull_down_.Reset( DateTime.DaysInMonth( 1985, 4 ), 1, 1 );

			// ボタンのデリゲート登録
			year_pull_down_.button.SetDelegate( PushYearRoll );
			// Each wheel's button opens that wheel and closes whichever of the other two is still
			// open.
			month_pull_down_.button.SetDelegate( PushMonthRoll );
			day_pull_down_.button.SetDelegate( PushDayRoll );

			// Sceneに割り振られた順番をセットする
			if( is_sort_order_scene_ ) {
				ui_panel_.sortingOrder = 1;

				// The outer panel takes order 1, and each inner list numbers its panels 2, 3 and
				// so on in list order. Numbering restarts at 2 for every list, so panels at the
				// same position in different lists share an order.
				foreach( UIPanelList ui_panel_list in ui_panel_list_ ) {
					int sort_order = 2;
					foreach( UIPanel ui_panel in ui_panel_list.ui_panel_list_ ) {
						ui_panel.sortingOrder = sort_order;
						sort_order++;
					}
				}
			}
		}


		/// <summary>
		/// すべての誕生日入力を閉じる
		/// </summary>
		public void AllBirthdayClose() {
			// Close on an already closed wheel still recentres it and turns off its colliders;
			// only the animation is skipped.
			year_pull_down_.Close();
			month_pull_down_.Close();
			day_pull_down_.Close();
		}


		/// <summary>
		/// 年が一番上に来るように動かす
		/// </summary>
		/// <param name="in_flag">ボタンを押したフラグ</param>
		void PushYearRoll( int in_flag ) {
			year_pull_down_.Open();
			// Only wheels that are still open are closed, so a closed wheel is not recentred or
			// touched again.
			if( !month_pull_down_.pull_down_animation.is_close ) {
				month_pull_down_.Close();
			}

			if( !day_pull_down_.pull_down_animation.is_close ) {
				day_pull_down_.Close();
			}
		}


		/// <summary>
		/// 月が一番上に来るように動かす
		/// </summary>
		/// <param name="in_flag">ボタンを押したフラグ</param>
		void PushMonthRoll( int in_flag ) {
			// Same pattern as PushYearRoll, with the month wheel opened and the other two closed.
			month_pull_down_.Open();
			if( !year_pull_down_.pull_down_animation.is_close ) {
				year_pull_down_.Close();
			}

			if( !day_pull_down_.pull_down_animation.is_close ) {
				day_pull_down_.Close();
			}
		}


		/// <summary>
		/// 日が一番上に来るように動かす
		/// </summary>
		/// <param name="in_flag">ボタンを押したフラグ</param>
		void PushDayRoll( int in_flag ) {
			day_pull_down_.Open();
			if( !year_pull_down_.pull_down_animation.is_close ) {
				year_pull_down_.Close();
			}

			if( !month_pull_down_.pull_down_animation.is_close ) {
				month_pull_down_.Close();
			}
		}


		/// <summary>
		/// 終了
		/// </summary>
		public void End() {
			// Stops the per-frame day check; the wheels keep their current values.
			enabled = false;
		}


		/// <summary>
		/// 正しい日付になるかチェック
		/// </summary>
		void CheckDaysInMonth() {
			// Reads the centred values of all three wheels, so the check follows the wheels as
			// they are scrolled.
			PullDownItem year_item = year_pull_down_.GetPullDownItemData( 5 );
			PullDownItem month_item = month_pull_down_.GetPullDownItemData( 5 );
			PullDownItem day_item = day_pull_down_.GetPullDownItemData( 5 );
			// Example: year 2001 with month 2 gives 28, and year 2000 with month 2 gives 29.
			int days_in_month = DateTime.DaysInMonth( year_item.number, month_item.number );


			// The day wheel is rebuilt when the selected day is past the month's end, or when its
			// list stops short of the month's length. Example: day 31 with February 2001 resets to
			// 1..28 with 28 centred. A 1..30 list with March chosen resets to 1..31 and keeps the
			// current day.
			if( day_item.number > days_in_month || day_pull_down_.pull_down_data_list[day_pull_down_.pull_down_data_list.Count - 1] < days_in_month ) {
				if( day_item.number > days_in_month ) {
					day_pull_down_.Reset( days_in_month, 1, days_in_month );
				} else {
					day_pull_down_.Reset( days_in_month, 1, day_item.number );
				}
			}
		}


		// Use this for initialization
		void Awake() {
			// Keeps Update idle until Init enables the component.
			enabled = false;
		}


		// Update is called once per frame
		void Update() {
			CheckDaysInMonth();
		}


		/// <summary>
		/// Wrapper that lets a list of panel lists be edited in the inspector; each inner list gets
		/// its own run of sorting orders in Init.
		/// </summary>
		[Serializable]
		public class UIPanelList {
			public List<UIPanel> ui_panel_list_ = new List<UIPanel>();	// UIPanel
		}
	}
}
