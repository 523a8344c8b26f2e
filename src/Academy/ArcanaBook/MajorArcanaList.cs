/*
 * Shows the major arcana list screen: it builds pooled icons on first display, one per entry in
 * the cached major arcana list, and re-initializes them on every display so the NEW marks match
 * the current data. Each icon's button returns its arcana id, which opens the detail view for that
 * card. The header back button returns the icons to the pool and goes back to the arcana book
 * menu.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.UI;

namespace Academy.ArcanaBook
{
	/// <summary>
	/// 大アルカナ画面リスト.
	/// </summary>
	public class MajorArcanaList : MonoBehaviour
	{
		[SerializeField] Transform arcana_icon_;
		[SerializeField] ArcanaBook arcana_book_;
		[SerializeField] GameObject back_obj_;
		[SerializeField] UIScrollView arcana_scroll_view_;
		[SerializeField] UIGrid arcana_list_grid_;
		[SerializeField] Transform arcana_list_trans_;
		/// <summary>
		/// The pooled icon transforms, used for despawning; this list is cleared on back while the
		/// icon list is rebuilt on the next creation.
		/// </summary>
		private List<Transform> arcana_trans_list_ = new List<Transform>();
		private List<MajorArcanaIcon> arcana_icon_list_ = new List<MajorArcanaIcon>();

		/// <summary>
		/// 配置.
		/// </summary>
		public void CardListActive()
		{
			gameObject.SetActive(true);
			back_obj_.SetActive(true);

			// Icons are created only when none are spawned, which happens on first display and
			// after BackButton has despawned them.
			if (arcana_trans_list_.Count == 0) {
				ArcanaIconListCreate();
			}

			if (arcana_icon_list_.Count == 0) {
				return;
			}

			// Re-initializes every icon with its data and index; this relies on the list holding
			// no more entries than there were when the icons were built.
			for (int i=0; i<AppGameData.temporary.major_arcana_list.Count; ++i) {
				 arcana_icon_list_[i].Initialize(AppGameData.temporary.major_arcana_list[i], i, 0);
			}
		}

		/// <summary>
		/// 配置非有効化.
		/// </summary>
		public void MajorCardListNonActive()
		{
			// Called by the detail view once its movie is playing; it hides this list along with
			// the header and launcher, which WaitBackButton later restores.
			gameObject.SetActive(false);
			back_obj_.SetActive(false);
			GameSystem.header.HeaderActiveNonDisable(false);
			GameSystem.launcher.LauncherActiveNonDisable(false);
		}

		/// <summary>
		/// 有効時に呼ばれる関数.
		/// </summary>
		private void OnEnable()
		{
			// Each time the list is shown, the header back button is pointed at this list and the
			// title is set.
			GameSystem.header.SetBackButton(BackButton, 0);
			GameSystem.header.BackButtonAnimation(true, null);
			GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.MajorArcana);
		}

		/// <summary>
		/// 戻るボタン.
		/// </summary>
		/// <param name="flag">押下確認用フラグ.</param>
		private void BackButton(int flag)
		{
			GameSystem.header.BackButtonAnimation(false, null);
			// Icons go back to the pool before the list is hidden, so the next display spawns
			// fresh ones.
			ArcanaIconListDespown();
			gameObject.SetActive(false);
			back_obj_.SetActive(false);
			arcana_book_.list_select.ButtonListActive(true);

			GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ArcanaBook);
		}

		/// <summary>
		/// アルカナアイコンリスト作製.
		/// </summary>
		private void ArcanaIconListCreate()
		{
			arcana_icon_list_.Clear();

			// One icon per cached entry, with the index used as the suit number and style 0, so
			// index 5 shows sprite "suit_a_05".
			for (int j = 0; j < AppGameData.temporary.major_arcana_list.Count; j++) {
				Transform arcana = GameSystem.scene_controller.PoolObjectCreate(arcana_icon_);
				arcana.parent = arcana_list_trans_;
				arcana.localScale = Vector3.one;
				// Toggling off then on makes Unity run the icon's OnEnable even if the pool
				// returned it already active.
				arcana.gameObject.SetActive(false);
				arcana.gameObject.SetActive(true);
				arcana_trans_list_.Add(arcana);

				MajorArcanaIcon major_arcana_icon_ = arcana.GetComponent<MajorArcanaIcon>();
				major_arcana_icon_.Initialize(AppGameData.temporary.major_arcana_list[j], j, 0);
				arcana_icon_list_.Add(major_arcana_icon_);

				ButtonTemplate button = arcana.GetComponent<ButtonTemplate>();
				// The button's return flag is the arcana id, so ArcanaCardButton receives the id
				// (or -1 for an empty slot).
				button.return_flag = AppGameData.temporary.major_arcana_list[j].arcanaId;
				button.SetDelegate(ArcanaCardButton);
			}

			// The grid is laid out and the scroll view reset after every icon is parented.
			arcana_list_grid_.Reposition();
			arcana_scroll_view_.ResetPosition();
		}

		/// <summary>
		/// アルカナアイコンリスト廃棄.
		/// </summary>
		private void ArcanaIconListDespown()
		{
			for (int i=0; i<arcana_trans_list_.Count; ++i) {
				GameSystem.scene_controller.PoolDespown(arcana_trans_list_[i]);
			}

			arcana_trans_list_.Clear();
		}

		/// <summary>
		/// アルカナアイコンの押下処理.
		/// </summary>
		/// <param name="flag">押下時の情報.</param>
		private void ArcanaCardButton(int flag)
		{
			// Empty slots (-1) and minor arcana ids are ignored; any other id opens the detail
			// view as a Major card.
			if (flag == -1) return;

			if (GameSystem.arcana_manager.IsMinorArcana(flag)) return;

			arcana_book_.major_arcana_detile_view.Initialize(flag, arcana_book_, ListSelect.SelectArcanaType.Major);
		}

		/// <summary>
		/// 破棄時に呼ばれる関数.
		/// </summary>
		void OnDestroy()
		{
			// Drops the inspector references when the list is destroyed.
			arcana_icon_  = null;
			arcana_book_ = null;
			back_obj_ = null;
			arcana_scroll_view_ = null;
			arcana_list_grid_  = null;
			arcana_list_trans_ = null;
		}

	}
}
