using UnityEngine;
using System.Collections.Generic;

namespace AppPurchase
{
	/// <summary>
	/// 課金機能Base Class Library.
	/// </summary>
	public abstract class PurchaseBase<T> : MonoBehaviour where T : class
	{
        [SerializeField]
        bool play_on_awake;

        protected static bool         _is_active  = false;                      // 使用可能か
        protected static List<T>      items      = new List<T>();             // 商品のリスト



		/// <summary>
		/// 直前に購入しようとしていた商品ID.
		/// </summary>
		/// <value>直前に購入しようとしていた商品ID.</value>
		public static string last_purchase_id {
			get;
			protected set;
		}

		/// <summary>
		/// 課金機能が使用可能かどうか.
		/// </summary>
		/// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
		public static bool isActive {
			get { return _is_active; }
		}

		/// <summary>
		/// 初期化チェック.
		/// </summary>
		protected static bool CheckInitialize()
		{
			if( false == _is_active )
			{
				Debug.LogWarning( "Purchase process Not initialized." );	
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// 初期化.
		/// </summary>
		protected virtual void Entry() {
		}
		
		/// <summary>
		/// 解放.
		/// </summary>
		protected virtual void Exit() {
		}
				
		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake() {
			// Kept across scene loads so event handlers and the active flag stay valid.
			DontDestroyOnLoad( this.gameObject );

			// Makes sure the product list exists before GetProductIdList reads it.
			if( null == PurchaseConfig.product_item_list )
			{
				PurchaseConfig.product_item_list = new List<ProductItem>();
			}

			// Runs after the list is made so subclass setup can rely on it.
			Entry();
		}

		/// <summary>
		/// Raises the application quit event.
		/// </summary>
		void OnApplicationQuit() {
			// Unbinds the billing service when the app quits.
			Exit();
		}
		#region Public methods

		public static void Clear() {
			PurchaseBase<T>.items.Clear();
		}				
		#endregion
	}
}
