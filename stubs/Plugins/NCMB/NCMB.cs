// Stand-in for the NIFCLOUD mobile backend push SDK (NCMB: NCMBSettings, NCMBManager,
// NCMBPushPayload), written from the callers in src/ (src/mBaas/mBaasService.cs,
// src/Academy/MajorArcanaAlert.cs). Plain: the settings hold their values and Setup registers with
// no push service, so no notification arrives.
using UnityEngine;

namespace NCMB
{
	/// <summary>
	/// 受け取ったプッシュ通知
	/// </summary>
	public class NCMBPushPayload
	{
		public string PushId { get; private set; }
		public string Message { get; private set; }

		public NCMBPushPayload(string pushId, string message)
		{
			PushId = pushId;
			Message = message;
		}
	}

	/// <summary>
	/// 通知の受け口
	/// </summary>
	public class NCMBManager
	{
		public delegate void OnNotificationReceivedDelegate(NCMBPushPayload payload);

		public static OnNotificationReceivedDelegate onNotificationReceived;

		static NCMBManager() { Engine.OnReset(() => onNotificationReceived = null); }
	}

	/// <summary>
	/// 接続設定を持つコンポーネント
	/// </summary>
	public class NCMBSettings : MonoBehaviour
	{
		public string applicationKey;
		public string clientKey;
		public string androidSenderId;
		public bool usePush;
		public bool useAnalytics;
		public bool responseValidation;

		/// <summary>プッシュ通知の登録（サービスが無いので何もしない）</summary>
		public void Setup()
		{
		}
	}
}
