/*
 * Drives the prophecy answer screen as a chain of nested StateModule states that share this
 * owner's ProphecyController. After Initialize, ListView waits for the controller's next_state to
 * read Prophecy. MyRoomInfoConnectionState then fetches user info, and on success Effect starts
 * the effect and hands straight to Move. Move waits for MoveEnd, Flash and MoveWait hold for fixed
 * delays, and End shows the result and returns to ListView on Back. onUpdate calls the current
 * state's OnProc once per frame, and states advance only by calling SetState.
 */
using UnityEngine;

using FSM;
using API;
using GameTextBank;

namespace Academy.Prophecy
{
	public class ProphecyState : StateMachine<ProphecyState>
	{
		public enum EventFlag : int
		{
			FINISH = 0 ,
			Back,
			MoveEnd,
			Prophecy,
			ProphecyChange
		}


		/// <summary>
		/// Fetched from GameSystem.scene_controller in onStart, so states that reach it through the
		/// owner rely on onStart having run; Initialize is the first to use it.
		/// </summary>
		private ProphecyController		prophecy;

		/// <summary>
		/// Holds the full type name of the active state so it can be seen in the Inspector; each
		/// state except MyRoomInfoConnectionState writes it in OnEnter.
		/// </summary>
		[SerializeField]
		private string	current_state = "";

		protected override void onAwake()
		{
     		SetOwner( this );
			Debug.Log( current_state );
		}
		
		protected override void onStart()
		{
			// The cast assumes the scene controller is a ProphecyController; otherwise it throws
			// before any state is set.
			prophecy = (ProphecyController)GameSystem.scene_controller;

			SetState<ProphecyState.Initialize>();
		}
		
		protected override void onUpdate()
		{
			mainState.OnProc();
		}
		
		public class Flash : StateModule
		{
			private float timer_ = 0.0f;
			private float wait_ = 0.4f;

			public override void OnEnter()
			{
				state_machine.owner.current_state = GetType().FullName;
			}
			
			public override void OnProc()
			{
				// Adds frame time until 0.4 seconds have passed, returning early each frame, then
				// fires the flash animation.
				if(timer_ < wait_)
				{
					timer_ += Time.deltaTime;
					return;
				}
				state_machine.owner.prophecy.prophecy_manager.prophecy_popup.AnswerFlashAnima();
				state_machine.owner.SetState<MoveWait>();
			}
			
			public override void OnExit()
			{
			}
		}

		public class Move : StateModule
		{
			private ProphecyController		prophecy;
			
			public override void OnEnter()
			{
				state_machine.owner.current_state = GetType().FullName;
				
				state_machine.owner.prophecy.prophecy_manager.prophecy_popup.ProphecyAnswerMoveStart();

				// animationを終わらせたいから
				prophecy = (ProphecyController)GameSystem.scene_controller;
			}
			
			public override void OnProc()
			{
				// Polled every frame; any flag other than MoveEnd keeps this state waiting.
				EventFlag event_flag = prophecy.next_state;
				switch(event_flag)
				{
				case EventFlag.MoveEnd:
					state_machine.owner.SetState<Flash>();
					break;
				default:
					break;
				}

			}
			
			public override void OnExit()
			{
			}
		}

		public class MyRoomInfoConnectionState : StateModule
		{
			public override void OnEnter()
			{
				// Pushes a button layer and shows the loading icon for the request; both the
				// success and the failure handler undo them.
				GameSystem.button_controller.NextLayer();
				GameSystem.scene_manager.ActiveLoadingIcon(true);
				
				var api = new UserInfoAPI(state_machine);
				state_machine.StartCoroutine(Request<UserInfoAPI.PostParam, UserInfoDataList>(api));
			}
			
			public override void OnExit()
			{
			}
			
			protected override void RequestSuccess(BaseAPIResponse in_response)
			{
				base.RequestSuccess(in_response);
				
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				GameSystem.button_controller.BackLayer();

				state_machine.SetState<Effect>();
			}
			
			protected override void RequestFailure(BaseAPIResponse in_response)
			{
				base.RequestFailure(in_response);
				
				GameSystem.scene_manager.ActiveLoadingIcon(false);
				GameSystem.button_controller.BackLayer();
				
				GameSystem.fade_controller.FadeOn(0, 0.5f);
				// The popup's close callback clears the fade and re-enters this state, which sends
				// the request again, so a failure leads to another attempt.
				ErrorCodeList.ErrorCodePopup(in_response.code, 550, null, (in_code)=>
				                             {
					GameSystem.fade_controller.FadeOff();
					state_machine.SetState<MyRoomInfoConnectionState>();
				} );
			}
		}

		public class ListView : StateModule
		{
			private ProphecyController		prophecy;
			
			public override void OnEnter()
			{
				state_machine.owner.current_state = GetType().FullName;

				prophecy = (ProphecyController)GameSystem.scene_controller;
			}
			
			public override void OnProc()
			{
				EventFlag event_flag = prophecy.next_state;
				switch(event_flag)
				{
				case EventFlag.Prophecy:
					state_machine.owner.SetState<MyRoomInfoConnectionState>();
					break;
				default:
					break;
				}
			}
			
			public override void OnExit()
			{
			}
		}

		public class Effect : StateModule
		{
			public override void OnEnter()
			{
				state_machine.owner.current_state = GetType().FullName;

				state_machine.owner.prophecy.prophecy_manager.prophecy_popup.ProphecyEffectStart();

				// Leaves at once after starting the effect, so the effect plays while Move waits
				// for MoveEnd.
				state_machine.owner.SetState<Move>();

			}
			
			public override void OnProc()
			{

			}
			
			public override void OnExit()
			{
			}
		}

		public class End : StateModule
		{
			private ProphecyController		prophecy;
			
			public override void OnEnter()
			{
				prophecy = (ProphecyController)GameSystem.scene_controller;
				state_machine.owner.current_state = GetType().FullName;

				state_machine.owner.prophecy.prophecy_manager.prophecy_popup.AnswerMoveEndPopup();

				// Refreshes the answer buttons while the result popup is shown; the state then
				// waits for Back to return to the list.
				state_machine.owner.prophecy.prophecy_manager.AnswerButtonDataReflection();
			}
			
			public override void OnProc()
			{
				EventFlag event_flag = prophecy.next_state;
				switch(event_flag)
				{
				case EventFlag.Back:
					state_machine.owner.SetState<ListView>();
					break;
				default:
					break;
				}
			}
			
			public override void OnExit()
			{
			}
		}

		public class Initialize : StateModule
		{
			public override void OnEnter()
			{
				state_machine.owner.current_state = GetType().FullName;
				// The controller is initialized before ListView starts polling its next_state.
				state_machine.owner.prophecy.Initialize();
				state_machine.owner.SetState<ListView>();

				GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.PredictionSelection);
			}
			
			public override void OnProc()
			{
			}
			
			public override void OnExit()
			{

			}
		}

		public class MoveWait : StateModule
		{
			private float timer_ = 0.0f;
			private float wait_ = 1.0f;
			
			public override void OnEnter()
			{
				state_machine.owner.current_state = GetType().FullName;
			}
			
			public override void OnProc()
			{
				// Holds for 1.0 second after the flash before End shows the result popup.
				if(timer_ < wait_)
				{
					timer_ += Time.deltaTime;
					return;
				}

				state_machine.owner.SetState<End>();

			}
			
			public override void OnExit()
			{
			}
		}
	}
}
