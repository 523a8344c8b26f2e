/*
 * Shows one button row for an AnswerWaitDataList entry. SetProphecyData stores the entry and
 * parses it into the serialized prophecy_data_, including hit_enemy_id looked up from
 * arcana_manager and any friend answers. Reload writes that data into the NGUI widgets, and Click
 * publishes it with answer_list_type 1 to AppGameData.temporary and opens the Prophecy scene.
 * Reload depends on an earlier SetProphecyData call having filled prophecy_data_.
 */
using UnityEngine;

namespace Academy
{
	namespace ProphecyList
	{
		public class ProphecyWaitListButton : Academy.UI.ButtonTemplate
		{
			[SerializeField]
			private UISprite back_ground_;
			[SerializeField]
			private UILabel test_title_;
			[SerializeField]
			private UISprite category_line_;
			[SerializeField]
			private UISprite category_name_;
			[SerializeField]
			private UISprite already_stamp_;
			[SerializeField]
			private UISprite new_prophecy_;
			[SerializeField]
			private UISprite add_information_;
			[SerializeField]
			private UISprite confidence_sprite_;
			[SerializeField]
			private UILabel prediction_possible_cnt_label_;
			[SerializeField]
			private UIDragScrollView drag_scroll_object_;
			[SerializeField]
			private UILabel time_limit_num_;
			[SerializeField]
			private GameObject time_limit_back_;
			/// <summary>
			/// Reused across SetProphecyData calls; ApiDataParse overwrites its fields in place.
			/// </summary>
			[SerializeField]
			private GameData.ProphecyData prophecy_data_;
			[SerializeField]
			private Common.SpriteNumber index_sprite_num_;
			[SerializeField]
			private UISprite friend_status_sprite_;
			private API.AnswerWaitDataList wait_data_;
			/// <summary>
			/// Starts empty and is replaced only when the entry carries a friend list.
			/// </summary>
			private System.Collections.Generic.List<GameData.FriendProphecyData> friend_data_ = new System.Collections.Generic.List<GameData.FriendProphecyData>();

			public void SetProphecyData(API.AnswerWaitDataList in_data, int select_num)
			{
				wait_data_ = in_data;
				ApiDataParse();
			}

			public void Reload()
			{
				// [000000] makes the title black in NGUI markup and [-] closes the color.
				test_title_.text = "[000000]" + prophecy_data_.test_title + "[-]";
				// Category 1 maps to prophecytest_bar2_00, because the sprite index is the
				// category minus one.
				category_line_.spriteName = "prophecytest_bar2_0" + (prophecy_data_.category - 1).ToString();
				category_name_.spriteName = "prophecytest_genre_0" + (prophecy_data_.category - 1).ToString();
				category_name_.MakePixelPerfect();
				// Unlike the old-list row, the time label is left empty here.
				time_limit_num_.text = string.Empty;
				time_limit_num_.color = Color.white;
				time_limit_back_.SetActive(false);
				index_sprite_num_.SetNum(prophecy_data_.index);
				bool confidence_flag = false;
				for (int i = 0; i < prophecy_data_.detail_data.prophecy_answer_data_list.Count; i++)
				{
					if (prophecy_data_.detail_data.prophecy_answer_data_list[i].bet_price >= 0)
					{
						confidence_flag = true;
					}
				}
				// ApiDataParse always sets new_prohecy to false, so this hides the badge after
				// every parse.
				new_prophecy_.gameObject.SetActive(prophecy_data_.new_prohecy);
				add_information_.gameObject.SetActive(false);
				// SetFriendStatus only hides friend_status_sprite_.
				SetFriendStatus();
				ProphecyListUtil.SettingPredictionPossibleCntLabel(prophecy_data_, prediction_possible_cnt_label_);
				ProphecyListUtil.SettingConfidenceSprite(prophecy_data_.detail_data.prophecy_answer_data_list, confidence_sprite_);
			}

			public void SetScrollView(UIScrollView scroll_view)
			{
				drag_scroll_object_.scrollView = scroll_view;
			}

			public override void Click()
			{
				GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Prophecy);
				prophecy_data_.answer_list_type = 1;
				AppGameData.temporary.select_prophecy_data = prophecy_data_;
				AppGameData.temporary.select_prophecy_friend_data = friend_data_;
			}

			private void SetFriendStatus()
			{
				friend_status_sprite_.gameObject.SetActive(false);
			}

			private void ApiDataParse()
			{
				// Only flags 0 and 1 are mapped; other values keep the earlier already_stamp.
				if (wait_data_.predictFlag == 0)
				{
					prophecy_data_.already_stamp = false;
				}
				else if (wait_data_.predictFlag == 1)
				{
					prophecy_data_.already_stamp = true;
				}
				prophecy_data_.category = wait_data_.type;
				// The server's suit, number and rank are each shifted down by one before the
				// lookup, so suit 2, number 5, rank 1 become GetID(1, 4, 0).
				prophecy_data_.hit_enemy_id = GameSystem.arcana_manager.GetID(wait_data_.enemy.suit-1, wait_data_.enemy.number-1, wait_data_.enemy.rank-1);
				prophecy_data_.index = wait_data_.id;
				prophecy_data_.new_prohecy = false;
				prophecy_data_.test_title = wait_data_.detail.Replace("\\n", "\n");
				prophecy_data_.prediction_possible_cnt = wait_data_.predictionPossibleCnt;
				// A fresh answer list on each parse, so repeated calls do not accumulate entries.
				prophecy_data_.detail_data.prophecy_answer_data_list = new System.Collections.Generic.List<GameData.ProphecyAnswerData>();
				for (int i = 0; i < wait_data_.answerlist.Count; i++)
				{
					GameData.ProphecyAnswerData prophecy_answer_data = new GameData.ProphecyAnswerData();
					prophecy_answer_data.answer_word = wait_data_.answerlist[i].text.Replace("\\n", "\n");
					prophecy_answer_data.already_answer_word = false;
					prophecy_answer_data.bet_price = wait_data_.answerlist[i].amount;
					prophecy_answer_data.bet_odds_rate = wait_data_.answerlist[i].amountOds;
					prophecy_answer_data.confidence_flag = wait_data_.answerlist[i].confidenceFlag;
					prophecy_answer_data.free_ride_id = wait_data_.answerlist[i].freeRideTo;
					prophecy_data_.detail_data.prophecy_answer_data_list.Add(prophecy_answer_data);
				}
				GameData.FriendProphecyDataList friend_prophecy_data_list = new GameData.FriendProphecyDataList();
				// With no friend field, friend_data_ keeps its previous list.
				if(wait_data_.friend != null)
				{
					for (int i = 0; i < wait_data_.friend.Count; i++)
					{
						GameData.FriendProphecyData friend_prophecy_data = new GameData.FriendProphecyData();
						friend_prophecy_data.friend_answer_data = new System.Collections.Generic.List<GameData.FriendAnswerData>();
						// Percents are cast to float, and each friend answer is copied field by
						// field into a new list.
						friend_prophecy_data.all_percent = (float)wait_data_.friend[i].friendAllPercent;
						friend_prophecy_data.genre_percent = (float)wait_data_.friend[i].friendJanePercent;
						friend_prophecy_data.friend_id = wait_data_.friend[i].friendId;
						friend_prophecy_data.name = wait_data_.friend[i].friendName;
						friend_prophecy_data.level = wait_data_.friend[i].friendLevel;
						friend_prophecy_data.iconSrc = wait_data_.friend[i].iconSrc;
						for (int j = 0; j < wait_data_.friend[i].friendAnswers.Count; j++)
						{
							GameData.FriendAnswerData friend_answer_data = new GameData.FriendAnswerData();
							friend_answer_data.friend_amount = wait_data_.friend[i].friendAnswers[j].friendAmount;
							friend_answer_data.friend_anser_id = wait_data_.friend[i].friendAnswers[j].friendAnserId;
							friend_answer_data.friend_confident_flg = wait_data_.friend[i].friendAnswers[j].friendConfidentFlg;
							friend_answer_data.friend_free_ridden = wait_data_.friend[i].friendAnswers[j].friendFreeRidden;
							friend_answer_data.free_ride_to = wait_data_.friend[i].friendAnswers[j].freeRideTo;
							friend_prophecy_data.friend_answer_data.Add(friend_answer_data);
						}
						friend_prophecy_data_list.friend_prophecy_list.Add(friend_prophecy_data);
					}
					friend_data_ = friend_prophecy_data_list.friend_prophecy_list;
				}
			}

			private enum FriendStatus
			{
				NonFriend,
				FriendConfidentNon,
				FriendConfidentOn
			}

		}
	}
}
