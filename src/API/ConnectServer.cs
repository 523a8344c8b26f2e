/*
 * Serializable response giving a server URL, a CDN URL and a release number.
 */
using System;

namespace API
{
	[Serializable]
	public class ConnectServer : BaseAPIResponse
	{
		public string url;

		public string cdnUrl;

		public int release;
	}
}
