/*
 * Plays a multi-stage rank-up animation for one arcana and then shows its new status. Update calls
 * one handler per stage in a fixed order; each handler returns at once unless state_ matches its
 * stage, and when it moves state_ on, the next handler can act in the same frame.
 * ArcanaRankUpStart prepares the views, starts loading the before and after card textures, and
 * enters Popup. The stages then run Popup → ArcanaFadeIn → EvolutionAnima → ArcanaPopAnima →
 * ArcanaPopWait → ArcanaStatus, and the last two are entered through iTween callbacks. In
 * ArcanaStatus the code polls mixid_control_.arcana_evp_up to offer either an end button or a
 * restart that replays the evolution for a further rank.
 */
using Academy.Arcana;
using Academy.Common;
using Academy.Summon;
using Academy.UI;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Academy.ArcanaMixed
{
	public class ArcanaRankUpProduction : MonoBehaviour
	{
		/// <summary>
		/// Stages in playback order; Wait holds the sequence still until setup or a texture reload
		/// moves it on.
		/// </summary>
		private enum ArcanaEvolutionState
		{
			Wait,
			Popup,
			ArcanaFadeIn,
			EvolutionAnima,
			ArcanaPopAnima,
			ArcanaPopWait,
			ArcanaStatus,
		}

		[System.Serializable]
		private class ArcanaParamObj
		{
			public GameObject	param_obj_;

			public UILabel		suit_label_;
			public UILabel		name_label_;
			public UISprite		rank_sprite_;

			public UILabel		degree_label_;
			public UILabel		description_label_;
		}

		[SerializeField] private Animator				evolution_anima_			= null;
		[SerializeField] private GameObject				evolution_object_			= null;
		[SerializeField] private UITexture				arcana_textue_				= null;

		[SerializeField] private	GameObject			arcana_status_object_		= null;
		[SerializeField] private	ArcanaMixidStatus	arcana_status_				= null;

		[SerializeField] private	ButtonTemplate		rank_up_end_button_			= null;
		[SerializeField] private	ButtonTemplate		skip_button_				= null;
		[SerializeField] private	UISprite			back_sprite_				= null;

		[SerializeField] private	AnimationCurve		fade_curve_					= null;
		[SerializeField] private	GameObject			start_eff_obj_				= null;
		[SerializeField] private	Animator			start_eff_anima_			= null;
		[SerializeField] private	GameObject			arcana_back_eff_obj_		= null;
		[SerializeField] private	ArcanaViewBase		arcana_view_base_			= null;

		[SerializeField] private	List<EffectDepthSet>	effect_depth_				= new List<EffectDepthSet>();

		private int								base_arcana_id_				= 0;

		private ArcanaMixedControl				mixid_control_				= null;

		private ArcanaData						base_arcana_data_			= null;

		/// <summary>
		/// Only the handler whose stage matches acts each frame; SkipRankUp jumps straight to
		/// ArcanaStatus.
		/// </summary>
		private ArcanaEvolutionState			state_						= ArcanaEvolutionState.Wait;

		private Texture2D						arcana_tex_					= null;
		private Texture2D						old_arcana_tex_				= null;
		
		/// <summary>
		/// Shared by the ArcanaPopWait delay and the 3 second panel swap in ArcanaStatus, so every
		/// stage change that uses it resets it to 0 first.
		/// </summary>
		private	float							timer_						= 0;

		private ButtonTemplate.DelegateFlag		end_method_					= null;

		private	float							status_wait_time_			= 0.5f;
		/// <summary>
		/// Set once a further evp bar run has been started, so ArcanaRankUpStatus restarts the bar
		/// only once per round.
		/// </summary>
		private  bool							restart_rankup_flag_		= false;

		/// <summary>
		/// Skip requests are ignored until LoadCpk has finished loading both textures.
		/// </summary>
		private bool							skip_flag = false;

		private AnimatorStateInfo				evolution_anima_state_;

		private TweenAlpha						arcana_tween_alpha_ = null;

		public void ArcanaRankUpStart( ArcanaMixedControl control, int arcana_id, ButtonTemplate.DelegateFlag end_method = null )
		{
			int i;

			for( i = 0;i<effect_depth_.Count;i++)
			{
				// Every effect's sorting order is reset to 100 on each start.
				effect_depth_[ i ].ReSetSortingOrder( 100 );
			}

			mixid_control_	= control;
			end_method_		= end_method;
			base_arcana_id_	= arcana_id;

			back_sprite_.alpha	= 0f;

			var suit_id = GameSystem.arcana_manager.GetSuit( base_arcana_id_ );

			skip_button_.SetDelegate( SkipRankUp );

			arcana_textue_.gameObject.SetActive( false );
			arcana_back_eff_obj_.gameObject.SetActive( false );

			base_arcana_data_ = GameSystem.arcana_manager.arcana_list[ suit_id ];
			arcana_status_.DataSet( base_arcana_data_ );

			arcana_view_base_.ArcanaViewPanelDepth( 10, 5 );
			arcana_view_base_.ArcanaViewPanelAlpha( 0 );
			arcana_view_base_.ArcanaDataActiveSet( false );
			arcana_view_base_.ArcanaTextureActiveSet( false );
			arcana_view_base_.ArcanaDataSet( base_arcana_data_.id );
			arcana_view_base_.SuitLabelColor( new Color( 0.11f, 0f, 0f ) );

			// With false the coroutine only loads textures and enables skipping; the stage flow is
			// driven by the Popup state set below.
			StartCoroutine( GetArcanaTexture( false ) );

			// Reset puts state_ to Wait, so it must run before ArcanaRrankUpPopup; in the reverse
			// order the sequence would never leave Wait.
			ArcanaRankUpReset();

			restart_rankup_flag_	= false;

			ArcanaRrankUpPopup();
		}

		/// <summary>
		/// Replays the evolution for the next rank without the popup and fade-in: Reset holds the
		/// state at Wait, and the reload coroutine then moves it straight to EvolutionAnima.
		/// </summary>
		private void ArcanaRankUpReStart()
		{
			var suit_id = GameSystem.arcana_manager.GetSuit( base_arcana_id_ );

			base_arcana_data_ = GameSystem.arcana_manager.arcana_list[ suit_id ];
			arcana_status_.DataSet( base_arcana_data_ );

			arcana_textue_.gameObject.SetActive( false );
			arcana_back_eff_obj_.gameObject.SetActive( false );

			arcana_view_base_.ArcanaDataActiveSet( false );
			arcana_view_base_.ArcanaViewPanelAlpha( 0 );
			arcana_view_base_.ArcanaTextureActiveSet( false );
			arcana_view_base_.ArcanaDataSet( base_arcana_data_.id );
			arcana_view_base_.SuitLabelColor( new Color( 0.11f, 0f, 0f ) );

			StartCoroutine( GetArcanaTexture( true ) );

			ArcanaRankUpReset();
		}

		private void ArcanaRankUpReset()
		{
			arcana_status_.StatusActiveSet( false );
			evolution_object_.SetActive( false );
			arcana_back_eff_obj_.gameObject.SetActive( false );

			timer_ = 0f;

			state_ = ArcanaEvolutionState.Wait;
		}

		private void ArcanaRrankUpPopup() 
		{
			start_eff_obj_.SetActive( true );
			CRI.AtomAudioPlayer.Play( "MIXID_RANKUP_TEXT", false, false );
			state_ = ArcanaEvolutionState.Popup;
		}

		/// <summary>
		/// Waits for both textures; when reset is true it also shows the old card and starts the
		/// evolution animation, since the popup stages are skipped on a restart.
		/// </summary>
		private IEnumerator GetArcanaTexture( bool reset )
		{
			yield return StartCoroutine( LoadCpk() );

			if ( reset )
			{
				arcana_textue_.gameObject.SetActive( true );
				arcana_textue_.mainTexture = old_arcana_tex_;

				evolution_object_.SetActive( true );
				CRI.AtomAudioPlayer.Play( "MIXID_RANKUP_START", false, false );

				state_ = ArcanaEvolutionState.EvolutionAnima;

			}
		}

		private IEnumerator LoadCpk()
		{
			yield return StartCoroutine( LoadTexture() );

			skip_flag = true;
			skip_button_.gameObject.SetActive( true );

		}

		/// <summary>
		/// Loads and decodes the after-rank image for base_arcana_data_.id, then the before-rank
		/// image for id - 1. Each file's bytes are removed from the binder once decoded.
		/// </summary>
		private IEnumerator LoadTexture()
		{
			DestroyTexture();

			var name = string.Empty;

			name = GameSystem.arcana_manager.GetArcanaUpSpriteName( base_arcana_data_.id );

			yield return StartCoroutine(
				GameSystem.binder.LoadFile( this, name ) );

			// The 0 by 0 size is replaced by LoadImage. Apply(true, true) updates mipmaps and
			// makes the texture unreadable, which frees its CPU-side copy.
			arcana_tex_ = new Texture2D( 0, 0, TextureFormat.ARGB32, false );
			arcana_tex_.LoadImage( GameSystem.binder.load_files[ name ] );
			arcana_tex_.Apply( true, true );
			arcana_tex_.name = string.Format( "NowArcanaTex{0}", name );

			GameSystem.binder.RemoveFile( name );

			var old_name = GameSystem.arcana_manager.GetArcanaUpSpriteName( base_arcana_data_.id - 1 );

			yield return StartCoroutine(
				GameSystem.binder.LoadFile( this, old_name ) );

			// A missing old image is only logged; old_arcana_tex_ stays null because
			// DestroyTexture cleared it, and the card then shows no texture.
			if ( !GameSystem.binder.load_files.ContainsKey( old_name ) )
			{
				Debug.LogErrorFormat( "Failed to load file({0})", old_name );
			}
			else
			{
				old_arcana_tex_ = new Texture2D( 0, 0, TextureFormat.ARGB32, false );
				old_arcana_tex_.LoadImage( GameSystem.binder.load_files[ old_name ] );
				old_arcana_tex_.Apply( true, true );
				old_arcana_tex_.name = string.Format( "OldArcanaTex{0}", old_name );
			}

			GameSystem.binder.RemoveFile( old_name );
		}

		/// <summary>
		/// Nulls each field after destroying it, so a second call does nothing.
		/// </summary>
		public void DestroyTexture()
		{
			if ( arcana_tex_ != null )
			{
				Destroy( arcana_tex_ );
				arcana_tex_ = null;
			}

			if ( old_arcana_tex_ != null )
			{
				Destroy( old_arcana_tex_ );
				old_arcana_tex_ = null;
			}
		}

		private void EvolutionPopupUpdate()
		{
			if( state_ != ArcanaEvolutionState.Popup )
			{
				return;
			}

			// The popup ends when the start effect's layer 0 state reaches normalized time 1,
			// which is one full play of a non-looping clip.
			evolution_anima_state_ = start_eff_anima_.GetCurrentAnimatorStateInfo( 0 );

			if( evolution_anima_state_.normalizedTime >= 1f )
			{
				back_sprite_.alpha = 1.0f;
				start_eff_obj_.SetActive( false );
				arcana_textue_.gameObject.SetActive( true );
				arcana_textue_.mainTexture = old_arcana_tex_;
				// アルカナのフェードイン
				arcana_tween_alpha_ = TweenAlpha.Begin( arcana_textue_.gameObject, 0.5f, 0 );
				// From is forced to 0 after Begin so the card always fades from fully transparent.
				arcana_tween_alpha_.from				= 0;
				arcana_tween_alpha_.to					= 1;
				arcana_tween_alpha_.animationCurve		= fade_curve_;

				state_ = ArcanaEvolutionState.ArcanaFadeIn;
			}
		}

		private void ArcanaFadeInUpdate()
		{
			if( state_ != ArcanaEvolutionState.ArcanaFadeIn )
			{
				return;
			}

			// This stage ends only when the fade-in tween has driven the texture alpha to 1.
			if( arcana_textue_.alpha >= 1f )
			{
				evolution_object_.SetActive( true );
				CRI.AtomAudioPlayer.Play( "MIXID_RANKUP_START", false, false );

				state_ = ArcanaEvolutionState.EvolutionAnima;
			}
		}

		private void EvolutionAnimaUpdate()
		{
			if ( state_ != ArcanaEvolutionState.EvolutionAnima )
			{
				return;
			}

			evolution_anima_state_ = evolution_anima_.GetCurrentAnimatorStateInfo( 0 );

			// From 70% of the animation on, this runs every frame: the screen is held white while
			// the new texture is swapped in behind it and hidden.
			if ( evolution_anima_state_.normalizedTime >= 0.7f )
			{
				GameSystem.fade_controller.FadeOn( 0, 1f, Color.white );
				arcana_textue_.mainTexture = arcana_tex_;
				arcana_textue_.gameObject.SetActive( false );
			}

			if ( evolution_anima_state_.normalizedTime >= 1f )
			{
				GameSystem.fade_controller.FadeIn( 0, 0f, 0.3f, Color.white, true );
				GameSystem.button_controller.BackLayer();
				evolution_object_.SetActive( false );
				arcana_status_.DataSet( base_arcana_data_ );
			}

			// This can only pass after the branch above has hidden evolution_object_, and then
			// only once the white fade back has finished.
			if ( !GameSystem.fade_controller.IsFade() && !evolution_object_.activeSelf )
			{
				GameSystem.fade_controller.FadeOff();

				state_ = ArcanaEvolutionState.ArcanaPopAnima;

				arcana_textue_.alpha = 0.3f;
				arcana_textue_.gameObject.transform.localScale	= new Vector3( 0.98f, 0.98f, 1f );
				arcana_textue_.gameObject.SetActive( true );

				// Pop timing: scale falls from 4× over 0.199 s, a 0.001 s ScaleTo then sets
				// exactly 1 after that delay, and alpha rises from 0.3 to 1 over the full 0.2 s.
				var ePopTime = (0.2f * 1);
				var eWaitTime = 0.199f;
				CRI.AtomAudioPlayer.Play( "ANSWER_HIT_TEXT", false, false );

				var hash = new Hashtable();
				hash.Add( "scale",		new Vector3( 4f, 4f, 1f ) );
				hash.Add( "time",		eWaitTime );
				hash.Add( "easetype",	iTween.EaseType.easeOutQuart );

				iTween.ScaleFrom( arcana_textue_.gameObject, hash );

				hash.Clear();
				hash.Add( "scale",		new Vector3( 1f, 1f, 1f ) );
				hash.Add( "time",		ePopTime - eWaitTime );
				hash.Add( "delay",		eWaitTime );
				hash.Add( "easetype",	iTween.EaseType.easeInExpo );

				iTween.ScaleTo( arcana_textue_.gameObject, hash );

				hash.Clear();
				hash.Add( "from",				0.3f );
				hash.Add( "to",					1f );
				hash.Add( "time",				ePopTime );
				// iTween calls ArcanaPopWait and ArcanaAlphaUpdate by name on this object, so
				// renaming either method stops the sequence without a compile error.
				hash.Add( "oncomplete",			"ArcanaPopWait" );
				hash.Add( "oncompletetarget",	this.gameObject );
				hash.Add( "onupdate",			"ArcanaAlphaUpdate" );
				hash.Add( "onupdatetarget",		this.gameObject );
				hash.Add( "easetype",			iTween.EaseType.easeOutQuart );

				iTween.ValueTo( arcana_textue_.gameObject, hash );
			}
		}

		private void ArcanaAlphaUpdate( float value )
		{
			arcana_textue_.alpha = value;
		}

		private void ArcanaStatusView()
		{
			CRI.AtomAudioPlayer.Play( "MIXID_ARCANA_RANKUP", false, false );
			skip_flag = false;
			skip_button_.gameObject.SetActive( false );
			// The back effect is given render queue 4000 before it is activated.
			arcana_back_eff_obj_.GetComponent<EffectDepthSet>().ReSetQueue( 4000 );
			arcana_back_eff_obj_.gameObject.SetActive( true );
			state_ = ArcanaEvolutionState.ArcanaStatus;
			arcana_view_base_.ArcanaDataActiveSet( true );
			arcana_view_base_.ArcanaViewAnimation( null );

			arcana_status_object_.transform.localPosition	= new Vector3( 0f, -415f, 0f );
			arcana_status_.StatusActiveSet( true );

			// The end button is wired here, but ArcanaRankUpStatus rewires it every frame
			// according to the evp bar state.
			rank_up_end_button_.SetDelegate( ArcanaRankUpEndButton );
		}

		/// <summary>
		/// Called by iTween when the pop alpha tween completes; it starts the status_wait_time_
		/// delay of 0.5 s.
		/// </summary>
		private void ArcanaPopWait()
		{
			state_ = ArcanaEvolutionState.ArcanaPopWait;
			timer_ = 0f;
		}

		private void ArcanaStatusWaitUpdate()
		{
			if ( state_ != ArcanaEvolutionState.ArcanaPopWait )
			{
				return;
			}

			timer_ += Time.deltaTime;

			if ( timer_ >= status_wait_time_ )
			{
				timer_ = 0f;
				ArcanaStatusView();
			}
		}

		private void ArcanaRankUpEndButton( int flag )
		{
			// Teardown runs before the caller's callback: the evp effect is stopped, the state is
			// reset, the textures are released and the back layer is popped.
			mixid_control_.arcana_evp_up.EndEvpBarEffect();

			timer_ = 0f;

			arcana_view_base_.ArcanaDataActiveSet( false );

			ArcanaRankUpReset();
			TextureReset();
			mixid_control_.BlackBackActive( false );
			back_sprite_.alpha = 0f;
			GameSystem.button_controller.BackLayer();
			// The caller's end_method_ is run through the button's own CallDelegate, then the
			// button is hidden.
			rank_up_end_button_.SetDelegate( end_method_ );
			rank_up_end_button_.CallDelegate();
			rank_up_end_button_.gameObject.SetActive( false );			
		}

		private void ArcanaRankUoRestrtButton( int flag )
		{
			timer_ = 0f;

			rank_up_end_button_.gameObject.SetActive( false );

			ArcanaRankUpReStart();
			restart_rankup_flag_ = false;
		}

		/// <summary>
		/// Unlike DestroyTexture it leaves the fields set, and it also asks mixid_control_ to
		/// release its textures and clears the displayed texture.
		/// </summary>
		private void TextureReset()
		{
			Destroy( arcana_tex_ );
			Destroy( old_arcana_tex_ );

			mixid_control_.ArcanaMixidTextureDestroy();

			arcana_textue_.mainTexture = null;
		}

		private void ArcanaRankUpStatus()
		{
			if( state_ != ArcanaEvolutionState.ArcanaStatus )
			{
				return;
			}

			if( rank_up_end_button_.gameObject.activeSelf )
			{
				timer_ +=  Time.deltaTime;
				// Once the end button is visible, after 3 s the status panel switches from the evp
				// view to the stat view.
				if( timer_ >= 3.0 ) 
				{
					arcana_status_.ArcanaStatusParamChange( true );
				}
			}

			// The evp bar is idle and reports its end: offer the end button and stop here.
			if( !mixid_control_.arcana_evp_up.ArcanaEvpBarAnimaFlag() && mixid_control_.arcana_evp_up.ArcanaEvpEndFlag() )
			{
				rank_up_end_button_.SetDelegate( ArcanaRankUpEndButton );
				rank_up_end_button_.gameObject.SetActive(true);
				return;
			}
			else if( !mixid_control_.arcana_evp_up.ArcanaEvpEndFlag() && !mixid_control_.arcana_evp_up.ArcanaEvpBarAnimaFlag() && !restart_rankup_flag_ )
			{
				// The bar is idle but not at its end, meaning evp remains for another rank: start
				// the bar once more and mark the restart.
				restart_rankup_flag_ = true;
				mixid_control_.arcana_evp_up.ArcanaEvpBarRestart();
			}

			// When that restarted bar settles, the same button is rewired to replay the evolution.
			if( restart_rankup_flag_ && !mixid_control_.arcana_evp_up.ArcanaEvpBarAnimaFlag() )
			{
				rank_up_end_button_.gameObject.SetActive( true );
				rank_up_end_button_.SetDelegate( ArcanaRankUoRestrtButton );
			}


		}

		private void SkipRankUp( int flag )
		{
			// Ignored until both textures are loaded.
			if ( !skip_flag ) { return; }

			Debug.LogWarning ("======= SkipRankUp ========");

			// Stops the popup fade-in tween so it cannot keep writing alpha after the skip.
			Destroy( arcana_tween_alpha_ );

			back_sprite_.alpha = 1.0f;
			arcana_textue_.alpha = 1f;
			arcana_textue_.mainTexture = arcana_tex_;
			evolution_object_.SetActive( false );
			start_eff_obj_.SetActive( false );

			CRI.AtomAudioPlayer.StopSe();

			arcana_textue_.gameObject.SetActive( true );
			ArcanaStatusView();

			// ArcanaStatusView cleared the flag, and it is set back to true here.
			skip_flag = true;
		}

		private void Update()
		{
			// The handlers run in stage order, so a stage entered in one handler can be handled
			// later in the same frame.
			EvolutionPopupUpdate();
			ArcanaFadeInUpdate();
			EvolutionAnimaUpdate();
			ArcanaStatusWaitUpdate();
			ArcanaRankUpStatus();
		}

		/// <summary>
		/// Releases the textures and clears the button delegates before dropping the references.
		/// </summary>
		public void OnDestroy()
		{
			DestroyTexture();

			rank_up_end_button_.DelegateClear();
			skip_button_.DelegateClear();

			effect_depth_.Clear();
			evolution_anima_				= null;
			evolution_object_				= null;
			arcana_textue_					= null;

			arcana_status_object_			= null;
			arcana_status_					= null;

			rank_up_end_button_				= null;
			skip_button_					= null;
			back_sprite_					= null;

			fade_curve_						= null;
			start_eff_obj_					= null;
			start_eff_anima_				= null;
			arcana_back_eff_obj_			= null;

			mixid_control_					= null;
			base_arcana_data_				= null;
			end_method_						= null;
			arcana_tween_alpha_				= null;
		}
	}
}
