/*
 * Turns a pressed ranking row into navigation. It stores the row's userId on the owning
 * RecodeRanking, records the next state name on the MyRecordState owner and starts
 * ProfileStartFadeOut, which leads to that user's profile.
 */
using API;
using UnityEngine;

namespace Academy.MyRecord
{
	public class RecodeRankingList : BaseList< RecodeRankingData.RecodeData >
	{
		//! マイレコードクラス
		private RecodeRanking recode_ranking_ = null;

		public RecodeRanking recode_ranking
		{
			set{ recode_ranking_ = value; }
		}

		/// <summary>
		/// アイテムが押された時の処理
		/// </summary>
		/// <param name="in_item_data">アイテムのデータ</param>
		protected override void PushItemDelegate(RecodeRankingData.RecodeData in_item_data)
		{
			base.PushItemDelegate( in_item_data );
			recode_ranking_.user_id = in_item_data.userId;
			recode_ranking_.recode_manager.scene_controller_.state.owner.next_state = "ProfileConnectionState";
			recode_ranking_.recode_manager.scene_controller_.state.SetState<MyRecordState.ProfileStartFadeOut>();
		}
	}
}
