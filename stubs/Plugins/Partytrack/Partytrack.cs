// Stand-in for the Partytrack ad-measurement plug-in (Partytrack), written from the callers in src/
// (src/Academy/Boot/BootState.cs, src/API/NewUserCreateAPI.cs, src/Academy/Shop/ItemStoreManager.cs).
// Plain: nothing is sent; each call is written to the log.
using UnityEngine;

/// <summary>
/// 広告効果測定
/// </summary>
public static class Partytrack
{
	public static void start(int appId, string appKey)
	{
		Debug.Log("Partytrack.start " + appId);
	}

	public static void sendEvent(int eventId)
	{
		Debug.Log("Partytrack.sendEvent " + eventId);
	}

	public static void sendPayment(string itemName, int itemNum, string currency, double price)
	{
		Debug.Log(string.Format("Partytrack.sendPayment {0} x{1} {2} {3}", itemName, itemNum, currency, price));
	}
}
