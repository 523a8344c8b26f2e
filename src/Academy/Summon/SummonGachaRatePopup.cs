/*
 * Builds and runs a scrollable popup listing a gacha's campaign notes, per-rank rates and
 * per-arcana rates. A caller clones the popup with CreatePopup, fills it with Initialize and shows
 * it with Open. Initialize stacks up to three sections downward by summing negative y offsets, and
 * hides any section whose data is empty. Each section clones its serialized template row for all
 * entries but the last, and the last entry reuses the template itself. Detail rows whose data has
 * correction 1 are kept in detail_data_list_. Update then shows their particle effects only while
 * they lie inside a fixed vertical band.
 */
using UnityEngine;
using Academy.UI;
using System;
using System.Collections.Generic;
using API;

namespace Academy.Summon
{
    /// <summary>
    /// One row of the per-rank rate section: a rank sprite, a rate string and a separator line.
    /// </summary>
    public class SummonGachaRateItem : MonoBehaviour
    {
        [SerializeField]
        private Transform gacha_rate_item_trans_;

        [SerializeField]
        private UISprite rank_sprite_;

        [SerializeField]
        private UILabel rate_label_;

        [SerializeField]
        private UISprite line_sprite_;




        public void Initialize(int rank, string rate)
        {
            rank_sprite_.spriteName = GameSystem.arcana_manager.GetSpriteNameArcanaBkHd(rank - 1);
            rate_label_.text = rate;
            // Initialize always re-enables the line, so a caller that wants it hidden must call
            // DisableLineSprite afterwards.
            if (!line_sprite_.enabled)
            {
                line_sprite_.enabled = true;
            }
        }


        public void DisableLineSprite()
        {
            if (line_sprite_.enabled)
            {
                line_sprite_.enabled = false;
            }
        }


        public Transform ItemTransform
        {
            get
            {
                return gacha_rate_item_trans_;
            }
        }
    }


    public class SummonGachaRatePopup : MonoBehaviour
    {
        /// <summary>
        /// Pairs a detail record with the row built for it, so the per-frame check can read both
        /// correction and the row's position.
        /// </summary>
        private class GachaRateDetailData
        {
            public GachaRateDetail gacha_rate_detail;
            public SummonGachaRateDetailItem gacha_rate_detail_item;
        }




        private const float START_Y = 0f;
        /// <summary>
        /// In each section the first row is offset by the BASE value and each later row by the
        /// PADDING value. After the section, the BOTTOM value is added to move the next section's
        /// top. Negative values move downward.
        /// </summary>
        private const float BASE_Y_CAMPAIGN_INFO_ITEM = -40f;
        private const float PADDING_Y_CAMPAIGN_INFO_ITEM = -36f;
        private const float BOTTOM_Y_CAMPAIGN_INFO_ITEM = -52f;

        private const float BASE_Y_GACHA_RATE_ITEM = -40f;
        private const float PADDING_Y_GACHA_RATE_ITEM = -54f;
        private const float BOTTOM_Y_GACHA_RATE_ITEM = -63f;

        private const float BASE_Y_GACHA_RATE_DETAIL_ITEM = -48f;
        private const float PADDING_Y_GACHA_RATE_DETAIL_ITEM = -64f;
        /// <summary>
        /// Used in place of the larger detail padding when a row continues the group of the row
        /// above.
        /// </summary>
        private const float PADDING_NO_LINE_Y_GACHA_RATE_DETAIL_ITEM = -46f;
        private const float BOTTOM_Y_GACHA_RATE_DETAIL_ITEM = -73f;

        /// <summary>
        /// Band, in the space produced by CalcBaseYGachaRateDetailItem plus a row's local y,
        /// outside which detail effects are hidden.
        /// </summary>
        private const float DISP_TOP_LIMIT_ATTRIBUTE_EFFECT = 330f;
        private const float DISP_BOTTOM_LIMIT_ATTRIBUTE_EFFECT = -285f;




        [SerializeField]
        private GameObject gacha_rate_popup_obj_;

        [SerializeField]
        private UITexture base_texture_;

        [SerializeField]
        private UIScrollView scroll_view_;

        [SerializeField]
        private UIPanel scroll_view_panel_;

        [SerializeField]
        private UILabel gacha_rate_notice_label_;

        [SerializeField]
        private GameObject campaign_info_obj_;

        [SerializeField]
        private Transform campaign_info_trans_;

        [SerializeField]
        private SummonCampaignInfoItem campaign_info_item_;

        [SerializeField]
        private GameObject gacha_rate_obj_;

        [SerializeField]
        private Transform gacha_rate_trans_;

        [SerializeField]
        private SummonGachaRateItem gacha_rate_item_;

        [SerializeField]
        private GameObject gacha_rate_detail_obj_;

        [SerializeField]
        private Transform gacha_rate_detail_trans_;

        [SerializeField]
        private SummonGachaRateDetailItem gacha_rate_detail_item_;




        private Action on_click_back_;
        /// <summary>
        /// Created empty by Initialize and null before it. CheckAttributeEffect treats null as
        /// nothing to do.
        /// </summary>
        private List<GachaRateDetailData> detail_data_list_;
        private float check_attribute_effect_time_ = 0.5f;
        private float check_attribute_effect_timer_;




        public SummonGachaRatePopup CreatePopup (int gacha_id, SummonGachaRatePopup pupup_prefab, Transform popup_parent) 
        {
            // For example, a prefab named "RatePopup" with gacha_id 12 yields a clone named
            // "RatePopup(Clone)_12".
            return ClonePrefab<SummonGachaRatePopup>(pupup_prefab, popup_parent, string.Format("{0}(Clone)_{1}", pupup_prefab.name, gacha_id));
        }


        private T ClonePrefab<T>(T prefab, Transform clone_parent, string clone_name = "") where T : MonoBehaviour
        {
            T clone_object = Instantiate(prefab) as T;
            if (!string.IsNullOrEmpty(clone_name))
            {
                clone_object.name = clone_name;
            }

            if (clone_parent != null)
            {
                // Assigning transform.parent keeps the world position, which changes the local
                // values. Saving and restoring them keeps the prefab's local position and scale
                // under the new parent.
                Vector3 origin_pos = clone_object.transform.localPosition;
                Vector3 origin_scale = clone_object.transform.localScale;
                
                clone_object.transform.parent = clone_parent;
                clone_object.transform.localPosition = origin_pos;
                clone_object.transform.localScale = origin_scale;
            }
            else
            {
                // With no parent the clone stays at the scene root and is still returned.
                Debug.LogWarning("Parent is null.");
            }

            return clone_object;
        }


        public void Initialize(GachaListData data, Texture base_tex)
        {
            detail_data_list_ = new List<GachaRateDetailData>();

            // The popup stays hidden while rows are built and until Open activates it.
            gacha_rate_popup_obj_.SetActive(false);

            // Running top of the next section. Each shown section is placed here, and pos_y then
            // moves down by that section's height.
            float pos_y = START_Y;

            if (base_tex == null)
            {
                Debug.LogWarning("base_tex is null.");
            }
            else
            {
                base_texture_.mainTexture = base_tex;
            }

            gacha_rate_notice_label_.text = GameTextBank.GameTextList.GetTable("Summon", "SUMMON_GACHA_RATE_NOTICE").text;

            if ( (data.campaign_info == null) || (data.campaign_info.Length <= 0) )
            {
                campaign_info_obj_.SetActive(false);
            }
            else
            {
                campaign_info_obj_.SetActive(true);
                SetLocalPosiY(campaign_info_trans_, pos_y);

                float campaign_info_posi_y = 0f;
                SummonCampaignInfoItem item = null;
                int last_info_index = data.campaign_info.Length - 1;
                for (int info_index = 0; info_index < data.campaign_info.Length; info_index++)
                {
                    // Three entries give y values of -40, -76 and -112. pos_y then moves by -112 +
                    // -52 = -164.
                    campaign_info_posi_y += (info_index == 0) ? BASE_Y_CAMPAIGN_INFO_ITEM : PADDING_Y_CAMPAIGN_INFO_ITEM;
                    // The last entry uses the template row itself, so n entries create n - 1
                    // clones. Moving it to the last sibling keeps hierarchy order equal to display
                    // order.
                    if (info_index == last_info_index)
                    {
                        item = campaign_info_item_;
                        item.ItemTransform.SetAsLastSibling();
                    }
                    else
                    {
                        item = ClonePrefab<SummonCampaignInfoItem>(campaign_info_item_, campaign_info_trans_, string.Empty);
                    }
                    // Clones are made with no name, so each row is named here, including the
                    // reused template.
                    item.name = string.Format("{0}(Clone)_{1}", campaign_info_item_.name, info_index);
                    item.Initialize(data.campaign_info[info_index]);
                    SetLocalPosiY(item.ItemTransform, campaign_info_posi_y);
                }

                pos_y += campaign_info_posi_y + BOTTOM_Y_CAMPAIGN_INFO_ITEM;
            }

            if ( (data.gachaRate == null) || (data.gachaRate.Count <= 0) )
            {
                gacha_rate_obj_.SetActive(false);
            }
            else
            {
                gacha_rate_obj_.SetActive(true);
                SetLocalPosiY(gacha_rate_trans_, pos_y);

                float gacha_rate_posi_y = 0f;
                SummonGachaRateItem item = null;
                int last_rate_index = data.gachaRate.Count - 1;
                for (int rate_index = 0; rate_index < data.gachaRate.Count; rate_index++)
                {
                    // Two rates give y values of -40 and -94, then pos_y moves by -94 + -63.
                    gacha_rate_posi_y += (rate_index == 0) ? BASE_Y_GACHA_RATE_ITEM : PADDING_Y_GACHA_RATE_ITEM;
                    if (rate_index == last_rate_index)
                    {
                        item = gacha_rate_item_;
                        item.ItemTransform.SetAsLastSibling();
                    }
                    else
                    {
                        item = ClonePrefab<SummonGachaRateItem>(gacha_rate_item_, gacha_rate_trans_, string.Empty);
                    }
                    item.name = string.Format("{0}(Clone)_{1}", gacha_rate_item_.name, rate_index);
                    item.Initialize(data.gachaRate[rate_index].rank, data.gachaRate[rate_index].rate);
                    // This must come after Initialize, which turns the line back on.
                    if (rate_index == last_rate_index)
                    {
                        item.DisableLineSprite();
                    }
                    SetLocalPosiY(item.ItemTransform, gacha_rate_posi_y);
                }

                pos_y += gacha_rate_posi_y + BOTTOM_Y_GACHA_RATE_ITEM;
            }

            if ( (data.gachaRateDetail == null) || (data.gachaRateDetail.Count <= 0) )
            {
                gacha_rate_detail_obj_.SetActive(false);
            }
            else
            {
                gacha_rate_detail_obj_.SetActive(true);
                SetLocalPosiY(gacha_rate_detail_trans_, pos_y);

                float gacha_rate_detail_posi_y = 0f;
                SummonGachaRateDetailItem item = null;
                int last_data_index = data.gachaRateDetail.Count - 1;
                int prev_index = 0;
                int next_index = 0;
                bool diff_prev = false;
                bool diff_next = false;
                int total = data.gachaRateDetail.Count;
                for (int data_index = 0; data_index < total; data_index++)
                {
                    // Rows form groups of adjacent entries sharing suitId and number. diff_prev
                    // marks a row that starts a group and diff_next a row that ends one. The first
                    // row always starts a group and the last always ends one. Matching entries
                    // separated by a different row form separate groups.
                    prev_index = data_index - 1;
                    next_index = data_index + 1;
                    if (prev_index < 0)
                    {
                        diff_prev = true;
                    }
                    else
                    {
                        if (
                            (data.gachaRateDetail[data_index].suitId != data.gachaRateDetail[prev_index].suitId) ||
                            (data.gachaRateDetail[data_index].number != data.gachaRateDetail[prev_index].number)
                            )
                        {
                            diff_prev = true;
                        }
                        else
                        {
                            diff_prev = false;
                        }
                    }
                    if (next_index >= total)
                    {
                        diff_next = true;
                    }
                    else
                    {
                        if (
                            (data.gachaRateDetail[data_index].suitId != data.gachaRateDetail[next_index].suitId) ||
                            (data.gachaRateDetail[data_index].number != data.gachaRateDetail[next_index].number)
                            )
                        {
                            diff_next = true;
                        }
                        else
                        {
                            diff_next = false;
                        }
                    }

                    // Rows starting a group get the wider spacing, and rows inside a group the
                    // tighter one. The first row gets BASE either way. Example: rows A and B share
                    // suit 1 and number 1, and C has suit 2. A sits at -48, B at -48 + -46 = -94,
                    // and C at -94 + -64 = -158.
                    if (diff_prev)
                    {
                        gacha_rate_detail_posi_y += (data_index == 0) ? BASE_Y_GACHA_RATE_DETAIL_ITEM : PADDING_Y_GACHA_RATE_DETAIL_ITEM;
                    }
                    else
                    {
                        gacha_rate_detail_posi_y += (data_index == 0) ? BASE_Y_GACHA_RATE_DETAIL_ITEM : PADDING_NO_LINE_Y_GACHA_RATE_DETAIL_ITEM;
                    }

                    if (data_index == last_data_index)
                    {
                        item = gacha_rate_detail_item_;
                        item.ItemTransform.SetAsLastSibling();
                    }
                    else
                    {
                        item = ClonePrefab<SummonGachaRateDetailItem>(gacha_rate_detail_item_, gacha_rate_detail_trans_, string.Empty);
                    }
                    item.name = string.Format("{0}(Clone)_{1}", gacha_rate_detail_item_.name, data_index);
                    item.Initialize(
                        data.gachaRateDetail[data_index].arcanaId,
                        data.gachaRateDetail[data_index].attributeId,
                        data.gachaRateDetail[data_index].name, 
                        data.gachaRateDetail[data_index].rank, 
                        data.gachaRateDetail[data_index].rate,
                        diff_next,
                        data.gachaRateDetail[data_index].correction == 1
                    );
                    if (data_index == last_data_index)
                    {
                        item.DisableLineSprite();
                    }
                    SetLocalPosiY(item.ItemTransform, gacha_rate_detail_posi_y);

                    // Every detail row is recorded, but only rows with correction 1 are acted on
                    // later.
                    detail_data_list_.Add(new GachaRateDetailData { gacha_rate_detail = data.gachaRateDetail[data_index], gacha_rate_detail_item = item });
                }

                pos_y += gacha_rate_detail_posi_y + BOTTOM_Y_GACHA_RATE_DETAIL_ITEM;
            }
        }


        private void SetLocalPosiY(Transform trans, float posi_y)
        {
            // Only y changes; x and z keep their current values.
            trans.localPosition = new Vector3(trans.localPosition.x, posi_y, trans.localPosition.z);
        }


        /// <summary>
        /// Resetting the scroll view each time starts the list from its reset position. The
        /// callback replaces any earlier one and may be null.
        /// </summary>
        public void Open(Action on_click_back = null)
        {
            gacha_rate_popup_obj_.SetActive(true);
            scroll_view_.ResetPosition();

            on_click_back_ = on_click_back;
        }


        /// <summary>
        /// Registered with the header in OnEnable. It hides the popup and then runs the callback
        /// given to Open.
        /// </summary>
        private void BackButton(int flag = 0)
        {
            GameSystem.header.BackButtonAnimation(false);

            gacha_rate_popup_obj_.SetActive(false);
            if (on_click_back_ != null)
            {
                on_click_back_();
            }
        }


        private float CalcBaseYGachaRateDetailItem()
        {
            // The panel's local y plus the section's local y gives a base. Adding a row's local y
            // to that base yields the value compared against the display limits.
            Vector3 scroll_view_panel = scroll_view_panel_.cachedTransform.localPosition;
            return scroll_view_panel.y + gacha_rate_detail_trans_.localPosition.y;
        }


        private bool IsActiveAttributeEffect(GachaRateDetailData data, float base_y)
        {
            if (data.gacha_rate_detail.correction != 1)
            {
                return false;
            }

            // For example, with base_y 100 a row at -250 gives -150, which is inside the band. A
            // row at -400 gives -300, which is below -285 and hidden.
            if (((base_y + data.gacha_rate_detail_item.ItemTransform.localPosition.y) > DISP_TOP_LIMIT_ATTRIBUTE_EFFECT) || ((base_y + data.gacha_rate_detail_item.ItemTransform.localPosition.y) < DISP_BOTTOM_LIMIT_ATTRIBUTE_EFFECT))
            {
                return false;
            }

            return true;
        }



        private void CheckAttributeEffect()
        {
            // Nothing is done before Initialize or while the popup is hidden, so renderers keep
            // their last state.
            if ( (detail_data_list_ == null) || (!gacha_rate_popup_obj_.activeInHierarchy) )
            {
                return;
            }

            float base_y = CalcBaseYGachaRateDetailItem();

            foreach (var data in detail_data_list_)
            {
                // Rows without correction are skipped, which leaves their renderers untouched.
                if (data.gacha_rate_detail.correction != 1)
                {
                    continue;
                }

                data.gacha_rate_detail_item.SetDisplayAttributeEffect(IsActiveAttributeEffect(data, base_y));
            }
        }


        void Update()
        {
            CheckAttributeEffect();
        }


        void OnEnable()
        {
            // Each enable registers BackButton with flag 0 on the shared header and plays its show
            // animation.
            GameSystem.header.SetBackButton(new ButtonTemplate.DelegateFlag(BackButton), 0);
            GameSystem.header.BackButtonAnimation(true);
        }


        void OnDestroy()
        {
            // Clears the header's back button so it no longer calls into this destroyed popup.
            GameSystem.header.ResetBackButton();

            if (base_texture_ != null) 
            {
                // base_texture_ holds the UITexture component, so this destroys that component and
                // clears the field.
                Destroy(base_texture_);
                base_texture_ = null;
            }
        }


    }

}
