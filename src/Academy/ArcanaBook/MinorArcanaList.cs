/*
 * Builds and shows the minor arcana list: a grid of 4 rows of 14 pooled card icons (56 in all)
 * plus one column of the numbers 1 to 14. The icons are created once, on the first CardListActive,
 * and are kept afterwards; later calls only show or hide the list, reapply the panel depth and
 * rebind the 56 button delegates. Tapping a card opens the detail view and hides this list
 * together with the header and launcher. select_skip_flag decides whether enabling the list takes
 * over the header back button.
 */
using UnityEngine;
using Academy.Arcana;
using System.Collections.Generic;
using Academy.UI;

namespace Academy.ArcanaBook
{
	/// <summary>
	/// 小アルカナリスト.
	/// </summary>
	public class MinorArcanaList : MonoBehaviour
	{
		[SerializeField] ArcanaBook arcana_book_;				//!< アルカナ本体.
		[SerializeField] GameObject scroll_bar_object_;			//!< スクロールバーオブジェクト.
		[SerializeField] UIPanel ui_panel_;						//!< 小アルカナアイコンのパネル.
		[SerializeField] UIPanel arcana_ui_panel_;				//!< 小アルカナ全体(幅制限用)のパネル.
		[SerializeField] Transform card_icon_;					//!< アルカナアイコン.
		[SerializeField] Transform line_object_;				//!< アルカナ1行分.
		[SerializeField] Transform arcana_number_;				//!< アルカナ用の数字.
		[SerializeField] Transform arcana_;						//!< アルカナ全体.
		[SerializeField] Transform number_;						//!< アルカナ数字全体.
		[SerializeField] UIScrollView scroll_view_;				//!< スクロールのパネル.
		[SerializeField] UIPanel arcana_list_panel_;			//!< アルカナリストのパネル.
		[SerializeField] GameObject back_obj_;					//!< 戻るボタンオブジェクト.
		/// <summary>
		/// The grids are looked up lazily in CreateArcanaList.
		/// </summary>
		UIGrid arcana_grid_;									//!< アルカナ用のグリッド.
		UIGrid number_grid_;									//!< アルカナ用数字のグリッド.
		Transform line_trans_;									//!< アルカナ1行分. 
		Transform num_line_trans_;								//!< アルカナ用数字1行分. 
		/// <summary>
		/// Filled from the arcana manager on first build; it must hold at least 56 entries, and
		/// null entries become unclickable icons.
		/// </summary>
		List<ArcanaData> arcana_data_list_ = new List<ArcanaData>();
		List<Transform> line_trans_list_ = new List<Transform>();
		List<Transform> arcana_trans_list_ = new List<Transform>();
		List<Transform> arcana_num_list_ = new List<Transform>();
		List<ArcanaIcon> arcana_icon_list_ = new List<ArcanaIcon>();
		List<ButtonTemplate> arcana_icon_button_list_ = new List<ButtonTemplate>();
		List<UIGrid> arcana_grid_list_ = new List<UIGrid>();
		/// <summary>
		/// Panel depth applied on every CardListActive; it defaults to 5 and changes through
		/// SetDepth.
		/// </summary>
		private int depth_ = 5;
		private bool select_skip_flag_ = false;

		/// <summary>
		/// セレクトスキップフラグ.
		/// </summary>
		public bool select_skip_flag
		{
			get { return select_skip_flag_; }
			set { select_skip_flag_ = value; }
		}

		/// <summary>
		/// メソッドのデリケートをセット.
		/// </summary>
		/// <param name="active">カードリスト有効化用フラグ.</param>
		public void CardListActive(bool active)
		{
			// The list is built (only on first use) and delegates are bound even when active is
			// false, as happens in ArcanaDelegate.
			gameObject.SetActive(active);
			back_obj_.SetActive(active);

			ArcanaListView(true);

			UiPanelDepthSet(depth_);

			// The delegates must be bound after ArcanaListView, because binding indexes the button
			// list that ArcanaList fills.
			ArcanaSetDelegate();
		}

		/// <summary>
		/// アルカナカードの再設定.
		/// </summary>
		public void ArcanaCardReset()
		{
			// Refreshes each existing icon's card display; it does nothing before the list has
			// been built.
			if (arcana_icon_list_.Count == 0) {
				return;
			}

			for (int i = 0; i < arcana_icon_list_.Count; i++) {
				arcana_icon_list_[i].ArcanaCardSet();
			}
		}

		/// <summary>
		/// スキップ戻るボタン.
		/// </summary>
		public void SkipBackButton()
		{
			// Lets other code run the normal back path, for example when the header back button
			// was not registered because select_skip_flag was set.
			BackButton(0);		
		}

		/// <summary>
		/// アルカナにデリケートのセット.
		/// </summary>
		private void ArcanaSetDelegate()
		{
			// Binds all 56 buttons, 14 per row over 4 rows, to ArcanaDelegate.
			for (int i = 0; i < 14 * 4; i++) {
				ArcanaButtonSetDelegate(i, ArcanaDelegate);
			}
		}

		/// <summary>
		/// アルカナ押下時のデリケート.
		/// </summary>
		/// <param name="flag">押下時の情報.</param>
		private void ArcanaDelegate(int flag)
		{
			// The flag is the card data's suit value set in ArcanaList, or -1 for a slot without
			// data, which is ignored.
			if (flag == -1) return;

			arcana_book_.arcana_detile_view.Initialize(flag, ListSelect.SelectArcanaType.Minor, arcana_book_);
			CardListActive(false);
			GameSystem.header.HeaderActiveNonDisable(false);
			GameSystem.launcher.LauncherActiveNonDisable(false);
		}

		/// <summary>
		/// 有効時に呼ばれる関数.
		/// </summary>
		private void OnEnable()
		{
			// With select_skip_flag set, the header back button is neither registered nor
			// animated, but the page title is still set.
			if (select_skip_flag_ == false) {
				GameSystem.header.SetBackButton(BackButton, 0);
				GameSystem.header.BackButtonAnimation(true, null);
			}

			GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.MinorArcana);
		}

		/// <summary>
		/// 戻るボタン.
		/// </summary>
		/// <param name="flag">押下確認用フラグ.</param>
		private void BackButton(int flag)
		{
			GameSystem.header.BackButtonAnimation(false, null);
			// Only the scroll bar is hidden; the icons stay in place for the next display.
			DespownArcanaList();
			gameObject.SetActive(false);
			back_obj_.SetActive(false);
			arcana_book_.list_select.ButtonListActive(true);

			GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ArcanaBook);
		}

		/// <summary>
		/// 小アルカナアイコンのデプス設定.
		/// </summary>
		/// <param name="depth">最奥デプス.</param>
		public void SetDepth(int depth)
		{
			// The depth is stored so that later CardListActive calls reapply it.
			depth_ = depth;
			UiPanelDepthSet(depth_);
		}

		/// <summary>
		/// 小アルカナアイコンのデプス設定.
		/// </summary>
		/// <param name="depth">最奥デプス.</param>
		private void UiPanelDepthSet(int depth)
		{
			// Both the icon panel and the width-limiting panel get the same depth.
			ui_panel_.depth = depth;
			arcana_ui_panel_.depth = depth;
		}

		/// <summary>
		/// アルカナリスト廃棄.
		/// </summary>
		void DespownArcanaList()
		{
			// Hides the scroll bar without returning any pooled objects.
			scroll_bar_object_.SetActive(false);
		}

		/// <summary>
		/// アルカナリスト表示.
		/// </summary>
		void ArcanaListView(bool num_create)
		{
			CreateArcanaList(num_create);
			scroll_bar_object_.SetActive(true);
		}

		/// <summary>
		/// リスト作製.
		/// </summary>
		/// <param name="num_create">番号作製用フラグ.</param>
		void CreateArcanaList(bool num_create)
		{
			// The data list is fetched only while empty, so an empty manager list is fetched again
			// on the next call.
			if (arcana_data_list_.Count == 0) {
				arcana_data_list_ = GameSystem.arcana_manager.arcana_list;
			}

			if (arcana_grid_ == null) {
				arcana_grid_ = arcana_.GetComponent<UIGrid>();
			}

			if (number_grid_ == null) {
				number_grid_ = number_.GetComponent<UIGrid>();
			}

			if (scroll_view_ == null) {
				// Inspector references are used when set; otherwise the components on this object
				// are used.
				scroll_view_ = transform.GetComponent<UIScrollView>();
			}

			if (arcana_list_panel_ == null) {
				arcana_list_panel_ = transform.GetComponent<UIPanel>();
			}

			// The icons and numbers are built only once; later calls reuse them.
			if (arcana_icon_list_.Count == 0) {
				ArcanaList();

				if (num_create) {
					ArcanaNumber();
				}
			}
		}

		/// <summary>
		/// アルカナ番号デリケートのセット.
		/// </summary>
		/// <param name="button_id">押下対象の番号.</param>
		/// <param name="mathod">デリケート.</param>
		void ArcanaButtonSetDelegate(int button_id, ButtonTemplate.DelegateFlag mathod)
		{
			// The button_id must be between 0 and 55, the range filled by ArcanaList.
			arcana_icon_button_list_[button_id].SetDelegate(mathod);
		}

		/// <summary>
		/// アルカナリスト作製.
		/// </summary>
		void ArcanaList()
		{
			base.gameObject.transform.localScale = Vector3.one;

			// A new row object starts at i = 0, 14, 28 and 42, and each card is parented to the
			// current row, giving 4 rows of 14.
			for (int i = 0; i < 14 * 4; i++) {
				if (i % 14 == 0) {
					line_trans_ = GameSystem.system_pool_manager.PoolObjectCreate(line_object_);

					UIGrid line_grid = line_trans_.GetComponent<UIGrid>();

					line_trans_.parent = arcana_;
					line_trans_.localScale = Vector3.one;
					line_trans_list_.Add(line_trans_);
					arcana_grid_list_.Add(line_grid);
				}

				Transform card_icon = GameSystem.system_pool_manager.PoolObjectCreate(card_icon_);
				card_icon.parent = line_trans_;
				card_icon.localScale = Vector3.one;
				arcana_trans_list_.Add(card_icon);

				ArcanaIcon arcana_icon = card_icon.GetComponent<ArcanaIcon>();
				arcana_icon.Initialize(arcana_data_list_[i], false, false);
				arcana_icon_list_.Add(arcana_icon);

				// A card's button returns its data's suit value, or -1 when the data entry is
				// null.
				bool is_arcana_data = arcana_data_list_[i] != null;

				ButtonTemplate card_icon_button = card_icon.GetComponent<ButtonTemplate>();

				if (is_arcana_data) {
					card_icon_button.return_flag = arcana_data_list_[i].suit;
				} else {
					card_icon_button.return_flag = -1;
				}

				arcana_icon_button_list_.Add(card_icon_button);
			}

			// The outer grid is laid out, then each row's own grid, and finally the scroll view is
			// reset to its start.
			arcana_grid_.Reposition();

			for (int i = 0; i < arcana_grid_list_.Count; i++) {
				arcana_grid_list_[i].Reposition();
			}

			scroll_view_.ResetPosition();
		}

		/// <summary>
		/// リスト番号作製.
		/// </summary>
		void ArcanaNumber()
		{
			arcana_num_list_.Clear();

			// One row object holds the number sprites 1 to 14.
			num_line_trans_ = GameSystem.system_pool_manager.PoolObjectCreate(line_object_);
			num_line_trans_.parent = number_;
			num_line_trans_.localScale = Vector3.one;

			ArcanaIconLine num_line = num_line_trans_.GetComponent<ArcanaIconLine>();

			for (int i = 0; i < 14; i++) {
				Transform arcana_num = GameSystem.system_pool_manager.PoolObjectCreate(arcana_number_);
				arcana_num.parent = num_line_trans_;
				arcana_num.localScale = Vector3.one;
				UISprite num_sp = arcana_num.GetComponent<UISprite>();

				// The sprite name uses the 1-based index padded to two digits, so i = 0 gives
				// suffix "01" and i = 13 gives "14".
				num_sp.spriteName = "arcanalist_icon_number_" + string.Format("{0:D2}", i + 1);

				arcana_num_list_.Add(arcana_num);
			}

			// The number row is laid out vertically through its ArcanaIconLine and placed at the
			// origin of the number root.
			num_line.LineGridSetting(0, 160, UIGrid.Arrangement.Vertical, 0);

			num_line_trans_.localPosition = Vector3.zero;
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		void Update()
		{
			// Every frame, the width-limiting panel and all icons are passed to the arcana book
			// for its icon effect.
			arcana_book_.IconEffect(arcana_ui_panel_, arcana_icon_list_);
		}

		/// <summary>
		/// 破棄時に呼ばれる関数.
		/// </summary>
		void OnDestroy()
		{
			// Drops the inspector and cached references and empties the lists of spawned objects.
			arcana_book_  = null;
			scroll_bar_object_ = null;
			ui_panel_ = null;
			arcana_ui_panel_  = null;
			card_icon_ = null;
			line_object_ = null;
			arcana_number_ = null;
			arcana_ = null;
			number_ = null;
			scroll_view_  = null;
			arcana_list_panel_ = null;
			back_obj_ = null;
			arcana_grid_ = null;
			number_grid_  = null;
			line_trans_ = null;
			num_line_trans_ = null;
			arcana_data_list_ = null;
			line_trans_list_.Clear();
			arcana_icon_list_.Clear();
			arcana_trans_list_.Clear();
			arcana_num_list_.Clear();
			arcana_icon_list_.Clear();
			arcana_icon_button_list_.Clear();
			arcana_grid_list_.Clear();
		}

	}
}
