/*
 * Drives the prophecy list screen, which shows three pages side by side: the now, wait and old
 * lists, each a vertical scroll view. Initialize registers row pools, builds a scroll view and
 * scroll bar on each page object through CreateScrollManager, restores the saved sort order and
 * wires the page arrows and buttons. Callers fill each page with CreateList, WaitCreateList and
 * OldCreateList. After a sort change, the *SortData methods refill the existing rows in place, and
 * DespownProphecyListPrefab returns all rows to the pool. page_count_ is shared state: it picks
 * the visible page, the header title and the scroll view whose bar drives the up and down arrows
 * each frame.
 */
namespace Academy.ProphecyList
{
	using Academy;
	using Academy.Common;
	using Academy.GameData;
	using Academy.Prophecy;
	using Academy.UI;
	using Academy.UICommon;
	using PathologicalGames;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class ProphecyListManager : ManagerBase<ProphecyListController>
	{
		[SerializeField]
		private Transform prophecy_object_prefab_;
		[SerializeField]
		private Transform prophecy_wait_obj_prefab_;

		[SerializeField]
		private Transform prophecy_old_obj_prefab_;
		[SerializeField]
		private Transform scrolll_bar_prefab_;
		[SerializeField]
		private UISprite arrow_up_;
		[SerializeField]
		private UISprite arrow_down_;

		/// <summary>
		/// The three page objects, in PredictionType order; each gets a UIScrollManager at runtime
		/// and is the target the pager centres on.
		/// </summary>
		[SerializeField]
		private GameObject[] prediction_obj_list_;


		private List<ProphecyListButton>		prophecy_object_list_;
		private List<ProphecyWaitListButton>	prophecy_wait_object_list_;

		private List<ProphecyOldListButton>		prophecy_old_object_list_;
		[SerializeField]
		private Academy.Common.PageNumList page_num_list_;
		/// <summary>
		/// Centres the pager on a page object; its spring strength is raised to 1000 for
		/// near-instant jumps and set back to 8 at the end of each list build.
		/// </summary>
		[SerializeField]
		private UICenterOnChild center_child_;

		[SerializeField]
		private GameObject[] non_prophecy_text_obj_;


		[SerializeField]
		private Academy.UI.ButtonTemplate more_old_prophecy_button_;
		[SerializeField]
		private Academy.UI.ButtonTemplate sort_button_;
		[SerializeField]
		private UISprite sort_sprite_;
		[SerializeField]
		private UISprite now_sort_sprite_;

		/// <summary>
		/// Passed to page_num_list_ as the page count; it matches the three PredictionType pages
		/// that CreateScrollManager sets up.
		/// </summary>
		public const int MaxPageCount = 3;		// 重いから一応

		[SerializeField]
		private PredictionParams[] prediction_params_ = new PredictionParams[3];


		[Serializable]
		private class PredictionParams
		{
			public Transform list_trans_;

			[Tooltip("プログラムでセット")]
			public UIScrollManager ui_scroll_manager_;
			[Tooltip("プログラムでセット")]
			public UIProgressBar progress_bar_;
			[Tooltip("プログラムでセット")]
			public Transform progress_bar_trans_;
		};

		/// <summary>
		/// Values double as indexes into prediction_params_, prediction_obj_list_ and the page
		/// number list, so their order fixes the page order.
		/// </summary>
		private enum PredictionType
		{
			NowList,
			WaitList,
			OldList,
		};

		/// <summary>
		/// Running row index reused by every list build and sort; after a call it holds the number
		/// of rows just handled.
		/// </summary>
		private int select_count_;
		/// <summary>
		/// Index of the visible page, 0 to 2; CheckArrowSprite indexes prediction_params_ with it
		/// every frame.
		/// </summary>
		private int page_count_;
		private WebViewController webViewObject;

		/// <summary>
		/// Current sort order, kept equal to AppGameData.temporary.prophecy_list_sort_type and to
		/// the value saved in PlayerPrefs.
		/// </summary>
		private ProphecyListController.SortType sort_type_;

		public const string SaveKeyProphecySort = "PROPHECY_SORT";

		private List<Transform> prophecy_trans_list_ = new List<Transform>();
		private List<Transform> prophecy_wait_trans_list_ = new List<Transform>();
		private List<Transform> prophecy_old_trans_list_ = new List<Transform>();

		/// <summary>
		/// Local position given to each page's scroll bar after it is parented under that page's
		/// list_trans_.
		/// </summary>
		private Vector3 progress_pos_ = new Vector3(305, -29, 0);

		public override void Initialize(ProphecyListController controller)
		{
			// Keeps the selected prophecy only when returning from the Prophecy scene, so the
			// lists can scroll back to it; coming from any other scene clears the selection.
			if (GameSystem.scene_manager.before_scene_id != (int)Academy.Common.SceneName.Prophecy)
			{
				AppGameData.temporary.select_prophecy_data = null;
			}

			base.Initialize(controller);
			prophecy_object_list_ = new List<ProphecyListButton>();
			prophecy_wait_object_list_ = new List<ProphecyWaitListButton>();
			prophecy_old_object_list_ = new List<ProphecyOldListButton>();

			// Registers pools for the now and wait row prefabs with the controller before any rows
			// are spawned.
			var pool = new PrefabPool(prophecy_object_prefab_);
			controller.PrefabPoolCreate(pool);

			pool = new PrefabPool(prophecy_wait_obj_prefab_);
			controller.PrefabPoolCreate(pool);

			// Must run before any list is built, since every Add and Create method reaches the
			// scroll managers it creates.
			CreateScrollManager();

			page_num_list_.Initialize(MaxPageCount);
			page_num_list_.SetPageNum(0, false);
			page_num_list_.SetArrowDelegate(
				new ButtonTemplate.DelegateFlag(LeftArrowButton),
				new ButtonTemplate.DelegateFlag(RightArrowButton)
				);
			page_count_ = 0;

			// Keeps the shared temporary data and sort_type_ in step with the value restored from
			// PlayerPrefs.
			AppGameData.temporary.prophecy_list_sort_type = LoadProphecySort();
			sort_type_ = AppGameData.temporary.prophecy_list_sort_type;
			sort_button_.SetDelegate(new ButtonTemplate.DelegateFlag(SortChangeButton));

			SwitchSortSprite(sort_type_);
			sort_button_.OutLayer();


			//過去配信ボタン
			more_old_prophecy_button_.SetDelegate(new ButtonTemplate.DelegateFlag(MoreOldProphecyButton));
		}

		/// <summary>
		/// Adds the row to the now page's grid and records it so ProphecySortData can later refill
		/// it by index.
		/// </summary>
		public void AddProphecyObject(ProphecyListButton in_object)
		{
			prediction_params_[(int)PredictionType.NowList].ui_scroll_manager_.ui_grid.AddChild(in_object.transform);
			prophecy_object_list_.Add(in_object);
		}

		public void AddProphecyWaitObject(ProphecyWaitListButton in_object)
		{
			prediction_params_[(int)PredictionType.WaitList].ui_scroll_manager_.ui_grid.AddChild(in_object.transform);
			prophecy_wait_object_list_.Add(in_object);
		}

		public void AddProphecyOldObject(ProphecyOldListButton in_object)
		{
			prediction_params_[(int)PredictionType.OldList].ui_scroll_manager_.ui_grid.AddChild(in_object.transform);
			prophecy_old_object_list_.Add(in_object);
		}
		/// <summary>
		/// Spawns one pooled row per prophecy, binds its friend entries by position and remembers
		/// which row matches the selected prophecy so the list can scroll to it. friend_data is
		/// matched by index: when it is null or shorter than in_data, the row gets an empty friend
		/// list and an error is logged.
		/// </summary>
		public void CreateList(List<ProphecyData> in_data, List<FriendProphecyDataList> friend_data)
		{
			select_count_ = 0;
			int select_index = -1;
			prophecy_trans_list_.Clear();
			foreach (var item in in_data)
			{
				Transform list_item = scene_controller_.PoolObjectCreate(prophecy_object_prefab_);
				prophecy_trans_list_.Add(list_item);
				ProphecyListButton button_templete = list_item.GetComponent<ProphecyListButton>();

				if (friend_data != null)
				{
					if (friend_data.Count > select_count_)
					{
						button_templete.SetProphecyData(item, select_count_, friend_data[select_count_].friend_prophecy_list);
					}
					else
					{
						button_templete.SetProphecyData(item, select_count_, new List<FriendProphecyData>());
						Debug.LogErrorFormat("Invalid friend data select_count:{0}", select_count_);
					}
				}
				else
				{
					button_templete.SetProphecyData(item, select_count_, new List<FriendProphecyData>());
					Debug.LogErrorFormat("Invalid friend data select_count:{0}", select_count_);
				}

				button_templete.Reload();
				button_templete.SetScrollView(prediction_params_[(int)PredictionType.NowList].ui_scroll_manager_.ui_scrolle_view);
				AddProphecyObject(button_templete);

				// If several rows match the selected prophecy's index, the last one wins.
				if (AppGameData.temporary.select_prophecy_data != null)
				{
					if (AppGameData.temporary.select_prophecy_data.index == item.index)
					{
						select_index = select_count_;
					}
				}


				++select_count_;
			}

			prediction_params_[(int)PredictionType.NowList].ui_scroll_manager_.ResetPosition();

			// Scrolls only when the selection is not the first row and there are more than three
			// rows. The centred row is the one after the selection, clamped to at most the second
			// to last: with 10 rows and select_index 9, select_index becomes 7 and row 8 is
			// centred; with select_index 4, row 5 is centred.
			if (select_index >= 1 && select_count_ > 3)
			{
				// A high spring strength makes the centring jump almost at once instead of
				// animating.
				prediction_params_[(int)PredictionType.NowList].ui_scroll_manager_.ui_center.springStrength = 1000;

				if (select_index >= in_data.Count - 2)
				{
					select_index = in_data.Count - 3;
				}

				prediction_params_[(int)PredictionType.NowList].ui_scroll_manager_.ui_center.CenterOn(prophecy_trans_list_[select_index + 1]);

			}

			// Restores the gentle pager spring and disables the list's centre-on-child so it no
			// longer snaps rows after this first positioning.
			center_child_.springStrength = 8;
			prediction_params_[(int)PredictionType.NowList].ui_scroll_manager_.ui_center.enabled = false;
		}

		/// <summary>
		/// Same build as CreateList for the wait page, without friend data and matching the
		/// selection on item.id; when the selection is found, the pager also jumps to this page.
		/// </summary>
		public void WaitCreateList(List<API.AnswerWaitDataList> in_data)
		{
			select_count_ = 0;
			int select_index = -1;
			prophecy_wait_trans_list_.Clear();
			foreach (var item in in_data)
			{
				Transform list_item = scene_controller_.PoolObjectCreate(prophecy_wait_obj_prefab_);
				prophecy_wait_trans_list_.Add(list_item);
				ProphecyWaitListButton button_templete = list_item.GetComponent<ProphecyWaitListButton>();
				button_templete.SetProphecyData(item, select_count_);
				button_templete.Reload();
				button_templete.SetScrollView(prediction_params_[(int)PredictionType.WaitList].ui_scroll_manager_.ui_scrolle_view);
				AddProphecyWaitObject(button_templete);

				if (AppGameData.temporary.select_prophecy_data != null)
				{
					if (AppGameData.temporary.select_prophecy_data.index == item.id)
					{
						select_index = select_count_;
					}
				}

				++select_count_;
			}
			// Lays out the new rows before the scroll view is reset, so the reset uses the final
			// layout.
			prediction_params_[(int)PredictionType.WaitList].ui_scroll_manager_.ui_grid.Reposition();

			// Switches the pager to the wait page with a strong spring so it is shown at once, and
			// updates the header for page 1.
			if (select_index >= 0)
			{
				page_count_ = 1;
				center_child_.springStrength = 1000;
				page_num_list_.SetPageNum((int)PredictionType.WaitList, false);
				center_child_.CenterOn(prediction_obj_list_[(int)PredictionType.WaitList].transform);

				HeaderTitleSet();
			}

			prediction_params_[(int)PredictionType.WaitList].ui_scroll_manager_.ui_scrolle_view.ResetPosition();

			if (select_index >= 1 && select_count_ > 3)
			{
				prediction_params_[(int)PredictionType.WaitList].ui_scroll_manager_.ui_center.springStrength = 1000;

				if (select_index >= in_data.Count - 2)
				{
					select_index = in_data.Count - 3;
				}

				prediction_params_[(int)PredictionType.WaitList].ui_scroll_manager_.ui_center.CenterOn(prophecy_wait_trans_list_[select_index + 1]);
			}

			center_child_.springStrength = 8;
			prediction_params_[(int)PredictionType.WaitList].ui_scroll_manager_.ui_center.enabled = false;
		}


		/// <summary>
		/// Builds the old page like WaitCreateList, then places the more-old button after the rows.
		/// </summary>
		public void OldCreateList(List<API.OldAnswerDataList> in_data)
		{
			select_count_ = 0;
			int select_index = -1;
			prophecy_old_trans_list_.Clear();
			foreach (var item in in_data)
			{
				Transform list_item = scene_controller_.PoolObjectCreate(prophecy_old_obj_prefab_);
				prophecy_old_trans_list_.Add(list_item);
				ProphecyOldListButton button_templete = list_item.GetComponent<ProphecyOldListButton>();
				button_templete.SetProphecyData(item, select_count_);
				button_templete.Reload();
				button_templete.SetScrollView(prediction_params_[(int)PredictionType.OldList].ui_scroll_manager_.ui_scrolle_view);
				AddProphecyOldObject(button_templete);

				if (AppGameData.temporary.select_prophecy_data != null)
				{
					if (AppGameData.temporary.select_prophecy_data.index == item.id)
					{
						select_index = select_count_;
					}
				}

				++select_count_;
			}
			prediction_params_[(int)PredictionType.OldList].ui_scroll_manager_.ui_grid.Reposition();

			if (select_index >= 0)
			{
				page_count_ = (int)PredictionType.OldList;
				center_child_.springStrength = 1000;
				page_num_list_.SetPageNum((int)PredictionType.OldList, false);
				center_child_.CenterOn(prediction_obj_list_[(int)PredictionType.OldList].transform);

				HeaderTitleSet();
			}

			// Making the button the last child before Reposition puts it below the last row; it is
			// then lifted 80 units from that grid position.
			more_old_prophecy_button_.transform.SetAsLastSibling();
			prediction_params_[(int)PredictionType.OldList].ui_scroll_manager_.ui_grid.Reposition();
			more_old_prophecy_button_.transform.localPosition = new Vector3(
				more_old_prophecy_button_.transform.localPosition.x,
				more_old_prophecy_button_.transform.localPosition.y + 80f,
				more_old_prophecy_button_.transform.localPosition.z);

			prediction_params_[(int)PredictionType.OldList].ui_scroll_manager_.ui_scrolle_view.ResetPosition();

			if (select_index >= 1 && select_count_ > 3)
			{
				prediction_params_[(int)PredictionType.OldList].ui_scroll_manager_.ui_center.springStrength = 1000;

				if (select_index >= in_data.Count - 2)
				{
					select_index = in_data.Count - 3;
				}

				prediction_params_[(int)PredictionType.OldList].ui_scroll_manager_.ui_center.CenterOn(prophecy_old_trans_list_[select_index + 1]);
			}

			center_child_.springStrength = 8;
			prediction_params_[(int)PredictionType.OldList].ui_scroll_manager_.ui_center.enabled = false;
		}
		/// <summary>
		/// type is used directly as an index into non_prophecy_text_obj_, so the array order must
		/// follow ProphecyListType.
		/// </summary>
		public void NonProphecyTextActive(Academy.Common.GameData.ProphecyListType type, bool active)
		{
			non_prophecy_text_obj_[(int)type].SetActive(active);
		}

		/// <summary>
		/// Reuses the rows built by CreateList instead of spawning new ones. in_data must have no
		/// more items than prophecy_object_list_, and friend_data must be non-null with at least as
		/// many entries, or the indexing throws.
		/// </summary>
		public void ProphecySortData(List<ProphecyData> in_data, List<FriendProphecyDataList> friend_data)
		{
			select_count_ = 0;
			// The transform list is rebuilt from the reused rows, so
			// DespownProphecyListPrefab still covers them after a sort.
			prophecy_trans_list_.Clear();
			foreach (var item in in_data)
			{
				prophecy_object_list_[select_count_].SetProphecyData(item, select_count_, friend_data[select_count_].friend_prophecy_list);
				prophecy_object_list_[select_count_].Reload();
				prophecy_trans_list_.Add(prophecy_object_list_[select_count_].transform);
				++select_count_;

			}
			prediction_params_[(int)PredictionType.NowList].ui_scroll_manager_.ResetPosition();
		}

		/// <summary>
		/// Same in-place refill for the wait rows; in_data must not outnumber
		/// prophecy_wait_object_list_.
		/// </summary>
		public void WaitProphecySortData(List<API.AnswerWaitDataList> in_data)
		{
			select_count_ = 0;
			prophecy_wait_trans_list_.Clear();
			foreach (var item in in_data)
			{
				prophecy_wait_object_list_[select_count_].SetProphecyData(item, select_count_);
				prophecy_wait_object_list_[select_count_].Reload();
				prophecy_wait_trans_list_.Add(prophecy_wait_object_list_[select_count_].transform);

				++select_count_;
			}
			prediction_params_[(int)PredictionType.WaitList].ui_scroll_manager_.ResetPosition();
		}

		/// <summary>
		/// Same in-place refill for the old rows; in_data must not outnumber
		/// prophecy_old_object_list_.
		/// </summary>
		public void OldProphecySortData(List<API.OldAnswerDataList> in_data)
		{
			select_count_ = 0;
			prophecy_old_trans_list_.Clear();
			foreach (var item in in_data)
			{
				prophecy_old_object_list_[select_count_].SetProphecyData(item, select_count_);
				prophecy_old_object_list_[select_count_].Reload();
				prophecy_old_trans_list_.Add(prophecy_old_object_list_[select_count_].transform);

				++select_count_;
			}
			prediction_params_[(int)PredictionType.OldList].ui_scroll_manager_.ResetPosition();
		}

		/// <summary>
		/// Returns every row tracked by the three transform lists to the pool; the lists themselves
		/// are cleared only by the next build or sort.
		/// </summary>
		public void DespownProphecyListPrefab()
		{
			for (int i = 0; i < prophecy_trans_list_.Count; ++i)
			{
				scene_controller_.PoolDespown(prophecy_trans_list_[i]);
			}

			for (int i = 0; i < prophecy_wait_trans_list_.Count; ++i)
			{
				scene_controller_.PoolDespown(prophecy_wait_trans_list_[i]);
			}

			for (int i = 0; i < prophecy_old_trans_list_.Count; ++i)
			{
				scene_controller_.PoolDespown(prophecy_old_trans_list_[i]);
			}

		}

		/// <summary>
		/// Runs every frame so the arrows follow both scrolling and page changes.
		/// </summary>
		private void Update()
		{
			CheckArrowSprite();
		}

		/// <summary>
		/// The up arrow shows only while the visible page's vertical bar value is above 0 and its
		/// alpha is above 0. The down arrow shows only while the value is below 1, with the same
		/// alpha check. A page without a vertical scroll bar leaves both arrows as they are.
		/// </summary>
		private void CheckArrowSprite()
		{
			if (prediction_params_[page_count_].ui_scroll_manager_.ui_scrolle_view.verticalScrollBar == null)
			{
				return;
			}

			if (prediction_params_[page_count_].ui_scroll_manager_.ui_scrolle_view.verticalScrollBar.value <= 0f || prediction_params_[page_count_].ui_scroll_manager_.ui_scrolle_view.verticalScrollBar.alpha <= 0f)
			{
				// activeSelf is checked first so SetActive is called only on a change.
				if (arrow_up_.cachedGameObject.activeSelf)
				{
					arrow_up_.cachedGameObject.SetActive(false);
				}
			}
			else
			{
				if (!arrow_up_.cachedGameObject.activeSelf)
				{
					arrow_up_.cachedGameObject.SetActive(true);
				}
			}

			if (prediction_params_[page_count_].ui_scroll_manager_.ui_scrolle_view.verticalScrollBar.value >= 1f || prediction_params_[page_count_].ui_scroll_manager_.ui_scrolle_view.verticalScrollBar.alpha <= 0f)
			{
				if (arrow_down_.cachedGameObject.activeSelf)
				{
					arrow_down_.cachedGameObject.SetActive(false);
				}
			}
			else
			{
				if (!arrow_down_.cachedGameObject.activeSelf)
				{
					arrow_down_.cachedGameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Adds a UIScrollManager to each of the three page objects at runtime and configures it:
		/// panel depth 3, soft clipping over a 640 by 685 rect offset 31 down, 20 units of vertical
		/// edge softness, a vertical grid with 240-unit cells and vertical scrolling.
		/// </summary>
		private void CreateScrollManager()
		{
			PredictionParams temp_params = null;

			for (int i = 0; i < 3; ++i)
			{
				temp_params = prediction_params_[i];

				temp_params.ui_scroll_manager_ = prediction_obj_list_[i].AddComponent<UIScrollManager>();
				temp_params.ui_scroll_manager_.Initialize();
				temp_params.ui_scroll_manager_.ui_panel.depth = 3;
				temp_params.ui_scroll_manager_.ui_panel.clipping = UIDrawCall.Clipping.SoftClip;

			

				temp_params.ui_scroll_manager_.ui_panel.SetRect(0, -31, 640, 685);

				// The more-old button sits on the old page, so its drag handler is pointed at that
				// page's scroll view and dragging the button scrolls the list.
				if (i == (int)PredictionType.OldList)
				{
					UIDragScrollView drag_scroll = more_old_prophecy_button_.GetComponent<UIDragScrollView>();

					if (drag_scroll !=null)
					{
						drag_scroll.scrollView = prediction_params_[(int)PredictionType.OldList].ui_scroll_manager_.ui_scrolle_view;
					}
				}

				if (i == (int)PredictionType.NowList)
				{
					temp_params.ui_scroll_manager_.ui_panel.clipOffset = new Vector2(0, 0);
				}
				else
				{
					temp_params.ui_scroll_manager_.ui_panel.clipOffset = new Vector2(0, 0);
				}
				temp_params.ui_scroll_manager_.ui_panel.clipSoftness = new Vector2(0, 20);

				temp_params.ui_scroll_manager_.SetGridArrangement(UIGrid.Arrangement.Vertical);
				temp_params.ui_scroll_manager_.SetScrollViewMovement(UIScrollView.Movement.Vertical);

				var grid = temp_params.ui_scroll_manager_.GetComponent<UIGrid>();

				if (grid != null)
				{
					grid.cellHeight = 240;
				}

				// Each page gets its own pooled bar, parented under its list_trans_ and linked to
				// the scroll view before SetupScrollBar.
				temp_params.progress_bar_trans_ = scene_controller_.PoolObjectCreate(scrolll_bar_prefab_);
				temp_params.progress_bar_ = temp_params.progress_bar_trans_.GetComponent<UIProgressBar>();

				temp_params.progress_bar_trans_.SetParent(temp_params.list_trans_);
				temp_params.ui_scroll_manager_.SetVerticalScrollBar(temp_params.progress_bar_, 30.0f);
				temp_params.progress_bar_trans_.localPosition = progress_pos_;
				temp_params.ui_scroll_manager_.SetupScrollBar();
			}
		}
		#region ButtonDelegate

		/// <summary>
		/// Moves to the previous page, updating page_count_, the page number display, the centred
		/// page object and the header together.
		/// </summary>
		private void LeftArrowButton(int flag)
		{
			--page_count_;
			page_num_list_.SetPageNum(page_count_, false);
			center_child_.CenterOn(prediction_obj_list_[page_count_].transform);
			HeaderTitleSet();
		}

		/// <summary>
		/// Moves one page forward, updating the same four things as LeftArrowButton.
		/// </summary>
		private void RightArrowButton(int flag)
		{
			++page_count_;
			page_num_list_.SetPageNum(page_count_, false);
			center_child_.CenterOn(prediction_obj_list_[page_count_].transform);
			HeaderTitleSet();
		}

		/// <summary>
		/// Cycles the sort: None and ReleaseDateDesc go to ReleaseDateAsc, then TimeLimitDesc, then
		/// TimeLimitAsc, then back to ReleaseDateDesc. Any other value leaves the order unchanged
		/// but is still saved and applied.
		/// </summary>
		private void SortChangeButton(int flag)
		{
			switch (sort_type_)
			{
				case ProphecyListController.SortType.None:
				case ProphecyListController.SortType.ReleaseDateDesc:
					sort_type_ = ProphecyListController.SortType.ReleaseDateAsc;
					break;
				case ProphecyListController.SortType.ReleaseDateAsc:
					sort_type_ = ProphecyListController.SortType.TimeLimitDesc;
					break;
				case ProphecyListController.SortType.TimeLimitDesc:
					sort_type_ = ProphecyListController.SortType.TimeLimitAsc;
					break;
				case ProphecyListController.SortType.TimeLimitAsc:
					sort_type_ = ProphecyListController.SortType.ReleaseDateDesc;
					break;
				default:
					break;
			}

			AppGameData.temporary.prophecy_list_sort_type = sort_type_;

			SaveProphecySort(sort_type_);
			SwitchSortSprite(sort_type_);

			// All three pages are re-sorted, so they share one order whichever page is visible.
			scene_controller_.SortPredictionData(sort_type_, true);
			scene_controller_.SortWaitPredictionData(sort_type_, true);
			scene_controller_.SortOldPredictionData(sort_type_, true);
		}

		/// <summary>
		/// Sets the header title and launcher information for the page in page_count_; a value
		/// outside 0 to 2 changes neither. The launcher time line is then reset and given an empty
		/// text list.
		/// </summary>
		private void HeaderTitleSet()
		{
			List<string> text_list = new List<string>();

			switch (page_count_)
			{
				case 0:
					GameSystem.header.PageTitleIdSet(Academy.Header.Header.PageTitle.PropecyList);
					arrow_down_.gameObject.transform.localPosition = new Vector3(0, -365, 0);
					GameSystem.launcher.ChangeLauncherInformation(Academy.Launcher.Launcher.InfomationPage.CheckAnswerList);
					break;
				case 1:
					GameSystem.header.PageTitleIdSet(Academy.Header.Header.PageTitle.AnswerList);
					arrow_down_.gameObject.transform.localPosition = new Vector3(0, -365, 0);
					GameSystem.launcher.ChangeLauncherInformation(Academy.Launcher.Launcher.InfomationPage.CheckAnswerDetail);
					break;
				case 2:
					GameSystem.header.PageTitleIdSet(Academy.Header.Header.PageTitle.PastProblem);
					arrow_down_.gameObject.transform.localPosition = new Vector3(0, -365, 0);
					GameSystem.launcher.ChangeLauncherInformation(Academy.Launcher.Launcher.InfomationPage.OldQuestionList);
					break;
			}

			GameSystem.launcher.time_line.ResetAll();
			GameSystem.launcher.time_line.SetTextList(text_list);
		}

		/// <summary>
		/// Logs the tap with the match_list log id. In the callback it opens the URL registered as
		/// MoreOldProphecy, either in the external browser or in an in-app web view depending on
		/// its view type.
		/// </summary>
		private void MoreOldProphecyButton(int flag)
		{
			scene_controller_.cs_log_controller.CsLogConnectionStart(() =>
			{
				var url = URLList.GetUrl("MoreOldProphecy");
				var open_url = url.GetURL();

				if (url.GetViewType() == URL.ViewType.Browser)
				{
					Application.OpenURL(open_url);
				}
				else
				{
					CreateNoticeWebView(open_url);
				}
			},
		API.Log.log_id.match_list,
		null);
		}

		/// <summary>
		/// Keeps the web view in webViewObject and routes its close callback to CloseWebView, which
		/// deletes it and clears the field.
		/// </summary>
		private void CreateNoticeWebView(string url)
		{
			webViewObject = GameSystem.CreateWebView();

			webViewObject.close_call_back = () =>
			{
				CloseWebView();
			};

			webViewObject.Init(true);
			webViewObject.LoadURL(url);
			webViewObject.Draw(true);
		}

		private void CloseWebView()
		{
			GameSystem.DeleteWebView();
			webViewObject = null;
		}

		/// <summary>
		/// Picks the indexes for the current-order sprite and the sort button sprite; None shares
		/// ReleaseDateDesc's images. For ReleaseDateAsc the names become prophecytest_sortorder_05
		/// and prophecytest_sort_04. Unknown types keep the defaults 6 and 0.
		/// </summary>
		private void SwitchSortSprite(ProphecyListController.SortType type)
		{
			int order_flag_num = 6;
			int sort_button_num = 0;

			switch (type)
			{
				case ProphecyListController.SortType.None:

				case ProphecyListController.SortType.ReleaseDateDesc:
					order_flag_num = 6;
					sort_button_num = 0;
					break;
				case ProphecyListController.SortType.ReleaseDateAsc:
					order_flag_num = 5;
					sort_button_num = 4;
					break;
				case ProphecyListController.SortType.TimeLimitDesc:
					order_flag_num = 3;
					sort_button_num = 3;
					break;
				case ProphecyListController.SortType.TimeLimitAsc:
					order_flag_num = 0;
					sort_button_num = 1;
					break;
				default:
					break;
			}

			now_sort_sprite_.spriteName = string.Format("prophecytest_sortorder_0{0}", order_flag_num);
			sort_sprite_.spriteName = string.Format("prophecytest_sort_0{0}", sort_button_num);
		}
		#endregion

		#region Save
		/// <summary>
		/// Stores the enum as its int value under SaveKeyProphecySort.
		/// </summary>
		public void SaveProphecySort(ProphecyListController.SortType sort_type)
		{
			PlayerPrefs.SetInt(SaveKeyProphecySort, (int)sort_type);
		}

		/// <summary>
		/// Reads the saved int, defaulting to None when no value is stored; a stored int that is
		/// not a defined SortType is logged and replaced by None.
		/// </summary>
		public ProphecyListController.SortType LoadProphecySort()
		{
			var sort_type = (ProphecyListController.SortType)PlayerPrefs.GetInt(SaveKeyProphecySort, (int)ProphecyListController.SortType.None);

			if (!Enum.IsDefined(typeof(ProphecyListController.SortType), sort_type))
			{
				Debug.LogWarningFormat("Invalid sort value : {0}", sort_type);
				return ProphecyListController.SortType.None;
			}

			return sort_type;
		}
		#endregion


		#region WebViewCallback
		/// <summary>
		/// Closes the web view the same way its close callback does.
		/// </summary>
		private void byn()
		{
			CloseWebView();
		}
		#endregion

	}
}
