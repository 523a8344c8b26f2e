/*
 * A FriendObjectBase that holds the search-result window's labels, level number, yes and no
 * buttons, scale animation and portrait, and exposes them through read-only properties for other
 * code to fill and animate. FriendController creates it at zero scale and removes its yes and no
 * buttons from the global button controller's list.
 */
using Academy.Common;
using Academy.UI;
using UnityEngine;

namespace Academy.Friend
{
    public class FriendSearchWindow : FriendObjectBase
    {
        //UnityEditorで設定
        [SerializeField]
        private UILabel name_label_;
        [SerializeField]
        private UILabel main_degree_label_;
        [SerializeField]
        private UILabel all_hit_label_;
        [SerializeField]
        private UILabel last_login_label_;
        [SerializeField]
        private NumberSprite level_sprite_number_;
        [SerializeField]
        private DecisionButton yes_button_;
        [SerializeField]
        private DecisionButton no_button_;
        [SerializeField]
        private ScaleCurveAnimation scale_animation_;
        [SerializeField]
        private SetBinderTexture set_binder_texture_;
        [SerializeField]
        private UISprite face_back_sprite_;

        /// <summary>
        /// コントローラから読み込む場合のみ利用
        /// </summary>
        public override void Preparation(FriendController in_controller)
        {
            // Adds nothing to the base class's collection of panels and buttons.
            base.Preparation(in_controller);
        }

        /// <summary>
        /// 子と自分のスケールを初期化する
        /// </summary>
        public void MakePixelPerfect()
        {
            // Needs at least one child. Afterwards the portrait is set to 110 by 157, the size
            // FriendItem uses, and its backing sprite to 124 by 136.
            NGUITools.MakePixelPerfect(transform.GetChild(0));
            this.set_binder_texture_.ui_tex.width = 110;
            this.set_binder_texture_.ui_tex.height = 157;
            this.face_back_sprite_.width = 124;
            this.face_back_sprite_.height = 136;
        }

        private void OnDestroy()
        {
            // Clears each button's delegates and drops the reference, skipping any button that was
            // not assigned.
            if (this.yes_button_ != null)
            {
                this.yes_button_.DelegateClear();
                this.yes_button_ = null;
            }

            if (this.no_button_ != null)
            {
                this.no_button_.DelegateClear();
                this.no_button_ = null;
            }
        }
        
        /// <summary>
        /// プレイヤー名
        /// </summary>
        public UILabel name_label
        {
            get { return this.name_label_; }
        }
        /// <summary>
        /// 称号
        /// </summary>
        public UILabel main_degree_label
        {
            get { return this.main_degree_label_; }
        }
        public UILabel all_hit_label
        {
            get { return this.all_hit_label_; }
        }
        public UILabel last_login_label
        {
            get { return this.last_login_label_; }
        }
        /// <summary>
        /// 数字スプライト
        /// </summary>
        public NumberSprite level_sprite_number
        {
            get { return this.level_sprite_number_; }
        }
        public DecisionButton yes_button
        {
            get { return this.yes_button_; }
        }
        public DecisionButton no_button
        {
            get { return this.no_button_; }
        }
        public ScaleCurveAnimation scale_animation
        {
            get { return this.scale_animation_; }
        }
        public SetBinderTexture set_binder_texture
        {
            get { return this.set_binder_texture_; }
        }
    }
}
