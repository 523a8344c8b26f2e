/*
 * Runs the story's novel part by playing Lua scripts on the LuaThreadController base, and gives
 * those scripts methods for characters, fades, screen scrolling, shakes, choices, text input and
 * battle setup. Initialize must run first to wire the scene controller, managers and fade
 * controller. SetupCoroutine then starts the base and waits until the root Lua file has run
 * (is_completed). PlayAdv requests the episode's download list; its callback builds the script
 * path, PlayLuaCoroutine loads the encrypted text, and OnPlayAdvCoroutineComplete cleans it, picks
 * the player's gender text and counts taps before starting the Lua thread. While skipping
 * continues, most methods skip visual work and replay stored choice and input results instead of
 * waiting on the UI.
 */
using System;
using NLua;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Academy.Story.BaseClass;
using Story = Academy.Story;

namespace Academy
{
	namespace Story
	{
		/// <summary>
		/// ノベルパートのLuaController
		/// </summary>
		public class AdvLuaController : LuaThreadController
		{
			/// <summary>
			/// 演出用ストーリー倍速解除正規表現
			/// </summary>
			private const string story_rate_fmt_ = @"Adv:SetSealStoryRate\(\s?true\s?\)(?<seal>.+?)Adv:SetSealStoryRate\(\s?false\s?\)";
			[SerializeField] private AdvCharacter character_prefab_ = null;			//キャラクタープレハブ
			[SerializeField] private TextWindow text_window_ = null;
			[SerializeField] private StoryShakeObject screen_shake_ = null;
			[SerializeField] private Academy.CustomShader.MonoToneEffect monotone_effect_ = null;
			[SerializeField] private StoryChoiceController choice_controller_ = null;
			[SerializeField] private DialogObject dialog_ = null;
			[SerializeField] private StoryColliderEnabled collider_enabled_ = null;
			private StoryController	story_ctrl_ = null;
			private StoryManager	story_manager_ = null;
			private Academy.UI.FadeController fade_controller_ = null;
			private string playing_lua_path_ = null;
			private object[] lua_arguments_	 = null;
			/// <summary>
			/// Matches, lazily and across lines (Singleline), each span from
			/// Adv:SetSealStoryRate(true) to Adv:SetSealStoryRate(false), so taps inside those
			/// spans are left out of the tap count.
			/// </summary>
			private Regex regex_story_rate_ = new Regex(story_rate_fmt_, RegexOptions.Singleline);
			/// <summary>
			/// Matches male-only text written as &lt;1:...&gt;; the text group must end with a
			/// character that is not an ASCII letter, so "&lt;1:Hello!&gt;" matches with text
			/// "Hello!".
			/// </summary>
			private Regex regex_male_ = new Regex(@"<(?<sex>1):(?<text>.+?[^a-zA-Z])>", RegexOptions.Singleline);
			private Regex regex_female_ = new Regex(@"<(?<sex>2):(?<text>.+?[^a-zA-Z])>", RegexOptions.Singleline);
			/// <summary>
			/// Without Singleline, "." stops at a newline, so this removes from "--" to the end of
			/// that line only.
			/// </summary>
			private Regex regex_comment_single_ = new Regex(@"--.*"); //シングルラインコメントアウト
			/// <summary>
			/// Needs a closing "--]]"; it runs before the single-line regex, which would otherwise
			/// cut the "--[[" line and leave the block body in place.
			/// </summary>
			private Regex regex_comment_multi_ = new Regex(@"--\[\[.+?--\]\]", RegexOptions.Singleline); //マルチラインコメントアウト
			/// <summary>
			/// Count of &lt;tap&gt; tags outside sealed spans in the current script; it is the
			/// denominator of the skip-seek percentage.
			/// </summary>
			private int max_tap_counter_ = 0;
			/// <summary>
			/// -1 while the battle confirmation dialog is open, 1 after Yes, 0 after No; only 0
			/// cancels the battle.
			/// </summary>
			private int dialog_result_ = 0;
			/// <summary>
			/// 0 while battle setup is pending, 1 once enemy data is loaded and the scene return
			/// has started, 2 when skipping has reached the battle resume point, -1 when no battle
			/// is entered.
			/// </summary>
			private int battle_status_ = 0;
			/// <summary>
			/// Set only when InitLua runs the adv root file successfully; is_completed needs it
			/// together with the base's root flag.
			/// </summary>
			private bool adv_init_ = false;
			/// <summary>
			/// The one running auto-loop scroll; every starter stops the previous one, and the
			/// loops treat null here as their signal to exit.
			/// </summary>
			private IEnumerator auto_scroll_function_ = null;
			/// <summary>
			/// Characters made by CreateCharacter; checked for busy in is_ready_other_action and
			/// destroyed in Final.
			/// </summary>
			private List<AdvCharacter> character_list_ = null;

			/// <summary>
			/// Set by Initialize and returned by GetInstance; Final clears it only when it still
			/// points at this object.
			/// </summary>
			private static AdvLuaController instance_ = null;

			public bool	is_completed      { get { return this.is_complete_lua_root && this.adv_init_; } }
			public string playing_lua_path  { get { return this.playing_lua_path_; } }
			public Transform transform_ 	{ get; private set; }
			public int	max_tap_counter		{ get { return this.max_tap_counter_; } }
			public StorySceneControllerBase scene_controller_ { get; private set; }
			public StoryManagerBase manager_ { get; private set; }
			public float scroll_target_x	{ get { return this.scene_controller_.scroll_target_x; } }
			public bool	scroll_center		{ get { return this.scene_controller_.scroll_center; } }
			public bool is_not_user			{ get { return GameSystem.user.parameter.user_id == -1; } }
			public bool is_tutorial_mode	{ get { return StoryManager.is_prologue; } }
			/// <summary>
			/// A sex value of 1 selects the &lt;1:...&gt; text in OnPlayAdvCoroutineComplete; any
			/// other value selects &lt;2:...&gt;.
			/// </summary>
			public bool is_player_male      { get { return GameSystem.user.parameter.sex == 1; } }
			public bool is_continue_skipping { get { return manager_.is_continue_skipping; } }
			public bool shaking				{ get { return this.screen_shake_.is_shake; } }

			public bool scrolling
			{
				// While an auto-loop scroll is running this is false, so an endless loop never
				// counts as scrolling.
				get { return this.scene_controller_.scrolling && this.auto_scroll_function_ == null; }
			}

			/// <summary>
			/// episodeデータがあり、既読済み状態か
			/// </summary>
			public bool is_completed_reading
			{
				get
				{
					// Missing episode data counts as unread; only status 2 counts as read.
					var episode = this.story_manager_.api_episode_data;
					return
						episode != null &&
						episode.status == 2;
				}
			}

			public int select_character_id { get { return this.story_ctrl_.select_character_id; } }
			public int battle_status       { get { return this.battle_status_; } }
			public string input_text       { get { return this.story_ctrl_.text_input_system.prev_input_text; } }

			/// <summary>
			/// スクロール等のオブジェクトが全て待機中か
			/// </summary>
			public bool is_ready_other_action
			{
				get
				{
					// Not ready unless a script is playing and every created character is idle; a
					// null or empty list counts as idle.
					if (!this.is_playing) return false;
					if (this.character_list_ != null && this.character_list_.Count > 0)
					{
						if (!this.character_list_.TrueForAll(p => !p.busy))
						{
							return false;
						}
					}
					return true;
				}
			}
			
			/// <summary>
			/// テキストウィンドウ取得
			/// </summary>
			public TextWindow text_window
			{
				get { return this.text_window_; }
			}

			/// <summary>
			/// 背景オブジェクト
			/// </summary>
			public AdvBackground background
			{
				get { return this.scene_controller_.background; }
			}

			/// <summary>
			/// サウンドマネージャ
			/// </summary>
			public StorySoundManager sound_manager
			{
				get { return this.manager_.sound_manager; }
			}

			/// <summary>
			/// Choicesコントローラ取得
			/// </summary>
			public StoryChoiceController choice_controller
			{
				get { return this.choice_controller_; }
			}

			/// <summary>
			/// 戦闘がセットされた際に実行する処理
			/// </summary>
			public void SetupEncounter()
			{
				// Reset to 0 first so a script polling battle_status sees "pending" until the
				// coroutine settles on 1, 2 or -1.
				this.battle_status_ = 0;
				StartCoroutine(SetupEncounterCoroutine());
			}

			/// <summary>
			/// Outside skipping it may ask for confirmation, then saves the interruption and loads
			/// enemy data. While skipping back from a battle it reports the resume point with 2;
			/// any other skip case gives -1.
			/// </summary>
			private IEnumerator SetupEncounterCoroutine()
			{
				// 倍速スキップでなければ戦闘開始メッセージダイアログの表示
				if (!this.manager_.is_continue_skipping)
				{
					if (this.is_completed_reading)
					{
						// Yes sets 1, and closing the dialog any other way leaves -1; only an
						// explicit No (0) cancels below.
						this.dialog_result_ = -1;
						var text = GameTextBank.GameTextList.GetTable("Story", "READ_COMPLETED_BEFORE_BATTLE").text;
						this.dialog_.SetDelegateYesButton(this.OnScriptDialogYes);
						this.dialog_.SetDelegateNoButton(this.OnScriptDialogNo);
						this.dialog_.Open(text, DialogObject.DialogType.kDialogTypeYesAndNo);
						while (this.dialog_.is_open) yield return 0;

						// キャンセル処理
						if (this.dialog_result_ == 0)
						{
							// 黒で背景を戻す
							GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
							this.battle_status_ = -1;
							yield break;
						}
					}

					// The index moves one step before SaveInterruptedForBattle, so the saved
					// position is past the current tag.
					this.text_window_.current_text_index += 1;
					this.story_manager_.SaveInterruptedForBattle();

					// battle_status_ stays 0 until LoadStoryEnemyData succeeds and sets 1.
					StartCoroutine(this.LoadStoryEnemyData());
					yield break;
				}

				// 戦闘から戻ってきた際の再度のプレイ時
				if (AppGameData.temporary.is_from_battle_in_story_)
				{
					// When a stored interrupted index exists and continue_text_index is 1, status
					// 2 marks the resume point; clearing continue_text_index makes this happen
					// only once.
					var read_index = StoryManager.interrupted_battle_read_index_;
					// 倍速の状態で該当のためのタグまで進む
					if (read_index > 0 && this.story_manager_.continue_text_index == 1)
					{
						this.battle_status_ = 2;
						this.story_manager_.continue_text_index = 0;
						yield break;
					}
				}

				this.battle_status_ = -1;
			}

			private void OnScriptDialogYes()
			{
				this.dialog_result_ = 1;
			}

			private void OnScriptDialogNo()
			{
				this.dialog_result_ = 0;
				// Only No resets the dialog collider; Yes just records the result.
				this.dialog_.ResetCollider();
			}

			/// <summary>
			/// ストーリーに使用する敵データのロード
			/// </summary>
			/// <returns></returns>
			private IEnumerator LoadStoryEnemyData()
			{
				var api_episode_data = this.story_manager_.api_episode_data;
				if (api_episode_data != null)
				{
					// On a nonzero error code a popup offers retry, which restarts this coroutine;
					// battle_status_ stays 0 until a load succeeds.
					var coroutine = GameSystem.arcana_manager.LoadStoryEnemyData(api_episode_data.storyId);
					yield return StartCoroutine(coroutine);

					var error_code = GameSystem.arcana_manager.error_code;
					if (error_code != 0)
					{
						API.ErrorCodeList.ErrorCodePopup(
							error_code,
							501,
							null,
							this.RetryLoadStoryEnemyData,
							100,
							null
						);
						yield break;
					}
				}
				// Also reached when there is no episode data, so a battle starts without loading
				// enemies in that case.
				this.battle_status_ = 1;
				this.story_ctrl_.ReturnScene(false);
			}

			private void RetryLoadStoryEnemyData(int f)
			{
				StartCoroutine(this.LoadStoryEnemyData());
			}

			public void StartSelectCharacter()
			{
				this.story_ctrl_.StartSelectCharacter();
			}

			/// <summary>
			/// 文字入力モード開始
			/// </summary>
			/// <param name="question"></param>
			public void ActiveTextInputSystem(int question_id, string question)
			{
				// While skipping, the input UI never opens, and results come from
				// story_manager_.input_list instead.
				if(!this.is_continue_skipping) this.story_ctrl_.text_input_system.ActiveInput(question_id,question,true);
			}

			/// <summary>
			/// ビジーフラグ
			/// </summary>
			/// <returns></returns>
			public bool IsBusyTextInputSystem()
			{
				// Always false while skipping, so a script waiting on input moves on at once.
				return !this.is_continue_skipping && this.story_ctrl_.text_input_system.is_busy;
			}

			/// <summary>
			/// 成功失敗を問わずして入力結果を表示用テキストへ設定
			/// </summary>
			/// <returns></returns>
			public string GetTextInputResult()
			{
				string text = string.Empty;
				if (!this.is_continue_skipping)
				{
					text = this.story_ctrl_.text_input_system.prev_input_text;
				}
				else
				{
					// This read does not advance continue_input_index; IsSuccessTextInputSystem
					// does, so for each input this method must be called before
					// IsSuccessTextInputSystem.
					text = this.story_manager_.input_list[this.story_manager_.continue_input_index].text;
				}
				// The replace string is set in both modes, so the window shows the same text live
				// and during skip.
				this.text_window_.SetReplaceString(text);
				return text;
			}


			/// <summary>
			/// 入力コードが合ってるか
			/// </summary>
			/// <returns></returns>
			public bool IsSuccessTextInputSystem()
			{
				if (!this.is_continue_skipping)
				{
					return this.story_ctrl_.text_input_system.success;
				}
				else
				{
					// Reads and consumes one stored input entry, moving on to the next input for
					// the following call.
					var ret = this.story_manager_.input_list[this.story_manager_.continue_input_index].sucsess;
					this.story_manager_.continue_input_index++;
					return ret;
				}
			}

			/// <summary>
			/// 選択結果IDの取得
			/// </summary>
			/// <returns></returns>
			public int GetChoiceResult()
			{
				if (!this.is_continue_skipping)
				{
					return this.choice_controller_.result_id;
				}
				else
				{
					// Each call during skip consumes the next stored choice, so calls must come in
					// the same order as the original choices.
					var ret = this.story_manager_.select_list[this.story_manager_.continue_choice_index];
					this.story_manager_.continue_choice_index++;
					return ret;
				}
			}

			/// <summary>キャラメイクへ遷移する（非ユーザーのプロローグの既読位置は StoryController.Final が保存し、キャラメイクの終わりにストーリーへ戻る）</summary>
			public void CreateCharaMakeSystem()
			{
				// Stays true until DeleteCharaMakeSystem clears it; scripts poll
				// IsBusyCharaMakeSystem while the scene changes.
				is_chara_make_ = true;
				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.CharacterMakeing);
			}

			public void DeleteCharaMakeSystem() { is_chara_make_ = false; }

			///<summary>キャラメイク中（シーンが切り替わるまで）</summary>
			public bool IsBusyCharaMakeSystem() { return is_chara_make_; }

			private bool is_chara_make_ = false;

			public void OpenTodayPrint()
			{
				if (!this.manager_.is_continue_skipping)
				{
					// 本日の学園新聞遷移中に、[ X ] やAndroid のメニューキーからのアプリ終了処理を受け付けないように
					this.collider_enabled_.Save(false);
					// The collider state saved above is restored by IsBusyTodayPrint once the
					// print reports it has ended.
					StartCoroutine(GameSystem.daily_print.OpenPrint(false,true));
				}
			}

			public bool IsBusyTodayPrint()
			{
				if (!this.manager_.is_continue_skipping)
				{
					// isEnd is true while the print is still open, despite its name; every poll
					// after the end calls Load and returns false.
					bool isEnd = !GameSystem.daily_print.is_end;
					if (!isEnd)
					{
						// 終了したら戻してあげる
						this.collider_enabled_.Load();
					}
					return isEnd;
				}
				return false;
			}

			public void SetVisibleLookAroundButton(bool visible)
			{
			}

			/// <summary>
			/// キャラクター作成
			/// </summary>
			/// <param name="character_name"></param>
			/// <param name="id"></param>
			/// <param name="init_visible"></param>
			/// <returns></returns>
			public AdvCharacter CreateCharacter(string character_name,int id,bool init_visible)
			{
				// The clone is parented under the characters root with a reset local transform, so
				// its position is relative to that root; it is listed for busy checks and for
				// destruction in Final.
				var character = Instantiate(this.character_prefab_) as AdvCharacter;
				character.name				= character_name;				
				character.id 				= id;
				character.scene_controller 	= scene_controller_;

				var character_transform = character.transform;
				character_transform.parent = this.scene_controller_.characters_root_transform;
				character_transform.localPosition = Vector3.zero;
				character_transform.localRotation = Quaternion.identity;
				character_transform.localScale	  = Vector3.one;
				
				character.LoadSprite(character_name,id,init_visible);
				this.character_list_.Add(character);
				return character;
			}
			
			/// <summary>
			/// シーンフェードイン
			/// </summary>
			/// <param name="color"></param>
			/// <param name="fade_time"></param>
			public void FadeIn(Color color, float fade_time)
			{
				if (!this.manager_.is_continue_skipping)
				{
					this.scene_controller_.loading_animation.Visible(this, false); // 「読み込み中...」アニメーション表示を 非表示に
					this.fade_controller_.FadeIn(0, 0.0f, fade_time, color, false);
					// FadeInCoroutine waits for the fade to end, then re-enables the buttons and
					// restores the colliders that FadeOut saved.
					StartCoroutine(this.FadeInCoroutine());
				}
			}
			
			/// <summary>
			/// シーンフェードアウト
			/// </summary>
			/// <param name="color"></param>
			/// <param name="fade_time"></param>
			public void FadeOut(Color color, float fade_time)
			{
				if(!this.manager_.is_continue_skipping)
				{
					// [ X ] やAndroid のメニューキー、などからのアプリ終了処理を受け付けないように
					this.collider_enabled_.Save(false);
					// The colliders stay disabled until a later FadeIn's coroutine calls Load.
					this.fade_controller_.FadeOut(0, 1.0f, fade_time, color);
				}
			}
			
			public bool	IsFade()
			{
				return this.fade_controller_.IsFade();
			}

			private IEnumerator FadeInCoroutine()
			{
				while(this.fade_controller_.IsFade()) yield return 0;
				// The return button works only when its sprite is fully opaque; look-around is
				// touchable only when the view is not sealed and the text window is ready.
				this.story_ctrl_.return_button.enabled_button	= this.story_ctrl_.return_button_object.sprite_alpha == 1.0f;
				this.story_ctrl_.look_around_button.SetTouchable(this.text_window.seal_view_mode == false && true == this.text_window.is_ready_other_action);
				this.story_ctrl_.auto_button.enabled_button		= true;
				this.collider_enabled_.Load();
			}

			/// <summary>
			/// 画面揺れ
			/// </summary>
			/// <param name="shake_type"></param>
			/// <param name="shake_power"></param>
			/// <param name="shake_time"></param>
			public void ShakeAll(int shake_type,float shake_power,float shake_time)
			{
				if (!this.manager_.is_continue_skipping)
				{
					// Lua passes a plain number, which is cast to StoryShakeObject.ShakeType here.
					this.screen_shake_.ShakeStart((StoryShakeObject.ShakeType)shake_type, shake_power, shake_time);
				}
			}

			/// <summary>
			/// カメラエフェクト操作
			/// </summary>
			/// <param name="enable"></param>
			public void EnableMonoTone(bool enable)
			{
			}

			public void EnableSepiaTone(bool enable)
			{
			}
			
			/// <summary>
			/// エフェクト作成
			/// </summary>
			/// <param name="effect_name"></param>
			/// <returns></returns>
			public StoryEffectObject CreateEffect(string effect_name)
			{
				return this.story_manager_.effect_manager.CreateEffect(effect_name);
			}

			#region ピクチャ操作

			/// <summary>
			/// ピクチャ作成
			/// </summary>
			/// <param name="picture_name"></param>
			public AdvPictureObject CreatePicture(string picture_name)
			{
				return this.story_manager_.picture_manager.CreatePicture(picture_name);
			}
			#endregion

			/// <summary>
			/// レンズ位置を操作
			/// </summary>
			/// <param name="character_id">フォーカスするキャラクターバンク番号</param>
			/// <param name="time"></param>
			/// <param name="center"></param>
			public void ScrollToCharacter(int character_id,float time,bool center,float adjust_x)
			{
				// An unknown id returns without scrolling and leaves the attention id unchanged.
				var character = this.scene_controller_.FindCharacter(character_id);
				if (character == null) {
					return;
				}
				var character_x = character.transform.localPosition.x;

				this.ScrollToPositionX(character_x, time, center, adjust_x);
				// Set after ScrollToPositionX, which clears the attention id to -1, so this order
				// keeps the character as the focus.
				this.scene_controller_.attention_character_id = character_id;
			}

			public void ScrollToPositionX(float position_x, float time, bool center, float adjust_x)
			{
				this.scene_controller_.attention_character_id = -1;
				// adjust_x shifts the target, and curve level -5 is always used for this kind of
				// scroll.
				this.ScrollToFree(position_x + adjust_x, time, center, -5);
			}

			public void ScrollToFree(float position_x, float time, bool center, int curve_level)
			{
				// Stops any auto-loop first so it cannot issue a new ScrollTo that overrides this
				// one.
				if (this.auto_scroll_function_ != null)
				{
					this.StopCoroutine(this.auto_scroll_function_);
					this.auto_scroll_function_ = null;
				}
				this.scene_controller_.ScrollTo(position_x, time, center, curve_level);
			}

			/// <summary>
			/// 自動追尾（単位：グローバル座標）
			/// </summary>
			/// <param name="amount_x"></param>
			/// <param name="interval_time"></param>
			public void SetAutoLoopScroll(float amount_x, float interval_time)
			{
				this.scene_controller_.attention_character_id = -1;
				if (this.auto_scroll_function_ != null)
				{
					this.StopCoroutine(this.auto_scroll_function_);
					this.auto_scroll_function_ = null;
				}
				this.auto_scroll_function_ = this.AutoLoopScrollCoroutine(amount_x, interval_time);
				this.StartCoroutine(this.auto_scroll_function_);
			}

			/// <summary>
			/// Moves the scroll out to base+amount, then swings between base-amount and base+amount
			/// with twice the time for twice the distance. Example: amount 100, interval 1 goes to
			/// base+100 in 1 s, then to base-100 in 2 s, back in 2 s, and so on.
			/// </summary>
			private IEnumerator AutoLoopScrollCoroutine(float amount_x, float interval_time)
			{
				const float rate = 0.75f;
				// Turns the current scroll position back into a target coordinate by dividing by
				// -0.75; a local x of -150 gives base_x 200.
				float base_x = this.scene_controller_.scroll.transform.localPosition.x / -rate;

				this.scene_controller_.ScrollTo(base_x + amount_x, interval_time, true, -7);
				while (this.scene_controller_.scrolling)
				{
					if (this.auto_scroll_function_ == null)
					{
						yield break;
					}
					yield return null;
				}
				while (this.auto_scroll_function_ != null)
				{
					this.scene_controller_.ScrollTo(base_x - amount_x, interval_time * 2, true, -7);
					if (this.scene_controller_.scrolling)
					{
						while (this.scene_controller_.scrolling)
						{
							if (this.auto_scroll_function_ == null)
							{
								yield break;
							}
							yield return null;
						}
					}
					else
					{
						// If no scroll was started, one frame is yielded so the loop never repeats
						// within a single frame.
						yield return null;
					}
					this.scene_controller_.ScrollTo(base_x + amount_x, interval_time * 2, true, -7);
					if (this.scene_controller_.scrolling)
					{
						while (this.scene_controller_.scrolling)
						{
							if (this.auto_scroll_function_ == null)
							{
								yield break;
							}
							yield return null;
						}
					}
					else
					{
						yield return null;
					}
				}
			}

			// 指定座標の間を往復移動
			public void SetAutoLoopScroll(float from_x, float to_x, float interval_time)
			{
				this.scene_controller_.attention_character_id = -1;
				if (this.auto_scroll_function_ != null)
				{
					this.StopCoroutine(this.auto_scroll_function_);
					this.auto_scroll_function_ = null;
				}
				this.auto_scroll_function_ = this.AutoLoopScrollCoroutine(from_x, to_x, interval_time);
				this.StartCoroutine(this.auto_scroll_function_);
			}

			private IEnumerator AutoLoopScrollCoroutine(float from_x, float to_x, float interval_time)
			{
				// Jumps to from_x at once with zero time and waits a frame, then swings to_x and
				// back, each leg taking interval_time.
				this.scene_controller_.ScrollTo(from_x, 0.0f, true, 0);
				yield return null;

				while (this.auto_scroll_function_ != null)
				{
					this.scene_controller_.ScrollTo(to_x, interval_time, true, -7);
					while (this.scene_controller_.scrolling)
					{
						if (this.auto_scroll_function_ == null)
						{
							yield break;
						}
						yield return null;
					}
					yield return null;
					this.scene_controller_.ScrollTo(from_x, interval_time, true, -7);
					while (this.scene_controller_.scrolling)
					{
						if (this.auto_scroll_function_ == null)
						{
							yield break;
						}
						yield return null;
					}
					yield return null;
				}
			}

			/// <summary>
			/// ノベル再生
			/// </summary>
			/// <param name="chapter"></param>
			/// <param name="part"></param>
			public void PlayAdv(int chapter,int part)
			{
				// Passing true makes OnLoadLua the DownloadList callback, so the script plays
				// after the list is handled.
				StartCoroutine(PreLoadStoryResouces(chapter, part, true));
			}

			/// <summary>
			/// リソースを予めダウンロード
			/// </summary>
			/// <param name="chapter"></param>
			/// <param name="part"></param>
			/// <returns></returns>
			private IEnumerator PreLoadStoryResouces(int chapter, int part, bool load_lua)
			{
				string file_name = string.Empty;
				if (!StoryManager.is_special_story)
				{
					// Chapter 3, part 12 gives "story_03-12"; special stories use "special_12",
					// and chapter is not used.
					file_name = string.Format("story_{0:00}-{1:00}", chapter, part);
					yield return StartCoroutine(
						this.manager_.DownloadList(
							file_name,
							load_lua ? this.OnLoadLua(chapter, part) : null
						)
					);
				}
				else
				{
					file_name = string.Format("special_{0:00}", part);
					yield return StartCoroutine(
						this.manager_.DownloadList(
							file_name,
							load_lua ? this.OnLoadLua(chapter, part) : null
						)
					);
				}
			}

			/// <summary>
			/// Lua読み込み完了後処理
			/// </summary>
			/// <param name="chapter"></param>
			/// <param name="part"></param>
			/// <returns></returns>
			private IEnumerator OnLoadLua(int chapter, int part)
			{
				var in_directory_path = CRI.BindModule.installTargetPath;
				var in_root_path = "story/event";				

				this.story_ctrl_.loading_animation.visible_progress_icon = false; // 小クルックル非表示
				
				yield return 0;

				string lua_path = string.Empty;
				if (!StoryManager.is_special_story)
				{
					// Chapter 3, part 12 gives "story/event/03/story_event_03_12.lua"; a special
					// story gives "story/event/SP/special_event_12.lua".
					lua_path = System.IO.Path.Combine(in_root_path, string.Format(event_filepath_, chapter, part));
				}
				else
				{
					lua_path = System.IO.Path.Combine(in_root_path, string.Format(special_filepath_, part));
				}
				
				// Path.Combine can insert backslashes on Windows, so they are turned into forward
				// slashes for the loader.
				lua_path = lua_path.Replace(@"\", "/");

				// 再生
				this.PlayLua(in_directory_path, lua_path, chapter, part);
			}
			
			/// <summary>
			/// Luaの再生
			/// </summary>
			/// <param name="script_path"></param>
			/// <param name="arguments"></param>
			public void PlayLua(string in_directory_path, string lua_path,params object[] arguments)
			{
				StartCoroutine(PlayLuaCoroutine(in_directory_path,lua_path,arguments));
			}
			
			/// <summary>
			/// Lua再生コルーチン
			/// </summary>
			/// <param name="script_path"></param>
			/// <param name="arguments"></param>
			/// <returns></returns>
			private IEnumerator PlayLuaCoroutine(string in_directory_path,string lua_path,params object[] arguments)
			{						
				while(!this.is_completed) yield return 0;
				
				// 再生処理が終わるまで待機
				while(this.playing_lua_path_ != string.Empty)
				{
					// Waits until the root Lua file is ready, then until the previous script ends;
					// OnEndThread sets the path back to empty, so only one script plays at a time.
					yield return 0;
				}

				// Stored before the asynchronous load because the completion callback reads
				// lua_arguments_.
				this.playing_lua_path_ = lua_path;
				this.lua_arguments_	   = arguments;				
				this.manager_.LoadEncryptTextData(in_directory_path,lua_path,OnPlayAdvCoroutineComplete);
			}
			
			//読み込み完了後のコルーチン処理
			private void OnPlayAdvCoroutineComplete(string path,string text)
			{
				// Multi-line comments go first; otherwise "--" would cut the opening line of a
				// block and leave its body.
				text = this.regex_comment_multi_.Replace(text, string.Empty);  //マルチラインコメントアウト
				text = this.regex_comment_single_.Replace(text, string.Empty); //シングルラインコメントアウト
				// These tags are swapped out while the gender regexes run, so their angle brackets
				// cannot act as edges of a gender span; they are restored right after.
				text = text.Replace("<Player>", "/Player/");
				text = text.Replace("<tap>", "/tap/");
				text = text.Replace("<InputResult>", "/InputResult/");
				// The other gender's spans are deleted and the player's own are unwrapped:
				// "<1:Hello!>" becomes "Hello!" for a male player and disappears for any other.
				if (this.is_player_male)
				{
					text = this.regex_female_.Replace(text, string.Empty);
					text = this.regex_male_  .Replace(text, "${text}");
				}
				else
				{
					text = this.regex_male_  .Replace(text, string.Empty);
					text = this.regex_female_.Replace(text, "${text}");
				}
				text = text.Replace("/Player/", "<Player>");
				text = text.Replace("/tap/", "<tap>");
				text = text.Replace("/InputResult/", "<InputResult>");

				string tagString = "<tap>";

				// 倍速シークパーセント表示を正確にするためにタップ回数を求める
				var count_text = this.regex_story_rate_.Replace(text, string.Empty);

				// Removing every tag shortens the text by five characters per tag, so 15 removed
				// characters mean 3 taps.
				int tag_count = count_text.Length - count_text.Replace(tagString, string.Empty).Length;
				this.max_tap_counter_ = tag_count / tagString.Length;

				if (this.story_ctrl_ != null)
				{
					// 倍速スキップシークのパーセント表示を即時計算して表示しておくようにする
					var percent = (float)this.text_window_.current_text_index / (float)this.max_tap_counter_;
					this.story_ctrl_.auto_button.story_rate_text = (Mathf.Min(1.0f, percent) * 100.0f).ToString("0") + "%";
				}

				// When no arguments were given, an empty array is passed on.
				if (this.lua_arguments_ != null && this.lua_arguments_.Length > 0)
				{
					this.DoPlayThreadFromString(path, text, this.lua_arguments_);
				}
				else
				{
					this.DoPlayThreadFromString(path, text, new object[] { });
				}
			}

			public void SetAutoChangeResume(bool pause)
			{
				AdvCharacter character = null;
				// Walks every child of the characters root, not just character_list_, so any
				// AdvCharacter there is paused or resumed.
				foreach (Transform child in this.scene_controller_.characters_root_transform)
				{
					character = child.GetComponent<AdvCharacter>();
					if (character != null)
					{
						character.SetPauseAutoChangePose(pause);
					}
				}
			}
			
			protected override void UnityClassesToLoad()
			{
				base.UnityClassesToLoad();
				// Registers the glue types so scripts can call these C# classes.
				this.lua.Require<NLuaGlue.CSharp.AdvCharacter>();
				this.lua.Require<NLuaGlue.CSharp.AdvLuaController>();
				this.lua.Require<NLuaGlue.CSharp.TextWindow>();
				this.lua.Require<NLuaGlue.CSharp.AdvBackground>();
				this.lua.Require<NLuaGlue.CSharp.StoryEffectObject>();
				this.lua.Require<NLuaGlue.CSharp.AdvPictureObject>();
			}
			
			private const string adv_root_path_		= "Adv/_adv_root.lua";
			private const string event_filepath_	= "{0:00}/story_event_{0:00}_{1:00}.lua";
			private const string special_filepath_	= "SP/special_event_{0:00}.lua";

			protected override void InitLua (string lua_path)
			{
				// The adv root file is run; only a successful run marks init done and resets the
				// battle status and auto scroll.
				if(this.lua.DoFile(this.ConvFileName(adv_root_path_), new object[] { }))
				{
					this.adv_init_			 = true;
					this.battle_status_		 = 0;
					this.auto_scroll_function_ = null;
				}
			}

			protected override void OnEndThread()
			{
				// Clearing the path to empty lets the next waiting PlayLuaCoroutine begin.
				base.OnEndThread();
				this.scene_controller_.OnEndThread();
				this.lua_arguments_	   = null;
				this.playing_lua_path_ = string.Empty;
			}

			public virtual void Initialize(StorySceneControllerBase ctrl)
			{
				// The path starts empty, not null, because PlayLuaCoroutine waits until it equals
				// string.Empty.
				instance_				= this;
				this.scene_controller_	= ctrl;
				this.manager_			= ctrl.manager;
				this.story_ctrl_		= ctrl.GetDerived<Story.StoryController>();
				this.story_manager_		= ctrl.GetDerivedManager<Story.StoryManager>();
				this.transform_			= this.transform;
				this.gameObject.SetActive(true);
				this.fade_controller_	= GameSystem.fade_controller;
				this.character_list_	= new List<AdvCharacter>();
				this.lua_arguments_		= null;
				this.playing_lua_path_	= string.Empty;
				this.max_tap_counter_	= 0;
			}

			public virtual IEnumerator SetupCoroutine()
			{
				// Start is overridden empty, so the base setup runs only here, after Initialize
				// has wired everything.
				base.Start();
				while (!this.is_completed) yield return 0;
			}
			
			public virtual void Final()
			{
				if (this.gameObject != null)
				{
					// Stops tweens, destroys created characters, drops every reference and stops
					// the auto scroll; instance_ is cleared only if it still points here.
					iTween.Stop(this.gameObject);
				}
				if (this.character_list_ != null)
				{
					foreach (var character in this.character_list_)
					{
						if (character != null) Destroy(character.gameObject);
					}
					this.character_list_.Clear();
				}
				this.character_prefab_ = null;
				this.text_window_ = null;
				this.screen_shake_ = null;
				this.monotone_effect_ = null;
				this.choice_controller_ = null;
				this.dialog_ = null;
				this.collider_enabled_ = null;
				this.story_ctrl_		= null;
				this.story_manager_		= null;
				this.fade_controller_   = null;
				this.lua_arguments_		= null;
				this.transform_			= null;
				this.scene_controller_	= null;
				this.manager_			= null;
				if (this.auto_scroll_function_ != null) StopCoroutine(this.auto_scroll_function_);
				this.auto_scroll_function_ = null;
				if (instance_ == this) { instance_ = null; }
			}

			protected override void Start()
			{
			}
			
			void Update()
			{
			}

			public static AdvLuaController GetInstance()
			{
				return instance_;
			}
		}
	}
}
