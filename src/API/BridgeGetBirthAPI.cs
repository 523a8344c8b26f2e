/*
 * Requests birth data from /bridge/getBirth and parses it as GetBirthData. PostParam adds no
 * fields and AES gets no callback, so this class contributes no request values of its own; both
 * handlers only forward to the base class.
 */
using UnityEngine;
using LitJson;
using API;

namespace API
{
public class BridgeGetBirthAPI : APIBase<BridgeGetBirthAPI.PostParam, GetBirthData>
{
	public const string	RequestPoint = "/bridge/getBirth";			// リクエストポイント

	public BridgeGetBirthAPI(MonoBehaviour in_mono)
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

	}
}
}
