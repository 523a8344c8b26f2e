/*
 * Shows a battle meter whose button switches between retreat and auto once the value reaches 100.
 * Each OnProc call either locks in the victory look or shows the partial fill, then sets whether
 * the button's collider is enabled. The victory effects start hidden and are revealed with tweens.
 */
using UnityEngine;
using Academy.UI;
using Academy.GameData;

namespace Academy.ArcanaBattle
{
    /// <summary>
    /// MeterBase supplies current_value, is_move and the OnProc hook that this class overrides.
    /// </summary>
    public class VictoryMeter : MeterBase
    {
        [SerializeField]
        private ButtonTemplate button_;
        [SerializeField]
        private GameObject victry_obj_;
        [SerializeField]
        private GameObject escape_obj_;
        [SerializeField]
        protected UISprite meter_ef_sprite_;
        [SerializeField]
        private GameObject victry_eff_1_;
        [SerializeField]
        private GameObject victry_eff_2_;
        [SerializeField]
        private GameObject victry_eff_3_;

        /// <summary>
        /// The button collider is enabled only when this is true and the meter is not moving.
        /// </summary>
        public bool is_collider; // 使用禁止フラグ

        private enum ButtonFlag
        {
            Escape, // リタイア
            Auto,   // オート
        }

        public void Start()
        {
            // Only the first two effects are ever shown by this class; all three start hidden.
            victry_eff_1_.SetActive(false);
            victry_eff_2_.SetActive(false);
            victry_eff_3_.SetActive(false);

        }

        protected override void OnProc()
        {
            // Battles of type 2 never reach the auto state, whatever the value.
            if (current_value >= 100.0f && AppGameData.temporary.arcana_battle_container.battle_environment.battle_type != 2)
            {
                // This guard makes the effects and sound play once, when the value first reaches
                // 100, and not again on later calls.
                if (button_.return_flag != (int)ButtonFlag.Auto)
                {
                    button_.return_flag = (int)ButtonFlag.Auto;
                    victry_obj_.SetActive(true);
                    _setActive(victry_eff_1_);
                    _setActive(victry_eff_2_);
                    escape_obj_.SetActive(false);
                    CRI.AtomAudioPlayer.Play("BATTLE_BARRIER_CONFIRM", false, false);
                }
            }
            else
            {
                // Below 100 the button goes back to retreat. Example: a current_value of 45 gives
                // a fillAmount of 0.45.
                button_.return_flag = (int)ButtonFlag.Escape;
                victry_obj_.SetActive(false);
                escape_obj_.SetActive(true);
                meter_ef_sprite_.fillAmount = current_value / 100.0f;
            }
            // A moving meter disables the button even when is_collider is true.
            if (is_move == true || is_collider == false)
            {
                button_.collider.enabled = false;
            }
            else if (is_collider == true)
            {
                button_.collider.enabled = true;
            }
        }

        /// <summary>
        /// The object must carry both TweenAlpha and TweenScale, because both are played forward
        /// with no null check.
        /// </summary>
        private void _setActive(GameObject o)
        {
            o.SetActive(true);
            var tweenAlpha = o.GetComponent<TweenAlpha>();
            var tweenScale = o.GetComponent<TweenScale>();
            tweenAlpha.PlayForward();
            tweenScale.PlayForward();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            button_ = null;
            victry_obj_ = null;
            escape_obj_ = null;
            meter_ef_sprite_ = null;
        }
    } // VictoryMeter
} // Academy.ArcanaBattle
