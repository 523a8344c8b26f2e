/*
 * Shows one arcana as a small icon with its "week" sprite, then plays a move effect aimed at the
 * local origin and deactivates itself when its animation ends. MixidArcanaIconSet sets the sprite
 * and starts a coroutine that loads the card image asynchronously. Update watches the animator
 * from activation on, and the deactivation it causes triggers OnDisable, which destroys the loaded
 * texture.
 */
using UnityEngine;
using System.Collections;

namespace Academy.ArcanaMixed
{
	public class MixidArcanaIcon : MonoBehaviour
	{
		[SerializeField] private UITexture		icon_texture_			= null;
		[SerializeField] private GameObject		move_effect_			= null;
		[SerializeField] private Animator		animator_				= null;
		[SerializeField] private UISprite		week_sprite_			= null;

		private AnimatorStateInfo				state_info_;

		private Texture2D       				load_texture_			= null;
		
		public void MixidArcanaIconSet( int arcana_id )
		{
			var data = GameSystem.arcana_manager.GetArcanaData( arcana_id );

			week_sprite_.spriteName	= GameSystem.arcana_manager.GetArcanaWeekSpriteName( data.week_type );
			week_sprite_.MakePixelPerfect();

			StartCoroutine( LoadTexture( data ) );

			move_effect_.SetActive( false );
		}

		public void SetArcanaIconActive( bool active )
		{
			icon_texture_.gameObject.SetActive( active );
			week_sprite_.gameObject.SetActive( active );
		}

		public void ArcanaEffectStart()
		{
			// Turns the icon so that its local up axis points at the parent's origin before the
			// effect plays.
			EffectRotateSet( this.transform, Vector3.zero, Vector2.up );
			move_effect_.SetActive( true );
			icon_texture_.gameObject.SetActive( false );
			week_sprite_.gameObject.SetActive( false );
		}

		public void ArcanaIconAlpha( float alpha )
		{
			icon_texture_.alpha	= alpha;
			week_sprite_.alpha	= alpha;
		}

		/// <summary>
		/// Subtracting 90° turns the angle measured from the x axis into a rotation of the up axis.
		/// Example: at (100, 0) the direction angle is 180°, so the z rotation is 90°, which turns
		/// up toward −x, that is toward the origin.
		/// </summary>
		private void EffectRotateSet( Transform self ,Vector3 target,Vector2 forward )
		{
			float angle;

			angle		= 90.0f;

			var direct	= target - self.localPosition;
			var triangle	= Mathf.Atan2( direct.y, direct.x ) * Mathf.Rad2Deg;

			self.localRotation	= Quaternion.AngleAxis( triangle - angle, Vector3.forward );
		}

		private IEnumerator LoadTexture( Academy.Arcana.ArcanaData data )
		{
			var name = GameSystem.arcana_manager.GetArcanaCardSpriteName( data.id );

			yield return StartCoroutine(
				GameSystem.binder.LoadFile( this, name ) );

			load_texture_ = new Texture2D( 0, 0, TextureFormat.ARGB32, false );
			load_texture_.name = "MixidArcanaCard " + name;

			// LoadImage resizes the texture from its 0 by 0 placeholder to the image's size.
			load_texture_.LoadImage( GameSystem.binder.load_files[ name ] );

			icon_texture_.mainTexture = load_texture_;
		}

		private void TextureReset()
		{
			Destroy( load_texture_ );
			icon_texture_.mainTexture = null;
		}

		private void Update()
		{
			state_info_ = animator_.GetCurrentAnimatorStateInfo( 0 );

			// Once layer 0 completes one play, the whole icon hides itself, and that triggers
			// OnDisable.
			if ( state_info_.normalizedTime >= 1f )
			{
				this.gameObject.SetActive( false );
				move_effect_.SetActive( false );
			}
		}

		private void OnDisable()
		{
			TextureReset();
		}
	}
}
