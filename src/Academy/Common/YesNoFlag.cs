namespace Academy.Common
{
	///<summary>はい・いいえポップアップの戻り値 (PopupManager.SetCode)：0 がOK、1 がいいえ</summary>
	public enum YesNoFlag
	{
		kOk = 0,
		kNo = 1,
	}
}
