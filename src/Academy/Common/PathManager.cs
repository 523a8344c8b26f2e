/*
 * Supplies the directory for summon banner files under the install target path, building the path
 * and making sure the directory exists on first read, then returning the cached string.
 */
using UnityEngine;
using System.IO;
using CRI;

namespace Academy.Common
{
//=============================================================================
/**
 *	パス情報管理。
 **/
//=============================================================================
public static class PathManager
{
	private static string				banner_summon_dir_path;

	static PathManager()
	{ }

	public static string BannerSummonDirPath
	{
		get
		{
			// Null or empty means not yet built, so the directory check runs again only while the
			// field is unset.
			if( string.IsNullOrEmpty( banner_summon_dir_path ) )
			{
				banner_summon_dir_path = Path.Combine( BindModule.installTargetPath, "banner/summon/" );
				FileUtility.CheckCreateDirectory( banner_summon_dir_path );
			}

			return banner_summon_dir_path;
		}
	}
}
}
