/*
 * Runs the character-creation scene as a state machine. Each nested StateModule class owns one
 * step and hands control on by calling SetState. onStart binds the scene controller and enters
 * InitializeState, and onUpdate forwards every frame to the active state's OnProc. The player goes
 * from asset loading and a fade-in, through the teacher's question and the sex choice, to a hub
 * state that branches to part, name and birthday editing and back again. Confirming starts a chain
 * of request states (token, session, create user, options, NcmbRegistConnectionState) that ends in
 * EndState, which loads the Story scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FSM;

namespace Academy.CharacterMakeing
{
	/// <summary>
	/// Owner type of its own state machine. SetOwner(this) makes state_machine.owner inside every
	/// nested state point back here. That is how the states reach the private controller_ and
	/// current_state_ fields.
	/// </summary>
	public class CharacterMakeingState : StateMachine<CharacterMakeingState>
	{
		/// <summary>
		/// Shared by all nested states. It is assigned in onStart or PlayMakeingState and finalized
		/// and set to null in onRelease, so no state may touch it after release.
		/// </summary>
		private CharacterMakeingController controller_ = null;

		/// <summary>
		/// Most states write their own class name here on entry. It is serialized so the active
		/// step shows in the inspector, and onStart logs it.
		/// </summary>
		[SerializeField]
		private string current_state_ = string.Empty;
		public string current_state { get{ return current_state_;} set{ current_state_ = value;}}

        protected override void onAwake ()
        {
		}
		
        protected override void onStart ()
		{
			SetOwner(this);

            // The cast throws InvalidCastException unless the scene's controller really is a
            // CharacterMakeingController. Initialize must finish before any state reads
            // controller_.
            controller_ = (CharacterMakeingController)GameSystem.scene_controller;                
            controller_.Initialize();

            Debug.Log(current_state_);

            // The loading icon is hidden and the fade-in started before InitializeState begins
            // loading, so the load runs behind the fade.
            GameSystem.scene_manager.ActiveLoadingIcon(false);

            GameSystem.fade_controller.FadeIn(true);
            SetState<InitializeState>();
        }

        /// <summary>
        /// The only per-frame hook. States that poll, such as FadeInState and FadeOutState waiting
        /// on the fade controller, rely on this forwarding to OnProc.
        /// </summary>
        protected override void onUpdate() 
		{
			if(mainState != null) 
			{
				mainState.OnProc();
			}
		}

        /// <summary>
        /// The base release runs first, then the controller is finalized and dropped. Any callback
        /// or coroutine that still reads controller_ after this gets null.
        /// </summary>
        protected override void onRelease ()
        {
            base.onRelease();
            controller_.Final();
            controller_ = null;
        }

        /// <summary>
        /// キャラメイ中断用
        /// </summary>
        /// <param name="in_controller">In_controller.</param>
        public void PlayMakeingState(CharacterMakeingController in_controller)
        {
            // Restarts the flow with a controller supplied by the caller instead of the scene
            // controller. It repeats onStart's owner binding and Initialize, but skips the
            // loading-icon and fade-in calls.
            SetOwner(this);
            controller_ = in_controller;
            controller_.Initialize();
            SetState<InitializeState>();            
        }

        //==========================================================================
        // ステートモジュール
        //==========================================================================

		/*
		 * パーツ選択ステート
		 */
		public class CharacterPartsSelectState : StateModule
		{
			/// <summary>
			/// Cached in OnEnter so that OnExit and the button handlers can all reach the same
			/// ChangeOfClothes instance.
			/// </summary>
			private ChangeOfClothes change_of_clothes_  = null;
			
			public override void OnEnter ()
			{
				state_machine.owner.current_state_ = "CharacterPartsSelectState";
				
				CharacterMakeingController l_controller = state_machine.owner.controller_;
                // The avatar's move animation is set to no movement while parts are browsed. The
                // back handler switches it to horizontal only when it needs to slide the avatar
                // out and back.
                l_controller.avater_data.move_animation_.move_type = Academy.Common.MoveCurveAnimation.MoveType.kNone;
                l_controller.SetBackButton(true, PushBackButton);
				l_controller.SetSmallNextButton(true, PushOkButton);
                l_controller.user_name_input.name_input_area_button.enabled = false;
				
				change_of_clothes_ = l_controller.change_of_clothes;

                //性別に該当した服だけを生成する
                List<ChangeOfClothesData> l_list = new List<ChangeOfClothesData>();
                // list_list_avater_data_list is indexed by sex minus one, so sex 1 reads index 0
                // and sex 2 reads index 1. Only entries whose category matches select_category_
                // are kept. That category was set to 2, 3 or 4 by the hair, face or eye handler in
                // CharacterPartsTypeSelectState just before this state was entered.
                foreach (var l_data in change_of_clothes_.list_list_avater_data_list[GameSystem.user.parameter.sex - 1])
                {
                    if (l_data.category == change_of_clothes_.select_category_)
                        l_list.Add(l_data);
                }

                change_of_clothes_.CreateChangeOfClothseList(l_list);
				// The scroll view is disabled while the list is built and the selection window is
				// opened.
				change_of_clothes_.change_of_clothes_list.ui_scroll_view.enabled = false;
				change_of_clothes_.change_of_clothes_select_animation.StartAnimation(1, null);
			}
			
			/// <summary>
			/// Hides the small next button, destroys the generated list and plays the selection
			/// window back with index 0. Reentering the state rebuilds everything from scratch.
			/// </summary>
			public override void OnExit ()
			{
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.SetSmallNextButton(false, null);
                change_of_clothes_.ClearChageOfClothseList();
				change_of_clothes_.change_of_clothes_select_animation.StartAnimation(0, null);
			}

			private void PushOkButton(int in_flag)
			{
				CharacterMakeingController controller = state_machine.owner.controller_;
				// Presses are ignored while an avatar part is still loading, so a half-loaded
				// avatar is never committed or reverted.
				if(controller.change_of_clothes.change_of_clothes_list.is_avater_load)
					return;

				CharacterAvatar.AvatarData l_avater_data = controller.avater_data.avater_data_;
				// The part shown on the avatar is committed to CharacterMakeingData by its
				// category: 2 goes to part_hair_, 3 to part_face_ and 4 to part_eye_. Any other
				// category changes nothing.
				switch(l_avater_data.avatar_category_id)
				{
				case 2:
                    controller.character_makeing_data.part_hair_ = l_avater_data.avatar_id;
					break;
				case 3:
                    controller.character_makeing_data.part_face_ = l_avater_data.avatar_id;
					break;
				case 4:			
					controller.character_makeing_data.part_eye_ = l_avater_data.avatar_id;
					break;
				}
                
				// The snapshot of the previous part is dropped once the new part is accepted, so a
				// later back press has nothing to restore.
				change_of_clothes_.old_avater_data = null;
				state_machine.owner.controller_.SetBackButton(true, null);
				state_machine.SetState<CharacterPartsTypeSelectState>();
			}

			private void PushBackButton(int in_flag)
			{
				CharacterMakeingController l_contrller = state_machine.owner.controller_;
				if(l_contrller.change_of_clothes.change_of_clothes_list.is_avater_load)
					return;

				// Opens an input layer for the revert sequence. It is closed again by the
				// BackLayer in the else branch below or in BackLoadEnd's animation callback.
				GameSystem.button_controller.NextLayer();

				state_machine.owner.controller_.SetBackButton(false, null);

				GameSystem.scene_manager.ActiveLoadingIcon(true);

				// A non-null old_avater_data means a different part was previewed. The code writes
				// the old ids back into CharacterMakeingData, reselects the old list item, and
				// reloads the old avatar before leaving the state.
				if(change_of_clothes_.old_avater_data != null)
				{
					bool is_eye = false;
					switch(change_of_clothes_.old_avater_data.avatar_category_id)
					{
					case 2:
						l_contrller.character_makeing_data.part_hair_ = change_of_clothes_.old_avater_data.avatar_id;
						break;
					case 3:
					case 4:
						// Face and eye share one combined id. The first six digits are the face
						// and the last two are the eye. Only an eye entry sets is_eye, which later
						// decides whether the list is reselected by colour.
						if(change_of_clothes_.old_avater_data.avatar_category_id == 4)
							is_eye = true;
						
						int faceid = change_of_clothes_.old_avater_data.avatar_id;
						int eyeid = change_of_clothes_.old_avater_data.avatar_id;
						// Example: an id of 12345603 gives face "123456"+"00" = 12345600 and eye
						// "03" = 3. The id must have at least eight digits, or Substring throws.
						l_contrller.character_makeing_data.part_face_ = int.Parse(faceid.ToString().Substring(0, 6) + "00");
						l_contrller.character_makeing_data.part_eye_ = int.Parse(eyeid.ToString().Substring(6, 2));
						//カテゴリが顔でも目でも
						change_of_clothes_.old_avater_data.avatar_category_id = 1;
						break;
					}
					
					// The snapshot is rewritten in place. Using the same 12345603, D8 gives
					// "12345603", so avatar_id becomes 456 and avatar_color_id becomes 3. Ids
					// shorter than eight digits are zero-padded first, so the Substring calls stay
					// in range.
					string avatar_id = change_of_clothes_.old_avater_data.avatar_id.ToString("D8");
					change_of_clothes_.old_avater_data.avatar_id = int.Parse(avatar_id.Substring(3, 3));
					change_of_clothes_.old_avater_data.avatar_color_id = int.Parse(avatar_id.Substring(6, 2));
					
					int avatar_color_id = 0;
					// An eye entry reselects its list item by colour id; hair and face reselect by
					// the three-digit avatar id extracted above.
					if(is_eye)
						avatar_color_id = change_of_clothes_.old_avater_data.avatar_color_id;
					else
						avatar_color_id = change_of_clothes_.old_avater_data.avatar_id;
			
					change_of_clothes_.change_of_clothes_list.SetItemList(avatar_color_id);
					
					l_contrller.avater_data.move_animation_.move_type = Academy.Common.MoveCurveAnimation.MoveType.kHorizontal;
					// The avatar slides out first. Its completion callback resets the movement
					// type and starts the ChangeAvater coroutine, which calls BackLoadEnd when the
					// old part has loaded.
					l_contrller.avater_data.move_animation_.StartAnimation(0, ()=>{
						l_contrller.avater_data.move_animation_.move_type = Academy.Common.MoveCurveAnimation.MoveType.kNone;
						state_machine.StartCoroutine(change_of_clothes_.ChangeAvater(change_of_clothes_.old_avater_data, BackLoadEnd));
					});
				}
				else
				{
					GameSystem.scene_manager.ActiveLoadingIcon(false);
					GameSystem.button_controller.BackLayer();
					change_of_clothes_.old_avater_data = null;
					state_machine.SetState<CharacterPartsTypeSelectState>();
				}
			}

			private void BackLoadEnd()
			{
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				// Runs after the old part is reloaded. It restores the standard size, zoom and
				// position, then slides the avatar back in. Only after that animation does it hide
				// the loading icon, close the input layer opened in PushBackButton and return to
				// the parts-type hub.
				l_controller.SetAvaterScale(1247, 2027);
				l_controller.AvaterZoomOn(1);
				l_controller.SetAvaterPosition(700f, -530f);
				l_controller.SetAvaterLoaclScale(1.0f, 1.0f);
				l_controller.avater_data.move_animation_.StartAnimation(1, ()=>{
					GameSystem.scene_manager.ActiveLoadingIcon(false);
					GameSystem.button_controller.BackLayer();
					change_of_clothes_.old_avater_data = null;
					state_machine.owner.controller_.SetBackButton(true, null);
					state_machine.SetState<CharacterPartsTypeSelectState>();
				});
			}
		}
		
		/*
		 * パーツの種類選択ステート
		 */
		public class CharacterPartsTypeSelectState : StateModule
		{
			/// <summary>
			/// Both references are cached in OnEnter and shared by the button handlers and
			/// PartsSelectItemDelegateClear.
			/// </summary>
			private ChangeOfClothes change_of_clothes_ 	= null;
			private UserNameInput user_name_input_ 		= null;
            /// <summary>
            /// Shared by both confirmation popups. The popup's button callbacks store 0 or 1 here,
            /// and the close callback switches on the stored value.
            /// </summary>
            private int touch_button_type_ = 0;
			
			public override void OnEnter ()
			{
			    GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);

				CharacterMakeingController controller = state_machine.owner.controller_;

                state_machine.owner.current_state_ = "CharacterPartsTypeSelectState";
				
				change_of_clothes_ = controller.change_of_clothes;
				user_name_input_ = controller.user_name_input;

				user_name_input_.input_area_collider.enabled = true;
				
				controller.SetAvaterScale(1247, 2027);
				controller.AvaterZoomOn(1);
				controller.AvaterCenterZoom(false);
				controller.avater_data.move_animation_.move_type = Academy.Common.MoveCurveAnimation.MoveType.kNone;
				// The small next button gets the extra true flag only while the name field still
				// shows the placeholder text CHARACTER_MAKE_TEXT_12.
				controller.SetBackButton(true, PushBackButton);
				//Okボタンの拾い方をテキスト判定に変更				
				if(controller.user_name_input.input_name != GameTextBank.GameTextList.GetTable("CharacterMake","CHARACTER_MAKE_TEXT_12").text)
					controller.SetSmallNextButton(true, PushNextButton);
                else
                    controller.SetSmallNextButton(true, PushNextButton, true);
				// These five delegates stay wired while the hub is active.
				// PartsSelectItemDelegateClear removes them before the birthday and back
				// transitions.
				user_name_input_.name_input_area_button.SetDelegate(PushName);
				
				change_of_clothes_.hair_button.SetDelegate(PushHair);
				change_of_clothes_.face_button.SetDelegate(PushFace);
				change_of_clothes_.eye_button.SetDelegate(PushEye);
				change_of_clothes_.sex_and_birthday_button.SetDelegate(PushSexAndBirthday);
				
				UserSexAndBirthday l_sex_and_birthday = controller.user_sex_and_birthday;
				Academy.Birthday.BirthdayInput l_birthday_input = l_sex_and_birthday.birthday_input;
                
                // The summary label is built from birthday_input rather than the committed
                // sex_and_birthday_data. Sex 1 shows the male label and anything else the female
                // label.
                change_of_clothes_.input_birthday_labe.text = string.Format("{0}年{1}月{2}日生 {3}",l_birthday_input.year, l_birthday_input.month, l_birthday_input.day, l_sex_and_birthday.sex_and_birthday_data.sex == 1 ? "男性" : "女性");
				
				//服の横のテキスト
				change_of_clothes_.SetSelectClothesName();
				
				//服選択ウィンドウを開く
				change_of_clothes_.StartClothesListMove(null);
				
				user_name_input_.move_animation.StartAnimation(1, null);
				controller.avater_data.move_animation_.StartAnimation(1, null);
				
				user_name_input_.Hide(CharacterMakeingObjectBase.HideStates.Display);
			}
			
			/// <summary>
			/// The small next button is hidden with the extra true flag only when input_name is
			/// empty.
			/// </summary>
			public override void OnExit ()
			{
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.SetSexAndBirthdayButton(false, null);
                if(l_controller.user_name_input.input_name != string.Empty)
				    l_controller.SetSmallNextButton(false, null);
                else
                    l_controller.SetSmallNextButton(false, null, true);
				l_controller.SetBackButton(false, null);
			}
			
			/// <summary>
			/// 決定ボタン
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushNextButton(int in_flag)
			{
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				UserSexAndBirthday l_sex_and_birthday = l_controller.user_sex_and_birthday;
				
				GameSystem.button_controller.NextLayer();

                // The player cannot finish without a real name. Either the placeholder text or an
                // empty string opens a one-button notice. Its close callback undoes the NextLayer
                // and the dimmed background.
                if (l_controller.user_name_input.input_name == GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_12").text
                    || l_controller.user_name_input.input_name == string.Empty)
                {
                    GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 0, 0, 0.7f);
                    GameSystem.popup_manager.SetPopup(0, new Vector2(630.0f, 300.0f), true, false, GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_06").text, null, null, null, true, 100, (in_button_flag) => {
                        GameSystem.button_controller.BackLayer();
                        GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
                    });
                }
                else
                {
                    // A year of -1 means the birthday was never confirmed, because both
                    // CharacterSexSelectState and the birthday back button reset it to -1. The
                    // warning popup lets the player either go and enter it (button 0) or continue
                    // without it (button 1).
                    if (l_sex_and_birthday.sex_and_birthday_data.year == -1)
                    {
                        GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 0, 0, 0.7f);
                        string l_warning_text = GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_08").text;
                        GameSystem.popup_manager.SetPopup(0, new Vector2(630.0f, 470.0f), true, true, l_warning_text, (in_button_flag) =>
                            {
                                GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
                                touch_button_type_ = 0;
                            }
                            , (in_button_flag) =>
                            {
                                GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
                                touch_button_type_ = 1;
                            }, null, false, 100, BirthdayWarningClose, Color.white);
                    }
                    else
                    {
                        EndCharacterMakingPopup();
                    }
                }
			}

            /// <summary>
            /// Pops the layer opened by PushNextButton. Choice 0 opens birthday entry, which opens
            /// its own layer. Choice 1 reopens a layer before the final confirmation popup. Any
            /// other value is only logged.
            /// </summary>
            private void BirthdayWarningClose(int in_flag)
            {
                GameSystem.button_controller.BackLayer();
                switch(touch_button_type_)
                {
                case 0:
                    PushSexAndBirthday(0);
                    break;
				case 1:
                    GameSystem.button_controller.NextLayer();
                    // The layer was just popped above, so it is pushed again here to cover the
                    // confirmation popup.
                    EndCharacterMakingPopup();
                    break;
                default:
                    Debug.LogWarning("***** BirthdayWarningClose touch_button_type_ : " + touch_button_type_ + " *****");
                    break;
                }
            }

            /// <summary>
            /// Final yes/no confirmation. Button 0 (touch_button_type_ = 0) goes on to FadeOutState
            /// and the server chain. Button 1 pops the layer and leaves the player in the hub.
            /// </summary>
            private void EndCharacterMakingPopup()
            {
                GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
                string l_edit_message_text_1 = GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_09").text;
                GameSystem.popup_manager.SetPopup(0, new Vector2(620.0f, 250.0f), true, true, l_edit_message_text_1,
                                                  (in_flag) => {
                    touch_button_type_ = 0;
                }, (in_flag) => {
                    touch_button_type_ = 1;
                }, null, false, 100, EndCharacterMakingPopupClose, Color.black, new Vector3(0.0f, -430.0f, 0.0f));
            }
            private void EndCharacterMakingPopupClose(int in_flag)
            {
                switch(touch_button_type_)
                {
                case 0:
                    state_machine.SetState<FadeOutState>();
                    break;
				case 1:
                    GameSystem.button_controller.BackLayer();
                    break;
                default:
                    Debug.LogWarning("***** EndCharacterMakingPopupClose touch_button_type_ : " + touch_button_type_ + " *****");
                    break;
                }
            }

			/// <summary>
			/// ユーザー名の入力
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushName(int in_flag)
			{
				// Closes the clothes window first. ClothesWindowEndNameInput then pops this layer
				// and enters NameInputState once the window has moved out.
				GameSystem.button_controller.NextLayer();
				user_name_input_.input_area_collider.enabled = false;

				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.SetBackButton(false, null);
				l_controller.SetSmallNextButton(false, null, true);
				
				change_of_clothes_.EndClothesListMove(ClothesWindowEndNameInput);
			}

			/// <summary>
			/// 髪型を選んだ
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushHair(int in_flag)
			{
				GameSystem.button_controller.NextLayer();
				
				user_name_input_.input_area_collider.enabled = false;
				change_of_clothes_.change_of_clothse_title.spriteName = "Charam_txt_01";

				// Category 2 is the value CharacterPartsSelectState filters on and then commits to
				// part_hair_. Face uses 3 and eye uses 4.
				change_of_clothes_.select_category_ = 2;

				change_of_clothes_.EndClothesListMove(ClothesWindowEnd);
				change_of_clothes_.change_of_clothse_window.height = 550;
				change_of_clothes_.change_of_clothse_title.transform.localPosition = new Vector3(-4.0f, 258.0f, 0.0f);
                change_of_clothes_.list_gried_transform.localPosition = new Vector3(-3.0f, 180.0f, 0.0f);
                user_name_input_.move_animation.StartAnimation(0, null);
            }
			
			/// <summary>
			/// フェイスを選んだ
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushFace(int in_flag)
			{
				GameSystem.button_controller.NextLayer();
				
				user_name_input_.input_area_collider.enabled = false;
				change_of_clothes_.change_of_clothse_title.spriteName = "Charam_txt_02";

				change_of_clothes_.select_category_ = 3;

				change_of_clothes_.change_of_clothse_window.height = 710;
				change_of_clothes_.change_of_clothse_title.transform.localPosition = new Vector3(-4.0f, 335.0f, 0.0f);
                change_of_clothes_.list_gried_transform.localPosition = new Vector3(-3.0f, 265.0f, 0.0f);
                change_of_clothes_.EndClothesListMove(ClothesWindowEnd);
                
                user_name_input_.move_animation.StartAnimation(0, null);
            }
			
			/// <summary>
			/// 目を選んだ
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushEye(int in_flag)
			{
				GameSystem.button_controller.NextLayer();
				
				user_name_input_.input_area_collider.enabled = false;
				change_of_clothes_.change_of_clothse_title.spriteName = "Charam_txt_00";

				change_of_clothes_.select_category_ = 4;
				
				change_of_clothes_.change_of_clothse_window.height = 710;
				change_of_clothes_.change_of_clothse_title.transform.localPosition = new Vector3(-4.0f, 335.0f, 0.0f);
                change_of_clothes_.list_gried_transform.localPosition = new Vector3(13.0f, 265.0f, 0.0f);
                change_of_clothes_.EndClothesListMove(ClothesWindowEnd);

                user_name_input_.move_animation.StartAnimation(0, null);
            }
			
			/// <summary>
			/// Shared completion callback for the hair, face and eye buttons. It runs after the
			/// clothes window finishes moving out, pops the layer pushed by the button and opens
			/// the part list.
			/// </summary>
			private void ClothesWindowEnd()
			{
				GameSystem.button_controller.BackLayer();
				state_machine.SetState<CharacterPartsSelectState>();
			}
			
			private void ClothesWindowEndNameInput()
			{
				GameSystem.button_controller.BackLayer();
				state_machine.SetState<NameInputState>();
			}

			/// <summary>
			/// 生年月日を入力する
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushSexAndBirthday(int in_flag)
			{
				// Reached from the hub button and from the birthday warning popup. It clears the
				// hub delegates so no other hub button can fire while the avatar and the clothes
				// window move out.
				GameSystem.button_controller.NextLayer();
				
				user_name_input_.input_area_collider.enabled = false;
				
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.SetBackButton(false, null);
				l_controller.SetSmallNextButton(false, null, true);
				
				PartsSelectItemDelegateClear();
				
				l_controller.avater_data.move_animation_.move_type = Academy.Common.MoveCurveAnimation.MoveType.kHorizontal;
				l_controller.avater_data.move_animation_.StartAnimation(0, null);
				change_of_clothes_.EndClothesListMove(SexAndBirthdayButtonAvaterMoveEnd);

				user_name_input_.move_animation.StartAnimation(0, null);
            }
			
			
			/// <summary>
			/// Resets the avatar's position and scale, pops the layer, then enters the birthday
			/// state.
			/// </summary>
			private void SexAndBirthdayButtonAvaterMoveEnd()
			{
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.SetAvaterLoaclScale(1.0f, 1.0f);
				l_controller.SetAvaterPosition(700f, -530f);
				
				GameSystem.button_controller.BackLayer();
				state_machine.SetState<UserSexAndBirthdaySelectState>();
			}
			
			/// <summary>
			/// 戻るボタン
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushBackButton(int in_flag)
			{
				// Returns to sex selection. The teacher question counter is decremented to undo
				// the increment made by CharacterSexSelectState's next button. That keeps
				// TeacherQuestionState's question index in step if the flow passes through again.
				GameSystem.button_controller.NextLayer();
				
				CharacterMakeingController l_controller = state_machine.owner.controller_;

				l_controller.avater_data.move_animation_.move_type = Academy.Common.MoveCurveAnimation.MoveType.kHorizontal;
				l_controller.avater_data.move_animation_.StartAnimation(0, null);

				l_controller.teacher_question.teacher_question_counter--;
				l_controller.SetBackButton(false, null);
				l_controller.SetSmallNextButton(false, null, false);
				l_controller.SetSexAndBirthdayButton(false, null);
				
				PartsSelectItemDelegateClear();
				
				change_of_clothes_.EndClothesListMove(PushBackToCharacterFadeOutEnd);
                user_name_input_.move_animation.StartAnimation(0, null);
            }
			
			/// <summary>
			/// パーツ選択で使っていたボタンのデリゲートを削除する
			/// </summary>
			private void PartsSelectItemDelegateClear()
			{
				change_of_clothes_.hair_button.SetDelegate(null);
				change_of_clothes_.face_button.SetDelegate(null);
				change_of_clothes_.eye_button.SetDelegate(null);
				change_of_clothes_.sex_and_birthday_button.SetDelegate(null);
				user_name_input_.name_input_area_button.SetDelegate(null);
			}
			
			/// <summary>
			/// Pops the layer from PushBackButton after the clothes window has moved out.
			/// CharacterSexSelectState then performs its full reset on entry.
			/// </summary>
			private void PushBackToCharacterFadeOutEnd()
			{
				GameSystem.button_controller.BackLayer();
				state_machine.SetState<CharacterSexSelectState>();
			}
		}
		
		/*
		 * 性別の選択
		 */
		public class CharacterSexSelectState : StateModule
		{
			/// <summary>
			/// Starts every sex selection from a clean slate. It clears the user name, sets the
			/// birthday back to -1, defaults sex to woman and reloads the avatar. Because this
			/// state is entered again after a back press from the hub, all earlier choices are
			/// discarded. The NextLayer opened here is popped in AvaterInMoveEnd.
			/// </summary>
			public override void OnEnter ()
			{
				GameSystem.button_controller.NextLayer();
				state_machine.owner.current_state_ = "CharacterSexSelectState";
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.SetBackButton(false, null);
				l_controller.is_avater_load = false;
				
				l_controller.SetAvaterActive(true);
				
				l_controller.avater_data.move_animation_.move_type = Academy.Common.MoveCurveAnimation.MoveType.kNone;
				
				l_controller.character_makeing_data.user_name_ = string.Empty;
                
				ChangeOfClothes l_change_of_clothes = l_controller.change_of_clothes;
				l_change_of_clothes.RestAvaterData();
				l_change_of_clothes.ChangeUserSexAndBirthdaySprite(true);
				
				UserNameInput l_user_name_input = l_controller.user_name_input;
                l_user_name_input.SetUserNameText(GameTextBank.GameTextList.GetTable("CharacterMake", "CHARACTER_MAKE_TEXT_12").text);
				
				UserSexAndBirthday l_user_sex_and_birthday = l_controller.user_sex_and_birthday;				
				l_user_sex_and_birthday.sex_and_birthday_data.year = -1;
				l_user_sex_and_birthday.sex_and_birthday_data.month = -1;
				l_user_sex_and_birthday.sex_and_birthday_data.day = -1;
                l_user_sex_and_birthday.ResetSexButton();
				
				
				GameSystem.user.parameter.sex = (int)CharacterMakeingController.SexType.kWoman;
				
				SelectSex l_select_sex = l_controller.select_sex;
				l_select_sex.ChangeSexTypeCheckMark(CharacterMakeingController.SexType.kWoman);
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				// The coroutine is stored on SelectSex before it starts. The sex buttons are wired
				// only in LoadEnd, so a sex change cannot begin while the first load is still
				// running.
				l_select_sex.enumerator = l_controller.LoadAvaterResource(LoadEnd);
				state_machine.StartCoroutine(l_select_sex.enumerator);
			}			

			public override void OnProc ()
			{
			}
			
			public override void OnExit ()
			{
			}
			
			/// <summary>
			/// Runs when the avatar resource load completes. It marks the avatar as loaded, enables
			/// the sex buttons and positions the avatar. It then slides the avatar in; the next
			/// button appears only after that slide finishes.
			/// </summary>
			private void LoadEnd()
			{
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.is_avater_load = true;
				
				SelectSex l_select_sex = l_controller.select_sex;
                l_select_sex.select_man_button.SetSexDelegate(PushSexButton);
                l_select_sex.select_woman_button.SetSexDelegate(PushSexButton);

                l_select_sex.move_curve_animation.StartAnimation(1, null);
				
				l_controller.SetAvaterPosition(700f, -530f);
				l_controller.SetAvaterScale(1247, 2027);
				l_controller.SetAvaterLoaclScale(1.0f, 1.0f);
				l_controller.AvaterZoomOn(1);
				l_controller.avater_data.move_animation_.StartAnimation(1, AvaterInMoveEnd);
			}
			
			/// <summary>
			/// 次へボタン
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushNextButton(int in_flag)
			{
				// The teacher question counter is incremented here and decremented by the hub's
				// back button. The sex delegates are cleared before the hub opens.
				GameSystem.button_controller.NextLayer();
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.teacher_question.teacher_question_counter++;
				
				l_controller.avater_data.move_animation_.StartAnimation(0, null);
				l_controller.SetNextButton(false, null);
				
				ChangeOfClothes l_change_of_clothes = l_controller.change_of_clothes;
				l_change_of_clothes.RestAvaterData();
				
				SelectSex l_select_sex = l_controller.select_sex;
                
				l_select_sex.select_man_button.SetSexDelegate(null);
                l_select_sex.select_woman_button.SetSexDelegate(null);
                l_select_sex.move_curve_animation.StartAnimation(0, null);
				
				GameSystem.button_controller.BackLayer();
				state_machine.SetState<CharacterPartsTypeSelectState>();
			}
			
			/// <summary>
			/// 性別ボタン
			/// </summary>
			/// <param name="in_sex_type">性別.</param>
			private void PushSexButton(CharacterMakeingController.SexType in_sex_type)
			{
				// Pressing the sex that is already selected does nothing, so no needless reload
				// happens. Otherwise the avatar slides out, is reloaded for the new sex and slides
				// back in.
				if(GameSystem.user.parameter.sex == (int)in_sex_type)
					return;

				GameSystem.button_controller.NextLayer();

				GameSystem.user.parameter.sex = (int)in_sex_type;
				
				CharacterMakeingController controller = state_machine.owner.controller_;

				SelectSex select_sex = controller.select_sex;
				select_sex.ChangeSexTypeCheckMark(in_sex_type);
				
				controller.avater_data.move_animation_.move_type = Academy.Common.MoveCurveAnimation.MoveType.kHorizontal;
				controller.avater_data.move_animation_.StartAnimation(0, PushSexButtonAvaterOutMoveEnd);
			}
			
			/// <summary>
			/// Reloads the avatar for the sex just stored in GameSystem.user.parameter.sex.
			/// CharacterPartsSelectState later reads that same value to choose its part list.
			/// </summary>
			private void PushSexButtonAvaterOutMoveEnd()
			{
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				SelectSex l_select_sex = l_controller.select_sex;
				
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				l_select_sex.enumerator = l_controller.LoadAvaterResource(ChangeAvaterEnd);
				state_machine.StartCoroutine(l_select_sex.enumerator);
			}

			/// <summary>
			/// Positions the reloaded avatar, then sets the sex delegates again before sliding it
			/// in.
			/// </summary>
			private void ChangeAvaterEnd()
			{
				CharacterMakeingController controller = state_machine.owner.controller_;
				controller.SetAvaterScale(1247, 2027);
				controller.SetAvaterLoaclScale(1.0f, 1.0f);
				controller.SetAvaterPosition(700f, -530f);
				controller.AvaterZoomOn(1);

				SelectSex l_select_sex = controller.select_sex;
                l_select_sex.select_man_button.SetSexDelegate(PushSexButton);
                l_select_sex.select_woman_button.SetSexDelegate(PushSexButton);

                controller.avater_data.move_animation_.StartAnimation(1, SelectEndAvaterMoveEnd);
			}
			
			/// <summary>
			/// Pops the layer opened in OnEnter. The next button is shown only here, once the first
			/// avatar load and slide-in have finished.
			/// </summary>
			private void AvaterInMoveEnd()
			{
				GameSystem.button_controller.BackLayer();
                CharacterMakeingController controller = state_machine.owner.controller_;
                controller.SetNextButton(true, PushNextButton);
            }
			
			private void PushAvaterAction(int in_flag)
			{
				GameSystem.button_controller.NextLayer();
				SelectSex l_select_sex = state_machine.owner.controller_.select_sex;

                l_select_sex.select_man_button.SetSexDelegate(null);
                l_select_sex.select_woman_button.SetSexDelegate(null);
			}
			
			private void PushAvaterZoomEnd()
			{
				GameSystem.button_controller.BackLayer();
				SelectSex l_select_sex = state_machine.owner.controller_.select_sex;

                l_select_sex.select_man_button.SetSexDelegate(PushSexButton);
                l_select_sex.select_woman_button.SetSexDelegate(PushSexButton);
            }

            /// <summary>
            /// Ends the sex-change sequence from PushSexButton. It hides the loading icon and pops
            /// that handler's input layer.
            /// </summary>
            private void SelectEndAvaterMoveEnd()
			{
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.avater_data.move_animation_.move_type = Academy.Common.MoveCurveAnimation.MoveType.kNone;
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				GameSystem.button_controller.BackLayer();
                
            }
		}

		/*
		 * ユーザ生成の通信を行うステート
		 */
		public class CreateUserConnectionState : StateModule
		{
			/// <summary>
			/// Builds the create-user request from CharacterMakeingData. The birthday and sex are
			/// attached only when year, month and day are all set, meaning none is -1.
			/// </summary>
			public override void OnEnter ()
			{
				state_machine.owner.current_state_ = "CreateUserConnectionState";
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				
				CharacterMakeingController.CharacterMakeingData l_data = state_machine.owner.controller_.character_makeing_data;

				API.NewUserCreateAPI l_api = new API.NewUserCreateAPI(state_machine);

				// The server expects face and eye combined. With part_face_ = 12345600 and
				// part_eye_ = 3 the result is "123456" + "03" = 12345603, the same layout that
				// CharacterPartsSelectState splits apart.
				int l_face_id = int.Parse(l_data.part_face_.ToString().Substring(0, 6) + l_data.part_eye_.ToString("D2"));
				
				API.NewUserCreateAPI.PostData l_request = new API.NewUserCreateAPI.PostData();
				l_request.name = l_data.user_name_;
				// The JSON is built by string concatenation, for example
				// {"sex":2,"hairId":…,"faceId":12345603}.
				l_request.charaMakeData = "{\"sex\":" + GameSystem.user.parameter.sex + ",\"hairId\":" + l_data.part_hair_ + ",\"faceId\":" + l_face_id + "}";
				
				UserSexAndBirthday.SexAndBirthdayData l_birtday = state_machine.owner.controller_.user_sex_and_birthday.sex_and_birthday_data;
				
				if(l_birtday.year != -1 && l_birtday.month != -1 && l_birtday.day != -1)
				{
					
					// The date is formatted as year-MM-DD with month and day zero-padded. For
					// example, 2001, 3 and 7 become "2001-03-07". The year is not padded.
					string l_birthday_date = l_birtday.year.ToString() + "-" +
						                     l_birtday.month.ToString("D2") + "-" + 
						                     l_birtday.day.ToString("D2");
					
					l_api.SetUserSexAndBirthday(l_birtday.sex, l_birthday_date);
				}
				
				l_api.SetPostParam(l_request);

				state_machine.StartCoroutine(Request(l_api));
			}
			
			public override void OnExit ()
			{
				RequestStop();
			}
			
			/// <summary>
			/// On success the code also requires sex to be set before storing the birthday and sex
			/// as the user's personal info.
			/// </summary>
			protected override void RequestSuccess (BaseAPIResponse in_response)
			{
				base.RequestSuccess (in_response);

				UserSexAndBirthday.SexAndBirthdayData l_birtday = state_machine.owner.controller_.user_sex_and_birthday.sex_and_birthday_data;
				//生年月日を入力しているか
				if(l_birtday.sex != -1 && l_birtday.year != -1 && l_birtday.month != -1 && l_birtday.day != -1)
				{
					//生年月日を入力しているならそれをセットする
					string l_birthday_date = l_birtday.year.ToString() + "-" +
						                     l_birtday.month.ToString("D2") + "-" + 
						                     l_birtday.day.ToString("D2");
					
					API.PersonalInfo l_personal_info = new API.PersonalInfo();
					l_personal_info.birthday = l_birthday_date;
					l_personal_info.sex = l_birtday.sex;
					GameSystem.user.personal_info = l_personal_info;
				}
				
				// Option preferences are written with fixed defaults for the newly created user
				// before the options are loaded from the server.
				PlayerPrefs.SetInt("FONT", 1);
				PlayerPrefs.SetFloat("BGM", 1.0f);
				PlayerPrefs.SetFloat("SE", 1.0f);
                
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				state_machine.SetState<OptionLoadState>();
			}
			
			/// <summary>
			/// A null response is mapped to code -1 for the popup. ClearStoryData reads
			/// in_response.code without that mapping.
			/// </summary>
			protected override void RequestFailure (BaseAPIResponse in_response)
			{
				base.RequestFailure (in_response);
				
				state_machine.owner.controller_.ClearStoryData(in_response.code);
				
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				
				GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 5, 0, 1.0f, 0);
				API.ErrorCodeList.ErrorCodePopup(in_response == null ? -1 : in_response.code, 100,null, PopupClose, 100);
			}
			
			/// <summary>
			/// The popup passes a code back. -1 retries the request. Any other code sets the
			/// teacher question counter to 1, fades back in and returns the player to the hub to
			/// edit.
			/// </summary>
			private void PopupClose(int in_code)
			{
				GameSystem.scene_manager.ActiveLoadingIcon(false);
                switch(in_code)
                {		
                case -1:
                    state_machine.SetState<CreateUserConnectionState>();
                    break;
                default:
                {
                    CharacterMakeingController controller = state_machine.owner.controller_;
				    controller.teacher_question.teacher_question_counter = 1;
				    controller.avater_data.move_animation_.StartAnimation(1, null);

				    GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
				    GameSystem.fade_controller.FadeOn(0, 0.5f);
				    GameSystem.fade_controller.FadeIn(0, 0.0f, 0.3f, default(Color), false);
                    state_machine.SetState<CharacterPartsTypeSelectState>();
				}
					break;
                }
			}
		}
		
		/// <summary>
		/// ゲームを終わる
		/// </summary>
		public class EndState : StateModule
		{
			/// <summary>
			/// Stops the BGM started by InitializeState and sets tutorial mode before loading the
			/// Story scene.
			/// </summary>
			public override void OnEnter ()
			{
				state_machine.owner.current_state = "EndState";
				
				CharacterMakeingController l_controller = state_machine.owner.controller_;			
				l_controller.sound_manager.StopBGM(0);
				
                Academy.Story.StoryManager.SetTutorialMode();
                GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Story);
			}
			
			public override void OnExit ()
			{
			}
		}
		
		/*
		 * フェードインした
		 */
		public class FadeInState : StateModule
		{
			/// <summary>
			/// Starts the fade-in. OnProc then waits, one frame at a time, until the fade
			/// controller reports that no fade is running, and then enters TeacherQuestionState.
			/// </summary>
			public override void OnEnter ()
			{
				GameSystem.fade_controller.FadeIn(0, 0.0f, 0.3f, default(Color), false);
			}
			
			public override void OnProc ()
			{
				if(GameSystem.fade_controller.IsFade() == false)
					state_machine.owner.SetState<TeacherQuestionState>();
			}
			
			public override void OnExit ()
			{
			}
		}

		/// <summary>
		/// フェードアウトする
		/// </summary>
		public class FadeOutState : StateModule
		{
			/// <summary>
			/// Entered once the final confirmation is accepted. It fades to black, and OnProc then
			/// starts GetBridGetTokenConnectionState.
			/// </summary>
			public override void OnEnter ()
			{
				GameSystem.fade_controller.FadeOut(0, 1.0f, 0.3f, default(Color));
			}
			
			public override void OnProc ()
			{
				if(GameSystem.fade_controller.IsFade())
					state_machine.owner.SetState<GetBridGetTokenConnectionState>();
			}
			
			public override void OnExit ()
			{
			}
		}
		
		/*
		 * BRIDGEのセッションを作成する
		 */
		public class GatewayNativeSessionCreateConnectionState : StateModule
		{
			/// <summary>
			/// Uses the native_token stored by GetBridGetTokenConnectionState. On success it goes
			/// on to CreateUserConnectionState. A failure shows an error popup, and closing it
			/// retries this same state.
			/// </summary>
			public override void OnEnter ()
			{
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				API.GatewayNativeSessionCreateAPI l_api = new API.GatewayNativeSessionCreateAPI(state_machine);
				API.NativeSessionCreateData l_request = new API.NativeSessionCreateData();
				l_request.nativeToken = state_machine.owner.controller_.native_token;
				l_api.SetPostParam(l_request);
				state_machine.StartCoroutine(Request(l_api));
			}
			
			public override void OnExit ()
			{
			}
			
			protected override void RequestSuccess (BaseAPIResponse in_response)
			{
				base.RequestSuccess (in_response);
				state_machine.SetState<CreateUserConnectionState>();
			}
			
			protected override void RequestFailure (BaseAPIResponse in_response)
			{
				base.RequestFailure (in_response);
				
				state_machine.owner.controller_.ClearStoryData(in_response.code);

				GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 5, 0, 1.0f, 0);
				API.ErrorCodeList.ErrorCodePopup(in_response.code, 100,null, ErrorPopupClose, 100);
			}
			
			private void ErrorPopupClose(int in_flag)
			{
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				state_machine.SetState<GatewayNativeSessionCreateConnectionState>();
			}
		}
		
		/*
		 * NativeTokenの取得を行う
		 */
		public class GetBridGetTokenConnectionState : StateModule
		{
			/// <summary>
			/// First request in the registration chain. Closing its error popup retries the token
			/// request.
			/// </summary>
			public override void OnEnter ()
			{
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				state_machine.owner.current_state_ = "GetBridGetTokenConnectionState";
				API.GetBRIDGETokenAPI l_api = new API.GetBRIDGETokenAPI(state_machine);
				state_machine.StartCoroutine(Request(l_api));
			}
			
			public override void OnExit ()
			{
			}
			
			protected override void RequestSuccess (BaseAPIResponse in_response)
			{
				base.RequestSuccess (in_response);
				
				// The success response is read as BridgeData. Its nativeToken is stored on the
				// controller for the session request that follows.
				API.BridgeData l_data = in_response as API.BridgeData;
				state_machine.owner.controller_.native_token = l_data.nativeToken;
				state_machine.SetState<GatewayNativeSessionCreateConnectionState>();
			}
			
			protected override void RequestFailure (BaseAPIResponse in_response)
			{
				base.RequestFailure (in_response);
				state_machine.owner.controller_.ClearStoryData(in_response.code);
				
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				
				GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 5, 0, 1.0f, 0);
				API.ErrorCodeList.ErrorCodePopup(in_response.code, 100,null, ErrorPopupClose, 100);
			}
			
			private void ErrorPopupClose(int in_code)
			{
				state_machine.SetState<GetBridGetTokenConnectionState>();
			}
		}
		
		/*
		 * 初期化処理を行うステート
		 */
		public class InitializeState : StateModule
		{
			/// <summary>
			/// Starts the scene BGM, then the load coroutine. EndState stops that BGM when the
			/// scene is left.
			/// </summary>
			public override void OnEnter ()
			{
				Debug.Log("***** Initialize::OnEnter *****");
				state_machine.owner.current_state_ = "InitializeState";

                CharacterMakeingController l_controller = state_machine.owner.controller_;

                l_controller.sound_manager.PlayBGM("bgm06_Academy_standard", 0, 0, 1f);

				state_machine.StartCoroutine(Load());
			}
			
			/// <summary>
			/// Loads the avatar bindings and then the atlas, in that order; each yield waits for
			/// the previous coroutine to finish. Only after both does it move to FadeInState.
			/// </summary>
			private IEnumerator Load()
			{
                CharacterMakeingController l_controller = state_machine.owner.controller_;
                yield return state_machine.StartCoroutine(l_controller.LoadAvaterBind());
				yield return state_machine.StartCoroutine(l_controller.LoadAtlas());
				state_machine.owner.SetState<FadeInState>();
				
			}
			
			public override void OnProc ()
			{
			}
			
			public override void OnExit ()
			{
			}
		}
		
		/*
		 * 教師との会話（キャラメイ説明用）カットシーンが終了した
		 */
		public class MakeingBackState : StateModule
		{
			/// <summary>
			/// Passes straight on to TeacherQuestionState after recording its name.
			/// </summary>
			public override void OnEnter ()
			{
				state_machine.owner.current_state_ = "MakeingBackState";
				state_machine.SetState<TeacherQuestionState>();
			}
			
			public override void OnExit ()
			{
			}
		}
		
		/*
		 * ユーザー名の入力
		 */
		public class NameInputState : StateModule
		{
			/// <summary>
			/// The name confirmed before this visit. The back button restores it, or clears the
			/// name when it is empty.
			/// </summary>
			private string old_user_name_ = string.Empty;
			private UserNameInput user_name_input_ = null;
			
			public override void OnEnter ()
			{
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				
				state_machine.owner.current_state_ = "NameInputState";
				l_controller.user_name_input.input_area_collider.enabled = true;
				
	    		// With no name yet, the placeholder text is shown and the small next button is
	    		// hidden, although its handler is still assigned. An existing name keeps the
	    		// button visible and is remembered for the back button.
	    		if(l_controller.character_makeing_data.user_name_ == string.Empty)
				{
                    
                    l_controller.user_name_input.SetUserNameText(GameTextBank.GameTextList.GetTable("CharacterMake","CHARACTER_MAKE_TEXT_12").text);
					l_controller.SetSmallNextButton(false, PushOkButton);
				}
	    		else
				{
					l_controller.SetSmallNextButton(true, PushOkButton);
					old_user_name_ = l_controller.character_makeing_data.user_name_;
				}
				
				l_controller.SetBackButton(true, PushBackButton);
				l_controller.AvaterCenterZoom(true);
				l_controller.AvaterZoomOff();
				
				user_name_input_ = l_controller.user_name_input;
				
				user_name_input_.name_input_area_button.enabled = true;
				user_name_input_.move_animation.StartAnimation(1, null);
				user_name_input_.warning_popup_animarion.StartAnimation(1, null);
				
				user_name_input_.name_input_area_button.SetDelegate(PushNameInputButton);
				user_name_input_.name_input_area_button.collider.enabled = true;
				
				// Opens text entry immediately on entry, without waiting for a tap on the field.
				PushNameInputButton(0);
			}
			
			public override void OnExit ()
			{
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.SetBackButton(false, null);
				l_controller.SetNextButton(false, null);
				l_controller.AvaterCenterZoom(false);
				
				user_name_input_.name_input_area_button.SetDelegate(null);
			}

			/// <summary>
			/// OKボタン
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushOkButton(int in_flag)
			{
				// Only an empty input_name is rejected. A placeholder that is still showing is
				// caught later by the hub's own next-button check.
				string l_no_input_message_text = GameTextBank.GameTextList.GetTable("CharacterMake","CHARACTER_MAKE_TEXT_11").text;

				if(user_name_input_.input_name != string.Empty)
				{
					CharacterMakeingController l_controller = state_machine.owner.controller_;
					UserNameInput l_name_input = l_controller.user_name_input;
					l_name_input.warning_popup_animarion.StartAnimation(0, null);
					l_controller.SetSmallNextButton(false, null);
					state_machine.SetState<CharacterPartsTypeSelectState>();
				}
				//テキストが空だったらポップアップを表示
				else
				{
					GameSystem.popup_manager.SetPopup(0, new Vector2(500.0f, 250.0f), true, false, l_no_input_message_text, null, null, null, true, 100, null);
				}
			}
			
			/// <summary>
			/// 戻るボタン
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushBackButton(int in_flag)
			{
				// Discards the current edit. CharacterMakeingData and the label go back to the
				// name held on entry, or to empty with the placeholder, and the player returns to
				// the hub.
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.SetSmallNextButton(false, null);
				l_controller.SetBackButton(false, null);
				//戻るが押された時にユーザー名を初期化する
				if(old_user_name_ == string.Empty)
				{
					l_controller.user_name_input.SetUserNameText(GameTextBank.GameTextList.GetTable("CharacterMake","CHARACTER_MAKE_TEXT_12").text);
					l_controller.character_makeing_data.user_name_ = string.Empty;
				}
				else
				{
					l_controller.user_name_input.SetUserNameText(old_user_name_);
					//キャラクター生成に登録
					l_controller.character_makeing_data.user_name_ = old_user_name_;
				}
				UserNameInput l_name_input = l_controller.user_name_input;
				l_name_input.warning_popup_animarion.StartAnimation(0, null);
				//戻るボタンから送られるステートの違い
				state_machine.SetState<CharacterPartsTypeSelectState>();
			}
			
			private void LoadEnd()
			{			
			}
			
			/// <summary>
			/// Pushes an input layer and starts text entry with the current name. InputNameResult
			/// and InPictogramResult each pop that layer.
			/// </summary>
			private void PushNameInputButton(int in_flag)
			{
				GameSystem.button_controller.NextLayer();

				CharacterMakeingController l_controller = state_machine.owner.controller_;
				user_name_input_.StartUserNameInput(l_controller.character_makeing_data.user_name_,InputNameResult, InPictogramResult);
			}
			
			/// <summary>
			/// Called when the entered text is rejected for special symbols. It shows the same
			/// notice as a whitespace-only name. When the notice is closed, the text is still
			/// handed to InputNameResult, which pops the layer pushed again here.
			/// </summary>
			private void InPictogramResult(string in_input_text)
			{
				GameSystem.button_controller.BackLayer();
                GameSystem.fade_controller.FadeOn(0, 0.5f);
				GameSystem.popup_manager.SetPopup(0, new Vector2(600.0f, 400.0f), true, false, GameTextBank.GameTextList.GetTable("CharacterMake","CHARACTER_MAKE_TEXT_10").text,null,null,null, true, 100, (in_button_flag) => {
                    GameSystem.button_controller.NextLayer();
                    GameSystem.fade_controller.FadeOff();
                    InputNameResult(in_input_text);
				});
			}

            /// <summary>
            /// Validates and stores the entered name. Empty text clears it. Text made only of
            /// spaces, full-width spaces or tabs gets a notice and changes nothing. Text containing
            /// characters made of more than one UTF-16 unit, such as surrogate pairs, clears the
            /// name. Anything else is stored.
            /// </summary>
            private void InputNameResult(string in_input_text)
			{
				GameSystem.button_controller.BackLayer();
				
				CharacterMakeingController l_controller = state_machine.owner.controller_;
			    System.Action l_name_reset = () =>
		        {
			        l_controller.SetSmallNextButton(false, null);
			        user_name_input_.SetUserNameText(GameTextBank.GameTextList.GetTable("CharacterMake","CHARACTER_MAKE_TEXT_12").text);
		        };

				if(in_input_text == string.Empty)
				{
                    l_name_reset();
				}
				else
				{
					//空白のみの文字列をはじく
					if(IsSpaceOrTab(in_input_text))
					{
						GameSystem.button_controller.NextLayer();
						GameSystem.fade_controller.FadeOn(0, 0.5f);
						GameSystem.popup_manager.SetPopup(0, new Vector2(600.0f, 400.0f), true, false, GameTextBank.GameTextList.GetTable("CharacterMake","CHARACTER_MAKE_TEXT_10").text, null,null,null, true, 100, (in_flag) => {
                            GameSystem.button_controller.BackLayer();
                            GameSystem.fade_controller.FadeOff();
						});
						return;
					}
					else
					{
						// The number of text elements equals the UTF-16 length only when every
						// element is a single char. A surrogate pair or a combining sequence makes
						// it smaller, and the name is then reset.
						System.Globalization.StringInfo l_si = new System.Globalization.StringInfo (in_input_text);
						//実描画文字数と文字列の比較
						//実描画文字数が文字列に含まれている場合は絵文字などが含まれている(テキストが１文字でも含まれている場合はグラフとチェック)
						if (l_si.LengthInTextElements >= in_input_text.Length) 
						{
							//入力されている文字列が8文字以上だった場合取得する
							if(in_input_text.Length > 8)
							{
								// Names over eight chars are cut to the first eight. For example,
								// "ABCDEFGHIJ" becomes "ABCDEFGH". The element check above
								// guarantees that the cut cannot split a pair.
								l_controller.character_makeing_data.user_name_ = in_input_text.Substring(0, 8);
								user_name_input_.SetUserNameText(in_input_text.Substring(0, 8));
							}
							else
							{
								l_controller.character_makeing_data.user_name_ = in_input_text;
								user_name_input_.SetUserNameText(in_input_text);
							}
						} 
						else 
						{
                            l_name_reset();
						}
					}

					// Reached after an empty or accepted name. The whitespace path returned early
					// and leaves the buttons as they were.
					l_controller.SetBackButton(true, PushBackButton);
					l_controller.SetSmallNextButton(true, PushOkButton);
				}
			}

			/// <summary>
			/// Returns false at the first char that is not a space, full-width space or tab. An
			/// empty string yields true.
			/// </summary>
			private bool IsSpaceOrTab(string in_message)
			{
				bool result = true;
				
				foreach (var ch_flag in in_message)
				{
					switch (ch_flag)
					{
					case ' ':
					case '　':
					case '\t':
						continue;
					}
					result = false;
					break;
				}
				return result;
			}
		}

		/*
		 * NCMBの登録通信を行うステート
		 */
		public class NcmbRegistConnectionState : StateModule
		{
			/// <summary>
			/// Final request before EndState. Both success and failure lead to EndState, so this
			/// registration never blocks leaving the scene.
			/// </summary>
			public override void OnEnter ()
			{
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				state_machine.owner.current_state_ = "NcmbRegistConnectionState";
				API.NCMBRegistAPI l_api = new API.NCMBRegistAPI(state_machine);
				API.NCMBRegistAPI.PostParam l_request = new API.NCMBRegistAPI.PostParam();

				l_request.ncmbId = GameConfig.ObjectId;
				//もし、ObjectIdがnullだったら、通信を行わない
				if(l_request.ncmbId == null)
				{
					// With no object id, the request is skipped and the success path is called
					// directly, with a null response.
					RequestSuccess(null);
				}
				else
				{
					l_api.SetPostParam(l_request);
					state_machine.StartCoroutine(Request(l_api));
				}
			}
			
			public override void OnExit ()
			{
				RequestStop();
			}
			
			protected override void RequestSuccess (BaseAPIResponse in_response)
			{
				base.RequestSuccess (in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				state_machine.SetState<EndState>();
			}
			
			protected override void RequestFailure (BaseAPIResponse in_response)
			{
				base.RequestFailure (in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				state_machine.SetState<EndState>();
			}
		}
		
		/*
		 * オプションを読む処理を行う
		 */
		public class OptionLoadState : StateModule
		{
			/// <summary>
			/// Closing the error popup retries this state, so the chain cannot continue until the
			/// options load.
			/// </summary>
			public override void OnEnter ()
			{
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				state_machine.owner.current_state_ = "OptionLoadState";
				API.OptionLoadAPI l_api = new API.OptionLoadAPI(state_machine);
				state_machine.StartCoroutine(Request(l_api));
			}
			
			public override void OnExit ()
			{
				RequestStop();
			}
			
			protected override void RequestSuccess (BaseAPIResponse in_response)
			{
				base.RequestSuccess (in_response);

				GameSystem.scene_manager.ActiveLoadingIcon(false);
				state_machine.SetState<NcmbRegistConnectionState>();
			}
			
			protected override void RequestFailure (BaseAPIResponse in_response)
			{
				base.RequestFailure (in_response);
				
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				API.ErrorCodeList.ErrorCodePopup(in_response.code, 550, null, (in_code)=>{
					state_machine.SetState<OptionLoadState>();
				});
			}
		}
		
		/*
		 * 教師の質問
		 */
		public class TeacherQuestionState : StateModule
		{
			/// <summary>
			/// Shows the question chosen by teacher_question_counter and its line
			/// quest_text_counter, then advances the line counter. OnExit resets the line counter
			/// to 0, so each entry starts from the first line of the current question.
			/// </summary>
			public override void OnEnter ()
			{
				state_machine.owner.current_state_ = "TeacherQuestionState";
				
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.SetBackButton(false, null);
				
				TeacherQuestion l_question = l_controller.teacher_question;
				
				l_question.push_ok_button = PushOkButton;
				l_question.move_animation.StartAnimation(1, TeacherInMoveEnd);
				l_question.next_button_move_animation.StartAnimation(1, null);
				
				string l_text = l_question.question_list[l_question.teacher_question_counter].question_text_list_[l_question.quest_text_counter];
				l_question.SetQuestionText(l_text);
				l_question.quest_text_counter++;
				l_question.Hide(CharacterMakeingObjectBase.HideStates.Display);
			}
			
			/// <summary>
			/// Hides the window and clears every delegate before the exit animations, so a late OK
			/// press cannot fire after the state has changed.
			/// </summary>
			public override void OnExit ()
			{
				TeacherQuestion l_question = state_machine.owner.controller_.teacher_question;
				l_question.Hide(CharacterMakeingObjectBase.HideStates.Hide);
				l_question.quest_text_counter = 0;
				l_question.push_ok_button = null;
				l_question.AllDelegateClear();
				l_question.window_object.SetActive(false);
				
				l_question.move_animation.StartAnimation(0, null);
				l_question.next_button_move_animation.StartAnimation(0, null);
			}
			
			private void TeacherInMoveEnd()
			{
				state_machine.owner.controller_.teacher_question.window_object.SetActive(true);
			}
			
			
			private void PushOkButton()
			{
				state_machine.SetState<CharacterSexSelectState>();
			}
		}

		/*
		 * ユーザ更新の通信を行うステート
		 */
		public class UserInfoUpdateConnectionState : StateModule
		{
			/// <summary>
			/// Sends the committed sex and birthday, with the date formatted as year-MM-DD. This
			/// state assumes that the birthday fields are set, because -1 values would be sent
			/// unchanged.
			/// </summary>
			public override void OnEnter ()
			{
                state_machine.owner.current_state = "UserInfoUpdateConnectionState";
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				
				UserSexAndBirthday l_user_sex_and_birthday = state_machine.owner.controller_.user_sex_and_birthday;
				
				API.UserUpdateAPI l_api = new API.UserUpdateAPI(state_machine);

				UserSexAndBirthday.SexAndBirthdayData l_data = l_user_sex_and_birthday.sex_and_birthday_data;
				
				string l_birthday_date = l_data.year.ToString() + "-" +
									     l_data.month.ToString("D2") + "-" + 
									     l_data.day.ToString("D2");
				
				l_api.UpdateSexAndBirthday(l_data.sex, l_birthday_date);
				
				state_machine.StartCoroutine(Request(l_api));
			}
			
			public override void OnExit ()
			{
			}
			
			protected override void RequestSuccess (BaseAPIResponse in_response)
			{
				base.RequestSuccess (in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				state_machine.SetState<EndState>();
			}
			
			protected override void RequestFailure (BaseAPIResponse in_response)
			{
				base.RequestFailure (in_response);
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				
				string l_error_text = string.Empty;
				
				int code = in_response.code;
				// Only code 10002 gets a message, a fixed invalid-birthday text. Other codes show
				// the popup with an empty string. Closing it returns to birthday entry.
				switch(code)
				{
				case 10002:
					l_error_text = "不正な生年月日が入力されました。\n入力し直して下さい。";
					break;
				}

				GameSystem.popup_manager.SetPopup(0, new Vector2(500.0f, 250.0f), true, false, l_error_text, null,null,null, false, 100, PopupClose);
			}
			
			private void PopupClose(int in_flag)
			{
				state_machine.SetState<UserSexAndBirthdaySelectState>();
			}
		}
		
		/*
		 * 生年月日の選択
		 */
		public class UserSexAndBirthdaySelectState : StateModule
		{
			/// <summary>
			/// Wires the OK and cancel buttons, hides the teacher's yes/no buttons and slides the
			/// birthday panel in.
			/// </summary>
			public override void OnEnter ()
			{
                WarningTextOutMoveEnd();
			}

			private void WarningTextOutMoveEnd()
			{
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				UserSexAndBirthday l_user_sex_and_birthday = l_controller.user_sex_and_birthday;
				
				l_user_sex_and_birthday.SetActiveOkButton(true, PushNextButton);
				l_user_sex_and_birthday.cancel_button.SetDelegate(PushBackButton);
				
				l_controller.teacher_question.SetYesButton(false, null);
				l_controller.teacher_question.SetNoButton(false, null);

				l_controller.user_sex_and_birthday.Hide(CharacterMakeingObjectBase.HideStates.Display);
				l_controller.user_sex_and_birthday.move_animation.StartAnimation(1, null);
			}
			
			public override void OnExit ()
			{
			}
			
			/// <summary>
			/// OKボタンを押した
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushNextButton(int in_flag)
			{
				// Commits the values from birthday_input into sex_and_birthday_data. The hub's
				// next button then no longer shows the missing-birthday warning, and
				// CreateUserConnectionState attaches the birthday.
				ChangeOfClothes l_change_of_clothes = state_machine.owner.controller_.change_of_clothes;				
				l_change_of_clothes.ChangeUserSexAndBirthdaySprite(false);

				
				UserSexAndBirthday l_user_sex_and_birthday = state_machine.owner.controller_.user_sex_and_birthday;
				l_user_sex_and_birthday.sex_and_birthday_data.year = l_user_sex_and_birthday.birthday_input.year;
				l_user_sex_and_birthday.sex_and_birthday_data.month = l_user_sex_and_birthday.birthday_input.month;
				l_user_sex_and_birthday.sex_and_birthday_data.day = l_user_sex_and_birthday.birthday_input.day;
				
				l_user_sex_and_birthday.move_animation.StartAnimation(0, UserSexAndBirthdayMoveEnd);
			}
			
			/// <summary>
			/// ボタン戻るを押した
			/// </summary>
			/// <param name="in_flag">In_flag.</param>
			private void PushBackButton(int in_flag)
			{
				// Cancelling sets the birthday back to -1 and resets the sex button. A previously
				// committed birthday is lost as well.
				ChangeOfClothes l_change_of_clothes = state_machine.owner.controller_.change_of_clothes;
				l_change_of_clothes.ChangeUserSexAndBirthdaySprite(true);
				
				UserSexAndBirthday l_user_sex_and_birthday = state_machine.owner.controller_.user_sex_and_birthday;
				l_user_sex_and_birthday.sex_and_birthday_data.year = -1;
				l_user_sex_and_birthday.sex_and_birthday_data.month = -1;
				l_user_sex_and_birthday.sex_and_birthday_data.day = -1;
				l_user_sex_and_birthday.ResetSexButton();
				
				l_user_sex_and_birthday.move_animation.StartAnimation(0, UserSexAndBirthdayMoveEnd);
			}
			
			/// <summary>
			/// Shared end of both OK and cancel. It hides the panel, slides the avatar back and
			/// returns to the hub.
			/// </summary>
			private void UserSexAndBirthdayMoveEnd()
			{
				CharacterMakeingController l_controller = state_machine.owner.controller_;
				l_controller.user_sex_and_birthday.Hide(CharacterMakeingObjectBase.HideStates.Hide);
				l_controller.user_sex_and_birthday.move_animation.StartAnimation(0, null);
				
				l_controller.avater_data.move_animation_.StartAnimation(1, null);
                l_controller.SetNextButton(false, null);		
				state_machine.SetState<CharacterPartsTypeSelectState>();
            }
		}
	}
}
