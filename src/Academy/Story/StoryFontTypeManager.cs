/*
 * Publishes its two inspector-assigned fonts to StoryFontTypeSwitcher's shared static fields on
 * Awake, so switchers refreshed later can use them. Refresh reapplies the font choice to every
 * live switcher.
 */
using UnityEngine;

namespace Academy.Story
{
    public class StoryFontTypeManager : MonoBehaviour
    {
        [SerializeField] private Font gothic_font_ = null;
        [SerializeField] private Font ming_font_ = null;

        public void Refresh()
        {
            StoryFontTypeSwitcher.RefreshAll();
        }

        private void Awake()
        {
            StoryFontTypeSwitcher.gothic_font_ = gothic_font_;
            StoryFontTypeSwitcher.ming_font_ = ming_font_;
        }
        private void OnDestroy()
        {
            gothic_font_ = null;
            ming_font_ = null;
        }
    }
}
