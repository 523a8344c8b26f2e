/*
 * Receives the row buttons' messages from FriendItem by method name, asks for confirmation where
 * needed, and turns the answer into a FriendState transition. FriendController.Initialize must
 * assign controller and friend_state before any row is pressed. Each press pushes a button layer
 * with NextLayer, and the matching close callback or OffsetMoveEnd pops it with BackLayer. The
 * most recently picked friend is kept and exposed through select_friend_data.
 */
using Academy.UI;

namespace Academy.Friend
{
    public class FriendList : BaseList<FriendData>
    {
        private FriendState friend_state_;
        private FriendController controller_;

        private FriendData select_friend_data_;

        /// <summary>
        /// Set by the popup's yes or no callback, then read and reset by the close callback, so the
        /// answer survives until the popup has closed.
        /// </summary>
        private bool is_select_yes_ = false;

        /// <summary>
        /// 状態管理クラスのプロパティ
        /// </summary>
        public FriendState friend_state
        {
            get { return this.friend_state_; }
            set { this.friend_state_ = value; }
        }

        public FriendController controller
        {
            get { return this.controller_; }
            set { this.controller_ = value; }
        }

        public FriendData select_friend_data
        {
            get { return this.select_friend_data_; }
        }

        protected override void PushItemDelegate(FriendData in_item_data)
        {
            base.PushItemDelegate(in_item_data);
        }

        /// <summary>
        /// リストの項目のフレンドボタンが押された時の処理
        /// </summary>
        private void PushFriendButton(FriendData in_item_data)
        {
            // Called by FriendItem through SendMessage, which reaches this private method by name.
            GameSystem.button_controller.NextLayer();
            select_friend_data_ = in_item_data;
            string message_string = string.Empty;

            // Friends (2) skip the popup: the sort button animates out and is hidden, and when the
            // offset animation ends, OffsetMoveEnd pops the layer and starts the fade-out state.
            // Approval-pending (3) and applying (4) rows get a confirmation text, and any other
            // type opens the popup with an empty message.
            switch (in_item_data.list_type)
            {
                // フレンドの場合、確認なしで詳細
                case 2:
                    controller.sort_button.animation_.StartAnimation(0, () =>
                    {
                        controller.sort_button.button_.gameObject.SetActive(false);
                    });

                    controller_.offset_move.StartAnimation(1, OffsetMoveEnd);
                    GameSystem.header.BackButtonAnimation(1, null);

                    return;

                // 承認待ち
                case 3:
                    GameTextBank.TextTable approval_table = GameTextBank.GameTextList.GetTable("Friend", "FRIEND_TEXT_07");
                    message_string = approval_table.text;
                    break;

                // 申請中
                case 4:
                    message_string = GameTextBank.GameTextList.GetTable("Friend", "FRIEND_TEXT_08").text;

                    break;
            }

            // The screen is dimmed and a confirmation popup opened; PushYesButton or PushNoButton
            // records the answer, and ClosePopup acts on it once the popup closes.
            GameSystem.fade_controller.FadeOn(0, 0.5f, new UnityEngine.Color());
            GameSystem.popup_manager.SetPopup(0, new UnityEngine.Vector2(600, 350), true, true, message_string,
                                                PushYesButton, PushNoButton, null, false, 100, ClosePopup, new UnityEngine.Color(),new UnityEngine.Vector3());
        }



        /// <summary>
        /// ポップアップはいボタンを押した時の
        /// </summary>
        /// <param name="in_flag"></param>
        private void PushYesButton(int in_flag)
        {
            this.is_select_yes_ = true;
        }

        /// <summary>
        /// ポップアップいいえボタンを押した時の
        /// </summary>
        /// <param name="in_flag"></param>
        private void PushNoButton(int in_flag)
        {
            this.is_select_yes_ = false;
        }


        /// <summary>
        /// ポップアップを閉じた時に呼ばれるデリゲート
        /// </summary>
        private void ClosePopup(int in_flag)
        {

            // A yes on an approval-pending row accepts the request, while a yes on a friend or an
            // applying request goes to the reject state; a no changes no state.
            if (is_select_yes_)
            {
                switch (select_friend_data_.list_type)
                {
                    // フレンド
                    case 2:
                        friend_state_.SetState<FriendState.FriendRejectState>();
                        break;

                    // 承認待ち
                    case 3:
                        friend_state_.SetState<FriendState.FriendApprovalConnectionState>();
                        break;

                    // 申請中
                    case 4:
                        friend_state_.SetState<FriendState.FriendRejectState>();
                        break;
                }
                is_select_yes_ = false;
            }

            // Here the layer and fade are released after the state change, whatever the answer
            // was.
            GameSystem.button_controller.BackLayer();
            GameSystem.fade_controller.FadeOff();
        }

        /// <summary>
        /// リストの項目の拒否ボタンが押されたらフレンド解除の確認を表示
        /// </summary>
        private void PushDenialButton(FriendData in_item_data)
        {
            GameSystem.button_controller.NextLayer();
            select_friend_data_ = in_item_data;
            string message_string = string.Empty;

            // The message differs by list type, but a yes leads to FriendRejectState for all
            // three.
            switch (in_item_data.list_type)
            {
                // フレンド
                case 2:
                    GameTextBank.TextTable friend_table = GameTextBank.GameTextList.GetTable("Friend", "FRIEND_TEXT_09");
                    message_string = friend_table.text;
                    break;

                // 承認待ち
                case 3:
                    GameTextBank.TextTable approval_table = GameTextBank.GameTextList.GetTable("Friend", "FRIEND_TEXT_10");
                    message_string = approval_table.text;
                    break;

                // 申請中
                case 4:
                    message_string = GameTextBank.GameTextList.GetTable("Friend", "FRIEND_TEXT_11").text;

                    break;
            }
            GameSystem.fade_controller.FadeOn(0, 0.5f, new UnityEngine.Color());
            GameSystem.popup_manager.SetPopup(0, new UnityEngine.Vector2(600, 400), true, true, message_string,
                                                PushYesButton, PushNoButton, null, false, 100, CloseDenialPopup, new UnityEngine.Color(),new UnityEngine.Vector3());
        }

        /// <summary>
        /// 拒否確認のポップアップを閉じた時に呼ばれるデリゲート
        /// </summary>
        private void CloseDenialPopup(int in_flag)
        {
            // Unlike ClosePopup, this releases the layer and fade before the state change.
            GameSystem.button_controller.BackLayer();
            GameSystem.fade_controller.FadeOff();

            if (is_select_yes_)
            {
                switch (select_friend_data_.list_type)
                {
                    // フレンド
                    case 2:
                        friend_state_.SetState<FriendState.FriendRejectState>();
                        break;

                    // 承認待ち
                    case 3:
                        friend_state_.SetState<FriendState.FriendRejectState>();
                        break;

                    // 申請中
                    case 4:
                        friend_state_.SetState<FriendState.FriendRejectState>();
                        break;
                }
                is_select_yes_ = false;
            }
        }

        /// <summary>
        /// オフセット移動アニメーションが終わっていたら、状態をフレンドフェードアウトにセットする
        /// </summary>
        private void OffsetMoveEnd()
        {
            // Pops the layer pushed in PushFriendButton, then moves the state machine to the
            // fade-out state.
            GameSystem.button_controller.BackLayer();
            friend_state_.SetState<FriendState.FriendFadeOutState>();
        }
    }
}
