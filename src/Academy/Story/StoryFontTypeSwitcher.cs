/*
 * Sets a label's TrueType font from a player preference. Every live instance is kept in a static
 * list, so RefreshAll can reapply the choice after the preference changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Academy.Story
{
    [RequireComponent(typeof(UILabel))]
    public class StoryFontTypeSwitcher : MonoBehaviour
    {
        [SerializeField] private UILabel label_ = null;

        private static List<StoryFontTypeSwitcher> switcher_list_ = new List<StoryFontTypeSwitcher>();
        public static Font gothic_font_ = null;
        public static Font ming_font_ = null;

        private bool refreshed_ = false;

        public void Refresh()
        {
            if (label_ == null)
            {
                label_ = GetComponent<UILabel>();
            }

            bool use_gothic = IsUseGothic();

            // Falls back in order: gothic when selected and assigned, else ming when assigned,
            // else the app's default UI font. For example, gothic selected but unassigned gives
            // ming.
            if (use_gothic && gothic_font_ != null)
            {
                label_.trueTypeFont = gothic_font_;
            }
            else if(ming_font_ != null)
            {
                label_.trueTypeFont = ming_font_;
            }
			else
			{
				label_.trueTypeFont = AppGameData.ui_font;
			}
            refreshed_ = true;
        }

        private void Awake()
        {
            switcher_list_.Add(this);
        }
        private void OnDestroy()
        {
            label_ = null;
            switcher_list_.Remove(this);
        }

        private void Start()
        {
            // Skips the first refresh if RefreshAll already reached this instance before Start.
            if (!refreshed_)
            {
                Refresh();
            }
        }

        public static void RefreshAll()
        {
            foreach (var switcher in switcher_list_)
            {
                switcher.Refresh();
            }
        }

        public static bool IsUseGothic()
        {
            // Only a stored value of 2 selects gothic; a missing key reads as 1.
            return PlayerPrefs.GetInt("FONT", 1) == 2;
        }
    }
}
