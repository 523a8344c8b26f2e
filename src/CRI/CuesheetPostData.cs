/*
 * Registration data for one cue sheet: the constructor keeps the acb and file names and sets the
 * inherited load_type to LoadFileType.CueSheet.
 */
namespace CRI
{
	/// <summary>
	/// ADXGroupに積むキューシート1つ分の登録データ
	/// </summary>
	public class CuesheetPostData : BindModule.ADXPostData
	{
		/// <summary>acbファイル名(拡張子なし)</summary>
		public string acb_name;
		/// <summary>キューシートのファイル名</summary>
		public string file_name;

		public CuesheetPostData(string in_acb_name, string in_awb_name, string in_file_name)
		{
			acb_name = in_acb_name;
			file_name = in_file_name;
			load_type = (int)LoadFileType.CueSheet;
		}
	}
}
