/*
 * Controls one answer choice on the prophecy screen. Initialize binds the answer data, its index
 * and the manager, builds three effect objects, and fills the label, the number sprite and the
 * price and odds text. The other public methods switch the base sprite, show or hide parts, and
 * start effects when the screen calls them. Update polls the view effect's animator each frame, so
 * the flash effect switches on shortly after the view effect starts.
 */
using UnityEngine;

using Academy;

namespace Academy.Prophecy
{
	public class SelectAnswer : MonoBehaviour
	{
		[SerializeField]
		private UILabel			ui_label_;
		[SerializeField]
		private UILabel			gold_label_;
		[SerializeField]
		private UISprite		answer_num_sprite_;
		[SerializeField]
		private UISprite		base_sprite_;
		[SerializeField]
		private GameObject		select_text_object_;
		[SerializeField]
		private GameObject		base_object_;
		private GameObject		move_effect_object_;
		private GameObject		answer_view_eff_obj_;
		private GameObject		answer_flash_eff_obj_;
		private Animator		answer_view_anima_;

		private ProphecyManager			manager_;
		private GameData.ProphecyAnswerData	answer_data_;
		private int							answer_num_;
		private AnimatorStateInfo	answer_view_state_;

		public GameObject base_object
		{
			get
			{
				return base_object_;
			}
		}

		/// <summary>
		/// Must run before the other methods, which use the effects and the answer data set here;
		/// the move effect starts hidden.
		/// </summary>
		public void Initialize( GameData.ProphecyAnswerData data, int num, ProphecyManager manager )
		{
			answer_data_ = data;
			answer_num_ = num;
			manager_ = manager;
			CreateEffect();
			ButtonDataSet();
			move_effect_object_.SetActive( false );
		}

		public void GoldLabelSet( int gold_num )
		{

			// Builds NGUI colour-tagged text. For gold 12345 and odds 12.5 the result is
			// [000000]12,345G×[ff0000]12.5[-][-]; odds of 10 or more get the red tag.
			gold_label_.text = "[000000]" + gold_num.ToString( "#,0" ) + "G";
			string oddosstr = "";
			
			oddosstr = answer_data_.odds_rate.ToString("f1");
			// 10倍以上は表示色変える
			if(10 <= answer_data_.odds_rate)
			{
				oddosstr = "[ff0000]" + answer_data_.odds_rate.ToString("f1") + "[-]";
			}
			gold_label_.text = gold_label_.text + "×" + oddosstr + "[-]";
		}

		public void AnswerMoveEndEffect()
		{
			CRI.AtomAudioPlayer.Play( "PROPHECY_SQUARE_END", false, false );

			move_effect_object_.SetActive( true );
			answer_flash_eff_obj_.SetActive( false );
		}

		public void AnswerSpriteChange( bool choices, int confident_flag )
		{
			if( choices )
			{
				// A choice with confident_flag 1 gets sprite 04 and any other flag gets 00; a
				// non-choice gets 03.
				if( confident_flag == 1 )
				{
					base_sprite_.spriteName = "prophecytest_choices_04";
				}
				else
				{
					base_sprite_.spriteName = "prophecytest_choices_00";
				}
			}
			else
			{
				base_sprite_.spriteName = "prophecytest_choices_03";
			}
		}

		public void AnswerTextSpriteActive( bool active )
		{
			select_text_object_.SetActive( active );
		}

		public void AnswerActive( bool active )
		{
			base_sprite_.gameObject.SetActive( active );
		}

		public void BaseSpriteAlpha( float alpha )
		{
			base_sprite_.alpha = alpha;
		}

		public void AnswerViewEffect()
		{
			answer_view_eff_obj_.SetActive( true );
		}

		public void AnswerViewReset()
		{
			answer_view_eff_obj_.SetActive( false );
		}

		private void CreateEffect()
		{
			Transform tmp_transform = null;
			// Each effect is created only while its field is null, so calling Initialize again
			// reuses the existing objects. Every effect is created inactive and parented with
			// scale 568.
			if( move_effect_object_ == null)
			{
				tmp_transform = manager_.scene_controller_.effect_manager.Create( "ef_answer_flash" );
				tmp_transform.gameObject.SetActive( false );

				tmp_transform.parent		= base_sprite_.gameObject.transform;
				tmp_transform.localPosition = Vector3.zero;
				tmp_transform.localScale	= new Vector3( 568.0f, 568.0f, 568.0f );
				move_effect_object_= tmp_transform.gameObject;
				tmp_transform = null;
			}

			if( answer_view_eff_obj_ == null )
			{
				tmp_transform = manager_.scene_controller_.effect_manager.Create( "ef_answer_prophecy_00" );
				tmp_transform.gameObject.SetActive( false );

				tmp_transform.parent		= transform;
				tmp_transform.localPosition = Vector3.zero;
				tmp_transform.localScale	= new Vector3( 568.0f, 568.0f, 568.0f );
				answer_view_eff_obj_= tmp_transform.gameObject;
				// The Animator on the child named body is what AnswerFlashEffectState polls to
				// time the flash effect.
				answer_view_anima_ = tmp_transform.FindChild( "body" ).GetComponent<Animator>();
				tmp_transform = null;
			}

			if( answer_flash_eff_obj_ == null )
			{
				tmp_transform = manager_.scene_controller_.effect_manager.Create( "ef_answer_prophecy_01" );
				tmp_transform.gameObject.SetActive( false );
				
				tmp_transform.parent		= base_sprite_.gameObject.transform;
				tmp_transform.localPosition = new Vector3( 0.0f, -20.0f, 0.0f );
				tmp_transform.localScale	= new Vector3( 568.0f, 568.0f, 568.0f );
				answer_flash_eff_obj_= tmp_transform.gameObject;
				tmp_transform = null;
			}

		}

		private void ButtonDataSet()
		{
			ui_label_.text = answer_data_.answer_word;

			// The number sprite is one-based and two-digit: answer_num_ 0 selects
			// number_question_01.
			answer_num_sprite_.spriteName = string.Format( "number_question_{0:00}", answer_num_ + 1 );
			// Already-answered choices show the bet price without a thousands separator, unlike
			// GoldLabelSet; the others keep only the colour tag before the odds.
			if( answer_data_.already_answer_word == true)
			{
				base_sprite_.spriteName		= "prophecytest_choices_00";
				gold_label_.text				= "[000000]" + answer_data_.bet_price.ToString() + "G";
			}
			else
			{
				base_sprite_.spriteName		= "prophecytest_choices_03";
				gold_label_.text				= "[000000]";
			}
			string oddosstr = "";
			
			oddosstr = answer_data_.odds_rate.ToString("f1");
			// 10倍以上は表示色変える
			if(10 <= answer_data_.odds_rate)
			{
				oddosstr = "[ff0000]" + answer_data_.odds_rate.ToString("f1") + "[-]";
			}
			gold_label_.text = gold_label_.text + "×" + oddosstr + "[-]";
		}

		private void AnswerFlashEffectState()
		{
			if( answer_view_eff_obj_ == null )
			{
				return;
			}

			if( answer_view_eff_obj_.activeSelf == true )
			{

				answer_view_state_ = answer_view_anima_.GetCurrentAnimatorStateInfo( 0 );
				// Once the view animation on layer 0 passes 10% of its length, the flash effect is
				// switched on each frame, so it stays visible while the view effect is active.
				if( answer_view_state_.normalizedTime >= 0.1f )
				{
					answer_flash_eff_obj_.SetActive( true );
				}
			}
		}

		private void Update()
		{
			AnswerFlashEffectState();
		}
	}
}
