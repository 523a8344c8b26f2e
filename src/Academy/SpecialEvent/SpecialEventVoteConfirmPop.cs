/*
 * Fills a scrolling popup with a name list and a vote-count list. It sizes each text's collider to
 * its label's text height and shows the slider only when the name list is taller than the visible
 * panel.
 */
using UnityEngine;

namespace Academy.SpecialEvent {
    public class SpecialEventVoteConfirmPop : MonoBehaviour {
        
        [SerializeField]
        private UILabel name_list_label_;
        [SerializeField]
        private UILabel vote_number_list_label_;
        [SerializeField]
        private BoxCollider name_list_collider_;
        [SerializeField]
        private BoxCollider vote_number_list_collider_;
        [SerializeField]
        private UIScrollView list_scroll_view_;
        [SerializeField]
        private UISlider list_slider_;
        [SerializeField]
        private float name_list_width_;
        [SerializeField]
        private float vote_number_list_width_;

        private UIPanel scroll_view_panel_;

        public void SetData(string name_list_text = null, string vote_number_list = null) {
            name_list_label_.text = name_list_text;
            // Setting height to 0 before MakePixelPerfect lets the label take the height of the
            // new text, which the colliders read below.
            name_list_label_.height = 0;
            name_list_label_.MakePixelPerfect();

            vote_number_list_label_.text = vote_number_list;
            vote_number_list_label_.height = 0;
            vote_number_list_label_.MakePixelPerfect();

            // Widths come from the inspector and heights from the resized labels.
            name_list_collider_.size = new Vector3(name_list_width_, name_list_label_.height, 1f);
            vote_number_list_collider_.size = new Vector3(vote_number_list_width_, vote_number_list_label_.height, 1f);

            if (scroll_view_panel_ == null) {
                scroll_view_panel_ = list_scroll_view_.GetComponent<UIPanel>();
            }
            list_scroll_view_.ResetPosition();

            // Only the name list is compared; for example, a 400-high panel and a 600-high name
            // collider show the slider.
            list_slider_.gameObject.SetActive(scroll_view_panel_.height < name_list_collider_.size.y);
        }


        private void OnDestory() {
            name_list_label_ = null;
            vote_number_list_label_ = null;
            name_list_collider_ = null;
            list_scroll_view_ = null;
            list_slider_ = null;
            scroll_view_panel_ = null;
        }
    }
}
