/*
 * Arcana button used in battle that sets the sorting order of the inherited status UI panel and
 * re-sorts every serialized effect depth set, clearing that list when destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.Common;

using Academy.Arcana;

namespace Academy
{
	namespace ArcanaBattle
	{
		public class BattleArcanaIcon : ArcanaButton
		{
			[SerializeField]
			private List<EffectDepthSet> effect_depth_set_list_ = new List<EffectDepthSet>();

			/// <summary>
			/// ステータスUIの並び順を設定.
			/// </summary>
			public void SetStatusSortingOrder(int in_sorting_order)
			{
				status_ui_panel_.sortingOrder = in_sorting_order;
			}
			
			/// <summary>
			/// Applies the same order to every entry; an empty list leaves everything unchanged.
			/// </summary>
			public void SetStatusEffectSortingOrder(int in_sorting_order)
			{
				foreach (EffectDepthSet eds in effect_depth_set_list_) {
					eds.ReSetSortingOrder(in_sorting_order);
				}
			}
			
			public override void OnDestroy()
			{
				base.OnDestroy();
				// Runs after the base class cleanup.
				effect_depth_set_list_.Clear();
			}
		}
	}
}
