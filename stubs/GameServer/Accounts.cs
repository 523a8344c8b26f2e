// Stand-in for the game server's accounts (part of the game-server stand-in, see Server.cs): one account per user,
// found as the client names itself (the session login/getToken handed out, tied by native/session to the device's
// UUID), holding what every endpoint shares once: the profile (level and exp, titles held and worn, clothes worn), the
// wallet (gold, paid and free amethyst, PP), the items, today's print and the battles. A request without a known session
// is the default account's (guest). Each job's own state (bets, presents...) stays with its routes.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>A player's account as the stand-in keeps it.</summary>
		public class Player
		{
			public uint user_id;
			public string name = "", birthday = "", introduction = "";
			/// <summary>hair_id and face_id: the equipment ids chosen at character making (sex, category, item and colour digits).</summary>
			public int sex, hair_id, face_id, level = 1;
			/// <summary>The sex the player entered with the birthday (login's personal_info; 0 none), apart from the avatar's (sex).</summary>
			public int personal_sex;
			/// <summary>The exp into the level (the level table's step to the next level raises it, GainExp).</summary>
			public int exp;
			/// <summary>What user/updateTitle set: the title in each slot (0 empty), the equipment ids worn as the client sent
			/// them (0 none; login puts each on its part, LoginEquipment) and the muffler (1 on).</summary>
			public List<int> titles = new List<int> { 1 }, worn = new List<int>();
			public int muffler;
			public string friend_id = "";
			public string ncmb_id;
			/// <summary>The wallet: gold, paid and free amethyst, PP (its limit the level table's at the account's level).</summary>
			public int gold = 500, amethyst = 0, free_amethyst = 300;
			public int max_pp { get { return LevelPp(level); } }
			int pp_ = LevelPp(1);
			long pp_at_;
			/// <summary>PP: below max_pp, one comes back every OnePpRecoveryTime seconds, counted from when it fell below.</summary>
			public int pp
			{
				get
				{
					long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					int back = pp_ < max_pp ? (int)((now - pp_at_) / OnePpRecoveryTime) : 0;
					if (pp_ >= max_pp) pp_at_ = now;
					else if (back > 0) { pp_ = Math.Min(max_pp, pp_ + back); pp_at_ += back * OnePpRecoveryTime; }
					return pp_;
				}
				set { _ = pp; pp_ = value; }
			}
			/// <summary>The time (unix seconds) PP is full again, as the client counts it up (0: full).</summary>
			public long PpRecoveryTime() { return pp < max_pp ? pp_at_ + (long)(max_pp - pp_) * OnePpRecoveryTime : 0; }
			/// <summary>The level and the exp into it once gain is added: each step of the level table reached (LevelStep of
			/// the next level) raises the level, up to MaxLevel.</summary>
			public (int level, int exp) AfterExp(int gain)
			{
				int l = level, e = exp + gain;
				for (; l < MaxLevel && e >= LevelStep(l + 1); l++) e -= LevelStep(l + 1);
				return (l, e);
			}
			/// <summary>Adds exp; each level reached pays its amethyst (the level table's, free amethyst).</summary>
			public void GainExp(int gain) { int from = level; (level, exp) = AfterExp(gain); free_amethyst += LevelAmethyst(from, level); }
			/// <summary>The special event's prints left to take again (common/printRecovery with eventFlag 1).</summary>
			public int event_prints = 1;
			/// <summary>Items by id (1 ticket, 2 summon ticket, 3 moon shard, 4 event battle ticket, 5 vote ticket): quantity.</summary>
			public Dictionary<int, int> items = new Dictionary<int, int>();
			/// <summary>The arcanas held, by arcana id: drawn, given, captured, and those mixed into them (RoutesRoom.Give).</summary>
			public Dictionary<int, BattleArcana> arcana = new Dictionary<int, BattleArcana>();
			/// <summary>The clothes owned, by equipment id (sex, category, item and colour digits; shop/buy adds them).</summary>
			public List<int> equip = new List<int>();
			/// <summary>The result of a class ranking that has closed, in login's user_ranking_log shape (classId, the ranks and
			/// presents); the next login announces it once. Null: none has closed since the last login.</summary>
			public JsonObject ranking_log;
			/// <summary>The term the account is in (its class is the server's one, ClassId): login names the class, class/info the term.</summary>
			public int term = 1;
			/// <summary>The special event's votes this account cast, by arcana id (vote/vote), and the vote-total rewards it took
			/// (vote/getReward, by reward id).</summary>
			public Dictionary<int, int> votes = new Dictionary<int, int>();
			public HashSet<int> vote_rewards_got = new HashSet<int>();
			/// <summary>The logins (login/user, user/create) and the cards summoned for amethyst (gacha/rare).</summary>
			public int logins, rare_summons;
			/// <summary>Tutorial ids finished (tutorial/finish).</summary>
			public List<int> tutorials = new List<int>();
			/// <summary>Story parts read, as (chapter, part) (story/readEnd).</summary>
			public HashSet<(int, int)> stories_read = new HashSet<(int, int)>();
			/// <summary>The titles held (login lists them) and those released by play and not yet announced (user/releaseTitle
			/// announces them once), by id (RoutesRoom's titles).</summary>
			public List<int> titles_held = new List<int> { 1 }, titles_released = new List<int> { 2 };
			/// <summary>Today's print: its challenges' achieved flags (print/clear sets them, a test as the other jobs would)
			/// and their rewards paid (RoutesRoom).</summary>
			public int[] print = new int[3];
			public bool[] print_rewarded = new bool[3];
			/// <summary>The reserved battles, in the order they were saved; every battle started, by id (a battle left for
			/// another, the reserve list, can still be saved); the battle in play and the deck decided (RoutesBattle).</summary>
			public List<BattleInPlay> saved_battles = new List<BattleInPlay>();
			public Dictionary<int, BattleInPlay> battles = new Dictionary<int, BattleInPlay>();
			public BattleInPlay battle;
			public List<int> deck = new List<int>();
			/// <summary>The beginner battles left (the deck selection's restBeginnerCnt).</summary>
			public int rest_beginner_cnt;
			/// <summary>Today's print's day (specialPrintDay): 0 the special day, whose sheet adds as much again to each reward
			/// (its x2), else the plain day's number; the story part each challenge opens once its reward is paid, as (chapter
			/// shown, part; (0, 0) none), and the parts so opened, which story/info holds open.</summary>
			public int print_day = 1;
			public (int, int)[] print_story = new (int, int)[3];
			public HashSet<(int, int)> stories_opened = new HashSet<(int, int)>();
			/// <summary>The records' best class, private and hit-ranking places seen (myroom/info keeps the best; 0 none yet),
			/// and the battles won (battle/end).</summary>
			public int best_class_rank, best_private_rank, best_record_rank, battles_won;
			/// <summary>The launcher's class-room and shop badges (myroom/info; none today).</summary>
			public bool class_badge, shop_badge;
			/// <summary>The battle's helper (deck/decide): the classmate (by friend code, "" none) whose card, an arcana id of
			/// theirs, comes to help. The event battle a won battle leads to (battle/end): its enemy's arcana id (0 none) and the
			/// rewards its win puts in the present box, each as a present's type, id and quantity (RoutesRoom).</summary>
			public string helper_friend_id = "";
			public int helper_arcana_id, event_battle_arcana_id;
			public List<(int type, int id, int quantity)> event_battle_rewards = new List<(int type, int id, int quantity)>();
			/// <summary>The great arcanas captured, by arcana id (login's user_big_arcana; their cards among arcana, RoutesGreatArcana).</summary>
			public List<int> big_arcana = new List<int>();
		}

		/// <summary>The seconds one PP takes to come back.</summary>
		public const int OnePpRecoveryTime = 300;

		/// <summary>Accounts by UUID (the install id the device signs in with); a takeover links a second UUID.</summary>
		public Dictionary<string, Player> players { get; } = new Dictionary<string, Player>();
		/// <summary>The account of requests without a known session.</summary>
		public Player guest { get; } = new Player();

		uint next_user_id_ = 100001;
		/// <summary>The device (UUID) each session signed in from (native/session).</summary>
		readonly Dictionary<string, string> session_uuid_ = new Dictionary<string, string>();

		/// <summary>The account of the device that made the session (null: none yet).</summary>
		public Player PlayerOf(string session_id)
		{
			lock (players) return session_id != null && session_uuid_.TryGetValue(session_id, out string uuid) && players.TryGetValue(uuid, out Player p) ? p : null;
		}

		public Player PlayerOf(JsonObject q) { return PlayerOf((string)q["sessionId"]); }

		/// <summary>The account a request comes from: its session's, else the default account.</summary>
		public Player AccountOf(string session_id) { return PlayerOf(session_id) ?? guest; }

		Player AccountOf(JsonObject q) { return AccountOf((string)q["sessionId"]); }

		/// <summary>A new account for the device (its friend code 10 digits from the user id).</summary>
		public Player CreatePlayer(string uuid)
		{
			lock (players)
			{
				var p = new Player { user_id = next_user_id_++ };
				p.friend_id = (3000000000u + p.user_id).ToString();
				players[uuid] = p;
				return p;
			}
		}

		/// <summary>Takes a price from the wallet: amethyst (buy type 1) from the free first, then the paid; else gold.
		/// False when it is not there.</summary>
		static bool Pay(Player user, int buy_type, int amethyst, int gold)
		{
			if (buy_type == 1)
			{
				if (user.amethyst + user.free_amethyst < amethyst) return false;
				int from_free = Math.Min(user.free_amethyst, amethyst);
				user.free_amethyst -= from_free;
				user.amethyst -= amethyst - from_free;
				return true;
			}
			if (user.gold < gold) return false;
			user.gold -= gold;
			return true;
		}
	}
}
