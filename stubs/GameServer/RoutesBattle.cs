// Stand-in for the game server's battle endpoints (battle/*, deck/*, savedBattle/*, arcana/*): it plays with the
// account's arcanas (Player.arcana, Accounts.cs) and keeps its battle in play and reserved (saved) battles there,
// and answers in the shapes of the client's response classes (src/API/BattleStart.cs, DeckSelectAPI.cs,
// DeckDecision.cs, BattleTurn.cs, FriendInformation.cs).
// Minor battles are fought by the client's own simulation; the server only keeps score: the deck, the enemy's HP
// and capture rate, experience for the deck and the captured arcana at the end (which the capture roulette shows). The
// deck decision brings the account's helper (a classmate's card); a won battle's end the account's event battle (type 5),
// whose own won end pays its rewards into the present box (RoutesRoom.cs).
// Continues and all-dead saves are paid from the account's wallet (Accounts.cs). The answers list the skill items the
// account bought (RoutesShop.cs); battle/end and an all-dead save take off those they report used.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>An arcana of the player (the account's cards, Player.arcana) or an enemy: its master id, its rank
		/// (1-based, as the server sends it), the stats the server sends, and the cards mixed into it.</summary>
		public class BattleArcana
		{
			public int arcana_id, exp, evp, hp, pow, def, beauty, speed, disp_rank, is_new, is_evolve, big_new;
			public int rank = 1, mixed;
			/// <summary>When its rest ends (the deck selection sends the seconds left; arcana/restRecover ends it).</summary>
			public DateTime rest_end;
			/// <summary>1: this week's evolution is on it (the deck selection marks it).</summary>
			public int week_flag;
		}

		/// <summary>A battle started or reserved: its id, the enemy and what is left of it.</summary>
		public class BattleInPlay
		{
			public int id, arcana_id, type, hp, max_hp, pow, def, capture_rate, upside_down;
			/// <summary>At its end: whether the enemy was captured, and whether the player already had it (a mix).</summary>
			public bool captured, mixed;
			/// <summary>The player's card the capture went into (Give).</summary>
			public BattleArcana got;
			public string saved_date = "";
			/// <summary>Saved by an all-dead save (savedBattle/saveAllDead): the battle/end that follows it leaves it saved.</summary>
			public bool all_dead_saved;
		}

		/// <summary>The enemy a new battle sets against the player (an arcana of the master data): a plain battle's is a minor
		/// card ("通常 (小アルカナ)", BattleType.Minor), wands 4 rank 1 unless set.</summary>
		public int battle_enemy_arcana_id = 28;
		/// <summary>The next enemy's capture rate (100 or more: a sure capture) and its reversed flag (1: reversed).</summary>
		public int battle_enemy_capture_rate = 30, battle_enemy_upside_down;
		/// <summary>The PP a new battle from my room costs (MyRoomBattleMenu's Arcana_Search_PP_); short of it battle/start answers 30014.</summary>
		public const int BattlePp = 8;
		/// <summary>The amethyst a resting card's heal costs (BATTLE_TEXT_27); short of it arcana/restRecover answers 20006.</summary>
		public const int RestRecoverCost = 30;
		int next_battle_id_ = 1;

		void RoutesBattle()
		{
			Route("battle/start", q =>
			{
				JsonObject d = Data(q);
				Player account = AccountOf(q);
				// A reserved battle (savedBattleId) or a battle fought again (battleId) comes back as it was left.
				int saved = BattleInt(d, "savedBattleId"), again = BattleInt(d, "battleId");
				BattleInPlay battle = account.battle = saved > 0 ? account.saved_battles.FirstOrDefault(b => b.id == saved) : account.battles.GetValueOrDefault(again);
				if (saved > 0 && battle == null) return new JsonObject { ["code"] = 30002 };
				// One taken from the reserved list is a battle of the list ("バトルリスト", BattleType.Free).
				if (saved > 0) battle.type = 3;
				if (battle == null)
				{
					// A prophecy's battle (predictId) is against its enemy, the event's (eventFlag, battle/eventBattleStart) against
					// its arcana, with its master row's HP, power and defence; the next enemy's capture rate and reversed flag.
					int? prophecy_enemy = ProphecyEnemyArcana(BattleInt(d, "predictId")), event_enemy = BattleInt(d, "eventFlag") is int e && e > 0 ? e : null;
					int enemy = prophecy_enemy ?? event_enemy ?? battle_enemy_arcana_id;
					// A plain battle from my room (no prophecy, event or story) costs its PP.
					if (prophecy_enemy == null && event_enemy == null && !d.ContainsKey("storyId"))
					{
						if (account.pp < BattlePp) return new JsonObject { ["code"] = 30014 };
						account.pp -= BattlePp;
					}
					// The class's great arcana standing, a plain battle is against it (type 2), with the HP it has left.
					bool great = GreatArcanaFaced(d);
					enemy = great ? great_arcana.arcana_id : enemy;
					ArcanaRow row = ArcanaRowOf(enemy);
					battle = account.battle = new BattleInPlay { id = next_battle_id_++, arcana_id = enemy, type = d.ContainsKey("storyId") ? 4 : 1, hp = row.hp, max_hp = row.hp, pow = row.pow, def = row.def,
						capture_rate = battle_enemy_capture_rate, upside_down = battle_enemy_upside_down };
					if (great) (battle.type, battle.hp, battle.max_hp) = (2, great_arcana.hp, great_arcana.max_hp);
					account.battles[battle.id] = battle;
				}
				ArcanaRow enemy_row = ArcanaRowOf(battle.arcana_id);
				return new JsonObject
				{
					["arcana"] = new JsonObject
					{
						["arcanaId"] = battle.arcana_id, ["id"] = battle.id, ["type"] = battle.type, ["hp"] = battle.hp, ["maxHp"] = battle.max_hp,
						["pow"] = battle.pow, ["def"] = battle.def, ["beauty"] = enemy_row.beauty, ["speed"] = enemy_row.agi, ["totalEval"] = EnemyEval(battle), ["upsideDownFlag"] = battle.upside_down,
						["captureRate"] = battle.capture_rate, ["skills"] = new JsonArray(), ["actionCount"] = enemy_row.action_count, ["lv"] = 1, ["lvMax"] = 15, ["isMasterMode"] = false,
					},
					["user_info"] = new JsonObject { ["pp"] = AccountOf(q).pp, ["maxPp"] = AccountOf(q).max_pp, ["ppRecoveryTime"] = AccountOf(q).PpRecoveryTime(), ["onePpRecoveryTime"] = OnePpRecoveryTime },
					["message"] = "",
					["barrier"] = new JsonObject { ["id"] = 0, ["name"] = "", ["hp"] = 0, ["maxHp"] = 0 },
					["majorTurn"] = battle.type == 2 ? great_arcana.turns : 0,
					["token"] = "",
					["playerSkills"] = new JsonArray(),
					["discovery"] = 0,
					["isOverSavedBattleMaxNum"] = account.saved_battles.Count >= 10 ? 1 : 0,
					["skillItem"] = SkillItems(q),
				};
			});
			Route("deck/selection", q =>
			{
				var self = new JsonArray();
				foreach (BattleArcana a in AccountOf(q).arcana.Values) self.Add(ArcanaJson(a));
				// The best deck: the four strongest arcanas by their rating (Eval); the just one (recommended) the four whose
				// total rating is the least that reaches the enemy's, the best where none does.
				var best = new JsonArray();
				var recommend = new JsonArray();
				List<BattleArcana> strongest = AccountOf(q).arcana.Values.OrderByDescending(Eval).Take(4).ToList();
				foreach (BattleArcana a in strongest) best.Add(ArcanaJson(a));
				BattleInPlay battle = AccountOf(q).battle;
				foreach (BattleArcana a in (battle == null ? null : JustDeck(AccountOf(q).arcana.Values.ToList(), EnemyEval(battle))) ?? strongest) recommend.Add(ArcanaJson(a));
				return new JsonObject
				{
					["deck"] = new JsonObject { ["best"] = best, ["help"] = new JsonArray(), ["recommend"] = recommend, ["self"] = self },
					["restBeginnerCnt"] = AccountOf(q).rest_beginner_cnt,
				};
			});
			Route("deck/decide", q =>
			{
				List<int> deck = AccountOf(q).deck;
				deck.Clear();
				if (Data(q)["arcanaId"] is JsonArray ids) foreach (JsonNode id in ids) deck.Add((int)id);
				if (deck.Count == 0 || deck.Exists(id => !AccountOf(q).arcana.ContainsKey(id))) return new JsonObject { ["code"] = 30003 };
				// The account's helper: the classmate's card, with the classmate as the social routes show them (their title the
				// first slot's, a friend of the player's or not).
				var help = new JsonObject();
				if (Classmate(AccountOf(q).helper_friend_id) is SocialPlayer friend)
				{
					help["help"] = new JsonObject { ["arcanaId"] = AccountOf(q).helper_arcana_id, ["exp"] = 0 };
					help["friendData"] = new JsonObject { ["friendId"] = friend.friend_id, ["name"] = friend.name, ["degree"] = TitleName(1), ["level"] = friend.level,
						["connection"] = Social(q).friends.Contains(friend.friend_id) ? 1 : 0, ["sex"] = friend.sex, ["iconSrc"] = "" };
				}
				return new JsonObject { ["deck"] = help, ["battlePlayerCount"] = 1, ["rv2"] = GreatArcanaDeck(AccountOf(q)) };
			});
			Route("battle/end", q =>
			{
				JsonObject d = Data(q);
				Player account = AccountOf(q);
				if (GreatArcanaRound(q, account) is JsonObject round) return round;
				BattleInPlay battle = account.battles.GetValueOrDefault(BattleInt(d, "id"));
				if (battle == null) return new JsonObject { ["code"] = 30002 };
				SkillItems(q);	// the skill items it reports used are taken off
				int damage = BattleInt(d, "damage");
				battle.hp = Math.Max(0, battle.hp - Math.Max(0, damage));
				Dictionary<int, BattleArcana> battle_arcanas = account.arcana;
				var answer = new JsonObject { ["token"] = "", ["classmate"] = "", ["classmateDamage"] = 0, ["winFlag"] = 0, ["timeBonus"] = 0, ["gold"] = 0, ["returnGold"] = 0 };
				// A battle left (escapedFlag, also after the party fell) or lost (winFlag 0) ends with nothing won, and its saved
				// copy is gone unless an all-dead save was just paid for; a won one sends winFlag 1, or none (a minor battle's -1).
				bool won = BattleInt(d, "escapedFlag") == 0 && (d["winFlag"] == null || BattleInt(d, "winFlag") > 0), all_dead_saved = battle.all_dead_saved;
				battle.all_dead_saved = false;
				if (BattleInt(d, "endFlag") > 0 && !won) account.saved_battles.RemoveAll(b => b.id == battle.id && !all_dead_saved);
				else if (BattleInt(d, "endFlag") > 0)
				{
					// The battle is over: the deck gains experience, the enemy is captured at its capture rate, and a
					// reserved copy of it is gone.
					account.battles_won++;
					var result = new JsonArray();
					foreach (int id in account.deck) { battle_arcanas[id].exp += 10; result.Add(new JsonObject { ["arcanaId"] = id, ["exp"] = battle_arcanas[id].exp }); }
					answer["battleResult"] = result;
					if (battle.type == 5)
					{
						// The event battle won: no capture; its rewards go into the present box, listed as the client names them.
						foreach (var (type, id, quantity) in account.event_battle_rewards) ToPresentBox(account, type, id, quantity);
						answer["presentList"] = List(account.event_battle_rewards.Select(r => (JsonNode)Present(r.type, r.id, r.quantity, RewardName(r.type, r.id) + " ×" + r.quantity)));
						return answer;
					}
					if (account.event_battle_arcana_id > 0) answer["eventBattle"] = EventBattle(account);
					bool captured = battle.captured = new Random(battle.id).Next(100) < battle.capture_rate;
					if (captured)
					{
						// A new card (with its master row's stats) or one held already mixed into it, as a summoned or presented one is (Give).
						BattleArcana held = Give(account, battle.arcana_id), got = battle.got = held ?? battle_arcanas[battle.arcana_id];
						battle.mixed = held != null;
						answer["arcana"] = ArcanaJson(got);
					}
					answer["winFlag"] = captured ? 1 : 0;
					account.saved_battles.RemoveAll(b => b.id == battle.id);
				}
				return answer;
			});
			Route("battle/arcanaGetRoulette", q =>
			{
				// The capture roulette stops on what the battle's end decided: the enemy got, mixed into the one owned.
				if (!AccountOf(q).battles.TryGetValue(BattleInt(Data(q), "battleId"), out BattleInPlay battle)) return new JsonObject { ["code"] = 30002 };
				var answer = new JsonObject { ["captureResult"] = battle.captured ? 1 : 0 };
				if (battle.captured)
				{
					BattleArcana a = battle.got;
					var (suit, number, rank) = CardOf(a.arcana_id);
					var got = new JsonObject { ["id"] = a.arcana_id, ["exp"] = a.exp, ["evp"] = a.evp, ["rank"] = rank, ["suitId"] = suit, ["number"] = number, ["lv"] = 1, ["isEvolve"] = a.is_evolve, ["allDispRank"] = "" };
					answer["getArcanaData"] = got;
					if (battle.mixed) answer["mixedArcanaData"] = got.DeepClone();
				}
				return answer;
			});
			Route("battle/continue", q =>
			{
				// A continue costs 100 amethyst; the client keeps the amethyst it is sent as its whole (paid and free).
				Player account = AccountOf(q);
				if (!Pay(account, 1, 100, 0)) return new JsonObject { ["code"] = 30000 };
				return new JsonObject { ["battleResponse"] = new JsonObject { ["amethyst"] = account.amethyst + account.free_amethyst, ["freeAmethyst"] = 0, ["gold"] = account.gold }, ["skillItem"] = SkillItems(q) };
			});
			Route("arcana/restRecover", q =>
			{
				// A resting card healed for amethyst: its rest ends.
				int id = BattleInt(Data(q), "arcanaId");
				if (!AccountOf(q).arcana.TryGetValue(id, out BattleArcana a)) return new JsonObject { ["code"] = 30003 };
				if (!Pay(AccountOf(q), 1, RestRecoverCost, 0)) return new JsonObject { ["code"] = 20006 };
				a.rest_end = default;
				return new JsonObject { ["arcanaRest"] = ArcanaJson(a) };
			});
			Route("savedBattle/list", q =>
			{
				var list = new JsonArray();
				foreach (BattleInPlay b in AccountOf(q).saved_battles)
				{
					var (suit, number, rank) = CardOf(b.arcana_id);
					list.Add(new JsonObject { ["arcanaId"] = b.arcana_id, ["hp"] = b.hp, ["id"] = b.id, ["number"] = number, ["rank"] = rank,
						["suit"] = suit, ["captureRate"] = b.capture_rate, ["savedDate"] = b.saved_date, ["upsideDownFlag"] = b.upside_down });
				}
				// None reserved: no list at all, as the client reads it (ReserveBattle.OpenList shows its notice).
				return list.Count == 0 ? new JsonObject() : new JsonObject { ["savedBattle"] = list };
			});
			Route("savedBattle/save", q =>
			{
				int id = BattleInt(Data(q), "id");
				Player account = AccountOf(q);
				if (!account.battles.TryGetValue(id, out BattleInPlay battle)) return new JsonObject { ["code"] = 30002 };
				// A resumed battle left again is saved again: it keeps its place in the list, with the new date.
				battle.saved_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				if (!account.saved_battles.Contains(battle)) account.saved_battles.Add(battle);
				return new JsonObject { ["savedBattle"] = SmallArcanas(account) };
			});
			Route("savedBattle/delete", q =>
			{
				AccountOf(q).saved_battles.RemoveAll(b => b.id == BattleInt(Data(q), "id"));
				return new JsonObject();
			});
			Route("savedBattle/saveAllDead", q =>
			{
				int id = BattleInt(Data(q), "id");
				Player account = AccountOf(q);
				if (!account.battles.TryGetValue(id, out BattleInPlay battle)) return new JsonObject { ["code"] = 30002 };
				if (!Pay(account, 1, 300, 0)) return new JsonObject { ["code"] = 30000 };
				if (!account.saved_battles.Exists(b => b.id == id)) account.saved_battles.Add(battle);
				// Listed with its date as savedBattle/save lists one (the list's button reads it), and kept through the battle/end that follows.
				battle.saved_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				battle.all_dead_saved = true;
				return new JsonObject { ["savedBattle"] = SmallArcanas(account), ["battleSaveAllDeadResponse"] = new JsonObject { ["amethyst"] = account.amethyst + account.free_amethyst }, ["skillItem"] = SkillItems(q) };
			});
			Route("arcana/dispLock", q => ArcanaFlag(q, a => a.disp_rank = BattleInt(Data(q), "dispRank")));
			Route("arcana/clearNewEvolve", q => ArcanaFlag(q, a => { a.is_new = 0; a.is_evolve = 0; }));
			Route("arcana/clearBigNew", q => ArcanaFlag(q, a => a.big_new = 0));
		}

		/// <summary>The event battle a won battle leads to (the account's event_battle_arcana_id), started as battle/start starts
		/// one (type 5, its enemy's master row's figures), as battle/end's eventBattle sends it.</summary>
		JsonObject EventBattle(Player account)
		{
			ArcanaRow row = ArcanaRowOf(account.event_battle_arcana_id);
			var battle = account.battle = new BattleInPlay { id = next_battle_id_++, arcana_id = account.event_battle_arcana_id, type = 5, hp = row.hp, max_hp = row.hp, pow = row.pow, def = row.def };
			account.battles[battle.id] = battle;
			var (suit, number, rank) = CardOf(battle.arcana_id);
			return new JsonObject
			{
				["arcana"] = new JsonObject
				{
					["id"] = battle.id, ["arcanaId"] = battle.arcana_id, ["suit"] = suit, ["number"] = number, ["rank"] = rank, ["type"] = battle.type, ["name"] = "", ["upsideDownFlag"] = 0,
					["captureRate"] = 0, ["maxHp"] = battle.max_hp, ["pow"] = battle.pow, ["def"] = battle.def, ["speed"] = row.agi, ["beauty"] = row.beauty,
					["actionCount"] = row.action_count, ["skills"] = new JsonArray(), ["totalEval"] = EnemyEval(battle),
				},
				["user_info"] = new JsonObject { ["pp"] = account.pp, ["maxPp"] = account.max_pp, ["ppRecoveryTime"] = account.PpRecoveryTime(), ["onePpRecoveryTime"] = OnePpRecoveryTime },
			};
		}

		JsonObject ArcanaFlag(JsonObject q, Action<BattleArcana> change)
		{
			int id = BattleInt(Data(q), "arcanaId");
			if (!AccountOf(q).arcana.TryGetValue(id, out BattleArcana a)) return new JsonObject { ["code"] = 30003, ["ret"] = false };
			change(a);
			return new JsonObject { ["ret"] = true };
		}

		static JsonObject SmallArcanas(Player account)
		{
			var small = new JsonArray();
			foreach (BattleInPlay b in account.saved_battles) small.Add(new JsonObject { ["iconId"] = b.arcana_id, ["capturePercent"] = b.capture_rate, ["savedAt"] = 0 });
			return new JsonObject { ["smallArcanas"] = small };
		}

		/// <summary>The account's skill items as the battle's answers send them (the shop's item and its skill), less those the
		/// request reports used (skillItemData: id, use).</summary>
		JsonArray SkillItems(JsonObject q)
		{
			Dictionary<int, int> held = ShopUserOf(q).skill_items;
			foreach (JsonNode used in Data(q)["skillItemData"] as JsonArray ?? new JsonArray())
			{
				int id = BattleInt(used.AsObject(), "id");
				if (held.ContainsKey(id)) held[id] = Math.Max(0, held[id] - BattleInt(used.AsObject(), "use"));
			}
			return List(held.Select(p => (JsonNode)new JsonObject { ["itemId"] = p.Key, ["quantity"] = p.Value, ["skillId"] = ShopSkills.First(s => s.id == p.Key).skill }));
		}

		/// <summary>A held arcana as the answers send it, its suit, number and rank by its id (CardOf).</summary>
		JsonObject ArcanaJson(BattleArcana a)
		{
			var (suit, number, rank) = CardOf(a.arcana_id);
			return new JsonObject
			{
				["arcanaId"] = a.arcana_id, ["rank"] = rank, ["level"] = 1, ["exp"] = a.exp, ["evp"] = a.evp, ["suitId"] = suit, ["number"] = number, ["newFlag"] = a.is_new,
				["isNew"] = a.is_new, ["isEvolve"] = a.is_evolve, ["dispRank"] = a.disp_rank, ["allDispRank"] = "",
				["hp"] = a.hp, ["pow"] = a.pow, ["def"] = a.def, ["beauty"] = a.beauty, ["speed"] = a.speed, ["evalPoint"] = Eval(a), ["restTime"] = (int)Math.Max(0, Math.Ceiling((a.rest_end - DateTime.Now).TotalSeconds)), ["restFlag"] = 0, ["restRecoverTime"] = 0, ["totalEval"] = Eval(a), ["weekFlag"] = a.week_flag,
			};
		}

		/// <summary>A card's rating (evalPoint): its summed stats; an enemy's (totalEval) that of the stats battle/start sends.</summary>
		static int Eval(BattleArcana a) { return a.hp + a.pow + a.def + a.beauty + a.speed; }
		int EnemyEval(BattleInPlay b) { ArcanaRow row = ArcanaRowOf(b.arcana_id); return b.max_hp + b.pow + b.def + row.beauty + row.agi; }

		/// <summary>The just deck: of the sets of four held arcanas (all of them, fewer held), the one whose total rating is the
		/// least that still reaches eval; null where none does.</summary>
		static List<BattleArcana> JustDeck(List<BattleArcana> held, int eval)
		{
			List<BattleArcana> just = null;
			int just_eval = int.MaxValue;
			var set = new List<BattleArcana>();
			void Pick(int from, int sum)
			{
				if (set.Count == Math.Min(4, held.Count))
				{
					if (sum >= eval && sum < just_eval) (just, just_eval) = (set.ToList(), sum);
					return;
				}
				for (int i = from; i < held.Count; i++)
				{
					set.Add(held[i]);
					Pick(i + 1, sum + Eval(held[i]));
					set.RemoveAt(set.Count - 1);
				}
			}
			Pick(0, 0);
			return just;
		}

		static int BattleInt(JsonObject d, string key) { return d[key] is JsonValue v && v.TryGetValue(out int i) ? i : 0; }
	}
}
