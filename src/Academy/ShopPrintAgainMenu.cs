/*
 * Drives the popup that offers to reissue the daily print in the shop. It picks the teacher's
 * speech text and the yes/no button sprites and handlers from whether all daily print stamps are
 * cleared, then shows the popup. Pressing the print button checks the user's amethyst against 250.
 * With enough, it hides the popup, returns to the main menu and posts a print recovery request;
 * otherwise it opens the shop's no-amethyst popup. Handlers are rewired with SetDelegate at each
 * step, and the Android back key is pointed at the no button while the popup is open. Initialize
 * must run first, since every path reads manager_.
 */
using UnityEngine;
using System.Collections;
using Academy.UI;
using Academy.Sound;

namespace Academy
{
	namespace Shop
	{

		public class ShopPrintAgainMenu : MonoBehaviour
		{
			/// <summary>
			/// Inspector-assigned popup parts. The two sprites are the yes and no buttons' images,
			/// which switch between plain yes/no art and print/cancel art depending on the popup
			/// stage.
			/// </summary>
			[System.Serializable]
			private class PrintAgainObj
			{
				public GameObject base_object_ = null;
				public ButtonTemplate yes_button_ = null;
				public ButtonTemplate no_button_ = null;
				public UISprite yes_button_sprite_ = null;
				public UISprite no_button_sprite_ = null;
			};

			[System.Serializable]
			private struct BinderFile
			{
				public string tag_;//名前
				public Common.SetBinderTexture binder_;//バイナリ
			}

			[SerializeField]
			private PrintAgainObj print_again_obj_ = new PrintAgainObj();

			[SerializeField]
			private AndroidBackKey android_back_key_ = null;

			/// <summary>
			/// Set by Initialize. It supplies the text bank scene name, the teacher, the main menu
			/// and the popups that every handler uses.
			/// </summary>
			private ShopManager manager_ = null;

			public void Initialize(ShopManager manager)
			{
				manager_ = manager;
			}

			/// <summary>
			/// 日替わりプリント再発行のポップウィンドウ表示
			/// </summary>
			/// <param name="active">Active.</param>
			public void PrintPopViewActive(bool active)
			{
				if(active == true)
				{
					// Starts at 500 and becomes 545 when all stamps are cleared. It is passed as
					// the second argument of the speech balloon's Open.
					int height = 500;
					string text = string.Empty;
					if(GameSystem.daily_print.StampAllCrear() == true)
					{
						GameTextBank.TextTable text_tabel	= GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "SHOP_CAITLYN_TEXT_06");
						// The 250 inserted into the text is the same amethyst amount that
						// PrintAgainButton requires.
						text	= string.Format(text_tabel.text, 250);
						height	= 545;
					}
					else
					{
						GameTextBank.TextTable text_tabel	= GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "SHOP_CAITLYN_TEXT_07");
						text	= string.Format(text_tabel.text);
					}
					// The buttons are configured before the popup object is activated at the end
					// of this method, so it appears with the right sprites and handlers.
					PrintAgainDataSet();
					manager_.shop_teacher.speech_balloon.Open(text, height, 150);
					manager_.shop_teacher.StartAnimation(1, () => {});
				}
				else
				{
					// Closing restores the plain yes/no sprites, so every close leaves the same
					// state; PrintAgainDataSet overwrites them on the next open.
					GameSystem.header.BackButtonLayerReset();
					print_again_obj_.yes_button_sprite_.spriteName	= "yes";
					print_again_obj_.no_button_sprite_.spriteName	= "no";
					print_again_obj_.yes_button_sprite_.MakePixelPerfect();
					print_again_obj_.no_button_sprite_.MakePixelPerfect();
				}
				print_again_obj_.base_object_.SetActive(active);
			}

			/// <summary>
			/// 日替わりプリント再発行データをセット
			/// </summary>
			private void PrintAgainDataSet()
			{
				if(GameSystem.daily_print.StampAllCrear() == true)
				{
					print_again_obj_.yes_button_sprite_.spriteName	= "shop_printbtn";
					print_again_obj_.no_button_sprite_.spriteName	= "shop_btncancel_01";
					print_again_obj_.yes_button_.SetDelegate(PrintAgainButton);
					print_again_obj_.no_button_.SetDelegate(PrintAgainCancelButton);
					// The back key sends OnClick to the no button, so pressing back acts as
					// cancel.
					android_back_key_.SetSendMessageObject(print_again_obj_.no_button_.gameObject, "OnClick");
				}
				else
				{
					print_again_obj_.yes_button_sprite_.spriteName	= "yes";
					print_again_obj_.no_button_sprite_.spriteName	= "no";
					// When not all stamps are cleared, yes leads to a second prompt in
					// PrintNotAchievedRepeat instead of going straight to the purchase.
					print_again_obj_.yes_button_.SetDelegate(PrintNotAchievedRepeat);
					print_again_obj_.no_button_.SetDelegate(PrintAgainCancelButton);
					android_back_key_.SetSendMessageObject(print_again_obj_.no_button_.gameObject, "OnClick");
				}
				print_again_obj_.yes_button_sprite_.MakePixelPerfect();
				print_again_obj_.no_button_sprite_.MakePixelPerfect();
			}

			/// <summary>
			/// Second stage for users who have not cleared every stamp. It switches to print/cancel
			/// art, shows the confirmation text with 250 and rewires yes to PrintAgainButton while
			/// the popup stays open. The back key still targets the no button.
			/// </summary>
			private void PrintNotAchievedRepeat(int flag)
			{
				print_again_obj_.yes_button_sprite_.spriteName	= "shop_printbtn";
				print_again_obj_.no_button_sprite_.spriteName	= "shop_btncancel_01";

				GameTextBank.TextTable text_tabel	= GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "SHOP_CAITLYN_TEXT_08");
				manager_.shop_teacher.speech_balloon.Open(string.Format(text_tabel.text, 250), 560, 150);
				print_again_obj_.yes_button_.SetDelegate(PrintAgainButton);
				print_again_obj_.no_button_.SetDelegate(PrintAgainCancelButton);
				print_again_obj_.yes_button_sprite_.MakePixelPerfect();
				print_again_obj_.no_button_sprite_.MakePixelPerfect();
			}

			/// <summary>
			/// 再発行プリントボタンが押された時のメソッド
			/// </summary>
			/// <param name="flag">Flag.</param>
			private void PrintAgainButton(int flag)
			{
				// Example: with 300 amethyst the reissue starts, while with 200 the no-amethyst
				// popup opens and nothing is posted. The back key is cleared first so it cannot
				// trigger cancel during the request.
				if(GameSystem.user.item_data.amethyst >= 250)
				{
					android_back_key_.SetSendMessageObject(null, "OnClick");
					StartCoroutine(PrintAgainSet());
				}
				else
				{
					// Button flags are reset and a new button layer is pushed so the no-amethyst
					// popup takes input over the shop behind it. A black backdrop is faded in
					// under it.
					GameSystem.button_controller.ResetButtonFlagAll();
					GameSystem.button_controller.NextLayer();
					manager_.non_amethyst_pop.ActivePopView(true, NonAmethystEnd, AmethystBuySelect);
					manager_.amethyst_menu.SetBackButtonDelegate(NonAmethystEnd);
					android_back_key_.SetSendMessageObject(manager_.non_amethyst_pop.non_button_obj, "OnClick");
					GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 4, 0.7f, 0);
				}
			}

			/// <summary>
			/// Runs when the no-amethyst popup is dismissed. It hides the main menu base, removes
			/// the black backdrop and reopens the reissue popup so the user can choose again.
			/// </summary>
			private void NonAmethystEnd(int flag)
			{
				manager_.shop_main_menu.MenuBaseActive(false);
				manager_.print_again_menu.PrintPopViewActive(true);
				GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
				GameSystem.button_controller.ResetButtonFlagAll();
				PrintPopViewActive(true);
			}

			private void AmethystBuySelect (int flag)
			{
				PrintPopViewActive(false);
			}

			/// <summary>
			/// プリント再発行を購入した場合の受け取り処理を開始するメソッド
			/// </summary>
			private IEnumerator PrintAgainSet()
			{
				// The popup is closed and the main menu restored before the request starts, so the
				// menu sits behind the loading icon.
				PrintPopViewActive(false);
				manager_.shop_main_menu.MenuBaseActive(true);
				manager_.shop_main_menu.MainMenuView();
				yield return StartCoroutine(PrintRecoveryApi());
			}

			/// <summary>
			/// プリント情報をサーバーから取得するメソッド
			/// </summary>
			private IEnumerator PrintRecoveryApi()
			{
				GameSystem.button_controller.NextLayer();	//通信中は操作不能に
				GameSystem.scene_manager.ActiveLoadingIcon(true);	//通信中はローディング

				// The PostParam is sent with its default values. RequestToPost runs as a nested
				// coroutine, so the code below waits for the response.
				API.PrintRecoveryAPI print_api = new API.PrintRecoveryAPI(this);
				API.PrintRecoveryAPI.PostParam param = new API.PrintRecoveryAPI.PostParam();
				print_api.SetPostParam(param);
				yield return StartCoroutine(print_api.RequestToPost());

				// The loading icon and button layer are undone before the result is checked, so
				// they are released on success and on failure alike.
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				GameSystem.button_controller.BackLayer();

				// Success needs both a response object and code 0; anything else goes to the error
				// popup.
				if(print_api.data != null && print_api.data.code == 0)
				{//プリント情報の取得に成功した

					GameTextBank.TextTable text_tabel = GameTextBank.GameTextList.GetTable("Shop", "SHOP_CAITLYN_TEXT_04");
					manager_.shop_teacher.speech_balloon.Open(text_tabel.text, 255, 150);
					// A new button layer is pushed while ResetPrintAgain and then OpenPrint run,
					// one after the other.
					GameSystem.button_controller.NextLayer();
					yield return StartCoroutine(GameSystem.daily_print.ResetPrintAgain());
					yield return StartCoroutine(GameSystem.daily_print.OpenPrint(true));
				}
				else
				{//プリント情報の取得に失敗した
					GameSystem.fade_controller.FadeOn(0, 0.5f, default(Color));
					// Closing the error popup calls ClosePrintRecoveryConnectErrorPopup, which
					// fades out and calls PrintAgainButton again, so the amethyst check and the
					// request are both retried.
					API.ErrorCodeList.ErrorCodePopup(print_api.error_data.code, 100, null, ClosePrintRecoveryConnectErrorPopup, 100);
					yield break;
				}
			}

			/// <summary>
			/// 再発行プリントのキャンセルボタンが押された時のメソッド
			/// </summary>
			/// <param name="flag">Flag.</param>
			private void PrintAgainCancelButton(int flag)
			{
				GameTextBank.TextTable text_tabel = GameTextBank.GameTextList.GetTable("Shop", "SHOP_CAITLYN_TEXT_04");
				manager_.shop_teacher.speech_balloon.Open(text_tabel.text, 255, 150);

				//戻るキーのセットを消す
				android_back_key_.SetSendMessageObject(null, "OnClick");

				PrintPopViewActive(false);
				manager_.shop_main_menu.MenuBaseActive(true);
				manager_.shop_main_menu.MainMenuView();
			}

			private void ClosePrintRecoveryConnectErrorPopup(int in_code)
			{//プリント情報の取得に失敗した警告ポップの閉じるボタン
				GameSystem.fade_controller.FadeOff();
				PrintAgainButton(0);
			}

			/// <summary>
			/// Button delegates are cleared before the references are released, so the buttons keep
			/// no callbacks into this destroyed component.
			/// </summary>
			private void OnDestroy()
			{
				print_again_obj_.base_object_ = null;
				print_again_obj_.yes_button_.DelegateClear();
				print_again_obj_.no_button_.DelegateClear();
				print_again_obj_.yes_button_ = null;
				print_again_obj_.no_button_ = null;
				print_again_obj_.yes_button_sprite_ = null;
				print_again_obj_.no_button_sprite_ = null;
				print_again_obj_ = null;
				android_back_key_ = null;
				manager_ = null;
			}
		};
	}
}
