/*
 * Plays the answer-reveal sequence: an opening cut-in, a roulette flash over the answer buttons,
 * then a hit, miss or cancel effect, and afterwards a popup with share buttons. Initialize must
 * finish first, because it sets manager_, builds the avatar texture once, spawns the effect
 * objects and fills the share text. After that, callers start each phase through a public starter
 * method, which sets state_. Update then passes control each frame to the matching per-frame
 * method. Those methods read Animator normalized time to time sounds, and when a phase ends they
 * either set the scene controller's next_state or enable the manager's next-state button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.Common;
using GameTextBank;
using Academy.GameData;
using Academy.UI;

namespace Academy.Answer
{
	public class AnswerProduction : MonoBehaviour
	{
		/// <summary>
		/// Popup root; LoadTexture polls this object's activeSelf and starts its load only once it
		/// is active.
		/// </summary>
		[SerializeField]
		GameObject						jyan_pop_obj_;
		[SerializeField]
		UILabel							jyan_pop_label_;
		[SerializeField]
		ButtonTemplate					jyan_pop_button_;
		[SerializeField]
		SetBinderTexture				jyan_binder_;
		/// <summary>
		/// Sampled at curve_timer_ / curve_end_time_, giving the roulette's wait in seconds before
		/// each step; the roulette can stop only once this wait reaches 0.6.
		/// </summary>
		[SerializeField]
		AnimationCurve					flash_anima_curve_;
		[SerializeField]
		Transform						effect_base_trans_;
		/// <summary>
		/// Slots are filled at runtime by CreateEffectSet, which spawns only the slots that are
		/// still null.
		/// </summary>
		[SerializeField]
		EffectObj						effect_obj_ = new EffectObj();
		[SerializeField]
		ButtonTemplate					review_button_;
		[SerializeField]
		GameObject						ballon_obj_;
		[SerializeField]
		ButtonTemplate					review_next_button_;
		[SerializeField]
		GameObject						review_base_obj_;
		/// <summary>
		/// Shown only in the review layout chosen when hittimes % 5 == 1.
		/// </summary>
		[SerializeField]
		List<GameObject>				review_line_obj_ = new List<GameObject>();
		[SerializeField]
		AvaterObj						avater_obj_ = new AvaterObj();
		[SerializeField]
		SNSButton						twitter_button_;
		[SerializeField]
		SNSButton						line_button_;
		[SerializeField]
		SNSButton 						face_book_button_;
		[SerializeField]
		GameObject 						center_line_obj_;
		[SerializeField]
		UILabel							sns_share_label_;
		[SerializeField]
		GameObject 						frame_base_obj_;

		/// <summary>
		/// Table name passed to every GameTextList lookup for popup texts.
		/// </summary>
		const		string				TextBankSceneName = "AnswerOn";
		/// <summary>
		/// Divisor that maps elapsed roulette seconds onto the curve, so after 10 seconds the curve
		/// is sampled at 1.0.
		/// </summary>
		const		float				curve_end_time_ = 10.0f;

		/// <summary>
		/// The texture load currently running; it is stopped when the popup hides or a new load
		/// begins.
		/// </summary>
		IEnumerator						loading_;

		AnswerManager					manager_;

		/// <summary>
		/// Set by the public starter methods and read by Update to choose the per-frame method.
		/// </summary>
		ProductionState					state_;
		/// <summary>
		/// Index of the answer button the roulette will step to next; it wraps to 0 at answer_num.
		/// </summary>
		int								flash_conter_;
		/// <summary>
		/// Indices of the correct answer buttons; element 0 is the index the roulette stops on, so
		/// the list must hold at least one entry during the flash.
		/// </summary>
		List<int>						correct_list_ = new List<int>();

		TweenAlpha						avater_slpha_tween_;

		AnimatorStateInfo				animator_state_;

		/// <summary>
		/// Set once AvaterTextureLoad completes, so a later Initialize skips the avatar build.
		/// </summary>
		bool							avater_load_flag_ = false;

		/// <summary>
		/// Every transform spawned by CreateEffectSet, kept so DespownCreateEffect can hand them
		/// back.
		/// </summary>
		List<Transform>					create_trans_list_ = new List<Transform>();

		/// <summary>
		/// NonEffect has no case in Update, so in that state the per-frame logic does nothing.
		/// </summary>
		enum ProductionState
		{
			NonEffect,
			StartEffect,
			AnswerFlashStart,
			AnswerWhiteOut,
			AnswerWhiteOutEnd,
			AnswerHit,
			AnswerMiss,
			AnswerCancel
		}

		/// <summary>
		/// Holds the spawned effect roots; the Animators come from each root's "body" child, and
		/// the confetti and whiteout effects have none.
		/// </summary>
		class EffectObj
		{
			public GameObject		brackout_obj_ = null;
			public Animator			blackout_anima_ = null;
			public GameObject		confetti_obj_ = null;
			public GameObject		congratulation_obj_ = null;
			public Animator			congratulation_anima_ = null;
			public GameObject		just_obj_ = null;
			public Animator			just_anima_ = null;
			public GameObject		whiteout_obj_ = null;
			public GameObject		start_obj_ = null;
			public Animator			start_anima_ = null;
			public GameObject		miss_text_obj_ = null;
			public Animator			miss_text_anima_ = null;
			public GameObject		answer_cancel_obj_ = null;
			public Animator			answer_cancel_anima_ = null;
			public GameObject		confidence_obj_ = null;
			public Animator			confidence_anima_ = null;
		}

		[System.Serializable]
		class AvaterObj
		{
			public GameObject			base_obj_;
			public CharacterCoordinator coordinator_;
			public UITexture			avater_tex_;
			public AnimationCurve		fade_curve_;
		}

		/// <summary>
		/// Coroutine that callers must yield on before calling the other methods, since they rely
		/// on manager_ and effect_obj_ being set here.
		/// </summary>
		public IEnumerator Initialize( AnswerManager manager )
		{
			this.manager_ = manager;

			if( !avater_load_flag_ )
			{
				yield return StartCoroutine( AvaterTextureLoad() );
			}

			CreateEffectSet();

			jyan_pop_button_.SetDelegate( this.BattleJyanPopupButton );

			review_next_button_.SetDelegate( this.ReviewNextButton );

			// Hides the popup and every review and share element; passing false also stops any
			// pending texture load.
			yield return BattleJyanPopupSetActive( false );

			SnsTextDataSet();
		}

		/// <summary>
		/// Reads the correct indices, puts a black back layer behind the scene, and resets
		/// hit_se_count_ so StartEffectUpdate plays its three cues from the first.
		/// </summary>
		public void AnswerProductionStart()
		{
			correct_list_.Clear();
			correct_list_ = manager_.scene_controller_.AnswerHitNumber();

			GameSystem.fade_controller.BackOn( Academy.UI.FadeController.BackType.kBlack ,0 ,1 ,1.0f );
			GameSystem.fade_controller.FadeOff();
			hit_se_count_ = 0;
			effect_obj_.start_obj_.SetActive( true );
			state_ = ProductionState.StartEffect;
		}

		public void AnswerProductionExit()
		{
			effect_obj_.start_obj_.SetActive( false );
			GameSystem.fade_controller.BackOff( Academy.UI.FadeController.BackType.kBlack );
			state_ = ProductionState.NonEffect;
		}

		/// <summary>
		/// Resets the step index and timers so the roulette starts at button 0 with a fresh curve
		/// sample.
		/// </summary>
		public void AnswerFlashStart()
		{
			flash_conter_ = 0;
			curve_save_time_ = 0.0f;
			curve_timer_ = 0.0f;
			state_ = ProductionState.AnswerFlashStart;
		}

		/// <summary>
		/// Jumps straight to the roulette's end look: both overlays hidden, every button's hit
		/// highlight cleared, and the correct loop effects restarted.
		/// </summary>
		public void AnswerFlashSkipExit()
		{
			state_ = ProductionState.NonEffect;
			effect_obj_.whiteout_obj_.SetActive( false );
			effect_obj_.brackout_obj_.SetActive( false );
			for( int i = 0; i < correct_list_.Count; i++ )
			{
				// Switching the effect off and then on makes it start over instead of carrying on
				// mid-loop.
				manager_.answer_button_list[correct_list_[i]].AnswerCorrectLoopEffectActive( false );
				manager_.answer_button_list[correct_list_[i]].AnswerCorrectLoopEffectActive( true );
			}
			for( int i = 0; i < manager_.answer_num; i++ )
			{
				manager_.answer_button_list[i].AnswerHitEffect( false );
			}
		}

		/// <summary>
		/// Undoes the roulette's highlights; unlike AnswerFlashSkipExit, it leaves the correct
		/// loops off and changes neither state_ nor the overlays.
		/// </summary>
		public void AnswerFlashReset()
		{
			for( int i = 0; i < correct_list_.Count; i++ )
			{
				manager_.answer_button_list[correct_list_[i]].AnswerCorrectLoopEffectActive( false );
			}
			for( int i = 0; i < manager_.answer_num; i++ )
			{
				manager_.answer_button_list[i].AnswerHitEffect( false );
			}
		}
		/// <summary>
		/// Counts how many of the three timed sounds the current phase has played;
		/// StartEffectUpdate and AnswerHitUpdate share it, and each starter resets it to 0.
		/// </summary>
		int hit_se_count_ = 0;
		public void AnswerHitEffectStart()
		{
			state_ = ProductionState.AnswerHit;
			hit_se_count_ = 0;
			effect_obj_.just_obj_.SetActive( true );
		}

		/// <summary>
		/// Handle of the most recently started looping jingle (miss or hit), kept so JingleSeStop
		/// can end it.
		/// </summary>
		CriAtomExPlayback loop_se_ = new CriAtomExPlayback();
		/// <summary>
		/// Stops the background music, then starts a looping miss jingle together with a one-shot
		/// text sound.
		/// </summary>
		public void AnswerMissEffectStart()
		{
			CRI.AtomAudioPlayer.StopBGM();
			state_ = ProductionState.AnswerMiss;
			loop_se_ = CRI.AtomAudioPlayer.Play( "ANSWER_MISS" , true );
			CRI.AtomAudioPlayer.Play( "ANSWER_MISS_TEXT" , false );
			effect_obj_.miss_text_obj_.SetActive( true );
		}

		public void CongratulationEffectDisable()
		{
			effect_obj_.congratulation_obj_.SetActive( false );
		}

		public void ConfettiEffectDisable()
		{
			effect_obj_.confetti_obj_.SetActive( false );
		}

		/// <summary>
		/// Shows the avatar at alpha 0, then fades it to 1 over 0.7 seconds, shaped by fade_curve_.
		/// </summary>
		public void AvaterFadeIn()
		{
			avater_obj_.avater_tex_.alpha = 0.0f;

			avater_obj_.base_obj_.SetActive( true );

			avater_slpha_tween_ = TweenAlpha.Begin( avater_obj_.avater_tex_.gameObject , 0.7f , 0.0f );
			// Begin was given a target of 0, so from and to are overwritten here to make the tween
			// run from 0 to 1.
			avater_slpha_tween_.from = 0.0f;
			avater_slpha_tween_.to = 1.0f;
			avater_slpha_tween_.animationCurve = avater_obj_.fade_curve_;
		}

		/// <summary>
		/// Hides the avatar and every effect root; it needs CreateEffectSet to have filled all
		/// slots first.
		/// </summary>
		public void ProductionReset()
		{
			avater_obj_.base_obj_.SetActive( false );
			effect_obj_.brackout_obj_.SetActive( false );
			effect_obj_.confetti_obj_.SetActive( false );
			effect_obj_.congratulation_obj_.SetActive( false );
			effect_obj_.just_obj_.SetActive( false );
			effect_obj_.miss_text_obj_.SetActive( false );
			effect_obj_.start_obj_.SetActive( false );
			effect_obj_.whiteout_obj_.SetActive( false );
			effect_obj_.answer_cancel_obj_.SetActive( false );
			effect_obj_.confidence_obj_.SetActive( false );
		}

		/// <summary>
		/// Coroutine that resets the popup to its battle form. Every review and share element is
		/// hidden whatever active is.
		/// </summary>
		public IEnumerator BattleJyanPopupSetActive( bool active )
		{
			jyan_pop_button_.SetDelegate( this.BattleJyanPopupButton );

			jyan_pop_label_.text = GameTextList.GetTable( TextBankSceneName , "ANSWERON_JAN_TEXT_01" ).text;

			jyan_pop_obj_.SetActive( active );

			review_button_.gameObject.SetActive( false );
			for( int i = 0; i < review_line_obj_.Count; i++ )
			{
				review_line_obj_[i].SetActive( false );
			}

			review_base_obj_.SetActive( false );
			review_next_button_.gameObject.SetActive( false );
			twitter_button_.gameObject.SetActive( false );
			line_button_.gameObject.SetActive( false );
			face_book_button_.gameObject.SetActive( false );
			sns_share_label_.gameObject.SetActive( false );
			frame_base_obj_.SetActive( false );

			if( active )
			{
				// When active, the coroutine waits until the teacher texture has loaded and the
				// balloon is shown.
				yield return StartCoroutine( LoadTexture() );
			}
			else
			{
				if( loading_ != null )
				{
					StopCoroutine( loading_ );
					loading_ = null;
				}
				yield return 0;
			}
		}

		/// <summary>
		/// Shows or hides the popup in its review form, with share buttons. The layout depends on
		/// the user's hit count.
		/// </summary>
		public void ReviewJyanPopupSetActive( bool active )
		{
			review_base_obj_.SetActive( active );

			// Clears the popup's own delegate, so in review form only the next button advances the
			// scene.
			jyan_pop_button_.DelegateClear();

			review_next_button_.gameObject.SetActive( active );

			jyan_pop_obj_.SetActive( active );

			twitter_button_.gameObject.SetActive( active );

			line_button_.gameObject.SetActive( active );

			face_book_button_.gameObject.SetActive( active );

			sns_share_label_.gameObject.SetActive( active );

			sns_share_label_.text = GameTextList.GetTable( TextBankSceneName , "SNS_HIT_SHARE_TEXT_01" ).text;

			frame_base_obj_.SetActive( active );

			// Picks the layout from the hit count modulo 5; for example, 6 hits gives 1 (review
			// button, next button at y -144), and 5 hits gives 0 (center line, next button at y
			// -81).
			int hit_num = GameSystem.user.user_info.hittimes % 5;
			Debug.Log( "GameSystem.user.user_info.hittimes = " + GameSystem.user.user_info.hittimes );
			Debug.Log( "hit_num = " + hit_num );

			if( hit_num == 1 )
			{
				center_line_obj_.SetActive( false );

				review_button_.SetDelegate( this.ReviewButton );

				review_button_.gameObject.SetActive( true );
				for( int i = 0; i < review_line_obj_.Count; i++ )
				{
					review_line_obj_[i].SetActive( true );
				}
				
				review_next_button_.transform.localPosition = new Vector3( -71.0f , -144.0f , 0.0f );

				jyan_pop_label_.text = GameTextList.GetTable( TextBankSceneName , "REVIEW_TEXT_01" ).text;
			}
			else
			{
				center_line_obj_.SetActive( true );

				review_button_.gameObject.SetActive( false );
				for( int i = 0; i < review_line_obj_.Count; i++ )
				{
					review_line_obj_[i].SetActive( false );
				}

				review_next_button_.transform.localPosition = new Vector3( -71.0f , -81.0f , 0.0f );

				jyan_pop_label_.text = GameTextList.GetTable( TextBankSceneName , "REVIEW_TEXT_02" ).text;
			}

			if( active )
			{
				ballon_obj_.SetActive( false );
				// The load is not awaited here, so the method returns at once; the balloon stays
				// hidden until LoadTexture shows it.
				StartCoroutine( LoadTexture() );
			}
			else
			{
				if( loading_ != null )
				{
					StopCoroutine( loading_ );
					loading_ = null;
				}
			}
		}
		/// <summary>
		/// Stops whichever looping jingle was stored last in loop_se_.
		/// </summary>
		public void JingleSeStop()
		{
			loop_se_.Stop();
		}
		/// <summary>
		/// Plays the failure sound and shows the cancel effect; AnswerCancelUpdate then waits for
		/// its animation to finish.
		/// </summary>
		public void AnswerCancelEffect()
		{
			state_ = ProductionState.AnswerCancel;
			CRI.AtomAudioPlayer.Play( "ANSWER_TRANS_FAILURE" , false );
			effect_obj_.answer_cancel_obj_.SetActive( true );
		}

		public bool AvaterLoadFlag()
		{
			return avater_load_flag_;
		}

		/// <summary>
		/// Each spawned transform is made active before it is passed to the effect manager's
		/// Despawn, and the tracking list is then emptied.
		/// </summary>
		public void DespownCreateEffect()
		{
			for( int i = 0; i < create_trans_list_.Count; i++ )
			{
				create_trans_list_[i].gameObject.SetActive( true );
				manager_.scene_controller_.effect_manager.Despawn( create_trans_list_[i] );
			}

			create_trans_list_.Clear();
		}

		/// <summary>
		/// Disposes the coordinator, destroys its component, and sets the field to null, so a
		/// second call does nothing.
		/// </summary>
		public void AvaterDestory()
		{
			if( avater_obj_.coordinator_ != null )
			{
				avater_obj_.coordinator_.Dispose();
				Destroy( avater_obj_.coordinator_ );
				avater_obj_.coordinator_ = null;
			}
		}

		/// <summary>
		/// Seconds since the roulette started; used as the input to the curve.
		/// </summary>
		float curve_timer_ = 0.0f;
		/// <summary>
		/// True while the roulette is waiting out the current step's interval.
		/// </summary>
		bool curve_save_flag_ = false;
		/// <summary>
		/// Length in seconds of the current step's interval.
		/// </summary>
		float curve_save_time_ = 0.0f;
		/// <summary>
		/// Seconds spent so far in the current interval.
		/// </summary>
		float flash_action_timer_ = 0.0f;

		/// <summary>
		/// Each block runs only for a null slot. It spawns the effect by name, deactivates it,
		/// parents it under effect_base_trans_ with unit scale, takes the child Animator if there
		/// is one, and records it for despawning.
		/// </summary>
		void CreateEffectSet()
		{
			Transform trans = null;

			if( effect_obj_.brackout_obj_ == null )
			{
				trans = manager_.scene_controller_.effect_manager.Create( "ef_answer_brackout" );
				trans.gameObject.SetActive( false );
				trans.parent = effect_base_trans_;
				trans.localScale = Vector3.one;
				effect_obj_.brackout_obj_ = trans.gameObject;
				effect_obj_.blackout_anima_ = trans.FindChild( "body" ).GetComponent<Animator>();
				create_trans_list_.Add( trans );
			}

			if( effect_obj_.confetti_obj_ == null )
			{
				trans = manager_.scene_controller_.effect_manager.Create( "ef_answer_confetti" );
				trans.gameObject.SetActive( false );
				trans.parent = effect_base_trans_;
				trans.localScale = Vector3.one;
				effect_obj_.confetti_obj_ = trans.gameObject;
				create_trans_list_.Add( trans );
			}

			if( effect_obj_.congratulation_obj_ == null )
			{
				trans = manager_.scene_controller_.effect_manager.Create( "ef_answer_congratulation" );
				trans.gameObject.SetActive( false );
				trans.parent = effect_base_trans_;
				trans.localScale = Vector3.one;
				effect_obj_.congratulation_obj_ = trans.gameObject;
				effect_obj_.congratulation_anima_ = trans.FindChild( "body" ).GetComponent<Animator>();
				create_trans_list_.Add( trans );
			}

			if( effect_obj_.just_obj_ == null )
			{
				trans = manager_.scene_controller_.effect_manager.Create( "ef_answer_just_01" );
				trans.gameObject.SetActive( false );
				trans.parent = effect_base_trans_;
				trans.localScale = Vector3.one;
				effect_obj_.just_obj_ = trans.gameObject;
				effect_obj_.just_anima_ = trans.FindChild( "body" ).GetComponent<Animator>();
				create_trans_list_.Add( trans );
			}

			if( effect_obj_.whiteout_obj_ == null )
			{
				trans = manager_.scene_controller_.effect_manager.Create( "ef_answer_whiteout" );
				trans.gameObject.SetActive( false );
				trans.parent = effect_base_trans_;
				trans.localScale = Vector3.one;
				effect_obj_.whiteout_obj_ = trans.gameObject;
				create_trans_list_.Add( trans );
			}

			if( effect_obj_.start_obj_ == null )
			{
				trans = manager_.scene_controller_.effect_manager.Create( "ef_answer_start" );
				trans.gameObject.SetActive( false );
				trans.parent = effect_base_trans_;
				trans.localScale = Vector3.one;
				effect_obj_.start_obj_ = trans.gameObject;
				effect_obj_.start_anima_ = trans.FindChild( "body" ).GetComponent<Animator>();
				create_trans_list_.Add( trans );
			}

			if( effect_obj_.miss_text_obj_ == null )
			{
				trans = manager_.scene_controller_.effect_manager.Create( "ef_answer_miss" );
				trans.gameObject.SetActive( false );
				trans.parent = effect_base_trans_;
				trans.localScale = Vector3.one;
				effect_obj_.miss_text_obj_ = trans.gameObject;
				effect_obj_.miss_text_anima_ = trans.FindChild( "body" ).GetComponent<Animator>();
				create_trans_list_.Add( trans );
			}

			if( effect_obj_.answer_cancel_obj_ == null )
			{
				trans = manager_.scene_controller_.effect_manager.Create( "ef_answer_failure" );
				trans.gameObject.SetActive( false );
				trans.parent = effect_base_trans_;
				trans.localScale = Vector3.one;
				effect_obj_.answer_cancel_obj_ = trans.gameObject;
				effect_obj_.answer_cancel_anima_ = trans.FindChild( "body" ).GetComponent<Animator>();
				create_trans_list_.Add( trans );
			}

			if( effect_obj_.confidence_obj_ == null )
			{
				trans = manager_.scene_controller_.effect_manager.Create( "ef_answer_confidence" );
				trans.gameObject.SetActive( false );
				trans.parent = effect_base_trans_;
				trans.localScale = Vector3.one;
				// Only the confidence effect gets an offset from its parent's origin.
				trans.localPosition = new Vector3( 0.0f , 0.05f , 0.0f );
				effect_obj_.confidence_obj_ = trans.gameObject;
				effect_obj_.confidence_anima_ = trans.FindChild( "body" ).GetComponent<Animator>();
				create_trans_list_.Add( trans );
			}
		}

		/// <summary>
		/// Popup tap in battle form: hides the popup, then tells the scene controller to move on.
		/// </summary>
		void BattleJyanPopupButton( int flag )
		{
			StartCoroutine( BattleJyanPopupSetActive( false ) );
			manager_.scene_controller_.next_state = AnswerState.EventFlag.NEXT;
		}

		void ReviewNextButton( int flag )
		{
			manager_.scene_controller_.next_state = AnswerState.EventFlag.NEXT;
		}

		/// <summary>
		/// Waits one frame, then builds the avatar texture in a fixed order: Init, CustomAvatar,
		/// LoadBind, MakeTex. Alpha stays 0 so nothing shows before AvaterFadeIn.
		/// </summary>
		IEnumerator AvaterTextureLoad()
		{
			yield return new WaitForSeconds( 0 );

			avater_obj_.avater_tex_.alpha = 0.0f;

			avater_obj_.coordinator_.Init( false );

			avater_obj_.coordinator_.CustomAvatar();

			yield return StartCoroutine( avater_obj_.coordinator_.LoadBind() );

			yield return StartCoroutine( avater_obj_.coordinator_.MakeTex() );
			avater_obj_.base_obj_.SetActive( false );
			avater_load_flag_ = true;
		}

		/// <summary>
		/// Waits at least one frame, and longer until the popup is active. Any earlier load is
		/// cancelled before the new one starts.
		/// </summary>
		IEnumerator LoadTexture()
		{
			do
			{
				yield return 0;
			}while( !jyan_pop_obj_.activeSelf );

			if( loading_ != null )
			{
				StopCoroutine( loading_ );
				loading_ = null;
			}
			// The callback applies the loaded texture; the coroutine is stored so that hiding the
			// popup can stop it.
			loading_ = jyan_binder_.LoadTexture( TextureList.GetFileName( "TEACHER_JEAN" ) , (p) =>{p.Apply();} );
			yield return StartCoroutine( loading_ );
			loading_ = null;
			ballon_obj_.SetActive( true );
		}

		/// <summary>
		/// Plays the start cut-in sounds at normalized times 0, 0.15 and 0.6. The else-if chain
		/// allows at most one sound per frame: a frame that jumps from 0.1 to 0.7 plays the second
		/// sound and leaves the third for the next frame.
		/// </summary>
		void StartEffectUpdate()
		{
			animator_state_ = effect_obj_.start_anima_.GetCurrentAnimatorStateInfo( 0 );

			if( animator_state_.normalizedTime >= 0.0f && hit_se_count_ == 0 )
			{
				hit_se_count_++;
				CRI.AtomAudioPlayer.Play( "ANSWER_START_CUTIN" , false );
			}
			else if( animator_state_.normalizedTime >= 0.15f && hit_se_count_ == 1 )
			{
				hit_se_count_++;
				CRI.AtomAudioPlayer.Play( "ANSWER_START_CUTIN" , false );
			}
			else if( animator_state_.normalizedTime >= 0.6f && hit_se_count_ == 2 )
			{
				hit_se_count_++;
				CRI.AtomAudioPlayer.Play( "ANSWER_START_FLASH" , false );
			}

			// Once the animation is complete, FINISH is sent on every frame until state_ changes.
			if( animator_state_.normalizedTime >= 1.0f )
			{
				manager_.scene_controller_.next_state = AnswerState.EventFlag.FINISH;
			}
		}
		
		/// <summary>
		/// Roulette step loop. While no interval is pending, the method shows the blackout and
		/// samples the curve for the next wait. Once that wait has passed, it either stops on the
		/// correct index or lights the next button and plays a tick.
		/// </summary>
		void AnswerFlashStartUpdate()
		{
			curve_timer_ += Time.deltaTime;
			if( !curve_save_flag_ )
			{
				if( !effect_obj_.brackout_obj_.activeSelf )
				{
					effect_obj_.brackout_obj_.SetActive( true );
				}
				
				curve_save_flag_ = true;
				flash_action_timer_ = 0.0f;
				curve_save_time_ = flash_anima_curve_.Evaluate( curve_timer_ / curve_end_time_ );
			}
			else
			{
				flash_action_timer_ += Time.deltaTime;
				if( flash_action_timer_ >= curve_save_time_ )
				{
					curve_save_flag_ = false;
					
					// The stop needs both a slow enough interval (0.6 seconds or more) and the
					// step index sitting on correct_list_[0]. For example, with 4 buttons and a
					// correct index of 2, once waits reach 0.6 the loop keeps stepping until the
					// index comes round to 2.
					if( curve_save_time_ >= 0.6f && flash_conter_ == correct_list_[0] )
					{
						effect_obj_.whiteout_obj_.SetActive( true );
						effect_obj_.brackout_obj_.SetActive( false );
						for( int i = 0; i < correct_list_.Count; i++ )
						{
							manager_.answer_button_list[correct_list_[i]].AnswerCorrectLoopEffectActive( false );
							manager_.answer_button_list[correct_list_[i]].AnswerCorrectLoopEffectActive( true );
						}
						CRI.AtomAudioPlayer.Play( "ANSWER_ROULETTE_END" , false );
						state_ = ProductionState.AnswerWhiteOut;
						return;
					}
					
					// Switching the highlight off and on restarts it on the button being stepped
					// to, before the index advances and wraps.
					manager_.answer_button_list[flash_conter_].AnswerHitEffect( false );
					manager_.answer_button_list[flash_conter_].AnswerHitEffect( true );
					CRI.AtomAudioPlayer.Play( "ANSWER_ROULETTE" , false );
					++flash_conter_;
					if( flash_conter_ >= manager_.answer_num )
					{
						flash_conter_ = 0;
					}
				}
			}
		}
		
		/// <summary>
		/// Waits until no correct button still shows a hit highlight and the whiteout object is no
		/// longer active, then moves to the end state.
		/// </summary>
		void AnswerWhiteOutUpdate()
		{
			for( int i = 0; i < correct_list_.Count; i++ )
			{
				if( manager_.answer_button_list[correct_list_[i]].AnswerHitEffectGetActive() )
				{
					return;
				}
			}

			if( !effect_obj_.whiteout_obj_.activeSelf )
			{
				state_ = ProductionState.AnswerWhiteOutEnd;
			}
		}
		
		/// <summary>
		/// Confirms the whiteout is still inactive, then ends the flash phase with FINISH.
		/// </summary>
		void AnswerWhiteOutEndUpdate()
		{
			if( !effect_obj_.whiteout_obj_.activeSelf )
			{
				state_ = ProductionState.NonEffect;
				manager_.scene_controller_.next_state = AnswerState.EventFlag.FINISH;
			}
		}
		
		/// <summary>
		/// Hit sequence timed on the "just" animation: sounds at 0.15, 0.4 and 0.65; the confidence
		/// effect at 0.75 when the scene reports a confidence hit; the congratulation at 0.85.
		/// </summary>
		void AnswerHitUpdate()
		{
			animator_state_ = effect_obj_.just_anima_.GetCurrentAnimatorStateInfo( 0 );

			if( animator_state_.normalizedTime >= 0.15f && hit_se_count_ == 0 )
			{
				hit_se_count_++;
				CRI.AtomAudioPlayer.Play( "ANSWER_HIT_TEXT" , false );
			}
			else if( animator_state_.normalizedTime >= 0.4f && hit_se_count_ == 1 )
			{
				hit_se_count_++;
				CRI.AtomAudioPlayer.Play( "ANSWER_HIT_TEXT" , false );
			}
			else if( animator_state_.normalizedTime >= 0.65f && hit_se_count_ == 2 )
			{
				hit_se_count_++;
				CRI.AtomAudioPlayer.Play( "ANSWER_HIT_FLASH_CHAR" , false );
			}

			if( manager_.scene_controller_.AnswerConfidenceHitCheck() )
			{
				if( animator_state_.normalizedTime >= 0.75f && !effect_obj_.confidence_obj_.activeSelf )
				{
					effect_obj_.confidence_obj_.SetActive( true );
				}
			}

			// The activeSelf check makes this block run only once: it swaps the music for the
			// looping hit jingle and schedules the bravo sound.
			if( animator_state_.normalizedTime >= 0.85f && !effect_obj_.congratulation_obj_.activeSelf )
			{
				CRI.AtomAudioPlayer.StopBGM();
				loop_se_ = CRI.AtomAudioPlayer.Play( "ANSWER_HIT" , true );
				Debug.LogWarning("PlaySE ANSWER_HIT");
				StartCoroutine(BravoSePlay());
				effect_obj_.congratulation_obj_.SetActive( true );
			}

			// When the congratulation animation completes, confetti appears, the next-state button
			// is enabled, and the per-frame logic stops.
			if( effect_obj_.just_obj_.activeSelf  && effect_obj_.congratulation_obj_.activeSelf )
			{
				animator_state_ = effect_obj_.congratulation_anima_.GetCurrentAnimatorStateInfo( 0 );
				if( animator_state_.normalizedTime >= 1.0f )
				{
					effect_obj_.confetti_obj_.SetActive( true );
                    manager_.NextStateButtonActive( true );
					state_ = ProductionState.NonEffect;
				}
			}
		}

		/// <summary>
		/// Plays the bravo sound one second after the hit jingle starts.
		/// </summary>
		IEnumerator BravoSePlay()
		{
			yield return new WaitForSeconds(1);
			CRI.AtomAudioPlayer.Play( "ANSWER_HIT_BRAVO" , false );
		}
		
		/// <summary>
		/// Waits for the miss text animation to complete, then stops the per-frame logic and
		/// enables the next-state button; the text itself stays shown.
		/// </summary>
		void AnswerMissUpdate()
		{
			animator_state_ = effect_obj_.miss_text_anima_.GetCurrentAnimatorStateInfo( 0 );
			if( animator_state_.normalizedTime >= 1.0f )
			{
				state_ = ProductionState.NonEffect;
				manager_.NextStateButtonActive( true );
			}
		}
		
		/// <summary>
		/// Same completion wait as the miss phase, but on the cancel animation.
		/// </summary>
		void AnswerCancelUpdate()
		{
			animator_state_ = effect_obj_.answer_cancel_anima_.GetCurrentAnimatorStateInfo( 0 );
			if( animator_state_.normalizedTime >= 1.0f )
			{
				state_ = ProductionState.NonEffect;
				manager_.NextStateButtonActive( true );
			}
		}

		void ReviewButton( int flag )
		{
			GameStore.Open();
		}

		/// <summary>
		/// Fills the three share buttons from the question data. A hit uses the hit data and hit
		/// text keys, otherwise the miss ones are used. Each text gets the question index, the
		/// first answer number made 1-based (0 becomes 1), the first answer word, and the index
		/// again, so both lists must be non-empty.
		/// </summary>
		void SnsTextDataSet()
		{
			ProphecyData data = manager_.scene_controller_.GetQuestionData();
			List<ProphecyAnswerData> data_list = new List<ProphecyAnswerData>();
			List<int> number_list = new List<int>();

			if( manager_.scene_controller_.AnswerHitCheck() )
			{
				data_list = manager_.scene_controller_.AnswerHitData();
				number_list = manager_.scene_controller_.AnswerHitNumber();
				// The question index is also stored on each button as its log parameter.
				twitter_button_.cs_log_param = data.index;
				twitter_button_.SetText( string.Format
				                        	( GameTextList.GetTable( "Twitter" , "TW_ANSWER_HIT" ).text ,
				                        	 data.index ,
				                        	 number_list[0] + 1 ,
				                        	 data_list[0].answer_word ,
				                       		 data.index
				                        	)
				);

				line_button_.cs_log_param = data.index;
				line_button_.SetText( string.Format
				                       ( GameTextList.GetTable( "LINE" , "LINE_ANSWER_HIT" ).text ,
				                        data.index ,
				                        number_list[0] + 1 ,
				                        data_list[0].answer_word ,
				                        data.index
				                        )
				                       );
				
				face_book_button_.cs_log_param = data.index;
				face_book_button_.SetText( string.Format
				                          ( GameTextList.GetTable( "Facebook" , "FB_ANSWER_HIT" ).text ,
				                           data.index ,
				                           number_list[0] + 1 ,
				                           data_list[0].answer_word ,
				                           data.index
				                           )
				                          );
			}
			else
			{
				data_list = manager_.scene_controller_.AnswerMissData();
				number_list = manager_.scene_controller_.AnswerMissNumber();
				twitter_button_.cs_log_param = data.index;
				twitter_button_.SetText( string.Format
				                        	( GameTextList.GetTable( "Twitter" , "TW_ANSWER_MISS" ).text ,
				                        	 data.index ,
				                        	 number_list[0] + 1 ,
				                        	 data_list[0].answer_word ,
				                        	 data.index
				                        	)
				);

				line_button_.cs_log_param = data.index;
				line_button_.SetText( string.Format
				                       ( GameTextList.GetTable( "LINE" , "LINE_ANSWER_MISS" ).text ,
				                        data.index ,
				                        number_list[0] + 1 ,
				                        data_list[0].answer_word ,
				                        data.index
				                        )
				                       );
				
				face_book_button_.cs_log_param = data.index;
				face_book_button_.SetText( string.Format
				                          ( GameTextList.GetTable( "Facebook" , "FB_ANSWER_MISS" ).text ,
				                           data.index ,
				                           number_list[0] + 1 ,
				                           data_list[0].answer_word ,
				                            data.index
				                           )
				                          );
			}
		}

		/// <summary>
		/// Clears the two popup delegates when this object is destroyed.
		/// </summary>
		void OnDestroy()
		{
			jyan_pop_button_.DelegateClear();
			review_button_.DelegateClear();
		}

		/// <summary>
		/// Runs the per-frame method for the current state; NonEffect falls through with no work.
		/// </summary>
		void Update()
		{
			switch( state_ )
			{
				case ProductionState.StartEffect:
					StartEffectUpdate();
					break;
				case ProductionState.AnswerFlashStart:
					AnswerFlashStartUpdate();
					break;
				case ProductionState.AnswerWhiteOut:
					AnswerWhiteOutUpdate();
					break;
				case ProductionState.AnswerWhiteOutEnd:
					AnswerWhiteOutEndUpdate();
					break;
				case ProductionState.AnswerHit:
					AnswerHitUpdate();
					break;
				case ProductionState.AnswerMiss:
					AnswerMissUpdate();
					break;
				case ProductionState.AnswerCancel:
					AnswerCancelUpdate();
					break;
			}
		}
	}
}
