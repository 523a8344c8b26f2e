/*
 * A state machine that registers itself as its owner, enters MainState on start and forwards each
 * update to the current state's OnProc. Both state classes have empty handlers, so it performs no
 * work yet.
 */
using UnityEngine;


namespace Academy.Authenticaton
{
	public class AuthenticatonState : FSM.StateMachine<AuthenticatonState>
	{
		public enum EventFlag : int
		{
			FINISH				= 0x00,
		}

		[SerializeField]
		private	string		current_state	= string.Empty;

		protected override void onAwake()
		{
			SetOwner( this );

			Debug.Log( current_state );
		}

		protected override void onStart ()
		{
			this.SetState<MainState>();
		}

		protected override void onUpdate ()
		{
			this.mainState.OnProc();
		}

		public class InitState : FSM.StateMachine<AuthenticatonState>.StateModule
		{
			public override void OnEnter() { }
			public override void OnProc() { }
			public override void OnExit() { }
		}

		public class MainState : FSM.StateMachine<AuthenticatonState>.StateModule
		{
			public override void OnEnter() { }
			public override void OnProc() { }
			public override void OnExit() { }
		}

	}
}
