/*
 * Push settings component. Awake fills in keys and turns on push, analytics and response
 * validation. While enabled, it logs each received notification and passes the payload on to the
 * static onNotificationReceived delegate.
 */
using UnityEngine;
using NCMB;

namespace mBaas
{
  /// <summary>
  /// Awake also runs in the editor, so these assignments overwrite any values set in the inspector.
  /// </summary>
  [ExecuteInEditMode]
  public class mBaasService : NCMBSettings
  {
    public static NCMBManager.OnNotificationReceivedDelegate onNotificationReceived;

    public void Awake()
    {
      applicationKey = "YOUR_APPLICATION_KEY";
      clientKey = "YOUR_CLIENT_KEY";
      androidSenderId = "YOUR_ANDROID_SENDER_ID";
      usePush = true;
      useAnalytics = true;
      responseValidation = true;
    }

    /// <summary>
    /// The subscription is paired with the removal in OnDisable, so each enable adds exactly one
    /// handler to the static event.
    /// </summary>
    private void OnEnable()
    {
      //通知を受け取った時に呼ばれるイベント
      NCMBManager.onNotificationReceived += OnNotificationReceived;
    }

    private void OnDisable()
    {
      //通知を受け取った時に呼ばれるイベントを解除
      NCMBManager.onNotificationReceived -= OnNotificationReceived;
    }

    private void OnNotificationReceived(NCMBPushPayload payload)
    {
      //アプリが起動中に通知を受け取った時のみ、ここに分岐する前にデフォルトの受信処理が行われます。
      Debug.Log("OnNotificationReceived");
      Debug.Log("PushId : " + payload.PushId);
      Debug.Log("Massage : " + payload.Message);

      // Event
      if (onNotificationReceived != null)
      {
        onNotificationReceived(payload);
      }
    }
  }
}
