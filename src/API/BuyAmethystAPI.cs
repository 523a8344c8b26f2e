/*
 * Posts an Android purchase to buy/amethystAndroid. On completion it writes the new amethyst total
 * into the user's header data and refreshes the header display. Unlike the other requests here,
 * the purchase data and signature are added straight to the form as fields instead of going
 * through AES.
 */
using UnityEngine;
using LitJson;
using API;
using Academy;

namespace API
{
public class BuyAmethystAPI : APIBase<BuyAmethystAPI.PostData, BuyAmethyst>
{
	public const string	RequestPoint = "buy/amethystAndroid";	// リクエストポイント

	public BuyAmethystAPI(MonoBehaviour in_mono)
	: base(in_mono)
	{
		SetAPIPath(RequestPoint);
		
		complete = OnComplete;
		error = OnError;
	}

	protected override byte[] GetRequestData()
	{
		form.AddField("purchaseData", this.post_data.purchaseData);
		form.AddField("dataSignature", this.post_data.dataSignature);
		
		return form.data;
	}

	protected override void OnComplete(byte[] in_response)
	{
		base.OnComplete(in_response);

		GameSystem.user.header_data.user_item_.amethyst = data.GetAmethyst();
		GameSystem.header.SetData(false);
	}

	protected override void OnError(ErrorData in_error_data)
	{
		base.OnError(in_error_data);
	}

	public class PostData : BaseAPIRequest
	{
		public string purchaseData;
		public string dataSignature;
	}
}

public class BuyAmethyst : BaseAPIResponse
{
	public int amethyst = -1;
	public int freeAmethyst = -1;

	/// <summary>
	/// Adds the paid and free counts. Both default to -1, so a reply that carries neither yields
	/// -2, and that value is what OnComplete writes to the header.
	/// </summary>
	public int GetAmethyst()
	{
		return amethyst + freeAmethyst;
	}
}
}
