/*
 * Shows or hides a count badge based on the number in its label, and dims it when inactive.
 * SetActiveTabBach decides the badge's visibility and styling, and SetActive switches the whole
 * GameObject on or off.
 */
using UnityEngine;

namespace Academy.Friend
{
    public class FriendTabBach : MonoBehaviour
    {
        [SerializeField] private UISprite back_sprite_;
        [SerializeField] private UILabel back_count_label_;

        public UISprite back_sprite { get { return back_sprite_; } }
        public UILabel back_count_label { get { return back_count_label_; } }

        public void SetActiveTabBach(bool in_active)
        {
            // The label text must parse as an integer, or int.Parse throws. A count of zero or
            // less hides the badge whatever in_active is.
            if (int.Parse(back_count_label_.text) > 0)
            {
                SetActive(true);

                if (in_active)
                {
                    back_sprite_.transform.localScale = Vector3.one;
                    back_sprite_.color = Color.white;
                    back_count_label_.color = Color.white;
                }
                else
                {
                    // Inactive styling shrinks the sprite to 90% and grays the sprite and label.
                    // The active branch restores both, so repeated calls never compound the scale.
                    back_sprite_.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    back_sprite_.color = Color.gray;
                    back_count_label_.color = Color.gray;
                }
            }
            else
            {
                SetActive(false);
            }

        }

        public void SetActive(bool in_active)
        {
            gameObject.SetActive(in_active);
        }
    }
}
