/*
 * Sends one CS log entry to the server through a state machine on the same object as
 * CsLogController. The controller's CsLogConnectionStart stores the end callback and post data,
 * then enters the init state, which moves straight to the connection state. That state posts the
 * controller's data from a coroutine. A true CsLogResponse leads to the finish state, which calls
 * the stored callback. A false result or a failed request shows an error popup whose callback
 * re-enters the connection state to send again.
 */
using UnityEngine;
using FSM;
using Academy.UI;

namespace Academy.CsLog
{
	public class CsLogState : StateMachine<CsLogState>
	{
		private CsLogController controller_ = null;

		protected override void onAwake()
		{
			this.SetOwner( this );
			// The controller must be a component on this same GameObject, and its Initialize
			// clears any callback and post data left from an earlier send.
			controller_ = this.GetComponent<CsLogController>();

			// 初期化.
			controller_.Initialize();
		} // method

		protected override void onStart()
		{
		} // method

		protected override void onUpdate()
		{
		} // method

		protected override void onRelease()
		{
			base.onRelease();

			// 終了処理.
			controller_.Final();
		} // method

		/// <summary>
		/// CSログ処理開始ステート.
		/// </summary>
		public class CsLogInitState : StateMachine<CsLogState>.StateModule
		{
			/// <summary>
			/// ステート開始.
			/// </summary>
			public override void OnEnter()
			{
				state_machine.SetState<CsLogState.CsLogConnectionState>();
			} // method

			/// <summary>
			/// ステート終了.
			/// </summary>
			public override void OnExit()
			{
			} // method
		} // class

		/// <summary>
		/// 接続.
		/// </summary>
		public class CsLogConnectionState : StateMachine<CsLogState>.StateModule
		{
			public override void OnEnter()
			{
				// ローディングアイコンを有効化.
				GameSystem.scene_manager.ActiveLoadingIcon( true );

				// CSログ通信立ち上げ.
				var controller = state_machine.owner.controller_;

				API.CSLogAPI api_server = new API.CSLogAPI( state_machine );
				api_server.SetPostParam( controller.post_data );

				// CSログ送信.
				state_machine.StartCoroutine( this.Request<API.CSLogPostData, API.CSLogResponseData>( api_server ) );
			} // method

			public override void OnExit()
			{
				// Stops the request started in OnEnter when this state is left.
				RequestStop();
			} // method

			/// <summary>
			/// リクエスト成功.
			/// </summary>
			protected override void RequestSuccess( BaseAPIResponse in_response )
			{
				base.RequestSuccess( in_response );

				// ローディングアイコンを無効化.
				GameSystem.scene_manager.ActiveLoadingIcon( false );

				API.CSLogResponseData response_data = in_response as API.CSLogResponseData;

				// A reply that arrives but carries a false CsLogResponse is handled like a
				// failure. It shows a popup with a fixed -1 code and retries, and this code sets
				// no limit on the number of retries.
				if ( !response_data.CsLogResponse )
				{
					// CsLog送信に失敗.
					API.ErrorCodeList.ErrorCodePopup(-1, 550, null,
					(in_code) =>
					{
						state_machine.SetState<CsLogState.CsLogConnectionState>();
					}, 100, null);
				}
				else
				{
					state_machine.SetState<CsLogState.CsLogFinishState>();
				} // if
			} // method

			/// <summary>
			/// リクエスト失敗.
			/// </summary>
			protected override void RequestFailure( BaseAPIResponse in_response )
			{
				base.RequestFailure( in_response );

				// ローディングアイコンを無効化.
				GameSystem.scene_manager.ActiveLoadingIcon( false );

				API.ErrorCodeList.ErrorCodePopup( in_response.code, 550, null,
					(in_code) => 
					{
						state_machine.SetState<CsLogState.CsLogConnectionState>();
					}, 100, null );
			}
		} // classs

		/// <summary>
		/// CSログ完了.
		/// </summary>
		public class CsLogFinishState : StateMachine<CsLogState>.StateModule
		{
			public override void OnEnter()
			{
				// The callback is optional, and when it is null the finish state does nothing
				// more.
				if ( state_machine.owner.controller_.connection_end_ != null )
				{
					state_machine.owner.controller_.connection_end_();
				}
			} // method

			public override void OnExit()
			{
			} // method
		} // class
	} // class
} // namespace
