/*
 * One reel of the number drum. Its direct children are the digit entries, collected lazily in
 * child order by SetReel, and a UICenterOnChild decides which one is centered. Reading the value
 * parses the centered child's name as an integer, while setting or stepping centers the child at
 * an index. Children must therefore be named by their digits in the same order as their indices.
 */
using UnityEngine;

namespace Academy.Prophecy
{
    public class AnswerDrumRollNum : MonoBehaviour
    {
        [SerializeField]
        private UICenterOnChild reel_center_ = null;        //!< 中央に置かれてる子を取得するためのクラス
        /// <summary>
        /// Filled on the first access to reel_transform and kept afterwards; later changes to the
        /// children are not picked up.
        /// </summary>
        private Transform[] reel_transform_ = null;

        #region Accessor
        public Transform[] reel_transform
        {
            get
            {
                if (reel_transform_ == null)
                {
                    SetReel();
                }
                return reel_transform_;
            }
        }
        #endregion


        #region MainFunction
        /// <summary>
        /// 数値をセット
        /// </summary>
        public void NumSet(int num)
        {
            // num must be from 0 to the child count minus one, or the array index is out of range.
            reel_center_.CenterOn(reel_transform[num]);
        }

        /// <summary>
        /// センターにある要素を取得
        /// </summary>
        public int GetCenterNum()
        {
            // When nothing is centered yet, the reel reads as 0.
            if (reel_center_.centeredObject == null)
            {
                return 0;
            }
            return int.Parse(reel_center_.centeredObject.name);
        }

        /// <summary>
        /// ドラムリールの数を移動させる
        /// </summary>
        public void ReelNumMove(bool up_move)
        {
            // Unlike GetCenterNum, this reads the centered child without a null check, so a child
            // must already be centered.
            int num = int.Parse(reel_center_.centeredObject.name);

            if (up_move)
            {
                num += 1;
                // Stepping wraps around. With ten children, 9 up gives 0 and 0 down gives 9.
                if (num >= reel_transform.Length)
                {
                    num = 0;
                }

            }
            else
            {
                num -= 1;

                if (num < 0)
                {
                    num = reel_transform.Length - 1;
                }
            }
            
            reel_center_.CenterOn(reel_transform[num]);
        }

        /// <summary>
        /// 移動が完了したら
        /// </summary>
        public void CenterFinished()
        {
            reel_center_.enabled = true;
        }
        #endregion

        #region InternalFunction
        /// <summary>
        /// リールの子要素を取得
        /// </summary>
        private void SetReel()
        {
            int index = 0;
            reel_transform_ = new Transform[transform.childCount];
            foreach (Transform tm in transform)
            {
                reel_transform_[index] = tm;
                ++index;
            }

            // Each finished centering move re-enables the centering component through
            // CenterFinished.
            reel_center_.onFinished = CenterFinished;
        }
        #endregion
    }
}
