/*
 * List component for ranking-log entries; a pushed entry gets the base list handling and then a
 * debug trace.
 */
using UnityEngine;
using Academy.GameData;

namespace Academy{
	namespace ClassRoom{
		public class ClassLogRankingList : BaseList<API.ClassRankingLogData.RankingLogData>{

			public ClassLogRankingList() : base(){}

			protected override void PushItemDelegate(API.ClassRankingLogData.RankingLogData in_item_data){
				base.PushItemDelegate(in_item_data);
				Debug.Log("***** ClassRankingList::PushItemDelegate *****");
			}
		}
	}
}
