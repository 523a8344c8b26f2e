/// <summary>
/// ダウンロードマネージャー
/// </summary>
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Encryption;

namespace Academy
{
	/// <summary>
	/// Keeps one instance alive across scenes and runs the queued DownloadTasks one at a time.
	/// Update starts the Download coroutine whenever tasks are waiting and no run is active.
	/// </summary>
	public class DownloadManager : MonoBehaviour
	{
		/// <summary>
		/// Awake assigns this, and every static property reads through it, so queue and isDownload
		/// throw if read before any Awake has run.
		/// </summary>
		static DownloadManager _instance;

		//ダウンロードタスクの溜め場
		Queue<DownloadTask> _queue;
		/// <summary>
		/// True while the Download coroutine is running. Update checks it so only one loop drains
		/// the queue at a time.
		/// </summary>
		private bool _alrader_downloads;

		public static Queue<DownloadTask> queue{ get{ return _instance._queue; } }
		/// <summary>
		/// Also true for the task still being processed, because Download dequeues a task only
		/// after it finishes.
		/// </summary>
		public static bool isDownload{ get{ return _instance._queue.Count > 0; } }
		/// <summary>
		/// 非同期ダウンロード処理
		/// </summary>
		/// <returns>The download.</returns>
		IEnumerator Download()
		{
			Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAA");
			this._alrader_downloads = true;

			while( _queue.Count > 0 )
			{
				// Peek keeps the task in the queue while it downloads, so isDownload stays true.
				// Tasks enqueued meanwhile are handled by this same loop, in order.
				yield return StartCoroutine( _queue.Peek().downloader.Download( this , _queue.Peek().callback ) );
				if(_queue.Peek().update_list != null)
				{
					// The handler receives the downloader's current resource list after the batch,
					// which Installed has updated for each finished file.
					_queue.Peek().update_list(_queue.Peek().downloader.resource_list);
				}
				// Dispose saves the resource list and then nulls its dictionaries, so the
				// downloader can't be used after it leaves the queue.
				_queue.Dequeue().downloader.Dispose();
			}

			this._alrader_downloads = false;
		}

		/// <summary>
		/// 非同期ダウンロード処理
		/// </summary>
		void Update()
		{
			// Do nothing when the queue is empty or a run is already under way.
			if( _queue.Count <= 0 ||
			    this._alrader_downloads)
				return;

			StartCoroutine( Download() ); 
		}

		//------
		void Awake()
		{
			_instance = this;	//これで良いのか分からない
			// The manager and its queue survive scene loads, and the object is hidden from the
			// hierarchy.
			DontDestroyOnLoad(this);
			gameObject.hideFlags = HideFlags.HideInHierarchy;

			_queue = new Queue<DownloadTask>();
		}

		void OnDestroy()
		{
		}
	}

	public class DownloadTask
	{
		public DownloadTask( Downloader loader , CRI.BindModule.InstallComplete installComp )
		{
			this.Init(loader , installComp , null);
		}
		
		public DownloadTask( Downloader loader , CRI.BindModule.InstallComplete installComp , System.Action< Dictionary<string ,ResourceManager.ResourceCode> > action )
		{
			this.Init(loader , installComp , action);
		}

		/// <summary>
		/// update_list stays null when no action is given; DownloadManager checks for null before
		/// calling it.
		/// </summary>
		public void Init(Downloader loader , CRI.BindModule.InstallComplete installComp , System.Action< Dictionary<string ,ResourceManager.ResourceCode> > action )
		{
			this.downloader = loader;
			this.callback = installComp;
			if(action != null)
			{
				this.update_list = action;
			}
		}

		public Downloader downloader{get; private set;}
		public CRI.BindModule.InstallComplete callback {get;private set;}
		public System.Action< Dictionary<string ,ResourceManager.ResourceCode> > update_list {get; private set;}
	}

	/// <summary>
	/// Tracks two dictionaries keyed by file name: current_resource_list holds the installed
	/// resources and is stored encrypted at FilePath, and update_resource_list holds the resources
	/// still to fetch. SetResourceList or DownloadResourceList must fill the update list before
	/// Download has anything to request.
	/// </summary>
	public class Downloader : System.IDisposable
	{
		/// <summary>
		/// Entries are replaced by UpdateResourceList as each file finishes installing.
		/// </summary>
		private Dictionary<string , ResourceManager.ResourceCode> current_resource_list = new Dictionary<string , ResourceManager.ResourceCode>();
		/// <summary>
		/// Filled by SetResourceList; the first entry seen for a file name is kept.
		/// </summary>
		private Dictionary<string , ResourceManager.ResourceCode> update_resource_list = new Dictionary<string , ResourceManager.ResourceCode>();


		/// <summary>
		/// in_mono runs the coroutines. The one-argument constructor leaves _mono unset until
		/// Download(MonoBehaviour, ...) assigns it.
		/// </summary>
		public Downloader(MonoBehaviour in_mono , string file_name)
		{
			// Dispose sets this back to false.
			Application.runInBackground = true;//バックグラウンドダウンロードを行うらしいので設定
			
			//MonoBehaviourを設定
			_mono = in_mono;

			FileName = file_name;
			download_total_size = 0;

			Debug.Log( "Storage Total KB     : " + StorageInfo.GetStorageTotalByte( StorageInfo.UnitByte.kByte ) );
			Debug.Log( "Storage Available KB : " + StorageInfo.GetStorageAvailableByte( StorageInfo.UnitByte.kByte ) );
		}

		public Downloader( string file_name )
		{
			Application.runInBackground = true;//バックグラウンドダウンロードを行うらしいので設定
			FileName = file_name;
			download_total_size = 0;

			Debug.Log( "Storage Total KB     : " + StorageInfo.GetStorageTotalByte( StorageInfo.UnitByte.kByte ) );
			Debug.Log( "Storage Available KB : " + StorageInfo.GetStorageAvailableByte( StorageInfo.UnitByte.kByte ) );
		}





		
		/********************************
		  	Property
		********************************/
		public System.String FileName { get; private set; }

		/// <summary>
		/// The encrypted resource list read by LoadResourceList and written by SaveResourceList.
		/// </summary>
		public System.String FilePath { get { return string.Format( "{0}/{1}" , CRI.BindModule.installTargetPath , FileName );}}

		public Dictionary<string , ResourceManager.ResourceCode> resource_list{ get { return this.current_resource_list; } }
		/// <summary>
		/// Returns a new list of the keys, so callers can't change the dictionary through it.
		/// </summary>
		public List<string> update_list{ get { return new List<string>(this.update_resource_list.Keys); } }

		public long download_total_size { get; private set; }
		
		
		
		
		/// <summary>
		/// Deletes one file under the install path if it exists, then resets resVer to 0 and saves
		/// the game config.
		/// </summary>
		public static void ClearResourceFile(string file_name)
		{
			var path = System.IO.Path.Combine(CRI.BindModule.installTargetPath , file_name);
			if (System.IO.File.Exists(path))
			{
				System.IO.File.Delete(path) ;
			}
			
			GameConfig.game_config_data.resVer = 0;
			GameConfig.SaveGameData();
		}


		/// <summary>
		/// Deletes every file named in the current list but keeps the dictionary entries and the
		/// list file itself; resVer is reset as well.
		/// </summary>
		public void ClearResourceFileAll()
		{
			foreach ( var pair in this.current_resource_list )
			{
				var path = System.IO.Path.Combine(CRI.BindModule.installTargetPath , pair.Value.file_name);
				Debug.Log (path);
				if (System.IO.File.Exists(path))
				{
					System.IO.File.Delete(path) ;
				}
			}
			
			GameConfig.game_config_data.resVer = 0;
			GameConfig.SaveGameData();
		}
		
		/// <summary>
		/// ResourceListデータの解放を行います
		/// 利用後のこちらの処理する様にお願いします
		/// </summary>
		public void Dispose()
		{
			// Restores the 4096 install buffer (Download raises it to 20 KB) and saves the list
			// before clearing. Any later call that touches the nulled dictionaries throws.
			Application.runInBackground = false;
			GameSystem.binder.SetInstallBufferSize(4096);
			SaveResourceList();
			this.current_resource_list.Clear();
			this.update_resource_list.Clear();
			this.current_resource_list = null;
			this.update_resource_list = null;
		}

		public IEnumerator Download(MonoBehaviour in_mono, CRI.BindModule.InstallComplete installComp)
		{
			_mono = in_mono;
			yield return _mono.StartCoroutine( Download( installComp ) );
		}

		/// <summary>
		/// ダウンロードを開始する関数
		/// </summary>
		public IEnumerator Download( CRI.BindModule.InstallComplete installComp )
		{
			Debug.Log( "Download Start" );
			//===========
			GameSystem.binder.installComplete = installComp;
			GameSystem.binder.installed = Installed;
			GameSystem.binder.SetInstallBufferSize( 20 * 1024 );
			//===========

			List<CRI.BindModule.InstallPath> install_path_list = new List<CRI.BindModule.InstallPath>();
			//予定されてるリソースをすべてダウンロードする
			foreach( var pair in this.update_resource_list )
			{
				// A resource is skipped only when it is in the current list, its file exists, and
				// the versions match. For example, current v3 with the file present and update v3
				// is skipped; if the file is missing, it is downloaded again.
				if( this.current_resource_list.ContainsKey( pair.Key ) )
				{
					if(System.IO.File.Exists(System.IO.Path.Combine(CRI.BindModule.installTargetPath , pair.Value.file_name)))
					{
						//バージョンが異なっていない場合はダウンロードを行わない
						ResourceManager.ResourceCode current_code = this.current_resource_list[ pair.Key ];
						if( current_code.version == pair.Value.version )
						{
							continue;
						}
					}
				}
				
				//ダウンロードを行います
				string filename = string.Format( "{0}?{1}" , pair.Key , pair.Value.version );
				CRI.BindModule.InstallPath install_path = new CRI.BindModule.InstallPath(GameConfig.CDNServerPath , filename);
				install_path_list.Add( install_path );

				//必要なディレクトリを作成しておく
				string dst_path = install_path.cpk_name.Replace("\\", "/");
				var index = dst_path.LastIndexOf("/");
				if(index != -1)
				{
					dst_path = System.IO.Path.Combine( CRI.BindModule.installTargetPath , dst_path.Substring(0, index) );
					if(System.IO.Directory.Exists( dst_path ) == false )
					{
						System.IO.Directory.CreateDirectory( dst_path );
					}
				}
			}

			// Waits until the binder has processed every queued install path.
			yield return _mono.StartCoroutine( GameSystem.binder.InstallRequest( _mono , install_path_list ) );

			//===========
			GameSystem.binder.installComplete = null;
			GameSystem.binder.installed = null;
			//===========
		}


		/// <summary>
		/// Retries LoadFile every 0.2 seconds until the binder holds the list file.
		/// </summary>
		public IEnumerator DownloadResourceList()
		{
			//ダウンロードの終了を待つ
			while( !GameSystem.binder.load_files.ContainsKey( this.FileName ) )
			{
				yield return _mono.StartCoroutine( GameSystem.binder.LoadFile( _mono ,GameConfig.CDNServerPath , this.FileName ) );
				if(!GameSystem.binder.load_files.ContainsKey( this.FileName ) )
				yield return new WaitForSeconds( 0.2f );
			}
			// A JSON parse error is logged and treated as an empty list, so nothing is added to
			// the update list.
			string json = Utility.EncodingToUTF8( GameSystem.binder.load_files[ this.FileName ] );

			List<ResourceManager.ResourceCode> src_resources;
			try{
				src_resources = LitJson.JsonMapper.ToObject<List<ResourceManager.ResourceCode>>( json );
			}
			catch( LitJson.JsonException ex )
			{
				Debug.LogException(ex);
				src_resources = new List<ResourceManager.ResourceCode>();
			}

			yield return _mono.StartCoroutine( SetResourceList( src_resources ) );
			
			//ダウンロードが終了しているので削除
			GameSystem.binder.RemoveFile( this.FileName );
		}

		/// <summary>
		/// Entries whose os is 998, 999 or 1 are ignored. Any other entry goes into the update list
		/// unless the current list holds the same version and its file exists.
		/// </summary>
		public IEnumerator SetResourceList( List<ResourceManager.ResourceCode> list )
		{
			foreach( var code in list )
			{
				if(code.os == 998 || code.os == 999 || code.os == 1)
				{
				}
				else
				{
					Debug.Log( code.file_name );
					//現在のリソースコードにある場合
					if(this.current_resource_list.ContainsKey( code.file_name ) == true &&
						System.IO.File.Exists(  System.IO.Path.Combine(CRI.BindModule.installTargetPath , code.file_name))  )
					{
						//バージョンを比較する
						ResourceManager.ResourceCode temp_code = this.current_resource_list[code.file_name];
						if( temp_code.version == code.version )
						{
							continue;
						}
					}

					//CDNやファイル名が新しいものはアップデートリストにぶち込む
                    if (this.update_resource_list.ContainsKey(code.file_name) == false)
                    {
                        this.update_resource_list.Add(code.file_name, code);
                    }
				}
			}
			
			// Sums every entry in the update list, including entries added by earlier calls.
			this.download_total_size = this.update_resource_list.Values.Select( p => p.size ).Sum();
			Debug.LogWarning( "size : " + this.download_total_size + "\ncount : " + this.update_resource_list.Count );

			yield break;
		}

		//==============================================
		// 復号化
		//==============================================
		public void LoadResourceList()
		{
			// Leaves the current list unchanged when the list file doesn't exist.
			if ( !IsResourceList() )
				return;

			using( var sf = new SecureFile() )
			{
				// Uses the first 16 characters of ResourceKey as the key and the next 16 as the
				// IV, so ResourceKey needs at least 32 characters. SaveResourceList uses the same
				// split.
				string key = GameConfig.ResourceKey.Substring( 0, 16 );
				string iv = GameConfig.ResourceKey.Substring( 16, 16 );
				var aes = new AES();
				aes.SetAesKey( key, iv );
				byte[] output;
				sf.Load( FilePath, aes, out output );
				
				// A null output means the load failed, and the current list is left as it was.
				if( output == null )
					return;
				
				var res = sf.GetJson<List<ResourceManager.ResourceCode>>();
				// Dictionary.Add throws on a file name already present, so loading twice into the
				// same instance fails.
				foreach( var code in res )
				{
					//Keyが一位であることを前提処理にしているので、多分Addのほうが速いと思う
						this.current_resource_list.Add( code.file_name , code );
				}
			}
		}

		/// <summary>
		/// Writes the whole current list, encrypted, to FilePath. It runs after every installed
		/// file and again on Dispose.
		/// </summary>
		public void SaveResourceList()
		{
			using( var sf = new SecureFile() )
			{
				string key = GameConfig.ResourceKey.Substring( 0, 16 );
				string iv = GameConfig.ResourceKey.Substring( 16, 16 );
				var aes = new AES();
				aes.SetAesKey( key, iv );

				var res = new List<ResourceManager.ResourceCode>();
				foreach ( var pair in this.current_resource_list )
				{
					res.Add(pair.Value);
				}

				sf.SetJson( res );
				sf.Save( FilePath, aes );
			}
		}

		public bool IsResourceList() { return System.IO.File.Exists( FilePath ); }

		//==============================================


		/// <summary>
		/// 一つのダウンロードが終了したタイミングで呼び出し
		/// 終了したファイル名が引数に設定されています
		/// </summary>
		/// <param name="in_file_name"></param>
		void Installed( string in_file_name ) 
		{
			//?が付いているのでファイル名のみにする
			string src_file_name = in_file_name.Substring( 0 , in_file_name.LastIndexOf( "?" ) );

			// src is the downloaded "name?version" file and dst is the plain name. Any existing
			// dst is deleted first because File.Move fails when the target exists.
			string src = System.IO.Path.Combine( CRI.BindModule.installTargetPath , in_file_name );
			string dst = System.IO.Path.Combine( CRI.BindModule.installTargetPath , src_file_name );
			
			//既にファイルがある場合は削除
			if( System.IO.File.Exists( src ) )
			{
				//コピー先にファイルがあったら削除
				if(System.IO.File.Exists( dst ) )
					System.IO.File.Delete( dst );

				System.IO.File.Move( src , dst );
			}

			// Copies the matching update entry into the current list and saves at once, so each
			// finished file is recorded even if the batch stops partway.
			UpdateResourceList( this.update_resource_list[src_file_name] );

			SaveResourceList();
		}

		void UpdateResourceList( ResourceManager.ResourceCode in_code )
		{
			this.current_resource_list[ in_code.file_name ] = in_code;
		}

		/// <summary>
		/// Set by the first constructor or by Download(MonoBehaviour, ...); other coroutines start
		/// through it.
		/// </summary>
		private MonoBehaviour _mono { get; set; }
	}
}
