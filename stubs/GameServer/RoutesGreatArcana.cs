// Stand-in for the game server's great arcana (大アルカナ, battle type 2): the class's great arcana as the server
// keeps it (its arcana id, whose row of the master data it plays by, its HP and max HP, its turn limit, who found and
// who beat it), set before the login; my room (myroom/info's bigArcana), the class (class/info's schedule, the class
// log) and the battle's answers read it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static System.Math;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The class's great arcana: its arcana id (a major card of the master data, its row in arcana_rows), its HP
		/// left and max HP, the turns a battle against it lasts before it withdraws, the end of its appearance (unix seconds),
		/// and the user ids of who found it and who beat it (0 none).</summary>
		public class GreatArcana
		{
			public int arcana_id = 901, hp = 300, max_hp = 300, turns = 5;
			public long appear_end = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400;
			public int found_by, ko_by;
		}

		/// <summary>A line of the class log about the great arcana: who, and what came of it (ClassRankingLogItem's types:
		/// 1 the class member fell, 2 damage dealt, 3 captured, 4 it withdrew).</summary>
		public class GreatArcanaLog
		{
			public int user_id, level, type, damage;
			public string name;
			public DateTime time = DateTime.Now;
		}

		/// <summary>The great arcana the class faces (null: none has appeared).</summary>
		public GreatArcana great_arcana;
		/// <summary>The class log's lines about the great arcana, latest last.</summary>
		public readonly List<GreatArcanaLog> great_arcana_log = new List<GreatArcanaLog>();

		/// <summary>The draws of the great arcana's battles: the first strike, which of the party it strikes.</summary>
		public Random great_arcana_random = new Random();

		/// <summary>A battle against the great arcana: the party's cards (the deck's, a helper swapped in), the rounds played
		/// (the last as it was sent), and those worked out ahead (the next is played at the next battle/end, the two after it
		/// are its prophecy), each with the HP it leaves; the first strike drawn (0 none, 1 the party's, 2 the great arcana's:
		/// the first round, which is no turn of its limit, has only that side act).</summary>
		sealed class GreatArcanaFight
		{
			public int played, damage, prior;
			public List<BattleArcana> party;
			public JsonObject last;
			public List<(JsonObject stack, int enemy_hp, int[] party_hp)> ahead = new List<(JsonObject, int, int[])>();
			public int enemy_hp;
			public int[] party_hp;
		}

		readonly Dictionary<BattleInPlay, GreatArcanaFight> great_fights_ = new Dictionary<BattleInPlay, GreatArcanaFight>();

		/// <summary>Whether battle/start faces the great arcana: it stands, and a plain battle is asked (no prophecy's, story's,
		/// event's or reserved one).</summary>
		bool GreatArcanaFaced(JsonObject d)
		{
			return great_arcana != null && great_arcana.hp > 0 && !d.ContainsKey("storyId") && new[] { "predictId", "eventFlag", "savedBattleId", "battleId" }.All(k => BattleInt(d, k) <= 0);
		}

		/// <summary>The rounds worked out ahead until count are: each round every one standing acts in the order of speed (the
		/// party first on a tie), the party's cards striking the great arcana, the great arcana one of the party it draws, each
		/// hit its power less the defence, at least 1 (the CDN's SimulateFunction.lua); the round ends when a side falls. A first
		/// strike is the first round, of its side alone.</summary>
		void GreatArcanaAhead(Player account, BattleInPlay battle, GreatArcanaFight fight, int count)
		{
			ArcanaRow row = ArcanaRowOf(battle.arcana_id);
			List<BattleArcana> party = fight.party;
			while (fight.ahead.Count < count)
			{
				int enemy_hp = fight.ahead.Count > 0 ? fight.ahead[fight.ahead.Count - 1].enemy_hp : fight.enemy_hp;
				int[] hp = (int[])(fight.ahead.Count > 0 ? fight.ahead[fight.ahead.Count - 1].party_hp : fight.party_hp).Clone();
				var actions = new JsonArray();
				JsonObject Hit(int actor, int target, int damage) => new JsonObject
				{
					["id"] = actor, ["receive_skill_type"] = new JsonArray(), ["is_rollback"] = 0,
					["skills"] = new JsonArray(new JsonObject { ["id"] = actor, ["use_special_skill"] = 0, ["actions"] = new JsonArray(new JsonObject { ["skill_id"] = AttackSkill,
						["reactions"] = new JsonArray(new JsonObject { ["id"] = target, ["fix_damage"] = damage, ["buff_only_hit"] = 0, ["avoid"] = 0, ["critical"] = 0, ["add_skill_point"] = 0,
							["r_receive_skills"] = new JsonArray(), ["guard_atatus"] = 0, ["barrier_damage"] = 0, ["barriar_hp"] = 0 }) }) }),
				};
				int first = fight.played + fight.ahead.Count == 0 ? fight.prior : 0;
				var order = Enumerable.Range(0, party.Count).Select(i => (id: i, speed: party[i].speed)).Append((id: Enemy, speed: row.agi)).OrderByDescending(a => a.speed).Select(a => a.id)
					.Where(id => first == 0 || (id == Enemy) == (first == 2));
				foreach (int actor in order)
				{
					if (enemy_hp == 0 || hp.All(h => h == 0)) break;
					if (actor == Enemy)
					{
						int[] standing = Enumerable.Range(0, hp.Length).Where(i => hp[i] > 0).ToArray();
						int target = standing[great_arcana_random.Next(standing.Length)], damage = Max(1, row.pow - party[target].def);
						hp[target] = Max(0, hp[target] - damage);
						actions.Add(Hit(Enemy, target, damage));
					}
					else if (hp[actor] > 0)
					{
						int damage = Max(1, party[actor].pow - row.def);
						enemy_hp = Max(0, enemy_hp - damage);
						actions.Add(Hit(actor, Enemy, damage));
					}
				}
				var param = new JsonArray(Enumerable.Range(0, hp.Length).Select(i => (JsonNode)new JsonObject { ["battle_id"] = i, ["current_hp"] = hp[i], ["temp_hp_"] = hp[i], ["max_hp_"] = party[i].hp })
					.Append(new JsonObject { ["battle_id"] = Enemy, ["current_hp"] = enemy_hp, ["temp_hp_"] = enemy_hp, ["max_hp_"] = battle.max_hp }).ToArray());
				fight.ahead.Add((new JsonObject { ["action_stack"] = actions, ["end_stack"] = new JsonArray(), ["param_stack"] = param }, enemy_hp, hp));
			}
		}

		/// <summary>The enemy's battle id in the rounds (the party's are 0 to 3).</summary>
		const int Enemy = 4;

		/// <summary>The rounds as rv2 sends them (BattleResponseV2).</summary>
		static JsonObject GreatArcanaRv2(IEnumerable<JsonObject> rounds, int prior = 0)
		{
			return new JsonObject
			{
				["add_mp"] = 0, ["all_stack"] = new JsonArray(rounds.Select(r => r.DeepClone()).ToArray()), ["autoProphecy"] = 0, ["autoProphecyProbability"] = 0,
				["startArousal"] = 0, ["preemptiveAttack"] = prior, ["prophecyCount"] = 0, ["isUseSkill"] = false, ["battlePlayerCount"] = 1,
			};
		}

		/// <summary>deck/decide against the great arcana: its fight starts from the party's and its HP, a first strike drawn by
		/// the client's rule for the other battles (BattleSimulate.SetPrior: the party's at (200 + 4 x the level table's
		/// protection) in 10000, the great arcana's at 200 in 10000, none when both come), and its rv2 holds the first two
		/// rounds (the prophecy) and the first strike. Null for another battle.</summary>
		JsonObject GreatArcanaDeck(Player account)
		{
			BattleInPlay battle = account.battle;
			if (battle == null || battle.type != 2) return null;
			List<BattleArcana> party = account.deck.Select(id => account.arcana[id]).ToList();
			bool party_first = 200 + level_protection * 4 > great_arcana_random.Next(10000), its_first = 200 > great_arcana_random.Next(10000);
			var fight = great_fights_[battle] = new GreatArcanaFight { enemy_hp = battle.hp, party = party, party_hp = party.Select(a => a.hp).ToArray(),
				prior = party_first == its_first ? 0 : party_first ? 1 : 2 };
			GreatArcanaAhead(account, battle, fight, 2);
			return GreatArcanaRv2(fight.ahead.Take(2).Select(t => t.stack), fight.prior);
		}

		/// <summary>battle/end's round against the great arcana (a v2 post, pv2, naming its battle as bigArcanaBattleId): the next round worked out is played (its HP
		/// kept, the class's great arcana's too) and sent with the two after it, with the HP it leaves (arcana). The server decides the end in that answer:
		/// won when its HP reaches 0 (winFlag 1, giveaway, the deck's experience, the great arcana held among the account's
		/// major arcana), lost when the party falls, withdrawn at the turn limit (giveaway with its HP left); the class log
		/// records it. Null for another battle.</summary>
		JsonObject GreatArcanaRound(JsonObject q, Player account)
		{
			BattleInPlay battle = account.battles.GetValueOrDefault(BattleInt(Data(q), "bigArcanaBattleId"));
			if (battle == null || battle.type != 2 || !(Data(q)["pv2"] is JsonObject) || !great_fights_.TryGetValue(battle, out GreatArcanaFight fight)) return null;
			var answer = new JsonObject { ["token"] = "", ["classmate"] = "", ["classmateDamage"] = 0, ["winFlag"] = 0, ["timeBonus"] = 0, ["skillItem"] = SkillItems(q) };
			int limit = great_arcana.turns + (fight.prior > 0 ? 1 : 0);
			if (fight.played > 0 && (fight.enemy_hp == 0 || fight.party_hp.All(h => h == 0) || fight.played >= limit)) return answer;
			GreatArcanaAhead(account, battle, fight, 3);
			answer["rv2"] = GreatArcanaRv2(fight.ahead.Take(3).Select(t => t.stack));
			var round = fight.ahead[0];
			fight.ahead.RemoveAt(0);
			fight.last = round.stack;
			fight.damage += fight.enemy_hp - round.enemy_hp;
			fight.played++;
			(fight.enemy_hp, fight.party_hp) = (round.enemy_hp, round.party_hp);
			battle.hp = great_arcana.hp = round.enemy_hp;
			answer["arcana"] = new JsonObject { ["arcanaId"] = battle.arcana_id, ["hp"] = round.enemy_hp, ["maxHp"] = battle.max_hp };
			bool won = round.enemy_hp == 0, lost = !won && round.party_hp.All(h => h == 0), withdrawn = !won && !lost && fight.played >= limit;
			if (!won && !lost && !withdrawn) return answer;
			great_arcana_log.Add(new GreatArcanaLog { user_id = (int)account.user_id, name = account.name, level = account.level, type = won ? 3 : lost ? 1 : 4, damage = fight.damage });
			answer["giveaway"] = new JsonObject { ["amethyst"] = 0, ["totalDamage"] = fight.damage, ["contributionRate"] = 0, ["discoveryPoint"] = 0, ["subjugationPoint"] = 0, ["activebattleBonus"] = 0 };
			if (won)
			{
				answer["winFlag"] = 1;
				great_arcana.ko_by = (int)account.user_id;
				account.battles_won++;
				battle.captured = true;
				// Captured: a card of the account's (a new one, or mixed into the one held, as Give does), its new mark set.
				Give(account, battle.arcana_id);
				account.arcana[battle.arcana_id].big_new = 1;
				account.big_arcana.Add(battle.arcana_id);
				var result = new JsonArray();
				foreach (int id in account.deck) { account.arcana[id].exp += 10; result.Add(new JsonObject { ["arcanaId"] = id, ["exp"] = account.arcana[id].exp }); }
				answer["battleResult"] = result;
			}
			return answer;
		}

		void RoutesGreatArcana()
		{
			// The prophecy the client asks for when the helper is swapped in (pv2's helpArcanaDeckPos, the slot it takes): the
			// account's helper card (its master row's stats, as the client makes it) stands in that slot at full HP, and the
			// rounds ahead are worked out again from there; sent as battle/end sends them, the round played first, then the two
			// to come (its prophecy), none played.
			Route("battle/getProphecy", q =>
			{
				Player account = AccountOf(q);
				BattleInPlay battle = account.battles.GetValueOrDefault(BattleInt(Data(q), "bigArcanaBattleId"));
				if (battle == null || !great_fights_.TryGetValue(battle, out GreatArcanaFight fight)) return new JsonObject { ["code"] = 30002 };
				if (Data(q)["pv2"] is JsonObject pv2 && pv2["helpArcanaDeckPos"] is JsonValue v && v.TryGetValue(out int slot) && slot >= 0 && slot < fight.party.Count)
				{
					ArcanaRow row = ArcanaRowOf(account.helper_arcana_id);
					fight.party[slot] = new BattleArcana { arcana_id = account.helper_arcana_id, hp = row.hp, pow = row.pow, def = row.def, beauty = row.beauty, speed = row.agi };
					fight.party_hp[slot] = row.hp;
					fight.ahead.Clear();
				}
				GreatArcanaAhead(account, battle, fight, 2);
				var rounds = fight.ahead.Take(2).Select(t => t.stack);
				return new JsonObject { ["token"] = "", ["rv2"] = GreatArcanaRv2(fight.last == null ? rounds : rounds.Prepend(fight.last)), ["skillItem"] = SkillItems(q) };
			});
		}

		/// <summary>login's user_big_arcana: the great arcanas the account captured, with their new mark.</summary>
		JsonArray BigArcanaHeld(Player account)
		{
			return new JsonArray(account.big_arcana.Select(id => (JsonNode)new JsonObject { ["arcanaId"] = id, ["isNew"] = account.arcana[id].big_new }).ToArray());
		}

		/// <summary>myroom/info's bigArcana: the great arcana's name, id, HP left (0: beaten) and the end of its appearance.</summary>
		JsonNode GreatArcanaInfo()
		{
			if (great_arcana == null) return null;
			return new JsonObject
			{
				["name"] = "arcana" + great_arcana.arcana_id, ["id"] = great_arcana.arcana_id, ["hp"] = great_arcana.hp,
				["appearTimeEnd"] = DateTimeOffset.FromUnixTimeSeconds(great_arcana.appear_end).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
			};
		}

		/// <summary>class/info's schedule of the great arcana: in battle while it stands, who found it and who beat it (-1 none).</summary>
		void GreatArcanaSchedule(JsonObject schedule)
		{
			if (great_arcana == null) return;
			schedule["nowBattle"] = great_arcana.hp > 0;
			schedule["foundUserId"] = great_arcana.found_by > 0 ? great_arcana.found_by : -1;
			schedule["koUserId"] = great_arcana.ko_by > 0 ? great_arcana.ko_by : -1;
		}

		/// <summary>The class log's lines about the great arcana, latest first, as class/classRankingLog sends them.</summary>
		IEnumerable<JsonNode> GreatArcanaLogs()
		{
			return Enumerable.Reverse(great_arcana_log).Select(l => (JsonNode)new JsonObject
			{
				["userName"] = l.name, ["arcanaName"] = "arcana" + great_arcana?.arcana_id, ["level"] = l.level, ["result"] = new JsonObject { ["type"] = l.type, ["damage"] = l.damage },
				["actionTime"] = l.time.ToString("yyyy-MM-dd HH:mm"), ["userId"] = l.user_id,
			});
		}
	}
}
