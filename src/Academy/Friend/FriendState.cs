/*
 * Runs the friend scene as a state machine whose nested StateModule classes each handle one phase
 * of the screen, all reaching the shared controller_ and current_state_ fields through
 * state_machine.owner. Startup follows a fixed chain: onAwake fetches and initializes the
 * controller, and onStart enters FriendTextureLoadState, which loads the background and atlas.
 * InitializeState then fetches friend data, loads the icon binds and builds the list, after which
 * the screen fades in, the daily print shows and FriendListState is reached. Each connection state
 * sends one API request on entry, wrapped in the loading icon and a pushed button layer, and on
 * success fills list objects or counters before moving on. On failure it fades the screen behind
 * an error popup whose close callback leads back either to the same connection state when the code
 * is -1 or to the matching screen state; fade states advance from OnProc, which onUpdate calls
 * every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using API;
using Academy.UI;
using Academy.Common;
using Academy.Header;
using Academy.Launcher;
using CRI;
using Academy.CharacterDetail;
using Academy.DailyPrint;

namespace Academy.Friend
{
	/// <summary>
	/// フレンドシーンステートマシン.
	/// </summary>
	public class FriendState : FSM.StateMachine<FriendState>
	{
		/// <summary>
		/// フレンドシーンのコントローラに参照を持つ.
		/// </summary>
		private FriendController	controller_ = null;


        /// <summary>
        /// Name of the most recently entered state, written by most OnEnter methods and printed by
        /// Debug.Log in onAwake; no code in this class branches on its value.
        /// </summary>
        private string current_state_ = string.Empty;

        /**************************************************************************/
        /*! @brief    ゲーム開始時に呼ばれる関数
         *  @param    
         *  @return   
        ***************************************************************************/
        protected override void onAwake()
		{
			// The machine is its own owner, so every nested state reaches controller_ and
			// current_state_ through state_machine.owner; this happens in onAwake, ahead of the
			// first SetState in onStart.
			this.SetOwner( this );
			// The global scene controller is cast to FriendController; the cast throws if the
			// active scene controller is another type, so this machine can only run in the friend
			// scene.
			controller_ = (FriendController)GameSystem.scene_controller;
			controller_.Initialize ();
            Debug.Log(current_state_);
        }

        /**************************************************************************/
        /*! @brief    フレームの処理開始時に呼ばれる関数
         *  @param    
         *  @return   
        ***************************************************************************/
        protected override void	onStart()
		{
			// First step of the startup chain: FriendTextureLoadState, then InitializeState,
			// FriendInitializeFadeInState, FriendDailyPrintState and finally FriendListState.
			this.SetState<FriendTextureLoadState>();
		}

        /**************************************************************************/
        /*! @brief    フレーム更新ごとの処理
         *  @param    
         *  @return   
        ***************************************************************************/
        protected override void	onUpdate()
		{
			// Per-frame work happens only in states that override OnProc, here the fade states
			// that poll IsFade; the null check skips frames where no state is current.
			if( this.mainState != null )
				this.mainState.OnProc();
		}

        /**************************************************************************/
        /*! @brief    シーン終了時の処理
         *  @param    
         *  @return   
        ***************************************************************************/
        protected override void onRelease()
		{
			// The base release runs first and controller_.Final after it, so the controller is
			// finalized once the machine's own cleanup is done.
			base.onRelease();
			controller_.Final();
		}

        /**************************************************************************/
        /*! @brief    フレンド申請リスト状態関数
         *  @param    
         *  @return   
        ***************************************************************************/
        public class  FriendApplyingListConnectionState : StateModule
		{
			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendListConnectionState";

				// This layer push is popped by BackLayer in RequestSuccess or RequestFailure; a
				// new exit path from this state must also pop it to keep pushes and pops balanced.
				GameSystem.button_controller.NextLayer();

				GameSystem.scene_manager.ActiveLoadingIcon (true);

				FriendListObject l_friend_list_object = state_machine.owner.controller_.friend_list_object;
				// Existing rows are removed with AllDespown before the request is sent, so after
				// success only the rows built from the response remain.
				l_friend_list_object.friend_list.AllDespown ();

                FriendInformationAPI l_friend_information_api = new FriendInformationAPI(state_machine);
                FriendInformationAPI.PostData l_friend_information_post_data = new FriendInformationAPI.PostData();
                // listType 3 is the value this state sends; its RequestSuccess reads only
                // requestList from the answer.
                l_friend_information_post_data.listType = 3;
                l_friend_information_api.SetPostParam(l_friend_information_post_data);
                // The Request coroutine runs on state_machine and reports back through
                // RequestSuccess or RequestFailure below; OnExit calls RequestStop for it.
                state_machine.StartCoroutine(Request<FriendInformationAPI.PostData, FriendInformationData>(l_friend_information_api));
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
				RequestStop();
			}

			/**************************************************************************/
			/*!  @brief    通信が成功した時に呼ばれる関数
			     *  @param    API.BaseAPIResponse in_response
			     *  @return   
			    ***************************************************************************/
			protected	override	void	RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);

				// The cast matches the FriendInformationData type argument given to Request in
				// OnEnter.
				FriendInformationData l_response_data = (FriendInformationData)in_response;

				GameSystem.scene_manager.ActiveLoadingIcon (false);

				GameSystem.button_controller.BackLayer ();

				FriendController l_controller = state_machine.owner.controller_;

				FriendListObject l_friend_list_object = l_controller.friend_list_object;

				// A null requestList and an empty one end in the same display: the REQUEST_NO_TEXT
				// message, the slider hidden, the count label set to "0" and the tab badge off.
				List<FriendData> l_friend_data_list = new List<FriendData> ();

				//データがある場合
				if (l_response_data.requestList != null) {
					foreach (FriendInformationData.FriendListData l_data in l_response_data.requestList) {
						FriendData l_element = new FriendData ();

						// Each row is tagged REQUEST; FriendRejectState later reads this list_type
						// to choose which list to reload and which screen to return to.
						l_element.SetFriendData (api_enum.FriendListType.REQUEST, l_data);

						l_friend_data_list.Add (l_element);
					}
					l_friend_list_object.CreateFriendList (l_friend_data_list);

					// The count label shows the number of rows built, for example three requests
					// give "3" and turn the tab badge on; zero rows fall into the branch below.
					l_controller.applying_list_bach.back_count_label.text = l_friend_data_list.Count.ToString();

					if( l_friend_data_list.Count <= 0 )
					{
						l_friend_list_object.SetNoFriendText (FriendListObject.REQUEST_NO_TEXT);
						l_friend_list_object.no_friend_text_object.SetActive (true);
						l_controller.friend_list_object.SetActiveSlider (false);
						l_controller.applying_list_bach.back_count_label.text = "0";
						l_controller.applying_list_bach.SetActiveTabBach(false);
					}
					else
					{
						l_friend_list_object.no_friend_text_object.SetActive (false);
						l_controller.applying_list_bach.SetActiveTabBach(true);
					}
				} else {
					l_friend_list_object.SetNoFriendText (FriendListObject.REQUEST_NO_TEXT);
					l_friend_list_object.no_friend_text_object.SetActive (true);
					l_controller.friend_list_object.SetActiveSlider (false);
					l_controller.applying_list_bach.back_count_label.text = "0";
					l_controller.applying_list_bach.SetActiveTabBach(false);
				}

				// Both branches end here, so a successful fetch always leads to
				// FriendApplyingState.
				state_machine.SetState<FriendApplyingState> ();
			}


			/**************************************************************************/
			/*!  @brief    通信を失敗した時に呼ばれる関数
			     *  @param    API.BaseAPIResponse in_response
			     *  @return   
			    ***************************************************************************/
			protected	override	void	RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);

				// Failure pops the layer pushed in OnEnter, hides the loading icon and fades the
				// screen before the error popup opens; PushErrorPopupClose clears that fade.
				GameSystem.button_controller.BackLayer ();
				GameSystem.scene_manager.ActiveLoadingIcon (false);
				GameSystem.fade_controller.FadeOn ();

				API.ErrorCodeList.ErrorCodePopup (in_response.code, 100, 
                    null, PushErrorPopupClose,
					100);
			}

			/**************************************************************************/
			/*!  @brief    エラーポップアップを閉じた時に呼ばれる関数
			     *  @param    int in_code
			     *  @return   
			    ***************************************************************************/
			private	void	PushErrorPopupClose(int in_code)
			{
				GameSystem.fade_controller.FadeOff ();

				// Code -1 leads back into this connection state, whose OnEnter pushes a layer and
				// sends the request again; any other code goes to FriendApplyingState without
				// refetching.
				if( in_code == -1 )
				{
					state_machine.SetState<FriendApplyingListConnectionState>();
				}
				else
				{
					state_machine.SetState<FriendApplyingState>();
				}
			}
		}

        /**************************************************************************/
        /*! @brief    フレンド申請中状態関数
         *  @param    
         *  @return   
        ***************************************************************************/
        public class	FriendApplyingState : StateModule
		{
			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendApplyingState";

				FriendController l_controller = state_machine.owner.controller_;

				// The sort button's PULLDOWN animation starts and the list is displayed on entry;
				// OnExit hides the list again but keeps its rows, unlike
				// FriendApprovalPendingState.
				l_controller.sort_button.animation_.StartAnimation (FriendSortButton.ANIMATION_ID.PULLDOWN);

				l_controller.friend_list_object.Hide (FriendObjectBase.HideStates.Display);
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
				FriendController l_controller = state_machine.owner.controller_;
				l_controller.friend_list_object.Hide (FriendObjectBase.HideStates.Hide);
			}
		}

        /**************************************************************************/
        /*! @brief    フレンド承認通信状態関数
         *  @param    
         *  @return   
        ***************************************************************************/
        public class FriendApprovalConnectionState : StateModule
		{
			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendApprovalConnectionState";

				// Popped again by BackLayer in RequestSuccess or RequestFailure, keeping pushes
				// and pops balanced across both outcomes.
				GameSystem.button_controller.NextLayer();

				GameSystem.scene_manager.ActiveLoadingIcon (true);

				FriendListObject l_friend_list_object = state_machine.owner.controller_.friend_list_object;

				FriendApprovalAPI l_friend_approval_api = new FriendApprovalAPI(state_machine);
				FriendApprovalAPI.PostData l_post_data = new FriendApprovalAPI.PostData ();
				// The approval targets the friendId of the row selected in the friend list, which
				// must be set before this state is entered.
				l_post_data.friendRequestId = l_friend_list_object.friend_list.select_friend_data.friendId;
				l_friend_approval_api.SetPostParam (l_post_data);
                state_machine.StartCoroutine(Request<FriendApprovalAPI.PostData, BaseAPIResponse>(l_friend_approval_api));
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
				RequestStop();
			}

			/**************************************************************************/
			/*!  @brief    通信が成功した時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			protected	override	void	RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);

				GameSystem.scene_manager.ActiveLoadingIcon (false);

				GameSystem.button_controller.BackLayer ();

				FriendController l_controller = state_machine.owner.controller_;

				// The friend count is raised locally rather than refetched, for example 12 becomes
				// 13, and Refresh redraws it; the approval list is then reloaded by
				// FriendApprovalListConnectionState.
				l_controller.friend_now_count.SetNum (l_controller.friend_now_count.GetNum () + 1);
				l_controller.friend_now_count.Refresh ();

				state_machine.SetState<FriendApprovalListConnectionState>();
			}


			/**************************************************************************/
			/*!  @brief    通信を失敗した時に呼ばれる関数
			     *  @param    API.BaseAPIResponse in_response
			     *  @return   
			    ***************************************************************************/
			protected	override	void	RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);

				GameSystem.scene_manager.ActiveLoadingIcon (false);
				GameSystem.fade_controller.FadeOn ();

				string l_add_text = null;
				// Only error code 20047 adds extra text, FRIEND_TEXT_13 from the Friend text
				// table, to the popup; every other code passes null.
				if (in_response.code == 20047)
				{
					l_add_text = GameTextBank.GameTextList.GetTable("Friend", "FRIEND_TEXT_13").text;
				}

				GameSystem.button_controller.BackLayer ();

				API.ErrorCodeList.ErrorCodePopup (in_response.code, 100,
					null, PushErrorPopupClose, 50, l_add_text);

			}

			/**************************************************************************/
			/*!  @brief    エラーダブルボタン有のポップアップを押した時の処理
			     *  @param    int in_code
			     *  @return   
			    ***************************************************************************/
			private	void	PushErrorPopupClose(int in_code)
			{
				GameSystem.fade_controller.FadeOff ();

				//失敗した時の状態に戻る
				if( in_code == -1 )
				{
					// Code -1 returns to this state, which sends the approval again; any other
					// code goes back to FriendApprovalPendingState.
					state_machine.SetState<FriendApprovalConnectionState>();
				}
				else
				{
					state_machine.SetState<FriendApprovalPendingState>();
				}
			}
		}

        /**************************************************************************/
        /*! @brief    フレンド承認リスト状態関数
         *  @param    
         *  @return   
        ***************************************************************************/
        public class FriendApprovalListConnectionState : StateModule
		{
			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendApprovalListConnectionState";
				
				GameSystem.button_controller.NextLayer();

				GameSystem.scene_manager.ActiveLoadingIcon (true);

				FriendInformationAPI l_friend_information_api = new FriendInformationAPI(state_machine);
				FriendInformationAPI.PostData l_friend_information_post_data = new FriendInformationAPI.PostData();
				// listType 4 is the value this state sends; its RequestSuccess reads only
				// approvalWaitList from the answer.
				l_friend_information_post_data.listType = 4;
				l_friend_information_api.SetPostParam(l_friend_information_post_data);
                state_machine.StartCoroutine(Request<FriendInformationAPI.PostData, FriendInformationData>(l_friend_information_api));
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
				RequestStop();
			}

			/**************************************************************************/
			/*!  @brief    通信が成功した時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			protected	override	void	RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);

				FriendInformationData l_response_data = (FriendInformationData)in_response;

				GameSystem.scene_manager.ActiveLoadingIcon (false);

				GameSystem.button_controller.BackLayer ();

				FriendController l_controller = state_machine.owner.controller_;
				FriendListObject l_friend_list_object = l_controller.friend_list_object;

				List<FriendData> l_friend_data_list = new List<FriendData> ();

				// A null approvalWaitList and an empty one both show APPLICATION_PENDING, hide the
				// slider and set the label to "0"; here the whole approval_pending_bach object is
				// toggled with SetActive, not SetActiveTabBach as in the applying list.
				if (l_response_data.approvalWaitList != null) {
					foreach (FriendInformationData.FriendListData l_data in l_response_data.approvalWaitList) {
						FriendData l_element = new FriendData ();

						// Rows are tagged APPROVAL, which FriendRejectState uses to pick
						// FriendApprovalListConnectionState for the reload.
						l_element.SetFriendData (api_enum.FriendListType.APPROVAL, l_data);

						l_friend_data_list.Add (l_element);
					}
					l_friend_list_object.CreateFriendList (l_friend_data_list);

					l_controller.approval_pending_bach.back_count_label.text = l_friend_data_list.Count.ToString();

					if( l_friend_data_list.Count <= 0 )
					{
						l_friend_list_object.SetNoFriendText (FriendListObject.APPLICATION_PENDING);
						l_controller.friend_list_object.SetActiveSlider (false);
						l_friend_list_object.no_friend_text_object.SetActive (true);
						l_controller.approval_pending_bach.back_count_label.text = "0";
						l_controller.approval_pending_bach.SetActive(false);
					}
					else
					{
						l_friend_list_object.no_friend_text_object.SetActive (false);
						l_controller.approval_pending_bach.SetActive(true);
					}

				} else {
					l_controller.friend_list_object.SetNoFriendText (FriendListObject.APPLICATION_PENDING);
					l_controller.friend_list_object.no_friend_text_object.SetActive (true);
					l_controller.friend_list_object.SetActiveSlider (false);
					l_controller.approval_pending_bach.back_count_label.text = "0";
					l_controller.approval_pending_bach.SetActive(false);
				}

				// Both branches end here, so a successful fetch always leads to
				// FriendApprovalPendingState.
				state_machine.SetState<FriendApprovalPendingState> ();
			}

			/**************************************************************************/
			/*!  @brief    通信を失敗した時に呼ばれる関数
			     *  @param    API.BaseAPIResponse in_response
			     *  @return   
			    ***************************************************************************/
			protected	override	void	RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);

				// Pops the layer pushed in OnEnter and fades the screen before the popup;
				// PushErrorPopupClose clears the fade.
				GameSystem.button_controller.BackLayer();
				GameSystem.scene_manager.ActiveLoadingIcon (false);
				GameSystem.fade_controller.FadeOn ();

				API.ErrorCodeList.ErrorCodePopup (in_response.code, 100,
					null, PushErrorPopupClose, 100);
			}

			/**************************************************************************/
			/*!  @brief    エラーポップアップを閉じた時に呼ばれる関数
			     *  @param    int in_code
			     *  @return   
			    ***************************************************************************/
			private	void	PushErrorPopupClose(int in_code)
			{
				GameSystem.fade_controller.FadeOff ();

				//失敗した時の状態に戻る
				if( in_code == -1 )
				{
					// Code -1 fetches the approval list again by re-entering this state; any other
					// code goes to FriendApprovalPendingState.
					state_machine.SetState<FriendApprovalListConnectionState>();
				}
				else
				{
					state_machine.SetState<FriendApprovalPendingState>();
				}
			}
		}

        /**************************************************************************/
        /*! @brief    フレンド承認待ち状態関数
         *  @param    
         *  @return   
        ***************************************************************************/
        public class FriendApprovalPendingState : StateModule
		{
			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendApprovalPendingState";

				FriendController l_controller = state_machine.owner.controller_;

				// Same entry as FriendApplyingState: the sort button's PULLDOWN animation and the
				// list display.
				l_controller.sort_button.animation_.StartAnimation (FriendSortButton.ANIMATION_ID.PULLDOWN);

				l_controller.friend_list_object.Hide (FriendObjectBase.HideStates.Display);
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
				FriendController l_controller = state_machine.owner.controller_;

				// Leaving this state clears the rows before hiding the list, so the next state
				// starts with an empty list object.
				l_controller.friend_list_object.ClearList ();

				l_controller.friend_list_object.Hide (FriendObjectBase.HideStates.Hide);
			}
		}

        /**************************************************************************/
        /*! @brief    デイリーの印刷
         *  @param    
         *  @return   
        ***************************************************************************/
        public class FriendDailyPrintState : StateModule
		{
			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnEnter()
			{
				// The layer pushed here is popped inside the InScene callback, just before
				// FriendListState is set; that callback is the only transition out of this state.
				GameSystem.button_controller.NextLayer();

				GameSystem.daily_print.InScene(()=>
					{
						GameSystem.button_controller.BackLayer();
						state_machine.SetState<FriendListState>();
					} );
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
			}
		}

        /**************************************************************************/
        /*! @brief    フレンド画面フェードイン状態関数
         *  @param    
         *  @return   
        ***************************************************************************/
        public class FriendFadeInState : StateModule
		{
			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
		     *  @param    
		     *  @return   
		    ***************************************************************************/
			public	override	void	OnEnter()
			{
				// FadeOut starts the transition; OnProc waits for IsFade to turn false before
				// moving on.
				GameSystem.fade_controller.FadeOut (0, 1f, 0.3f);
			}

			/**************************************************************************/
			/*!  @brief    毎フレームの処理
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnProc()
			{
				//フェードが動いていない時
				if( GameSystem.fade_controller.IsFade() == false)
				{
					// Once the fade ends, the background is switched with ChangeBg(false) and the
					// header title set to ClassmateRoom before the character detail opens;
					// PusBackButton in FriendInformationState reverts both.
					state_machine.owner.controller_.ChangeBg (false);
					GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ClassmateRoom);
					state_machine.SetState<FriendInformationState>();
				}
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
			}
		}

        /**************************************************************************/
        /*! @brief    フレンド画面フェードアウト
         *  @param    
         *  @return   
        ***************************************************************************/
        public class FriendFadeOutState : StateModule
		{
			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnEnter()
			{
				// FadeOut starts here as well; OnProc below waits for it to finish.
				GameSystem.fade_controller.FadeOut (0, 1f, 0.3f);
			}

			/**************************************************************************/
			/*!  @brief    毎フレームの処理
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnProc()
			{
				//フェードが動いていない時
				if( GameSystem.fade_controller.IsFade() == false)
				{
					// Leads to FriendInformationState the same way as FriendFadeInState, changing
					// the background and the header title first.
					state_machine.owner.controller_.ChangeBg (false);
					GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.ClassmateRoom);
					state_machine.SetState<FriendInformationState>();
				}
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
			}
		}

        /**************************************************************************/
        /*! @brief    フレンド情報状態関数
         *  @param    
         *  @return   
        ***************************************************************************/
        public class FriendInformationState : StateModule
		{
			/// ボタン戻るを押した時のデリゲート用変数.
			private	static	System.Action	brb;

			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendInformationState";

				GameSystem.scene_manager.ActiveLoadingIcon(true);

				FriendController l_controller = state_machine.owner.controller_;
				
				// The detail view opens for the user behind the row selected in the friend list;
				// userId is cast to int for StartCharacterDetail.
				int l_friend_user_id = (int)l_controller.friend_list_object.friend_list.select_friend_data.friendInfo.userId;
				// Besides the PusBackButton callback, an empty lambda and null fill the other
				// callback slots, so the back action is the only detail event this state reacts
				// to.
				l_controller.character_detail_controller.StartCharacterDetail(l_friend_user_id, false, false, GameSystem.user.user_info.bigArcanaFound,
                    () =>
					{
					},
					PusBackButton,
					null );
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
				
			}

			/**************************************************************************/
			/*!  @brief    バックボタンが押された時の処理
			     *  @param    API.ClassMateData in_detail_data
			     *  @return   
			    ***************************************************************************/
			private	void	PusBackButton(API.ClassMateData in_detail_data)
			{
				// Restores the Friend header title and the background that the fade states
				// changed, pushes a button layer and fades back into the list through
				// FriendStateFadeInState.
				GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.Friend);
				state_machine.owner.controller_.ChangeBg(true);
				GameSystem.button_controller.NextLayer();
				state_machine.SetState<FriendStateFadeInState> ();
			}
		}

        /// <summary>
        /// フレンド初期化のフェードイン.
        /// </summary>
        public class FriendInitializeFadeInState : StateModule
		{
			/**************************************************************************/
			/*! @brief    状態に入る時に呼ばれる関数
			 *  @param    
			 *  @return   
			***************************************************************************/
			public	override	void	OnEnter()
			{
				// FadeIn reveals the list that InitializeState built; OnProc polls until the fade
				// ends and then hands over to the daily print.
				GameSystem.fade_controller.FadeIn (0, 0, 0.3f, default(Color), false);
			}
			
			/**************************************************************************/
			/*! @brief    毎フレームの処理
			 *  @param    
			 *  @return   
			***************************************************************************/
			public	override	void	OnProc()
			{
				//フェード中ではないとき.
				if( GameSystem.fade_controller.IsFade() == false)
				{
					// Moves the startup chain on to FriendDailyPrintState, which ends in
					// FriendListState.
					state_machine.SetState<FriendDailyPrintState>();
				}
			}

			/**************************************************************************/
			/*! @brief    状態から出る時に呼ばれる関数
			 *  @param    
			 *  @return   
			***************************************************************************/
			public	override	void	OnExit()
			{
			}
		}

		/// <summary>
		/// フレンド通信状態クラス.
		/// </summary>
        public class FriendListConnectionState : StateModule
		{

			/// <summary>
			/// 状態に入る時に実行する.
			/// </summary>
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendListConnectionState";

				GameSystem.scene_manager.ActiveLoadingIcon (true);
				// The layer pushed here is popped in RequestSuccess or RequestFailure.
				GameSystem.button_controller.NextLayer ();

                FriendInformationAPI l_friend_information_api = new FriendInformationAPI(state_machine);
                FriendInformationAPI.PostData l_friend_information_post_data = new FriendInformationAPI.PostData();
                // listType 2 is the value this state sends; RequestSuccess reads friendList,
                // friendCnt and maxFriendCnt from the answer.
                l_friend_information_post_data.listType = 2;
                l_friend_information_api.SetPostParam(l_friend_information_post_data);
                state_machine.StartCoroutine(Request<FriendInformationAPI.PostData, FriendInformationData>(l_friend_information_api));
            }

			/// <summary>
			/// 状態から出る時に実行する.
			/// </summary>
			public	override	void	OnExit()
			{
				RequestStop();
			}

			/// <summary>
			/// 通信が成功した時に実行する.
			/// </summary>
			/// <param name="in_response">API取得した時の構造体.</param>
			protected	override	void	RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);

				GameSystem.button_controller.BackLayer ();

				FriendInformationData l_response_data = (FriendInformationData)in_response;

				GameSystem.scene_manager.ActiveLoadingIcon (false);

				// The fade-in is started without waiting for it; FriendListState is entered at the
				// end of this method while the fade may still run.
				GameSystem.fade_controller.FadeIn (0, 0, 0.3f, default(Color), false);

				FriendListObject l_friend_list_object = state_machine.owner.controller_.friend_list_object;

				// ClearList runs before CreateFriendList, the same order PushSortButton uses when
				// it rebuilds the list.
				l_friend_list_object.ClearList ();

				// A null friendList and an empty one both show DO_NOT_HAVE_A_FRIEND and hide the
				// slider.
				List<FriendData> l_friend_data_list = new List<FriendData> ();

				//データがある場合
				if (l_response_data.friendList != null) {
					foreach (FriendInformationData.FriendListData l_data in l_response_data.friendList) {
						FriendData l_element = new FriendData ();

						// Rows are tagged FRIEND, which FriendRejectState uses to reload through
						// this state.
						l_element.SetFriendData (api_enum.FriendListType.FRIEND, l_data);

						l_friend_data_list.Add (l_element);
					}
					l_friend_list_object.CreateFriendList (l_friend_data_list);

					if (l_friend_data_list.Count <= 0) {
						l_friend_list_object.SetNoFriendText (FriendListObject.DO_NOT_HAVE_A_FRIEND);
						l_friend_list_object.no_friend_text_object.SetActive (true);
						l_friend_list_object.SetActiveSlider (false);
					} else {
						l_friend_list_object.no_friend_text_object.SetActive (false);
					}
				} else {
					l_friend_list_object.SetNoFriendText (FriendListObject.DO_NOT_HAVE_A_FRIEND);
					l_friend_list_object.no_friend_text_object.SetActive (true);
					l_friend_list_object.SetActiveSlider (false);
				}

				//フレンド案内の取得
				FriendController l_controller = state_machine.owner.controller_;
				// Counts come straight from the response with int casts, for example friendCnt 12
				// and maxFriendCnt 50 show as 12 and 50; FriendApprovalConnectionState later
				// raises the current count locally.
				l_controller.friend_now_count.SetNum ((int)l_response_data.friendCnt);
				l_controller.friend_now_count.Refresh ();
				l_controller.friend_max_count.SetNum ((int)l_response_data.maxFriendCnt);
				l_controller.friend_max_count.Refresh ();

				state_machine.SetState<FriendListState> ();
			}

			/// <summary>
			/// 通信が失敗した時に呼ばれる.
			/// </summary>
			/// <param name="in_response">エラー時に取得した構造体.</param>
			protected	override	void	RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);

				// Pops the layer pushed in OnEnter, hides the loading icon and fades the screen
				// behind the error popup.
				GameSystem.button_controller.BackLayer ();
				GameSystem.scene_manager.ActiveLoadingIcon (false);
				GameSystem.fade_controller.FadeOn ();

				API.ErrorCodeList.ErrorCodePopup (in_response.code, 100,
		                                          null, PushErrorPopupClose, 100);
			}

			/// <summary>
			/// エラーポップアップが閉じられた時に通知する.
			/// </summary>
			/// <param name="in_code">いずれが押されたかを通知.</param>
			private	void	PushErrorPopupClose(int in_code)
			{
				GameSystem.fade_controller.FadeOff ();

				// Code -1 fetches the friend list again by re-entering this state; any other code
				// goes to FriendListState with the list as it stands.
				if( in_code == -1 )
				{
					state_machine.SetState<FriendListConnectionState>();
				}
				else
				{
					state_machine.SetState<FriendListState>();
				}
			}
		}

        /// <summary>
        /// フレンドリスト画面状態.
        /// </summary>
        public class FriendListState : StateModule
		{
			/// ボタン戻るを押した時のデリゲート用変数.
			private	static	System.Action	brd;

			/// <summary>
			/// 状態に入る時に実行する.
			/// </summary>
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendListState";

				// Entering the list hides any loading icon left by earlier states and turns on the
				// AmethystBuyButtonActive, PpRecoveryButtonActive and PrintButtonActive header
				// buttons.
				GameSystem.scene_manager.ActiveLoadingIcon (false);
				GameSystem.header.AmethystBuyButtonActive (true);
				GameSystem.header.PpRecoveryButtonActive(true);

                GameSystem.header.PrintButtonActive(true);

				FriendController l_controller = state_machine.owner.controller_;
				// The sort button is made visible and animated in, and PushSortButton is bound to
				// it each time this state is entered.
				l_controller.sort_button.button_.gameObject.SetActive(true);
				l_controller.sort_button.animation_.StartAnimation (FriendSortButton.ANIMATION_ID.PULLDOWN);

				// The header back button is bound to PushBackButton with flag 0 and animated in;
				// PushBackButton animates it out and resets it when leaving the scene.
				GameSystem.header.SetBackButton(PushBackButton, 0);
				GameSystem.header.BackButtonAnimation (Header.Header.BackButtonAnim.IN, ()=>{ } );

				l_controller.sort_button.button_.SetDelegate (PushSortButton);

				l_controller.friend_list_object.Hide (FriendObjectBase.HideStates.Display);

				GameSystem.button_controller.ResetButtonFlagAll ();
			}

			/// <summary>
			/// 状態から出る時に実行する.
			/// </summary>
			public	override	void	OnExit()
			{
				FriendListObject l_friend_list_object = state_machine.owner.controller_.friend_list_object;

				// OnExit hides the no-friend text and the list; the next state decides what to
				// show.
				l_friend_list_object.no_friend_text.gameObject.SetActive (false);

				l_friend_list_object.Hide (FriendObjectBase.HideStates.Hide);
			}

			/// <summary>
			/// バックボタンを押した時の処理.
			/// </summary>
			/// <param name="in_flag">いずれが押されたかのフラグ（ダミー用）.</param>
			private	void	PushBackButton(int in_flag)
			{
				// Leaves the friend scene for MyRoom, then animates the header back button out and
				// calls ResetBackButton.
				GameSystem.scene_manager.NextScene((int)SceneName.MyRoom);
				GameSystem.header.BackButtonAnimation (Header.Header.BackButtonAnim.OUT, null);
				GameSystem.header.ResetBackButton ();
			}

			/// <summary>
			/// ソートボタンを押した時の処理.
			/// </summary>
			/// <param name="in_flag">いずれが押されたかのフラグ（ダミー用）.</param>
			private	void	PushSortButton(int in_flag)
			{
				// sort_type cycles 0, 1, 2, 0 on each tap; any value of 2 or more resets to 0.
				FriendController l_friend_controller = state_machine.owner.controller_;
				FriendListObject l_friend_list_object = l_friend_controller.friend_list_object;

				//クリック毎に変数をずらす.
				if ( l_friend_list_object.sort_type >= 2)
				{
					l_friend_list_object.sort_type = 0;
				} 
				else
				{
					l_friend_list_object.sort_type++;
				}

				//スプライト名を切り替える.
				int l_sort_type = l_friend_list_object.sort_type + 1;
				// The sprite index is sort_type plus one, wrapped past 2: sort_type 0 gives
				// friend_sort_01, 1 gives friend_sort_02 and 2 gives friend_sort_00; "D2" pads the
				// number to two digits.
				if (l_sort_type > 2)
				{
					l_sort_type = 0;
				}

				string l_str = "friend_sort_" + l_sort_type.ToString ("D2");
				l_friend_controller.sort_button.button_.ui_sprite.spriteName = l_str;
				

				// The list is rebuilt from friend_list.item_list, the rows already held, with no
				// new request, after sort_type has changed.
				l_friend_list_object.ClearList ();
				l_friend_list_object.CreateFriendList (l_friend_list_object.friend_list.item_list);
			}
		}

        /// <summary>
        /// フレンド承認拒否状態のクラス.
        /// </summary>
        public class FriendRejectState : StateModule
		{
			/// <summary>
			/// 状態に入る時に実行.
			/// </summary>
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendRejectState";

				// The layer pushed here is popped on success; on failure it stays pushed through
				// the popup and is popped in PushErrorPopupClose.
				GameSystem.button_controller.NextLayer ();

				FriendListObject l_friend_list_object = state_machine.owner.controller_.friend_list_object;

				GameSystem.scene_manager.ActiveLoadingIcon (true);

				FriendRejectOrReleaseAPI l_friend_reject_or_release_api = new FriendRejectOrReleaseAPI(state_machine);
				FriendRejectOrReleaseAPI.PostData l_friend_reject_or_release_post_data = new FriendRejectOrReleaseAPI.PostData();
				// The reject or release request targets the friendId of the row selected in
				// whichever list was displayed.
				l_friend_reject_or_release_post_data.friendId = l_friend_list_object.friend_list.select_friend_data.friendId;
				l_friend_reject_or_release_api.SetPostParam(l_friend_reject_or_release_post_data);
                state_machine.StartCoroutine(Request<FriendRejectOrReleaseAPI.PostData, BaseAPIResponse>(l_friend_reject_or_release_api));
			}

			/// <summary>
			/// 状態から出る時に実行.
			/// </summary>
			public	override	void	OnExit()
			{
				RequestStop();
			}

			/// <summary>
			/// 通信が成功した時に実行.
			/// </summary>
			/// <param name="in_response">API取得した時の構造体.</param>
			protected	override	void	RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);

				GameSystem.scene_manager.ActiveLoadingIcon (false);

				GameSystem.fade_controller.FadeOff ();

				GameSystem.button_controller.BackLayer ();

				FriendListObject l_friend_list_object = state_machine.owner.controller_.friend_list_object;

				// The reload target follows the list_type the selected row was tagged with when
				// its list was built: FRIEND, APPROVAL and REQUEST each refetch their own list,
				// and a list_type matching none of the three leaves the machine in this state.
				switch (l_friend_list_object.friend_list.select_friend_data.list_type) 
				{
					case (int)api_enum.FriendListType.FRIEND:
						// owner is this same machine (SetOwner(this) in onAwake), so
						// owner.SetState has the same effect as state_machine.SetState used
						// elsewhere.
						state_machine.owner.SetState<FriendListConnectionState> ();
						break;

					case (int)api_enum.FriendListType.APPROVAL:
						state_machine.owner.SetState<FriendApprovalListConnectionState> ();
						break;

					case (int)api_enum.FriendListType.REQUEST:
						state_machine.owner.SetState<FriendApplyingListConnectionState> ();
						break;
				}
			}

			/// <summary>
			/// 通信が失敗した時に呼ばれる.
			/// </summary>
			/// <param name="in_response">API取得した時の構造体.</param>
			protected	override	void	RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);

				// BackLayer followed by NextLayer keeps one layer pushed while the error popup is
				// open; PushErrorPopupClose pops it.
				GameSystem.button_controller.BackLayer ();
				GameSystem.button_controller.NextLayer ();

				GameSystem.scene_manager.ActiveLoadingIcon (false);
				GameSystem.fade_controller.FadeOn ();

				API.ErrorCodeList.ErrorCodePopup (in_response.code, 100,
                    null, PushErrorPopupClose,	100);
			}

			/// <summary>
			/// エラーポップアップが閉じられた時に通知する.
			/// </summary>
			/// <param name="in_code">いずれが押されたかを通知.</param>
			private	void	PushErrorPopupClose(int in_code)
			{
				GameSystem.fade_controller.FadeOff ();

				GameSystem.button_controller.BackLayer ();

				//失敗した時の状態に戻る
				if( in_code == -1 )
				{
					// Code -1 re-enters this state, which pushes a layer and resends the request;
					// otherwise the screen for the row's list_type is restored without refetching,
					// and an unmatched list_type again leaves the state unchanged.
					state_machine.SetState<FriendRejectState>();

				}
				else
				{
					FriendListObject l_friend_list_object = state_machine.owner.controller_.friend_list_object;

					switch (l_friend_list_object.friend_list.select_friend_data.list_type) 
					{
						case (int)api_enum.FriendListType.FRIEND:
							state_machine.SetState<FriendListState>();
							break;
						case (int)api_enum.FriendListType.REQUEST:
							state_machine.SetState<FriendApplyingState>();
							break;
						case (int)api_enum.FriendListType.APPROVAL:
							state_machine.SetState<FriendApprovalPendingState>();
							break;
					}
				}
			}

		}

        /**************************************************************************/
        /*! @brief    フレンド申請通信状態関数
         *  @param    
         *  @return   
        ***************************************************************************/
        public class FriendRequestConnectionState : StateModule
		{
			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendRequestConnectionState";

				// Popped again by BackLayer in RequestSuccess or RequestFailure.
				GameSystem.button_controller.NextLayer();

				GameSystem.scene_manager.ActiveLoadingIcon (true);

				FriendSearchObject l_friend_search_object = state_machine.owner.controller_.friend_search_object;

				FriendRequestAPI l_friend_request_api = new FriendRequestAPI(state_machine);
				FriendRequestAPI.PostData l_post_data = new FriendRequestAPI.PostData();
				// The target comes from friend_search_object.friend_search_data, not from the
				// typed input label.
				l_post_data.targetFriendId = l_friend_search_object.friend_search_data.friendId;
				l_friend_request_api.SetPostParam(l_post_data);
                state_machine.StartCoroutine(Request<FriendRequestAPI.PostData, BaseAPIResponse>(l_friend_request_api));
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
				RequestStop();
			}

			/**************************************************************************/
			/*!  @brief    通信が成功した時に呼ばれる関数
			     *  @param    API.BaseAPIResponse in_response
			     *  @return   
			    ***************************************************************************/
			protected	override	void	RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);

				GameSystem.button_controller.BackLayer ();

				GameSystem.scene_manager.ActiveLoadingIcon (false);

				GameSystem.fade_controller.FadeOff ();

				FriendController l_controller = state_machine.owner.controller_;
				FriendSearchObject l_friend_search_object = l_controller.friend_search_object;

				// Clears the typed ID so the next search starts empty.
				l_friend_search_object.input_friend_id_label.text = string.Empty;

				// Adds one to the applying count in the label, for example "2" becomes "3";
				// int.Parse throws unless the label holds an integer, which InitializeState and
				// FriendApplyingListConnectionState always write.
				int l_back_num = int.Parse(l_controller.applying_list_bach.back_count_label.text) + 1;

				l_controller.applying_list_bach.back_count_label.text = l_back_num.ToString ();
				// The tab badge is turned off even though the count went up.
				l_controller.applying_list_bach.SetActiveTabBach (false);

				state_machine.SetState<FriendSearchState> ();
			}


			/**************************************************************************/
			/*!  @brief    通信を失敗した時に呼ばれる関数
			     *  @param    API.BaseAPIResponse in_response
			     *  @return   
			    ***************************************************************************/
			protected	override	void	RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);

				GameSystem.button_controller.BackLayer ();
				GameSystem.scene_manager.ActiveLoadingIcon (false);
				GameSystem.fade_controller.FadeOn ();

				string l_add_text = null;

				// Only error code 20047 adds extra text, here FRIEND_TEXT_14 rather than the
				// FRIEND_TEXT_13 used by the approval state.
				if (in_response.code == 20047) {
					l_add_text = GameTextBank.GameTextList.GetTable ("Friend", "FRIEND_TEXT_14").text;
				}


				API.ErrorCodeList.ErrorCodePopup (in_response.code, 100,
						null, PushErrorPopupClose, 50, l_add_text );

			}

			/**************************************************************************/
			/*!  @brief    エラーダブルボタン有のポップアップを押した時の処理
			     *  @param    int in_code
			     *  @return   
			    ***************************************************************************/
			private	void	PushErrorPopupClose(int in_code)
			{
				GameSystem.fade_controller.FadeOff ();

				//失敗した時の状態に戻る
				if( in_code == -1 )
				{
					// Code -1 sends the friend request again by re-entering this state; any other
					// code returns to FriendSearchState.
					state_machine.SetState<FriendRequestConnectionState>();

				} else {
					state_machine.SetState<FriendSearchState>();
				}
			}
		}

        /**************************************************************************/
        /*! @brief    フレンド検索通信状態関数
         *  @param    
         *  @return   
        ***************************************************************************/
        public class FriendSearchConnectionState : StateModule
		{
			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendSearchConnectionState";

				// Popped in RequestSuccess or RequestFailure below.
				GameSystem.button_controller.NextLayer();

				GameSystem.scene_manager.ActiveLoadingIcon (true);

				FriendSearchObject l_friend_search_object = state_machine.owner.controller_.friend_search_object;

				FriendSearchAPI l_friend_search_api = new FriendSearchAPI(state_machine);
				FriendSearchAPI.PostData l_post_data = new FriendSearchAPI.PostData ();
				// Commas are stripped before sending, so "123,456,789" is sent as "123456789";
				// Replace returns a new string and the label text is left as typed.
				string l_disit_str = string.Copy( l_friend_search_object.input_friend_id_label.text );
				l_post_data.searchFriendId = l_disit_str.Replace (",",string.Empty);
				l_friend_search_api.SetPostParam(l_post_data);
                state_machine.StartCoroutine(Request<FriendSearchAPI.PostData, FriendSearchData>(l_friend_search_api));
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
				RequestStop();
			}

			/**************************************************************************/
			/*!  @brief    通信が成功した時に呼ばれる関数
			     *  @param    API.BaseAPIResponse in_response
			     *  @return   
			    ***************************************************************************/
			protected	override	void	RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);

				GameSystem.button_controller.BackLayer ();

				GameSystem.scene_manager.ActiveLoadingIcon (false);

				FriendController l_controller = state_machine.owner.controller_;
				FriendSearchObject l_friend_search_object = l_controller.friend_search_object;
				FriendSearchData l_response_data = (FriendSearchData)in_response;

				// Success does not change state: it fades the screen, hides the tab badge, binds
				// PushYesButton and PushNoButton to the result window and opens it, and the
				// machine waits here until one of them is tapped.
				GameSystem.fade_controller.FadeOn ();

				//申請終了を表示しているのを強制的に消す
				l_controller.applying_list_bach.SetActiveTabBach (false);

				l_friend_search_object.friend_search_window.yes_button.SetDelegate (PushYesButton);
				l_friend_search_object.friend_search_window.no_button.SetDelegate (PushNoButton);

				l_friend_search_object.StartSearchFriendWindow (l_response_data);
			}

			/**************************************************************************/
			/*!  @brief    通信を失敗した時に呼ばれる関数
			     *  @param    API.BaseAPIResponse in_response
			     *  @return   
			    ***************************************************************************/
			protected	override	void	RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);

				GameSystem.button_controller.BackLayer ();

				GameSystem.scene_manager.ActiveLoadingIcon (false);
				GameSystem.fade_controller.FadeOn ();

				string l_add_text = null;

				// Only error code 10002 adds extra text, a fixed Japanese message asking for the
				// friend ID to be entered.
				if (in_response.code == 10002) {
					l_add_text = "フレンドIDを入力してください。";
				}

				API.ErrorCodeList.ErrorCodePopup (in_response.code, 100,
						null, PushErrorPopupClose, 100, l_add_text);
			}

			/**************************************************************************/
			/*!  @brief    エラーポップアップを押した時の処理
			     *  @param    int in_code
			     *  @return   
			    ***************************************************************************/
			private	void	PushErrorPopupClose(int in_code)
			{
				GameSystem.fade_controller.FadeOff ();

				//失敗した時の状態に戻る
				if( in_code == -1 )
				{
					// Code -1 repeats the search by re-entering this state; any other code returns
					// to FriendSearchState.
					state_machine.SetState<FriendSearchConnectionState>();
				}
				else
				{
					state_machine.SetState<FriendSearchState>();
				}
			}

			/**************************************************************************/
			/*!  @brief    フレンド検索ポップアップではいを押した時のコールバック
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			private	void	SearchYesPopupClose()
			{
				// Yes path: after the window closes, a layer is popped, the fade is cleared and
				// FriendRequestConnectionState sends the friend request.
				GameSystem.button_controller.BackLayer ();

				GameSystem.fade_controller.FadeOff ();

				state_machine.SetState<FriendRequestConnectionState>();
			}

			/**************************************************************************/
			/*!  @brief    フレンド検索ポップアップでいいえを押した時のコールバック
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			private	void	SearchNoPopupCloase()
			{
				// No path: PushNoButton already cleared the fade, so this callback pops a layer
				// and returns to FriendSearchState.
				GameSystem.button_controller.BackLayer ();

				state_machine.SetState<FriendSearchState>();
			}

			/**************************************************************************/
			/*!  @brief    フレンド検索ポップアップではいを押した時のコールバック
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			private	void	PushYesButton(int in_flag)
			{
				FriendController l_controller = state_machine.owner.controller_;
				FriendSearchObject l_friend_search_object = l_controller.friend_search_object;

				// The state change happens in the callback passed to CloaseSearchWindow, not at
				// the tap itself.
				l_friend_search_object.CloaseSearchWindow( SearchYesPopupClose );
			}

			/**************************************************************************/
			/*!  @brief    フレンド検索ポップアップでいいえを押した時のコールバック
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			private	void	PushNoButton(int in_flag)
			{
				// On this path the fade is cleared at the tap, before the window closes; on the
				// yes path it is cleared later, in SearchYesPopupClose.
				GameSystem.fade_controller.FadeOff ();

				FriendController l_controller = state_machine.owner.controller_;
				FriendSearchObject l_friend_search_object = l_controller.friend_search_object;

				l_friend_search_object.CloaseSearchWindow (SearchNoPopupCloase);
			}
		}

        /// <summary>
        /// フレンド検索画面.
        /// </summary>
        public class FriendSearchState : StateModule
		{

			//ボタン戻るを押した時のデリゲート用変数.
			private	static Academy.UI.ButtonTemplate.DelegateFlag	brf;

			/// <summary>
			/// 状態に入るとき実行する.
			/// </summary>
			public	override	void	OnEnter()
			{
				state_machine.owner.current_state_ = "FriendSearchState";

				FriendController l_controller = state_machine.owner.controller_;
				// Uses PULLDOWN_NO_ANIM, where the list screen states use PULLDOWN.
				l_controller.sort_button.animation_.StartAnimation ( FriendSortButton.ANIMATION_ID.PULLDOWN_NO_ANIM );

				l_controller.friend_list_object.no_friend_text_object.SetActive (false);

				FriendSearchObject l_friend_search_object = l_controller.friend_search_object;

				// The three delegates bound here are set back to null in OnExit, so these buttons
				// lose their handlers once another state is current.
				l_friend_search_object.input_area_button.SetDelegate (PushInputAreaButton);
				l_friend_search_object.search_button.SetDelegate (PushSearchButton);
				l_friend_search_object.copy_button.SetDelegate (PushCopyButton);

				l_friend_search_object.ActiveAllButton (true);

				// SNS buttons were turned off in InitializeState and are turned on only when the
				// search screen is entered.
				l_friend_search_object.ActiveSNSButton (true);

				l_friend_search_object.Hide (FriendObjectBase.HideStates.Display);
			}

			/// <summary>
			/// 状態から出る時に実行する.
			/// </summary>
			public	override	void	OnExit()
			{
				FriendSearchObject l_friend_search_object = state_machine.owner.controller_.friend_search_object;

				l_friend_search_object.input_area_button.SetDelegate (null);
				l_friend_search_object.search_button.SetDelegate (null);
				l_friend_search_object.copy_button.SetDelegate (null);
			}

			/// <summary>
			/// 数字入力部分を押した時の処理.
			/// </summary>
			/// <param name="in_flag">いずれのフラグか（ダミー用）.</param>
			private	void	PushInputAreaButton(int in_flag)
			{
				FriendSearchObject l_friend_search_object = state_machine.owner.controller_.friend_search_object;
				l_friend_search_object.StartKeyBoard ();
			}

			/// <summary>
			/// 検索ボタンを押した時の処理.
			/// </summary>
			/// <param name="in_flag">いずれのフラグか（ダミー用）.</param>
			private	void	PushSearchButton(int in_flag)
			{
				FriendSearchObject l_friend_search_object = state_machine.owner.controller_.friend_search_object;
				// The typed ID, with commas removed, is compared to the player's own friendId; on
				// a match a FRIEND_TEXT_16 popup is shown and the method returns without entering
				// FriendSearchConnectionState, so no request is sent.
				string l_str = string.Copy (l_friend_search_object.input_friend_id_label.text);
				string l_input_str = l_str.Replace (",",string.Empty);
			
				// 入力されたフレンドIDと自分のフレンドIDが等しい場合
				if (GameSystem.user.parameter.friendId == l_input_str) {
					// ポップアップの生成.
					string l_message = GameTextBank.GameTextList.GetTable("Friend", "FRIEND_TEXT_16" ).text;			
						// NextLayer and FadeOn here are undone by FadeOff and BackLayer in the
						// popup's callback.
						GameSystem.button_controller.NextLayer ();
						GameSystem.fade_controller.FadeOn ();
					GameSystem.popup_manager.SetPopup( (int)Academy.Popup.PopupManager.PopupID.Default, new Vector2( 600f, 300f ), true, false, l_message, null, null, null, true, 
						100,
						( int in_button ) =>
						{
							GameSystem.fade_controller.FadeOff ();
							GameSystem.button_controller.BackLayer ();
						});
					return;
				}

				// Every other input moves on to FriendSearchConnectionState, which strips the
				// commas again and sends the search.
				state_machine.SetState<FriendSearchConnectionState>();
			}

			/// <summary>
			/// コピーボタンを押した時の処理.
			/// </summary>
			/// <param name="in_flag">いずれのフラグか（ダミー用）.</param>
			private	void	PushCopyButton(int in_flag)
			{
				FriendSearchObject l_friend_search_object = state_machine.owner.controller_.friend_search_object;
				// The player's own ID is read from user_friend_id_label with commas removed and
				// passed to friend_id_copy_button.Push; a FRIEND_TEXT_06 popup follows, and
				// ClosePopup clears the fade turned on here.
				string l_str = string.Copy (l_friend_search_object.user_friend_id_label.text);
				string l_copy_str = l_str.Replace (",",string.Empty);

				l_friend_search_object.friend_id_copy_button.Push (l_copy_str);

				GameSystem.fade_controller.FadeOn ();
				GameSystem.popup_manager.SetPopup( (int)Academy.Popup.PopupManager.PopupID.Default, new Vector2( 500f, 400f ), true, false,
					GameTextBank.GameTextList.GetTable("Friend", "FRIEND_TEXT_06" ).text, null, null, null, true, 
					100, ClosePopup );
			}

			/// <summary>
			/// ポップアップを閉じる時に呼ばれるコールバック.
			/// </summary>
			/// <param name="in_flag">いずれが押されたか（ダミー用）.</param>
			private	void	ClosePopup( int in_flag )
			{
				GameSystem.fade_controller.FadeOff ();
			}
		}

        /**************************************************************************/
        /*! @brief    フレンド状態フェードイン状態
         *  @param    
         *  @return   
        ***************************************************************************/
        public class FriendStateFadeInState : StateModule
		{
			/**************************************************************************/
			/*!  @brief    状態に入る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnEnter()
			{
				// FadeIn starts the return to the list; OnProc waits until IsFade turns false.
				GameSystem.fade_controller.FadeIn (0, 0, 0.3f, default(UnityEngine.Color), false);
			}

			/**************************************************************************/
			/*!  @brief    毎フレームの処理
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnProc()
			{
				if (GameSystem.fade_controller.IsFade () == false)
				{
					FriendController l_controller = state_machine.owner.controller_;
					// offset_move is set with PULLDOWN_NO_ANIM after the fade, before
					// FriendListState starts the sort button's PULLDOWN animation.
					l_controller.offset_move.StartAnimation (FriendSortButton.ANIMATION_ID.PULLDOWN_NO_ANIM);

					state_machine.SetState<FriendListState> ();
				}
			}

			/**************************************************************************/
			/*!  @brief    状態から出る時に呼ばれる関数
			     *  @param    
			     *  @return   
			    ***************************************************************************/
			public	override	void	OnExit()
			{
			}
		}

        /// <summary>
        /// テクスチャーの読み込み
        /// </summary>
        public class FriendTextureLoadState : StateModule
		{
			/**************************************************************************/
			/*! @brief    状態に入る時に呼ばれる関数
			 *  @param    
			 *  @return   
			***************************************************************************/
			public	override	void	OnEnter()
			{
				// The layer pushed here is popped in OnExit, which runs when BgLoad moves the
				// machine on to InitializeState.
				GameSystem.button_controller.NextLayer ();
				// BgLoad is started on the owner, and the SetState at its end is the only way out
				// of this state.
				state_machine.owner.StartCoroutine ( this.BgLoad() );
			}

			/**************************************************************************/
			/*! @brief    状態から出る時に呼ばれる関数
			 *  @param    
			 *  @return   
			***************************************************************************/
			public	override	void	OnExit()
			{
				GameSystem.button_controller.BackLayer ();
			}

			/**************************************************************************/
			/*! @brief    BGのロード
			 *  @param    
			 *  @return   
			***************************************************************************/
			private IEnumerator BgLoad()
			{
				FriendController l_controller = state_machine.owner.controller_;

				// Each load is awaited with yield return StartCoroutine, so the atlas load starts
				// after the background texture is applied and InitializeState is entered only
				// after both finish.
				yield return state_machine.StartCoroutine( 
					l_controller.binder_texture.LoadTexture( 
						TextureList.GetFileName( "MY_ROOM_BG" ), 
						( SetBinderTexture p ) =>
						{
							// The callback applies the loaded SetBinderTexture and copies its
							// texture onto bg_texture.
							p.Apply();
							l_controller.bg_texture.mainTexture = p.ui_tex.mainTexture;
						} )		);
				yield return state_machine.StartCoroutine( l_controller.LoadAtlas ());
				state_machine.owner.SetState<InitializeState>();
			}
		}

        /// <summary>
        /// 初期化の状態クラス.
        /// </summary>
        public class InitializeState : StateModule
		{
			/// <summary>
			/// Holds the response from RequestSuccess so EndLoadBind, which runs later once the
			/// icon binds have loaded, can build the friend list from it.
			/// </summary>
			private	FriendInformationData	friend_info_data_	= null;

			/// <summary>
			/// 状態に入る時に実行する.
			/// </summary>
			public	override	void	OnEnter()
			{
				// Popped in RequestSuccess or RequestFailure below.
				GameSystem.button_controller.NextLayer();

				FriendController l_controller = state_machine.owner.controller_;

				// SNS buttons stay off until FriendSearchState turns them on.
				l_controller.friend_search_object.ActiveSNSButton (false);

				// 状態をデバッグに出力.
				state_machine.owner.current_state_ = "InitializeState";

				// BGM, header title and launcher page are set before the first request, while the
				// loading icon is shown.
				AtomAudioPlayer.PlayBGM ( "BGM_MYROOM", true );
				GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.Friend);
				GameSystem.launcher.ChangeLauncherInformation (Launcher.Launcher.InfomationPage.Friend);
				GameSystem.scene_manager.ActiveLoadingIcon (true);

                FriendInformationAPI l_friend_information_api = new FriendInformationAPI(state_machine);
                FriendInformationAPI.PostData l_friend_information_post_data = new FriendInformationAPI.PostData();
                // listType 1 is sent only here; its response is read for the counts, both badge
                // labels and friendList.
                l_friend_information_post_data.listType = 1;
                l_friend_information_api.SetPostParam(l_friend_information_post_data);
                state_machine.StartCoroutine(Request<FriendInformationAPI.PostData, FriendInformationData>(l_friend_information_api));
			}

			/// <summary>
			/// 状態から出る時に実行する.
			/// </summary>
			public	override	void	OnExit()
			{
				RequestStop();
			}

			/// <summary>
			/// 通信が成功した時に実行する.
			/// </summary>
			/// <param name="in_response">API取得した時の構造体.</param>
			protected	override	void	RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);

				GameSystem.scene_manager.ActiveLoadingIcon (false);

				GameSystem.button_controller.BackLayer ();

				FriendInformationData l_response_data = (FriendInformationData)in_response;

				// Stored before SetCRI starts below, because EndLoadBind reads it when the bind
				// load completes.
				friend_info_data_ = l_response_data;

				FriendListObject l_friend_list_object = state_machine.owner.controller_.friend_list_object;
				FriendController l_controller = state_machine.owner.controller_;

				//フレンド案内の取得
				l_controller.friend_now_count.SetNum ((int)l_response_data.friendCnt);
				l_controller.friend_now_count.Refresh ();

				l_controller.friend_max_count.SetNum ((int)l_response_data.maxFriendCnt);
				l_controller.friend_max_count.Refresh ();

				// A null list counts as "0"; for example a requestList with 3 entries and a null
				// approvalWaitList give labels "3" and "0", so only the applying badge is shown.
				l_controller.applying_list_bach.back_count_label.text = l_response_data.requestList != null? l_response_data.requestList.Count.ToString() : "0";
				l_controller.approval_pending_bach.back_count_label.text = l_response_data.approvalWaitList != null ? l_response_data.approvalWaitList.Count.ToString() : "0";

				// The labels written just above are parsed back to decide visibility, so they
				// always hold integers at this point.
				if (int.Parse ( l_controller.applying_list_bach.back_count_label.text ) > 0) {
					l_controller.applying_list_bach.SetActive (true);
				} else {
					l_controller.applying_list_bach.SetActive (false);
				}

				if (int.Parse (l_controller.approval_pending_bach.back_count_label.text) > 0) {
					l_controller.approval_pending_bach.SetActive (true);
				} else {
					l_controller.approval_pending_bach.SetActive (false);
				}

				l_controller.applying_list_bach.SetActiveTabBach (false);
				// Both tab badges start hidden whatever the counts; the method then returns and
				// the state waits for the icon bind load, whose callback EndLoadBind continues the
				// startup chain.
				l_controller.approval_pending_bach.SetActiveTabBach (false);

				//必要な持ち物をロードする.
				state_machine.owner.StartCoroutine(  l_friend_list_object.character_icon_bind_load.SetCRI( EndLoadBind )) ;
			}

			/// <summary>
			/// 通信が失敗した時に呼ばれる.
			/// </summary>
			/// <param name="in_response">API取得した時の構造体.</param>
			protected	override	void	RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);

				// Pops the layer pushed in OnEnter and fades the screen behind the error popup;
				// PushErrorPopupClose clears the fade.
				GameSystem.button_controller.BackLayer ();

				GameSystem.scene_manager.ActiveLoadingIcon (true);
				GameSystem.fade_controller.FadeOn ();

				API.ErrorCodeList.ErrorCodePopup (in_response.code, 100,
		                                          null, PushErrorPopupClose, 100);
			}

			/// <summary>
			/// エラーポップアップが閉じた時に呼ばれるコールバック
			/// </summary>
			/// <param name="in_code">いずれが押されたかのフラグ</param>
			private	void	PushErrorPopupClose(int in_code)
			{
				GameSystem.fade_controller.FadeOff (); 

				// Code -1 re-enters InitializeState to fetch again; any other code leaves the
				// friend scene for MyRoom instead of falling back to a friend screen.
				if (in_code == -1) {
					state_machine.SetState<InitializeState> ();

				} else {
					GameSystem.scene_manager.NextScene ( (int)SceneName.MyRoom );
				}
			}

			//バインドのロードが終わる
			private	void	EndLoadBind()
			{
				FriendListObject l_friend_list_object = state_machine.owner.controller_.friend_list_object;

				// Same list build as FriendListConnectionState but from friend_info_data_: rows
				// are tagged FRIEND, and a null or empty friendList shows DO_NOT_HAVE_A_FRIEND
				// with the slider hidden.
				List<FriendData> l_friend_data_list = new List<FriendData> ();

				//データがある場合
				if (friend_info_data_.friendList != null) {
					foreach (FriendInformationData.FriendListData l_data in friend_info_data_.friendList) {
						FriendData l_element = new FriendData ();

						l_element.SetFriendData (api_enum.FriendListType.FRIEND, l_data);

						l_friend_data_list.Add (l_element);
					}
					l_friend_list_object.CreateFriendList (l_friend_data_list);

					if( l_friend_data_list.Count <= 0 )
					{
						l_friend_list_object.SetNoFriendText (FriendListObject.DO_NOT_HAVE_A_FRIEND);
						l_friend_list_object.no_friend_text_object.SetActive (true);
						l_friend_list_object.SetActiveSlider (false);
					}
					else
					{
						l_friend_list_object.no_friend_text_object.SetActive (false);
					}
				} else {
					l_friend_list_object.SetActiveSlider (false);
					l_friend_list_object.SetNoFriendText (FriendListObject.DO_NOT_HAVE_A_FRIEND);
					l_friend_list_object.no_friend_text_object.SetActive (true);
				}
              
				// MakePixelPerfect runs on the character detail controller once the list is built,
				// before the first fade-in starts.
				state_machine.owner.controller_.character_detail_controller.MakePixelPerfect ();

				// Continues the startup chain: FriendInitializeFadeInState, then
				// FriendDailyPrintState, then FriendListState.
				state_machine.SetState<FriendInitializeFadeInState>();
			}
		}
	}
}
