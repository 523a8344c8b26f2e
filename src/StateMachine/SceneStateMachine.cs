/*
 * An animator state behaviour exposing a static controller of the given scene-controller type,
 * which stays default until a subclass assigns controller_.
 */
using UnityEngine;

namespace StateMachine
{
	public class SceneStateMachine<TController> : StateMachine.UniStateMachine where TController : Academy.Common.SceneControllerBase
	{
		protected static TController controller_ = default(TController);
		static public TController controller { get { return controller_; } }
	}
}
