/*
 * Wraps a BaseList for paged record lists. CreateRecodeList starts the list, and IsScrollOver
 * reports when the list offset is dragged past either end and records whether new data goes before
 * or after. CreateInsertRecodeList or CreateAddRecodeList then adds that data at the matching end.
 */
using UnityEngine;
using Academy.UI;

namespace Academy.Common
{
	public class BaseUpdateScrollList<Item> : MonoBehaviour
	{
		[SerializeField]			private Transform		list_offset_;
		[SerializeField]			private DecisionButton	firest_button_;
		[SerializeField]			private DecisionButton	my_button_;

		private ListCreateType		list_create_type_;

		public ListCreateType list_create_type
		{
			get{
				return list_create_type_;
			}
			set{
				list_create_type_ = value;
				Debug.Log( "***** ListCreateType : " + list_create_type_ + "*****");
			}
		}

		public Item highest_data
		{
			get{
				if( base_list_.item_list == null || base_list_.item_list.Count <= 0 )
				{
					return default(Item);
				}

				return base_list_.item_list[0];
			}
		}
		

		public DecisionButton firest_button
		{
			get{
				return firest_button_;
			}
		}
		
		
		public DecisionButton my_button
		{
			get{
				return my_button_;
			}
		}

		protected BaseList<Item> base_list_ = new BaseList<Item>();

		public int begin_rank {
			get;
			set;
		}

		public int rank_count {
			get;
			set;
		}

		public virtual void Initialize()
		{

		}

		public void CreateRecodeList( System.Collections.Generic.List<Item> in_data_list )
		{
			if( in_data_list == null || in_data_list.Count <= 0 ) return;

			base_list_.CreateList( in_data_list );

			base_list_.transform.localPosition = Vector2.zero;
			// The clip offset is set to (0, -50) here and in Close, so both start from the same
			// view.
			base_list_.ui_panel.clipOffset = new Vector2( 0, -50 );
		}

		public void CreateInsertRecodeList( System.Collections.Generic.List<Item> in_data_list )
		{
			if( in_data_list == null || in_data_list.Count <= 0 ) return;

			// Rows are despawned first so InsertList respawns them. The offset moves up and the
			// clip offset down by 150 per new record, e.g. 450 for three.
			base_list_.AllDespown();

			var temp_offset_postion = list_offset_.localPosition;
			list_offset_.localPosition = new Vector3(temp_offset_postion.x, temp_offset_postion.y + ( 150 * in_data_list.Count ), temp_offset_postion.z );

			base_list_.ui_panel.clipOffset = new Vector2( 0, base_list_.ui_panel.clipOffset.y - ( 150 * in_data_list.Count ) );

			base_list_.InsertList( 0, in_data_list );
		}

		public void CreateAddRecodeList( System.Collections.Generic.List<Item> in_data_list )
		{
			if( in_data_list == null || in_data_list.Count <= 0 ) return;

			base_list_.AddList( in_data_list );
		}

		public void Close()
		{
			base_list_.AllDespown();

			base_list_.transform.localPosition = Vector2.zero;
			base_list_.ui_panel.clipOffset = new Vector2( 0, -50 );
		}

		public bool IsScrollOver()
		{
			// A negative range, which BaseList can give after AddList or InsertList on a short
			// list, counts as no overscroll.
			if( base_list_.scroll_max < 0 )
			{
				return false;
			}

			float list_offset_pos_y = list_offset_.localPosition.y;

			if( IsUpperOver( list_offset_pos_y ) == true )
			{
				list_create_type_ = Common.ListCreateType.eInsert;
				return true;
			}

			if( IsLowerOver( list_offset_pos_y ) == true )
			{
				list_create_type_ = Common.ListCreateType.eAdd;
				return true;
			}

			return false;
		}

		private bool IsUpperOver( float in_offset_pos_y )
		{
			// Each end allows 10 units of slack: with scroll_max 720, an offset of -10 or less
			// asks for insertion and 730 or more asks for addition.
			return in_offset_pos_y <= -10.0f;
		}

		private bool IsLowerOver( float in_offset_pos_y )
		{
			return in_offset_pos_y >= base_list_.scroll_max + 10.0f;
		}
	}
}
