/*
 * Options panel that exposes its sound sliders, font toggles and push-notification toggles to
 * other code. Start pairs the two font toggles so selecting one deselects the other and restores
 * the saved volumes. OnEnable and OnDisable add and remove the slider handlers, so volume changes
 * apply live only while the panel is active. UpdateOptionCheck reads the data assigned through
 * option_data, so that setter must be called first.
 */
using UnityEngine;
using CRI;

namespace Academy.Other
{
	public class OptionMenu : MonoBehaviour
	{
		[SerializeField]
		UISlider bgm_;

		public UISlider bgm{
			get{ return bgm_; }
		}

		[SerializeField]
		UISlider se_;
		
		public UISlider se{
			get{ return se_; }
		}

		[SerializeField]
		UIToggle mm_font_;

		public UIToggle mm_font{
			get{ return mm_font_; }
		}

		[SerializeField]
		UIToggle gm_font_;
		
		public UIToggle gm_font{
			get{ return gm_font_; }
		}

		[SerializeField]
		private	UIToggle	push_major_arcana_;

		public UIToggle push_major_arcana{
			get{ return push_major_arcana_; }
		}

		[SerializeField]
		private	UIToggle	push_prodict_answer_;

	public UIToggle push_prodict_answer{
		get{ return push_prodict_answer_; }
	}

		[SerializeField]
		Academy.Common.MoveCurveAnimation move_animation_;

		public Academy.Common.MoveCurveAnimation move_animation{
			get{ return move_animation_;}
		}

		API.OptionData option_data_;

		[SerializeField]
		private UILabel	warning_push_text_;

		private void Start()
		{
			//フォントタイプ切り替え
			mm_font_.onChange.Add( new EventDelegate( () => {
				mm_font_.Set( true );
				gm_font_.Set( false );

				gm_font_.GetComponent<BoxCollider>().enabled = true;
				mm_font_.GetComponent<BoxCollider>().enabled = false;

				Academy.Story.StoryFontTypeSwitcher.RefreshAll();
			} ) );
			
			gm_font_.onChange.Add( new EventDelegate( () => {
				mm_font_.Set( false );
				gm_font_.Set( true );

				gm_font_.GetComponent<BoxCollider>().enabled = false;
				mm_font_.GetComponent<BoxCollider>().enabled = true;

				Academy.Story.StoryFontTypeSwitcher.RefreshAll();
			} ) );

			// A missing saved value defaults to full volume, 1; the volumes are then pushed to the
			// audio player directly.
			bgm_.value	= PlayerPrefs.GetFloat( "BGM", 1f );
			se_.value	= PlayerPrefs.GetFloat( "SE", 1f );

			AtomAudioPlayer.SetVolume( "bgm", bgm_.value );
			AtomAudioPlayer.SetVolume( "se", se_.value );

			warning_push_text_.text = GameTextBank.GameTextList.GetTable( "Other", "OTHER_TEXT_08" ).text;
		}

		public API.OptionData option_data{
			set{ option_data_ = value; }
		}
		 
		private void OnEnable()
		{
			// Added on every enable and removed in OnDisable, so repeated enable and disable
			// cycles do not stack duplicate handlers.
			bgm_.onChange.Add( new EventDelegate( () =>{
				AtomAudioPlayer.SetVolume( "bgm", bgm_.value );
			} ));

			se_.onChange.Add( new EventDelegate( () => {
				AtomAudioPlayer.SetVolume( "se", se_.value );
			} ));

			// A confirm sound plays when dragging the SE slider ends, so the new level is heard.
			se_.onDragFinished = delegate {
				AtomAudioPlayer.Play("se_i_v1", "common_decide", false );
			};
		}

		private void OnDisable()
		{
			//登録を解除
			bgm_.onChange.Clear();
			// Clear drops every delegate in these lists, not only the ones added in OnEnable.
			se_.onChange.Clear();
			se_.onDragFinished = null;
		}

		private void OnDestroy()
		{
			bgm_	= null;
			se_		= null;
			mm_font_ = null;
			gm_font_ = null;
			push_major_arcana_ = null;
			push_prodict_answer_ = null;
			option_data_ = null;
		}

		public void UpdateOptionCheck(){
			//ユーザー情報の反映
			push_major_arcana_.Set( (option_data_.optionLoad.bigArcanaPushNoticeFlag == 0 ? false : true) );
			push_prodict_answer_.Set( (option_data_.optionLoad.openAnswerPushNoticeFlag == 0 ? false : true) );
		}
	}
}
