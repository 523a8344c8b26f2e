/*
 * Keeps one persistent root object that owns the shared game services (audio, scene manager, UI
 * controllers, popups, fade, header, launcher, store, tutorial) and exposes them through static
 * properties that read the single instance_. Initialize runs first and creates that root from a
 * resource prefab only once; it also prepares AppGameData and the purchase module and registers
 * JSON type converters. LoadInstance is then called per scene: it creates any service still
 * missing and moves the UI-bound ones under the new scene's anchors. The static accessors
 * dereference instance_ without a check, so they need Initialize to have run. The class also
 * builds default user data, stores a small encrypted flag file, and reacts to pause, resume and
 * quit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>システムクラス</summary>
namespace Academy
{
	///<summary>ゲームシステム</summary>
	public class GameSystem : MonoBehaviour
	{	
		/// <summary>
		/// Debug switches set in the Inspector and read every frame by Update: when on_time_scale
		/// is set, time_scale replaces Time.timeScale, and when on_pp is set, set_pp overwrites the
		/// user's pp on every frame.
		/// </summary>
		[System.Serializable]
		public class DebugCommand
		{
			public int code = -1;
			public bool on_error;
			public bool on_time_scale;		//	タイムスケールの変更有無
			public int time_scale = 2;			//	タイムスケール
			public bool on_pp;				//	pp値の変更有無
			public int set_pp = 40;			//	pp値
		}

		///<summary>デバッグ設定</summary>
		[SerializeField]
		private DebugCommand debug_command_;

		///<summary>ランチャーprefab</summary>
		[SerializeField]
		private Object launcher_prefab_;
		///<summary>システムヘッダーControllerprefab</summary>
		[SerializeField]
		private Object header_prefab_;
		///<summary>シーンマネージャーprefab</summary>
		[SerializeField]
		private Object scene_manager_prefab_;
		///<summary>汎用ボタンprefab</summary>
		[SerializeField]
		private Object button_controller_prefab_;
		///<summary>コライダー管理prefab</summary>
		[SerializeField]
		private Object collider_controller_prefab_;
		///<summary>ポップアップ管理prefab</summary>
		[SerializeField]
		private Object popup_manager_prefab_;
		///<summary>フェードprefab</summary>
		[SerializeField]
		private Object fade_controller_prefab_;
		///<summary>タッチエフェクトprefab</summary>
		[SerializeField]
		private Object touch_effect_controller_prefab_;
		///<summary>SoundManagerprefab</summary>
		[SerializeField]
		private Object sound_manager_prefab_;
		///<summary>DegreeListDataprefab</summary>
		[SerializeField]
		private Object degree_data_prefab_;
		///<summary>DailyPrintprefab</summary>
		[SerializeField]
		private Object daily_print_prefab_;
		///<summary>CriWare初期化コンポーネントprefab</summary>
		[SerializeField]
		private Object cri_ware_initializer_prefab_;
		///<summary>CriWareエラー表示プレハブ</summary>
		[SerializeField]
		private Object cri_ware_error_prefab_;
		///<summary>内部課金モジュールprefab</summary>
		[SerializeField]
		private Object purchase_module_prefab_;
		///<summary>StoreManagerのprefab</summary>
		[SerializeField]
		private Object store_manager_prefab_;
		///<summary>WebView</summary>
		[SerializeField]
		private Transform webview_prefab_;
		///<summary>TutorialContoroll</summary>
		[SerializeField]
		private Object tutorial_contrller_prefab_;
		///<summary>Atlasのprefab</summary>
		[SerializeField] 
		private Object atlas_controller_prefab_;
		
		///<summary>MajorArcanaAlertのprefab</summary>
		[SerializeField]
		private Object major_arcana_alert_prefab_;

		/// <summary>インスタンス</summary>
		private static GameSystem instance_;
		
		/// <summary>
		/// Service references that LoadInstance fills the first time and keeps across scene loads;
		/// each creation is guarded by a null test, so a later scene reuses the same objects.
		/// </summary>
		private Academy.Launcher.Launcher launcher_;
		private Academy.Header.Header header_;
		private SceneManager scene_manager_;
		private Academy.UI.ButtonController button_controller_;
		private Academy.UI.ColliderController collider_controller_;
		private Academy.Popup.PopupManager popup_manager_;
		/// <summary>
		/// Not created from a prefab of its own: LoadInstance takes it from the popup manager's
		/// object and gives it the popup manager's spawn pool.
		/// </summary>
		private Academy.Common.PoolControllerBace system_pool_manager_;
		private Academy.UI.FadeController fade_controller_;
		private Academy.TouchEffect.TouchEffectController touch_effect_controller_;
		private Academy.Sound.SoundManager sound_manager_;
		private Academy.MyRoom.DegreeListData degree_list_data_;
		private Academy.DailyPrint.DailyPrint daily_print_;
		private AtlasController atlas_controller_;
		
		/// <summary>ADX2のバインドモジュール</summary>
		/// <remarks>インスタンスが破棄される時に後始末処理を行います</remarks>
		private CRI.BindModule binder_;

		/// <summary>
		/// Assigned only when LoadInstance first creates the alert; unlike most other services, the
		/// object is not parented under this GameSystem.
		/// </summary>
		public MajorArcanaAlert major_arcana_arert{ get; private set; }

		///<summary>インスタンス</summary>
		public static GameSystem instance
		{
			get
			{
				return instance_;
			}
		}

		///<summary>ランチャーインスタンス</summary>
		public static Academy.Launcher.Launcher launcher
		{
			// These static getters read instance_ directly, so a call before Initialize throws
			// NullReferenceException, and each returns null until LoadInstance has created that
			// service.
			get
			{
				return instance_.launcher_;
			}
		}
		
		///<summary>システムヘッダーコントローラー</summary>
		public static Academy.Header.Header header
		{
			get
			{
				return instance_.header_;
			}
		}
		
		///<summary>シーンマネージャー</summary>
		public static SceneManager scene_manager
		{
			get
			{
				return instance_.scene_manager_;
			}
		}
		
		///<summary>汎用ボタンクラス</summary>
		public static Academy.UI.ButtonController button_controller
		{
			get
			{
				return instance_.button_controller_;
			}
		}
		
		///<summary>コライダー管理クラス</summary>
		public static Academy.UI.ColliderController collider_controller
		{
			get
			{
				return instance_.collider_controller_;
			}
		}
		
		///<summary>ポップアップ管理</summary>
		public static Academy.Popup.PopupManager popup_manager
		{
			get
			{
				return instance_.popup_manager_;
			}
		}
		
		///<summary>システム依存のPool管理</summary>
		public static Academy.Common.PoolControllerBace system_pool_manager
		{
			get
			{
				return instance_.system_pool_manager_;
			}
		}
		
		///<summary>フェード管理クラス</summary>
		public static Academy.UI.FadeController fade_controller
		{
			get
			{
				return instance_.fade_controller_;
			}
		}
		
		///<summary>タッチエフェクト管理クラス</summary>
		public static Academy.TouchEffect.TouchEffectController touch_effect_controller
		{
			get
			{
				return instance_.touch_effect_controller_;
			}
		}

		///<summary>サウンド管理クラス</summary>
		public static Academy.Sound.SoundManager sound_manager
		{
			get
			{
				return instance_.sound_manager_;
			}
		}

		///<summary>学位のリストデータ</summary>
		public static Academy.MyRoom.DegreeListData degree_list_data
		{
			get
			{
				return instance_.degree_list_data_;
			}
		}

		///<summary>デイリープリント</summary>
		public static Academy.DailyPrint.DailyPrint daily_print
		{
			get
			{
				return instance_.daily_print_;
			}
		}

		///<summary>Atlas管理</summary>
		public static AtlasController atlas_controller
		{
			get{ return instance_.atlas_controller_; }
		}

		/// <summary>ADX2のバインドモジュール</summary>	
		public static CRI.BindModule binder
		{
			// Goes through the instance property rather than the field; the result is the same
			// object.
			get { return instance.binder_; }
		}

		/// <summary>
		/// The two audio groups are created together with this object, so they exist even before
		/// LoadInstance binds any audio data.
		/// </summary>
		private CRI.BindModule.ADXGroup global_bgm_group_ = new CRI.BindModule.ADXGroup();
		private CRI.BindModule.ADXGroup global_se_group_ = new CRI.BindModule.ADXGroup();

		/// <summary>BGMのADXグループ</summary>
		public static CRI.BindModule.ADXGroup global_bgm_group
		{
			get { return instance_.global_bgm_group_; }
		}

		/// <summary>SEのADXグループ</summary>
		public static CRI.BindModule.ADXGroup global_se_group
		{
			get { return instance_.global_se_group_; }
		}

		///<summary>デバッグ設定</summary>
		public static DebugCommand debug_command
		{
			get
			{
				return instance_.debug_command_;
			}
		}

		private Transform webview_;

		///<summary>UIルートトランスフォーム</summary>
		private Transform ui_root_;

		///<summary>画面中央位置アンカー</summary>
		private Transform center_anchor_;

		///<summary>ログイン済みかどうか</summary>
		private bool is_login_;
		/// <summary>
		/// Read on resume by ResumePauseUserInfoConnection; user info is fetched again only while
		/// this is true.
		/// </summary>
		public bool is_login
		{
			get{ return is_login_; }
			set{ is_login_ = value; }
		}
		/// <summary>
		/// Replaced on each LoadInstance, which destroys the previous scene's root.
		/// </summary>
		public static Transform ui_root
		{
			get
			{
				return instance_.ui_root_;
			}
		}
		
		///<summary>画面中央位置アンカー</summary>
		public static Transform center_anchor
		{
			get
			{
				return instance_.center_anchor_;
			}
		}

		///<summary>ユーザー情報</summary>
		[SerializeField] private Academy.Common.UserParameter user_;
		/// <summary>
		/// The getter builds default user data when fix_data.name is still null; SetUserData
		/// returns without change while the user data table is not loaded, so the object can come
		/// back with a null name.
		/// </summary>
		public static Academy.Common.UserParameter user
		{
			get
			{
				if (instance_.user_.fix_data.name == null) SetUserData();
				return instance_.user_;
			}
			set
			{
				instance_.user_ = value;
			}
		}

		///<summary>シーンコントローラ</summary>
		private Academy.Common.SceneControllerBase scene_controller_;
		public static Academy.Common.SceneControllerBase scene_controller
		{
			get
			{
				return instance_.scene_controller_;
			}
		}
		
		///<summary>アルカナ抽選マネージャー</summary>
		private Academy.Arcana.ArcanaDataManager arcana_manager_;
		public static Academy.Arcana.ArcanaDataManager arcana_manager
		{
			get{
				return instance_.arcana_manager_;
			}
		}

		///<summary>ウェイトによるランダム抽選</summary>
		private Academy.Common.WeightLottery weight_lottery_;
		public static Academy.Common.WeightLottery weight_lottery
		{
			get{
				return instance_.weight_lottery_;
			}
		}

		///<summary>ストア管理のマネージャー</summary>
		Academy.Shop.ItemStoreManager store_manager_;
		public static Academy.Shop.ItemStoreManager store_manager
		{
			get
			{
				return instance_.store_manager_;
			}
		}
		
		///<summary>WebView</summary>
		public static WebViewController CreateWebView()
		{
			// Each call instantiates a new view and overwrites webview_, so a view made earlier
			// and not deleted is no longer tracked here.
			instance_.webview_ = (Transform)Instantiate( instance.webview_prefab_ );
			return instance_.webview_.GetComponent<WebViewController>();		
		}
		
		///<summary>WebView</summary>
		public static void DeleteWebView()
		{
			// Needs a preceding CreateWebView; with webview_ null this throws before the field is
			// cleared.
			DestroyObject( instance_.webview_.gameObject);
			instance_.webview_ = null;
		}

		///<summary>チュートリアル</summary>
		private Academy.Tutorial.TutorialContrller tutorial_controller_;
		public static Academy.Tutorial.TutorialContrller tutorial_contrller{ get{ return instance_.tutorial_controller_; }}

		///<summary>インスタンスを作成</summary>
		/// <param name='need'>ランチャー利用有無</param>
		public void LoadInstance ( bool need, Transform ui_root, Academy.Common.SceneControllerBase scene_contr, bool destroy_header )
		{

			// ui_root must have children named headerAnchor, footerAnchor and centerAnchor;
			// FindChild returns null for a missing one and the .transform access then throws.
			Transform pointHeaderAnchor = ui_root.FindChild( "headerAnchor" ).transform;
			Transform pointFooterAnchor = ui_root.FindChild( "footerAnchor" ).transform;
			center_anchor_ = ui_root.FindChild( "centerAnchor" ).transform;
			
			// The audio setup runs only once, while binder_ is null; OnDisable clears binder_, so
			// it would run again after that.
			if ( binder_ == null )
			{
				GameObject cri_ware_initializer = LoadObject ( cri_ware_initializer_prefab_ );
				cri_ware_initializer.transform.parent = instance_.transform;
				CriWareInitializer criWareInitializer = cri_ware_initializer.GetComponent<CriWareInitializer>();
				// Binder and loader counts are set before Initialize is called on the initializer.
				criWareInitializer.fileSystemConfig.numberOfBinders = 128;
				criWareInitializer.fileSystemConfig.numberOfLoaders = 128;
				criWareInitializer.Initialize();
				
				GameObject cri_ware_error = LoadObject ( cri_ware_error_prefab_ );
				cri_ware_error.transform.parent = instance_.transform;
				
				binder_ = new CRI.BindModule();
				// Audio data loads in a coroutine, so the sound banks are not yet ready when
				// LoadInstance returns.
				StartCoroutine( LoadAtomData() );
			}
			
			if ( scene_manager_ == null )
			{
				GameObject scene_manage = LoadObject ( scene_manager_prefab_ );
				scene_manager_ = scene_manage.GetComponent<SceneManager>();
				scene_manage.transform.parent = instance_.transform;
			}
			
			if ( button_controller_ == null )
			{			
				GameObject button_controll = LoadObject ( button_controller_prefab_ );
				button_controller_ = button_controll.GetComponent<Academy.UI.ButtonController>();
				button_controll.transform.parent = instance_.transform;
			}

			if ( collider_controller_ == null )
			{			
				GameObject collider_controll = LoadObject ( collider_controller_prefab_ );
				collider_controller_ = collider_controll.GetComponent<Academy.UI.ColliderController>();
				collider_controll.transform.parent = instance_.transform;
			}

			if ( touch_effect_controller_ == null )
			{
				GameObject touch_effect_controll = LoadObject ( touch_effect_controller_prefab_ );
				touch_effect_controller_ = touch_effect_controll.GetComponent<Academy.TouchEffect.TouchEffectController>();
				touch_effect_controll.transform.parent = instance_.transform;
			}
			
			if ( sound_manager_ == null )
			{			
				GameObject sound_manage = LoadObject( sound_manager_prefab_ );
				sound_manager_ = sound_manage.GetComponent<Academy.Sound.SoundManager>();
				sound_manage.transform.parent = instance_.transform;
			}
			
			// user_ is created only when absent, so data already filled in survives scene changes.
			if ( user_ == null ) user_ = new Academy.Common.UserParameter();
			
			if ( degree_list_data_ == null )
			{
				GameObject degree_data = LoadObject( degree_data_prefab_ );
				degree_list_data_ = degree_data.GetComponent<Academy.MyRoom.DegreeListData>();
				degree_data.transform.parent = instance_.transform;
			}
			
			if ( daily_print_ == null )
			{
				GameObject daily_print = LoadObject( daily_print_prefab_ );
				daily_print_ = daily_print.GetComponent<Academy.DailyPrint.DailyPrint>();
				daily_print.transform.parent = instance_.transform;
			}

			if ( atlas_controller_ == null )
			{
				var atlas_controll = LoadObject( atlas_controller_prefab_ );
				atlas_controller_ = atlas_controll.GetComponent<AtlasController>();
				atlas_controll.transform.parent = instance_.transform;
			}

			if ( tutorial_controller_ == null )
			{
				var tutorial_obj = LoadObject( tutorial_contrller_prefab_ );
				tutorial_controller_ = tutorial_obj.GetComponent<Academy.Tutorial.TutorialContrller>();
				tutorial_obj.transform.parent = instance_.transform;
			}
			
			if ( major_arcana_arert == null )
			{
				var obj = LoadObject( major_arcana_alert_prefab_ );
				major_arcana_arert = obj.GetComponent<MajorArcanaAlert>();
			}

			// An existing launcher is moved to the new scene's footer anchor and reset; Setup runs
			// only if it is active, which depends on the need flag of the previous load because
			// SetActive(need) happens at the end of this method.
			if ( launcher_ != null )
			{
				launcher_.transform.parent = pointFooterAnchor;
				launcher_.transform.localScale = Vector3.one;
				launcher_.transform.localRotation = new Quaternion(0,0,0,0);
				launcher_.transform.localPosition = Vector3.zero;

				if ( launcher_.gameObject.activeInHierarchy ) launcher_.Setup();
			}
			else
			{
				GameObject launcher_obj = LoadObject ( launcher_prefab_ );
				launcher_ = launcher_obj.GetComponent<Academy.Launcher.Launcher>();
				launcher_obj.transform.parent = pointFooterAnchor;
				launcher_obj.transform.localScale = Vector3.one;
				launcher_obj.transform.localPosition = Vector3.zero;

				if ( launcher_.gameObject.activeInHierarchy ) launcher_.Setup();
			}
			
			// Popup manager and fade controller sit under the center anchor; the pool manager is
			// bound only when the popup manager is first created.
			if ( popup_manager_ != null )
			{
				popup_manager_.transform.parent = center_anchor;
				popup_manager_.transform.localScale = Vector3.one;
				popup_manager_.transform.localPosition = Vector3.zero;
				popup_manager_.transform.localRotation = new Quaternion(0,0,0,0);
			}
			else
			{
				GameObject popup_manage = LoadObject( popup_manager_prefab_ );
				popup_manager_ = popup_manage.GetComponent<Academy.Popup.PopupManager>();
				popup_manage.transform.parent = center_anchor;
				popup_manage.transform.localScale = Vector3.one;
				popup_manage.transform.localPosition = Vector3.zero;
				
				system_pool_manager_ = popup_manage.GetComponent<Academy.Common.PoolControllerBace>();
				system_pool_manager_.spawn_pool = popup_manager_.spawn_pool;
			}

			if ( fade_controller_ != null )
			{
				fade_controller_.transform.parent = center_anchor;
				fade_controller_.transform.localScale = Vector3.one;
				fade_controller_.transform.localPosition = Vector3.zero;
				fade_controller_.transform.localRotation = new Quaternion(0,0,0,0);
			}
			else
			{
				GameObject fade_controll = LoadObject( fade_controller_prefab_ );
				fade_controller_ = fade_controll.GetComponent<Academy.UI.FadeController>();
				fade_controll.transform.parent = center_anchor;
				fade_controll.transform.localScale = Vector3.one;
				fade_controll.transform.localPosition = Vector3.zero;
			}
			
			if ( header_ != null )
			{
				if ( destroy_header )
				{
					header_.gameObject.AddComponent<Academy.Common.AutoDestroyMaterial>().DestroyStanby();
					GameObject.Destroy( header_.gameObject );
				}
				else
				{
					header_.transform.parent = pointHeaderAnchor;
					header_.transform.localScale = Vector3.one;
					header_.transform.localPosition = Vector3.zero;
					header_.transform.localRotation = new Quaternion(0,0,0,0);
					header_.SetData( true );
				}
			}
			else
			{
				if ( !destroy_header )
				{
					GameObject header_obj = LoadObject ( header_prefab_ );
					header_ = header_obj.GetComponent<Academy.Header.Header>();
					header_obj.transform.parent = pointHeaderAnchor;
					header_obj.transform.localScale = Vector3.one;
					header_obj.transform.localPosition = Vector3.zero;
					header_.Initialize();
					header_.SetData( true );
				}
			}
			
			// Plain object, not a scene object, created and initialized once.
			if( arcana_manager_ == null )
			{
				arcana_manager_ = new Academy.Arcana.ArcanaDataManager();
				arcana_manager_.Initialize();
			}
			
			
			if ( store_manager_ == null )
			{
				// Instantiated directly instead of through LoadObject, so it keeps the default
				// "(Clone)" name; it starts closed and is marked to persist across scene loads.
				GameObject storeManager = (GameObject)Instantiate ( store_manager_prefab_ );
				store_manager_ = storeManager.GetComponent<Academy.Shop.ItemStoreManager>();
				store_manager_.gameObject.transform.parent = instance_.transform;
				store_manager_.Close();
				DontDestroyOnLoad ( store_manager_ );
			}
			
			// Unlike the services, the scene controller is replaced on every load with the current
			// scene's one.
			scene_controller_ = scene_contr;

			// launcher_ is non-null here because one of the branches above always sets it; need
			// shows or hides both launcher and header.
			launcher_.gameObject.SetActive ( need );
			if ( header_ != null ) header_.gameObject.SetActive ( need );
			
			// Services were moved under the new root's anchors earlier in this method, so
			// destroying the old root here does not take them with it; the new root is made
			// persistent first so it lives on into later scenes.
			DontDestroyOnLoad( ui_root.gameObject );
			if ( ui_root_ != null ) Destroy( ui_root_.gameObject );
			ui_root_ = ui_root;			
			ui_root_.gameObject.SetActive( true );
		}

		///<summary>ADXデータロード</summary>
		private IEnumerator LoadAtomData ()
		{
			// The package bind must finish before the config and the cue sheets inside it are
			// registered, hence the wait on the bind coroutine; the BGM sheet uses an acb plus awb
			// file, the SE sheet only an acb.
			yield return StartCoroutine( binder.BindCpk( this, CRI.BindModule.streamingAssetPath, "i_v1.cpk", false ) );
			CRI.AtomAudioPlayer._registerAcf( binder.binder, "SoundConfig.acf" );
			CRI.AtomAudioPlayer._setSheetData( "bgm_i_v1", "bgm_i_v1.acb", "bgm_i_v1.awb", binder.binder );
			CRI.AtomAudioPlayer._setSheetData( "se_i_v1", "se_i_v1.acb", binder.binder );

			yield return null;
		}

		public static void SetUserData ()
		{
			// Without the user data table nothing is built and user_ is left as it is.
			if ( AppGameData.temporary.user_data_table == null ) return;
			Academy.Common.UserParameter user_param = new Academy.Common.UserParameter();
			
			// Defaults are built only when the stored user has no name yet: level 1, pp 12, no
			// money or amethyst, and exp taken from row 0's total_exp.
			if ( instance_.user_.fix_data.name == null )
			{
				//	ユーザーのプロパティを作る
				//	すでに作成されている場合は作らない
				user_param.fix_data.name = string.Empty;
				user_param.parameter.main_degree = 0;
				user_param.parameter.level = 1;
				user_param.parameter.pp = 12;
				user_param.item_data.amethyst = 0;
				user_param.item_data.money = 0;
				user_param.battle_param.use_arcana_data_ = null;
				user_param.parameter.exp = AppGameData.temporary.user_data_table[0].total_exp;
				// Five starting degree ids are added in this fixed order.
				user_param.degree_list.degree_id.Add( 19 );
				user_param.degree_list.degree_id.Add( 12 );
				user_param.degree_list.degree_id.Add( 18 );
				user_param.degree_list.degree_id.Add( 13 );
				user_param.degree_list.degree_id.Add( 2 );
				
				// One avatar entry per category id 0 to 14; each starts with color 0 and avatar 0,
				// then the switch adjusts avatar_id.
				for ( int i=0;i<15;i++)
				{
					// 服装の情報を作っておく
					Academy.CharacterAvatar.AvatarData data = new Academy.CharacterAvatar.AvatarData();
					data.avatar_category_id = i;
					data.avatar_color_id = 0;
					data.avatar_id = 0;
					switch ( (Academy.CharacterAvatar.EquipCategory)data.avatar_category_id )
					{
						case Academy.CharacterAvatar.EquipCategory.body:
						case Academy.CharacterAvatar.EquipCategory.head:
						case Academy.CharacterAvatar.EquipCategory.hair:
						case Academy.CharacterAvatar.EquipCategory.face:
						case Academy.CharacterAvatar.EquipCategory.eye:
						break;

						// Only the cloth category gets avatar 1; the other named categories keep
						// avatar 0.
						case Academy.CharacterAvatar.EquipCategory.cloth:
						data.avatar_id = 1;
						break;

						case Academy.CharacterAvatar.EquipCategory.cloak:
						case Academy.CharacterAvatar.EquipCategory.muffler:
						case Academy.CharacterAvatar.EquipCategory.Shoes:
						case Academy.CharacterAvatar.EquipCategory.cane:
						break;

						case Academy.CharacterAvatar.EquipCategory.MascotR:
						break;
						
						case Academy.CharacterAvatar.EquipCategory.MascotL:
						break;

						case Academy.CharacterAvatar.EquipCategory.Item:	
						// continue here applies to the for loop, so the Add below is skipped and
						// the Item category gets no avatar entry.
						continue;
						
						default:
						// Category ids with no named case are stored with avatar_id -1.
						data.avatar_id = -1;
						break;
					}

					user_param.avatar.avatars.Add( data );
				}

				// SetData runs only on newly built defaults.
				user_param.SetData();
			}
			
			// Stats always come from table row 1 whatever the user's level, so the table needs at
			// least two rows; max_exp is that row's exp plus the current exp, e.g. exp 0 with row
			// 1 exp 100 gives max_exp 100.
			int setLevel = 1;
			user_param.parameter.max_exp = AppGameData.temporary.user_data_table[setLevel].exp + user_param.parameter.exp;
			user_param.parameter.max_pp = AppGameData.temporary.user_data_table[setLevel].max_pp;
			user_param.parameter.speed = AppGameData.temporary.user_data_table[setLevel].agi;
			user_param.parameter.prophecy = AppGameData.temporary.user_data_table[setLevel].propecy_pow;
			user_param.parameter.protection = AppGameData.temporary.user_data_table[setLevel].protection;
			user_param.battle_param.max_mp = AppGameData.temporary.user_data_table[setLevel].max_mp;
			
			// The result is written through all_data into the existing user_ object instead of
			// replacing user_.
			instance_.user_.all_data = user_param.all_data;
		}
		
		///<summary>インスタンスが存在するか</summary>
		public static void Initialize ()
		{
			//	GameSystemのインスタンス読み込み
			if ( instance_ == null )
			{
				// First call only: loads the prefab, keeps it across scene loads, renames it to
				// drop the "(Clone)" suffix and stores its GameSystem as instance_.
				var data = (Resources.Load("Prefabs/System/GameSystem"));
				GameObject game_system = (GameObject)Instantiate(data, Vector3.zero, Quaternion.identity);
				DontDestroyOnLoad(game_system);
				game_system.name = data.name;
				instance_ = game_system.GetComponent<GameSystem>();
			
				//	AppGameDataのインスタンス読み込み
				var game_data = game_system.GetComponent<AppGameData>();
				// AppGameData lives on the same prefab and is initialized before anything else
				// uses it.
				game_data.Initialize();
				// クロスプラットフォーム用課金モジュールの生成
				GameObject platform = (GameObject)Instantiate(instance_.purchase_module_prefab_);
				platform.transform.parent = game_system.transform;
				// iOSの決済を自動トランザクション化しているからトランザクションが終わってない物を終わらせる
				PlayerPrefs.DeleteKey( "nativeSessionId" );
				// The same two PlayerPrefs keys are deleted again in OnApplicationQuit.
				PlayerPrefs.DeleteKey( "sharedSecurityKey" );
			}

			// Converter delegates are cached in static fields so each call registers the same
			// delegate; registration runs on every Initialize, not just the first.
			if( brh == null )
			{
				brh = ( int input ) => {
					return System.Convert.ToInt64( input );
				};
			}
			// Lets LitJson fill long fields from JSON integers read as int.
			JsonMapper.RegisterImporter<int, long >( brh );

			if( bri == null )
			{
				bri = ( double input ) => {
					return System.Convert.ToSingle( input );
				};
			}
			// Lets LitJson fill float fields from JSON numbers read as double, e.g. 1.5.
			JsonMapper.RegisterImporter<double, float >( bri );

			if( brj == null )
			{
				brj = ( string input ) => {
					return System.Convert.ToDecimal( input );
				};
			}
			// Lets LitJson fill decimal fields from JSON string values.
			JsonMapper.RegisterImporter<string, decimal >( brj );

			if( brk == null )
			{
				brk = (float o,JsonWriter writer) => {
					writer.Write( System.Convert.ToDouble( o ) );
				};
			}
			// Floats are written as doubles so LitJson can serialize them.
			JsonMapper.RegisterExporter<float>( brk );

			// Logged on every Initialize, so each scene start is marked with its scene name.
			Debug.Log("***** "+Application.loadedLevelName+" *****");
		}

		///<summary>リソースのロードと初期化</summary>
		private GameObject LoadObject( Object prefab )
		{
			// Spawns at the origin with no rotation and renames the object to the prefab's name;
			// the cast requires prefab to be a GameObject.
			GameObject ret = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
			ret.name = prefab.name;
			return ret;
		}

		///<summary>キーワード特効の演出を見たかどうか</summary>
		public class MajorPopView
		{
			/// <summary>
			/// Serialized to JSON as the content of the encrypted MajorPop file.
			/// </summary>
			public int active_pop_;
			public int jack_active_pop_;
		}
		/// <summary>キーワード派生特効の演出を見たかどうかを保存(主に押しポップアップを見たかどうか)</summary>
		/// <param name="active_pop">キーワード特効</param>
		/// <param name="jack_active_pop">キーワード派生特効</param>
		public void SaveMajorArcanaPop( int active_pop, int jack_active_pop )
		{
			// The directory is created if missing; key and IV are the first 16 and next 16
			// characters of ResourceKey, so it must be at least 32 characters long, otherwise
			// Substring throws. LoadSaveData derives them the same way so the file can be read
			// back.
			MajorPopView save = new MajorPopView();
			save.active_pop_ 		= active_pop;
			save.jack_active_pop_ = jack_active_pop;

			string fileName = "MajorPop";
			string filePath = CRI.BindModule.installTargetPath;
			if (!System.IO.Directory.Exists(filePath))
			{
				System.IO.Directory.CreateDirectory(filePath);
			}
			
			using (Encryption.SecureFile secureFile = new Encryption.SecureFile())
			{
				string key = GameConfig.ResourceKey.Substring( 0, 16 );
				string iv = GameConfig.ResourceKey.Substring( 16, 16 );				
				Encryption.AES aes = new Encryption.AES();
				aes.SetAesKey( key, iv );
				
				secureFile.SetJson ( save );
				secureFile.Save( filePath + "/" + fileName, aes, false );
			}
		}
		/// <summary>主にキーワード特効を見たかを読込</summary>
		public MajorPopView LoadMajorArcanaPop()
		{
			string fileName = "MajorPop";
			string filePath = CRI.BindModule.installTargetPath;
			// Returns null when the file yields no data.
			MajorPopView load = LoadSaveData( fileName, filePath );
			return load;
		}
		
		/// <summary>保存から読込</summary>
		private MajorPopView LoadSaveData( string file_name, string file_path )
		{
			using (Encryption.SecureFile secureFile = new Encryption.SecureFile())
			{
				string key = GameConfig.ResourceKey.Substring( 0, 16 );
				string iv = GameConfig.ResourceKey.Substring( 16, 16 );				
				Encryption.AES aes = new Encryption.AES();
				aes.SetAesKey( key, iv );
				
				byte[] binary;
				secureFile.Load( file_path + "/" + file_name, aes, out binary );
				// A null buffer means nothing was loaded; otherwise the JSON read by the secure
				// file is parsed.
				if ( binary == null )
				{
					return null;
				}
				return secureFile.GetJson<MajorPopView>();
			}
		}
		
		private void Update ()
		{
			// Forces portrait on any frame where the screen is wider than it is tall.
			if ( Screen.width > Screen.height ) Screen.orientation = ScreenOrientation.Portrait;
			
			if ( debug_command_.on_time_scale ) Time.timeScale = (float)debug_command_.time_scale;
			// Goes through the user property, so this can also trigger SetUserData.
			if ( debug_command_.on_pp ) user.parameter.pp = debug_command_.set_pp;
		}

		private void OnDisable()
		{
			// Disposing and clearing binder_ lets a later LoadInstance run the audio setup again.
			if ( binder_ != null )
			{
				binder_.Dispose();
				binder_ = null;
			}
		}

		/// <summary>
		/// When true, pause and resume only log: audio pause and the user info refresh are skipped.
		/// </summary>
		public bool is_ResumePauseThru;

		void OnApplicationPause( bool pauseStatus ) 
		{
			if ( pauseStatus )
			{
				Debug.Log("applicationWillResignActive or onPause");
			}
			else
			{
				Debug.Log("applicationDidBecomeActive or onResume");
			}
			
			if( is_ResumePauseThru == true )
			{
				return;
			}
			
			// アプリの一時停止または終了時の処理
			CRI.AtomAudioPlayer.AllPause( pauseStatus );
			// ユーザ情報の更新
			ResumePauseUserInfoConnection( pauseStatus );
		}
		// マイルーム画面への復帰時に、コネクションを再度行う処理
		private void ResumePauseUserInfoConnection( bool in_pause )
		{
			// Only on resume while logged in; the API request and the launcher's update run as two
			// coroutines started together, neither waiting for the other, and the launcher getter
			// needs launcher_ to exist.
			if( in_pause == false && is_login_ == true )
			{
				Debug.Log("*************************************");
				Debug.Log("***** ResumePauseMyRoomInfoConnection API.GetUserInfoAPI *****");
				var api = new API.GetUserInfoAPI( this );
				StartCoroutine( api.RequestToPost() );
				StartCoroutine( launcher.UpdateUserInfo() );
			}
		}
		
		void OnApplicationQuit() 
		{
			// 終了時処理
			// Unity再生停止時にAtomAudioPlayerがGameObject.Destroyされるよりも前にAtomPlayerのUnregisterAcf処理を行う
			CRI.AtomAudioPlayer._unregisterAcf();
			
			// 課金処理用ソケットセッションキー
			PlayerPrefs.DeleteKey( "nativeSessionId" );
			// Cleared on quit as well as on first Initialize.
			PlayerPrefs.DeleteKey( "sharedSecurityKey" );
		}

		
		///<summary>intからlongに変更出来るようにする</summary>
		private static LitJson.ImporterFunc<int, long> brh;

		///<summary>doubleをfloatに出来るようにする</summary>
		private static LitJson.ImporterFunc<double, float> bri;

		///<summary>stringをdecimalに出来るようにする</summary>
		private static LitJson.ImporterFunc<string, decimal> brj;

		///<summary>floatをExporter</summary>
		private static LitJson.ExporterFunc<float> brk;
	}
}
