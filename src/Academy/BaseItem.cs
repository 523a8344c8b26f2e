/*
 * Base for a pooled list row: the owning list calls SetItem with the row's data and a callback,
 * and a click hands that same data back through the callback.
 */
using UnityEngine;
using Academy.UI;

namespace Academy
{
	public class BaseItem<Item> : ButtonTemplate
	{
		[SerializeField] private int height_;

		public int height{
			get{
				return	height_;
			}
		}

		public GameObject send_object {
			get{
				return send_object_;
			}
			set{
				send_object_ = value;
			}
		}

		public delegate void PushItemDelegate( Item item );

		protected Item item_data_;
		private PushItemDelegate push_item_delegate_;
		private GameObject send_object_ = null;

		public virtual void SetItem( Item in_item_data, PushItemDelegate in_delegate )
		{
			item_data_	= in_item_data;
			push_item_delegate_ = in_delegate;
		}
		
		public virtual void DestroyItem()
		{
		}

		/// <summary>
		/// A row clicked before SetItem, or given a null callback, does nothing.
		/// </summary>
		public override void Click ()
		{
			if( push_item_delegate_ != null ) 
			{
				push_item_delegate_( item_data_ );
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			push_item_delegate_ = null;
			send_object_ = null;
		}
	}
}
