/*
 * ArcanaList is a list view of ArcanaListSelectObject items. On Start it runs its own Entry, gives
 * each item its depth_offset and then calls that item's Entry, and resets the scroll view.
 * ArcanaListSelectObject adds a number sprite to a card object; the sprite is hidden in Entry and
 * changed to show a number by Select.
 */
using System;
using UnityEngine;

namespace Academy
{
    public class ArcanaList : ListViewController<ArcanaListSelectObject>
    {
        // Use this for initialization
        void Start()
        {
            Entry();

            foreach (var item in list)
            {
                // Each item receives the list's depth_offset before its own Entry runs.
                item.depth_offset = depth_offset;
                item.Entry();
            }

            // The scroll view is reset only after every item has run Entry.
            ui_scroll_view.ResetPosition();
        }
    }

    public class ArcanaListSelectObject : ArcanaCardObject
    {
        [SerializeField]
        private UISprite select_number_sprite_;

        [SerializeField]
        private bool is_select_;

        private UIButton button_;

        // 自分が選択されているか
        public bool is_select { get { return is_select_; } }
        // ボタン
        public UIButton button { get { return button_; } }

        // 一番最初に呼ばれる。
        // 参照型のオブジェクトの場合、nullになっている場合があるので、使用する前に確認すること。
        public override void Entry()
        {
            base.Entry();
            // The number sprite starts hidden, is drawn five depth steps above the object's
            // offset, and is resized to its pixel size.
            select_number_sprite_.enabled = false;
            select_number_sprite_.depth = DepthOffset(5);
            select_number_sprite_.MakePixelPerfect();
        }

        public void Select(bool in_select, int in_number)
        {
            is_select_ = in_select;
            // The text after the last underscore is replaced by the two-digit number, so "a_b_07"
            // with in_number 3 becomes "a_b_03". The name must contain an underscore, because
            // otherwise LastIndexOf returns -1 and Substring throws.
            select_number_sprite_.spriteName = select_number_sprite_.spriteName.Substring(0, select_number_sprite_.spriteName.LastIndexOf("_")) + string.Format("_{0:00}", in_number);
            // The sprite is visible only while the object is selected; the number is updated in
            // either case.
            select_number_sprite_.enabled = is_select_;
        }
    }
}
