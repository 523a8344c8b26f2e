/*
 * Jitters a transform around its local position for a set time, with the amplitude fading linearly
 * to zero. ShakeStart records the rest position and the power, Update applies a fresh random
 * offset each frame until the time runs out, and ShakeFinish puts the object back at once. Start
 * must have cached the transform before ShakeStart is called.
 */
namespace Academy.Story
{
	using UnityEngine;

	public class StoryShakeObject : MonoBehaviour
	{
		private Transform					trans_				= null;

		private Vector3						last_position_		= Vector3.zero;
		private Vector3						shake_power_		= Vector3.zero;
		private float						shake_max_time_		= 0f;
		private float						shake_time_			= 0f;

		public bool is_shake
		{
			get; private set;
		}

		public enum ShakeType
		{
			kShakeTypeNone,
			kShakeTypeVertical,
			kShakeTypeHorizontal,
			kShakeTypeRandom
		}

		public void ShakeStart(ShakeType shake_type, float shake_power, float shake_time)
		{
			// The power is divided by the object's world x scale, so a power of 10 on an object
			// scaled 0.5 becomes 20.
			shake_power *= 1.0f / trans_.lossyScale.x;

			switch(shake_type)
			{
				// None stops the shake without restoring the position, and it leaves the power and
				// time as they were.
				case ShakeType.kShakeTypeNone:
					is_shake = false;
					return;

				case ShakeType.kShakeTypeVertical:
					shake_power_ = new Vector3(0.0f, shake_power, 0.0f);
					break;

				case ShakeType.kShakeTypeHorizontal:
					shake_power_ = new Vector3(shake_power, 0.0f, 0.0f);
					break;

				case ShakeType.kShakeTypeRandom:
					// Random uses the same power on both axes, but each axis still gets its own
					// random draw every frame.
					shake_power_ = new Vector3(shake_power, shake_power, 0.0f);
					break;

				default:
					break;
			}

			shake_time_ = shake_time;
			shake_max_time_ = shake_time;
			// Every offset is added to this starting position.
			last_position_ = trans_.localPosition;

			Debug.LogFormat("ShakeStart() name:{3}\n pow_x:{0}, pow_y:{1}, time:{2}", shake_power_.x, shake_power_.y, shake_time_, this.name);

			is_shake = true;
		}

		public void ShakeFinish()
		{
			// The position is restored only while a shake is running; the None call that follows
			// is what clears is_shake.
			if(is_shake)
			{
				trans_.localPosition = last_position_;
			}
			ShakeStart(ShakeType.kShakeTypeNone, 0f, 0f);
		}
		
		void Start()
		{
			trans_ = transform;
		}

		void Update()
		{
			if(is_shake)
			{
				// The rate runs from 1 at the start down to 0.
				float shake_rate = shake_time_ / shake_max_time_;
				Vector3 add = Vector3.zero;

				// Each offset lies within plus or minus half the scaled power: with power 4 at
				// rate 0.5, x falls between -1 and 1.
				add.x = Random.Range(0f, shake_power_.x * shake_rate) - shake_power_.x * shake_rate /2;
				add.y = Random.Range(0f, shake_power_.y * shake_rate) - shake_power_.y * shake_rate /2;

				trans_.localPosition = last_position_ + add;

				// The check comes before the decrement, so one last frame runs at rate 0 with a
				// zero offset, which leaves the object at its rest position before is_shake turns
				// false.
				is_shake = shake_time_ == 0f ? false : true;
				shake_time_ = Mathf.Max(shake_time_ - Time.deltaTime, 0f);
			}
		}
	}
}
