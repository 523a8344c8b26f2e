/*
 * A generic base for pull-down items that keeps a controller reference and one data value of type
 * T, which subclasses may handle differently by overriding SetPullDownItemData.
 */
using UnityEngine;

namespace Academy.Birthday
{
	public class BasePullDownItem<T> : MonoBehaviour
	{
		public PullDownController pull_down_contrller
		{
			get
			{
				return	pull_down_contrller_;
			}
			set
			{
				pull_down_contrller_ = value;
			}
		}

		private PullDownController pull_down_contrller_ = null;

		private T pull_down_item_data_ = default(T);

		public virtual void SetPullDownItemData(T in_data)
		{
			pull_down_item_data_ = in_data;
		}
	}
}
