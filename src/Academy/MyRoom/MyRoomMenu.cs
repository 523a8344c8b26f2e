/*
 * Runs the My Room menu, a horizontally scrolling NGUI view of pages with a page-number indicator,
 * arrow buttons, avatar buttons, and present and profile buttons. Initialize wires the child
 * components to the manager, spawns the page indicator beside the view and hooks up all delegates.
 * Each frame, Update checks Escape for a back-to-title popup and derives the current page from the
 * view's x position. Once outside code enables drag checking, it also switches the page's buttons
 * off while the view is dragged or recentering and back on when it settles. center_finish_ is set
 * when a drag or arrow starts a move and cleared by the centering callback.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy.MyRoom
{
	//	マイルームメニュー処理
	public class MyRoomMenu : MonoBehaviour
	{
	
		[SerializeField]
		Transform				scroll_count_obj_;
		
		//	マイルームボタン
		[SerializeField]
		MyRoomButton			myroom_button_script_;
		
		//	戦闘ボタンリスト
		[SerializeField]
		MyRoomBattleMenu		myroom_battle_menu_script_;

		//	スクロールコライダー
		[SerializeField]
		BoxCollider[]			scroll_collider_;
		
		//	ページ数
		[SerializeField]
		int						page_count_;
		
		//	套装
		[SerializeField]
		MyRoomDegree			myroom_degree_;
		
		//	ロードテクスチャリスト
		[SerializeField]
		List<LoadTextureData>	load_texture_data_list_	= new List<LoadTextureData>();
		
		//	コーディネート
		[SerializeField]
		MyRoomCoordination		myroom_coordination_;
		
		//	アバター
		[SerializeField]
		Academy.UI.ButtonTemplate[]	scroll_button_;
		/// <summary>
		/// Width of one page in local units; CameraRotate divides the view's x position by it to
		/// get the page index.
		/// </summary>
		float					scroll_width_	= 400;

		//	お知らせ
		[SerializeField]
		NoticeInfo				notice_info_;
		
		//	プレゼント
		[SerializeField]
		Academy.UI.ButtonTemplate		present_button_;

		//	プロフィール
		[SerializeField]
		Academy.UI.DecisionButton		profile_button_;
		
		//	スクロールビュー
		UIScrollView			scroll_view_;
		
		//	ビューセンター
		UICenterOnChild			center_;
		
		/// <summary>
		/// Last page index pushed to the indicator. It starts at 0, so the first idle frame whose
		/// computed page is not 0 refreshes the indicator.
		/// </summary>
		int						old_view_count_;
		
		//	ページ数表示
		Academy.Common.PageNumList	page_count_obj_;
		
		/// <summary>
		/// 0-based page computed in CameraRotate. Page 0 is the only page on which the profile
		/// button opens the profile scene.
		/// </summary>
		int						current_page_;
		
		//	マイルームマネージャー
		MyRoomManager			manager_;

		/// <summary>
		/// True from the start of a drag or an arrow recenter until UICenterOnChild reports it
		/// finished. While true it blocks the Escape popup and keeps buttons disabled.
		/// </summary>
		bool					center_finish_;
		
		//	ドラッグチェック
		bool					drag_check_flag_;
		
		//	ドラッグ変更チェック
		bool					drag_change_flag_;
		
		//	タイトルバック確認
		bool					title_back_pop_flag_;
		
		//	ボタン押しっぱなし
		bool					on_press_flag_;

		public	Academy.Common.PageNumList	page_num_list
		{
			get{ return this.page_count_obj_; }
		}

		public bool drag_check_flag
		{
			set{ this.drag_check_flag_ = value; }
		}

		public List<LoadTextureData>	load_texture_data_list
		{
			get{ return this.load_texture_data_list_; }
		}
		
		public	MyRoomButton	myroom_button_
		{
			get{ return this.myroom_button_script_; }
		}
		
		public	MyRoomBattleMenu	myroom_battle_menu
		{
			get{ return this.myroom_battle_menu_script_; }
		}
		
		public	MyRoomCoordination	myroom_coordination
		{
			get{ return this.myroom_coordination_; }
		}
		
		public	MyRoomDegree	myroom_degree
		{
			get{ return this.myroom_degree_; }
		}
		
		public NoticeInfo	notice_info
		{
			get{ return this.notice_info_; }
		}

		public void Initialize(MyRoomManager manager)
		{
			//	初期化
			this.myroom_button_script_.Initialize(manager);
			this.myroom_battle_menu_script_.Initialize(manager);
			this.myroom_degree_.Initialize(manager, this);
			this.myroom_coordination.Initialize(manager, this);
			this.manager_	= manager;

			this.scroll_view_	= this.GetComponent<UIScrollView>();
		
			this.center_		= this.GetComponent<UICenterOnChild>();
		
			//	ページ数生成
			Transform	count_obj	= GameSystem.scene_controller.PoolObjectCreate(this.scroll_count_obj_);
			
			// Parented to the menu's parent rather than the menu, so the indicator stays in place
			// while the menu's own position scrolls.
			count_obj.parent	= this.transform.parent;
			
			count_obj.localPosition	= Vector3.zero;
			count_obj.localScale	= Vector3.one;
			
			this.page_count_obj_	= count_obj.GetComponent<Academy.Common.PageNumList>();
			
			this.page_count_obj_.Initialize(this.page_count_);
			
			// The indicator starts on 1 with current_page_ matching it, until the first
			// CameraRotate replaces both with the page computed from the position.
			this.page_count_obj_.SetPageNum(1);
			
			this.current_page_		= 1;
			
			this.page_count_obj_.SetArrowDelegate(LeftArrowButton, RightArrowButton);
			
			this.page_count_obj_.IconSpriteSet(3);
			
			//	プレゼント
			this.present_button_.SetDelegate(PresentButton);
			
			// CenterFinish clears center_finish_ when centering ends, which lets DragAvaterState
			// re-enable the buttons.
			this.center_.onFinished = CenterFinish;
			
			//	プロフィール
			profile_button_.SetDelegate(PushProfileButton);
			profile_button_.ui_sprite.MakePixelPerfect();
			
			// Every avatar button gets click-to-zoom plus press and release handlers. These track
			// on_press_flag_, which blocks the Escape popup while a button is held.
			for(int i=0; i<scroll_button_.Length; ++i)
			{
				scroll_button_[i].SetDelegate(AvaterZoomButton);
				scroll_button_[i].SetPressDelegate(AvaterOnPress);
				scroll_button_[i].SetReleaseDelegate(AvaterOnRelease);
			}
		}
		
		//プロフィールボタン
		void	PushProfileButton(int in_flag)
		{
			// Only page 0 opens the profile scene; a press on any other page is ignored.
			if(current_page_ != 0)return;
			GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Profile);
		}
		
		//　アバター表示非表示
		public void ScrollObjectActiveSet(bool active)
		{
			//アバター用ボタン非表示
			for(int i=0;i<scroll_button_.Length;i++)
			{
				scroll_button_[i].gameObject.SetActive(active);
			}
		}
		
		//	戦闘リスト開く
		public void OpenBattleList()
		{
		
			// Opens the battle list only right after an ArcanaBattle scene that left a battle
			// container behind, and only when that container's battle type is 3.
			if(GameSystem.scene_manager.before_scene_id != (int)Academy.Common.SceneName.ArcanaBattle || AppGameData.temporary.arcana_battle_container == null)	return;	//	前回シーンが戦闘シーンか
		
			if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 3)
			{
				StartCoroutine(this.myroom_battle_menu_script_.OpenBattleList());
			}

		}
		
		//	戦闘ボタン初期化
		public void ResetBattlePosition()
		{
			this.center_.CenterOn(this.scroll_collider_[0].transform);
		}
		
		void	AvaterOnPress()
		{
			on_press_flag_	= true;
		}
		
		void AvaterOnRelease()
		{
			on_press_flag_	= false;
		}

		/// <summary>
		/// The left and right arrows center on the second and first scroll collider respectively.
		/// Setting center_finish_ first keeps the buttons disabled until the move ends.
		/// </summary>
		void	LeftArrowButton(int flag)
		{
			this.center_finish_ = true;
			this.center_.CenterOn(this.scroll_collider_[1].transform);
		}
		
		void	RightArrowButton(int flag)
		{
			this.center_finish_ = true;
			this.center_.CenterOn(this.scroll_collider_[0].transform);
		}
		
		void TitleBackButton()
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				// Ignored while the popup is already open, while the view is dragged, or while it
				// is recentering.
				if(title_back_pop_flag_ ||
				   this.scroll_view_.isDragging ||
				   center_finish_)		return;

				bool	back_enable	= true;
				// back_enable only ever changes from true to false, so in effect the first button
				// decides. If its collider is enabled and no press is held, the popup opens at
				// once; otherwise back_enable stays false for the remaining buttons. An empty
				// button array never opens the popup.
				for(int i=0; i<scroll_button_.Length; ++i)
				{
					if(scroll_button_[i].collider.enabled == false ||
					   on_press_flag_ == true)
					{
						back_enable	= false;
					}
					
					if(back_enable == true)
					{
						this.title_back_pop_flag_	= true;
						// The black backdrop sits at depth 699, just below the popup at 700, and
						// stays until the cancel handler or OnDestroy removes it.
						GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 0, 699, 0.7f, 0);
						
						//	ポップアップ生成
		
						GameSystem.popup_manager.SetPopup((int)Academy.Popup.PopupManager.PopupID.Default, new Vector2(600, 300), true, true, GameTextBank.GameTextList.GetTable("MyRoom", "BACK_TITLE_TEXT").text,
			              BackTitleButton, BackTitleCancelButton, null, false,
			              700, null);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Order each frame: the Escape check, then the page recomputation, then button enabling
		/// based on the drag and centering state.
		/// </summary>
		void Update()
		{
			this.TitleBackButton();
			this.CameraRotate();
			this.DragAvaterState();
		}

		//　アバター用ボタンを押せなくする
		void DragAvaterState()
		{
			//NoticeInfoが閉じてたら処理しない
			if(drag_check_flag_ == false)	return;

			// A drag marks the view as moving, so buttons stay disabled until centering finishes,
			// not merely until the finger lifts.
			if(this.scroll_view_.isDragging == true)this.center_finish_ = true;
			//　ドラッグしていない　かつ　センタリング中でないとき
			if(this.scroll_view_.isDragging == false && this.center_finish_ == false)
			{
				// drag_change_flag_ makes both branches edge-triggered, so buttons are switched
				// once per change rather than every frame. It starts false, so the first idle
				// frame after drag checking is enabled turns the buttons on.
				if(drag_change_flag_ == false)
				{
					//Button変更
					myroom_button_.ButtonEnableActive(true);
					myroom_coordination_.ButtonEnableActive(true);
					myroom_degree_.ButtonEnableActive(true);
					notice_info_.ButtonEnableActive(true);
					//0の場合の処理
					if(current_page_ == 0)profile_button_.ResetLayer();
					//アバター用
					for(int i=0;i<scroll_button_.Length;i++)scroll_button_[i].SetDelegate(AvaterZoomButton);
					//	変更値true
					drag_change_flag_ = true;
				}
			}
			//	ドラッグ中
			else
			{
				// Removing the avatar buttons' click delegate stops zooming during a drag; the
				// idle branch restores AvaterZoomButton.
				if(drag_change_flag_ == true)
				{
					//Button変更
					myroom_button_.ButtonEnableActive(false);
					myroom_coordination_.ButtonEnableActive(false);
					myroom_degree_.ButtonEnableActive(false);
					notice_info_.ButtonEnableActive(false);
					profile_button_.BackLayer();
					//顔をクリックできなくする
					for(int i=0;i<scroll_button_.Length;i++)scroll_button_[i].SetDelegate(null);
					//	変更値false
					drag_change_flag_ = false;
				}
			}
		}

		void BackTitleButton(int flag)
		{
			//タイトルへ戻る
			GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Title, true, false);
		}
		
		void BackTitleCancelButton(int flag)
		{
			// Cancel clears the popup flag and removes the backdrop that was set when the popup
			// opened.
			title_back_pop_flag_	= false;
			GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
		}

		void OnDestroy()
		{
			// If the title popup is still open, its backdrop is removed here too, so it does not
			// outlive this menu.
			this.present_button_.DelegateClear();
			if(this.title_back_pop_flag_ == true)
				GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
		}
		
		void CenterFinish()
		{
			center_finish_ = false;
		}
	
		//	カメラ回転
		void CameraRotate()
		{
			// With page_count_ 2 and scroll_width_ 400, x 0 gives 2-1-0 = 1 and x 400 gives 2-1-1
			// = 0. The int cast truncates toward zero, so x 399 still gives 1 and x -200 also
			// gives 1.
			this.current_page_		= this.page_count_ -1 - (int)( this.transform.localPosition.x / this.scroll_width_ );
			//ドラッグしてないかつnew current page と old page がちがう時
			if(scroll_view_.isDragging == false && current_page_ != old_view_count_)
			{
				//スクロールのページ更新
				page_count_obj_.SetPageNum(current_page_);
				this.old_view_count_	= this.current_page_;
				PageNumDelegate(current_page_);
			}
		}
		
		//プロフィールオブジェ表示非表示
		void	PageNumDelegate(int in_current_page)
		{
			// Page 0 brings the profile button back with ResetLayer, and page 1 moves it out with
			// OutLayer; any other page number leaves it as it is.
			switch(in_current_page)
			{
				case 0://マイルーム
				profile_button_.ResetLayer();
				break;
				case 1://強化
				profile_button_.OutLayer();
				break;
			}
		}
		
		//アバター拡大
		void	AvaterZoomButton(int flag)
		{
			// Reads the avatar texture from the manager's avatar view at click time and shows it
			// in the zoom avatar.
			this.manager_.zoom_avater_.ZoomAvaterActive(this.manager_.avater_view_.avater_tex, null);
		}
		
		//プレゼント画面遷移
		void	PresentButton(int flag)
		{
			// Sets is_present_button on the shared temporary data before switching to the Other
			// scene.
			AppGameData.temporary.is_present_button = true;
			GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Other);
		}
	}
}
