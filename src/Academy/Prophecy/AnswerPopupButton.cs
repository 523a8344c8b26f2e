/*
 * Popup button that, when clicked, sends the configured message name to the popup base object, so
 * any method of that name on the object's components handles it.
 */
using UnityEngine;

namespace Academy.Prophecy
{
    /// <summary>
    /// ポップアップ内のボタン処理
    /// </summary>
    public class AnswerPopupButton : UI.ButtonTemplate
    {
        [SerializeField]
        private GameObject popup_base_object_ = null;           //!< メッセージを送る大本
        [SerializeField]
        private string send_message_ = null;                    //!< 呼び出されるメッセージ
        
        #region ButtonTemplate Class Function
        public override void Click()
        {
            // ポップアップの親へメッセージを送る
            popup_base_object_.gameObject.SendMessage(send_message_);
        }
        #endregion ButtonTemplate Class Function
    }
}
