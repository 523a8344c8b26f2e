// Stand-in for the game server's prophecy (prediction) part: the open prophecies, the bets a user makes on them
// (gold, confidence, a friend's free ride), their odds (pari-mutuel over the bets placed), the results once a
// prophecy is settled, and the records and rankings drawn from those results. State is kept per account (the
// request's sessionId, see Accounts.cs), whose wallet the bets are paid from. The prophecies are the server's own
// few plain ones, each with the bets and tweets of the other players (the classmates of RoutesSocial.cs), of whom the
// player's friends show with their bets; Settle() publishes a result, as the game's editors would. A list with
// nothing in it answers 20008, as the client reads an empty list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>An open prophecy: its choices and the gold placed on each by the other players.</summary>
		public sealed class Prophecy
		{
			public int id, type;
			public string head, detail, jan, jan_answer;
			public string[] answers;
			public int[] pool;
			public DateTime release, deadline;
			/// <summary>The correct choice (1-based) once settled, else 0.</summary>
			public int correct;
			/// <summary>Called off (Cancel): settled with no correct choice, each bet's gold given back.</summary>
			public bool cancelled;
			/// <summary>The other players' bets (by their user id), part of the pool.</summary>
			public readonly List<ProphecyBet> others = new List<ProphecyBet>();
			/// <summary>What the players tweeted about it, oldest first.</summary>
			public readonly List<ProphecyTweet> tweets = new List<ProphecyTweet>();
		}

		/// <summary>A tweet about a prophecy: who, their account, the text and when.</summary>
		public sealed class ProphecyTweet
		{
			public string name, account, text;
			public DateTime date;
		}

		/// <summary>One bet of a user: choice (1-based), gold, confidence, the friend ridden on (their user id) and the odds
		/// at the time; user_id names the player of another player's bet.</summary>
		public sealed class ProphecyBet
		{
			public int prediction_id, answer_id, amount, confident, friend_id, user_id;
			public double ods;
		}

		/// <summary>What the server keeps for one account's prophecies.</summary>
		public sealed class ProphecyUser
		{
			public readonly List<ProphecyBet> bets = new List<ProphecyBet>();
			/// <summary>Settled prophecies whose result the user has not seen (answerDone not called).</summary>
			public readonly List<int> unseen = new List<int>();
			/// <summary>Settled prophecies the user has seen.</summary>
			public readonly List<int> seen = new List<int>();
			public int hit_count, confidence_hit_count, answer_count;
			/// <summary>The hits in a row up to the last result seen, and the best odds of a hit.</summary>
			public int run;
			public double best_ods;
		}

		public readonly List<Prophecy> prophecies = new List<Prophecy>();
		/// <summary>The exp a prophecy hit gives the account.</summary>
		public const int HitExp = 10;
		readonly Dictionary<Player, ProphecyUser> prophecy_users_ = new Dictionary<Player, ProphecyUser>();

		public ProphecyUser ProphecyUserOf(string session_id) { return ProphecyUserOf(AccountOf(session_id)); }

		public ProphecyUser ProphecyUserOf(Player account)
		{
			if (!prophecy_users_.TryGetValue(account, out ProphecyUser user)) prophecy_users_[account] = user = new ProphecyUser();
			return user;
		}

		ProphecyUser ProphecyUserOf(JsonObject q) { return ProphecyUserOf((string)q["sessionId"]); }

		static int DataInt(JsonObject q, string key)
		{
			return q["data"] is JsonObject d && d[key] is JsonValue v ? (int)v.GetValue<double>() : 0;
		}

		/// <summary>Odds of each choice: the whole pool over the gold on that choice, at least 1.0, one decimal.</summary>
		double[] ProphecyOds(Prophecy p)
		{
			double total = p.pool.Sum();
			return p.pool.Select(a => Math.Max(1.0, Math.Floor(total / Math.Max(1, a) * 10) / 10)).ToArray();
		}

		/// <summary>Publishes a prophecy's result: it leaves the open list and every user who bet on it has a result waiting.</summary>
		public void Settle(int prediction_id, int correct_answer)
		{
			Prophecy p = prophecies.First(x => x.id == prediction_id);
			p.correct = correct_answer;
			foreach (ProphecyUser user in prophecy_users_.Values)
				if (user.bets.Any(b => b.prediction_id == prediction_id)) user.unseen.Add(prediction_id);
		}

		/// <summary>Calls a prophecy off: settled with no correct choice (-1), cancelled; answerDone gives the bets' gold back.</summary>
		public void Cancel(int prediction_id)
		{
			prophecies.First(x => x.id == prediction_id).cancelled = true;
			Settle(prediction_id, -1);
		}

		/// <summary>The bets that ride on this player's bet (its choice, the player's user id as friend): the other
		/// players' and the other accounts'.</summary>
		int Riders(Player account, ProphecyBet bet)
		{
			return prophecy_users_.Values.SelectMany(u => u.bets).Concat(prophecies.First(x => x.id == bet.prediction_id).others)
				.Count(r => r.prediction_id == bet.prediction_id && r.friend_id == (int)account.user_id && r.answer_id == bet.answer_id);
		}

		/// <summary>A hit's rider bonus, as the result shows it (x1.N for N riders): a tenth of the payout a rider.</summary>
		int RiderBonus(Player account, ProphecyBet bet) { return Payout(bet) * Riders(account, bet) / 10; }

		/// <summary>The number of results waiting for the user (the home badge).</summary>
		public int AnswerWaitCount(string session_id) { return ProphecyUserOf(session_id).unseen.Count; }

		/// <summary>The arcana a prophecy's hit brings to battle: suit 1, numbers 1 to 3 in turn, rank 1.</summary>
		static JsonObject ProphecyEnemy(Prophecy p) { return new JsonObject { ["suit"] = 1, ["number"] = (p.id - 1) % 3 + 1, ["rank"] = 1 }; }

		/// <summary>The master-data arcana id of a prophecy's enemy, by the client's formula (ArcanaDataManager.GetArcanaId:
		/// (suit - 1) * 9 * 14 + 9 * (number - 1) + rank); null when there is no such prophecy.</summary>
		int? ProphecyEnemyArcana(int prediction_id)
		{
			Prophecy p = prophecies.FirstOrDefault(x => x.id == prediction_id);
			if (p == null) return null;
			JsonObject e = ProphecyEnemy(p);
			return ((int)e["suit"] - 1) * 9 * 14 + 9 * ((int)e["number"] - 1) + (int)e["rank"];
		}

		/// <summary>The player's friends who bet on a prophecy: their bets on it, how many rode on each, and their hit rates
		/// (in percent: all, their record's; and over the settled prophecies of this prophecy's type they bet on).</summary>
		JsonArray ProphecyFriends(JsonObject q, Prophecy p)
		{
			var list = new JsonArray();
			foreach (SocialPlayer f in Social(q).friends.Select(Classmate).Where(c => c != null))
			{
				var answers = new JsonArray();
				foreach (ProphecyBet b in p.others.Where(b => b.user_id == f.user_id))
					answers.Add(new JsonObject { ["freeRideTo"] = b.friend_id, ["friendAmount"] = b.amount, ["friendAnserId"] = b.answer_id, ["friendConfidentFlg"] = b.confident,
						["friendFreeRidden"] = prophecy_users_.Values.SelectMany(u => u.bets).Concat(p.others).Count(r => r.prediction_id == p.id && r.friend_id == f.user_id && r.answer_id == b.answer_id) });
				if (answers.Count == 0) continue;
				double Rate(Func<Prophecy, bool> which)
				{
					var settled = prophecies.Where(x => x.correct != 0 && which(x) && x.others.Any(b => b.user_id == f.user_id)).ToList();
					return settled.Count == 0 ? 0 : 100.0 * settled.Count(x => x.others.Any(b => b.user_id == f.user_id && b.answer_id == x.correct)) / settled.Count;
				}
				// The client reads this iconSrc as the whole icon name: the one the class lists give as sex and their (empty) iconSrc.
				list.Add(new JsonObject { ["friendId"] = f.user_id, ["friendName"] = f.name, ["friendLevel"] = f.level, ["iconSrc"] = f.sex.ToString(),
					["friendAllPercent"] = f.results == 0 ? 0 : 100.0 * f.hits / f.results, ["friendJanePercent"] = Rate(x => x.type == p.type), ["friendAnswers"] = answers });
			}
			return list;
		}

		static long Unix(DateTime t) { return new DateTimeOffset(t).ToUnixTimeSeconds(); }

		/// <summary>What a hit bet pays: its gold at its odds, twice the odds when declared confident (as the result shows them).</summary>
		static int Payout(ProphecyBet bet) { return (int)(bet.amount * bet.ods * (bet.confident == 1 ? 2 : 1)); }

		void RoutesProphecy()
		{
			DateTime now = DateTime.UtcNow;
			prophecies.Add(new Prophecy { id = 1, type = 1, head = "Weather", detail = "Will it rain tomorrow?", jan = "Clouds gather.", jan_answer = "It rained.",
				answers = new[] { "Rain", "Sun", "Snow" }, pool = new[] { 300, 600, 100 }, release = now.AddHours(-2), deadline = now.AddDays(1) });
			prophecies.Add(new Prophecy { id = 2, type = 2, head = "Sports", detail = "Who wins the match?", jan = "Both are strong.", jan_answer = "The home side won.",
				answers = new[] { "Home", "Away" }, pool = new[] { 500, 500 }, release = now.AddHours(-1), deadline = now.AddDays(2) });
			prophecies.Add(new Prophecy { id = 3, type = 9, head = "Special", detail = "Which card is drawn?", jan = "One of three.", jan_answer = "The Star.",
				answers = new[] { "The Star", "The Moon", "The Sun" }, pool = new[] { 200, 200, 200 }, release = now.AddHours(-3), deadline = now.AddHours(12) });
			prophecies.Add(new Prophecy { id = 4, type = 3, head = "Music", detail = "Which song tops the chart?", jan = "A close race.", jan_answer = "The ballad.",
				answers = new[] { "The ballad", "The dance tune" }, pool = new[] { 400, 100 }, release = now.AddMinutes(-30), deadline = now.AddDays(3) });
			// The classmates' bets and tweets on the first two.
			prophecies[0].others.Add(new ProphecyBet { prediction_id = 1, user_id = classmates[0].user_id, answer_id = 1, amount = 200, confident = 1, ods = 3.3 });
			prophecies[0].others.Add(new ProphecyBet { prediction_id = 1, user_id = classmates[1].user_id, answer_id = 2, amount = 100, ods = 1.6 });
			prophecies[1].others.Add(new ProphecyBet { prediction_id = 2, user_id = classmates[0].user_id, answer_id = 2, amount = 50, ods = 2.0 });
			prophecies[0].tweets.Add(new ProphecyTweet { name = classmates[0].name, account = "classmate" + classmates[0].user_id, text = "Rain, I am sure of it.", date = now.AddHours(-1) });
			prophecies[0].tweets.Add(new ProphecyTweet { name = classmates[1].name, account = "classmate" + classmates[1].user_id, text = "The sky says sun.", date = now.AddMinutes(-20) });

			Route("prediction/list", q =>
			{
				ProphecyUser user = ProphecyUserOf(q);
				var list = new JsonArray();
				foreach (Prophecy p in prophecies.Where(x => x.correct == 0))
				{
					double[] ods = ProphecyOds(p);
					var answers = new JsonArray();
					for (int i = 0; i < p.answers.Length; i++)
					{
						ProphecyBet bet = user.bets.FirstOrDefault(b => b.prediction_id == p.id && b.answer_id == i + 1);
						answers.Add(new JsonObject { ["id"] = i + 1, ["text"] = p.answers[i], ["amount"] = bet?.amount ?? -1,
							["amountOds"] = bet?.ods ?? ods[i], ["confidenceFlag"] = bet?.confident ?? 0, ["freeRideTo"] = bet?.friend_id ?? 0 });
					}
					list.Add(new JsonObject { ["id"] = p.id, ["newFlag"] = user.bets.Any(b => b.prediction_id == p.id) ? 0 : 1,
						["predictFlag"] = user.bets.Any(b => b.prediction_id == p.id) ? 1 : 0, ["type"] = p.type,
						["time"] = (long)Math.Max(0, (p.deadline - DateTime.UtcNow).TotalSeconds), ["head"] = p.head, ["detail"] = p.detail, ["jan"] = p.jan,
						["releaseDate"] = Unix(p.release), ["odsFixingTime"] = (long)Math.Max(0, (p.deadline - DateTime.UtcNow).TotalSeconds - 3600),
						["onceAnswerFlag"] = p.type == 9 ? 1 : 0, ["answerlist"] = answers, ["friend"] = ProphecyFriends(q, p),
						["enemy"] = ProphecyEnemy(p), ["predictionPossibleCnt"] = p.type == 9 ? 1 : 0,
						["tweetId"] = p.id.ToString() });
				}
				return list.Count == 0 ? new JsonObject { ["code"] = 20008 } : new JsonObject { ["prediction"] = list };
			});

			Route("prediction/getOds", q =>
			{
				Prophecy p = prophecies.First(x => x.id == DataInt(q, "predictionId"));
				double[] ods = ProphecyOds(p);
				var list = new JsonArray();
				for (int i = 0; i < ods.Length; i++) list.Add(new JsonObject { ["answerId"] = i + 1, ["ods"] = ods[i], ["trend"] = "0" });
				return new JsonObject { ["ods"] = new JsonObject { ["time"] = (long)Math.Max(0, (p.deadline - DateTime.UtcNow).TotalSeconds), ["answerList"] = list } };
			});

			Route("prediction/predict", q =>
			{
				ProphecyUser user = ProphecyUserOf(q);
				Player account = AccountOf(q);
				Prophecy p = prophecies.FirstOrDefault(x => x.id == DataInt(q, "predictionId") && x.correct == 0);
				int answer = DataInt(q, "answerId"), amount = DataInt(q, "investmentAmount"), friend = DataInt(q, "friendId");
				// A ride on a friend's choice bets what the friend bet there, paid with a ride ticket (item 1): no gold, no PP.
				bool ride = friend > 0;
				if (p == null || answer < 1 || answer > p.answers.Length || amount < 0 || (!ride && amount > account.gold)) return new JsonObject { ["code"] = 20001 };
				if (ride && (account.items.GetValueOrDefault(1) < 1 || !p.others.Any(b => b.user_id == friend && b.answer_id == answer && b.amount == amount)
					|| !classmates.Any(c => c.user_id == friend && Social(q).friends.Contains(c.friend_id)))) return new JsonObject { ["code"] = 20001 };
				// A user bets on a choice once; the deck of bets per prophecy is full at the allowed count (special: one).
				int made = user.bets.Count(b => b.prediction_id == p.id);
				if (user.bets.Any(b => b.prediction_id == p.id && b.answer_id == answer) || (p.type == 9 && made >= 1)) return new JsonObject { ["code"] = 20017 };
				// A declaration costs 10 PP (the client's answer_pp_cost_); special prophecies cost none.
				int cost = p.type == 9 || ride ? 0 : 10;
				if (account.pp < cost) return new JsonObject { ["code"] = 20011 };
				// The bet keeps the odds the player saw; then it joins the pool.
				user.bets.Add(new ProphecyBet { prediction_id = p.id, answer_id = answer, amount = amount, confident = DataInt(q, "confidentFlag"),
					friend_id = friend, ods = ProphecyOds(p)[answer - 1] });
				p.pool[answer - 1] += amount;
				if (ride) account.items[1]--;
				else account.gold -= amount;
				account.pp -= cost;
				return new JsonObject { ["pp"] = account.pp, ["maxPp"] = account.max_pp, ["ppRecoveryTime"] = account.PpRecoveryTime(), ["onePpRecoveryTime"] = OnePpRecoveryTime, ["joinPresent"] = new JsonArray() };
			});

			// The prophecy's tweets, newest first.
			Route("prediction/tweet", q =>
			{
				var tweets = new JsonArray();
				foreach (ProphecyTweet t in Enumerable.Reverse(prophecies.FirstOrDefault(x => x.id == DataInt(q, "predictionId"))?.tweets ?? new List<ProphecyTweet>()))
					tweets.Add(new JsonObject { ["name"] = t.name, ["account"] = t.account, ["text"] = t.text, ["tweetDate"] = Unix(t.date) });
				return new JsonObject { ["tweets"] = tweets };
			});

			Route("prediction/jan", q =>
			{
				Prophecy p = prophecies.FirstOrDefault(x => x.id == DataInt(q, "predictionId"));
				return new JsonObject { ["jan"] = p?.jan ?? "", ["janAnswer"] = p != null && p.correct != 0 ? p.jan_answer : "", ["janUrl"] = "", ["janAnswerUrl"] = "" };
			});

			Route("prediction/friendAnsNum", q =>
			{
				ProphecyUser user = ProphecyUserOf(q);
				int id = DataInt(q, "predictionId");
				var nums = new JsonArray();
				foreach (var g in user.bets.Where(b => b.prediction_id == id && b.friend_id > 0).GroupBy(b => b.answer_id))
					nums.Add(new JsonObject { ["answerId"] = g.Key, ["num"] = g.Count() });
				return new JsonObject { ["tadanori"] = new JsonObject { ["frendId"] = 0, ["num"] = nums.Count, ["nums"] = nums } };
			});

			Route("prediction/answerWaitList", q =>
			{
				ProphecyUser user = ProphecyUserOf(q);
				var list = new JsonArray();
				foreach (Prophecy p in prophecies.Where(x => x.correct == 0 && user.bets.Any(b => b.prediction_id == x.id)))
				{
					var answers = new JsonArray();
					for (int i = 0; i < p.answers.Length; i++)
					{
						ProphecyBet bet = user.bets.FirstOrDefault(b => b.prediction_id == p.id && b.answer_id == i + 1);
						answers.Add(new JsonObject { ["id"] = i + 1, ["number"] = i + 1, ["text"] = p.answers[i], ["amount"] = bet?.amount ?? -1,
							["amountOds"] = bet?.ods ?? 0, ["confidenceFlag"] = bet?.confident ?? 0, ["freeRideTo"] = bet?.friend_id ?? 0 });
					}
					list.Add(new JsonObject { ["id"] = p.id, ["type"] = p.type, ["head"] = p.head, ["detail"] = p.detail, ["jan"] = p.jan,
						["releaseDate"] = Unix(p.release), ["endDate"] = p.deadline.ToString("yyyy/MM/dd HH:mm"), ["predictFlag"] = 1, ["arcanaId"] = 0,
						["answerlist"] = answers, ["friend"] = ProphecyFriends(q, p), ["enemy"] = ProphecyEnemy(p),
						["predictionPossibleCnt"] = p.type == 9 ? 1 : 0 });
				}
				return list.Count == 0 ? new JsonObject { ["code"] = 20008 } : new JsonObject { ["prediction"] = list };
			});

			Route("prediction/oldList", q =>
			{
				ProphecyUser user = ProphecyUserOf(q);
				var list = new JsonArray();
				foreach (Prophecy p in prophecies.Where(x => x.correct != 0))
				{
					var answers = new JsonArray();
					double[] ods = ProphecyOds(p);
					for (int i = 0; i < p.answers.Length; i++)
					{
						ProphecyBet bet = user.bets.FirstOrDefault(b => b.prediction_id == p.id && b.answer_id == i + 1);
						answers.Add(new JsonObject { ["id"] = i + 1, ["text"] = p.answers[i], ["ods"] = ods[i], ["amount"] = bet?.amount ?? -1,
							["amountOds"] = bet?.ods ?? 0, ["confidenceFlag"] = bet?.confident ?? 0, ["freeRideTo"] = bet?.friend_id ?? 0 });
					}
					list.Add(new JsonObject { ["id"] = p.id, ["type"] = p.type, ["head"] = p.head, ["detail"] = p.detail, ["janAnswer"] = p.jan_answer,
						["openAnswerDate"] = p.deadline.ToString("yyyy/MM/dd HH:mm"), ["releaseDate"] = Unix(p.release),
						["userAnswerFlag"] = user.seen.Contains(p.id) ? 1 : 0, ["answerId"] = new JsonArray(new JsonObject { ["id"] = p.correct }),
						["answerList"] = answers, ["friend"] = ProphecyFriends(q, p), ["predictionPossibleCnt"] = p.type == 9 ? 1 : 0 });
				}
				return list.Count == 0 ? new JsonObject { ["code"] = 20008 } : new JsonObject { ["prediction"] = list };
			});

			// The first result waiting for the user, with the user's bets and their payout; none: no "prediction".
			Route("prediction/answer", q =>
			{
				ProphecyUser user = ProphecyUserOf(q);
				if (user.unseen.Count == 0) return new JsonObject();
				Prophecy p = prophecies.First(x => x.id == user.unseen[0]);
				var answers = new JsonArray();
				double[] ods = ProphecyOds(p);
				for (int i = 0; i < p.answers.Length; i++)
					answers.Add(new JsonObject { ["id"] = i + 1, ["number"] = i + 1, ["odsDefault"] = ods[i], ["predictId"] = p.id, ["text"] = p.answers[i] });
				var user_answers = new JsonArray();
				int payout = 0, bonus = 0;
				Player account = AccountOf(q);
				foreach (ProphecyBet bet in user.bets.Where(b => b.prediction_id == p.id))
				{
					user_answers.Add(new JsonObject { ["bet"] = bet.amount, ["freeRideTo"] = bet.friend_id, ["number"] = bet.answer_id, ["ods"] = bet.ods,
						["predictId"] = p.id, ["userId"] = 1, ["confidenceFlag"] = bet.confident, ["cntFreeRidden"] = Riders(account, bet) });
					if (bet.answer_id == p.correct) { int rider = RiderBonus(account, bet); payout += Payout(bet) + rider; bonus += rider; }
				}
				int exp = payout > 0 ? HitExp : 0, level = account.AfterExp(exp).level;
				return new JsonObject { ["prediction"] = new JsonObject { ["answerList"] = answers,
					["correctList"] = new JsonArray(new JsonObject { ["number"] = p.correct, ["predictId"] = p.id }), ["userAnsList"] = user_answers,
					["head"] = p.head, ["detail"] = p.detail, ["type"] = p.type, ["id"] = p.id, ["janAnswer"] = p.jan_answer,
					// The exp a hit gives (HitExp) and the level the account reaches with it (answerDone adds it).
					["user_info"] = new JsonObject { ["exp"] = exp, ["level"] = level, ["maxPp"] = account.max_pp,
						["nextExp"] = LevelStep(level + 1), ["onePpRecoveryTime"] = OnePpRecoveryTime, ["ppRecoveryTime"] = account.PpRecoveryTime(), ["getAmethyst"] = LevelAmethyst(account.level, level) },
					["giveawayAmount"] = payout, ["totalAmount"] = account.gold + payout, ["friendBonus"] = bonus, ["cancelFlag"] = p.cancelled } };
			});

			// The user has seen the result: the payout and a hit's exp are credited and the record counts it.
			Route("prediction/answerDone", q =>
			{
				ProphecyUser user = ProphecyUserOf(q);
				int id = DataInt(q, "predictionId");
				if (!user.unseen.Remove(id)) return new JsonObject();
				Prophecy p = prophecies.First(x => x.id == id);
				user.seen.Add(id);
				// A cancelled prophecy gives the gold bet back (rides were paid with a ticket) and is no result.
				if (p.cancelled)
				{
					AccountOf(q).gold += user.bets.Where(b => b.prediction_id == id && b.friend_id == 0).Sum(b => b.amount);
					return new JsonObject();
				}
				user.answer_count++;
				// A prophecy counts one hit when a bet was on the correct choice (a confident hit when that bet was).
				ProphecyBet hit = user.bets.FirstOrDefault(b => b.prediction_id == id && b.answer_id == p.correct);
				if (hit != null)
				{
					int paid = Payout(hit) + RiderBonus(AccountOf(q), hit);
					AccountOf(q).gold += paid;
					if (paid > 0) AccountOf(q).GainExp(HitExp);
					user.hit_count++;
					if (hit.confident == 1) user.confidence_hit_count++;
					user.best_ods = Math.Max(user.best_ods, hit.ods);
				}
				user.run = hit != null ? user.run + 1 : 0;
				return new JsonObject();
			});

			Route("common/info", q =>
			{
				ProphecyUser user = ProphecyUserOf(q);
				List<JsonObject> ranks = ProphecyRanking(q);
				int index = ranks.FindIndex(r => (bool)r["isMy"]);
				return new JsonObject { ["id"] = index + 1, ["userId"] = ranks[index]["userId"].GetValue<int>(), ["ranking"] = (int)ranks[index]["ranking"], ["rankingIndex"] = index,
					["upperPositionPercent"] = Math.Round(100.0 * (index + 1) / ranks.Count, 1), ["hitCount"] = user.hit_count,
					["confidenceHitCount"] = user.confidence_hit_count, ["answerCount"] = user.answer_count, ["userTotal"] = ranks.Count };
			});

			Route("common/getRecordRanking", q =>
			{
				List<JsonObject> ranks = ProphecyRanking(q);
				// Ranks beginRank to beginRank + rankingCount - 1, the part below rank 1 cut off (the client asks from
				// rank 0 or below near the top).
				int first = DataInt(q, "beginRank"), last = first + DataInt(q, "rankingCount") - 1;
				var list = new JsonArray();
				foreach (JsonObject r in ranks.Where(r => (int)r["ranking"] >= first && (int)r["ranking"] <= last)) list.Add(r);
				return new JsonObject { ["summaryTime"] = now.ToString("yyyy/MM/dd HH:mm"), ["ranks"] = list };
			});

		}

		/// <summary>The hit ranking: the user among the classmates (RoutesSocial.cs, their records), by hit rate then hits;
		/// rank 1 first, each row's id its rank.</summary>
		List<JsonObject> ProphecyRanking(JsonObject q)
		{
			ProphecyUser user = ProphecyUserOf(q);
			SocialState social = Social(q);
			var rows = classmates.Select(c => (player: c, hits: c.hits, confident: c.confident_hits, answers: c.results))
				.Append((player: social.me, hits: user.hit_count, confident: user.confidence_hit_count, answers: user.answer_count)).ToList();
			double Rate(int hits, int answers) { return answers == 0 ? 0 : Math.Round((double)hits / answers, 3); }
			rows.Sort((a, b) => Rate(b.hits, b.answers) != Rate(a.hits, a.answers) ? Rate(b.hits, b.answers).CompareTo(Rate(a.hits, a.answers)) : b.hits.CompareTo(a.hits));
			var list = new List<JsonObject>();
			for (int i = 0; i < rows.Count; i++)
				list.Add(new JsonObject { ["userId"] = rows[i].player.user_id, ["id"] = i + 1, ["userName"] = rows[i].player.name, ["level"] = rows[i].player.level,
					["ranking"] = i + 1, ["rankingIndex"] = i, ["hitaverage"] = Rate(rows[i].hits, rows[i].answers), ["hitCount"] = rows[i].hits,
					["confidenceHitCount"] = rows[i].confident, ["isMy"] = rows[i].player == social.me, ["isFriend"] = social.friends.Contains(rows[i].player.friend_id) });
			return list;
		}
	}
}
