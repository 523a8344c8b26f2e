/*
 * Builds a pageable strip of notice banners from the user's banner_info, filtered and sized by
 * notice_type_, and tears it down again. NoticeBannerActive(true) runs BannerListCreate, which
 * takes pooled banner objects, sets up the page numbers, arrows and OK button, and starts
 * LoadTexture. That coroutine downloads each banner image in turn through DownloadTexture, which
 * retries until the image decodes. Tapping a banner either changes scene or opens a full-screen
 * web view, and for the Banner type Update advances the strip every ten seconds unless the user is
 * dragging. OkButton stops the coroutines and calls NoticeBannerActive(false), which returns the
 * pooled objects and destroys the downloaded textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;

using CRI;

namespace Academy
{
	namespace MyRoom
	{
		/// <summary>
		/// NOTICE Info.（お知らせ画面）
		/// </summary>
		public class NoticeInfo : MonoBehaviour
		{

			/// <summary>
			/// These three lists and select_banner_list_ share one index per created banner, and
			/// that index is also the banner button's return flag.
			/// </summary>
			private List<UIDragScrollView>			banner_drag_list_		= new List<UIDragScrollView>();			//!< バナードラッグスクロールリスト.
			private List<ButtonTemplate>			banner_button_list_		= new List<ButtonTemplate>();		//!< バナーボタンリスト.
			private List<Transform>					banner_trans_list_		= new List<Transform>();				//!< バナートランスフォームリスト.

			//	Field.
			[SerializeField] private Transform				banner_base_;					//!< バナーベース.
			[SerializeField] private Transform				banner_scroll_trans_;			//!< バナースクロールトランスフォーム.
			[SerializeField] private UIScrollView			scroll_view_;					//!< スクロールビュー.
			[SerializeField] private UIGrid					banner_grid_;					//!< バナーグリッド.
			[SerializeField] private GameObject				ui_base_obj_;					//!< UIのベースオブジェクト.
			[SerializeField] private Academy.Common.PageNumList page_num_;					//!< ページ数.
			[SerializeField] private ButtonTemplate			ok_button_;						//!< FIXボタン.
			[SerializeField] private UICenterOnChild		center_on_;						//!< UICenterオンチャイルド.
			[SerializeField] private List<UIPanel>			panels_;						//!< パネル.
			[SerializeField] private NoticeType				notice_type_				= NoticeType.Info;			//!< ノーティスタイプ.
			[SerializeField] private bool					on_start_					= false;					//!< スタート時処理するか.
			[SerializeField] private AndroidBackKey			android_back_key_;				//!< アンドロイドバックキー.

			private BindModule				binder_;						//!< バインドモジュール.
			/// <summary>
			/// Each DownloadTexture attempt sets this to Success or Error and reads it right after
			/// to choose between finishing and retrying.
			/// </summary>
			private int						loading_status_				= (int)LoadStatus.None;		//!< ローディングステータス.
			private	WebViewController		webViewObject;									//!< ウェブビューオブジェクト.

			/// <summary>
			/// Index of the banner shown as the current page; the arrows, the end of a drag and the
			/// auto-advance timer all update it.
			/// </summary>
			private int						view_banner_num_			= 0;			//!< ビューバナー数
			/// <summary>
			/// Seconds since the last automatic page change, counted only for the Banner type.
			/// </summary>
			private float					toggle_time_				= 0.0f;			//!< トグル時間.
			private bool					is_drag_					= false;		//!< ドラッグ中か.
			private bool					is_loading_					= false;		//!< ロード中か.
			/// <summary>
			/// Holds the most recent DownloadTexture coroutine, including a retry, so that it can
			/// be stopped.
			/// </summary>
			private IEnumerator				download_tex_enumerator_	= null;			//!< バナーのロード制御用コルーチン.
			/// <summary>
			/// Holds the LoadTexture coroutine started by BannerListCreate.
			/// </summary>
			private IEnumerator				load_tex_enumerator_		= null;			//!< バナーのDL制御用コルーチン.
			private Vector2					window_size_				= Vector2.zero;	//!< ウィンドウのサイズ.
			/// <summary>
			/// Targets of started downloads; a failed attempt removes its target before retrying,
			/// and the textures on these are destroyed on despawn and on destroy.
			/// </summary>
			private List<UITexture>			textures_					= new List<UITexture>();		//!< テクスチャ.
			private List<API.BannerInformationData>	select_banner_list_		= new List<API.BannerInformationData>();		//!< セレクトバナーリスト.


			private Academy.CsLog.CsLogController	cs_log_controller_;									//!< CSログコントローラ.

			/// <summary>
			/// ロード状態.
			/// </summary>
			public enum LoadStatus
			{
				None = 0,			//!< ロードしてない.
				Loading,			//!< ロード中.
				Success,			//!< 成功.
				Error,				//!< エラー.
			}

			/// <summary>
			/// お知らせタイプ.
			/// </summary>
			[System.Serializable]
			public enum NoticeType
			{
				Info		= 0,		//!< 汎用インフォ.
				Banner		= 1,		//!< バナー.
				Summon		= 2,		//!< 召喚.
				BigArcana	= 3,		//!< 大アルカナ.
			}

			/// <summary>
			/// プッシュデリゲート.
			/// </summary>
			public delegate void PushDelegate( );
			/// <summary>
			/// Called when the OK button closes the notice, and also when there is no banner data
			/// to show.
			/// </summary>
			public PushDelegate		push_end		{ get; set; }		//!< エンドデリゲート.

			/// <summary>
			/// お知らせタイプを取得.
			/// </summary>
			public NoticeType notice_type 
			{
				get { return notice_type_;}
				set { notice_type_ = value;}
			}

			/// <summary>
			/// ボタンを取得.
			/// </summary>
			public ButtonTemplate ok_button
			{
				get { return ok_button_; }
			}

			/// <summary>
			/// バナー表示.
			/// </summary>
			public bool NoticeBannerActive( bool active )
			{
				// 動作はアクティブフラグに依存.
				banner_scroll_trans_.gameObject.SetActive(active);
				ui_base_obj_.SetActive(active);
				this.gameObject.SetActive(active);

				// バナー叩けない.
				if(GameSystem.user.banner_info == null )
				{
					// With no banner data the caller is still told through push_end, and the
					// object is hidden again whatever active asked for.
					active = false;
					if(push_end != null)
						push_end();
					this.gameObject.SetActive(false);
					return false;
				}

				// アクティブならば生成
				if(active)
				{
					BannerListCreate();
				}
				// ノンアクティブなら削除
				else
				{
					BannerListDespown();
				}
				// True means banner data existed, not that any banner passed the filter.
				return true;
			}

			/// <summary>
			/// アクティブ時のバナー表示の有無を取得.
			/// </summary>
			public bool NoticeBannerIsActive()
			{
				return this.gameObject.activeSelf;
			}

			/// <summary>
			/// パネルDepth設定.
			/// </summary>
			public void SetPanelDepth( int depth, int sortorder )
			{
				// Every panel gets the same depth and sorting order.
				foreach(var panel in panels_)
				{
					panel.depth = depth;
					panel.sortingOrder = sortorder;
				}
			}

			/// <summary>
			/// ボタンの操作可能を設定.
			/// </summary>
			public void ButtonEnableActive( bool active )
			{
				for(int i =0; i < banner_button_list_.Count; ++i )
				{
					banner_button_list_[i].enabled = active;
					// Turning off the collider as well as the component stops the banner from
					// receiving touches, not only the button logic.
					banner_button_list_[i].collider.enabled = active;
				}
			}

			/// <summary>
			/// バナーリスト生成.
			/// </summary>
			private void BannerListCreate()
			{
				// バインドモジュール準備.
				if(binder_ == null)
				{
					// The binder is kept across rebuilds; despawning only clears its files.
					binder_ = new BindModule();
				}

				/// バナー制御はスクロールビューモジュールを停止.
				scroll_view_.enabled = false;

				// ロード状態にする.
				is_loading_ = true;

				// ウィンドウサイズを設定する.
				SetWindowSize();

				// リスト、バッファクリア.
				banner_drag_list_.Clear();
				banner_button_list_.Clear();
				banner_trans_list_.Clear();
				select_banner_list_.Clear();

				// ノーティスタイプに準じたウィンドウサイズを設定する.
				int create_count = 0;

				// select_banner_list_ holds the banner_info entry of each created banner at its index,
				// which LoadTexture and BannerButton read by that same number.
				foreach(var banner in GameSystem.user.banner_info)
				{
					// 表示条件が問題あれば処理しない.
					bool check = false;
					  // A banner is skipped when the image path for this type starts with "?";
					  // BigArcana has no such check and is filtered by banner type below instead.
					  check |= notice_type_ == NoticeType.Info     && banner.big.StartsWith("?", System.StringComparison.Ordinal);
					  check |= notice_type_ == NoticeType.Banner   && banner.small.StartsWith("?", System.StringComparison.Ordinal);
					  check |= notice_type_ == NoticeType.Summon   && banner.summon.StartsWith("?", System.StringComparison.Ordinal);
					if(check)
						continue;

					// ビッグアルカナの場合.
					if( notice_type_ == NoticeType.BigArcana )
					{
						// 背景外は抜ける.
						if(banner.type != (int)Academy.BvsNetworkData.OpenBanner.kOpenBannerTypeInWebView)
							continue;
					}

					// プラスタイプのみを格納.
					// Every banner created is stored; for BigArcana only those of the plus type come here.
					select_banner_list_.Add(banner);

					// オブジェクト生成.
					Transform trans = GameSystem.scene_controller.PoolObjectCreate( banner_base_ );
					// Each pooled object must carry a UIDragScrollView and a ButtonTemplate, since
					// both lists are indexed by create_count right after.
					banner_drag_list_.Add(trans.GetComponent<UIDragScrollView>());
					banner_button_list_.Add(trans.GetComponent<ButtonTemplate>());
					trans.parent = banner_scroll_trans_;
					trans.localScale = Vector3.one;
					banner_trans_list_.Add( trans );
					trans.gameObject.SetActive(true);

					// リターンフラグを設定.
					banner_button_list_[create_count].return_flag = create_count;

					// ドラッグスクロールビューを登録する.
					banner_drag_list_[create_count].scrollView = scroll_view_;
					if(notice_type_ != NoticeType.Info)
						banner_button_list_[create_count].OutLayer();	// バナーのみ透過したものが出て欲しいので３０３に設定. 

					// create_count is both the list index and the return flag. Example: of three
					// banner_info entries with the second skipped, the created banners get flags 0
					// and 1 and select_banner_list_ holds the first and third entries, so
					// BannerButton(1) reads the third.
					create_count ++;
				}

				// バナーがある時だけ実行.
				if(create_count > 0)
				{
					// 中央のー番目を取得する.初期値はー番目.
					OnCenterEnd();

					// グリッドを再構成.
					banner_grid_.cellWidth = window_size_.x + 30;
					// Cell width is the window width plus 30, so Banner pages sit 310 apart and
					// the others 674.
					banner_grid_.Reposition();

					// ページ数初期化
					page_num_.Initialize(create_count);
					page_num_.SetPageNum(0,false);
					page_num_.IconSpriteSet(si.UITexturePackerIndex.kIndexNum01Quest); 

					// アローデリゲートを設定する.
					page_num_.SetArrowDelegate(LeftArrowButton,RightArrowButton);

					// ボタンデリゲート設定.
					ok_button_.SetDelegate(OkButton);

					//戻るキーの設定を行う.
					android_back_key_.SetSendMessageObject(ok_button_.gameObject,"OnClick");

					// テクスチャ読み込み開始.
					load_tex_enumerator_ = LoadTexture();
					// The coroutine runs on the scene controller, not on this component, so
					// BannerListDespown and OkButton stop it through that same controller.
					GameSystem.scene_controller.StartCoroutine(load_tex_enumerator_);


				}
			}

			/// <summary>
			/// ウィンドウサイズを設定する.
			/// </summary>
			private void SetWindowSize()
			{
				// インフォ画面と汎用はウィンドウは同じ.
				switch(notice_type_)
				{
				// Only Banner uses the small 280 by 160 size; Info, Summon and BigArcana all use
				// 644 by 496.
				case NoticeType.Info:
					window_size_.x = 644;
					window_size_.y = 496;
					break;
				case NoticeType.Banner:
					window_size_.x = 280;
					window_size_.y = 160;
					break;
				case NoticeType.Summon:
					window_size_.x = 644;
					window_size_.y = 496;
					break;
				default:
					window_size_.x = 644;
					window_size_.y = 496;
					break;
				}
			}

			/// <summary>
			/// テクスチャー読み込み.
			/// </summary>
			private IEnumerator LoadTexture()
			{
				// バナーの場合、座標をけん制する.
				switch(notice_type_)
				{
				// For these two types the size and the tap, press and release delegates are set
				// before any download, so banners can be dragged and tapped while their images
				// load; Info and Summon get the delegates only in DownloadTexture, once an image
				// decodes.
				case NoticeType.Banner:
				case NoticeType.BigArcana:
					UITexture target = null;
					for( int i = 0;i < banner_trans_list_.Count; ++ i )
					{
						target = banner_trans_list_[i].GetComponent<UITexture>();
						target.width	= (int)window_size_.x;
						target.height	= (int)window_size_.y;
						banner_button_list_[i].SetDelegate(BannerButton);
						banner_button_list_[i].SetPressDelegate( OnCenterStart );
						banner_button_list_[i].SetReleaseDelegate( OnCenterEnd );
					}
					// バナー制御はスクロールビューモジュールを有効にする.
					scroll_view_.enabled = true;
					break;
				default:
					break;
				}

				// Images load one at a time: each iteration waits for its DownloadTexture chain,
				// retries included, before the next one starts.
				string path = string.Empty;
				for( int i = 0;i < banner_trans_list_.Count; ++i)
				{
					// ロード場所を記憶..
					path = string.Empty;

					switch(notice_type_)
					{
					case NoticeType.Info:
						path = select_banner_list_[i].big; break;
					case NoticeType.Banner:
						path = select_banner_list_[i].small; break;
					case NoticeType.Summon:
						path = select_banner_list_[i].summon; break;
					// BigArcana and unknown types use the big image path, like Info.
					case NoticeType.BigArcana:
						path = select_banner_list_[i].big; break;
					default:
						path = select_banner_list_[i].big; break;
					}

					// バナー画像が在るときだけ処理する.
					if( path == string.Empty )
						continue;

					// ダウンロードテクスチャ回しっ放し防止のコルーチン.
					if(download_tex_enumerator_ != null)
					{
						// A stored download is stopped before the reference is replaced, so at
						// most one is tracked.
						GameSystem.scene_controller.StopCoroutine(download_tex_enumerator_);
						download_tex_enumerator_ = null;
					}

					// 対応のバナー画像を読み込む.
					download_tex_enumerator_ = DownloadTexture(path,banner_trans_list_[i].GetComponent<UITexture>(),i);
					yield return GameSystem.scene_controller.StartCoroutine(download_tex_enumerator_);

					// バナーのローディングを閉じる.
					Transform loading_trans = banner_trans_list_[i].FindChild("LoadIcon");
					// A banner without a LoadIcon child only logs a warning, and loading carries
					// on.
					if(loading_trans==null)
					{
						Debug.LogWarning("Can't find LoadIcon.");
					}
					else
					{
						loading_trans.gameObject.SetActive(false);
					}
				}
				// Clearing is_loading_ here is what lets Update start the ten-second auto-advance.
				is_loading_ = false;
				// バナー制御はスクロールビューモジュールを有効にする.
				scroll_view_.enabled = true;
			}

			/// <summary>
			/// バナーリスト削除.
			/// </summary>
			private void BannerListDespown()
			{
				// テクスチャ読み込み停止.
				if(load_tex_enumerator_ != null)
				{
					// OkButton stops the download coroutine itself before it reaches this method.
					GameSystem.scene_controller.StopCoroutine(load_tex_enumerator_);
					load_tex_enumerator_ = null;
				}

				// バインダー削除.
				if(binder_ != null)
				{
					// Drops every file the binder still holds from downloads.
					binder_.RemoveFileAll();
				}

				// ローディングクローズ.
				GameSystem.scene_manager.ActiveLoadingIcon(false);

				// プールの返却.
				if(banner_trans_list_ != null)
				{
					// Banner objects go back to the pool rather than being destroyed, so
					// BannerListCreate can reuse them.
					for( int i = 0;i < banner_trans_list_.Count;i ++ )
						GameSystem.scene_controller.PoolDespown( banner_trans_list_[i] );
					banner_trans_list_.Clear();
				}
				// テクスチャ消去.
				if(textures_ != null)
				{
					for(int i = 0; i < textures_.Count; ++i )
					{
						// Only the downloaded Texture2D assets are destroyed; the UITexture
						// components stay on the pooled objects.
						if(textures_[i].mainTexture != null)
							Destroy(textures_[i].mainTexture);
					}
					textures_.Clear();
				}
			}

			/// <summary>
			/// ノーティスバナーボタン処理.
			/// </summary>
			private void BannerButton( int flag )
			{
				// The layer raised here is lowered again on every path: right before the scene
				// change, or in CreateNoticeWebView before the web view opens.
				GameSystem.button_controller.NextLayer();

				// タイプに対応したURLを取得 (BigArcana too: select_banner_list_ holds every created banner's entry).
				string url = select_banner_list_[flag].url;
				int type = select_banner_list_[flag].type;


				//バナーの実装タイプがイベントチラシ（画面遷移）の場合
				if( (notice_type_ == NoticeType.Banner) && (type == (int)Academy.BvsNetworkData.OpenBanner.kOpenBannerTypeSceneChange) ){
					GameSystem.button_controller.BackLayer();					//レイヤを戻す
					// The stored index is the entry's position in the full banner_info list, not
					// its page number.
					AppGameData.temporary.current_event_banner_index_ = GameSystem.user.banner_info.IndexOf(select_banner_list_[flag]);	//現在のバナーインデックスを記憶する
					GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.SpecialEvent);	//チャプターイベント画面へ遷移
					return;
				}


				CreateNoticeWebView(url);

			}

			/// <summary>
			/// Notice用WebViewの作成
			/// </summary>
			/// <param name="url">URL.</param>
			private void CreateNoticeWebView(string url){


				// When a log controller was found in Start, a URL containing "bridge" is logged
				// first, and the layer is lowered and the view opened only in the log callback;
				// otherwise both happen at once.
				if( cs_log_controller_ != null && url.IndexOf("bridge") >= 0 ){

					cs_log_controller_.CsLogConnectionStart( ()=>{
						GameSystem.button_controller.BackLayer();
						CreateWebView(url);
					},API.Log.log_id.access_bridge);

				}else{
					GameSystem.button_controller.BackLayer();
					CreateWebView(url);
				}

			}

			/// <summary>
			/// WebViewの作成
			/// </summary>
			/// <param name="in_url">In_url.</param>
			private void CreateWebView( string in_url ){

				// ビューモード：フルスクリーン.
				webViewObject = GameSystem.CreateWebView();
				// Closing the view from its own button runs CloseWebView, which deletes the view
				// through GameSystem and drops the reference.
				webViewObject.close_call_back	= () => {
					CloseWebView();
				};

				webViewObject.Init (true);
				webViewObject.LoadURL(in_url);
				webViewObject.Draw(true);

				webViewObject.MoveButtonActive(true);

			}


			/// <summary>
			/// WebViewクローズ.
			/// </summary>
			private void CloseWebView()
			{
				GameSystem.DeleteWebView();
				webViewObject = null;
			}


			/// <summary>
			/// バナーDL.
			/// </summary>
			private IEnumerator DownloadTexture( string file_path, UITexture target, int id )
			{
				// ダウンロード中断判定用にてクスチャーリストに登録する.
				textures_.Add(target);

				// ロード先のフォルダを取得.
				int find_point = file_path.LastIndexOf('/');
				// Example: "a/b/c.png" gives find_point 3, folder "a/b" and name "c.png".
				// file_path must contain a '/', since with none Substring(0, -1) throws.
				string path = file_path.Substring(0,find_point);

				// インストール先のフォルダを取得.
				string install_path = BindModule.installTargetPath + "/" + path;

				// ファイル名を取得.
				find_point ++;
				string name = file_path.Substring(find_point,file_path.Length - find_point);

				// ローディング開始.
				if(notice_type_ == NoticeType.Info)
					GameSystem.scene_manager.ActiveLoadingIcon(true);

				// ファイルパスを結合し、対応SAを取る.
				string load_path = GameConfig.CDNServerPath + "/" + path;

				// The file is fetched from the CDN folder and kept in binder_.load_files under its
				// name until it is decoded.
				yield return GameSystem.scene_controller.StartCoroutine(binder_.LoadFile(GameSystem.scene_controller,load_path, name));

				// DL成功.
				loading_status_ = (int)LoadStatus.Success;
				// Success is set before decoding; a decode failure in the try block switches it to
				// Error.
				target.alpha = 1;


				// ローディングの結果生成された内容をバナーテクスチャに登録する.
				Texture2D load_texture_ = new Texture2D(0,0,TextureFormat.ARGB32,false);
				// LoadImage resizes this 0 by 0 texture to the image's own size.
				try
				{
					load_texture_.name = name;
					if(!load_texture_.LoadImage(binder_.load_files[load_texture_.name]))
					{
						throw new System.Exception("----- load_texture.LoadImage error!!! -----");
					}

					target.mainTexture = load_texture_;
					// The raw bytes are dropped from the binder once the texture holds the image.
					binder_.RemoveFile(load_texture_.name);

					// サイズ指定.
					target.width	= (int)window_size_.x;
					target.height	= (int)window_size_.y;
					banner_button_list_[id].SetDelegate(BannerButton);
					banner_button_list_[id].SetPressDelegate( OnCenterStart );
					banner_button_list_[id].SetReleaseDelegate( OnCenterEnd );

				}
				catch( System.Exception e )
				{
					Debug.LogWarning(e.Message);
					// ロードファイルを破棄する.
					binder_.RemoveFile(load_texture_.name);
					// テクスチャー削除.
					Destroy(load_texture_);
					// ロードした画像を破棄.
					loading_status_ = (int)LoadStatus.Error;

				}

				// 成功時はローディングを閉じて終了、それ以外は再試行する.
				switch(loading_status_)
				{
				// Only success ends the chain; an error retries after 0.2 seconds, with no limit
				// on attempts.
				case (int)LoadStatus.Success:
					GameSystem.scene_manager.ActiveLoadingIcon(false);
					yield break;
				}
				// The target is removed before the retry adds it again, so it is listed only once.
				textures_.Remove(target);
				yield return new WaitForSeconds(0.2f);
				// The retry becomes the stored download coroutine and this one waits for it, so
				// LoadTexture's wait covers every attempt.
				download_tex_enumerator_ = DownloadTexture(file_path, target, id);
				yield return GameSystem.scene_controller.StartCoroutine(download_tex_enumerator_);
			}

			/// <summary>
			/// エラープッシュ終了.
			/// </summary>
			private void PushErrorEnd(int flag)
			{
				// ロード中に戻す.
				loading_status_ = (int)LoadStatus.Loading;
			}

			// ウェブビューを破棄する.
			private void DeleteWebview()
			{
				// 折りたたんでWEBビュー削除.
				webViewObject.Draw(false);
				GameSystem.DeleteWebView();
			}

			/// <summary>
			/// OKボタン処理.
			/// </summary>
			private void OkButton(int flag)
			{
				// The caller is told first; the coroutines are then stopped so no download writes
				// into banners that are being returned to the pool.
				if(push_end != null)
					push_end();

				// テクスチャ読み込み停止.
				if(load_tex_enumerator_ != null)
				{
					GameSystem.scene_controller.StopCoroutine(load_tex_enumerator_);
					load_tex_enumerator_ = null;
				}

				// ダウンロードテクスチャ回しっ放し防止のコルーチン.
				if(download_tex_enumerator_ != null)
				{
					GameSystem.scene_controller.StopCoroutine(download_tex_enumerator_);
					download_tex_enumerator_ = null;
				}
				NoticeBannerActive(false);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
			}

			/// <summary>
			/// 左矢印ボタン処理.
			/// </summary>
			private void LeftArrowButton( int flag )
			{
				// The arrows step the index without wrapping, unlike the timer in Update, and keep
				// the page marker and the centered banner in step.
				view_banner_num_--;
				page_num_.SetPageNum(view_banner_num_,false);
				center_on_.CenterOn(banner_trans_list_[view_banner_num_]);
			}

			/// 右矢印ボタン処理.
			private void RightArrowButton( int flag )
			{
				view_banner_num_++;
				page_num_.SetPageNum(view_banner_num_,false);
				center_on_.CenterOn(banner_trans_list_[view_banner_num_]);
			}



			/// <summary>
			/// 中央画像の設定開始
			/// </summary>
			private void OnCenterStart()
			{
				// Pressing a banner pauses auto-advance through is_drag_; both press and release
				// resync the page from whichever banner ends up centered.
				is_drag_ = true;
				GameSystem.scene_manager.StartCoroutine(SetPagePoint());
			}

			/// <summary>
			/// 中央画像の設定終了
			/// </summary>
			private void OnCenterEnd()
			{
				is_drag_ = false;
				GameSystem.scene_manager.StartCoroutine(SetPagePoint());
			}


			/// <summary>
			/// ページのポイントを設定する.
			/// </summary>
			private IEnumerator SetPagePoint()
			{
				// ドラッグ動作のフレームが終了して更新されるのを待つ.
				yield return true;

				// After a one-frame wait, the page index is taken from the banner UICenterOnChild
				// settled on; with nothing centered, the index is left as it was.
				if(center_on_.centeredObject != null)
				{
					view_banner_num_ = banner_trans_list_.IndexOf(center_on_.centeredObject.transform);

					// ローンディングアイコン、カレントバナーの指定.
					page_num_.SetPageNum( view_banner_num_ ,false);
				}
			}

			/// <summary>
			/// 更新.
			/// </summary>
			private void Update()
			{
				// ドラッグ中は時間をリセットして操作停止.
				if(is_drag_)
				{
					// Holding the timer at zero while dragging means a full ten seconds must pass
					// after release before the next auto-advance.
					toggle_time_ = 0;
				}

				// ロードが終了でき、かつバナー数が1以上ならばバナーの自動再生クロック動作.
				if(!is_loading_ && notice_type == NoticeType.Banner && banner_drag_list_.Count > 0)
				{
					toggle_time_ += Time.deltaTime;
					if( toggle_time_ >= 10.0f)
					{
						toggle_time_ = 0;
						// Example: with three banners the index goes 0, 1, 2 and then wraps back
						// to 0.
						if(view_banner_num_ >= banner_drag_list_.Count-1)
						{
							view_banner_num_ = 0;
						}
						else
						{
							view_banner_num_ += 1;
						}

						// The page is reached through the drag list's transform, which is the same
						// object as the entry in banner_trans_list_.
						center_on_.CenterOn(banner_drag_list_[view_banner_num_].transform);
						page_num_.SetPageNum(view_banner_num_,false);
					}
				}
			}

			/// <summary>
			/// スタート.
			/// </summary>
			private void Start()
			{
				// 画面一覧から飛ばされた場合.
				if(on_start_)
				{
					// A notice set to open on start builds its banners here, before the log
					// controller below is looked up.
					NoticeBannerActive(true);
				}

				// CSログコントローラを取得.
				cs_log_controller_	= GameObject.FindObjectOfType(typeof(CsLog.CsLogController)) as CsLog.CsLogController;

			}

			/// <summary>
			/// デストロイ.
			/// </summary>
			private void OnDestroy()
			{
				// テクスチャ削除.
				if(load_tex_enumerator_	!= null)
					load_tex_enumerator_ = null;
				if(download_tex_enumerator_ != null)
					download_tex_enumerator_ = null;
				// Downloaded textures still held are destroyed, and button delegates cleared,
				// before the lists are dropped.
				for(int i = 0; i < textures_.Count; ++i )
				{
					if(textures_[i].mainTexture != null)
						Destroy(textures_[i].mainTexture);
				}
				if(select_banner_list_ != null)
				{
					select_banner_list_.Clear();
					select_banner_list_ = null;
				}
				banner_base_ = null;
				banner_scroll_trans_ = null;
				scroll_view_ = null;
				banner_grid_ = null;
				ui_base_obj_ = null;
				page_num_ = null;
				ok_button_ = null;
				center_on_ = null;
				panels_ = null;
				if(binder_ !=null)
				{
					// バインドの破棄.
					binder_.Dispose();
				}

				// ボタンデリゲート削除.
				for( int i = 0 ;i < banner_button_list_.Count ;i ++ ){
					banner_button_list_[i].DelegateClear();
				}
				binder_ = null;
				banner_drag_list_.Clear();
				banner_drag_list_ = null;
				banner_button_list_.Clear();
				banner_button_list_ = null;
				banner_trans_list_.Clear();
				banner_trans_list_ = null;
				textures_.Clear();
				textures_ = null;
				webViewObject = null;

			}

			/// <summary>
			/// ウェブビューを閉じる.
			/// </summary>
			private void bto()
			{
				CloseWebView();
			}



		}
	}
}
