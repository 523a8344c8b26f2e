/*
 * Sets the render queue and the sorting order on the renderers of every descendant of this object.
 * It recurses depth-first through the children and leaves the object's own renderer alone.
 * OnEnable applies queue_ once and disables the component, while the ReSet methods reapply a value
 * only when it changes. sorting_order_ is applied only through ReSetSortingOrder.
 */
using UnityEngine;
using Academy;

namespace Academy
{
	namespace Common
	{
		/// <summary>
		/// SortingOrderないしSortingOrderをもつRendererをエフェクトクラス.
		/// </summary>
		public class EffectDepthSet : MonoBehaviour
		{
			/// <summary>
			/// SortingOrder値.
			/// </summary>
			[SerializeField]
			private int sorting_order_ = 0;

			/// <summary>
			/// キューの設定値.
			/// </summary>
			[SerializeField]
			private int queue_ = 4000;

			/// <summary>
			/// 外部からのキュー値の変更.
			/// </summary>
			/// <param name="queue">キューの設定値.</param>
			public void ReSetQueue(int queue)
			{
				// When the value is unchanged the hierarchy walk is skipped, so repeated calls
				// with the same queue do nothing.
				if(queue_ != queue)
				{
					queue_ = queue;
					SetQueue(transform);
				}
			}

			/// <summary>
			/// 外部からのsorting_order値の変更.
			/// </summary>
			/// <param name="in_sorting_order">SortingOrder値.</param>
			public void ReSetSortingOrder(int in_sorting_order)
			{
				if (sorting_order_ != in_sorting_order)
				{
					sorting_order_ = in_sorting_order;
					SetSortingOrder(transform, in_sorting_order);
				}
			}

			
			/// <summary>
			/// スプライトレンダラーのオーダーを再帰的に設定する.
			/// </summary>
			private void SetSortingOrder(Transform in_parent, int in_sorting_order)
			{
				for(int i = 0; i < in_parent.childCount ; i ++)
				{
					Transform child = in_parent.GetChild(i).transform;
					SetSortingOrder(child, in_sorting_order);
					
					Renderer renderer_ = child.GetComponent<Renderer>();
					if( renderer_ != null )
					{
						renderer_.sortingOrder = in_sorting_order;
					}
				}
			}

			/// <summary>
			/// 唯一のスプライトレンダラーのマテリアルのqueueを再帰的に設定する.
			/// </summary>
			private void SetQueue(Transform parent)
			{
				for (int i = 0; i < parent.childCount; i++)
				{
					GameObject child = parent.GetChild(i).gameObject;
					SetQueue(child.transform);
					
					Renderer renderer = child.GetComponent<Renderer>();
					if (renderer != null)
					{
						int queue = queue_;
						// Reading renderer.material gives the renderer its own material instance,
						// so the queue change does not reach other objects that share the
						// material.
						renderer.material.renderQueue = queue;
					}
				}
			}

			/// <summary>
			/// Activeになった時呼ばれる.
			/// </summary>
			private void OnEnable()
			{
				SetQueue(transform);
				// Disabling the component keeps OnEnable from running again when the GameObject is
				// reactivated. Only re-enabling the component repeats it.
				enabled = false;
			}
		}
	}
}
