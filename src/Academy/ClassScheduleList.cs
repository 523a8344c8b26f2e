/*
 * Shows and hides the class schedule window. OpenScheduleWindow fades the screen, fills one slot
 * per schedule entry and hides unused slots, plays the open scale animation, points the Android
 * back key at the OK button and stops the member list from scrolling. The OK button closes the
 * window and reverses those steps. The ranking-log button instead moves the class room to the log
 * connection state. Awake binds both handlers.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Academy.Common;
using Academy.UI;
using API;
using System.Linq;

namespace Academy {
	namespace ClassRoom {
		public class ClassScheduleList : MonoBehaviour {	

			[SerializeField]
			private ScaleCurveAnimation scale_animation_;
			[SerializeField]
			private DecisionButton ok_button_;
			[SerializeField]
			private DecisionButton ranking_log_button_;	
			[SerializeField]
			private ClassDetail class_detail_;
			[SerializeField]
			private AndroidBackKey android_back_key_;
			[SerializeField]
			private List<ScheduleItem> schedule_item_list_ = new List<ScheduleItem>();

			public void ResetScheduleButtonLayer() {
				ok_button_.ResetLayer();
				ranking_log_button_.ResetLayer();
			}

			public void OpenScheduleWindow(List<ClassRoomInformationData.SchedulesData> in_schedule_list){
				
				GameSystem.fade_controller.FadeOn(0, 0.5f);
				// Slots past the entry count stay inactive and entries past the slot count are
				// dropped: 5 slots with 3 entries fill slots 0 to 2 and hide 3 and 4.
				for(int i = 0;i < schedule_item_list_.Count;++i){
					schedule_item_list_[i].SetActiveSchedule(false);
					if(i >= in_schedule_list.Count){
						continue;
					}
					schedule_item_list_[i].SetActiveSchedule(true);

					schedule_item_list_[i].SetScheduleData(in_schedule_list[i]);
				}
				scale_animation_.PlayScaleAimation(1,OpenWindowEnd);
				android_back_key_.SetSendMessageObject(ok_button_.gameObject,
				                                       "OnClick");

				class_detail_.class_room_.member_list.scroll_view.enabled = false;
			}

			public void CloseScheduleWindow() {
                // Slot objects are hidden before the scale-down starts; CloseWindowEnd runs once
                // it finishes.
                for (int i = 0, length = schedule_item_list_.Count; i < length; ++i)
                {
                    schedule_item_list_[i].gameObject.SetActive(false);
                }
				scale_animation_.PlayScaleAimation(0,CloseWindowEnd);
				android_back_key_.SetSendMessageObject(null,
				                                       "OnClick");
				class_detail_.class_room_.member_list.scroll_view.enabled = true;
			}
		
			private void OpenWindowEnd() {
                // Once the scale-up ends, every slot GameObject is activated, the button layer
                // advances and this window's two buttons are reset.
                for (int i = 0, length = schedule_item_list_.Count; i < length; ++i)
                {
                    schedule_item_list_[i].gameObject.SetActive(true);
                }
				GameSystem.button_controller.NextLayer();
				
				ok_button_.ResetLayer();
				ranking_log_button_.ResetLayer();
			}

			private void CloseWindowEnd() {
				// Undoes the fade from OpenScheduleWindow and resets all button flags after the
				// close animation.
				GameSystem.fade_controller.FadeOff();
				
				GameSystem.button_controller.ResetButtonFlagAll();
			}

			private void PushOkButton(int in_flag){
			    ok_button_.OutLayer();
				ranking_log_button_.OutLayer();
			    CloseScheduleWindow();
			}

			private void PushRankingLogButton(int in_flag){
			    ok_button_.OutLayer();
				ranking_log_button_.OutLayer();

				class_detail_.class_room_.state.SetState<ClassRoomState.ClassRankingLogConnection>();
			}

			private void Awake(){
				ok_button_.SetDelegate(PushOkButton);
				ranking_log_button_.SetDelegate(PushRankingLogButton);
			}
		}
	}
}
