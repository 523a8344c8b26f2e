namespace Academy.Prophecy
{
	///<summary>予言画面の開き方</summary>
	public static class ProphecyQuestionState
	{
		///<summary>ProphecyData.answer_list_type：0 受付中の予言 (ProphecyListButton)、1 回答待ち (ProphecyWaitListButton)、2 過去の予言 (ProphecyOldListButton)</summary>
		public enum QuestionState
		{
			ANSWER_QUESTION = 0,
			ANSWER_LIST = 1,
			ANSWER_PAST = 2,
		}
	}
}
