/*
 * A list view of card objects for picking a party. On Start it runs Entry, gives each item its
 * depth_offset and then calls that item's Entry, resets the scroll view and disables scrolling.
 * OnClick toggles an item's selection, and AddArcana fills the next empty slot.
 */
using UnityEngine;

namespace Academy
{
    public class BattlePartySelect : ListViewController<ArcanaCardObject>
    {
        /// <summary>
        /// The number of slots filled so far; it is the index of the next slot and the number shown
        /// on a selected item.
        /// </summary>
        int select_arcana_count_;

        // Use this for initialization
        void Start()
        {
            Entry();

            foreach (var item in list)
            {
                item.depth_offset = depth_offset;
                item.Entry();
            }

            ui_scroll_view.ResetPosition();

            ui_scroll_view.enabled = false; // 選択時にスクロールさせる予定がないので
        }

        public void OnClick(ArcanaListSelectObject in_data)
        {
            // The shown number is the current fill count, not the item's own position in the list.
            in_data.Select(!in_data.is_select, select_arcana_count_);
        }

        public void AddArcana()
        {
            // Slots are filled in order with null data and then opened; the count must stay below
            // the list size.
            list[select_arcana_count_].Setup(null);
            list[select_arcana_count_].Open();
            select_arcana_count_++;
        }
    }
}
