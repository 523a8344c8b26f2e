/*
 * Wraps a profile editing window. It exposes the label and the edit, cancel and OK buttons so
 * another component can wire them, opens and closes the window by playing a scale animation with
 * the caller's callback, and starts on-screen text entry.
 */
using UnityEngine;
using Academy.Common;


namespace Academy
{
    public class ProfileEdit : MonoBehaviour
    {
        [SerializeField]
        private UILabel profile_label_;

        [SerializeField]
        private UI.DecisionButton edit_button_;
        [SerializeField]
        private UI.DecisionButton cancel_button_;
        [SerializeField]
        private UI.DecisionButton ok_button_;

        [SerializeField]
        private InputKeyBoard keyboard_;

        [SerializeField]
        private ScaleCurveAnimation scale_animation_;

        public UI.DecisionButton edit_button { get { return this.edit_button_; } }
        public UI.DecisionButton cancel_button { get { return this.cancel_button_; } }
        public UI.DecisionButton ok_button { get { return this.ok_button_; } }

        public UILabel profile_label { get { return this.profile_label_; } }


        /// <summary>
        /// Hands in_end to the scale animation's open action; the window does nothing else itself.
        /// </summary>
        public void OpenProfileEditWindow(System.Action in_end)
        {
            this.scale_animation_.PlayScaleAimation((int)ScaleCurveAnimation.Action.kOpen, in_end);
        }

        public void CloseProfileEditWindow(System.Action in_end)
        {
            this.scale_animation_.PlayScaleAimation((int)ScaleCurveAnimation.Action.kClose, in_end);
        }

        /// <summary>
        /// Removes the handlers from all three buttons; OnDestroy also calls it.
        /// </summary>
        public void DelegateClear()
        {
            this.edit_button_.SetDelegate(null);
            this.cancel_button_.SetDelegate(null);
            this.ok_button_.SetDelegate(null);
        }

        /// <summary>
        /// Single-line entry on the default keyboard without autocorrection. in_message becomes the
        /// keyboard's message text and in_result receives the outcome.
        /// </summary>
        public void StartInputKeyBoard(string in_message, InputKeyBoard.DelegateResult in_result)
        {
            InputKeyBoard.InputKeyBoardData data = new InputKeyBoard.InputKeyBoardData();
            data.messge_text_ = in_message;
            data.multiline_ = false;
            data.autocorrection_ = false;
            data.keyboard_type_ = TouchScreenKeyboardType.Default;

            this.keyboard_.InputStart(data, in_result);
        }

        /// <summary>
        /// Clears the button delegates before dropping the references.
        /// </summary>
        private void OnDestroy()
        {
            this.DelegateClear();
            this.profile_label_ = null;
            this.edit_button_ = null;
            this.cancel_button_ = null;
            this.ok_button_ = null;
            this.keyboard_ = null;
            this.scale_animation_ = null;
        }
    }

}
