using UnityEngine;
using System;

namespace Academy.CsLog
{
	/// <summary>
	/// Holds the request data and the completion callback used by the CsLog state machine.
	/// </summary>
	public class CsLogController : Common.SceneControllerBase
	{
		[SerializeField] private CsLogState cs_log_state_ = null;

		// 通信終了時処理.
		public Action connection_end_ = null;

		// CSログポストクラス.
		public API.CSLogPostData post_data{ get{ return post_data_; } }
		private API.CSLogPostData post_data_ = null;

		/// <summary>
		/// 初期化.
		/// </summary>
		public override void Initialize()
		{
			// 親.
			base.Initialize();

			// Both are cleared so a new session never reuses an old callback or payload.
			this.connection_end_ = null;
			this.post_data_ = null;
		} // method

		/// <summary>
		/// シーン遷移突入時に行う処理.
		/// </summary>
		public override void ChangeScene()
		{
			// 親.
			base.ChangeScene();
		} // method

		/// <summary>
		/// 終了処理.
		/// </summary>
		public override void Final()
		{
			// 親.
			base.Final();

			connection_end_ = null;
		} // method

		/// <summary>
		/// CsLog通信開始.
		/// </summary>
		public void CsLogConnectionStart( Action in_end, int in_log_type, int? in_param = null )
		{
			connection_end_ = null;
			// Replaces any earlier callback; only the latest caller is notified.
			connection_end_ = in_end;

			post_data_ = null;
			// param is nullable and stays null when the caller omits it.
			post_data_ = new API.CSLogPostData { csLogType = in_log_type, param = in_param };

			// The state change must come last, because the connection state reads post_data when
			// it is entered.
			cs_log_state_.SetState<CsLogState.CsLogInitState>();
		} // method
	} // class
} // namespace
