/*
 * Declares the vote/vote call and the vote-result types it reads back. The request sends the
 * player's votes as a list of strings, and the inherited AES() step runs before form.data is
 * returned. The handlers only forward to the base class. The reply nests per-arcana totals and
 * reward tiers under voteResponse.
 */
using System.Security;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using LitJson;

namespace API
{
	public class EventVoteAPI : APIBase<EventVoteAPI.Request, EventVoteAPI.Response> 
	{
		public const string RequestPoint = "vote/vote";

		public EventVoteAPI(MonoBehaviour in_mono) : base(in_mono)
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

        public class Request : BaseAPIRequest
        {
            /// <summary>
            /// Each vote is sent as a string rather than a typed object.
            /// </summary>
            public List<string> jsonUserVotes;
        }

        public class Response : BaseAPIResponse
        {
            public EventVoteResultData voteResponse;
        }
	}

	public class EventVoteResultData
	{
		public bool specialBonusFlag;
		public EventSpecialBonus voteSpRewardBonus;
		/// <summary>
		/// One entry per arcana, holding the overall total alongside the count from this player.
		/// </summary>
		public List<EventVotedArcanaData> votesTotal;
		public List<EventVoteRewards> rewardsByVoteTotal;
	}

	public class EventVotedArcanaData
	{
		public int arcanaId;
		public int voteTotal;
		public int thisUserVote;
	}

	public class EventVoteRewards
	{
		/// <summary>
		/// Total vote count this tier needs, with arcanaList listing what the tier awards.
		/// </summary>
		public int achievedVoteNumber;
		public List<EventVoteRewardArcanaData> arcanaList;
	}

	public class EventVoteRewardArcanaData
	{
		public int id;
		public int arcanaId;
		public int number;
	}

}
