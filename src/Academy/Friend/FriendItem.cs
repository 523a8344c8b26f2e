/*
 * Displays one FriendData row. SetItem fills the name, level, title, hit rate and time since last
 * login, picks the button sprites from list_type, and starts a coroutine that loads the portrait
 * texture. The row's two buttons forward their presses to send_object with SendMessage by method
 * name, carrying the row's data, so the owning list decides what happens next. The texture load is
 * stopped and restarted whenever the row is set again.
 */
using System;
using System.Collections;
using API;
using GameTextBank;
using Academy.Common;
using Academy.UI;
using UnityEngine;
using UnityEngine.Events;
using DecisionButton = Academy.UI.DecisionButton;


namespace Academy.Friend
{
    public class FriendItem : BaseItem<FriendData>
    {
        //UnityEditorで設定
        [SerializeField]
        private UILabel name_label_;
        [SerializeField]
        private UILabel degree_name_label_;
        [SerializeField]
        private UILabel hit_number_label_;
        [SerializeField]
        private UILabel last_login_time_label_;
        [SerializeField]
        private ButtonData denial_button_;
        [SerializeField]
        private ButtonData friend_button_;
        [SerializeField]
        private SetBinderTexture set_binder_texture_;
        [SerializeField]
        private NumberSprite lv_number_;

        /// <summary>
        /// コルーチン格納用
        /// </summary>
        private IEnumerator enumerator_;

        /// <summary>
        /// フレンドリスト項目表示
        /// </summary>
        public override void SetItem(FriendData in_item_data, PushItemDelegate in_delegate)
        {
            base.SetItem(in_item_data, in_delegate);
            this.lv_number_.gameObject.SetActive(true);

            // Stopping the earlier load keeps its callback from applying an old portrait to this
            // row after the data has changed.
            if (this.enumerator_ != null)
            {
                StopCoroutine(this.enumerator_);
                this.enumerator_ = null;
            }

            this.name_label_.text = this.item_data_.name;
            this.lv_number_.SetNum((int)this.item_data_.level);
            this.degree_name_label_.text = this.item_data_.friendInfo.degreeName;

            // If either count is zero, the row shows 0.00% and the division is skipped. Example: 3
            // hits out of 8 predictions gives 37.5, shown as 37.50%; hit_rate_ keeps the value
            // from before ToRoundDown.
            if (this.item_data_.friendInfo.totalPrediction == 0 || this.item_data_.friendInfo.hittimes == 0)
            {
                this.hit_number_label_.text = "0.00%";
                this.item_data_.hit_rate_ = 0.0f;
            }
            else
            {
                float num = ((float)this.item_data_.friendInfo.hittimes / (float)this.item_data_.friendInfo.totalPrediction) * 100.0f;
                this.hit_number_label_.text = Utility.ToRoundDown(num, 2).ToString("0.00") + "%";
                this.item_data_.hit_rate_ = num;
            }

            // The seconds since last login are split into whole days, hours and minutes, and only
            // the largest non-zero unit is shown. Example: 93784 seconds gives 1 day, 2 hours and
            // 3 minutes, so the label reads 1 followed by the day text.
            uint time = (uint)TimeUtility.Now() - this.item_data_.lastLoginDate;
            int day = (int)time / (3600 * 24);
            int hour = (int)(time % (3600 * 24)) / 3600;
            int min = (int)(time % (3600 * 24) % 3600) / 60;

            this.last_login_time_label_.text = string.Empty;
            if (day > 0)
            {
                this.last_login_time_label_.text = day + GameTextList.GetTable("Friend", "FRIEND_TEXT_17").text;
            }
            else if (hour > 0)
            {
                this.last_login_time_label_.text += hour + GameTextList.GetTable("Friend", "FRIEND_TEXT_18").text;
            }
            else if (min >= 0)
            {
                // min is never negative, so any time under an hour lands here, 0 minutes included.
                this.last_login_time_label_.text += min + GameTextList.GetTable("Friend", "FRIEND_TEXT_19").text;
            }

            this.SetButtonDelegate();

            // Only 2, 3 and 4 are handled; any other list_type leaves the buttons' visibility and
            // sprites as the previous SetItem left them.
            switch (in_item_data.list_type)
            {
                // フレンド
                case 2:
                    this.denial_button_.SetActive(true);
                    this.friend_button_.SetActive(true);

                    this.friend_button_.sprite_.spriteName = "button_detail";
                    this.denial_button_.sprite_.spriteName = "button_remove";
                    break;

                // 承認待ち
                case 3:
                    this.denial_button_.SetActive(true);
                    this.friend_button_.SetActive(true);

                    this.friend_button_.sprite_.spriteName = "button_approval";
                    this.denial_button_.sprite_.spriteName = "button_refusal";

                    break;

                // 申請中
                case 4:
                    // Applying rows keep only the cancel button; the denial button's sprite and
                    // collider are turned off.
                    this.denial_button_.SetActive(false);
                    this.friend_button_.SetActive(true);

                    this.friend_button_.sprite_.spriteName = "button_cancellation";

                    break;
            }

            // Resizes both sprites to match the newly assigned sprite names.
            this.friend_button_.sprite_.MakePixelPerfect();
            this.denial_button_.sprite_.MakePixelPerfect();

            // The texture file name is sex followed by five characters, starting at index 3, of
            // faceId and then of hairId, so both ids must print at least eight characters.
            // Example: faceId 12345678 contributes 45678.
            string sex = in_item_data.charaMakeData.sex.ToString();
            string face_id = in_item_data.charaMakeData.faceId.ToString().Substring(3, 5);
            string hair_id = in_item_data.charaMakeData.hairId.ToString().Substring(3, 5);
            
            // The portrait stays transparent until the load callback runs TextureApply.
            this.set_binder_texture_.ui_tex.alpha = 0.0f;

            // When the load finishes, the callback applies and shows the texture, then calls Apply
            // on the object passed back.
            this.enumerator_ = this.set_binder_texture_.LoadTexture(sex + face_id + hair_id + ".png", (p) => { this.TextureApply(); p.Apply(); });

            StartCoroutine(this.enumerator_);
        }

        public override void DestroyItem()
        {
            // Only the level number is despawned here; button delegates are cleared in OnDestroy.
            this.lv_number_.Despown();
        }

        /// <summary>
        /// 各ボタンにデリゲートをセットする
        /// </summary>
        public void SetButtonDelegate()
        {
            this.friend_button_.SetDelegate(PushFriendButton);
            this.denial_button_.SetDelegate(PushDenialButton);
        }

        /// <summary>
        /// フレンドボタンを押した時の分岐
        /// </summary>
        /// <param name="in_flag"></param>
        private void PushFriendButton(int in_flag)
        {
            // SendMessage looks for a method named PushFriendButton on send_object's components,
            // and FriendList declares one that takes FriendData; the int flag is ignored.
            this.send_object.SendMessage("PushFriendButton", this.item_data_);
        }

        /// <summary>
        /// 拒否ボタンを押した時の分岐
        /// </summary>
        private void PushDenialButton(int in_flag)
        {
            // Routed the same way to a method named PushDenialButton.
            this.send_object.SendMessage("PushDenialButton", this.item_data_);
        }

        /// <summary>
        /// テクスチャを張り付ける
        /// </summary>
        private void TextureApply()
        {
            // After MakePixelPerfect the size is forced to 110 by 157, the same size
            // FriendSearchWindow.MakePixelPerfect uses.
            this.set_binder_texture_.Apply();
            this.set_binder_texture_.ui_tex.alpha = 1.0f;
            this.set_binder_texture_.ui_tex.MakePixelPerfect();
            this.set_binder_texture_.ui_tex.SetDimensions(110, 157);
            this.set_binder_texture_.ui_tex.aspectRatio = 0.70093f;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Each button drops its delegates and the reference is cleared, skipping any Inspector
            // field left unassigned.
            if (denial_button_ != null && denial_button_.button_ != null)
            {
                denial_button_.button_.DelegateClear();
                denial_button_.button_ = null;
            }

            if (friend_button_ != null && friend_button_.button_ != null)
            {
                friend_button_.button_.DelegateClear();
                friend_button_.button_ = null;
            }
        }


        /// <summary>
        /// InspectorでセットするButtonのSetDataをし易くするためのクラス
        /// </summary>
        [Serializable]
        public class ButtonData
        {
            //UnityEditorで設定
            public UISprite sprite_;
            public Academy.UI.DecisionButton button_;


            public void SetActive(bool in_active)
            {
                // Only the sprite and collider are switched; the button's GameObject stays active.
                sprite_.enabled = in_active;
                button_.collider.enabled = in_active;
            }

            /// <summary>
            /// delegateメソッド引き渡し用のメソッド
            /// </summary>
            /// <param name="in_delegate"></param>
            public void SetDelegate(Academy.UI.ButtonTemplate.DelegateFlag in_delegate)
			{
				button_.SetDelegate(in_delegate);
            }
        }
    }
}
