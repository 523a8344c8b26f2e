/*
 * Base for save files stored as raw bytes, where subclasses supply the bytes, their expected size
 * and the default values. Load reads only when the file's size equals dataSize and otherwise
 * resets to defaults, while Delete keeps the file but rewrites it with defaults.
 */
using System.IO;

/// <summary>
/// TempSaveデータとしてバイナリファイルにデータを保存するためのクラス
/// </summary>
public class TempSaveBinaryFileBase
{
	/// <summary>
	/// Saves are always written to new_path, and reads prefer new_path whenever that file exists.
	/// </summary>
	public string filename_ { get; private set; }
	public bool first_loadded { get; private set; }

	public string old_path {
		get { return CRI.BindModule.installTargetPath + "/" + this.filename_; }
	}

	public string new_path {
		get { return CRI.BindModule.saveDataTargetPath + "/" + this.filename_; }
	}
	
	public virtual int dataSize { get { return 0; } }
	
	public int fileSize {
		get {
			if (File.Exists (this.new_path)) {
				return File.ReadAllBytes (this.new_path).Length;
			} else if (File.Exists (this.old_path)) {
				return File.ReadAllBytes (this.old_path).Length;
			} else {
				return 0;
			}
		}
	}
	
	public bool isExistData {
		get {
			if (File.Exists (this.old_path)) {
				return true;
			} else if (File.Exists (this.new_path)) {
				return true;
			} else {
				return false;
			}
		}
	}
	
	public bool canLoadData {
		// When both files exist, the size of the file at new_path decides.
		get { return this.isExistData && this.dataSize == this.fileSize; }
	}

	public TempSaveBinaryFileBase (string filename)
	{
		this.filename_ = filename;
		// Initialize is virtual, so an override runs before the derived constructor's body.
		this.Initialize ();
	}

	public void Save ()
	{
		File.WriteAllBytes (this.new_path, this.GetDataBytes ());
	}
	
	public virtual void Load ()
	{
		if (this.canLoadData) {
			this.first_loadded = true;
			if (File.Exists (this.new_path)) {
				this.SetDataBytes (File.ReadAllBytes (this.new_path));
			} else {
				this.SetDataBytes (File.ReadAllBytes (this.old_path));
			}
		} else {
			this.Initialize ();
		}
	}
	
	public bool Delete ()
	{
		// Returns false when neither file exists; otherwise it writes the defaults to new_path.
		if (this.isExistData) {
			this.Initialize ();
			this.Save ();
			return true;
		} else {
			return false;
		}
	}

	public virtual void Initialize ()
	{
	}

	protected virtual byte[] GetDataBytes ()
	{
		return new byte[0];
	}

	protected virtual void SetDataBytes (byte[] data)
	{
	}
}
