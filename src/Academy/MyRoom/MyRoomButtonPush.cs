/*
 * A ButtonTemplate whose click only forwards to the delegate and flag that its owner set.
 */
using UnityEngine;
using Academy.UI;

namespace Academy.MyRoom
{
	#region クラス

	/// <summary>
	/// マイルームのボタンの処理（親）
	/// </summary>
	public class MyRoomButtonPush : ButtonTemplate
	{
		
		#region メソッド

		#region publicメソッド

		public override void Click()
		{
			CallDelegate();
		}

		#endregion

		#endregion
	}
	#endregion
}
