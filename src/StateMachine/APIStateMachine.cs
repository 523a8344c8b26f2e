/*
 * An animator state behaviour typed by an API interface that adds nothing to UniStateMachine.
 */
using UnityEngine;
using Academy;

namespace StateMachine
{
	public class APIStateMachine<TAPI> : StateMachine.UniStateMachine where TAPI : API.APIInterface
	{
	}
}
