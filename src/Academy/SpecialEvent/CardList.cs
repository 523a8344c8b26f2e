/*
 * Builds a scrolling grid of card icons, one per entry of the list given to CardListActive. Vote
 * counts, click delegates, collider state and panel depth are forwarded to those icons. ArcanaList
 * fills the data, transform, icon and button lists together, so one index names the same card in
 * each; SetVote and ArcanaSetDelegate rely on that. Cards are built only while the icon list is
 * empty, so a later call reuses existing cards until DespownArcanaList clears them. After
 * activation, a coroutine waits for the component to be active, then on a fresh show resets layout
 * and slider and enables colliders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Academy.SpecialEvent {
    public class CardList : MonoBehaviour {

        [SerializeField]
        private GameObject scroll_bar_object_;
        [SerializeField]
        private UIPanel ui_panel_;
        [SerializeField]
        private UIPanel arcana_ui_panel_;
        [SerializeField]
        private Transform card_icon_;
        [SerializeField]
        private Transform line_object_;
        [SerializeField]
        private Transform arcana_number_;
        [SerializeField]
        private Transform arcana_;
        [SerializeField]
        private Transform number_;
        [SerializeField]
        private UIScrollView scroll_view_;
        [SerializeField]
        private UIPanel arcana_list_panel_;
        [SerializeField]
        private UISlider slider_;
        [SerializeField]
        private Transform line_trans_;

        private UIGrid arcana_grid_;
        private UIGrid number_grid_;
        private Transform num_line_trans_;
        /// <summary>
        /// Entries may be null; such cards get a return flag of -1 and are skipped by SetVote.
        /// </summary>
        private List<Academy.Arcana.ArcanaData> arcana_data_list_ = new List<Academy.Arcana.ArcanaData>();
        private List<Transform> arcana_trans_list_ = new List<Transform>();
        private List<Transform> arcana_num_list_ = new List<Transform>();
        private List<Academy.ArcanaBook.ArcanaIcon> arcana_icon_list_ = new List<Academy.ArcanaBook.ArcanaIcon>();
        private List<Academy.UI.ButtonTemplate> arcana_icon_button_list_ = new List<Academy.UI.ButtonTemplate>();
        /// <summary>
        /// Applied to both panels on every CardListActive; SetDepth replaces it.
        /// </summary>
        private int depth_ = 5;

        public List<Academy.Arcana.ArcanaData> arcana_data_list
        {
            // Returns a copy, so changes made by a caller do not reach the index-aligned internal
            // list.
            get { return new List<Academy.Arcana.ArcanaData>(arcana_data_list_); }
        }

        public void CardListActive(List<Academy.Arcana.ArcanaData> vote_list, Texture vote_bg) {
            // Read before SetActive so that ResetScrollPos can tell whether the list was already
            // showing; only a fresh show resets scroll, grid and slider.
            bool last_active = isActiveAndEnabled;
            // A null list hides the object and skips the rest.
            gameObject.SetActive(vote_list != null);
            if (gameObject.activeSelf) {
                ArcanaListView(true, vote_list, vote_bg);
                UiPanelDepthSet(depth_);
                ArcanaCardReset();

                StartCoroutine(ResetScrollPos(last_active));
            }
        }

        public void SetEventUI(bool active) {
            for (int i = 0; i < arcana_icon_list_.Count; ++i) {
                arcana_icon_list_[i].SetEventUI(active);
            }
        }

        public void SetVote(int arcana_id, int num) {
            // The index found in the data list is used on the icon list because both were filled
            // in the same order; an unknown id does nothing.
            int index = arcana_data_list_.FindIndex(p => p != null && p.id == arcana_id);
            if (index > -1) {
                arcana_icon_list_[index].SetVoteNum(num);
            }
        }

        public void ResetVote() {
            for (int i = 0; i < arcana_icon_list_.Count; ++i) {
                arcana_icon_list_[i].SetVoteNum(0);
            }
        }

        public void ArcanaSetDelegate(Academy.UI.ButtonTemplate.DelegateFlag mathod) {
            for (int i = 0; i < arcana_icon_button_list_.Count; ++i) {
                // return_flag is the value the button hands to the delegate: the arcana id, or -1
                // for a null entry.
                arcana_icon_button_list_[i].return_flag = (arcana_data_list_[i] != null) ? arcana_data_list_[i].id : -1;
                arcana_icon_button_list_[i].SetDelegate(mathod);
            }
        }

        public void ActiveList() {
            // Only hides the scroll bar object; the cards are left as they are.
            scroll_bar_object_.SetActive(false);
        }

        public void SetActiveCollider(bool active) {
            // Does nothing while hidden; ResetScrollPos calls it with true once the list is
            // active.
            if (gameObject.activeSelf) {
                foreach (var item in arcana_icon_list_) {
                    item.SetActiveCollider(active);
                    item.SetActiveClickScale(active);
                }
                // Passing true also collects colliders on inactive children of the slider.
                var col_array = slider_.GetComponentsInChildren<Collider>(true);
                foreach (var col in col_array) {
                    col.enabled = active;
                }
            }
        }

        /// <summary>
        /// Destroys every card object and empties the four aligned lists, so the next
        /// CardListActive builds new cards from its list.
        /// </summary>
        public void DespownArcanaList() {
            for (int i = 0; i < arcana_trans_list_.Count; ++i) {
                GameObject.Destroy(arcana_trans_list_[i].gameObject);
            }
            arcana_data_list_.Clear();
            arcana_trans_list_.Clear();
            arcana_icon_list_.Clear();
            arcana_icon_button_list_.Clear();
            arcana_grid_.Reposition();
            scroll_view_.ResetPosition();
        }

        public void SetDepth(int depth) {
            depth_ = depth;
            UiPanelDepthSet(depth_);
        }

        private void UiPanelDepthSet(int depth) {
            ui_panel_.depth = depth;
            arcana_ui_panel_.depth = depth;
        }

        private void ArcanaListView(bool visible, List<Academy.Arcana.ArcanaData> vote_list, Texture vote_bg_tex) {
            CreateArcanaList(vote_list, vote_bg_tex);
            scroll_bar_object_.SetActive(visible);
        }

        /// <summary>
        /// The first yield waits one frame, and the loop then waits frame by frame until the
        /// component is active and enabled.
        /// </summary>
        private IEnumerator ResetScrollPos(bool last_active) {
            yield return 0;
            while (isActiveAndEnabled == false) {
                yield return 0;
            }
            // Runs only when the list was hidden before this CardListActive, so a refresh of an
            // open list keeps its scroll position.
            if (!last_active) {
                arcana_grid_.Reposition();
                scroll_view_.ResetPosition();
                slider_.value = Mathf.Clamp01(Random.value);
            }
            this.SetActiveCollider(true);
        }

        private void ArcanaCardReset() {
            for (int i = 0; i < arcana_icon_list_.Count; ++i) {
                arcana_icon_list_[i].ArcanaCardSet();
            }
        }

        private void CreateArcanaList(List<Academy.Arcana.ArcanaData> vote_list, Texture vote_bg_tex) {
            // The incoming list is copied only while the data list is empty, so a second call
            // keeps the first list until DespownArcanaList clears it.
            if (arcana_data_list_.Count == 0 && vote_list != null) {
                arcana_data_list_ = new List<Academy.Arcana.ArcanaData>(vote_list);
            }
            // Component lookups are cached on first use; the ones set in the inspector are kept.
            if (arcana_grid_ == null) {
                arcana_grid_ = arcana_.GetComponent<UIGrid>();
            }
            if (number_grid_ == null) {
                number_grid_ = number_.GetComponent<UIGrid>();
            }
            if (scroll_view_ == null) {
                scroll_view_ = transform.GetComponent<UIScrollView>();
            }
            if (arcana_list_panel_ == null) {
                arcana_list_panel_ = transform.GetComponent<UIPanel>();
            }
            // Cards are built once per filled data list.
            if (arcana_icon_list_.Count == 0) {
                ArcanaList(vote_bg_tex);
            }
        }

        private void ArcanaList(Texture vote_bg_tex) {
            gameObject.transform.localScale = Vector3.one;
            for (int i = 0; i < arcana_data_list_.Count; ++i) {
                Transform arcana_trans = GameSystem.system_pool_manager.PoolObjectCreate(card_icon_);
                arcana_trans.parent = line_trans_;
                arcana_trans.localScale = Vector3.one;
                arcana_trans_list_.Add(arcana_trans);
                Academy.ArcanaBook.ArcanaIcon script = arcana_trans.GetComponent<Academy.ArcanaBook.ArcanaIcon>();
                // The third argument is true only when no vote background is given, which
                // VoteArcanaList does in its selection mode.
                script.Initialize(arcana_data_list_[i], true, vote_bg_tex == null);
                // Only the vote mode gets the background and a counter starting at 0.
                if (vote_bg_tex != null) {
                    script.SetVoteBackground(vote_bg_tex);
                    script.SetVoteNum(0);
                }
                arcana_icon_list_.Add(script);
                bool arcana_invalid = (arcana_data_list_[i] == null);
                Academy.UI.ButtonTemplate bt_temp = arcana_trans.GetComponent<Academy.UI.ButtonTemplate>();
                if (!arcana_invalid) {
                    // The button returns this id to whatever delegate ArcanaSetDelegate installs
                    // later.
                    bt_temp.return_flag = arcana_data_list_[i].id;
                }
                else {
                    bt_temp.return_flag = -1;
                }
                arcana_icon_button_list_.Add(bt_temp);

            }

            // The grid is laid out once after all cards are parented.
            arcana_grid_.Reposition();
            scroll_view_.ResetPosition();
        }

        private void OnDestroy() {
            scroll_bar_object_ = null;
            ui_panel_ = null;
            arcana_ui_panel_ = null;
            card_icon_ = null;
            line_object_ = null;
            arcana_number_ = null;
            arcana_ = null;
            number_ = null;
            scroll_view_ = null;
            arcana_list_panel_ = null;
            arcana_grid_ = null;
            number_grid_ = null;
            line_trans_ = null;
            slider_ = null;
            num_line_trans_ = null;
            arcana_data_list_.Clear();
            arcana_trans_list_.Clear();
            arcana_num_list_.Clear();
            arcana_icon_list_.Clear();
            arcana_icon_button_list_.Clear();
        }
    }
}
