/*
 * Drives the clothes-changing step of character making: it loads the male and female part catalogs
 * from JSON, marks default picks, fills the scrolling list and keeps the hair, face and eye labels
 * in step with the chosen parts. Preparation must run first, because every later lookup indexes
 * the loaded catalogs by the user's sex minus one. ChangeOfClothesList calls back into
 * ChangeAvater to rebuild the avatar texture, and reads and writes old_avater_data through this
 * class. The remaining methods play the list and popup animations and swap sprites for the
 * sex-and-birthday popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Academy.Common;
using Academy.CharacterAvatar;
using Academy.Equipment;
using Academy.UI;

namespace Academy.CharacterMakeing
{

	public class ChangeOfClothes : CharacterMakeingObjectBase {

		#pragma warning disable 0414

		[SerializeField]
		private DecisionButton name_button_;

		[SerializeField]
		private DecisionButton hair_button_;

		public DecisionButton hair_button {
			get { return hair_button_; }
		}
		
		[SerializeField]
		private DecisionButton face_button_;
		
		public DecisionButton face_button {
			get { return face_button_; }
		}
		
		[SerializeField]
		private DecisionButton eye_button_;
		
		public DecisionButton eye_button {
			get { return eye_button_; }
		}
		
		[SerializeField]
		private DecisionButton sex_and_birthday_button_;
		
		public DecisionButton sex_and_birthday_button {
			get { return sex_and_birthday_button_; }
		}
		
		[SerializeField]
		private UILabel input_birthday_labe_;

		public UILabel input_birthday_labe {
			get { return input_birthday_labe_; }
		}

		[SerializeField]
		private UISprite change_of_clothse_title_;
		
		public UISprite change_of_clothse_title {
			get { return change_of_clothse_title_; }
		}
		
		[SerializeField]
		private UISprite change_of_clothse_window_;
		
		public UISprite change_of_clothse_window {
			get { return change_of_clothse_window_; }
		}
		
		[SerializeField]
		private MoveCurveAnimation change_of_clothes_select_animation_;
		
		public MoveCurveAnimation change_of_clothes_select_animation {
			get { return change_of_clothes_select_animation_; }
		}
		
		[SerializeField]
		private List<MoveCurveAnimation> clothes_move_list_ = new List<MoveCurveAnimation>();
		
		[SerializeField]
		private TextAsset man_avater_data_text_;
		
		[SerializeField]
		private TextAsset woman_avater_data_text_;

		/// <summary>
		/// Index 0 holds the male catalog and index 1 the female one, so sex 1 reads index 0 and
		/// sex 2 reads index 1.
		/// </summary>
		private List<List<ChangeOfClothesData>> list_list_avater_data_list_ = new List<List<ChangeOfClothesData>>();
		
		public List<List<ChangeOfClothesData>> list_list_avater_data_list {
			get {
				return list_list_avater_data_list_;
			}
		}
		
		[SerializeField]
		private ChangeOfClothesList change_of_clothes_list_;

		public ChangeOfClothesList change_of_clothes_list {
			get { return change_of_clothes_list_; }
		}
		
		[SerializeField]
		private ChangeOfClothesItem change_of_clothse_item_master_;

		[SerializeField]
		private Transform list_gried_transform_;

		public Transform list_gried_transform {
			get { return list_gried_transform_; }
		}

		[SerializeField]
		private UISprite sex_and_birthday_sprite_;

		[SerializeField]
		private UISprite sex_and_birthday_pop_sprite_;
		
		[SerializeField]
		private UILabel hair_label_;

		[SerializeField]
		private UILabel face_label_;

		[SerializeField]
		private UILabel eye_label_;

		[SerializeField]
		private MoveCurveAnimation sex_and_birthday_popup_;
		
		public int select_category_{ get; set; }
		
		/// <summary>
		/// Filled by ChangeOfClothesList.SetOldAvaterData only while it is still null, so it keeps
		/// the parts that were in use before the first pick.
		/// </summary>
		private AvatarData old_avater_data_;

		public AvatarData old_avater_data {
			get { return old_avater_data_; }
			set { old_avater_data_ = value; }
		}
		
		/// <summary>
		/// A list with fewer entries than this has scrolling turned off.
		/// </summary>
		private readonly int SCROLL_LIMIT_MAX = 5;
		
		public enum ChangeOfClothesType{

			kSelectClothesType,
			kChangeClothes,

		}
		
		#pragma warning restore 0414
		
		public override void Preparation( CharacterMakeingController in_controller ) {
			
			base.Preparation( in_controller );

			// The item master is the template object that the list uses to build its rows.
			change_of_clothes_list_.Init<ChangeOfClothesItem>( change_of_clothse_item_master_ );

			// The male catalog goes in first and the female catalog second, which sets the
			// sex-minus-one indexing used everywhere else.
			List<ChangeOfClothesData> list = new List<ChangeOfClothesData>( JsonMapper.ToObject<ChangeOfClothesData[]>( man_avater_data_text_.text ) );
			list_list_avater_data_list_.Add( list );
			
			list = new List<ChangeOfClothesData>( JsonMapper.ToObject<ChangeOfClothesData[]>( woman_avater_data_text_.text ) );
			list_list_avater_data_list_.Add( list );

			// Sex is set before RestAvaterData because that method reads the female catalog
			// through this value.
			GameSystem.user.parameter.sex = 2;

			RestAvaterData();

		}
		
		public override void Hide( HideStates hide_status ) {

		}
		
		/// <summary>
		/// For example, a list of 4 entries is below the limit of 5, so the scroll view stays
		/// disabled; 5 or more keeps it enabled.
		/// </summary>
		public void CreateChangeOfClothseList( List<ChangeOfClothesData> in_data_list ) {
			
			change_of_clothes_list_.ui_scroll_view.enabled = true;
			
			if( in_data_list.Count < SCROLL_LIMIT_MAX ) {
				change_of_clothes_list_.ui_scroll_view.enabled = false;
			}
			
			change_of_clothes_list_.CreateList( in_data_list );
			
			change_of_clothes_list_.SetNameColor();
			
			change_of_clothes_list_.ResetPosition();
			
			SetSelectClothesName();
			
		}

		public IEnumerator ChangeAvater( 
		                                AvatarData in_avater_data, 
		                                CharacterCoordinator.MakeFinish in_make_finish
		                               ) {
			
			// The data is handed to the coordinator first, so MakeTex builds from it and then
			// calls in_make_finish.
			contrller_.avater_data.character_coordinator_.SetAvatarData( in_avater_data );

			yield return StartCoroutine( contrller_.avater_data.character_coordinator_.MakeTex( in_make_finish ) );
			
		}
		
		public void ClearChageOfClothseList() {

			change_of_clothes_list_.AllDespown();

			// The list transform goes back to the origin, so the next list starts unscrolled.
			change_of_clothes_list_.transform.localPosition = Vector3.zero;

		}
    
		/// <summary>
		/// Marks the default pick in each category of the current sex's catalog and writes it into
		/// the making data. Eye entries (category 4) use id 0 as the default. Other entries count
		/// as defaults when digits four to six of the eight-digit id are zero; for example,
		/// 20000005 pads to "20000005" and gives "000". If several hair or face entries match, the
		/// last one read is stored.
		/// </summary>
		public void RestAvaterData() {
			
			foreach( ChangeOfClothesData data in list_list_avater_data_list_[ GameSystem.user.parameter.sex -1] ) {
				if( data.category == 4 ) {
					if( data.id == 0 ) {
						data.is_select_item = true;
						contrller_.character_makeing_data.part_eye_ = 0;
					} else {
						data.is_select_item = false;
					}
				} else {
					if( int.Parse( data.id.ToString("D8").Substring(3,3)) ==  0 ) {
						data.is_select_item = true;
						switch( data.category ) {
							case 2:
								contrller_.character_makeing_data.part_hair_ = data.id;
								break;
							case 3:
								contrller_.character_makeing_data.part_face_ = data.id;
								break;
						}
					} else {
						data.is_select_item = false;
					}
				}
			}
		}
    
		/// <summary>
		/// Category 2 fills the hair label, 3 the face label and 4 the eye label, each from the
		/// catalog entry that matches the making data.
		/// </summary>
		public void SetSelectClothesName() {

			foreach( ChangeOfClothesData data in list_list_avater_data_list[GameSystem.user.parameter.sex -1] ) {
				switch( data.category ) {
					case 2:
						if( data.id == contrller_.character_makeing_data.part_hair_ ) {
							hair_label_.text = data.name;
						}
						break;
					case 3:
						// The face id is cut to its first six digits and two zeros are added, so
						// part_face_ 30010205 matches entry 30010200. This expects part_face_ to
						// have at least six digits.
						if( data.id == int.Parse( contrller_.character_makeing_data.part_face_.ToString().Substring(0,6)+"00" ) ) { 
							face_label_.text = data.name;
						}
						break;
					case 4:
						if( data.id == contrller_.character_makeing_data.part_eye_ ) {
							eye_label_.text = data.name;
						}
						break;
				}
			}
		}
		
		/// <summary>
		/// Every animation plays with argument 1, but only the last one gets in_end, so the
		/// callback follows the last list element. The list must hold at least one animation.
		/// </summary>
		public void StartClothesListMove( Action in_end ) {
			
			for(int i = 0; i < clothes_move_list_.Count -1; i++ ){
				clothes_move_list_[i].StartAnimation( 1,null );
			}
			clothes_move_list_[clothes_move_list_.Count -1].StartAnimation( 1,in_end );
		}
		
	    /// <summary>
	    /// This mirrors StartClothesListMove with argument 0, and again only the last animation
	    /// reports completion.
	    /// </summary>
	    public void EndClothesListMove( Action in_end ) {

			for(int i = 0; i < clothes_move_list_.Count -1; i++ ){
				clothes_move_list_[i].StartAnimation( 0, null );
			}
			clothes_move_list_[clothes_move_list_.Count -1].StartAnimation( 0,in_end );
	    }
		
		/// <summary>
		/// True shows the popup state: the popup animation plays and the birthday label is hidden.
		/// False stops the loop at the origin and shows the birthday label.
		/// </summary>
		public void ChangeUserSexAndBirthdaySprite( bool in_active ) {
			
			if( in_active ) {

				sex_and_birthday_pop_sprite_.transform.localPosition = Vector3.zero;
				
				sex_and_birthday_popup_.StartAnimation( 0, null );

				sex_and_birthday_sprite_.spriteName = "Charam_btn_05";

				sex_and_birthday_pop_sprite_.spriteName = "Charam_msg";
				
				input_birthday_labe_.gameObject.SetActive( false );
			} else {

				sex_and_birthday_popup_.StopLoopAnimation( Vector3.zero );

				sex_and_birthday_sprite_.spriteName = "Charam_btn_07";
				
				sex_and_birthday_pop_sprite_.spriteName = "Charam_msg_01";
				
				input_birthday_labe_.gameObject.SetActive( true );

				sex_and_birthday_pop_sprite_.transform.localPosition = new Vector3(0,0,0);
				
			}
			
			// Runs after either sprite swap so the sprite takes the size of its new image.
			sex_and_birthday_pop_sprite_.MakePixelPerfect();
			
		}
		
		/// <summary>
		/// Clears each button's delegates and drops the reference, so no handler points at this
		/// destroyed object.
		/// </summary>
		void OnDestroy() {
			if(name_button_ != null) {
				name_button_.DelegateClear();
				name_button_ = null;
			}
			if(hair_button_ != null) {
				hair_button_.DelegateClear();
				hair_button_ = null;
			}
			if(face_button_ != null) {
				face_button_.DelegateClear();
				face_button_ = null;
			}
			if(eye_button_ != null) {
				eye_button_.DelegateClear();
				eye_button_ = null;
			}
			if(sex_and_birthday_button_ != null) {
				sex_and_birthday_button_.DelegateClear();
				sex_and_birthday_button_ = null;
			}
		}

	}
}
