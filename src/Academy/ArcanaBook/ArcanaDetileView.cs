/*
 * Shows one arcana's detail screen: a horizontally centred scroll of per-rank card pages with
 * descriptions, page and end arrows, tap-to-zoom, and a display-rank lock. It is entered either
 * through Initialize from the arcana book or through ArcanaDetileViewActve from a caller that
 * supplies its own panel depth, sort order and back handler. Both paths fill the state, build page
 * numbers, lay out rank pages with ArcanaDataSet, and start Load, which fetches the textures and
 * then sets descriptions and images. view_arcana_rank_ is the zero-based rank under view, while
 * dispRank and allDispRank hold one-based ranks, hence the +1 and -1 conversions throughout.
 * Server requests and zoom bracket input with button_controller NextLayer/BackLayer pairs, and
 * disabling the object resets its UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Academy.Arcana;
using Academy.Common;

namespace Academy.ArcanaBook
{
	/// <summary>
	/// アルカナ詳細表示
	/// </summary>
	public class ArcanaDetileView : MonoBehaviour
	{
		#region Field & Property.

		[SerializeField] private ArcanaStatusHed arcana_status_hed_;                // アルカナヘッダー
		[SerializeField] private ArcanaDetileStatus arcana_status_detile_;          // アルカナデータ詳細
		/// <summary>
		/// Indexed by zero-based rank; ArcanaTextureSet fills only the entries from
		/// arcana_min_rank_ to the end view rank.
		/// </summary>
		[SerializeField] private UITexture[] ui_tex_;                               // アルカナテクスチャ表示(ランク分)
		[SerializeField] private List<UI.ButtonTemplate> zoom_button_list_;         // ズームボタンリスト(ランク分)
		/// <summary>
		/// One transform per rank, indexed by rank; each GameObject name must parse as its rank
		/// because OnCenter reads it with int.Parse.
		/// </summary>
		[SerializeField] private Transform[] arcana_rank_trans_;                    // ランクの親 
		[SerializeField] private Transform scroll_base_trans_;                      // ScrollBaseの親Transform
		/// <summary>
		/// Parking parent for rank pages that are not shown, which keeps them out of the grid that
		/// ArcanaViewSet repositions.
		/// </summary>
		[SerializeField] private Transform non_view_arcana_trans_;                  // 非表示する場合の親Transform
		[SerializeField] private UILabel[] description_label_;                      // ランク別説明(ランク分)

		[SerializeField] private UI.ButtonTemplate back_button_;                    // 戻るボタン
		[SerializeField] private MoveCurveAnimation back_button_curve_;             // 戻るボタン用カーブアニメーション

		[SerializeField] private UICenterOnChild center_child_;                     // UICenterOnChildのコンポーネント
		[SerializeField] private UIGrid grid_;                                      // UIGridのコンポーネント
		[SerializeField] private UIScrollView scroll_view_;                         // UIScrollViewのコンポーネント
		[SerializeField] private PageNumList page_num_list_;                        // ページ番号リスト
		[SerializeField] private EndArrowObj end_arrow_obj_ = new EndArrowObj();    // 座標が端に行くと表示するオブジェクト用

		[SerializeField] private ZoomObj zoom_obj_ = new ZoomObj();                 // 拡大表示オブジェクト

		[SerializeField] private GameObject description_back_obj_;                  // 説明文のスクロールビューの親
		[SerializeField] private GameObject arcana_status_obj_;                     // アルカナステータス詳細オブジェクト

		[SerializeField] private BackRotation back_rotation_;                       // 背景回転用

		[SerializeField] private DepthPanel depth_panel_;                           // 各Panel

		[SerializeField] private UI.ButtonTemplate lock_button_;                    //ロックボタン
		[SerializeField] private UISprite lock_button_sprite_;                      //ロックボタンのSprite

		[SerializeField] private AndroidBackKey android_back_key_;					// Android戻るキー処理用

		private ArcanaData arcana_data_;                                            // json読み込み済みデータ（大アルカナ）
		private ArcanaBook arcana_book_;                                            // アルカナブック
		/// <summary>
		/// Entry k belongs to rank arcana_min_rank_ + k; ranks that cannot be displayed still get
		/// an empty placeholder so this alignment holds.
		/// </summary>
		private List<Texture2D> arcana_texture_list_ = new List<Texture2D>();       // アルカナテクスチャリスト
		/// <summary>
		/// Zero-based, so it is compared with the one-based dispRank and allDispRank values through
		/// +1.
		/// </summary>
		private int view_arcana_rank_;                                              // 閲覧中のアルカナランク
		/// <summary>
		/// Upper cap for the right arrow when allDispRank is absent.
		/// </summary>
		private int view_max_no_ = 8;                                               // 表示する最大の番号
		private ListSelect.SelectArcanaType arcana_type_;                           // 小アルカナの種類（上限解放用に必要）
		/// <summary>
		/// Together with sort_order_, reused by ArcanaZoomView to place the black fade behind the
		/// zoomed image.
		/// </summary>
		private int detile_depth_;                                                  // 各パネルのベースdepth
		private int sort_order_;                                                    // sort_order
		/// <summary>
		/// Lowest rank with its own page; ranks below it are hidden and skipped by every per-rank
		/// loop here.
		/// </summary>
		private int arcana_min_rank_;                                               // アルカナ個別表示最低ランク
		private UI.ButtonTemplate.DelegateFlag back_button_delegate_;				// 戻るボタンデリゲード用
		/// <summary>
		/// True only after Initialize; it gates the lock button and the daily print calls after
		/// zoom and lock.
		/// </summary>
		private bool in_arcana_book_;												// アルカナブック内かどうか
		/// <summary>
		/// While false, Update leaves the end arrows as ArcanaPageNumSet set them.
		/// </summary>
		private bool can_update_end_arrow_button = false;							// 矢印ボタンを更新するかどうか

		#endregion

		#region Public methods.

		#region Enter.

		// 初期化処理
		public void Initialize(int suit, ListSelect.SelectArcanaType arcana_type, ArcanaBook arcana_book)
		{
			// Pushes an input layer that BackButtonDelegate pops when leaving the screen.
			GameSystem.button_controller.NextLayer();       // ボタンコントローラーを一つ下げる
			arcana_type_ = arcana_type;                     // 小アルカナの種類
			arcana_book_ = arcana_book;
			detile_depth_ = depth_panel_.detile_.depth;
			lock_button_.gameObject.SetActive(true);
			lock_button_.SetDelegate(DispLockButton);
			in_arcana_book_ = true;
			can_update_end_arrow_button = false;
			// データ取得
			ArcanaData arcana_data = GameSystem.arcana_manager.arcana_list[suit] as ArcanaData;
			arcana_data_ = arcana_data;
			// Must be known before the page count, layout and the zoom delegate loop below, all of
			// which start from this rank.
			arcana_min_rank_ = GameSystem.arcana_manager.GetMinRank(arcana_data_.id);
			// 表示アクティブ
			ArcanaDetileActive(true);
			zoom_obj_.zoom_base_obj_.SetActive(false);  // Zoom用のオブジェクトのアクティブを切る
			// PageNum設定
			ArcanaPageNumSet();
			// 基本データ設定
			ArcanaDataSet();
			// 回転開始
			back_rotation_.RotationStart();
			// テクスチャ読み込み
			StartCoroutine(Load());
			// Zoomのデリゲート
			for (int i = arcana_min_rank_; i < zoom_button_list_.Count; ++i)
			{
				// return_flag carries the rank, so ArcanaZoomButton receives it as flag and
				// indexes ui_tex_ with it; buttons below the minimum rank get no delegate.
				zoom_button_list_[i].return_flag = i;
				zoom_button_list_[i].SetDelegate(ArcanaZoomButton);
			}
			// 画像をタップしたら出るオブジェクトのデリゲード
			zoom_obj_.zoom_close_button_.SetDelegate(ArcanaZoomClose);
			// 戻るボタン
			back_button_.SetDelegate(BackButtonDelegate);
			// ボタンにカーブアニメーションの初期位置設定
			back_button_curve_.transform.localPosition = new Vector3(-390.0f, 1.0f, 0.0f);
			// アニメーション開始
			back_button_curve_.StartAnimation(0);
			//天蓋
			GameSystem.header.BackButtonAnimation(false, BackButtonAnimationEnd);

			// ロックボタン
			if (arcana_data_.dispRank == view_arcana_rank_ + 1)
				lock_button_sprite_.spriteName = "arcana_on";
			else if (arcana_data_.dispRank == 0 || arcana_data_.dispRank != view_arcana_rank_ + 1)
				lock_button_sprite_.spriteName = "arcana_off";

			// アルカナへの訪問印消去
			StartCoroutine(ClearNewEvolveApi());

			// Update starts toggling end arrows only after this 0.2 second wait; until then the
			// initial arrow state from ArcanaPageNumSet holds.
			StartCoroutine(SetCanUpdateEndArrowButton(true));
		}
		/// <summary>
		/// 初期化処理
		/// AI-Q絆合成の際に呼ぶ
		/// </summary>
		public void ArcanaDetileViewActve(
			ArcanaData arcana_data,
			UI.ButtonTemplate.DelegateFlag back_delegate,
			int panel_depth,
			int sort_order = 0)
		{
			// データ取得
			arcana_data_ = arcana_data as ArcanaData;
			arcana_min_rank_ = GameSystem.arcana_manager.GetMinRank(arcana_data_.id);
			// Suit 56 and above is treated as SpMinor, which selects the 920 grid cell and texture
			// size; lower suits use Minor's 740 cell and 720 texture.
			if (arcana_data_.suit >= 56)
			{
				arcana_type_ = ListSelect.SelectArcanaType.SpMinor;             // 小アルカナの種類
			}
			else
			{
				arcana_type_ = ListSelect.SelectArcanaType.Minor;               // 小アルカナの種類
			}
			// Stored so ArcanaZoomView can put the black fade at detile_depth_ + 7, above the rank
			// text panels (+5) and below the zoom panel (+8).
			detile_depth_ = panel_depth;
			// 各パネルにdepthを設定する
			depth_panel_.detile_.depth = panel_depth;                           // ArcanaBookDetileView
			// The offsets keep header and name (+3) over both scroll panels (+2), and the status
			// back (+4) over all of them.
			depth_panel_.arcana_header_.depth = panel_depth + 3;                // Top
			depth_panel_.arcana_name_.depth = panel_depth + 3;                  // Bottom
			depth_panel_.detile_scroll_.depth = panel_depth + 2;                // ScrollBase
			depth_panel_.text_back_.depth = panel_depth + 4;                    // ArcanaStatus
			depth_panel_.scroll_base_.depth = panel_depth + 2;                  // ScrollView

			// sort_orderをセットする
			sort_order_ = sort_order;
			// Every panel shares one sortingOrder, so depth alone orders them within it.
			depth_panel_.detile_.sortingOrder = sort_order;                     // ArcanaBookDetileView
			depth_panel_.arcana_header_.sortingOrder = sort_order;              // Top
			depth_panel_.arcana_name_.sortingOrder = sort_order;                // Bottom
			depth_panel_.detile_scroll_.sortingOrder = sort_order;              // ScrollBase
			depth_panel_.text_back_.sortingOrder = sort_order;                  // ArcanaStatus
			depth_panel_.scroll_base_.sortingOrder = sort_order;                // ScrollView
			// On this path the lock button and the in-book print calls are off, and end arrows
			// update at once without the delay that Initialize uses.
			lock_button_.gameObject.SetActive(false);
			in_arcana_book_ = false;
			can_update_end_arrow_button = true;
			// ランク別テキスト
			for (int i = arcana_min_rank_; i < depth_panel_.arcana_text_list_.Length; ++i)
			{
				// Rank text panels at +5 sit above the status back (+4) but below the fade (+7)
				// that zoom opens.
				depth_panel_.arcana_text_list_[i].depth = panel_depth + 5;
				depth_panel_.arcana_text_list_[i].sortingOrder = sort_order;
			}
			// At +8 the zoom panel stays above the +7 fade.
			zoom_obj_.zoom_panel_.depth = panel_depth + 8;
			zoom_obj_.zoom_panel_.sortingOrder = sort_order;
			// 表示アクティブ
			ArcanaDetileActive(true);
			zoom_obj_.zoom_base_obj_.SetActive(false);  // Zoom用のオブジェクトのアクティブを切る
			// PageNum設定
			ArcanaPageNumSet();
			// 基本データ設定
			ArcanaDataSet();
			// 回転開始
			back_rotation_.RotationStart();
			// テクスチャ読み込み
			StartCoroutine(Load());
			// Zoomのデリゲート
			for (int i = arcana_min_rank_; i < zoom_button_list_.Count; ++i)
			{
				zoom_button_list_[i].return_flag = i;
				zoom_button_list_[i].SetDelegate(ArcanaZoomButton);
			}
			// 戻るボタンリセット
			back_button_delegate_ = back_delegate;
			// 画像をタップしたら出るオブジェクトのデリゲード
			zoom_obj_.zoom_close_button_.SetDelegate(ArcanaZoomClose);
			// 戻るボタン
			back_button_.SetDelegate(BackButtonSaveDelegate);
			// Points the Android back key at the back button's OnClick right away on this path.
			android_back_key_.SetSendMessageObject(back_button_.gameObject, "OnClick");
			// ボタンにカーブアニメーションの初期位置設定
			back_button_curve_.transform.localPosition = new Vector3(-390.0f, 1.0f, 0.0f);
			// アニメーション開始
			back_button_curve_.StartAnimation(0);
			//天蓋
			GameSystem.header.BackButtonAnimation(false, BackButtonAnimationEnd);
		}

		/// <summary>
		/// Started by Initialize; sets can_update_end_arrow_button only after a 0.2 second wait.
		/// </summary>
		IEnumerator SetCanUpdateEndArrowButton(bool flag)
		{
			yield return new WaitForSeconds(0.2f);

			can_update_end_arrow_button = flag;
		}

		#endregion
		#region Exit.

		// アクキー表示用
		public void ArcanaDetileActive(bool active)
		{
			// Deactivating triggers OnDisable, which clears textures, labels and scroll state.
			gameObject.SetActive(active);
		}

		// 戻るボタンデリゲード(テクスチャ破棄しない)
		void BackButtonSaveDelegate(int flag)
		{
			// Returns the page arrows to their rest positions and detaches the Android back key
			// before handing control to the caller's delegate; the loaded textures are kept.
			page_num_list_.left_arrow.transform.localPosition = new Vector3(-216.0f, -400.0f, 0.0f);
			page_num_list_.right_arrow.transform.localPosition = new Vector3(216.0f, -400.0f, 0.0f);
			android_back_key_.SetSendMessageObject(null, "OnClick");
			back_button_delegate_.Invoke(0);
		}
		/// <summary>
		/// 戻るボタンのアニメーション終了後
		/// </summary>
		void BackButtonAnimationEnd()
		{
			// Used as the header back-button animation callback; it reattaches the Android back
			// key to this screen's back button.
			android_back_key_.SetSendMessageObject(back_button_.gameObject, "OnClick");
		}

		// アルカナへの訪問印を消去する
		IEnumerator ClearNewEvolveApi()
		{
			// Sends this arcana's id to the server as visited, with input blocked while the
			// request runs.
			API.ClearNewEvolveAPI api = new API.ClearNewEvolveAPI(this);
			API.ClearNewEvolveAPI.PostParam post_param = new API.ClearNewEvolveAPI.PostParam();
			post_param.arcanaId = arcana_data_.id;
			api.SetPostParam(post_param);
			//ボタン受付中断
			GameSystem.button_controller.NextLayer();
			//通信開始
			yield return StartCoroutine(api.RequestToPost());
			//ボタン受付再開
			GameSystem.button_controller.BackLayer();

			// A response body wins over error data; with neither, -1 stands for no reply.
			int error_code = 0;
			if (api.data != null)
			{
				error_code = api.data.code;
			}
			else if (api.error_data != null)
			{
				error_code = api.error_data.code;
			}
			else
			{
				// timeoutだと思うが...
				error_code = -1;
			}
			
			if (error_code == 0)
			{
				// On success the new and evolve flags on the shared manager entry are cleared,
				// then the daily print scene runs with input blocked until it reports is_end.
				GameSystem.arcana_manager.arcana_list[arcana_data_.suit].isEvolve = 0;
				GameSystem.arcana_manager.arcana_list[arcana_data_.suit].isNew = 0;
			}
			// エラー
			else if (error_code == -1)
			{
				// For -1 the popup's button re-runs this coroutine; for any other code it leaves
				// the screen through BackButtonDelegate.
				API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, ClearNewErrorCodeButton);
				yield break;
			}
			else
			{
				API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, ClearNewErrorButton);
				yield break;
			}

			GameSystem.button_controller.NextLayer();
			GameSystem.daily_print.InScene();
			while (!GameSystem.daily_print.is_end)
				yield return null;
			GameSystem.button_controller.BackLayer();
		}
		// エラーコート表示ボタン
		void ClearNewErrorCodeButton(int flag)
		{
			StartCoroutine(ClearNewEvolveApi());
		}
		// エラー表示ボタン
		void ClearNewErrorButton(int flag)
		{
			BackButtonDelegate(0);
		}
		// 戻るボタンデリゲード
		void BackButtonDelegate(int flag)
		{
			// 戻るボタンコントローラーを戻す
			GameSystem.button_controller.BackLayer();
			// Layer order: pop the layer pushed by Initialize, then push a new one that blocks
			// input during the exit animation; WaitBackButton pops that one.
			android_back_key_.SetSendMessageObject(null, "OnClick");
			// ボタンコントローラーを次に進める
			GameSystem.button_controller.NextLayer();
			// 戻るボタンのアニメーション開始
			back_button_curve_.StartAnimation(1, WaitBackButton);
		}
		// 画面遷移待ち
		void WaitBackButton()
		{
			// After the exit animation, arrows are reset, header and launcher return, the list is
			// shown and the book's detail view is deactivated.
			page_num_list_.left_arrow.transform.localPosition = new Vector3(-216.0f, -400.0f, 0.0f);
			page_num_list_.right_arrow.transform.localPosition = new Vector3(216.0f, -400.0f, 0.0f);

			GameSystem.button_controller.BackLayer();

			GameSystem.header.HeaderActiveNonDisable(true);
			GameSystem.launcher.LauncherActiveNonDisable(true);

			arcana_book_.ArcanaListActive(true);                                    // 小アルカナ一覧オブジェクトのアクティブを戻す

			arcana_book_.arcana_detile_view.ArcanaDetileActive(false);              // アルカナの詳細オブジェクトのアクティブを切る

			GameSystem.header.BackButtonAnimation(true);
			// Only Minor and SpMinor get a card list reactivated and reset; other types restore no
			// list here.
			switch (arcana_type_)
			{
				case ListSelect.SelectArcanaType.Minor:
					arcana_book_.arcana_card_list.ArcanaCardListActive(ListSelect.SelectArcanaType.Minor);      // 小アルカナ一覧カードリストオブジェクトのアクティブを戻す
					arcana_book_.arcana_card_list.minor_arcana_list.ArcanaCardReset();                          // カードの座標をリセットする
					break;
				case ListSelect.SelectArcanaType.SpMinor:
					arcana_book_.arcana_card_list.ArcanaCardListActive(ListSelect.SelectArcanaType.SpMinor);    // 小アルカナ一覧カードリストオブジェクトのアクティブを戻す
					arcana_book_.arcana_card_list.sp_minor_arcana_list.ArcanaCardReset();                       // カードの座標をリセットする
					break;
				default:
					break;
			}
		}

		#endregion

		#endregion

		#region Page & Arrow method.

		/// <summary>
		/// ページ数計算等を統一させるためにメソッドを追加した
		/// 全ての表示可能ランクが個別に定義されているかどうか
		/// </summary>
		bool IsExistAllDispRank(ArcanaData arcana_data)
		{
			// True when allDispRank lists explicit one-based ranks; every page helper then walks
			// that list instead of the continuous range from arcana_min_rank_ to rank.
			if (arcana_data.allDispRank != null && arcana_data.allDispRank.Any())
				return true;
			else
				return false;
		}

		/// <summary>
		/// トータルのページ数(最低から最大まで)
		/// </summary>
		int GetTotalPageNum(ArcanaData arcana_data, int arcana_min_rank)
		{
			// Example: allDispRank {1,3,5} gives 3 pages; without it, rank 5 and min rank 2 give 5
			// + 1 - 2 = 4 pages.
			if (IsExistAllDispRank(arcana_data))
				return arcana_data.allDispRank.Count;
			else
				return arcana_data_.rank + 1 - arcana_min_rank_;
		}
		/// <summary>
		/// 最大表示可能ランク
		/// </summary>
		int GetArcanaEndViewRank(ArcanaData arcana_data)
		{
			// Converts the last listed one-based rank to zero-based, so {1,3,5} gives 4; otherwise
			// the unlocked rank itself is the end.
			if (IsExistAllDispRank(arcana_data))
				return arcana_data.allDispRank.Last() - 1;
			else
				return arcana_data.rank;
		}
		/// <summary>
		/// 指定のランクが表示可能かどうか
		/// </summary>
		bool CanDispRank(ArcanaData arcana_data, int rank)
		{
			// With allDispRank {1,3,5}, only ranks 0, 2 and 4 are displayable; without it, every
			// rank up to arcana_data.rank is.
			if (IsExistAllDispRank(arcana_data))
				return arcana_data.allDispRank.Contains(rank + 1);
			else
				return rank <= arcana_data.rank;
		}

		/// <summary>
		/// ランクから所属するindexを取得する
		/// allDispRankが無い場合は0を返す仕様ですので注意
		/// </summary>
		int GetAllDispRankIndexByViewRank(ArcanaData arcana_data, int view_rank)
		{
			if (IsExistAllDispRank(arcana_data))
			{
				// View rank 2 looks up 3 and gets index 1; a rank missing from the list logs a
				// warning and falls back to index 0, the first page.
				int index = arcana_data.allDispRank.IndexOf(view_rank + 1);
				if (index < 0)
				{
					Debug.LogWarningFormat("Invalid data in allDispRank : {0}.", view_rank);
					return 0;
				}
				return index;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// ランクから現在のページ番号を取得する
		/// </summary>
		int GetPageNumByViewRank(ArcanaData arcana_data, int view_rank)
		{
			// Zero-based page index: the list index when allDispRank exists, else the offset from
			// the minimum rank (view 3 with min 2 gives page 1).
			if (IsExistAllDispRank(arcana_data))
				return GetAllDispRankIndexByViewRank(arcana_data, view_rank);
			else
				return view_rank - arcana_min_rank_;
		}

		/// <summary>
		/// 左側に表示するページを取得する
		/// </summary>
		int GetLeftPageRank(ArcanaData arcana_data, int view_rank)
		{
			if (IsExistAllDispRank(arcana_data))
			{
				// Steps one entry back and clamps at the first: with {1,3,5} and view rank 2,
				// index 1 becomes 0 and rank 0 is returned.
				int page = GetAllDispRankIndexByViewRank(arcana_data, view_rank);
				page = Mathf.Max(page - 1, 0);
				return arcana_data.allDispRank[page] - 1;
			}
			else
			{
				// Without allDispRank, the left arrow stops at arcana_min_rank_.
				return Mathf.Max(view_rank - 1, arcana_min_rank_);
			}
		}

		// 右側に表示するページを取得する
		int GetRightPageRank(ArcanaData arcana_data, int view_rank)
		{
			if (IsExistAllDispRank(arcana_data))
			{
				// With {1,3,5} and view rank 2, index 1 becomes 2 and rank 4 is returned; at the
				// last entry the index stays put.
				int page = GetAllDispRankIndexByViewRank(arcana_data, view_rank);
				page = Mathf.Min(page + 1, arcana_data.allDispRank.Count - 1);
				return arcana_data.allDispRank[page] - 1;
			}
			else
			{
				// Without allDispRank, the right arrow is capped at the unlocked rank and at
				// view_max_no_ (8).
				return Mathf.Min(view_rank + 1, arcana_data.rank, view_max_no_);
			}
		}

		// ページ番号設定
		void ArcanaPageNumSet()
		{
			int page_num = GetTotalPageNum(arcana_data_, arcana_min_rank_);

			page_num_list_.Initialize(page_num);
			// A single page (unlocked rank not above the minimum) hides both arrow sets and shows
			// page 0.
			if (arcana_data_.rank <= arcana_min_rank_)
			{
				page_num_list_.SetArrowViewActive(false);   //矢印は非表示
				end_arrow_obj_.left_arrow_obj_.SetActive(false);
				end_arrow_obj_.right_arrow_obj_.SetActive(false);
				page_num_list_.SetPageNum(0, false);
			}
			else
			{
				page_num_list_.SetArrowViewActive(true);    //矢印は表示する
				page_num_list_.SetArrowDelegate(LeftArrowButton, RightArrowButton);

				// Starts on the last page because ArcanaDataSet opens the view at the end rank, so
				// only the end-left arrow is shown.
				page_num_list_.SetPageNum(page_num - 1, false);     // ページ番号を設置
				end_arrow_obj_.left_arrow_obj_.SetActive(true);
				end_arrow_obj_.right_arrow_obj_.SetActive(false);
				end_arrow_obj_.left_arrow_button_.SetDelegate(EndLeftArrowButton);
				end_arrow_obj_.right_arrow_button_.SetDelegate(EndRightArrowButton);
			}
		}

		#endregion

		#region Arcana data set method.

		// アルカナ全体情報設定
		void ArcanaDataSet()
		{
			// アルカナ情報更新(大アルカナ)
			arcana_status_hed_.Initialize(arcana_data_, true);

			arcana_status_detile_.SetArcanaStatusData(arcana_data_);

			// 表示中のランクは最大解放中のランク
			view_arcana_rank_ = GetArcanaEndViewRank(arcana_data_);

			// view_arcana_rank_ is set first so the degree, rank and lock sprite match it;
			// ArcanaViewSet then lays out the pages.
			RedisplayArcanaView();
			// アルカナとアルカナ情報表示
			ArcanaViewSet();
		}
		// アルカナの説明文表示設定
		void ArcanaDescriptionSet()
		{
			// ランク別説明文設定
			for (int i = arcana_min_rank_; i < GetArcanaEndViewRank(arcana_data_) + 1; ++i)
			{
				// 前に未解放の説明文を破棄する
				if (!CanDispRank(arcana_data_, i))
				{
					// Only ranks from the minimum to the end rank are touched; labels of ranks
					// that cannot be displayed are blanked.
					description_label_[i].text = string.Empty;
				}
				else
				{
					description_label_[i].text = GameSystem.arcana_manager.GetDescription(arcana_data_.suit, i);
				}
			}
		}

		// ロード
		IEnumerator Load()
		{
			// 初期化
			arcana_texture_list_.Clear();

			// ロード中
			yield return StartCoroutine(LoadTextureList());

			// テキストロード
			ArcanaDescriptionSet();

			// 画像ロード
			ArcanaTextureSet();
		}
		// テクスチャ読み込み(アルカナ最上位から)
		IEnumerator LoadTextureList()
		{
			// Names come in rank order from arcana_min_rank_, one per rank, with empty names for
			// gaps.
			List<string> sprite_name_list = ArcanaSpriteNameList();
			for (int idx = 0; idx < sprite_name_list.Count; ++idx)
			{
				// Each pass re-centres the scroll on the end rank's page.
				center_child_.CenterOn(arcana_rank_trans_[GetArcanaEndViewRank(arcana_data_)]);
				// The placeholder is added before any skip, so index idx always matches
				// sprite_name_list[idx]; LoadImage later resizes it to the decoded image.
				Texture2D arcana_tex_ = new Texture2D(0, 0, TextureFormat.RGBA32, false);
				arcana_texture_list_.Add(arcana_tex_);

				if (string.IsNullOrEmpty(sprite_name_list[idx]))
					continue;

				// After loading, binder.load_files is read by name; a missing key logs an error
				// and leaves the empty placeholder.
				yield return StartCoroutine(GameSystem.binder.LoadFile(this, sprite_name_list[idx]));
				if (!GameSystem.binder.load_files.ContainsKey(sprite_name_list[idx]))
				{
					Debug.LogError(string.Format("Failed to load file({0})", sprite_name_list[idx]));
					continue;
				}
				arcana_texture_list_[idx].LoadImage(GameSystem.binder.load_files[sprite_name_list[idx]]);
				// The second argument makes the texture no longer readable from script once
				// uploaded.
				arcana_texture_list_[idx].Apply(true, true);
			}
		}
		/// <summary>
		/// テクスチャのMemory領域を開放
		/// </summary>
		void DestroyTextures()
		{
			for (int idx = 0; idx < arcana_texture_list_.Count; ++idx)
			{
				// Destroy frees each texture; this runs from DestroyData, while OnDisable only
				// clears the list.
				Destroy(arcana_texture_list_[idx]);
				arcana_texture_list_[idx] = null;
			}
			arcana_texture_list_.Clear();
		}

		#endregion

		#region About arcana view update method.
		// 初期化
		void OnDesableReset()
		{
			// Resets everything Load and the layout filled, so the next entry starts from page 1
			// with empty textures and labels.
			Resources.UnloadUnusedAssets();                                         //  メモリ解放
			scroll_view_.ResetPosition();                                           // ScrollViewの座標を戻す
			page_num_list_.ResetPageCount();                                        // ページ番号を1に戻す

			for (int idx = 0; idx < ui_tex_.Length; ++idx)
				ui_tex_[idx].mainTexture = null;                                    // テクスチャリセット

			zoom_obj_.zoom_texture_.mainTexture = null;                             // テクスチャリセット

			for (int i = 0; i < description_label_.Length; ++i)
				description_label_[i].text = string.Empty;                           // テキストリセット

			arcana_texture_list_.Clear();
		}
		// 非表示時にリセットする
		void OnDisable()
		{
			// Runs whenever the view is deactivated, including through ArcanaDetileActive(false).
			OnDesableReset();
		}

		/// <summary>
		/// Start runs once on the first activation, so the onCenter hook is wired a single time.
		/// </summary>
		void Start()
		{
			// UICenterOnChildのdelegate設定
			center_child_.onCenter = OnCenter;
		}
		// 中心にあるオブジェクト
		void OnCenter(GameObject go)
		{
			// The centred child's name is its rank, and int.Parse throws if a name is not an
			// integer; re-centring on the same rank changes nothing.
			if (view_arcana_rank_ != int.Parse(go.name))            // 現在開いているランクとnameを比較してtrueなら関数を実行する
			{
				view_arcana_rank_ = int.Parse(go.name);             // 現在開いているランクを代入する										

				// ページ番号の設定
				page_num_list_.SetPageNum(GetPageNumByViewRank(arcana_data_, view_arcana_rank_), false);

				RedisplayArcanaView();
			}
		}

		// アルカナ状態確認
		void RedisplayArcanaView()
		{
			ArcanaViewDegreeSet();                                                  // 閲覧中のアルカナの度数設定
			ArcanaViewRankSet();                                                    // 閲覧中のアルカナのランク設定

			// dispRank is one-based with 0 meaning no lock; the sprite is on only when it equals
			// the viewed rank + 1, and every other value shows it off.
			if (arcana_data_.dispRank == view_arcana_rank_ + 1)
				lock_button_sprite_.spriteName = "arcana_on";
			else if (arcana_data_.dispRank == 0 || arcana_data_.dispRank != view_arcana_rank_ + 1)
				lock_button_sprite_.spriteName = "arcana_off";
		}
		// 閲覧中のアルカナの度数設定
		void ArcanaViewDegreeSet()
		{
			string degree_str = GameSystem.arcana_manager.GetDegree(arcana_data_.suit, view_arcana_rank_);
			arcana_status_detile_.ArcanaDegreeSet(degree_str);
		}
		// 閲覧中のアルカナのランク設定
		void ArcanaViewRankSet()
		{
			arcana_status_detile_.ArcanaRankSet(view_arcana_rank_);
		}
		// アルカナのスプライト名取得
		List<string> ArcanaSpriteNameList()
		{
			List<string> sprite_name_list = new List<string>();
			string sprite_name = string.Empty;

			// アルカナテクスチャリスト設定
			for (int i = arcana_min_rank_; i < GetArcanaEndViewRank(arcana_data_) + 1; ++i)
			{
				if (!CanDispRank(arcana_data_, i))
				{
					sprite_name_list.Add(string.Empty);
					continue;
				}
				// The ID is looked up by suit and rank, then mapped to the sprite file name.
				int id = GameSystem.arcana_manager.GetID(arcana_data_.suit, i, null);
				sprite_name = GameSystem.arcana_manager.GetArcanaUpSpriteName(id);
				sprite_name_list.Add(sprite_name);
			}
			return sprite_name_list;
		}
		// アルカナテクスチャのセット
		void ArcanaTextureSet()
		{
			// rank counts loop passes from 0, so it indexes arcana_texture_list_ at i -
			// arcana_min_rank_; with min rank 1, rank 1 uses entry 0.
			int rank = 0;
			for (int i = arcana_min_rank_; i < GetArcanaEndViewRank(arcana_data_) + 1; ++i)
			{
				if (CanDispRank(arcana_data_, i))
				{
					ui_tex_[i].mainTexture = arcana_texture_list_[rank];
					// 大アルカナ
					if (arcana_type_ == ListSelect.SelectArcanaType.Minor)
					{
						// Minor uses 720 textures in 740 cells and SpMinor uses 920 for both; any
						// other type keeps its current size.
						ui_tex_[i].SetDimensions(720, 720);
					}
					// 主級大アルカナ
					else if (arcana_type_ == ListSelect.SelectArcanaType.SpMinor)
					{
						ui_tex_[i].SetDimensions(920, 920);
					}
				}
				rank++;													// 次の度数へ
			}
		}

		// アルカナ情報設定(座標設定)
		void ArcanaViewSet()
		{
			// 初期化
			for (int idx = 0; idx < arcana_rank_trans_.Length; ++idx)
			{
				// The first pass parks every rank page hidden under the non-view parent, so the
				// second pass starts from a known state.
				arcana_rank_trans_[idx].parent = non_view_arcana_trans_;      // 未解放オブジェクトの親ゲームオブジェクトの子にする
				arcana_rank_trans_[idx].gameObject.SetActive(false);          // アクティブを切る
			}

			// 表示
			for (int idx = 0; idx < arcana_rank_trans_.Length; ++idx)
			{
				// Shown pages move under scroll_base_trans_ for the grid; with min rank 2, indices
				// 0 and 1 stay parked, and a negative min rank matches neither branch and leaves
				// all pages hidden.
				if (arcana_min_rank_ == 0)
				{
					if (!CanDispRank(arcana_data_, idx))
					{
						arcana_rank_trans_[idx].parent = non_view_arcana_trans_;  // 未解放オブジェクトの親ゲームオブジェクトの子にする
						arcana_rank_trans_[idx].gameObject.SetActive(false);      // アクティブを切る
					}
					else
					{
						arcana_rank_trans_[idx].parent = scroll_base_trans_;      // ScrollBaseの子にする
						arcana_rank_trans_[idx].gameObject.SetActive(true);       // アクティブにする
					}
				}
				else if (arcana_min_rank_ >= 1)
				{
					if (idx <= arcana_min_rank_ - 1 || !CanDispRank(arcana_data_, idx))
					{
						arcana_rank_trans_[idx].parent = non_view_arcana_trans_;  // 未解放オブジェクトの親ゲームオブジェクトの子にする
						arcana_rank_trans_[idx].gameObject.SetActive(false);      // アクティブを切る
					}
					else
					{
						arcana_rank_trans_[idx].parent = scroll_base_trans_;      // ScrollBaseの子にする
						arcana_rank_trans_[idx].gameObject.SetActive(true);       // アクティブにする
					}
				}
			}

			// 大アルカナ
			if (arcana_type_ == ListSelect.SelectArcanaType.Minor)
			{
				grid_.cellWidth = 740.0f;
			}
			// 主級大アルカナ
			else if (arcana_type_ == ListSelect.SelectArcanaType.SpMinor)
			{
				grid_.cellWidth = 920.0f;
			}
			// Repositions after reparenting so the grid spaces the moved children at the new
			// cellWidth.
			grid_.Reposition();                                                   // 座標更新
		}

		#endregion

		#region Arrow button delegate.

		// 左矢印ボタンのデリゲード
		void LeftArrowButton(int flag)
		{
			// The arrows centre on a rank's transform; OnCenter then updates the view rank and
			// page number.
			center_child_.CenterOn(arcana_rank_trans_[GetLeftPageRank(arcana_data_, view_arcana_rank_)]);
		}
		// 右矢印ボタンのデリゲード
		void RightArrowButton(int flag)
		{
			center_child_.CenterOn(arcana_rank_trans_[GetRightPageRank(arcana_data_, view_arcana_rank_)]);
		}

		// 末端の左矢印ボタンのデリゲード(最低のランクへ)
		void EndLeftArrowButton(int flag)
		{
			// Jumps straight to the first page; Update shows the opposite end arrow once OnCenter
			// changes the view rank.
			center_child_.CenterOn(arcana_rank_trans_[arcana_min_rank_]);
			end_arrow_obj_.left_arrow_obj_.SetActive(false);                        // 末端の左矢印ボタンのオブジェクトを非表示にする
		}
		// 末端の右矢印ボタンのデリゲード(最大表示ランクへ)
		void EndRightArrowButton(int flag)
		{
			center_child_.CenterOn(arcana_rank_trans_[GetArcanaEndViewRank(arcana_data_)]);
			end_arrow_obj_.right_arrow_obj_.SetActive(false);                       // 末端の右矢印ボタンのオブジェクトを非表示にする
		}

		#endregion

		#region About expansion method.

		// 画像をタップした時の拡大表示
		void ArcanaZoomButton(int flag)
		{
			// Ignores taps during a drag, on pages without a texture, or while the daily print
			// scene runs; flag is the rank taken from return_flag.
			if (scroll_view_.isDragging || ui_tex_[flag].mainTexture == null || !GameSystem.daily_print.is_end)
				return;

			StartCoroutine(PrintClearZoom(flag));			
		}
		/// <summary>
		/// AI-Q印刷　→　拡大表示
		/// </summary>
		private IEnumerator PrintClearZoom(int flag)
		{
			//ボタン受付中断
			GameSystem.button_controller.NextLayer();
			// Pushes a layer that ArcanaZoomClose pops; inside the book, a print clear request
			// runs before the zoom opens.
			if (in_arcana_book_)
				yield return StartCoroutine(GameSystem.daily_print.PrintClearApi(31));
			zoom_obj_.zoom_texture_.mainTexture = ui_tex_[flag].mainTexture;			// テクスチャを代入する
			ArcanaZoomView();
		}

		// アルカナの拡大画像表示
		void ArcanaZoomView()
		{
			// オブジェクトの位置を設定する
			zoom_obj_.zoom_base_obj_.transform.localPosition = Vector3.zero;
			// ScrollViewとScrollObjectの座標を戻す
			zoom_obj_.zoom_panel_.clipOffset = Vector2.zero;
			// The zoom scroll is centred before showing, then rank pages, description and status
			// are hidden and a black fade opens at detile_depth_ + 7 with sort_order_.
			zoom_obj_.zoom_scroll_view_.SetDragAmount(0.5f, 0.5f, false);
			// 全ての個別アルカナ非表示
			for (int idx = arcana_min_rank_; idx < GetArcanaEndViewRank(arcana_data_) + 1; ++idx)
				arcana_rank_trans_[idx].gameObject.SetActive(false);
			// 説明文非表示
			description_back_obj_.SetActive(false);
			// アルカナステータス非表示
			arcana_status_obj_.SetActive(false);
			// 後ろ画面暗転
			GameSystem.fade_controller.BackOn(UI.FadeController.BackType.kBlack, 0,
										      detile_depth_ + 7, 0.7f,
			                                  sort_order_);
			// ズームオブジェクト表示
			zoom_obj_.zoom_base_obj_.SetActive(true);
		}
		// アルカナの拡大画像を閉じる
		void ArcanaZoomClose(int flag)
		{
			// 戻る
			GameSystem.button_controller.BackLayer();
			// 後ろ画面暗転
			GameSystem.fade_controller.BackOff(UI.FadeController.BackType.kBlack);
			// オブジェクトの位置を設定する
			zoom_obj_.zoom_base_obj_.SetActive(false);
			// 全ての個別アルカナ表示(解放のみ)
			for (int idx = arcana_min_rank_; idx < GetArcanaEndViewRank(arcana_data_) + 1; ++idx)
			{
				// Only displayable ranks come back, matching what ArcanaViewSet activated.
				if (!CanDispRank(arcana_data_, idx))
					continue;
				arcana_rank_trans_[idx].gameObject.SetActive(true);
			}
			description_back_obj_.SetActive(true);
			arcana_status_obj_.SetActive(true);

			// オブジェクトの位置を設定する
			zoom_obj_.zoom_base_obj_.transform.localPosition = Vector3.zero;
			// ScrollViewとScrollObjectの座標を戻す
			zoom_obj_.zoom_panel_.clipOffset = Vector2.zero;
			zoom_obj_.zoom_scroll_view_.SetDragAmount(0.5f, 0.5f, false);
			// Only inside the book does the daily print scene run after closing, with input
			// blocked until it ends.
			if (in_arcana_book_)
				StartCoroutine(ZoomPrintCheck());
		}
		/// <summary>
		/// ズーム表示後の印刷確認処理
		/// </summary>
		private IEnumerator ZoomPrintCheck()
		{
			GameSystem.button_controller.NextLayer();
			GameSystem.daily_print.InScene();
			while (!GameSystem.daily_print.is_end)
				yield return null;
			GameSystem.button_controller.BackLayer();
		}

		#endregion

		#region Update only method.
		// 更新中の行動
		// 矢印ボタンのアクティブの更新
		void EndArrowButtonSet()
		{
			// Runs every frame through Update; nothing changes before the delay flag is set or
			// when there is only one page.
			if (!can_update_end_arrow_button)
				return;

			if (arcana_data_.rank == arcana_min_rank_)
				return;
			// At the minimum rank only the right end arrow shows, at the end rank only the left,
			// and in between both; activeSelf checks call SetActive only when the state changes.
			if (view_arcana_rank_ == arcana_min_rank_)       // 初期ランク
			{
				if (end_arrow_obj_.left_arrow_obj_.activeSelf)
				{
					end_arrow_obj_.left_arrow_obj_.SetActive(false);                // 末端の左矢印ボタンのオブジェクトを非表示にする
				}
				if (!end_arrow_obj_.right_arrow_obj_.activeSelf)
				{
					end_arrow_obj_.right_arrow_obj_.SetActive(true);                // 末端の右矢印ボタンのオブジェクトを表示にする
				}
			}
			else if (view_arcana_rank_ == GetArcanaEndViewRank(arcana_data_))      // 最大解放ランク
			{
				if (!end_arrow_obj_.left_arrow_obj_.activeSelf)
				{
					end_arrow_obj_.left_arrow_obj_.SetActive(true);                 // 末端の左矢印ボタンのオブジェクトを表示にする
				}
				if (end_arrow_obj_.right_arrow_obj_.activeSelf)
				{
					end_arrow_obj_.right_arrow_obj_.SetActive(false);               // 末端の右矢印ボタンのオブジェクトを非表示にする
				}
			}
			else                                                                // 表示できるランクよりも低いランク
			{
				if (!end_arrow_obj_.left_arrow_obj_.activeSelf)
				{
					end_arrow_obj_.left_arrow_obj_.SetActive(true);             // 末端の左矢印ボタンのオブジェクトを表示にする
				}
				if (!end_arrow_obj_.right_arrow_obj_.activeSelf)
				{
					end_arrow_obj_.right_arrow_obj_.SetActive(true);            // 末端の右矢印ボタンのオブジェクトを表示にする
				}
			}
		}

		/// <summary>
		/// ロックボタンのデリゲード
		/// </summary>
		/// <param name="flag"></param>
		void DispLockButton(int flag)
		{
			// Tapping while the viewed rank is the locked one sends 0 to unlock; any other case
			// locks the viewed rank as view + 1.
			if (arcana_data_.dispRank == view_arcana_rank_ + 1)
			{
				StartCoroutine(DispLockApi(0));
			}
			else if (arcana_data_.dispRank == 0 || arcana_data_.dispRank != view_arcana_rank_ + 1)
			{
				StartCoroutine(DispLockApi(view_arcana_rank_ + 1));
			}
		}
		/// <summary>
		/// 表示ランクのロック通信
		/// </summary>
		/// <param name="lock_rank"></param>
		/// <returns></returns>
		private IEnumerator DispLockApi(int lock_rank)
		{
			API.DispLockAPI api = new API.DispLockAPI(this);
			API.DispLockAPI.PostParam post_param = new API.DispLockAPI.PostParam();
			post_param.arcanaId = arcana_data_.id;
			post_param.dispRank = lock_rank;
			api.SetPostParam(post_param);
			//ボタン受付中断
			GameSystem.button_controller.NextLayer();
			//通信開始
			yield return StartCoroutine(api.RequestToPost());
			//ボタン受付再開
			GameSystem.button_controller.BackLayer();

			int error_code = 0;
			if (api.data != null)
			{
				error_code = api.data.code;
			}
			else if (api.error_data != null)
			{
				error_code = api.error_data.code;
			}
			else
			{
				// timeoutだと思うが...
				error_code = -1;
			}

			if (error_code == 0)
			{
				// On success the manager entry and the local data both take the new dispRank, then
				// the header card is refreshed.
				GameSystem.arcana_manager.arcana_list[arcana_data_.suit].dispRank = lock_rank;
				arcana_data_.dispRank = lock_rank;
				if (lock_rank > 0)
					lock_button_sprite_.spriteName = "arcana_on";
				else if (lock_rank == 0)
					lock_button_sprite_.spriteName = "arcana_off";

				arcana_status_hed_.ArcanaCardSet();
			}
			// エラー
			else if (error_code == -1)
			{
				// Only -1 offers a retry, which re-runs DispLockButton against the current view
				// rank; other codes just show the popup.
				API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, DispLockCodeError);
				yield break;
			}
			else
			{
				API.ErrorCodeList.ErrorCodePopup(error_code, 100, null);
				yield break;
			}

			// Inside the book, a print clear request and then the daily print scene follow, each
			// in its own input layer.
			if (in_arcana_book_)
			{
				GameSystem.button_controller.NextLayer();
				yield return StartCoroutine(GameSystem.daily_print.PrintClearApi(30));
				GameSystem.button_controller.BackLayer();

				GameSystem.button_controller.NextLayer();
				GameSystem.daily_print.InScene();
				while (!GameSystem.daily_print.is_end)
					yield return null;
				GameSystem.button_controller.BackLayer();
			}
		}
		/// <summary>
		/// リトライ用ボタン
		/// </summary>
		/// <param name="flag"></param>
		void DispLockCodeError(int flag)
		{
			DispLockButton(0);
		}

		void Update()
		{
			EndArrowButtonSet();
		}
		#endregion
		#region Destroy Instance Data.

		public void DestroyData()
		{
			// back_rotation_ is torn down once and set to null, so a second DestroyData skips it.
			if (back_rotation_ != null)
			{
				back_rotation_.OnDestroy();
				back_rotation_ = null;
			}

			DestroyTextures();

			// Delegates are cleared before the list is emptied; after this, any zoom delegate loop
			// runs over an empty list.
			for (int i = 0; i < zoom_button_list_.Count; ++i)
			{
				zoom_button_list_[i].DelegateClear();
			}
			zoom_button_list_.Clear();

			// Drops the references so this component no longer holds the objects they point to.
			arcana_data_ = null;                        // アルカナデータ(json読み込み済み、大アルカナ)
			arcana_status_hed_ = null;                  // アルカナヘッダー(大アルカナ)
			arcana_status_detile_ = null;               // ステータス表示(大アルカナ)
			ui_tex_ = null;                             // アルカナテクスチャ
			arcana_rank_trans_ = null;                  // 小アルカナ個別パネルの親
			scroll_base_trans_ = null;                  // ScrollBaseの親Transform
			non_view_arcana_trans_ = null;              // 非表示する場合の親Transform
			description_label_ = null;                  // 説明用テキスト
			back_button_ = null;                        // 戻るボタン
			center_child_ = null;                       // UICenterOnChild
			grid_ = null;                               // Grid
			scroll_view_ = null;                        // ScrollView
			page_num_list_ = null;                      // ページ番号リスト
			end_arrow_obj_ = null;                      // 端へ行くと出る矢印ボタン集
			zoom_obj_ = null;                           // 拡大表示オブジェクト集
			description_back_obj_ = null;               // 説明文ScrollViewの親
			arcana_status_obj_ = null;                  // アルカナステータス詳細オブジェクト
			depth_panel_ = null;                        // PanelList
			lock_button_ = null;                        // ロックボタン
			lock_button_sprite_ = null;                 // ロックボタンのSprite

			arcana_book_ = null;

		}
		#endregion
		#region serialize class.

		// Depth設定用クラス
		[System.Serializable]
		class DepthPanel
		{
			//各Panel
			public UIPanel detile_;					// ArcanaBookDetileView
			public UIPanel arcana_header_;			// Top
			public UIPanel arcana_name_;			// Bottom
			public UIPanel detile_scroll_;			// ScrollBase
			/// <summary>
			/// Indexed by rank; ArcanaDetileViewActve sets depth and sorting order only from
			/// arcana_min_rank_ upward.
			/// </summary>
			public UIPanel[] arcana_text_list_;		// 説明文
			public UIPanel text_back_;              // ArcanaStatus
			public UIPanel scroll_base_;			// ScrollView
		}

		// 座標が端に行くと表示する矢印のオブジェクト
		[System.Serializable]
		class EndArrowObj
		{
			/// <summary>
			/// The *_obj_ GameObjects are toggled for visibility, while the *_button_ templates
			/// receive the end-arrow delegates.
			/// </summary>
			public GameObject right_arrow_obj_;         // 右矢印オブジェクト
			public UI.ButtonTemplate right_arrow_button_;         // 右矢印ボタン

			public GameObject left_arrow_obj_;          // 左矢印オブジェクト
			public UI.ButtonTemplate left_arrow_button_;          // 左矢印ボタン
		}

		// ズーム表示時のオブジェクトクラス
		[System.Serializable]
		class ZoomObj
		{
			/// <summary>
			/// Each zoom open and close resets its clipOffset to zero; ArcanaDetileViewActve sets
			/// its depth to base + 8.
			/// </summary>
			public UIPanel zoom_panel_;                 // panel
			public UITexture zoom_texture_;             // テクスチャ
			public GameObject zoom_base_obj_;           // オブジェクト
			public UI.ButtonTemplate zoom_close_button_;          // 閉じるボタン
			public UIScrollView zoom_scroll_view_;      // UIScrollView
		}

		#endregion
	}
}
