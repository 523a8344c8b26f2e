/*
 * Shows one row of the gacha rate detail list: the attribute icon, an optional attribute particle
 * effect, the suit-prefixed arcana name, the rank sprite, the rate text and a separator line.
 * Initialize fills the row and caches the effect's particle renderers. The popup then calls
 * SetDisplayAttributeEffect every frame to show or hide those renderers as the row scrolls. Before
 * Initialize the renderer cache is null, and SetDisplayAttributeEffect does nothing.
 */
using UnityEngine;
using Academy.UI;
using API;

namespace Academy.Summon
{
    public class SummonGachaRateDetailItem : MonoBehaviour
    {
        [SerializeField]
        private Transform gacha_rate_detail_item_trans_;

        [SerializeField]
        private UISprite attribute_sprite_;

        [SerializeField]
        private GameObject ef_battle_week_flash_;

        [SerializeField]
        private UILabel arcana_name_label_;

        [SerializeField]
        private UISprite rank_sprite_;

        [SerializeField]
        private UILabel rate_label_;

        [SerializeField]
        private UISprite line_sprite_;

        /// <summary>
        /// Filled at the end of Initialize, including renderers under inactive children. It is read
        /// by SetDisplayAttributeEffect, which switches renderers directly without activating the
        /// effect object.
        /// </summary>
        private ParticleSystemRenderer[] attribute_renderer_list_;




        // Use this for initialization
        public void Initialize(int arcanaId, int attribute_id, string arcana_name, int rank, string rate, bool enable_line = true, bool active_attribute_effect = false)
        {
            // The suit data may be null; the name format then gets an empty suit part rather than
            // failing.
            var suitData = GameSystem.arcana_manager.GetSuitData(GameSystem.arcana_manager.GetSuit(arcanaId));
            attribute_sprite_.spriteName = GetSpriteNameAttribute(attribute_id);
            SetActiveAttributeEffect(active_attribute_effect);
            arcana_name_label_.text = string.Format(GameTextBank.GameTextList.GetTable("Summon", "SUMMON_GACHA_RATE_DISP_ARCANA").text, (suitData == null) ? string.Empty : suitData.name, arcana_name);
            // The lookup receives rank minus one, so rank 1 is looked up as 0.
            rank_sprite_.spriteName = GameSystem.arcana_manager.GetSpriteNameArcanaBkHd(rank - 1);
            rate_label_.text = rate;
            // The caller passes false when the next row belongs to the same group, so the line
            // only separates groups.
            if (line_sprite_.enabled != enable_line)
            {
                line_sprite_.enabled = enable_line;
            }
            attribute_renderer_list_ = ef_battle_week_flash_.GetComponentsInChildren<ParticleSystemRenderer>(true);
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
                return gacha_rate_detail_item_trans_;
            }
        }




        private string GetSpriteNameAttribute(int attribute_id)
        {
            // Ids 1 to 6 map to their own digit, for example 3 gives "week2_03". Id 7 reuses digit
            // 0, giving "week2_00". Any other id yields an empty sprite name.
            switch (attribute_id)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    {
                        return string.Format("week2_0{0}", attribute_id);
                    }
                case 7:
                    {
                        return string.Format("week2_0{0}", 0);
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }


        public void SetActiveAttributeEffect(bool is_active)
        {
            if (ef_battle_week_flash_.activeSelf != is_active)
            {
                ef_battle_week_flash_.SetActive(is_active);
            }
        }

        /// <summary>
        /// Turning the effect off and then on forces a full disable and enable cycle even when it
        /// is already active. SetActiveAttributeEffect alone skips unchanged values.
        /// </summary>
        public void RedisplayAttributeEffect()
        {
            SetActiveAttributeEffect(false);
            SetActiveAttributeEffect(true);
        }


        public void SetDisplayAttributeEffect(bool is_disp)
        {
            // Null until Initialize has run, so calls made before setup are ignored.
            if (attribute_renderer_list_ == null)
            {
                return;
            }

            foreach (ParticleSystemRenderer rd in attribute_renderer_list_)
            {
                if (rd.enabled != is_disp)
                {
                    rd.enabled = is_disp;
                }
            }
        }
    }
}
