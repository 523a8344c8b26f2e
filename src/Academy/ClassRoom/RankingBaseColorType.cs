/*
 * Frame sprite numbers for ranking rows; no member takes the value 2.
 */
namespace Academy.ClassRoom
{
	///<summary>ランキング枠のスプライト番号 (classroom_ranking_frame_0N)：ClassRoomRankingObject と同じ番号</summary>
	public enum RankingBaseColorType
	{
		NO_APPLY_BUTTON = 0,
		APPLY_BUTTON = 1,
		NO_APPLY_NO_BUTTON = 3,
		APPLY_NO_BUTTON = 4,
	}
}
