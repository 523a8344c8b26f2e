// Stand-in for the game server's title and login endpoints (part of the game-server stand-in, see Server.cs):
// the token and native-session handshake, the resource list of master/getData with the CDN files it names
// (the small master-data tables the loading scene reads, encrypted with each file's own key as the client reads
// them), the account takeover, login, new-user creation, push-id registration and tutorials (options and story
// info are answered by RoutesShop and RoutesStory).
using System;
using System.Collections.Generic;
using System.Linq;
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
			("game_message_list", GameMessages()),
			("ArcanaData", "[]"),	// built at master/getData from the server's state (MasterData.cs)
			("SkillData", SkillMaster),
			("UserParameter", "[]"),	// built at master/getData from the server's state (level_protection)
			("SuitData", SuitMaster()),
			("ArcanaExpTable", ExpMaster()),
			("ArcanaRankTable", RankMaster()),
			("ArcanaGrowthTable", GrowthMaster()),
			("PropertyData", "[]"),
			("story_key", "[]"),
			("url_list", UrlList()),
			("image_url_list", ImageList()),
			("event_replace_list", EventReplaceList),
			("sound_list", SoundList(false)),
			("sound_key_list", SoundList(true)),
			("adx_file_group_list", "[]"),
			("rule_avatar", ""),
			("rule_bustup", ""),
			("rule_arcana", ""),
			("rule_sound", ""),
			("rule_texture", ""),
		};

		/// <summary>The launcher's news login sends (launcher_info): the pages (the launcher's page numbers) each shows on,
		/// its text and priority (none today).</summary>
		public readonly List<(int[] pages, string message, int priority)> launcher_news = new List<(int[] pages, string message, int priority)>();

		/// <summary>The highest level an account reaches.</summary>
		public const int MaxLevel = 99;

		/// <summary>The level table (UserParameter): row i is level i + 1, with the total exp that reaches it, the exp of
		/// the step to it, its stats (the protection the server's level_protection) and the skills it gives (level 1 the player's
		/// magic attack, level 2 the poisoning). The client reads the row after an account's level for its next step, so the rows run to MaxLevel + 1.</summary>
		static string UserParameters(int protection)
		{
			var rows = new JsonArray();
			for (int level = 1, total = 0; level <= MaxLevel + 1; total += LevelStep(++level))
				rows.Add(new JsonObject { ["level"] = level, ["total_exp"] = total, ["exp"] = LevelStep(level), ["max_pp"] = LevelPp(level), ["max_mp"] = 10, ["max_bet"] = 10,
					["amethest"] = LevelAmethyst(level - 1, level), ["protection"] = protection, ["skills"] = level == 1 ? new JsonArray(PlayerSkill) : level == 2 ? new JsonArray(PoisonSkill) : new JsonArray() });
			return rows.ToJsonString();
		}

		/// <summary>The protection every row of the level table gives (the battle's helper comes at 25 % plus 0.05 % of it).</summary>
		public int level_protection = 10;

		/// <summary>A level's row of the level table: the exp of the step to it, and its PP limit.</summary>
		static int LevelStep(int level) { return 100 * (level - 1); }
		static int LevelPp(int level) { return 11 + level; }
		/// <summary>The amethyst the levels after from up to to give (the level table's column; 5 each, none at level 1).</summary>
		static int LevelAmethyst(int from, int to) { return 5 * (Math.Max(1, to) - Math.Max(1, from)); }

		/// <summary>The text bank (game_message_list): the texts the jobs' screens look up, by scene and tag.</summary>
		static string GameMessages()
		{
			var texts = new JsonArray();
			void Add(string scene, string tag, string text) { texts.Add(new JsonObject { ["scene"] = scene, ["tag"] = tag, ["text"] = text }); }
			Add("Title", "TITLE_DOWNLOAD_WARNING", "Download the story data?");
			Add("Common", "FAILED_DOWNLOAD", "The download failed.");
			Add("Common", "STORAGE_UNAVAILABLE", "Not enough storage.");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_01", "Welcome to the academy.");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_02", "Year");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_03", "Month");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_04", "Day");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_06", "Enter your name.");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_07", "Up to 8 characters.");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_08", "No birthday entered. Enter it now?");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_09", "Start with this character?");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_10", "This name cannot be used.");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_11", "No name entered.");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_12", "Name");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_15", "Male");
			Add("CharacterMake", "CHARACTER_MAKE_TEXT_16", "Female");
			for (int i = 1; i <= 5; i++) Add("Tutorial", string.Format("TUTORIAL_TEXT_{0:00}", i), "Play the tutorial?");
			// The day's print sheet: a row's story and reward notes, the special day, the bonus rate, the story it opens.
			Add("Print", "PRINT_DETAIL_TEXT_01", "Story");
			Add("Print", "PRINT_DETAIL_TEXT_02", "+{0}{1}");
			Add("Print", "PRINT_DETAIL_TEXT_03", "{0}{1}");
			Add("Print", "PRINT_TEXT_02", "Day {0}");
			Add("Print", "PRINT_TEXT_03", "Special");
			Add("Print", "PRINT_TEXT_04", "Read the story it opened?");
			Add("Print", "PRINT_TEXT_05", "x2");
			foreach (var (tag, text) in EventTexts()) Add("Event", tag, text);
			foreach (var (scene, tag, text) in ScreenTexts()) Add(scene, tag, text);
			return texts.ToJsonString();
		}

		/// <summary>Images the client reads from the install folder: the tutorial's story backgrounds, and the avatar parts
		/// (blank placeholders, served plain, see AvatarParts; the art read by name is packed, see Packs).</summary>
		static readonly string[] images_ = { "story/background/story2_bg_01.png" };

		/// <summary>What character making offers each sex (its prefab's parts lists): category (2 hair, 3 face, 4 eye
		/// colour) and id, three of each, the first the default. Hairs and faces are equipment ids (sex, category, item,
		/// colour 0), eye colours their number.</summary>
		public static IEnumerable<(int category, int id)> MakeParts(int sex)
		{
			foreach (int category in new[] { 2, 3, 4 })
				for (int i = 0; i < 3; i++)
					yield return (category, category == 4 ? i : sex * 10000000 + category * 100000 + i * 100);
		}

		/// <summary>The avatar parts of each sex, named as AvatarData names them (sex, category, id, colour): every
		/// category's items 0 and 1 in colour 0, which the default avatar and the classmates (item 1, see Equipments) wear;
		/// what character making offers: its hairs, and its faces in each eye colour (drawn as category 1, the eye colour
		/// as the colour); the shop's hairs and clothes by their ids; and the depth maps of the default avatar's
		/// (CharacterCoordinator.DefalutAvatar: body, eyes, mouth, head accessory and head) and of the classmates' hair
		/// and face (the other parts are drawn without one).</summary>
		static IEnumerable<string> AvatarParts()
		{
			foreach (int sex in new[] { 1, 2 })
			{
				for (int category = 0; category < 16; category++)
					for (int id = 0; id < 2; id++)
						yield return string.Format("avatar_{0}{1:00}{2:000}00.png", sex, category, id);
				var parts = MakeParts(sex).ToList();
				foreach (var hair in parts.Where(p => p.category == 2)) yield return string.Format("avatar_{0:D8}.png", hair.id);
				foreach (var face in parts.Where(p => p.category == 3))
					foreach (var eye in parts.Where(p => p.category == 4))
						yield return string.Format("avatar_{0}01{1:000}{2:00}.png", sex, face.id / 100 % 1000, eye.id);
				foreach (string part in new[] { "0000000", "0100000", "0200000", "0500100", "0800000", "0200100", "0300100" })
					yield return "avatar_" + sex + part + "_depth.png";
			}
			foreach (Ware ware in ShopHairs.Concat(ShopEquips)) yield return string.Format("avatar_{0:D8}.png", ware.id);
		}

		/// <summary>Version of every resource file and of the resource list.</summary>
		public int resource_version { get; set; } = 1;

		/// <summary>The account the restore web page linked for the next /user/takeover (0: none).</summary>
		public uint takeover_user_id { get; set; }

		readonly JsonArray resource_list_ = new JsonArray();
		int sessions_;
		readonly Dictionary<string, string> token_session_ = new Dictionary<string, string>();

		void RoutesTitle()
		{
			foreach (var (name, json) in master_data_)
			{
				// The story key list is the story files' list in the CDN folder, when it has one, and the tutorial stories'.
				string story_key = System.IO.Path.Combine(cdn_root, "story_key");
				byte[] file = EncryptFile(name == "story_key" ? TutorialStories(System.IO.File.Exists(story_key) ? System.IO.File.ReadAllText(story_key) : json) : json);
				cdn_files_[name] = file;
				resource_list_.Add(Resource(name, true, file.Length));
			}
			foreach (string name in images_.Concat(AvatarParts()).Distinct())
			{
				cdn_files_[name] = new byte[] { 0 };
				resource_list_.Add(Resource(name, false, 1));
			}
			foreach (string image in new[] { notice.big, notice.small, notice.summon }) cdn_files_[image] = new byte[] { 0 };
			var by_name = new Dictionary<string, byte[]>();
			EventResources(by_name);
			Packs(by_name);

			Plain("login/getToken", q =>
			{
				++sessions_;
				token_session_["native-token-" + sessions_] = "session-" + sessions_;
				return new JsonObject { ["nativeToken"] = "native-token-" + sessions_, ["sessionId"] = "session-" + sessions_ };
			});
			Plain("native/session", q =>
			{
				if (!token_session_.TryGetValue((string)q["nativeToken"] ?? "", out string session)) return new JsonObject { ["code"] = 20001 };
				lock (players) session_uuid_[session] = (string)q["UUID"] ?? "";
				return new JsonObject { ["nativeSessionId"] = "native-" + session, ["sharedSecurityKey"] = SharedSecurityKey };
			});
			Route("master/getData", q =>
			{
				JsonArray arcana = ArcanaMaster();
				MasterFile("ArcanaData", arcana.ToJsonString());
				MasterFile("UserParameter", UserParameters(level_protection));
				CardFiles(arcana);
				// The pictures, with their depth maps, of the clothes the accounts hold or wear (0: an empty slot).
				lock (players)
					foreach (int id in players.Values.SelectMany(p => p.equip.Concat(p.worn)).Where(id => id != 0).Distinct().ToList())
						foreach (string name in new[] { "", "_depth" }) CdnFile(string.Format("avatar_{0:D8}{1}.png", id, name), new byte[] { 0 }, false);
				var resource = (JsonArray)resource_list_.DeepClone();
				foreach (JsonNode r in resource) r["version"] = resource_version;
				return new JsonObject { ["androidResVer"] = resource_version, ["resource"] = resource };
			});
			Plain("user/takeover", q =>
			{
				// A plain form: {"uuid":..,"deviceType":2}, no envelope.
				Player linked = null;
				foreach (Player p in players.Values) if (p.user_id == takeover_user_id) linked = p;
				if (linked == null) return new JsonObject { ["userId"] = 0 };
				lock (players) players[(string)q["uuid"] ?? ""] = linked;
				takeover_user_id = 0;
				return new JsonObject { ["userId"] = linked.user_id };
			});
			Route("login/user", q =>
			{
				Player p = PlayerOf(q);
				return p == null ? new JsonObject { ["code"] = 20007 } : LoginUserData(p, FirstLoginToday(p), TodayFortune(p));
			});
			Route("user/create", q =>
			{
				string session = (string)q["sessionId"] ?? "";
				if (!session_uuid_.TryGetValue(session, out string uuid)) return new JsonObject { ["code"] = 20007 };
				JsonObject data = (JsonObject)q["data"];
				JsonObject chara = JsonNode.Parse((string)data["charaMakeData"] ?? "{}") as JsonObject ?? new JsonObject();
				Player p = CreatePlayer(uuid);
				p.name = (string)data["name"] ?? "";
				p.sex = (int?)chara["sex"] ?? 1;
				p.personal_sex = (int?)q["userSex"] ?? 0;
				p.birthday = (string)q["userBirthday"] ?? "";
				p.hair_id = (int?)chara["hairId"] ?? 0;
				p.face_id = (int?)chara["faceId"] ?? 0;
				return LoginUserData(p, FirstLoginToday(p), TodayFortune(p));
			});
			Route("user/ncmbIdRegist", q =>
			{
				AccountOf(q).ncmb_id = (string)q["data"]?["ncmbId"];
				return new JsonObject();
			});
			Route("tutorial/finished", q => new JsonObject { ["tutorialIdAry"] = List(AccountOf(q).tutorials) });
			Route("tutorial/finish", q =>
			{
				Player p = AccountOf(q);
				int id = (int?)q["data"]?["tutorialId"] ?? 0;
				if (p.tutorials.Contains(id)) return new JsonObject { ["code"] = 20091 };
				p.tutorials.Add(id);
				return new JsonObject();
			});
		}

		/// <summary>The launcher's tutorial stories, the tutorial book's (chapter 0) parts 1-5 by TutorialSequence, put in the
		/// CDN: each part's file list and its script, which tells its tutorial and ends. Returns the story key list given with
		/// their lists added.</summary>
		string TutorialStories(string story_key)
		{
			var keys = (JsonArray)JsonNode.Parse(story_key);
			string[] names = { "prophecy", "battle", "summon", "shop", "class room" };
			for (int part = 1; part <= names.Length; part++)
			{
				string lua = string.Format("story/event/00/story_event_00_{0:00}.lua", part), list = string.Format("story_00-{0:00}", part);
				cdn_files_[lua] = Encoding.UTF8.GetBytes("return coroutine.create(function(dt)\n  local adv = CSharp.AdvLuaController.GetController()\n"
					+ "  local tw = adv:GetTextWindow()\n  adv:FadeIn({r = 0, g = 0, b = 0, a = 1}, 0.5)\n  repeat dt = coroutine.yield() until not adv:IsFade()\n"
					+ "  tw:AddText(\"This is the " + names[part - 1] + ".\", false)\n  repeat dt = coroutine.yield() until tw:IsDrawingText()\n"
					+ "  repeat dt = coroutine.yield() until not tw:IsDrawingText()\n  return 1\nend)\n");
				cdn_files_[list] = Encoding.Unicode.GetBytes(new JsonArray(Resource(lua, false, cdn_files_[lua].Length)).ToJsonString());
				keys.Add(Resource(list, false, cdn_files_[list].Length));
			}
			return keys.ToJsonString();
		}

		/// <summary>A JSON list of ints.</summary>
		static JsonNode List(List<int> ids)
		{
			var a = new JsonArray();
			foreach (int id in ids) a.Add(id);
			return a;
		}

		/// <summary>The notice login lists first (banner_info): its banner images in three sizes, blank, served by the CDN; a
		/// size set to "?" hides it where that size is shown.</summary>
		public (string big, string small, string summon) notice = ("banner/notice.png", "banner/notice_s.png", "banner/notice_g.png");

		/// <summary>The day each account last logged in (login/user, user/create).</summary>
		readonly Dictionary<Player, DateTime> last_login_ = new Dictionary<Player, DateTime>();

		/// <summary>Whether this is the account's first login of the day (the client then shows today's fortune,
		/// the notices and today's print), and records it (and counts the login).</summary>
		bool FirstLoginToday(Player p)
		{
			lock (last_login_)
			{
				p.logins++;
				bool first = !last_login_.TryGetValue(p, out DateTime day) || day != DateTime.Today;
				last_login_[p] = DateTime.Today;
				return first;
			}
		}

		/// <summary>The major arcana, by card number: the number as the card shows it and the name.</summary>
		static readonly (string number, string name)[] MajorArcana =
		{
			("0", "愚者"), ("I", "魔術師"), ("II", "女教皇"), ("III", "女帝"), ("IV", "皇帝"), ("V", "教皇"), ("VI", "恋人"), ("VII", "戦車"),
			("VIII", "力"), ("IX", "隠者"), ("X", "運命の輪"), ("XI", "正義"), ("XII", "吊された男"), ("XIII", "死神"), ("XIV", "節制"), ("XV", "悪魔"),
			("XVI", "塔"), ("XVII", "星"), ("XVIII", "月"), ("XIX", "太陽"), ("XX", "審判"), ("XXI", "世界"),
		};

		/// <summary>Today's fortunes drawn, by account and day.</summary>
		readonly Dictionary<(Player, DateTime), JsonObject> fortunes_ = new Dictionary<(Player, DateTime), JsonObject>();
		readonly Random fortune_random_ = new Random();

		/// <summary>The account's fortune for today (TodayFortune), drawn on the day's first asking: a major arcana card
		/// upright (position 0) or reversed (1), its id card * 2 + position + 1, and a reward rank of 1-15; or the one a
		/// test draws for it (drawn).</summary>
		public JsonObject TodayFortune(Player p, (int card, int position, int rank)? drawn = null)
		{
			lock (fortunes_)
			{
				if (drawn != null || !fortunes_.TryGetValue((p, DateTime.Today), out JsonObject fortune))
				{
					(int card, int position, int rank) = drawn ?? (fortune_random_.Next(MajorArcana.Length), fortune_random_.Next(2), fortune_random_.Next(1, 16));
					string side = position == 0 ? "正位置" : "逆位置";
					fortune = new JsonObject
					{
						["id"] = card * 2 + position + 1, ["number"] = MajorArcana[card].number, ["arcanaName"] = MajorArcana[card].name,
						["position"] = position, ["keyword"] = MajorArcana[card].name, ["detail"] = MajorArcana[card].name + "の" + side + "が出た日",
						["rewardRank"] = rank, ["poComment"] = rank >= 12 ? "とてもいい日" : rank >= 7 ? "いい日" : "ふつうの日",
					};
					fortunes_[(p, DateTime.Today)] = fortune;
				}
				return (JsonObject)fortune.DeepClone();
			}
		}

		/// <summary>What login/user and user/create answer (LoginUserData): the account with its level and exp, wallet
		/// (amethyst paid and free together, as the client shows it) and items (1 and 2, the tickets, always listed), the
		/// clothes owned and worn, the titles held (RoutesRoom) and set, the arcanas held with their points, the class
		/// ranking closed since the last login, the notice, whether this is the day's first login, and today's fortune.</summary>
		JsonObject LoginUserData(Player p, bool first, JsonObject fortune)
		{
			var items = new JsonArray();
			foreach (int id in new SortedSet<int>(p.items.Keys) { 1, 2 }) items.Add(new JsonObject { ["itemId"] = id, ["type"] = "item", ["quantity"] = p.items.GetValueOrDefault(id) });
			var user_info = new JsonObject
			{
				["name"] = p.name, ["introduction"] = p.introduction, ["sex"] = p.sex, ["className"] = ClassId + "組", ["level"] = p.level, ["exp"] = p.exp, ["nextExp"] = LevelStep(p.level + 1),
				["pp"] = p.pp, ["maxPp"] = p.max_pp, ["onePpRecoveryTime"] = OnePpRecoveryTime, ["ppRecoveryTime"] = p.PpRecoveryTime(), ["gold"] = p.gold, ["amethyst"] = p.amethyst + p.free_amethyst,
				["userId"] = p.user_id, ["friendId"] = p.friend_id, ["mufflerFlag"] = p.muffler,
				// The titles set, each as its slot (id, from 1) and title; the titles held.
				["degree"] = new JsonArray(p.titles.Select((id, slot) => (id, slot)).Where(t => t.id > 0).Select(t => (JsonNode)new JsonObject
					{ ["id"] = t.slot + 1, ["degreeId"] = t.id, ["degreeName"] = TitleName(t.id) }).ToArray()),
				["degreeList"] = Titles(p.titles_held, false),
				["myItemList"] = items, ["equipment"] = LoginEquipment(p),
				["myEquipLists"] = new JsonArray(p.equip.Select(id => (JsonNode)new JsonObject
				{
					["equipId"] = id, ["name"] = "equip " + id, ["description"] = "", ["agility"] = 1, ["mp"] = 1, ["growthType"] = 1, ["barrierBreak"] = 0,
					["level"] = 1, ["godPower"] = 1, ["predictionPower"] = 1,
				}).ToArray()),
				["ppRecovery"] = PpRecoveryCost, ["ppRecoveryRate"] = PpRecoveryRate, ["hairId"] = p.hair_id, ["faceId"] = p.face_id, ["colorId"] = 1,
			};
			var answer = new JsonObject
			{
				["sendFreeGachaTicket"] = 0, ["sendFreeRideTicket"] = 0, ["user_info"] = user_info,
				["banner_info"] = new JsonArray(new JsonObject { ["big"] = notice.big, ["small"] = notice.small, ["summon"] = notice.summon, ["type"] = 0, ["url"] = "" }, EventBanner(2), EventBanner(4)), ["personal_info"] = new JsonObject { ["sex"] = p.personal_sex, ["birthday"] = p.birthday == "" ? null : p.birthday },	// none yet: null, as the profile reads it
				["user_arcana"] = new JsonArray(p.arcana.Values.Select(a => (JsonNode)ArcanaJson(a)).ToArray()), ["user_big_arcana"] = BigArcanaHeld(p),
				["launcher_info"] = new JsonArray(launcher_news.Select((n, i) => (JsonNode)new JsonObject { ["index"] = i + 1, ["bigarcanaFlag"] = false, ["priority"] = n.priority,
					["message"] = n.message, ["type"] = 0, ["page"] = new JsonArray(n.pages.Select(page => (JsonNode)page).ToArray()) }).ToArray()), ["firstLoginFlag"] = first, ["today_fortune"] = fortune, ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
				["eventPrintCount"] = p.event_prints,
			};
			// Each limited summon's banner (RoutesShop), which its summon screen shows.
			foreach (Summon summon in summons.Where(s => s.limited == 1)) answer["banner_info"].AsArray().Add(LimitedSummonBanner(summon));
			// A class ranking closed since the last login is announced once, its rewards (amethyst, as the popup's texts name
			// them) put into the present box; none: no user_ranking_log, no class change.
			if (p.ranking_log != null)
			{
				answer["user_ranking_log"] = p.ranking_log;
				foreach (string reward in new[] { "termRankPresent", "classRankIdPresent", "classRankPresent", "privateRankPresent" })
					if ((int?)p.ranking_log[reward] is int quantity && quantity > 0) ToPresentBox(p, 1, 0, quantity);
			}
			p.ranking_log = null;
			return answer;
		}

		/// <summary>The parts worn, as login's equipment names them by the category digits of their ids: the hair and face
		/// of character making, then what user/updateTitle sent (a hair in it is worn over the first); the two mascots share
		/// a category, the room sending the left one last (ChangeClothes.DecisionAvater's order).</summary>
		static JsonObject LoginEquipment(Player p)
		{
			var parts = new Dictionary<int, string> { [10] = "wand", [9] = "hat", [5] = "wear", [6] = "overcoat", [8] = "shoes", [11] = "accessory", [2] = "hair", [3] = "face" };
			var equipment = new JsonObject();
			foreach (var (id, i) in new[] { p.hair_id, p.face_id }.Concat(p.worn).Select((id, i) => (id, i - 2)))
			{
				int category = id / 100000 % 100;
				string part = category == 12 ? (i == 7 ? "mascotL" : "mascotR") : parts.GetValueOrDefault(category);
				if (id >= 10000000 && part != null) equipment[part] = new JsonObject { ["equipId"] = id, ["equipName"] = "equip " + id };
			}
			return equipment;
		}

		/// <summary>Puts a master-data file built from the server's state in the CDN, its size in the resource list.</summary>
		void MasterFile(string name, string json)
		{
			CdnFile(name, EncryptFile(json), true);
		}

		/// <summary>Puts a file in the CDN and lists it in the resource list, or sets its size where it is listed.</summary>
		void CdnFile(string name, byte[] file, bool security)
		{
			cdn_files_[name] = file;
			JsonNode listed = resource_list_.FirstOrDefault(r => (string)r["file_name"] == name);
			if (listed != null) listed["size"] = file.Length;
			else resource_list_.Add(Resource(name, security, file.Length));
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
