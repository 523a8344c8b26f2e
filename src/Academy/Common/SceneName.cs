namespace Academy.Common
{
	/// <summary>
	/// シーン名 (ビルド順)
	/// The names are the Unity scene names and the values their build indexes: SceneManager.Awake
	/// reads the first 21 with ToString(), and NextScene(int) takes the value.
	/// Fixed by the numeric ids that src first gave: 3 Title, 4 MyRoom, 7 Shop, 11 ProphecyList, 12 ArcanaBattle,
	/// 13 BookShelf, 14 Story, 17 Introduce, 18 Friend.
	/// Inferred:
	///  0 Boot          the first scene Unity loads.
	///  1 CleanSpace    the empty scene SceneManager loads between two scenes (its log names it so).
	///  2 Loading       left from Title, before Title in the build order.
	///  5, 6, 8         ClassRoom, Gacha, Other: the Launcher buttons run MyRoom, ClassRoom, Gacha,
	///                  Shop, Other, ProphecyList, around the known 4 and 7.
	///  9 Prophecy      a tutorial battle, entered from Prophecy through Story, returns to 9.
	/// 10 Answer        a battle started from 10 returns to the list (11), as Answer does.
	/// 15 CharacterMakeing  a story download cancelled after 15 goes to Title (3) instead.
	/// 16 MyRecord      MyRoom's "result" button.
	/// 19, 20           Profile, SpecialEvent: the scenes left over.
	/// </summary>
	public enum SceneName
	{
		Boot,
		CleanSpace,
		Loading,
		Title,
		MyRoom,
		ClassRoom,
		Gacha,
		Shop,
		Other,
		Prophecy,
		Answer,
		ProphecyList,
		ArcanaBattle,
		BookShelf,
		Story,
		CharacterMakeing,
		MyRecord,
		Introduce,
		Friend,
		Profile,
		SpecialEvent,
		MaxSize,
	}
}
