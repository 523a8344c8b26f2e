/*
 * Lets the player pick which degree id fills one slot, select_degree_num_, of the user's degree
 * list, browsing degrees one consonant page at a time. Start takes use_degree_id_ from the user
 * parameters. SelectDegree and CancelDegreeSet write it back to those parameters.
 * OpenChangeDegreeList copies the list into save_degree_id_, and the decision button compares the
 * current slot against that copy to show whether anything changed. CreateList rebuilds pooled rows
 * for current_consonant_ and keeps one extra remove row that sets the slot to -1. The page arrows
 * step the consonant and rebuild the list. Start must run before OpenChangeDegreeList because it
 * binds the list and the row parent.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy;
using Academy.Common;
using Academy.UI;
using Academy.GameData;
using GameTextBank;
using System.Linq;

namespace Academy.MyRoom
{
	public class MyRoomChangeDegreeSet : MonoBehaviour
	{
		#region データクラス

		[System.Serializable]
		class UseDegreeOnject
		{
			public Academy.UI.ButtonTemplate button;
			public UILabel name;
		}

		private class SaveDegreeDataId
		{
			public int[] save_degree_list;
		}

		#endregion

		#region 変数

		#region 定数

		private const string use_degree_button_on_ = "myroom_dummy_on";
		private const string use_degree_button_off_ = "myroom_dummy_off";
		private const string decision_button_sprite = "my_decision_0";
		/// <summary>
		/// Passed to page_.Initialize as the page count.
		/// </summary>
		private const int page_num_ = 10;  // ページ数

		#endregion

		#region SerializeField変数

		[SerializeField]
		private Transform degree_onject_prefab_;

		[SerializeField]
		private UIGrid grid_;

		[SerializeField]
		private PageNumList page_;

		[SerializeField]
		private UISlider slider_;

		[SerializeField]
		private UISprite current_sprite_;

		[SerializeField]
		private UIScrollView scroll_view_;

		[SerializeField]
		private UILabel select_degree_label_;

		[SerializeField]
		private UILabel select_degree_detail_label_;

		[SerializeField]
		private ButtonTemplate decision_button_;

		[SerializeField]
		private ButtonTemplate cancel_button_;

		[SerializeField]
		private UILabel none_data_label_;

		[SerializeField]
		private GameObject degree_frame_obj_;

		#endregion

		#region privateメンバ変数
		
		/// <summary>
		/// Holds one degree id per slot, where -1 marks an empty slot; edits to it go through
		/// select_degree_num_.
		/// </summary>
		private List<int> use_degree_id_ = new List<int>();

		private List<SelectDegreeObject> select_degrees_ = new List<SelectDegreeObject>();

		private Transform list_parent_;

		private int current_select_use_degree_ = -1;

		/// <summary>
		/// Starts at 0 and selects which consonant's degrees CreateList shows.
		/// </summary>
		private int current_consonant_;

		/// <summary>
		/// Filtered to the current consonant and sorted by sort_id; a row's return_flag is its
		/// index here.
		/// </summary>
		private List<DegreeData> current_degree_data_ = new List<DegreeData>();

		/// <summary>
		/// The slot being edited; for slot 0, SetRemoveButton turns off the remove row.
		/// </summary>
		private int select_degree_num_;

		/// <summary>
		/// A copy of the slots taken when the list opens; SetDecisionButton compares against it.
		/// </summary>
		private SaveDegreeDataId save_degree_id_ = new SaveDegreeDataId();

		/// <summary>
		/// Kept across page rebuilds because DestroyList only removes select_degrees_; it is
		/// released only when a page has no degrees.
		/// </summary>
		private SelectDegreeObject remove_button_;
		#endregion

		#endregion

		#region メソッド

		#region publicメソッド

		/// <summary>
		/// SaveDegreeData runs before CreateList and SetDecisionButton so both see the fresh copy;
		/// right after opening, the slot equals its copy, so the decision button shows its "1"
		/// sprite.
		/// </summary>
		public void OpenChangeDegreeList(int select_num)
		{
			select_degree_num_ = select_num;

			SetRemoveButton();

			cancel_button_.ui_sprite.spriteName = "my_disengage";
			cancel_button_.enabled = true;

			SaveDegreeData();
			CreateList();	
			NowSetDegreeData();
			SetDecisionButton();
		}
			
		// 称号3つ選んだところまで戻す
		public void CancelDegreeSet()
		{
			// Empties the chosen slot and writes the whole list back to the user parameters.
			use_degree_id_[select_degree_num_] = -1;
			GameSystem.user.parameter.degree_list.degree_id = use_degree_id_;

			NowSetDegreeData();
		}

		public void SetMainDegree()
		{
			// Slot 0 always supplies the main degree.
			GameSystem.user.parameter.main_degree = use_degree_id_[0];
		}
		#endregion

		#region privateメソッド

		private void SaveDegreeData()
		{
			// A new array, so later edits to use_degree_id_ leave the copy as it was.
			save_degree_id_.save_degree_list = new int[use_degree_id_.Count];

			for (int i = 0; i < use_degree_id_.Count; ++i)
			{
				save_degree_id_.save_degree_list[i] = use_degree_id_[i];
			}
		}

		// 今の状態をセットする
		private void NowSetDegreeData()
		{
			// An empty slot shows the no-degree text, hides the frame and colours the remove row
			// red; a set slot shows its name and explanation in orange.
			if (use_degree_id_[select_degree_num_] == -1)
			{
				select_degree_label_.text = GameTextList.GetTable("MyRoom", "NON_DEGREE_NAME").text;
				select_degree_label_.color = Color.black;
				select_degree_detail_label_.text = string.Empty;
				if (remove_button_ != null)
				{
					remove_button_.SetColor(Color.red);
				}
				degree_frame_obj_.SetActive(false);
			}
			else
			{
				DegreeData degree_data = GameSystem.degree_list_data.GetDegreeData(use_degree_id_[select_degree_num_]);
				select_degree_label_.color = new Color(0.929f,0.349f,0.000f);
				select_degree_label_.text = degree_data.name;
				select_degree_detail_label_.text = degree_data.explanation;
				if (remove_button_ != null)
				{
					remove_button_.SetColor(Color.black);
				}
				degree_frame_obj_.SetActive(true);
			}
		}

		// 称号の選択（右側で選択するよ）
		private void SelectDegree(int flag)
		{
			if (select_degree_num_ < 0)
			{
				return;
			}

			int set_id = current_degree_data_[flag].id;
			// Keeps any id from filling two slots; for example, with slots [5,-1,-1] and slot 1
			// selected, picking 5 only refreshes the display and slot 1 stays -1.
			if (use_degree_id_.Exists((d) => d == set_id))
			{
				NowSetDegreeData();
			}
			else
			{
				SetUseDegree(flag);
			}

			GameSystem.user.parameter.degree_list.degree_id = use_degree_id_;
			SetDecisionButton();


		}

		/// <summary>
		/// The flag is ignored; the remove row always empties the slot being edited.
		/// </summary>
		private void RemoveSelect(int flag)
		{
			use_degree_id_[select_degree_num_] = -1;
			NowSetDegreeData();
			SetDecisionButton();
		}

		// 称号3つの中で選択したボタンの場所にセットする
		private void SetUseDegree(int id)
		{
			// current_degree_dataはそのページの中での番号なので、
			// セットするデータ位置を渡している
			int add_data_num = current_degree_data_[id].id;
			// id is a row index on this page; for example, row 2 stores current_degree_data_[2].id
			// into the edited slot.
			use_degree_id_[select_degree_num_] = add_data_num;

			NowSetDegreeData();
		}

		/// <summary>
		/// Finds the other slot that already holds the picked id and gives it the edited slot's old
		/// id, or -1 if that slot was empty; the edited slot itself is not written here.
		/// </summary>
		private void SetChangeUseDegree(int id)
		{
			int data_id = current_degree_data_[id].id;
			int set_num = -1;
			if (use_degree_id_[select_degree_num_] >= 0)
			{
				set_num = use_degree_id_[select_degree_num_];
			}
			for (int i = 0; i < use_degree_id_.Count; ++i)
			{
				if (use_degree_id_[i] == data_id)
				{
					use_degree_id_[i] = set_num;
					break;
				}
			}
			
		}

		// リストを作る
		// クリエイト用フラグがtrueの時は、開いてるボタンの中から作る
		// falseの時は、セーブしたデータから作る
		private void CreateList(bool is_set_check = true)
		{
			// 作る前に既に作ってあるリストを削除
			DestroyList();

			// 該当する子音のデータだけにする
			current_degree_data_ = GameSystem.degree_list_data.GetDegreeDataList().Where(d => d.consonant_id == current_consonant_).ToList();

			// 選択数でソート
			current_degree_data_.Sort((a, b) => a.sort_id - b.sort_id);

			// 子音によって変える必要あり
			current_sprite_.spriteName = string.Format("myroom_listnm_0{0}", current_consonant_);

			// An empty page shows the no-degree label and returns the remove row to the pool, so
			// the next non-empty page creates a new one.
			if (current_degree_data_.Count <= 0)
			{
				none_data_label_.text = "称号がありません";
				if (remove_button_ != null)
				{
					GameSystem.scene_controller.PoolDespown(remove_button_.transform);
					remove_button_ = null;
				}
				// 一個もないとき
				// まずボタンを消す
				// 開始時固定で一回作る
			}
			else if(remove_button_ == null)
			{
				none_data_label_.text = string.Empty;
				SelectDegreeObject none_data_color = CreateObject();
				none_data_color.SetNoneData();
				none_data_color.SetDelegate(RemoveSelect);
				// A flag of -1 keeps the remove row apart from the degree rows, whose flags start
				// at 0.
				none_data_color.return_flag = -1;
				remove_button_ = none_data_color;
				remove_button_.SetColor(Color.red);
			}

			SetRemoveButton();
			// delegateが切れてるかもしれないので、複数回呼ぶ
			Invoke("SetRemoveButton", 0.1f);

			for (int i = 0; i < current_degree_data_.Count; i++)
			{
				SelectDegreeObject degree_select = CreateObject();
				// The first build passes no saved list, while page changes call with false and
				// pass the copy taken on opening.
				if (is_set_check)
				{
					degree_select.SetData(current_degree_data_[i].id, null);
				}
				else
				{
					degree_select.SetData(current_degree_data_[i].id, save_degree_id_.save_degree_list);
				}
				degree_select.SetDelegate(SelectDegree);
				degree_select.return_flag = i;
				select_degrees_.Add(degree_select);
			}

			// The list parent stays hidden until ListActive runs 0.01 s later; the grid and scroll
			// view are reset before that.
			slider_.value = 0;
			grid_.Reposition();
			scroll_view_.ResetPosition();
			Invoke("ListActive", 0.01f);
		}

		private SelectDegreeObject CreateObject()
		{
			// Rows come from the scene pool and are put under the grid with unit scale so the grid
			// lays them out at their prefab size.
			Transform create = GameSystem.scene_controller.PoolObjectCreate(degree_onject_prefab_);
			create.parent = list_parent_;
			create.localScale = Vector3.one;
			SelectDegreeObject degree_select = create.GetComponent<SelectDegreeObject>();
			return degree_select;
		}

		// プレハブを削除
		private void DestroyList()
		{
			// 既に開いてるプレハブ
			for (int i = 0; i < select_degrees_.Count; i++)
			{
				// Unity destroys objects at the end of the frame, so detaching first takes rows
				// out of the grid before the next Reposition.
				select_degrees_[i].gameObject.transform.parent = null;
				Destroy(select_degrees_[i].gameObject);
			}
			select_degrees_.Clear();
		}

		// 非アクティブからアクティブにして同フレームだと、グリッドがずれるっぽいので、
		// 数フレーム待ってからの発動させるために用意
		private void ListActive()
		{
			list_parent_.gameObject.SetActive(true);
			slider_.value = 0;
		}

		// ページ送り
		private void NextPage(int flag)
		{
			// The list is hidden before the rebuild; CreateList's delayed ListActive shows it
			// again.
			current_consonant_++;
			page_.SetPageNum(current_consonant_, false);

			list_parent_.gameObject.SetActive(false);
			CreateList(false);
		}


		private void SetDecisionButton()
		{
			try{
			// A changed slot gets the "0" sprite and ResetLayer, and an unchanged one gets "1" and
			// OutLayer; any exception, such as a slot index missing from the copy, retries after
			// 0.1 s.
			if (save_degree_id_.save_degree_list[select_degree_num_] != use_degree_id_[select_degree_num_])
			{
				decision_button_.ui_sprite.spriteName = decision_button_sprite + "0";
				decision_button_.ResetLayer();
			}
			else
			{
				decision_button_.ui_sprite.spriteName = decision_button_sprite + "1";
				decision_button_.OutLayer();
			}
			}catch{
				Invoke("SetDecisionButton",0.1f);
			}
		}

		private void SetRemoveButton()
		{
			if (remove_button_ == null)
				return;
			// Slot 0 cannot be emptied: its remove row loses its collider and turns gray, while
			// other slots show red when empty and black when set.
			if (select_degree_num_ == 0)
			{
				remove_button_.collider.enabled = false;
				remove_button_.SetColor(Color.gray);
			}
			else
			{
				remove_button_.collider.enabled = true;
				if (use_degree_id_[select_degree_num_] == -1)
				{
					remove_button_.SetColor(Color.red);
				}
				else
				{
					remove_button_.SetColor(Color.black);
				}
			}
		}

		// ページ戻し
		private void BackPage(int flag)
		{
			current_consonant_--;
			page_.SetPageNum(current_consonant_, false);

			list_parent_.gameObject.SetActive(false);
			CreateList(false);
		}

		#endregion

		#region Unity関数

		// 初期化
		void Start()
		{
			// Binds the slot list and the row parent before the first CreateList, which both
			// depend on.
			use_degree_id_ = GameSystem.user.parameter.degree_list.degree_id;
			list_parent_ = grid_.transform;

			page_.Initialize(page_num_);
			page_.SetPageNum(current_consonant_, false);
			page_.IconSpriteSet(5);
			page_.SetArrowDelegate(BackPage, NextPage);

			CreateList();

		}

		/// <summary>
		/// Clears the button delegates and drops references so that nothing outlives this
		/// component.
		/// </summary>
		void OnDestroy()
		{
			decision_button_.DelegateClear();
			cancel_button_.DelegateClear();
			degree_onject_prefab_ = null;
			grid_ = null;
			page_ = null;
			slider_ = null;
			current_sprite_ = null;
			scroll_view_ = null;
			select_degree_label_ = null;
			select_degree_detail_label_ = null;
			decision_button_ = null;
			cancel_button_ = null;
			none_data_label_ = null;
			degree_frame_obj_ = null;
			use_degree_id_ = null;
			select_degrees_.Clear();
			select_degrees_ = null;
			list_parent_ = null;
			current_degree_data_.Clear();
			current_degree_data_ = null;
			save_degree_id_ = null;
			remove_button_ = null;
		}

		#endregion

		#endregion
	}
}
