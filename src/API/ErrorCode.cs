namespace API
{
	/// <summary>
	/// Names of the response codes the battle result checks (values in ErrorCodeList).
	/// </summary>
	public static class ErrorCode
	{
		public const int UNDEFINED = ErrorCodeList.codeError;		// 応答なし
		public const int SUCCESS_CODE = ErrorCodeList.code0;
		public const int EVENT_PLAYER_SKILL_ERROR = ErrorCodeList.code30022;
		public const int EVENT_GET_BATTLE_RESULT_ERROR = ErrorCodeList.code30019;
		public const int EVENT_SEND_BATTLE_RESULT_ERROR = ErrorCodeList.code30024;
	}
}
