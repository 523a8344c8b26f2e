/*
 * Shows a paged speech balloon whose pages come from "Event" text-bank entries named by a tag
 * base, a two-digit page number and an L or R suffix for the side that is talking. Initialize
 * caches the pointer transform, wires the button tap and hides everything. Setup resets the page
 * to 1, stores optional format arguments and shows the first page. Each tap moves to the next page
 * until no entry exists, and then the button is taken out of its layer. Callers can watch is_busy
 * and is_end to wait for the conversation to finish; Release must come last because it nulls the
 * references the other methods use.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Academy.SpecialEvent
{
    using TextTable = GameTextBank.TextTable;
    using ButtonDelegate = Academy.UI.ButtonTemplate.DelegateFlag;

    public class SpecialEventBalloonObject : MonoBehaviour
    {
        [SerializeField] UIPanel panel_;
        [SerializeField] UILabel balloon_label_;
        [SerializeField] UISprite balloon_main_;
        [SerializeField] UISprite balloon_nameplate_;
        [SerializeField] UISprite balloon_point_;
        [SerializeField] Academy.UI.DecisionButton balloon_button_;
        [SerializeField] GameObject tap_icon_obj_;

        SpecialEventTeachers teachers_;

        string bank_tag_base_ = string.Empty;

        Transform balloon_point_trans_;
        object[] text_fmt_params_;
        bool last_skip_;
        int page_;
        int max_page_;

        int backup_teachers_panel_depth_;

        /// <summary>
        /// True while the balloon object is active and its button flag has not reached zero; Close
        /// hides the object, which also makes this false.
        /// </summary>
        public bool is_busy {
            get { return ! is_end && gameObject.activeSelf; }
        }

        /// <summary>
        /// Reads the decision button's flag; a flag of 0 counts as the conversation having ended.
        /// </summary>
        public bool is_end {
            get { return balloon_button_.flag == 0; }
        }

        /// <summary>
        /// Must run before Setup, because SetBalloonPoint uses the transform cached here and taps
        /// are routed to OnTapButton from this point on.
        /// </summary>
        public void Initialize(SpecialEventTeachers teachers)
        {
            balloon_point_trans_ = balloon_point_.transform;
            balloon_button_.SetDelegate(OnTapButton);
            teachers_ = teachers;

            balloon_main_.gameObject.SetActive(false);
            balloon_label_.gameObject.SetActive(false);
            balloon_nameplate_.gameObject.SetActive(false);
            balloon_point_.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// tag_base selects the pages. When param is non-null, each page's text is used as a
        /// composite format string with these arguments. When last_skip is set, the final page
        /// hides the tap icon and takes the button out instead of waiting for one more tap.
        /// </summary>
        public void Setup(string tag_base, bool last_skip, params object[] param)
        {
            balloon_button_.ResetLayer();
            text_fmt_params_ = param;
            page_ = 1;
            last_skip_ = last_skip;

            var texttables = GameTextBank.GameTextList.GetTableList("Event");
            List<string> table_names = texttables.ConvertAll<string>(p=>p.tag);
            // Counts every Event tag that contains tag_base anywhere, so it is a substring count
            // used for the log line, not the exact L/R lookup that GetBalloonText uses.
            max_page_ = table_names.FindAll(p => p.Contains(tag_base)).Count;
            bank_tag_base_ = tag_base;
            Debug.Log("tag base : " + bank_tag_base_ + ", max page : " + max_page_);

            balloon_main_.gameObject.SetActive(true);
            balloon_label_.gameObject.SetActive(true);
            balloon_nameplate_.gameObject.SetActive(true);
            balloon_point_.gameObject.SetActive(true);
            gameObject.SetActive(true);

            SetupBalloon();
        }

        public void Release()
        {
            balloon_button_.DelegateClear();
            panel_ = null;
            balloon_label_ = null;
            balloon_main_ = null;
            balloon_nameplate_ = null;
            balloon_point_ = null;
            balloon_button_ = null;
            teachers_ = null;
            balloon_point_trans_ = null;
        }

        /// <summary>
        /// Returns both teacher panels to normal priority; Close calls this after hiding the
        /// balloon parts.
        /// </summary>
        public void ResetPanel()
        {
            teachers_.SetMainPanelPriority(false);
            teachers_.SetBattlePanelPriority(false);
        }

        public void Close()
        {
            CloseBalloon();
            ResetPanel();

            teachers_.battle_panel_enabled = false;
            gameObject.SetActive(false);
        }

        public void CloseBalloon()
        {
            balloon_button_.OutLayer();

            balloon_main_.gameObject.SetActive(false);
            balloon_label_.gameObject.SetActive(false);
            balloon_nameplate_.gameObject.SetActive(false);
            balloon_point_.gameObject.SetActive(false);
        }

        void SetText(string text)
        {
            balloon_label_.text = text;
            tap_icon_obj_.SetActive(true);
        }

        /// <summary>
        /// A left talker gets the pointer flipped vertically at x -90 and the left nameplate
        /// sprite; a right talker gets it flipped both ways at x 90 and the right sprite. Only the
        /// x of the pointer position changes.
        /// </summary>
        void SetBalloonPoint(bool is_talker_left)
        {
            balloon_point_.flip = is_talker_left ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Both;

            Vector3 point_pos = balloon_point_trans_.localPosition;
            point_pos.x = is_talker_left ? -90f : 90f;
            balloon_point_trans_.localPosition = point_pos;

            string spritename = is_talker_left ? teachers_.left_balloon_sprite_name : teachers_.right_balloon_sprite_name;
            balloon_nameplate_.spriteName = spritename;
        }

        /// <summary>
        /// Each tap moves to the next page; when that page has no entry, SetupBalloon leaves the
        /// previous text on screen and takes the button out.
        /// </summary>
        void OnTapButton(int f)
        {
            ++page_;
            SetupBalloon();
        }

        void SetupBalloon()
        {
            bool is_talker_left;
            string text = GetBalloonText(page_, out is_talker_left);

            if (string.IsNullOrEmpty(text)) {
                balloon_button_.OutLayer();
                return;
            }

            SetBalloonPoint(is_talker_left);

            if (text_fmt_params_ == null) {
                SetText(text);
            }
            else {
                try {
                    // Capacity is a guess of eight characters per argument. If the text's
                    // placeholders do not fit the arguments, AppendFormat throws and the raw text
                    // is shown instead.
                    var sb = new System.Text.StringBuilder(text.Length + (text_fmt_params_.Length * 8));
                    sb.AppendFormat(text, text_fmt_params_);
                    SetText(sb.ToString());
                }
                catch {
                    SetText(text);
                }
            }

            // Looks one page ahead. The out value from this probe overwrites is_talker_left, which
            // changes nothing because the pointer was already placed above.
            if (last_skip_ && string.IsNullOrEmpty(GetBalloonText(page_ + 1, out is_talker_left))) {
                balloon_button_.OutLayer();
                tap_icon_obj_.SetActive(false);
            }
        }

        /// <summary>
        /// Builds tag_base_NN_ with a zero-padded page number; base "EV" and index 3 give "EV_03_".
        /// It tries "EV_03_L" before "EV_03_R", so L wins if both exist. When neither exists it
        /// returns null with is_talker_left false, which ends the conversation.
        /// </summary>
        string GetBalloonText(int index, out bool is_talker_left)
        {
            var base_tag = bank_tag_base_ + "_" + index.ToString("00") + "_";
            var texttables = GameTextBank.GameTextList.GetTableList("Event");
            List<string> table_names = texttables.ConvertAll<string>(p=>p.tag);

            string tag = string.Empty;
            tag = table_names.Find(p => p == base_tag + "L");
            if (!string.IsNullOrEmpty(tag)) {
                is_talker_left = true;
                var table = GameTextBank.GameTextList.GetTable("Event", tag);
                return table.text;
            }

            tag = table_names.Find(p => p == base_tag + "R");
            if (!string.IsNullOrEmpty(tag)) {
                is_talker_left = false;
                return GameTextBank.GameTextList.GetTable("Event", tag).text;
            }

            is_talker_left = false;
            return null;
        }
    }
}
