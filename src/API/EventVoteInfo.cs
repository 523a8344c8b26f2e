/*
 * Declares the vote/info call, which sends a base request with no extra fields after the inherited
 * AES() step. The reply gives the current per-arcana vote counts under infoResponse. The handlers
 * only forward to the base class.
 */
using System.Security;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using LitJson;

namespace API
{
	public class EventVoteInfoAPI : APIBase<BaseAPIRequest, EventVoteInfoAPI.Response>
	{
		public const string RequestPoint = "vote/info";

		public EventVoteInfoAPI(MonoBehaviour in_mono) : base(in_mono)
        {
			SetAPIPath(RequestPoint);
			complete += OnComplete;
			error += OnError;
        }

        protected override byte[] GetRequestData()
        {
            AES();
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

        public class Response : BaseAPIResponse
        {
            public EventVoteSelection infoResponse;
        }
	}

	public class EventVoteSelection
	{
		/// <summary>
		/// Unlike EventVotedArcanaData, these entries carry no count for this player.
		/// </summary>
		public List<EventVoteData> votesTotal;
	}

	public class EventVoteData
	{
		public int arcanaId;
		public int vote;
	}
}
