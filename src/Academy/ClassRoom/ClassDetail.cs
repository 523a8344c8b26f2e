/*
 * Shows the current class's summary: rank icon, ID, arcana points, ranking and color, read from
 * class_room_information_data_. Preparation binds the detail and schedule buttons to forward to
 * the push_detail and pushschedule delegates, which must be assigned before a press because they
 * are called without a null check. Each Display runs UpdateDetailData to refresh the labels.
 * OpenSchedule moves the button controller to its next layer and opens the schedule list, and
 * ScheduleWindowTextureLoad is a coroutine that loads the parchment texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;
using Academy.Common;

namespace Academy.ClassRoom {
	/// <summary>
	/// クラス詳細
	/// </summary>
	public class ClassDetail : ClassRoomObjectBase {
		/// <summary>
		/// A pair of sprites, frame and fill, that make up the class color icon.
		/// </summary>
		[System.Serializable]
		public class ClassColorIconSpriteData {
			public UISprite		frame_ = null;
			public UISprite		color_ = null;
		}

		/// クラスランク
		[SerializeField]
		private UISprite		class_rank_						= null;
		/// クラスID表示
		[SerializeField]
		private UILabel			class_id_						= null;
		/// クラス魔力
		[SerializeField]
		private UILabel			arcana_point_					= null;
		/// クラス順位
		[SerializeField]
		private UILabel			now_ranking_					= null;
		/// クラス総数
		[SerializeField]
		private UILabel			total_ranking_					= null;
		/// 詳細ボタン
		[SerializeField]
		private ButtonTemplate	detail_button					= null;
		/// 今週の予定ボタン
		[SerializeField]
		private DecisionButton	schedule_button_				= null;
		/// クラスカラーの色
		[SerializeField]
		private ClassColorIconSpriteData	class_color_icon_data_	= null;
		///クラスの活動一覧
		[SerializeField]
		private ClassScheduleList class_schedule_list_ = null;
		///クラスの色画像オブジェクト
		[SerializeField]
		private GameObject class_color_obj_;
		///画像を設定するクラス
		[SerializeField]
		private SetBinderTexture binder_texture_ = null;

		/// 順位表示の一文字あたりのずらし幅
		[SerializeField]
		private float rank_text_size_ = 1.0f;
		/// 大アルカナが開放されてたら表示する
		[SerializeField]
		private List<GameObject>	big_arcana_object_list_	= new List<GameObject>();
		///　詳細を表示する
		public PushDelegate	push_detail			= null;
		///　予定を表示する
		public PushDelegate pushschedule		= null;


		public ClassScheduleList class_schedule_list { get{ return class_schedule_list_; } }

		/////////////////////////////////////////////////
		//初期化処理
		/////////////////////////////////////////////////
		public override void Preparation(ClassRoomController in_controller) {
			base.Preparation (in_controller);
			detail_button.SetDelegate(PushDetailButton);
			schedule_button_.SetDelegate(PushScheduleButton);
		}
		public override void Hide(HideStates hide_status) {
			base.Hide (hide_status);
			switch(hide_status) {
				case HideStates.Display:
					UpdateDetailData();
					break;
			}
		}

		public IEnumerator ScheduleWindowTextureLoad() {
			// Waits for the load to finish; the callback applies the texture and then sizes it
			// pixel-perfect.
			yield return StartCoroutine(binder_texture_.LoadTexture(TextureList.GetFileName("PARCHMENT_07"),
				(p)=>{
						p.Apply();
						p.ui_tex.MakePixelPerfect();
				}));
		}

		/// 大アルカナオブジェクトのアクティブ状態を変更
		private void ShowBigArcanaDataObject(bool in_active) {
			foreach(GameObject big_arcana_object in big_arcana_object_list_) {
				big_arcana_object.SetActive(in_active);
			}
		}
		/// データ更新
		private void UpdateDetailData() {
			// The big arcana objects are hidden and shown again only when the user has found big
			// arcana; otherwise the color icon and ID move to x = -50 and 50.
			ShowBigArcanaDataObject(false);
			if(class_room_information_data_.schedules.Count == 0) {
				// The button is hidden when there are no schedules, and nothing here shows it
				// again.
				schedule_button_.gameObject.SetActive(false);
			}
			if(GameSystem.user.user_info.bigArcanaFound) {
				ShowBigArcanaDataObject(true);

			} else {
				class_color_obj_.transform.localPosition = new Vector3(-50, 0, 0);
				class_id_.transform.localPosition = new Vector3(50, 0, 0);
			}
			// The rank ID starts at 1, so classRankId 3 selects "classroom_rankIcon02"; the color
			// frame uses the same offset.
			class_rank_.spriteName	= "classroom_rankIcon" + (class_room_information_data_.classRankId - 1).ToString("D2");
			class_rank_.MakePixelPerfect();
			// A display rank of 0 or less shows "-"; otherwise "#,0" adds thousands separators, so
			// 12345 becomes "12,345" followed by \r.
			now_ranking_.text		= class_room_information_data_.dispClassRank > 0 ? string.Format("{0:#,0}\r",class_room_information_data_.dispClassRank) : "-";
			total_ranking_.text		= "/" + string.Format("{0:#,0}\r",class_room_information_data_.classTotal);
			class_id_.text			= string.Format("{0:#,0}\r",class_room_information_data_.classId) +  GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_03").text;
			arcana_point_.text		= string.Format("{0:#,0}\r",class_room_information_data_.bigArcanaPoint) + GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_04").text;

			class_color_icon_data_.frame_.spriteName = "classroom_classcolor_frame_" + (class_room_information_data_.classRankId - 1).ToString("D2");
			// Color IDs use three digits: colorId 5 gives "classcolor_005".
			class_color_icon_data_.color_.spriteName = "classcolor_" + class_room_information_data_.colorId.ToString("D3");

			UpdateRankTextPosition();

		}
		///クラスの予定を開く
		public void OpenSchedule() {
			GameSystem.button_controller.NextLayer();
			class_schedule_list_.OpenScheduleWindow(class_room_information_data_.schedules);
		}
		/// クラス順位の場所をクラス総数の文字数で変える
		private void UpdateRankTextPosition() {
			// x = 80 + text length × rank_text_size_: "/1,234\r" has 7 characters, so a size of
			// 1.0 puts the rank at 87.
			now_ranking_.transform.localPosition = new Vector3(80.0f + total_ranking_.text.Length * rank_text_size_, 12, 0);
		}
		/// 詳細を出す
		private void PushDetailButton(int value) {
			// Called without a null check, so push_detail must be set before the button is
			// pressed.
			push_detail();
		}
		/// 予定を出す
		private void PushScheduleButton(int value) {
			pushschedule();
		}
		/// 破棄
		void OnDestroy()
		{
			// The push delegates are cleared first, then the button delegates and the serialized
			// references.
			push_detail = null;
			pushschedule = null;
			if(this.detail_button != null)
			{
				this.detail_button.DelegateClear();
				this.detail_button = null;
			}
			if(this.schedule_button_ != null)
			{
				this.schedule_button_.DelegateClear();
				this.schedule_button_ = null;
			}
			class_rank_ = null;
			class_id_ = null;
			arcana_point_ = null;
			now_ranking_ = null;
			total_ranking_ = null;
			class_color_icon_data_ = null;
			class_schedule_list_ = null;
			if(this.big_arcana_object_list_ != null)
			{
				this.big_arcana_object_list_.Clear();
				this.big_arcana_object_list_ = null;
			}
			class_color_obj_ = null;
			binder_texture_ = null;
		}
	}
}
