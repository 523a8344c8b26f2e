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
		/// <summary>The plain attack every card knows (type Normal, one enemy, its power as damage) and a sure
		/// poisoning of one enemy (type Poison, effect only).</summary>
		public const int AttackSkill = 36, PoisonSkill = 50;

		/// <summary>A card's row in the master data: its base stats and the skill in its seven slots.</summary>
		public class ArcanaRow
		{
			public int hp = 50, pow = 30, def = 5, agi = 10, beauty = 10, skill = AttackSkill;
		}

		/// <summary>Rows other than the plain one, by arcana id: the battle's enemy (a major card).</summary>
		public readonly Dictionary<int, ArcanaRow> arcana_rows = new Dictionary<int, ArcanaRow>
		{
			[900] = new ArcanaRow { hp = 100, pow = 10, def = 5, agi = 5 },
		};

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
		/// the server names (its rows and the battle's enemy), on its own major suit row. Stats from arcana_rows.</summary>
		string ArcanaMaster()
		{
			var rows = new JsonArray();
			void Add(int id, int suit, int rank)
			{
				ArcanaRow r = arcana_rows.GetValueOrDefault(id) ?? new ArcanaRow();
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
			return rows.ToJsonString();
		}

		/// <summary>The major cards the server names (its rows and the battle's enemy), in their rows' order.</summary>
		List<int> MajorIds() { return arcana_rows.Keys.Append(battle_enemy_arcana_id).Where(id => id > Suits * Numbers * Ranks).Distinct().OrderBy(id => id).ToList(); }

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

		/// <summary>The skills (SkillData): the skill item the shop sells (6), the plain attack and the poisoning.</summary>
		const string SkillMaster = "[{\"id\":6,\"name\":\"item skill\",\"target\":1,\"probability\":100,\"color\":1},{\"id\":36,\"name\":\"attack\",\"type\":1,\"normal_attack\":true,\"physics_attack\":true,\"target\":1,\"attack_count\":1,\"probability\":100,\"color\":0},"
			+ "{\"id\":50,\"name\":\"poison\",\"type\":3,\"buff_only\":true,\"target\":1,\"attack_count\":1,\"probability\":100,\"color\":1}]";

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
			+ "SUMMON_TAP_WAIT SUMMON_START_1_1 SUMMON_START_1_2 SUMMON_TICKET_PLAY SUMMON_AMETHYST_PLAY SUMMON_BALL_POP "
			+ "BATTLE_ARCANA_ACTION BATTLE_ARCANA_CRITICAL BATTLE_ATACK_MISS BATTLE_AVOID BATTLE_BARRIER_BREAK BATTLE_BARRIER_CONFIRM BATTLE_BARRIER_CONFIRM_TAP "
			+ "BATTLE_BARRIER_DAMAGE BATTLE_CARE_POP BATTLE_CRITICAL_BEFORE BATTLE_DAMAGE BATTLE_ENEMY_ACTION BATTLE_ENEMY_CRITICAL BATTLE_ENEMY_MAJOR_DIE "
			+ "BATTLE_ENEMY_MINOR_DIE BATTLE_GUARD_BREAK BATTLE_GUARD_SUCCESS BATTLE_LOSE BATTLE_MAJOR_DISCOVERY BATTLE_MAJOR_ENCOUNTER BATTLE_MAJOR_START "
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

		/// <summary>The image list (image_url_list): the screens' atlases by tag, each a picture named after its tag.</summary>
		static string ImageList()
		{
			var list = new JsonArray();
			foreach (string tag in new[] { "PROPHECY_LIST", "PROPHECY", "ARCANA_BOOK", "MYROOM", "ANSWER_ON", "MYRECORD", "ARCANA_LIST_NUMBER", "BATTLE_COMMON", "BOOKSHELF_BG",
				"BATTLE_EFF", "BATTLE_MAIN", "BATTLE_START", "BATTLE_END", "BATTLE_MAJOR", "SHOP", "PARCHMENT_00", "PRINT", "SUMMON", "SUMMON_LIST" })
				list.Add(new JsonObject { ["tag_name"] = tag, ["file_name"] = tag.ToLowerInvariant() + ".png" });
			return list.ToJsonString();
		}

		/// <summary>The texts of the jobs' screens (text bank), "scene tag text" each.</summary>
		static IEnumerable<(string scene, string tag, string text)> ScreenTexts()
		{
			var texts = new List<string>
			{
				// the room and its menus (Other, present box, items, titles, the term's class change popup)
				"Other OTHER_TEXT_02 件まで", "Other OTHER_TEXT_08 通知", "Present ITEMTYPE_01 受取", "Present PRESENT_TEXT_03 受け取りました",
				"ItemType ITEMTYPE_001 紫水晶", "ItemType ITEMTYPE_002 ゴールド", "Popup DEGREE_POP_TEXT_01 報酬", "MyRoom BACK_TITLE_TEXT タイトルへ戻りますか",
				"MyRoom MAJOR_POP_TEXT_01 {0}", "Common LOAD_EQUIP_TEXT_01 着替え中", "Common COMMON_TEXT_002 price", "Popup JYAN_NON_WEBVIEW_TEXT_01 {0}",
				"Campaign CAMPAIGN_TAROT_MSG 占い", "Campaign CAMPAIGN_TAROT_HELP 説明", "Campaign CAMPAIGN_TAROT_MSG_UNAPPROV {0} yen to go",
				// the class room, friends and profile
				"ClassRoom CLASS_ROOM_TEXT_02 Lv", "ClassRoom CLASS_ROOM_TEXT_03 組", "ClassRoom CLASS_ROOM_TEXT_04 pt", "ClassRoom CLASS_ROOM_TEXT_05 位",
				"ClassRoom CLASS_ROOM_TEXT_09 に", "ClassRoom CLASS_ROOM_TEXT_12 のダメージ", "ClassRoom CLASS_ROOM_TEXT_16 データがありません", "ClassRoom CLASS_ROOM_TEXT_17 ログがありません",
				"Twitter TW_CLASS_ROOM {0}期生 {1}組", "Facebook FB_CLASS_ROOM {0}期生 {1}組", "LINE LINE_CLASS_ROOM {0}期生 {1}組",
				"Twitter TW_FRIENDROOM {0} {1}", "Facebook FB_FRIENDROOM {0} {1}", "LINE LINE_FRIENDROOM {0} {1}",
				"Friend FRIEND_TEXT_01 フレンドがいません", "Friend FRIEND_TEXT_02 承認待ちはいません", "Friend FRIEND_TEXT_03 申請中はいません",
				"Friend FRIEND_TEXT_07 承認しますか？", "Friend FRIEND_TEXT_08 申請を取り消しますか？", "Friend FRIEND_TEXT_12 にフレンド申請しますか？",
				"Friend FRIEND_TEXT_15 フレンド申請しました", "Friend FRIEND_TEXT_17 日前", "Friend FRIEND_TEXT_18 時間前", "Friend FRIEND_TEXT_19 分前",
				"Profile PROFILE_TEXT_01 21文字まで", "CharacterMake CHARACTER_MAKE_TEXT_13 よろしいですか？", "CharacterMake CHARACTER_MAKE_TEXT_14 登録しました",
				// the record and the rankings
				"MyRecord MY_RECORD_TEXT_01 記録", "MyRecord MY_RECORD_TEXT_02 特級", "MyRecord MY_RECORD_TEXT_03 優等", "MyRecord MY_RECORD_TEXT_04 {0}",
				"MyRecord MY_RECORD_TEXT_05 現在", "MyRecord MY_RECORD_TEXT_06 報酬", "MyRecord MY_RECORD_TEXT_07 更新", "MyRecord MY_RECORD_TEXT_08 {0}",
				"MyRecord MY_RECORD_TEXT_09 {0}", "MyRecord MY_RECORD_TEXT_10 {0}", "MyRecord MYRECORD_RANK_TEXT_01 {0}", "MyRecord MYRECORD_RANK_TEXT_02 {0}",
				"Ranking RANKING_TEXT_02 {0}", "Ranking RANKING_TEXT_03 {0}", "Ranking RANKING_TEXT_04 {0}", "Ranking RANKING_TEXT_05 {0}",
				// the shop and the summon
				"Shop SHOP_BUY_AMETHYST_01 {0}", "Shop SHOP_BUY_AMETHYST_02 {0}+{1}", "Shop SHOP_ACCOUNTING_TEXT_01 failed", "Shop BUY_GOLD_NUMBER_COST_CHECK {0} for {1}G",
				"Shop BUY_GOLD_COST_CHECK {0}G?", "Shop SHOP_CAITLYN_TEXT_01 wear it now?", "Shop SHOP_CAITLYN_TEXT_03 worn",
				"Shop SHOP_CAITLYN_TEXT_04 welcome back", "Shop SHOP_CAITLYN_TEXT_07 a new print?", "Shop SHOP_CAITLYN_TEXT_08 {0} amethyst", "Shop SHOP_CAITLYN_TEXT_10 thanks",
				"Summon SUMMON_MARSEILLE_TEXT_01 tap", "Summon SUMMON_MARSEILLE_TEXT_02 rare", "Summon SUMMON_MARSEILLE_TEXT_03 short", "Summon SUMMON_MARSEILLE_TEXT_04 welcome",
				// the story and the book shelf
				"Story INTERRUPTION_STORY_NEW Saved.", "BookShelf BOOK_SHELF_TIME_LINE Stories", "BookShelf READ_COMPLETE Chapter {0} {1} read: {2}{3}",
				"BookShelf OPEN_CHARACTER {0} can now be introduced.", "BookShelf BOOKSHELF_CHAPTER Chapter {0}", "BookShelf BOOKSHELF_TITLE {0}",
				"BookShelf BOOKSHELF_BONUS {0}", "Introduce CHARACTER_NAME_02 Rin",
				// the battle and the event's shortage of contest tickets
				"Battle BATTLE_EVENT_REWARDS {0}", "Event EVENT_SHORTAGE_CONTEST_TICKET Not enough vote tickets.",
			};
			foreach (string part in new[] { "TERM_RANK", "TERM_PRESENT", "CLASS", "CLASS_RANK_ID_PRESENT", "CLASS_RANK", "CLASS_RANK_PRESENT", "PRIVATE_RANK", "PRIVATE_RANK_PRESENT" })
				texts.AddRange(new[] { "Popup CLASS_CHANGE_" + part + "_TITLE_TEXT {0}", "Popup CLASS_CHANGE_" + part + "_TEXT {0}" });
			texts.Add("Popup CLASS_CHANGE_CLASS_NAME_TEXT {0}");
			for (int i = 1; i <= 7; i++) texts.Add("Shop ACCOUNTING_AGE_TEXT_0" + i + " {0}");
			for (int i = 1; i <= 70; i++) texts.Add("Battle BATTLE_TEXT_" + i.ToString("00") + " {0}");
			foreach (string scene in new[] { "Prophecy", "ProphecyList", "AnswerOn" })
				foreach (string tag in ("PROPHECYLIST_TEXT_01 PROPHECYLIST_TEXT_02 PROPHECYLIST_TEXT_03 PROPHECYLIST_TEXT_04 PROPHECYLIST_TEXT_05 "
					+ "PROPHECYLIST_TEXT_06 PROPHECYLIST_TEXT_07 PROPHECYLIST_PREDICTION_CNT PROPHECYLIST_PREDICTION_CNT_MAX PROPHECYLIST_PREDICTION_CNT_ZERO "
					+ "PROPHECY_JAN_TEXT_01 PROPHECY_JAN_TEXT_02 PROPHECY_JAN_TEXT_03 PROPHECY_JAN_TEXT_04 PROPHECY_JAN_TEXT_05 PROPHECY_JAN_TEXT_06 "
					+ "PROPHECY_JAN_TEXT_07 PROPHECY_JAN_TEXT_08 PROPHECY_JAN_TEXT_09 PROPHECY_JAN_TEXT_10 PROPHECY_JAN_TEXT_11 PROPHECY_POP_TEXT_01 "
					+ "PROPHECY_POP_TEXT_02 PROPHECY_POP_TEXT_03 PROPHECY_POP_TEXT_04 PROPHECY_ANSWER_01 PROPHECY_FRIEND_01 PROPHECY_PREDICTION_POSSIBLE_CNT "
					+ "FREE_RIDE_TEXT_01 SNS_SHARE_TEXT_01 SNS_HIT_SHARE_TEXT_01 REVIEW_TEXT_01 REVIEW_TEXT_02 ANSWERON_JAN_TEXT_01 ANSWERON_JAN_TEXT_02 "
					+ "USER_LEVELUP_TEXT_01 USER_LEVELUP_TEXT_02").Split(' '))
					texts.Add(scene + " " + tag + " {0}");
			foreach (string sns in new[] { "Twitter TW", "Facebook FB", "LINE LINE" })
				foreach (string tag in new[] { "ANSWER", "ANSWER_HIT", "ANSWER_MISS", "PROPHECY" }) texts.Add(sns + "_" + tag + " {0}");
			foreach (string text in texts)
			{
				string[] parts = text.Split(' ', 3);
				yield return (parts[0], parts[1], parts[2]);
			}
		}
	}
}
