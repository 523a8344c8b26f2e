/*
 * Resumes a deck decision through battle/resume, the endpoint BattleStartResumeAPI also uses, and
 * posts the arcana id list as a JSON array under p["data"]. On completion it copies the nested
 * DeckDecision from the reply into re_DeckDecision for callers to read.
 */
using System;
using LitJson;
using UnityEngine;
using API;

namespace API
{
public class DeckDecisionResumeAPI : APIBase<DeckDecisionPost, DeckDecisionResume>
{
	public const string RequestPoint = "battle/resume";

	public DeckDecision re_DeckDecision;

	public DeckDecisionResumeAPI(MonoBehaviour in_mono) : base(in_mono)
	{
		SetAPIPath(RequestPoint);

		error = OnError;
		complete = OnComplete;
	}

	protected override byte[] GetRequestData()
	{
		AES((p) =>
		{
			JsonData json = new JsonData();
			JsonData jarr = new JsonData();
			
			json.SetJsonType(JsonType.Object);
			jarr.SetJsonType(JsonType.Array);
			for (var i = 0; i < this.post_data.arcanaId.Count; ++i)
			{
				jarr.Add(this.post_data.arcanaId[i]);
			}
			json["arcanaId"] = jarr;
			p["data"] = json;
		});
		
		return this.form.data;
	}
	
	protected override void OnError (ErrorData in_error_data)
	{
		base.OnError(in_error_data);
	}

	protected override void OnComplete(byte[] in_response)
	{
		base.OnComplete(in_response);
		
		// If the reply has no response object, re_DeckDecision becomes null.
		this.re_DeckDecision = this.data.response;
	}
}

public class DeckDecisionResume : BaseAPIResponse
{
	public string apiName;
	public DeckDecision response;
}
}
