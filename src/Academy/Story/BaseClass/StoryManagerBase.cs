/*
 * Base story-scene component that holds the scene's font, sound, effect and picture managers and a
 * loading animation, and wraps a CRI bind module. Its coroutines bind CPK archives and load text,
 * textures and asset bundles, then hand each result to a delegate callback. Every bound CPK name
 * and loaded path is recorded, so Final can remove them from the binder again. Initialize must run
 * first, because it creates those record lists, and SetupCoroutine must run next to fetch the
 * binder before any load. DownloadList needs SetKeyList to have filled the static key list; it
 * fetches a resource list and passes it to OnCompleteDownloadList, whose stored codes the
 * encrypted loaders use to find their keys.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using static Academy.ResourceManager;
using Academy.Common;

namespace Academy.Story.BaseClass
{
	/// <summary>
	/// Derived story managers override the virtual lifecycle members; in this base
	/// is_continue_skipping always returns false.
	/// </summary>
	public class StoryManagerBase : MonoBehaviour
	{
		//	キャッシュファイル名
		private const string story_cache_name_ = "story_cache_list";
		/// <summary>
		/// Receives the CPK name once BindDataCoroutine has finished binding it.
		/// </summary>
		public delegate void OnBindDataCallback(string cpk_name);
		/// <summary>
		/// Receives the requested path and the file's bytes decoded as UTF-8.
		/// </summary>
		public delegate void OnLoadTextDataCallback(string path, string text);
		//	テクスチャの読み込み後処理関数のデリゲート
		public delegate void OnLoadTextureDataCallback(string path, Texture texture);
		//	AssetBundleの読み込み後処理関数のデリゲート
		public delegate void OnLoadAssetBundleDataCallback(string path, string asset_name, UnityEngine.Object asset);

		#region SERIALIZE_FIELD
		// フォント設定を扱うクラス
		[SerializeField] 
		protected StoryFontTypeManager font_type_manager_;

		// サウンド管理クラス
		[SerializeField] 
		protected StorySoundManager sound_manager_;

		// エフェクト管理クラス
		[SerializeField] 
		private StoryEffectManager effect_manager_;

		// 1枚絵管理クラス
		[SerializeField] 
		private StoryPictureManager picture_manager_;

		/// <summary>
		/// OnCompleteDownloadList drives progress_value on this animation; when it is null,
		/// downloads run with no progress display.
		/// </summary>
		[SerializeField]
		private LoadingAnimation loading_animation_;
		#endregion

		//	バインダー
		private CRI.BindModule binder_;
		//	事前にバンドしておきたいアセットをプールしておくプール
		private Dictionary<string, AssetBundle> asset_bundles_;
		//	ロード済みとしてリストアップしておくパスリスト
		private List<string> load_list_;
		/// <summary>
		/// CPK names bound through BindDataCoroutine, each stored once; Final removes them from the
		/// binder and clears the list.
		/// </summary>
		private List<string> bind_list_;
		/// <summary>
		/// Maps file name to ResourceCode; OnCompleteDownloadList replaces it with a new
		/// dictionary, and GetResourceCode reads it.
		/// </summary>
		private Dictionary<string, ResourceCode> resource_code_list_;

		/// <summary>
		/// Shared by all instances and assigned only by SetKeyList; it stays null until SetKeyList
		/// runs, and DownloadList searches it by file name.
		/// </summary>
		private static List<ResourceCode> key_list_;
		static StoryManagerBase()
		{
		}

		#region PUBLIC_STATE_PROPERTY
		// フォント設定クラス
		public StoryFontTypeManager font_type_manager
		{
			get
			{
				return this.font_type_manager_;
			}
		}

		// サウンド管理クラス
		public StorySoundManager sound_manager
		{
			get
			{
				return this.sound_manager_;
			}
		}

		// エフェクト管理クラス
		public StoryEffectManager effect_manager
		{
			get
			{
				return this.effect_manager_;
			}
		}

		// 1枚絵管理クラス
		public StoryPictureManager picture_manager
		{
			get
			{
				return this.picture_manager_;
			}
		}

		public LoadingAnimation loading_animation
		{
			get
			{
				return loading_animation_;
			}
		}

		public CRI.BindModule binder
		{
			get { return binder_; }
		}

		public virtual bool is_continue_skipping
		{
			get { return false; }
		}

		public List<string> resource_code_list
		{
			get
			{
				// Returns a new list of the keys, so callers cannot change the dictionary; the
				// dictionary is null until Initialize runs.
				return new List<string>(resource_code_list_.Keys);
			}
		}
		#endregion



		// 初期化処理
		public virtual void Initialize()
		{
			// The tracking collections are created here, so Initialize must come before any load,
			// download or Final call.
			load_list_ = new List<string>();
			bind_list_ = new List<string>();
			resource_code_list_ = new Dictionary<string, ResourceCode>();

			// このストーリーマネージャーインスタンスをアクティブにする
			gameObject.SetActive(true);
		}



		// セットアップ処理
		public virtual IEnumerator SetupCoroutine()
		{
			//	リソースのアンロード
			yield return Resources.UnloadUnusedAssets();
			//	はじめに、バインダーへの参照をストック
			binder_ = GameSystem.binder;

			//	フォントタイプリストの更新
			if (font_type_manager_ != null)
			{
				// The font manager is refreshed only when one was assigned in the inspector.
				font_type_manager.Refresh();
			}
		}

		// ストーリーの終了処理
		public virtual void Final()
		{
			// Final relies on binder_, so it must follow SetupCoroutine; binds are removed first,
			// then loaded files.
			Debug.Log(this.GetType() + "::Final.");

			//	処理が終わったバインドはバインダーから削除しておく
			foreach (var bind in bind_list_)
			{
				binder_.RemoveBind(bind);
			}
			Debug.Log("binder Remove Story Binds");
			//	処理が終わったファイルはバインダーから削除しておく
			foreach (var path in load_list_)
			{
				binder_.RemoveFile(path);
			}
			Debug.Log("binder Remove Story Files");
			//	はじめに、バインダーへの参照を破棄
			binder_ = null;

			// The lists are emptied but kept, and binder_ is null from here, so loads need
			// SetupCoroutine again.
			bind_list_.Clear();
			load_list_.Clear();
			resource_code_list_.Clear();

			// After this, the public manager properties return null.
			font_type_manager_ = null;
			sound_manager_ = null;
			effect_manager_ = null;
			picture_manager_ = null;
			loading_animation_ = null;

			//	リソースのアンロード
			Resources.UnloadUnusedAssets();
		}

		//	シーン移行時の挙動
		public virtual void ChangeScene()
		{
			// ストーリー中の音再生を終了
			sound_manager.AllStop();
		}



		//	AFSのデータをバインド
		public void BindData(string in_path, string cpk_name, OnBindDataCallback callback)
		{
			StartCoroutine(BindDataCoroutine(in_path, cpk_name, callback));
		}

		//	AFSのデータをバインドするコルーチン
		public IEnumerator BindDataCoroutine(string in_path, string cpk_name, OnBindDataCallback callback = null)
		{
			// The relative path is joined to the install target path, and backslashes are turned
			// into forward slashes; for example, "story\a.cpk" becomes "<install
			// path>/story/a.cpk".
			in_path = Path.Combine(CRI.BindModule.installTargetPath, in_path);
			in_path = in_path.Replace("\\", "/");
			yield return StartCoroutine(binder_.BindCpk(this, in_path, cpk_name, false));

			//	削除候補リストに登録しておく
			if (!bind_list_.Contains(cpk_name)) bind_list_.Add(cpk_name);

			// The callback is optional and runs only after the bind coroutine has finished.
			if (callback != null) callback(cpk_name);
		}



		//	テキストデータをロード
		public void LoadTextData(string path, OnLoadTextDataCallback callback)
		{
			StartCoroutine(LoadTextDataCoroutine(path, callback));
		}

		//	テキストデータをロードをするコルーチン
		public IEnumerator LoadTextDataCoroutine(string path, OnLoadTextDataCallback callback)
		{
			yield return StartCoroutine(binder_.LoadFile(this, path));
			// The bytes come from the binder's load_files dictionary under the same path, and they
			// stay there until Final removes the file.
			byte[] data = binder_.load_files[path];

			//	削除候補リストに登録しておく
			if (!load_list_.Contains(path))
				load_list_.Add(path);

			string text = System.Text.Encoding.UTF8.GetString(data);

			callback(path, text);
		}



		//	テクスチャデータをロード
		public void LoadTextureData(string path, OnLoadTextureDataCallback callback)
		{
			StartCoroutine(LoadTextureDataCoroutine(path, callback));
		}

		//	テクスチャデータをロードをするコルーチン
		public IEnumerator LoadTextureDataCoroutine(string path, OnLoadTextureDataCallback callback)
		{
			yield return StartCoroutine(binder_.LoadFile(this, path));
			byte[] data = binder_.load_files[path];

			//	削除候補リストに登録しておく
			if (!load_list_.Contains(path))
				load_list_.Add(path);

			// A 0x0 texture is a placeholder that LoadImage resizes to the decoded image. Clamp
			// stops the edges from wrapping, and Apply(false) uploads the texture without mipmaps.
			Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			texture.LoadImage(data);
			texture.wrapMode = TextureWrapMode.Clamp;
			texture.name = path;
			texture.Apply(false);

			callback(path, texture);
		}


		//	AssetBundleのデータをロード
		public void LoadAssetBundleData(string path, string asset_name, OnLoadAssetBundleDataCallback callback)
		{
			StartCoroutine(LoadAssetBundleDataCoroutine(path, asset_name, callback));
		}

		public IEnumerator LoadAssetBundleDataCoroutine(string path, string asset_name, OnLoadAssetBundleDataCallback callback)
		{
			Debug.Log("LoadAssetBundleDataCoroutine\n" + path + " : " + asset_name);
			yield return StartCoroutine(binder_.LoadFile(this, path));
			byte[] data = binder_.load_files[path];

			//	ロードしたパスは削除候補リストに登録しておく
			if (!load_list_.Contains(path))
				load_list_.Add(path);

			// Both the bundle creation and the asset load are asynchronous requests, polled once
			// per frame.
			AssetBundleCreateRequest request_bundle = AssetBundle.CreateFromMemory(data);
			while (!request_bundle.isDone)
			{
				yield return 0;
			}

			AssetBundle bundle = request_bundle.assetBundle;
			AssetBundleRequest request_asset = bundle.LoadAssetAsync(asset_name);
			while (!request_asset.isDone)
			{
				yield return 0;
			}

			// The asset is cloned, so bundle.Unload(false) can release the bundle while the
			// callback still gets a usable object.
			UnityEngine.Object asset = Instantiate(request_asset.asset);
			// 参照を切る場合はtrueにしておくこと
			bundle.Unload(false);
			//	一度参照をOFF
			request_asset = null;

			callback(path, asset_name, asset);
		}



		/// <summary>
		/// Drops at most one player model entry, the first match for the other sex: sex 1 removes
		/// the first "player_female" entry, and any other value removes the first "player_male"
		/// entry. It then downloads what the cache says is outdated and rebuilds
		/// resource_code_list_ from the list.
		/// </summary>
		public IEnumerator OnCompleteDownloadList(string list_name, List<ResourceCode> target_list, IEnumerator callback)
		{
			//	ここで不要なプレイヤーモデルを削る（違う性別のプレイヤーモデル）
			int index = -1;
			if (GameSystem.user.parameter.sex == 1)
			{
				index = target_list.FindIndex((ResourceCode p) => { return p.file_name.Contains("player_female"); });
			}
			else
			{
				index = target_list.FindIndex((ResourceCode p) => { return p.file_name.Contains("player_male"); });
			}
			if (-1 < index)
			{
				target_list.RemoveAt(index);
			}

			// The Downloader compares target_list with the cached list under the story cache name;
			// update_list holds the entries that need downloading.
			using (Downloader dl = new Downloader(story_cache_name_))
			{
				//	ロードしたリストを読み込み
				dl.LoadResourceList();
				//	セットリストコルーチンの実行
				yield return StartCoroutine(dl.SetResourceList(target_list));
				bool popup_wait = false;
				Transform popup = null;
				//	リストに存在するファイルの更新が必要
				if (dl.update_list.Count > 0)
				{
					// The check fails when free bytes are at most the total download size. Closing
					// this popup calls DownloadCancel(1), and nothing on this path clears
					// popup_wait.
					if (StorageInfo.GetStorageAvailableByte(StorageInfo.UnitByte.BYTE) <= (ulong)dl.download_total_size)
					{
						// 容量不足
						popup_wait = true;
						popup = GameSystem.popup_manager.SetPopup(
							(int)Academy.Popup.PopupManager.PopupID.Default,
							new Vector2(600, 300),
							true,
							false,
							GameTextBank.GameTextList.GetTable("Common", "STORAGE_UNAVAILABLE").text,
							null,
							null,
							null,
							true,
							100,
							(int p) => { DownloadCancel(1); });
						popup.GetComponent<Popup.Popup>().SetDepth(100, 150);

						while (popup_wait)
							yield return null;
						// 容量不足なので処理を抜ける
						yield break;
					}
					// 総容量をMBに変換
					int size_mb = Mathf.CeilToInt(dl.download_total_size / Mathf.Pow(1024.0f, 2));
					// ダウンロードサイズが50MB以上
					if (size_mb >= 50)
					{
						// The OK button clears popup_wait so the download goes ahead, and the
						// cancel button calls DownloadCancel(2).
						popup_wait = true;
						popup = GameSystem.popup_manager.SetPopup(
							(int)Academy.Popup.PopupManager.PopupID.Default,
							new Vector2(600, 300),
							true,
							true,
							string.Format(GameTextBank.GameTextList.GetTable("Title", "TITLE_DOWNLOAD_WARNING").text, 50, "MB"),
							(int p) => { popup_wait = false; },
							(int p) => { DownloadCancel(2); },
							null,
							false,
							100,
							null);
						popup.GetComponent<Popup.Popup>().SetDepth(100, 150);

						while (popup_wait)
							yield return null;
					}
				}

				//	インストーラーイベントのインスタンス化
				GameSystem.binder.SetInstallerSize(3);
				//	ローカルストレージからダウンロードするコルーチン
				bool completed = false;
				// Download runs as its own coroutine and sets completed through its callback,
				// while this coroutine polls the flag.
				StartCoroutine(dl.Download(this, () => { completed = true; }));
				if (loading_animation_ != null)
				{
					float check_time = Time.realtimeSinceStartup;
					float progress = 0.0f;
					while (!completed)
					{
						yield return 0;
						progress = (binder.loading_progress / 100.0f);
						// Progress is the binder's percentage scaled to 0–1; once it reaches 1 the
						// bar is no longer updated until completion.
						if (progress < 1.0f)
						{
							// どんな理由で止まっているのか分からないのでポップアップを表示する
							if (progress == loading_animation_.progress_value)
							{
								// check_time resets whenever progress changes. If progress stays
								// at the same value, say 0.4, for 90 real seconds, the failure
								// popup appears, and closing it restarts the 90-second wait.
								if (Time.realtimeSinceStartup - check_time >= 90.0f)
								{
									popup_wait = true;
									popup = GameSystem.popup_manager.SetPopup(
										(int)Academy.Popup.PopupManager.PopupID.Default,
										new Vector2(600, 300),
										true,
										false,
										GameTextBank.GameTextList.GetTable("Common", "FAILED_DOWNLOAD").text,
										null,
										null,
										null,
										true,
										100,
										(int p) => { popup_wait = false; check_time = Time.realtimeSinceStartup; });
									popup.GetComponent<Popup.Popup>().SetDepth(100, 150);

									while (popup_wait)
										yield return null;
								}
								else
								{
									loading_animation_.progress_value = progress;
								}
							}
							else
							{
								loading_animation_.progress_value = progress;
								check_time = Time.realtimeSinceStartup;
							}
						}
					}
					//	完了したので進捗を強制的に100にする
					loading_animation_.progress_value = 1.0f;
				}
				// This second wait also covers the case where there is no loading animation and
				// the loop above was skipped.
				while (!completed)
					yield return 0;
				yield return 0;

				// ダウンロード済みリスト初期化
				var current_resources = new Dictionary<string, ResourceCode>();
				foreach (var code in target_list)
				{
					// Dictionary.Add throws if two entries share a file_name.
					current_resources.Add(code.file_name, code);
				}
				// The dictionary is replaced, not merged, so only the latest list's codes can be
				// found afterwards.
				resource_code_list_ = current_resources;
			}
			// The caller's coroutine runs after the download, nested so this coroutine waits for
			// it.
			if (null != callback)
				yield return StartCoroutine(callback);
		}

		//	リストファイルのダウンロードを開始する
		public IEnumerator DownloadList(string list_name, IEnumerator callback)
		{
			Transform popup = null;
			bool popup_wait = false;
			// The timeout is measured from here and restarts only when the failure popup is
			// closed, not when progress changes.
			float load_time = Time.realtimeSinceStartup;
			List<ResourceCode> new_download_list = null;
			Debug.Log("DownloadList : " + list_name);

			// キャッシュに入れるのは新しいダウンロードリスト
			var new_key_data = key_list_.Find((ResourceCode p) => { return p.file_name == list_name; });
			if (!String.IsNullOrEmpty(new_key_data.file_name))
			{
				using (Downloader dl = new Downloader(story_cache_name_))
				{
					// ロードしたリストを読み込み
					dl.LoadResourceList();

					// 設定リストを作る
					List<ResourceCode> target_list = new List<ResourceCode>();
					target_list.Add(new_key_data);
					// セットリストコルーチンの実行
					yield return StartCoroutine(dl.SetResourceList(target_list));

					// ローカルストレージからダウンロードするコルーチン
					bool completed = false;
					// The completed flag is polled every 0.2 s, so any list download that runs
					// past 90 seconds shows the failure popup.
					StartCoroutine(dl.Download(this, () => { completed = true; }));
					while (!completed)
					{
						// どんな理由で止まっているのか分からないのでポップアップを表示する
						if (Time.realtimeSinceStartup - load_time >= 90.0f)
						{
							popup_wait = true;
							popup = GameSystem.popup_manager.SetPopup(
								(int)Academy.Popup.PopupManager.PopupID.Default,
								new Vector2(600, 300),
								true,
								false,
								GameTextBank.GameTextList.GetTable("Common", "FAILED_DOWNLOAD").text,
								null,
								null,
								null,
								true,
								100,
								(int p) => { popup_wait = false; load_time = Time.realtimeSinceStartup; });
							popup.GetComponent<Popup.Popup>().SetDepth(100, 150);

							while (popup_wait)
								yield return new WaitForSeconds(0.2f);
						}
						else
						{
							yield return new WaitForSeconds(0.2f);
						}
					}
				}
				using (Encryption.SecureFile sf = new Encryption.SecureFile())
				{
					String path = String.Format("{0}/{1}", CRI.BindModule.installTargetPath, new_key_data.file_name).Replace("\\", "/");
					byte[] cache_data;

					// The security flag decides whether the file is decrypted with an AES key
					// built from the entry's init_vector and pass_key.
					if (true == new_key_data.security)
					{
						// 鍵の読み込み
						Encryption.AES aes = new Encryption.AES();
						aes.SetAesKey(new_key_data.init_vector, new_key_data.pass_key);
						sf.Load(path, aes, out cache_data);
					}
					else
						// セーブファイルを指定してファイルを読み込み
						sf.Load(path, null, out cache_data);
					try
					{
						Debug.Log(list_name + "\n" + sf.GetText());
						// The file is parsed as a JSON array of ResourceCode; a JsonException is
						// logged and replaced by an empty list.
						new_download_list = sf.GetJson<List<ResourceCode>>();
					}
					catch (LitJson.JsonException temp_exception)
					{
						LitJson.JsonException e = temp_exception;
						Debug.LogException(e);
						new_download_list = new List<ResourceCode>();
					}
				}
			}
			else
			{
				Debug.LogErrorFormat("is not found {0} in {1}!", list_name, "story_key");
			}
			// Runs with the parsed list, which stays null when the key was not found.
			yield return StartCoroutine(OnCompleteDownloadList(list_name, new_download_list, callback));
		}

		// 暗号化されたテキストをロード
		public void LoadEncryptTextData(string in_dir_path, string filename, OnLoadTextDataCallback callback)
		{
			//	アクセス先のパスを取得
			string path = Path.Combine(in_dir_path, filename);
			path = path.Replace("\\", "/");
			// 読み込んだデータ
			String text = String.Empty;

			// セキュアファイルを使ってロード
			using (Encryption.SecureFile sf = new Encryption.SecureFile())
			{
				ResourceCode code = new ResourceCode();
				// If no resource code matches, text stays empty and the callback is not called.
				if (GetResourceCode(filename, ref code))
				{
					if (true == code.security)
					{
						// 鍵の読み込み
						Encryption.AES aes = new Encryption.AES();
						aes.SetAesKey(code.init_vector, code.pass_key);
						byte[] data;
						sf.Load(path, aes, out data);
						// Unlike DownloadList, this method disposes the AES object right after the
						// load.
						aes.Dispose();

						//	text保存
						if (data != null)
						{
							text = System.Text.Encoding.UTF8.GetString(data);
						}
					}
					else
					{
						byte[] data;
						sf.Load(path, null, out data);

						if (data != null)
						{
							text = System.Text.Encoding.UTF8.GetString(data);
						}
					}
				}
			}

			// This method is synchronous, unlike LoadTextData, and it calls the callback only for
			// non-empty text.
			if (text.Length > 0)
			{
				//	取得したデータを引数にデリゲート先の処理を呼び出し
				callback(path, text);
			}
		}

		// 暗号化されたテクスチャをロード
		public void LoadEncryptTextureData(string in_dir_path, string filename, OnLoadTextureDataCallback callback)
		{
			//	アクセス先のパスを取得
			string path = Path.Combine(in_dir_path, filename);
			path = path.Replace("\\", "/");
			// 読み込んだデータ
			Texture2D texture = null;

			// セキュアファイルを使ってロード
			using (Encryption.SecureFile sf = new Encryption.SecureFile())
			{
				ResourceCode code = new ResourceCode();
				if (GetResourceCode(filename, ref code))
				{
					// 暗号化対象のファイルなら復号して処理を実行
					if (true == code.security)
					{
						// 鍵の読み込み
						Encryption.AES aes = new Encryption.AES();
						aes.SetAesKey(code.init_vector, code.pass_key);
						byte[] data;
						sf.Load(path, aes, out data);
						aes.Dispose();

						if (data != null)
						{
							texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
							texture.LoadImage(data);
							texture.wrapMode = TextureWrapMode.Clamp;
							// The texture is named after the part of the name after the last '/';
							// for example, "chara/face01.png" gives "face01.png", and a name with
							// no '/' gives -1 + 1 = 0, so the whole name is kept.
							texture.name = filename.Substring(filename.LastIndexOf('/') + 1);
							texture.Apply(false);
						}
					}
					else
					{
						// 暗号化されていないファイルなら処理を実行
						byte[] data;
						sf.Load(path, null, out data);
						if (data != null)
						{
							texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
							texture.LoadImage(data);
							texture.wrapMode = TextureWrapMode.Clamp;
							texture.name = filename.Substring(filename.LastIndexOf('/') + 1);
							texture.Apply(false);
						}
					}
				}
			}

			// No callback runs when no code matched or no data was read.
			if (texture != null)
			{
				//	取得したテクスチャを引数にデリゲート先の処理を呼び出し
				callback(path, texture);
			}
		}

		/// <summary>
		/// A null or empty name returns false. Otherwise an exact key is tried first, then the
		/// first key that contains filename; for example, "bg01" matches "story/bg01.png", and
		/// which key wins among several matches depends on the dictionary's order.
		/// </summary>
		protected bool GetResourceCode(string filename, ref ResourceCode code)
		{
			if (string.IsNullOrEmpty(filename))
				return false;
			// ダウンロードリストに含まれているか
			if (resource_code_list_.ContainsKey(filename))
			{
				code = resource_code_list_[filename];
				return true;
			}
			else
			{
				var keys = resource_code_list_.Keys;
				foreach (var key in keys)
				{
					if (key.Contains(filename))
					{
						code = resource_code_list_[key];
						return true;
					}
				}
			}

			return false;

		}

		private void DownloadCancel(int flag)
		{
			// 現在フェード中かどうか
			bool no_fade = GameSystem.fade_controller.FadeAlpha() == 0.0f;
			// This remaps the previous scene id to the screen to return to: CharacterMakeing goes
			// to Title and ArcanaBattle to BookShelf. Story and Introduce mean there is no return
			// and nothing happens. Other ids return to the previous scene as they are.
			int scene_id = GameSystem.scene_manager.before_scene_id;
			switch (scene_id)
			{
				case (int)SceneName.CharacterMakeing: scene_id = (int)SceneName.Title; break;
				case (int)SceneName.ArcanaBattle: scene_id = (int)SceneName.BookShelf; break;
				case (int)SceneName.Story: scene_id = -1; break;
				case (int)SceneName.Introduce: scene_id = -1; break;
			}
			// 戻る先がある場合
			if (scene_id != -1)
			{
				// 戻る
				GameSystem.scene_manager.NextScene(scene_id, no_fade);
			}
		}

		public static void SetKeyList(string json)
		{
			// Parses a JSON array of ResourceCode and replaces the shared key list that
			// DownloadList searches.
			var keyList = LitJson.JsonMapper.ToObject<ResourceCode[]>(json);
			key_list_ = new List<ResourceCode>(keyList);
		}
	}
}
