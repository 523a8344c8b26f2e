// Stand-in for two native-plugin wrappers (StorageInfo, ClipBoard), written from the callers in src/
// (src/Academy/DownloadManager.cs, Title/TitleState.cs, Story/BaseClass/StoryManagerBase.cs,
// Friend/FriendIdCopyButton.cs, TarotCampaign.cs). StorageInfo reads the real size and free space of
// the drive that holds persistentDataPath; ClipBoard keeps the copied text.
using System.IO;
using UnityEngine;

/// <summary>
/// 端末の保存領域
/// </summary>
public static class StorageInfo
{
	public enum UnitByte
	{
		BYTE,
		kByte,
	}

	public static ulong GetStorageAvailableByte(UnitByte unit = UnitByte.BYTE)
	{
		return ToUnit((ulong)Drive().AvailableFreeSpace, unit);
	}

	public static ulong GetStorageTotalByte(UnitByte unit = UnitByte.BYTE)
	{
		return ToUnit((ulong)Drive().TotalSize, unit);
	}

	/// <summary>persistentDataPath（まだ無ければ在る親フォルダ）のドライブ</summary>
	static DriveInfo Drive()
	{
		var path = Path.GetFullPath(Application.persistentDataPath);
		while (!Directory.Exists(path))
		{
			path = Path.GetDirectoryName(path);
		}
		return new DriveInfo(path);
	}

	static ulong ToUnit(ulong bytes, UnitByte unit)
	{
		return unit == UnitByte.kByte ? bytes / 1024 : bytes;
	}
}

/// <summary>
/// クリップボード
/// </summary>
public class ClipBoard
{
	/// <summary>最後にコピーした文字列</summary>
	static string text_;

	static ClipBoard() { Engine.OnReset(() => text_ = null); }

	public void ExportString(string text)
	{
		text_ = text;
	}
}
