// Stand-in for the Google Play in-app billing plug-in (GoogleIAB, GoogleIABManager and its events,
// GooglePurchase, GoogleSkuInfo), written from the callers in src/ (src/AppPurchase/GooglePlayPurchase.cs,
// src/Academy/Shop/ItemStoreManager.cs). There is no store: it answers unpaid. init reports the
// billing service as bound, an inventory query lists no products, and every purchase fails.
// Only a test's own call to GoogleIAB.CompleteNextPurchaseForTest makes the next purchase of that
// product complete; nothing in src/ or the host calls it. Replies come as GoogleIABManager events
// on a later frame, as the plug-in's replies do.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 購入情報
/// </summary>
public class GooglePurchase
{
	public string packageName { get; set; }
	public string orderId { get; set; }
	public string productId { get; set; }
	public long purchaseTime { get; set; }
	public int purchaseState { get; set; }
	public string purchaseToken { get; set; }
	public string signature { get; set; }
	public string originalJson { get; set; }

	public override string ToString()
	{
		return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, purchaseToken: {2}, purchaseState: {3}", productId, orderId, purchaseToken, purchaseState);
	}
}

/// <summary>
/// 商品情報
/// </summary>
public class GoogleSkuInfo
{
	public string productId { get; set; }
	public string type { get; set; }
	public string title { get; set; }
	public string description { get; set; }
	public string price { get; set; }
	public string priceCurrencyCode { get; set; }
	public long priceAmountMicros { get; set; }
}

/// <summary>
/// 課金サービスの返事（イベント）を次のフレームで配る
/// </summary>
public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager instance_;
	static List<Action> replies_ = new List<Action>();

	static GoogleIABManager()
	{
		Engine.OnReset(() =>
		{
			billingSupportedEvent = null; billingNotSupportedEvent = null; queryInventorySucceededEvent = null; queryInventoryFailedEvent = null;
			purchaseCompleteAwaitingVerificationEvent = null; purchaseSucceededEvent = null; purchaseFailedEvent = null;
			consumePurchaseSucceededEvent = null; consumePurchaseFailedEvent = null;
			instance_ = null;
			replies_.Clear();
		});
	}

	/// <summary>返事を積む（受け手のオブジェクトが無ければ作り、前のオブジェクト宛ての返事は捨てる）</summary>
	static void Reply(Action reply)
	{
		if (instance_ == null)
		{
			var go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			instance_ = go.AddComponent<GoogleIABManager>();
			replies_.Clear();
		}
		replies_.Add(reply);
	}

	void Update()
	{
		var replies = new List<Action>(replies_);
		replies_.Clear();
		foreach (var reply in replies)
		{
			reply();
		}
	}

	internal static void BillingSupported()
	{
		Reply(() => { if (billingSupportedEvent != null) billingSupportedEvent(); });
	}

	internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Reply(() => { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); });
	}

	internal static void PurchaseSucceeded(GooglePurchase purchase)
	{
		Reply(() =>
		{
			if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchase.originalJson, purchase.signature);
			if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
		});
	}

	internal static void PurchaseFailed(string error, int response)
	{
		Reply(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); });
	}

	internal static void ConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		Reply(() => { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); });
	}

	internal static void ConsumePurchaseFailed(string error)
	{
		Reply(() => { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); });
	}
}

/// <summary>
/// 課金サービスの入口
/// </summary>
public static class GoogleIAB
{
	/// <summary>購入失敗の応答コード（課金が使えない）</summary>
	const int BillingUnavailable = 3;

	static GoogleSkuInfo paid_sku_;
	static List<GooglePurchase> owned_ = new List<GooglePurchase>();
	static int order_count_;

	/// <summary>A new process's store: nothing owned, no purchase made to complete.</summary>
	static GoogleIAB() { Engine.OnReset(() => { paid_sku_ = null; owned_.Clear(); order_count_ = 0; }); }

	/// <summary>
	/// テスト専用：次にこの商品を買うと購入が完了する（src・ホストからは呼ばない）
	/// 問い合わせにはこの商品情報を返す
	/// </summary>
	public static void CompleteNextPurchaseForTest(GoogleSkuInfo sku)
	{
		paid_sku_ = sku;
	}

	public static void init(string publicKey)
	{
		// publicKey is ignored here, while the plug-in uses it to check purchase signatures.
		GoogleIABManager.BillingSupported();
	}

	public static void unbindService()
	{
	}

	public static void enableLogging(bool shouldEnable)
	{
	}

	public static void setAutoVerifySignatures(bool shouldVerify)
	{
	}

	/// <summary>
	/// 持っている（未消費の）購入と、テストが渡した商品情報のうち問い合わせたものを返す
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		var purchases = new List<GooglePurchase>(owned_);
		var infos = new List<GoogleSkuInfo>();
		if (paid_sku_ != null && Array.IndexOf(skus, paid_sku_.productId) >= 0)
		{
			infos.Add(paid_sku_);
		}
		GoogleIABManager.QueryInventorySucceeded(purchases, infos);
	}

	public static void purchaseProduct(string sku)
	{
		purchaseProduct(sku, string.Empty);
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (paid_sku_ == null || paid_sku_.productId != sku)
		{
			GoogleIABManager.PurchaseFailed("Billing Unavailable: no store on this device", BillingUnavailable);
			return;
		}
		paid_sku_ = null;
		order_count_++;
		// The purchase carries an empty signature and no packageName, and originalJson holds only
		// the fields listed below; a Google Play purchase includes the package name and is signed
		// over its originalJson.
		var purchase = new GooglePurchase
		{
			orderId = "TEST." + order_count_,
			productId = sku,
			purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
			purchaseState = 0,
			purchaseToken = Guid.NewGuid().ToString("N"),
			signature = string.Empty,
		};
		purchase.originalJson = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object>
		{
			{ "orderId", purchase.orderId },
			{ "productId", purchase.productId },
			{ "purchaseTime", purchase.purchaseTime },
			{ "purchaseState", purchase.purchaseState },
			{ "developerPayload", developerPayload },
			{ "purchaseToken", purchase.purchaseToken },
		});
		owned_.Add(purchase);
		GoogleIABManager.PurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		var purchase = owned_.Find(p => p.productId == sku);
		if (purchase == null)
		{
			GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + sku);
			return;
		}
		owned_.Remove(purchase);
		GoogleIABManager.ConsumePurchaseSucceeded(purchase);
	}

	public static void consumeProducts(string[] skus)
	{
		foreach (var sku in skus)
		{
			consumeProduct(sku);
		}
	}
}
