/*
 * Registers one installed acb as a cue sheet named after the file without its extension, adding
 * the awb only when that file exists.
 */
namespace CRI
{
	/// <summary>
	/// インストール済みのacb(同名のawbがあればそれも)をキューシートとして登録する
	/// </summary>
	public class ADXPackageBase
	{
		private string file_name_;
		private string directory_;

		public ADXPackageBase(string in_file_name, string in_directory)
		{
			file_name_ = in_file_name;
			directory_ = in_directory;
		}

		/// <summary>キューシートの登録</summary>
		public void Load()
		{
			string sheet_name = System.IO.Path.GetFileNameWithoutExtension(file_name_);
			string acb_path = System.IO.Path.Combine(directory_, file_name_);
			// For example, "bgm.acb" in "dir" gives sheet "bgm", acb "dir/bgm.acb" and awb
			// "dir/bgm.awb", or null in place of the awb when it is absent.
			string awb_path = System.IO.Path.Combine(directory_, sheet_name + ".awb");

			AtomAudioPlayer._setSheetData(sheet_name, acb_path, System.IO.File.Exists(awb_path) ? awb_path : null, AtomAudioPlayer.binder_);
		}
	}
}
