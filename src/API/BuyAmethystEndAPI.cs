/*
 * Finishes an Android amethyst purchase at buy/amethystAndroidEnd. On result code 0 it stores paid
 * plus free amethyst in the header data and refreshes the header. The constructor also sets
 * isAppVerChk and isResVerChk to false for this request.
 */
using UnityEngine;
using LitJson;
using API;
using Academy;

namespace API
{
public class BuyAmethystEndAPI : APIBase<BuyAmethystEndAPI.PostData, BuyAmethystEnd>
{
	public const string	RequestPoint = "buy/amethystAndroidEnd";	// リクエストポイント

	public BuyAmethystEndAPI(MonoBehaviour in_mono)
	: base(in_mono)
	{
		SetAPIPath(RequestPoint);

		complete = OnComplete;
		error = OnError;

		isAppVerChk = false;
		isResVerChk = false;
	}

	protected override byte[] GetRequestData()
	{
		AES(null);

		return form.data;
	}

	protected override void OnComplete(byte[] in_response)
	{
		base.OnComplete(in_response);
		// Any nonzero code leaves the header untouched.
		switch (data.code)
		{
		case 0:
			// Both uint counts are cast to int before they are added; for example, 100 paid and 20
			// free give 120.
			GameSystem.user.header_data.user_item_.amethyst = (int)this.data.amethyst + (int)this.data.freeAmethyst;
			GameSystem.header.SetData(false);
			break;
		}
	}

	protected override void OnError(ErrorData in_error_data)
	{
		base.OnError(in_error_data);
	}

	public class PostData : BaseAPIRequest
	{
		public uint bridgeTransId;
		public string purchaseData;
		public string dataSignature;
	}
}

public class BuyAmethystEnd : BaseAPIResponse
{
	public uint amethyst;
	public uint freeAmethyst;
}
}
