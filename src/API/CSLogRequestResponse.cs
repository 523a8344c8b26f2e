	using LitJson;

namespace API
{
	public class CSLogPostData : BaseAPIRequest
	{
		public int			csLogType;		// ログ種別
		/// <summary>
		/// Nullable, so log types that need no parameter can leave it null.
		/// </summary>
		public int?			param;			// ログ種別に必要なパラメータ
	};

	/// <summary>
	/// CSログ種別 (CSLogPostData.csLogType)
	/// </summary>
	public static class csLogType
	{
		public const int intoroduceCharaClick = 73;	// 紹介キャラクターのタップ
	}

	/// <summary>
	/// CSログ種別 (CsLogController.CsLogConnectionStart)
	/// </summary>
	public static class Log
	{
		public static class log_id
		{
			public const int match_list = 72;	// 過去の予言一覧 (MoreOldProphecy)
			public const int access_bridge = 74;	// お知らせからBridgeのページを開く (NoticeInfo)
		}
	}

	public class CSLogResponseData : BaseAPIResponse
	{
		public bool       CsLogResponse;
	}
}
