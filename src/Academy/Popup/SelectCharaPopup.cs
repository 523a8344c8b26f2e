/*
 * A popup with a message and up to three buttons: OK, Cancel, and a Close button that appears only
 * when neither of the other two is used. Every button goes to PushButton, which pops the button
 * layer, calls the stored OK or Cancel callback according to the flag, and returns the popup to
 * the scene pool.
 */
using UnityEngine;
using Academy.UI;
using Academy;
using Academy.Common;

namespace Academy.Popup
{
	public class SelectCharaPopup : MonoBehaviour
	{
		[SerializeField]
		private UILabel text_;						//文字表示
		[SerializeField]
		private UIGrid button_grid_;				//ボタンレイアウト
		[SerializeField]
		private ButtonTemplate ok_button_;				//Okボタン
		[SerializeField]
		private ButtonTemplate cancel_button_;			//Cancelボタン
		[SerializeField]
		private ButtonTemplate close_button_;			//Closeボタン

		ButtonTemplate.DelegateFlag call_ok_method_;
		ButtonTemplate.DelegateFlag call_cancel_method_;
		
		public void SetData(
			string text,					//表示したい文字表示
			bool use_ok,					//Okボタンを付けるか　つけるならtrue　つけないならfalse 
			bool use_cancel,				//Cancelボタンを付けるか　つけるならtrue　つけないならfalse
			ButtonTemplate.DelegateFlag ok_method = null,				//選択時に呼び出すメソッド
			ButtonTemplate.DelegateFlag cancel_method = null,			//選択時に呼び出すメソッド
			UnityEngine.Object prefab_obj = null)
		{
			//コールバック
			call_ok_method_ = ok_method;
			call_cancel_method_ = cancel_method;

			ok_button_.gameObject.SetActive(use_ok);
			// All three buttons share PushButton. It tells them apart only by flag: 1 for OK and
			// Close, 0 for Cancel. This means Close also triggers the OK callback.
			ok_button_.SetDelegate(PushButton);
			ok_button_.return_flag = 1;

			cancel_button_.gameObject.SetActive(use_cancel);
			cancel_button_.SetDelegate(PushButton);
			cancel_button_.return_flag = 0;			
			
			close_button_.gameObject.SetActive(!use_ok && !use_cancel);
			close_button_.SetDelegate(PushButton);
			close_button_.return_flag = 1;
			
			// A button that is not used is moved out of button_grid_, so the grid only lays out
			// the buttons in use.
			if(use_ok == false)
			{
				ok_button_.transform.parent = this.transform;
			}
			else
			{
				ok_button_.transform.parent = button_grid_.transform;
			}

			if(use_cancel == false)
			{
				cancel_button_.transform.parent = this.transform;
			}
			else
			{
				cancel_button_.transform.parent = button_grid_.transform;
			}

			button_grid_.enabled = true;
			text_.text = text;
		}
		
		/*=============================================
		押されたボタンに応じたコールバックの呼び出しとポップアップの破棄
		=============================================*/
		private void PushButton(int flag)
		{
			// The button layer is popped before either callback runs. The popup is pooled only
			// after the callback returns, whether or not a callback was set.
			GameSystem.button_controller.BackLayer();

			if (flag == 0 && call_cancel_method_ != null)
			{
				call_cancel_method_(flag);
			}
			else if (flag == 1 && call_ok_method_ != null)
			{
				call_ok_method_(flag);
			}

			GameSystem.scene_controller.PoolDespown(this.transform);
		}
		
		private void OnDestroy()
		{
			// The button delegates are cleared first, while the references still exist, and then
			// every serialized reference and callback is dropped.
			ok_button_.DelegateClear();
			cancel_button_.DelegateClear();
			close_button_.DelegateClear();
			
			text_ = null;
			
			button_grid_ = null;
			ok_button_ = null;
			cancel_button_ = null;
			close_button_ = null;
			call_ok_method_ = null;
			call_cancel_method_ = null;
		}
	}
}
