/*
 * Wraps a DrumRoll number picker with an upper limit. Initialize computes the limit from the owned
 * count and the purchasable amount, then sets the starting number. In each Update, the rolled
 * value is pulled back under the limit while the picker is visible. Update also fires the
 * value-change callback whenever the number differs from the last value it reported.
 */
using System;
using System.Collections.Generic;
using Academy.UI;
using System.Linq;
using UnityEngine;

namespace Academy
{
    namespace Shop
    {        
        public class ShopDrumRoll : MonoBehaviour
        {
            // 増減ロール
            [SerializeField]
            private GameObject base_object_;
            [SerializeField]
            private DrumRoll drum_roll_;
            [SerializeField]
            private List<UIPanel> scroll_view_panel_list_ = new List<UIPanel>();

            public const int LimitMaxNum = 99;

            private int max_num_ = LimitMaxNum;
            /// <summary>
            /// Last value passed to the callback. Initialize sets it to -1 so the first Update
            /// afterwards reports whatever value the picker holds.
            /// </summary>
            private int pre_num_ = -1;

            private System.Action on_value_change_;

            /* loop無効ロールの値変化検出 */
            public void Initialize( int has_count, int init_value, int can_buy_num = LimitMaxNum, System.Action on_value_change = null )
            {
                pre_num_ = -1;
                SetMaxNum( has_count, can_buy_num );
                SetDrumNum( init_value, true );

                on_value_change_ = on_value_change;
            }

            /// <summary>
            /// Limit = 99 minus the owned count, capped by can_buy_num and then by 99. Example: own
            /// 90, can buy 20 gives 99 - 90 = 9, and min(20, 9) = 9. The final 99 cap only applies
            /// when has_count is negative.
            /// </summary>
            public void SetMaxNum( int has_count = 0, int can_buy_num = LimitMaxNum ){
                max_num_ = LimitMaxNum - has_count;

                max_num_ = Mathf.Min( can_buy_num, max_num_ );

                // 購入可能上限を超えないように
                if( max_num_ > LimitMaxNum ){
                    max_num_ = LimitMaxNum;
                }
            }

            /* 数取得 */
            public int GetDrumNum(){
                return drum_roll_.GetDrumNum ();
            }

            /* 数セット */
            public void SetDrumNum( int num, bool is_fast = false ){
                if( num > max_num_ ){
                    num = max_num_;
                }

                drum_roll_.DrumNumSet( num, is_fast );
            }

            public bool IsActive(){
                return base_object_.activeInHierarchy;
            }

            /// <summary>
            /// Restores both scroll panels to fixed positions and clip offsets. The list needs at
            /// least two entries.
            /// </summary>
            public void ShopDrumRollReset()
            {
                scroll_view_panel_list_[0].transform.localPosition = new Vector3(13.0f, 53.0f, 0.0f);
                scroll_view_panel_list_[0].clipOffset = new Vector2(0.0f,-62.0f);

                scroll_view_panel_list_[1].transform.localPosition = new Vector3(-67.0f, -2.0f, 0.0f);
                scroll_view_panel_list_[1].clipOffset = new Vector2(0.0f, -7.0f);
            }

            /// <summary>
            /// Skipped while the base object is missing or inactive in the hierarchy, so a limit
            /// lowered while the picker is hidden takes effect once it is shown.
            /// </summary>
            private void CheckMaxNum(){
                if( base_object_ == null || base_object_.activeInHierarchy == false ){
                    return;
                }

                if( drum_roll_.GetDrumNum() > max_num_ ){
                    drum_roll_.DrumNumSet( max_num_, false );
                }
            }

            private void CheckOnValueChange(){
                if( on_value_change_ == null ){
                    return;
                }

                // Unchanged values are ignored, so the callback runs once per distinct change and
                // not on every frame.
                if( pre_num_ == drum_roll_.GetDrumNum() ){
                    return;
                }

                pre_num_ = drum_roll_.GetDrumNum();
                on_value_change_();
            }

            #region Unity function
            // Use this for initialization
            void Start()
            {
                drum_roll_.InitializeScrollView( scroll_view_panel_list_ );
            }

            // Update is called once per frame
            void Update()
            {
                CheckMaxNum();
                CheckOnValueChange();
            }
            #endregion
        }
    }
}
