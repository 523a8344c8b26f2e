/*
 * Static wrapper around the GoogleIAB billing plugin for Google Play purchases. Each request
 * method checks that billing is active, stores the caller's callback in a static slot for its
 * kind, and starts the plugin call. The plugin's result events, handled while the component is
 * enabled, log the result, call the stored callback once and clear it. _is_active turns true only
 * when the billing-supported event arrives, so earlier requests log a warning and never call back.
 * Each slot holds a single callback, so a second request of the same kind replaces the first one's
 * callback.
 */
using UnityEngine;

namespace AppPurchase
{
	public class GooglePlayPurchase : PurchaseBase<GooglePurchase>
	{
		public delegate void BillingSupportedCallback( string error );
		public delegate void PurchaseCallback( string error, int response, GooglePurchase purchase );
		public delegate void ConsumePurchaseCallback( string error, GooglePurchase purchase );
		public delegate void QueryInventoryCallback( string error, System.Collections.Generic.List<GooglePurchase> purchases, System.Collections.Generic.List<GoogleSkuInfo> skus );

		/// <summary>
		/// Static, so the stored callbacks are shared by every instance and outlive scene loads.
		/// </summary>
		static BillingSupportedCallback billingSupportedCallback; 
		static QueryInventoryCallback queryInventoryCallback;
		static PurchaseCallback purchaseCallback;
		static ConsumePurchaseCallback consumePurchaseCallback;

		/// <summary>
		/// 課金情報取得開始.
		/// </summary>
		/// <param name="in_callback">コールバック</param>
		public static void Init( BillingSupportedCallback in_callback )
		{
			// 未初期化状態のみ
			if( false == _is_active )
			{
				// Set before init; the init call in Entry runs without it.
				GoogleIAB.setAutoVerifySignatures(true);
				
				Debug.Log( "GoogleIAB.init." );
				
				// Stored before init so the supported or not-supported event finds it; a second
				// Init before either event replaces it.
				billingSupportedCallback = in_callback;

				// This is the Google Play app's base-64 encoded public key. You must substitute 
				// your own key here, or you will get an "Unable to buy item" error.
				GoogleIAB.init( PurchaseConfig.kGooglePublicKey );

				GoogleIAB.enableLogging(false);
			}
		}

		/// <summary>
		/// 商品の購入開始.
		/// </summary>
		/// <param name="in_callback">コールバック</param>
		public static void PurchaseProduct( string in_sku, string in_developer_payload, PurchaseCallback in_callback )
		{
			// When billing isn't active this returns without calling in_callback, so the caller
			// gets no reply.
			if( false == CheckInitialize() )
			{
				return;
			}			
			Debug.Log( "GoogleIAB.purchaseProduct." );

			// 呼び出しメソッドの保持
			purchaseCallback = in_callback;
			// Recorded before the plugin call, so last_purchase_id names this SKU even if the
			// purchase then fails.
			last_purchase_id = in_sku;

			GoogleIAB.purchaseProduct( in_sku, in_developer_payload );
		}
		
		/// <summary>
		/// 商品の購入開始.
		/// </summary>
		/// <param name="in_callback">コールバック</param>
		public static void PurchaseProduct( string in_sku, PurchaseCallback in_callback )
		{
			if( false == CheckInitialize() )
			{
				return;
			}
			
			Debug.Log( "GoogleIAB.purchaseProduct. sku : " + in_sku );
			
			// 呼び出しメソッドの保持
			purchaseCallback = in_callback;
			last_purchase_id = in_sku;
			
			GoogleIAB.purchaseProduct( in_sku );
		}
		
		/// <summary>
		/// 商品の消化.
		/// </summary>
		/// <param name="in_sku">消化するアイテムのSKUID.</param>
		/// <param name="in_callback">コールバック</param>
		public static void ConsumeProduct( string in_sku, ConsumePurchaseCallback in_callback )
		{
			if( false == CheckInitialize() )
			{
				return;
			}
			
			Debug.Log( "GoogleIAB.consumeProducts." );
			
			// 呼び出しメソッドの保持
			consumePurchaseCallback = in_callback;
			
			// Shares its callback slot with ConsumeProducts, so only one consume callback of
			// either kind is held at a time.
			GoogleIAB.consumeProduct( in_sku );
		}

		/// <summary>
		/// 商品の消化(配列で).
		/// </summary>
		/// <param name="in_skus">消化するアイテムのSKUIDの配列.</param>
		/// <param name="in_callback">コールバック</param>
		public static void ConsumeProducts( string[] in_skus, ConsumePurchaseCallback in_callback )
		{
			if( false == CheckInitialize() )
			{
				return;
			}
			
			Debug.Log( "GoogleIAB.consumeProducts." );
			
			// 呼び出しメソッドの保持
			consumePurchaseCallback = in_callback;
			
			// 商品の配列指定で消化処理
			GoogleIAB.consumeProducts( in_skus );
		}
		
		/// <summary>
		/// 商品情報取得の取得開始.
		/// </summary>
		/// <param name="in_skus">商品のSKUIDの配列.</param>
		/// <param name="in_callback">コールバック</param>
		public static void QueryInventory( string[] in_skus, QueryInventoryCallback in_callback )
		{
			if( false == CheckInitialize() )
			{
				return;
			}
			
			Debug.Log( "GoogleIAB.queryInventory." );
			
			// 呼び出しメソッドの保持
			queryInventoryCallback = in_callback;
			
			// 商品の配列指定で課金情報取得開始
			GoogleIAB.queryInventory( in_skus );
		}
		
		/// <summary>
		/// Called from the base class's Awake; it starts the plugin without a callback, so the
		/// later supported event only sets _is_active.
		/// </summary>
		protected override void Entry ()
		{
			// 未初期化状態のみ
			if( false == _is_active )
			{
				Debug.Log( "GoogleIAB.init." );
				
				// This is the Google Play app's base-64 encoded public key. You must substitute 
				// your own key here, or you will get an "Unable to buy item" error.
				GoogleIAB.init( PurchaseConfig.kGooglePublicKey );
			}
		}
		
		protected override void Exit ()
		{
			if( true == _is_active )
			{
				Debug.Log( "GoogleIAB.unbindService.");
				// Runs from the base class's OnApplicationQuit, and only once billing has been
				// reported supported.
				GoogleIAB.unbindService();
			}
		}
		
		#region MonoBehaviour Logically functions.  
	
		/// <summary>
		/// Raises the enable event.
		/// </summary>
		void OnEnable()
		{
			// Handlers are attached only while this component is enabled; events that arrive while
			// it is disabled reach no handler here.
			GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		}
		
		/// <summary>
		/// Raises the disable event.
		/// </summary>
		void OnDisable()
		{
			// Remove all event handlers
			GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		}
		
		#endregion  // MonoBehaviour Logically. 
		
		#region Purchase Callbacks  
		
		void billingSupportedEvent()
		{
			Debug.Log( "billingSupportedEvent" );
			
			// 課金情報取得有効化
			_is_active = true;
			
			// コールバック
			if( null != billingSupportedCallback )
			{
				// A null argument means success; the callback is then cleared so a repeated event
				// can't call it twice.
				billingSupportedCallback( null );
				billingSupportedCallback = null;
			}
		}
		void billingNotSupportedEvent( string error )
		{
			Debug.Log( "billingNotSupportedEvent: " + error );
			
			// 課金情報取得有効化失敗
			// コールバック
			if( null != billingSupportedCallback )
			{
				// The error goes to the same callback that gets null on success; _is_active stays
				// false, so later requests keep failing CheckInitialize.
				billingSupportedCallback( error );
				billingSupportedCallback = null;
			}
		}
		
		/// <summary>
		/// Logs every purchase and SKU the plugin returned, then passes both lists to the stored
		/// callback with a null error.
		/// </summary>
		void queryInventorySucceededEvent( System.Collections.Generic.List<GooglePurchase> purchases, System.Collections.Generic.List<GoogleSkuInfo> skus )
		{
			Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );

			Debug.Log( string.Format( "Purchases Total {0}", purchases.Count ) );
			foreach( var purchase in purchases )
			{
				Debug.Log( string.Format( "productId:{0}\npurchaseState:{1}\nsignature:{2}\npurchaseToken:{3}\npurchaseTime:{4}\norderId:{5}\noriginalJson:{6}",
				                          purchase.productId,
				                          purchase.purchaseState,
				                          purchase.signature,
				                          purchase.purchaseToken,
				                          purchase.purchaseTime,
				                          purchase.orderId,
				                          purchase.originalJson ) );
			}

			Debug.Log( string.Format( "GoogleSkuInfo Total {0}", skus.Count ) );
			foreach( var sku in skus ) 
			{
				Debug.Log( string.Format( "productId:{0}\ntitle:{1}\nprice:{2}\ntype:{3}\ndescription:{4}\npriceAmountMicros:{5}",
				                          sku.productId,
				                          sku.title,
				                          sku.price,
				                          sku.type,
				                          sku.description,
				                          sku.priceAmountMicros ) );
			}

			// コールバック
			queryInventoryCallback( null, purchases, skus );
			queryInventoryCallback = null;
		}
		
		void queryInventoryFailedEvent( string error )
		{
			Debug.Log( "queryInventoryFailedEvent: " + error );
			
			// コールバック
			queryInventoryCallback( error, null, null );
			queryInventoryCallback = null;
		}
		
		/// <summary>
		/// Only logs; the stored purchase callback waits for the succeeded or failed event.
		/// </summary>
		void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
		{
			Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
		}
		
		void purchaseSucceededEvent( GooglePurchase purchase )
		{
			Debug.Log( "purchaseSucceededEvent: " + purchase );
			
			// The response is always -1 on success, so callers tell success by the null error.
			purchaseCallback( null, -1, purchase );
			purchaseCallback = null;
		}
		
		void purchaseFailedEvent( string error, int response )
		{
			Debug.Log( "purchaseFailedEvent: " + error +", response: " + response );
			Debug.Log( "purchaseCallback: " + purchaseCallback );
			// The plugin's response code is passed through unchanged, with a null purchase.
			purchaseCallback( error, response, null );
			purchaseCallback = null;
		}
		
		void consumePurchaseSucceededEvent( GooglePurchase purchase )
		{
			Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
			
			// コールバック
			consumePurchaseCallback( null, purchase );
			consumePurchaseCallback = null;
		}
		
		/// <summary>
		/// The stored consume callback gets the error and a null purchase, then is cleared as on
		/// success.
		/// </summary>
		void consumePurchaseFailedEvent( string error )
		{
			Debug.Log( "consumePurchaseFailedEvent: " + error );
			
			// コールバック
			consumePurchaseCallback( error, null );
			consumePurchaseCallback = null;
		}
		
		#endregion  // Purchase Callbacks. 
	}
}
