/*
 * Builds the PP recovery confirmation window. SetData takes the button choices, callbacks and text
 * from the caller, points the Android back key and both PpPopupButtons at them, and then calls
 * Optimization to size the frame, the scrolling text area and the button row from window_size.
 * Optimization also fills in the amethyst count and the recovery amount, both read from
 * GameSystem.user and AppGameData.temporary. Buttons leave through PpPopupButton.Click, which runs
 * the callback and then Close. Close unhooks the back key and both delegates, then gives the
 * object back to popup_manager.
 */
using UnityEngine;
using Academy;
using Academy.UI;
using System.Collections.Generic;
using Academy.Common;

namespace Academy.Popup
{
	public class PpPopup : MonoBehaviour
	{
		//Sprite
		[SerializeField]
		private UISprite sprite_;		//窓枠画像
		//Button
		[SerializeField]
		private PpPopupButton ok_button_;			//OKボタンのUIButton
		[SerializeField]
		private UISprite ok_button_sprite_;				//OKボタンの表記画像
		[SerializeField]
		private PpPopupButton cancel_button_;		//Cancelボタンのポインタ
		[SerializeField]
		private UIGrid grid_;									//ボタンのレイアウト
		//エメラルドウインドウ
		[SerializeField]
		private UILabel text_;								//エメラルドテキストのポインタ
		[SerializeField]
		private UIPanel text_panel_;					//エメラルドの窓枠表示範囲を絞るUIPanel
		[SerializeField]
		private Transform slider_;						//UISliderが拡張されているところ
		[SerializeField]
		private UISprite slider_scroll_;			//UISliderのサイズ変更用に取っているポインタ
		[SerializeField]
		private SpriteNumber amethyst_num_;					//使ったエメラルド表示のポインタ
		[SerializeField]
		private Transform amethyst_trans_;					//エメラルドウインドウの座標決定用ポインタ
		//追加のエメラルド
		[SerializeField]
		private GameObject amethyst_balloon_object_;			//追加のエメラルド表示用の風船オブジェクトポインタ
		[SerializeField]
		private SpriteNumber amethyst_balloon_num_;			//追加のエメラルドの数のポインタ
		//Panel
		[SerializeField]
		private UIPanel panel_;						//window表示の一番親のポインタ収納用
		//エメラルド説明文
		[SerializeField]
		private UILabel outline_text_;				//追加のエメラルドを使用する時の文章表示ポインタ
		//Androidの戻るボタン
		[SerializeField]
		private AndroidBackKey android_back_key_;
		//確認用
		private GameObject prefab_;										//pppopup呼び出し時に指定されているオブジェクト

		/*=============================================
		エメラルドウインドウの中身を操作する関数
		=============================================*/
		public void SetData (
			Vector2 window_size,
			bool use_ok,													//okボタンの表示非表示を操作
			bool use_cancel,											//cancelボタンの表示非表示を操作
			bool ok_button_text,									//ok表示を文字で見せるか　okならtrue　それ以外ならfalse 
			bool pp_excess,												//ppがあふれようとしているか　あふれるならtrue　それ以外ならfalse
			string text						= null,				//表示する文字列
			ButtonTemplate.DelegateFlag ok_method	= null,					//指定のスプライト
			ButtonTemplate.DelegateFlag cancel_method	= null,					//cancelの呼び出し関数			
			Object prefab_obj			= null,				//確認用オブジェクト
			int panel_depth				= 300,				//呼び出し時にデータベースから持ってくるパネルのデプス値
			string outline_text			= null				//エメラルド説明文
			)
		{
			// The back key sends OnClick to the Cancel button's object when Cancel is shown, and
			// to the OK button's object otherwise. Pressing back therefore acts like the button
			// that is on screen.
			if(use_cancel == true)
			{
				android_back_key_.SetSendMessageObject(cancel_button_.gameObject,"OnClick");
			}
			else
			{
				android_back_key_.SetSendMessageObject(ok_button_.gameObject,"OnClick");
			}
			
			//初期位置を中央にする
			sprite_.transform.localPosition = Vector3.zero;
			
			//OKボタンの表示ON/OFF
			ok_button_.gameObject.SetActive(use_ok);
			ok_button_.SetDelegate(ok_method);
			// Each button carries a fixed return flag: 1 for OK and 0 for Cancel.
			ok_button_.return_flag = 1;
			
			//Cancelボタンの表示ON/OFF
			cancel_button_.gameObject.SetActive(use_cancel);
			cancel_button_.SetDelegate(cancel_method);
			cancel_button_.return_flag = 0;
			
			panel_.depth = panel_depth;
			
			//表示するボタンがどちらもなかった場合の移動用消去処理
			if(use_cancel == false)
			{
				// A button that is not used is moved out of grid_ and under the popup itself, so
				// grid_'s layout only places the buttons in use. A button that is used goes under
				// grid_, and its y is set to 0 so it sits on the grid's row.
				cancel_button_.transform.parent = this.transform;
			}
			else
			{
				//子どもにして並び替えさせる処理
				cancel_button_.transform.parent = grid_.transform;
				cancel_button_.transform.localPosition = new Vector3(cancel_button_.transform.localPosition.x,0,cancel_button_.transform.localPosition.z);
			}
			
			if(use_ok == false)
			{
				ok_button_.transform.parent = this.transform;
			}
			else
			{
				ok_button_.transform.parent = grid_.transform;
				ok_button_.transform.localPosition = new Vector3(ok_button_.transform.localPosition.x,0,ok_button_.transform.localPosition.z);
				//OKボタンに表示するものの選択（文字か回復表示）
				if(ok_button_text == true)
				{
					// In text mode the balloon is hidden and the plain OK label is shown.
					// Otherwise the balloon appears, and pp_excess chooses which recovery sprite
					// the OK button shows.
					amethyst_balloon_object_.SetActive(false);
					ok_button_sprite_.spriteName = "button_ok"; 
					ok_button_sprite_.MakePixelPerfect();
				}
				else
				{
					amethyst_balloon_object_.SetActive(true);
					if(pp_excess == true)
					{
						ok_button_sprite_.spriteName = "button_recovery_00"; 
					}
					else
					{
						ok_button_sprite_.spriteName = "button_recovery_01"; 
					}
					ok_button_sprite_.MakePixelPerfect();
				}
			}
			
			// The text must be set before Optimization runs, because Optimization counts the lines
			// of text_.text to work out the label height.
			text_.text = text;
			outline_text_.text = outline_text;
			
			//ウィンドウのサイズ調整
			Optimization(window_size);
			
			//カスタム対策
			if(use_cancel == true)
			{
				// This shift has to come after Optimization, because grid_.Reposition inside it
				// overwrites the button positions. With Cancel shown, both buttons end up 30 units
				// further left than the grid placed them.
				ok_button_.gameObject.transform.localPosition	+= new Vector3(-30,0,0);
				cancel_button_.gameObject.transform.localPosition += new Vector3(-30,0,0);
			}
			
			ok_button_.ui_sprite.MakePixelPerfect();
			cancel_button_.ui_sprite.MakePixelPerfect();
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
			
			text_.width	= (int)window_size.x - 80;
			// The label height is the font size times the number of lines. For example, fontSize
			// 30 with 3 lines gives 90.
			text_.height = text_.fontSize * LineCount(text_.text);
			text_.transform.localPosition = Vector3.zero;
			
			float test = 0.0f;
						
			//ウィンドウの高さよりもラベルのサイズのほうが小さかった場合
			if(text_.height < window_size.y - 150)
			{
				// Example with window height 600: the limit is 450. A label 90 high stays under
				// it, so the visible area is 110 and the slider is hidden. A label 600 high goes
				// over it, so the area is fixed at 450 and the slider and scroll view are turned
				// on.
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
				test = (float)window_size.y - 150;

				//Sliderとストッパーの表示切り替え
				slider_.gameObject.SetActive(true);
				
				//Sliderとストッパーの動作切り替え、文字の座標初期化
				slider.enabled		= true;
				scrollview.enabled	= true;
			}

			// The clip area takes the text width and the chosen height. Its centre is reset while
			// its size is kept, and clipOffset goes back to zero, so the text always starts
			// scrolled to the top.
			text_panel_.SetRect(0,0,text_.width,test);
			text_panel_.baseClipRegion = new Vector4(0,0,text_panel_.baseClipRegion.z,text_panel_.baseClipRegion.w);
			text_panel_.clipOffset = Vector2.zero;
			text_panel_.transform.localPosition = new Vector3(0,70,0);
			
			//Sliderの操作とオブジェクトの位置調整
			slider_scroll_.height = (int)window_size.y - 150;
			
			// The slider sits 20 units in from the right edge, at the same height as the text
			// panel. For a width of 500 that is x = 230, y = 70.
			slider_.localPosition = new Vector3((int)window_size.x / 2 - 20, text_panel_.transform.localPosition.y, 0);
			//Sliderの初期値、位置の修正
			slider.value = 0;
			
			//ボタンの位置修正
			grid_.transform.localPosition = new Vector3(0, - window_size.y / 2 + 60, 0);
			// Example with a 500×600 window: the button row goes to y = -240 and cellWidth becomes
			// -240. The negative width steps each further child to the left.
			grid_.cellWidth = -(window_size.x / 2 - 10);
			grid_.Reposition();
			
			//エメラルドウインドウの位置修正
			amethyst_trans_.localPosition = new Vector3(grid_.transform.localPosition.x ,grid_.transform.localPosition.y + 80 ,grid_.transform.localPosition.z);
			
			//いくつのエメラルドが使われるかの表示
			amethyst_num_.SetNum(GameSystem.user.item_data.amethyst);
			amethyst_num_.SetDepth(7);

			//最大Ppから使ったPpを引いた数をMathf.CeilToIntで切り上げ
			int	subtraction_result = GameSystem.user.parameter.max_pp - GameSystem.user.parameter.pp;
			// Recovery is the missing PP times the recovery rate, rounded up. With max_pp 50, pp
			// 20 and rate 0.5, it is 30 × 0.5 = 15.
			int	get_pp = Mathf.CeilToInt( 1.0f * subtraction_result * AppGameData.temporary.pp_recovery_rate );

			//回復量が100を超えていた場合
			if(get_pp > 100 || get_pp < 0)
			{
				// Any result above 100, or below 0, is shown as 100. For example, 150 becomes 100.
				get_pp = 100;
			}
			
			amethyst_balloon_num_.SetNum(get_pp);
			
			//確認用
			if(prefab_ == null)
			{
				return;
			}
			//確認用座標移動
			prefab_.transform.localPosition = new Vector3(0,50,0);
		}
		/*===========================================
		閉じる
		===========================================*/
		public void Close()
		{
			// The back key and both delegates are cleared before despawning, so the pooled popup
			// keeps no callbacks from this use.
			android_back_key_.SetSendMessageObject(null,"OnClick");
			ok_button_.SetDelegate(null);
			cancel_button_.SetDelegate(null);
			GameSystem.popup_manager.Despawn(this.transform, PopupManager.PopupID.PpPopup);
		}
		/*===========================================
		文字列の行数取得
		===========================================*/
		private int LineCount(string str)
		{
			// Counts lines by stripping the text from its last newline until none is left past
			// index 0. For example, "a\nb\nc" gives 3, and an empty string gives 1.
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
