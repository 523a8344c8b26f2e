/*
 * Shifts background sprites sideways with device tilt. Awake turns on the gyroscope and records
 * each sprite's rest position. Each Update smooths gravity's x reading, maps it through a curve to
 * an offset per sprite, and places the sprite at its rest x plus that offset, clamped by its
 * limit.
 */
using UnityEngine;

namespace Academy.Common
{
	[System.Serializable]
	public class GyroData
	{
		public Transform back_sprite_trans_;
		public Vector3 defult_position_ = Vector3.zero;
		public float width_ = 0;
		public float move_x_ = 0;
		public float limit_x_ = 0;
	}

	public class BackGyro : MonoBehaviour 
	{
		[SerializeField] private GyroData[] gyro_data_;
		[SerializeField] private AnimationCurve animation_;

		private float accele_update_interval_ = (1.0f / 60.0f);
		private float lowpass_width_seconds_ = 0.5f;
		private float lowpass_filter_ = 0.0f;

		private Vector3 lowpass_value_ = Vector3.zero;

		private float gyro_x_ = 0;
		
		public void SpriteSet( int num, Transform sprite_trans )
		{
			if( gyro_data_.Length <= num ) return;

			gyro_data_[ num ].back_sprite_trans_ = sprite_trans;
			// The sprite's current position becomes its rest position; an index past the array is
			// ignored.
			gyro_data_[ num ].defult_position_ = sprite_trans.localPosition;
		}

		public float GyroMoveNum( int num )
		{
			if( gyro_data_.Length <= num ) return 0;

			return gyro_data_[ num ].move_x_;
		}

		public float GetToX( int num, float x )
		{
			if( gyro_data_.Length <= num ) return x;

			return GetToX( gyro_data_[num], x );
		}
		
		public float GetToX( GyroData data, float x )
		{
			// The clamp acts on the final x, not the offset: with limit 30, 45 becomes 30 and -45
			// becomes -30, and a limit of 0 means no clamp.
			if( data.limit_x_ == 0 ) return x;
			
			if( x < 0 )
			{
				return Mathf.Max( x, -data.limit_x_ );
			}
			else
			{
				return Mathf.Min( x, data.limit_x_ );
			}
		}
		
		void Awake()
		{
			Input.gyro.enabled = true;

			for( int i = 0; i < gyro_data_.Length; i++ )
			{
				if( gyro_data_[ i ].back_sprite_trans_!=null )
				{
					gyro_data_[ i ].defult_position_ = gyro_data_[ i ].back_sprite_trans_.localPosition;
				}
				// Negative inspector limits are made positive so the clamp in GetToX works in both
				// directions.
				gyro_data_[ i ].limit_x_ = Mathf.Abs( gyro_data_[ i ].limit_x_ );
			}
		}

		void Update()
		{
			// The factor is (1/60)/0.5, about 0.033, so each frame moves the smoothed value a
			// thirtieth of the way toward the new reading.
			lowpass_filter_ = accele_update_interval_ / lowpass_width_seconds_;
			lowpass_value_.x = Mathf.Lerp( lowpass_value_.x, Input.gyro.gravity.x, lowpass_filter_ );

			gyro_x_ = lowpass_value_.x;

			foreach( var item in gyro_data_ )
			{
				if( item.back_sprite_trans_ != null )
				{
					var animation_value  = animation_.Evaluate( Mathf.Abs( gyro_x_ * 2 ) );
					var now_accelez_move = animation_value * item.width_ * Mathf.Sign( gyro_x_ );

					item.move_x_ = now_accelez_move;

					item.back_sprite_trans_.localPosition = new Vector3( GetToX( item, item.defult_position_.x + now_accelez_move ), 
					                                                    item.defult_position_.y,
					                                                    item.defult_position_.z );
				}
			}
		}
	}
}
