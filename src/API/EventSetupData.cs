/*
 * Declares the call to the vote/userInfo path. It sends a base request with no extra fields and
 * runs the inherited AES() step before returning form.data. The reply carries an
 * EventVoteSetupData under userInfoResponse, whose reward tiers reuse EventVoteRewards from
 * EventVote.cs.
 */
using System.Security;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using LitJson;

using API;

namespace API
{
	public class EventSetupDataAPI : APIBase< BaseAPIRequest, EventSetupDataAPI.Response >
	{
		public const string RequestPoint = "vote/userInfo";

		public EventSetupDataAPI(MonoBehaviour in_mono) : base(in_mono)
        {
			SetAPIPath(RequestPoint);
			// Both handlers only forward to the base class; they are subscribed after the path is
			// set.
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
            public EventVoteSetupData userInfoResponse;
        }
	}

	public class EventVoteSetupData
	{
		/// <summary>
		/// Same tier shape as the vote reply, so one routine can read both lists.
		/// </summary>
		public List<EventVoteRewards> rewardsByVoteTotal;
		public int selfVoteTotalNumber;
		public bool isEventOpen;
	}
}
