// Stand-in for the game server's story and event endpoints: the chapter list and what the player has read
// (story/info, story/readEnd; per account, see Accounts.cs), written answers judged by each question's own answer
// (story/answer), the special event's votes, vote rewards and bonus (vote/*, common/eventSpecialBonus) and its
// battle's start (battle/eventBattleStart).
// Two chapters: the tutorial book (id 1, shown as 0) with the character introductions, and chapter 1 (id 2, shown
// as 1) whose parts open one after another as they are read (or as a print's challenge opens them, Accounts.cs); a
// vote count per arcana. The introductions' character archives (CPKs) are made in memory and served from the CDN.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The chapters (id, number shown, title, parts): the tutorial book holds the launcher's tutorials (part =
		/// TutorialSequence, RoutesTitle.TutorialStories) and the character introductions (part id = category + 10); chapter
		/// 1's first part is the prologue.</summary>
		static readonly (int id, int disp, string title, int[] parts)[] chapters_ = { (1, 0, "Tutorial", new[] { 1, 2, 3, 4, 5, 11, 12, 13 }), (2, 1, "The Fool Sets Out", new[] { 1, 2, 3 }) };
		/// <summary>A chapter's reward for the first read of its last part, as the chapter names it and the present box pays
		/// it (the tutorial book has none): its kind (2 gold), id and amount.</summary>
		static readonly (int type, int id, int quantity) story_reward_ = (2, 0, 100);
		/// <summary>The characters each part opens for the introductions.</summary>
		static readonly Dictionary<int, string> open_character_ = new Dictionary<int, string> { [1] = "1,2", [2] = "3" };
		/// <summary>The answer to each written question, by (chapter id, part, question): chapter 1's part 2 asks one.</summary>
		static readonly Dictionary<(int, int, int), string> answers_ = new Dictionary<(int, int, int), string> { [(2, 2, 1)] = "The Fool" };
		/// <summary>The arcana the event's vote is between (their ids) and the votes per arcana id of all accounts (each
		/// account keeps its own and the vote rewards it took, Accounts.cs).</summary>
		static readonly int[] vote_candidates_ = { 1, 2, 3 };
		public readonly Dictionary<int, int> votes = vote_candidates_.ToDictionary(id => id, id => 0);
		/// <summary>Whether the event's voting is open (vote/userInfo; open today).</summary>
		public bool vote_open = true;
		/// <summary>Vote totals that give a reward (reward id = index + 1) and the arcana each gives.</summary>
		static readonly (int total, int arcana)[] vote_reward_steps_ = { (1, 3), (10, 2) };
		/// <summary>The gold the special event's bonus gives (common/eventSpecialBonus).</summary>
		const int EventBonusGold = 100;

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
				// Reads are kept as (number shown, part). The chapter's reward, which the client only names, goes into the
				// present box on the first read of its last part (none for the tutorial book).
				int chapter = (int)q["data"]["chapter"], story = (int)q["data"]["story"];
				var (_, disp, _, parts) = chapters_.FirstOrDefault(c => c.id == chapter);
				bool first = AccountOf(q).stories_read.Add((disp, story));
				bool paid = first && disp != 0 && parts[^1] == story;
				if (paid) ToPresentBox(AccountOf(q), story_reward_.type, story_reward_.id, story_reward_.quantity);
				var answer = new JsonObject
				{
					["rewardType"] = story_reward_.type, ["rewardId"] = story_reward_.id, ["rewardQuantity"] = paid ? story_reward_.quantity : 0,
					["rewardName"] = paid ? RewardName(story_reward_.type, story_reward_.id) + " ×" + story_reward_.quantity : "",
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
					["rewardsByVoteTotal"] = VoteRewards(AccountOf(q)), ["selfVoteTotalNumber"] = AccountOf(q).votes.Values.Sum(), ["isEventOpen"] = vote_open,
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
				// One vote ticket (item 5) a vote.
				Player account = AccountOf(q);
				var mine = new Dictionary<int, int>();
				foreach (JsonNode entry in q["data"]["jsonUserVotes"].AsArray())
				{
					JsonNode vote = JsonNode.Parse((string)entry);
					mine[(int)vote["arcanaId"]] = mine.GetValueOrDefault((int)vote["arcanaId"]) + (int)vote["vote"];
				}
				if (mine.Values.Sum() > account.items.GetValueOrDefault(5)) return new JsonObject { ["code"] = ErrorShortageTicket };
				account.items[5] = account.items.GetValueOrDefault(5) - mine.Values.Sum();
				foreach (var (arcana, count) in mine)
				{
					votes[arcana] = votes.GetValueOrDefault(arcana) + count;
					account.votes[arcana] = account.votes.GetValueOrDefault(arcana) + count;
				}
				// A vote's reward (the client names it when specialBonusFlag is false): a vote ticket, into the present box.
				ToPresentBox(account, 5, 5, 1);
				return new JsonObject
				{
					["voteResponse"] = new JsonObject
					{
						["specialBonusFlag"] = false,
						["voteSpRewardBonus"] = new JsonObject { ["presentList"] = new JsonArray(Present(5, 5, 1, RewardName(5, 5) + " ×1")) },
						["votesTotal"] = Listed(votes.Select(v => (JsonNode)new JsonObject
						{
							["arcanaId"] = v.Key, ["voteTotal"] = v.Value, ["thisUserVote"] = mine.GetValueOrDefault(v.Key),
						})),
						["rewardsByVoteTotal"] = VoteRewards(account),
					},
				};
			});
			Route("vote/getReward", q =>
			{
				// The reward's arcana, which the client only names, goes into the present box.
				Player account = AccountOf(q);
				int reward = (int)q["data"]["rewardId"];
				bool given = reward >= 1 && reward <= vote_reward_steps_.Length && account.votes.Values.Sum() >= vote_reward_steps_[reward - 1].total
					&& account.vote_rewards_got.Add(reward);
				// A reward not reached or already taken: 30003 (exchanged).
				if (!given) return new JsonObject { ["code"] = 30003 };
				int arcana = vote_reward_steps_[reward - 1].arcana;
				ToPresentBox(account, 3, arcana, 1);
				return new JsonObject { ["presentList"] = new JsonArray(Present(3, arcana, 1, "arcana" + arcana)) };
			});
			Route("common/eventSpecialBonus", q =>
			{
				// Named by the client, paid through the present box.
				ToPresentBox(AccountOf(q), 2, 0, EventBonusGold);
				return new JsonObject { ["presentList"] = new JsonArray(Present(2, 0, EventBonusGold, RewardName(2, 0) + " ×" + EventBonusGold)) };
			});
			// The event's battle costs 5 event battle tickets (item 4; useType 1) or 500 amethyst (useType 2), short of
			// which it is refused (ErrorShortageTicket, ErrorShortageAmethyst); it starts as a battle/start does (the battle routes keep the battle),
			// against the event's arcana (eventFlag).
			Route("battle/eventBattleStart", q =>
			{
				Player account = AccountOf(q);
				if ((int)q["data"]["useType"] == 1)
				{
					if (account.items.GetValueOrDefault(4) < 5) return new JsonObject { ["code"] = ErrorShortageTicket };
					account.items[4] -= 5;
				}
				else if (!Pay(account, 1, 500, 0)) return new JsonObject { ["code"] = ErrorShortageAmethyst };
				JsonObject answer = routes_["battle/start"](q);
				answer["amethyst"] = account.amethyst + account.free_amethyst;
				return answer;
			});
		}

		/// <summary>The special events offered: number 2, a vote among the candidates, with a battle against candidate 1
		/// running this week; number 4, the special print (spPrintFlag: the day's print taken again, then its bonus). Each
		/// banner (type 2: it opens the event's scene) links the event's page, which the replace list (master data) maps to
		/// the number.</summary>
		const string EventPage = "information/event0";
		const string EventReplaceList = "[{\"src\":\"" + EventPage + "2\",\"dst\":\"2\"},{\"src\":\"" + EventPage + "4\",\"dst\":\"4\"}]";

		static JsonObject EventBanner(int number)
		{
			return new JsonObject
			{
				["big"] = "banner/event0" + number + ".png", ["small"] = "banner/event0" + number + "_s.png", ["summon"] = "", ["type"] = 2,
				["url"] = "https://api.game.example/" + EventPage + number,
			};
		}

		/// <summary>The event's sounds, the print's stamp among them (sound list: sheet by cue; sound key list: cue by tag).</summary>
		const string EventSounds = "{\"sheet_name\":\"bgm_i_v1\",\"cue_name\":\"bgm_event\"},{\"sheet_name\":\"se_i_v1\",\"cue_name\":\"event_shine\"}," +
			"{\"sheet_name\":\"se_i_v1\",\"cue_name\":\"event_reward\"},{\"sheet_name\":\"se_i_v1\",\"cue_name\":\"print_stamp\"}";
		const string EventSoundKeys = "{\"sheet_name\":\"BGM_SPECIAL_EVENT\",\"cue_name\":\"bgm_event\"},{\"sheet_name\":\"EVENT_BUTTON_SHINE\",\"cue_name\":\"event_shine\"}," +
			"{\"sheet_name\":\"EVENT_REWARD_POPUP\",\"cue_name\":\"event_reward\"},{\"sheet_name\":\"PRINT_STAMP\",\"cue_name\":\"print_stamp\"}";

		/// <summary>The event's texts (text bank, scene "Event", by tag): counts, reward notes, the new prints left; the
		/// teachers' talks, one balloon page a tag (base_NN_L or _R, the left or right teacher; the page after the last is
		/// missing), whose first page the room's battle menu reads as well; and the vote totals' rewards by total.</summary>
		static (string tag, string text)[] EventTexts()
		{
			return new[]
			{
				("EVENT_BATTLE_TICKET_NUM", "Tickets: {0}"), ("EVENT_CONTEST_ITEM_NAME", "Vote tickets"), ("EVENT_CONTEST_ITEM_NUM_FMT", "{0} held, {1} voted"),
				("EVENT_VOTE_TICKET_NUM2", "{1} of {0} left"), ("EVENT_CONTEST_VOTE_NUM_FMT", "{0} votes"), ("EVENT_GET_SP_REWARD", "You got {0}{1}."),
				("EVENT_VOTE_ACHIEVED_REWARD_ITEM", "{0} {1}×{2}"), ("EVENT_VOTE_ACHIEVED_REWARD_INFO", "You got {0}."),
				("EVENT_REST_SP_PRINT_RECOVERY01", "New prints"), ("EVENT_REST_SP_PRINT_RECOVERY02", "left"),
				("EVENT_AGAIN_PRINT_01_L", "Here is a new print. Do your best!"), ("EVENT_COMPLETE_PRINT_01_L", "You finished the special print! Here is your bonus."),
				("EVENT_BATTLE_READY_ISUSETICKET_01_R", "Use 5 battle tickets for the event battle?"),
				("EVENT_BATTLE_READY_AMETHYST_01_R", "You need 5 battle tickets. Use 500 amethyst instead?"),
				("EVENT_BATTLE_READY_ISUSEAMETHYST_01_R", "Use 500 amethyst instead of the tickets?"),
				("EVENT_BATTLE_READY_RE_AMETHYST_01_R", "500 amethyst will be used. Are you sure?"),
				("EVENT_BATTLE_READY_SHORTAGE_01_R", "Not enough amethyst for the battle."), ("EVENT_BATTLE_READY_01_R", "Off to the battle. Good luck!"),
				("EVENT_CONTEST_ATTENTION_01_L", "Vote for the cards you like best!"), ("EVENT_CONTEST_ATTENTION_02_R", "Each ticket is one vote."),
				("EVENT_CONTEST_VOTE_01_L", "Cast these votes?"), ("EVENT_CONTEST_VOTE_SP_REWARD_01_L", "Thanks for voting! Tap the shining button for your reward."),
				("EVENT_CONTEST_VOTE_COMPLETE_01_L", "Thanks for voting!"), ("EVENT_VOTE_ACHIEVED_REWARD_PRESENT_01_L", "Votes have reached {0}! Your reward: {1}."),
				("EVENT_VOTE_ACHIEVED_CONFIRM_01_L", "Take this card?"),
			}.Concat(vote_reward_steps_.Select(step => ("EVENT_VOTE_ACHIEVED_REWARD_TYPE_" + step.total.ToString("D3"), "a card of your choice"))).ToArray();
		}

		/// <summary>The events' resources: the archive of the button effect's bundle, listed for download; into files
		/// (which the client reads by name, see Packs): their settings (setting_data_NN.json, plain JSON; the print event's
		/// has no battle and no button of its own) and blank pictures (those the settings and the scene name, the image
		/// list's, each candidate's card).</summary>
		void EventResources(Dictionary<string, byte[]> files)
		{
			var settings = new JsonObject
			{
				["eventNo"] = 2, ["title"] = "event_title_02.png", ["background"] = "event_bg_02.png",
				["leftChara"] = new JsonObject { ["bodyFile"] = "event_teacher_l.png", ["balloonTag"] = "BalloonLeft", ["position_x"] = -165, ["position_y"] = -300 },
				["rightChara"] = new JsonObject { ["bodyFile"] = "event_teacher_r.png", ["balloonTag"] = "BalloonRight", ["position_x"] = 244, ["position_y"] = -222 },
				["arcanaInfo"] = new JsonArray(new JsonObject
				{
					["arcanaId"] = vote_candidates_[0], ["banner"] = "event_arcana_01.png",
					["startDate"] = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), ["endDate"] = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss"),
				}),
				["spPrintFlag"] = false, ["festivalFlag"] = false,
				["buttonInfo"] = new JsonObject { ["enable"] = "event_vote_on.png", ["disable"] = "event_vote_off.png", ["function"] = "OnVote", ["position_x"] = 0, ["position_y"] = 0 },
			};
			var print_settings = (JsonObject)settings.DeepClone();
			print_settings["eventNo"] = 4;
			print_settings["arcanaInfo"] = new JsonArray();
			print_settings["spPrintFlag"] = true;
			print_settings["buttonInfo"] = new JsonObject { ["enable"] = "", ["disable"] = "", ["function"] = "", ["position_x"] = 0, ["position_y"] = 0 };
			cdn_files_["SpecialEventEffect_Android.cpk"] = Cpk(("ef_events_button", "bundle"));
			resource_list_.Add(Resource("SpecialEventEffect_Android.cpk", false, cdn_files_["SpecialEventEffect_Android.cpk"].Length));
			files["setting_data_02.json"] = System.Text.Encoding.UTF8.GetBytes(settings.ToJsonString());
			files["setting_data_04.json"] = System.Text.Encoding.UTF8.GetBytes(print_settings.ToJsonString());
			foreach (string picture in new[] { "event_title_02.png", "event_bg_02.png", "event_teacher_l.png", "event_teacher_r.png", "event_arcana_01.png",
				"event_vote_on.png", "event_vote_off.png", "Events_txt_01.png", "Events_txt_02.png", "Events_btn_rank.png", "Events_btn_reset.png",
				"arcana_book.png", "arcana_list_number.png" }.Concat(vote_candidates_.Select(MinorCardPicture)))
				files[picture] = new byte[] { 0 };
			// The banners' pictures, which the home's notice board downloads.
			foreach (string picture in new[] { "banner/event02.png", "banner/event02_s.png", "banner/event04.png", "banner/event04_s.png" }) cdn_files_[picture] = new byte[] { 0 };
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
				bool open = disp == 0 || i == 0 || read.Contains(parts[i - 1]) || p.stories_opened.Contains((disp, id));
				storys.Add(new JsonObject
				{
					["id"] = id, ["status"] = read.Contains(id) ? 2 : open ? 1 : 0, ["battleFlag"] = 0, ["arcanaId"] = 0,
					["tutorialFlag"] = disp == 1 && id == 1 ? 1 : 0, ["introductionFlag"] = disp == 0 ? 1 : 0, ["eventFlag"] = 0,
					["openCharacter"] = disp == 1 ? open_character_.GetValueOrDefault(id, "") : "", ["dataUrl"] = "", ["storyId"] = id,
				});
			}
			return new JsonObject
			{
				["id"] = chapter_id, ["chapterDisp"] = disp, ["chapterTitle"] = chapters_.First(c => c.id == chapter_id).title,
				["rewardType"] = story_reward_.type, ["rewardId"] = story_reward_.id, ["rewardQuantity"] = story_reward_.quantity,
				["rewardName"] = RewardName(story_reward_.type, story_reward_.id), ["storys"] = storys,
			};
		}

		/// <summary>The vote-total rewards the player has reached and not yet received, each with its arcana to
		/// choose from (the entry's id is the reward id vote/getReward takes).</summary>
		static JsonArray VoteRewards(Player account)
		{
			var list = new JsonArray();
			for (int i = 0; i < vote_reward_steps_.Length; i++)
			{
				if (account.votes.Values.Sum() < vote_reward_steps_[i].total || account.vote_rewards_got.Contains(i + 1)) continue;
				list.Add(new JsonObject
				{
					["achievedVoteNumber"] = vote_reward_steps_[i].total,
					["arcanaList"] = new JsonArray(new JsonObject { ["id"] = i + 1, ["arcanaId"] = vote_reward_steps_[i].arcana, ["number"] = 1 }),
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
