/*
 * One depth constant, 3, kept in namespace si rather than Academy.
 */
namespace si
{
	///<summary>ページ数アイコンの深度 (PageNumList.IconSpriteSet)：他の一覧と同じ 3</summary>
	public static class UITexturePackerIndex
	{
		public const int kIndexNum01Quest = 3;
	}
}
