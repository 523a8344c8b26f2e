/*
 * Shows story text in a window that fades in and out, keeps a ring of line objects that slide
 * aside as new text arrives, and lets the player hide the window to look around the scene. AddText
 * hides the window on empty text; otherwise it logs the text and starts ProcessDrawText, which
 * fades the window in if needed and then runs the inherited draw. The ProcessPreDraw and
 * ProcessWasDraw hooks shift the lines before drawing and re-enable input afterwards. Touch
 * callbacks toggle visibility, saving and restoring the scroll target, and every visibility change
 * goes through ProcessEnabledTextWindow. Start must run first, since it sets the flags and the
 * values that mean no position is saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Academy.UI;

namespace Academy.Story
{
	public class TextWindow : StoryTextLineBase
	{
		/// <summary>
		/// When set, the scene's return button fades with the window and is enabled or disabled
		/// along with it.
		/// </summary>
		[SerializeField] private bool hide_include_return_button_;
		
		[SerializeField] private GameObject root_ = null;
		[SerializeField] private GameObject lines_root_ = null;
		
		[SerializeField] private AdvLuaController lua_ctrl_ = null;
		
		[SerializeField] private StoryEnterIcon enter_icon_ = null;
		[SerializeField] private StoryAutoButton auto_button_ = null;
		[SerializeField] private StoryLookAroundButton look_around_button_ = null;
		[SerializeField] private StoryBackLog back_log_ = null;
		[SerializeField] private StoryObjectBase map_name_ = null;

		[SerializeField] private StoryDragButton main_area_ = null;
		[SerializeField] private ButtonTemplate backscroll_area_ = null;

		[SerializeField] private UISprite background_sprite_ = null;
		
		[SerializeField] private DialogObject dialog_ = null;
		
		/// <summary>
		/// A slide of n lines takes base + adjust × (n − 1) seconds; with the defaults, moving 3
		/// lines takes 0.6 + 0.1 × 2 = 0.8 s.
		/// </summary>
		[SerializeField] private float slide_line_time_base_ = 0.6f;
		[SerializeField] private float slide_line_time_adjust_ = 0.1f;
		/// <summary>
		/// Duration of the fade-out of each line that MoveLines pushes out.
		/// </summary>
		[SerializeField] private float fade_line_time_base_ = 0.2f;
		
		// 現在表示しているテキストインデックス
		private int current_text_index_ = 0;

		// 最後に注視していたキャラクターと位置を記憶する変数たち
		private int last_scroll_target_id_;
		/// <summary>
		/// Together with an id of -1, the value 2000f means no look-around position is saved; Start
		/// and OnTouchShow reset both, and AddText tests both.
		/// </summary>
		private float last_scroll_target_x_;

		/// <summary>
		/// Progress of the running show or hide fade, from 0 to 1, or -1 when none runs;
		/// ProcessEnabledTextWindow resumes from it, so a reversed fade starts where the last one
		/// stopped.
		/// </summary>
		private float itween_alpha_value_;
		/// <summary>
		/// Full background alpha; fades multiply it by their progress instead of writing the
		/// sprite's alpha directly.
		/// </summary>
		private float background_alpha_ = 0f;

		/// <summary>
		/// Scroll centering saved by OnTouchHide and reused by OnTouchShow.
		/// </summary>
		private bool last_scroll_center_ = false;

		// テキスト送り方法のフラグ
		private bool enabled_tap_wait_ = false;
		/// <summary>
		/// While set, touch cannot hide the window and the look-around button stays untouchable.
		/// </summary>
		private bool seal_view_mode_ = false;
		/// <summary>
		/// While set, ProcessWasDraw neither counts the line nor updates the progress text.
		/// </summary>
		private bool seal_story_rate_ = false;
		
		/// <summary>
		/// True from a non-empty AddText until ProcessWasDraw finishes, and blocks
		/// is_ready_other_action meanwhile.
		/// </summary>
		private bool busy_add_text_ = false;

		/// <summary>
		/// Set only when a fade completes, so it stays false during a fade-in and ProcessDrawText
		/// waits on it.
		/// </summary>
		private bool visible_ = false;
		private bool is_touch_ = false;
		private bool is_touchable_ = false;

		public GameObject root
		{
			get { return this.root_; }
		}

		public StoryBackLog back_log
		{
			get { return this.back_log_; }
		}

		public bool visible
		{
			get { return this.visible_; }
		}

		public bool is_touch
		{
			// Fast-enter mode counts as a held tap, so ProcessPreDraw stops line tweens at once
			// while it is on.
			get { return this.is_touch_ || (this.auto_button_ != null && this.auto_button_.is_fast_enter); }
		}

		public bool enabled_tap_wait
		{
			get { return this.enabled_tap_wait_; }
		}

		public bool is_busy_add_text
		{
			get { return this.busy_add_text_; }
		}

		public int current_text_index
		{
			get { return this.current_text_index_; }
			set { this.current_text_index_ = value; }
		}

		/// <summary>
		/// Zero whenever input is blocked or the back log or dialog is in use; otherwise the auto
		/// button's current state index.
		/// </summary>
		public int auto_enter_level
		{
			get
			{
				if(this.auto_button_ == null) return 0;
				if(!this.is_ready_other_action) return 0;
				if(this.back_log_ != null)
				{
					if(this.back_log_.active) return 0;
					if(this.back_log_.is_swiping) return 0;
				}
				if(this.dialog_ != null && this.dialog_.is_open) return 0;
				return this.auto_button_.sprite_state_index;
			}
		}

		// Luaの進行度にも基づいてタッチ可能かどうかを判定して返す
		public bool is_ready_other_action
		{
			// All conditions must hold; lua_ctrl_ is read without a null test, so it has to be
			// assigned.
			get
			{
				if(!this.visible) return false;
				if(!this.is_touchable_) return false;
				if(this.busy_add_text_) return false;
				if(this.back_log_ != null && this.back_log_.is_busy) return false;
				if(this.look_around_button_ != null && this.look_around_button_.is_lookaround_state) return false;
				return lua_ctrl_.is_ready_other_action;
			}
		}
		
		
		public bool main_area_active
		{
			get { return this.main_area_.gameObject.activeSelf; }
			set { this.main_area_.gameObject.SetActive(value); }
		}
		
		public bool seal_view_mode
		{
			get { return this.seal_view_mode_; }
			// Turning the mode off gives touch back to the look-around button only if input is
			// currently possible; the button must be assigned for either branch.
			set {
				this.seal_view_mode_ = value;
				if(!value)
				{
					if(this.is_ready_other_action)
					{
						this.look_around_button_.SetTouchable(true);
					}
				}
				else
				{
					this.look_around_button_.SetTouchable(false);
				}
			}
		}
		
		public bool seal_story_rate
		{
			get { return this.seal_story_rate_; }
			set
			{
				this.seal_story_rate_ = value;
			}
		}
		
		
		#region externals
		#region add_text
		/// <summary>
		/// last_swipe goes to the inherited lump_draw_text, which makes MoveLines skip its
		/// animation. The tag is replaced before the empty test, so text holding only the tag hides
		/// the window when the replacement is empty.
		/// </summary>
		public void AddText(string text, bool last_swipe)
		{
			this.lump_draw_text = last_swipe;
			
			text = text.Replace("<InputResult>", this.replace_var_str_);
			
			bool text_is_null = string.IsNullOrEmpty(text);

			root_.SetActive(!text_is_null);
			
			if(!text_is_null)
			{
				// Both flags are set before OnTouchShow, so its readiness test fails, and input
				// stays off until ProcessWasDraw ends.
				is_touchable_ = false;
				busy_add_text_ = true;

				// A stored look-around position brings the hidden window back. Otherwise passing -1
				// means this does nothing unless input is currently possible, or unless a tap wait
				// is pending.
				OnTouchShow((last_scroll_target_id_ != -1 || last_scroll_target_x_ != 2000f)? 1 : -1);

				if(back_log_ != null)
				{
					back_log_.AddLog(text);
				}
				
				// Drawing continues over later frames; this method returns before the text
				// appears.
				StartCoroutine(ProcessDrawText(text));
			}
		}
		
		public void SetMapName(string text, Color color)
		{
			map_name_.text = text;
			map_name_.text_color = color;
			map_name_.visible = !string.IsNullOrEmpty(text);
		}
		#endregion
		
		
		#region hide_text_window
		public void HideTextWindow()
		{
			// Clearing the text and resetting line positions lets the next AddText start from an
			// empty ring; the newline in the back log separates the blocks.
			ClearText();
			SetupLines(0);

			if(back_log_ != null)
			{
				back_log_.AddLog("\n");
			}

			if(look_around_button_ != null)
			{
				look_around_button_.enabled_button = false;
			}
			
			is_touchable_ = false;
			// call_adv is true, so is_touchable_ stays false after the fade ends.
			ProcessEnabledTextWindow(false, true);
		}
		#endregion
		
		
		#region set_alpha
		public void SetAlpha(float alpha)
		{
			// The value reaches the sprite only while it is already showing; otherwise it is kept
			// for the next fade-in. For example, SetAlpha(0.5f) while hidden gives 0.5 × 1 = 0.5
			// once that fade reaches 1.
			background_alpha_ = alpha;
			if (background_sprite_.alpha > 0f)
			{
				background_sprite_.alpha = background_alpha_;
			}
		}
		#endregion
		
		#region set_visible_state
		public void SetVisibleStoryRate(bool visible)
		{
		}
		#endregion

		#region set_replace_str
		public void SetReplaceString(string var)
		{
			replace_var_str_ = var;
		}
		#endregion

		public void SetupTapWait()
		{
			// No tap wait is set while continue-skipping. Once set, the next touch callback only
			// clears the flag instead of acting.
			if(!manager_.is_continue_skipping)
			{
				enabled_tap_wait_ = true;

				// The scroll object is shown but disabled; OnTouchShow hides it and enables it
				// again when it consumes the wait.
				if(!is_touchable_)
				{
					scene_controller_.scroll.gameObject.SetActive(true);
					scene_controller_.scroll.enabled = false;
				}

				Debug.Log("Setup Tap Wait!");
			}
		}

		#endregion
		
		protected override IEnumerator ProcessPreDraw(List<string> guaranty_text_line)
		{
			if(look_around_button_ != null)
			{
				look_around_button_.SetTouchable(false);
			}

			if(auto_button_ != null)
			{
				auto_button_.enabled_button = true;
			}
			
			// Shifts only when the lines already drawn plus the new lines less one exceed the line
			// objects. With 5 line objects, 4 drawn and 3 new: 4 + 3 − 1 = 6 > 5, so
			// move_line_number = 3 − 1 − (5 − 4) = 1.
			if((DrawLineCount() + guaranty_text_line.Count - 1) > lines_.Count)
			{
				var move_line_number = guaranty_text_line.Count - 1 - (lines_.Count - DrawLineCount());
				MoveLines (move_line_number);
				// Waits until no line has a running tween; a tap or fast-enter stops them all, so
				// the wait ends early.
				while(TweenLineCount() > 0)
				{
					yield return 0;
					
					if(is_touch)
					{
						foreach(var line in lines_)
						{
							if(line.gameObject != null)
							{
								iTween.Stop(line.gameObject);
							}
						}
					}
				}
				// 1フレーム待機して処理の同期を取る
				yield return 0;
				// Snaps every line to its slot whether or not its tween finished.
				SetupLines(guaranty_text_line.Count);
			}
		}
		
		protected override IEnumerator ProcessWasDraw(int last_line_index)
		{
			scene_controller_.OnProcessWasTextDraw();
			
			// ストーリー割合更新
			if(auto_button_ != null && !seal_story_rate_)
			{
				// The pre-increment counts this line. For the 4th of 40 taps the text reads 4 / 40
				// = 10%; the ratio is capped at 100%, and a counter of zero gives infinity, which
				// the cap also turns into 100%.
				float story_rate = (float)++current_text_index_ / (float)lua_ctrl_.max_tap_counter;
				auto_button_.story_rate_text = (Mathf.Min(1f, story_rate) * 100f).ToString("0") + "%";
			}

			// クリックアイコンを表示位置を設定し、表示
			var line_data = this.lines_[last_line_index];
			// The icon takes the world x and y of the last drawn line, keeps its own z, then drops
			// by one line height in local space.
			Vector3 enter_pos = enter_icon_.transform.position;
			enter_pos.x = line_data.transform.position.x;
			enter_pos.y = line_data.transform.position.y;
			enter_icon_.transform.position = enter_pos;
			var enter_pos_local = enter_icon_.transform.localPosition;
			enter_pos_local.y -= line_data.line_height;
			enter_icon_.transform.localPosition = enter_pos_local;
			enter_icon_.visible = true;

			if(look_around_button_ != null)
			{
				// The look-around button is touchable only outside fast-enter and the sealed view
				// mode.
				if(!auto_button_.is_fast_enter && !seal_view_mode_)
				{
					look_around_button_.SetTouchable(true);
				}
				else
				{
					look_around_button_.SetTouchable(false);
				}
			}
			
			// Input opens one frame after the text is drawn.
			yield return 0;
			
			is_touchable_ = true;
			busy_add_text_ = false;
		}
		
		IEnumerator ProcessDrawText(string text)
		{
			// A fade-in is started and awaited, since visible_ becomes true only when it
			// completes.
			if(!visible_)
			{
				ProcessEnabledTextWindow(true, true);
				
				while(!visible_)
				{
					yield return 0;
				}
			}
			
			// クリック待ちアイコンを非表示
			enter_icon_.visible = false;

			yield return StartCoroutine(ProcessDraw(text));
		}
		
		// アニメーション関連
		void MoveLines(int move_line_number)
		{
			// Nothing moves for zero lines, for text drawn all at once, or while
			// continue-skipping.
			if(move_line_number == 0) return;

			if(lump_draw_text) return;
			
			if(manager_.is_continue_skipping) return;

			for (int index = 0; index < lines_.Count; index++)
			{
				var line = lines_ [index];

				// The line pitch is the font size plus 20%: a font size of 30 gives 36, so moving
				// 2 lines adds 72 times the line's world x scale.
				var move_width = line.default_font_size + (line.default_font_size * 0.2f);
				var slide_line_time = (slide_line_time_base_ + (slide_line_time_adjust_ * (move_line_number - 1)));
				
				var hash = new Hashtable ();
				hash.Add ("x", move_width * move_line_number * line.transform.lossyScale.x);
				hash.Add ("time", slide_line_time);
				hash.Add ("easetype", iTween.EaseType.easeOutQuint);
                iTween.MoveAdd (line.gameObject, hash);
			}

			// 動かす分だけ前行をフェードさせる
			for (int index = 0; index < move_line_number; index++)
			{
				// Fades out the move_line_number lines after the current one, wrapping around the
				// ring, through each line's SetAlpha callback.
				var target_index = (current_line_index_ + 1 + index) % lines_.Count;
				var line = lines_[target_index];

				var feed_hash = new Hashtable ();
				feed_hash.Add ("from", line.line_alpha);
				feed_hash.Add ("to", 0f);
				feed_hash.Add ("time", fade_line_time_base_);
				feed_hash.Add("onupdate", "SetAlpha");
				feed_hash.Add("onupdatetarget", line.gameObject);
				feed_hash.Add ("easetype", iTween.EaseType.linear);
				iTween.ValueTo (line.gameObject, feed_hash);
			}
		}

		/// <summary>
		/// Lays the ring out from slot (current_line_index_ + draw_line_number) % Count at x = 0,
		/// each following slot one pitch further left. For n above 0, the last n − 1 slots are
		/// emptied and disabled: with 5 lines and n = 3, index 3 (5 − 4 = 1 &lt; 2) and index 4 (0
		/// &lt; 2) are cleared, while index 2 (2 &lt; 2 fails) is kept.
		/// </summary>
		void SetupLines(int draw_line_number)
		{
			for (int index = 0; index < lines_.Count; index++)
			{
				var target_index = (current_line_index_ + draw_line_number + index) % lines_.Count;
				var line = lines_[target_index];

				var pitch = line.default_font_size + (line.default_font_size * 0.2f);
				line.transform.localPosition = new Vector3 (
					(-pitch) * index,
					0f,
					0f
				);

				if (draw_line_number != 0)
				{
					if(lines_.Count - (index + 1) < draw_line_number - 1)
					{
						line.SetText(string.Empty);
						line.enabled = false;
					}
				}
			}
		}

		void ProcessEnabledTextWindow(bool visible, bool call_adv)
		{
			// Any running fade is stopped and its progress copied first, because the forced
			// completion below resets itween_alpha_value_ to -1. That completion hides the window
			// at once, and the line after it turns touch off.
			iTween.Stop(this.gameObject);
			var itween_alpha_value = this.itween_alpha_value_;
			this.OnEnabledTextWindowComplete(new object[]{
				false, // visible
				false, // call_adv
				false, // anim_end
			});
			is_touchable_ = false;
			
			var value_from = visible? 0f: 1f;
			var value_to = visible? 1f: 0f;

			// A fade that was cut short resumes from the value it reached; otherwise it starts
			// from the far end, 0 for showing and 1 for hiding.
			itween_alpha_value_ = (itween_alpha_value == -1f)? value_from : itween_alpha_value;
			
			var complete_args = new object[]{
				visible,
				call_adv,
				true, // anim_end
			};
			// While continue-skipping, the final value and the completion are applied at once with
			// no tween.
			if(!manager_.is_continue_skipping)
			{
				Hashtable tween_hash = new Hashtable();
				tween_hash.Add("from", itween_alpha_value_);
				tween_hash.Add("to", value_to);
                tween_hash.Add("time", 0.3f);
                tween_hash.Add("onupdate", "OnEnabledTextWindowUpdate");
                tween_hash.Add("oncomplete", "OnEnabledTextWindowComplete");
                tween_hash.Add("oncompleteparams", complete_args);
				
				iTween.ValueTo(this.gameObject, tween_hash);
			}
			else
			{
				OnEnabledTextWindowUpdate(value_to);
				OnEnabledTextWindowComplete(complete_args);
			}
		}
        
		void OnEnabledTextWindowUpdate(float value)
		{
            background_sprite_.alpha = background_alpha_ * value;
			enter_icon_.alpha = value;
			
			if(map_name_ != null)
			{
				map_name_.alpha = value;
			}

			// The return button's alpha moves only in the fade's direction, judged against the
			// previous step's value: it rises when the value climbs past it and falls when the
			// value drops below it.
			if(hide_include_return_button_ && scene_controller_.return_button_object != null)
			{
				var ret_obj = scene_controller_.return_button_object;
				if(value > itween_alpha_value_ && value > ret_obj.sprite_alpha)
				{
					ret_obj.alpha = value;
				}
				else if(value < itween_alpha_value_ && value < ret_obj.sprite_alpha)
				{
					ret_obj.alpha = value;
				}
			}
			
			// Stored so the next step can tell the direction and a stopped fade can resume from
			// here.
			itween_alpha_value_ = value;
		}

		void OnEnabledTextWindowComplete(object[] args)
		{
			itween_alpha_value_ = -1f;
			var visible = (bool)args[0];
			var call_adv = (bool)args[1];
			
			// call_adv true, as passed by HideTextWindow and ProcessDrawText, leaves touch off;
			// the player's show and hide pass false and leave it on.
			is_touchable_ = !call_adv;
			visible_ = visible;
			main_area_.enabled_button = visible;
			enter_icon_.visible = visible;
			
			if(map_name_ != null)
			{
				map_name_.visible = visible && !string.IsNullOrEmpty(map_name_.text);
			}

			if(hide_include_return_button_)
			{
				scene_controller_.return_button.enabled_button = visible;
			}
			
			lines_root_.SetActive(visible);
		}

		/// <summary>
		/// Sums the iTween components on every line object; zero means no line is moving or fading.
		/// </summary>
		int TweenLineCount()
		{
			var each_lines = new List<int>(lines_.ConvertAll<int>( line => iTween.Count(line.gameObject)));
			return each_lines.Sum();
		}
		
		// 最後に注視していた場所に戻る
		void ScrollToLastPotision(float time, bool center)
		{
			lua_ctrl_.ScrollToPositionX(last_scroll_target_x_, time, center, 0f);
		}

		#region life_cycle
		protected override void Start ()
		{
			base.Start();
			
			main_area_.SetDelegate(OnTouch);
			// Releasing a drag hands over to the back log's Slide, and the drag is limited to the
			// back log's base x.
			main_area_.return_release_flag = 1;

			if(back_log_ != null)
			{
				main_area_.drag_max_limit_position = new Vector3(back_log_.base_trans_pos_x, 0,0);
				main_area_.SetReleaseDelegate(back_log_.Slide);
			}
			
			if(look_around_button_ != null)
			{
				look_around_button_.SetDelegate(OnTouchChange);
			}

			enabled_tap_wait_ = false;
			seal_view_mode_ = false;
			seal_story_rate_ = false;
			
			busy_add_text_ = false;

			visible_ = false;
			is_touch_ = false;
			is_touchable_ = false;
			
			last_scroll_target_id_ = -1;
			last_scroll_target_x_ = 2000f;

			current_text_index_ = 0;
			
			itween_alpha_value_ = -1f;
			// The full background alpha is captured before OnEnabledTextWindowUpdate(0f) sets the
			// sprite to zero; in the other order it would be stored as zero.
			background_alpha_ = background_sprite_.alpha;

			ClearText();
			SetupLines(0);
			
			OnEnabledTextWindowUpdate(0f);
			if(hide_include_return_button_)
			{
				scene_controller_.return_button.enabled_button = false;
			}
			
			root_.SetActive(false);
		}

		void Update()
		{
			UpdateSwipeHide ();

			// While input is blocked or fast-enter is on, the drag target is held at the back
			// log's base x unless the back log is animating.
			if(back_log_ != null)
			{
				if(!is_ready_other_action || auto_button_.is_fast_enter)
				{
					if(!back_log_.is_busy)
					{
						main_area_.drag_target.localPosition = new Vector3(back_log_.base_trans_pos_x,0,0);
					}
				}
			}
		}

		void UpdateSwipeHide()
		{
			if(auto_button_ != null)
			{
				// When hiding is not allowed, a press pins the window root back at its local
				// origin.
				if(!is_ready_other_action || auto_button_.is_fast_enter || seal_view_mode_)
				{
					if(main_area_.pressed)
					{
						root_.transform.localPosition = Vector3.zero;
					}
				}
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			root_ = null;
			lines_root_ = null;

			lua_ctrl_ = null;

			enter_icon_ = null;
			auto_button_ = null;
			look_around_button_ = null;
			back_log_ = null;
			map_name_ = null;

			main_area_ = null;
			backscroll_area_ = null;

			background_sprite_ = null;

			dialog_ = null;
		}
		#endregion
		
		#region callback
		void OnTouch(int flag)
		{
			// A pending tap wait is consumed by the tap; otherwise the tap resets the auto button
			// and raises is_touch for one frame.
			if(enabled_tap_wait_)
			{
				enabled_tap_wait_ = false;
			}
			else
			{
				StartCoroutine(UpdateOnTouch());
			}
		}
		
		IEnumerator UpdateOnTouch()
		{
			if(auto_button_ != null)
			{
				auto_button_.SetState(0);
			}
			
			is_touch_ = true;
			yield return 0;
			is_touch_ = false;
		}

		// テキストを表示する
		void OnTouchShow(int flag)
		{
			if(enabled_tap_wait_)
			{
				enabled_tap_wait_ = false;
				
				scene_controller_.scroll.gameObject.SetActive(false);
				scene_controller_.scroll.enabled = true;
			}
			else
			{
				if(flag == -1 && !is_ready_other_action)
				{
					return;
				}

				// The saved position is used before it is cleared below, so these steps must stay
				// in this order.
				scene_controller_.scroll.gameObject.SetActive(false);
				
				Slide(true);
				ScrollToLastPotision(0.75f, last_scroll_center_);
				scene_controller_.attention_character_id = last_scroll_target_id_;
				last_scroll_target_id_ = -1;
				last_scroll_target_x_ = 2000f;
				last_scroll_center_ = false;
				
				lua_ctrl_.SetAutoChangeResume(false);
				
				ProcessEnabledTextWindow(true, false);
			}
		}
		
		// テキストを非表示にする
		void OnTouchHide()
		{
			if(enabled_tap_wait_)
			{
				enabled_tap_wait_ = false;
			}
			else
			{
				if(!is_ready_other_action)
				{
					return;
				}
				
				if(this.seal_view_mode_)
				{
					// モーション閲覧モード
					return;
				}
			
				scene_controller_.scroll.gameObject.SetActive(true);
				// Saves the current attention target, scroll x and centering, then scrolls to that
				// x centered, so OnTouchShow can return to the same view.
				last_scroll_target_id_ = scene_controller_.attention_character_id;
				last_scroll_target_x_ = lua_ctrl_.scroll_target_x;
				last_scroll_center_ = lua_ctrl_.scroll_center;
				ScrollToLastPotision(0.75f, true);
				
				lua_ctrl_.SetAutoChangeResume(true);

				ProcessEnabledTextWindow(false, false);
			}
		}
		/// <summary>
		/// Slides the window root aside and then hides the window; fast-enter and the sealed view
		/// mode block it, and back_log_ must be assigned for Slide.
		/// </summary>
		void OnTouchHideCheck(bool visible)
		{
			if(enabled_tap_wait_)
			{
				enabled_tap_wait_ = false;
			}
			else
			{
				if(!is_ready_other_action)
				{
					return;
				}

				if(auto_button_.is_fast_enter)
				{
					return;
				}
				
				if(this.seal_view_mode_)
				{
					// モーション閲覧モード
					return;
				}

				Slide(visible);
				if(!visible)
				{
					OnTouchHide();
				}
			}
		}

		void OnTouchChange(int f)
		{
			if(enabled_tap_wait_)
			{
				enabled_tap_wait_ = false;
			}
			else
			{
				// visible_ is false during any fade, so a touch in the middle of a fade always
				// takes the show path.
				bool visible = !visible_;

				if(visible)
				{
					if(auto_button_.is_fast_enter)
					{
						// Showing during fast-enter moves the auto button to its next state index.
						auto_button_.SetState(auto_button_.sprite_state_index+1);
					}

					Slide(true);
					// Flag 1 skips OnTouchShow's readiness test.
					OnTouchShow(1);
				}
				else
				{
					OnTouchHideCheck(visible);
				}
			}
		}
		#endregion

		#region methods
		/// <summary>
		/// Stops any tween on the root first so calls do not stack, then moves it along local x
		/// over 0.2 s, to 0 when shown or to the back log's base x when hidden.
		/// </summary>
		void Slide(bool visible)
		{
			float next_pos = (visible == false)? back_log_.base_trans_pos_x : 0.0f;

			iTween.Stop(this.root_);
			
			Hashtable hash = new Hashtable();
			hash.Add("x", next_pos);
			hash.Add("time", 0.2f);
			hash.Add("islocal", true);
			hash.Add("easetype", iTween.EaseType.easeOutQuart);
			iTween.MoveTo(this.root_, hash);
		}
		#endregion
	}
}
