/*
 * Builds the My Room screen's UI pieces from serialized prefabs and exposes the spawned component
 * scripts through read-only properties. Initialize runs the base setup, then calls one create
 * method per piece. Each create method builds a prefab pool capped at one instance through
 * scene_controller_, spawns that instance at unit scale and keeps its component, passing this
 * manager to some of them as a back reference. The battle button is not part of Initialize; it is
 * created lazily when ReserveBattleButtonCreate is called. DespownMyRoomPrefab returns every
 * spawned instance to its pool and clears all references, and DegreeTextureLoad loads one binder
 * texture in a coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using PathologicalGames;
using Academy.Common;

//	マイルーム管理

namespace Academy.MyRoom
{	
	public class MyRoomManager : ManagerBase<MyRoomController>
	{
		//	シーン共通テキスト
		const	string	TextBankSceneName_ = "MyRoom";

		//	ボタンプレハブ
		[SerializeField]
		GameObject		myroom_button_object_;
		
		//	戦闘ボタンプレハブ
		[SerializeField]
		GameObject		reserve_battle_object_;
		
		// アバタービュープレハブ
		[SerializeField]
		GameObject		avater_view_object_;
		
		//	アルカナのプレハブ
		[SerializeField]
		Transform		arcana_book_object_;
		
		//	ズームアバタープレハブ
		[SerializeField]
		Transform		zoom_avater_trans_;
		
		//	お知らせ一覧プレハブ
		[SerializeField]
		Transform		notice_info_trans_;
		
		//	報酬ポップアッププレハブ
		[SerializeField]
		Transform		reward_popup_object_;
		
		//	套装ポップアップ
		[SerializeField]
		MyRoomDegreePopup	degree_pop_;
		
		//	套装画像	
		[SerializeField]
		BinderFile		binders_;
		/// <summary>
		/// Pairs a texture-list tag with the binder that loads it; DegreeTextureLoad resolves tag_
		/// to a file name through TextureList and loads that file into binder_.
		/// </summary>
		[Serializable]
		struct BinderFile
		{
			public	string				tag_;
			public	SetBinderTexture	binder_;
		}
		
		//	套装UItexture
		[SerializeField]
		UITexture		degree_texture_;
		
		//	マイルームメニュー
		MyRoomMenu		myroom_menu_script_;
		
		//	戦闘ボタンスクリプト
		ReserveBattle		reserve_battle_script_;
		
		//	アビリティ
		MyRoomAvaterView	avater_view_script_;
		
		//	アルカナ
		global::Academy.ArcanaBook.ArcanaBook			arcana_book_script_;
		
		//	ズームアバター
		MyRoomZoomAvater	zoom_avater_script_;
		
		//	お知らせ一覧
		NoticeInfo			notice_info_script_;
		
		//	報酬ポップアップ
		RewardPopup			reward_popup_script_;
	
		public	MyRoomMenu	myroom_menu_
		{
			get{ return this.myroom_menu_script_; }
		}

		public	ReserveBattle	reserve_battle_
		{
			get{ return this.reserve_battle_script_; }
		}

		public	MyRoomAvaterView avater_view_
		{
			get{ return this.avater_view_script_; }
		}

		public	MyRoomZoomAvater zoom_avater_
		{
			get{ return this.zoom_avater_script_; }
		}

		public	global::Academy.ArcanaBook.ArcanaBook	arcana_book_
		{
			get{ return this.arcana_book_script_; }
		}
		
		public  NoticeInfo notice_info_
		{
			get{ return this.notice_info_script_; }
		}

		public RewardPopup	reward_popup_
		{
			get{ return this.reward_popup_script_; }
		}
		public	string		TextBankSceneName
		{
			get{ return TextBankSceneName_; }
		}
		public	MyRoomDegreePopup	degree_pop
		{
			get{ return this.degree_pop_; }
		}

		/// <summary>
		/// The controller goes to the base class first, because every create method below spawns
		/// through scene_controller_, which this class does not declare. Each create method also
		/// dereferences its serialized prefab field, so all of them must be assigned.
		/// </summary>
		public override void Initialize(MyRoomController controller)
		{
			base.Initialize(controller);
			
			this.transform_.localScale = Vector3.one;
			
			// The menu is initialized before the avatar view, zoom avatar, arcana book, notice
			// list and reward popup exist, so anything it reads from this manager at that point
			// sees null for those. Its zoom handler reads them only on click, after Initialize has
			// finished.
			this.MyRoomButtonCreate();
			this.AvaterViewCreate();
			this.ArcanaBookCreate();
			this.ZoomAvaterCreate();
			this.NoticeInfoCreate();
			this.RewardPopupCreate();
		}
		
		//	データ破棄
		public void DespownMyRoomPrefab()
		{
			// Without a scene controller there is no pool to return instances to, so nothing is
			// despawned and no reference is cleared.
			if(this.scene_controller_ == null)	return;
			
			//	戦闘ボタン
			if(this.reserve_battle_script_ != null)		scene_controller_.PoolDespown(this.reserve_battle_script_.transform);
			
			//	マイルームメニュー
			if(this.myroom_menu_script_ != null)	scene_controller_.PoolDespown(this.myroom_menu_script_.transform);
			
			//	アビリティ
			if(this.avater_view_script_ != null)	scene_controller_.PoolDespown(this.avater_view_script_.transform);
			
			//	アルカナ
			if(this.arcana_book_script_ != null)	scene_controller_.PoolDespown(this.arcana_book_script_.transform);
			
			//	ズームアバター
			if(this.zoom_avater_script_ != null)	scene_controller_.PoolDespown(this.zoom_avater_script_.transform);

			//	お知らせ一覧
			if(this.notice_info_script_	!= null)	scene_controller_.PoolDespown(this.notice_info_script_.transform);
			
			//	報酬ポップアップ
			if(this.reward_popup_script_ != null)	scene_controller_.PoolDespown(this.reward_popup_script_.transform);
			
			//	実体削除
			this.myroom_button_object_	= null;
			// Prefab fields are cleared along with the scripts. Because the create methods read
			// these fields, none of them, including ReserveBattleButtonCreate, can run again on
			// this instance afterwards.
			this.reserve_battle_object_	= null;
			this.avater_view_object_	= null;
			this.arcana_book_object_	= null;
			this.zoom_avater_trans_		= null;
			this.notice_info_trans_ 	= null;
			this.reward_popup_object_ 	= null;
			// Once the script fields are null every property returns null, so ArcanaBookActive and
			// other callers of these properties must not run after this point.
			this.myroom_menu_script_ 	= null;
			this.reserve_battle_script_ = null;
			this.avater_view_script_ 	= null;
			this.arcana_book_script_ 	= null;
			this.zoom_avater_script_ 	= null;
			this.notice_info_script_ 	= null;
			this.reward_popup_script_ 	= null;
		}
		
		//	プロフィール画像呼び出し
		public IEnumerator	DegreeTextureLoad()
		{
			// The texture object is switched on but kept fully transparent while the binder loads,
			// so nothing is visible during the load.
			this.degree_texture_.gameObject.SetActive(true);
			this.degree_texture_.alpha = 0;
			string	filename	= TextureList.GetFileName(this.binders_.tag_);
			
			// Waits for the binder load coroutine to finish; the callback applies the loaded
			// texture to the binder passed in.
			yield return this.StartCoroutine(this.binders_.binder_.LoadTexture(filename, delegate(SetBinderTexture p)
			{
				p.Apply();
			}));

			
			// The object ends inactive with alpha restored to 1, so a later SetActive(true) shows
			// it fully opaque.
			this.degree_texture_.gameObject.SetActive(false);
			this.degree_texture_.alpha = 1;
		}
		
		//	アルカナBOOK表示
		public void	ArcanaBookActive(bool active)
		{
			// Showing the arcana book's select list hides both the menu and the avatar view, and
			// hiding it brings both back, so only one side is visible at a time. All three scripts
			// must already exist from Initialize.
			if(active == true)
			{
				this.arcana_book_.SelectListActive(true);
				this.myroom_menu_.gameObject.SetActive(false);
				this.avater_view_.gameObject.SetActive(false);
			}
			
			else
			{
				this.arcana_book_.SelectListActive(false);
				this.myroom_menu_.gameObject.SetActive(true);
				this.avater_view_.gameObject.SetActive(true);
			}
			
		}
		
		//	戦闘ボタン生成
		public void ReserveBattleButtonCreate()
		{
			// Created at most once: while the script is held, further calls do nothing. It also
			// needs scene_controller_ and reserve_battle_object_ to be set.
			if(this.reserve_battle_script_ == null)
			{
				PrefabPool	pool_data	= new PrefabPool(this.reserve_battle_object_.transform);
				pool_data.limitAmount	= 1;
				scene_controller_.PrefabPoolCreate(pool_data);
				
				Transform	pool_obj	= scene_controller_.PoolObjectCreate(this.reserve_battle_object_.transform);
				pool_obj.localScale	= Vector3.one;
				
				this.reserve_battle_script_	= pool_obj.GetComponent<ReserveBattle>();
				// The battle button receives this manager as its back reference, like the menu and
				// the avatar view do.
				this.reserve_battle_script_.Initialize(this);
			}
		}
		
		//	マイルームボタン
		void MyRoomButtonCreate()
		{
			// A limitAmount of 1 caps the pool at a single instance, the one whose script field
			// this method stores. Every create method below repeats this pool-then-spawn pattern.
			PrefabPool	pool_data	= new PrefabPool(this.myroom_button_object_.transform);
			pool_data.limitAmount	= 1;
			scene_controller_.PrefabPoolCreate(pool_data);
			
			Transform	pool_obj	= scene_controller_.PoolObjectCreate(this.myroom_button_object_.transform);
			pool_obj.localScale = Vector3.one;
			
			this.myroom_menu_script_	= pool_obj.GetComponent<MyRoomMenu>();
			this.myroom_menu_script_.Initialize(this);
		}
		
		//	アビリティ生成
		void AvaterViewCreate()
		{
		
			PrefabPool	pool_data	= new PrefabPool(this.avater_view_object_.transform);
			pool_data.limitAmount	= 1;
			scene_controller_.PrefabPoolCreate(pool_data);
			
			Transform	pool_obj	= scene_controller_.PoolObjectCreate(this.avater_view_object_.transform);
			pool_obj.localScale = Vector3.one;
			
			
			this.avater_view_script_	= pool_obj.GetComponent<MyRoomAvaterView>();
			this.avater_view_script_.Initialize(this);

		}
		
		//	アルカナ生成
		void ArcanaBookCreate()
		{
			PrefabPool	pool_data	= new PrefabPool(this.arcana_book_object_);
			pool_data.limitAmount	= 1;
			scene_controller_.PrefabPoolCreate(pool_data);
			
			Transform	pool_obj	= scene_controller_.PoolObjectCreate(this.arcana_book_object_);
			pool_obj.localScale = Vector3.one;
			
			
			this.arcana_book_script_	= pool_obj.GetComponent<global::Academy.ArcanaBook.ArcanaBook>();
			
		}
	
		//	ズームアバター生成
		void ZoomAvaterCreate()
		{
			PrefabPool	pool_data	= new PrefabPool(this.zoom_avater_trans_);
			pool_data.limitAmount	= 1;
			scene_controller_.PrefabPoolCreate(pool_data);
			
			Transform	pool_obj	= scene_controller_.PoolObjectCreate(this.zoom_avater_trans_);
			pool_obj.localScale = Vector3.one;
			
			
			this.zoom_avater_script_	= pool_obj.GetComponent<MyRoomZoomAvater>();
			// The zoom avatar and the reward popup are initialized without a manager reference.
			this.zoom_avater_script_.Initialize();
		}
		
		//	お知らせ一覧生成
		void NoticeInfoCreate()
		{
			PrefabPool	pool_data	= new PrefabPool(this.notice_info_trans_);
			pool_data.limitAmount	= 1;
			scene_controller_.PrefabPoolCreate(pool_data);
			
			Transform	pool_obj	= scene_controller_.PoolObjectCreate(this.notice_info_trans_);
			pool_obj.localScale = Vector3.one;
			
			
			this.notice_info_script_	= pool_obj.GetComponent<NoticeInfo>();
		}
		
		//	報酬ポップアップ
		void RewardPopupCreate()
		{
			// The serialized source object is switched off first, so it is already inactive when
			// its pool is built and the instance is spawned from it.
			this.reward_popup_object_.gameObject.SetActive(false);
			PrefabPool	pool_data	= new PrefabPool(this.reward_popup_object_);
			pool_data.limitAmount	= 1;
			scene_controller_.PrefabPoolCreate(pool_data);
			
			Transform	pool_obj	= scene_controller_.PoolObjectCreate(this.reward_popup_object_);
			pool_obj.localScale = Vector3.one;
			
			
			this.reward_popup_script_	= pool_obj.GetComponent<RewardPopup>();
			this.reward_popup_script_.Initialize();
		}
	}
}
