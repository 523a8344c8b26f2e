/*
 * Initialises the loading scene by creating a pool named after the current scene id.
 */
using UnityEngine;

namespace Academy.Loading {
	public class LoadingController : Common.SceneControllerBase {

		public override void Initialize()
		{
			base.Initialize();

			PoolCreate( "Loading" + GameSystem.scene_manager.current_scene_id, this.gameObject, false );
		}

		public override void Final() {

		}
	}
}
