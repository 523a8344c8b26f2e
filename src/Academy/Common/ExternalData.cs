/*
 * Saves and loads resume data as JSON in files encrypted by SecureFile, with an AES key and IV cut
 * from GameConfig.ResourceKey. ResumeBase<T> stamps each save with the app version and user ID. On
 * load it accepts data only when both match the current values, and otherwise sets the data to
 * null. Loading prefers a file under the install path when one exists. Save and Clear write only
 * under the save-data path.
 */
using System;
using System.IO;

using UnityEngine;

       
using Encryption;


namespace Academy.Common
{
	/// <summary>
	/// 外部データ関連のクラス
	/// </summary>
	public class ExternalData
	{
		/// <summary>
		/// セーブデータベースクラス
		/// </summary>
		public class ParamBase
		{
			public string			app_version	= string.Empty;
			public string			user_id		= string.Empty;

			public ParamBase()
			{
			}
			/// <summary>
			/// MemberwiseClone makes a shallow copy. T must match the object's runtime type, or the
			/// cast throws.
			/// </summary>
			public T Clone<T>() where T : ParamBase
			{
				return (T)this.MemberwiseClone();
			}
		}

		// レジューム情報の管理クラス
		public class ResumeBase<T> where T : ParamBase, new()
		{
			// プロパティ
			public string filename { get; private set; }

			// コンストラクタ
			public ResumeBase(string name)
			{
				filename = name;
			}

			public bool Save(T data)
			{
				data.app_version	= BuildSetting.GetVersion(false);
				// The user ID is empty when no game config is loaded. This is the same rule
				// IsLoadableUserID applies, so a save and its later check agree.
				data.user_id		= ( null != GameConfig.game_config_data ) ? GameConfig.UserID : string.Empty;

				string save_data_path = Path.Combine(CRI.BindModule.saveDataTargetPath, filename);
				if ( ExternalData.Save(save_data_path, data) )
				{
					return true;
				}
				return false;
			}

			//        data に null が設定されていれば失敗している
			public bool Load( ref T data )
			{
				string temporary_path = Path.Combine(CRI.BindModule.installTargetPath, filename);
				string save_data_path = Path.Combine(CRI.BindModule.saveDataTargetPath, filename);

				// ビルド時のセーブファイルがあるかを先に確認
				if (File.Exists(temporary_path))
				{
					// When the install-path file exists, it is the only one tried. A failure there
					// does not fall back to the save-data file.
					bool result = Load(ref data, temporary_path);
					return result;
				}
				else // これが通常ルート
				{
					return Load(ref data, save_data_path);
				}
			}

			private bool Load(ref T data, string path)
			{
				// Each of the three failure cases (file missing, file unreadable, version or user
				// mismatch) logs its own warning and ends with data set to null.
				if ( File.Exists( path ) )
				{
					T out_data;
					if ( ExternalData.Load<T>( path, out out_data ) )
					{
						if ( IsLoadable( out_data ) )
						{
							data = out_data;
							return true;
						}
						else
						{
							Debug.LogWarning( "version or user does not accord." );
						}
					}
					else
					{
						Debug.LogWarning( "Savefile is broken\n" + path );
					}
				}
				else
				{
					Debug.LogWarning( "Savefile not found.\n" + path );
				}

				data = null;
				return false;
			}

			public void Clear()
			{
				string path = Path.Combine( CRI.BindModule.saveDataTargetPath, filename );
				// Clear overwrites the file with a default T, whose version and user fields are
				// empty, rather than deleting it.
				ExternalData.Clear<T>( path );
			}

			/// <summary>
			/// This is virtual so a subclass can change which stamps a loaded file must match.
			/// </summary>
			protected virtual bool IsLoadable( T out_data )
			{
				return ( IsLoadableAppVersion( out_data ) && IsLoadableUserID( out_data ) );
			}
			protected bool IsLoadableAppVersion( T out_data )
			{
				string app_version = BuildSetting.GetVersion(false);
				return ( out_data.app_version == app_version );
			}
			protected bool IsLoadableUserID( T out_data )
			{
				string local_user_name = ( null != GameConfig.game_config_data ) ? GameConfig.UserID : string.Empty;
				return ( out_data.user_id == local_user_name );
			}
		}


		private static bool Save(string filepath, ParamBase save_data)
		{
			using (SecureFile file = new SecureFile())
			{
				file.SetJson(save_data);
				return file.Save(filepath, GetAES(), false);
			}
		}

		private static bool Load<T>(string filepath, out T save_data) where T : ParamBase
		{
			try
			{
				using (SecureFile file = new SecureFile())
				{
					byte[] data;
					file.Load(filepath, GetAES(), out data);
					// SecureFile reports a failed read as a null array. Any exception is caught
					// below, logged, and also turned into false.
					if (data == null)
					{
						save_data = null;
						return false;
					}
					
					save_data = file.GetJson<T>();
					return true;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning(e);
				save_data = null;
				return false;
			}
		}

		private static void Clear<T>(string filepath) where T : ParamBase, new()
		{
			using (SecureFile file = new SecureFile())
			{
				file.SetJson(new T());
				file.Save(filepath, GetAES(), false);
			}
		}

		private static AES GetAES()
        {
			string key	= GameConfig.ResourceKey.Substring(0, 16);		// リソースキーは32文字.前半と後半でAESの鍵とIVを分ける.
			string iv	= GameConfig.ResourceKey.Substring(16, 16);
			// A new AES object is built for every save, load and clear.
			AES	aes = new AES();
			aes.SetAesKey(key, iv);
			return aes;
		}
	}
}
