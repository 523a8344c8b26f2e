/*
 * Serializable list of tweets, each with a name, an account, text and an int tweetDate.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class PredictionTweetData : BaseAPIResponse
	{
		public List<PredictionTweet> tweets;
	}

	[Serializable]
	public class PredictionTweet
	{
		public string name;

		public string account;

		public string text;

		public int tweetDate;
	}
}
