/*
 * Serializable releaseTitle and userTitle lists, both of type DegreeListData.
 */
using System;
using System.Collections.Generic;

namespace API
{
	[Serializable]
	public class ReleaseTitleData : BaseAPIResponse
	{
		public List<DegreeListData> releaseTitle;

		public List<DegreeListData> userTitle;
	}
}
