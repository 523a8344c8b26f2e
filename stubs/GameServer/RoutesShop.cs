// Stand-in for the game server's summon, shop, amethyst purchase, option, campaign and CS-log endpoints
// Plain: each account (Accounts.cs) pays from its wallet, keeps there the
// clothes bought and the arcana drawn, and keeps here the skill items bought, the birth month, the month's
// charges, the push options and the CS log entries it sent. buy/amethystAndroidEnd records the purchase the client reports; it
// does not verify a store signature (it stands in for the game's server, not for a store).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>A card the summon can draw.</summary>
		public class Card
		{
			public int arcanaId, suitId, number, rank;
		}

		/// <summary>An amethyst product of the store, with its price in yen.</summary>
		public class Product
		{
			public string productId;
			public int amethyst, bonus, yen;
		}

		/// <summary>What the shop keeps for one account.</summary>
		public class ShopUser
		{
			public string birth_year_month;
			public int charge_this_month;
			/// <summary>Push notices: a new account has not been asked yet (0).</summary>
			public int big_arcana_push, open_answer_push;
			public Dictionary<int, int> skill_items = new Dictionary<int, int>();
			public List<int> hair = new List<int>();
			public Dictionary<uint, string> open_purchases = new Dictionary<uint, string>();
			public List<JsonObject> deposits = new List<JsonObject>();
			public List<JsonObject> cs_logs = new List<JsonObject>();
		}

		/// <summary>The cards gacha/normal and gacha/rare draw from, each draw one at random (summon_random).</summary>
		public List<Card> summon_pool { get; } = new List<Card> { new Card { arcanaId = 1, suitId = 1, number = 1, rank = 1 } };
		public Random summon_random { get; set; } = new Random();
		public List<Product> products { get; } = new List<Product>
		{
			new Product { productId = "amethyst_050", amethyst = 50, bonus = 0, yen = 120 },
			new Product { productId = "amethyst_500", amethyst = 500, bonus = 50, yen = 980 },
		};
		/// <summary>Amethyst a rare summon costs per card.</summary>
		public const int RareSummonCost = 500;
		/// <summary>A summon gacha/list offers: its id (a rare or limited one's is the type gacha/rare is sent), name and kinds
		/// (1: it is one); a limited one has its banner at login (LimitedSummonBanner).</summary>
		public class Summon
		{
			public int id, normal, rare, limited;
			public string name;
		}
		public List<Summon> summons { get; } = new List<Summon> { new Summon { id = 1, name = "Summon", normal = 1, rare = 1 } };
		/// <summary>The costs the summon screen names: a normal summon's summon tickets, a moon-shard (Artemis: gacha/rare
		/// type 7) summon's moon shards (SummonTypeSelect).</summary>
		public const int NormalSummonCost = 1, ArtemisSummonCost = 12, ArtemisSummonType = 7;
		/// <summary>The vote event's: the vote tickets (item 5) a rare summon gives while it runs (0: none).</summary>
		public int summon_vote_tickets { get; set; }
		/// <summary>Campaign id → whether it runs.</summary>
		public Dictionary<int, bool> campaigns { get; } = new Dictionary<int, bool> { { 1, true } };

		readonly Dictionary<Player, ShopUser> shop_users_ = new Dictionary<Player, ShopUser>();
		uint next_trans_id_ = 1000;

		/// <summary>The shop's part of the account a request comes from (by its sessionId).</summary>
		public ShopUser ShopUserOf(string session_id) { return ShopUserOf(AccountOf(session_id)); }

		/// <summary>The shop's part of an account.</summary>
		public ShopUser ShopUserOf(Player account)
		{
			lock (shop_users_)
			{
				if (!shop_users_.TryGetValue(account, out var user)) shop_users_[account] = user = new ShopUser();
				return user;
			}
		}

		ShopUser ShopUserOf(JsonObject q) { return ShopUserOf((string)q["sessionId"]); }

		static int Int(JsonObject data, string key) { return data[key] == null ? 0 : (int)data[key].AsValue().GetValue<long>(); }
		static JsonArray List(IEnumerable<JsonNode> items) { return new JsonArray(items.ToArray()); }

		static JsonObject Wallet(Player user)
		{
			return new JsonObject { ["gold"] = user.gold, ["amethyst"] = user.amethyst, ["freeAmethyst"] = user.free_amethyst };
		}

		/// <summary>Draws cnt cards into the user's arcana (a card held already is mixed into it, RoutesRoom.Give): the
		/// drawn cards and, in the order drawn, the held cards they were mixed into (the summon plays each mix in turn).</summary>
		JsonObject Draw(Player user, int cnt)
		{
			var got = new List<JsonNode>();
			var mixed = new List<JsonNode>();
			for (int i = 0; i < Math.Max(1, cnt); i++)
			{
				Card c = summon_pool[summon_random.Next(summon_pool.Count)];
				BattleArcana held = Give(user, c.arcanaId);
				bool is_new = held == null;
				if (!is_new) mixed.Add(Mixed(held));
				JsonObject card = ArcanaJson(new BattleArcana { arcana_id = c.arcanaId, is_new = is_new ? 1 : 0 });
				card["dispRank"] = c.rank;
				card["allDispRank"] = c.rank.ToString();
				got.Add(card);
			}
			return new JsonObject { ["get_arcana"] = List(got), ["user_arcana"] = List(mixed) };
		}

		/// <summary>A limited summon's login banner (type 5, a summon's; its address names the summon), its pictures blank in the
		/// CDN; the summon screen's picture is named from the CDN's root, as the summon screen reads it.</summary>
		JsonObject LimitedSummonBanner(Summon summon)
		{
			string picture = "banner/summon" + summon.id;
			foreach (string size in new[] { "", "_s", "_g" }) cdn_files_[picture + size + ".png"] = new byte[] { 0 };
			return new JsonObject
			{
				["big"] = picture + ".png", ["small"] = picture + "_s.png", ["summon"] = "/" + picture + "_g.png", ["type"] = 5,
				["url"] = "https://api.game.example/information/summon?summon_id=" + summon.id,
			};
		}

		/// <summary>Monthly charge limit by age (under 16, 16 to 19; none from 20), as the age texts tell it (MasterData).</summary>
		public const int ChargeLimitUnder16 = 5000, ChargeLimitUnder20 = 10000;
		static int ChargeLimit(string birth_year_month)
		{
			if (string.IsNullOrEmpty(birth_year_month)) return 0;
			var born = DateTime.ParseExact(birth_year_month, "yyyy-MM", null);
			DateTime now = DateTime.Now;
			int age = now.Year - born.Year - (now.Month < born.Month ? 1 : 0);
			return age < 16 ? ChargeLimitUnder16 : age < 20 ? ChargeLimitUnder20 : int.MaxValue;
		}

		void RoutesShop()
		{
			// Summon
			Route("gacha/list", q => new JsonObject
			{
				["gachaList"] = List(summons.Select(s => (JsonNode)new JsonObject
				{
					["id"] = s.id, ["name"] = s.name, ["normalGacha"] = s.normal, ["rareGacha"] = s.rare, ["artemisGacha"] = 0, ["limitedGacha"] = s.limited,
					["banner"] = "", ["startDate"] = "2000-01-01 00:00:00", ["endDate"] = "2099-12-31 23:59:59",
					["gachaRate"] = List(summon_pool.GroupBy(c => c.rank).Select((g, i) => (JsonNode)new JsonObject
					{
						["rank"] = g.Key, ["rate"] = (100.0 * g.Count() / summon_pool.Count).ToString("0.00"), ["dispOrder"] = i + 1,
					})),
					["gachaRateDetail"] = List(summon_pool.Select(c => (JsonNode)new JsonObject
					{
						// The card's name as its arcana row (MasterData) gives it.
						["arcanaId"] = c.arcanaId, ["rank"] = c.rank, ["suitId"] = c.suitId, ["number"] = c.number, ["name"] = "arcana" + c.arcanaId,
						["rate"] = (100.0 / summon_pool.Count).ToString("0.00"), ["correction"] = 0, ["attributeId"] = 0,
					})),
				})),
			});
			Route("gacha/normal", q =>
			{
				// A normal summon spends the summon ticket (item 2).
				Player account = AccountOf(q);
				if (account.items.GetValueOrDefault(2) <= 0) return new JsonObject { ["code"] = ErrorShortageTicket };
				account.items[2]--;
				return Draw(account, Int(Data(q), "cnt"));
			});
			Route("gacha/rare", q =>
			{
				Player account = AccountOf(q);
				int cnt = Math.Max(1, Int(Data(q), "cnt"));
				// The moon-shard summon (type 7) takes the shards (item 3) and no amethyst; the others (type: the summon's id)
				// amethyst, and give the vote event's tickets.
				bool artemis = Int(Data(q), "type") == ArtemisSummonType;
				if (artemis)
				{
					if (account.items.GetValueOrDefault(3) < ArtemisSummonCost * cnt) return new JsonObject { ["code"] = ErrorShortageTicket };
					account.items[3] -= ArtemisSummonCost * cnt;
				}
				else if (!Pay(account, 1, RareSummonCost * cnt, 0)) return new JsonObject { ["code"] = ErrorShortageAmethyst };
				else account.rare_summons += cnt;
				int vote_tickets = artemis ? 0 : summon_vote_tickets;
				if (vote_tickets > 0) account.items[5] = account.items.GetValueOrDefault(5) + vote_tickets;
				JsonObject answer = Draw(account, cnt);
				answer["amethyst"] = account.amethyst;
				answer["freeAmethyst"] = account.free_amethyst;
				// Item 3: the moon shards.
				answer["moonFragment"] = account.items.GetValueOrDefault(3);
				answer["voteTicket"] = vote_tickets;
				return answer;
			});
			Route("campaign/info", q =>
			{
				ShopUser user = ShopUserOf(q);
				campaigns.TryGetValue(Int(Data(q), "campaignId"), out bool ongoing);
				const int must_entry = 3000;
				return new JsonObject
				{
					["isCampaignOngoing"] = ongoing ? 1 : 0, ["mustEntryMoney"] = must_entry, ["chargeMoneyInWorld"] = user.charge_this_month,
					// The account's code (by its user id), the same at every login.
					["uniqueCode"] = user.charge_this_month >= must_entry ? "TAROT-" + AccountOf(q).user_id : "",
				};
			});

			// Shop
			Route("shop/getItem", q =>
			{
				ShopUser user = ShopUserOf(q);
				return new JsonObject
				{
					["equip"] = List(ShopEquips.Select(e => (JsonNode)new JsonObject
					{
						["agility"] = 1, ["arcanaCaptureUp"] = 0, ["barrierBreak"] = 0, ["buyAmethyst"] = e.amethyst, ["buyGold"] = e.gold,
						["description"] = "", ["equipId"] = e.id, ["godPower"] = 1, ["growthType"] = 1, ["level"] = 1, ["mp"] = 1, ["name"] = "equip " + e.id,
						["predictionPower"] = 1, ["rank"] = 1, ["takeOffAmount"] = 0, ["soldout"] = AccountOf(q).equip.Contains(e.id) ? 1 : 0, ["newFlag"] = shop_new.Contains(e.id) ? 1 : 0,
					})),
					["hair"] = List(ShopHairs.Select(h => (JsonNode)new JsonObject
					{
						["buyAmethyst"] = h.amethyst, ["buyGold"] = h.gold, ["id"] = h.id, ["name"] = "hair " + h.id, ["newFlag"] = shop_new.Contains(h.id) ? 1 : 0,
						["sellTime"] = "2000-01-01 00:00:00", ["description"] = "",
					})),
					["skill"] = List(ShopSkills.Select(s => (JsonNode)new JsonObject
					{
						["buyAmethyst"] = s.amethyst, ["buyGold"] = s.gold, ["id"] = s.id, ["name"] = "item " + s.id, ["newFlag"] = shop_new.Contains(s.id) ? 1 : 0,
						["description"] = "", ["skillId"] = s.skill,
					})),
					["userSkillItem"] = List(user.skill_items.Select(p => (JsonNode)new JsonObject { ["itemId"] = p.Key, ["quantity"] = p.Value })),
				};
			});
			Route("shop/buy", q =>
			{
				Player account = AccountOf(q);
				JsonObject data = Data(q);
				var e = ShopEquips.FirstOrDefault(x => x.id == Int(data, "buyItemId"));
				if (e == null) return new JsonObject { ["code"] = ErrorNoSuchItem };
				if (!Pay(account, Int(data, "buyType"), e.amethyst, e.gold)) return new JsonObject { ["code"] = Shortage(Int(data, "buyType")) };
				account.equip.Add(e.id);
				JsonObject answer = Wallet(account);
				var equip = new JsonObject
				{
					["agility"] = 1, ["equipId"] = e.id, ["godPower"] = 1, ["gold"] = account.gold, ["growthType"] = 1, ["level"] = 1, ["mp"] = 1,
					["predictionPower"] = 1, ["name"] = "equip " + e.id, ["arcanaCaptureUp"] = 0, ["barrierBreak"] = 0, ["description"] = "",
				};
				answer["get_equip"] = equip;
				answer["user_equip"] = equip.DeepClone();
				answer["result"] = 1;
				return answer;
			});
			Route("shop/hairBuy", q =>
			{
				ShopUser user = ShopUserOf(q);
				Player account = AccountOf(q);
				JsonObject data = Data(q);
				var h = ShopHairs.FirstOrDefault(x => x.id == Int(data, "buyItemId"));
				if (h == null) return new JsonObject { ["code"] = ErrorNoSuchItem };
				if (!Pay(account, Int(data, "buyType"), h.amethyst, h.gold)) return new JsonObject { ["code"] = Shortage(Int(data, "buyType")) };
				user.hair.Add(h.id);
				account.hair_id = h.id;
				return Wallet(account);
			});
			Route("shop/skillBuy", q =>
			{
				ShopUser user = ShopUserOf(q);
				Player account = AccountOf(q);
				JsonObject data = Data(q);
				var s = ShopSkills.FirstOrDefault(x => x.id == Int(data, "buyItemId"));
				int count = Math.Max(1, Int(data, "value"));
				if (s == null) return new JsonObject { ["code"] = ErrorNoSuchItem };
				if (!Pay(account, Int(data, "buyType"), s.amethyst * count, s.gold * count)) return new JsonObject { ["code"] = Shortage(Int(data, "buyType")) };
				user.skill_items.TryGetValue(s.id, out int have);
				user.skill_items[s.id] = have + count;
				JsonObject answer = Wallet(account);
				answer["value"] = have + count;
				return answer;
			});

			// Amethyst purchase and age limits
			Route("product/getIdAndroid", q => new JsonObject
			{
				["products"] = List(products.Select(p => (JsonNode)new JsonObject { ["amethyst"] = p.amethyst, ["bonus"] = p.bonus, ["productId"] = p.productId })),
			});
			Route("bridge/getBirth", q =>
			{
				ShopUser user = ShopUserOf(q);
				return new JsonObject { ["birthYearMonth"] = user.birth_year_month, ["chargeMoneyThisMonth"] = user.charge_this_month };
			});
			Route("bridge/setBirth", q =>
			{
				string birth = (string)Data(q)["birthYearMonth"];
				if (!DateTime.TryParseExact(birth ?? "", "yyyy-MM", null, System.Globalization.DateTimeStyles.None, out _)) return new JsonObject { ["code"] = ErrorNoSuchItem };
				ShopUserOf(q).birth_year_month = birth;
				return new JsonObject();
			});
			Route("buy/amethystAndroidStart", q =>
			{
				ShopUser user = ShopUserOf(q);
				var product = products.FirstOrDefault(p => p.productId == (string)Data(q)["productId"]);
				if (product == null) return new JsonObject { ["code"] = ErrorNoSuchItem };
				if (user.charge_this_month + product.yen > ChargeLimit(user.birth_year_month)) return new JsonObject { ["code"] = ErrorChargeLimit };
				uint trans = next_trans_id_++;
				user.open_purchases[trans] = product.productId;
				return new JsonObject { ["bridgeTransId"] = trans };
			});
			Route("buy/amethystAndroidEnd", q =>
			{
				ShopUser user = ShopUserOf(q);
				Player account = AccountOf(q);
				JsonObject data = Data(q);
				uint trans = (uint)Int(data, "bridgeTransId");
				if (!user.open_purchases.TryGetValue(trans, out string product_id)) return new JsonObject { ["code"] = ErrorStalePurchase };
				// The purchase the store reported (base64 of its JSON) must be for the product this transaction opened.
				var purchase = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String((string)data["purchaseData"] ?? "")));
				if ((string)purchase?["productId"] != product_id) return new JsonObject { ["code"] = ErrorStalePurchase };
				user.open_purchases.Remove(trans);
				Product product = products.First(p => p.productId == product_id);
				account.amethyst += product.amethyst;
				account.free_amethyst += product.bonus;
				user.charge_this_month += product.yen;
				user.deposits.Add(new JsonObject { ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["itemName"] = product_id, ["yen"] = product.yen });
				return new JsonObject { ["amethyst"] = account.amethyst, ["freeAmethyst"] = account.free_amethyst };
			});
			Route("bridge/getAmethyst", q =>
			{
				ShopUser user = ShopUserOf(q);
				Player account = AccountOf(q);
				return new JsonObject
				{
					["hasAmethyst"] = account.amethyst + account.free_amethyst, ["hasPaidAmethyst"] = account.amethyst, ["hasFreeAmethyst"] = account.free_amethyst,
					["deposit"] = List(user.deposits.Select(d => d.DeepClone())),
				};
			});

			// Options / other menu
			Route("common/optionLoad", q =>
			{
				ShopUser user = ShopUserOf(q);
				return new JsonObject { ["optionLoad"] = new JsonObject { ["bigArcanaPushNoticeFlag"] = user.big_arcana_push, ["openAnswerPushNoticeFlag"] = user.open_answer_push } };
			});
			Route("common/optionSave", q =>
			{
				ShopUser user = ShopUserOf(q);
				user.big_arcana_push = Int(Data(q), "bigArcanaPushNoticeFlag");
				user.open_answer_push = Int(Data(q), "openAnswerPushNoticeFlag");
				return new JsonObject();
			});
			Route("bridge/peopleGet", q =>
			{
				ShopUser user = ShopUserOf(q);
				int native_user_id = (int)AccountOf(q).user_id;
				return new JsonObject
				{
					["data"] = new JsonObject
					{
						// The platform's id and tag for the account (the contact page is opened with it), the same each launch.
						["nativeUserId"] = native_user_id, ["nativeTagName"] = "u" + native_user_id, ["deviceType"] = 2, ["nickName"] = "",
						["bridgeBirthYearMonth"] = user.birth_year_month ?? "", ["chargeMoneyThisMonth"] = user.charge_this_month,
					},
				};
			});

			// CS log
			Route("cslog/set", q =>
			{
				ShopUser user = ShopUserOf(q);
				lock (user.cs_logs) user.cs_logs.Add(Data(q));
				return new JsonObject { ["CsLogResponse"] = true };
			});
		}

		/// <summary>Error codes the client knows: 20103 the month's charge limit, 20039 a stale purchase, 70007 too little
		/// amethyst, 70005 no ticket (ErrorCodeList.ErrorCodeType); the client names no code for too little gold.</summary>
		const int ErrorChargeLimit = 20103, ErrorStalePurchase = 20039, ErrorShortOfMoney = 20032, ErrorNoSuchItem = 20016,
			ErrorShortageAmethyst = 70007, ErrorShortageTicket = 70005;

		/// <summary>The code for a price the wallet does not hold, by buy type (1 amethyst, else gold).</summary>
		static int Shortage(int buy_type) { return buy_type == 1 ? ErrorShortageAmethyst : ErrorShortOfMoney; }

		/// <summary>What the shop sells: id, amethyst price, gold price (a skill item also its skill). Equipment and hair ids
		/// are eight digits, as the client reads them: sex, category (two digits: 05 clothes, 02 hair), id (three) and colour
		/// (two).</summary>
		class Ware
		{
			public int id, amethyst, gold, skill;
		}
		static readonly Ware[] ShopEquips = { new Ware { id = 10500200, amethyst = 30, gold = 500 } };
		static readonly Ware[] ShopHairs = { new Ware { id = 10200101, amethyst = 20, gold = 300 } };
		static readonly Ware[] ShopSkills = { new Ware { id = 6, amethyst = 10, gold = 100, skill = ItemSkill }, new Ware { id = 7, amethyst = 15, gold = -1, skill = ItemSkill } };
		/// <summary>The wares the shop marks NEW (newFlag), by id (none today).</summary>
		public readonly HashSet<int> shop_new = new HashSet<int>();
	}
}
