/*
 * Banner open-type codes from the server, valued 1 and 2; no member has 0, so a default value
 * matches neither.
 */
namespace Academy
{
	///<summary>サーバーから来るバナー情報の値</summary>
	public static class BvsNetworkData
	{
		///<summary>バナーの開き方 (banner_info[].type)。5 は召喚バナー (SummonTypeSelect)</summary>
		public enum OpenBanner
		{
			kOpenBannerTypeInWebView = 1,
			kOpenBannerTypeSceneChange = 2,
		}
	}
}
