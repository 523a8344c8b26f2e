/*
 * Static helpers used to count a prophecy's answers and bets and to fill its count label and
 * confidence sprite. Null input is treated as empty: counts become 0, the label is blanked and
 * confidence reads as unused.
 */
namespace Academy.ProphecyList
{
	using Academy;
	using Academy.GameData;
	using Academy.Prophecy;
	using System.Collections.Generic;
	using UnityEngine;

	public class ProphecyListUtil
	{
		public const int DefaultSpecialProphecyPossibleCnt = 1;	// 匠予想の可能件数

		public const string SpriteNameFormatConfidence = "prophecytest_confidence_0{0}";	// 予想リスト：配信中リスト・回答済みリスト共通化。0:コンフィ使用, 1:コンフィ未使用


		/// <summary>
		/// An answer counts as a bet when bet_price is 0 or more; a null answer never counts.
		/// </summary>
		public static bool IsBet(ProphecyAnswerData answer)
		{
			if (answer == null)
			{
				return false;
			}

			//--bet_priceの最小は-1.
			//ここでの予想は0から始まる.-1肩はIf文に引っかからないため予想に含まれていない
			if (answer.bet_price >= 0)
			{
				return true;
			}

			return false;
		}

		public static int CountPrediction(List<ProphecyAnswerData> answer_data_list)
		{
			if (answer_data_list == null)
			{
				return 0;
			}

			int result = 0;

			foreach (var item in answer_data_list)
			{
				if (IsBet(item))
				{
					++result;
				}
			}

			return result;
		}

		public static int CountAnswer(List<ProphecyAnswerData> answer_data_list)
		{
			if (answer_data_list == null)
			{
				return 0;
			}

			return answer_data_list.Count;
		}

		/// <summary>
		/// Uses the server's prediction_possible_cnt when it is positive. Otherwise
		/// special-category prophecies allow DefaultSpecialProphecyPossibleCnt and the others allow
		/// one per answer. Example: a count of 0, not special, with 4 answers, gives 4.
		/// </summary>
		public static int GetPredictionPossibleCnt(ProphecyData prophecy_data)
		{
			if (!IsValidProphecyData(prophecy_data))
			{
				return 0;
			}

			if (prophecy_data.prediction_possible_cnt <= 0)
			{
				if (ProphecyUtil.IsSpecialProphecyCategory(prophecy_data))
				{
					return DefaultSpecialProphecyPossibleCnt;
				}
				else
				{
					return CountAnswer(prophecy_data.detail_data.prophecy_answer_data_list);
				}
			}
			else
			{
				return prophecy_data.prediction_possible_cnt;
			}
		}

		public static bool IsValidProphecyData(ProphecyData prophecy_data)
		{
			if (prophecy_data == null || prophecy_data.detail_data == null || prophecy_data.detail_data.prophecy_answer_data_list == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Chooses one of three text formats, each given the bet count and the allowed count. It
		/// uses the zero text when there are no bets, the max text when bets reach the allowed
		/// count, and the normal text otherwise. With 2 bets of 4 allowed the normal text is used;
		/// 4 of 4 uses the max text.
		/// </summary>
		public static void SettingPredictionPossibleCntLabel(ProphecyData prophecy_data, UILabel prediction_possible_cnt_label_)
		{
			if (!IsValidProphecyData(prophecy_data))
			{
				prediction_possible_cnt_label_.text = string.Empty;
				return;
			}

			int prediction_cnt = CountPrediction(prophecy_data.detail_data.prophecy_answer_data_list);
			int prediction_possible_cnt = GetPredictionPossibleCnt(prophecy_data);

			if (prediction_cnt <= 0)
			{
				prediction_possible_cnt_label_.text = string.Format(GameTextBank.GameTextList.GetTable("ProphecyList", "PROPHECYLIST_PREDICTION_CNT_ZERO").text, prediction_cnt, prediction_possible_cnt);
			}
			else if (prediction_cnt >= prediction_possible_cnt)
			{
				prediction_possible_cnt_label_.text = string.Format(GameTextBank.GameTextList.GetTable("ProphecyList", "PROPHECYLIST_PREDICTION_CNT_MAX").text, prediction_cnt, prediction_possible_cnt);
			}
			else
			{
				prediction_possible_cnt_label_.text = string.Format(GameTextBank.GameTextList.GetTable("ProphecyList", "PROPHECYLIST_PREDICTION_CNT").text, prediction_cnt, prediction_possible_cnt);
			}
		}

		/// <summary>
		/// Returns true as soon as any answer has confidence_flag 1.
		/// </summary>
		public static bool IsUsedConfidence(List<ProphecyAnswerData> answer_data_list)
		{
			if (answer_data_list == null)
			{
				return false;
			}

			foreach (var item in answer_data_list)
			{
				if (item.confidence_flag == 1)
				{
					return true;
				}
			}

			return false;
		}

		public static void SettingConfidenceSprite(List<ProphecyAnswerData> answer_data_list, UISprite confidence_sprite)
		{
			if ( IsUsedConfidence(answer_data_list) )
			{
				confidence_sprite.spriteName = string.Format(SpriteNameFormatConfidence, 0);
			}
			else
			{
				confidence_sprite.spriteName = string.Format(SpriteNameFormatConfidence, 1);
				return;
			}
		}

	}
}
