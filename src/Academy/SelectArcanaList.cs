/*
 * Builds the arcana card list from pooled prefabs. Each page holds up to four line objects, and
 * each line is filled with cards whose data is read by position from
 * GameSystem.arcana_manager.arcana_data. Preparation sets 14 cards per line. SetArcanaList then
 * fills every page: page 0 takes entries 0 to 55 over four lines, and page 1 takes entries 56 to
 * 69 in its first line only. Cards that carry an ArcanaBattleSelectButton are also kept in
 * select_arcana_list_, which AllSelectButtonLock locks together and Update refreshes about once a
 * second. AllDestroy removes all cards and lines so the list can be built again.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Academy.Arcana;
using Academy.UI;

namespace Academy
{
	namespace ArcanaBattle
	{
		/// <summary>
		/// アルカナ一覧
		/// </summary>
		[AddComponentMenu("ArcanaBattle/SelectArcanaList")]
		public class SelectArcanaList : BattleObjectBase
		{
			/// <summary>
			/// 作成プレハブ
			/// </summary>
			[Serializable]
			class CreatePrefab
			{
				//アルカナ
				public Transform card;
				//ライン
				public Transform line;
			}

			/// <summary>
			/// タブデータ
			/// </summary>
			[Serializable]
			class PageData
			{
				/// <summary>
				/// Grid that holds this page's line objects. It is enabled again after building so
				/// it lays the lines out anew.
				/// </summary>
				public UIGrid line_grid_;
				/// <summary>
				/// Object that SliderActiveSet shows or hides.
				/// </summary>
				public GameObject slider_object_;

				/// <summary>アルカナのタイプ</summary>
				public int arcana_type;

				/// <summary>アルカナのリスト</summary>
				public List<Transform> line_list_ = new List<Transform>();
			}

			/// <summary>
			/// アルカナのタイプ
			/// </summary>
			enum ArcanaType : int
			{
				Minor,
				Protection,
			}

			/// <summary>
			/// 横列最大数
			/// </summary>
			const int max_line_ = 4;

			/// <summary>
			/// 作成するプレハブ
			/// </summary>
			[SerializeField]
			CreatePrefab create_prefab_ = null;

			/// <summary>
			/// スプリング
			/// </summary>
			[SerializeField]
			SpringPosition spring_ = null;

			[SerializeField]
			List<PageData> pages_ = null;

			/// <summary>スプリング</summary>
			public SpringPosition spring
			{
				get { return spring_; }
			}

			/// <summary>
			/// アルカナリスト
			/// </summary>
			List<ArcanaButton> arcana_list_ = new List<ArcanaButton>();

			/// <summary>
			/// Cards from arcana_list_ that also have a select button. Locking and the periodic
			/// SetRest act on these only.
			/// </summary>
			List<ArcanaBattleSelectButton> select_arcana_list_ = new List<ArcanaBattleSelectButton>();

			/// <summary>最大横列</summary>
			int max_line_arcana_;
			/// <summary>
			/// Cards per line on page 1, set in Preparation.
			/// </summary>
			int max_line_def_arcana_;

			/// <summary>
			/// 準備
			/// </summary>
			public override void Preparation(ArcanaBattleController in_controller)
			{
				base.Preparation(in_controller);

				// Both counts must be set before SetArcanaList, because CreateArcanaList uses them
				// to offset into the arcana data.
				max_line_arcana_ = 14;
				max_line_def_arcana_ = 14;
			}

			/// <summary>
			/// アルカナリストをセットする
			/// </summary>
			public void SetArcanaList(BattleArcanaSelect arcana_select = null)
			{
				SliderActiveSet(true);

				// Only page 0's slider is shown here. Each page's grid is enabled after its lines
				// are built so it sorts them again.
				for (int i = 0; i < pages_.Count; i++)
				{
					CreateArcanaLine(i);
					pages_[i].line_grid_.enabled = true;
				}

			}

			public void SliderActiveSet(bool active,int page = 0)
			{
				pages_[page].slider_object_.SetActive(active);
			}

			/// <summary>
			/// アルカナをすべて破棄
			/// </summary>
			public void AllDestroy()
			{
				foreach (var data in arcana_list_)
				{
					GameObject.Destroy(data.gameObject);
				}
				arcana_list_.Clear();
				select_arcana_list_.Clear();

				foreach (var page_data in pages_)
				{
					foreach (var line in page_data.line_list_)
					{
						GameObject.Destroy(line.gameObject);
					}
					page_data.line_list_.Clear();
				}
			}

			public void AllSelectButtonLock(bool is_lock)
			{
				for (int i = 0; i < select_arcana_list_.Count; i++)
				{
					select_arcana_list_[i].button_lock = is_lock;
				}
			}

			/// <summary>
			/// 行作成
			/// </summary>
			void CreateArcanaLine(int page = 0)
			{
				if (page == 1)
				{
					int count = 0;

					// count rises once per element, so this keeps the entries after the first 56.
					// If none of them is non-null, page 1 gets no lines or cards.
					if (!GameSystem.arcana_manager.arcana_data.Where(ar => ++count > 56).ToList().Exists(ar => ar != null))
					{
						return;
					}
				}

				// A page that already holds four lines was built before, so its lines are only
				// shown again and no new cards are added.
				if (pages_[page].line_list_.Count == max_line_)
				{
					for (int i = 0; i < max_line_; i++)
					{
						pages_[page].line_list_[i].gameObject.SetActive(true);
					}
					return;
				}

				for (int i = 0; i < max_line_; i++)
				{
					// A line for index i is created only when the list is exactly that long, so
					// lines are made in order and existing ones are reused.
					if (pages_[page].line_list_.Count == i)
					{
						Transform obj = CreateObj(create_prefab_.line, pages_[page].line_grid_.transform);
						pages_[page].line_list_.Add(obj);
					}

					pages_[page].line_list_[i].GetComponent<UIGrid>().enabled = true;

					CreateArcanaList(pages_[page].line_list_[i].transform, i, page);
				}
			}

			/// <summary>
			/// アルカナリスト作成
			/// </summary>
			void CreateArcanaList(Transform parent, int line_count, int page)
			{
				int max_Num;
				if (page == 1)
				{
					max_Num = max_line_def_arcana_;

					//1行のみ作成する
					if (line_count > 0) return;
				}
				else
				{
					max_Num = max_line_arcana_;
				}

				line_count *= max_Num;

				//1行分のアルカナを作成
				for (int i = 0; i < max_Num; i++)
				{
					Transform obj = CreateArcana(parent);
					ArcanaButton arcana = obj.GetComponent<ArcanaButton>();

					//アルカナのデータを取得し、セットする
					int add_num = i + line_count;

					if (page == 1)
                    {
						// Page 1 follows the 56 entries of page 0 (four lines of 14), so its one
						// line reads entries 56 to 69. The data therefore needs at least 70
						// entries.
						add_num += 56;
					}

					BattleArcanaData arcana_data = GameSystem.arcana_manager.arcana_data[add_num];

					arcana.SetData(arcana_data);
					arcana_list_.Add(arcana);

					//選択ボタンがあれば状態を設定
					ArcanaBattleSelectButton buttons = obj.GetComponent<ArcanaBattleSelectButton>();

					// The select button is optional on the card prefab. Only cards that have it
					// get their state set and are tracked for locking.
					if (buttons != null)
					{
						buttons.SetData();
						buttons.SetRest();
						buttons.list_ist_obj = true;
						buttons.list_parent = pages_[page].line_grid_.transform;
						select_arcana_list_.Add(buttons);
					}
				}
			}

			/// <summary>
			/// アルカナ生成
			/// </summary>
			Transform CreateArcana(Transform parent = null)
			{
				if (parent == null)
				{
					parent = transform;
				}

				//生成
				Transform card_obj = CreateObj(create_prefab_.card, parent);
				return card_obj;
			}

			/// <summary>
			/// オブジェクト生成
			/// </summary>
			Transform CreateObj(Transform create_obj, Transform parent_obj = null)
			{
				if (parent_obj == null)
				{
					parent_obj = transform;
				}

				//生成
				Transform obj = battle_.PoolObjectCreate(create_obj);
				// Setting the parent keeps the world scale, so the local scale is reset to one to
				// match the new parent.
				obj.parent = parent_obj;
				obj.localScale = Vector3.one;
				return obj;
			}

			float time = 0;

			void Update()
			{
				time += Time.deltaTime;

				// time starts at 0, so the first frame refreshes at once and drops it below zero
				// by one second. After that, refreshes come about once per second of summed frame
				// time.
				if(time > 0)
                {
					time -= 1;

					for (int i = 0; i < select_arcana_list_.Count; i++)
					{
						select_arcana_list_[i].SetRest();
					}
				}
			}

			protected override void OnDestroy()
			{
				base.OnDestroy();

				create_prefab_ = null;
				spring_ = null;
				pages_ = null;
				arcana_list_.Clear();
				select_arcana_list_.Clear();
			}
		}
	}
}
