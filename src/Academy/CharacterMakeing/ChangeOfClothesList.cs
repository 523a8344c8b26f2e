/*
 * Handles a pick in the clothes list as a chained sequence of callbacks. A tap marks the item,
 * locks input with NextLayer and slides the avatar out. When the slide ends, the other picks are
 * cleared, the pre-change parts are saved once and a request is built from the item's id digits.
 * The avatar is rebuilt through ChangeOfClothes.ChangeAvater behind a loading icon, then
 * repositioned and slid back in. At the end the busy flag is cleared and BackLayer releases input.
 * is_avater_load_ blocks new taps for the whole sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.Common;
using Academy.CharacterAvatar;
using Academy.Equipment;

namespace Academy.CharacterMakeing {
	public class ChangeOfClothesList : BaseList<ChangeOfClothesData> {

		[SerializeField]
		private ChangeOfClothes change_of_clothes_;
		
		private bool is_avater_load_;

		public bool is_avater_load {
			get { return is_avater_load_; }
		}
		
		private ChangeOfClothesData item_data_;
		
		protected override void PushItemDelegate( ChangeOfClothesData in_item_data ) {

			// Taps are ignored while a load is under way or when the row is already the current
			// pick.
			if( is_avater_load_ ) return;
			if( in_item_data.is_select_item ) return;

			is_avater_load_ = true;

			item_data_ = in_item_data;

			item_data_.is_select_item = true;
			
			GameSystem.button_controller.NextLayer();

			CharacterMakeingController contrller = change_of_clothes_.contrller;

			contrller.avater_data.move_animation_.move_type = MoveCurveAnimation.MoveType.kHorizontal;
			// Argument 0 slides the avatar out, and AvaterOutMoveEnd continues the sequence when
			// the slide finishes.
			contrller.avater_data.move_animation_.StartAnimation( 0, AvaterOutMoveEnd );
		}
		
		public override void AllDespown() {
			
			foreach( KeyValuePair<ChangeOfClothesData, Transform> kvp in item_object_list ) {
				// Eye samples are reparented back to their rows before the base class despawns
				// them.
				kvp.Value.GetComponent<ChangeOfClothesItem>().ClearItem();
			}
			base.AllDespown();
		}
		
		private void AvaterOutMoveEnd() {
			
			foreach( ChangeOfClothesData data in item_list ) {
				// Other picks are cleared by id, so duplicate ids would all stay marked.
				if( data.id != item_data_.id ) {
					data.is_select_item = false;
				}
			}
			
			SetNameColor();
			
			SetOldAvaterData( item_data_ );

			CharacterMakeingController contrller = change_of_clothes_.contrller;

			AvatarData avatar_data = new AvatarData();
			avatar_data.avatar_sex = GameSystem.user.parameter.sex;
			avatar_data.avatar_category_id = item_data_.category;
			avatar_data.avatar_color_id = 0;
			
			// Categories other than 2, 3 and 4 keep 2 and take the hair path in AvaterLoad.
			int id = 2;
			
			switch( item_data_.category ) {
				
				case 2:
					id = 2;
					// Digits four to six of the eight-digit id form the part number; for example,
					// 20010300 pads to "20010300" and gives 103.
					avatar_data.avatar_id = int.Parse( item_data_.id.ToString("D8").Substring(3,3));
					break;
				case 3:
					id = 3;
					avatar_data.avatar_id = int.Parse( item_data_.id.ToString("D8").Substring(3,3));
					avatar_data.avatar_color_id = contrller.character_makeing_data.part_eye_;
					// Face picks request category 1 with the current eye as the colour id.
					avatar_data.avatar_category_id = 1;
					break;
				case 4:
					id = 4;
					// Eye picks keep the current face shape and only change the colour id to the
					// picked eye's id.
					avatar_data.avatar_id = int.Parse( contrller.character_makeing_data.part_face_.ToString("D8").Substring(3,3));
					avatar_data.avatar_color_id = item_data_.id;
					avatar_data.avatar_category_id = 1;
					break;
			}
			
			StartCoroutine( AvaterLoad( id, avatar_data, item_data_ ) );
			
		}
		
		public void SetNameColor(){
			
			foreach( KeyValuePair<ChangeOfClothesData, Transform> kvp in item_object_list ) {
				
				ChangeOfClothesItem item = kvp.Value.GetComponent<ChangeOfClothesItem>();
				item.SetNameColor();
			}
		}
		
		/// <summary>
		/// Re-marks the pick from an avatar id. Eye entries compare their whole id; others compare
		/// digits four to six, so id 20010300 is picked when in_avater_id is 103.
		/// </summary>
		public void SetItemList( int in_avater_id ) {
			
			foreach( ChangeOfClothesData data in item_list ) {
				if(data.category == 4 ) {
					data.is_select_item = (data.id == in_avater_id) ? true : false;
				}else{
					data.is_select_item = (int.Parse( data.id.ToString("D8").Substring(3,3)) == in_avater_id) ? true :false;
				}
			}
			
			SetNameColor();
			
		}
		
		/// <summary>
		/// Stores the pick in the controller's avatar data before loading. Hair and eye store the
		/// item id. Face stores the first six digits plus the current eye as two digits, so
		/// "300102" and eye 5 give 30010205.
		/// </summary>
		private IEnumerator AvaterLoad(int in_category_id, AvatarData in_avater_data, ChangeOfClothesData in_item_data) {

		    CharacterMakeingController contrller = change_of_clothes_.contrller;
			
			switch(in_category_id) {
			case 2:
				contrller.avater_data.avater_data_.avatar_category_id = in_item_data.category;
				contrller.avater_data.avater_data_.avatar_id = in_item_data.id;
				break;
			case 3:
				contrller.avater_data.avater_data_.avatar_category_id = 3;
				contrller.avater_data.avater_data_.avatar_id = int.Parse( in_item_data.id.ToString().Substring( 0, 6) + contrller.character_makeing_data.part_eye_.ToString("D2") );
				break;
			case 4:
				contrller.avater_data.avater_data_.avatar_category_id = 4;
				contrller.avater_data.avater_data_.avatar_id = in_item_data.id;
				break;
			}

			contrller.avater_data.avater_data_.avatar_sex = GameSystem.user.parameter.sex;
			GameSystem.scene_manager.ActiveLoadingIcon( true );

			// Waits for the texture rebuild, and AvartLoadEnd runs when it finishes.
			yield return StartCoroutine( change_of_clothes_.ChangeAvater( in_avater_data, AvartLoadEnd ) );
		}
		
		private void AvartLoadEnd() {

			CharacterMakeingController contrller = change_of_clothes_.contrller;

			contrller.avater_data.avater_touch_.return_flag = 0;

			// The avatar is given its fixed placement and scale again before it slides back in.
			contrller.SetAvaterPosition( 700f, -530f );
			contrller.SetAvaterScale( 1247, 2027 );
			contrller.SetAvaterLoaclScale( 1.0f, 1.0f );
			
			GameSystem.scene_manager.ActiveLoadingIcon( false );
			
			contrller.avater_data.move_animation_.StartAnimation( 1, AvaterInMoveEnd );
			
		}
		
		private void AvaterInMoveEnd() {
			
			is_avater_load_ = false;

			CharacterMakeingController contrller = change_of_clothes_.contrller;
			contrller.avater_data.move_animation_.move_type = MoveCurveAnimation.MoveType.kNone;
			
			// Releases the input layer taken with NextLayer in PushItemDelegate.
			GameSystem.button_controller.BackLayer();
			
		}
		
		private void SetOldAvaterData( ChangeOfClothesData in_item_data ) {
			
			// Only the first pick records the old data, so later picks keep the original parts.
			if( change_of_clothes_.old_avater_data != null ) return;

			CharacterMakeingController contrller = change_of_clothes_.contrller;

			AvatarData avatar_data = new AvatarData();
			avatar_data.avatar_sex = GameSystem.user.parameter.sex;
			avatar_data.avatar_category_id = in_item_data.category;
			avatar_data.avatar_color_id = 0;
			
			switch( avatar_data.avatar_category_id ) {
			case 2:
				avatar_data.avatar_id = contrller.character_makeing_data.part_hair_;
				break;
			case 3:
			case 4:
				// Face and eye store the same combined id: the first six digits of the face plus
				// the eye as two digits.
				avatar_data.avatar_id = int.Parse( contrller.character_makeing_data.part_face_.ToString().Substring(0, 6) + contrller.character_makeing_data.part_eye_.ToString("D2") );
				break;
			default:
				break;
			}
			
			change_of_clothes_.old_avater_data = avatar_data;
		}
		
		private void ActiveClothesList( bool in_active ) {
			
			foreach( KeyValuePair<ChangeOfClothesData, Transform> kvp in item_object_list ) {
				ChangeOfClothesItem item = kvp.Value.GetComponent<ChangeOfClothesItem>();
				// Turns each row's item component on or off.
				item.enabled = in_active;
			}
			
		}
	}
}
