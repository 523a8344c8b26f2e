/*
 * Animates this transform's x and y scale from its current value toward a stored target along an
 * AnimationCurve. PlayScaleAimation picks an entry from scale_curve_data_list_, records the start
 * scale and enables the component. Update then advances a timer, samples the curve into bunshi_
 * and interpolates each frame. When the timer reaches the curve's last key, the end callback runs
 * and the component disables itself until the next play call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Academy.Common
{
	/// <summary>
    /// スケールベースのアニメーションコントローラー
	/// </summary>
	public class ScaleCurveAnimation : MonoBehaviour
	{
		/// <summary>
		/// Indices into scale_curve_data_list_: the second entry enlarges (opens), the first shrinks
		/// (closes), as CharacterMakeingController and ClassScheduleList play them.
		/// </summary>
		public enum Action
		{
			kClose = 0,
			kOpen = 1,
		}
		[Serializable]
		public class ScaleCurveData
		{
			public AnimationCurve	animation_;
			public Vector3			scale_point_	= Vector3.zero;
		}
		#region field
		[SerializeField]
		private List<ScaleCurveData>	scale_curve_data_list_	= new List<ScaleCurveData>( );

		private float					timer_;
		/// <summary>
		/// Curve value used as the interpolation factor, readable through bunshi.
		/// </summary>
		private float					bunshi_;

		private Vector3					start_scale_			= Vector3.zero;
		private Vector3					end_scale_				= Vector3.zero;

		private AnimationCurve			play_animation_;

		private System.Action			end_event_				= null;
		#endregion

		#region properties
		public float bunshi
		{
			get { return bunshi_; }
		}
		#endregion

		#region method

		/// <summary>
		/// アニメーション実行
		/// </summary>
		/// <param name="in_index"></param>
		/// <param name="in_end">end action</param>
		public void PlayScaleAimation( int in_index, System.Action in_end = null, float in_bunshi = 0f )
		{
			start_scale_ = transform.localScale;
			end_scale_ = scale_curve_data_list_[in_index].scale_point_;
			play_animation_ = scale_curve_data_list_[in_index].animation_;
			// Awake disabled the component, so enabling it here is what starts the per-frame
			// updates.
			enabled = true;
			end_event_ = in_end;

			timer_ = 0f;
			// The initial factor is replaced by the curve value on the first Update.
			bunshi_ = in_bunshi;
		}

        /// <summary>
        /// アップデート処理
        /// </summary>
		private void UpdateScaleAnimation()
		{
			timer_ += Time.deltaTime;

			bunshi_ = play_animation_.Evaluate( timer_ );


			// Needs at least one key in the curve; the last key's time is the animation length.
			if( timer_ >= play_animation_[ play_animation_.length - 1 ].time )
			{
				if( end_event_ != null )
				{
					// Runs before the final scale below is applied, so the callback still sees the
					// previous frame's scale.
					end_event_();
				}

				timer_ = 0f;
				enabled = false;
				// Forcing 1 makes the last frame land exactly on end_scale_, whatever the curve's
				// final value.
				bunshi_ = 1.0f;
			}
			// new Vector3(b, b) has a z of 0, so z keeps its start value; start 1, end 2 and
			// factor 0.5 give x and y of 1.5.
			transform.localScale = start_scale_ + Vector3.Scale( end_scale_ - start_scale_, new Vector3( bunshi_, bunshi_ ) );
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		private void Update()
		{
			UpdateScaleAnimation();
		}

		#region Function
        /// <summary>
        //  Monobehaviour関数
        /// </summary>
		private void Awake( )
		{
			enabled = false;
		}

        private void OnDestroy()
        {
            end_event_ = null;
        }
		#endregion
		#endregion
	}
}
