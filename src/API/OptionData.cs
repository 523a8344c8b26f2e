/*
 * Serializable options response holding two push-notice flags as ints.
 */
using System;

namespace API
{
	[Serializable]
	public class OptionData : BaseAPIResponse
	{
		public OptionLoadData optionLoad;
	}

	[Serializable]
	public class OptionLoadData
	{
		public int bigArcanaPushNoticeFlag;

		public int openAnswerPushNoticeFlag;
	}
}
