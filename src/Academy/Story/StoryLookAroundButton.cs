/*
 * Drives a two-state toggle button that switches the story between normal and look-around views.
 * Each tap advances a sprite index through state_sprite_name_, calls the registered callback with
 * the index from before the tap, and shows or hides the auto button to match. After a tap the
 * button stays disabled until the scene controller's iTween animations finish, and it is
 * re-enabled only outside seal view mode. Taps are ignored while the sprite's alpha is 0.5 or
 * less, which SetTouchable(false) produces.
 */
using System;
using System.Collections;
using UnityEngine;
using Academy.UI;

namespace Academy.Story
{
    /// <summary>見まわしボタン</summary>
    public class StoryLookAroundButton : MonoBehaviour
    {
        [SerializeField] private UISprite sprite_ = null;
        [SerializeField] private StoryButtonTemplate button_ = null;
        [SerializeField] private TextWindow text_window_ = null;
        [SerializeField] private StoryAutoButton auto_button_ = null;
        [SerializeField] private string[] state_sprite_name_ = new string[2];
        private int sprite_state_index_ = 0;
        private ButtonTemplate.DelegateFlag on_button_decision_ = null;

        /// <summary>現在の状態は見まわし状態か?</summary>
        public bool is_lookaround_state { get { return sprite_state_index_ == 1; } }
        public bool enabled_button 
        { 
            get { return button_.collider.enabled; } 
            set 
            { 
                // Keeps the template's flag, 1 or 0, in step with whether its collider accepts
                // touches.
                button_.flag = value ? 1 : 0; 
                button_.collider.enabled = value; 
            }	
        }

        public void SetTouchable(bool enabled)
        {
            enabled_button = enabled;
            // Half alpha marks the untouchable state; ChangeSprite requires alpha above 0.5 before
            // a tap counts.
            sprite_.alpha = enabled ? 1.0f : 0.5f;
        }

        public void SetDelegate(ButtonTemplate.DelegateFlag function)
        {
            on_button_decision_ = function;
        }
        public bool daily_print_use_ = false;
        public void OnChangeSprite(int f)
        {
            daily_print_use_ |= true;
            ChangeSprite(f, true);
        }

        private void ChangeSprite()
        {
            ChangeSprite(1, false);
        }
        private void ChangeSprite(int f, bool from_button)
        {
            if (sprite_.alpha > 0.5f)
            {
                if (from_button)
                {
                    OnChangeButtonDecision();
                }

                // The index wraps by the array length: with two names and f = 1, 0 goes to 1 and 1
                // goes back to 0, while f = 0 just reapplies the current sprite.
                sprite_state_index_ = (sprite_state_index_ + f) % state_sprite_name_.Length;
                sprite_.spriteName = state_sprite_name_[sprite_state_index_];
            }
        }

        private void OnChangeButtonDecision()
        {
            // ビューモードシーケンスチェック
            if (on_button_decision_ != null)
            {
                // Disabled before the callback so repeated taps are blocked until the coroutine
                // below re-enables the button.
                enabled_button = false;
                on_button_decision_(sprite_state_index_);
                StartCoroutine(OnChangeButtonDecisionCoroutine());
            }

            // The auto button's state is reset on every tap, whether or not a callback is
            // registered.
            auto_button_.SetState(0);
            // The index is still the one before the tap: entering the look-around state (0) hides the
            // auto button, and leaving it (1) shows it again.
            if (sprite_state_index_ == 0)
            {
                auto_button_.enabled_button = false;
                auto_button_.alpha = 0.0f;
            }
            else
            {
                auto_button_.enabled_button = true;
                auto_button_.alpha = 1.0f;
            }
        }
        private IEnumerator OnChangeButtonDecisionCoroutine()
        {
            // Waits until no iTween is left on the scene controller's object before the button may
            // be used again.
            while (iTween.Count(GameSystem.scene_controller.gameObject) > 0)
            {
                yield return 0;
            }
            if (!text_window_.seal_view_mode)   // ビューモード以外の場合のみ有効
            {
                enabled_button = true;
            }
        }

        // Use this for initialization
        private void Start()
        {
            sprite_state_index_ = 0;

            button_.return_flag = 1;
            button_.SetDelegate(OnChangeSprite);
            // Applies the first sprite name without advancing or calling back, then makes the
            // button untouchable.
            ChangeSprite(0, false);

            SetTouchable(false);
        }

        private void OnDestroy()
        {
            button_.DelegateClear();

            state_sprite_name_ = null;
            sprite_ = null;
            button_ = null;
            text_window_ = null;
            auto_button_ = null;
            on_button_decision_ = null;
        }
    }
}
