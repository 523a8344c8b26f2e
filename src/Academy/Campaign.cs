using System.Collections.Generic;

namespace Academy
{
	public static class Campaign
	{ //項目追加
		public enum CampaignType
		{ //タロットキャンペーン
			tarot = 1	// タロット
		}

		/// <summary>
		/// キャンペーン情報
		/// </summary>
		private static Dictionary<int,bool> status_ = new Dictionary<int, bool>();
		/// <summary>
		/// キャンペーンActivity情報
		/// </summary>
		private static Dictionary<int, CampaignActivity> activity_ = new Dictionary<int, CampaignActivity> ();
		/// <summary>
		/// キャンペーン状況
		/// </summary>
		/// <param name="in_type">種類.</param>
		public static bool campaign_status (CampaignType in_type)
		{
			// The indexer throws KeyNotFoundException until SetCampaignStatus has been called for
			// this type.
			return status_ [(int)in_type];
		}

		/// <summary>
		/// キャンペーンの状況を更新
		/// </summary>
		/// <param name="in_type">タイプ.</param>
		/// <param name="in_status">状態.</param>
		public static void SetCampaignStatus(CampaignType in_type, bool in_status)
		{
			if (status_.ContainsKey((int)in_type)) 
			{
				status_ [(int)in_type] = in_status;
			} 
			else 
			{
				status_.Add ((int)in_type, in_status);
			}
			CampaignActivity activity = null;
			// The status is stored even before an activity registers, and that later activity is
			// shown or hidden by it when it registers.
			if (activity_.TryGetValue ((int)in_type, out activity)) 
			{
				activity.gameObject.SetActive (in_status);
			}
		}

		/// <summary>
		/// アクティビティーのセット
		/// </summary>
		/// <param name="in_type">種類.</param>
		/// <param name="in_activity">アクティビティー</param>
		public static void SetCampaignActivity(CampaignType in_type, CampaignActivity in_activity)
		{
			if (activity_.ContainsKey ((int)in_type)) 
			{
				// Only a different instance replaces the stored one, so a reloaded scene's
				// activity replaces the destroyed one.
				if (activity_ [(int)in_type].GetInstanceID () != in_activity.GetInstanceID ()) 
				{
					activity_ [(int)in_type] = in_activity;
				}
			} 
			else 
			{
				activity_.Add ((int)in_type, in_activity);
			}
			bool status;
			if (status_.TryGetValue ((int)in_type, out status)) 
			{
				in_activity.gameObject.SetActive (status);
			}
		}
	}
}
