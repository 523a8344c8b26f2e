/*
 * Shows a yes/no popup with a teacher speech line. Yes plays the teacher animation and then opens
 * the amethyst menu; no closes the popup. The caller supplies both callbacks through
 * ActivePopView, and the button handlers run them later.
 */
using UnityEngine;
using System;
using Academy.UI;

namespace Academy
{
    namespace Shop
    {
        public class ShopNonAmethystPop : MonoBehaviour
        {
            [Serializable]
            private struct BinderFile
            {
                public string tag_;
                public Common.SetBinderTexture binder_;
            }

            [Serializable]
            private class ParameterObj
            {
                public GameObject base_object_;
                public ButtonTemplate yes_button_;
                public ButtonTemplate no_button_;
            }

            [SerializeField]
            private ParameterObj param_obj_ = new ParameterObj();

            private ShopManager manager_;

            private ButtonTemplate.DelegateFlag end_delegate_;
            private ButtonTemplate.DelegateFlag yes_delegate_;

            /// <summary>
            /// Exposes the no button's GameObject to callers.
            /// </summary>
            public GameObject non_button_obj { get { return param_obj_.no_button_.gameObject; } }

            public void Initialize(ShopManager manager)
            {
                manager_ = manager;

                param_obj_.yes_button_.SetDelegate(YesButton);
                param_obj_.no_button_.SetDelegate(NoButton);
            }

            /// <summary>
            /// Callbacks are stored only when activating, and hiding keeps the previous ones.
            /// YesButton and NoButton invoke them without null checks, so the popup must be shown
            /// with both callbacks supplied before either button is tapped.
            /// </summary>
            public void ActivePopView(bool active, ButtonTemplate.DelegateFlag end_delegate = null, ButtonTemplate.DelegateFlag yes_delegate = null)
            {
                param_obj_.base_object_.SetActive(active);

                if (active)
                {
                    manager_.shop_teacher.speech_balloon.Open(GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName, "SHOP_CAITLYN_TEXT_05").text, 500, 150, null);

                    end_delegate_ = end_delegate;
                    yes_delegate_ = yes_delegate;
                }
            }

            /// <summary>
            /// Header buttons stay off during teacher animation 0. Afterwards they are restored,
            /// the yes callback runs, and the popup and black backdrop are removed. The amethyst
            /// menu then opens with the stored end callback handed on.
            /// </summary>
            private void YesButton(int flag)
            {
                GameSystem.header.HeaderButtonActive(false);
                manager_.shop_teacher.StartAnimation(0, () =>
                {
                    GameSystem.header.HeaderButtonActive(true);
                    yes_delegate_(0);
                    ActivePopView(false);
                    GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);

                    manager_.amethyst_menu.AmethystMenuView(end_delegate_);
                });
            }

            /// <summary>
            /// Hides the popup first, then reports back to the caller through the end callback with
            /// flag 0.
            /// </summary>
            private void NoButton(int flag)
            {
                ActivePopView(false);
                end_delegate_(0);
            }

            private void OnDestroy()
            {
                param_obj_.base_object_ = null;

                param_obj_.yes_button_.DelegateClear();
                param_obj_.no_button_.DelegateClear();

                param_obj_.yes_button_ = null;
                param_obj_.no_button_ = null;

                param_obj_ = null;

                manager_ = null;

                end_delegate_ = null;
                yes_delegate_ = null;
            }
        }
    }
}
