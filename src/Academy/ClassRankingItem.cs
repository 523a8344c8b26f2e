/*
 * Fills one ranking row from a PersonRankingData and lays it out differently for the personal and
 * the class list. SetItem first lets the base store the data in item_data_. The personal branch
 * shows name, level and friend icon, while the class branch hides them, moves the point caption
 * and widens the point label. Each branch picks a frame sprite and decides whether the percentage
 * badge appears. The shared tail then sets the rank badge, the class colours and the point and
 * class-name labels from the ClassRoom text table.
 */
using UnityEngine;
using Academy.UI;
using Academy.GameData;

namespace Academy{
	namespace ClassRoom{
		public class ClassRankingItem : BaseItem<PersonRankingData>{

			[SerializeField]
			private UISprite base_sprite_;

			[SerializeField]
			private UISprite ranking_sprite_;

			[SerializeField]
			private UILabel ranking_label_;
			
			[SerializeField]
			private UILabel point_name_;

			[SerializeField]
			private UILabel point_;

			[SerializeField]
			private UILabel class_name_;

			[SerializeField]
			private UILabel name_;
			
			[SerializeField]
			private UILabel level_;
			
			[SerializeField]
			private UILabel whole_rate_;
			
			[SerializeField]
			private UISprite whole_base_sprite_;
			
			[SerializeField]
			private UISprite class_color_;
			
			[SerializeField]
			private UISprite class_color_base_;

			[SerializeField]
			private UISprite class_type_;
			
			[SerializeField]
			private UISprite friend_icon_;

			/// <summary>
			/// Ranks from 1 up to this value get a badge sprite instead of a text label; see
			/// SetRankingDisplay.
			/// </summary>
			private readonly int SPRITE_RANK_MAX = 3;
			private readonly string SPRITE_NAME_TOP = "classroom_rankingBig_0";

			public override void SetItem(PersonRankingData in_item_data, PushItemDelegate in_delegate){
				base.SetItem(in_item_data, in_delegate);
 
 				// The friend icon is hidden on every SetItem so a reused row does not keep it;
 				// only the personal branch can turn it back on.
 				this.friend_icon_.gameObject.SetActive(false);




				switch(this.item_data_.list_type){
					case ClassRoomRanking.ListType.PrivateRanking:
						this.name_.text = this.item_data_.name;
	
						this.level_.text = GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_02").text + "." + item_data_.level;

						this.point_name_.text = GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_06").text;

						this.point_name_.transform.localPosition = new Vector3(80.0f, -30.0f, 0.0f);
						this.point_.transform.localPosition = new Vector3(133.0f, 0.0f, 0.0f);

						this.point_.width = 100;
						this.point_.height = 24;
						
						this.friend_icon_.gameObject.SetActive(this.item_data_.isFriend);

						// In the personal list only the player's own row is highlighted, and that
						// row shows its percentage unless dispRank is -1 or lower.
						if(!in_item_data.is_self){
							this.base_sprite_.spriteName = "classroom_ranking_frame_0" + (int)RankingBaseColorType.NO_APPLY_NO_BUTTON;
							
							this.whole_base_sprite_.gameObject.SetActive(false);
						}else{
							this.base_sprite_.spriteName = "classroom_ranking_frame_0" + (int)RankingBaseColorType.APPLY_NO_BUTTON;
							if(in_item_data.dispRank <= -1){
								this.whole_base_sprite_.gameObject.SetActive(false);
							}else{
								this.ShowRankingWholeRate();
								this.whole_base_sprite_.gameObject.SetActive(true);
							}
						}
						
						this.name_.gameObject.SetActive(true);
						this.level_.gameObject.SetActive(true);

						this.ResetLayer();
					break;
					
					case ClassRoomRanking.ListType.ClassRanking:	
						
						this.name_.gameObject.SetActive(false);
						this.level_.gameObject.SetActive(false);

						this.point_name_.text = GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_07").text;

						this.point_name_.transform.localPosition = new Vector3(20.0f, -30.0f, 0.0f);


						this.point_.width = 142;
						this.point_.height = 24;

						this.point_.transform.localPosition = new Vector3(154.0f, 0.0f, 0.0f);
	
						// In the class list the highlight and the percentage follow applicable
						// rather than is_self.
						if(!this.item_data_.applicable){
							this.base_sprite_.spriteName = "classroom_ranking_frame_0" + (int)RankingBaseColorType.NO_APPLY_NO_BUTTON;
							
							this.whole_base_sprite_.gameObject.SetActive(false);
						}else{
							this.base_sprite_.spriteName = "classroom_ranking_frame_0" + (int)RankingBaseColorType.APPLY_NO_BUTTON; if(this.item_data_.dispRank <= -1){
								this.whole_base_sprite_.gameObject.SetActive(false);
							}else{
								this.whole_base_sprite_.gameObject.SetActive(true);
								
								this.ShowRankingWholeRate();
							}
						}
						break;
					default:
						// An unknown list type only logs an error and still runs the shared rank,
						// class and label setup after the switch.
						Debug.LogError("ClassRoomRanking.ListType");
						break;
				}
				this.SetRankingDisplay(this.item_data_.dispRank);
				this.SetClassDisplay();
				// The #,0 format groups thousands with no decimals, e.g. 1234567 gives 1,234,567
				// in a comma-grouping culture, followed by the unit text.
				this.point_.text = this.item_data_.point.ToString("#,0") + GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_04").text;
				this.class_name_.text = this.item_data_.classId + GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_03").text;
			}

			/// <summary>
			/// Gives the position as a percentage of maxRank through Utility.ToRoundUp with 2:
			/// dispRank 3 of maxRank 400 gives 0.75. The [320000] and [-] wrap the number in an
			/// NGUI colour tag.
			/// </summary>
			private void ShowRankingWholeRate(){
				float rate = Utility.ToRoundUp(((float)this.item_data_.dispRank / (float)this.item_data_.maxRank) * 100.0f, 2);
				this.whole_rate_.text = "[320000]" + rate.ToString() + "[-]";
			}

			/// <summary>
			/// A value of -1 shows a dash and the rank text. Values up to SPRITE_RANK_MAX use the
			/// sprite SPRITE_NAME_TOP plus rank-1, so rank 2 uses suffix 1. Any other value shows
			/// the number followed by the rank text.
			/// </summary>
			private void SetRankingDisplay(int in_show_rank){
				if(in_show_rank == -1){
					this.ranking_label_.text = "- " + GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_05").text;
					this.ranking_sprite_.gameObject.SetActive(false);
					this.ranking_label_.gameObject.SetActive(true);
				}else if(in_show_rank <= this.SPRITE_RANK_MAX){
					// The rank 1 badge is set to 134x134, while ranks 2 and 3 are set to 134x96.
					if(in_show_rank == 1){
						this.ranking_sprite_.width = 134;
						this.ranking_sprite_.height = 134;
					}else{
						this.ranking_sprite_.width = 134;
						this.ranking_sprite_.height = 96;
					}
					this.ranking_sprite_.spriteName = this.SPRITE_NAME_TOP + (in_show_rank - 1);
					this.ranking_sprite_.gameObject.SetActive(true);
					this.ranking_sprite_.MakePixelPerfect();
					this.ranking_label_.gameObject.SetActive(false);
				}else{
					this.ranking_label_.text = in_show_rank + GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_05").text;
					this.ranking_sprite_.gameObject.SetActive(false);
					this.ranking_label_.gameObject.SetActive(true);
				}
			}

			/// <summary>
			/// class_rank is 1-based, so class_rank 1 gives frame suffix 00. class_color is padded
			/// to three digits, so 7 gives classcolor_007.
			/// </summary>
			private void SetClassDisplay(){
				this.class_color_base_.spriteName = "classroom_classcolor_frame_" + (this.item_data_.class_rank - 1).ToString("D2");

				this.class_color_.spriteName = "classcolor_" + item_data_.class_color.ToString("D3");

				// Only the class list shows the class-type icon and moves the class name up; the
				// personal list hides the icon and moves the name down and left.
				if(this.item_data_.list_type == ClassRoomRanking.ListType.ClassRanking){
					this.class_type_.gameObject.SetActive(true);

					if(this.class_type_ != null){
						this.class_type_.spriteName = "classroom_rankIcon" + (this.item_data_.class_rank - 1).ToString("D2");
					}
					this.class_type_.MakePixelPerfect();

					this.class_name_.transform.localPosition = new Vector3(20.0f, 22.0f, 0.0f);
				}else{
					this.class_type_.gameObject.SetActive(false);

					this.class_name_.transform.localPosition = new Vector3(-56.0f, -30.0f, 0.0f);
				}
			}
		}
	}
}
