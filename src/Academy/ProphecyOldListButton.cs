/*
 * Shows one button row for an OldAnswerDataList entry. SetProphecyData stores the entry and copies
 * it into the serialized prophecy_data_ and a friend list. Reload then writes that data into the
 * NGUI widgets, and Click hands both to AppGameData.temporary and opens the Prophecy scene. Reload
 * reads old_data_, so SetProphecyData has to run first.
 */
using UnityEngine;

namespace Academy
{
	namespace ProphecyList
	{
		public class ProphecyOldListButton : Academy.UI.ButtonTemplate
		{
			[SerializeField]
			private UILabel test_title_;
			[SerializeField]
			private UISprite category_line_;
			[SerializeField]
			private UISprite category_name_;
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
			[SerializeField]
			private GameData.ProphecyData prophecy_data_;
			[SerializeField]
			private Common.SpriteNumber index_sprite_num_;
			private API.OldAnswerDataList old_data_;
			/// <summary>
			/// Starts empty and is replaced only when the entry carries a friend list.
			/// </summary>
			private System.Collections.Generic.List<GameData.FriendProphecyData> friend_data_ = new System.Collections.Generic.List<GameData.FriendProphecyData>();

			public void SetProphecyData(API.OldAnswerDataList in_data, int select_num)
			{
				old_data_ = in_data;
				ApiDataParse();
			}

			public void Reload()
			{
				// Wraps the title in NGUI color tags: [000000] sets black text and [-] ends it.
				test_title_.text = "[000000]" + prophecy_data_.test_title + "[-]";
				// Sprite names use the category minus one, so category 3 selects
				// prophecytest_bar2_02 and prophecytest_genre_02.
				category_line_.spriteName = "prophecytest_bar2_0" + (prophecy_data_.category - 1).ToString();
				category_name_.spriteName = "prophecytest_genre_0" + (prophecy_data_.category - 1).ToString();
				category_name_.MakePixelPerfect();
				add_information_.gameObject.SetActive(false);
				// Shows openAnswerDate exactly as received, in white, with its backing hidden.
				time_limit_num_.text = old_data_.openAnswerDate;
				time_limit_num_.color = Color.white;
				time_limit_back_.SetActive(false);
				index_sprite_num_.SetNum(prophecy_data_.index);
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
				// answer_list_type 2 is written on the shared prophecy_data_ object before it is
				// published; the wait-list row writes 1 instead.
				prophecy_data_.answer_list_type = 2;
				AppGameData.temporary.select_prophecy_data = prophecy_data_;
				AppGameData.temporary.select_prophecy_friend_data = friend_data_;
			}

			private void ApiDataParse()
			{
				// Only flags 0 and 1 are mapped; any other value leaves already_stamp as an
				// earlier parse or the serialized default left it.
				if (old_data_.userAnswerFlag == 0)
				{
					prophecy_data_.already_stamp = false;
				}
				else if (old_data_.userAnswerFlag == 1)
				{
					prophecy_data_.already_stamp = true;
				}
				prophecy_data_.category = old_data_.type;
				prophecy_data_.hit_enemy_id = 0;
				prophecy_data_.index = old_data_.id;
				prophecy_data_.new_prohecy = false;
				// Replace turns the two-character sequence backslash n in the server text into a
				// real line break.
				prophecy_data_.test_title = old_data_.detail.Replace("\\n", "\n");
				prophecy_data_.open_answer_data = old_data_.openAnswerDate;
				prophecy_data_.prediction_possible_cnt = old_data_.predictionPossibleCnt;
				// A new list on each parse, so calling SetProphecyData again replaces the answers
				// instead of appending to them.
				prophecy_data_.detail_data.prophecy_answer_data_list = new System.Collections.Generic.List<GameData.ProphecyAnswerData>();
				for (int i = 0; i < old_data_.answerList.Count; i++)
				{
					GameData.ProphecyAnswerData prophecy_answer_data = new GameData.ProphecyAnswerData();
					prophecy_answer_data.answer_word = old_data_.answerList[i].text.Replace("\\n", "\n");
					prophecy_answer_data.already_answer_word = false;
					prophecy_answer_data.bet_price = old_data_.answerList[i].amount;
					prophecy_answer_data.bet_odds_rate = old_data_.answerList[i].amountOds;
					prophecy_answer_data.confidence_flag = old_data_.answerList[i].confidenceFlag;
					prophecy_answer_data.free_ride_id = old_data_.answerList[i].freeRideTo;
					prophecy_data_.detail_data.prophecy_answer_data_list.Add(prophecy_answer_data);
				}
				prophecy_data_.answer_id_list = old_data_.answerId;
				GameData.FriendProphecyDataList friend_prophecy_data_list = new GameData.FriendProphecyDataList();
				// With no friend field, friend_data_ keeps its previous value, which is the empty
				// list on first use.
				if(old_data_.friend != null)
				{
					for (int i = 0; i < old_data_.friend.Count; i++)
					{
						GameData.FriendProphecyData friend_prophecy_data = new GameData.FriendProphecyData();
						friend_prophecy_data.friend_answer_data = new System.Collections.Generic.List<GameData.FriendAnswerData>();
						// Each friend is copied field by field, with its percents cast to float,
						// and each of its answers is copied into friend_answer_data.
						friend_prophecy_data.all_percent = (float)old_data_.friend[i].friendAllPercent;
						friend_prophecy_data.genre_percent = (float)old_data_.friend[i].friendJanePercent;
						friend_prophecy_data.friend_id = old_data_.friend[i].friendId;
						friend_prophecy_data.name = old_data_.friend[i].friendName;
						friend_prophecy_data.level = old_data_.friend[i].friendLevel;
						friend_prophecy_data.iconSrc = old_data_.friend[i].iconSrc;
						for (int j = 0; j < old_data_.friend[i].friendAnswers.Count; j++)
						{
							GameData.FriendAnswerData friend_answer_data = new GameData.FriendAnswerData();
							friend_answer_data.friend_amount = old_data_.friend[i].friendAnswers[j].friendAmount;
							friend_answer_data.friend_anser_id = old_data_.friend[i].friendAnswers[j].friendAnserId;
							friend_answer_data.friend_confident_flg = old_data_.friend[i].friendAnswers[j].friendConfidentFlg;
							friend_answer_data.friend_free_ridden = old_data_.friend[i].friendAnswers[j].friendFreeRidden;
							friend_answer_data.free_ride_to = old_data_.friend[i].friendAnswers[j].freeRideTo;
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
