/*
 * Serializable response whose single field is an int userId.
 */
using System;

namespace API
{
	[Serializable]
	public class TakeOverData : BaseAPIResponse
	{
		public int userId;
	}
}
