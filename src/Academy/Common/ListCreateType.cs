/*
 * List-building modes valued 0, 1 and 2 in declaration order.
 */
namespace Academy.Common
{
	///<summary>リストの作り方：新規作成、末尾に追加、先頭に挿入</summary>
	public enum ListCreateType
	{
		eCreate,
		eAdd,
		eInsert,
	}
}
