namespace Academy.Friend
{
	/// <summary>
	/// ソートボタン: the point indices that FriendState hands sort_button.animation_ and offset_move.
	/// As in FriendList, point 0 takes the sort button away and returns the list offset; point 1
	/// pulls the sort button down into view.
	/// </summary>
	public static class FriendSortButton
	{
		public static class ANIMATION_ID
		{
			public const int PULLDOWN_NO_ANIM = 0;
			public const int PULLDOWN = 1;
		}
	}
}
