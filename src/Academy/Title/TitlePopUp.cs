/*
 * Two-button confirmation popup. SetData shows it with a message, stores the OK and cancel
 * callbacks and points the Android back key at the cancel button. Both buttons call PushButton,
 * with flag 1 for OK and 0 for cancel. PushButton hides the popup, pops one button layer and
 * detaches the back key before running the matching callback.
 */
using UnityEngine;

namespace Academy.Title{
	public class TitlePopUp : MonoBehaviour {
    
        #region PrivateVariables

        [SerializeField]
        private Academy.UI.ButtonTemplate        ok_button_;
		[SerializeField]
        private Academy.UI.ButtonTemplate        cancel_button_;
        [SerializeField]
        private UILabel                 main_text_;
        [SerializeField]
        private AndroidBackKey          android_back_key_;


        private Academy.UI.ButtonTemplate.DelegateFlag ok_method_;

        private Academy.UI.ButtonTemplate.DelegateFlag cancel_method_;

        #endregion

        /// <summary>
        /// PushButton later calls BackLayer, so a caller pairs this with a NextLayer, as TitleState
        /// does before showing the warning.
        /// </summary>
        public void SetData(string text, Academy.UI.ButtonTemplate.DelegateFlag ok_method, Academy.UI.ButtonTemplate.DelegateFlag cancel_method)
        {
            gameObject.SetActive(true);
            main_text_.text = text;
            
            cancel_method_ = cancel_method;
            ok_method_ = ok_method;

            // キャンセルボタンはフラグを0で
            cancel_button_.SetDelegate(PushButton);
            cancel_button_.return_flag = 0;
            
            // オークボタンはフラグを1で
            ok_button_.SetDelegate(PushButton);
            ok_button_.return_flag = 1;

            // バックキー用
            android_back_key_.SetSendMessageObject(cancel_button_.gameObject, "OnClick");
        }

        private void PushButton(int flag)
        {
            GameSystem.button_controller.BackLayer();
            gameObject.SetActive(false);
            android_back_key_.SetSendMessageObject(null, "OnClick");

            // A flag other than 0 or 1 runs no callback. The callback for the chosen flag is
            // invoked without a null check, so it must have been supplied.
            if (flag == 0)
            {
                cancel_method_(flag);
            }

            if (flag == 1)
            {
                ok_method_(flag);
            }
        }

        /// <summary>
        /// Delegates are cleared on destroy so the buttons no longer hold callbacks into this popup
        /// or its owner.
        /// </summary>
        private void OnDestroy()
        {
            if (ok_button_ != null)
            {
                ok_button_.DelegateClear();
                ok_button_ = null;
            }

            if (cancel_button_ != null)
            {
                cancel_button_.DelegateClear();
                cancel_button_ = null;
            }

            ok_method_ = null;
            cancel_method_ = null;
        }

    }
}
