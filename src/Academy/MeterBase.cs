/*
 * Animates a meter from its current value toward a target in the range 0 to 100, and shows it as a
 * sprite fill, a percentage label and an optional rotating arrow. MeterSet sets the target; when a
 * curve is assigned, it plays an animation clip that drives move_tween_. Update calls OnProc,
 * which subclasses can override, and then DisplayMeter every frame. Without a curve, the value
 * moves toward the target at a rate that grows over time.
 */
using UnityEngine;

namespace Academy {
	namespace UI {
		public class MeterBase : MonoBehaviour {

			/// <summary>
			/// Å‘åŒÀã’l
			/// </summary>
			public const float MaxValue = 100.0f;

			/// <summary>
			/// ƒƒ[ƒ^[—pƒXƒvƒ‰ƒCƒg
			/// </summary>
			[SerializeField]
			protected UISprite meter_sprite_;

			/// <summary>
			/// “ËÁ—p€ˆÊŒyi”—pj
			/// </summary>
			[SerializeField]
			protected UnityEngine.Transform meter_arrow_;

			/// <summary>
			/// ƒp[ƒZƒ“ƒg•\¦ƒ‰ƒxƒ‹
			/// </summary>
			[SerializeField]
			protected UILabel percentage_label_;

			/// <summary>
			/// “®‚«•ûƒJ[ƒu
			/// </summary>
			[SerializeField]
			protected AnimationCurve anima_curve_;

			/// <summary>
			/// ƒAƒjƒ[ƒVƒ‡ƒ“ƒNƒŠƒbƒviƒXƒP[ƒ‹•ÏŒ»—pj
			/// </summary>
			protected AnimationClip anima_clip_;

			/// <summary>
			/// ƒXƒP[ƒ‹•ÏŒ»
			/// </summary>
			protected Animation animation_ = new Animation();

			/// <summary>
			/// ƒƒ^ƒ‹€ˆÊ‚Í”ñŽg—p
			/// </summary>
			[SerializeField]
			protected float meter_speed_ = 30.0f;

			/// <summary>
			/// ƒƒ^ƒ‹—p‚Ìƒ^[ƒQƒbƒg’l
			/// </summary>
			[SerializeField]
			private float meter_value_;

			/// <summary>
			/// “ËÁ‚Ì‰ñ“]ŒûŒü
			/// </summary>
			[SerializeField]
			private bool arrow_rotate_reverse_;

			private float before_valie_;

			/// <summary>
			/// ˆÚ“®—p—\ŠüÝæ“¾
			/// </summary>
			private float temp_value_;

			/// <summary>
			/// ‰ñ“]—p
			/// </summary>
			private float course_time_;

			/// <summary>
			/// A”õ—p‰ÁZ”’l
			/// </summary>
			private float add_value_;

			/// <summary>
			/// This field is public so the animation clip can animate it by name.
			/// </summary>
			public float move_tween_;
			public bool bigArcana;
            public int bigArcana_value;

			//! ƒ^[ƒQƒbƒg’l
			public float meter_value {
				get {
					return meter_value_;
				}
			}

			//! Œ»ÝŽæ“¾‚µ‚Ä‚¢‚é’l
			public float current_value {
				get {
					return temp_value_;
				}
			}

			//! “®‚«Žæ“¾
			public bool is_move {
				get {
					return (meter_value_ != temp_value_);
				}
			}

			//! ”R—¿ƒƒ^[İ’è
			public void MeterSet(float in_meter_value, float in_start_value = -1.0f) {
				// The target is clamped to 0 to 100. A start value above -1 jumps the display to
				// that value first; the default -1 keeps the current display.
				meter_value_ = Mathf.Clamp(in_meter_value, 0.0f, MaxValue);
				if (in_start_value > -1.0f) {
					temp_value_ = in_start_value;
					DisplayMeter();
				}
				before_valie_ = temp_value_;
				// The change is taken from the unclamped input; DisplayMeter clamps the result
				// later.
				add_value_ = in_meter_value - before_valie_;
				course_time_ = 0.0f;

				if (anima_curve_ != null) {
					if (!animation_) {
						animation_ = gameObject.AddComponent<Animation>();
					}
					move_tween_ = 0.0f;
					anima_clip_ = new AnimationClip();
					anima_clip_.legacy = true;
					// The clip animates move_tween_ along the curve, and DisplayMeter uses it as
					// the fraction of add_value_ reached so far.
					anima_clip_.SetCurve(string.Empty, typeof(MeterBase), "move_tween_", anima_curve_);
					animation_.AddClip(anima_clip_, "Move");
					animation_.Play("Move");
				}
			}

			//! ƒƒ^[‚ð‚·‚®‚É‚çÛ‚É‚·‚é
			public void ToNewest() {
				before_valie_ += add_value_;
				add_value_ = 0.0f;
				// Jumps at once, clearing the pending change, so the meter stops moving.
				temp_value_ = meter_value_ / MaxValue;
				DisplayMeter();
			}

			protected virtual void OnProc() {

			}


			//! ƒƒ[ƒ^‚Ì•\Ž¦ˆ—
			private void DisplayMeter() {
				if (anima_curve_ != null) {
					// Curve values above 1 are treated as complete, so the meter never goes past
					// the target.
					if (move_tween_ > 1.0f) {
						temp_value_ = before_valie_ + add_value_;
					}
					else {
						temp_value_ = before_valie_ + add_value_ * move_tween_;
					}
				}
				else {
					// The step size grows with course_time_; for example, after 1 second at 60
					// frames per second, course_time_ is about 0.0125 and the step is about 0.375
					// per frame at speed 30.
					course_time_ += Time.deltaTime / 80.0f;
					temp_value_ = Mathf.MoveTowards(temp_value_, meter_value_, meter_speed_ * course_time_);
				}
				temp_value_ = Mathf.Clamp(temp_value_, 0.0f, MaxValue);

				meter_sprite_.fillAmount = temp_value_ / MaxValue;
                if(bigArcana == true) {
                    // In big arcana mode, the label shows bigArcana_value and the value jumps to
                    // the target instead of moving.
                    temp_value_ = meter_value_;
                    percentage_label_.text = string.Empty + bigArcana_value;
                }
                else
                    percentage_label_.text = string.Empty + (int)temp_value_;

				if (meter_arrow_ != null) {
					// The angle grows with the value; for example, 25 gives -90 degrees, or +90
					// when reversed.
					float angle = (-temp_value_ * 360.0f / MaxValue);
					if (arrow_rotate_reverse_) angle *= -1;
					// The rotation is cleared before Rotate so the angle is set from zero and does
					// not add up from frame to frame.
					meter_arrow_.rotation = new Quaternion(0, 0, 0, 0);
					meter_arrow_.Rotate(0, 0, angle);
				}
			}

			private void Update() {
				OnProc();
				DisplayMeter();
			}

			protected virtual void OnDestroy() {
				meter_sprite_ = null;
				meter_arrow_ = null;
				percentage_label_ = null;
				anima_curve_ = null;
				anima_clip_ = null;
				animation_ = null;
			}
		}
	}
}
