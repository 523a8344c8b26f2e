// Stand-in for the game server's story and event endpoints: the chapter list and what the player has read
// (story/info, story/readEnd; per account, see Accounts.cs), written answers judged by each question's own answer
// (story/answer), the special event's votes, vote rewards and bonus (vote/*, common/eventSpecialBonus) and its
// battle's start (battle/eventBattleStart).
// Two chapters: the tutorial book (id 1, shown as 0) with the character introductions, and chapter 1 (id 2, shown
// as 1) whose parts open one after another as they are read; a vote count per arcana. The introductions' character
// archives (CPKs) are made in memory and served from the CDN.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The chapters (id, number shown, parts): the tutorial book holds the character introductions (part id =
		/// category + 10); chapter 1's first part is the prologue.</summary>
		static readonly (int id, int disp, int[] parts)[] chapters_ = { (1, 0, new[] { 11, 12, 13 }), (2, 1, new[] { 1, 2, 3 }) };
		/// <summary>The characters each part opens for the introductions.</summary>
		static readonly Dictionary<int, string> open_character_ = new Dictionary<int, string> { [1] = "1,2", [2] = "3" };
		/// <summary>The answer to each written question, by (chapter id, part, question): chapter 1's part 2 asks one.</summary>
		static readonly Dictionary<(int, int, int), string> answers_ = new Dictionary<(int, int, int), string> { [(2, 2, 1)] = "The Fool" };
		/// <summary>The arcana the event's vote is between (their ids), the votes per arcana id, the player's own, and
		/// vote rewards already received.</summary>
		static readonly int[] vote_candidates_ = { 1, 2, 3 };
		public readonly Dictionary<int, int> votes = vote_candidates_.ToDictionary(id => id, id => 0);
		int self_votes_;
		readonly HashSet<int> vote_rewards_got_ = new HashSet<int>();
		/// <summary>Vote totals that give a reward (reward id = index + 1) and the arcana each gives.</summary>
		static readonly int[] vote_reward_steps_ = { 1, 10 };

		/// <summary>The introductions' characters (the player's model for each sex, then the others), by their archive
		/// names.</summary>
		static readonly string[] introduce_characters_ = { "player_male", "player_female", "rin" };

		void RoutesStory()
		{
			// Each character's archive (story/character): its pose table, file list and a blank body image; and the
			// archive of the characters' prefab bundles (chara/name), blank, as the engine reads no bundle format.
			foreach (string name in introduce_characters_)
				cdn_files_["story/character/" + name + ".cpk"] = Cpk((name + "/face_pairs.txt", "A1:" + name + "_eyes_00," + name + "_mouth_00," + name + "_head_00"),
					(name + "/file_list.txt", "body_A.png"), (name + "/body_A.png", "\0"));
			cdn_files_["StoryChara_Android.cpk"] = Cpk(introduce_characters_.Select(name => ("chara/" + name, "bundle")).ToArray());
			Route("story/info", q => new JsonObject
			{
				["chapters"] = new JsonArray(chapters_.Select(c => (JsonNode)Chapter(AccountOf(q), c.id, c.disp, c.parts)).ToArray()),
			});
			Route("story/readEnd", q =>
			{
				// Reads are kept as (number shown, part).
				int chapter = (int)q["data"]["chapter"];
				int disp = chapters_.FirstOrDefault(c => c.id == chapter).disp;
				bool first = AccountOf(q).stories_read.Add((disp, (int)q["data"]["story"]));
				var answer = new JsonObject
				{
					["rewardType"] = 1, ["rewardId"] = 0, ["rewardQuantity"] = first ? 100 : 0,
					["rewardName"] = first ? "gold" : "",
				};
				// A reply with "response" set means the part had been read before.
				if (!first) answer["response"] = 1;
				return answer;
			});
			// Judged by the question's answer: right (1) or wrong (0).
			Route("story/answer", q => new JsonObject
			{
				["response"] = answers_.GetValueOrDefault(((int)q["data"]["chapter"], (int)q["data"]["story"], (int)q["data"]["question"])) is string right
					&& right == (string)q["data"]["answer"] ? 1 : 0,
			});

			Route("vote/userInfo", q => new JsonObject
			{
				["userInfoResponse"] = new JsonObject
				{
					["rewardsByVoteTotal"] = VoteRewards(), ["selfVoteTotalNumber"] = self_votes_, ["isEventOpen"] = true,
				},
			});
			Route("vote/info", q => new JsonObject
			{
				["infoResponse"] = new JsonObject
				{
					// Every candidate, with its votes so far: the client lists these to vote for.
					["votesTotal"] = Listed(votes.Select(v => (JsonNode)new JsonObject { ["arcanaId"] = v.Key, ["vote"] = v.Value })),
				},
			});
			Route("vote/vote", q =>
			{
				var mine = new Dictionary<int, int>();
				foreach (JsonNode entry in q["data"]["jsonUserVotes"].AsArray())
				{
					JsonNode vote = JsonNode.Parse((string)entry);
					int arcana = (int)vote["arcanaId"], count = (int)vote["vote"];
					votes[arcana] = votes.GetValueOrDefault(arcana) + count;
					mine[arcana] = mine.GetValueOrDefault(arcana) + count;
					self_votes_ += count;
				}
				return new JsonObject
				{
					["voteResponse"] = new JsonObject
					{
						["specialBonusFlag"] = false,
						["voteSpRewardBonus"] = new JsonObject { ["presentList"] = new JsonArray(Present(2, 1, 1, "vote ticket")) },
						["votesTotal"] = Listed(votes.Select(v => (JsonNode)new JsonObject
						{
							["arcanaId"] = v.Key, ["voteTotal"] = v.Value, ["thisUserVote"] = mine.GetValueOrDefault(v.Key),
						})),
						["rewardsByVoteTotal"] = VoteRewards(),
					},
				};
			});
			Route("vote/getReward", q =>
			{
				int reward = (int)q["data"]["rewardId"];
				bool given = reward >= 1 && reward <= vote_reward_steps_.Length && self_votes_ >= vote_reward_steps_[reward - 1] && vote_rewards_got_.Add(reward);
				return new JsonObject { ["presentList"] = given ? new JsonArray(Present(3, reward, 1, "arcana")) : new JsonArray() };
			});
			Route("common/eventSpecialBonus", q => new JsonObject { ["presentList"] = new JsonArray(Present(1, 0, 100, "gold")) });
			// The event's battle starts as a battle/start does (the battle routes keep the battle).
			Route("battle/eventBattleStart", q => routes_["battle/start"](q));
		}

		/// <summary>A chapter with its parts: read (2), open (1: an introduction, the first part, the next after a read
		/// one) or locked (0).</summary>
		static JsonObject Chapter(Player p, int chapter_id, int disp, int[] parts)
		{
			HashSet<int> read = p.stories_read.Where(r => r.Item1 == disp).Select(r => r.Item2).ToHashSet();
			var storys = new JsonArray();
			for (int i = 0; i < parts.Length; i++)
			{
				int id = parts[i];
				bool open = disp == 0 || i == 0 || read.Contains(parts[i - 1]);
				storys.Add(new JsonObject
				{
					["id"] = id, ["status"] = read.Contains(id) ? 2 : open ? 1 : 0, ["battleFlag"] = 0, ["arcanaId"] = 0,
					["tutorialFlag"] = disp == 1 && id == 1 ? 1 : 0, ["introductionFlag"] = disp == 0 ? 1 : 0, ["eventFlag"] = 0,
					["openCharacter"] = disp == 1 ? open_character_.GetValueOrDefault(id, "") : "", ["dataUrl"] = "", ["storyId"] = id,
				});
			}
			return new JsonObject
			{
				["id"] = chapter_id, ["chapterDisp"] = disp, ["chapterTitle"] = disp == 0 ? "Tutorial" : "Chapter " + disp,
				["rewardType"] = 1, ["rewardId"] = 0, ["rewardQuantity"] = 100, ["rewardName"] = "gold", ["storys"] = storys,
			};
		}

		/// <summary>The vote-total rewards the player has reached and not yet received, each with its arcana to
		/// choose from (the entry's id is the reward id vote/getReward takes).</summary>
		JsonArray VoteRewards()
		{
			var list = new JsonArray();
			for (int i = 0; i < vote_reward_steps_.Length; i++)
			{
				if (self_votes_ < vote_reward_steps_[i] || vote_rewards_got_.Contains(i + 1)) continue;
				list.Add(new JsonObject
				{
					["achievedVoteNumber"] = vote_reward_steps_[i],
					["arcanaList"] = new JsonArray(new JsonObject { ["id"] = i + 1, ["arcanaId"] = i + 1, ["number"] = 1 }),
				});
			}
			return list;
		}

		/// <summary>A stand-in CPK: a zip archive of the named files.</summary>
		static byte[] Cpk(params (string name, string text)[] files)
		{
			var bytes = new System.IO.MemoryStream();
			using (var zip = new System.IO.Compression.ZipArchive(bytes, System.IO.Compression.ZipArchiveMode.Create))
				foreach (var (name, text) in files)
					using (var writer = new System.IO.StreamWriter(zip.CreateEntry(name).Open())) writer.Write(text);
			return bytes.ToArray();
		}

		static JsonObject Present(int type, int id, int quantity, string name)
		{
			return new JsonObject { ["rewardType"] = type, ["rewardId"] = id, ["rewardQuantity"] = quantity, ["rewardName"] = name };
		}

		static JsonArray Listed(IEnumerable<JsonNode> items) { return new JsonArray(items.ToArray()); }
	}
}
