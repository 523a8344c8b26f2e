namespace API
{
	/// <summary>
	/// Shared list values.
	/// </summary>
	public static class api_enum
	{
		/// <summary>
		/// フレンドのリスト種別 (FriendData.list_type): FriendItem and FriendList switch on 2 フレンド,
		/// 3 承認待ち and 4 申請中.
		/// </summary>
		public static class FriendListType
		{
			public const int FRIEND = 2;
			public const int APPROVAL = 3;
			public const int REQUEST = 4;
		}
	}
}
