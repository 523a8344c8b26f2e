/*
 * A bouncing arrow button. The animation starts in Start and again each time SetActive actually
 * turns the object on. SetActive does nothing when the state is already the one asked for.
 */
using UnityEngine;
using Academy;

namespace Academy.UI
{
	public class ScrollArrowObject : ButtonTemplate
	{
		[SerializeField]
		private	Academy.Common.MoveCurveAnimation	move_curve_animeation_;
		
		public void SetActive(bool in_active)
		{
			if (gameObject.activeSelf == in_active)
			{
				return;
			}
			
			if (in_active)
			{
				StartBoundArrowAnimation();
				
			}
				
			gameObject.SetActive( in_active );

		}
		
		private void StartBoundArrowAnimation()
		{
			move_curve_animeation_.StartAnimation(0, null);
		}

		private void Start()
		{
			StartBoundArrowAnimation();
		}
		
	}
}
