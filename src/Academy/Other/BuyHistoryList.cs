/*
 * Scrollable purchase-history list whose visible area and scroll bar height change with a view
 * mode.
 */
using UnityEngine;
using Academy.UI;
using Academy.Common;

using Academy.GameData;
using API;
using Academy;

namespace Academy.Other
{
	/// <summary>
	/// 購入履歴リストクラス
	/// </summary>
	public class BuyHistoryList : BaseList<API.GetAmethystData.DepositData>
	{
        public const int DefaultMode = -1;
        public const int TarotCampaignMode = 0;

		/// <summary>
		/// モードによってスクロールバーの大きさ等が変わる
		/// </summary>
		/// <param name="mode">モード</param>
		public void SwitchViewMode(int mode)
		{
			// The clip region is copied, its y offset and height (w) are changed, and it is
			// written back as the base region. Mode 0 gives y -130, height 265, bar 280; any other
			// value, including DefaultMode -1, gives y -245, height 490, bar 480.
			Vector4 l_rect	= ui_panel.finalClipRegion;
            int l_bar_h = 490;
            switch (mode) {
                case TarotCampaignMode:
                    l_rect.y        = -130;
                    l_rect.w		= 265f;
                    l_bar_h			= 280;
                    break;
                    
                default: {
					l_rect.y        = -245f;
                    l_rect.w		= 490f;
                    l_bar_h			= 480;
                    break;
                }
            }

			ui_panel.baseClipRegion	= l_rect;
            scroll_bar.backgroundWidget.SetDimensions(scroll_bar.backgroundWidget.width, l_bar_h);
        }
		 
	}
}
