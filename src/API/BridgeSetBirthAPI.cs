/*
 * Sends a birthYearMonth value to /bridge/setBirth and expects only the common BaseAPIResponse
 * back. GetRequestData passes no callback to AES, and the completion and error handlers add
 * nothing beyond the base class, so nothing in the local game state changes here.
 */
using UnityEngine;
using LitJson;
using API;

namespace API
{
public class BridgeSetBirthAPI : APIBase<BridgeSetBirthAPI.PostParam, BaseAPIResponse>
{
	public const string	RequestPoint = "/bridge/setBirth";			// リクエストポイント

	public BridgeSetBirthAPI(MonoBehaviour in_mono)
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

	public class PostParam : BaseAPIRequest
	{
		public string birthYearMonth;
	}
}
}
