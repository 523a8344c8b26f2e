/*
 * List component for personal ranking rows; its push handler only calls the base list handling.
 */
using UnityEngine;
using Academy.GameData;

namespace Academy{
	namespace ClassRoom{
		public class PrivateRankingList : BaseList<PersonRankingData>{

			public PrivateRankingList() : base(){}

			protected override void PushItemDelegate(PersonRankingData in_item_data){
				base.PushItemDelegate(in_item_data);
			}
		}
	}
}
