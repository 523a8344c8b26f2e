/*
 * Renders one list row: it shows the part name, colors it by selection state and, for eye entries,
 * shows a colour sample sprite. The sample is moved under the row's parent, so ClearItem must put
 * it back before the row is despawned.
 */
using UnityEngine;

namespace Academy.CharacterMakeing {
	public class ChangeOfClothesItem : BaseItem<ChangeOfClothesData> {

		[SerializeField]
		private UILabel item_name_;
		
		[SerializeField]
		private UISprite background_sprite_;
		
		[SerializeField]
		private UISprite sample_eye_sprite_;

		public override void SetItem(ChangeOfClothesData in_item_data, PushItemDelegate in_delegate ){
			
			base.SetItem( in_item_data, in_delegate );

			item_name_.text = item_data_.name;

			SetNameColor();

			switch( in_item_data.category ) {
				case 4:
					sample_eye_sprite_.gameObject.SetActive( true );
					// The sprite name ends in the eye id padded to two digits, so id 3 gives "03".
					sample_eye_sprite_.spriteName = "Charam_eyecolor_"+in_item_data.id.ToString("D2");
					background_sprite_.width = 220;
					// The sample is reparented to the row's parent, so it is drawn outside the
					// row's own hierarchy until ClearItem.
					sample_eye_sprite_.transform.parent = transform.parent;
					break;
				default:
					sample_eye_sprite_.gameObject.SetActive( false );
					sample_eye_sprite_.gameObject.SetActive( false );
					background_sprite_.width = 290;
					break;
			}
			// Forces the label to refresh after its text and gradient change.
			item_name_.MarkAsChanged();
			
		}
		
		public void ClearItem() {

			sample_eye_sprite_.transform.parent = transform;

		}

		public void SetNameColor(){
			
			if( item_data_.is_select_item ) {
				item_name_.gradientTop = Color.red;
				item_name_.gradientBottom = Color.red;
			} else {
				// Rows that are not picked get a dark red gradient, and the picked row gets bright
				// red.
				item_name_.gradientTop     = new Color(0.2f,0f,0f);
				item_name_.gradientBottom  = new Color(0.2f,0f,0f);
			}
		}
		
	}
}
