/*
 * Serializable response whose only payload is a boolean ret flag.
 */
using System;

namespace API
{
	[Serializable]
	public class DispLockData : BaseAPIResponse
	{
		public bool ret;
	}
}
