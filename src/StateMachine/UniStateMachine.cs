/*
 * An animator state behaviour that, on each state entry, records the animator and a MonoBehaviour
 * from its GameObject for subclasses to use.
 */
using UnityEngine;
using Academy;

namespace StateMachine
{
	public class UniStateMachine : StateMachineBehaviour
	{
		public Animator _animator { get; private set; }
		public MonoBehaviour _mono { get; private set; }

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			_animator = animator;
			_mono = _animator.GetComponent<MonoBehaviour>();
		}
	}
}
