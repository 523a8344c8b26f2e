/*
 * Wraps a CRI file-system binder and drives three jobs: downloading files into persistentDataPath,
 * binding CPKs, files and directories, and loading file bytes into an in-memory cache. An
 * InstallRequest overload waits until no other install is running, then sets isInstall and queues
 * InstallRequestForm entries. It then runs _Install, which starts up to numberOfInstallers
 * parallel _SingleInstall coroutines, and finally runs _InstallEnd, which fires installComplete
 * and clears the queue. Bind methods record each finished bind request in bind_item_ under a name,
 * which both blocks duplicate binds and lets RemoveBind unbind and dispose it later. LoadFile
 * results are stored in load_files_ keyed by the path string the caller passed. GetData reads from
 * that cache and falls back to the file on disk.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CRI
{
	/// <summary>
	/// Binder クラスラップ
	/// </summary>
	[System.Serializable]
	public class BindModule
	{
		/// <summary>
		/// Optional callbacks. installError and installed receive the file name of one request, and
		/// installComplete fires once per InstallRequest call after its whole batch ends.
		/// </summary>
		public InstallError installError;					//インストール エラー デリゲート
		public InstallComplete installComplete;				//インストール完了 デリゲート
		public Installed installed;							//インストール済みファイル名 デリゲート

		protected CriFsBinder binder_;
		/// <summary>
		/// Maps a caller-chosen name to its finished bind request. RemoveBind uses the request's
		/// bindId, and the bind methods use the key to skip a name that is already bound.
		/// </summary>
		protected Dictionary<string, CriFsBindRequest> bind_item_;
		/// <summary>
		/// Cache of loaded file bytes, keyed by the exact path string given to LoadFile. A
		/// different spelling of the same path becomes a separate entry.
		/// </summary>
		protected Dictionary<string, byte[]> load_files_;

        /// <summary>
        /// DLのインストールList
        /// </summary>
		private List<InstallRequestForm> install_request_list_ = new List<InstallRequestForm>();

        /// <summary>
        /// One queued download. IsInstall marks that a _SingleInstall was dispatched for it, and
        /// progress holds that request's fraction done as CRI reports it.
        /// </summary>
        public class InstallRequestForm
        {
            //CriFsInstallRequest
            public CriFsInstallRequest request;
			//constructor
			public InstallRequestForm(string in_src_path, string in_dst_path, string in_file_name)
			{
				this.src_path = in_src_path;
				this.dst_path = in_dst_path;
				this.file_name = in_file_name;
				this.is_binder = false;
                IsInstall = false;
                progress = 0.0f;
			}
			public InstallRequestForm(string in_src_path, string in_dst_path, string in_file_name, bool binder)
			{
				this.src_path = in_src_path;
				this.dst_path = in_dst_path;
				this.file_name = in_file_name;
				this.is_binder = binder;
                IsInstall = false;
                progress = 0.0f;
			}
            /// <summary>
            /// clone
            /// </summary>
            public InstallRequestForm clone()
			{
				// Shallow copy. _SingleInstall keeps it so the file name is still available for
				// callbacks after the shared list is cleared.
				return (InstallRequestForm)MemberwiseClone();
			}
			//dest file name
			public string file_name { get; private set; }
			//src path
			public string src_path { get; private set; }
			//dst path
			public string dst_path { get; private set; }
            //install progress bar
            public float progress { get; set; }
			//is binder install
			public bool is_binder { get; private set; }

			/// <summary>
			/// Set when _Install dispatches this form, and reset by the error path so a later pass
			/// picks the form up again.
			/// </summary>
			public bool IsInstall
			{
				get;
				set;
			}
		}

        /// <summary>
        /// CPK PATH 
        /// </summary>
        public class InstallPath
        {
            /// <summary>
            /// パス
            /// </summary>
            public string root_path;

            /// <summary>
            /// ファイル
            /// </summary>
            public string cpk_name;

            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="in_root_path">directory root path</param>
            /// <param name="in_cpk_name">cpk name</param>
            public InstallPath(string in_root_path, string in_cpk_name)
            {
                this.root_path = in_root_path;
                this.cpk_name = in_cpk_name;
            }
        }

        /// <summary>
        /// インストール完了
        /// </summary>
        public delegate void InstallComplete();

        /// <summary>
        /// インストール エラー
        /// </summary>
        public delegate void InstallError(string file_name);

        /// <summary>
        /// インストール済みファイル名
        /// </summary>
        public delegate void Installed(string file_name);

		private float progress_;							//インストールプログレスバー
		/// <summary>
		/// Counts forms that finished successfully in the current batch. _Install's loop ends when
		/// it reaches the list size.
		/// </summary>
		private int install_count_;							//インストールカウント
		public const int DefaultInstallBufferSize = 4096;	//インストールバッファサイズデフォルト
		public const int DefaultInstallSize = 2;			//インストール数デフォルト
		public const int DefaultBinderSize = 8;				//バインダーサイズデフォルト
		public const float InstallProgressMax = 100;		//インストールプログレスバー最大数 100%
		public const float ProgressBarUpdateSeconds = 0.3f; //プログレスバー更新サイクル 0.3秒

		/// <summary>
		/// 同時インストール数の段階(SetInstallerSizeに渡す)
		/// </summary>
		public enum LOADING_CHUNK_SIZE
		{
			/// <summary>
			/// Its only member equals DefaultInstallSize, that is 2 concurrent installers.
			/// </summary>
			LOADING_SMALL = DefaultInstallSize,
		}

		/// <summary>
		/// True from _InstallStart until _InstallEnd. New InstallRequest calls spin in _InstallWait
		/// while it is set, so batches never overlap.
		/// </summary>
		public bool isInstall
		{
			get;
			private set;
		}

		/// <summary>
		/// Found once at construction. Object.FindObjectOfType returns null when the scene has no
		/// CriWareInitializer, and the Set* methods and _Install all read fileSystemConfig through
		/// this reference.
		/// </summary>
		public CriWareInitializer cri_ware_initialize
		{
			get;
			private set;
		}

        /// <summary>
        /// Unity側のStreamingAssetsのパスを返す
        /// </summary>
		public static string streamingAssetPath
		{
			get
			{
				return CriWare.streamingAssetsPath;
			}
		}
		
		/// <summary>
		/// セーブデータのパス
		/// </summary>
		public static string saveDataTargetPath
		{
			get
			{
				return UnityEngine.Application.persistentDataPath;
			}
		}
        
		/// <summary>
		/// DLファイルのパス
		/// </summary>
		public static string installTargetPath
		{
			get
			{
				return UnityEngine.Application.persistentDataPath;
			}
		}

		public float loading_progress
		{
			get
			{
				// Keeps callers within 0 to 100 whatever _StartInstallProgress last computed.
				return Mathf.Clamp(progress_, 0.0f, InstallProgressMax);
			}
		}

		public CriFsBinder binder 
		{ 
			get 
			{ 
				return binder_; 
			} 
		}

		public Dictionary<string, byte[]> load_files { get { return load_files_; } }

        /// <summary>
        /// Bind Handle
        /// </summary>
		public BindModule()
		{
			// Each instance owns its own binder. Dispose must be called to release it.
			this.binder_ = new CriFsBinder();
			this.bind_item_ = new Dictionary<string, CriFsBindRequest>();
			this.load_files_ = new Dictionary<string, byte[]>();
			cri_ware_initialize = Object.FindObjectOfType<CriWareInitializer>();
		}

        /// <summary>
        /// Bind Handle (名前付き)
        /// </summary>
        /// <param name="in_cpk_name">このバインドで読むCPK名(installTargetPath直下)。idの初期値にもなる</param>
		public BindModule(string in_cpk_name) : this()
		{
			// id starts equal to the CPK name but can be reassigned. cpk_name cannot be changed
			// afterwards.
			this.cpk_name = in_cpk_name;
			this.id = in_cpk_name;
		}

		/// <summary>
		/// 読み込み元のCPK名
		/// </summary>
		public string cpk_name { get; private set; }

		/// <summary>
		/// バインドの識別名
		/// </summary>
		public string id { get; set; }

        /// <summary>
        /// 明示的に開放
        /// </summary>
		public void Dispose()
		{
			// Unbinds every entry before disposing the binder they were bound through, then drops
			// the queued requests and cached bytes.
			Debug.Log("Binder Dispose.");
			this.RemoveBindAll ();
			this.binder_.Dispose ();
			this.install_request_list_.Clear ();
			this.load_files_.Clear ();
			this.bind_item_.Clear ();
		}
		
		/// <summary>
		/// The finalizer only drops references. It does not unbind or dispose the binder, so
		/// Dispose is still the way to release CRI resources.
		/// </summary>
		~BindModule()
		{
			binder_ = null;
			installError = null;
			installComplete = null;
			installed = null;
			install_request_list_ = null;
			load_files_ = null;
			bind_item_ = null;
		}

        /// <summary>
        /// バインダーのサイズを変更
        /// </summary>
        /// <param name="binderSize">バインダーサイズ</param>
        public void SetBinderSize(int binderSize = 8)
        {
            // Only edits the initializer's configuration object. _Install reads numberOfInstallers
            // from the same object at the start of each batch.
            cri_ware_initialize.fileSystemConfig.numberOfBinders = binderSize;
        }

        /// <summary>
        /// インストーラーのサイズを変更
        /// </summary>
        /// <param name="installerSize">インストーラーサイズ</param>
        public void SetInstallerSize(int installerSize = 2)
        {
            cri_ware_initialize.fileSystemConfig.numberOfInstallers = installerSize;
        }

        /// <summary>
        /// インストールサイズを変更
        /// </summary>
        /// <param name="bufferSize">インストールサイズ</param>
        public void SetInstallBufferSize(int bufferSize = 4096)
        {
            cri_ware_initialize.fileSystemConfig.installBufferSize = bufferSize;
        }

        /// <summary>
        /// ダウンロードリクエスト
        /// </summary>
        /// <param name="in_server_path">サーバパス</param>
        /// <param name="in_cpl_name">ファイル名</param>
        public IEnumerator InstallRequest(MonoBehaviour in_mono, string in_server_path, string in_cpl_name)
        {
            //インストールチェック
            do { yield return in_mono.StartCoroutine(_InstallWait()); } while (this.isInstall);

            //インストール開始
            _InstallStart();

            //ダウンロードするファイルをListに突っ込む
            _SetInstallRequest(in_server_path, in_cpl_name);

            //ダウンロード開始
            yield return in_mono.StartCoroutine(_Install(in_mono));

            //ダウンロード終了
            _InstallEnd();
        }

        /// <summary>
        /// ファイル名指定してDL
        /// </summary>
        /// <param name="in_mono"></param>
        /// <param name="in_cpl_file_path"></param>
        /// <returns></returns>
        public IEnumerator InstallRequest(MonoBehaviour in_mono, List<InstallPath> in_cpl_file_path)
        {
            //インストールチェック
            do { yield return in_mono.StartCoroutine(_InstallWait()); } while (this.isInstall);

            //インストール開始
            _InstallStart();

            //DLする名前ちぇっく
            foreach ( var pair in in_cpl_file_path)
            {
                //ダウンロードするファイルをInstallList
                _SetInstallRequest(pair.root_path, pair.cpk_name);
            }

            //ダウンロード開始
            yield return in_mono.StartCoroutine(_Install(in_mono));

            //ダウンロード終了
            _InstallEnd();
        }

		/// <summary>
		/// </summary>
		/// <param name="in_server_path">Server path.</param>
		/// <param name="in_cpl_name">In cpl name.</param>
		/// <param name="in_binder">If set to <c>true</c> in_binder.</param>
		public IEnumerator InstallRequestBind(MonoBehaviour in_mono, string in_server_path, string in_cpl_name, bool in_binder)
		{
			//インストールチェック
			do { yield return in_mono.StartCoroutine(_InstallWait()); } while (this.isInstall);
			
			//インストール開始
			_InstallStart();
			
			//ダウンロードするファイルをListに突っ込む
			_SetInstallRequest(in_server_path, in_cpl_name, in_binder);
			
			//ダウンロード開始
			yield return in_mono.StartCoroutine(_Install(in_mono));

			//ダウンロード終了
			_InstallEnd();
		}

        /// <summary>
        /// 実ダウンロード処理
        /// </summary>
		private IEnumerator _Install(MonoBehaviour in_mono)
		{
			//インストールプログレスバー開始
			in_mono.StartCoroutine( _StartInstallProgress());

			// Free installer slots for this batch. Each dispatch takes one, and the finish or
			// error callback returns it.
			var install_current_max_cnt = this.cri_ware_initialize.fileSystemConfig.numberOfInstallers;

			// Polls every 0.2 s until every queued form has finished successfully. A failed form
			// does not advance install_count_, so the batch keeps running until that form is
			// retried and succeeds.
			while (this.install_count_ < this.install_request_list_.Count)
			{
				if (this.install_count_ < this.install_request_list_.Count)
				{
					// Picks forms that are not yet dispatched or were released by an error.
					// Running forms are skipped.
					var request_form_list = install_request_list_.Where(p => !p.IsInstall).ToArray();
					// For example, with 2 slots and 5 pending forms the first pass starts 2. Later
					// passes start only as many as have since returned their slot.
					var install_limit = Mathf.Min(install_current_max_cnt, request_form_list.Length);

					for (var i = 0; i < install_limit; i++)
					{
						var request = request_form_list[i];

						Debug.Log(request.file_name);

						// The slot is taken and the form marked before the coroutine starts, so
						// the next poll cannot dispatch the same form again.
						install_current_max_cnt--;
						request.IsInstall = true;					
						// Runs only on success. It frees the slot and advances the completed count
						// that ends the loop.
						var finish = new System.Action (()=>{
							install_current_max_cnt++;
							this.install_count_++;
							Debug.Log("install_current_max_cnt" + install_current_max_cnt);
						});
						var error = new System.Action <InstallRequestForm>((req)=>{
							install_current_max_cnt++;
							// The form is found again by file name because the callback receives
							// the clone, not the list entry. Clearing IsInstall queues it for
							// retry.
							install_request_list_.Find (p=>p.file_name == req.file_name).IsInstall = false;
							Debug.Log("install_current_max_cnt" + install_current_max_cnt);
						});
						try
						{	
							if (!request.is_binder)
							{
								in_mono.StartCoroutine (_SingleInstall (in_mono, null, request, finish, error));
							}
							else
							{
								in_mono.StartCoroutine (_SingleInstall (in_mono, binder_, request, finish, error));
							}
						}
						catch(System.Exception e)
						{
							// This catch covers failures while starting the coroutine. It returns
							// the slot and requeues the form the same way the error callback does.
							Debug.LogErrorFormat("{0}\nlist size {1}, i {2}", e, request_form_list.Length, i);
							install_current_max_cnt++;
							request.IsInstall = false;
						}
					}
				}
				// The 0.2 s poll delay is the longest a freed slot waits before it is reused.
				yield return new WaitForSeconds( 0.2f);
			}
		}

        /// <summary>
        /// ダウンロード並列処理
        /// </summary>
        /// <param name="in_mono"></param>
        /// <param name="in_request"></param>
        /// <returns></returns>
		private IEnumerator _SingleInstall(MonoBehaviour in_mono, CriFsBinder binder, 
			InstallRequestForm form, System.Action finish, System.Action <InstallRequestForm> error)
		{
			CriFsInstallRequest request = null;

			//インストール情報をつくる
			var f = form.clone();
			//バインダでインストールを開始
			try
			{
				// For non-binder forms the binder passed in is null. Binder forms install through
				// binder_, as chosen in _Install.
				request = CriFsUtility.Install(binder, form.src_path, form.dst_path);
			}
			catch (System.Exception e) {
				Debug.LogException (e);
				Debug.LogErrorFormat ("CriFsUtility.Install Error :\n{0} -> {1}", form.src_path, form.dst_path);
				// The failure is reported twice: installError notifies the owner, and error tells
				// _Install to free the slot and requeue the form.
				if (installError != null) {
					this.installError (f.file_name);
				}
				if (request != null) {
					request.Dispose ();
				}
				request = null;

				error (f);
				f = null;
				yield break;
			}

			// Starts per-request progress sampling, which _StartInstallProgress turns into the
			// overall percentage.
			Debug.LogWarningFormat ("Download Start : {0}", request.sourcePath);
			//インストール進捗を保存
			in_mono.StartCoroutine (this._InstallProgress (request));
			
			//インストールが終わるまで待機する
			while (!request.isDone)
			{
				yield return new WaitForSeconds( 0.2f);
			}

			// A non-null error after isDone means the download failed. It takes the same
			// report-and-requeue path as a failed start.
			if (request.error != null)
			{
				Debug.LogErrorFormat ("Download Error : {0}\n{1}", request.sourcePath, request.error);
				if (this.installError != null)
				{
					this.installError(f.file_name);
				}
				request.Dispose();
				request = null;

				error (f);
				f = null;

				yield break;
			}
			if (this.installed != null)
			{
				this.installed(f.file_name);
			}
			// install_count_ has not been incremented yet, so 1 is added here to show the count
			// that includes this file.
			Debug.LogWarningFormat ("Download End : {0}\nInstall Count {1}/{2}", request.sourcePath, install_count_+1, install_request_list_.Count);
			request.Dispose();
			request = null;	

			// Called last so the completed count rises only after installed has fired and the
			// request is disposed.
			finish ();
			f = null;
		}

        /// <summary>
        /// インストールリクエスト
        /// </summary>
        /// <param name="in_server_path">サーバパス</param>
        /// <param name="in_file_name">ファイル名</param>
        private void _SetInstallRequest(string in_server_path, string in_file_name)
        {
            // The source is the server path joined with the file name. The destination is always
            // persistentDataPath plus the same name, so the same name always overwrites the same
            // local file.
            string src_path = System.IO.Path.Combine(in_server_path, in_file_name);
            string dst_path = System.IO.Path.Combine(installTargetPath, in_file_name);

			Debug.Log( string.Format("{0}\n{1}", src_path, dst_path));

			InstallRequestForm request = new InstallRequestForm(src_path, dst_path, in_file_name);
			
			install_request_list_.Add(request);
        }
        private void _SetInstallRequest(string in_server_path, string in_file_name, bool isbinder)
        {
            string src_path = System.IO.Path.Combine(in_server_path, in_file_name);
            string dst_path = System.IO.Path.Combine(installTargetPath, in_file_name);

            Debug.Log(string.Format("{0}\n{1}", src_path, dst_path));

            InstallRequestForm request = new InstallRequestForm(src_path, dst_path, in_file_name, isbinder);

            install_request_list_.Add(request);
        }

        /// <summary>
        /// インストールチェック
        /// </summary>
        private IEnumerator _InstallWait()
        {
			// Yields one frame at a time while another batch is running.
			while( this.isInstall)
			{
				yield return null;
			}
		}

        /// <summary>
        /// インストール進行状態
        /// </summary>
        private IEnumerator _InstallProgress(CriFsInstallRequest request)
        {
			while (!request.isDone)
			{
				// Writes to the form at index install_count_, the position of the next form still
				// to complete.
				this.install_request_list_[install_count_].progress = request.progress;
				yield return new WaitForSeconds( BindModule.ProgressBarUpdateSeconds);
			}
		}

        /// <summary>
        /// 描写開始
        /// </summary>
        private IEnumerator _StartInstallProgress()
        {
			// The batch size is captured once. Forms queued after this point do not enter the
			// percentage.
			int max_cnt = this.install_request_list_.Count;

			while (install_count_ < max_cnt)
			{
				yield return new WaitForSeconds(BindModule.ProgressBarUpdateSeconds);
				if( install_count_ >= max_cnt || !this.isInstall)
				{
					break;
				}
				float max = max_cnt * InstallProgressMax;
				// Completed files count as 100 each, and the current one adds its fraction times
				// 100. For example, 4 files with 1 done and the next at 0.5 give curr 150 and max
				// 400, so progress_ becomes 150 × 100 / 400 = 37.5.
				float curr = install_count_ * InstallProgressMax + this.install_request_list_[install_count_].progress * InstallProgressMax;

				this.progress_ = curr * InstallProgressMax / max;
				this.progress_ = Utility.ToRoundDown(this.progress_, 2);
				if( progress_ >= InstallProgressMax)
                {
                    Debug.LogError(this.progress_);
                }
            }
		}

        /// <summary>
        /// インストール開始
        /// </summary>
        private void _InstallStart()
        {
            Debug.Log("Install Start.");

			// Recreates the list if the finalizer path left it null.
			if( install_request_list_ == null)
            {
                install_request_list_ = new List<InstallRequestForm>();
            }
			this.progress_ = 0;
            this.install_count_ = 0;
            this.isInstall = true;
        }

        /// <summary>
        /// インストール終了
        /// </summary>
        private void _InstallEnd()
        {
            Debug.Log("Install End.");

            // installComplete is invoked only when it has been assigned.
            if (this.installComplete != null)
            {
                this.installComplete();
            }

            // installComplete ran while isInstall was still true. A new InstallRequest started
            // from that callback therefore waits a frame in _InstallWait and sees this batch's
            // list already cleared.
            this.isInstall = false;
            _InstallRequestCleat();
            this.install_count_ = 0;
        }

        /// <summary>
        /// インストールリクエストList クリア
        /// </summary>
		private void _InstallRequestCleat()
        {
			this.install_request_list_.Clear();
		}

        /// <summary>
        /// BindCpk バインド
        /// </summary>
        /// <param name="in_directory_path">DirectoryPath</param>
        /// <param name="in_cpl_path">cpl name</param>
        /// <param name="is_auto_install">認証してない場合でも、BinderItemに登録する</param>
        public IEnumerator BindCpk(MonoBehaviour in_mono, string in_directory_path, string in_cpl_name, bool is_auto_install = false)
        {
            // CheckBindPath fills path and reports whether this name is already bound.
            string path = null;

            //バインドチェック
            if ( CheckBindPath(ref path, in_directory_path, in_cpl_name))
            {
                yield break;
            }
			
            //バインドリクエスト作成
            var request = CriFsUtility.BindCpk(binder_, path);
            yield return request.WaitForDone(in_mono);

            if (request.error != null)
            {
                Debug.LogWarning(request.error);
                // With is_auto_install set, a failed bind request is still registered under the
                // name, so later binds of that name are skipped. RemoveBind can still unbind and
                // dispose it.
                if (!is_auto_install)
                {
                    yield break;
                }

            }
            //バインドリクエスト登録
            bind_item_.Add(in_cpl_name, request);
            Debug.Log("Bind Count : " + this.bind_item_.Count + " BindCpk End. " + in_cpl_name);
        }

        /// <summary>
        /// BindFile バインド 
        /// </summary>
        /// <param name="in_directory_path">DirectoryPath</param>
        /// <param name="in_cpl_path">cpl name</param>
		public IEnumerator BindFile(MonoBehaviour in_mono, string in_directory_path, string in_file_name)
        {
            string path = null;

            //バインドチェック
            if ( CheckBindPath(ref path, in_directory_path, in_file_name))
            {
                yield break;
            }

            //バインドリクエスト作成
            var request = CriFsUtility.BindFile(binder_, path);
            yield return request.WaitForDone(in_mono);
			
            // On failure nothing is registered, so the same name can be bound again later.
            if ( request.error != null)
            {
                Debug.LogWarning(request.error);
                yield break;
            }
            //バインドリクエスト登録
            bind_item_.Add(in_file_name, request);
            Debug.Log("Bind Count : " + this.bind_item_.Count + " BindFile End. " + in_file_name);
        }

        /// <summary>
        /// ディレクトリをバインド
        /// </summary>
        /// <param name="in_directory_path">DirectoryPath</param>
        public IEnumerator BindDirectory(MonoBehaviour in_mono, string in_directory_path)
        {
            // This overload keys the entry by the full directory path. The two-argument overload
            // keys it by directory name only.
            string path = in_directory_path;

            //バインドチェック
            if (bind_item_.ContainsKey(in_directory_path))
            {
                yield break;
            }
            Debug.Log(path);
			
            //バインドリクエスト作成
            var request = CriFsUtility.BindDirectory(binder_, path);
            yield return request.WaitForDone(in_mono);

            if (request.error != null)
            {
                Debug.LogWarning(request.error);
                yield break;
            }
            //バインドリクエスト登録
            bind_item_.Add(in_directory_path, request);
            Debug.Log("Bind Count : " + this.bind_item_.Count + " BindDirectory End. " + in_directory_path);
        }

        /// <summary>
        /// ディレクトリをバインド
        /// </summary>
        /// <param name="in_directory_path">DirectoryPath</param>
        public IEnumerator BindDirectory(MonoBehaviour in_mono, string in_root_path,string in_directory_name)
        {
            string path = null;
			
            //バインドチェック
            if ( CheckBindPath(ref path, in_root_path, in_directory_name))
            {
                yield break;
            }
			
            //バインドリクエスト作成
            var request = CriFsUtility.BindDirectory(binder_, path);
            yield return request.WaitForDone(in_mono);

            if (request.error != null)
            {
                Debug.LogWarning(request.error);
                yield break;
            }
            //バインドリクエスト登録
            bind_item_.Add(in_directory_name, request);
            Debug.Log("Bind Count : " + this.bind_item_.Count + " BindDirectory End. " + in_directory_name);
        }

        /// <summary>
        /// バインドチェック
        /// </summary>
        /// <param name="in_directory_path">DirectoryPath</param>
        private bool CheckBindPath(ref string path, string in_root_path, string in_directory_name)
        {
            // The duplicate check uses only the name part, not the combined path. The same name
            // under a different root counts as already bound.
            path = System.IO.Path.Combine(in_root_path, in_directory_name);
            Debug.Log(path);
            if (bind_item_.ContainsKey(in_directory_name))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ファイルのロード
        /// </summary>
        /// <param name="in_directory_path">DirectoryPath</param>
        /// <param name="in_cpl_path">cpl name</param>
		public IEnumerator LoadFile(MonoBehaviour in_mono, string in_root_path, string in_file_path)
        {
            string path = System.IO.Path.Combine(in_root_path, in_file_path);

            //バインドチェック
            if (load_files_.ContainsKey(in_file_path))
            {
                yield break;
            }
            // This overload loads the combined path without binder_, and the using block disposes
            // the request on every exit, including the error return.
            using(var request = CriFsUtility.LoadFile(path, 1 * 1024 * 1024))
            {
                Debug.Log(path);
			
                //ファイルが開かれるまで待機
                yield return request.WaitForDone(in_mono);

                //エラーハンドリング
                if( request.error != null )
                {
                    Debug.LogWarning(request.error + "\n" + path);
                    yield break;
                }
                AddFile(in_file_path, request.bytes);
                Debug.Log("LoadFile End. " + in_file_path);
            }
        }

		/// <summary>
		/// ファイルのロード
		/// </summary>
        /// <param name="in_mono"></param>
        /// <param name="in_root_path"></param>
        /// <param name="in_file_path"></param>
        /// <param name="in_read_unit_size"></param>
        public IEnumerator LoadFile(MonoBehaviour in_mono, string in_root_path, string in_file_path, int in_read_unit_size)
        {
			string path = System.IO.Path.Combine( in_root_path, in_file_path);
			
			//バインドチェック
			if( load_files_.ContainsKey( in_file_path))
			{
				yield break;
			}

			// Loads through binder_, so the path is resolved against whatever this module has
			// bound.
			var request = CriFsUtility.LoadFile(binder_, path, in_read_unit_size);
			Debug.Log( path);
			
			//ファイルが開かれるまで待機
			yield return request.WaitForDone( in_mono);
			
			//エラーハンドリング
			if( request.error != null )
			{
				Debug.LogWarning(request.error);
				yield break;
			}
			//登録
			AddFile( in_file_path, request.bytes);
			request.Dispose();
			request = null;
			Debug.Log( "LoadFile End. " + in_file_path);
		}

		/// <summary>
		/// ファイルのロード
		/// </summary>
        /// <param name="in_mono"></param>
        /// <param name="in_file_path"></param>
		public IEnumerator LoadFile(MonoBehaviour in_mono, string in_file_path)
        {
			//バインドチェック
			if( load_files_.ContainsKey( in_file_path))
			{
				yield break;
			}

			var request = CriFsUtility.LoadFile(binder_, in_file_path, 1 * 1024 * 1024);
			
			//ファイルが開かれるまで待機
			yield return request.WaitForDone( in_mono);
			
			//エラーハンドリング
			if( request.error != null )
			{
				Debug.LogWarning( "Load File : " + in_file_path + "   Error Msg : " + request.error);
				yield break;
			}
			//登録
			AddFile( in_file_path, request.bytes);
			// On the error path above, the request is returned without Stop or Dispose. Only the
			// success path releases it here.
			request.Stop();
			request.Dispose();
			request = null;
		}

		/// <summary>
		/// ファイルのロード
		/// </summary>
        /// <param name="in_mono"></param>
        /// <param name="in_file_path"></param>
        /// <param name="in_read_unit_size"></param>
		public IEnumerator LoadFile(MonoBehaviour in_mono, string in_file_path, int in_read_unit_size)
        {

			//バインドチェック
			if( load_files_.ContainsKey( in_file_path))
			{
				yield break;
			}

			var request = CriFsUtility.LoadFile(binder_, in_file_path, in_read_unit_size);
			
			//ファイルが開かれるまで待機
			yield return request.WaitForDone( in_mono);
			
			//エラーハンドリング
			if( request.error != null )
			{
				Debug.LogWarning(request.error);
				yield break;
			}
			//登録
			AddFile( in_file_path, request.bytes);
			request.Dispose();
			request = null;
		}

        /// <summary>
        /// 読み込んだファイルを保存
        /// </summary>
        /// <param name="in_file_path"></param>
        /// <param name="bytes"></param>
        private void AddFile(string in_file_path, byte[] bytes)
        {
			// Overwrites an existing entry. The LoadFile methods themselves return early when the
			// key already exists.
			if( this.load_files_.ContainsKey( in_file_path))
            {
                this.load_files_[in_file_path] = bytes;
            }
            else
            {
                this.load_files_.Add( in_file_path, bytes);
            }
        }

        /// <summary>
        /// ファイルのデータを取得(読み込み済みのもの、無ければinstallTargetPathにインストール済みのファイル)
        /// 見つからなければnull
        /// </summary>
        /// <param name="in_file_path"></param>
        public TxmData GetData(string in_file_path)
        {
            byte[] bytes;
            // A cache miss reads the installed file from persistentDataPath on each call without
            // caching it. A missing file returns null.
            if (!this.load_files_.TryGetValue(in_file_path, out bytes))
            {
                string path = System.IO.Path.Combine(installTargetPath, in_file_path);
                if (!System.IO.File.Exists(path))
                {
                    Debug.LogWarning("Not found : " + in_file_path);
                    return null;
                }
                bytes = System.IO.File.ReadAllBytes(path);
            }
            return new TxmData(bytes);
        }

        /// <summary>
        /// 指定したファイルを展開したバイトを削除
        /// </summary>
        /// <param name="in_file_path"></param>
        public void RemoveFile(string in_file_path)
        {
            this.load_files_.Remove(in_file_path);
        }

        /// <summary>
        /// 展開したバイトを削除
        /// </summary>
        public void RemoveFileAll()
        {
            this.load_files_.Clear();
        }

        /// <summary>
        /// Binderを削除
        /// </summary>
        /// <param name="in_bind_key">IntKey</param>
        public void RemoveBind(string in_bind_key)
        {
            // Unknown names are only logged, so removing a name twice is harmless.
            if (!bind_item_.ContainsKey(in_bind_key))
            {
                Debug.Log("Not biner : " + in_bind_key);
                return;
            }

            Debug.Log("Unbine " + in_bind_key);

            //バインド解除
            CriFsBinder.Unbind(bind_item_[in_bind_key].bindId);

            //BindRequest解放
            bind_item_[in_bind_key].Dispose();

            //削除
            bind_item_.Remove(in_bind_key);
        }

        /// <summary>
        /// Binderを削除
        /// </summary>
        public void RemoveBindAll()
        {
			Debug.Log("Unbine All");
			// Each entry is unbound and disposed inside the loop. The dictionary is cleared only
			// afterwards, because it cannot be modified while it is being enumerated.
			foreach (var bind in bind_item_)
			{
				CriFsBinder.Unbind(bind_item_[bind.Key].bindId);
				//BindRequest解放
				bind.Value.Dispose();
			}
			bind_item_.Clear();
        }

        /// <summary>
        /// バインド優先度を変更
        /// </summary>
        /// <param name="in_bind_key">IntKey</param>
        /// <param name="in_priority">優先度</param>
        public void SetPriority(string in_bind_key, int in_priority)
        {
            // Does nothing for names that are not bound.
            if (bind_item_.ContainsKey(in_bind_key))
            {
                CriFsBinder.SetPriority(bind_item_[in_bind_key].bindId, in_priority);
            }
        }

        /// <summary>
        /// ADXの登録データ
        /// </summary>
        public class ADXPostData
        {
            /// <summary>読み込むファイルの種類</summary>
            public enum LoadFileType
            {
                CueSheet,
            }

            public int load_type;
        }

        /// <summary>
        /// ADXファイルグループ(SE・BGM)ごとのキューシート登録
        /// CashePushでファイルグループにキューシートを積み、file_name_listのacbをacb_directoryから読み込む
        /// </summary>
        public class ADXGroup
        {
            /// <summary>
            /// Cue sheets grouped by group name. A group keeps duplicates if the same cue sheet is
            /// pushed twice.
            /// </summary>
            private Dictionary<string, List<CuesheetPostData>> cache_ = new Dictionary<string, List<CuesheetPostData>>();
            private List<string> file_name_list_ = new List<string>();

            /// <summary>acbファイルを置くディレクトリ</summary>
            public string acb_directory { get { return installTargetPath; } }

            /// <summary>積まれたキューシートのacbファイル名</summary>
            public List<string> file_name_list { get { return file_name_list_; } }

            /// <summary>積んだキューシートを全て外す</summary>
            public void DeleteFiles()
            {
                cache_.Clear();
                file_name_list_.Clear();
            }

            /// <summary>ファイルグループにキューシートを積む</summary>
            /// <param name="in_stream">awbからストリーム再生するか(BGM)、メモリに載せるか(SE)</param>
            public void CashePush(string in_group_name, CuesheetPostData in_cue_sheet, bool in_stream = true)
            {
                if (!cache_.ContainsKey(in_group_name))
                {
                    cache_.Add(in_group_name, new List<CuesheetPostData>());
                }
                cache_[in_group_name].Add(in_cue_sheet);

                // The file list holds each acb name once. For example, pushing acb_name "x" twice,
                // in any groups, gives a single "x.acb".
                string file_name = in_cue_sheet.acb_name + ".acb";
                if (!file_name_list_.Contains(file_name))
                {
                    file_name_list_.Add(file_name);
                }
            }

            /// <summary>ファイルグループが積まれていて、そのファイルがインストール済みか</summary>
            public bool IsExists(string in_group_name, string in_file_name)
            {
                // True only when the group has at least one pushed cue sheet and the named file
                // exists in the install directory. It does not check that the file belongs to that
                // group.
                return cache_.ContainsKey(in_group_name) && System.IO.File.Exists(System.IO.Path.Combine(acb_directory, in_file_name));
            }
        }
    }
}
