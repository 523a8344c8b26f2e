/*
 * View for the prophecy result confirmation popup. It shows or hides the result base and the SNS
 * share area, takes handlers for the cancel, finish and SNS next buttons, chooses the finish
 * button's sprite, and moves the cancel and finish buttons to one of two layouts. Start fills the
 * SNS share label from the text bank.
 */
using UnityEngine;

namespace Academy.Prophecy
{
    /// <summary>
    /// ならしますか？ならしませんか？表示
    /// </summary>
    public class AnswerPopupChoices : MonoBehaviour
    {
        [SerializeField]
        private GameObject prophecy_end_base_ = null;   //!< 予言結果ポップアップ
        [SerializeField]
        private UI.ButtonTemplate cancel_button_ = null;        //!< 予言結果ポップアップキャンセルボタン
        [SerializeField]
        private UI.ButtonTemplate finish_button_ = null;        //!< 予言結果ポップアップ確定ボタン
        [SerializeField]
        private UISprite finish_sprite_ = null;         //!< ならしますのテキスト
        [SerializeField]
        private GameObject sns_share_base_ = null;       //!< SNS用
        [SerializeField]
        private UI.ButtonTemplate next_button_ = null;  //!< SNS　戻るボタン
        [SerializeField]
        private GameObject confident_obj_ = null;
        [SerializeField]
        private UILabel sns_share_label_ = null;

        #region MainFunctions
        public void SetProphecyEndActive(bool active)
        {
            prophecy_end_base_.SetActive(active);
        }

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        public void CancelButtonDelegate(Academy.UI.ButtonTemplate.DelegateFlag method)
        {
            // The handler goes straight to the button; this view keeps no copy of it.
            cancel_button_.SetDelegate(method);
        }

        /// <summary>
        /// 確定ボタン
        /// </summary>
        public void FinidhButtonDelegate(Academy.UI.ButtonTemplate.DelegateFlag method)
        {
            finish_button_.SetDelegate(method);
        }

        /// <summary>
        /// A free ride or a special prophecy category both pick the same finish sprite, and every
        /// other case picks the second one.
        /// </summary>
        public void FinishSpriteSet(bool free_ride)
        {
            // ツリー経由ならならすメッセージ表示
            if (free_ride)
            {
                finish_sprite_.spriteName = "prophecybranch_06";
            }
            else if (ProphecyUtil.IsSpecialProphecyCategory(AppGameData.temporary.select_prophecy_data))
            {
                finish_sprite_.spriteName = "prophecybranch_06";
            }
            else
            {
                finish_sprite_.spriteName = "prophecybranch_05";
            }
        }

        public void SetSnsButtonActive(bool active)
        {
            sns_share_base_.SetActive(active);
        }

        public void NextSnsButtonDelegate(Academy.UI.ButtonTemplate.DelegateFlag method)
        {
            next_button_.SetDelegate(method);
        }

        /// <summary>
        /// アルカナスロット表示時に
        /// </summary>
        public void SwitchLayoutByConfident(bool confident_flag)
        {
            // Only the vertical positions change between the two layouts; x and z stay at zero.
            if (confident_flag)
            {
                cancel_button_.transform.localPosition = new UnityEngine.Vector3(0.0f, -146.0f, 0.0f);
                finish_button_.transform.localPosition = new UnityEngine.Vector3(0.0f, -349.0f, 0.0f);
            }
            else
            {
                cancel_button_.transform.localPosition = new UnityEngine.Vector3(0.0f, -170.0f, 0.0f);
                finish_button_.transform.localPosition = new UnityEngine.Vector3(0.0f, -336.0f, 0.0f);
            }
        }
        #endregion

        // -------------------------------------------------
        // Unity Functions
        // -------------------------------------------------
        void Start()
        {
            // The share text is read once, at Start, from the "Prophecy" table.
            sns_share_label_.text = GameTextBank.GameTextList.GetTable("Prophecy", "SNS_SHARE_TEXT_01").text;
        }
    }
}
