/*
 * Shows or hides a badge and writes its count into the label.
 */
using UnityEngine;

namespace Academy.Common
{
	public class BadgeNum : MonoBehaviour
	{
		public BadgeNum()
		{
		}

		public virtual void BadgeActiveSet( bool active )
		{
			gameObject.SetActive( active );
		}

		public virtual void BadgeNumSet( int num )
		{
			// So 150 displays as 99 and -3 as 0.
			num = Mathf.Clamp( num, 0, 99 );

			badge_num_label_.text = num.ToString();
		}
		
		[SerializeField] 
		protected UILabel badge_num_label_;
	}
}
