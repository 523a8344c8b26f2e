// Stand-in for the game server's master data (part of the game-server stand-in, see Server.cs): the tables the
// loading scene reads from the resource list (RoutesTitle), in the shapes the client's readers take them: the
// arcana rows (ArcanaData: every minor card by the client's id formula, and the major cards the server sets against
// the player), their suits, skills and exp, rank and growth tables, the texts of the jobs' screens, the URL list,
// the sound lists and the image list. The arcana rows are built at master/getData from the server's state
// (arcana_rows, the battle's enemy), so a test sets another value on the server before the login.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The plain attack every card knows (type Normal, one enemy, its power as damage), a sure
		/// poisoning of one enemy (type Poison, effect only), the player's skill (a magic attack on one enemy) and the skill
		/// of the shop's skill item (a player item: the battle takes ids from 10001 as items).</summary>
		public const int AttackSkill = 36, PoisonSkill = 50, PlayerSkill = 40, ItemSkill = 10001;

		/// <summary>A card's row in the master data: its base stats and the skill in its seven slots.</summary>
		public class ArcanaRow
		{
			public int hp = 50, pow = 30, def = 5, agi = 10, beauty = 10, skill = AttackSkill;
			/// <summary>As an enemy, its actions a turn as battle/start sends them: "whole.fraction", the fraction's digits
			/// the chance in percent of one more.</summary>
			public string action_count = "1";
		}

		/// <summary>Rows other than the plain one, by arcana id: a major card a battle may be set against (battle_enemy_arcana_id).</summary>
		public readonly Dictionary<int, ArcanaRow> arcana_rows = new Dictionary<int, ArcanaRow>
		{
			[900] = new ArcanaRow { hp = 100, pow = 10, def = 5, agi = 5 },
		};

		/// <summary>An arcana's row: its own in arcana_rows, else the plain one.</summary>
		ArcanaRow ArcanaRowOf(int id) { return arcana_rows.GetValueOrDefault(id) ?? new ArcanaRow(); }

		/// <summary>Minor cards: 4 suits of 14 numbers, 9 ranks each.</summary>
		const int Suits = 4, Numbers = 14, Ranks = 9, Majors = 22;

		/// <summary>The suit list (SuitData): a row's id is its place in the list, as GetSuitData reads it; the minor
		/// cards' suit and number from 0, then the major cards (suit 4).</summary>
		static string SuitMaster()
		{
			var rows = new JsonArray();
			for (int i = 0; i < Suits * Numbers + Majors; i++)
				rows.Add(new JsonObject { ["id"] = i, ["name"] = i < Suits * Numbers ? SuitName(i / Numbers + 1, i % Numbers + 1) : "major" + (i - Suits * Numbers), ["suit"] = i < Suits * Numbers ? i / Numbers : Suits, ["number"] = i < Suits * Numbers ? i % Numbers : i - Suits * Numbers });
			return rows.ToJsonString();
		}

		/// <summary>The name of a minor card's suit row, by suit and number (from 1, as the server's cards give them).</summary>
		public static string SuitName(int suit, int number) { return new[] { "wands", "cups", "swords", "pentacles" }[suit - 1] + " " + number; }

		/// <summary>The arcana rows (ArcanaData): each minor card at the id the client computes
		/// ((suit - 1) * 9 * 14 + 9 * (number - 1) + rank, all from 1), its suit row and rank from 0; then each major card
		/// the server names (its rows and the battle's enemy), on its own major suit row. Stats from arcana_rows. The CDN
		/// serves the art and movies of these rows (CardFiles).</summary>
		JsonArray ArcanaMaster()
		{
			var rows = new JsonArray();
			void Add(int id, int suit, int rank)
			{
				ArcanaRow r = ArcanaRowOf(id);
				var skills = new JsonArray();
				for (int i = 0; i < 7; i++) skills.Add(r.skill);
				rows.Add(new JsonObject
				{
					["id"] = id, ["sprite_id"] = id, ["suit"] = suit, ["rank"] = rank, ["name"] = "arcana" + id,
					["hp"] = r.hp, ["pow"] = r.pow, ["def"] = r.def, ["agi"] = r.agi, ["beauty"] = r.beauty,
					["min_action_count"] = 1, ["max_action_count"] = 1, ["max_action_probability"] = 100, ["min_deathblow"] = 99, ["max_deathblow"] = 99,
					["physical_attr_endure"] = 100, ["poison_avoid"] = 100,
					["start_movie"] = "arcana" + id + "_start.usme", ["wait_movie"] = "arcana" + id + "_wait.usme", ["effect_movie"] = "arcana" + id + "_effect.usme",
					["skill_data"] = skills,
				});
			}
			foreach (int id in Enumerable.Range(1, Suits * Numbers * Ranks).Concat(MajorIds()))
			{
				var (suit, number, rank) = CardOf(id);
				Add(id, (suit - 1) * Numbers + number - 1, rank - 1);
			}
			return rows;
		}

		/// <summary>The major cards the server names (its rows and the battle's enemy), in their rows' order.</summary>
		List<int> MajorIds() { return arcana_rows.Keys.Append(battle_enemy_arcana_id).Append(great_arcana?.arcana_id ?? 0).Where(id => id > Suits * Numbers * Ranks).Distinct().OrderBy(id => id).ToList(); }

		/// <summary>A card's suit, number and rank by its id, from 1 as the server's cards give them, as its arcana row has
		/// them: a minor card's from (id - 1) / Ranks (its suit row) and (id - 1) % Ranks; a major card's suit after the
		/// minor ones, numbered in the major rows' order, rank 1.</summary>
		public (int suit, int number, int rank) CardOf(int id)
		{
			if (id <= Suits * Numbers * Ranks) return ((id - 1) / Ranks / Numbers + 1, (id - 1) / Ranks % Numbers + 1, (id - 1) % Ranks + 1);
			return (Suits + 1, MajorIds().IndexOf(id) + 1, 1);
		}

		/// <summary>The card picture of a minor card as the client names it (suit, rank and number, two digits each).</summary>
		static string MinorCardPicture(int id)
		{
			int suit = (id - 1) / Ranks;
			return string.Format("CardMinorArcana_0{0:D2}{1:D2}{2:D2}.png", suit / Numbers, (id - 1) % Ranks, suit % Numbers);
		}

		/// <summary>The skills (SkillData): the skill item the shop sells (ItemSkill), the plain attack, the poisoning, the player's
		/// magic attack (5 MP) and skill 1, the player's watch (no skill: the MP it gives back, min_value to max_value).</summary>
		const string SkillMaster = "[{\"id\":1,\"name\":\"watch\",\"min_value\":5,\"max_value\":5,\"target\":1,\"probability\":100,\"color\":0},{\"id\":10001,\"name\":\"item skill\",\"target\":1,\"probability\":100,\"color\":1},{\"id\":36,\"name\":\"attack\",\"type\":1,\"normal_attack\":true,\"physics_attack\":true,\"target\":1,\"attack_count\":1,\"probability\":100,\"color\":0},"
			+ "{\"id\":50,\"name\":\"poison\",\"description\":\"Poisons one enemy.\",\"type\":3,\"buff_only\":true,\"target\":1,\"attack_count\":1,\"probability\":100,\"color\":1},"
			+ "{\"id\":40,\"name\":\"magic\",\"type\":1,\"magic_attack\":true,\"mp\":5,\"target\":1,\"attack_count\":1,\"probability\":100,\"color\":2}]";

		/// <summary>The exp tables (ArcanaExpTable), one a rank: a row a level up to the rank's limit (20, 30, ... 100),
		/// 10 exp a level.</summary>
		static string ExpMaster()
		{
			var tables = new JsonArray();
			for (int rank = 0; rank < Ranks; rank++)
			{
				var table = new JsonArray();
				for (int level = 1; level <= 20 + 10 * rank; level++)
					table.Add(new JsonObject { ["difference"] = level == 1 ? 0 : 10, ["need"] = 10, ["total"] = 10 * (level - 1) });
				tables.Add(new JsonObject { ["table"] = table });
			}
			return new JsonObject { ["tables"] = tables }.ToJsonString();
		}

		/// <summary>The rank table (ArcanaRankTable): a row a rank, 10 evolution points a step.</summary>
		static string RankMaster()
		{
			var rows = new JsonArray();
			for (int rank = 0; rank < Ranks; rank++)
				rows.Add(new JsonObject
				{
					["rank"] = rank, ["get_evp"] = rank + 1, ["need_evp"] = 10 * rank, ["next_need_evp"] = 10, ["next_total_evp"] = 10 * (rank + 1),
					["sale_gold"] = 100 * (rank + 1), ["max_level"] = 20 + 10 * rank,
				});
			return rows.ToJsonString();
		}

		/// <summary>The growth table (ArcanaGrowthTable): a row a level (0-100), every stat at its base (1000).</summary>
		static string GrowthMaster()
		{
			var rows = new JsonArray();
			for (int level = 0; level <= 100; level++) rows.Add(new JsonObject { ["lebel"] = level, ["growth"] = new JsonArray(1000, 1000, 1000, 1000, 1000) });
			return rows.ToJsonString();
		}

		/// <summary>The addresses of the URL list (url_list) by key: release and review alike, opened in the browser.</summary>
		static string UrlList()
		{
			var urls = new JsonArray();
			foreach (var (key, url) in new[]
			{
				("Contact", "https://contact.example/?v={1}&tag={2}"), ("Twitter_Tweet", "https://sns.example/share?text={0}"),
				("Twitter_Retweet", "https://sns.example/retweet?text={0}"), ("FaceBookShareLink", "https://sns.example/facebook"), ("Line", "https://sns.example/line?text={0}"),
				("UseRule", "https://www.game.example/rule"), ("Transaction_Law", "https://www.game.example/law"), ("Settlement", "https://www.game.example/settlement"),
				("CopyrightNotation", "https://www.game.example/copyright"), ("ProphecyRule", "https://www.game.example/prophecy_rule"),
				("BigArcanaRule", "https://www.game.example/big_arcana_rule"), ("MoreOldProphecy", "https://www.game.example/old_prophecy"),
				("OfficialEventVote", "https://www.game.example/event_vote"), ("TarotCampaign", "https://www.game.example/tarot"),
				("PeriodOrderReward", "https://www.game.example/reward"), ("BRIDGE_Registration", "https://www.game.example/registration"), ("Other", "https://www.game.example/other"),
			})
				urls.Add(new JsonObject { ["key"] = key, ["url"] = url, ["url_review"] = url, ["type"] = 1, ["type_review"] = 1 });
			return urls.ToJsonString();
		}

		/// <summary>The sound tags the jobs' screens play, each its own cue (the tag in lower case), in the BGM sheet for
		/// a BGM_ tag and the SE sheet else.</summary>
		static readonly string[] sound_tags_ = (
			"BGM_PROPHECY_LIST BGM_PROPHECY BGM_ANSWER BGM_MYROOM BGM_BATTLE_ENEMY_VIEW BGM_OTHER BGM_SHOP BGM_SUMMON BGM_BOOKSHELF MYROOM_CURTAIN "
			+ "ANSWER_HIT ANSWER_HIT_BRAVO ANSWER_HIT_FLASH_CHAR ANSWER_HIT_TEXT ANSWER_MISS ANSWER_MISS_TEXT ANSWER_ROULETTE ANSWER_ROULETTE_END ANSWER_START_CUTIN "
			+ "ANSWER_START_FLASH ANSWER_TRANS_FAILURE PROPHECY_SQUARE_END ANSWER_BATTLE_LIGHT ANSWER_ENDOUNTER_TRANS_SIREN ANSWER_ODDS_BAR ANSWER_ODDS_MONEY_COUNT "
			+ "ANSWER_ODDS_MONEY_COUNT_END ANSWER_TRANS_SEARCH_LIRHT ANSWER_TRANS_SHOW_CHAR ANSWER_TRANS_SLIDEIN_CHAR ANSWER_USER_EXP_COUNT ANSWER_USER_LEVEL_UP "
			+ "PROPHECY_BATTLE_LIGHT PROPHECY_DRUMROLL PROPHECY_SQUARE_EFFECT "
			+ "SUMMON_TAP_WAIT SUMMON_START_1_1 SUMMON_START_1_2 SUMMON_TICKET_PLAY SUMMON_AMETHYST_PLAY SUMMON_BALL_POP SUMMON_CHANGE_A_S_RANK SUMMON_START_2_1 SUMMON_START_2_2 SUMMON_MOON_PLAY "
			+ "BATTLE_ARCANA_ACTION BATTLE_ARCANA_CRITICAL BATTLE_ATACK_MISS BATTLE_AVOID BATTLE_BARRIER_BREAK BATTLE_BARRIER_CONFIRM BATTLE_BARRIER_CONFIRM_TAP "
			+ "BATTLE_BARRIER_DAMAGE BATTLE_CARE_POP BATTLE_CRITICAL_BEFORE BATTLE_DAMAGE BATTLE_ENEMY_ACTION BATTLE_ENEMY_CRITICAL BATTLE_ENEMY_MAJOR_DIE "
			+ "BATTLE_ENEMY_MINOR_DIE BATTLE_GUARD_BREAK BATTLE_GUARD_SUCCESS BATTLE_LEVEL_UP BATTLE_LOSE BATTLE_MAJOR_DISCOVERY BATTLE_MAJOR_ENCOUNTER BATTLE_MAJOR_START "
			+ "BATTLE_MY_ARCANA_DIE BATTLE_OPEN BATTLE_PROPHECY_COUNT_UP BATTLE_PROPHECY_CUTIN_01 BATTLE_PROPHECY_CUTIN_03 BATTLE_PROPHECY_END_CUTIN "
			+ "BATTLE_QUICK_ATTACK_CUTIN BATTLE_RINSEN_EFFECT BATTLE_ROULETTE_BEFORE_EFFECT BATTLE_ROULETTE_CAPTURE__ROLL BATTLE_ROULETTE_END "
			+ "BATTLE_ROULETTE_START BATTLE_SKILL_MAX BATTLE_SUPPORT_CUTIN BATTLE_TARGET_SELECT BATTLE_WIN BGM_BATTLE_CONTINUE_ON BGM_BATTLE_TANPORA_VIEW "
			+ "BGM_MAJOR_BATTLE_START BGM_MINOR_BATTLE_START MIXID_ARCANA_EXP_COUNT MIXID_ARCANA_RANKUP MIXID_BALL_IN MIXID_RANKUP_START MIXID_RANKUP_TEXT "
			+ "MIXID_RESULT").Split(' ');

		/// <summary>The sound list (sheet by cue) or, with tags, the sound key list (cue by tag): the screens' sounds,
		/// then the event's.</summary>
		static string SoundList(bool tags)
		{
			var list = new JsonArray();
			if (!tags) list.Add(new JsonObject { ["sheet_name"] = "bgm_i_v1", ["cue_name"] = "bgm06_Academy_standard" });
			foreach (string tag in sound_tags_)
				list.Add(new JsonObject { ["sheet_name"] = tags ? tag : tag.StartsWith("BGM_") ? "bgm_i_v1" : "se_i_v1", ["cue_name"] = tag.ToLowerInvariant() });
			foreach (JsonNode sound in JsonNode.Parse("[" + (tags ? EventSoundKeys : EventSounds) + "]").AsArray()) list.Add(sound.DeepClone());
			return list.ToJsonString();
		}

		/// <summary>The image list (image_url_list): the screens' atlases and pictures by tag, then the shared ones
		/// AtlasController reads as the loading scene starts, each a picture named after its tag.</summary>
		static string ImageList()
		{
			var list = new JsonArray();
			foreach (string tag in new[] { "PROPHECY_LIST", "PROPHECY", "ARCANA_BOOK", "MYROOM", "ANSWER_ON", "MYRECORD", "ARCANA_LIST_NUMBER", "BATTLE_COMMON", "BOOKSHELF_BG",
				"BATTLE_EFF", "BATTLE_MAIN", "BATTLE_START", "BATTLE_END", "BATTLE_MAJOR", "SHOP", "PARCHMENT_00", "PRINT", "SUMMON", "SUMMON_LIST",
				"AMETHYST_BUY", "NUMBER", "HEADER", "DAILYPRINT", "BIRTHDAY", "ARCANA_ATTR", "ARCANA_COMMON", "ARCANA_CARD", "DIVINATION", "NOTICEINFO",
				"MY_ROOM_BG", "DEGREE", "CLASS_BG", "CLASS_MATE_ROOM_BG", "PARCHMENT_02", "PARCHMENT_06", "PARCHMENT_07", "PARCHMENT_08", "PAPER_FOR_STORY",
				"BATTLE_SPOTLIGHT_BG", "EVENT_WELCOME_BG", "EVENT_WELCOME_TITLE", "TEACHER_CAITLYN", "TEACHER_JACKMAN", "TEACHER_JEAN", "TEACHER_MARSEILLE" })
				list.Add(new JsonObject { ["tag_name"] = tag, ["file_name"] = tag.ToLowerInvariant() + ".png" });
			return list.ToJsonString();
		}

		/// <summary>The items' names, by item id (Accounts.cs).</summary>
		static readonly string[] item_names_ = { "", "Ticket", "Summon ticket", "Moon shards", "Event battle tickets", "Vote tickets" };

		/// <summary>What a reward or present is called: amethyst and gold (types 1, 2) by their kind's text (ItemType), an
		/// item (type 5) by its name.</summary>
		static string RewardName(int type, int id)
		{
			return type == 5 ? item_names_[id] : ScreenTexts().First(t => t.tag == "ITEMTYPE_" + type.ToString("D3")).text;
		}

		/// <summary>The texts of the jobs' screens (text bank), "scene tag text" each: every tag src/ reads, each with the
		/// {n} its caller's Format fills.</summary>
		static IEnumerable<(string scene, string tag, string text)> ScreenTexts()
		{
			var texts = new List<string>
			{
				// the room and its menus (Other, present box, items, titles, the reserved battles, the term's class change popup)
				"Other OTHER_TEXT_01 Read this before you go on.", "Other OTHER_TEXT_02  max", "Other OTHER_TEXT_03 There are no notices.",
				"Other OTHER_TEXT_05 Date", "Other OTHER_TEXT_06 Item", "Other OTHER_TEXT_07 \\", "Other OTHER_TEXT_08 Notifications are off on this device.",
				"Present ITEMTYPE_01 Received ", "Present PRESENT_TEXT_03 You received:", "ItemType ITEMTYPE_001 Amethyst", "ItemType ITEMTYPE_002 Gold",
				"Popup DEGREE_POP_TEXT_01 Title reward", "Popup JYAN_NON_WEBVIEW_TEXT_01 This page can't be shown here.",
				"MyRoom BACK_TITLE_TEXT Go back to the title screen?", "MyRoom MAJOR_POP_TEXT_01 The great arcana {0} {1} {2} has been defeated!",
				"MyRoom NON_DEGREE_NAME No title", "MyRoom EQUIP_TYPE_01 Wand", "MyRoom EQUIP_TYPE_02 Cloak", "MyRoom EQUIP_TYPE_03 Clothes",
				"MyRoom EQUIP_TYPE_04 Shoes", "MyRoom EQUIP_TYPE_05 Accessory", "MyRoom EQUIP_TYPE_06 Right mascot", "MyRoom EQUIP_TYPE_07 Left mascot",
				"MyRoom MYROOM_JACK_TEXT_01 Which battle will you fight?", "MyRoom MYROOM_JACK_TEXT_02 Pick a reserved battle.",
				"MyRoom MYROOM_JACK_TEXT_03 A great arcana has appeared!", "MyRoom MYROOM_JACK_TEXT_04 The great arcana is waiting for you.",
				"MyRoom MYROOM_JACK_TEXT_05 You beat the great arcana. Well done!", "MyRoom MYROOM_RESERVE No reserved battles.",
				"Common LOAD_EQUIP_TEXT_01 Changing clothes...", "Common COMMON_TEXT_001  pcs", "Common COMMON_TEXT_002 Price",
				"Campaign CAMPAIGN_TAROT_MSG Tarot campaign", "Campaign CAMPAIGN_TAROT_HELP Enter this code on the form.", "Campaign CAMPAIGN_TAROT_MSG_UNAPPROV {0} yen to go",
				"Popup CLASS_CHANGE_TERM_RANK_TITLE_TEXT Term {0} results", "Popup CLASS_CHANGE_TERM_RANK_TEXT Rank {0}",
				"Popup CLASS_CHANGE_TERM_PRESENT_TITLE_TEXT Term reward", "Popup CLASS_CHANGE_TERM_PRESENT_TEXT Amethyst x{0}",
				"Popup CLASS_CHANGE_CLASS_TITLE_TEXT Term {0} class", "Popup CLASS_CHANGE_CLASS_NAME_TEXT Class {0}",
				"Popup CLASS_CHANGE_CLASS_RANK_ID_PRESENT_TITLE_TEXT Class reward", "Popup CLASS_CHANGE_CLASS_RANK_ID_PRESENT_TEXT Amethyst x{0}",
				"Popup CLASS_CHANGE_CLASS_RANK_TITLE_TEXT Term {0} class ranking", "Popup CLASS_CHANGE_CLASS_RANK_TEXT Rank {0}",
				"Popup CLASS_CHANGE_CLASS_RANK_PRESENT_TITLE_TEXT Class rank reward", "Popup CLASS_CHANGE_CLASS_RANK_PRESENT_TEXT Amethyst x{0}",
				"Popup CLASS_CHANGE_PRIVATE_RANK_TITLE_TEXT Term {0} own ranking", "Popup CLASS_CHANGE_PRIVATE_RANK_TEXT Rank {0}",
				"Popup CLASS_CHANGE_PRIVATE_RANK_PRESENT_TITLE_TEXT Own rank reward", "Popup CLASS_CHANGE_PRIVATE_RANK_PRESENT_TEXT Amethyst x{0}",
				// the class room (a log line: the card's name, then what it did; 10 and 11 colour a big damage), friends and profile
				"ClassRoom CLASS_ROOM_TEXT_01 Contribution", "ClassRoom CLASS_ROOM_TEXT_02 Lv", "ClassRoom CLASS_ROOM_TEXT_03  class", "ClassRoom CLASS_ROOM_TEXT_04  pt",
				"ClassRoom CLASS_ROOM_TEXT_05  place", "ClassRoom CLASS_ROOM_TEXT_06 Points", "ClassRoom CLASS_ROOM_TEXT_07 Class points", "ClassRoom CLASS_ROOM_TEXT_08  beat the class",
				"ClassRoom CLASS_ROOM_TEXT_09  took ", "ClassRoom CLASS_ROOM_TEXT_10 [ff0000]", "ClassRoom CLASS_ROOM_TEXT_11 [-]", "ClassRoom CLASS_ROOM_TEXT_12  damage",
				"ClassRoom CLASS_ROOM_TEXT_13  was captured", "ClassRoom CLASS_ROOM_TEXT_14 Ranking", "ClassRoom CLASS_ROOM_TEXT_15  escaped",
				"ClassRoom CLASS_ROOM_TEXT_16 No data yet.", "ClassRoom CLASS_ROOM_TEXT_17 No log yet.",
				"ClassRoom CLASS_ROOM_RANKING_REWERD The top classes and players get rewards.", "ClassRoom CLASS_ROOM_RANKING_RULE Points count over the term.",
				"Twitter TW_CLASS_ROOM Term {0}, class {1}", "Facebook FB_CLASS_ROOM Term {0}, class {1}", "LINE LINE_CLASS_ROOM Term {0}, class {1}",
				"Twitter TW_FRIENDROOM Be my friend: {0} {1}", "Facebook FB_FRIENDROOM Be my friend: {0} {1}", "LINE LINE_FRIENDROOM Be my friend: {0} {1}",
				"Friend FRIEND_TEXT_01 No friends yet.", "Friend FRIEND_TEXT_02 No requests to answer.", "Friend FRIEND_TEXT_03 No requests sent.",
				"Friend FRIEND_TEXT_04 That code is too long.", "Friend FRIEND_TEXT_05 That code is too short.", "Friend FRIEND_TEXT_06 Your code was copied.",
				"Friend FRIEND_TEXT_07 Accept this request?", "Friend FRIEND_TEXT_08 Cancel this request?", "Friend FRIEND_TEXT_09 Release this friend?",
				"Friend FRIEND_TEXT_10 Reject this request?", "Friend FRIEND_TEXT_11 Withdraw the request you sent?", "Friend FRIEND_TEXT_12 : send a friend request?",
				"Friend FRIEND_TEXT_13 Your friend list is full.", "Friend FRIEND_TEXT_14 Their friend list is full.", "Friend FRIEND_TEXT_15 Friend request sent.",
				"Friend FRIEND_TEXT_16 That is your own code.", "Friend FRIEND_TEXT_17  days ago", "Friend FRIEND_TEXT_18  hours ago", "Friend FRIEND_TEXT_19  min ago",
				"Profile PROFILE_TEXT_01 Up to 21 characters.", "CharacterMake CHARACTER_MAKE_TEXT_13 Save these changes?", "CharacterMake CHARACTER_MAKE_TEXT_14 Saved.",
				// the record and the rankings
				"MyRecord MY_RECORD_TEXT_01 Your record", "MyRecord MY_RECORD_TEXT_02 Special class", "MyRecord MY_RECORD_TEXT_03 Honours",
				"MyRecord MY_RECORD_TEXT_05 Now", "MyRecord MY_RECORD_TEXT_06 Reward", "MyRecord MY_RECORD_TEXT_07 Updated daily", "MyRecord MY_RECORD_TEXT_08 Counted weekly",
				"MyRecord MY_RECORD_TEXT_09 Hits by category", "MyRecord MY_RECORD_TEXT_10 No ranking yet.", "MyRecord MYRECORD_RANK_TEXT_01 No. {0}", "MyRecord MYRECORD_RANK_TEXT_02 Top {0}%",
				"Ranking RANKING_TEXT_02 Hits", "Ranking RANKING_TEXT_03 Sure hits", "Ranking RANKING_TEXT_04  times", "Ranking RANKING_TEXT_05 Lv",
				// the shop (the teacher's balloon and the amethyst list) and the summon
				"Shop SHOP_BUY_AMETHYST_01 {0} amethyst", "Shop SHOP_BUY_AMETHYST_02 {0} + {1} bonus amethyst", "Shop SHOP_ACCOUNTING_TEXT_01 The purchase failed.",
				"Shop BUY_AMETHYST_COST_CHECK Buy it for {0} amethyst?", "Shop BUY_AMETHYST_NUMBER_COST_CHECK Buy {0} for {1} amethyst?",
				"Shop BUY_GOLD_COST_CHECK Buy it for {0} gold?", "Shop BUY_GOLD_NUMBER_COST_CHECK Buy {0} for {1} gold?",
				"Shop SHOP_CAITLYN_TEXT_01 Wear it now?", "Shop SHOP_CAITLYN_TEXT_02 There, it suits you!", "Shop SHOP_CAITLYN_TEXT_03 You're wearing it now.",
				"Shop SHOP_CAITLYN_TEXT_04 Welcome back!", "Shop SHOP_CAITLYN_TEXT_05 Not enough amethyst. Buy some?",
				"Shop SHOP_CAITLYN_TEXT_06 Every stamp is done! A new print for {0} amethyst?", "Shop SHOP_CAITLYN_TEXT_07 Want a new print?",
				"Shop SHOP_CAITLYN_TEXT_08 A new print for {0} amethyst?", "Shop SHOP_CAITLYN_TEXT_09 What will you buy?", "Shop SHOP_CAITLYN_TEXT_10 Thank you!",
				"Shop SHOP_CAITLYN_TEXT_11 You can't buy items now.", "Shop SHOP_COORDINATE_PARAM_02 Prophecy +{0}", "Shop SHOP_COORDINATE_PARAM_03 Divine power +{0}",
				"Shop SHOP_COORDINATE_PARAM_04 MP +{0}", "Shop SHOP_COORDINATE_PARAM_05 Agility +{0}",
				"Shop ACCOUNTING_AGE_TEXT_01 Enter your birth year and month.", "Shop ACCOUNTING_AGE_TEXT_02 Under 20s have a monthly limit.",
				"Shop ACCOUNTING_AGE_TEXT_03 Is this right?", "Shop ACCOUNTING_AGE_TEXT_04 It can't be changed later.", "Shop ACCOUNTING_AGE_TEXT_05 Under 16: " + ChargeLimitUnder16.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + " yen a month",
				"Shop ACCOUNTING_AGE_TEXT_06 16 to 19: " + ChargeLimitUnder20.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + " yen a month", "Shop ACCOUNTING_AGE_TEXT_07 20 and over: no limit",
				"Summon SUMMON_MARSEILLE_TEXT_01 Tap to summon!", "Summon SUMMON_MARSEILLE_TEXT_02 A rare card for sure!", "Summon SUMMON_MARSEILLE_TEXT_03 Not enough amethyst.",
				"Summon SUMMON_MARSEILLE_TEXT_04 Welcome! Pick a summon.", "Summon SUMMON_MARSEILLE_TEXT_05 A summon for a short time only!",
				"Summon ARTEMIS_TEXT_01 Not enough moon shards.", "Summon SUMMON_GACHA_RATE_DISP_ARCANA {1} ({0})", "Summon SUMMON_GACHA_RATE_NOTICE Rates are per card.",
				"Summon SUMMON_GET_SP_ARCANA You got {0}!", "Summon SUMMON_GET_VOTE_TICKET_INFO_FORMAT You also got {0}.", "Summon SUMMON_VOTE_ITEM_NAME {0} vote tickets",
				// the story and the book shelf
				"Story INTERRUPTION_STORY_NEW Saved.", "Story INTERRUPTION_STORY_OVER_WRITE Saved over your last bookmark.", "Story INTERRUPTION_TUTORIAL The tutorial stops here.",
				"Story CONTINUE_READ Read the next part now?", "Story READ_COMPLETED_BEFORE_BATTLE You read this before. Fight the battle again?",
				"BookShelf BOOK_SHELF_TIME_LINE Stories", "BookShelf READ_COMPLETE Chapter {0} \"{1}\" read. Reward: {2}{3}", "BookShelf READ_RECOMPLETE Chapter {0} \"{1}\" read again.",
				"BookShelf OPEN_CHARACTER {0} can now be introduced.", "BookShelf BOOKSHELF_CHAPTER Chapter {0}", "BookShelf BOOKSHELF_TITLE {0}", "BookShelf BOOKSHELF_BONUS Bonus: {0}",
				"BookShelf BOOKSHELF_LOCK_BOOK This part is locked.", "BookShelf BOOKSHELF_NOT_READABLE_BOOK This part can't be read yet.",
				"BookShelf BOOKSHELF_EXIST_BOOK Go on from your bookmark?", "BookShelf READ_ALL_OVER_AGAIN Read it again from the start?",
				"Introduce CHARACTER_NAME_02 Rin", "Introduce CHARACTER_NAME_03 A classmate",
				// the prophecy, its list and its answer
				"Prophecy FREE_RIDE_TEXT_01 Ride on a friend's answer!", "Prophecy SNS_SHARE_TEXT_01 Share your prediction", "Prophecy PROPHECY_ANSWER_01 {0} bet, x{1}",
				"Prophecy PROPHECY_FRIEND_01 and {0} more", "Prophecy PROPHECY_PREDICTION_POSSIBLE_CNT {0} predictions left",
				"Prophecy PROPHECY_JAN_TEXT_01 You have no tickets.", "Prophecy PROPHECY_JAN_TEXT_02 Pick a friend to ride along with.",
				"Prophecy PROPHECY_JAN_TEXT_03 Use a ticket to see a friend's answer?", "Prophecy PROPHECY_JAN_TEXT_04 How much will you bet?",
				"Prophecy PROPHECY_JAN_TEXT_05 Is this your answer?", "Prophecy PROPHECY_JAN_TEXT_06 Share it?", "Prophecy PROPHECY_JAN_TEXT_07 One prediction left.",
				"Prophecy PROPHECY_JAN_TEXT_08 Get a notice when the answer is out?", "Prophecy PROPHECY_JAN_TEXT_09 Make your predictions!",
				"Prophecy PROPHECY_JAN_TEXT_10 You already answered.", "Prophecy PROPHECY_JAN_TEXT_11 Answers are closed.",
				"Prophecy PROPHECY_POP_TEXT_01 You have no tickets.", "Prophecy PROPHECY_POP_TEXT_02 Not for a special prophecy.",
				"Prophecy PROPHECY_POP_TEXT_03 This prophecy has no choices yet.", "Prophecy PROPHECY_POP_TEXT_04 Few predictions are left here.",
				"ProphecyList PROPHECYLIST_PREDICTION_CNT {0}/{1} predicted", "ProphecyList PROPHECYLIST_PREDICTION_CNT_MAX {0}/{1} predicted, full",
				"ProphecyList PROPHECYLIST_PREDICTION_CNT_ZERO {0}/{1} predicted, none yet", "ProphecyList PROPHECYLIST_TEXT_01 Ends in ",
				"ProphecyList PROPHECYLIST_TEXT_02  min", "ProphecyList PROPHECYLIST_TEXT_03  h", "ProphecyList PROPHECYLIST_TEXT_04  days",
				"ProphecyList PROPHECYLIST_TEXT_05 Odds fixed in {0} h", "ProphecyList PROPHECYLIST_TEXT_06 Odds fixed in {0} min", "ProphecyList PROPHECYLIST_TEXT_07 Answers are out. See them?",
				"AnswerOn ANSWERON_JAN_TEXT_01 Let's see the answer!", "AnswerOn ANSWERON_JAN_TEXT_02 Tap to see the result.", "AnswerOn SNS_HIT_SHARE_TEXT_01 Share your hit!",
				"AnswerOn REVIEW_TEXT_01 Enjoying it? Leave a review!", "AnswerOn REVIEW_TEXT_02 Thank you!", "AnswerOn USER_LEVELUP_TEXT_01 Level up! You got {0} amethyst.",
				"AnswerOn USER_LEVELUP_TEXT_02 New skill:", "Twitter TW_PROPHECY Prophecy {0}: {1}", "Facebook FB_PROPHECY Prophecy {0}: {1}", "LINE LINE_PROPHECY Prophecy {0}: {1}",
				// the battle: a line in the info frame is an opener by side (15 enemy, 16 own, 17 plain), the text, then the closer (18)
				"Battle BATTLE_TEXT_03 Dodged!", "Battle BATTLE_TEXT_04 Continue for {0} amethyst, or go back to before the battle for {1}?",
				"Battle BATTLE_TEXT_05 This skill can't be used now.", "Battle BATTLE_TEXT_07 {2}{0} uses {1}!{3}", "Battle BATTLE_TEXT_08 {0} attacks!", "Battle BATTLE_TEXT_09 {0} uses {1}!",
				"Battle BATTLE_TEXT_10 Prophecy", "Battle BATTLE_TEXT_11 {0} uses {1}!", "Battle BATTLE_TEXT_12 Ally", "Battle BATTLE_TEXT_13 Enemy", "Battle BATTLE_TEXT_14 {0}{1}: {2}{3}",
				"Battle BATTLE_TEXT_15 [ff8080]", "Battle BATTLE_TEXT_16 [80c0ff]", "Battle BATTLE_TEXT_17 [ffff80]", "Battle BATTLE_TEXT_18 [-]", "Battle BATTLE_TEXT_19  is",
				"Battle BATTLE_TEXT_20  has it charmed!", "Battle BATTLE_TEXT_21  paralysed!", "Battle BATTLE_TEXT_22  asleep!", "Battle BATTLE_TEXT_23  cursed!",
				"Battle BATTLE_TEXT_24  too scared to move!", "Battle BATTLE_TEXT_25 Poison hurts!", "Battle BATTLE_TEXT_26 Deadly poison hurts!",
				"Battle BATTLE_TEXT_27 Heal this card for 30 amethyst?", "Battle BATTLE_TEXT_31 {0}'s quick attack!", "Battle BATTLE_TEXT_32 The enemy's quick attack!",
				"Battle BATTLE_TEXT_34 {0} beginner battles left. Go for it!", "Battle BATTLE_TEXT_35 Choose your cards.", "Battle BATTLE_TEXT_36 Not enough amethyst. Go to the shop?",
				"Battle BATTLE_TEXT_37 {0}{1} gets {2} MP back.{3}", "Battle BATTLE_TEXT_42 Go back to before this battle?", "Battle BATTLE_TEXT_43 Go back to before the great arcana's battle?",
				"Battle BATTLE_TEXT_44 Run from this battle.", "Battle BATTLE_TEXT_45 The reserve list is full. Run anyway?", "Battle BATTLE_TEXT_46 You can't run or go back now.",
				"Battle BATTLE_TEXT_47 The battle is over.", "Battle BATTLE_TEXT_48 Continue for {0} amethyst?", "Battle BATTLE_TEXT_49 Some places have no card. Fight anyway?",
				"Battle BATTLE_TEXT_50  joins the attack!", "Battle BATTLE_TEXT_51  holds on!", "Battle BATTLE_TEXT_52  is down and can't prophesy.",
				"Battle BATTLE_TEXT_55 The great arcana withdraws.", "Battle BATTLE_TEXT_56 Beginner battles left: {0}", "Battle BATTLE_TEXT_57 The great arcana has gone.",
				"Battle BATTLE_TEXT_59 The barrier is broken!", "Battle BATTLE_TEXT_60 You went back once already. The battle is over.",
				"Battle BATTLE_TEXT_61 The enemy is a little stronger.", "Battle BATTLE_TEXT_62 The enemy is much stronger!", "Battle BATTLE_TEXT_63 The enemy is far too strong!",
				"Battle BATTLE_TEXT_64 300", "Battle BATTLE_TEXT_65 Round", "Battle BATTLE_TEXT_66 Battle", "Battle BATTLE_TEXT_67  can't be used now.",
				"Battle BATTLE_TEXT_68 Win within {0} turns!", "Battle BATTLE_EVENT_REWARDS You got {0} {1}!",
				// the event's notices (the other event texts: RoutesStory)
				"Event EVENT_SHORTAGE_CONTEST_TICKET Not enough vote tickets.", "Event EVENT_SHORTAGE_TICKET Not enough battle tickets.",
				"Event EVENT_SHORTAGE_AMETHYST Not enough amethyst.", "Event EVENT_OUTSIDE_PERIOD_OF_TIME The event is over.",
				"Event EVENT_OUTSIDE_ARCANA_TIME The event's arcana is not here now.", "Event EVENT_DATA_EXCEPTION The event's data could not be read.",
				"Event EVENT_ALREADY_AGAIN_SPECIAL_PRINT You already took a new print today.", "Event EVENT_NOT_YET_GET_SP_PRINT Take the special print first.",
				"Event EVENT_ALREADY_SP_REWARD_INFO You already got this reward.", "Event EVENT_VOTE_ERROR The vote failed.",
				"Event EVENT_SP_PRINT_REMIND_INFO The special print is waiting for you.", "Event EVENT_REMIND_INFO The event is on now!",
				"Event EVENT_NOT_OPEN_VOTE_SYSTEM Voting is not open yet.", "Event EVENT_VOTE_PLEASE_SELECT_SOMEONE Pick someone to vote for.",
			};
			for (int i = 1; i <= 6; i++) texts.Add("Shop SHOP_AMETHYST_NAME_0" + i + " Amethyst pack " + i);
			foreach (string sns in new[] { "Twitter TW", "Facebook FB", "LINE LINE" })
				texts.AddRange(new[] { sns + "_ANSWER Prophecy {0}: I chose {1}, {2}", sns + "_ANSWER_HIT Prophecy {0}: {1}, {2}, came true!", sns + "_ANSWER_MISS Prophecy {0}: {1}, {2}, missed." });
			foreach (string text in texts)
			{
				string[] parts = text.Split(' ', 3);
				yield return (parts[0], parts[1], parts[2]);
			}
		}
	}
}
