/*
 * Static file-system helpers: existence checks that accept a directory or a file, file-name
 * sanitising, directory creation, encrypted save and load of byte arrays through SecureFile, and
 * deletion of files not on a keep list. The encrypt and decrypt helpers derive the AES key and IV
 * in the same way, from the first and second 16 characters of GameConfig.ResourceKey, so data
 * saved by one is read by the other. Save and load failures are logged and swallowed, and a failed
 * load returns null. Directory-creation and delete failures are logged and rethrown.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

using Encryption;

namespace Academy.Common
{
	/// <summary>
	/// ファイルユーティリティクラス
	/// </summary>
	public static class FileUtility
	{
		/// <summary>
		/// ファイルまたはディレクトリの存在確認
		/// </summary>
		/// <param name="path">"Application.persistentDataPath"からのパスと末尾のファイル名</param>
		/// <returns>ファイルが見つかったか</returns>
		public static bool Exists( string path )
		{
			// The path counts as existing if it is either a directory or a file.
			if ( System.IO.Directory.Exists( path ) )
			{
				return true;
			}
			else if ( System.IO.File.Exists( path ) )
			{	
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// ファイルまたはディレクトリの存在確認
		/// </summary>
		/// <param name="dir_path">"Application.persistentDataPath"からのパス</param>
		/// <param name="dir_path">末尾のファイル名</param>
		/// <returns>ファイルが見つかったか</returns>
		public static bool Exists(string dir_path, string file_name)
		{
			// Path.Combine drops dir_path when file_name is itself rooted.
			return Exists(System.IO.Path.Combine(dir_path, file_name));
		}

		/// <summary>
		/// 有効なファイル名を作る.
		/// </summary>
		/// <param name="file_name">ファイルネーム</param>
		/// <param name="replace_value">置き換える値</param>
		/// <returns>有効なファイル名</returns>
		public static string GetValidFileName(string file_name, string replace_value = "_")
		{
			// ファイルに使用できない文字を変換
			foreach (var valid_char in System.IO.Path.GetInvalidFileNameChars())
			{
				// Each character the platform rejects in file names is replaced. For example,
				// "a:b?c" becomes "a_b_c" where ':' and '?' are invalid. An empty replace_value
				// simply removes those characters.
				file_name = file_name.Replace(valid_char.ToString(), replace_value);
			}
			return file_name;
		}
		/// <summary>
		/// 有効なファイルパスを作る.
		/// </summary>
		/// <param name="dir_path">ディレクトリパス.</param>
		/// <param name="file_name">ファイルネーム</param>
		/// <param name="replace_value">置き換える値</param>
		/// <returns>有効なファイルパス</returns>
		public static string GetValidFilePath(string dir_path, string file_name, string replace_value = "_")
		{
			return System.IO.Path.Combine(dir_path, GetValidFileName(file_name, replace_value));
		}

		/// <summary>
		/// 指定のパスがなければ作成する
		/// </summary>
		/// <param name="path">パス</param>
		/// <returns>成功したか</returns>
		public static void CheckCreateDirectory( string path) 
		{
			// An existing directory returns at once. CreateDirectory also creates any missing
			// parent directories.
			if( System.IO.Directory.Exists( path) )
			{
				return;
			}
			
			// クリエイト.
			try
			{
				System.IO.Directory.CreateDirectory(path);
			}
			catch (System.Exception ex)
			{
				Debug.LogErrorFormat("Failed to create directory. message : {0}, path : {1}", ex.Message, path);
				// The exception is rethrown after logging, so callers still see the failure.
				throw ex;
			}
		}

		/// <summary>
		/// ファイル保存(暗号化して保存します)
		/// </summary>
		/// <param name="path">フルパス</param>
		/// <param name="data">保存するデータ</param>
		public static void EncryptSaveData( string path, byte[] data )
		{
			try
			{
				using(SecureFile file = new SecureFile())
				{
					//	暗号鍵とIVの生成
					string key	= Academy.GameConfig.ResourceKey.Substring( 0, 16 );
					string iv	= Academy.GameConfig.ResourceKey.Substring( 16, 16 );

					Encryption.AES	aes = new Encryption.AES();
					aes.SetAesKey( key, iv );

					//	データ登録
					file.SetByte( data );

					//	保存
					file.Save( path, aes, false );
				}
			}
			catch (System.Exception ex)
			{
				// The method is void and the exception is swallowed, so a caller cannot tell
				// whether the save succeeded.
				Debug.LogErrorFormat("Failed to save data. message : {0}, path : {1}", ex.Message, path);
			}
		}

		/// <summary>
		/// ファイル保存(暗号化して保存します)
		/// </summary>
		/// <param name="dir_path">"Application.persistentDataPath"からのパス</param>
		/// <param name="dir_path">末尾のファイル名</param>
		/// <param name="data">保存するデータ</param>
		public static void EncryptSaveData(string dir_path, string file_name, byte[] data)
		{
			EncryptSaveData(System.IO.Path.Combine(dir_path, file_name), data);
		}

		/// <summary>
		/// ファイル読み込み(暗号化されたファイルを復号化し返却)
		/// </summary>
		/// <param name="path">フルパス</param>
		/// <returns>バイナリデータ(エラーならnull)</returns>
		public static byte[] DecryptLoadData( string path )
		{
			try
			{
				using(SecureFile file = new SecureFile())
				{
					string key	= Academy.GameConfig.ResourceKey.Substring( 0, 16 );
					string iv	= Academy.GameConfig.ResourceKey.Substring( 16, 16 );

					Encryption.AES	aes = new Encryption.AES();
					aes.SetAesKey( key, iv );

					byte[] data;
					file.Load( path, aes, out data );
					// A null array means the read failed without an exception. This is logged and
					// returned as null, the same as the exception path.
					if ( null == data )
					{
						Debug.LogErrorFormat("Failed to load data. path : {0}", path);
						return null;
					}
					return data;
				}
			}
			catch (System.Exception ex)
			{
				Debug.LogErrorFormat("Failed to load data. message : {0}, path : {1}", ex.Message, path);
				return null;
			}
		}

		/// <summary>
		/// ファイル読み込み(暗号化されたファイルを復号化し返却)
		/// </summary>
		/// <param name="dir_path">"Application.persistentDataPath"からのパス</param>
		/// <param name="file_name">末尾のファイル名</param>
		/// <returns>バイナリデータ(エラーならnull)</returns>
		public static byte[] DecryptLoadData(string dir_path, string file_name)
		{
			return DecryptLoadData(System.IO.Path.Combine(dir_path, file_name));
		}

		/// <summary>
		/// ファイル削除
		/// </summary>
		/// <param name="path">フルパス</param>
		public static void DeleteFile(string path)
		{
			try
			{
				// File.Delete does not throw for a file that does not exist, but it does throw for
				// a missing directory or a locked file.
				System.IO.File.Delete(path);
			}
			catch (System.Exception ex)
			{
				Debug.LogErrorFormat("Failed to delete file. message : {0}, path : {1}", ex.Message, path);
				throw ex;
			}
		}

		/// <summary>
		/// 指定のパスのディレクトリ内にあるファイルの内リストにないファイルを削除
		/// </summary>
		/// <param name="path">パス</param>
		/// <param name="path">ファイル名リスト</param>
		/// <returns>成功したか</returns>
		public static void DeleteFileNotInList( string dir_path, List<string> file_name_list = null)
		{
			// A missing directory only logs a warning and returns, without throwing.
			if (!System.IO.Directory.Exists(dir_path))
			{
				Debug.LogWarningFormat("Not exists directory. path : {0}", dir_path);
				return;
			}

			foreach (var file in System.IO.Directory.GetFiles(dir_path))
			{
				// Files are matched by name only, with case-sensitive Contains. A null list
				// deletes every file. Subdirectories are left alone, because GetFiles lists only
				// the files at the top level.
				if (file_name_list != null && file_name_list.Contains(System.IO.Path.GetFileName(file)))
				{
					continue;
				}

				// A delete failure throws out of the loop, so the remaining files are not
				// processed.
				DeleteFile(file);
			}
		}
	}
}
