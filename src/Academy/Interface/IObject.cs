namespace Academy.Interface
{
	///<summary>画面に置くオブジェクトの共通インターフェース</summary>
	public interface IObject
	{
	}
}
