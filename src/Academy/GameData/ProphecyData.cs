/*
 * Serializable prophecy list entries: each ProphecyData carries timing and betting figures and a
 * ProphecyDetailData holding the answer choices. Reset clears the entry's stamp and, through
 * ClearAll, the pick fields of every answer, while odds, words and correctness stay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Academy.GameData
{
	[Serializable]
	public class ProphecyListData
	{
		public List<ProphecyData> data;
	}
	
	[Serializable]
	public class ProphecyData
	{
		public int index;
		public string tweetId = "0";
		public string test_title;
		public string time_limit;
		public int category;
		public bool already_stamp;
		public int time_left;
		public bool new_prohecy;
		public int time_limit_second;
		/// <summary>
		/// 敵ヒットスキル用IDを格納しておきたい・・・
		/// </summary>
		public int hit_enemy_id;
		
		public ProphecyDetailData detail_data;
		//0ライト1普通2マスター3大アル
		public int answer_list_type;
		public string open_answer_data;
		public List<API.OldAnswerId> answer_id_list;
		public int odds_fixing_time;
		
		public int giveawayAmount;
		public int totalAmount;
		public int friendBonus;
		public int onceAnswerFlag;
		public int release_date;
		public int prediction_possible_cnt;

		public void Reset()
		{
			already_stamp = false;
			// Throws NullReferenceException if detail_data or its answer list was never filled.
			detail_data.ClearAll();
		}
	}
	
	[Serializable]
	public class ProphecyDetailData
	{
		public string test_detail;
		public string answer_commentary;
		public List<ProphecyAnswerData> prophecy_answer_data_list;

		public void ClearAll()
		{
			// Each answer resets only its own pick fields: the answered flag, bet price and card
			// id.
			foreach (ProphecyAnswerData it_data in prophecy_answer_data_list)
				it_data.Reset();
		}
	}
	
	[Serializable]
	public class ProphecyAnswerData
	{
		public string answer_word;
		public bool already_answer_word;
		public double odds_rate;
		public double bet_odds_rate;
		public int bet_price;
		public int arcana_id;
		public bool answer_correct;
		public bool fast_answer;
		public int free_ride_id;
		public int confidence_flag;
		public int cnt_free_ridden;

		public void Reset()
		{
			already_answer_word = false;
			bet_price = 0;
			// The reset value is -1, not the field's default of 0.
			arcana_id = -1;
		}
	}
}
