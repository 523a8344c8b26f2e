/*
 * Turns the integer version code into display strings. GetVersion and GetVersionDevelop hand off
 * to each other by size: codes of 1000 and above use the release form.
 */
using UnityEngine;

public class BuildSetting
{
	//!	@brief	アプリのバージョンコード
	public const string Product_Name = "予言者育成";	// 正式名称
	public const int VER_CODE_RELEASE = 103100;	// リリース用

	public static int VER_CODE { get { return VER_CODE_RELEASE; } }


	//!	@brief	AppVerを文字列で返す
	public static string GetVersion(bool is_release = false)
	{
		int version_code = is_release ? VER_CODE_RELEASE : VER_CODE;

		if (version_code < 1000)
		{
			return GetVersionDevelop(is_release);
		}

		// Padded to six digits and read as 1-2-1 digit groups with leading zeros dropped, so
		// 103100 gives 1.3.1 and the last two digits are ignored.
		string code = string.Format("{0:D6}", version_code);
		string ver  = string.Format("{0}.{1}.{2}",
			int.Parse(code.Substring(0, 1)),
			int.Parse(code.Substring(1, 2)),
			int.Parse(code.Substring(3, 1))
		);

		return ver;
	} // GetVersion()

	//!	@brief	iOS用バージョンの取得
	public static string GetBuildCodeIOS(bool is_release = false)
	{
		int version_code = is_release ? VER_CODE_RELEASE : VER_CODE;
		// Split 1-1-2-2, so 103100 gives 1.0.31.0.
		string code = string.Format("{0:D6}", version_code);
		string build= string.Format("{0}.{1}.{2}.{3}",
			code.Substring(0,1),
			code.Substring(1,1),
			int.Parse(code.Substring(2,2)),
			int.Parse(code.Substring(4,2))
		);

		return build;
	} // GetBuildCodeIOS()

	//!	@brief	AppVerを文字列で返す（開発用）
	public static string GetVersionDevelop(bool is_release = false)
	{
		int version_code = is_release ? VER_CODE_RELEASE : VER_CODE;

		if (version_code >= 1000)
		{
			return GetVersion(is_release);
		}

		// Padded to three digits, so 12 becomes 012 and gives 0.0.12.
		string code = string.Format("{0:D3}", version_code );
		int num = int.Parse(code.Substring(1,2));
		string ver  = string.Format("0.{0}.{1}", code.Substring(0,1), num );

		return ver;
	} // GetVersionDevelop()
} // class BuildSetting
