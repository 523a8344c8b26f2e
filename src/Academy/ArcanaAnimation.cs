/*
 * Serializable holder of AnimationCurve fields with no behaviour of its own: position and scale
 * curves paired for five motions, plus one curve for moving a status bar.
 */
using UnityEngine;

namespace Academy
{
	namespace ArcanaBattle
	{
		[System.Serializable]
		public class ArcanaAnimation
		{
			public AnimationCurve entry_pos;
			public AnimationCurve entry_scale;
			public AnimationCurve wait_pos;
			public AnimationCurve wait_scale;
			public AnimationCurve move_attack_pos;
			public AnimationCurve move_attack_scale;
			public AnimationCurve attack_pos;
			public AnimationCurve attack_scale;
			public AnimationCurve avoid_pos;
			public AnimationCurve avoid_scale;
			public AnimationCurve move_status_bar;
		}
	}
}
