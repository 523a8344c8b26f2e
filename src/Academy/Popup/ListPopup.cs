/*
 * Shows a pooled popup with a title, a scrollable list text and a footer, closed by a single ok
 * button. PopupSetData fills the labels and wires the button. OkButtonDelegate calls the caller's
 * callback and then Close, which returns the popup to the pool under PopupID.ListPopup.
 */
using UnityEngine;

namespace Academy.Popup
{
    /// <summary>
    /// リスト表示ポップアップ
    /// </summary>
    public class ListPopup : MonoBehaviour
    {
        [SerializeField]
        private UILabel title_text_;

        [SerializeField]
        private UILabel list_text_;

        [SerializeField]
        private UILabel footer_text_;

        [SerializeField]
        private Academy.UI.ButtonTemplate ok_button_;

        [SerializeField]
        private BoxCollider list_text_collider_;

        [SerializeField]
        private UIScrollView list_scroll_view_;

        Academy.UI.ButtonTemplate.DelegateFlag ok_button_delegate_;
        

        public void PopupSetData(string title_text = null, string list_text = null, string footer_text = null, Academy.UI.ButtonTemplate.DelegateFlag ok_method = null){
            title_text_.text = title_text;
            title_text_.MakePixelPerfect();
            list_text_.text = list_text;
            list_text_.MakePixelPerfect();
            footer_text_.text = footer_text;
            footer_text_.MakePixelPerfect();
            ok_button_delegate_ = ok_method;
            ok_button_.SetDelegate(OkButtonDelegate);
            // The width is fixed at 500 and the height follows the label, so the collider covers
            // the whole text however many lines it has.
            list_text_collider_.size = new Vector3(500f ,(float)list_text_.height,  1f);
            // Scrolls the list back to its start for each new set of data.
            list_scroll_view_.ResetPosition();
            ok_button_.ui_sprite.MakePixelPerfect();
        }

        public void Close()
        {
            ok_button_delegate_ = null;
            GameSystem.popup_manager.Despawn(this.transform, PopupManager.PopupID.ListPopup);
        }

        /// <summary>
        /// Always sends 0 to the caller's callback, and closes the popup even when no callback was
        /// given.
        /// </summary>
        void OkButtonDelegate(int flag)
        {
            if (ok_button_delegate_ != null)
            {
                ok_button_delegate_(0);
            }
            Close();
        }

        void OnDestory()
        {

            title_text_ = null;
            list_text_ = null;
            footer_text_ = null;
            ok_button_ = null;
            list_text_collider_ = null;
            list_scroll_view_ = null;
            ok_button_delegate_ = null;
        }
    }
}
