/*
 * Fetches campaign information from /campaign/info, with CampaignInfoRequest as the post type and
 * CampaignInfoResponse as the reply. Apart from setting the path and calling AES without a
 * callback, it adds nothing to the base class.
 */
using UnityEngine;
using LitJson;
using API;

namespace API
{
public class CampaignInfoAPI : APIBase<CampaignInfoRequest, CampaignInfoResponse>
{
	public const string RequestPoint = "/campaign/info";

	public CampaignInfoAPI (MonoBehaviour in_mono) : base(in_mono)
    {
		SetAPIPath(RequestPoint);

		error = OnError;
		complete = OnComplete;
    }

	protected override void OnError(ErrorData in_error_data)
	{
		base.OnError(in_error_data);
	}

	protected override void OnComplete(byte[] in_response)
    {
		base.OnComplete(in_response);
    }

	protected override byte[] GetRequestData()
	{
		AES(null);
		
		return form.data;
	}
}
}
