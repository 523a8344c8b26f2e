/*
 * A state machine drives a character detail screen, with each nested StateModule as one step that
 * reads and writes the shared CharacterDetailController held by the owner. InitializationState
 * leads through LoadResourceState and StartFadeOutState into CharacterDetailConnectionState, which
 * fetches the classmate data and moves on through FadeInState to IdleState. From IdleState,
 * buttons lead to a friend request round trip, a birthday edit round trip, or FadeOutState, which
 * hands the loaded data to whichever end_call the idle buttons stored. Many steps call NextLayer
 * on the button controller and a later callback calls BackLayer, so the order of these calls
 * matters when states are moved.
 */
using UnityEngine;
using System;
using System.Collections;
using Academy;
using Academy.UI;
using FSM;
using Academy.CharacterMakeing;
using Academy.CharacterDetail;
using Academy.Launcher;
using Academy.Popup;

namespace Academy.CharacterDetail{

public class CharacterDetailState : StateMachine<CharacterDetailState>
{
	/*----------------------------------------------
			定義部分
	----------------------------------------------*/

	[SerializeField]
	CharacterDetailController	controller_	= null;

	/// <summary>
	/// Name of the current state kept as a serialized string; the setter below rejects null or
	/// empty names by throwing ArgumentException.
	/// </summary>
	[SerializeField]
	string current_state_ = string.Empty;

	public string current_state
	{
		get { return current_state_; }
		set {
			if( string.IsNullOrEmpty( value ) )
				throw new System.ArgumentException( "現在のステート名に空文字は指定出来ません！", "CurrentStateName IsNullOrEmpty" );
			current_state_ = value;
		}
	}

	/*----------------------------------------------
			継承用部分
	----------------------------------------------*/

	protected override void onAwake()
	{
		// Registers this machine as its own owner, which is what lets every nested state reach
		// controller_ through state_machine.owner.
		SetOwner( this );
	}
	
	protected override void onStart()
	{
		
	}

	protected override void onUpdate()
	{
		// Forwards each frame to the active state's OnProc, which is how the fade states poll for
		// the end of a fade.
		if( mainState != null ) mainState.OnProc();
	}

	protected override void onRelease()
	{
		// The base release runs first; the controller is then released and the reference cleared
		// so a second release call skips it.
		base.onRelease();
		if( controller_ != null )
		{
			controller_.Release();
			controller_ = null;
		}
	}















/*----☆コネクションステート☆----*/

	public class CharacterDetailConnectionState : StateModule
	{
		public override void OnEnter()
		{
			// Pushes a button layer while the request runs; both RequestSuccess and RequestFailure
			// pop it again with BackLayer.
			GameSystem.button_controller.NextLayer();
			GameSystem.scene_manager.ActiveLoadingIcon( true );
			API.ClassMateInformationAPI.PostParam param = new API.ClassMateInformationAPI.PostParam();
			// The user id comes from the controller, so it must be set before this state is
			// entered.
			param.userId = state_machine.owner.controller_.user_id;
			API.ClassMateInformationAPI api = new API.ClassMateInformationAPI(state_machine);
			api.SetPostParam( param );
			// The response is typed as ClassMateData; RequestSuccess or RequestFailure runs when
			// it completes, and OnExit stops it if the state is left first.
			state_machine.StartCoroutine( this.Request<API.ClassMateInformationAPI.PostParam, API.ClassMateData>(api) );
		}

		public override void OnExit()
		{
			RequestStop();
		}

		protected override void RequestSuccess( BaseAPIResponse in_response )
		{
			base.RequestSuccess( in_response );
			GameSystem.button_controller.BackLayer();
			GameSystem.scene_manager.ActiveLoadingIcon( false );
			CharacterDetailController l_contoller = state_machine.owner.controller_;
			l_contoller.character_detail_data = in_response as API.ClassMateData;
			// The userId in the response is overwritten with the id that was requested, and later
			// checks in IdleState compare this value with the signed-in user's id.
			l_contoller.character_detail_data.userId = l_contoller.user_id;
			l_contoller.user_name_label.text = l_contoller.character_detail_data.userName;
			// The name label is hidden on the profile view and shown otherwise.
			if( l_contoller.is_profile == true )
			{
				l_contoller.user_name_label.gameObject.SetActive( false );
			}
			else
			{
				l_contoller.user_name_label.gameObject.SetActive( true );
			}
			state_machine.owner.SetState<FadeInState>();
		}

		protected override void RequestFailure( BaseAPIResponse in_response )
		{
			base.RequestFailure( in_response );
			GameSystem.button_controller.BackLayer();
			GameSystem.scene_manager.ActiveLoadingIcon( false );
			// On the error popup's close, code -1 re-enters this state and sends the request
			// again; any other code sets end_call to the back button handler and fades out, so the
			// screen closes as if back had been pressed.
			API.ErrorCodeList.ErrorCodePopup(in_response.code, 
				550, 
				null,
				(int in_code)=>
				{
					switch( in_code )
					{
					case -1: state_machine.SetState<CharacterDetailConnectionState>(); break;
					default:
						state_machine.owner.controller_.end_call = state_machine.owner.controller_.push_back_button;
						state_machine.SetState<FadeOutState>();
						break;
					}
				},
				100);
		}
	
	}


















/*----☆フェードインステート☆----*/

	public class FadeInState : StateModule
	{
		public override void OnEnter()
		{
			GameSystem.fade_controller.FadeIn( 0, 0.0f, 0.3f, default(Color) );
		}

		public override void OnProc()
		{
			// Waits until the fade started in OnEnter has finished before handing control to
			// IdleState.
			if( ! GameSystem.fade_controller.IsFade() )
			{
				state_machine.owner.SetState<IdleState>();
			}
		}

		public override void OnExit(){}
	}


/*----☆フェードアウトステート☆----*/

	public class FadeOutState : StateModule
	{
		public override void OnEnter()
		{
			GameSystem.fade_controller.FadeOut( 100, 1.0f, 0.3f, default(Color) );
		}

		public override void OnProc()
		{
			// Nothing happens until the fade has finished; after that, each frame checks end_call,
			// so the hand-off below runs once and the machine then stays in this state.
			if( ! GameSystem.fade_controller.IsFade() )
			{
				CharacterDetailController controller = state_machine.owner.controller_;
				if( controller.end_call != null )
				{
					controller.character_detail_avater.gameObject.SetActive( false );
					controller.character_detail_avater.box_collider.enabled = false;
					controller.user_name_label.gameObject.SetActive( false );
					controller.is_first_avater_load = true;// 再読み込みした時も一回はリソースをロードしたい
					controller.bg_texture.alpha = 0.0f;// 再読み込みした時、BGが真っ黒になっていた
					// The data fetched by the connection state is passed to the stored callback,
					// which is either push_back_button or push_private_ranking depending on the
					// button pressed in IdleState.
					controller.end_call( controller.character_detail_data );
					// Clearing end_call stops later OnProc calls from running the hand-off again.
					controller.end_call = null;
				}
			}
		}

		public override void OnExit(){}
	}



public class FriendRequestConnectionState : StateModule
	{
		public override void OnEnter()
		{
			CharacterDetailController l_controller = state_machine.owner.controller_;
			API.FriendRequestAPI.PostData post = new API.FriendRequestAPI.PostData();
			// The friend id comes from the data loaded by CharacterDetailConnectionState, so this
			// state relies on that data already being present.
			post.targetFriendId = l_controller.character_detail_data.friendId;
			API.FriendRequestAPI api = new API.FriendRequestAPI(state_machine);
			api.SetPostParam( post );
			state_machine.StartCoroutine( this.Request<API.FriendRequestAPI.PostData, BaseAPIResponse>(api) );
		}

		public override void OnExit()
		{
			RequestStop();
		}

		protected override void RequestSuccess( BaseAPIResponse in_response )
		{
			base.RequestSuccess( in_response );
			GameSystem.scene_manager.ActiveLoadingIcon( false );
			GameSystem.fade_controller.FadeOn( standard:0.5f );
			// The popup's close callback undoes the NextLayer and FadeOn from
			// PushFriendRequestButton and returns to IdleState, which sees is_friend_request still
			// true and skips the reload.
			GameSystem.popup_manager.SetPopup( (int)Academy.Popup.PopupManager.PopupID.Default,
											   new Vector2( 600, 300 ),
											   true,
											   false,
											   GameTextBank.GameTextList.GetTable( "Friend", "FRIEND_TEXT_15" ).text,
											   null,
											   null,
											   null,
											   true,
											   100,
											   (int in_flag)=>
											   {
													GameSystem.button_controller.BackLayer();
													GameSystem.fade_controller.FadeOff();
													state_machine.SetState<IdleState>();
											   }
											   );
		}

		protected override void RequestFailure( BaseAPIResponse in_response )
		{
			base.RequestFailure( in_response );
			GameSystem.scene_manager.ActiveLoadingIcon( false );
			GameSystem.fade_controller.FadeOn( standard:0.5f );
			API.ErrorCodeList.ErrorCodePopup(in_response.code, 
				100, 
				null,
				(int in_flag)=>
				{
					// Code -1 retries the request by re-entering this state; any other code closes
					// out the same way as a success, returning to IdleState.
					switch( in_flag )
					{
					case -1: state_machine.SetState<FriendRequestConnectionState>(); break;
					default:
						GameSystem.button_controller.BackLayer();
						GameSystem.fade_controller.FadeOff();
						state_machine.SetState<IdleState>();
						break;
					}
				},
				100);
		}
	}


/*----☆アイドルステート☆----*/

	public class IdleState : StateModule
	{
		public override void OnEnter()
		{
			CharacterDetailController l_contoller = state_machine.owner.controller_;
			CharacterDetailAvater l_avater = l_contoller.character_detail_avater;
			GameSystem.button_controller.NextLayer();
			// Three paths: the first entry loads the avatar resources and then runs PrintWait; a
			// later entry without a pending friend request runs PrintWait directly; after a friend
			// request only the layer, buttons and back button are restored.
			if( l_contoller.is_first_avater_load == true )
			{
				GameSystem.scene_manager.ActiveLoadingIcon( true );
				l_contoller.is_first_avater_load = false;// 最初の一回のみ設定
				state_machine.StartCoroutine( l_avater.LoadResorce( l_contoller.character_detail_data, LoadEnd ) );
			}
			else if( l_contoller.is_friend_request == false )
			{
				l_contoller.is_friend_request = false;
				// This path is taken on return from the birthday edit, so PrintWait rebuilds the
				// delegates and plays the entry animation again.
				LoadEnd();
			}
			else
			{
				// The friend request flag is cleared here, so the next entry after a birthday edit
				// or other return goes through LoadEnd again.
				l_contoller.is_friend_request = false;
				GameSystem.button_controller.BackLayer();
				GameSystem.button_controller.ResetButtonFlagAll();
				// OnExit cleared the header back button, so it has to be bound again even on this
				// short path.
				GameSystem.header.SetBackButton( PushBackButton );
				GameSystem.header.BackButtonAnimation(0);
			}
		}

		public override void OnExit()
		{
			// Unbinds the header back button and the edit button so no handler from this state can
			// fire while another state is active.
			GameSystem.header.SetBackButton( null );
			CharacterDetailController l_contoller = state_machine.owner.controller_;
			l_contoller.profile_window.edit_button.SetDelegate( null );
		}

		void LoadEnd()
		{
			state_machine.StartCoroutine( PrintWait() );
		}

		IEnumerator PrintWait()
		{
			CharacterDetailController l_controller = state_machine.owner.controller_;
			// The avatar is shrunk to 0.8 on x and y before the entry animation, and the friend
			// button offset is adjusted to match.
			l_controller.character_detail_avater.transform.localScale = new Vector3( 0.8f, 0.8f, 1.0f );
			l_controller.character_detail_avater.SetFriendButtonOffsetScale();
			// With is_profile false, is_class true and the user's own id, only the introduction
			// print runs; with is_class true and another user's id, only the classmate print runs;
			// each is awaited before the rest of the setup.
			if( l_controller.is_profile == true ||
				( l_controller.is_class == true && l_controller.character_detail_data.userId == GameSystem.user.parameter.user_id) )// 個人情報の確認
			{
				yield return state_machine.StartCoroutine( CheckIntroductionPrint() );
			}
			if( l_controller.character_detail_data.userId != GameSystem.user.parameter.user_id && 
				l_controller.is_class == true )// クラスメイトプリント
			{
				yield return state_machine.StartCoroutine( CheckClassMatePrint() );
			}
			GameSystem.header.SetBackButton( PushBackButton );
			GameSystem.header.BackButtonAnimation(0);
			// The zoom view shows the same texture as the avatar; the decision button closes the
			// zoom and the avatar button opens it, each toggling the header buttons and a button
			// layer as a pair.
			l_controller.zoom_object_ctr.ui_texture.mainTexture = l_controller.character_detail_avater.texture.mainTexture;
			l_controller.zoom_object_ctr.decision_button.SetDelegate( (int in_flag)=>
			{
				GameSystem.button_controller.BackLayer();
				GameSystem.fade_controller.FadeOff();
				l_controller.character_detail_avater.gameObject.SetActive( true );
				l_controller.zoom_object_ctr.gameObject.SetActive( false );
				GameSystem.header.AmethystBuyButtonActive( true );
				GameSystem.header.PpRecoveryButtonActive( true );
				GameSystem.header.PrintButtonActive( true );
			});
			l_controller.character_detail_avater.avater_button.SetDelegate( (int in_flag)=>
			{
				GameSystem.button_controller.NextLayer();
				GameSystem.fade_controller.FadeOn( standard:0.5f );
				l_controller.zoom_object_ctr.ReSetZoomAvaterSize();
				l_controller.zoom_object_ctr.gameObject.SetActive( true );
				l_controller.character_detail_avater.gameObject.SetActive( false );
				GameSystem.header.AmethystBuyButtonActive( false );
				GameSystem.header.PpRecoveryButtonActive( false );
				GameSystem.header.PrintButtonActive( false );
			});
			// Entry animation; when it ends, the profile window is shown only for the user's own
			// data and the button flags are reset so input is accepted again.
			l_controller.character_detail_avater.move_animation.StartAnimation( 1, ()=>///プラグインを使って動かす場合は、アニメーション用のコルーチン作る必要なし
			{
				if( l_controller.character_detail_data.userId == GameSystem.user.parameter.user_id )// 自分の情報
				{
					l_controller.profile_window.gameObject.SetActive( true );
				}
				GameSystem.button_controller.ResetButtonFlagAll();
			} );
			l_controller.profile_window.profile_label = l_controller.character_detail_data.introduction;
			// For the user's own data the profile fields are copied into a UserProfileData and the
			// user profile panel is started with the fortune and birthday handlers; for anyone
			// else the friend request button and the friend profile panel are set up instead.
			if( l_controller.character_detail_data.userId == GameSystem.user.parameter.user_id )// 自分の情報
			{
				UserProfile.UserProfileData l_user_profile_data = new UserProfile.UserProfileData();
				l_user_profile_data.user_id = l_controller.character_detail_data.userId;
				l_user_profile_data.class_color = l_controller.character_detail_data.colorId;
				l_user_profile_data.class_number = l_controller.character_detail_data.classId;
				l_user_profile_data.class_rank_type = l_controller.character_detail_data.classRankId;
				l_user_profile_data.class_rank = l_controller.character_detail_data.rank;
				l_user_profile_data.class_point = l_controller.character_detail_data.bigArcanaPoint;
				l_user_profile_data.private_rank = l_controller.character_detail_data.privateRank;
				l_user_profile_data.private_point = l_controller.character_detail_data.contribution;
				l_user_profile_data.sex = l_controller.character_detail_data.sex;
				l_user_profile_data.maxPrivateRank = l_controller.character_detail_data.maxPrivateRank;
				l_user_profile_data.maxClassRank = l_controller.character_detail_data.maxClassRank;
				l_user_profile_data.dispPrivateRank = l_controller.character_detail_data.dispPrivateRank;
				l_user_profile_data.dispClassRank = l_controller.character_detail_data.dispClassRank;
				l_controller.user_profile.gameObject.SetActive( true );
				l_controller.user_profile.StartUserProfile( l_user_profile_data, PushTodayFotuneButton, PushBirthdayButton, ()=>{} );// レベルドレインは常に押せるので、押していてもそのまま
				l_controller.profile_window.edit_button.SetDelegate( PushIntroductionButton );
			}
			else// 他人の情報
			{
				l_controller.character_detail_avater.friend_request_button.SetDelegate( PushFriendRequestButton );
				l_controller.friend_profile.StartFriendProfile( l_controller.character_detail_data.userId, // ユーザーID
																l_controller.character_detail_data, // プロフィール情報
																PushPrivateRankingButton, // プライベートランキング
																()=>{}, // ゾーンリセット
																l_controller.is_class );// クラスメイト用か否か
			}
			// The loading icon turned on when the avatar load started is turned off only after all
			// this setup has finished.
			GameSystem.scene_manager.ActiveLoadingIcon( false );
		}

		void DelegateReset()
		{
		}

		void PushBackButton( int in_flag )// 戻るボタンを押した時
		{
			GameSystem.button_controller.NextLayer();
			GameSystem.header.BackButtonAnimation( 1 );
			CharacterDetailController l_controller = state_machine.owner.controller_;
			// end_call decides what FadeOutState hands the data to once the exit animation and
			// fade have finished.
			l_controller.end_call = l_controller.push_back_button;
			l_controller.character_detail_avater.move_animation.StartAnimation( 0, ()=>
			{
				GameSystem.button_controller.BackLayer();
				state_machine.owner.SetState<FadeOutState>();
			} );
			// The panels are closed at once, while the avatar exit animation is still playing.
			l_controller.profile_window.gameObject.SetActive( false );
			l_controller.user_profile.CloseUserProfiel(null);
			l_controller.friend_profile.CloseFriendProfiel(null);
		}

		void PushIntroductionButton( int in_flag )
		{
			CharacterDetailController l_controller = state_machine.owner.controller_;
			l_controller.profile_window.StartEditProfile( l_controller.profile_window.profile_label,
														  (string message)=>
			{
				// Only the local data is updated with the edited text; nothing in this handler
				// sends it to the server.
				l_controller.character_detail_data.introduction = message;
			} );
		}

		void PushFriendRequestButton( int in_flag )
		{
			GameSystem.button_controller.NextLayer();
			GameSystem.fade_controller.FadeOn( standard:0.5f );
			CharacterDetailController l_controller = state_machine.owner.controller_;
			// Confirmation popup: yes sets is_friend_request and starts the request state, no only
			// undoes the fade and the button layer and stays in IdleState.
			GameSystem.popup_manager.SetPopup( (int)Academy.Popup.PopupManager.PopupID.Default,
											   new Vector2( 600, 300 ),
											   true,
											   true,
											   l_controller.character_detail_data.userName + GameTextBank.GameTextList.GetTable( "Friend", "FRIEND_TEXT_12" ).text,
											   (int in_flag2)=>
											   {
													l_controller.is_friend_request = true;
													state_machine.SetState<FriendRequestConnectionState>();
											   },
											   (int in_flag3)=>
											   {
													GameSystem.fade_controller.FadeOff();
													GameSystem.button_controller.BackLayer();
											   }
											   );
		}

		void PushTodayFotuneButton( int in_flag )
		{
			state_machine.StartCoroutine( TodayDivination() );
		}

		void PushBirthdayButton( int in_flag )
		{
			GameSystem.button_controller.NextLayer();
			CharacterDetailController l_controller = state_machine.owner.controller_;
			l_controller.user_profile.CloseUserProfiel(null);
			l_controller.friend_profile.CloseFriendProfiel(null);
			l_controller.profile_window.gameObject.SetActive( false );
			// After the exit animation, UserBirthdayInputState takes over; this state's OnExit
			// then unbinds the back and edit buttons.
			l_controller.character_detail_avater.move_animation.StartAnimation( 0, ()=>
			{
				state_machine.SetState<UserBirthdayInputState>();
			} );
		}

		void PushPrivateRankingButton( int in_flag )
		{
			GameSystem.button_controller.NextLayer();
			CharacterDetailController l_controller = state_machine.owner.controller_;
			l_controller.end_call = l_controller.push_private_ranking;
			// Same exit sequence as PushBackButton, but end_call is set to the private ranking
			// callback.
			l_controller.character_detail_avater.move_animation.StartAnimation( 0, ()=>
			{
				GameSystem.button_controller.BackLayer();
				state_machine.owner.SetState<FadeOutState>();
			} );
			l_controller.profile_window.gameObject.SetActive( false );
			l_controller.user_profile.CloseUserProfiel(null);
			l_controller.friend_profile.CloseFriendProfiel(null);
		}

		IEnumerator CheckClassMatePrint()
		{
			// Waits for the print API call, then opens the print scene and polls is_end each frame
			// until it reports finished.
			yield return state_machine.StartCoroutine( GameSystem.daily_print.PrintClearApi(36) );
			GameSystem.daily_print.InScene(null);
			while( ! GameSystem.daily_print.is_end ){ yield return null; }
		}

		IEnumerator CheckIntroductionPrint()
		{
			yield return state_machine.StartCoroutine( GameSystem.daily_print.PrintClearApi(37) );
			GameSystem.daily_print.InScene(null);
			while( ! GameSystem.daily_print.is_end ){ yield return null; }
		}

		IEnumerator TodayDivination()
		{
			// The black back layer is placed at depth 1499 and the fortune window at 1500, so the
			// window draws above the darkening.
			GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack, 0, 1499, 0.7f, 0 );
			UserProfile profile = state_machine.owner.controller_.user_profile;
			profile.daily_divination.SetDepth(1500);
			profile.daily_divination.Open();
			GameSystem.launcher.ChangeLauncherInformation( Launcher.Launcher.InfomationPage.TodayFortune );
			// Polls once per frame until the fortune window reports it is finished, then removes
			// the black back layer.
			while( ! profile.daily_divination.is_finish ){ yield return null; }
			GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
			yield break;
		}
	}




/*----☆初期化ステート☆----*/

	public class InitializationState : StateModule
	{
		public override void OnEnter()
		{
			// This NextLayer is popped by StartFadeOutState once the first fade has finished.
			GameSystem.button_controller.NextLayer();
			state_machine.SetState<LoadResourceState>();
		}

		public override void OnExit(){}
	}




/*----☆リソースロードステート☆----*/

	public class LoadResourceState : StateModule
	{
		public override void OnEnter()
		{
			state_machine.StartCoroutine( LoadResource( ()=>
														{
															state_machine.owner.controller_.ActiveBg(true);
															state_machine.SetState<StartFadeOutState>();
														} ) );
		}

		public override void OnExit(){}

		IEnumerator LoadResource( System.Action in_end )
		{
			// The controller's own completion callback is empty; the step continues only after its
			// coroutine has finished, then in_end turns on the background and moves to
			// StartFadeOutState.
			yield return state_machine.StartCoroutine( state_machine.owner.controller_.LoadResource( ()=>
			{
				
			} ) );
			in_end();
		}
	}











/*----☆スタートフェードアウトステート☆----*/

	public class StartFadeOutState : StateModule
	{
		public override void OnEnter()
		{
			GameSystem.fade_controller.FadeOut( 100, 1.0f, 0.3f, default(Color) );
		}

		public override void OnProc()
		{
			if( ! GameSystem.fade_controller.IsFade() )
			{
				CharacterDetailController controller = state_machine.owner.controller_;
				// start_call is optional and runs after the fade has finished, before the avatar
				// is shown and its collider enabled.
				if( controller.start_call != null ) controller.start_call();
				controller.character_detail_avater.gameObject.SetActive( true );
				controller.character_detail_avater.box_collider.enabled = true;
				GameSystem.button_controller.BackLayer();
				// Hands over to the connection state, which fetches the data the rest of the
				// screen needs.
				state_machine.SetState<CharacterDetailConnectionState>();// コネクションに移行
			}
		}

		public override void OnExit(){}
	}



/*----☆ユーザー情報更新確認ステート☆----*/

	public class UserBirthdayInputState : StateModule
	{
		/// <summary>
		/// Records whether the confirmation popup was answered yes, so that the popup's close
		/// callback can decide where to go.
		/// </summary>
		bool is_yes_ = false;
		public override void OnEnter()
		{
			GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack, 0, 500, 0.7f, 0 );
			CharacterDetailController l_controller = state_machine.owner.controller_;
			l_controller.user_sex_and_birthday.Hide( CharacterMakeingObjectBase.HideStates.Display );
			// The ok and cancel buttons are bound only after the entry animation ends, so they
			// cannot fire while the panel is still moving in.
			l_controller.user_sex_and_birthday.move_animation.StartAnimation( 1, ()=>
			{
				l_controller.user_sex_and_birthday.ok_button.SetDelegate( PushBirthdayInputOkButton );
				l_controller.user_sex_and_birthday.cancel_button.SetDelegate( PushBirthdayInputCancelButton );
			} );
		}

		public override void OnExit(){}

		void PushBirthdayInputOkButton( int in_flag )// 生年月日入力終了ボタンを押した時
		{
			GameSystem.button_controller.NextLayer();
			GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack, 0, 500, 0.7f, 5 );
			string message = GameTextBank.GameTextList.GetTable( "CharacterMake", "CHARACTER_MAKE_TEXT_13" ).text;
			GameSystem.popup_manager.SetPopup( (int)Academy.Popup.PopupManager.PopupID.Default, 
											   new Vector2( 620, 300 ), 
											   true, 
											   true, 
											   message, 
											   (int in_flag1)=>
											   {
													CharacterDetailController l_controller = state_machine.owner.controller_;
													UserSexAndBirthday l_user_input = l_controller.user_sex_and_birthday;
													// On yes, the year, month and day typed into the
													// input are copied into the data that
													// UserUpdateConnectionState will send.
													l_user_input.sex_and_birthday_data.year = l_user_input.birthday_input.year;
													l_user_input.sex_and_birthday_data.month = l_user_input.birthday_input.month;
													l_user_input.sex_and_birthday_data.day = l_user_input.birthday_input.day;
													is_yes_ = true;
											   },
											   (int in_flag2)=>
											   {
													is_yes_ = false;
											   },
											   null,
											   false,
											   100,
											   (int in_flag3)=>
											   {
													GameSystem.button_controller.BackLayer();
													// Yes moves on to the update request; no leaves this
													// state active and calls BackOn again, so the input
													// panel stays open for another try.
													if( is_yes_ )
													{
														state_machine.SetState<UserUpdateConnectionState>();
													}
													else
													{
														GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack, 0, 500, 0.7f, 0 );
													}
											   }
											   );
		}

		void PushBirthdayInputCancelButton( int in_flag )// 生年月日入力キャンセルボタンを押した時
		{
			GameSystem.button_controller.NextLayer();
			CharacterDetailController l_controller = state_machine.owner.controller_;
			l_controller.user_sex_and_birthday.move_animation.StartAnimation( 0, ()=>
			{
				// After the exit animation the panel is hidden, the black back layer removed and
				// IdleState entered again, which then reruns PrintWait.
				l_controller.user_sex_and_birthday.Hide( CharacterMakeingObjectBase.HideStates.Hide );
				GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
				GameSystem.button_controller.BackLayer();
				state_machine.owner.SetState<IdleState>();
			} );
		}
	}





/*----☆ユーザー情報更新コネクションステート☆----*/


	public class UserUpdateConnectionState : StateModule
	{
		/// <summary>
		/// Birthday string built in OnEnter and kept so RequestSuccess can store the same value in
		/// the user's personal info.
		/// </summary>
		string birthday_ = string.Empty;

		public override void OnEnter()
		{
			GameSystem.scene_manager.ActiveLoadingIcon( true );
			CharacterDetailController l_controller = state_machine.owner.controller_;
			UserSexAndBirthday.SexAndBirthdayData data = l_controller.user_sex_and_birthday.sex_and_birthday_data;
			// Month and day are padded to two digits, so a month of 3 is written as 03, giving a
			// year-month-day string joined by dashes.
			birthday_ = data.year + "-" + data.month.ToString("D2") + "-" + data.day.ToString("D2");
			API.UserUpdateAPI api = new API.UserUpdateAPI(state_machine);
			api.UpdateSexAndBirthday( data.sex, birthday_ );
			// The response is typed as TodayFortuneData; the result arrives through RequestSuccess
			// or RequestFailure, and OnExit stops the request if the state is left first.
			state_machine.StartCoroutine( this.Request<BaseAPIRequest, API.TodayFortuneData>(api) );
		}

		public override void OnExit()
		{
			RequestStop();
		}

		protected override void RequestSuccess( BaseAPIResponse in_response )
		{
			base.RequestSuccess( in_response );
			string message = GameTextBank.GameTextList.GetTable( "CharacterMake", "CHARACTER_MAKE_TEXT_14" ).text;
			GameSystem.popup_manager.SetPopup( (int)Academy.Popup.PopupManager.PopupID.Default, 
											   new Vector2( 600, 300 ), 
											   true, 
											   false, 
											   message, 
											   null, 
											   null,
											   null,
											   true,
											   100,
											   SuccessClosePopup);
			// 通信成功時、ユーザデータを変更
			CharacterDetailController l_controller = state_machine.owner.controller_;
			// On success the local user record gets a new PersonalInfo built from the sent sex and
			// birthday string, so it matches what was sent without another request.
			UserSexAndBirthday.SexAndBirthdayData data = l_controller.user_sex_and_birthday.sex_and_birthday_data;
			API.PersonalInfo personal_info = new API.PersonalInfo();
			personal_info.birthday = birthday_;
			personal_info.sex = data.sex;
			GameSystem.user.personal_info = personal_info;
		}

		protected override void RequestFailure( BaseAPIResponse in_response )
		{
			base.RequestFailure( in_response );
			GameSystem.scene_manager.ActiveLoadingIcon( false );
			// When the error popup closes, FailureClosePopup returns to the input state, which
			// plays its entry animation again and rebinds the ok and cancel buttons.
			API.ErrorCodeList.ErrorCodePopup( in_response.code, 100, null, FailureClosePopup, 100 );
		}

		void SuccessClosePopup( int in_flag )
		{
			GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
			CharacterDetailController l_controller = state_machine.owner.controller_;
			// The input panel is animated out and hidden before IdleState is entered, so IdleState
			// starts with the panel already gone.
			l_controller.user_sex_and_birthday.move_animation.StartAnimation( 0, ()=>
			{
				l_controller.user_sex_and_birthday.Hide( CharacterMakeingObjectBase.HideStates.Hide );
				state_machine.SetState<IdleState>();
			} );
		}

		void FailureClosePopup( int in_flag )
		{
			GameSystem.fade_controller.BackOff( FadeController.BackType.kBlack );
			state_machine.SetState<UserBirthdayInputState>();
		}
	}
}
}
