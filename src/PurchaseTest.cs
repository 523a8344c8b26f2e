/*
 * Test screen for Google Play billing. Start fades in, opens the store and starts billing without
 * a callback. OnGUI offers a button that queries six fixed SKUs, then one button per returned SKU
 * that starts its purchase; results are only logged.
 */
using UnityEngine;
using System.Collections.Generic;
using AppPurchase;

public class PurchaseTest : MonoBehaviour
{
	const string TEXT_FORMAT = "<size={0}>{1}</size>";
	/// <summary>
	/// Computed once, when the class is first used, by integer division: a screen 1080 pixels high
	/// gives 36.
	/// </summary>
	static int SIZE = Screen.height / 30;

	List<GoogleSkuInfo> list = new List<GoogleSkuInfo>();

	void Start()
	{
		Debug.Log( "PurchaseTest" );

        Academy.GameSystem.fade_controller.FadeOff();

        Academy.GameSystem.store_manager.Open( false, null, 600, 0, false );


        GooglePlayPurchase.Init( null );
	}

	void OnGUI()
	{
		GUILayout.Label("<size=50>**********************************</size>");

		if( GUILayout.Button("<size=50>RequestProduct</size>") )
		{
			Purchase();
        }

        if (0 < list.Count)
        {
            foreach (var data in list)
            {
                if (GUILayout.Button("<size=50>" + data.productId + "</size>", GUILayout.Height(100)))
                {
                    GooglePlayPurchase.PurchaseProduct(data.productId, PurchaseCallback);
                }
            }
        }
    }

	void Purchase()
	{
		Debug.Log( "CALL Purchase." );

        string[] dai = new string[] {"jp.sytetor.amethyst_0001",
"jp.sytetor.amethyst_0002",
"jp.sytetor.amethyst_0003",
"jp.sytetor.amethyst_0004",
"jp.sytetor.amethyst_0005",
"jp.sytetor.amethyst_0006"};

        // Does nothing, and never calls back, until billing has been reported supported.
        GooglePlayPurchase.QueryInventory(dai, QueryInventory);
    }

	void QueryInventory( string error, List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log ("RequestProduct Error : " + error );

		if( null == skus )
		{
			return;
		}

		foreach ( GoogleSkuInfo value in skus ) 
		{
			Debug.Log ( string.Format("Title:{0} Price:{1} productId:{2} ", value.title , value.price, value.productId ) );
			// Appended without clearing, so each further query adds every SKU again and shows
			// duplicate buttons.
			list.Add( value );
		}
	}

    void PurchaseCallback( string error, int response, GooglePurchase purchase )
	{
		Debug.Log("PurchaseProduct Error : " + error );
		if( null != purchase )
		{
			Debug.Log("PackageName:" + purchase.packageName );
		}
    }
}
