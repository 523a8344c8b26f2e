/*
 * Base class for the views FriendController creates. Preparation stores the controller and
 * collects every UIPanel and ButtonTemplate under the object, inactive ones included, and the
 * other methods act on those lists. Hide enables or disables the panels, moves the buttons out of
 * or back into their layer, and shifts the object vertically depending on the previous HideStates
 * value. SetPanelDepth and AllDelegateClear also work over the collected lists, so Preparation
 * must run before them.
 */
using System.Collections.Generic;
using Academy.UI;
using UnityEngine;

namespace Academy.Friend
{
    /// <summary>
    /// コントローラーに管理されるオブジェクトの基本実装クラス
    /// </summary>
    [AddComponentMenu("Friend/FriendObjectBase"), RequireComponent(typeof(UIPanel))]
    public class FriendObjectBase : MonoBehaviour
    {
        /// <summary>
        /// Vertical shift, in world units, applied by HideAction and undone by MoveHideAction.
        /// </summary>
        private const int FRIEND_OFFSET_Y = 10;

        /// <summary>
        /// コントローラー
        /// </summary>
        protected FriendController controller_;
        /// <summary>
        /// 現在の状態
        /// </summary>
        protected HideStates hide_status_;
        /// <summary>
        /// 自身につけられているパネル
        /// </summary>
        protected List<UIPanel> ui_panels_list_ = new List<UIPanel>();
        /// <summary>
        /// 子オブジェクトにつけられたボタン
        /// </summary>
        protected List<ButtonTemplate> button_list_ = new List<ButtonTemplate>();
        /// <summary>
        /// フレンドで利用するデリゲート
        /// </summary>
        protected List<PushDelegate> delegates_ = new List<PushDelegate>();

        /// <summary>
        /// コントローラからのセットアップ
        /// </summary>
        /// <param name="in_controller"></param>
        public virtual void Preparation(FriendController in_controller)
        {
            // The lists gathered below include inactive children and, through RequireComponent,
            // the object's own UIPanel; calling Preparation again replaces them.
            this.controller_ = in_controller;

            // パネルのリストに追加
            List<UIPanel> buffer_panel = new List<UIPanel>(GetComponentsInChildren<UIPanel>(true));
            if (buffer_panel != null)
            {
                ui_panels_list_ = buffer_panel;
            }

            // ボタンのリストに追加
            List<ButtonTemplate> buffer_button = new List<ButtonTemplate>(GetComponentsInChildren<ButtonTemplate>(true));
            if (button_list_ != null)
            {
                button_list_ = buffer_button;
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public virtual void Close()
        {
        }

        /// <summary>
        /// ボタンの有効化、無効化
        /// </summary>
        /// <param name="active"></param>
        public virtual void ActiveAllButton(bool active)
        {
            // true puts each collected button back with ResetLayer and false takes it out with
            // OutLayer; the panels are not touched.
            if (active)
            {
                foreach (ButtonTemplate item in button_list_)
                {
                    item.ResetLayer();
                }
            }
            else
            {
                foreach (ButtonTemplate item in button_list_)
                {
                    item.OutLayer();
                }
            }
        }

        /// <summary>
        /// デリゲートとボタンの参照を全て解除する
        /// </summary>
        public virtual void AllDelegateClear()
        {
            // Entries are set to null rather than removed, so both lists keep their length after
            // clearing.
            for (int i = 0; i < this.delegates_.Count; i++)
            {
                if (this.delegates_[i] != null)
                {
                    this.delegates_[i] = null;
                }
            }

            for (int i = 0; i < this.button_list_.Count; i++)
            {
                if (this.button_list_[i] != null)
                {
                    this.button_list_[i].DelegateClear();
                    this.button_list_[i] = null;
                }
            }
        }

        /// <summary>
        /// パネルのデプスを実行時に割り当てる
        /// </summary>
        /// <param name="depth"></param>
        public virtual void SetPanelDepth(int depth)
        {
            // Example: a starting depth of 2 with three panels gives them 2, 3 and 4, in the order
            // GetComponentsInChildren returned them.
            foreach (UIPanel item in ui_panels_list_)
            {
                item.depth = depth;
                depth++;
            }
        }

        /// <summary>
        /// フレンドコントローラから呼ばれるHide設定を行う場所
        /// </summary>
        /// <param name="hide_status"></param>
        public virtual void Hide(HideStates hide_status)
        {
            // Default and MoveDisplay run no action but are still stored.
            switch (hide_status)
            {
                case HideStates.Display:
                    DisplayAction(FRIEND_OFFSET_Y);
                    break;

                case HideStates.Hide:
                    HideAction(FRIEND_OFFSET_Y);
                    break;

                case HideStates.MoveHide:
                    MoveHideAction(FRIEND_OFFSET_Y);
                    break;
            }
            // Stored after the action runs, so the actions compare against the previous state.
            hide_status_ = hide_status;
        }

        /// <summary>
        /// 表示するアクション
        /// </summary>
        private void DisplayAction(int add_pos)
        {
            foreach(var item in ui_panels_list_)
            {
                item.enabled = true;
            }

            foreach(var item in button_list_)
            {
                item.ResetLayer();
            }
        }

        /// <summary>
        /// 非表示アクション
        /// </summary>
        private void HideAction(int add_pos)
        {
            foreach(var item in ui_panels_list_)
            {
                item.enabled = false;
            }

            foreach (var item in button_list_)
            {
                item.OutLayer();
            }

            // 完全に隠す場合のみローカル座標的に移動させる
            if (hide_status_ != HideStates.Hide)
            {
                // The object is shifted up only when it comes from a state other than Hide, so
                // repeated Hide calls don't keep moving it. Example: from Display, y rises by 10
                // and a second Hide leaves it there. This also happens from Default, which is why
                // FriendController.Initialize zeroes the local position afterwards.
                Vector3 pos = transform.position;
                pos.y += add_pos;
                transform.position = pos;
            }
        }

        /// <summary>
        /// 移動すると隠す
        /// </summary>
        private void MoveHideAction(int add_pos)
        {
            // The panels are left as they are; only the buttons are moved out of their layer.
            foreach(var item in button_list_)
            {
                item.OutLayer();
            }

            // 現在の状態が非表示以外では挙動がおかしいので非表示から移動する場合のみローカル座標移動させる
            if (hide_status_ == HideStates.Hide)
            {
                // y is lowered by 10 only when coming from Hide, undoing the shift an earlier Hide
                // applied.
                Vector3 pos = transform.position;
                pos.y -= add_pos;
                transform.position = pos;
            }
        }

        /// <summary>
        /// HideState ステート
        /// </summary>
        public enum HideStates
        {
            /// <summary>
            /// The value hide_status_ holds before the first Hide call.
            /// </summary>
            Default,
            Display,
            Hide,
            MoveDisplay,
            MoveHide,
        }

        /// <summary>
        /// Delegate type stored in delegates_.
        /// </summary>
        public delegate void PushDelegate();
    }
}
