/*
 * Manages the year and month pull-downs used to enter a birthday. Init fills the ranges and wires
 * the buttons, each button opens its own list and closes the other, and the chosen values are read
 * back through year and month. The component stays disabled from Awake until Init, and End
 * disables it again.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.UI;
using Academy.Birthday;

namespace Academy
{
	namespace Shop
	{
		public class StoreBirthdayInput : MonoBehaviour
		{
			[System.Serializable]
			public class UIPanelList
			{
				public List<UIPanel> ui_panel_list_ = new List<UIPanel>();
			}

			// 最小西暦
			private const int	min_year_		= 1900;

			[SerializeField]
			private PullDownController year_pull_down_	= null;
			[SerializeField]
			private PullDownController month_pull_down_	= null;

			[SerializeField]
			private UIPanel ui_panel_ = null;
			[SerializeField]
			private bool is_sort_order_scene_ = false;
			[SerializeField]
			List<UIPanelList> ui_panel_list_ = new List<UIPanelList>();

			/// <summary>
			/// 西暦選択で決めた年
			/// </summary>
			public int year
			{
				// Both properties read the number of the pull-down's item at index 5, so they only
				// hold meaningful values after Init has filled the lists.
				get { return year_pull_down_.GetPullDownItemData(5).number; }
			}

			/// <summary>
			/// 月選択で決めた月
			/// </summary>
			public int month
			{
				get { return month_pull_down_.GetPullDownItemData(5).number; }
			}

			/// <summary>
			/// 初期化
			/// </summary>
			public void Init()
			{
				enabled	= true;
				// Years run from the current year down to 1900 and months from 12 down to 1. Reset
				// then receives 1985 and 4 as its third argument, each within its range.
				year_pull_down_.Init(System.DateTime.Now.Year, min_year_, 0);
				month_pull_down_.Init(12, 1, 0);

				year_pull_down_.Reset(System.DateTime.Now.Year, min_year_, 1985);
				month_pull_down_.Reset(12, 1, 4);

				year_pull_down_.button.SetDelegate(PushYearRoll);
				month_pull_down_.button.SetDelegate(PushMonthRoll);

				if(is_sort_order_scene_ == true)
				{
					// Example: the main panel gets 12, and each list's panels get 10, 11, 12 and
					// so on, restarting at 10 for every list.
					ui_panel_.sortingOrder			= 12;
					foreach(UIPanelList panel in ui_panel_list_)
					{
						int sorting_order= 10;
						foreach(UIPanel u_panel in panel.ui_panel_list_)
						{
							u_panel.sortingOrder	= sorting_order;
							++sorting_order;
						}
					}
				}
			}

			public void AllBirthdayClose()
			{
				year_pull_down_.NowClose();
				month_pull_down_.NowClose();
			}

			public void PullDownItemCollider(bool active)
			{
				year_pull_down_.PullDownItemCollider(active);
				month_pull_down_.PullDownItemCollider(active);
			}

			/// <summary>
			/// 生年月日で西暦ボタンが押された際のメソッド
			/// </summary>
			/// <param name="in_flag">In flag.</param>
			private void PushYearRoll(int in_flag)
			{
				year_pull_down_.Open();
				// Opening the year list closes the month list unless it is already closed, and
				// PushMonthRoll does the reverse.
				if (!month_pull_down_.pull_down_animation.is_close)
				{
					month_pull_down_.Close();
				}
			}

			/// <summary>
			/// 生年月日で月ボタンが押された際のメソッド
			/// </summary>
			/// <param name="in_flag">In flag.</param>
			private void PushMonthRoll(int in_flag)
			{
				month_pull_down_.Open();
				if (!year_pull_down_.pull_down_animation.is_close)
				{
					year_pull_down_.Close();
				}
			}

			/// <summary>
			/// 更新を止める
			/// </summary>
			public void End()
			{
				enabled = false;
			}

			void Awake()
			{
				enabled = false;
			}
		}
	} // Shop
} // Academy
