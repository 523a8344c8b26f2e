/*
 * Multi-digit number input made of reels. Each AnswerDrumRollNum is one reel, with index 0 as the
 * ones digit. Awake wires up/down arrow buttons whose return_flag encodes both the reel and the
 * direction, and ArrowButtonPush decodes it and steps that reel. GetDrumNum reads each reel's
 * centered digit from the highest index down and parses the result as an integer. DrumNumSet does
 * the reverse by zero-padding the number to the reel count. InitializeScrollView makes each reel
 * re-center once its scroll view stops.
 */
using UnityEngine;
using Academy.UI;

namespace Academy.Prophecy
{
    /// <summary>
    /// 回答時ドラム
    /// </summary>
    public class AnswerDrumRoll : MonoBehaviour
    {
        #region Inspector
        [SerializeField]
        private AnswerDrumRollNum[] drum_roll_num_ = null;      //!< ドラムの部品リスト
        [SerializeField]
        private ButtonTemplate[] up_button_= null;              //!< 数字を上げるボタン
        [SerializeField]
        private ButtonTemplate[] down_button_ = null;           //!< 数字を下げるボタン
        
        #endregion

        #region UnityMethod
        void Awake()
        {
            // View設定.
            for (int i = 0; i < up_button_.Length; i++)
            {
                up_button_[i].SetDelegate(ArrowButtonPush);
                // Up button i reports i+1 and down button i reports -(i+1), so the value is never
                // zero and the sign gives the direction. Pressing down on reel 2 sends -3.
                // down_button_ must have at least as many entries as up_button_.
                up_button_[i].return_flag = i+1;
                down_button_[i].SetDelegate(ArrowButtonPush);
                down_button_[i].return_flag = -(i+1);
            }
        }

        /// <summary>
        /// 開始
        /// </summary>
        void Start()
        {
            InitializeScrollView();
        } 
        #endregion

        /// <summary>
        /// 揃えるスクロールアイテムにUICenterOnChildを機能させるように制御
        /// </summary>
        public void InitializeScrollView()
        {
            // Without reels there is nothing to hook up.
            if (drum_roll_num_ == null)
            {
                Debug.LogWarning("Invalid object.");
                return;
            }

            // ドラムの回数だけ回す
            for (int i = 0; i < drum_roll_num_.Length; i++)
            {
                // スクロールビューを取得
                var scroll_view = drum_roll_num_[i].transform.parent.GetComponent<UIScrollView>();
                // A missing component stops the whole loop, so later reels stay unhooked.
                if (scroll_view == null)
                {
                    Debug.LogWarning("Not set component.");
                    return;
                }

                // 中央調整をするアイテムを取得
                var center_on_child = drum_roll_num_[i].GetComponent<UICenterOnChild>();
                if (center_on_child == null)
                {
                    Debug.LogWarning("Not set component.");
                    return;
                }

                // スクロールビューのスクロールが停止したとき
                scroll_view.onStoppedMoving += () =>
                {
                    // UICenterOnChildが機能していなくなったら機能させる
                    if (center_on_child.enabled == false)
                    {
                        // Centering is switched back on after the scroll stops, so the reel
                        // settles on a child again after being dragged.
                        center_on_child.enabled = true;
                    }
                };
            }
        }

        /// <summary>
        /// ナンバーの結果を取得
        /// </summary>
        public int GetDrumNum()
        {
            // With reel 2 at 0, reel 1 at 2 and reel 0 at 5, the string becomes "025", which
            // parses to 25. With no reels, the string stays empty, which int.Parse rejects.
            string num = string.Empty;

            // ドラム部品の総数 -> 0
            for (int i = drum_roll_num_.Length - 1; i >= 0; i--)
            {
                // 中央の番号を取得
                num = num + drum_roll_num_[i].GetCenterNum().ToString();
            }
            return int.Parse(num);
        }

        /// <summary>
        /// ナンバーを数字から設定
        /// </summary>
        public void DrumNumSet(int num)
        {
            // 数字を桁数分の文字列に変更
            string str_num = num.ToString().PadLeft(drum_roll_num_.Length, '0');
            
            // With three reels, 25 pads to "025": "0" goes to reel 2, "2" to reel 1 and "5" to
            // reel 0. A number longer than the reel count only fills the reels from its leading
            // digits.
            int reel_max = drum_roll_num_.Length - 1;
            for (int i = 0; i < drum_roll_num_.Length; i++)
            {
                // 大きい位の桁から入れていくので反転する
                drum_roll_num_[reel_max].NumSet(int.Parse(str_num.Substring(i, 1)));
                reel_max--;
            }
        }

        #region MainFunctions
        private void ArrowButtonPush(int num)
        {
            // The sound plays on every press, before the reel moves.
            CRI.AtomAudioPlayer.Play("PROPHECY_DRUMROLL");
            // 押されたのがDownならfalse
            if (num < 0)
            {
                // The sign is dropped so the one-based reel number can index the array.
                num *= -1;
                drum_roll_num_[num-1].ReelNumMove(false);
            }
                
            // 押されたのがUpならtrue
            else
            {
                drum_roll_num_[num-1].ReelNumMove(true);
            }
        }

        #endregion

    }
}
