/*
 * List component for ranking rows whose push handler routes a tapped row by its list type. A class
 * row acts only when applicable: it plays a select sound, hides the ranking view and switches the
 * class room to the log connection state. A personal row hides the ranking, stores the tapped
 * user's id and sets the next and return state names before switching to the fade-out state.
 */
using UnityEngine;
using Academy.GameData;
using Academy.UI;

namespace Academy{
	namespace ClassRoom{
		public class ClassRankingList : BaseList<PersonRankingData>{

			[SerializeField]
			private ClassRoomRanking ranking_;

			public ClassRankingList() : base(){}
			
			protected override void PushItemDelegate(PersonRankingData in_item_data){
				base.PushItemDelegate(in_item_data);
				Debug.Log("***** ClassRankingList::PushItemDelegate *****");
				switch(in_item_data.list_type){
					case ClassRoomRanking.ListType.ClassRanking:
						// A non-applicable class row does nothing, not even the sound.
						if(in_item_data.applicable){
							CRI.AtomAudioPlayer.Play("se_i_v1", "common_select");
							this.ranking_.Hide(ClassRoomObjectBase.HideStates.Hide);

							this.ranking_.class_room_.state.SetState<ClassRoomState.ClassRankingLogConnection>();
						}
						break;
					case ClassRoomRanking.ListType.PrivateRanking:
						this.ranking_.Hide(ClassRoomObjectBase.HideStates.Hide);
						this.ranking_.class_room_.user_id = in_item_data.userId;
						this.ranking_.class_room_.state.owner.next_state_name_ = "ClassMenberState";
						this.ranking_.class_room_.state.owner.return_state_name_ = "PrivateRankingState";
						this.ranking_.class_room_.state.SetState<ClassRoomState.FadeOutState>();
						break;
					default:
						Debug.LogWarning("***** ClassRankingList Error *****");
						break;
				}
			}
		}
	}
}
