/*
 * Shows the present badge sprite and number label only while the count is above zero. Each frame
 * it compares the last count it showed with the user's presentBadge value, so a changed server
 * value is redrawn without any outside call.
 */
using UnityEngine;
using Academy.Common;

namespace Academy.Common
{
    public class PresentBadge : BadgeNum
    {
        [SerializeField]
        UISprite sprite_;

        /// <summary>
        /// Last count passed to BadgeNumSet; Update compares against it, so an unchanged server
        /// value causes no redraw.
        /// </summary>
        int last_present_badge_;

        /// <summary>
        /// バッジ数値表示
        /// </summary>
        public override void BadgeActiveSet(bool in_active)
        {	
            // プレゼントバッジ表示
            sprite_.enabled = in_active;
            // 数値表示
            badge_num_label_.enabled = in_active;
        }

        /// <summary>
        /// バッジ表示
        /// </summary>
        /// <param name="in_num">表示したい数値</param>
        public override void BadgeNumSet(int in_num)
        {
            base.BadgeNumSet (in_num);
            last_present_badge_ = in_num;

            bool is_active = false;
            
            // Zero or a negative count hides both the sprite and the label; for example 3 shows
            // "on", 0 hides.
            if (in_num > 0)
            {
                is_active = true;
            }
            
            BadgeActiveSet (is_active);
        }

        void Update()
        {
            if (last_present_badge_ != GameSystem.user.user_info.presentBadge)
            {
                // サーバーの値と一致しない場合
                BadgeNumSet( GameSystem.user.user_info.presentBadge );
            }
        }
    }
}
