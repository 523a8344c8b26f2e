namespace CRI
{
	/// <summary>
	/// BindModule.GetDataで取り出したファイル一つ分のデータ
	/// </summary>
	public class TxmData
	{
		private byte[] data_;

		public TxmData(byte[] in_data)
		{
			data_ = in_data;
		}

		/// <summary>
		/// ファイルの中身をそのまま返す
		/// </summary>
		public byte[] ReadByte()
		{
			return data_;
		}
	}
}
