using System;

namespace API
{
	/// <summary>
	/// Text strings and image addresses for a question and its answer.
	/// </summary>
	[Serializable]
	public class JanText : BaseAPIResponse
	{
		public string jan;

		public string janAnswer;

		public string janUrl;

		public string janAnswerUrl;
	}
}
