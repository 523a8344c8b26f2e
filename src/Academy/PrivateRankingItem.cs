/*
 * Fills one row of the personal ranking list from a PersonRankingData. The frame sprite encodes
 * whether the row applies and whether it has a button. A row with a name label gets a button
 * enabled only when applicable, and a row without one never has it enabled. The rank badge and
 * class frame follow, then the point and class-name labels. OnDestroy clears the button delegate
 * and drops all references.
 */
using UnityEngine;
using Academy.UI;
using Academy.GameData;

namespace Academy{
	namespace ClassRoom{
		public class PrivateRankingItem : BaseItem<PersonRankingData>{

			[SerializeField]
			private Academy.UI.ButtonTemplate button_;

			[SerializeField]
			private UISprite base_sprite_;

			[SerializeField]
			private UISprite ranking_sprite_;

			[SerializeField]
			private UILabel ranking_label_;
			
			[SerializeField]
			private UILabel point_;

			[SerializeField]
			private UILabel class_name_;

			[SerializeField]
			private UILabel name_;
			
			[SerializeField]
			private UILabel level_;
			
			[SerializeField]
			private UISprite class_color_;
			
			[SerializeField]
			private UISprite class_color_base_;

			[SerializeField]
			private UISprite class_type_;

			public override void SetItem(PersonRankingData in_item_data, PushItemDelegate in_delegate){
				base.SetItem(in_item_data, in_delegate);

				// A null name_ marks a row layout without a name label, and such a row keeps its
				// button disabled.
				if(this.name_ != null){
					this.name_.text = this.item_data_.name;
					if(!this.item_data_.applicable){
						this.button_.enabled = false;
						this.base_sprite_.spriteName = "classroom_ranking_frame_0" + (int)RankingBaseColorType.NO_APPLY_BUTTON;
					}else{
						this.button_.enabled = true;
						this.base_sprite_.spriteName = "classroom_ranking_frame_0" + (int)RankingBaseColorType.APPLY_BUTTON;
					}
				}else{
					this.button_.enabled = false;
					if(!this.item_data_.applicable){
						this.base_sprite_.spriteName = "classroom_ranking_frame_0" + (int)RankingBaseColorType.NO_APPLY_NO_BUTTON;
					}else{
						this.base_sprite_.spriteName = "classroom_ranking_frame_0" + (int)RankingBaseColorType.APPLY_NO_BUTTON;
					}
				}

				this.SetRankingDisplay();
				this.SetClassDisplay();

				// Points here use plain ToString, with no thousands grouping and no unit text.
				this.point_.text = this.item_data_.point.ToString();

				this.class_name_.text = this.item_data_.classId + GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_03").text;
			}

			private void SetRankingDisplay(){
				// Ranks 3 and below use badge sprites, with rank 1 mapping to suffix 0. Higher
				// ranks show the number plus a literal suffix.
				if(this.item_data_.rank <= 3){
					this.ranking_sprite_.spriteName = "classroom_rankingBig_0"+(this.item_data_.rank - 1);
					this.ranking_sprite_.gameObject.SetActive(true);
					this.ranking_label_.gameObject.SetActive(false);
				}else{
					this.ranking_label_.text = this.item_data_.rank + "位";
					this.ranking_sprite_.gameObject.SetActive(false);
					this.ranking_label_.gameObject.SetActive(true);
				}
			}

			private void SetClassDisplay(){
				// class_rank is 1-based, so class_rank 2 gives frame suffix 01. class_type_ is
				// optional and skipped when unassigned.
				this.class_color_base_.spriteName = "classroom_classcolor_frame_" + (this.item_data_.class_rank - 1).ToString("D2");
				if(this.class_type_ != null){
					this.class_type_.spriteName = "classroom_rankIcon" + (this.item_data_.class_rank - 1).ToString("D2");
				}
			}

			public override void OnDestroy(){
				base.OnDestroy();
				// The button's delegate is cleared before the reference is dropped.
				if(this.button_ != null){
					this.button_.DelegateClear();
					this.button_ = null;
				}
				base_sprite_ = null;
				ranking_sprite_ = null;
				ranking_label_ = null;
				point_ = null;
				class_name_ = null;
				name_ = null;
				level_ = null;
				class_color_ = null;
				class_color_base_ = null;
				class_type_ = null;
			}
		}
	}
}
