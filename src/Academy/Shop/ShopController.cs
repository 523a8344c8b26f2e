/*
 * Sets up and tears down the shop scene and its purchase data. Initialize builds a pool parent,
 * spawns the ShopManager from a prefab pool, starts the shop BGM and starts the billing library
 * with a logging callback. GetApiBuyAmethystData asks the server for product ids, queries the
 * store inventory for them, and builds the amethyst purchase rows. RequestProductCallback later
 * collects the returned SKU info into google_purchase_list. LoadBinder and LoadAtlas load textures
 * onto the binders and the two materials. OnDisable returns the spawned objects to the pool, and
 * OnDestroy frees the created textures and drops references.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PathologicalGames;
using Academy.Common;
using API;
using AppPurchase;

namespace Academy.Shop
{
	public class ShopController : SceneControllerBase
	{
		#region [SerializeField] Member
		/// <summary>
		/// Inspector entry pairing a TextureList tag with the SetBinderTexture that receives its
		/// texture. LoadBinder walks these entries in list order.
		/// </summary>
		[Serializable]
		private struct BinderFile
		{
			public string tag_;
			public SetBinderTexture binder_;
		}

		[SerializeField]
		private Transform manager_trans_;
		
		[SerializeField]
		private List<BinderFile> binders_;

		[SerializeField]
		private Material material_myroom;
		
		[SerializeField]
		private Material material_shop;

		#endregion [SerializeField] Member

		/// <summary>
		/// 管理クラス.
		/// </summary>
		private ShopManager shop_manager_;
		public ShopManager shop_manager { get { return shop_manager_; } }
		
		private Texture2D texture_myroom;
		private Texture2D texture_shop;

		/// <summary>
		/// 購入出来るデータ.
		/// </summary>
		private List<Academy.GameData.ShopAmethystBuyData> amethyst_buy_data_list_ = new List<Academy.GameData.ShopAmethystBuyData>();
		/// <summary>
		/// Each RequestProductCallback appends to this list without clearing it, so repeated
		/// inventory queries add further entries.
		/// </summary>
		private List<GoogleSkuInfo> product_list = new List<GoogleSkuInfo>();
		public List<GoogleSkuInfo> google_purchase_list { get { return product_list; } }
		
		/// <summary>
		/// shopで使う.
		/// </summary>
		private API.ShopGetItemList shop_list_api_data_ = new API.ShopGetItemList();
		public API.ShopGetItemList shop_list_api_data { get { return shop_list_api_data_; } set { shop_list_api_data_ = value; } }
		
		#region Мethod
		/// <summary>
		/// Nothing happens on scene change; cleanup lives in OnDisable and OnDestroy.
		/// </summary>
		public override void ChangeScene() {
		}

		/// <summary>
		/// シーンの初期化処理.
		/// </summary>
		public override void Initialize() {
			//親オブジェクトを作成してCreate
			PoolCreate( "ShopManager" + GameSystem.scene_manager.current_scene_id, gameObject, false );
			
			//プレハブプールを作成
			var pool = new PrefabPool( manager_trans_ );
			// The pool is registered before the next step spawns the manager from this same
			// prefab.
			PrefabPoolCreate( pool );
			
			Transform manager_trans = PoolObjectCreate(manager_trans_);
			shop_manager_= manager_trans.GetComponent<ShopManager>();
			// This controller is re-parented under the spawned manager, and the manager is then
			// forced to unit scale.
			transform.parent = manager_trans;
			manager_trans.localScale = Vector3.one;

			CRI.AtomAudioPlayer.PlayBGM("BGM_SHOP", true);

			GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.Shop);
			
			shop_manager_.Initialize(this);
			
			// 課金をinitする
			AppPurchase.GooglePlayPurchase.Init(BillingSupportedCallback);
		}
		
		/// <summary>
		/// Loads each binder's texture one at a time. Each coroutine is awaited before the next
		/// starts, and the texture is applied inside the load callback.
		/// </summary>
		public IEnumerator LoadBinder()
		{
			foreach(var file in binders_)
			{

				string filename = TextureList.GetFileName(file.tag_);
				// Binder使った取得
				yield return StartCoroutine(file.binder_.LoadTexture(filename, (SetBinderTexture p) => {
					// 取得できたら適応
					p.Apply();
				}, null));
			}
		}

		/// <summary>
		/// 購入できるアメジストの一覧を渡す.
		/// </summary>
		public List<Academy.GameData.ShopAmethystBuyData> GetBuyAmethystData()
		{
			return amethyst_buy_data_list_;
		}

		/// <summary>
		/// ゲーム内通貨が購入できるかどうかをサーバに問い合わせる.
		/// </summary>
		private IEnumerator GetApiBuyAmethystData()
		{
			// The code comes from data, else from error_data, else it is -1. Only code 0 builds
			// the list; any other code shows the error popup.
			int error_code = 0;
			API.GetIdAndroid android_buy_api = new API.GetIdAndroid(this);
			
			yield return StartCoroutine(android_buy_api.RequestToPost());
			
			if(android_buy_api == null)
			{
				error_code = -1;
			}
			else if(android_buy_api.data != null)
			{
				error_code = android_buy_api.data.code;
			}
			else if(android_buy_api.error_data != null)
			{
				error_code = android_buy_api.error_data.code;
			}
			else
			{
				error_code = -1;
			}
			
			if(error_code == 0)
			{
				// Product ids are gathered in server order and sent to the inventory query. That
				// query's result arrives later through RequestProductCallback, separately from the
				// rows built below.
				string[] product_id_list = new string[android_buy_api.data.products.Count];
				for(int i = 0; i < android_buy_api.data.products.Count; ++i)
				{
					product_id_list[i] = android_buy_api.data.products[i].productId;
				}

				AppPurchase.GooglePlayPurchase.QueryInventory(product_id_list, RequestProductCallback);

				// Fixed tables indexed by the server's product position, so product i gets
				// money[i] and name[i]. For example, the third product gets 1200 and
				// SHOP_AMETHYST_NAME_03.
				int[] money = new int[] { 120, 480, 1200, 2400, 3600, 4800 };
				string[] name = new string[]
				{
					GameTextBank.GameTextList.GetTable(shop_manager_.TextBankSceneName, "SHOP_AMETHYST_NAME_01").text,
					GameTextBank.GameTextList.GetTable(shop_manager_.TextBankSceneName, "SHOP_AMETHYST_NAME_02").text,
					GameTextBank.GameTextList.GetTable(shop_manager_.TextBankSceneName, "SHOP_AMETHYST_NAME_03").text,
					GameTextBank.GameTextList.GetTable(shop_manager_.TextBankSceneName, "SHOP_AMETHYST_NAME_04").text,
					GameTextBank.GameTextList.GetTable(shop_manager_.TextBankSceneName, "SHOP_AMETHYST_NAME_05").text,
					GameTextBank.GameTextList.GetTable(shop_manager_.TextBankSceneName, "SHOP_AMETHYST_NAME_06").text
				};

				// The list is cleared before refilling, so a repeated call replaces the rows
				// instead of appending to them.
				amethyst_buy_data_list_.Clear();
				for(int i = 0; i < android_buy_api.data.products.Count; ++i)
				{
					var in_data = new Academy.GameData.ShopAmethystBuyData();
					// Amethyst and bonus counts come from the server. A bonus above zero later
					// selects the bonus text in ShopAmethystList.
					in_data.amethyst_num = android_buy_api.data.products[i].amethyst;
					in_data.bonus_amethyst_num = android_buy_api.data.products[i].bonus;
					in_data.buy_money = money[i];
					in_data.product_name = name[i];
					amethyst_buy_data_list_.Add( in_data );
				}
			}
			else
			{
				// 詳細エラー表示
				ErrorCodeList.ErrorCodePopup(error_code, 100, null, null, 100, null);
			}

			// A zero-second wait that yields once more before the coroutine ends.
			yield return new WaitForSeconds( 0.0f );
		}

		#region GooglePlayBilling
		private void BillingSupportedCallback(string error)
		{
			// Only logs the result of billing setup; nothing else depends on it.
			Debug.Log("BillingSupported Error : " + error);
		}

		private void RequestProductCallback(string error, List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			Debug.Log("RequestProduct Error : " + error);

			// Every returned SKU is appended; the purchases list is not read here.
			foreach(var kv in skus)
			{
				product_list.Add(kv);
			}
		}
		#endregion En_GooglePlay

		public IEnumerator LoadAtlas()
		{
			// A 1x1 placeholder is created, and LoadImage then resizes it to the decoded image.
			texture_myroom = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
			string file_name = TextureList.GetFileName("MYROOM");
			yield return StartCoroutine( GameSystem.binder.LoadFile( this, file_name ) );
			
			// テクスチャのデータを読み込む
			texture_myroom.LoadImage( GameSystem.binder.load_files[file_name] );
			// binderからテクスチャの情報を削除
			GameSystem.binder.RemoveFile( file_name );
			
			// テクスチャを適応する
			material_myroom.mainTexture = texture_myroom;
			
			
			// Same steps for the shop texture: load it through the binder, decode it, remove the
			// binder's copy, and assign it to the material.
			texture_shop = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
			file_name = TextureList.GetFileName("SHOP");
			yield return StartCoroutine( GameSystem.binder.LoadFile( this, file_name ) );
			
			// テクスチャのデータを読み込む
			texture_shop.LoadImage( GameSystem.binder.load_files[file_name] );
			// binderからテクスチャの情報を削除
			GameSystem.binder.RemoveFile( file_name );
			
			// テクスチャを適応する
			material_shop.mainTexture = texture_shop;

			material_shop = null;
			material_myroom = null;
		}

		/// <summary>
		/// 破棄時の後処理.
		/// </summary>
		public override void OnDestroy()
		{
			// Textures created at runtime are destroyed explicitly here. The null checks cover the
			// case where LoadAtlas never ran.
			if( texture_myroom != null )
			{
				UnityEngine.Object.Destroy( texture_myroom );
			}
			if( texture_shop != null )
			{
				UnityEngine.Object.Destroy( texture_shop );
			}

			manager_trans_ = null;
			for (int i = 0; i < amethyst_buy_data_list_.Count; i++)
			{
				amethyst_buy_data_list_[i] = null;
			}
			amethyst_buy_data_list_.Clear();
			amethyst_buy_data_list_ = null;
			shop_manager_ = null;
			shop_list_api_data_ = null;
		}

		private void OnDisable()
		{
			// Unity calls OnDisable before OnDestroy, so shop_manager_ is still set here. The
			// spawned shop prefabs are returned first, then the manager itself.
			shop_manager_.DespownShopPrefab();
			PoolDespown(shop_manager_.transform);
		}
		
		
		#endregion Мethod
	}
}
