/*
 * API call to savedBattle/saveAllDead, together with its request and response types. The
 * constructor sets the path and binds the error and complete callbacks. GetRequestData builds a
 * JSON object from the post data inside the callback it passes to AES, then returns form.data. The
 * response holds saved battle data, an amethyst amount and skill items.
 */
using System;
using Academy;
using Academy.Common;
using LitJson;
using UnityEngine;

namespace API
{
	public class SavedBattleAllDeadAPI : APIBase<BattleSaveAllDeadPost, BattleSaveAllDeadResponse>
	{
		public const string RequestPoint = "savedBattle/saveAllDead";

		public SavedBattleAllDeadAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			SetAPIPath(RequestPoint);
			error = OnError;
			complete = OnComplete;
		}

		protected override byte[] GetRequestData()
		{
			AES((JsonData p) =>
			{
				var jsonData = new JsonData();
				jsonData.SetJsonType(JsonType.Object);

				// An id below zero is left out of the JSON instead of being sent.
				if (post_data.id >= 0)
				{
					jsonData["id"] = post_data.id;
				}

				if (post_data.skillItemData != null)
				{
					// The list is serialized to text with JsonControl and parsed back with LitJson
					// so it can be attached as a JsonData node.
					var json = JsonControl.ToJson(post_data.skillItemData);
					var td = JsonMapper.ToObject(json);
					jsonData["skillItemData"] = td;
				}

				p["data"].SetJsonType(JsonType.Object);
				p["data"] = jsonData;
			});

			return form.data;
		}

		protected override void OnError(ErrorData in_error_data)
		{
			base.OnError(in_error_data);
		}
		
		protected override void OnComplete(byte[] in_response)
		{
			base.OnComplete(in_response);
		}
	}

	public class BattleSaveAllDeadPost : BaseAPIRequest
	{
		public int id;

		public System.Collections.Generic.List<SkillItemData> skillItemData = new System.Collections.Generic.List<SkillItemData>();
    }
    
    public class BattleSaveAllDeadResponse : BaseAPIResponse
    {
	    public SavedBattleData savedBattle;

	    public SaveAllDeadData battleSaveAllDeadResponse;
	    
	    public System.Collections.Generic.List<SkillItem> skillItem;
    }

    public class SaveAllDeadData
    {
	    public int amethyst;
    }
}
