/*
 * A generic MonoBehaviour state machine in which Owner is the concrete subclass. SetState replaces
 * the current StateModule, calling OnExit on the old one and OnEnter on a fresh instance. Unity's
 * lifecycle messages are forwarded to overridable on* hooks. A StateModule is not a component, so
 * its API requests run as coroutines on the owning state machine and report back through
 * RequestSuccess or RequestFailure.
 */
using System.Collections;
using UnityEngine;

namespace FSM
{
	public class StateMachine<Owner> : MonoBehaviour
		where Owner : StateMachine<Owner>
	{
		public enum LogType
		{
			LOG,
			WARNING,
			ERROR,
		}

		public abstract class StateModule
		{
			public StateMachine<Owner> state_machine { get; set; }
			public abstract void OnEnter();
			public abstract void OnExit();

			public virtual void OnProc()
			{
			}

			~StateModule()
			{
			}

			#region Request
			virtual protected IEnumerator Request<IN_TYPE, OUT_TYPE>(API.APIBase<IN_TYPE, OUT_TYPE> in_request)
											where IN_TYPE : BaseAPIRequest, new()
											where OUT_TYPE : BaseAPIResponse
			{
				// The request coroutine is kept in request_ so RequestStop can cancel it. Once it
				// finishes, the response in in_request.data is sorted out by RequestCallBack.
				request_ = in_request.RequestToPost();
				yield return state_machine.StartCoroutine(request_);

				RequestCallBack(in_request.data);
				in_request = null;
			}

			virtual protected void RequestSuccess(BaseAPIResponse in_response) { Debug.Log("***** RequestSuccess *****"); }
			virtual protected void RequestFailure(BaseAPIResponse in_response) { Debug.Log("***** RequestFailure *****"); }

			protected void RequestStop()
			{
				// Without a pending request this does nothing; otherwise it hides the loading
				// icon, stops the coroutine and clears request_. It also runs after a normal
				// finish to do that cleanup.
				if (request_ != null)
				{
					if (Academy.GameSystem.scene_manager != null)
					{
						Academy.GameSystem.scene_manager.ActiveLoadingIcon(false);
					}

					state_machine.StopCoroutine(request_);
					request_ = null;
				}
			}
			#endregion

			private void RequestCallBack(BaseAPIResponse in_response)
			{
				RequestStop();
				// Only code 0 counts as success. On failure the response is logged and a missing
				// error gets one with code -1, while a null response is replaced by a new one with
				// code -1, so RequestFailure never receives null.
				if (in_response != null && in_response.code == 0)
				{
					//成功
					RequestSuccess(in_response);
				}
				else
				{
					//失敗
					if (in_response != null)
					{
						Debug.LogWarning("***** RequestFailure *****");
						Debug.LogWarning("***** ResCode : " + in_response.code);
						if (in_response.messages != null)
						{
							foreach (var msg in in_response.messages)
							{
								Debug.LogWarning("***** ResMsg : " + msg);
							}
						}

						if (in_response.error != null)
						{
							Debug.LogWarning("***** ErrorCode : " + in_response.error.code);
							Debug.LogWarning("***** ErrorMessage : " + in_response.error.messages);
						}
						else
						{
							in_response.error = new ErrorData();
							in_response.error.code = -1;
							in_response.error.messages = new string[] { "***** RequestCallBack in_response.error null create! code -1 *****" };
						}
					}
					else
					{
						in_response = new BaseAPIResponse();
						in_response.code = -1;
					}

					RequestFailure(in_response);
				}
			}

			IEnumerator request_;
		}

		public Owner owner { get; protected set; }
		public StateModule mainState { get; private set; }

		public StateMachine()
		{
		}

		public void SetState<T>() where T : StateModule, new()
		{
			if (mainState != null)
			{
				mainState.OnExit();
				mainState = null;
			}

			// state_machine is set before OnEnter so the new state can start coroutines or
			// requests through it.
			mainState = new T();
			mainState.state_machine = this;
			mainState.OnEnter();

			DebugLog(LogType.LOG, string.Format("SetState::{0}", mainState.ToString()));
		}

		#region MonobehaviorChain
		/// <summary>
		/// These hide the inherited properties with values cached in Awake, so they are null before
		/// Awake runs.
		/// </summary>
		new public GameObject gameObject { get; private set; }
		new public Transform transform { get; private set; }

		/// <summary>
		/// Each Unity message below is forwarded to its on* hook, so subclasses override the hooks
		/// rather than the private messages.
		/// </summary>
		protected virtual void onAwake() { }
		protected virtual void onStart() { }
		protected virtual void onUpdate() { }
		protected virtual void onFixedUpdate() { }
		protected virtual void onActive() { }
		protected virtual void onDeActive() { }
		protected virtual void onRelease() { }

		protected void SetOwner(Owner in_owner) { owner = in_owner; }

		private void Awake()
		{
			gameObject = base.gameObject;
			transform = base.transform;

			DebugLog(LogType.LOG, string.Format("{0}::onAwake.", GetType().ToString()));
			this.onAwake();
		}

		private void Start()
		{
			DebugLog(LogType.LOG, string.Format("{0}::onStart.", GetType().ToString()));
			this.onStart();
		}

		private void Update()
		{
			DebugLog(LogType.LOG, string.Format("{0}::onUpdate.", GetType().ToString()));
			this.onUpdate();
		}

		private void FixedUpdate()
		{
			DebugLog(LogType.LOG, string.Format("{0}::onFixedUpdate.", GetType().ToString()));
			this.onFixedUpdate();
		}

		private void OnEnable()
		{
			DebugLog(LogType.LOG, string.Format("{0}::onActive.", GetType().ToString()));
			this.onActive();
		}

		private void OnDisable()
		{
			DebugLog(LogType.LOG, string.Format("{0}::onDeActive.", GetType().ToString()));
			this.onDeActive();
		}

		private void OnDestroy()
		{
			DebugLog(LogType.LOG, string.Format("{0}::onRelease.", GetType().ToString()));
			this.onRelease();
		}

		private const int storeCount = 0;
		private void DebugLog(LogType in_type, object message, Object content = null) { }
		#endregion
	}
}
