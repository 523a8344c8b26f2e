/*
 * Runs the friend search tab. Preparation shows the user's friend ID as 3,3,4 digit groups and
 * fills the three SNS buttons with message templates holding the user name and friend ID.
 * StartKeyBoard opens a number pad, and KeyBoardResult either shows a ten-digit entry in the same
 * grouped form or clears it and shows an error popup. When a search result arrives,
 * StartSearchFriendWindow fills and scales open the result window, and ScaleAnimationEnd then
 * makes its buttons clickable and loads the avatar icon.
 */
using UnityEngine;

namespace Academy.Friend {
	public class FriendSearchObject : FriendObjectBase
	{
		[SerializeField]
		private UILabel				input_friend_id_label_;

		[SerializeField]
		private UILabel				user_friend_id_label_;

		[SerializeField]
		private UI.DecisionButton	input_area_button_;

		[SerializeField]
		private UI.DecisionButton	search_button_;

		[SerializeField]
		private UI.DecisionButton	copy_button_;

		[SerializeField]
		private Common.InputKeyBoard input_keyboard_;

		[SerializeField]
		private FriendIdCopyButton	friend_id_copy_button_;

		/// <summary>
		/// Taken from the controller in Preparation; the Hide and search window methods need
		/// Preparation to have run first.
		/// </summary>
		private FriendSearchWindow	friend_search_window_;

		/// <summary>
		/// Result shown in the search window and read again by ScaleAnimationEnd to build the icon
		/// file name.
		/// </summary>
		private API.FriendSearchData	friend_search_data_;

		[SerializeField]
		private string				debug_friend_id_ = string.Empty;

		[SerializeField]
		private SNSButton			twitter_button_;
		[SerializeField]
		private SNSButton 			face_book_button_;
		[SerializeField]
		private SNSButton			line_button_;


		[SerializeField]
		private AndroidBackKey		android_back_key_;

		public UILabel input_friend_id_label{
			get{ return this.input_friend_id_label_; }
		}

		public UILabel user_friend_id_label{
			get{ return this.user_friend_id_label_; }
		}

		public UI.DecisionButton input_area_button{
			get{ return this.input_area_button_; }
		}

		public UI.DecisionButton search_button{
			get{ return this.search_button_; }
		}

		public UI.DecisionButton copy_button{
			get{ return this.copy_button_; }
		}

		public FriendIdCopyButton friend_id_copy_button{
			get{ return this.friend_id_copy_button_; }
		}

		public FriendSearchWindow friend_search_window{
			get{ return this.friend_search_window_; }
		}

		public API.FriendSearchData friend_search_data{
			get{ return this.friend_search_data_; }
		}

		//------------------------------------------
		// 準備
		//------------------------------------------
		public override void Preparation( FriendController in_controller ){
			base.Preparation( in_controller );

			// ユーザーidの表示用整形
			string id = string.Copy( GameSystem.user.parameter.friendId );
			string user_id_format = string.Empty;

			// The ID needs at least 10 characters; for example "1234567890" becomes
			// "123,456,7890".
			user_id_format += id.Substring( 0, 3 ) + ",";
			user_id_format += id.Substring( 3, 3 ) + ",";
			user_id_format += id.Substring( 6, 4 );

			this.user_friend_id_label_.text = user_id_format;

			// The window is shared with the controller rather than owned here.
			this.friend_search_window_ = in_controller.friend_search_window;

			// フレンド申請SNSボタン
			string account_name	= GameSystem.user.parameter.user_name;

			// フレンド申請はフレンドIDを入れてコールしてください
			string url_param	= GameSystem.user.parameter.friendId;

			// TWはテンプレート使用
			this.twitter_button_.SetText( 
				string.Format( 
				              GameTextBank.GameTextList.GetTable( "Twitter"  , "TW_FRIENDROOM" ).text 
				              , account_name, url_param )
			);
			GameTextBank.TextTable tex = GameTextBank.GameTextList.GetTable( "Facebook"  , "FB_FRIENDROOM" );
			Debug.Log( tex.text );
			this.face_book_button_.SetText(
				string.Format(
				GameTextBank.GameTextList.GetTable( "Facebook"  , "FB_FRIENDROOM" ).text
				, account_name, url_param )
				);
			this.line_button_.SetText( 
				string.Format( 
				              GameTextBank.GameTextList.GetTable( "LINE" , "LINE_FRIENDROOM" ).text
				              , account_name, url_param )
			);
		}

		public override void Hide (HideStates hide_status)
		{
			base.Hide (hide_status);
			// Display routes the Android back key to the search window's no button, and Hide
			// clears that routing so the back key no longer reaches it.
			switch( hide_status ) {
			case HideStates.Display:
				this.input_area_button_.gameObject.SetActive( true );
				this.search_button_.gameObject.SetActive( true );
				this.copy_button_.gameObject.SetActive( true );
				this.android_back_key_.SetSendMessageObject( this.friend_search_window_.no_button.gameObject, "OnClick" );
				break;
				
			case HideStates.Hide:
				this.input_area_button_.gameObject.SetActive( false );
				this.search_button_.gameObject.SetActive( false );
				this.copy_button_.gameObject.SetActive( false );
				this.android_back_key_.SetSendMessageObject( null, "OnClick" );
				break;
			}

			// フレンド画面等マスク変形防止
			this.transform.localPosition = Vector3.zero;
		}

		//--------------------------------
		// キーボード起動
		//--------------------------------
		public void StartKeyBoard() {
			// FadeUp
			GameSystem.fade_controller.FadeOn( 0, 0.5f );
			// This fade and NextLayer are undone by FadeOff and BackLayer at the start of
			// KeyBoardResult.
			GameSystem.button_controller.NextLayer();	// 戻るボタン用

			// 元のテキスト
			string base_text = string.Empty;
			// Commas are stripped so the keyboard opens with the bare digits already entered.
			if( input_friend_id_label_.text != string.Empty ) {
				base_text = this.input_friend_id_label_.text.Replace( ",", string.Empty );
			}

			// キーボードセットアップ
			Common.InputKeyBoard.InputKeyBoardData inputKeyBoardData = new Common.InputKeyBoard.InputKeyBoardData();
			inputKeyBoardData.keyboard_type_	= TouchScreenKeyboardType.NumberPad;
			inputKeyBoardData.messge_text_		= base_text;
			inputKeyBoardData.autocorrection_	= false;
			inputKeyBoardData.multiline_		= false;

			// KeyBoardResult is the completion callback.
			this.input_keyboard_.InputStart( 
				inputKeyBoardData, this.KeyBoardResult, null
			);
		}

		//-----------------------------------
		// フレンド検索ウインドウ
		//-----------------------------------
		public void StartSearchFriendWindow( API.FriendSearchData in_data ) {
			// フレンドリストウインドウを保持を外すため
			GameSystem.button_controller.NextLayer();

			// NextLayer runs before the window is filled; CloaseSearchWindow is passed the end
			// action that runs once it has closed.
			this.friend_search_data_ = in_data;
			this.friend_search_window_.name_label.text = this.friend_search_data_.name;
			this.friend_search_window_.main_degree_label.text = this.friend_search_data_.friendInfo.degreeName;
			this.friend_search_window_.last_login_label.text = this.friend_search_data_.lastLoginDate;
			this.friend_search_window_.level_sprite_number.SetNum((int)this.friend_search_data_.level);

			// lastLoginDate must match this exact pattern, or ParseExact throws.
			System.DateTime nowTime = System.DateTime.ParseExact(this.friend_search_data_.lastLoginDate,"yyyy-MM-dd HH:mm:ss", null );
			
			
			// Elapsed seconds since last login; for 90061 seconds, day is 1, hour is 1 and min is
			// 1.
			uint second_time = ( uint )Common.TimeUtility.Now() - ( uint )Common.TimeUtility.FromDateTime( nowTime );
			int day		= ( int )second_time / 86400;
			int hour	= ( int )( second_time % 86400 ) / 3600;
			int min		= ( int )( ( second_time % 86400 ) % 3600 ) / 60;

			this.friend_search_window_.last_login_label.text = string.Empty;

			// Only the largest non-zero unit is shown, so 90061 seconds shows "1" with
			// FRIEND_TEXT_17; under a minute it falls through to the minute text with 0.
			if( day > 0 ) {

				this.friend_search_window_.last_login_label.text += day + GameTextBank.GameTextList.GetTable("Friend","FRIEND_TEXT_17").text;

			} else if( hour > 0 ) {

				this.friend_search_window_.last_login_label.text += hour + GameTextBank.GameTextList.GetTable("Friend","FRIEND_TEXT_18").text;
				
			} else if( min >= 0 ) {

				this.friend_search_window_.last_login_label.text += min + GameTextBank.GameTextList.GetTable("Friend","FRIEND_TEXT_19").text;
				
			}

			// Zero predictions or zero hits show 0.00% without dividing.
			if( this.friend_search_data_.friendInfo.totalPrediction == 0 || this.friend_search_data_.friendInfo.hittimes == 0 ) {
				this.friend_search_window_.all_hit_label.text = "0.00%";
			} else {
				float rate = ( ( float )this.friend_search_data_.friendInfo.hittimes / this.friend_search_data_.friendInfo.totalPrediction ) * 100;
				// For 7 hits out of 9, rate is about 77.78 before Utility.ToRoundDown with 2
				// digits, and the result is formatted with two decimals.
				this.friend_search_window_.all_hit_label.text = Utility.ToRoundDown( rate, 2 ).ToString( "0.00" ) + "%";
			}

			// 変形防止
			this.friend_search_window_.MakePixelPerfect();

			// ウインドウズゥンｯ！
			this.friend_search_window_.scale_animation.PlayScaleAimation( 1, this.ScaleAnimationEnd );
		}

		//-------------------------------
		// 閉じる
		//-------------------------------
		public void CloaseSearchWindow( System.Action in_end ) {
			// The window scales to 0, and in_end is handed to the animation as its end action.
			this.friend_search_window_.scale_animation.PlayScaleAimation( 0, in_end );
		}

		//-------------------------------
		// SNSボタンの表示/非表示
		//-------------------------------
		public void ActiveSNSButton( bool in_active ) {
			this.twitter_button_.gameObject.SetActive( in_active );
			this.line_button_.gameObject.SetActive( in_active );
			this.face_book_button_.gameObject.SetActive( in_active );
		}

		//---------------------------------
		// スケールアニメーション終了
		//---------------------------------
		private void ScaleAnimationEnd() {
			// クリック可能にする
			this.friend_search_window_.yes_button.ResetLayer();
			// The yes and no buttons are reset only after the open animation, so they are not
			// pressed while the window is still scaling.
			this.friend_search_window_.no_button.ResetLayer();


			// The characters at index 3 through 7 of each ID's decimal text are used; IDs must be
			// at least 8 digits long or Substring throws.
			string face_id = this.friend_search_data_.charaMakeData.faceId.ToString().Substring( 3, 5 );
			string hair_id = this.friend_search_data_.charaMakeData.hairId.ToString().Substring( 3, 5 );
			// The icon file name is sex, then the face part, then the hair part, then ".png".
			string sex = this.friend_search_data_.charaMakeData.sex.ToString();

			// このタイミングでアイコンコンバートも始めてしまう
			this.StartCoroutine( this.friend_search_window.set_binder_texture.LoadTexture( 
				sex + face_id + hair_id + ".png" , ( Common.SetBinderTexture p ) =>
				{ 
					p.Apply();
				} ) );
		}

		//--------------------------------
		// キーボード入力結果
		//--------------------------------
		private void KeyBoardResult( string in_result_text ) {
			// フェードアウト
			GameSystem.fade_controller.FadeOff();
			// The fade and layer are restored before the cancel check, so both cancel and finish
			// leave the screen as it was before StartKeyBoard.
			GameSystem.button_controller.BackLayer();

			if( this.input_keyboard_.is_cancel == true ) {
				return;
			}

			// 文字列解析
			// エラーポップアップを出して終了
			if( in_result_text.Length == 10 ) {
				// An entry of exactly ten characters is shown grouped 3,3,4 like the user's own
				// ID.
				string format_text = string.Empty;

				format_text += in_result_text.Substring( 0, 3 ) + ",";
				format_text += in_result_text.Substring( 3, 3 ) + ",";
				format_text += in_result_text.Substring( 6, 4 );

				this.input_friend_id_label_.text = format_text;
			} else {
				// Anything else clears the field and shows an error popup.
				this.input_friend_id_label_.text = string.Empty;

				string error_text = string.Empty;

				// FRIEND_TEXT_04 for entries longer than ten characters and FRIEND_TEXT_05 for
				// shorter ones, including an empty entry.
				if( in_result_text.Length > 10 ) {
					GameTextBank.TextTable tex = GameTextBank.GameTextList.GetTable( "Friend" , "FRIEND_TEXT_04" );
					error_text = tex.text;
				} 
				else {
					error_text = GameTextBank.GameTextList.GetTable( "Friend" , "FRIEND_TEXT_05" ).text;
				}

				// エラーポップアップ
				GameSystem.fade_controller.FadeOn( 0, 0.5f );
				// The popup's fade is removed by CloseSerchErroPopup when the popup closes.
				GameSystem.popup_manager.SetPopup( 
				                                  0,//kOKButton, 
				                                  new Vector2( 500.0f, 400.0f ),
				                                  true,
				                                  false, 
				                                  error_text,
				                                  null,
				                                  null,
				                                  null,
				                                  true, 
				                                  100, 
				                                  this.CloseSerchErroPopup
				                                  );
			}
		}

		//--------------------------------
		// 検索エラーのポップアップを閉じる
		//--------------------------------
		private void CloseSerchErroPopup( int in_flag ) {
			// フェードアウト
			GameSystem.fade_controller.FadeOff();
		}

		//--------------------------------
		// フレンド検索アバターアイコンロード終了
		//--------------------------------
		private void SearchAvaterIconLoadEnd() {
		}
	}
}
