/*
 * Runs the title (degree) editing flow on the room screen. Choosing a slot slides the slot panel
 * and the outfit panel out and brings in a list for picking a new title. Confirming posts every
 * slot's title to the server, while cancelling restores the saved id. Slides use iTween with
 * completion messages sent to this object, so each step starts the next. Returning ends in
 * MoveCoordination, which slides both panels back in.
 */
using UnityEngine;
using System.Collections;
using Academy.UI;

namespace Academy.MyRoom
{
	public class MyRoomDegree : MonoBehaviour {
		/// <summary>設定移動オブジェクト</summary>
		[SerializeField]
		private GameObject set_degree_object_;
		/// <summary>現在の設定オブジェクト</summary>
		[SerializeField]
		private GameObject now_degree_object_;
		/// <summary>設定選択ボタン</summary>
		[SerializeField]
		private ButtonTemplate degree_select_button_;
		/// <summary>設定キャンセルボタン</summary>
		[SerializeField]
		private ButtonTemplate degree_cancel_button_;
		/// <summary>設定オブジェクト</summary>
		[SerializeField]
		private MyRoomChangeDegreeSet change_degree_;
		/// <summary>移動にかかる時間</summary>
		[SerializeField]
		private float move_time_ = 0.5f;
		/// <summary>設定変更ボタンリスト</summary>
		[SerializeField]
		private ButtonTemplate[] change_degree_button_list_;
		/// <summary>アンドロイドバックキー</summary>
		[SerializeField]
		private AndroidBackKey android_back_key_;

		private MyRoomManager manager_;
		private Hashtable table_ = new Hashtable();
		/// <summary>
		/// Extra slide distance, so each move is 320 + 89 = 409 units: right to slide in, left to
		/// slide out.
		/// </summary>
		private float move_merge_ = 89f;
		/// <summary>
		/// Slot being edited, taken from the pressed button's flag.
		/// </summary>
		private int select_degree_num_;
		/// <summary>
		/// Title id the slot held before editing; cancel writes it back.
		/// </summary>
		private int save_degree_num_;

		public void Initialize(MyRoomManager manager, MyRoomMenu myroom_menu) {
			manager_ = manager;
		}

		/// <summary>
		/// Slides the slot panel from its current local x. A non-empty method is sent to this
		/// object on completion, with param.
		/// </summary>
		public void MoveSetDegree(bool in_check, string method = "", bool param = false) {
			table_.Clear();
			if(in_check) {
				table_.Add("x", set_degree_object_.transform.localPosition.x + 320f + move_merge_);
			}
			else {
				table_.Add("x", set_degree_object_.transform.localPosition.x - 320f - move_merge_);
			}

			if(method != string.Empty) {
				table_.Add("oncompletetarget", gameObject);
				table_.Add("oncomplete", method);
				table_.Add("oncompleteparams", param);
			}
			table_.Add("time", move_time_);
			table_.Add("islocal", true);
			table_.Add("easetype", iTween.EaseType.easeOutQuart);
			iTween.MoveTo(set_degree_object_, table_);
		}

		public void ButtonEnableActive(bool active) {
			for(int i =0; i < change_degree_button_list_.Length; ++i) {
				change_degree_button_list_[i].enabled = active;
				change_degree_button_list_[i].collider.enabled = active;
			}
		}

		/// <summary>
		/// Same slide as MoveSetDegree, applied to the title list panel.
		/// </summary>
		private void MoveNowDegreeList(bool in_check, string method = "", bool param = false) {
			table_.Clear();
			if(in_check) {
				table_.Add("x", now_degree_object_.transform.localPosition.x + 320f + move_merge_);
			}
			else {
				table_.Add("x", now_degree_object_.transform.localPosition.x - 320f - move_merge_);
			}

			if(method != string.Empty) {
				table_.Add("oncompletetarget", gameObject);
				table_.Add("oncomplete", method);
				table_.Add("oncompleteparams", param);
			}
			table_.Add("time", move_time_);
			table_.Add("islocal", true);
			table_.Add("easetype", iTween.EaseType.easeOutQuart);
			iTween.MoveTo(now_degree_object_, table_);
		}

		/// <summary>
		/// Saves the slot's current id before the list can change it. When the slot panel's slide
		/// ends, ActiveSelectDegree(true) opens the list.
		/// </summary>
		private void ChangeDegreeButton(int flag) {
			GameSystem.button_controller.NextLayer();
			select_degree_num_ = flag;
			manager_.myroom_menu_.page_num_list.SetArrowColliderActive(false);
			MoveSetDegree(false, "ActiveSelectDegree", true);
			// No target and in_check false: slides the outfit panel out with no completion
			// message.
			manager_.myroom_menu_.myroom_coordination.MoveSetCoordination(false);
			save_degree_num_ = GameSystem.user.parameter.degree_list.degree_id[select_degree_num_];
		}

		/// <summary>
		/// Runs when the list finishes sliding out. MoveSetCoordination(true) with no target
		/// registers MoveCoordinationEnd, so the outfit panel's input unlock and daily print
		/// follow.
		/// </summary>
		private void MoveCoordination() {
			manager_.myroom_menu_.myroom_coordination.MoveSetCoordination(true);
			MoveSetDegree(true);
			ActiveDegreeSetObject(false);
			manager_.myroom_menu_.page_num_list.SetArrowColliderActive(true);
		}

		private void SelectDegreeButton(int flag) {
			degree_select_button_.OutLayer();
			degree_cancel_button_.OutLayer();
			android_back_key_.SetSendMessageObject(null, "OnClick");
			change_degree_.SetMainDegree();

			StartCoroutine(SetDegreeApi());
		}

		/// <summary>
		/// Posts the whole degree_id array, not only the edited slot.
		/// </summary>
		private IEnumerator SetDegreeApi() {
			GameSystem.button_controller.NextLayer();
			API.UpdateTitleAPI api = new API.UpdateTitleAPI(this);
			API.TitleData param = new API.TitleData();
			param.title = GameSystem.user.parameter.degree_list.degree_id;
			api.SetPostParam(param);
			yield return StartCoroutine(api.RequestToPost());
			GameSystem.button_controller.BackLayer();
			// The code is the response's code when data is present, else the error data's code,
			// else -1. Only code0 closes the list and refreshes the header; any other code shows
			// the error popup and leaves the list open.
			int error_code = 0;
			if(api == null) {
				error_code = -1;
			}
			else if(api.data != null) {
				error_code = api.data.code;
			}
			else if(api.error_data != null) {
				error_code = api.error_data.code;
			}
			else {
				error_code = -1;
			}
			if(error_code == API.ErrorCodeList.code0) {
				ActiveSelectDegree(false);
				GameSystem.header.SetDegree();
			}
			else {
				API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, null, 100, null);
			}
		}

		private void CancelDegreeButton(int flag) {
			degree_cancel_button_.OutLayer();
			degree_select_button_.OutLayer();
			android_back_key_.SetSendMessageObject(null, "OnClick");
			// Restores the id saved in ChangeDegreeButton, undoing any pick made in the list.
			GameSystem.user.parameter.degree_list.degree_id[select_degree_num_] = save_degree_num_;
			ActiveSelectDegree(false);
			GameSystem.header.SetDegree();
		}

		private void ActiveDegreeSetObject(bool active) {
			if(active) {
				change_degree_.OpenChangeDegreeList(select_degree_num_);
			}
			now_degree_object_.SetActive(active);
		}

		/// <summary>
		/// true slides the list in, routes the back key when it arrives and opens the list on the
		/// edited slot. false slides it out and returns through MoveCoordination. The slot panel is
		/// hidden while the list is shown.
		/// </summary>
		private void ActiveSelectDegree(bool active) {
			if(active) {
				MoveNowDegreeList(active, "SetBackKey");
				ActiveDegreeSetObject(true);
			}
			else {
				MoveNowDegreeList(active, "MoveCoordination", true);
			}
			set_degree_object_.SetActive(!active);
		}

		private void SetBackKey() {
			android_back_key_.SetSendMessageObject(degree_cancel_button_.gameObject, "OnClick");
		}

		/// <summary>
		/// Each slot button's flag is its array index, which ChangeDegreeButton uses as the slot
		/// number.
		/// </summary>
		private void Start() {
			for(int i = 0; i < change_degree_button_list_.Length; ++i) {
				change_degree_button_list_[i].return_flag = i;
				change_degree_button_list_[i].SetDelegate(ChangeDegreeButton);
			}
			degree_select_button_.SetDelegate(SelectDegreeButton);
			degree_cancel_button_.SetDelegate(CancelDegreeButton);
		}

		private void OnDestroy() {
			degree_select_button_.DelegateClear();
			degree_cancel_button_.DelegateClear();
			for(int i = 0; i < change_degree_button_list_.Length; ++i){
				change_degree_button_list_[i].DelegateClear();
			}
			set_degree_object_ = null;
			now_degree_object_ = null;
			degree_select_button_ = null;
			degree_cancel_button_ = null;
			change_degree_ = null;
			change_degree_button_list_ = null;
			android_back_key_ = null;
			manager_ = null;
			table_ = null;
			set_degree_object_ = null;
			set_degree_object_ = null;
		}
	}
}
