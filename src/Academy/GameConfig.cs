/*
 * Holds app-wide settings and the persisted per-device record. Constants and properties describe
 * servers, the store and the screen; the server paths and release flag change only through
 * SetConnectServer. The record lives in game_config_data. CreateGameData builds it fresh and saves
 * it, or LoadGameData reads it back from the encrypted save file. The UserID, UUID and ResourceKey
 * properties and most setters dereference it, so one of those two must run first. Changes to the
 * record reach disk only when SaveGameData is called.
 */
using Encryption;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Academy;

namespace Academy
{
	//!	@brief	ゲーム外部設定
	public static class GameConfig
	{
	
		// バージョン関連
		public const int AppVerCode = 1;
		public static string AppVer { get { return BuildSetting.GetVersion(); } }

		// セキュリティコード（暗号化の為のパスワード）
		public const string AppSecurityPassword = "YOUR_APP_SECURITY_PASSWORD";

		// RAPIOID
		// ID-80（予言者育成v4）
		public const int GameID = 80;
		private const int ReleaseGameID = 80;
		private const int DevGameID = 242;
		public const string BRIDGE_Type = "";

		private const string GameDataName = "game_data";

		// GateWay
		public static string BRIDGE_Gateway
		{
			// The format slot is filled with an empty string, so the host gets no prefix.
			get { return string.Format("https://{0}psg.platform.example", string.Empty); }
		} // BRIDGE_Gateway()
		
		
		// Information URL
		public static string BRIDGE_Information
		{
			get {
				// Adds a "test." host prefix unless ConnectReleaseServer is kRelease, and appends
				// GameID as the game_id query value.
				return string.Format("http://{0}cache.platform.example/api/information?game_id={1}&type=1&device=sp&tab=on&trans=1", (ConnectReleaseServer == ConnectReleaseServerType.kRelease ? "" : "test."), GameID);
			}
		} // BRIDGE_Information()

		// ポータルURL
		public static string BRIDGE_Official
		{ 
			get {return "http://platform.example/?utm_source=yogensya_fta&utm_medium=app"; }
		} // BRIDGE_Official()

		// 機種変更
		public static string BRIDGE_Inheriting
		{
			get {
				// Reading this needs game_config_data to be set, since UUID dereferences it.
				return string.Format("{0}/ntv/{1}/update/top?UUID={2}&type={3}", BRIDGE_Gateway, GameID, UUID, DeviceType);
			}
		} // BRIDGE_Inheriting()
		
	#region AMX廃止につきnc関連は停止	
		public const string NCMBApplicationKey = "YOUR_NCMB_APPLICATION_KEY";
		public const string NCMBClientKey = "YOUR_NCMB_CLIENT_KEY";
		public const string NCMBAndroidSenderID = "YOUR_NCMB_ANDROID_SENDER_ID";	// Google API Project Number for GCM/GoogleCloudMassaging(archival name)
	#endregion
	
		// AVALON
		public const int DeviceType = 2;	// AVALON 定期メンテ、各種告知ファイル・仕様書の判分け用
		
		public const int iAd_AppID = 0;
		public const string iAd_AppKey = "YOUR_IAD_APP_KEY";

		// 各Webページアドレス
		public const string Web_Official = "http://game.example/";	// 公式サイトアドレス
		public const string Web_UseRule = "http://game.example/terms";	// 利用規約アドレス
		public const string Web_Privacy = "http://www.publisher.example/privacy/";	// プライバシーポリシー

		public const string StoreCode = "com.example.android_googleplay.yogensha";	// ストアコード

		public const float Screen_Size_Width = 640.0f;
		public const float Screen_Size_Height = 1136.0f;
		public const int AvatarCacheMax = 2;	// アバターのキャッシュ数

		public const string priceCurrency = "JPY";	//!<	課金通貨の国

		public const int GoldMax	= 99999999;	// Gold最大値

		private static string _APIServerPath = "https://api.game.example";
		private static string _CDNServerPath = "https://cache.game.example";
		private static bool _ConnectReleaseServer = true;

		/// <summary>
		/// 接続先サーバ (login/getUrl の release: 1 ならリリース)
		/// </summary>
		public enum ConnectReleaseServerType
		{
			kRelease = 0,
			kDebug,
		}

		public static string APIServerPath { get { return _APIServerPath; } }
		public static string CDNServerPath { get { return _CDNServerPath; } }
		public static ConnectReleaseServerType ConnectReleaseServer { get { return _ConnectReleaseServer ? ConnectReleaseServerType.kRelease : ConnectReleaseServerType.kDebug; } }
		/// <summary>
		/// These three read through game_config_data and throw if neither CreateGameData nor a
		/// successful LoadGameData has set it.
		/// </summary>
		public static string UserID { get { return game_config_data.user_id; } }
		public static string UUID { get { return game_config_data.uuid; } }
		public static string ResourceKey { get { return game_config_data.resourceCode; } }
		public static string ObjectId {
			get { return game_config_data.pushObjectId; }
			// Null is ignored, so this setter never clears an existing push id.
			set { if (value != null) { game_config_data.pushObjectId = value; } }
		}
		public static string SessionID { get; set; }
		public static string NativeSessionId { get; set; }
		public static string SharedSecurityKey { get; private set; }
	
		public static GameConfigData game_config_data { get; private set; }
		
		public static void SetConnectServer(string api_server_url, string cdn_server_url, int release)
		{
			// Only a release value of exactly 1 selects the release server; 0 or any other number
			// selects debug.
			_ConnectReleaseServer = (release == 1) ? true : false;
			// An empty URL falls back to the built-in default; null is not equal to empty and is
			// stored as is.
			_APIServerPath = api_server_url != string.Empty ? api_server_url : "https://api.game.example";
			_CDNServerPath = cdn_server_url != string.Empty ? cdn_server_url : "https://cache.game.example";
		}
		
		public static bool IsGameData()
		{
			// True if the file exists at either the current or the older location, the same two
			// paths LoadGameData tries.
			return File.Exists(GetGameDataPath()) ||
				File.Exists(GetOldGameDataPath());
		}
	
		//!	@brief	ゲームデータを作成する
		public static void CreateGameData()
		{
			// The record is created and reset before the UUID and resource key are written into
			// it, and it is saved last so the file holds the new identifiers.
			GameConfig.game_config_data = new GameConfigData();
			GameConfig.game_config_data.Reset();
			
			GameConfig.CreateUUID();
			GameConfig.CreateResourceKey();
			
			// Deletes files under both storage roots, keeping only names that contain story_data
			// or event_data.
			DeleateResource();
			
			SaveGameData();
		} // void CreateGameData()
		
		//!	@brief	旧ゲームデータファイルを取得
		public static string GetOldGameDataPath()
		{
			return string.Format("{0}/{1}", CRI.BindModule.installTargetPath, GameDataName);
		} // string GetOldGameDataPath()	
	
		//!	@brief	ゲームデータファイルを取得
		public static string GetGameDataPath()
		{
			return string.Format("{0}/{1}", CRI.BindModule.saveDataTargetPath, GameDataName);
		} 
	
		//!	@brief	ゲームデータ読み込み
		public static void LoadGameData()
		{
			// Fixed seeds make the four draws the same on every run, so this key matches the one
			// SaveGameData builds; changing a seed or bound on one side only makes existing files
			// unreadable.
			System.Random	rand_0	= new System.Random(540349184);
			System.Random	rand_1	= new System.Random(450234514);
			System.Random	rand_2	= new System.Random(435782901);
			System.Random	rand_3	= new System.Random(64572345);
			
			string path = GameConfig.GetGameDataPath();
			
			if( !File.Exists(path) )
			{
				path = GameConfig.GetOldGameDataPath();
			}
			
			using (SecureFile sec_file = new SecureFile()) {
				var	aes	=	new AES();
				// Each Next call returns an eight-digit number from 10000000 to GoldMax minus one,
				// so each argument is two such numbers joined into sixteen digits.
				aes.SetAesKey(
					rand_0.Next(10000000, GameConfig.GoldMax).ToString() +
					rand_1.Next(10000000, GameConfig.GoldMax).ToString(),
					rand_2.Next(10000000, GameConfig.GoldMax).ToString() +
					rand_3.Next(10000000, GameConfig.GoldMax).ToString());
				byte[]	txt;
				sec_file.Load(path, aes, out txt);
				// A failed load returns early and leaves game_config_data as it was, which may
				// still be null.
				if( txt == null )
				{
					return;
				}
				
				GameConfig.game_config_data = sec_file.GetJson<GameConfigData>();
			}
		}
	
		//!	@brief	ゲームデータ保存
		public static void SaveGameData()
		{
			System.Random rand_0 = new System.Random(540349184);
			System.Random rand_1 = new System.Random(450234514);
			System.Random rand_2 = new System.Random(435782901);
			System.Random rand_3 = new System.Random(64572345);
			using (SecureFile sec_file = new SecureFile()) {
				var aes = new AES();
				aes.SetAesKey(
					rand_0.Next(10000000, GameConfig.GoldMax).ToString() +
					rand_1.Next(10000000, GameConfig.GoldMax).ToString(),
					rand_2.Next(10000000, GameConfig.GoldMax).ToString() +
					rand_3.Next(10000000, GameConfig.GoldMax).ToString());
				sec_file.SetJson(GameConfig.game_config_data);
				// Always writes to the current location, so data loaded from the older path moves
				// there on the next save.
				sec_file.Save(GameConfig.GetGameDataPath(), aes, true);
			}
		}
		
		//!	@brief	新規ユーザー設定
		public static void NewUser()
		{
			// ユーザーID削除
			game_config_data.user_id = null;
			
			// UUIDを発行し直す
			CreateUUID();
		} // NewUser()
		
		public static void SetUserID(string userID)
		{
			// Only fills an empty user id; a later call with a different id is ignored until
			// NewUser clears it.
			if(game_config_data.user_id == null){
				game_config_data.user_id = userID;
			}
		}

		public static void SetFrendCode(string frendCode)
		{
			// Codes of six characters or fewer are ignored. Otherwise the first ten characters are
			// split 3-3-4 with commas, so 1234567890 becomes 123,456,7890. Seven to nine
			// characters make Substring throw, and anything past the tenth is dropped.
			if(frendCode.Length <= 6){
				return;
			}
			StringBuilder frendCodeString = new StringBuilder();
			frendCodeString.AppendFormat("{0},", frendCode.Substring(0, 3));
			frendCodeString.AppendFormat("{0},", frendCode.Substring(3, 3));
			frendCodeString.AppendFormat("{0}", frendCode.Substring(6, 4));
	
			game_config_data.frend_code = frendCodeString.ToString();
		}
		
		
		public static bool IsUUID()
		{
			return (game_config_data.uuid != null);
		}
		
		private static void CreateUUID()
		{
			game_config_data.uuid = System.Guid.NewGuid().ToString();
		}
		
		public static void DeleteUUID()
		{	
			game_config_data.uuid = null;
		}
		
		public static void SaveUUID()
		{
		}
	
		public static bool IsResourceKey()
		{
			return (game_config_data.resourceCode != null);
		}
		
		private static void CreateResourceKey()
		{
			// Hyphens are stripped, leaving 32 hex characters.
			game_config_data.resourceCode = System.Guid.NewGuid().ToString().Replace("-", "");
		}
	
		//アップデートで不要な情報を削除する
		private static void DeleateResource()
		{
			DeleateResource(CRI.BindModule.installTargetPath);
			DeleateResource(CRI.BindModule.saveDataTargetPath);
		}
		
		private static void DeleateResource(string path)
		{
			// A missing root is skipped; otherwise every file under it, in all subfolders, is
			// checked.
			if(Directory.Exists(path))
			{
				DirectoryInfo afsFolder = new DirectoryInfo(path);
				
				FileInfo[] afsFiles = afsFolder.GetFiles("*", SearchOption.AllDirectories);
				
				foreach(FileInfo afsFile in afsFiles)
				{
					if(IsDeleteFile(afsFile.Name))
					{
						afsFile.Delete();
					}
				}
				afsFiles = null;
			}
		}
		
		private static bool IsDeleteFile(string name)
		{
			// Matches anywhere in the file name, not only as a prefix.
			if(name.Contains("story_data") || name.Contains("event_data"))
			{
				return false;
			}
				
			return true;
			
		}
		
		public static void SetSharedSecurityKey(string value)
		{
			GameConfig.SharedSecurityKey = value;
		}
	} // class GameConfig
} // namespace Academy
