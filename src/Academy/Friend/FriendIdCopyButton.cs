/*
 * Copies the text passed to Push onto the clipboard through one ClipBoard instance per component.
 */
using UnityEngine;
using Academy.UI;

namespace Academy.Friend
{
    public class FriendIdCopyButton : MonoBehaviour
    {
        private ClipBoard clip_board_ = new ClipBoard();

        public void Push(string in_text)
        {
            this.clip_board_.ExportString(in_text);
        }
        
    }
}
