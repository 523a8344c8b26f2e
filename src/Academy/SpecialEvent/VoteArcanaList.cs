/*
 * Runs the vote and selection views over a CardList. In vote mode each card click spends one
 * ticket from rest_ticket_num_. The spent tickets are counted per arcana in vote_temp_list_ and
 * shown on the card. The label shows held and remaining tickets. In selection mode a click records
 * the chosen id and notifies the controller. Initialize wires the buttons to the controller,
 * starts LoadTexture on the controller and sets depth. is_busy reports whether the binders_
 * textures are still loading.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Academy.Common;
using Academy.UI;

namespace Academy.SpecialEvent {
    public class VoteArcanaList : MonoBehaviour {

        [SerializeField]
        private UIPanel panel_;
        [SerializeField]
        private GameObject contents_;
        [SerializeField]
        private CardList vote_arcana_list_;
        [SerializeField]
        private UILabel label_ticket_;
        [SerializeField]
        private DecisionButton decision_button_;
        [SerializeField]
        private DecisionButton cancel_button_;
        [SerializeField]
        private DecisionButton reset_button_;
        [SerializeField]
        private SetBinderTexture reset_binder_;
        [SerializeField]
        private SetBinderTexture card_binder_;
        [SerializeField]
        private SetBinderTexture title_binder_;
        [SerializeField]
        private List<BinderFile> binders_;

        private SpecialEventController controller_;
        private int rest_ticket_num_;
        /// <summary>
        /// Holds one entry per arcana voted for; the numbers add up to the tickets spent since the
        /// last ResetVote.
        /// </summary>
        private List<ArcanaVoteData> vote_temp_list_ = new List<ArcanaVoteData>();
        private int select_arcana_id_;

        public CardList vote_arcana_list {
            get { return vote_arcana_list_; }
        }

        public bool is_busy
        {
            get 
            {
                // An empty binders_ list also counts as busy.
                return binders_.Count == 0 || binders_.Exists(p => p.binder_.Status != SetBinderTexture.LoadStatus.End);
            }
        }

        public int select_arcana_id {
            get { return select_arcana_id_; }
        }

        public int rest_ticket_num {
            get { return rest_ticket_num_; }
            set {
                rest_ticket_num_ = value;
            }
        }

        public int vote_temp_list_count {
            get { return vote_temp_list_.Count; }
        }

        public List<ArcanaVoteData> vote_temp_list {
            // Returns a copy, so callers cannot change the pending votes.
            get { return new List<ArcanaVoteData>(vote_temp_list_); }
        }

        public void Initialize(SpecialEventController controller) {
            controller_ = controller;
            // The starting tickets come from the user's item data; ResetVote reloads them from
            // there.
            rest_ticket_num_ = GameSystem.user.item_data.event_queen_contest_ticket;
            decision_button_.SetDelegate(controller.OnVoteDicisionButton);
            cancel_button_.SetDelegate(controller.OnVoteBackButton);
            reset_button_.SetDelegate(OnResetButton);
            controller.StartCoroutine(LoadTexture());
            // Applies the inspector depth again so that the card list panels sit one above it.
            SetDepth(panel_.depth);
            RefreshTicket();
        }

        public void ActiveArcanaList(List<Academy.Arcana.ArcanaData> vote_list, bool visible_vote = true) {
            bool active = (vote_list != null);

            // Votes are reset only in vote mode when the contents go from hidden to shown;
            // reopening an open list keeps pending votes.
            if (visible_vote && contents_.activeSelf != active) {
                if (active) {
                    ResetVote();
                }
            }

            contents_.SetActive(active);

            ButtonTemplate.DelegateFlag bt = null;
            if (visible_vote) {
                bt = OnVote;
                // The vote background is card_binder_'s texture from LoadTexture, so vote mode
                // needs that loading done.
                vote_arcana_list_.CardListActive(vote_list, card_binder_.ui_tex.mainTexture);
                label_ticket_.gameObject.SetActive(true);
                decision_button_.gameObject.SetActive(true);
                cancel_button_.gameObject.SetActive(true);
                reset_button_.gameObject.SetActive(true);
            }
            else {
                bt = OnSelect;
                vote_arcana_list_.CardListActive(vote_list, null);
                label_ticket_.gameObject.SetActive(false);
                decision_button_.gameObject.SetActive(false);
                cancel_button_.gameObject.SetActive(false);
                reset_button_.gameObject.SetActive(false);
            }
            title_binder_.gameObject.SetActive(visible_vote);
            vote_arcana_list_.SetEventUI(active);
            if (active) {
                // A null list clears the delegates on the existing cards.
                vote_arcana_list_.ArcanaSetDelegate(bt);
            }
            else {
                vote_arcana_list_.ArcanaSetDelegate(null);
            }
        }

        public void SetActiveListCollider(bool active) {
            vote_arcana_list_.SetActiveCollider(active);
        }

        public void SetDepth(int depth) {
            panel_.depth = depth;
            // The card list sits one step above; for example, depth 10 puts its panels at 11.
            vote_arcana_list_.SetDepth(depth + 1);
        }

        public void ResetVote() {
            rest_ticket_num_ = GameSystem.user.item_data.event_queen_contest_ticket;
            vote_temp_list_.Clear();
            RefreshTicket();
            vote_arcana_list_.ResetVote();
        }

        
        private enum FilterType {
            kMale = 0,
            kFemale,
        }

        private void RefreshTicket() {
            string text_id = "EVENT_VOTE_TICKET_NUM2";
            string text = controller_.GetEventTextBack(text_id);
            var ticket_num = GameSystem.user.item_data.event_queen_contest_ticket;
            var rest_num = rest_ticket_num_;
            // The format text receives the held ticket count first and the remaining count second.
            label_ticket_.text = string.Format(text, ticket_num, rest_num);
        }

        private void OnVote(int arcana_id) {
            // A click with no tickets left is ignored.
            if (rest_ticket_num_ > 0) {
                // For example, with 3 tickets, two clicks on one arcana give it number 2 and leave
                // rest_ticket_num_ at 1.
                ArcanaVoteData vote_data = vote_temp_list_.Find(p => p.arcana_id == arcana_id);
                if (vote_data == null) {
                    vote_data = new ArcanaVoteData();
                    vote_data.arcana_id = arcana_id;
                    vote_data.number = 0;
                    vote_temp_list_.Add(vote_data);
                }
                vote_data.number++;
                --rest_ticket_num_;
                RefreshTicket();
                vote_arcana_list_.SetVote(vote_data.arcana_id, vote_data.number);
            }
        }

        private void OnSelect(int arcana_id) {
            // The id is stored only when it is found in the card data, but the controller is
            // notified with 0 in every case.
            var arcana_data = vote_arcana_list_.arcana_data_list.Find(p => p.id == arcana_id);
            if(arcana_data != null) {
                select_arcana_id_ = arcana_data.id;
            }
            controller_.OnVoteTotalRewardDicisionIcon(0);
        }

        [Serializable]
        private struct BinderFile
        {
            /// <summary>
            /// Used with TextureList.GetFileName when filename_ is empty.
            /// </summary>
            public string tag_;
            public string filename_;
            public SetBinderTexture binder_;
        }

        private void OnResetButton(int f) {
            ResetVote();
        }

        private IEnumerator LoadTexture() {
            vote_arcana_list_.gameObject.SetActive(true);
            contents_.SetActive(true);
            // Alpha 0 keeps the panel invisible while the objects are activated for loading.
            panel_.alpha = 0f;
            yield return 0;

            //テクスチャの読み込み
            foreach(var file in binders_) {
                // マッピングデータがあれば上書きする
                var filename = !string.IsNullOrEmpty(file.filename_) ? file.filename_ : TextureList.GetFileName(file.tag_);
                // Binders are loaded one after another; each waits for the previous one to finish.
                yield return controller_.StartCoroutine(file.binder_.LoadTexture(filename,
                    (p) =>
                    {
                        p.Apply();
                    }
                , controller_));
            }

            yield return controller_.StartCoroutine(reset_binder_.LoadTexture("Events_btn_reset.png",
                (p) => {
                    p.Apply();
                    // The UI texture is sized to the loaded image.
                    p.ui_tex.width = p.ui_tex.mainTexture.width;
                    p.ui_tex.height = p.ui_tex.mainTexture.height;
                },
                controller_));

            yield return controller_.StartCoroutine(card_binder_.LoadTexture("Events_txt_01.png",
                (p) => {
                    p.Apply();
                    p.ui_tex.width = p.ui_tex.mainTexture.width;
                    p.ui_tex.height = p.ui_tex.mainTexture.height;
                },
                controller_));

            yield return 0;

            // Deactivating the card list here is what SpecialEventContestObject.Setup waits for
            // before it goes on.
            vote_arcana_list_.gameObject.SetActive(false);
            contents_.SetActive(false);
            panel_.alpha = 1f;
        }

        private void OnDestroy() {
            binders_.Clear();
            vote_temp_list_.Clear();
            decision_button_.DelegateClear();
            cancel_button_.DelegateClear();
            reset_button_.DelegateClear();
            panel_ = null;
            contents_ = null;
            vote_arcana_list_ = null;
            label_ticket_ = null;
            decision_button_ = null;
            cancel_button_ = null;
            reset_button_ = null;
            reset_binder_ = null;
            card_binder_ = null;
        }
    }

    /// <summary>
    /// One arcana id and the number of tickets put on it in the pending votes.
    /// </summary>
    public class ArcanaVoteData {
        public int arcana_id;
        public int number;

    }

}
