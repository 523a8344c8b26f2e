/*
 * Shows the detail screen for one major arcana: its suit and name, description, a zoomable card
 * image and a background movie. Initialize fills the labels and wires the buttons, then starts
 * three coroutines at once: one loads the card image, one prepares and plays the movie
 * (downloading it first if needed), and one tells the server to clear the card's NEW flag. The
 * screen pushes two button-controller layers when it opens. It pops them on the way out through
 * BackButton, WaitBackButton and BindMovie, and movie_layer_popped_ records whether BindMovie has
 * already released its layer.
 */
using UnityEngine;
using Academy.Arcana;
using System.Collections;
using CRI;
using API;
using Academy.UI;
using Academy.Common;

namespace Academy.ArcanaBook
{
	/// <summary>
	/// アルカナ画面の大アルカナの詳細を表示する画面.
	/// </summary>
	public class MajorArcanaDetileView : MonoBehaviour
	{
		[SerializeField] UIPanel movie_panel_;
		[SerializeField] UILabel arcana_name_;
		[SerializeField] UILabel arcana_description_;
		[SerializeField] UITexture arcana_tex_;
		[SerializeField] ButtonTemplate back_button_;
		[SerializeField] MoveCurveAnimation back_button_curve_;
		/// <summary>
		/// Movie wrapper whose underlying player component is replaced in ResetMoviePlayer before
		/// each new file is bound.
		/// </summary>
		[SerializeField] MoviePlayer movie_palyer_;
		[SerializeField] AndroidBackKey android_back_key_;
		[SerializeField] ButtonTemplate arcana_btn_;					//!< アルカナ画像ボタン.
		[SerializeField] GameObject screen_obj_;						//!< 動画を描画するレンダーテクスチャ用画面.
		[SerializeField] ZoomObj zoom_obj_ = new ZoomObj();				//!< アルカナ画像.
		private ArcanaBook arcana_book_;
		private Academy.Arcana.ArcanaData arcana_data_;
		private ListSelect.SelectArcanaType arcana_type_;
		/// <summary>
		/// Texture decoded from the loaded image bytes; shown in the zoom view and destroyed in
		/// OnDesableReset.
		/// </summary>
		private Texture2D load_texture_;
		/// <summary>
		/// True once the second layer pushed in Initialize has been popped, either by BindMovie
		/// when playback starts or by WaitBackButton if the screen closes first.
		/// </summary>
		private bool movie_layer_popped_;

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="arcana_id">アルカナID.</param>
		/// <param name="arcana_book">アルカナ本体.</param>
		/// <param name="arcana_type">アルカナの種類.</param>
		public void Initialize(int arcana_id, ArcanaBook arcana_book, ListSelect.SelectArcanaType arcana_type)
		{
			// Layer count for one visit: Initialize +2, BindMovie -1 once playing, BackButton +1,
			// WaitBackButton -2 and a further -1 only when BindMovie has not popped yet, so both
			// paths net to zero.
			GameSystem.button_controller.NextLayer();

			arcana_book_ = arcana_book;
			arcana_type_ = arcana_type;
			movie_layer_popped_ = false;

			// arcana_data_ must be set before LoadTexture and ClearBigNewApi start, because both
			// read its id.
			arcana_data_ = GameSystem.arcana_manager.GetMajorArcanaData(arcana_id);

			// The label is the suit's name, a space, then the card's name.
			arcana_name_.text = string.Format("{0} {1}", GameSystem.arcana_manager.GetSuitData(arcana_data_.suit).name, arcana_data_.name);
			arcana_description_.text = arcana_data_.description;

			// The movie panel stays invisible and far to the right until BindMovie sees the player
			// reach Playing.
			movie_panel_.alpha = 0.0f;
			movie_panel_.gameObject.transform.localPosition = new Vector3(1000.0f, 0.0f, 0.0f);

			gameObject.SetActive(true);
			// This second layer is the one BindMovie releases once the movie is playing.
			GameSystem.button_controller.NextLayer();

			string file_name = GameSystem.arcana_manager.GetMajorArcanaMovie(arcana_id);

			back_button_.SetDelegate(BackButton);
			// The Android back key sends OnClick to the back button, so it takes the same path as
			// a tap.
			android_back_key_.SetSendMessageObject(back_button_.gameObject, "OnClick");
			
			// The back button is put at its start position before its show animation runs, and the
			// header's own back button is hidden.
			back_button_curve_.transform.localPosition = new Vector3(-390.0f, 6.0f, 0.0f);
			back_button_curve_.StartAnimation((int)MoveCurveAnimation.DisplayMode.show, null);
			GameSystem.header.BackButtonAnimation(false, null);

			// If the card's movie is not installed, a fixed fallback movie name is used instead;
			// BindMovie still downloads that file if it is missing too.
			if (System.IO.File.Exists(System.IO.Path.Combine(BindModule.installTargetPath, file_name)) == false) {
				file_name = "16_BG.usme";
			}

			zoom_obj_.zoom_base_obj_.SetActive(false);
			zoom_obj_.zoom_close_button_.SetDelegate(ArcanaZoomClose);

			arcana_btn_.gameObject.SetActive(true);
			arcana_btn_.SetDelegate(ArcanaZoomButton);

			// All three coroutines run concurrently on this component, so deactivating the object
			// stops any that are still running.
			StartCoroutine(LoadTexture());
			StartCoroutine(BindMovie(file_name));
			StartCoroutine(ClearBigNewApi());
		}

		/// <summary>
		/// ムービープレイヤーのリセット.
		/// </summary>
		private void ResetMoviePlayer()
		{
			// Rebuilds the movie player component on the screen object while keeping its screen
			// size; it does nothing when the screen object, the player, or a real frame is
			// missing.
			if (screen_obj_ == null) {
				Debug.LogWarning("Screen object is null.");
				return;
			}

			CRI.ManaMoviePlayer player = screen_obj_.GetComponent<CRI.ManaMoviePlayer>();
			if (player == null) {
				Debug.LogWarning("ManaMoviePlayer is null.");
				return;
			}

			UITexture tex = screen_obj_.GetComponent<UITexture>();
			if (tex != null) {
				// A missing texture, or one at most 1 pixel wide, means no movie frame has been
				// produced yet, so the player is left as it is.
				if (tex.mainTexture == null || tex.mainTexture.width <= 1) {
					return;
				}
			}

			movie_panel_.alpha = 0.0f;
			movie_panel_.gameObject.transform.localPosition = new Vector3(1000.0f, 0.0f, 0.0f);

			// The screen size is read from the old player before it is destroyed so the new one
			// can be given the same size.
			int screen_width = player.GetScreenWidth();
			int screen_height = player.GetScreenHeight();
			Object.DestroyImmediate(player, true);
			player = null;

			if (tex != null) {
				Object.DestroyImmediate(tex, true);
				tex = null;
			}

			// Any remaining CriManaPlayer is removed too, then a new ManaMoviePlayer is added and
			// handed to movie_palyer_.
			CriManaPlayer cr_player = screen_obj_.GetComponent<CriManaPlayer>();
			if (cr_player != null) {
				Object.DestroyImmediate(cr_player, true);
				cr_player = null;
			}

			player = screen_obj_.AddComponent<CRI.ManaMoviePlayer>();
			movie_palyer_.SetPlayer(player);
			player.SetScreenSize(screen_width, screen_height);
		}

		/// <summary>
		/// ムービーのバインド.
		/// </summary>
		/// <returns>コルーチン.</returns>
		/// <param name="file_name">ファイル名.</param>
		private IEnumerator BindMovie(string file_name)
		{
			// The reset in ResetMoviePlayer runs only after the current playback has fully reached
			// Stop.
			movie_palyer_.Stop();

			while (movie_palyer_.status != CriManaPlayer.Status.Stop) {
				yield return null;
			}

			ResetMoviePlayer();

			// Downloads the movie from the CDN when it is not on disk, waits for the install
			// request to finish, and logs how many seconds it took.
			if (System.IO.File.Exists(System.IO.Path.Combine(BindModule.installTargetPath, file_name)) == false) {
				Debug.LogWarning("movie download start");
				System.DateTime start_time = System.DateTime.Now;

				// DownloadEnd is empty; the coroutine continues because it yields on the install
				// request itself.
				GameSystem.binder.installComplete = DownloadEnd;

				yield return GameSystem.scene_controller.StartCoroutine(GameSystem.binder.InstallRequest(GameSystem.scene_controller, GameConfig.CDNServerPath, file_name));

				double course_time = (System.DateTime.Now - start_time).TotalSeconds;
				Debug.LogWarning("movie download end time: " + course_time);
			}

			// The file is read from the install path, prepared, played forward, and drawn at
			// screen depth 10.
			movie_palyer_.SetFile(null, System.IO.Path.Combine(BindModule.installTargetPath, file_name), CriManaPlayer.SetMode.READ_FROM_FILE);
			movie_palyer_.Prepare(true);
			movie_palyer_.Play();
			movie_palyer_.SetReverse(false, false);
			movie_palyer_.SetScreenDepth(10);

			// Once playback starts, the major card list is hidden and the movie panel is moved to
			// the origin and shown.
			while (movie_palyer_.status != CriManaPlayer.Status.Playing) {
				yield return null;
			}

			arcana_book_.arcana_card_list.major_arcana_list.MajorCardListNonActive();

			movie_panel_.alpha = 1.0f;
			movie_panel_.gameObject.transform.localPosition = Vector3.zero;
			movie_layer_popped_ = true;
			// Pops the second layer pushed in Initialize; movie_layer_popped_ stops WaitBackButton
			// from popping it again.
			GameSystem.button_controller.BackLayer();

		}

		/// <summary>
		/// テクスチャのバインド.
		/// </summary>
		/// <returns>コルーチン.</returns>
		private IEnumerator LoadTexture()
		{
			// Any texture left from an earlier card is released before the new one is loaded.
			string arcana_name = GameSystem.arcana_manager.GetArcanaUpSpriteName(arcana_data_.id);
			OnDesableReset();

			yield return StartCoroutine(GameSystem.binder.LoadFile(this, arcana_name));

			// The 0x0 texture is resized by LoadImage to the decoded image's size.
			load_texture_ = new Texture2D(0, 0, TextureFormat.ARGB32, false);

			// When the binder has no bytes for this name, the zoom texture is cleared and the
			// empty texture stays in load_texture_, so OnDesableReset still releases it.
			if (GameSystem.binder.load_files.ContainsKey(arcana_name) == false) {
				Debug.LogError(string.Format("Failed to load file({0})", arcana_name));
				zoom_obj_.zoom_texture_.mainTexture = null;
				yield break;
			}

			load_texture_.LoadImage(GameSystem.binder.load_files[arcana_name]);
			zoom_obj_.zoom_texture_.mainTexture = load_texture_;
			// The zoom widget is sized to the image's pixel dimensions, so a 512x1024 image gives
			// a 512x1024 widget.
			zoom_obj_.zoom_texture_.SetDimensions(load_texture_.width, load_texture_.height);
		}

		/// <summary>
		/// ダウンロード終了時に呼ばれる関数.
		/// </summary>
		private void DownloadEnd()
		{
		}

		/// <summary>
		/// NEWフラグを折る処理.
		/// </summary>
		/// <returns>コルーチン.</returns>
		private IEnumerator ClearBigNewApi()
		{
			// Posts this card's id to the clear-NEW API and waits for the response.
			ClearBigNewAPI api = new ClearBigNewAPI(this);
			ClearBigNewAPI.PostParam post_param = new ClearBigNewAPI.PostParam();
			post_param.arcanaId = arcana_data_.id;
			api.SetPostParam(post_param);

			yield return StartCoroutine(api.RequestToPost());

			// The result code comes from the success data first, then from the error data, and is
			// -1 when neither is present.
			int error_code = 0;
			if (api.data != null) {
				error_code = api.data.code;
			} else if (api.error_data != null) {
				error_code = api.error_data.code;
			} else {
				error_code = -1;
			}

			// On code 0, the locally cached entry for this card has isNew set to 0. Code -1 shows
			// a popup whose button retries the request, and any other code shows a popup whose
			// button closes the screen.
			if (error_code == 0) {
				BigArcanaData big_arcana_data = GetBigArcanaDataByArcanaId(post_param.arcanaId);
				if (big_arcana_data != null) {
					big_arcana_data.isNew = 0;
				}
			} else if (error_code == -1) {
				ErrorCodeList.ErrorCodePopup(error_code, 100, null, ClearNewErrorCodeButton, 100, null);
			} else {
				ErrorCodeList.ErrorCodePopup(error_code, 100, null, ClearNewErrorButton, 100, null);
			}
		}

		private BigArcanaData GetBigArcanaDataByArcanaId(int arcanaId)
		{
			// Linear search of the cached major arcana list that skips null entries and returns
			// the first entry with a matching arcanaId, or null if none match.
			foreach(BigArcanaData elem in AppGameData.temporary.major_arcana_list) {
				if (elem == null) continue;
				if (elem.arcanaId == arcanaId) return elem;
			}

			return null;
		}

		/// <summary>
		/// フラグ折りエラーボタン.
		/// </summary>
		/// <param name="flag">押下確認用フラグ.</param>
		private void ClearNewErrorCodeButton(int flag)
		{
			// Restarts the whole clear-NEW request, and can repeat for as long as it keeps
			// yielding -1.
			StartCoroutine(ClearBigNewApi());
		}

		/// <summary>
		/// フラグ折りエラーボタン.
		/// </summary>
		/// <param name="flag">押下確認用フラグ.</param>
		private void ClearNewErrorButton(int flag)
		{
			// Closes the detail screen through the normal back path.
			BackButton(0);
		}

		/// <summary>
		/// 無効時に初期化するもの.
		/// </summary>
		private void OnDesableReset()
		{
			// arcana_tex_ is cleared only when a loaded texture exists; the zoom texture is always
			// cleared.
			zoom_obj_.zoom_texture_.mainTexture = null;

			if (load_texture_ != null) {
				arcana_tex_.mainTexture = null;
				Destroy(load_texture_);
			}
		}

		/// <summary>
		/// 無効時に行う処理.
		/// </summary>
		private void OnDisable()
		{
			// Releases the loaded texture whenever the screen is deactivated, which includes
			// closing it in WaitBackButton.
			OnDesableReset();
		}

		/// <summary>
		/// 戻るボタン.
		/// </summary>
		/// <param name="flag">押下確認用フラグ.</param>
		private void BackButton(int flag)
		{
			// This layer is pushed while the hide animation plays and is popped again in
			// WaitBackButton.
			GameSystem.button_controller.NextLayer();
			back_button_curve_.StartAnimation((int)MoveCurveAnimation.DisplayMode.hide, WaitBackButton);
		}

		/// <summary>
		/// ボタン押下後の処理を遅らせる.
		/// </summary>
		private void WaitBackButton()
		{
			// Two pops undo BackButton's push and Initialize's first push; the third pop happens
			// only if BindMovie never released Initialize's second push.
			GameSystem.button_controller.BackLayer();
			GameSystem.button_controller.BackLayer();
			if (movie_layer_popped_ == false) {
				movie_layer_popped_ = true;
				GameSystem.button_controller.BackLayer();
			}

			// Restores the header, the launcher and the arcana book list that were hidden while
			// the detail was shown.
			GameSystem.header.HeaderActiveNonDisable(true);
			GameSystem.launcher.LauncherActiveNonDisable(true);

			arcana_book_.ArcanaListActive(true);

			// Deactivating the object triggers OnDisable, which frees the loaded texture, and
			// stops any coroutines still running.
			gameObject.SetActive(false);
			GameSystem.header.BackButtonAnimation(true, null);

			// Re-activates the card list that matches the type this screen was opened with; other
			// types leave the card list untouched.
			if (arcana_type_ == ListSelect.SelectArcanaType.Major) {
				arcana_book_.arcana_card_list.ArcanaCardListActive(ListSelect.SelectArcanaType.Major);
			} else if (arcana_type_ == ListSelect.SelectArcanaType.SpMajor) {
				arcana_book_.arcana_card_list.ArcanaCardListActive(ListSelect.SelectArcanaType.SpMajor);
			}
		}

		/// <summary>
		/// アルカナ拡大ボタン.
		/// </summary>
		/// <param name="flag">フラグ.</param>
		public void ArcanaZoomButton(int flag)
		{
			// The image button and the description are hidden while zoomed and are restored by
			// ArcanaZoomClose.
			arcana_btn_.gameObject.SetActive(false);
			arcana_description_.gameObject.SetActive(false);
			ArcanaZoomView();
		}

	/// <summary>
	/// アルカナ拡大.
	/// </summary>
    private void ArcanaZoomView()
		{
			// Each open starts unscrolled, with the scroll view's drag amount at the middle (0.5)
			// on both axes.
			zoom_obj_.zoom_base_obj_.transform.localPosition = new Vector3(0, 0, 0);
			zoom_obj_.zoom_panel_.clipOffset = new Vector3(0, 0, 0);
			zoom_obj_.zoom_scroll_view_.SetDragAmount(0.5f, 0.5f, false);

			// Shows a black background behind the zoomed image; BackOff in ArcanaZoomClose removes
			// it.
			GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 7, 0.7f, 0);
			zoom_obj_.zoom_base_obj_.SetActive(true);
		}

		/// <summary>
		/// アルカナ拡大閉じる.
		/// </summary>
		/// <param name="flag">フラグ.</param>
		private void ArcanaZoomClose(int flag)
		{
			GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
			zoom_obj_.zoom_base_obj_.SetActive(false);
			// The scroll state is reset again on close, so a later open cannot inherit a dragged
			// position.
			zoom_obj_.zoom_base_obj_.transform.localPosition = new Vector3(0, 0, 0);
			zoom_obj_.zoom_panel_.clipOffset = new Vector3(0, 0, 0);
			zoom_obj_.zoom_scroll_view_.SetDragAmount(0.5f, 0.5f, false);
			arcana_btn_.gameObject.SetActive(true);
			arcana_description_.gameObject.SetActive(true);
		}

		/// <summary>
		/// 破棄時に呼ばれる関数.
		/// </summary>
		private void OnDestroy()
		{
			// Releases the texture first, then drops the references to scene objects and data.
			OnDesableReset();
			movie_panel_ = null;
			arcana_name_ = null;
			arcana_description_ = null;
			arcana_tex_ = null;
			back_button_ = null;
			movie_palyer_ = null;
			arcana_book_ = null;
			arcana_data_ = null;
			load_texture_ = null;
		}

		/// <summary>
		/// アルカナ拡大用データ.
		/// </summary>
		[System.Serializable]
		private class ZoomObj
		{
			/// <summary>
			/// Inspector-assigned widgets for the zoom view: the clipping panel, the image, the
			/// root that is toggled on and off, the close button and the scroll view.
			/// </summary>
			public UIPanel zoom_panel_;
			public UITexture zoom_texture_;
			public GameObject zoom_base_obj_;
			public ButtonTemplate zoom_close_button_;
			public UIScrollView zoom_scroll_view_;
		}
	}
}
