/*
 * Server flag values sent as 0 or 1; in each enum the 0 member is the off state, so a
 * default-initialised value reads as off.
 */
namespace Academy
{
	///<summary>サーバーとやり取りするフラグの値</summary>
	public static class GlobalConstants
	{
		///<summary>自信ありフラグ (confidenceFlag / confidentFlag)：1 が自信あり</summary>
		public enum ConfidentFlagType
		{
			kConfidentNo = 0,
			kConfidentYes = 1,
		}

		///<summary>Push通知のチェック：1 がON</summary>
		public enum NoticeFlagType
		{
			kOFF = 0,
			kON = 1,
		}

		///<summary>回答開始プッシュ通知の設定 (openAnswerPushNoticeFlag)：オプションではOFFが0、ONが1</summary>
		public enum OpenAnswerPushNoticeFlag
		{
			kNeutral = 0,
			kPositive = 1,
		}
	}
}
