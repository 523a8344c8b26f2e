/*
 * Requests deck choices from deck/selection and returns a DeckSelectData holding a Deck and
 * restBeginnerCnt. The request JSON takes type from the post data when it is 0 or more. It takes
 * battleId from the current battle environment in Academy.AppGameData.temporary, not from the post
 * data's battleId field.
 */
using System;
using LitJson;
using UnityEngine;
using API;

namespace API
{
	public class DeckSelectAPI : APIBase<DeckSelectPostData, DeckSelectData>
	{
		public const string RequestPoint = "deck/selection";

		public DeckSelectAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			SetAPIPath(RequestPoint);

			error  		= OnError;
			complete	= OnComplete;
		}
		
		protected override byte[] GetRequestData()
		{
			AES((p) =>
			{
				JsonData json = new JsonData();

				json.SetJsonType(JsonType.Object);

				if (this.post_data.type >= 0) {
					json["type"] = this.post_data.type;
				}

				// battleId is sent only when battle_type is 3 or higher. For example, battle_type
				// 2 with type 1 sends only type.
				if( Academy.AppGameData.temporary.arcana_battle_container.battle_environment.battle_type >= 3 )
				{
					json["battleId"] = Academy.AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;
				}

				p["data"].SetJsonType(JsonType.Object);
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
		}
	}
	
	public class DeckSelectPostData : BaseAPIRequest
	{
		public int 					type;
		public int					battleId;
	}

	[System.Serializable]
	public class DeckSelectData : BaseAPIResponse
	{
		public API.Deck				deck;
		public uint					restBeginnerCnt;
	}
}
