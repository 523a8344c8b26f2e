/*
 * Holds story progress, meaning chapter, part, read position, the BGM and ME names with their fade
 * and volume, and version fields, as one fixed-layout binary record for the temporary-save base
 * class. The base class gets the record's size from dataSize and moves bytes through GetDataBytes
 * and SetDataBytes, both of which delegate to StructConverter on data_.
 */
using Academy;


public class StoryTempData : TempSaveBinaryFileBase
{
	public struct Data
	{
		/// <summary>
		/// The FixedSize widths add up to 288 bytes, so changing any field or width changes that
		/// total.
		/// </summary>
		[StructConverter.FixedSize(4)]
		public int chapter_;			// 章立て番号 (使ってない？)

		[StructConverter.FixedSize(4)]
		public int part_;				// パート番号

		[StructConverter.FixedSize(4)]
		public int read_index_;			// 呼び出しコントロールバイトの記憶

		[StructConverter.FixedSize(128)]
		public string bgm_name_;		// 再生中のBGMの名前

		[StructConverter.FixedSize(4)]
		public int bgm_fo_;				// BGMのフェードアウトタイム

		[StructConverter.FixedSize(4)]
		public int bgm_vol_;			// BGMの音量

		[StructConverter.FixedSize(128)]
		public string me_name_;			// 再生中のMEの名前

		[StructConverter.FixedSize(4)]
		public int me_fo_;				// MEのフェードアウトタイム

		[StructConverter.FixedSize(4)]
		public int me_vol_;				// MEの音量

		[StructConverter.FixedSize(2)]
		public short version_;			// スクリプトのバージョン番号

		[StructConverter.FixedSize(2)]
		public short tutorial_mode_read_index_;			// チュートリアルモード用
	}

	public Data data_;

	public StoryTempData(string filename) : base(filename)
	{
	}

	public override int dataSize
	{
		get { return StructConverter.GetDataSize(data_); }
	}

	public override void Initialize()
	{
		// Chapter and part start at -1, while every other field starts at zero or empty.
		data_.chapter_ = -1;
		data_.part_ = -1;
		data_.read_index_ = 0;

		data_.bgm_name_ = string.Empty;
		data_.bgm_fo_ = 0;
		data_.bgm_vol_ = 0;
		
		data_.me_name_ = string.Empty;
		data_.me_fo_ = 0;
		data_.me_vol_ = 0;

		data_.version_ = 0;
		data_.tutorial_mode_read_index_ = 0;
	}

	protected override byte[] GetDataBytes()
    {
		return StructConverter.GetBytes(data_);
    }

	protected override void SetDataBytes(byte[] bin)
    {
		// The whole record is overwritten from the bytes, and no earlier field values are kept.
		StructConverter.SetBytes(out data_, bin);
    }
}
