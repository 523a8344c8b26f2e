/*
 * Checks the player's registered birth year and month with the server, then opens the store price
 * list or first asks for a birth date. AmethystMenuActive stores the caller's callback and panel
 * layering and starts GetBirthApi. GetBirthApi turns the response into an error code and picks the
 * next screen. Error popups either retry the request or finish the flow through ListCloseButton.
 * ListCloseButton closes the store and notifies the caller.
 */
using UnityEngine;
using System.Collections;
using Academy;
using Academy.Shop;
using API;
using PathologicalGames;

namespace Academy.Popup
{
    public class AmethystBuyMenuPop : MonoBehaviour {

        /// <summary>
        /// Shows the birth registration popup when the server response has no birth year and month.
        /// </summary>
        [SerializeField]
        private AccountingAgePopup accounting_age_;

        [System.Serializable]
        class AmethystListParam
        {
            public UIPanel menu_panel_;
        }
        [SerializeField]
        private AmethystListParam list_param_ = new AmethystListParam();

        /// <summary>
        /// The caller's completion callback. ListCloseButton invokes it with 0 and then clears it,
        /// so it fires at most once each time the menu is opened.
        /// </summary>
        private Academy.UI.ButtonTemplate.DelegateFlag end_delegate_;

        /// <summary>
        /// ポップアップを表示します
        /// </summary>
        public void AmethystMenuActive(int panel_depth = 0,Academy.UI.ButtonTemplate.DelegateFlag end_delegate = null,int sort_order = 0)
        {
            //表示ポップアップを個別で指定出来るようにしてしまう為、Academy.UI.ButtonTemplateにDelegateをしない
            end_delegate_ = end_delegate;
            // The store list reuses this depth and sorting order. The birth popup uses the same
            // sorting order and a depth one higher.
            list_param_.menu_panel_.depth = panel_depth;
            list_param_.menu_panel_.sortingOrder = sort_order;
            StartCoroutine(GetBirthApi());
        }
        private IEnumerator GetBirthApi()
        {
            //APIキットを引数に指定しOpen
            var api = new API.BridgeGetBirthAPI(this);
            // The loading icon and an extra button layer stay in place only while the request
            // runs, and are removed before the result is examined.
            GameSystem.scene_manager.ActiveLoadingIcon(true);
            GameSystem.button_controller.NextLayer();
            yield return StartCoroutine(api.RequestToPost());
            GameSystem.button_controller.BackLayer();
            GameSystem.scene_manager.ActiveLoadingIcon(false);

            // A response body's code takes priority over error data. With neither, -1 stands for a
            // failed request.
            int error_code = 0;
            //通信を抜けてきたのでエラー解析
            if (api == null)
            {
                error_code = -1;
            }
            else if (api.data != null)
            {
                error_code = api.data.code;
            }
            else if (api.error_data != null)
            {
                error_code = api.error_data.code;
            }
            else
            {
                error_code = -1;
            }

            if (error_code == 0)
            {
                if (api.data.birthYearMonth == null)
                {
                    //誕生日未登録
                    accounting_age_.SetBirthPopupActive(list_param_.menu_panel_.depth + 1, end_delegate_, SetBirthFinish, list_param_.menu_panel_.sortingOrder,false);
                }
                else
                {
                    //値段のリストを表示
                    GameSystem.store_manager.Open(true, ListCloseButton, list_param_.menu_panel_.depth, list_param_.menu_panel_.sortingOrder , false);
                }
            }
            else if (error_code == -1)
            {
                // For -1 the popup's button runs ErrorPopButton, which starts this coroutine again
                // to retry the request.
                API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, ErrorPopButton, 100);
            }
            else
            {
                // Any other nonzero code ends through ListCloseButton, which closes the store and
                // notifies the caller as if the list had been closed.
                API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, ListCloseButton, 100);
            }
        }
        /// <summary>
        /// アメジスト購入リストポップアップを表示
        /// </summary>
        /// <param name="flag"></param>
        private void SetBirthFinish(int flag)
        {
            // Reached after birth registration, so the store opens at the menu's own depth and
            // sorting order.
            GameSystem.store_manager.Open(true, ListCloseButton, list_param_.menu_panel_.depth, list_param_.menu_panel_.sortingOrder , false);
        }

        /// <summary>
        /// ポップアップを表示し直す
        /// </summary>
        /// <param name="flag"></param>
        private void ErrorPopButton(int flag)
        {
            StartCoroutine(GetBirthApi());
        }

        /// <summary>
        /// 次の画面へ
        /// </summary>
        /// <param name="flag"></param>
        private void ListCloseButton(int flag)
        {
            GameSystem.store_manager.Close();
            if (end_delegate_ != null)
            {
                end_delegate_(0);
                end_delegate_ = null;
            }
        }
    }
}
