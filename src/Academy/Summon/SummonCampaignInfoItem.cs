/*
 * One campaign information entry on the summon screen: Initialize puts the given text on its
 * label, and ItemTransform exposes the serialized transform for placing the entry.
 */
using UnityEngine;
using Academy.Common;

namespace Academy.Summon
{
  /// <summary>
  /// サモンのキャンペーン情報を表示する項目
  /// </summary>
  public class SummonCampaignInfoItem : MonoBehaviour
  {
      [SerializeField]
      private Transform campaign_info_item_trans_;
      [SerializeField]
      private UILabel campaign_info_label_;
  
      public Transform ItemTransform
      {
          get { return campaign_info_item_trans_; }
      }
  
      public void Initialize(string campaign_info)
      {
          campaign_info_label_.text = campaign_info;
      }
  }
}
