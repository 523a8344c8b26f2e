/*
 * Static checks on prophecy data for the prophecy screens: whether a question is the special
 * category, which answer entry a selection maps to, whether more predictions may be made or the
 * one-left alert applies, and whether a free ride links the user and a friend. Null or invalid
 * input makes most bool checks return false and lookups return null, or a new object when asked
 * for one.
 */
using System.Collections.Generic;
using Academy.GameData;
using Academy.ProphecyList;

namespace Academy.Prophecy
{
	public class ProphecyUtil
	{
		/// <summary>
		/// 自作のジャンルの「特別な運勢」(カテゴリ9)の定数
		/// </summary>
		public const int SpecialProphecyCategory = 9;

		/// <summary>
		/// 自作のジャンルの「特別な運勢」かどうか
		/// </summary>
		public static bool IsSpecialProphecyCategory(ProphecyData data)
		{
			if (data == null)
			{
				return false;
			}

			if (data.category != SpecialProphecyCategory)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 回答データを取得
		/// </summary>
		public static ProphecyAnswerData GetAnswerDataBySelectNum(ProphecyData data, int select_num)
		{
			// select_num is a zero-based index: with 3 answers, 0 to 2 return an entry and 3 or
			// more return null.
			if(data == null || data.detail_data == null || data.detail_data.prophecy_answer_data_list == null
				|| data.detail_data.prophecy_answer_data_list.Count <= select_num)
			{
				return null;
		}

			return data.detail_data.prophecy_answer_data_list[select_num];
		}

		public static bool IsAlreadyAnswer(ProphecyData data, int select_num)
		{
			ProphecyAnswerData answer = GetAnswerDataBySelectNum(data, select_num);
			if(answer == null)
			{
				return false;
			}

			return IsAlreadyAnswer(answer);
		}

		public static bool IsAlreadyAnswer(ProphecyAnswerData answer)
		{
			//予想を的中させたエネミーを取得しているかでの判定になるので、
			//ベットしているかで判定する
			return ProphecyListUtil.IsBet(answer);
		}

		public static bool HasAnswerChoices(ProphecyData prophecy_data)
		{
			if (ProphecyListUtil.IsValidProphecyData(prophecy_data) == false)
			{
				return false;
			}

			int prediction_cnt = ProphecyListUtil.CountPrediction(prophecy_data.detail_data.prophecy_answer_data_list);
			int possible_cnt = ProphecyListUtil.GetPredictionPossibleCnt(prophecy_data);

			//予想可能件数に達していたらfalse
			if (prediction_cnt >= possible_cnt)
			{
				return false;
			}

			//一つでも回答したことがあって、一度きりだったら
			if (prediction_cnt >= 1 && prophecy_data.onceAnswerFlag == 1)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 残り1件になったときのアラートかどうか
		/// </summary>
		public static bool IsShowAlarmPossibleCnt(ProphecyData prophecy_data)
		{
			if (ProphecyListUtil.IsValidProphecyData(prophecy_data) == false)
			{
				return false;
			}

			int prediction_cnt = ProphecyListUtil.CountPrediction(prophecy_data.detail_data.prophecy_answer_data_list);
			int possible_cnt = ProphecyListUtil.GetPredictionPossibleCnt(prophecy_data);
			int active_cnt = ProphecyListUtil.CountAnswer(prophecy_data.detail_data.prophecy_answer_data_list);

			//アクティブな回答数が、可能到達数を超えている
			if (active_cnt <= possible_cnt)
			{
				return false;
			}

			//予想回数が残り回答可能回数の一つ前
			if (prediction_cnt != possible_cnt - 1)
			{
				return false;
			}

			//「特別な運勢」カテゴリが可能到達数1回なら除外
			if (IsSpecialProphecyCategory(prophecy_data) && possible_cnt == 1)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// IDつきの回答情報の配列から、指定したindexの回答情報を探す。無い時はnewした値返す
		/// select_numは0始まりのindexであることに注意
		/// </summary>
		/// <returns>回答情報</returns>
		public static FriendAnswerData GetFriendAnswerData(List<FriendAnswerData> friend_answer_data_list, int select_num, bool is_default_new = false)
		{
			FriendAnswerData default_new = is_default_new ? new FriendAnswerData() : null;
			if (friend_answer_data_list == null)
			{
				return default_new;
			}

			// Friend answer ids start at 1, so select_num 0 matches friend_anser_id 1; the first
			// match is returned.
			int index = select_num + 1;
			foreach(var item in friend_answer_data_list)
			{
				if(item.friend_anser_id == index)
				{
					return item;
				}
			}

			return default_new;
		}

		public static bool IsValidFriendProphecyData(FriendProphecyData friend_data)
		{
			if (friend_data == null || friend_data.friend_answer_data == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// フレンドの運勢で自分に譲るになってるかどうか
		/// </summary>
		public static bool IsFriendFreeRideToMe(FriendProphecyData friend_data, int select_num)
		{
			if (IsValidFriendProphecyData(friend_data) == false)
			{
				return false;
			}

			//自分の回答に対する、選択回答IDを判定
			FriendAnswerData friend_answer_data = GetFriendAnswerData(friend_data.friend_answer_data, select_num);
			if(friend_answer_data == null)
			{
				return false;
			}

			// Compares against the logged-in user's id from GameSystem.
			if (friend_answer_data.free_ride_to != GameSystem.user.parameter.user_id)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 自分の運勢でフレンドに譲るになってるかどうか
		/// </summary>
		public static bool IsMyFreeRideToFriend(ProphecyData data, FriendProphecyData friend_data, int select_num)
		{
			if (IsValidFriendProphecyData(friend_data) == false)
			{
				return false;
			}

			//自分の回答を取得する
			ProphecyAnswerData answer_data = GetAnswerDataBySelectNum(data, select_num);
			if(answer_data == null)
			{
				return false;
			}

			// Matches when the user's own answer's free_ride_id equals the friend's id;
			// friend_answer_data must still be non-null for the validity check above to pass.
			if (answer_data.free_ride_id != friend_data.friend_id)
			{
				return false;
			}

			return true;
		}
	}

}
