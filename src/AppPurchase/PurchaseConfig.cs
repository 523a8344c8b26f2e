/*
 * Holds purchase settings and product data as statics: the Google public key passed to billing
 * init, the product list, and an untyped slot for purchased items.
 */
using System.Collections.Generic;

namespace AppPurchase
{
	/// <summary>
	/// Product Model
	/// </summary>
	public class ProductItem
	{
		public string product_id = string.Empty;
		public string price = string.Empty;

		//----------------------
		public ProductItem( string in_product_id, string in_price = "" )
		{
			product_id = in_product_id;
			price = in_price;
		}
	}	

	/// <summary>
	/// 課金機能の設定.
	/// </summary>
	public class PurchaseConfig
	{
		public const string kGooglePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		/// <summary>
		/// Null until a PurchaseBase component's Awake creates an empty list; GetProductIdList
		/// needs it set.
		/// </summary>
		public static List<ProductItem> product_item_list { get; set; }

		static object _purchased_list = null;

		public static List<string> GetProductIdList()
		{
			return product_item_list.ConvertAll<string>( ( x ) => { return x.product_id; } );		
		}

		public  static void SetPurchasedList( object in_item_list )
		{
			_purchased_list = in_item_list;
		}
		public static T GetPurchasedList<T>()
		{
			// The caller must ask for the type that was stored, or the cast throws.
			return ( T )_purchased_list;
		}
	}
}
