/*
 * Fills one ranking-log row from a RankingLogData with user name, shortened action time, level and
 * a coloured message. The message opens with an NGUI colour tag, blue for the current user's own
 * entries and black otherwise. The arcana name and a result phrase chosen by result.type follow,
 * and [-] closes the tag.
 */
using System;
using UnityEngine;
using Academy.UI;
using static API.ClassRankingLogData;

namespace Academy{
	namespace ClassRoom{
		public class ClassRankingLogItem : BaseItem<RankingLogData>{

			[SerializeField]
			private UILabel name_label_;

			[SerializeField]
			private UILabel time_label_;
			
			[SerializeField]
			private UILabel level_label_;
			
			[SerializeField]
			private UILabel message_label_;

			private static readonly int COLOR_CHANGE_DAMAGE = 10000;

			public override void SetItem(RankingLogData in_item_data, PushItemDelegate in_delegate){
				base.SetItem(in_item_data, in_delegate);

				this.name_label_.text = in_item_data.userName;

				// Removes the current year and its dash, then turns the remaining dashes into
				// slashes. A current-year time loses its year, while times from other years keep
				// theirs, written with slashes.
				this.time_label_.text = in_item_data.actionTime.Replace(string.Format("{0}{1}", DateTime.Now.Year, '-'), string.Empty).Replace('-', '/');

				this.level_label_.text = GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_02").text + "." + in_item_data.level;

				string color = "[000000]"; // ブラック
				if(in_item_data.userId == GameSystem.user.parameter.user_id){
					color = "[0000FF]"; // ブルー
				}

				var message = color + in_item_data.arcanaName;

				// Result types outside 1 to 4 add no phrase, leaving only the arcana name inside
				// the colour tag.
				switch(in_item_data.result.type){
					// 敗北
					case 1:
						message += this.GetClassText("CLASS_ROOM_TEXT_08"); 
						break;
					
					// 討伐
					case 2: 
						// Damage of at least COLOR_CHANGE_DAMAGE (10000) puts texts 10 and 11
						// around the number. Lower damage puts the number alone between texts 09
						// and 12.
						if(in_item_data.result.damage >= COLOR_CHANGE_DAMAGE){
							message += this.GetClassText("CLASS_ROOM_TEXT_09") + this.GetClassText("CLASS_ROOM_TEXT_10") + in_item_data.result.damage.ToString() + this.GetClassText("CLASS_ROOM_TEXT_11") + this.GetClassText("CLASS_ROOM_TEXT_12");
						}else{
							message += this.GetClassText("CLASS_ROOM_TEXT_09") + in_item_data.result.damage.ToString() + this.GetClassText("CLASS_ROOM_TEXT_12");
						}
						break;
					
					// 捕獲
					case 3: 
						message += GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_13").text; 
						break;
					
					// 脱走
					case 4:
						message += GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_15").text; 
						this.level_label_.text = string.Empty; // Lv.は何も追加しない
						break;
				}
				message += "[-]";
				this.message_label_.text = message;
			}

			private string GetClassText(string in_tag) {
				return GameTextBank.GameTextList.GetTable("ClassRoom", in_tag).text;
			}
		}
	}
}
