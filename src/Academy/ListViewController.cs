/*
 * Fills a UIGrid with create_size_ pooled copies of a prefab and keeps their T components in list.
 * Entry must run before list is used. It sets up the pool, through the scene controller when one
 * is assigned and otherwise as its own SpawnPool, then spawns the items and resets the scroll
 * view.
 */
namespace Academy {
	using System.Collections.Generic;

	using UnityEngine;
	using PathologicalGames;

	using Transform = UnityEngine.Transform;

	using Academy.Common;

	[RequireComponent( typeof( UIGrid ) )]
	[RequireComponent( typeof( UIScrollView ) )]
	public class ListViewController<T> : MonoBehaviour where T : MonoBehaviour {
		[SerializeField]
		private SceneControllerBase scene_controller_ = null;
		[SerializeField]
		private Transform list_object_prefab_ = null;
		[SerializeField]
		private int create_size_ = 1;

		[SerializeField]
		private UIGrid ui_grid_ = null;
		[SerializeField]
		private int depth_offset_ = 0;

		private SpawnPool spawn_pool_ = null;
		
		List<T> list_ = new List<T>();

		public int depth_offset {
			get { return depth_offset_; }
			set { depth_offset_ = value; }
		}
		public int create_size {
			get { return create_size_; }
			set { create_size_ = value; }
		}
		public List<T> list {
			get { return list_; }
		}
		public UIScrollView ui_scroll_view {
			get; private set;
		}
		public UIGrid ui_grid {
			get { return ui_grid_; }
		}
		public void Entry() {
			ui_scroll_view = GetComponent<UIScrollView>();

			//---------------------------
			PrefabPool prefab_pool = new PrefabPool( list_object_prefab_ );
			// The own SpawnPool is created only once, and a second Entry reuses it and appends
			// create_size_ more items. With a scene controller, the prefab pool is registered on
			// every call.
			if ( scene_controller_ != null ) {
				scene_controller_.PrefabPoolCreate( prefab_pool );
			} else if ( spawn_pool_ == null ) {
				spawn_pool_ = PoolManager.Pools.Create( this.GetType().Name + "_" + gameObject.name, gameObject );
				spawn_pool_.matchPoolScale = true;
				spawn_pool_.CreatePrefabPool( prefab_pool );
			}
			//---------------------------
			
			CreateObject();

			ui_scroll_view.ResetPosition();
		}

		private void CreateObject() {
			for ( int i = 0; i < create_size_; i++ ) {
				Transform list_object;
				T list_data;
				if ( scene_controller_ != null ) {
					list_object = scene_controller_.PoolObjectCreate( list_object_prefab_ );
					// A prefab that lacks T adds null to list.
					list_data = list_object.GetComponent<T>();
				} else {
					list_object = spawn_pool_.Spawn( list_object_prefab_ );
					// Only items from the own pool get a UIDragScrollView added here.
					list_object.gameObject.AddComponent<UIDragScrollView>();
					list_data = list_object.GetComponent<T>();
				}
				ui_grid_.AddChild( list_object );
				list_.Add( list_data );
			}
		}
	}
}
