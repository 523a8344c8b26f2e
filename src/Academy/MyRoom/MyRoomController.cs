/*
 * Scene controller for MyRoom. Initialize sets up the header, starts texture loads for each
 * binders_ entry, builds the pool and spawns MyRoomManager, passing this controller in. Other code
 * drives the coroutines: LoadAtlas reads four atlas files into textures that back the materials
 * and are destroyed in OnDestroy. ReserveBattleApi fetches saved battle data and keeps its error
 * code for other scripts. LoadTexture fills menu textures of unknown size. OnDisable returns the
 * manager and its prefabs to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using Academy.GameData;
using Academy.UI;
using Academy.Common;
using Academy.Header;
using Academy.Launcher;
using Academy.Tutorial;
using API;
using Academy.DailyDivination;

namespace Academy.MyRoom
{
	public class MyRoomController : SceneControllerBase
	{
		#region 変数

		#region アトラス読み込み用

		[System.Serializable]
		private struct BinderFile
		{
			public string tag_;
			public SetBinderTexture binder_;
		}

		#endregion

		#region SerializeField変数

		[SerializeField]
		private GameObject manager_object_;

		[SerializeField]
		private Transform back_trans_;

		[SerializeField]
		private GameObject arcana_book_bg_;	// 魔法陣背面エフェクト

		[SerializeField]
		private BackGyro back_gyro_;
		
		// 日替わり占い
		[SerializeField]
		private Transform daily_divination_obj_;

		[SerializeField]
		private List<BinderFile> binders_;
		/// <summary>
		/// One binder shared by every entry in LoadTexture, which points its ui_tex at each entry
		/// in turn.
		/// </summary>
		[SerializeField]
		private SetBinderTexture binder_;

		/// <summary>
		/// LoadAtlas assigns each of these a mainTexture built from a loaded file.
		/// </summary>
		[SerializeField]
		private Material material_myroom;
		[SerializeField]
		private Material material_arcana_book;
		[SerializeField]
		private Material material_arcana_list;
		[SerializeField]
		private Material material_battle;

		#endregion
		#region privateメンバ変数

		private MyRoomManager myroom_manager_script_;

		private int view_obj_id_;

		private MyRoomState.EventFlag next_state_;

		#endregion

		// 続きからか、新しくシーンを呼び出したかのフラグ
		private bool answer_data_flag_;

		// 予約されているバトル情報
		private SavedBattle saved_battle_data_ = new SavedBattle();

		/// <summary>
		/// Created in LoadAtlas and owned here; OnDestroy destroys whichever ones exist.
		/// </summary>
		private Texture2D texture_myroom;
		private Texture2D texture_arcana_book;
		private Texture2D texture_arcana_list;
		private Texture2D texture_battle;

		DailyDivination.DailyDivination daily_divination_ = new DailyDivination.DailyDivination();
		#endregion
		#region プロパティ

		public MyRoomManager myroom_manager_
		{
			get { return myroom_manager_script_; }
		}

		#endregion
		#region プロパティ

		public Transform back_trans
		{
			get { return back_trans_; }
		}

		public int view_obj_id
		{
			get { return view_obj_id_; }
		}

		public MyRoomState.EventFlag next_state
		{
			get { return next_state_; }
			set { next_state_ = value; }
		}

		public BackGyro back_gyro
		{
			get { return back_gyro_; }
		}

		public GameObject arcana_book_bg
		{
			get { return arcana_book_bg_; }
		}

		public DailyDivination.DailyDivination daily_divination
		{
			get{ return daily_divination_; }
		}
		#endregion
		#region メソッド

		#region prublicメソッド

		/// <summary>
		/// FSMにイベント送信
		/// </summary>
		/// <param name="event_name"></param>
		public void FsmSendEvent(string event_name)
		{
		}

		public override void Initialize()
		{
			GameSystem.header.Initialize();

			// These coroutines are started without being awaited, so they run alongside the rest
			// of Initialize; BinderTextureLoad loads the same files one after another instead.
			foreach (var binder in binders_)
			{
				string fileName = TextureList.GetFileName(binder.tag_);
				StartCoroutine(binder.binder_.LoadTexture(fileName,
				                                          (p) => p.Apply()));
			}

			// マイルームにあるもの
			// プーリングオブジェクトの生成
			PoolCreate("MyRoomManager", this.gameObject);

			// The manager prefab is registered as a pool before PoolObjectCreate spawns it.
			PrefabPool manager_prefab_pool = new PrefabPool(manager_object_.transform);

			PrefabPoolCreate(manager_prefab_pool);

			myroom_manager_script_ = PoolObjectCreate(manager_object_.transform).GetComponent<MyRoomManager>();
			myroom_manager_script_.Initialize(GetComponent<MyRoomController>());

			GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.MyRoom);
			daily_divination_.create_prefab_ = daily_divination_obj_;
		}
		
		public IEnumerator BinderTextureLoad()
		{
			foreach (var binder in binders_)
			{
				string fileName = TextureList.GetFileName(binder.tag_);
				yield return StartCoroutine(binder.binder_.LoadTexture(fileName,
				                                                       (p) => p.Apply()));
			}
		}

		/// <summary>
		/// ReserveBattleAPI呼び出し
		/// </summary>
		public IEnumerator ReserveBattleApi()
		{
			// The error code comes from data.code when data exists, otherwise from
			// error_data.code, otherwise -1; only 0 stores the result, and any other code shows a
			// popup whose retry runs this coroutine again.
			API.SavedBattleListAPI api = new API.SavedBattleListAPI(this);
			yield return StartCoroutine(api.RequestToPost());

			int error_code = 0;
			if (api == null)
			{
				error_code = -1;				
			}
			else if (api.data != null)
			{	// エラーコード取得
				error_code = api.data.code;
			}
			else if (api.error_data != null)
			{
				error_code = api.error_data.code;
			}
			else
			{
				error_code = -1;
			}

			// Stored whatever the outcome; because it is an int field, it reads 0 before any
			// request finishes.
			saved_api_error_code_ = error_code;

			if (error_code == 0)
			{
				saved_battle_data_ = api.data;
			}
			else
			{
				ErrorCodeList.ErrorCodePopup(error_code, 100, null, ReserveBattleApiRetry, 100, null);
			}
		}

		private void ReserveBattleApiRetry(int flag)
		{
			StartCoroutine(ReserveBattleApi());
		}

		// ReserveBattleAPIのエラーコードを他のスクリプトが取りに行くための関数
		int saved_api_error_code_;
		public int GetResaveBattleApiErrorCode()
		{
			return saved_api_error_code_;
		}

		// bool AnswerData用
		public bool AnswerDataCheck()
		{
			return answer_data_flag_;
		}

		/// <summary>
		/// 保存していたバトル情報を取ってくる
		/// </summary>
		/// <returns>The saved battle list.</returns>
		public SavedBattle GetSavedBattleData()
		{
			return saved_battle_data_;
		}
	
		/// <summary>
		/// アトラスの読み込みを行う	
		/// </summary>
		public IEnumerator LoadAtlas()
		{
			// マイルームのアトラスの読み込み
			texture_myroom = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			string file_name = TextureList.GetFileName("MYROOM");
			yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
			texture_myroom.LoadImage(GameSystem.binder.load_files[file_name]);
			GameSystem.binder.RemoveFile(file_name);
			material_myroom.mainTexture = texture_myroom; 

			// 魔法陣のアトラスの読み込み
			texture_arcana_book = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			file_name = TextureList.GetFileName("ARCANA_BOOK");
			yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
			texture_arcana_book.LoadImage(GameSystem.binder.load_files[file_name]);
			GameSystem.binder.RemoveFile(file_name);
			material_arcana_book.mainTexture = texture_arcana_book; 

			// 魔法陣数字のアトラスの読み込み
			texture_arcana_list = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			file_name = TextureList.GetFileName("ARCANA_LIST_NUMBER");
			yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
			texture_arcana_list.LoadImage(GameSystem.binder.load_files[file_name]);
			GameSystem.binder.RemoveFile(file_name);
			material_arcana_list.mainTexture = texture_arcana_list; 

			// バトル用メニューのアトラスの読み込み
			texture_battle = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			file_name = TextureList.GetFileName("BATTLE_COMMON");
			yield return StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
			texture_battle.LoadImage(GameSystem.binder.load_files[file_name]);
			GameSystem.binder.RemoveFile(file_name);
			material_battle.mainTexture = texture_battle; 


			material_myroom = null;
			material_arcana_book = null;
			material_arcana_list = null;
		}

		/// <summary>
		/// サイズのわからないテクスチャを貼り付ける場合
		/// </summary>
		/// <returns>The list.</returns>
		public IEnumerator LoadTexture()
		{
			// Each entry is awaited before the next one starts, because the shared binder_.ui_tex
			// is pointed at each entry's texture in turn; MakePixelPerfect sizes the widget to the
			// loaded texture.
			foreach (LoadTextureData binder in myroom_manager_script_.myroom_menu_.load_texture_data_list)
			{
				binder_.ui_tex = binder.texture_;
				yield return StartCoroutine(binder_.LoadTexture(TextureList.GetFileName(binder.tag_name_), (p) => {
					p.Apply();
					p.ui_tex.MakePixelPerfect();
					binder.texture_.mainTexture = p.ui_tex.mainTexture;
				}));
			}
		}

		private void OnDisable()
		{
			// The manager's prefabs are despawned before the manager itself goes back to the pool.
			myroom_manager_.DespownMyRoomPrefab();
			PoolDespown(myroom_manager_script_.transform);
		}

		public override void OnDestroy()
		{
			// The null checks cover the case where LoadAtlas never ran or stopped partway.
			base.OnDestroy();

			// マイルームのテクスチャの破棄
			if(texture_myroom != null)
			{
				Destroy(texture_myroom);
			}
			if(texture_arcana_book != null)
			{
				Destroy(texture_arcana_book);
			}
			if(texture_arcana_list != null)
			{
				Destroy(texture_arcana_list);
			}
			if(texture_battle != null)
			{
				Destroy(texture_battle);
			}
		}
		#endregion
		#endregion
	}
}
