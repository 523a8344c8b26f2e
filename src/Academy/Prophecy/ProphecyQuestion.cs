/*
 * Drives one prophecy question card: Initialize stores the manager and data, fills labels, sprites
 * and share texts from the data, and wires the buttons. After that, Update counts the deadline
 * down only for open questions and alternates the time label between deadline and odds-fixing
 * texts. The detail button fetches a text URL from the server, keeps it in jyan_text_url_ and
 * shows it in a character popup; closing that popup runs the daily print flow. Button input is
 * held off by pushing a button-controller layer before each async step and popping or resetting it
 * afterwards. A separate coroutine makes the detail button flash, and a new call to
 * JyanButtonMovePlay replaces the running flash instead of stacking a second one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Academy.Arcana;
using Academy.ArcanaBook;
using Academy.Common;
using Academy.GameData;
using Academy.Launcher;
using Academy.ProphecyList;
using Academy.UI;
using GameTextBank;
using UnityEngine;
using API;

namespace Academy.Prophecy
{
	public class ProphecyQuestion : MonoBehaviour
	{
		[SerializeField]
		UiLabelSet question_label_;

		[SerializeField]
		ButtonTemplate detile_button_;

		[SerializeField]
		UILabel limit_time_label_;

		[SerializeField]
		ButtonTemplate frend_prophecy_button_;

		[SerializeField]
		GameObject time_limit_back_;

		[SerializeField]
		UISprite category_line_;

		[SerializeField]
		UISprite category_name_;

		[SerializeField]
		UISprite ticket_sprite_;

		[SerializeField]
		UILabel possible_cnt_label_;

		[SerializeField]
		UISprite add_information_;

		[SerializeField]
		SpriteNumber index_sprite_num_;

		[SerializeField]
		ArcanaStatusHed prophecy_arcana_data_;

		[SerializeField]
		GameObject non_friend_pop_obj_;

		[SerializeField]
		UIPanel button_panel_;

		[SerializeField]
		UISprite friend_button_sprite_;

		[SerializeField]
		SNSButton twitter_button_;

		[SerializeField]
		SNSButton line_button_;

		[SerializeField]
		SNSButton face_book_button_;

		[SerializeField]
		MoveCurveAnimation jyan_button_curve_;

		[SerializeField]
		BinderFile binders_;

		[SerializeField]
		ButtonTemplate ticket_button_;

		[SerializeField]
		GameObject ticket_balloon_obj_;

		[SerializeField]
		ButtonTemplate balloon_close_button_;

		[SerializeField]
		UILabel balloon_label_;

		[SerializeField]
		AnimationCurve pop_scale_curve_;

		[SerializeField]
		AnimationCurve label_curve_;

		[SerializeField]
		DetailButtonFlashParams detail_button_flash_params_;

		WebViewController webViewObject;
		
		/// <summary>
		/// Closing goes through DeleteWebview, which dereferences webViewObject, so CreateWebview
		/// must have run first.
		/// </summary>
		void CloseWebview()
		{
			DeleteWebview();
		}

		const string TextBankSceneName = "ProphecyList";

		ProphecyManager manager_;

		/// <summary>
		/// Assigned in Initialize; Update reads answer_list_type from it every frame, so Initialize
		/// must run before the first Update.
		/// </summary>
		ProphecyData question_data_;

		/// <summary>
		/// Seconds left until the deadline, seeded from time_limit_second and lowered by
		/// Time.deltaTime in ToggleTimeCount, clamped at zero.
		/// </summary>
		float now_time_;

		/// <summary>
		/// Seconds left until the odds are fixed; while above zero the label alternates between two
		/// texts, and once it reaches zero only the deadline text shows.
		/// </summary>
		float odds_fixing_time_;

		/// <summary>
		/// Which text the next swap shows: true means the odds-fixing text and false the deadline
		/// text, so the first swap after 2 seconds shows the odds text.
		/// </summary>
		bool toggle_flag_ = true;

		/// <summary>
		/// Seconds into the current 2-second display cycle of the time label.
		/// </summary>
		float toggle_timer_;

		/// <summary>
		/// Set once the fade-out tween has started in a cycle, so it is not restarted on every
		/// frame between 1.5 and 2 seconds.
		/// </summary>
		bool fade_out_flag_;

		TweenAlpha label_alpha_tween_;

		float change_wait_time_ = 3f;

		/// <summary>
		/// Reassigned by each open and close of the balloon; the open and close methods swap its
		/// onFinished handlers.
		/// </summary>
		TweenScale ballon_scale_ = new TweenScale();

		float change_text_timer_;

		string jyan_text_ = string.Empty;

		/// <summary>
		/// Null until the text API returns a URL; once set, JanTextApi skips the request, so a
		/// successful fetch is reused for later taps.
		/// </summary>
		string jyan_text_url_;

		/// <summary>
		/// Result of the last request: 0 on success, -1 when no response arrived or no URL came
		/// back, otherwise the server's error code; JyanTextApiStart opens the popup only on 0.
		/// </summary>
		int jyan_api_error_ = 0;

		[Serializable]
		private class DetailButtonFlashParams
		{
			public UISprite detail_button_flash_sprite_;
			public AnimationCurve fade_in_curve_;
			public AnimationCurve fade_out_curve_;
			public float time_fade_detail_button_flash_ = 2f;
			public float time_wait_fade_in_ = 1.5f;
			public float time_wait_fade_out_ = 0.5f;
			
			/// <summary>
			/// Generation counter: each DetailButtonFlashAnimation start increments it, and older
			/// runs stop as soon as it no longer matches their own copy.
			/// </summary>
			[Tooltip("プログラムでセット")]
			public int animation_idx_ = -1;
		}

		[Serializable]
		struct BinderFile
		{
			/// <summary>
			/// Key passed to TextureList.GetFileName in LoadTexture to find the texture file for
			/// binder_.
			/// </summary>
			public string tag_;

			public SetBinderTexture binder_;
		}

		/// <summary>
		/// Must receive non-null data; question_data_ is assigned first because every set-up step
		/// below reads it.
		/// </summary>
		public void Initialize(ProphecyManager manager, ProphecyData data)
		{
			manager_ = manager;
			question_data_ = data;

			LabelInitialize();
			QuestionDataSet();

			frend_prophecy_button_.SetDelegate(FrendProphecyButton);

			SnsButtonTextSet();

			balloon_label_.text =  GameTextList.GetTable("Prophecy", "FREE_RIDE_TEXT_01").text;
			ticket_button_.SetDelegate(BalloonPopAnimation);
			balloon_close_button_.SetDelegate(PrintDetilePopClose);

			// Reset to -1 so that the first flash run started by JyanButtonMovePlay takes
			// generation 0.
			detail_button_flash_params_.animation_idx_ = -1;
		}

		public IEnumerator LoadTexture()
		{
			string filename = TextureList.GetFileName(binders_.tag_);
			// The callback applies the loaded texture to the binder once loading completes.
			yield return StartCoroutine(binders_.binder_.LoadTexture(filename, delegate(SetBinderTexture p) { p.Apply(); }));
		}

		public void JyanButtonMovePlay(int index)
		{
			jyan_button_curve_.StartAnimation(index);

			// Each call starts a new flash coroutine, and the generation counter makes the
			// previous one exit.
			StartCoroutine(DetailButtonFlashAnimation());
		}

		private IEnumerator DetailButtonFlashAnimation()
		{
			detail_button_flash_params_.animation_idx_++;
			int temp_animation_idx = detail_button_flash_params_.animation_idx_;
			// Ends this run when the params or sprite are gone or a newer run has taken a higher
			// generation.
			Func<bool> is_break = () =>
			{
				if(detail_button_flash_params_ == null 
				|| detail_button_flash_params_.detail_button_flash_sprite_ == null
				|| temp_animation_idx != detail_button_flash_params_.animation_idx_)
				{
					return true;
				}
				return false;
			};

			if(is_break())
			{
				yield break;
			}

			bool is_fade_in = true;
			// Starts fully transparent because the first phase is a fade-in.
			detail_button_flash_params_.detail_button_flash_sprite_.alpha = is_fade_in == false ? 1f : 0f;

			float rate = 0f;
			float timer = 0f;
			while(true)
			{
				if(is_break())
				{
					yield break;
				}

				{
					// Each phase lasts time_fade_detail_button_flash_ seconds, then the direction
					// flips after a pause; with the defaults the cycle is 2 s fade in, 0.5 s wait,
					// 2 s fade out, 1.5 s wait, 6 s in all.
					if (timer >= detail_button_flash_params_.time_fade_detail_button_flash_)
					{
						timer = 0f;
						is_fade_in = !is_fade_in;

						if (is_fade_in == true)
						{
							yield return new WaitForSeconds(detail_button_flash_params_.time_wait_fade_in_);
						}
						else
						{
							yield return new WaitForSeconds(detail_button_flash_params_.time_wait_fade_out_);
						}

						// Checked again because a newer run may have started during the wait.
						if(is_break())
						{
							yield break;
						}
					}

					if(is_fade_in == true)
					{
						rate = detail_button_flash_params_.fade_in_curve_.Evaluate(timer / detail_button_flash_params_.time_fade_detail_button_flash_);
					}
					else
					{
						// Subtracting from 1 turns fade_out_curve_ into an alpha, so a curve
						// rising from 0 to 1 gives alpha falling from 1 to 0.
						rate = 1f - detail_button_flash_params_.fade_out_curve_.Evaluate(timer / detail_button_flash_params_.time_fade_detail_button_flash_);
					}
					// Clamped because curve keys, or a timer that overshoots the phase length by
					// one frame, can leave the 0..1 range.
					rate = Mathf.Clamp01(rate);

					detail_button_flash_params_.detail_button_flash_sprite_.alpha = rate;
					timer += Time.deltaTime;
				}

				yield return null;
			}
		}

		private void QuestionDataSet()
		{
			now_time_ = question_data_.time_limit_second;
			odds_fixing_time_ = question_data_.odds_fixing_time;
			// The title is wrapped in NGUI color tags so it renders black; [-] closes the color.
			question_label_.LabelTextSet("[" + "000000" + "]" + question_data_.test_title + "[-]");

			index_sprite_num_.SetNum (question_data_.index);

			// Sprite names use a zero-based suffix while category starts at 1, e.g. category 3
			// gives prophecytest_bar2_02.
			category_line_.spriteName = "prophecytest_bar2_0" + (question_data_.category - 1).ToString();

			category_name_.spriteName = "prophecytest_genre_0" + (question_data_.category - 1).ToString();
			category_name_.MakePixelPerfect ();

			detile_button_.SetDelegate(ProphecyDetileButton);

			// A zero or negative ticket count switches to the _01 variant of the sprite.
			if(GameSystem.user.item_data.ticket <= 0)
			{
				ticket_sprite_.spriteName = "prophecytest_ticket_01";
			}
			else
			{
				ticket_sprite_.spriteName = "prophecytest_ticket";
			}

			// Past questions hide the arcana panel; all other states show the arcana looked up by
			// hit_enemy_id.
			if(question_data_.answer_list_type != (int)ProphecyQuestionState.QuestionState.ANSWER_PAST)
			{
				Academy.Arcana.ArcanaData arcanadata = GameSystem.arcana_manager.GetArcanaData(question_data_.hit_enemy_id);
				prophecy_arcana_data_.Initialize(arcanadata, false);
			}
			else if (question_data_.answer_list_type == (int)ProphecyQuestionState.QuestionState.ANSWER_PAST)
			{
				prophecy_arcana_data_.gameObject.SetActive(false);
			}

			add_information_.gameObject.SetActive(false);

			// The format text receives the number of predictions allowed for this question.
			possible_cnt_label_.text = string.Format(GameTextList.GetTable("Prophecy", "PROPHECY_PREDICTION_POSSIBLE_CNT").text, ProphecyListUtil.GetPredictionPossibleCnt(question_data_));

			ProphecyTypeDataSet();
		}

		void ProphecyDetileButton(int flag)
		{
			// Pushes a button layer for the whole request; JyanTextApiStart pops it once a URL is
			// available.
			GameSystem.button_controller.NextLayer();
			StartCoroutine(JyanTextApiStart());
		}

		IEnumerator JyanTextApiStart()
		{
			// Past questions ask for the answer text (answerFlag 1), all others for the question
			// text (answerFlag 0).
			if(question_data_.answer_list_type != (int)ProphecyQuestionState.QuestionState.ANSWER_PAST)
			{
				yield return StartCoroutine(JanTextApi(0));
			}
			else if(question_data_.answer_list_type == (int)ProphecyQuestionState.QuestionState.ANSWER_PAST)
			{
				yield return StartCoroutine(JanTextApi(1));
			}

			// Pops the layer pushed in ProphecyDetileButton; with a cached URL JanTextApi returns
			// at once and this is the only pop.
			if(jyan_text_url_ != null)
			{
				GameSystem.button_controller.BackLayer();
			}

			// Only a successful result opens the popup; failures were already answered by the
			// popups shown in JanTextApi.
			if (jyan_api_error_ == 0)
			{
				GameSystem.header.HeaderActiveNonDisable(false);

				// Dims the screen and hides the header while the character popup is open; PopupEnd
				// undoes both.
				GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 10, 0.7f, 0);
				GameSystem.popup_manager.SetCaraPopup(jyan_text_url_, PopupEnd, 105, manager_.scene_controller_.main_camera);
			}
		}

		void CreateWebview(string url)
		{
			webViewObject = GameSystem.CreateWebView();
			webViewObject.Init(true);
			webViewObject.LoadURL(url);
			webViewObject.Draw(true);
			// Closing the web view from its own UI runs the same teardown as CloseWebview.
			webViewObject.close_call_back = () =>
				{
					DeleteWebview();
				};
		}

		void DeleteWebview()
		{
			webViewObject.Draw(false);
			GameSystem.DeleteWebView();
		}

		/// <summary>
		/// Popup close callback: restores the dim and header, then hands over to the daily print
		/// flow.
		/// </summary>
		void PopupEnd(int flag)
		{
			GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);

			GameSystem.header.HeaderActiveNonDisable(true);

			StartCoroutine(PrintCheck());
		}

		IEnumerator PrintCheck()
		{
			// Holds buttons until the daily print scene reports is_end, then uses
			// ResetButtonFlagAll instead of a matching BackLayer.
			GameSystem.button_controller.NextLayer();

			GameSystem.daily_print.InScene(null);

			while (!GameSystem.daily_print.is_end)
			{
				yield return null;
			}

			GameSystem.button_controller.ResetButtonFlagAll();
		}

		private void LabelInitialize()
		{
			question_label_.Initialization();
		}

		private void Update()
		{
			// Only open questions count down; list and past cards keep the text set once in
			// ProphecyTypeDataSet.
			if(question_data_.answer_list_type == (int)ProphecyQuestionState.QuestionState.ANSWER_QUESTION)
			{
				ToggleTimeCount();
			}
		}

		private void ProphecyTypeDataSet()
		{
			switch(question_data_.answer_list_type)
			{
				case (int)ProphecyQuestionState.QuestionState.ANSWER_QUESTION:
					// Cleared, then filled at once by TimeLimitCount; afterwards the label
					// alternates from Update.
					limit_time_label_.text = string.Empty;

					TimeLimitCount();
					break;
				case (int)ProphecyQuestionState.QuestionState.ANSWER_LIST:
					GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.OldQuestionDetail, null);

					limit_time_label_.text = string.Empty;

					time_limit_back_.SetActive(false);
					ticket_button_.gameObject.SetActive(false);
					break;
				case (int)ProphecyQuestionState.QuestionState.ANSWER_PAST:
					GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.OldQuestionList, null);

					limit_time_label_.color = Color.white;
					// Past questions show open_answer_data in place of a countdown.
					limit_time_label_.text = question_data_.open_answer_data;
					
					time_limit_back_.SetActive(false);

					friend_button_sprite_.spriteName = "button_others_Grey";
					frend_prophecy_button_.enabled = false;

					// Removing the collider, along with disabling the button and greying its
					// sprite, keeps taps off the friend button.
					Destroy(frend_prophecy_button_.collider);

					ticket_button_.gameObject.SetActive(false);
					break;
			}
		}

		/// <summary>
		/// 締め切り時間をカウント
		/// </summary>
		private void TimeLimitCount()
		{
			// Builds prefix + number + unit, choosing the unit by size: 1500 s gives 25 with the
			// minutes text in red and the background shown, 7200 s gives 2 with the hours text,
			// 200000 s gives 2 with the days text in white.
			string str_1st = GameTextList.GetTable(TextBankSceneName, "PROPHECYLIST_TEXT_01").text;
			string str_2nd = string.Empty;
			int num = 0;
			if(now_time_ < 3600f)
			{
				limit_time_label_.color = new Color(1f, 0.135f, 0.135f);
				// The cast comes before the division, so this is integer division: 119.9 s becomes
				// 1.
				num = (int)now_time_ / 60;
				str_2nd = GameTextList.GetTable(TextBankSceneName, "PROPHECYLIST_TEXT_02").text;
				time_limit_back_.SetActive(true);
			}
			else if(now_time_ >= 3600f && now_time_ < 86400)
			{
				limit_time_label_.color = new Color(1f, 0.745f, 0.192f);
				num = (int)now_time_ / 3600;
				str_2nd = GameTextList.GetTable(TextBankSceneName, "PROPHECYLIST_TEXT_03").text;
				time_limit_back_.SetActive(false);
			}
			else if(now_time_ >= 86400f)
			{
				limit_time_label_.color = Color.white;
				num = (int)now_time_ / 86400;
				str_2nd = GameTextList.GetTable(TextBankSceneName, "PROPHECYLIST_TEXT_04").text;
				time_limit_back_.SetActive(false);
			}
			str_1st = str_1st + num.ToString() + str_2nd;
			limit_time_label_.text = str_1st;
		}

		/// <summary>
		/// 投票終了時間をカウント
		/// </summary>
		private void OddsFixingTimeCount()
		{
			string str = string.Empty;
			int num = 0;
			// Below an hour the count is in minutes, otherwise in whole hours with no days case:
			// 5400 s gives 1 hour and 300000 s gives 83 hours.
			if(odds_fixing_time_ < 3600)
			{
				num = (int)odds_fixing_time_ / 60;
				//Odds is fixed in x minutes
				str = string.Format(GameTextList.GetTable(TextBankSceneName, "PROPHECYLIST_TEXT_06").text, num);
			}
			else
			{
				num = (int)odds_fixing_time_ / 3600;
				//Odds is fixed in x hours
				str = string.Format(GameTextList.GetTable(TextBankSceneName, "PROPHECYLIST_TEXT_05").text, num);
			}

			limit_time_label_.color = Color.white;
			limit_time_label_.text = str;
		}

		private void ToggleTimeCount()
		{
			// Both timers lose the same frame time and stop at zero.
			now_time_ -= Time.deltaTime;
			if(now_time_ <= 0f)
			{
				now_time_ = 0f;
			}

			odds_fixing_time_ -= Time.deltaTime;
			if(odds_fixing_time_ <= 0f)
			{
				odds_fixing_time_ = 0f;
			}

			// Once the odds are fixed the label shows only the deadline text, rebuilt every frame
			// so the count stays current.
			if(odds_fixing_time_ <= 0f)
			{
				TimeLimitCount();
			}
			else
			{
				toggle_timer_ += Time.deltaTime;

				// Each 2-second cycle fades out from 1.5 s over 0.5 s, then at 2 s swaps the text
				// and fades back in.
				if(toggle_timer_ >= 1.5f && fade_out_flag_ == false)
				{
					// The from and to values set right after Begin replace the ones Begin chose.
					label_alpha_tween_ = TweenAlpha.Begin(limit_time_label_.gameObject, 0.5f, 1f);
					label_alpha_tween_.from = 1f;
					label_alpha_tween_.to = 0f;
					label_alpha_tween_.animationCurve = label_curve_;

					fade_out_flag_ = true;
				}

				if(toggle_timer_ >= 2f)
				{
					label_alpha_tween_ = TweenAlpha.Begin(limit_time_label_.gameObject, 0.5f, 1f);
					label_alpha_tween_.from = 0f;
					label_alpha_tween_.to = 1f;
					label_alpha_tween_.animationCurve = label_curve_;

					// toggle_flag_ true shows the odds text and false the deadline text, and the
					// flag flips on every swap.
					if(!toggle_flag_)
					{
						TimeLimitCount();
					}
					else
					{
						OddsFixingTimeCount();
					}

					toggle_flag_ = !toggle_flag_;
					// Resetting both lets the next cycle start a new fade-out at 1.5 s.
					toggle_timer_ = 0f;
					fade_out_flag_ = false;
				}
			}
		}

		private void FrendProphecyButton(int flag)
		{
			GameSystem.button_controller.NextLayer();
			StartCoroutine(PrintClearApi(flag));
		}

		private IEnumerator PrintClearApi(int flag)
		{
			// Flag 0 opens the friend balloon through the manager; flag 1 closes it and then runs
			// the daily print flow.
			if(flag == 0)
			{
				manager_.AnswerFrendBalloonActive(true);
			}
			else if(flag == 1)
			{
				manager_.AnswerFrendBalloonActive(false);
			}

			if (flag == 1)
			{
				// Pushes another layer and takes the friend button out of its layer while the
				// print API and scene run; ResetButtonFlagAll and ResetLayer restore them
				// afterwards.
				GameSystem.button_controller.NextLayer();
				frend_prophecy_button_.OutLayer();

				// Waits for the API call to finish before opening the print scene.
				yield return StartCoroutine(GameSystem.daily_print.PrintClearApi(32));

				GameSystem.daily_print.InScene(null);

				while(GameSystem.daily_print.is_end == false)
				{
					yield return null;
				}

				GameSystem.button_controller.ResetButtonFlagAll();
				frend_prophecy_button_.ResetLayer();
			}
		}

		private IEnumerator JanTextApi(int type)
		{
			// A URL kept from an earlier success is reused without a request.
			if (jyan_text_url_ != null)
			{
				yield break;
			}

			GameSystem.button_controller.NextLayer();
			PredictionJanTextAPI api = new PredictionJanTextAPI(this);
			PredictionJanTextAPI.PostData post_param = new PredictionJanTextAPI.PostData();
			post_param.answerFlag = type;
			post_param.predictionId = question_data_.index;
			api.SetPostParam(post_param);
			yield return StartCoroutine(api.RequestToPost());

			int error_code = 0;
			// Error code source in order: response data, else error data, else -1 for no usable
			// response.
			if(api.data != null)
			{
				error_code = api.data.code;
			}
			else if(api.error_data != null)
			{
				error_code = api.error_data.code;
			}
			else
			{
				error_code = -1;
			}
			
			jyan_api_error_ = error_code;

			// On success the fields are chosen by type, the question fields for 0 and the answer
			// fields for 1.
			if(error_code == 0)
			{
				GameSystem.button_controller.BackLayer();

				if (type == 0)
				{
					jyan_text_ = api.data.jan;
					jyan_text_url_ = api.data.janUrl;
				}
				else if (type == 1)
				{
					jyan_text_ = api.data.janAnswer;
					jyan_text_url_ = api.data.janAnswerUrl;
				}

				// A successful response without a URL counts as -1 and shows a notice instead of
				// the character popup; this second BackLayer stands in for the pop that
				// JyanTextApiStart skips when the URL is null.
				if(jyan_text_url_ == null)
				{
					GameSystem.button_controller.BackLayer();
					jyan_api_error_ = -1;
					string text = GameTextList.GetTable("Popup", "JYAN_NON_WEBVIEW_TEXT_01").text;
					GameSystem.popup_manager.SetPopup(0,new Vector2(GameSystem.popup_manager.width_size, 300f), true, false, text, null, null, null, false, 100, null, default(Color), default(Vector3));
				}
			}
			else
			{
				GameSystem.button_controller.BackLayer();
				// For -1 the handler CodeErrorPopButton restarts the whole request; for other
				// codes ErrorPopButton moves to the prophecy list scene.
				if(error_code == -1)
				{
					ErrorCodeList.ErrorCodePopup(error_code, 100, null, CodeErrorPopButton);
					yield return null;
					// The coroutine, and with it JyanTextApiStart, waits here until the error
					// popup closes.
					while(GameSystem.popup_manager.PopupIsActive())
					{
						yield return null;
					}
				}
				else
				{
					ErrorCodeList.ErrorCodePopup(error_code, 100, ErrorPopButton);
					yield return null;
					while(GameSystem.popup_manager.PopupIsActive())
					{
						yield return null;
					}
				}
			}
		}

		private void ErrorPopButton(int flag)
		{
			GameSystem.scene_manager.NextScene((int)SceneName.ProphecyList);
		}

		private void CodeErrorPopButton(int flag)
		{
			StartCoroutine(JyanTextApiStart());
		}

		/// <summary>
		/// フレンドの未予想吹き出しを開閉
		/// </summary>
		public void NonFriendPopAnima(bool active)
		{
			// true pops the balloon in from scale zero, false shrinks it from one to zero; both
			// leave the object active.
			if(active == true)
			{
				non_friend_pop_obj_.SetActive(true);
				non_friend_pop_obj_.transform.localScale = Vector3.one;
				
				Hashtable table = new Hashtable();
				table.Clear();
				table.Add("islocal", true);
				table.Add("scale", Vector3.zero);
				table.Add("time", 0.2f);
				table.Add("easetype", iTween.EaseType.easeOutQuint);
				// ScaleFrom animates from the given scale to the current one, which is why the
				// current scale is set first.
				iTween.ScaleFrom(non_friend_pop_obj_, table);
			}
			else
			{
				non_friend_pop_obj_.SetActive(true);
				non_friend_pop_obj_.transform.localScale = Vector3.zero;
				
				Hashtable table = new Hashtable();
				table.Clear();
				table.Add("islocal", true);
				table.Add("scale", Vector3.one);
				table.Add("time", 0.2f);
				table.Add("easetype", iTween.EaseType.easeOutQuint);
				iTween.ScaleFrom(non_friend_pop_obj_, table);
			}
		}

		private void SnsButtonTextSet()
		{
			// BBCode is stripped so that color tags do not appear in the shared text.
			string titleStr = InterdictionTextCheck.RemoveBBCode(question_data_.test_title);

			twitter_button_.snsType = SNSButton.SNSType.Twitter;
			twitter_button_.cs_log_param = question_data_.index;
			// The index and the stripped title are passed in that order to each platform's format
			// text, and the index also goes to cs_log_param.
			twitter_button_.SetText(string.Format(GameTextList.GetTable("Twitter", "TW_PROPHECY").text, question_data_.index, titleStr));

			line_button_.cs_log_param = question_data_.index;
			line_button_.SetText(string.Format(GameTextList.GetTable("LINE", "LINE_PROPHECY").text, question_data_.index, titleStr));
			face_book_button_.cs_log_param = question_data_.index;
			face_book_button_.SetText(string.Format(GameTextList.GetTable("Facebook", "FB_PROPHECY").text, question_data_.index, titleStr));
		}

		private void BalloonPopAnimation(int flag)
		{
			// Pushes a button layer that DetilePopClose pops after the closing tween.
			GameSystem.button_controller.NextLayer();
			ticket_balloon_obj_.SetActive(true);
			ballon_scale_ = TweenScale.Begin(ticket_balloon_obj_, 0.1f, Vector3.zero);
			ballon_scale_.from = Vector3.zero;
			ballon_scale_.to = Vector3.one;
			ballon_scale_.animationCurve = pop_scale_curve_;
			// On finish the close button appears; the close handler left by an earlier
			// PrintDetilePopClose is removed so the opening tween does not close the balloon
			// again.
			ballon_scale_.onFinished.Add(new EventDelegate(PopBalloonActive));
			ballon_scale_.RemoveOnFinished(new EventDelegate(DetilePopClose));
		}

		private void PopBalloonActive()
		{
			balloon_close_button_.gameObject.SetActive(true);
		}
		
		private void PrintDetilePopClose(int flag)
		{
			balloon_close_button_.gameObject.SetActive(false);
			// Mirror of the open tween, 1 to 0 over 0.1 s, with the handlers swapped so finishing
			// hides the balloon and pops the layer.
			ballon_scale_ = TweenScale.Begin(ticket_balloon_obj_, 0.1f, Vector3.one);
			ballon_scale_.from = Vector3.one;
			ballon_scale_.to = Vector3.zero;
			ballon_scale_.animationCurve = pop_scale_curve_;
			ballon_scale_.RemoveOnFinished(new EventDelegate(PopBalloonActive));
			ballon_scale_.onFinished.Add(new EventDelegate(DetilePopClose));
		}
		
		private void DetilePopClose()
		{
			balloon_close_button_.gameObject.SetActive(false);
			ticket_balloon_obj_.SetActive(false);
			GameSystem.button_controller.BackLayer();
		}

		void OnDestroy()
		{
			//ポップアップが生きていたら削除
			if (GameSystem.popup_manager.PopupIsActive() == true)
			{
				GameSystem.popup_manager.Release();
			}
		}
	}
}
