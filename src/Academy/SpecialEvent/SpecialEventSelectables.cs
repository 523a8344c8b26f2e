/*
 * Shows an OK/Cancel dialog for special events with a choice of backgrounds and optional amethyst
 * counters. Initialize must run first: it wires both buttons to OnButton with return flags 1 and
 * 0, caches the parent transforms that Setup and VisibleAmethyst move or toggle, and hides
 * everything. Setup stores the callback, places the buttons on either side, shows one background
 * and opens the dialog. Pressing either button forwards its flag to the callback and then hides
 * the dialog, so is_busy becomes false.
 */
using System.Collections.Generic;
using Academy.UI;

namespace Academy.SpecialEvent
{
    public class SpecialEventSelectables : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private UIPanel panel_;
        [UnityEngine.SerializeField]
        private DecisionButton ok_button_;
        [UnityEngine.SerializeField]
        private DecisionButton cancel_button_;
        [UnityEngine.SerializeField]
        private UnityEngine.Transform button_pos_y_trans_;
        [UnityEngine.SerializeField]
        private UnityEngine.Transform left_trans_;
        [UnityEngine.SerializeField]
        private UnityEngine.Transform right_trans_;
        [UnityEngine.SerializeField]
        private UILabel now_amethyst_label_;
        [UnityEngine.SerializeField]
        private UILabel use_amethyst_label_;
        /// <summary>
        /// Indexed directly by the back_type passed to Setup, which also casts that index to
        /// BackType.
        /// </summary>
        [UnityEngine.SerializeField]
        private List<BackObject> back_sprite_list_;

        /// <summary>
        /// Cached in Initialize. Setup reparents these parents rather than the buttons themselves.
        /// </summary>
        UnityEngine.Transform ok_parent_trans_;
        UnityEngine.Transform cancel_parent_trans_;
        UnityEngine.GameObject now_amethyst_parent_obj_;
        UnityEngine.GameObject use_amethyst_parent_obj_;

        ButtonTemplate.DelegateFlag callback_button_;

        /// <summary>
        /// The dialog counts as busy exactly while its GameObject is active.
        /// </summary>
        public bool is_busy { get { return gameObject.activeSelf; } }

        BackType current_back_type_;

        public int panel_depth { get { return panel_.depth; } set { panel_.depth = value; } }

        public void Initialize()
        {
            ok_button_.return_flag = 1;
            cancel_button_.return_flag = 0;

            ok_button_.SetDelegate(OnButton);
            cancel_button_.SetDelegate(OnButton);

            ok_parent_trans_ = ok_button_.transform.parent;
            cancel_parent_trans_ = cancel_button_.transform.parent;

            now_amethyst_parent_obj_ = now_amethyst_label_.transform.parent.gameObject;
            use_amethyst_parent_obj_ = use_amethyst_label_.transform.parent.gameObject;

            // 背景の非表示開始
            foreach (var back in back_sprite_list_)
            {
                back.back_sprite_.gameObject.SetActive(false);
            }
            // The dialog starts hidden until Setup opens it.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 背景の種類
        /// </summary>
        public enum BackType
        {
            kBackTypePop,
            kBackTypeBlack,
            /// <summary>
            /// An alias of kBackTypePop, so both have the value 0. kBackTypeBlack is 1.
            /// </summary>
            kBackTypeDefault = kBackTypePop,
        }

        [System.Serializable]
        private struct BackObject
        {
            public UISprite back_sprite_;       // 背景
            public UnityEngine.Transform button_pos_base_trans_;    // ボタン座標基準位置
        }

        private void OnButton(int f)
        {
            if (callback_button_ != null)
            {
                // The callback runs before the dialog hides, receiving 1 for OK and 0 for Cancel.
                callback_button_(f);
            }
            gameObject.SetActive(false);
        }

        public void Setup(bool reverse, int back_type, ButtonTemplate.DelegateFlag callback)
        {
            callback_button_ = callback;
            ok_button_.ResetLayer();
            cancel_button_.ResetLayer();
            // With reverse false, OK sits at the right anchor and Cancel at the left. With reverse
            // true they swap. Both are then zeroed to sit exactly on their anchors.
            ok_parent_trans_.parent = (!reverse) ? right_trans_ : left_trans_;
            cancel_parent_trans_.parent = (!reverse) ? left_trans_ : right_trans_;
            ok_parent_trans_.localPosition = UnityEngine.Vector3.zero;
            cancel_parent_trans_.localPosition = UnityEngine.Vector3.zero;
            for (var cnt = 0; cnt < back_sprite_list_.Count; cnt++)
            {
                var back = back_sprite_list_[cnt];
                // Only the background whose list index equals back_type is shown, and all others
                // are hidden.
                back.back_sprite_.gameObject.SetActive(cnt == back_type);
            }
            // Moves the button row to the chosen background's base position by copying the whole
            // world position.
            button_pos_y_trans_.position = back_sprite_list_[back_type].button_pos_base_trans_.position;
            current_back_type_ = (BackType)back_type;
            gameObject.SetActive(true);
        }

        public void VisibleAmethyst(bool now_visible, int use_num)
        {
            if (now_visible)
            {
                var amethyst = GameSystem.user.item_data.amethyst;
                now_amethyst_label_.text = amethyst.ToString();
            }
            // Zero or a negative cost hides the cost counter and leaves its old text in place.
            if (0 < use_num)
            {
                use_amethyst_label_.text = use_num.ToString();
            }
            now_amethyst_parent_obj_.SetActive(now_visible);
            use_amethyst_parent_obj_.SetActive(0 < use_num);
        }

        public void Release()
        {
            ok_button_.DelegateClear();
            cancel_button_.DelegateClear();
            panel_ = null;
            ok_button_ = null;
            cancel_button_ = null;
            now_amethyst_label_ = null;
            use_amethyst_label_ = null;
            ok_parent_trans_ = null;
            cancel_parent_trans_ = null;
            now_amethyst_parent_obj_ = null;
            use_amethyst_parent_obj_ = null;
            callback_button_ = null;
        }
    }
}
