/*
 * Serializable answer counts: a wrapper holds one record with an id, a total, and per-answer
 * counts stored as answerId and num pairs.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class FriendAnsNum : BaseAPIResponse
	{
		public FriendAnsNumData tadanori;
	}

	[Serializable]
	public class FriendAnsNumData
	{
		public uint frendId;
		public uint num;
        
		public List<FriendAnsNumsData> nums;
	}

	[Serializable]
	public class FriendAnsNumsData
	{
		public int answerId;

		public int num;
	}
}
