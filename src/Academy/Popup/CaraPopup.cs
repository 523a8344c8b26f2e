/*
 * Runs a character speech-balloon popup that can show a web page inside the balloon. SetData
 * stores its arguments and resets the balloon. A chain of callbacks then runs in order: texture
 * load, slide in, scale up, and finally DataSetting, which enables input and positions the web
 * view. Click runs the reverse chain: scale down, hide the web view, slide out, call the delegate
 * and return the popup to the pool. Close skips that chain.
 */
using UnityEngine;
using System.Collections;
using Academy;
using Academy.Common;
using System.Collections.Generic;

namespace Academy.Popup
{
    /// <summary>
    /// キャラ吹き出しポップアップ
    /// </summary>
    public class CaraPopup : Academy.UI.ButtonTemplate
    {
        [SerializeField]
        private UILabel text_;
        [SerializeField]
        private System.Collections.Generic.List<Transform> web_view_point_ = new System.Collections.Generic.List<Transform>();

        [SerializeField]
        private Transform slider_;
        [SerializeField]
        private UIPanel popup_panel_;
        [SerializeField]
        private BoxCollider button_collider_;
        [SerializeField]
        private UIPanel scroll_panel_;
        [SerializeField]
        private Transform scroll_sprite_;
        /// <summary>
        /// Receives the character texture that WaitLoadTexture looks up from the tag.
        /// </summary>
        [SerializeField]
        private SetBinderTexture binder_chara_;

        [SerializeField]
        private WebViewController web_view_controller_;

        [SerializeField]
        private Academy.Common.MoveCurveAnimation move_anima_;
        [SerializeField]
        private Academy.Common.ScaleCurveAnimation scale_anima_;
        [SerializeField]
        private AndroidBackKey android_back_key_;
        /// <summary>
        /// キャラ吹き出しセット時のデータ
        /// </summary>
        [System.Serializable]
        public class DataParam
        {
            public string url;
            public Academy.UI.ButtonTemplate.DelegateFlag method;
            public int panel_depth;
            public Camera scene_camera;
            public string tag;
        }
        /// <summary>
        /// Holds SetData's arguments until the opening animations finish and EndBallonAnimation
        /// passes them to DataSetting.
        /// </summary>
        private DataParam data_param_ = new DataParam();

        private UISlider ui_slider_;
        private UIDragScrollView drag_scroll_;

        #region タッチ処理
        /// <summary>
        /// ポップアップ消去時押下判定を殺します
        /// </summary>
        public override void Click()
        {
            // The collider stays off for the whole close sequence, so a second tap cannot start it
            // again. The back key is also given no target while closing.
            button_collider_.enabled = false;
            scale_anima_.PlayScaleAimation(1, EndCloseBallonAnimation,0);
            android_back_key_.SetSendMessageObject();
        }

        /// <summary>
        /// ジャンプ開始時表示
        /// </summary>
        /// <param name="url"></param>
        public void SetData(string url, Academy.UI.ButtonTemplate.DelegateFlag method, int panel_depth , Camera scene_camera ,  string tag = "TEACHER_JEAN")
        {
            // With no back-key target and the collider off, the popup ignores input until
            // DataSetting enables both after the opening animations.
            android_back_key_.SetSendMessageObject();
            button_collider_.enabled = false;
            data_param_.url = url;
            data_param_.method = method;
            data_param_.panel_depth = panel_depth;
            data_param_.scene_camera = scene_camera;
            data_param_.tag = tag;

            //先行で表示位置を準備する
            popup_panel_.depth = panel_depth;
            // Sets the balloon to zero scale and the character to a fixed start position, so the
            // opening animations grow and slide them in.
            scale_anima_.transform.localScale = Vector3.zero;
            move_anima_.transform.localPosition = new Vector3(910f, -295f, 0f);

            StartCoroutine(WaitLoadTexture());
        }

        /// <summary>
        /// キャラクタースプライトを読み込み指定のキャラクターに切替え
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitLoadTexture()
        {
            // Waits until the texture for the tag is loaded and applied before the slide-in
            // animation starts.
            yield return StartCoroutine(binder_chara_.LoadTexture(TextureList.GetFileName(data_param_.tag), (p) => { p.Apply(); }));
            move_anima_.StartAnimation(0, BallonAnimation);
        }

        /// <summary>
        /// 吹き出しスケールアニメ後にスクリプト表示
        /// </summary>
        void BallonAnimation()
        {
            scale_anima_.PlayScaleAimation(0, EndBallonAnimation,0);
        }

        /// <summary>
        /// 吹き出しのアニメが完了した後に表示位置を調整
        /// </summary>
        private void EndBallonAnimation()
        {
            DataSetting(data_param_.url, data_param_.method, data_param_.panel_depth, data_param_.scene_camera, data_param_.tag);
        }

        /// <summary>
        /// 使い行程第一段階
        /// ウインドウ消去とスプライトの終わり方をコントロール(吹き出しのアニメーション)
        /// </summary>
        private void EndCloseBallonAnimation()
        {
            // Hides the web view before the slide-out animation runs.
            DeleteWebview();
            move_anima_.StartAnimation(1, EndCloseMoveAnimation);
        }

        /// <summary>
        /// 使い行程第二段階
        /// 移動アニメを終わった時にスプライトの移動を完了させる
        /// </summary>
        private void EndCloseMoveAnimation()
        {
            // The caller's delegate runs before the popup returns to the pool.
            CallDelegate();
            GameSystem.popup_manager.Despawn(this.transform, PopupManager.PopupID.Jan);
        }
        #endregion

        /// <summary>
        /// 表示データをセットしWebViewを表示
        /// </summary>
        /// <param name="url"></param>
        /// <param name="method"></param>
        /// <param name="panel_depth"></param>
        /// <param name="scene_camera"></param>
        /// <param name="tag"></param>
        private void DataSetting(string url, Academy.UI.ButtonTemplate.DelegateFlag method, int panel_depth, Camera scene_camera, string tag = "TEACHER_JEAN")
        {
            SetDelegate(method);
            popup_panel_.depth = panel_depth;
            scroll_sprite_.localPosition = new Vector3(scroll_sprite_.localPosition.x, 0f, scroll_sprite_.localPosition.y);
            scroll_panel_.clipOffset = Vector2.zero;
            button_collider_.enabled = true;
            android_back_key_.SetSendMessageObject(this.gameObject);

            //[WebViewのセット]
            Vector3 screenPos1 = scene_camera.WorldToScreenPoint(web_view_point_[0].position);
            Vector3 screenPos2 = scene_camera.WorldToScreenPoint(web_view_point_[1].position);

            // With a null url no web view is set up, but the popup still becomes clickable and
            // answers the back key.
            if (url != null)
            {
                web_view_controller_.Init();
                web_view_controller_.SetMargins((int)screenPos1.x, UnityEngine.Screen.height - (int)screenPos1.y, UnityEngine.Screen.width - (int)screenPos2.x, (int)screenPos2.y);
                web_view_controller_.LoadURL(url);
                web_view_controller_.Draw(true);
            }
        }

        #region incファイル
        /// <summary>
        /// WebViewを非表示
        /// </summary>
        private void DeleteWebview()
        {
            web_view_controller_.Draw(false);
        }
        #endregion

        #region その他
        /// <summary>
        /// 削除
        /// </summary>
        public void Close()
        {
            // Skips both close animations and the delegate, so unlike Click the caller is not
            // notified.
            GameSystem.popup_manager.Despawn(this.transform, PopupManager.PopupID.Jan);
            //ジャンプ表示中にCardをクリックしないように当たり判定を触らなくする
            button_collider_.enabled = false;
        }
        #endregion

        /// <summary>
        /// バグ防止
        /// </summary>
        public override void OnDestroy()
        {
            // Releases the serialized and cached references once the object is destroyed.
            base.OnDestroy();

            text_ = null;

            slider_ = null;
            popup_panel_ = null;
            button_collider_ = null;
            scroll_panel_ = null;
            scroll_sprite_ = null;

            ui_slider_ = null;
            drag_scroll_ = null;
        }
    }
}
