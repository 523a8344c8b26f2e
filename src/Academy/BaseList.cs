/*
 * Runs a virtualised vertical list on the pool base class. Init picks the row prefab and makes the
 * pool, and CreateList, AddList and InsertList set the scroll range and spawn rows. Each Update
 * that sees the scroll object move spawns rows entering the window and despawns rows leaving it.
 * item_object_list_ pairs each live row with its data.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Academy;
using Academy.Common;

namespace Academy
{
	public class BaseList<Item> : PoolControllerBace
	{
		[SerializeField] private Transform			parent_object_;
		[SerializeField] private Transform			scroll_object_;
		[SerializeField] private UIPanel			ui_panel_;
		[SerializeField] private CustomSpringPanel	spring_panel_;
		[SerializeField] private CustomUIScrollView	ui_scroll_view_;
		[SerializeField] private UISlider			scroll_bar_;
		/// <summary>
		/// Clip offset the panel had at Start; OnScrollBarValue adds it back so scrolling moves the
		/// clip window from its starting place.
		/// </summary>
		private Vector2			clipping_offset_ = Vector2.zero;

		[SerializeField] private int   scroll_height_ = 0;		
		[SerializeField] private int   scroll_offset_ = 0;
		[SerializeField] private float reflesh_offset_ = 0;
		[SerializeField] private float spawn_offset_ = 0;

		[SerializeField] private bool	is_load_item;
		
		private BaseItem<Item>	spawn_prefab_object_;

		private List<Item>		item_list_;
		private List<KeyValuePair<Item, Transform>> item_object_list_;

		private float top_position_ = 0;
		private float scroll_max_ = 0;

		public List<Item> item_list
		{
			get{
				return item_list_;
			}
		}

		public List<KeyValuePair<Item, Transform>> item_object_list
		{
			get{
				return item_object_list_;
			}
		}

		public CustomUIScrollView	ui_scroll_view
		{
			get{
				return ui_scroll_view_;
			}
		}

		public UISlider scroll_bar
		{
			get{
				return scroll_bar_;
			}
		}

		public UIPanel ui_panel
		{
			get{
				return ui_panel_;
			}
		}

		public float scroll_max
		{
			get{
				return scroll_max_;
			}
		}

		public bool is_possible_to_scrolling{
			get{
				int item_count = item_list_!=null?item_list_.Count:0;
				return IsListScroll( item_count );
			}
		}

		/// <summary>
		/// Must run before any list call, since it sets the prefab whose height and name every
		/// later step reads and creates item_object_list_.
		/// </summary>
		public void Init<T>( T in_prefab_object ) where T : BaseItem<Item>
		{
			spawn_prefab_object_ = in_prefab_object;
			PoolCreate( spawn_prefab_object_.GetType().Name, gameObject, false );
			item_object_list_ = new List<KeyValuePair<Item, Transform>>();
		}

		public void CreateList( List<Item> in_list )
		{
			// A null or empty list only hides the scroll bar; the old items and rows stay in
			// place.
			if( in_list == null || in_list.Count <= 0 )
			{
				ScrollActive( false );
				return;
			}

			enabled = true;

			item_list_ = in_list;

			int total_height = in_list.Count * spawn_prefab_object_.height;

			// Example: 12 rows of height 100 in a 500 high window with scroll_offset 20 give 1200
			// - 500 + 20 = 720; 3 rows give 300 and turn scrolling off with a range of 0.
			if( total_height >= scroll_height_ )
			{
				scroll_max_ = total_height - scroll_height_ + scroll_offset_;
				ScrollActive( true );
			}
			else
			{
				ScrollActive( false );
				scroll_max_ = 0;
			}

			spring_panel_.scroll_max = scroll_max_;

			// Storing the same negated y that Update compares against keeps the first Update from
			// spawning again before the list moves.
			top_position_ = -scroll_object_.localPosition.y;

			Spawn( top_position_ );
		}

		public void AddList( List<Item> in_list )
		{
			// Unlike CreateList, ResetParameter sets the range without a height check, so a short
			// list can get a negative scroll_max.
			item_list_.AddRange( in_list );
			ResetParameter( item_list_ );
			
			// Checks the whole list's height before turning scrolling on.
			if( IsListScroll( item_list_.Count ) == true )
			{
				ScrollActive( true );
			}
		}
		
		public void InsertList( int in_insert_index, List<Item> in_list )
		{
			item_list_.InsertRange( in_insert_index, in_list );
			ResetParameter( item_list_ );

			if( IsListScroll( item_list_.Count ) == true )
			{
				ScrollActive( true );
			}
		}

		public void ResetPosition()
		{
			scroll_object_.localPosition = Vector3.zero;
			ui_panel_.clipOffset = Vector2.zero;
		}

		public void Despown()
		{
			for( int i = item_object_list_.Count - 1; i >= 0; i-- )
			{
				var item = item_object_list_[i];

				item.Value.GetComponent<BaseItem<Item>>().DestroyItem();

				PoolDespown( item_object_list_[i].Value );
				item_object_list_.Remove( item_object_list_[i] );
			}
		}

		public override void AllDespown ()
		{
			// Disabling stops Update from spawning rows back in while they are being released.
			enabled = false;

			if( item_object_list_ != null )
			{
				for( int i = 0; i < item_object_list_.Count; i++ )
				{
					item_object_list_[i].Value.GetComponent<BaseItem<Item>>().DestroyItem();
				}

				base.AllDespown ();
				item_object_list_.Clear();
			}
		}

		public void ItemListClear()
		{
			if( item_list_ != null )
			{
				item_list_.Clear();
			}
		}

		public void OnChangeValue()
		{
			float scroll_parsent = 0f;

			Vector3 scroll_offset = scroll_object_.localPosition;

			// At the top the division is skipped, so a zero range there gives 0 rather than NaN;
			// at y 360 with range 720 both bars read 0.5.
			if( scroll_offset.y != 0 )
			{
				scroll_parsent = scroll_object_.localPosition.y / scroll_max_;
			}

			scroll_bar_.value 					   = scroll_parsent;
			ui_scroll_view_.verticalScrollBar.value = scroll_parsent;
			spring_panel_.enabled = true;
		}

		public void OnScrollBarValue()
		{
			// Reverses OnChangeValue: bar value 0.5 with range 720 puts the content at y 360 and
			// the clip offset at -360 plus the Start offset, keeping the clip window over the same
			// rows.
			scroll_object_.localPosition = new Vector3( 0, scroll_bar_.value * scroll_max_ );
			ui_panel_.clipOffset		= new Vector2( 0, scroll_bar_.value * -scroll_max_ + clipping_offset_.y );
		}

		void Awake()
		{
			// Starts disabled so Update does nothing until a list call enables it.
			enabled = false;
		}

		void Start()
		{
			clipping_offset_ = ui_panel_.clipOffset;
		}

		protected virtual void PushItemDelegate( Item in_item_data )
		{
			// A row click stops the spring panel; OnChangeValue turns it back on.
			spring_panel_.enabled = false;
		}

		private void Spawn( float in_top_position )
		{
			float spawn_position_Y = 0;

			int counter = 0;

			for( int i = 0; i < item_list_.Count; i++ )
			{
				// Names carry the index in three digits, so prefab Row at index 7 gives Row007;
				// CheckIdentical matches on this name to avoid spawning a row twice.
				string spawn_name = spawn_prefab_object_.name + i.ToString("D3");

				// With height 100, window 500, offset 0 and top -300, rows at y -200 and lower
				// pass this check, and spawning stops at the first new row below -800.
				if( spawn_position_Y <= in_top_position + spawn_prefab_object_.height + spawn_offset_ )
				{
					if( CheckIdentical( spawn_name ) == false )
					{
						if( spawn_position_Y < in_top_position - scroll_height_ - spawn_offset_ )
						{
							break;
						}

						Transform item_object = PoolObjectCreate( spawn_prefab_object_.transform );
						item_object.parent = parent_object_.transform;
						item_object.localScale = Vector3.one;
						item_object.localPosition = new Vector3(0, spawn_position_Y);
						item_object.name = spawn_name;

						BaseItem<Item> item = item_object.GetComponent<BaseItem<Item>>();
						item.SetItem( item_list_[i], PushItemDelegate );
						item.send_object = gameObject;

						item_object_list_.Add( new KeyValuePair<Item, Transform> ( item_list_[i], item_object ) );
					}
				}

				// The counter resets on every pass, so each index moves the next row down by one
				// height.
				counter++;

				if( counter >= 1 )
				{
					counter = 0;
					spawn_position_Y -= spawn_prefab_object_.height;
				}
			}
		}
		
		private void Reflesh( float in_top_position )
		{
			List<KeyValuePair<Item, Transform>> remove_list = new List<KeyValuePair<Item, Transform>>();
			
			foreach( KeyValuePair<Item, Transform> temp in item_object_list_ )
			{
				// A row is dropped once it sits more than one height plus reflesh_offset_ above
				// the window top, or more than reflesh_offset_ below its bottom.
				if( in_top_position + spawn_prefab_object_.height + reflesh_offset_ < temp.Value.localPosition.y )
				{
					remove_list.Add( temp );
				}
				 
				if( temp.Value.localPosition.y < in_top_position - scroll_height_ - reflesh_offset_ )
				{
					remove_list.Add( temp );
				}
			}
			
			// Removal runs in a second pass because foreach cannot walk a list that is being
			// changed.
			foreach( KeyValuePair<Item, Transform> temp in remove_list )
			{
				PoolDespown( temp.Value );
				item_object_list_.Remove( temp );
			}
		}
		
		private bool CheckIdentical( string in_name )
		{
			foreach( var temp in item_object_list_ )
			{
				if( temp.Value.name.Equals( in_name ) == true )
				{
					return true;
				}
			}
			return false;
		}

		private void ResetParameter( List<Item> in_list )
		{
			enabled = true;
			scroll_max_ = in_list.Count * spawn_prefab_object_.height - scroll_height_ + scroll_offset_;
			spring_panel_.scroll_max = scroll_max_;
			top_position_ = -scroll_object_.localPosition.y;
			Spawn( top_position_ );
		}

		private bool IsListScroll( int in_item_count )
		{
			int total_height = in_item_count * spawn_prefab_object_.height;

			if( total_height >= scroll_height_ )
			{
				return true;
			}

			return false;	
		}

		private void ScrollActive( bool in_active )
		{
			// The scroll bar always follows the flag; the scroll view does so only when
			// is_load_item is off.
			scroll_bar_.gameObject.SetActive( in_active );

			if( is_load_item == false )
			{
				ui_scroll_view_.enabled = in_active;
			}
		}
	
		void Update()
		{
			float position_Y = -scroll_object_.localPosition.y;

			if( top_position_ != position_Y ) 
			{
				top_position_ = position_Y;
				Spawn( top_position_ );
				Reflesh( top_position_ );
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			if( item_list_ != null )
			{
				item_list_.Clear();
			}

			if( item_object_list_ != null )
			{
				item_object_list_.Clear();
			}
			
			parent_object_ = null;
			scroll_object_ = null;
			ui_panel_ = null;
			spring_panel_ = null;
			ui_scroll_view_ = null;
			scroll_bar_ = null;
			
			spawn_prefab_object_ = null;
			item_list_ = null;
			item_object_list_ = null;
		}
	}
}
