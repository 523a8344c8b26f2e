/*
 * Fills one row of the amethyst purchase list. CreateAmethystData writes the amethyst count, the
 * product title and the price into the labels held by the serialized ParameterObj. It then wires
 * the row's buy button to the caller's delegate, along with a flag that identifies the row.
 */
using System;
using UnityEngine;
using Academy.GameData;
using Academy.UI;

namespace Academy.Shop
{
	/// <summary>
	/// アメジスト購入リストの項目.
	/// </summary>
	public class ShopAmethystList : MonoBehaviour
	{
		/// <summary>
		/// TextBank.
		/// </summary>
		private const string TextBankSceneName = "Shop";

		[SerializeField]
		private ParameterObj param_obj_ = new ParameterObj();

		/// <summary>
		/// 表示データのセット.
		/// </summary>
		public void CreateAmethystData(ShopAmethystBuyData data, ButtonTemplate.DelegateFlag button_method, int button_flag)
		{
			// A bonus of zero or less picks the one-argument text SHOP_BUY_AMETHYST_01. A positive
			// bonus picks SHOP_BUY_AMETHYST_02, which is formatted with both the base count and
			// the bonus count. For example, amethyst_num 100 with bonus 10 fills both
			// placeholders.
			if(data.bonus_amethyst_num <= 0)
			{
				param_obj_.get_amethyst_label_.text = string.Format(GameTextBank.GameTextList.GetTable(TextBankSceneName, "SHOP_BUY_AMETHYST_01").text, data.amethyst_num);
			}
			else
			{
				param_obj_.get_amethyst_label_.text = string.Format(GameTextBank.GameTextList.GetTable(TextBankSceneName, "SHOP_BUY_AMETHYST_02").text, data.amethyst_num, data.bonus_amethyst_num);
			}

			// アイテム名
			param_obj_.product_name_label_.text = data.title;
			// 値段
			param_obj_.buy_money_label_.text = string.Format("{0}", data.buy_money.ToString("#,0"));

			// ボタンに渡す値
			param_obj_.buy_button_.return_flag = button_flag;
			// button_flag is stored on the button next to the delegate, so one shared handler can
			// tell the rows apart.
			param_obj_.buy_button_.SetDelegate(button_method);
		}

		/// <summary>
		/// 購入リストの項目に必要なパラメータをまとめたクラス.
		/// </summary>
		[Serializable]
		private class ParameterObj
		{
			/// <summary>
			/// 商品名ラベル.
			/// </summary>
			public UILabel product_name_label_;
			
			/// <summary>
			/// 取得アメジスト数.
			/// </summary>
			public UILabel get_amethyst_label_;

			public GameObject bonus_amethyst_object_;

			/// <summary>
			/// 値段.
			/// </summary>
			public UILabel buy_money_label_;

			/// <summary>
			/// 購入ボタン.
			/// </summary>
			public ButtonTemplate buy_button_;
		}
	}
}
