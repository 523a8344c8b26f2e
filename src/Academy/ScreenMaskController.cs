/*
 * Places the left and right mask transforms 320 local units on either side of their parent's
 * origin when the object wakes.
 */
using UnityEngine;

namespace Academy {
    /// <summary>
    /// 画面のマスクを管理するクラス.
    /// </summary>
    public class ScreenMaskController : MonoBehaviour {
        // マスク位置の初期化
        private void Awake () {
            // 左
            this.mask_left_trans_.localPosition = new Vector3(-320.0f, 0.0f, 0.0f);
            // 右
            this.mask_right_trans_.localPosition = new Vector3(320.0f, 0.0f, 0.0f);
        }

        [SerializeField] private Transform mask_left_trans_;
        [SerializeField] private Transform mask_right_trans_;
    }
}
