// Stand-in for the game server's social endpoints (class room, friends, another player's detail, own profile
// edit): a small class of other players, and per account (Accounts.cs, which holds the profile and wallet) the
// player's friends and the requests sent and received. Answers /user/updateInfo in both of its shapes ({today_fortune} for
// UserUpdateAPI, the account's fortune of the day as login draws it; {user_info} for GetUserInfoAPI).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>A player as the social endpoints show it (for the session's own player, its account's profile).</summary>
		public class SocialPlayer
		{
			public int user_id;
			public string name;
			public string friend_id;
			public int sex = 1;
			public int level = 1;
			public int contribution;
			public string introduction = "";
			public string birthday = "";
			/// <summary>The player's prophecy record: results seen, hits among them, and confident hits among those.</summary>
			public int results, hits, confident_hits;
		}

		/// <summary>What the social endpoints keep for one account's player.</summary>
		public class SocialState
		{
			public SocialPlayer me = new SocialPlayer { name = "", friend_id = "" };
			public List<string> friends = new List<string>();
			/// <summary>Friend ids this player asked (the client's requestList).</summary>
			public List<string> sent = new List<string>();
			/// <summary>Friend ids that asked this player (the client's approvalWaitList).</summary>
			public List<string> received = new List<string>();
		}

		public const int MaxFriendCount = 50;
		public const int ClassId = 1, ClassTotal = 10;

		/// <summary>The player's classmates; the last of them has asked each new player to be friends.</summary>
		public readonly List<SocialPlayer> classmates = Enumerable.Range(1, 5).Select(i => new SocialPlayer
		{
			user_id = 1000 + i, name = "Classmate " + i, friend_id = (2000000000 + 1000 + i).ToString(), sex = 1 + i % 2,
			level = 10 - i, contribution = 600 - 100 * i, introduction = "Hello from classmate " + i, results = 8 + 2 * i, hits = 6 - i, confident_hits = (6 - i) / 2,
		}).ToList();

		readonly Dictionary<Player, SocialState> social_ = new Dictionary<Player, SocialState>();

		/// <summary>The state of the account that asks (by its sessionId), its player as the account describes it.</summary>
		public SocialState Social(JsonObject q) { return Social(AccountOf(q)); }

		/// <summary>The state of an account (a test's before its login), its player as the account describes it.</summary>
		public SocialState Social(Player account)
		{
			lock (social_)
			{
				if (!social_.TryGetValue(account, out var s))
				{
					s = new SocialState();
					s.received.Add(classmates[classmates.Count - 1].friend_id);
					social_[account] = s;
				}
				// The default account has no id until the player's own detail names it (class/classmate).
				if (account.user_id != 0) s.me.user_id = (int)account.user_id;
				s.me.name = account.name;
				s.me.friend_id = account.friend_id;
				if (account.sex != 0) s.me.sex = account.sex;
				s.me.birthday = account.birthday;
				s.me.introduction = account.introduction;
				s.me.level = account.level;
				return s;
			}
		}

		static JsonObject Error(int code) { return new JsonObject { ["code"] = code, ["error"] = new JsonObject { ["code"] = code, ["messages"] = new JsonArray() } }; }

		SocialPlayer Classmate(string friend_id) { return classmates.Find(p => p.friend_id == friend_id); }

		/// <summary>Classmates and the player by contribution, highest first (ranks start at 1).</summary>
		List<SocialPlayer> PrivateOrder(SocialState s)
		{
			return classmates.Concat(new[] { s.me }).OrderByDescending(p => p.contribution).ToList();
		}

		static JsonObject Equipments(int sex)
		{
			// Equipment ids: sex, category (2 digits), item (3), colour (2); named as login names the clothes.
			JsonObject part(int category) { int id = sex * 10000000 + category * 100000 + 100; return new JsonObject { ["equipId"] = id, ["equipName"] = "equip " + id }; }
			return new JsonObject { ["face"] = part(3), ["hair"] = part(2), ["wear"] = part(5) };
		}

		/// <summary>Face and hair as equipment ids (the client cuts the item and colour out of them).</summary>
		static JsonObject CharaMakeData(int sex)
		{
			return new JsonObject { ["sex"] = sex, ["headId"] = 0, ["hairId"] = sex * 10000000 + 2 * 100000 + 100, ["hairColorId"] = 0, ["faceId"] = sex * 10000000 + 3 * 100000 + 100, ["eyeId"] = 0 };
		}

		/// <summary>A title's name from the titles there are (RoutesRoom); a classmate's title is title 1, which every account holds.</summary>
		string TitleName(int id) { return room_titles_.Find(t => t.id == id)?.name ?? ""; }

		JsonObject FriendEntry(SocialPlayer p)
		{
			return new JsonObject
			{
				["name"] = p.name, ["level"] = p.level, ["lastLoginDate"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["friendRegistDate"] = 0, ["friendId"] = p.friend_id,
				["friendInfo"] = new JsonObject { ["userId"] = p.user_id, ["degreeName"] = TitleName(1), ["contribution"] = p.contribution, ["point"] = 0, ["hittimes"] = p.hits, ["totalPrediction"] = p.results },
				["charaMakeData"] = CharaMakeData(p.sex),
				["equipment"] = new JsonObject { ["caneId"] = 0, ["hatId"] = 0, ["clothesId"] = 0, ["cloakId"] = 0, ["shoesId"] = 0, ["accessoryId"] = 0 },
			};
		}

		JsonArray Entries(IEnumerable<string> friend_ids)
		{
			return new JsonArray(friend_ids.Select(Classmate).Where(p => p != null).Select(p => (JsonNode)FriendEntry(p)).ToArray());
		}

		void RoutesSocial()
		{
			Route("class/info", q =>
			{
				SocialState s = Social(q);
				int private_rank = PrivateOrder(s).IndexOf(s.me) + 1;
				// The player sits among the classmates once the server knows their id, under the title in their first slot (a classmate under title 1).
				int title = AccountOf(q).titles.FirstOrDefault();
				var users = new JsonArray(classmates.Concat(s.me.user_id != 0 ? new[] { s.me } : new SocialPlayer[0]).Select(p => (JsonNode)new JsonObject
				{
					["userId"] = p.user_id, ["sex"] = p.sex, ["iconSrc"] = "", ["userName"] = p.name, ["level"] = p.level,
					["degreeOfContribution"] = p.contribution.ToString(), ["degreeId"] = p == s.me ? title : 1,
					["degreeName"] = TitleName(p == s.me ? title : 1), ["introduction"] = p.introduction, ["isFriend"] = s.friends.Contains(p.friend_id),
				}).ToArray());
				long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				var schedule = new JsonObject { ["startTime"] = now, ["endTime"] = now + 7 * 86400, ["blurTime"] = now, ["nowBattle"] = false, ["nowTime"] = now, ["koUserId"] = -1, ["foundUserId"] = -1 };
				GreatArcanaSchedule(schedule);
				return new JsonObject
				{
					["classId"] = ClassId, ["colorId"] = 1, ["classRankId"] = 1, ["rank"] = ClassId, ["privateRank"] = private_rank,
					["dispClassRank"] = ClassId, ["dispPrivateRank"] = private_rank, ["contribution"] = s.me.contribution, ["classTotal"] = ClassTotal,
					["bigArcanaPoint"] = classmates.Sum(p => p.contribution) + s.me.contribution, ["users"] = users, ["graduatingClass"] = AccountOf(q).term,
					["schedules"] = new JsonArray(schedule),
				};
			});
			// Class ranking: class k has the k-th most points; the player's class is ClassId, its points its members'
			// contributions (as class/info gives them).
			Route("class/classRanking", q =>
			{
				SocialState s = Social(q);
				JsonObject d = Data(q);
				int begin = Math.Max(1, d["beginRanking"]?.GetValue<int>() ?? 1), count = d["rankingCount"]?.GetValue<int>() ?? 30;
				var ranks = new JsonArray(Enumerable.Range(begin, Math.Max(0, Math.Min(count, ClassTotal - begin + 1))).Select(k => (JsonNode)new JsonObject
				{
					["rank"] = k, ["classRankId"] = 1, ["classId"] = k, ["colorId"] = 1 + (k - 1) % 5,
					["bigArcanaPoint"] = k == ClassId ? classmates.Sum(p => p.contribution) + s.me.contribution : (ClassTotal + 1 - k) * 100,
					["isMyClass"] = k == ClassId, ["dispRank"] = k,
				}).ToArray());
				return new JsonObject { ["ranks"] = ranks, ["summaryTime"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"), ["maxRank"] = ClassTotal };
			});
			Route("class/privateRanking", q =>
			{
				SocialState s = Social(q);
				JsonObject d = Data(q);
				List<SocialPlayer> order = PrivateOrder(s);
				int begin = Math.Max(1, d["beginRanking"]?.GetValue<int>() ?? 1), count = d["rankingCount"]?.GetValue<int>() ?? 30;
				var ranks = new JsonArray(order.Skip(begin - 1).Take(count).Select(p => (JsonNode)new JsonObject
				{
					["rank"] = order.IndexOf(p) + 1, ["userName"] = p.name, ["level"] = p.level, ["iconSrc"] = "", ["classId"] = ClassId, ["classRankId"] = 1,
					["colorId"] = 1, ["contribution"] = p.contribution, ["isMySelf"] = p == s.me, ["userId"] = p.user_id,
					["isFriend"] = s.friends.Contains(p.friend_id), ["dispRank"] = order.IndexOf(p) + 1,
				}).ToArray());
				return new JsonObject { ["ranks"] = ranks, ["summaryTime"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"), ["maxRank"] = order.Count };
			});
			// The class's battles against the week's major arcana, latest first: the great arcana's battles (GreatArcanaLogs),
			// then each member who has contributed attacked it (result type 2), dealing their contribution in damage; another
			// class's log is empty.
			Route("class/classRankingLog", q =>
			{
				bool mine = (Data(q)["classId"]?.GetValue<int>() ?? ClassId) == ClassId;
				string arcana = MajorArcana[DateTime.Today.DayOfYear / 7 % MajorArcana.Length].name;
				var logs = new JsonArray((mine ? GreatArcanaLogs() : new JsonNode[0]).Concat(PrivateOrder(Social(q)).Where(p => mine && p.contribution > 0).Select((p, i) => (JsonNode)new JsonObject
				{
					["userName"] = p.name, ["arcanaName"] = arcana, ["level"] = p.level, ["result"] = new JsonObject { ["type"] = 2, ["damage"] = p.contribution },
					["actionTime"] = DateTime.Now.AddHours(-i - 1).ToString("yyyy-MM-dd HH:mm"), ["userId"] = p.user_id,
				})).ToArray());
				return new JsonObject { ["classRankingLogs"] = logs };
			});
			Route("class/tweet", q => new JsonObject
			{
				["tweets"] = new JsonArray(classmates.Take(2).Select(p => (JsonNode)new JsonObject
				{
					["name"] = p.name, ["account"] = "classmate" + p.user_id, ["text"] = p.introduction, ["tweetDate"] = 0,
				}).ToArray()),
			});
			Route("class/classmate", q =>
			{
				SocialState s = Social(q);
				int user_id = Data(q)["userId"]?.GetValue<int>() ?? 0;
				// Any id that is not a classmate's is the player's own.
				SocialPlayer p = classmates.Find(c => c.user_id == user_id) ?? s.me;
				if (p == s.me) s.me.user_id = user_id;
				int private_rank = PrivateOrder(s).IndexOf(p) + 1;
				// The player wears the account's hair, face and clothes (as login gives them) and muffler, and shows the titles set.
				JsonObject equipments = Equipments(p.sex);
				if (p == s.me) foreach (var part in LoginEquipment(AccountOf(q))) equipments[part.Key] = part.Value.DeepClone();
				return new JsonObject
				{
					["userId"] = p.user_id, ["userName"] = p.name, ["privateRank"] = private_rank, ["contribution"] = p.contribution,
					["degreeOfContribution"] = p.contribution.ToString(), ["isFriend"] = s.friends.Contains(p.friend_id), ["friendId"] = p.friend_id,
					["classRankId"] = 1, ["rank"] = ClassId, ["bigArcanaPoint"] = classmates.Sum(c => c.contribution) + s.me.contribution,
					["colorId"] = 1, ["classId"] = ClassId, ["introduction"] = p.introduction,
					["degrees"] = new JsonArray((p == s.me ? AccountOf(q).titles.Where(id => id > 0) : new[] { 1 }).Select(id => (JsonNode)new JsonObject { ["degreeId"] = id, ["degreeName"] = TitleName(id) }).ToArray()), ["equipments"] = equipments,
					["mufflerFlag"] = p == s.me ? AccountOf(q).muffler : 0, ["sex"] = p.sex, ["maxPrivateRank"] = private_rank, ["maxClassRank"] = ClassId,
					["dispPrivateRank"] = private_rank, ["dispClassRank"] = ClassId,
				};
			});

			Route("friend/info", q =>
			{
				SocialState s = Social(q);
				return new JsonObject
				{
					["friendCnt"] = s.friends.Count, ["maxFriendCnt"] = MaxFriendCount,
					["friendList"] = Entries(s.friends), ["requestList"] = Entries(s.sent), ["approvalWaitList"] = Entries(s.received),
				};
			});
			Route("friend/search", q =>
			{
				SocialPlayer p = Classmate(Data(q)["searchFriendId"]?.GetValue<string>());
				if (p == null) return Error(20028);
				return new JsonObject
				{
					["name"] = p.name, ["level"] = p.level, ["lastLoginDate"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"), ["friendId"] = p.friend_id,
					["friendInfo"] = new JsonObject { ["userId"] = p.user_id, ["introduction"] = p.introduction, ["pp"] = 0, ["degreeName"] = TitleName(1), ["hittimes"] = p.hits, ["totalPrediction"] = p.results, ["constellationId"] = 1 },
					["charaMakeData"] = CharaMakeData(p.sex),
				};
			});
			Route("friend/request", q =>
			{
				SocialState s = Social(q);
				string id = Data(q)["targetFriendId"]?.GetValue<string>();
				if (Classmate(id) == null) return Error(20028);
				if (s.friends.Contains(id) || s.sent.Contains(id)) return Error(20027);
				// A request to a player who had asked already makes them friends.
				if (s.received.Remove(id)) { if (s.friends.Count >= MaxFriendCount) { s.received.Add(id); return Error(20047); } s.friends.Add(id); }
				else s.sent.Add(id);
				return new JsonObject();
			});
			Route("friend/agree", q =>
			{
				SocialState s = Social(q);
				string id = Data(q)["friendRequestId"]?.GetValue<string>();
				if (!s.received.Contains(id)) return Error(20028);
				if (s.friends.Count >= MaxFriendCount) return Error(20047);
				s.received.Remove(id);
				s.friends.Add(id);
				return new JsonObject();
			});
			// Rejects a request received, withdraws one sent, or ends a friendship.
			Route("friend/reject", q =>
			{
				SocialState s = Social(q);
				string id = Data(q)["friendId"]?.GetValue<string>();
				if (!(s.received.Remove(id) | s.sent.Remove(id) | s.friends.Remove(id))) return Error(20028);
				return new JsonObject();
			});

			// UserUpdateAPI sends {userSex?,userBirthday} or {name,introduction} (the user's own name); GetUserInfoAPI
			// sends {}. Both response shapes go out together.
			Route("user/updateInfo", q =>
			{
				JsonObject d = Data(q);
				Player account = AccountOf(q);
				if (d["userSex"] != null) account.personal_sex = d["userSex"].GetValue<int>();
				if (d["userBirthday"] != null) account.birthday = d["userBirthday"].GetValue<string>();
				if (d["introduction"] != null) account.introduction = d["introduction"].GetValue<string>();
				if (d["name"] != null) account.name = d["name"].GetValue<string>();
				SocialState s = Social(q);
				return new JsonObject
				{
					["today_fortune"] = TodayFortune(account),
					["user_info"] = new JsonObject
					{
						["name"] = s.me.name, ["sex"] = s.me.sex, ["level"] = s.me.level, ["pp"] = account.pp, ["maxPp"] = account.max_pp,
						["amethyst"] = account.amethyst + account.free_amethyst, ["gold"] = account.gold, ["ppRecoveryTime"] = account.PpRecoveryTime(), ["onePpRecoveryTime"] = OnePpRecoveryTime, ["ppRecovery"] = PpRecoveryCost, ["ppRecoveryRate"] = PpRecoveryRate,
					},
				};
			});
		}
	}
}
