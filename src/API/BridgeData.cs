/*
 * Serializable response carrying a native token and a session id string.
 */
using System;

namespace API
{
	[Serializable]
	public class BridgeData : BaseAPIResponse
	{
		public string nativeToken;

		public string sessionId;
	}
}
