using UnityEngine;
using Academy.UI;

namespace Academy.ArcanaBattle
{
	/// <summary>
	/// 捕獲メーター　編成専用
	/// </summary>
	public class CaptureMeter : Academy.UI.MeterBase
	{
		/// <summary>
		/// ゲージメーター
		/// </summary>
		[SerializeField]
		protected UISprite sub_meter_sprite_;
		
	
		/// <summary>
		/// 更新
		/// </summary>
		protected override void OnProc()
		{
			// current_value is treated as a percentage, so 50 gives a fill of 0.5; values outside
			// 0 to 100 are passed through unclamped.
			this.sub_meter_sprite_.fillAmount = this.current_value / 100f;
		
		}
	

		
		/// <summary>
		/// 破棄
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			this.sub_meter_sprite_ = null;
		}

	}
}
