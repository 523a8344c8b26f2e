/*
 * A popup button whose Click first runs the delegate it was given and then closes its PpPopup. The
 * order matters because Close clears that delegate.
 */
using UnityEngine;
using Academy.UI;
using Academy;

/*==================================================

	PpPopupのボタン処理
	
==================================================*/

namespace Academy.Popup
{
	public class PpPopupButton : ButtonTemplate
	{
		/*===============================================
		設定データ
		===============================================*/
		#region データ
		[SerializeField]
		private PpPopup popup_;		//pppopupを閉じたりする処理に使うのでポインタにしてアタッチしてもらう
		#endregion	//データ
		/*===============================================
		関数
		===============================================*/
		#region 関数
		/*===============================================
		ボタンが押されたときの処理
		===============================================*/
		public override void Click()
		{
			CallDelegate();
			popup_.Close();
		}
		#endregion 関数
	}
}
