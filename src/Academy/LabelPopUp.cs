/*
 * Shows a text label that rises, fades out and then destroys itself, with an optional scale pulse.
 * Call Initialize or SetFontSize first so the label width fits the text. MoveStart then starts an
 * iTween move that calls LabelUpdate every tween frame and End when it finishes. LabelUpdate fades
 * the TweenAlpha target during the second half of the life time, and End destroys the object.
 */
using System.Collections;
using UnityEngine;

namespace Academy {
	namespace UI {
		/// <summary>
		/// •¶Žš‚ª”ò‚ñ‚ÅÁ‚¦‚é
		/// </summary>
		public class LabelPopUp : MonoBehaviour {
			//! •¶Žše“™
			[SerializeField]
			private UILabel label_;

			//! ƒeƒ“’•
			[SerializeField]
			private TweenAlpha alpha_;

			//! ƒfƒBƒŒƒC
			private float delay_;

			//! ƒXƒP[ƒ‹‚Ì‹——£
			private float scale_motion_time_;

			//! MŽžŠÔ
			private float life_time_ = 1.0f;

			/// <summary>
			/// ‰Šú‰»
			/// </summary>
			/// <param name="text">text.</param>
			/// <param name="depth">Depth.</param>
			public void Initialize(string text, int depth = 0) {
				label_.depth = depth;
				label_.text = text;
				// The width is estimated as characters times font size, for example 5 characters
				// at size 20 give a width of 100.
				label_.width = label_.text.Length * label_.fontSize;
			}

			/// <summary>
			/// ƒtƒHƒ“ƒgƒTƒCƒY‚Ì•ÏX
			/// </summary>
			/// <param name="font_size">Font size.</param>
			public void SetFontSize(int font_size) {
				label_.fontSize = font_size;
				label_.width = label_.text.Length * label_.fontSize;
			}

			/// <summary>
			/// ˆÚ“®ƒXƒ^[ƒg
			/// </summary>
			/// <param name="life_time">Life time.</param>
			/// <param name="move">Move.</param>
			/// <param name="delay_time">Delay time.</param>
			public void MoveStart(float life_time = 1.0f, float move = 100.0f, float delay_time = 0.0f) {
				// LabelUpdate divides by this value, so it sets both the fade speed and when the
				// fade starts.
				life_time_ = life_time;

				Vector3 vector = transform.localPosition;
				Hashtable hashtable = new Hashtable();
				hashtable.Add("y", vector.y + move);
				hashtable.Add("alpha", 0);

				hashtable.Add("time", life_time);
				hashtable.Add("delay", delay_time);
				hashtable.Add("islocal", true);
				// iTween calls these by method name on this object, so renaming LabelUpdate or End
				// stops the fade and the self-destroy.
				hashtable.Add("onupdate", "LabelUpdate");
				hashtable.Add("oncomplete", "End");
				hashtable.Add("oncompletetarget", this.gameObject);
				hashtable.Add("easetype", iTween.EaseType.easeOutQuad);

				iTween.MoveTo(this.gameObject, hashtable);
				// The object is shown only after the tween is set up, so a popup can stay inactive
				// until MoveStart is called.
				gameObject.SetActive(true);
			}

			public void ScaleStart(Vector2 from_scale, Vector2 to_scale, float motion_time, float delay_time = 0.0f, bool remotion = false) {
				scale_motion_time_ = motion_time;
				transform.localScale = from_scale;
				Hashtable hashtable = new Hashtable();
				hashtable.Add("x", to_scale.x);
				hashtable.Add("y", to_scale.y);

				hashtable.Add("time", motion_time); 
				hashtable.Add("delay", delay_time);
				hashtable.Add("islocal", true);
				// With remotion, ScaleRemotion runs when the first scale ends and returns the
				// object to scale 1,1 over the same motion time.
				if (remotion) {
					hashtable.Add("oncomplete", "ScaleRemotion");
					hashtable.Add("oncompletetarget", this.gameObject);
				}

				iTween.ScaleTo(this.gameObject, hashtable);
			}

			private void ScaleRemotion(){
				Hashtable hashtable = new Hashtable();
				hashtable.Add("x", 1);
				hashtable.Add("y", 1);

				hashtable.Add("time", scale_motion_time_); 
				hashtable.Add("islocal", true);

				iTween.ScaleTo(this.gameObject, hashtable);
			}

			//! I—¹
			private void End() {
				// The alpha tween is reset to full before the object is destroyed.
				alpha_.to = 1.0f;
				alpha_.enabled = true;
				delay_ = 0.0f;
				iTween.Stop(this.gameObject);
				Destroy(this.gameObject);
			}

			//! XVŽžƒeƒXƒg
			private void LabelUpdate() {
				delay_ += Time.deltaTime;
				// Nothing fades for the first half of the life time; for example, with a life time
				// of 1 second the fade starts at 0.5 seconds.
				if (delay_ < life_time_ / 2.0f) {
					return;
				}
				// Each frame lowers the alpha target in proportion to its current value plus one;
				// for example, with a life time of 1, a frame of 0.02 s and a target of 1, it
				// drops by 0.02*2/1*2 = 0.08.
				alpha_.to -= Time.deltaTime * 2.0f / life_time_ * (alpha_.to + 1.0f);
				alpha_.enabled = true;
			}
		}

	}
}
