/*
 * Shows one arcana's stats, card image, experience bar and "evp" bar in a status panel, with two
 * sub-panels swapped in place. DataSet fills every label and slider from an ArcanaData and
 * switches back to the evp sub-panel. The evp figures are shown relative to the threshold the
 * arcana manager returns for the card's rank. The other public methods control visibility:
 * StatusFadeIn tweens the base sprite in, StatusActiveSet shows it at once or hides it, and
 * ArcanaStatusParamChange picks the sub-panel. The card texture is released whenever the panel is
 * hidden through StatusActiveSet(false) or the component is disabled.
 */
using UnityEngine;

namespace Academy.ArcanaMixed
{
	public class ArcanaMixidStatus : MonoBehaviour
	{
		/// <summary>
		/// Serialized group of the widget references set in the inspector; DataSet and the
		/// visibility methods write only through these fields.
		/// </summary>
		[System.Serializable]
		private class ParameterOpj
		{
			[SerializeField] public UISprite	list_base_sprite_;

			[SerializeField] public UILabel		arcana_name_;
			[SerializeField] public UILabel		lv_;

			[SerializeField] public UILabel		hp_;
			[SerializeField] public UILabel		atk_;
			[SerializeField] public UILabel		def_;
			[SerializeField] public UILabel		speed_;
			[SerializeField] public UILabel		buf_;

			[SerializeField] public UISlider	exp_slider_;
			[SerializeField] public UISlider	evp_slider_;
			[SerializeField] public UILabel		exp_label_;
			[SerializeField] public UILabel		evp_label_;

			[SerializeField] public UISprite	rank_sprite_;
			[SerializeField] public UILabel		level_label_;
		}

		[SerializeField]								private GameObject					status_object_	= null;

		[SerializeField]								private AnimationCurve				base_alpha_curve_	= null;

		[SerializeField]								private ParameterOpj				param_obj_		= new ParameterOpj();

		[SerializeField]								private Academy.Arcana.ArcanaCard	arcana_card_	= null;

		[SerializeField]								private	GameObject					param_evp_obj_	= null;
		[SerializeField]								private GameObject					param_status_obj_	= null;

		/// <summary>
		/// Holds the data from the last DataSet call; its id selects the card image shown by
		/// arcana_card_.
		/// </summary>
		private Academy.Arcana.ArcanaData					arcana_data_	= new Academy.Arcana.ArcanaData();

		/// <summary>
		/// Both evp values are stored after the rank threshold is subtracted, so they drive the
		/// slider fraction directly.
		/// </summary>
		private float										evp_now_ = 0;
		private float										evp_max_ = 0;

		private TweenAlpha									base_alpha_tween_ = null;

		/// <summary>
		/// Always resets to the evp sub-panel first, so a caller wanting the stat sub-panel must
		/// call ArcanaStatusParamChange(true) after this.
		/// </summary>
		public void DataSet( Academy.Arcana.ArcanaData data )
		{
			param_evp_obj_.SetActive( true );
			param_status_obj_.SetActive( false );

			arcana_data_ = data;

			var suit_name = GameSystem.arcana_manager.GetSuitData( data.suit ).name;

			param_obj_.arcana_name_.text	= suit_name + " - " + data.name;

			param_obj_.hp_.text				= data.hp.ToString();
			param_obj_.atk_.text			= data.pow.ToString();
			param_obj_.def_.text			= data.def.ToString();
			param_obj_.speed_.text 			= data.agi.ToString();
			param_obj_.buf_.text			= data.beauty.ToString();

			param_obj_.lv_.text				= data.level.ToString();

			arcana_card_.ViewArcanaCard( arcana_data_.id );

			param_obj_.rank_sprite_.spriteName	= GameSystem.arcana_manager.GetSpriteNameArcanaBkHd( data.rank );
			param_obj_.level_label_.text	= data.level.ToString();

			var current_exp = GameSystem.arcana_manager.GetCurrentExp( data.rank, data.level, data.exp );
			var max_exp		= data.max_exp;

			var need_evp = GameSystem.arcana_manager.GetArcanaNeedEvp( data.rank );

			param_obj_.exp_label_.text	= string.Format( "{0}/{1}", current_exp, max_exp );
			// Example: evp 150, max_evp 300 and a rank threshold of 100 give the label "50/200".
			param_obj_.evp_label_.text	= string.Format( "{0}/{1}", ( data.evp - need_evp ), ( data.max_evp - need_evp ) );

			evp_now_ = ( float )data.evp - ( float )GameSystem.arcana_manager.GetArcanaNeedEvp( data.rank );
			evp_max_ = ( float )data.max_evp - ( float )GameSystem.arcana_manager.GetArcanaNeedEvp( data.rank );

			// With the same numbers the slider reads 50 / 200 = 0.25.
			param_obj_.evp_slider_.value	= evp_now_ / evp_max_;
			var exp = GameSystem.arcana_manager.GetCurrentExp( data.rank, data.level, data.exp );
			var max = data.max_exp;

			// Both operands are cast to float so the ratio is not cut to 0 by integer division.
			param_obj_.exp_slider_.value	= ( float )exp / ( float )max;
		}

		/// <summary>
		/// Hiding zeroes the base sprite's alpha and also destroys the card texture; showing only
		/// restores alpha, so DataSet is needed again to bring the card back.
		/// </summary>
		public void StatusActiveSet( bool active )
		{
			if ( !active )
			{
				param_obj_.list_base_sprite_.alpha	= 0f;
				TextureReset();
			}
			else
			{
				param_obj_.list_base_sprite_.alpha	= 1f;
			}
		}

		public void StatusFadeIn( EventDelegate delegate_method )
		{
			status_object_.SetActive( true );
			// The callback replaces any earlier one in the tween's onFinished list, so the tween
			// holds one delegate at a time.
			base_alpha_tween_		= TweenAlpha.Begin( param_obj_.list_base_sprite_.gameObject, 0.5f, 1f );
			// Begin only sets the target, so the start is forced to 0 here: every call replays the
			// full 0.5 second fade from transparent along base_alpha_curve_.
			base_alpha_tween_.from	= 0f;
			base_alpha_tween_.to	= 1f;
			base_alpha_tween_.animationCurve	= base_alpha_curve_;
			base_alpha_tween_.onFinished.Clear();
			base_alpha_tween_.onFinished.Add( delegate_method );
		}

		/// <summary>
		/// Exactly one of the two sub-panels is active after any call: true shows the stat
		/// sub-panel, false shows the evp sub-panel.
		/// </summary>
		public void ArcanaStatusParamChange( bool status )
		{
			if ( status )
			{
				param_evp_obj_.SetActive( false );
				param_status_obj_.SetActive( true );
			}
			else
			{
				param_evp_obj_.SetActive( true );
				param_status_obj_.SetActive( false );
			}
		}

		private void TextureReset()
		{
			arcana_card_.DestroyTexture();
		}

		/// <summary>
		/// Releases the card texture whenever the component is disabled, as well as when
		/// StatusActiveSet(false) hides the panel.
		/// </summary>
		private void OnDisable()
		{
			TextureReset();
		}
	}
}
