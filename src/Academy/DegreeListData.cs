/*
 * Serves title (degree) records for the my-room scene, taken from
 * AppGameData.temporary.degree_list in Start or on the first read of degree_data_list. The lookups
 * filter that list by id or by sort_id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Academy
{
	namespace MyRoom
	{
		public class DegreeListData : MonoBehaviour
		{
			private List<GameData.DegreeData> degree_data_list_ = new List<GameData.DegreeData>();
			/// <summary>
			/// Reading this while the list is empty calls CreateDegreeData again, so an empty
			/// source is read again on each access.
			/// </summary>
			public List<GameData.DegreeData> degree_data_list { get { if(degree_data_list_.Count == 0) CreateDegreeData(); return degree_data_list_; } }		// 称号一覧

			public List<GameData.DegreeData> GetDegreeDataList()
			{
				return degree_data_list;			
			}

			// 称号IDから称号名の取得
			public string GetDegree(int id)
			{
				// Negative ids and ids with no match both return an empty string. With duplicate
				// ids, the first match wins.
				if (id < 0) return string.Empty;

				List<GameData.DegreeData> list = degree_data_list.Where(d => d.id == id).ToList();
				if (list.Count == 0) return string.Empty;
				return list[0].name;
			}
			
			/// <summary> 指定したソート番号の称号データリストコピー。 </summary>
			/// <param name="sort_id">ソート番号</param>
			public List<GameData.DegreeData> SetSortDegreeDataList(int sort_id)
			{
				// A negative sort number returns null.
				if (sort_id < 0 )
				{
					return null ;
				}

				// Builds a new list each call, so an unmatched sort_id returns an empty list
				// rather than null.
				List<GameData.DegreeData> sort_data_list = new List<GameData.DegreeData>() ;
				for (int i = 0; i < degree_data_list.Count; ++i)
				{
					if (degree_data_list[i].sort_id == sort_id)
					{
						sort_data_list.Add(degree_data_list[i]) ;
					}
				}

				return sort_data_list ;
			}

			// IDからデータを取得する
			public GameData.DegreeData GetDegreeData(int id)
			{
				// Expects the id to exist: with no match, list[0] throws
				// ArgumentOutOfRangeException.
				List<GameData.DegreeData> list = degree_data_list.Where(d => d.id == id).ToList();
				return list[0];
			}

			/// <summary> 称号一覧の作成。 </summary>
			private void CreateDegreeData()
			{
				if (degree_data_list_.Count != 0 ) return;

				degree_data_list_ = AppGameData.temporary.degree_list;
			}

			void Start()
			{
				CreateDegreeData();
			}
		}
	}
}
