// Stand-in for the game server's title and login endpoints (part of the game-server stand-in, see Server.cs):
// the token and native-session handshake, the resource list of master/getData with the CDN files it names
// (the small master-data tables the loading scene reads, encrypted with each file's own key as the client reads
// them), the account takeover, login, new-user creation, push-id registration, options, tutorials and story info.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>Per-file key of the master-data files: IV and key, 16 characters each.</summary>
		const string MasterIV = "masterdata-iv-01", MasterKey = "masterdata-key01";

		/// <summary>The master-data files (name, plain JSON text) the resource list names; the loading scene reads
		/// each as UTF-16LE text.</summary>
		static readonly (string name, string json)[] master_data_ =
		{
			("game_message_list", "[{\"scene\":\"Title\",\"tag\":\"TITLE_000\",\"text\":\"\"}]"),
			("ArcanaData", "[]"),
			("SkillData", "[]"),
			("UserParameter", "[{\"level\":0,\"total_exp\":0,\"exp\":0,\"max_pp\":12},{\"level\":1,\"total_exp\":0,\"exp\":100,\"max_pp\":12,\"max_bet\":10}]"),
			("SuitData", "[]"),
			("ArcanaExpTable", "{\"tables\":[]}"),
			("ArcanaRankTable", "[]"),
			("ArcanaGrowthTable", "[]"),
			("PropertyData", "[]"),
			("story_key", "[]"),
			("url_list", "[]"),
			("image_url_list", "[]"),
			("event_replace_list", "[]"),
			("sound_list", "[]"),
			("sound_key_list", "[]"),
			("adx_file_group_list", "[]"),
			("rule_avatar", ""),
			("rule_bustup", ""),
			("rule_arcana", ""),
			("rule_sound", ""),
			("rule_texture", ""),
		};

		/// <summary>The tutorial's story backgrounds (blank placeholders, served plain).</summary>
		static readonly string[] tutorial_backgrounds_ = { "story/background/story2_bg_01.png" };

		/// <summary>Version of every resource file and of the resource list.</summary>
		public int resource_version { get; set; } = 1;

		JsonArray resource_list_;
		int sessions_;

		void RoutesTitle()
		{
			resource_list_ = new JsonArray();
			foreach (var (name, json) in master_data_)
			{
				byte[] file = EncryptFile(json);
				cdn_files_[name] = file;
				resource_list_.Add(Resource(name, true, file.Length));
			}
			foreach (string name in tutorial_backgrounds_)
			{
				cdn_files_[name] = new byte[] { 0 };
				resource_list_.Add(Resource(name, false, 1));
			}

			Plain("login/getToken", q => new JsonObject { ["nativeToken"] = "native-token-" + ++sessions_, ["sessionId"] = "session-" + sessions_ });
			Plain("native/session", q => new JsonObject { ["nativeSessionId"] = "native-session-" + sessions_, ["sharedSecurityKey"] = SharedSecurityKey });
			Route("master/getData", q =>
			{
				var resource = (JsonArray)resource_list_.DeepClone();
				foreach (JsonNode r in resource) r["version"] = resource_version;
				return new JsonObject { ["androidResVer"] = resource_version, ["resource"] = resource };
			});
		}

		static JsonObject Resource(string name, bool security, long size)
		{
			return new JsonObject
			{
				["file_name"] = name, ["version"] = 1, ["init_vector"] = security ? MasterIV : "", ["pass_key"] = security ? MasterKey : "",
				["security"] = security, ["os"] = 0, ["size"] = size,
			};
		}

		/// <summary>A master-data file as the client keeps it: UTF-16LE text, AES-128-CBC with PKCS7 padding.</summary>
		static byte[] EncryptFile(string text)
		{
			using var aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.IV = Encoding.UTF8.GetBytes(MasterIV);
			aes.Key = Encoding.UTF8.GetBytes(MasterKey);
			byte[] plain = Encoding.Unicode.GetBytes(text);
			return aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
		}
	}
}
