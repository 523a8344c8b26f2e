/*
 * Fills one purchase-history row from a deposit record: fixed captions from the text table, the
 * purchase date and time, the item name, a formatted price, and a second label derived from that
 * price.
 */
using UnityEngine;
using Academy.UI;
using System;
using Academy.Common;

using Academy.GameData;
using API;
using Academy;

namespace Academy.Other
{
	public class BuyHistoryItem : BaseItem<API.GetAmethystData.DepositData>
	{

		[SerializeField]
		UILabel	buy_date_title_label_;
		[SerializeField]
		UILabel	buy_item_title_label_;		

		[SerializeField]
		UILabel	buy_date_label_;
		[SerializeField]
		UILabel	buy_time_label_;
		[SerializeField]
		UILabel	buy_item_label_;		
		[SerializeField]
		UILabel	buy_price_label_;

		[SerializeField]
		UILabel	buy_item_num_lable_;

		/// <summary>
		/// アイテム追加時に呼ばれるコールバック
		/// </summary>
		public override void SetItem( API.GetAmethystData.DepositData in_item_data, PushItemDelegate in_delegate)
		{
			base.SetItem(in_item_data, in_delegate);

			buy_date_title_label_.text	= GameTextBank.GameTextList.GetTable( "Other", "OTHER_TEXT_05" ).text;
			buy_item_title_label_.text	= GameTextBank.GameTextList.GetTable( "Other", "OTHER_TEXT_06" ).text;


			// Year, month, day and hour are not padded; minutes use two digits, so hour 9 and
			// minute 5 show as 9:05.
			buy_date_label_.text 		= in_item_data.date.Year + "/" + item_data_.date.Month + "/" + item_data_.date.Day.ToString(); 
			buy_time_label_.text 		= in_item_data.date.Hour + ":" + item_data_.date.Minute.ToString("D2");
			buy_item_label_.text 		=  in_item_data.itemName;
			// The #,0 format groups thousands, e.g. 1234567 becomes 1,234,567; the Replace turns
			// the alternate grouping character into a comma.
			buy_price_label_.text 		= GameTextBank.GameTextList.GetTable( "Other", "OTHER_TEXT_07" ).text + string.Format( "{0:#,0}", in_item_data.yen ).Replace("٬", ",");

			// Built from the finished price label text, not the raw amount, so it depends on the
			// price label being set first; backslashes are removed and the common unit text is
			// appended.
			buy_item_num_lable_.text 	= buy_price_label_.text.Replace("\\", string.Empty) + GameTextBank.GameTextList.GetTable( "Common", "COMMON_TEXT_001" ).text;


		}
	}
}
