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

	public class CSLogResponseData : BaseAPIResponse
	{
		public bool       CsLogResponse;
	}
}
