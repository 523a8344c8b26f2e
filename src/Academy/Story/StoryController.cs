/*
 * Drives the story scene. Initialize wires the story manager, the choice controller and the
 * text-input controller around the base setup. SetupCoroutine then restores the saved read
 * position and either starts the script or first posts the tutorial calls. While character
 * selection is active, Update tints characters around the scroll target, and a tap on the
 * back-scroll area picks the one in range. Leaving goes through ReturnScene(bool): it stops sound
 * and sends daily-mission requests, and for a finished part it posts read completion before
 * GotoNextScene picks the next scene. Each server call takes a code from data or error_data and
 * hands it to CheckAPIRequested with a success callback and a retry callback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;
using API;
using Academy.Popup;

namespace Academy.Story
{
	// ストーリーシーンクラス.
	public class StoryController : BaseClass.StorySceneControllerBase
	{
		[SerializeField]
		private float select_character_range_ = 0.0f;						// キャラ選択の判定範囲.
		[SerializeField]
		private DialogObject dialog_ = null;
		[SerializeField]
		private StoryAutoButton auto_button_ = null;
		[SerializeField]
		private StoryLookAroundButton look_around_button_ = null;
		[SerializeField]
		private TextWindow text_window_ = null;
		[SerializeField]
		private StoryChoiceController choice_controller_ = null;			// 選択したときのコントローラ.
		[SerializeField]
		private StoryTextInput text_input_system_ = null;
		[SerializeField]
		private ButtonTemplate backscroll_area_ = null;

		private StoryManager story_manager_ = null;
		private CharacterMakeing.CharacterMakeingState charamake_state_ = null;		// キャラメイクステート.
		private Transform effect_root_transform_ = null;
		private Transform picture_root_transform_ = null;

		/// <summary>
		/// Reset to 0 when selection starts and set only when a tap lands on the in-range
		/// character.
		/// </summary>
		private int select_character_id_ = 0;
		/// <summary>
		/// True from StartSelectCharacter until a valid pick, and it gates the per-frame tinting in
		/// UpdateCharacterSelect.
		/// </summary>
		private bool busy_character_select_ = false;

		/// <summary>
		/// Set by ReturnScene(bool) and read later by OnReturnSceneCoroutine and GotoNextScene, so
		/// it is assigned before the coroutine starts.
		/// </summary>
		private bool complete_part_ = false;

		/// <summary>
		/// Written by the popup's yes and no callbacks and read by OnCheckNextStoryClose.
		/// </summary>
		private bool next_read_popup_result_ = false;

		// プロパティ.
		public StoryManager story_manager { get { return story_manager_; } }
		public StoryChoiceController choice_controller { get { return choice_controller_; } }
		public StoryTextInput text_input_system { get { return text_input_system_; } }
		public StoryAutoButton auto_button { get { return auto_button_; } }
		public StoryLookAroundButton look_around_button { get { return look_around_button_; } }
		public int select_character_id { get { return select_character_id_; } }
		public bool is_busy_character_select { get { return busy_character_select_; } }
		/// <summary>
		/// Empty string when no character-making state is held.
		/// </summary>
		public string charamake_current_state { get { return charamake_state_ != null ? charamake_state_.current_state : string.Empty; } }

		//!< 初期化.
		public override void Initialize()
		{
			// どちらもBGMが掛かっている可能性が.
			GameSystem.sound_manager.StopBGM();
			CRI.AtomAudioPlayer.StopBGM();

			// Fetched first because the effect and picture roots come from this manager, and
			// UpdateScroll moves those roots.
			story_manager_ = this.GetDerivedManager<StoryManager>();

			effect_root_transform_ = story_manager_.effect_manager.effect_root;
			picture_root_transform_ = story_manager_.picture_manager.picture_root;

			// The choice and text-input controllers are set up before the base class initializes.
			choice_controller_.Initialize();
			text_input_system_.Initialize();

			base.Initialize();

			// マネージャの初期化よりこれを行わないといけないため、ここで行う.
			// ユーザ、非ユーザのスクリプトを再生する.
			story_manager_.Initialize(this);
		}

		public override IEnumerator SetupCoroutine()
		{
			// Both buttons are disabled for the whole setup, and nothing in this method re-enables
			// them.
			look_around_button.enabled_button = false;
			auto_button.enabled_button = false;

			// オートボタンなどが機能しないため、ローディングのマスクだけ解除する.
			GameSystem.scene_manager.ActiveLoadingIcon(false);
			loading_animation.Visible(this, true);
			loading_animation.visible_progress_icon = true;
			// Progress starts at 0 with the icon shown.
			loading_animation.progress_value = 0.0f;

			// キャラ選択用のスクロールを無効に.
			scroll.gameObject.SetActive(false);

			// ストーリーの初期のものであれば、ストーリーに戻るボタンは非表示.
			if(StoryManager.is_prologue || StoryManager.chapter_number == -1 || StoryManager.part_number == -1)
			{
				return_button.gameObject.SetActive(false);
			}

			select_character_id_ = 0;
			busy_character_select_ = false;

			// 途中復帰を記憶.
			int last_read_index = StoryExternalData.Instance.data.currentReadIndex;
			// Both values are read before the base setup coroutine runs and applied only after it
			// finishes, and the index is applied only when the force flag is set.
			bool last_force_index = StoryExternalData.Instance.data.forceReadIndex;

			// 基底のセットアップのコルーチン.
			yield return StartCoroutine(base.SetupCoroutine());

			// Once the base setup has finished, the return button is disabled and its object made
			// fully transparent.
			return_button.enabled_button = false;
			return_button_object.alpha = 0.0f;

			// 途中復帰の記憶をもとにストーリーに反映.
			if(last_force_index) 
			{
				text_window_.current_text_index = last_read_index; 
			}

			// チュートリアルの場合だけ.
			if(StoryManager.is_tutorial_book)
			{
				// For tutorial books, playback starts only after TutorialFinishAPI and then
				// TutorialFinishedAPI succeed, because the success callback of the second one is
				// SetupAutoPlayAdv.
				StartCoroutine(TutorialFinishAPI());
			}
			else
			{
				// 自動再生が動くようにする.
				SetupAutoPlayAdv();
			}
		}

		/// <summary>
		/// For a prologue played by a non-user script, the current text index is stored as the
		/// tutorial read index and the interrupted state is saved. The scene's cached references
		/// are then cleared before base.Final.
		/// </summary>
		public override void Final()
		{
			// 非ユーザーのストーリーならセーブ. 万が一、非ユーザのストーリーが終了したならやらない処理.
			if(StoryManager.is_prologue && lua_controller_.is_not_user)
			{
				// 途中セーブのため、ストーリー関連のセーブクラスへ格納.
				StoryManager.tutorial_mode_read_index = text_window_.current_text_index;

				story_manager_.SaveInterrupted();
			}

			dialog_ = null;
			auto_button_ = null;
			look_around_button_ = null;
			choice_controller_ = null;
			text_input_system_ = null;
			story_manager_ = null;
			charamake_state_ = null;
			effect_root_transform_ = null;
			picture_root_transform_ = null;
			backscroll_area_ = null;

			base.Final();
		}

		//!< 戻るボタン.
		protected override void OnReturnSceneButton(int flag)
		{
			// Special stories leave at once through ReturnScene(false), with no dialog and without
			// switching auto off.
			if(StoryManager.is_special_story)
			{
				ReturnScene(false);

				return;
			}

			// 戻るボタンタッチ時、オートは解除.
			auto_button_.SetState(0);

			string table_text = string.Empty;
			bool b;

			// Picks the dialog text. Tutorials get the interruption text and nothing is saved.
			// Other stories save the interrupted state first, and the result of SaveInterrupted
			// chooses between the overwrite text and the new-story text.
			if(StoryManager.is_tutorial_book)
			{
				// チュートリアルでは途中終了する旨をメッセージに.
				GameTextBank.TextTable text = GameTextBank.GameTextList.GetTable("Story", "INTERRUPTION_TUTORIAL");
				table_text = text.text;
			}
			else
			{
				b = story_manager_.SaveInterrupted();
				if(b)
				{
					// ストーリーに戻る場合.
					GameTextBank.TextTable text = GameTextBank.GameTextList.GetTable("Story", "INTERRUPTION_STORY_OVER_WRITE");
					table_text = text.text;
				}
				else
				{
					// 成長などの終了から戻る場合.
					GameTextBank.TextTable text = GameTextBank.GameTextList.GetTable("Story", "INTERRUPTION_STORY_NEW");
					table_text = text.text;
				}
			}

			// 表示.
			dialog_.SetDelegateYesButton(ReturnScene);
			dialog_.Open(table_text, DialogObject.DialogType.kDialogTypeYesOnly);
		}

		/// <summary>
		/// Passes false, so the part is treated as not finished and no read-completion request is
		/// sent.
		/// </summary>
		public override void ReturnScene()
		{
			GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
			ReturnScene(false);
		}

		//!< ストーリー処理が途中終了した場合に呼ばれる（終了やスキップではなく）.
		public override void OnEndThread()
		{
			// 次のシーンへ.
			ReturnScene(true);
		}

		//!< 文章を更新時に呼ばれる.
		public override void OnProcessWasTextDraw()
		{
			// 1文字ずれたり、テキストウィンドウの記録で表示位置が狂うのを修正.
			if(manager_.is_continue_skipping && !text_window_.seal_story_rate)
			{
				// While continue-skipping with the story rate not sealed, each text draw steps
				// continue_text_index back by one.
				story_manager_.continue_text_index -= 1;
			}
		}

		//!< スクロールの更新処理.
		protected override void UpdateScroll()
		{
			// After the base scroll update, the effect and picture roots follow the background's x
			// scaled by characters_distance_rate_, and their y and z are kept. For example, a
			// background at x = 200 with a rate of 0.5 puts both roots at x = 100.
			base.UpdateScroll();

			Vector3 pos = effect_root_transform_.localPosition;
			Vector3 back_pos = back_transform_.localPosition;
			pos.x = back_pos.x * characters_distance_rate_;
			effect_root_transform_.localPosition = pos;

			pos = picture_root_transform_.localPosition;
			pos.x = back_transform_.localPosition.x * characters_distance_rate_;
			picture_root_transform_.localPosition = pos;
		}

		//!< キャラ選択開始.
		public void StartSelectCharacter()
		{
			select_character_id_ = 0;	// 念のため.
			busy_character_select_ = true;
			// The scroll is shown so the target can be moved, and back-scroll taps go to
			// OnSelectCharacter until a pick succeeds.
			scroll.gameObject.SetActive(true);

			backscroll_area_.SetDelegate(OnSelectCharacter);	// キャラ選択時

			return;
		}

		//!< キャラ選択したとき.
		private void OnSelectCharacter(int f)
		{
			// The world-space tap is scaled by the inverse of this object's world x scale before
			// hit-testing. A lossy x scale of 2 halves the coordinates.
			Vector3 mouse_pos = main_camera.ScreenToWorldPoint(Input.mousePosition);
			float scale_coefficient = 1.0f / transform.lossyScale.x;	// スケール適用のためアッパーで敷いている上を取得したもの.

			{
				// Same target formula as UpdateCharacterSelect, so the character tinted white is
				// the one that can be picked.
				float target_pos_x = scroll.transform.localPosition.x * characters_distance_rate_ * -1.0f;

				AdvCharacter touch_character = GetTouchCharacter(mouse_pos * scale_coefficient);
				AdvCharacter near_character = FindNearCharacter(target_pos_x);

				// A pick needs a character under the tap that is also the one nearest the target
				// and lies strictly within select_character_range_ of it. Any other tap is ignored
				// and selection continues.
				if(touch_character != null && near_character != null)
				{
					if(touch_character == near_character)
					{
						float near_character_pos_x = near_character.transform.localPosition.x;
						if(Mathf.Abs(near_character_pos_x - target_pos_x) < select_character_range_)
						{
							select_character_id_ = touch_character.id;

							busy_character_select_ = false;

							// On success every character is reset to white, the scroll is hidden
							// and the tap delegate removed, which ends selection.
							foreach(Transform child in characters_root_transform)
							{
								AdvCharacter adv_character = child.GetComponent<AdvCharacter>();
								if(adv_character != null)
								{
									adv_character.SetColor(Color.white);
								}
							}

							scroll.gameObject.SetActive(false);

							backscroll_area_.SetDelegate(null);
						}
					}
				}
			}
		}

		//!< 自動再生するストーリーのセットアップ.
		private void SetupAutoPlayAdv()
		{
			int chapter_number = StoryManager.chapter_number;
			int part_number = StoryManager.part_number;

			// && binds tighter than ||, so a special story plays even when chapter or part is -1.
			// Otherwise both must be 0 or more, and when they are not, only the loading animation
			// is hidden and the screen faded in.
			bool skip_tutorial = chapter_number > -1 && part_number > -1 || StoryManager.is_special_story;

			if(skip_tutorial)
			{
				// Luaスクリプトを再生.
				lua_controller.PlayAdv(chapter_number, part_number);
			}
			else
			{
				// バトルでBGM停止になる場合があり、それに伴い非ユーザでも再生できないパターンもあるため、非ユーザずではなくここで.
				loading_animation.Visible(this, false);
				GameSystem.fade_controller.FadeIn(0, 0.0f, 0.3f);
			}
		}

		//!< シーンを戻る.
		public void ReturnScene(bool complete_part)
		{
			complete_part_ = complete_part;

			// The rest of the exit runs as a coroutine so that sound stops and server requests can
			// be awaited.
			StartCoroutine(OnReturnSceneCoroutine());
		}

		private IEnumerator OnReturnSceneCoroutine()
		{
			// BGM and ME are stopped and awaited before any request is sent.
			yield return story_manager_.sound_manager.StopBGM(0);
			yield return story_manager_.sound_manager.StopME(0);

			Academy.SpecialEvent.SpecialEventExternalData event_savedata = 
				Academy.SpecialEvent.SpecialEventExternalData.Instance;

			// プロローグ以外はストーリー終了時にデイリーミッションチェック.
			if(! StoryManager.is_prologue)
			{
				// Outside the prologue the screen is faded on and the loading depth lowered while
				// the daily-mission requests run one after another, then both are restored.
				GameSystem.fade_controller.FadeOn(0, 1.0f);
				loading_animation.SetDepth(0);

				if(! StoryManager.is_special_story)
				{
					// Regular stories send the request only when the episode status is 2. Special
					// stories send it only when the save already marks this part read, and for a
					// part that has just finished that mark is set later in this coroutine.
					if(story_manager.api_episode_data.status == 2)
					{
						yield return StartCoroutine(GameSystem.daily_print.PrintClearApi(39));
					}
				}
				else
				{
					if(event_savedata.IsReadEventStory(StoryManager.part_number))
					{
						yield return StartCoroutine(GameSystem.daily_print.PrintClearApi(39));
					}
				}

				// ストーリー読み返し機能を使ってストーリーを見た場合を判定.
				if(text_window_.back_log.daily_print_open_)
				{
					yield return StartCoroutine(GameSystem.daily_print.PrintClearApi(40));
				}

				// ストーリーの自動再生.
				if(auto_button_.daily_print_use_)
				{
					yield return StartCoroutine(GameSystem.daily_print.PrintClearApi(41));
				}

				// ストーリーの注視.
				if(look_around_button_.daily_print_use_)
				{
					yield return StartCoroutine(GameSystem.daily_print.PrintClearApi(42));
				}

				GameSystem.fade_controller.FadeOn(100, 1.0f);
				loading_animation.ResetDepth();
			}

			// 読了なら各種アレ.
			if(complete_part_)
			{
				// 特別ストーリーならここでストーリー完了
				if(StoryManager.is_special_story)
				{
					// A special story is marked read and saved locally, with no server call.
					event_savedata.SetReadEventStory(StoryManager.part_number);
					event_savedata.Save();

					GotoNextScene();
				}
				// プロローグ系はスキップするという暗黙の了解.
				else if(! StoryManager.is_prologue)
				{
					StartCoroutine(StoreReadCompleteAPI());
				}
				else
				{
					// A prologue with a non-user script just moves on. A user script first polls
					// each frame until the chapter list has entries, because StoreReadCompleteAPI
					// looks the chapter up in it.
					if(lua_controller_.is_not_user)
					{
						GotoNextScene();
					}
					else
					{
						StartCoroutine(StoryInfoAPI());
						while(AppGameData.temporary.story_chapter_info_list_.Count == 0)
						{
							yield return 0;
						}

						StartCoroutine(StoreReadCompleteAPI());
					}
				}
			}
			else
			{
				GotoNextScene();
			}
		}

		//!< 次のシーンへ.
		public override void GotoNextScene()
		{
			// The change is immediate only when the fade alpha is exactly 0.
			bool is_immediate = (GameSystem.fade_controller.FadeAlpha() == 0.0f) ? true : false;

			// 次のシーンへ.
			if(StoryManager.is_battle_encounter)
			{
				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ArcanaBattle, is_immediate);
			}
			else if(StoryManager.is_special_story)
			{
				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.SpecialEvent, is_immediate);
			}
			// 非ユーザなら.
			else if(StoryManager.is_prologue && lua_controller_.is_not_user)
			{
				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Title, is_immediate);
			}
			else if(StoryManager.is_prologue && ! lua_controller_.is_not_user)
			{
				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.MyRoom, is_immediate);
			}
			else if(!complete_part_ && StoryManager.return_interrupt > -1)
			{
				GameSystem.scene_manager.NextScene(StoryManager.return_interrupt, is_immediate);
			}
			else if(StoryManager.return_complete > -1)
			{
				GameSystem.scene_manager.NextScene(StoryManager.return_complete, is_immediate);
			}
			else
			{
				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.BookShelf, is_immediate);
			}
		}

		/// <summary>
		/// Runs after a successful read-completion post outside tutorial books. A part number equal
		/// to the chapter's story count means the last part was read. Otherwise storys[part_number]
		/// is checked; with three stories and part 2 just read, that is the third entry.
		/// </summary>
		private void CheckNextStory()
		{
			// 次のエピソードがオープンしているかどうかサーバーへリクエストして確認する.
			List<Chapter> list = AppGameData.temporary.story_chapter_info_list_;
			Chapter chapter = list.Find(p => p.chapterDisp == StoryManager.chapter_number);

			if(StoryManager.is_prologue)
			{
				// フロローグだったら何も聞かずに次へ
				GotoNextScene();
				return;
			}

			if(StoryManager.part_number == chapter.storys.Count)
			{
				Debug.LogFormat("Complete Read Chapter{0} {1}Parts.", StoryManager.chapter_number, chapter.storys.Count);
				GotoNextScene();	// ストーリー目録へ.
				return;
			}

			// A status of 0 leaves without asking.
			if(chapter.storys[StoryManager.part_number].status == 0)
			{
				Debug.Log("Next story is not open.");
				GotoNextScene();
				return;
			}

			// 画面を消す
			GameSystem.fade_controller.FadeOn(0, GameSystem.fade_controller.FadeAlpha());
			loading_animation.SetDepth(0);

			// 次のエピソードを即読みする？
			string table_text = GameTextBank.GameTextList.GetTable("Story", "CONTINUE_READ").text;

			GameSystem.popup_manager.SetPopup((int)Academy.Popup.PopupManager.PopupID.Default, new Vector2(500.0f, 300.0f), 
				true, true, table_text, OnCheckNextStoryOk, OnCheckNextStoryCancel, null, false, 501, OnCheckNextStoryClose);
		}

		//!< 次の話を読む:はい.
		private void OnCheckNextStoryOk(int f)
		{
			next_read_popup_result_ = true;
		}

		//!< 次の話を読む:いいえ.
		private void OnCheckNextStoryCancel(int f)
		{
			next_read_popup_result_ = false;
		}

		//!< 次の話を読む:閉じる終わり.
		private void OnCheckNextStoryClose(int f)
		{
			// Undoes the fade and depth change from CheckNextStory before acting on the answer.
			GameSystem.fade_controller.FadeOn(100, GameSystem.fade_controller.FadeAlpha());
			loading_animation.ResetDepth();

			if(next_read_popup_result_)
			{
				// Reloads the current scene with part_number + 1, so the next part plays in a
				// fresh story scene.
				StoryManager.SetStoryNumber(StoryManager.chapter_number, StoryManager.part_number+1);
				GameSystem.scene_manager.NextScene(GameSystem.scene_manager.current_scene_id);
			}
			else
			{
				GotoNextScene();
			}
		}

		/* API関連 */

		//!< 定期的に取得しているストーリー情報の取得.
		public IEnumerator StoryInfoAPI()
		{
			// 情報を取得済みならt終わり.
			if(AppGameData.temporary.story_chapter_info_list_.Count > 0)
			{
				yield break;
			}

			// ストーリー情報を取得.
			API.StoryInfoAPI api = new API.StoryInfoAPI(this);
			yield return StartCoroutine(api.RequestToPost()); 

			// エラーとなった場合はレスポンスデータが無いため、特別な処理を.
			int code = -1;
			if(api.data != null)
			{
				code = api.data.code;
			}
			else if(api.error_data != null)
			{
				code = api.error_data.code;
			}
			CheckAPIRequested(code, SecsessStoryInfoAPI, RetryStoryInfoAPI);
		}

		/// <summary>
		/// No step on success; OnReturnSceneCoroutine waits on the chapter list itself.
		/// </summary>
		private void SecsessStoryInfoAPI()
		{
		}

		/// <summary>
		/// The int argument is ignored, and the whole request is restarted.
		/// </summary>
		private void RetryStoryInfoAPI(int f)
		{
			StartCoroutine(StoryInfoAPI());
		}

		//!< チュートリアルの開始段階で呼ばれる.
		private IEnumerator TutorialFinishAPI()
		{
			// Posts the tutorial story id. On success TutorialFinishedAPI follows, and a retry
			// resends this post.
			API.TutorialFinishAPI api = new API.TutorialFinishAPI(this);
			API.TutorialFinishAPI.PostParam data = new API.TutorialFinishAPI.PostParam();

			data.tutorialId = story_manager_.api_episode_data.id;	// チュートリアルのストーリー固有のid.

			// 引数型が異なるので文法の問題でセットしている.
			api.SetPostParam(data);

			yield return StartCoroutine(api.RequestToPost());

			// エラーとなった場合はレスポンスデータが無いため、特別な処理を.
			int code = -1;
			if(api.data != null)
			{
				code = api.data.code;
			}
			else if(api.error_data != null)
			{
				code = api.error_data.code;
			}
			CheckAPIRequested(code, SecsessTutorialFinishAPI, RetryTutorialFinishAPI);
	
		}

		//!< チュートリアルの開始段階で呼ばれる.
		private void SecsessTutorialFinishAPI()
		{
			StartCoroutine(TutorialFinishedAPI());
		}

		//!< チュートリアルの開始段階で呼ばれる.
		private void RetryTutorialFinishAPI(int f)
		{
			StartCoroutine(TutorialFinishAPI());
		}
		
		//!< チュートリアルの終了段階で呼ばれる.
		private IEnumerator TutorialFinishedAPI()
		{
			API.TutorialFinishedAPI api = new API.TutorialFinishedAPI(this);
			yield return StartCoroutine(api.RequestToPost());

			// エラーとなった場合はレスポンスデータが無いため、特別な処理を.
			int code = -1;
			if(api.data != null)
			{
				code = api.data.code;
			}
			else if(api.error_data != null)
			{
				code = api.error_data.code;
			}
			CheckAPIRequested(code, SetupAutoPlayAdv, RetryTutorialFinishedAPI);	// 成功でストーリー開始.
		}

		//!< チュートリアルの終了段階で呼ばれる.
		private void RetryTutorialFinishedAPI(int f)
		{
			StartCoroutine(TutorialFinishedAPI());
		}


		//!< ストーリーを読んだらAPIを呼ぶ.
		private IEnumerator StoreReadCompleteAPI()
		{
			// Sends the chapter id found by display number and the id of the story whose id equals
			// part_number. On success tutorial books go to GotoNextScene and other stories to
			// CheckNextStory, and a retry restarts this coroutine.
			API.StoreReadCompleteAPI api = new API.StoreReadCompleteAPI(this);
			API.StoreReadCompleteAPI.PostData data = new API.StoreReadCompleteAPI.PostData();

			List<Chapter> list = AppGameData.temporary.story_chapter_info_list_;
			Chapter chapter = list.Find(p => p.chapterDisp == StoryManager.chapter_number);
			data.chapter = chapter.id;
			data.story = chapter.storys.Find(p => p.id == StoryManager.part_number).id;

			api.SetPostParam(data);

			yield return StartCoroutine(api.RequestToPost());

			// エラーとなった場合はレスポンスデータが無いため、特別な処理を.
			int code = -1;
			if(api.data != null)
			{
				code = api.data.code;
			}
			else if(api.error_data != null)
			{
				code = api.error_data.code;
			}

			// リクエストが成功した場合の挙動.
			if(StoryManager.is_tutorial_book)
			{
				CheckAPIRequested(code, GotoNextScene, RetryStoreReadCompleteAPI);	// 成功
			}
			else
			{
				CheckAPIRequested(code, CheckNextStory, RetryStoreReadCompleteAPI);	// 成功
			}
		}

		//!< 再試行.
		private void RetryStoreReadCompleteAPI(int f)
		{
			StartCoroutine(StoreReadCompleteAPI());
		}

		//!< 文字の入力をJavaScriptのアラートフォームで行う時.
		public IEnumerator StoryAnswerAPI(int question, string input_answer, Action<int, int> callback)
		{
			// Posts the question number and the typed answer. Unlike the other requests, a failure
			// is not retried but reported to the callback.
			API.StoryAnswerAPI api = new API.StoryAnswerAPI(this);
			API.StoryAnswerAPI.PostData data = new API.StoryAnswerAPI.PostData();

			// 受け渡しパラメータ.
			List<Chapter> list = AppGameData.temporary.story_chapter_info_list_;
			Chapter chapter = list.Find(p => p.chapterDisp == StoryManager.chapter_number);
			data.chapter = (uint)chapter.id;
			data.story = (uint)chapter.storys.Find(p => p.id == StoryManager.part_number).id;
			data.question = (uint)question;
			data.answer = input_answer;

			api.SetPostParam(data);

			yield return StartCoroutine(api.RequestToPost());

			// エラーとなった場合はレスポンスデータが無いため、特別な処理を.
			int code = -1;
			if(api.data != null)
			{
				code = api.data.code;
			}
			else if(api.error_data != null)
			{
				code = api.error_data.code;
			}

			// 非同期.
			bool is_busy = true;
			bool is_api_success = false;

			// リクエストが成功した場合の挙動.
			CheckAPIRequested(code,
				() =>
				{
					is_api_success = true;
					is_busy = false;
				},
				(int f) =>
				{
					is_api_success = false;
					is_busy = false;
				}
			);

			while(is_busy)
			{
				yield return 0;
			}

			// retが本来はuint.
			callback(code, is_api_success ? (int)api.data.response : -999);
		}

		//!< 更新.
		protected override void Update()
		{
			base.Update();
	
			// Selection tinting runs after the base update each frame.
			UpdateCharacterSelect();
		}

		//!< キャラ選択の更新処理.
		private void UpdateCharacterSelect()
		{
			// During selection each frame, the character nearest the target is white if within
			// range and every other character is gray, so only a selectable one stands out.
			if(! busy_character_select_)
			{
				return;
			}

			// ここをstory用に変更.
			float target_pos_x = scroll.transform.localPosition.x * characters_distance_rate_ * -1.0f;
			AdvCharacter near_character = FindNearCharacter(target_pos_x);
			foreach(Transform child in characters_root_transform)
			{
				AdvCharacter adv_character = child.GetComponent<AdvCharacter>();
				if(adv_character != null)
				{
					float pos_x = adv_character.transform.localPosition.x;
					if(adv_character == near_character && Mathf.Abs(pos_x - target_pos_x) < select_character_range_)
					{
						adv_character.SetColor(Color.white);
					}
					else
					{
						adv_character.SetColor(Color.gray);
					}
				}
			}
		}
	} // class StoryController.
} // namespace Story.
