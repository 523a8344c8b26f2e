// Stand-in for the game server's my-room endpoints (room info and badges, titles, presents, the daily print, the
// header's PP recovery): plain answers in the shapes of the client's response classes, with a little state (each
// account's presents; the titles an account holds, is yet to be told of and sets, its clothes and today's print are
// its own, Accounts.cs); presents, a new print and PP recovery are paid into and from the account's wallet and items
// (Accounts.cs); the room's badges and records are counted from what the other parts keep.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>A present: type 1 amethyst, 2 gold, 3 arcana, 4 clothes, 5 item (presentTypeId is the arcana, equipment or item id), and the day it was given.</summary>
		sealed class RoomPresent { public int id, type, type_id, quantity; public bool received; public DateTime date = DateTime.Today; }
		/// <summary>A title: its id, and its page and sort, 1-based as the server sends them.</summary>
		sealed class RoomTitle { public int id, page, sort; public string name; }

		/// <summary>Each account's present box: the operators' welcome presents, then what they send (GivePresent) and the
		/// rewards the client only names (ToPresentBox).</summary>
		readonly Dictionary<Player, List<RoomPresent>> room_presents_ = new Dictionary<Player, List<RoomPresent>>();

		List<RoomPresent> Presents(Player account)
		{
			lock (room_presents_)
			{
				if (!room_presents_.TryGetValue(account, out List<RoomPresent> box))
					room_presents_[account] = box = new List<RoomPresent>
					{
						new RoomPresent { id = 1, type = 1, quantity = 50 },
						new RoomPresent { id = 2, type = 2, quantity = 1000 },
						new RoomPresent { id = 3, type = 5, type_id = 1, quantity = 1 },
					};
				return box;
			}
		}
		/// <summary>The titles there are (an account holds and is told of them by id, Player.titles_held).</summary>
		readonly List<RoomTitle> room_titles_ = new List<RoomTitle>
		{
			new RoomTitle { id = 1, page = 1, sort = 1, name = "見習い" },
			new RoomTitle { id = 2, page = 1, sort = 2, name = "占い好き" },
		};
		/// <summary>Today's print: three of the client's challenge ids (6 summon, 8 arcana book, 32 prophecy); each
		/// account's achieved flags and rewards paid (the print shown after its challenge was achieved pays it) are its own (Player.print).</summary>
		static readonly int[] RoomChallenges = { 6, 8, 32 };
		/// <summary>PP recovery: its amethyst price and the rate of the missing PP it gives back (login sends both).</summary>
		public const int PpRecoveryCost = 100;
		const string PpRecoveryRate = "1.05";

		/// <summary>A present the game's operators send to every account (tests call it in place of their tools).</summary>
		public void GivePresent(int type, int type_id, int quantity = 1)
		{
			foreach (Player account in players.Values.Append(guest).Distinct().ToList()) ToPresentBox(account, type, type_id, quantity);
		}

		/// <summary>A present into the account's box, where the client takes it (present/getPresent).</summary>
		void ToPresentBox(Player account, int type, int type_id, int quantity)
		{
			List<RoomPresent> box = Presents(account);
			box.Add(new RoomPresent { id = box.Select(p => p.id).DefaultIfEmpty().Max() + 1, type = type, type_id = type_id, quantity = quantity });
		}

		/// <summary>An arcana given into the user's cards: as got, and, when the user held it already, as it is after the
		/// mix (Give).</summary>
		JsonObject PresentArcana(Player user, int arcana_id)
		{
			var (suit, number, rank) = CardOf(arcana_id);
			BattleArcana held = Give(user, arcana_id);
			var got = new JsonObject
			{
				["arcanaId"] = arcana_id, ["suitId"] = suit, ["number"] = number, ["rank"] = rank, ["exp"] = 0, ["evp"] = RankCap(rank - 1), ["level"] = 1,
				["allDispRank"] = rank.ToString(),
			};
			if (held == null) return new JsonObject { ["get_arcana"] = got };
			return new JsonObject { ["get_arcana"] = got, ["user_arcana"] = Mixed(held) };
		}

		/// <summary>Clothes given into the user's clothes: as got, and, when the user held them already, as held (before and
		/// after: the stand-in keeps no clothes' levels).</summary>
		static JsonObject PresentEquip(Player user, int equip_id)
		{
			var got = new JsonObject
			{
				["equipId"] = equip_id, ["name"] = "equip " + equip_id, ["description"] = "", ["agility"] = 1, ["mp"] = 1, ["growthType"] = 1, ["level"] = 1,
				["godPower"] = 1, ["predictionPower"] = 1, ["arcanaCaptureUp"] = 0, ["barrierBreak"] = 0,
			};
			if (!user.equip.Contains(equip_id)) { user.equip.Add(equip_id); return new JsonObject { ["get_equip"] = got }; }
			return new JsonObject { ["get_equip"] = got, ["user_equip"] = got.DeepClone(), ["old_equip"] = got.DeepClone() };
		}

		/// <summary>An arcana got into the user's cards: a new one (null; its rank by its id, its evolve points the total that
		/// reached that rank (the cap of the rank below, as the client starts a card), its stats its master row's), or mixed into the one held (returned): 5 evolve
		/// points a card, and, at its rank's cap, the next rank, the next arcana id (the next rank of its suit, as the
		/// client's RankUp takes it) and the evolve flag. The user holds one card a suit row, whatever its rank (as the
		/// client keeps them, ArcanaDataManager.GetSuit): a card of a row held mixes into the held one.</summary>
		BattleArcana Give(Player user, int arcana_id)
		{
			var (suit, number, rank) = CardOf(arcana_id);
			BattleArcana held = user.arcana.Values.FirstOrDefault(a => CardOf(a.arcana_id) is var (s, n, _) && (s, n) == (suit, number));
			if (held == null)
			{
				ArcanaRow row = ArcanaRowOf(arcana_id);
				user.arcana[arcana_id] = new BattleArcana { arcana_id = arcana_id, rank = rank, evp = RankCap(rank - 1), is_new = 1, hp = row.hp, pow = row.pow, def = row.def, beauty = row.beauty, speed = row.agi };
				return null;
			}
			held.mixed++;
			held.evp += 5;
			int cap = RankCap(held.rank);
			if (cap > 0 && held.evp >= cap)
			{
				user.arcana.Remove(held.arcana_id);
				user.arcana[++held.arcana_id] = held;
				held.rank++;
				held.is_evolve = 1;
			}
			return held;
		}

		/// <summary>The evolve points that fill a rank (1-based, as sent): its row's next total in the rank table (the
		/// master data's); 0 when the table has no row for it.</summary>
		static int RankCap(int rank)
		{
			foreach (JsonNode row in JsonNode.Parse(RankMaster()).AsArray())
				if ((int)row["rank"] == rank - 1) return (int)row["next_total_evp"];
			return 0;
		}

		/// <summary>A held arcana as a mix answers it (user_arcana): its rank, points, the cards mixed in and the evolve flag.</summary>
		JsonObject Mixed(BattleArcana a)
		{
			JsonObject o = ArcanaJson(a);
			o["allDispRank"] = a.rank.ToString();
			o["mixedCnt"] = a.mixed;
			o["evolutionFlag"] = a.is_evolve;
			return o;
		}

		void RoutesRoom()
		{
			// The badges and records count what the other parts keep: story parts open and unread (RoutesStory), friend
			// requests waiting (RoutesSocial), reserved battles (RoutesBattle), the new prophecies (open and not bet on, as
			// prediction/list flags them), prophecy results seen, hit and hit confidently, the hits in a row and the best odds
			// hit (RoutesProphecy; the rates in per cent; per genre, [hits, results] of the prophecies of that category),
			// battles started, won and enemies captured (RoutesBattle), logins (RoutesTitle), rare summons (RoutesShop), the
			// class's and the player's place and points in the class, and the best places seen (kept on the account).
			Route("myroom/info", q =>
			{
				ProphecyUser prophecy = ProphecyUserOf(q);
				SocialState social = Social(q);
				// New stories: the parts open and unread, but the tutorial book's tutorials (parts up to 10), which the launcher offers.
				int stories = chapters_.Sum(c => Chapter(AccountOf(q), c.id, c.disp, c.parts)["storys"].AsArray().Count(p => (int)p["status"] == 1 && (c.disp != 0 || (int)p["id"] > 10)));
				Func<int, JsonArray> genre = category =>
				{
					List<Prophecy> seen = prophecies.Where(p => p.type == category && prophecy.seen.Contains(p.id)).ToList();
					return new JsonArray(seen.Count(p => prophecy.bets.Any(b => b.prediction_id == p.id && b.answer_id == p.correct)), seen.Count);
				};
				// The week's record is the player's row of the hit ranking (RoutesProphecy.cs), counted weekly.
				JsonObject week = ProphecyRanking(q).Find(r => (bool)r["isMy"]);
				Player account = AccountOf(q);
				int Best(int best, int now) { return best <= 0 || now < best ? now : best; }
				account.best_class_rank = Best(account.best_class_rank, ClassId);
				account.best_private_rank = Best(account.best_private_rank, PrivateOrder(social).IndexOf(social.me) + 1);
				account.best_record_rank = Best(account.best_record_rank, (int)week["ranking"]);
				return new JsonObject
				{
					["battleBadge"] = AccountOf(q).saved_battles.Count, ["friendBadge"] = social.received.Count, ["storyBadge"] = stories,
					["newPredictionBadge"] = prophecies.Count(p => p.correct == 0 && !prophecy.bets.Any(b => b.prediction_id == p.id)),
					["answerWaitBadge"] = AnswerWaitCount((string)q["sessionId"]),
					["presentBadge"] = Presents(AccountOf(q)).Count(p => !p.received), ["classBadge"] = account.class_badge, ["shopBadge"] = account.shop_badge,
					["bannerSec"] = 5, ["BannerUrl"] = new JsonArray(),
					["currentEvents"] = genre(0), ["hobby"] = genre(1), ["politics"] = genre(2), ["anime"] = genre(3), ["Entertainment"] = genre(4),
					["sport"] = genre(5), ["gourmet"] = genre(6), ["non"] = genre(7), ["news"] = new JsonArray(),
					["totalPrediction"] = prophecy.answer_count, ["hitrate"] = prophecy.answer_count == 0 ? 0.0 : 100.0 * prophecy.hit_count / prophecy.answer_count,
					["hittimes"] = prophecy.hit_count, ["continuation"] = prophecy.run, ["subdualtimes"] = account.battles_won, ["successtimes"] = prophecy.confidence_hit_count,
					["successHitRate"] = prophecy.answer_count == 0 ? 0.0 : 100.0 * prophecy.confidence_hit_count / prophecy.answer_count, ["totalBattle"] = AccountOf(q).battles.Count, ["arcanaCaptureCnt"] = AccountOf(q).battles.Values.Count(b => b.captured), ["classRanking"] = ClassId, ["privateRanking"] = PrivateOrder(social).IndexOf(social.me) + 1,
					["classPoint"] = classmates.Sum(p => p.contribution) + social.me.contribution, ["privatePoint"] = social.me.contribution,
					["classMaxRanking"] = account.best_class_rank, ["maxRanking"] = account.best_private_rank, ["bestRecordRanking"] = account.best_record_rank,
					["bestHitMagnification"] = prophecy.best_ods, ["loginCnt"] = AccountOf(q).logins, ["bigArcanaFound"] = great_arcana != null, ["bigArcana"] = GreatArcanaInfo(), ["information"] = "",
					["weekly_info"] = new JsonObject { ["startDate"] = Today(0), ["endDate"] = Today(6), ["hitrate"] = (int)Math.Round(100 * (double)week["hitaverage"]), ["successtimes"] = (int)week["confidenceHitCount"],
						["nowRecord"] = (int)week["ranking"] },
					["moonFragmentArtemisGacha"] = ArtemisSummonCost, ["amethystRareGacha"] = RareSummonCost, ["ticketNormalGacha"] = NormalSummonCost, ["rareGachaCnt"] = AccountOf(q).rare_summons,
				};
			});
			Route("user/releaseTitle", q =>
			{
				Player account = AccountOf(q);
				var released = Titles(account.titles_released, true);
				account.titles_held.AddRange(account.titles_released);
				account.titles_released.Clear();
				return new JsonObject { ["releaseTitle"] = released, ["userTitle"] = Titles(account.titles_held, false) };
			});
			Route("user/updateTitle", q =>
			{
				// The account's: the title slots, the equipment worn and the muffler, each when sent (the title list sends the
				// muffler as -1, unchanged: MyRoomDegree.SetDegreeApi's TitleData keeps its default).
				Player account = AccountOf(q);
				if (q["data"]?["title"] is JsonArray titles) account.titles = titles.Select(t => (int)t).ToList();
				if (q["data"]?["equip"] is JsonArray equip) account.worn = equip.Select(e => (int)e).ToList();
				if ((int?)q["data"]?["mufflerFlag"] is int muffler && muffler >= 0) account.muffler = muffler;
				return new JsonObject();
			});
			Route("present/list", q => new JsonObject
			{
				["present_list"] = new JsonArray(Presents(AccountOf(q)).Select(p => (JsonNode)new JsonObject
				{
					["presentId"] = p.id, ["presentType"] = p.type, ["presentTypeId"] = p.type_id, ["presentQuantity"] = p.quantity,
					["presentDate"] = p.date.ToString("yyyy-MM-dd"), ["presentEndDate"] = Today(30), ["title"] = "運営より", ["message"] = "プレゼントです",
					["received"] = p.received ? 1 : 0,
				}).ToArray()),
			});
			Route("present/getPresent", q =>
			{
				int id = (int?)q["data"]?["presentId"] ?? 0, all = (int?)q["data"]?["allGetFlag"] ?? 0;
				Player account = AccountOf(q);
				var got = Presents(account).Where(p => !p.received && (all == 1 || p.id == id)).ToList();
				if (got.Count == 0) return new JsonObject { ["code"] = 20075 };
				JsonArray amethyst = new JsonArray(), gold = new JsonArray(), item = new JsonArray(), arcana = new JsonArray(), equip = new JsonArray();
				foreach (RoomPresent p in got)
				{
					p.received = true;
					// Amethyst given is free amethyst; the client keeps the total it is sent (paid and free together).
					if (p.type == 1) amethyst.Add(new JsonObject { ["amethyst"] = account.amethyst + (account.free_amethyst += p.quantity), ["addAmethyst"] = p.quantity });
					else if (p.type == 2) gold.Add(new JsonObject { ["gold"] = account.gold += p.quantity, ["addGold"] = p.quantity });
					else if (p.type == 3) arcana.Add(PresentArcana(account, p.type_id));
					else if (p.type == 4) equip.Add(PresentEquip(account, p.type_id));
					else item.Add(new JsonObject { ["itemId"] = p.type_id, ["itemName"] = RewardName(p.type, p.type_id), ["quantity"] = p.quantity, ["addQuantity"] = p.quantity,
						["totalQuantity"] = account.items[p.type_id] = account.items.GetValueOrDefault(p.type_id) + p.quantity });
				}
				return new JsonObject { ["get_amethyst"] = amethyst, ["get_gold"] = gold, ["get_item"] = item, ["get_arcana"] = arcana, ["get_equip"] = equip };
			});
			Route("story/todayPrint", q =>
			{
				// An achieved challenge's reward (100 gold, and as much again on the special day) is paid and the story part it
				// opens opened as the print is shown: this answer still shows it untaken, so the sheet opens on it, and sends the
				// new balance; later answers show it taken.
				Player account = AccountOf(q);
				JsonArray print = Prints(account);
				int total_gold = 0;
				for (int i = 0; i < account.print.Length; i++)
					if (account.print[i] == 1 && !account.print_rewarded[i])
					{
						account.print_rewarded[i] = true;
						total_gold = account.gold += 100 + PrintBonus(account);
						if (account.print_story[i] != default) account.stories_opened.Add(account.print_story[i]);
					}
				return new JsonObject
				{
					["date"] = Today(0), ["print"] = print, ["reward"] = new JsonObject { ["totalAmethyst"] = 0, ["totalGold"] = total_gold }, ["story"] = new JsonArray(),
				};
			});
			Route("print/clear", q =>
			{
				int i = Array.IndexOf(RoomChallenges, (int?)q["data"]?["challengeId"] ?? 0);
				if (i < 0) return new JsonObject { ["code"] = 50001 };
				AccountOf(q).print[i] = 1;
				return new JsonObject { ["printClear"] = true };
			});
			Route("common/printRecovery", q =>
			{
				// A new print costs 250 amethyst (the price DailyPrintObject shows); the special event's (eventFlag 1) is one
				// of the prints the event grants (login's eventPrintCount) instead, none left: 70003.
				Player account = AccountOf(q);
				if ((int?)q["data"]?["eventFlag"] == 1)
				{
					if (account.event_prints <= 0) return new JsonObject { ["code"] = 70003 };
					account.event_prints--;
				}
				else if (!Pay(account, 1, 250, 0)) return new JsonObject { ["code"] = ErrorShortageAmethyst };
				Array.Clear(account.print);
				Array.Clear(account.print_rewarded);
				return new JsonObject { ["amethyst"] = account.amethyst, ["freeAmethyst"] = account.free_amethyst, ["print_info"] = Prints(account) };
			});
			Route("common/ppRecover", q =>
			{
				// PP back to full and more: the missing PP times the rate, paid with amethyst (the price and rate login sends).
				Player account = AccountOf(q);
				if (account.pp >= account.max_pp) return new JsonObject { ["code"] = 20015 };
				if (!Pay(account, 1, PpRecoveryCost, 0)) return new JsonObject { ["code"] = ErrorShortageAmethyst };
				int recover = (int)Math.Ceiling((account.max_pp - account.pp) * double.Parse(PpRecoveryRate, System.Globalization.CultureInfo.InvariantCulture));
				account.pp += recover;
				return new JsonObject
				{
					["pp"] = account.pp, ["maxPp"] = account.max_pp, ["recoverPp"] = recover, ["ppRecoveryTime"] = account.PpRecoveryTime(), ["onePpRecoveryTime"] = OnePpRecoveryTime,
					["amethyst"] = account.amethyst, ["freeAmethyst"] = account.free_amethyst,
				};
			});
		}

		static string Today(int days) { return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd"); }

		/// <summary>The titles of these ids, as the answers list them.</summary>
		JsonArray Titles(List<int> ids, bool reward)
		{
			return new JsonArray(ids.Select(id => room_titles_.Find(t => t.id == id)).Select(t => (JsonNode)new JsonObject
			{
				["id"] = t.id, ["degreeName"] = t.name, ["degreeId"] = t.id, ["page"] = t.page, ["sort"] = t.sort,
				["explanation"] = t.name + "の称号", ["reward"] = reward,
			}).ToArray());
		}

		/// <summary>What the print's day adds to each reward: as much again on the special day (its sheet's x2), else nothing.</summary>
		static int PrintBonus(Player account) { return account.print_day == 0 ? 100 : 0; }

		static JsonArray Prints(Player account)
		{
			return new JsonArray(account.print.Select((achieved, i) => (JsonNode)new JsonObject
			{
				["id"] = i + 1, ["challengeId"] = RoomChallenges[i], ["note"] = "課題" + (i + 1), ["detail"] = "今日の課題", ["achieved"] = achieved,
				["rewardType"] = 2, ["rewardQuantity"] = 100, ["rewardAddQuantity"] = PrintBonus(account), ["getRewardFlag"] = account.print_rewarded[i] ? 1 : 0,
				["openStoryFlag"] = account.print_story[i] != default ? 1 : 0, ["refillFlag"] = 0, ["type"] = 0, ["specialPrintDay"] = account.print_day,
			}).ToArray());
		}
	}
}
