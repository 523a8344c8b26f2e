/*
 * Popup for choosing how much gold to bet. GoldDataSet computes the ceiling as player level times
 * 100, capped at 10000 and then at the gold the player holds, and shows the level-based cap. The
 * drum is the input, and Update clamps it every frame so it never reads above the ceiling. The max
 * and clear buttons set the drum to the ceiling or to zero, and the caller supplies the OK and
 * cancel handlers.
 */
using UnityEngine;
using Academy.UI;

namespace Academy.Prophecy
{
    /// <summary>
    /// 賭けるゴールドを選ぶ
    /// </summary>
    public class AnswerPopupGold : MonoBehaviour
    {
        private const int LimitMaxGoldNum = 10000;

        #region Inspector
        [SerializeField]
        private GameObject gold_base_object_ = null;    //!< ゴールドを管理してる親
        [SerializeField]
        private UI.ButtonTemplate ok_button_ = null;    //!< ゴールド選択ポップアップ確定ボタン
        [SerializeField]
        private UI.ButtonTemplate no_button_ = null;    //!< ゴールド選択ポップアップキャンセルボタン
        [SerializeField]
        private UI.ButtonTemplate bet_max_button_ = null;       //!< 賭け金満タンボタン
        [SerializeField]
        private UI.ButtonTemplate bet_clear_button_ = null;     //!< 賭け金リセットボタン
        [SerializeField]
        private Academy.Common.SpriteNumber gold_max_num_ = null;		//!<ゴールド最高所持値
        [SerializeField]
        private AnswerDrumRoll drum_roll_ = null;       //!< ドラムロール
        #endregion

        #region Fields
        /// <summary>
        /// 最大ゴールド枚数
        /// </summary>
        private int max_gold_num_ = 0;

        /// <summary>
        /// プレイヤーの所持金額加工
        /// </summary>
        private int gold_level_base_ = 100;
        #endregion

        #region MainFunctions
        /// <summary>
        /// 賭けられる最大ゴールドを設定
        /// </summary>
        public void GoldDataSet()
        {
            // Level 25 gives 2500; level 150 gives 15000, which is capped to 10000.
            max_gold_num_ = GameSystem.user.parameter.level * gold_level_base_;

            if (max_gold_num_ > LimitMaxGoldNum)
            {
                max_gold_num_ = LimitMaxGoldNum;
            }

            // This copy is taken before the money cap. With 800 gold at level 25, the ceiling
            // becomes 800 but the display shows 2500.
            var current_num = max_gold_num_;

            // 最大可能ゴールド量より習得ゴールド量が小さかったら
            if (max_gold_num_ > GameSystem.user.item_data.money)
            {
                // 最大ゴールド量は習得ゴールドにする
                max_gold_num_ = GameSystem.user.item_data.money;
            }

            gold_max_num_.SetNum(current_num);

            gold_max_num_.SetDepth(7);
        }    

        /// <summary>
        /// 確定・キャンセルボタンの処理を設定
        /// </summary>
        public void ButtonDelegateSet(ButtonTemplate.DelegateFlag ok_mathod, ButtonTemplate.DelegateFlag no_method)
        {
            ok_button_.SetDelegate(ok_mathod);
            no_button_.SetDelegate(no_method);
        }

        /// <summary>
        /// ドラムを回した結果を取得
        /// </summary>
        public int GetBetDrumNum()
        {
            return drum_roll_.GetDrumNum();
        }

        /// <summary>
        /// ベット金額の初期化
        /// </summary>
        public void BetGoldReset()
        {
            // The flag argument is ignored by BetClearButton, so any value resets the drum to
            // zero.
            BetClearButton(0);
        }

        /// <summary>
        /// ゴールド選択の表示切り替え
        /// </summary>
        public void SetGoldActive(bool active)
        {
            gold_base_object_.SetActive(active);
        }
        #endregion

        #region UnityMethod
        void Start()
        {
            // The max and clear handlers are hooked here, while OK and cancel come from
            // ButtonDelegateSet.
            bet_max_button_.SetDelegate(BetMaxButton);
            bet_clear_button_.SetDelegate(BetClearButton);
        }

        /// <summary>
        /// Until GoldDataSet runs, the ceiling is 0, so any nonzero drum value is reset to zero.
        /// </summary>
        void Update()
        {
            // 押し過ぎてドラムを回しすぎたら戻す
            if (drum_roll_.GetDrumNum() > max_gold_num_)
            {
                drum_roll_.DrumNumSet(max_gold_num_);
            }
        }
        #endregion

        #region InternalFunction
        /// <summary>
        /// 賭け金МAXボタン
        /// </summary>
        private void BetMaxButton(int flag)
        {
            // 最大ゴールド枚数セット
            drum_roll_.DrumNumSet(max_gold_num_);
        }

        /// <summary>
        /// 賭け金をクリアするボタン
        /// </summary>
        private void BetClearButton(int flag)
        {
            // ドラムを0に戻す
            drum_roll_.DrumNumSet(0);
        }
        #endregion 
    }
}
