/*
 * Drives the event's main button, its sub button and the vote-contest panel for a special event
 * screen. Setup takes the controller and its settings, places the button, picks the sub-button
 * handler from the settings' function name, then loads the main, background and rank textures one
 * after another. SetActiveButton enables the main button only for "OnVote" events when the user
 * holds at least one ticket, and shows the enable or disable texture to match. The vote methods
 * forward to the contest object only while it exists and is active, so they do nothing after
 * Clear. OpenPop builds the popup text either from the pending votes or from the selected arcana's
 * reward line.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;

namespace Academy.SpecialEvent
{
    public class SpecialEventMainButton : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private UnityEngine.Transform parent_;
        [UnityEngine.SerializeField]
        private DecisionButton button_;
        [UnityEngine.SerializeField]
        private DecisionButton sub_button_;
        [UnityEngine.SerializeField]
        private UILabel label_vote_item_name_;
        [UnityEngine.SerializeField]
        private UILabel label_vote_item_num_;
        [UnityEngine.SerializeField]
        private Academy.Common.SetBinderTexture binder_item_bg_;
        [UnityEngine.SerializeField]
        private Academy.Common.SetBinderTexture binder_tex_;
        [UnityEngine.SerializeField]
        private Academy.Common.SetBinderTexture sub_binder_tex_;

        [UnityEngine.SerializeField]
        private SpecialEventContestObject contest_obj_;

        private SpecialEventController controller_;
        private SpecialEventSettingData settings_;

        /// <summary>
        /// Indexed by arcana rank in OpenPop: rank 0 gives "C", rank 4 gives "SS", and ranks 6 to 8
        /// all give "S+". Only ranks 0 through 8 have an entry.
        /// </summary>
        private readonly string[] rank_text = new string[] { "C", "B", "A", "S", "SS", "S3", "S+", "S+", "S+", };

        /// <summary>
        /// 投票モードの初回初期化フラグ
        /// </summary>
        private bool init_vote_ = false;
        /// <summary>
        /// Reads through contest_obj_, so it fails once Clear has set that field to null.
        /// </summary>
        public VoteArcanaList vote_arcana_book { get { return contest_obj_.arcana_list; } }
        public bool is_init_vote { get { return init_vote_; } }

        /// <summary>
        /// Set by SetActiveButton, and kept unchanged when the function name matches neither known
        /// case.
        /// </summary>
        private bool active_button_ = false;
        public bool active_button { get { return active_button_; } }
        public System.Collections.IEnumerator Setup(SpecialEventController ctrl)
        {
            controller_ = ctrl;
            // The controller and settings must be stored before the lines below, because
            // SetPosition, SetDelegateSubButton and SetActiveButton all read settings_ or
            // controller_.
            settings_ = ctrl.settings;
            SetPosition(settings_.buttonInfo.position_x, settings_.buttonInfo.position_y);
            SetDelegateSubButton();
            // Loads run one after another: each yield waits for the previous texture before the
            // next one starts.
            yield return StartCoroutine(SetActiveButton(true));
            yield return StartCoroutine(LoadTexture(binder_item_bg_, "Events_txt_02.png"));
            yield return StartCoroutine(LoadTexture(sub_binder_tex_, "Events_btn_rank.png"));
        }

        public void SetDelegate(ButtonTemplate.DelegateFlag main)
        {
            button_.SetDelegate(main);
        }

        public void SetPosition(float x, float y)
        {
            parent_.localPosition = new UnityEngine.Vector3(x, y, 0);
        }

        public void Clear()
        {
            button_.DelegateClear();
            sub_button_.DelegateClear();
            // The contest object is cleared and then dropped, so every vote method's null check
            // turns later calls into no-ops.
            contest_obj_.Clear();
            contest_obj_ = null;

            settings_ = null;
            parent_ = null;
            button_ = null;
            sub_button_ = null;
            label_vote_item_name_ = null;
            label_vote_item_num_ = null;
            binder_tex_ = null;
        }

        public IEnumerator SetupVoteSelection()
        {
            var trans = contest_obj_.transform;
            // Reparents the contest object under the controller only the first time. Later calls
            // see the parent already set and skip its Setup, but still set init_vote_.
            if (trans.parent != controller_.transform)
            {
                trans.parent = controller_.transform;
                // Reset to unit scale after reparenting, because assigning parent directly keeps
                // the world scale.
                trans.localScale = UnityEngine.Vector3.one;
                yield return StartCoroutine(contest_obj_.Setup(this, controller_));
            }
            yield return 0;

            init_vote_ = true;
        }

        public void OpenVoteSelection(List<Arcana.ArcanaData> vote_list, bool visible_vote = true)
        {
            if(contest_obj_ != null
            && contest_obj_.isActiveAndEnabled)
                contest_obj_.arcana_list.ActiveArcanaList(vote_list, visible_vote);
        }

        public void CloseVoteSelection()
        {
            if (contest_obj_ != null
            && contest_obj_.isActiveAndEnabled)
                contest_obj_.arcana_list.ActiveArcanaList(null, false);
        }

        public void SetActiveVoteRewardButton(bool active, bool layer)
        {
            if(contest_obj_ != null
            && contest_obj_.isActiveAndEnabled)
                contest_obj_.SetActiveVoteRewardButton(active, layer);
        }

        public void SetActiveCardCollider(bool active)
        {
            if (contest_obj_ != null
            && contest_obj_.isActiveAndEnabled)
                contest_obj_.arcana_list.SetActiveListCollider(active);
        }

        public void OpenPop(bool visible_vote_list = true)
        {
            if (contest_obj_ != null
            && contest_obj_.isActiveAndEnabled)
            {
                string body = string.Empty;
                string sub_body = string.Empty;
                if (visible_vote_list)
                {
                    var list = contest_obj_.arcana_list.vote_temp_list;
                    // Sorts the shared vote list in place by ascending arcana id, so the popup
                    // lists entries in id order.
                    list.Sort((a, b) => a.arcana_id - b.arcana_id);
                    foreach (var vote in list)
                    {
                        var book = AppGameData.temporary.arcana_data.Where(p => p.id == vote.arcana_id).ToList();
                        // An arcana is used only if exactly one entry matches the id. Votes with
                        // no match, or with duplicate matches, are left out of both columns.
                        var arcana = (book.Count == 1) ? book[0] : null;
                        if (arcana != null)
                        {
                            body += arcana.name + "\n";
                            sub_body += string.Format(controller_.GetEventTextBack("EVENT_CONTEST_VOTE_NUM_FMT"), vote.number) + "\n";
                        }
                    }
                    // Removes the final trailing newline, e.g. "A\nB\n" becomes "A\nB". A body of
                    // a single character is left as it is.
                    if (1 < body.Length)
                    {
                        body = body.Substring(0, body.Length - 1);
                    }
                    if (1 < sub_body.Length)
                    {
                        sub_body = sub_body.Substring(0, sub_body.Length - 1);
                    }
                }
                else
                {
                    var format_tag = controller_.GetEventTextBack("EVENT_VOTE_ACHIEVED_REWARD_ITEM");
                    var arcana_list = contest_obj_.arcana_list.vote_arcana_list.arcana_data_list;
                    var arcana = arcana_list.Find(p => p.id == contest_obj_.arcana_list.select_arcana_id);
                    if (arcana != null)
                    {
                        // Fills the reward format with the rank letter and name and an empty third
                        // argument. The next line then cuts everything from the last "×" onward,
                        // so only the text before it is shown. sub_body stays empty in this
                        // branch.
                        body = string.Format(format_tag, rank_text[arcana.rank], arcana.name, string.Empty);
                        body = body.Substring(0, body.LastIndexOf("×"));
                    }
                }
                contest_obj_.OpenPop(body, sub_body);
            }
        }

        public void ClosePop()
        {
            if (contest_obj_ != null
            && contest_obj_.isActiveAndEnabled)
                contest_obj_.OpenPop(null, null);
        }

        /// <summary>
        /// The flag argument is ignored. The vote URL opens in the external browser when its view
        /// type is Browser, and otherwise in the controller's webview.
        /// </summary>
        private void OnVoteSubButton(int f)
        {
            // 投票ボタンサブ
            var url = URLList.GetUrl("OfficialEventVote");
            if (url.GetViewType() == URL.ViewType.Browser)
                UnityEngine.Application.OpenURL(url.GetURL());
            else
                controller_.CreateWebview(url.GetURL());
        }

        public System.Collections.IEnumerator SetActiveButton(bool active)
        {
            return SetActiveButton(settings_.buttonInfo.function, active);
        }

        private System.Collections.IEnumerator SetActiveButton(string func_type, bool active)
        {
            string tag = string.Empty;
            switch (func_type)
            {
                case "OnVote":
                    {
                        tag = "EVENT_CONTEST_ITEM_NAME";
                        label_vote_item_name_.text = controller_.GetEventTextBack(tag);
                        tag = "EVENT_CONTEST_ITEM_NUM_FMT";
                        var has_num = GameSystem.user.item_data.event_queen_contest_ticket;
                        var vote_num = controller_.vote_total_num;
                        label_vote_item_num_.text = string.Format(controller_.GetEventTextBack(tag), has_num, vote_num);
                        // Enabled only if requested and at least one ticket is held. For example,
                        // active=true with 0 tickets gives false, which selects the disable
                        // texture.
                        active_button_ = active && 0 < has_num;
                    }
                    break;
                case "On****":
                    {
                        // This function type never enables the main button.
                        active_button_ = false;
                    }
                    break;
            }
            // Picks the enable texture only when the button ended up active. It is reached for
            // every function type, including unknown ones.
            var tex_name = (!active_button_) ? settings_.buttonInfo.disable : settings_.buttonInfo.enable;
            yield return StartCoroutine(LoadTexture(binder_tex_, tex_name));
        }

        private void SetDelegateSubButton()
        {
            ButtonTemplate.DelegateFlag call_back = null;
            switch (settings_.buttonInfo.function)
            {
                case "OnVote":
                    // Only "OnVote" gets a sub-button handler. Every other function name leaves
                    // the sub button with a null delegate.
                    call_back = OnVoteSubButton;
                    break;
                case "On****":
                    {
                        call_back = null;
                    }
                    break;
            }
            sub_button_.SetDelegate(call_back);
        }

        //
        // バナーセット（ローカル）
        //
        private IEnumerator LoadTexture(Academy.Common.SetBinderTexture binder, string in_file_name)
        {
            // After loading, the UI texture is sized to the loaded image's pixel size, and any
            // BoxCollider is resized to the same width and height with zero depth so the touch
            // area matches the picture.
            return binder.LoadTexture(in_file_name, delegate (Common.SetBinderTexture p)
            {
                p.Apply();
                p.ui_tex.width = p.ui_tex.mainTexture.width;
                p.ui_tex.height = p.ui_tex.mainTexture.height;
                var box = p.GetComponent<UnityEngine.BoxCollider>();
                if (box != null)
                {
                    box.size = new UnityEngine.Vector3(p.ui_tex.width, p.ui_tex.height, 0.0f);
                }
            });
        }
    }
}
