/*
 * Opens an Android amethyst purchase for a productId at buy/amethystAndroidStart, and the reply
 * carries a bridgeTransId in BuyAmethystStart. BuyAmethystEndAPI.PostData has a field with the
 * same name and type. The handlers here only forward to the base class.
 */
using UnityEngine;
using LitJson;
using API;

namespace API
{
public class BuyAmethystStartAPI : APIBase<BuyAmethystStartAPI.PostData, BuyAmethystStart>
{
	public const string RequestPoint = "buy/amethystAndroidStart";

	public BuyAmethystStartAPI(MonoBehaviour in_mono)
	: base(in_mono)
	{
		SetAPIPath(RequestPoint);

		complete = OnComplete;
		error = OnError;
	}

	protected override byte[] GetRequestData()
	{
		AES(null);

		return form.data;
	}

	protected override void OnComplete(byte[] in_response)
	{
		base.OnComplete(in_response);
	}

	protected override void OnError(ErrorData in_error_data)
	{
		base.OnError(in_error_data);
	}

	public class PostData : BaseAPIRequest
	{
		public string productId;
	}
}

public class BuyAmethystStart : BaseAPIResponse
{
	public uint bridgeTransId; // bridgeAPIのやりとりで使われるid
}
}
