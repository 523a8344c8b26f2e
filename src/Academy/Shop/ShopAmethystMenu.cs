/*
 * Drives the amethyst purchase menu of the shop. Showing it first asks the server for the player's
 * stored birth year and month, then either opens the birth-date popup or goes straight to the
 * store view. If that request fails, a popup appears whose button either retries the request or
 * returns to the shop main menu. Each way out of the purchase view closes the store, resets button
 * state, shows the main menu again, and fires call_end_delegate_ once before clearing it.
 * Initialize must run first, since every exit uses the ShopManager it stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy.UI;
using API;
using AppPurchase;

namespace Academy.Shop
{
	/// <summary>
	/// ショップのアメジスト購入メニュー.
	/// </summary>
	public class ShopAmethystMenu : MonoBehaviour
	{
		/// <summary>
		/// 誕生日管理クラス.
		/// </summary>
		[SerializeField]
		private AccountingAgePopup accounting_age_;

		/// <summary>
		/// 表示させているデータトランスフォーム一覧.
		/// </summary>
		private List<UnityEngine.Transform> amethyst_data_trans_list_ = new List<UnityEngine.Transform>();

		/// <summary>
		/// Optional callback set through SetBackButtonDelegate. It is invoked with 0 when the user
		/// leaves the purchase view and is then set to null, so it runs at most once per
		/// registration.
		/// </summary>
		private ButtonTemplate.DelegateFlag call_end_delegate_;

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize(ShopManager manager)
		{
			manager_ = manager;
			GameSystem.header.SetBackButton( BackButton, 0 );
		}

		/// <summary>
		/// アメジストメニュー表示.
		/// </summary>
		public void AmethystMenuView( ButtonTemplate.DelegateFlag end_delegate = null )
		{
			//原石ショップはサーバーから取ってくる誕生日をみて表示させるかをきめる
			StartCoroutine(GetBirthApi());
		}

		public void SetBackButtonDelegate(ButtonTemplate.DelegateFlag set_back_delegate)
		{
			call_end_delegate_ = set_back_delegate;
		}

		/// <summary>
		/// Requests the birth data behind a loading icon and a new button layer. It then reduces
		/// the response to one code: the data's code, else error_data's code, else -1.
		/// </summary>
		private IEnumerator GetBirthApi()
		{

			BridgeGetBirthAPI api = new BridgeGetBirthAPI(this);

			GameSystem.scene_manager.ActiveLoadingIcon(true);
			// This pushed layer is popped on success before the birth check, or in ErrorPopButton
			// before a retry.
			GameSystem.button_controller.NextLayer();
			yield return StartCoroutine(api.RequestToPost());
			
			GameSystem.scene_manager.ActiveLoadingIcon(false);
			
			int error_code = 0;
			if(api == null)
			{
				error_code = -1;
			}
			else if(api.data != null)
			{
				error_code = api.data.code;
			}
			else if(api.error_data != null)
			{
				error_code = api.error_data.code;
			}
			else
			{
				error_code = -1;
			}
		
			//正規の流れで0になれば
			if(error_code == 0)
			{
				GameSystem.button_controller.BackLayer();
				//生年月日入力必要
				if(api.data.birthYearMonth == null)
					accounting_age_.SetBirthPopupActive(20, (int in_flag) => {
						//終了処理
						GameSystem.button_controller.BackLayer();
						
						// Same exit steps as BackButton, but without the header back animation or
						// the teacher's speech, and the caller's callback runs at once.
						GameSystem.store_manager.InfometionClose();
						GameSystem.store_manager.Close();
						GameSystem.button_controller.ResetButtonFlagAll();
						
						//キャスオメニュー表示
						manager_.shop_main_menu.MenuBaseActive(true);
						manager_.shop_main_menu.MainMenuView();
						
						GameSystem.header.PrintButtonActive(true);
						GameSystem.header.PageTitleIdSet(Academy.Header.Header.PageTitle.Shop);
						//call_end_delegate_.call_back_methodが入ってきたら実行して最後にnullにする
						if(call_end_delegate_ != null) {
							call_end_delegate_(0);
							call_end_delegate_ = null;
						}
					}, SetBirthFinish, 0, true);
				else 
				{
					//生年月日入力必要なし
					GameSystem.header.BackButtonAnimation(true, null);
					GameSystem.header.PrintButtonActive(false);
					// AmethystListError ignores a null string. After its error popup closes,
					// AmethystListErrorEnd clears this hook again.
					GameSystem.store_manager.end_product_ = AmethystListError;
					// SetBirthFinish opens the store with these same arguments once the birth date
					// has been entered.
					GameSystem.store_manager.Open(false, BackButton, 600, 0, true);
				}
			}
			else if(error_code == -1)
			{
				//通常通信エラー
				ErrorCodeList.ErrorCodePopup(error_code, 100, null, ErrorPopButton, 100, null);
			}
			else
			{
				// Any error code other than 0 and -1 ends in PushErrorEnd, which leaves the menu
				// instead of retrying.
				ErrorCodeList.ErrorCodePopup(error_code, 100, null, PushErrorEnd, 100, null);
			}
		}
		
		private void AmethystListError(string error)
		{
			if( error == null )
			{
				return;
			}
			
			ErrorCodeList.ErrorCodePopup(-1, 550, null, AmethystListErrorEnd, 100, null);
		}
		
		private void AmethystListErrorEnd(int flag)
		{
			GameSystem.store_manager.end_product_ = null;
		}
		
		private void ErrorPopButton(int flag)
		{
			//もう一度通信する
			GameSystem.button_controller.BackLayer();
			// Retry restarts the request coroutine from the top, which pushes a fresh button layer
			// after the one popped above.
			StartCoroutine(GetBirthApi());
		}
		
		private void PushErrorEnd(int flag)
		{
			StartCoroutine(ErrorEnd());
		}
		
		private IEnumerator ErrorEnd()
		{
			// Waits one frame, so BackButton runs after the error popup's button handler has
			// returned.
			yield return true;
			BackButton(0);
		}

		/// <summary>
		/// 誕生日入力が終わった.
		/// </summary>
		private void SetBirthFinish(int flag)
		{
			//終了
			GameSystem.header.PrintButtonActive(false);
			//戻りを書き換える
			GameSystem.header.SetBackButton(
				(int in_flag)=>
				{
					// After birth entry, the header's back action becomes this lambda. It repeats
					// BackButton's steps except for the teacher animation and speech.
					GameSystem.header.BackButtonAnimation(false, BackButtonAnimationEnd);
					GameSystem.button_controller.BackLayer();
					GameSystem.store_manager.InfometionClose();
					GameSystem.store_manager.Close();
					GameSystem.button_controller.ResetButtonFlagAll();

					//キャスオメニュー表示
					manager_.shop_main_menu.MenuBaseActive(true);
					manager_.shop_main_menu.MainMenuView();
					
					GameSystem.header.PrintButtonActive(true);
					GameSystem.header.PageTitleIdSet(Academy.Header.Header.PageTitle.Shop);

					//call_end_delegate_.call_back_methodが入ってきたら実行して最後にnullにする
					if(call_end_delegate_ != null) {
						call_end_delegate_(0);
						call_end_delegate_ = null;
					}
				}
				, 0 );
			
			//戻るを開く
			GameSystem.header.BackButtonAnimation(true, null);
			GameSystem.store_manager.Open(false, BackButton, 600, 0, true);
		}

		/// <summary>
		/// Returns to the shop main menu. It hides the back button, pops a layer, closes the store
		/// views and restores the header and title. It then plays teacher animation 1, and only
		/// when that animation ends does it show a speech line and fire call_end_delegate_.
		/// </summary>
		public void BackButton(int flag)
		{
			GameSystem.header.BackButtonAnimation(false, BackButtonAnimationEnd);
			GameSystem.button_controller.BackLayer();

			GameSystem.store_manager.InfometionClose();
			GameSystem.store_manager.Close();
			GameSystem.button_controller.ResetButtonFlagAll();

			//キャスオメニュー表示
			manager_.shop_main_menu.MenuBaseActive(true);
			manager_.shop_main_menu.MainMenuView();

			GameSystem.header.PrintButtonActive(true);
			GameSystem.header.PageTitleIdSet(Academy.Header.Header.PageTitle.Shop);

			// 吐き台詞
			System.Action end_action = () =>
			{
				manager_.shop_teacher.speech_balloon.Open( GameTextBank.GameTextList.GetTable("Shop", "SHOP_CAITLYN_TEXT_04").text, 255, 150, null );

				//call_end_delegate_.call_back_methodが入ってきたら実行して最後にnullにする
				if(call_end_delegate_ != null) {
					call_end_delegate_(0);
					call_end_delegate_ = null;
				}
			};

			// お帰り時のキャスオ
			manager_.shop_teacher.StartAnimation( 1, end_action );
		}

		/// <summary>
		/// Completion callback for the header back animation; it does nothing.
		/// </summary>
		private void BackButtonAnimationEnd()
		{
		}

		/// <summary>
		/// Set only by Initialize; all the exit paths dereference it.
		/// </summary>
		private ShopManager manager_
		{
			get;
			set;
		}
	}
}
