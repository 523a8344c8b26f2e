/*
 * Base component that stores a scene controller and its cached Transform; both stay null until
 * Initialize runs.
 */
namespace Academy.Common {
	using UnityEngine;
using Transform = UnityEngine.Transform;
using Debug = UnityEngine.Debug;

	public class ManagerBase<T> : MonoBehaviour where T : SceneControllerBase {
		public Transform transform_ { get; private set; }
		public T scene_controller_ { get; private set; }
		
		public virtual void Initialize( T controller ) {
			scene_controller_ = controller;
			transform_ = transform;
		}
	}
}
