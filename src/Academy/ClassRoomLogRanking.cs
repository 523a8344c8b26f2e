/*
 * Runs the class ranking-log window. Preparation binds the log list to its item prefab, sets the
 * empty-list warning and disables the component. CreateRankingLogList fills the list and enables
 * it, and Close empties the list and disables it again. Because Unity runs Update only while
 * enabled, the scroll arrows refresh each frame only between those two calls. SetBackButton wires
 * both close controls to one callback, which can fire once because either control clears both
 * delegates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;
using Academy.GameData;
using Academy.Common;
using static API.ClassRankingLogData;

namespace Academy{
	namespace ClassRoom{
		[AddComponentMenu("ClassRoom/ClassRoomRanking")]
		public class ClassRoomLogRanking : ClassRoomObjectBase {

			[SerializeField]
	        private ClassLogRankingList log_list_;

			[SerializeField]
			private ClassRankingLogItem log_item_prefab_;

			[SerializeField]
			private UISlider ui_slider_;

			[SerializeField]
			private GameObject arrow_up_;

			[SerializeField]
			private GameObject arrow_down_;

			[SerializeField]
			private SetBinderTexture binder_texture_;

			[SerializeField]
			private UILabel warning_label_;

			[SerializeField]
        	private ButtonTemplate close_;

			[SerializeField]
        	private ButtonTemplate close_area_;

			public override void Preparation(ClassRoomController in_controller)
			{
				base.Preparation(in_controller);
				this.log_list_.Init<ClassRankingLogItem>(this.log_item_prefab_);
				this.warning_label_.text = GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_17").text;
				//MonoBehaviourごと物を書けておいて被操作禁止──
				this.enabled = false;
			}

			public void CreateRankingLogList(List<RankingLogData> in_log_list){
				//MonoBehaviourごと物を書けておいて被操作禁止解除──

				this.enabled = true;
	            this.log_list_.CreateList(in_log_list); 

				// Resets the list position and clip offset so each fill starts from the same
				// scroll state; Close applies the same reset.
				this.log_list_.transform.localPosition = Vector2.zero;
				this.log_list_.ui_panel.clipOffset = new Vector2(0.0f, 20.0f);

				// The warning shows only when the list is empty.
				if(in_log_list.Count > 0){
					this.warning_label_.gameObject.SetActive(false);
				}else{
					this.warning_label_.gameObject.SetActive(true);
				}
			}

			public override void Hide(HideStates hide_status){
				base.Hide(hide_status);
			}

			public override void Close(){
				//MonoBehaviourごと物を書けておいて被操作禁止──再び
				this.enabled = false;
				// Items are despawned and the item list is cleared, which leaves the list ready
				// for the next CreateRankingLogList.
				this.log_list_.AllDespown();
				this.log_list_.ItemListClear();
				this.log_list_.transform.localPosition = Vector2.zero;
				this.log_list_.ui_panel.clipOffset = new Vector2(0.0f, 20.0f);
			}

			public void SetBackButton(System.Action<int> in_callback){
				this.close_.SetDelegate((p) =>{
					in_callback(p);
					this.close_.DelegateClear();
					this.close_area_.DelegateClear();
				});
				this.close_area_.SetDelegate((p) =>{
					in_callback(p);
					this.close_.DelegateClear();
					this.close_area_.DelegateClear();
				});
			}

			public IEnumerator LoadParchmentTexture(){
				// Waits for the parchment texture to load; the callback applies it and sets it to
				// its pixel-perfect size.
				yield return StartCoroutine(this.binder_texture_.LoadTexture(TextureList.GetFileName("PARCHMENT_02"), (p) => {
					p.Apply();
					p.ui_tex.MakePixelPerfect();
				}));
			}

			/// <summary>
			/// With no scrolling possible, both arrows hide. At slider value 1 only the down arrow
			/// is hidden, and at 0 only the up arrow, with the other arrow left as it was.
			/// </summary>
			private void ArrowChangeActive(){
				if(!this.log_list_.is_possible_to_scrolling){
					this.arrow_up_.SetActive(false);
					this.arrow_down_.SetActive(false);
				}else if(this.ui_slider_.value >= 1.0f){
					this.arrow_down_.SetActive(false);
				}else if(this.ui_slider_.value <= 0.0f){
					this.arrow_up_.SetActive(false);
				}else{
					this.arrow_up_.SetActive(true);
					this.arrow_down_.SetActive(true);
				}
			}

			private void Update(){
				this.ArrowChangeActive();
			}
		}
	}
}
