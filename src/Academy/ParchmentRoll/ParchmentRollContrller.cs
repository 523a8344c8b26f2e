/*
 * Drives a parchment scroll display. One curve animation moves the base in and out, and a second
 * one rolls the scroll open or closed. While a roll runs, the component stays enabled, so Update
 * copies the roll animation's current timer plus a small offset into the background texture's
 * fillAmount. Awake disables the component, and each roll's completion callback disables it again,
 * so Update only does work during a roll.
 */
using UnityEngine;

namespace Academy.ParchmentRoll
{
    public class ParchmentRollContrller : MonoBehaviour
    {
        #region Inspector
        [SerializeField]
        private Common.MoveCurveAnimation base_animation_ = null;       //!< 台紙のアニメーション
        [SerializeField]
        private Common.MoveCurveAnimation roll_animation_ = null;       //!< 巻のアニメーション
        [SerializeField]
        private UITexture back_texture_ = null;                         //!< 背景テクスチャ
        #endregion
        
        
        #region Fields
        /// <summary>
        /// デバイスが違えばピクセルの座標もずれるので調整する
        /// </summary>
        private readonly float offst_roll_fill_amount_ = 0.05f;         //!< サイズ更新調整値
        #endregion


        #region Functions
        /// <summary>
        /// 登場
        /// </summary>
        public void In(System.Action in_end)
        {
            // Target 1 is passed for entry here and 0 for exit in Out; the caller's callback goes
            // straight to the animation.
            base_animation_.StartAnimation(1, in_end);
        }

        /// <summary>
        /// 退場
        /// </summary>
        public void Out(System.Action in_end)
        {
            base_animation_.StartAnimation(0, in_end);
        }

        /// <summary>
        /// 羊皮紙を開く
        /// </summary>
        public void Open(System.Action in_end)
        {
            enabled = true;
            // The component disables itself before the caller's callback runs. in_end is invoked
            // without a null check, so callers must pass an action.
            roll_animation_.StartAnimation(1, () => { enabled = false; in_end(); }); //終了後自身を無効化する
            // The fill is set once right away, so the first frame already matches the animation's
            // starting timer instead of waiting for Update.
            back_texture_.fillAmount = roll_animation_.current_timer + offst_roll_fill_amount_; //オフセット値を加算して、表示の完了をユーザーに感じさせるような調整を加える
        }

        /// <summary>
        /// 羊皮紙を閉じる
        /// </summary>
        public void Close(System.Action in_end)
        {
            enabled = true;
            roll_animation_.StartAnimation(0, () => { enabled = false; in_end(); }); //終了後自身を無効化する
            back_texture_.fillAmount = roll_animation_.current_timer + offst_roll_fill_amount_; //オフセット値を加算して、表示の完了をユーザーに感じさせるような調整を加える
        }
        #endregion


        #region UnityMethod
        void Awake()
        {
            // The component starts disabled so Update does not touch the texture until Open or
            // Close enables it.
            enabled = false;
        }

        void Update()
        {
            // For example, a timer of 0.5 gives a fill of 0.55, so the texture stays slightly
            // ahead of the roll.
            back_texture_.fillAmount = roll_animation_.current_timer + offst_roll_fill_amount_;
        }
        #endregion
    }
}
