/*
 * Fills a purchase confirmation dialog and binds its OK and cancel buttons to the caller's
 * delegates. The first Setup builds the text from amethyst purchase data, routes the Android back
 * key to cancel and sets panel depth and sorting. The second Setup takes ready-made text and
 * changes neither. ClearBuyButtonDelegate removes the bindings again.
 */
using UnityEngine;
using API;
using Academy.GameData;
using GameTextBank;
using Academy.UI;

namespace Academy.Shop
{
  public class BuyPopObject : MonoBehaviour
  {
    [SerializeField]
    private UIPanel panel_;
    [SerializeField]
    private UILabel item_text;
    [SerializeField]
    private UILabel item_buy;
    [SerializeField]
    private DecisionButton buy_ok_button;
    [SerializeField]
    private DecisionButton buy_cancel_button;
    [SerializeField]
    private AndroidBackKey android_back_key_;

    public void Setup(ShopAmethystBuyData data, ButtonTemplate.DelegateFlag ok, ButtonTemplate.DelegateFlag cancel, int depth, int sort_order = 0)
    {
      android_back_key_.SetSendMessageObject(buy_cancel_button.gameObject, "OnClick");

      // The bonus line is filled only for a nonzero bonus, for example 1500 gives "+1,500";
      // otherwise the third line is empty.
      var bonus_amethyst_string = (data.bonus_amethyst_num != 0) ? string.Format("+{0}", data.bonus_amethyst_num.ToString("#,0")) : string.Empty;
      item_text.text = string.Format("{0}\n{1}こ\n{2}", data.title, data.amethyst_num.ToString("#,0"), bonus_amethyst_string);
      // The price string is parsed as an int so it can be grouped, for example "12000" shows as
      // "12,000"; a non-numeric price throws FormatException.
      item_buy.text = GameTextList.GetTable("Common", "COMMON_TEXT_002").text + " " + int.Parse(data.price).ToString("#,0");
      buy_ok_button.SetDelegate(ok);
      buy_cancel_button.SetDelegate(cancel);
      panel_.sortingOrder = sort_order;
      panel_.depth = depth;
    }

    public void Setup(string in_item_text, string in_item_buy, ButtonTemplate.DelegateFlag ok, ButtonTemplate.DelegateFlag cancel)
    {
      item_text.text = in_item_text;
      item_buy.text = GameTextList.GetTable("Common", "COMMON_TEXT_002").text + " " + in_item_buy;
      buy_ok_button.SetDelegate(ok);
      buy_cancel_button.SetDelegate(cancel);
    }

    public void ClearBuyButtonDelegate()
    {
      android_back_key_.SetSendMessageObject(null, "OnClick");
      buy_ok_button.SetDelegate(null);
      buy_cancel_button.SetDelegate(null);
    }
  }
}  // Academy
