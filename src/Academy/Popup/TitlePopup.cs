/*
 * Builds a titled message window. SetData stores the caller's OK and Cancel callbacks, wires both
 * buttons to local wrappers that call the stored callback and then Close, chooses the OK label
 * sprite, and sets the title and body. It then calls Optimization to size the frame, the scrolling
 * text area, the title and the button row from window_size. Close clears both button delegates and
 * returns the window to popup_manager as a TitlePopup.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.Common;
using Academy.UI;

namespace Academy.Popup
{
	public class TitlePopup : MonoBehaviour
	{
		/*=========================================
		設定データ
		=========================================*/
		[SerializeField]
		private UISprite sprite_;		//窓枠画像
		[SerializeField]
		private UnityEngine.Transform slider_;						//UISliderが拡張されているところ
		[SerializeField]
		private UISprite slider_scroll_;			//UISliderのサイズ変更用に取っているポインタ
		
		[SerializeField]
		private ButtonTemplate ok_button_;
		[SerializeField]
		private ButtonTemplate cancel_button_;
		[SerializeField]
		private UISprite ok_button_sprite_;
		[SerializeField]
		private UIGrid grid_;			//ボタンレイアウト
		[SerializeField]
		private UILabel text_;			//ウィンドウ中の文章ポインタ
		[SerializeField]
		private UILabel title_text_;	//ウィンドウ中のタイトル文章表示ポインタ
		[SerializeField]
		private UIPanel text_panel_;	//Sliderの表示範囲を絞るUIPanel
		[SerializeField]
		private UIPanel pop_panel_;
		
		private GameObject prefab_;			//確認用

		private ButtonTemplate.DelegateFlag ok_button_delegate_;
		private ButtonTemplate.DelegateFlag cancel_button_delegate_;

		public void SetData(
			Vector2 window_size,
			bool use_ok,			// okボタンどうか
			bool use_cancel,		// キャンセルボタンどうか
			string title_text = null,		// タイトル
			string text = null,				// 本文
			ButtonTemplate.DelegateFlag ok_method = null,
			ButtonTemplate.DelegateFlag cancel_method = null,
			Object prefab_obj = null,
			bool ok_button_text = false,
			int panel_depth	= 100
			)
		{
			// The callbacks are kept here rather than given to the buttons directly, so that every
			// press also runs Close through OkButtonDelegate or CancelButtonDelegate.
			ok_button_delegate_ = ok_method;
			cancel_button_delegate_ = cancel_method;

			//セットした大きさから、大きさはめ込み作業
			sprite_.transform.localPosition	= Vector3.zero;
			//OKボタンに関する処理
			ok_button_.gameObject.SetActive(use_ok);
			ok_button_.SetDelegate(OkButtonDelegate);
			// OK gets return flag 1 and Cancel gets 0. The wrappers ignore the flag they receive.
			ok_button_.return_flag = 1;

			//キャンセルに関する処理
			cancel_button_.gameObject.SetActive(use_cancel);
			cancel_button_.SetDelegate(CancelButtonDelegate);
			cancel_button_.return_flag = 0;
			
			// The depth given by the caller goes on the root panel, 100 by default.
			pop_panel_.depth = panel_depth;
			
			//ボタンがどちらもなかった場合
			if(use_cancel == false)
			{
				// A button that is not used is moved out of grid_ so the grid only lays out
				// buttons in use. A button that is used goes under grid_ with its y set to 0 so it
				// lines up on the row.
				cancel_button_.transform.parent = this.transform;
			}
			else
			{
				cancel_button_.transform.parent = grid_.transform;
				cancel_button_.transform.localPosition = new Vector3(cancel_button_.transform.localPosition.x,0,cancel_button_.transform.localPosition.z);
			}
			
			//ボタンがどちらもなかった場合
			if(use_ok == false)
			{
				ok_button_.transform.parent = this.transform;
			}
			else
			{
				ok_button_.transform.parent = grid_.transform;
				ok_button_.transform.localPosition = new Vector3(ok_button_.transform.localPosition.x,0,ok_button_.transform.localPosition.z);
			}
			// The OK label sprite is chosen even when OK is hidden. ok_button_text picks
			// "button_ok", and otherwise "yes" is used.
			if(ok_button_text == true)
			{
				//OKボタンに表示するものの選択（文字か回復表示）
				ok_button_sprite_.spriteName = "button_ok"; 
				ok_button_sprite_.MakePixelPerfect();
			}
			else
			{
				ok_button_sprite_.spriteName = "yes"; 
				ok_button_sprite_.MakePixelPerfect();
			}
			ok_button_.ui_sprite.MakePixelPerfect();
			cancel_button_.ui_sprite.MakePixelPerfect();
			
			// The body text must be set before Optimization runs, because Optimization counts its
			// lines to size the label.
			text_.text = text;
			title_text_.text = title_text;

			//縦サイズ調整
			Optimization(window_size);
		}
		
		/*=============================================
		ウィンドウの縦サイズ調整、オブジェクトの位置調整
		=============================================*/
		private void Optimization(Vector2 window_size)
		{
			/*=============================================
			変数
			=============================================*/
			
			UISlider slider = slider_.GetComponent<UISlider>();
			UIScrollView scrollview = text_panel_.GetComponent<UIScrollView>();
			
			sprite_.width	= (int)window_size.x;
			sprite_.height	= (int)window_size.y;
			
			//ウィンドウ中のテキストに関して色々初期化・変動するにあたっての処理
			text_.width	= (int)window_size.x - 20;
			text_.height = text_.fontSize * LineCount(text_.text);
			text_.transform.localPosition = Vector3.zero;
			text_.MakePixelPerfect();

			float test = 0.0f;
						
			//ウィンドウの高さよりもラベルのサイズのほうが小さかった場合
			if(text_.height < window_size.y - 150)
			{
				// Example with window height 600: a label under 450 high gets an area 20 units
				// taller than itself and no slider. Otherwise the area is fixed at 600 - 230 = 370
				// and the slider and scroll view are turned on. The slider track still uses 450.
				test = text_.height + 20;

				//Sliderとストッパーの表示切り替え
				slider_.gameObject.SetActive(false);
				
				//Sliderとストッパーの動作切り替え、文字の座標初期化
				slider.enabled		= false;
				scrollview.enabled	= false;
			}
			//ウィンドウの高さのほうが小さかった場合
			else
			{
				//ウィンドウの大きさをTextの横幅で固定
				test = (float)window_size.y - 230;

				//Sliderとストッパーの表示切り替え
				slider_.gameObject.SetActive(true);
				
				//Sliderとストッパーの動作切り替え、文字の座標初期化
				slider.enabled		= true;
				scrollview.enabled	= true;
			}

			// The clip area is recentred with its size kept, clipOffset goes back to zero and the
			// panel moves to the centre, so the text starts at the top.
			text_panel_.SetRect(0,0,text_.width,test);
			text_panel_.baseClipRegion = new Vector4(0,0,text_panel_.baseClipRegion.z,text_panel_.baseClipRegion.w);
			text_panel_.clipOffset = Vector2.zero;
			text_panel_.transform.localPosition = Vector3.zero;
			
			//タイトルの位置修正
			title_text_.width = (int)window_size.x - 80;
			// The title is 80 units narrower than the window and sits 50 below the top edge. For a
			// height of 600 that is y = 250.
			title_text_.transform.localPosition = new Vector3(0,window_size.y / 2 - 50, 0);
			
			//Sliderの操作とオブジェクトの位置調整
			slider_scroll_.height = (int)window_size.y - 150;
			
			slider_.localPosition = new Vector3((int)window_size.x / 2 - 20, text_panel_.transform.localPosition.y, 0);
			//Sliderの初期値、位置の修正
			slider.value = 0;
			
			//ボタンの位置修正
			grid_.transform.localPosition = new Vector3(0, - window_size.y / 2 + 60, 0);
			// Example with a 500×600 window: the button row goes to y = -240 and cellWidth to
			// -230. The negative width steps each further child to the left. The grid is enabled
			// here instead of calling Reposition directly.
			grid_.cellWidth = -(window_size.x / 2 - 20);
			grid_.enabled = true;
			//確認用が、アタッチされていなければ終了
			if(prefab_ == null)
			{
				return;
			}
			//確認用座標移動
			prefab_.transform.localPosition = new Vector3(0,50,0);
		}
		
		/*=============================================
		閉じる
		=============================================*/
		public void Close()
		{
			ok_button_.SetDelegate(null);
			cancel_button_.SetDelegate(null);
			GameSystem.popup_manager.Despawn(this.transform, PopupManager.PopupID.TitlePopup);
		}
		
		/*=============================================
		ボタンが押された時のデリゲートを探して、
		設定されていたら実行 最後に閉じる
		=============================================*/
		private void OkButtonDelegate(int flag)
		{
			// Runs the stored callback with 0 if one was set, then closes. The callback runs
			// before Close clears the delegates.
			if(ok_button_delegate_ != null) { ok_button_delegate_(0); }
			Close();
		}
		
		private void CancelButtonDelegate(int flag)
		{
			if(cancel_button_delegate_ != null) { cancel_button_delegate_(0); }
			Close();
		}
		
		/*===========================================
		文字列の行数取得
		===========================================*/
		private int LineCount(string str)
		{
			// Counts lines by stripping the text from its last newline until none is left past
			// index 0. For example, "a\nb" gives 2, and an empty string gives 1.
			int count = 1;
			
			while(str.LastIndexOf("\n") > 0)
			{
				int index = 0;
				
				index = str.LastIndexOf("\n");
				
				str = str.Remove(index);
				
				count +=1;
			}				
			
			return count;
		}
		
		
		private void OnDestory()
		{
			
		}
	}
}
