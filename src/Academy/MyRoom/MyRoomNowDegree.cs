/*
 * Each time the object is enabled, fills every label with the name of the degree in the same slot
 * of the user's degree_id list, and leaves the label empty for an id of -1.
 */
using UnityEngine;

namespace Academy.MyRoom
{
	public class MyRoomNowDegree : MonoBehaviour
	{
		//	呼び出すラベル
		[SerializeField]	UILabel[]	degree_label_;

		void OnEnable()
		{
			//メインウインドウにメインで使用してる4つの套装名前が更新されるように追加
			for(int i=0; i<this.degree_label_.Length; ++i)
			{
				if(GameSystem.user.parameter.degree_list.degree_id[i] == -1)		this.degree_label_[i].text = string.Empty;
				
				else
				{
			
					int									degree_id	= GameSystem.user.parameter.degree_list.degree_id[i];
		
					Academy.GameData.DegreeData			data		= GameSystem.degree_list_data.GetDegreeData(degree_id);

					this.degree_label_[i].text	= data.name;
				}
			}
		}
	}	
}
