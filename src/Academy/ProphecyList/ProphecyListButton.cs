/*
 * Shows one entry of the prophecy list and counts its deadlines down in real time. SetProphecyData
 * supplies the data, and Reload, called after it, fills the title, the category sprites, the
 * stamps and the time text. Update then reduces the time limit and the odds-fixing time every
 * frame. While odds-fixing time remains, the time label fades out and back in every two seconds,
 * alternating between the two counts; afterwards it shows only the time limit. Click passes the
 * counted-down data to the prophecy scene through AppGameData.temporary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Academy.ProphecyList
{
	public class ProphecyListButton : Academy.UI.ButtonTemplate
	{
		private const string TextBankSceneName = "ProphecyList";
		
		[SerializeField]
		private UISprite		back_ground_;
		[SerializeField]
		private UILabel			test_title_;
		[SerializeField]
		private UISprite		category_line_;
		[SerializeField]
		private UISprite		category_name_;
		[SerializeField]
		private UISprite		already_stamp_;
		[SerializeField]
		private UISprite		new_prophecy_;
		[SerializeField]
		private UISprite		add_information_;
		[SerializeField]
		private UISprite		confidence_sprite_;
		[SerializeField]
		private UILabel			prediction_possible_cnt_label_;
		[SerializeField]
		private UIDragScrollView	drag_scroll_object_;
		[SerializeField]
		private UILabel				time_limit_num_;
		[SerializeField]
		private GameObject			time_limit_back_;
		// 表示モード切り替えに必要なデータ
		[SerializeField]
		private GameData.ProphecyData			prophecy_data_;
		[SerializeField]
		private Academy.Common.SpriteNumber 	index_sprite_num_;
		[SerializeField]
		private UISprite		friend_status_sprite_;
		[SerializeField]
		private AnimationCurve	label_curve_;
		
		private float	now_time_ = 0.0f;
		/// <summary>
		/// Index into AppGameData.temporary.current_prophecy_friend_data_list, read by Click.
		/// </summary>
		private int		select_num_;

		/// <summary>
		/// Seconds until the odds fix; once it is 0 or below, the label shows only the time limit.
		/// </summary>
		private float odds_fixing_time_ = -1;
		private float toggle_timer_ = 0;
		/// <summary>
		/// Chooses the text for the next swap: true shows the odds-fixing text and false shows the
		/// time limit.
		/// </summary>
		private bool toggle_flag_ = false;
		private bool fade_out_flag_ = false;
		
		private TweenAlpha label_alpha_tween_;

		private List<GameData.FriendProphecyData> friend_data_ = new List<GameData.FriendProphecyData>();
		
		public void SetProphecyData( GameData.ProphecyData in_data, int select_num, List<GameData.FriendProphecyData> friend_data )
		{
			prophecy_data_ = in_data;
			select_num_ = select_num;
			friend_data_ = friend_data;
		}
		
		public void Reload()
		{
			test_title_.text = "[000000]" + prophecy_data_.test_title + "[-]";
			
			// Categories are one-based: category 3 selects prophecytest_bar2_02 and
			// prophecytest_genre_02.
			category_line_.spriteName = "prophecytest_bar2_0" + 
				( prophecy_data_.category - 1 ).ToString();

			category_name_.spriteName =  "prophecytest_genre_0" +
				( prophecy_data_.category - 1).ToString();
			category_name_.MakePixelPerfect();

			index_sprite_num_.SetNum( prophecy_data_.index );
			
			now_time_ = prophecy_data_.time_limit_second;
			odds_fixing_time_ = prophecy_data_.odds_fixing_time;

			bool already_answer_flag = false;

			for (int i = 0; i < prophecy_data_.detail_data.prophecy_answer_data_list.Count; i++)
			{
				// Any answer with a bet price of 0 or more counts as already answered, so a
				// negative price marks an unanswered choice.
				if( prophecy_data_.detail_data.prophecy_answer_data_list[i].bet_price >= 0 )
				{
					already_answer_flag = true;
				}
			}
				
			already_stamp_.gameObject.SetActive( already_answer_flag );
			new_prophecy_.gameObject.SetActive( prophecy_data_.new_prohecy );
			add_information_.gameObject.SetActive( false );
			
			// フレンドの情報を設定
			SetFriendStatus();

			// The time-limit text is shown first, and toggle_flag_ is set so the first swap in
			// ToggleTimeCount shows the odds-fixing text.
			if( odds_fixing_time_ > 0 )
			{
				TimeLimitCount();
					
				toggle_flag_ = true;
			}
				

			ProphecyListUtil.SettingPredictionPossibleCntLabel(prophecy_data_, prediction_possible_cnt_label_);
			ProphecyListUtil.SettingConfidenceSprite(prophecy_data_.detail_data.prophecy_answer_data_list, confidence_sprite_);
		}
		
		public void SetScrollView( UIScrollView scroll_view )
		{
			drag_scroll_object_.scrollView = scroll_view;
		}
		
		public override void Click()
		{
			GameSystem.scene_manager.NextScene( (int)Academy.Common.SceneName.Prophecy );
			
			// 回答オープンタイプ
			prophecy_data_.answer_list_type = 0;
			
			// Writes back the counted-down seconds, truncated to whole seconds, so the next scene
			// starts from the current remaining time.
			prophecy_data_.time_limit_second = (int)now_time_;
			prophecy_data_.odds_fixing_time = (int)odds_fixing_time_;
			
			AppGameData.temporary.select_prophecy_data = prophecy_data_;
			// Friend data comes from the shared current list at select_num_, not from
			// friend_data_, so select_num_ must be a valid index into that list.
			AppGameData.temporary.select_prophecy_friend_data = AppGameData.temporary.current_prophecy_friend_data_list[select_num_].friend_prophecy_list;
		}
		
		private enum FriendStatus
		{
			NonFriend = 0,
			FriendConfidentNon = 1,
			FriendConfidentOn = 2
		}
		private void SetFriendStatus()
		{
			friend_status_sprite_.gameObject.SetActive( false );
		}
		
		private void TimeLimitCount()
		{
			GameTextBank.TextTable	tmp_time_table = GameTextBank.GameTextList.GetTable( TextBankSceneName, "PROPHECYLIST_TEXT_01");
			string		tmp_message		= "";
			if( tmp_time_table.text != null)
			{
				tmp_message		= tmp_time_table.text;
			}
			string		tmp_dowh	= "";
			int			tmp_time	= 0;
			
			// 1時間以下
			if( now_time_ < 60 * 60 )
			{
				time_limit_num_.color = new Color( 255.0f/255.0f, 34.5f/255.0f, 34.5f/255.0f);
				tmp_time			= ((int)now_time_) / 60;
				
				GameTextBank.TextTable	tmp_downh_table = GameTextBank.GameTextList.GetTable( TextBankSceneName, "PROPHECYLIST_TEXT_02");
				if( tmp_downh_table.text != null)
				{
					tmp_dowh	= tmp_downh_table.text;
				}

				time_limit_back_.SetActive( true );
			}
			// 1時間以上1日以下
			else if( now_time_ >= 60 * 60 && now_time_ < 24 * 60 * 60 )
			{
				time_limit_num_.color = new Color( 255.0f/ 255.0f, 190.0f/ 255.0f, 49.0f/ 255.0f);
				tmp_time			= ((int)now_time_) / 60 / 60;
				
				GameTextBank.TextTable	tmp_downh_table = GameTextBank.GameTextList.GetTable( TextBankSceneName, "PROPHECYLIST_TEXT_03");
				if( tmp_downh_table.text != null)
				{
					tmp_dowh	= tmp_downh_table.text;
				}
				
				time_limit_back_.SetActive( false );
			}
			// 1日以上
			else if( now_time_ >= 24 * 60 * 60 )
			{
				time_limit_num_.color = Color.white;
				tmp_time = ((int)now_time_) / 60 / 60 / 24;
				
				GameTextBank.TextTable	tmp_downh_table = GameTextBank.GameTextList.GetTable( TextBankSceneName, "PROPHECYLIST_TEXT_04");
				if( tmp_downh_table.text != null)
				{
					tmp_dowh	= tmp_downh_table.text;
				}
				
				time_limit_back_.SetActive( false );
			}
			

			tmp_message += tmp_time.ToString();
			tmp_message += tmp_dowh;
			time_limit_num_.text = tmp_message;
		}

		private void OddsFixingTimeCount()
		{
			string message = "";
			int time = 0;
			time = (int)odds_fixing_time_ / 60;
			int hour = (int)(odds_fixing_time_ / 3600);

			// Under an hour, the whole minutes fill TEXT_06's {0}; otherwise the whole hours fill
			// TEXT_05, so 7300 s gives 2.
			if(odds_fixing_time_ < 60 * 60)
			{
				time = (int)odds_fixing_time_ / 60;

				var table = GameTextBank.GameTextList.GetTable( TextBankSceneName, "PROPHECYLIST_TEXT_06");
				message = string.Format(table.text,time);
			}
			else
			{
				time = (int)odds_fixing_time_ / 3600;
				var table = GameTextBank.GameTextList.GetTable( TextBankSceneName, "PROPHECYLIST_TEXT_05");
				message = string.Format(table.text,time);			
			}
			time_limit_num_.color = Color.white;
			
			time_limit_num_.text = message;
		}
		private void ToggleTimeCount()
		{
			// Both counts fall by frame time and stop at 0.
			now_time_ -= Time.deltaTime;
			if( now_time_ <= 0.0f )
			{
				now_time_ = 0.0f;
			}

			odds_fixing_time_ -= Time.deltaTime;
			if( odds_fixing_time_ <= 0.0f )
			{
				odds_fixing_time_ = 0.0f;
			}

			if(prophecy_data_.index == 9698)
			{
				Debug.Log("now_time_ = " + now_time_);
			}

			// After the odds fix, the time limit is redrawn every frame with no fading.
			if(odds_fixing_time_ <= 0.0f)
			{
				TimeLimitCount();
			}
			else
			{
				toggle_timer_ += Time.deltaTime;

				// The condition reduces to fade_out_flag_ being false, so the half-second fade-out
				// starts only once per cycle, at 1.5 s.
				if(toggle_timer_ >= 1.5f && true == fade_out_flag_ != true)
				{
					label_alpha_tween_ = TweenAlpha.Begin(time_limit_num_.gameObject, 0.5f, 1);
					label_alpha_tween_.from = 1;
					label_alpha_tween_.to = 0;
					label_alpha_tween_.animationCurve = label_curve_;
					fade_out_flag_ = true;
				}
				// At 2 s the label fades back in over 0.5 s and switches to the text toggle_flag_
				// chooses; the flag then flips and the cycle restarts.
				if(toggle_timer_ >= 2.0f)
				{

					label_alpha_tween_ = TweenAlpha.Begin(time_limit_num_.gameObject, 0.5f, 1);
					label_alpha_tween_.from = 0;
					label_alpha_tween_.to = 1;
					label_alpha_tween_.animationCurve = label_curve_;
					if(false == toggle_flag_ )
					{
						TimeLimitCount();
					}
					else
					{
						OddsFixingTimeCount();
					}
					toggle_flag_ = !toggle_flag_;
					toggle_timer_ = 0;
					fade_out_flag_ = false;
				}
			}
		}
		private void Update()
		{

			ToggleTimeCount();
		}
	}
}
