/*
 * Runs the button's delegate on click, then closes the Popup it belongs to.
 */
using UnityEngine;

namespace Academy.Popup
{
    public class PopupButton : Academy.UI.ButtonTemplate
    {
        [SerializeField]
        private Popup popup_;

        public override void Click()
        {
            CallDelegate();
            popup_.Close();
        }
    }
}
