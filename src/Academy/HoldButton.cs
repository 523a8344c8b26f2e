/*
 * Fires the button's sound and delegate only after a press has been held for hold_time_ seconds.
 * Press starts the timer, Release cancels and resets it, and Update adds frame time while held.
 */
using UnityEngine;

namespace Academy {
	namespace UI {
		/// <summary>
		/// ƒ{ƒ^ƒ“
		/// </summary>
		public class HoldButton : ButtonTemplate {
			/// <summary>
			/// trueFŽü‚è“à‚Ízf–ˆƒtƒŒ[ƒ€‰ÁŽZ
			/// </summary>
			private bool hold_;

			/// <summary>
			/// hold_true‚É‚È‚Á‚½ŒãŒo‰ßŽžŠÔ
			/// </summary>
			private float conter_;

			/// <summary>
			/// ‰Ÿ‚µ‘±‚¯‚Ä‚¢‚éŽžŠÔ
			/// </summary>
			[SerializeField]
			private float hold_time_ = 0.5f;

			//! ‰Ÿ‚µ‚½’
			public override void Press() {
				hold_ = true;
			}

			//! @brief ƒŠƒŠ[ƒX
			public override void Release() {
				conter_ = 0.0f;
				hold_ = false;
			}

			//! XV
			private void Update() {
				if (hold_) {
					conter_ += UnityEngine.Time.deltaTime;
					// Firing clears the hold flag, so one long press fires only once; the button
					// must be pressed again to fire again.
					if (conter_ >= hold_time_) {
						hold_ = false;
						conter_ = 0.0f;
						GameSystem.sound_manager.PlayOnce(sound_id_);
						CallDelegate();
					}
				}
			}
		}

	}
}
