/*
 * Cycles a button through sprite states that wrap around the serialized name array. Each press
 * advances the state by the button's return flag, which is 1. While the text window isn't adding
 * text, the fast state (index 3) or seal view mode makes the look-around button untouchable.
 */
using UnityEngine;
using Academy.UI;

namespace Academy.Story
{
	public class StoryAutoButton : MonoBehaviour
	{
		public bool daily_print_use_;

		[SerializeField]
		string[] state_sprite_name_ = new string[ 4 ];

		[SerializeField]
		UISprite sprite_;
		[SerializeField]
		UILabel label_;

		[SerializeField]
		ButtonTemplate button_;
		[SerializeField]
		TextWindow text_window_;
		[SerializeField]
		StoryLookAroundButton look_around_button_;

		int sprite_state_index_;
		public int sprite_state_index { get { return sprite_state_index_; } }
		/// <summary>
		/// True only at state index 3.
		/// </summary>
		public bool is_fast_enter { get { return sprite_state_index_ == 3;; } }

		public float alpha { get { return sprite_.alpha; } set { sprite_.alpha = value; label_.alpha = value; } }

		public string story_rate_text { get { return label_.text; } set { label_.text = value; } }
		
		/// <summary>
		/// Keeps the button's flag at 1 when enabled and 0 when disabled, alongside the collider.
		/// </summary>
		public bool enabled_button	{ get { return button_.collider.enabled; }
									  set { button_.flag = ( !value ) ?0 :1; button_.collider.enabled = value; }
									}

		public void NextState( int i )
		{
			daily_print_use_ = true;

			SetState( sprite_state_index_ + i );
		}
		/// <summary>
		/// Does nothing while the sprite is fully transparent. Wraps by modulo, so with 4 names
		/// index 3 + 1 becomes 0.
		/// </summary>
		public void SetState( int i )
		{
			if( alpha > 0 ) {
				sprite_state_index_ = i % state_sprite_name_.Length;
				sprite_.spriteName = state_sprite_name_[sprite_state_index_];

				if( text_window_.is_busy_add_text == false ) {
					if( is_fast_enter || text_window_.seal_view_mode ) {
						look_around_button_.SetTouchable( false );
					}
				}
			}
		}

		void Start()
		{
			sprite_state_index_ = 0;
			button_.return_flag = 1;
			SetState( sprite_state_index_ );
			button_.SetDelegate( NextState );
			enabled_button = false;
			daily_print_use_ = false;
		}
		void OnDestroy()
		{
			state_sprite_name_ = null;

			sprite_			= null;
			label_			= null;

			button_			= null;
		}
	}
}
