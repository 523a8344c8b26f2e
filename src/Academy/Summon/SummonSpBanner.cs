/*
 * Shows one summon banner, either as a prepared atlas sprite (SetSprite) or as a texture loaded at
 * runtime (SetTexture). A runtime load first tries an encrypted cache file. On a cache miss it
 * downloads through the binder, applies the texture, saves the encrypted bytes to the cache, and
 * retries every second after an error. Download coroutines run on the scene controller rather than
 * on this object. download_tex_enumerator_ tracks the current one, which is stopped when a new
 * load needs a download or when the banner is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using Academy.Common;
using Academy.UI;

namespace Academy.Summon {
	// SPで画像を動的に入れ替える処理を行うクラス //
	public class SummonSpBanner : MonoBehaviour {

		// SPで使用される部分の宣言国 //
		public enum SummonBannerType : int {
			kSummonKindOracle,
			kSummonKindArt,
			kSummonKindLimited,
			kSummonKindArtemis
		};

		#region 定数
		/// <summary>
		/// Example: summon_id 12 gives "summon_banner_12.png".
		/// </summary>
		private const string BannerBinderFormat = "summon_banner_{0}.png";
		#endregion

		#region フィールド
		[SerializeField] private ButtonTemplate	button_;		// 押したボタン
		[SerializeField] private UIDragScrollView scroll_;   //スクロール

		[SerializeField] private UISprite		sprite_;		// あらかじめ設定しておくバナー
		[SerializeField] private UISprite       frame_sprite_;                  // 焼け焦げたフレーム<= 使用しない時がある
		[SerializeField] private UISprite		banner_text_;	        // バナーに入る付属品
		[SerializeField] private GameObject		load_icon_;		        // ロード中のアイコン

		// 読み込む場所
		[SerializeField] private SetBinderTexture binder_;			    // 動的に読み込んで変更する画像

		// プライベートメンバ
		private IEnumerator download_tex_enumerator_ = null;			// テクスチャダウンロードコルーチン
		private SummonBannerType summon_type_;			// 通常召喚の時のタイプ
		private int summon_id_;					// 通常召喚の時のID
			
		#endregion
				
		#region プロパティ
		public SummonBannerType summon_type {
			get{ return summon_type_; }
			set{ summon_type_ = value; }
		}
		
		public int summon_id {
			get{ return summon_id_; }
			set{ summon_id_ = value; }
		}
		#endregion

		#region 召喚ページ関連の外部呼出メソッド

		// デリゲートをボタンに設定する
		public void SetDelegate(int return_flag, ButtonTemplate.DelegateFlag callback) {
			// The flag is stored on the button before the callback is registered.
			this.button_.return_flag = return_flag;
			this.button_.SetDelegate(callback);
		}
		
		// デリゲートを長押しでボタンに設定する
		public void SetPressDelegate(ButtonTemplate.PushDelegate callback) {
			this.button_.SetPressDelegate(callback);
		}
		
		// デリゲートを長押しじゃない状態でボタンに設定する
		public void SetReleaseDelegate(ButtonTemplate.PushDelegate callback) {
			this.button_.SetReleaseDelegate(callback);
		}

		// スクロールビューを設定する
		public void SetScrollView(UIScrollView scroll_view){
			//ボタン機能がこの中にあるオブジェクトへドラッグでリスト移動をできるようにする
			this.scroll_.scrollView = scroll_view;
		}

        // バインダーの準備をさせる関数
        public void InitializeBinder() { binder_.Initialize(); }
		#endregion

		#region 召喚画面共通メソッド
		// 用意されているスプライトを設定している場所
		public void SetSprite(){
			// spriteで着せかえる
			this.sprite_.cachedGameObject.SetActive(true);
			// spriteを活性化

			binder_.ui_tex.cachedGameObject.SetActive(false);
			// 非アクティブにしておく

			if(summon_type_ == SummonBannerType.kSummonKindOracle){
				// 神託の場合
				this.sprite_.spriteName = "summon_banner_00";
				this.banner_text_.spriteName = "summon_bannertxt_01";
			} 
            else if(summon_type_ == SummonBannerType.kSummonKindArtemis)
            {
                this.sprite_.spriteName = "summon_banner_7";
                this.frame_sprite_.cachedGameObject.SetActive(false);
                this.banner_text_.cachedGameObject.SetActive(false);
            }
			
			// Runs for every type, sizing the banner text to its sprite.
			this.banner_text_.MakePixelPerfect();
		}

		// 設定する場所を変更する
		public void SetTexture(string file_path, ButtonTemplate.DelegateFlag callback){
			// spriteを非活性
			this.sprite_.cachedGameObject.SetActive(false);       

			// The CDN root is later joined with the directory part of file_path to form the
			// download location.
			StartCoroutine(LoadTexture(GameConfig.CDNServerPath, file_path, callback));
		}

		public void SetTexture(ButtonTemplate.DelegateFlag callback){
			// Uses summon_id_, so it must be set first. The empty root path makes the download use
			// the binder's own file-name lookup.
			string file_path = string.Format(BannerBinderFormat, this.summon_id_);

			// spriteを非活性
			sprite_.cachedGameObject.SetActive(false);

			StartCoroutine(LoadTexture(string.Empty, file_path, callback));
		}
		
		// テクスチャロード
		private IEnumerator LoadTexture(string root_path, string file_path,
				ButtonTemplate.DelegateFlag callback
		) {

			// Destroys the previous texture before the new one replaces it, so repeated loads
			// don't keep the old texture alive.
			if(this.binder_.ui_tex.mainTexture != null) {
				Destroy(this.binder_.ui_tex.mainTexture);   // UITexureが持っているテクスチャを削除
				this.binder_.ui_tex.mainTexture	= null;	// UITextureのテクスチャ参照を削除
			}

			// 表示するUITextureを有効にしておく
			this.binder_.ui_tex.cachedGameObject.SetActive(true);
			// ロード中アイコンを有効化する

			this.load_icon_.SetActive(true);

			// まずはキャッシュから読み込む
			if(LoadCacheTexture(file_path, this.binder_.ui_tex) == false) {
				// Stops the previous download, so two downloads don't write into the same binder.
				if(this.download_tex_enumerator_ != null) {
					// ダウンロードコルーチンが起動していたら、停止する
					GameSystem.scene_controller.StopCoroutine(this.download_tex_enumerator_);
					this.download_tex_enumerator_ = null;
				}
				// キャッシュからの読み込みに失敗したら、ダウンロードを行う
				this.download_tex_enumerator_ = DownloadBannerTexture(root_path, file_path, null);
				// Waits for the first download attempt only. A retry after an error runs without
				// being awaited.
				yield return GameSystem.scene_controller.StartCoroutine(this.download_tex_enumerator_);
			}

			// ロード中アイコンを無効化する
			this.load_icon_.SetActive(false);

			// コールバック呼び出し
			if(callback != null) {
				// Reports 1 once the cache load or the first download attempt has finished.
				callback(1);
			}
			
			yield return 0;
		}
		
		// キャッシュからのロード
		private bool LoadCacheTexture(string file_path, UITexture tex) {
			bool is_success = false;
		
			// The cache entry is keyed by file name only, so equal names in different directories
			// share one cache file.
			string filename = System.IO.Path.GetFileName(file_path);
			string file_cache_path = FileUtility
				.GetValidFilePath(PathManager.BannerSummonDirPath, filename, "_");
		
			if(FileUtility.Exists(file_cache_path)) {
				// キャッシュに保存されていれば
				Texture2D loaded_tex = new Texture2D(0, 0, TextureFormat.ARGB32, false);
				loaded_tex.name = filename;
				try {
					
					if(loaded_tex.LoadImage(
						FileUtility.DecryptLoadData(file_cache_path))==false){
						// Throwing sends this failure through the same catch as decryption errors:
						// the texture is destroyed and false returned, which triggers a download.
						throw new Exception("Failed to load image.");
					} else {
						tex.mainTexture = loaded_tex;
						
						// 読み込んだのでロード中を非表示にしておく
						load_icon_.SetActive(false);
						
						is_success = true;
					}

				} catch(Exception e) {
					Debug.LogWarningFormat(
						"Failed to load image. message : {0}, path : {1}", e.Message, file_cache_path);
					Destroy(loaded_tex);
					is_success = false;
				}
			}
		
			return is_success;
		}
		
		// ダウンロードでテクスチャ取得

		// バナーのダウンロード処理
		private IEnumerator DownloadBannerTexture(string root_path, string file_path,
				ButtonTemplate.DelegateFlag callback
		) {
			string filename = System.IO.Path.GetFileName(file_path);
			// An empty root loads by file name alone. Otherwise the root is joined with the
			// directory, without adding a separator. For example, root "R/" and file "img/b.png"
			// load "b.png" from "R/img".
			if(root_path == string.Empty) {

				// ダウンロードを行う
				yield return GameSystem.scene_controller.StartCoroutine(
					GameSystem.binder.LoadFile(GameSystem.scene_controller as MonoBehaviour, filename));
				
			} else {
				
				string filepath = System.IO.Path.GetDirectoryName(file_path);
				string load_root_path = root_path + filepath;
				// CDNからのダウンロード
				yield return GameSystem.scene_controller.StartCoroutine(
					GameSystem.binder.LoadFile(
						GameSystem.scene_controller as MonoBehaviour, load_root_path, filename));
			}

			// ダウンロードしたテクスチャを取得
			byte[] tex_data = GameSystem.binder.load_files[filename];
			
			// ロード
			yield return GameSystem.scene_controller.StartCoroutine(binder_.LoadTexture(filename, (SetBinderTexture p) => {
						// ロードしたテクスチャを設定
						p.Apply();
						
						// ローカルキャッシュに保存
						string file_cache_path = FileUtility
							.GetValidFilePath(PathManager.BannerSummonDirPath, filename, "_");
						// The cache is written only inside the apply callback, after the bytes
						// have loaded as a texture.
						FileUtility.EncryptSaveData(file_cache_path, tex_data);
			}, null ));
			
			// テキスチャのロードが失敗したら、リトライ。
			if(this.binder_.Status == SetBinderTexture.LoadStatus.Error) {
				Debug.LogWarningFormat("Failed to load image. name : {0}", filename);
				if(callback != null) {
					// エラー発生
					callback(-2);
				}
				yield return new WaitForSeconds(1);

				this.download_tex_enumerator_ = DownloadBannerTexture(root_path, file_path, callback);
				GameSystem.scene_controller.StartCoroutine(this.download_tex_enumerator_);
			}
		}
		#endregion // 召喚画面共通メソッド

		#region 削除処理
		private void OnDestroy() {
			button_.DelegateClear();
			
			button_ = null;
			scroll_ = null;
			sprite_ = null;
			load_icon_ = null;
			binder_ = null;
			// This coroutine runs on the scene controller, so it has to be stopped explicitly or
			// it would continue after this banner is destroyed.
			if(this.download_tex_enumerator_ != null) {
				GameSystem.scene_controller.StopCoroutine(this.download_tex_enumerator_);
				this.download_tex_enumerator_ = null;
			}
		}
		#endregion // 削除処理

	} // class SummonSpBanner

} // namespace Academy.Summon
