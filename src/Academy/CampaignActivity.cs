using UnityEngine;

namespace Academy
{
	/// <summary>
	/// キャンペーンActivity元クラス
	/// </summary>
	public class CampaignActivity : MonoBehaviour
	{   //項目追加

		// Use this for initialization
		void Start ()
		{   //項目追加
			//キャンペーン情報Actibityセット
			Campaign.SetCampaignActivity (Campaign.CampaignType.tarot, this);
		}
	}
}
