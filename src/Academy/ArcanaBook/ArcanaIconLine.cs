/*
 * Configures the UIGrid on the same object as one row or column of arcana icons.
 */
using UnityEngine;

namespace Academy.ArcanaBook
{
	/// <summary>
	/// 大アルカナアイコン1列管理
	/// </summary>
	public class ArcanaIconLine : MonoBehaviour
	{
		private UIGrid	grid_;

		public ArcanaIconLine ()
		{}

		/// <summary>
		/// The grid is fetched once and cached; every call reapplies the layout and repositions the
		/// children.
		/// </summary>
		public void LineGridSetting( float width, float heigth, UIGrid.Arrangement arrangement = UIGrid.Arrangement.Vertical, int max_line = 0 )
		{
			if( grid_ == null)
			{
				grid_ = GetComponent<UIGrid>();
			}
			grid_.arrangement	= arrangement;
			grid_.cellWidth		= width;
			grid_.cellHeight	= heigth;
			grid_.maxPerLine	= max_line;
			grid_.Reposition ();
		}
	}
}
