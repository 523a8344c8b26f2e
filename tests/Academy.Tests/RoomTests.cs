using System;
using System.Linq;
using Academy.Common;
using Academy.Other;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The my-room group's jobs: room, arcana book, clothes, titles, present box, daily print, today's fortune.</summary>
	[Collection("Engine")]
	public sealed class RoomTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			Engine.Reset();
			folder_.Dispose();
		}

		/// <summary>The arcana book from the room's arcana button, the arcanas held and their marks as login brought them
		/// (no protection or major arcana: the type select skips to the minor list). A card opens its detail, which clears
		/// its new and evolved marks on the server and here; its lock button pins the viewed rank, and again unpins it; its
		/// back button returns to the list. A card the server no longer holds answers 30003: the error's button leaves the
		/// detail for the list; its picture enlarges and closes again. On the way, the book reports its challenge (on today's print, open) once, and the
		/// sheet it opens is today's; the header's stamps follow the server's sheet.</summary>
		[Fact]
		public void TheArcanaBookClearsACardsMarksAndLocksItsRank() {
			GameServer.Server.Player user = null;
			using (GameServer.Server server = SceneKit.Login(folder_.path, (_, player) => {
				user = player;
				user.arcana[28] = new GameServer.Server.BattleArcana { arcana_id = 28, is_new = 1, is_evolve = 1 };
				user.arcana[1] = new GameServer.Server.BattleArcana { arcana_id = 1 };
			}, room: true)) {
				Academy.MyRoom.MyRoomManager room = RoomScene.Settle();
				int suit = GameSystem.arcana_manager.GetSuit(28);
				Assert.Equal(1, GameSystem.arcana_manager.arcana_list[suit].isNew);
				var buttons = SceneKit.Get<Academy.MyRoom.MyRoomButton>(room.myroom_menu_, "myroom_button_script_");
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate[]>(buttons, "button_push_")[2]));
				// Today's print shows its stamp (the book's challenge cleared) as the book opens, once: the server pays its reward then.
				int gold = user.gold;
				Academy.DailyPrint.DailyPrintObject sheet = null;
				Assert.True(SceneKit.Tap(() => (sheet = UnityEngine.Object.FindObjectOfType<Academy.DailyPrint.DailyPrintObject>()) != null ? SceneKit.Get<Component>(sheet, "back_button_") : null));
				Assert.StartsWith(DateTime.Today.ToString("yyyy/MM/dd"), SceneKit.Get<UILabel>(sheet, "print_time_label_").text);
				Assert.Equal(gold + 100, user.gold);
				Assert.Equal(new[] { false, true, false }, SceneKit.Get<System.Collections.Generic.List<GameObject>>(GameSystem.header, "print_stamps_").Select(s => s.activeSelf));
				var minor = room.arcana_book_.arcana_card_list.minor_arcana_list;
				var cards = SceneKit.Get<System.Collections.Generic.List<Academy.UI.ButtonTemplate>>(minor, "arcana_icon_button_list_");
				var detail = room.arcana_book_.arcana_detile_view;
				Component lock_button = SceneKit.Get<Component>(detail, "lock_button_");

				Assert.True(SceneKit.Tap(() => cards.Count > suit ? cards[suit] : null));
				Assert.Equal((0, 0, 0, 0), (user.arcana[28].is_new, user.arcana[28].is_evolve, GameSystem.arcana_manager.arcana_list[suit].isNew, GameSystem.arcana_manager.arcana_list[suit].isEvolve));
				Assert.True(SceneKit.Tap(() => lock_button));
				Assert.Equal((1, 1), (user.arcana[28].disp_rank, GameSystem.arcana_manager.arcana_list[suit].dispRank));
				Assert.True(SceneKit.Tap(() => lock_button));
				Assert.Equal((0, 0), (user.arcana[28].disp_rank, GameSystem.arcana_manager.arcana_list[suit].dispRank));
				// The page's picture enlarges in the zoom window, whose close button shrinks it back.
				var pictures = SceneKit.Get<UITexture[]>(detail, "ui_tex_");
				object zoom = SceneKit.Get<object>(detail, "zoom_obj_");
				Assert.True(SceneKit.Tap(() => pictures[0].mainTexture != null ? SceneKit.Get<System.Collections.Generic.List<Academy.UI.ButtonTemplate>>(detail, "zoom_button_list_")[0] : null,
					() => SceneKit.Get<GameObject>(zoom, "zoom_base_obj_").activeSelf));
				Assert.Same(pictures[0].mainTexture, SceneKit.Get<UITexture>(zoom, "zoom_texture_").mainTexture);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(zoom, "zoom_close_button_"), () => !SceneKit.Get<GameObject>(zoom, "zoom_base_obj_").activeSelf && pictures[0].gameObject.activeSelf));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(detail, "back_button_"), () => !detail.gameObject.activeSelf && minor.gameObject.activeInHierarchy));

				user.arcana.Remove(1);
				Assert.True(SceneKit.Tap(() => cards[GameSystem.arcana_manager.GetSuit(1)], () => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() != null));
				Assert.True(SceneKit.TapPopup(() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() == null && !detail.gameObject.activeSelf && minor.gameObject.activeInHierarchy));
				// Only the book's challenge was reported: the lock's (30) is not on today's print, the list's again (8) was achieved.
				Assert.Single(server.requests, "print/clear");
				Assert.Equal(new[] { 0, 1, 0 }, user.print);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The room's present button opens the Other scene on its present box, which lists the presents,
		/// unclaimed first; "take all" claims them: the user's amethyst, gold and items become the server's totals, the
		/// popup names each item, the clothes are the account's and the user's, and the badge drops to 0.</summary>
		[Fact]
		public void PresentBoxListsAndTakesAll() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path, (server, _) => { server.GivePresent(5, 3, 2); server.GivePresent(4, 10500301); })) {
				PresentBox box = RoomScene.OpenPresentBox(server, folder_.path);
				Assert.IsType<OtherState.PresentState>(UnityEngine.Object.FindObjectOfType<OtherState>().mainState);
				GameObject go = box.gameObject;
				var take_all = SceneKit.Get<Academy.UI.ButtonTemplate>(box, "all_get_button_");

				Assert.True(Engine.RunUntil(() => GameSystem.user.user_info.presentBadge == 5, 300));
				Assert.Equal(5, go.GetComponentsInChildren<PresentObject>().Count(p => !p.is_received));

				Assert.True(SceneKit.Tap(() => take_all));
				Assert.True(Engine.RunUntil(() => server.requests.Contains("present/getPresent") && GameSystem.user.item_data.money == 1500, 300));
				Assert.Equal(350, GameSystem.user.item_data.amethyst);
				Assert.Equal((1, 2), (GameSystem.user.item_data.ticket, GameSystem.user.item_data.moon_shard));
				Assert.Equal("Amethyst ×50\nGold ×1000\nTicket×1\nMoon shards×2\nequip 10500301×1\n", SceneKit.Get<UILabel>(box, "pop_get_item_").text);
				Assert.Contains(10500301, server.AccountOf(GameConfig.SessionID).equip);
				Assert.Contains(AppGameData.temporary.equipment_data_list, e => (e.equip_id, e.category, e.id) == (10500301, 5, 3));
				Assert.All(go.GetComponentsInChildren<PresentObject>(), p => Assert.True(p.is_received));
				SceneKit.Click(SceneKit.Get<Component>(box, "pop_button_"));
				Assert.True(Engine.RunUntil(() => GameSystem.user.user_info.presentBadge == 0, 300));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	
		/// <summary>Options, notices and contact: the Other scene's notice button shows login's notices (OK closes them); its
		/// contact button asks the platform for the user (bridge/peopleGet) and opens the contact page with the account's tag;
		/// its terms of use open in the browser and leave the menu taking taps.</summary>
		[Fact]
		public void NoticesShowAndContactOpensThePageWithTheUsersTag() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				OtherState state = null;
				SceneKit.Register(SceneName.Other, center => ShopScene.Other(center, go => state = go.GetComponent<OtherState>()), true);
				GameSystem.scene_manager.NextScene((int)SceneName.Other);
				Assert.True(Engine.RunUntil(() => state?.mainState is OtherState.MainState, Host.WaitFrames));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(state, "notice_button_"), () => state.mainState is OtherState.NoticeState));
				Academy.MyRoom.NoticeInfo notices = UnityEngine.Object.FindObjectOfType<Academy.MyRoom.NoticeInfo>();
				Assert.Equal(3, SceneKit.Get<System.Collections.Generic.List<Transform>>(notices, "banner_trans_list_").Count);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(notices, "ok_button_"), () => state.mainState is OtherState.MainState));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(state, "contact_button_")));
				Assert.True(Engine.RunUntil(() => server.requests.Contains("bridge/peopleGet") && state.mainState is OtherState.MainState, Host.WaitFrames));
				Assert.Equal("Application.OpenURL: https://contact.example/?v=80&tag=u" + server.players[GameConfig.UUID].user_id, Engine.Log.Single(l => l.StartsWith("Application.OpenURL")));
				// The terms of use, which the URL list opens in the browser: the menu is back and takes taps again.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(state, "acceptable_use_policy_button_"),
					() => Engine.Log.Contains("Application.OpenURL: https://www.game.example/rule") && state.mainState is OtherState.MainState));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(state, "notice_button_"), () => state.mainState is OtherState.NoticeState));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(UnityEngine.Object.FindObjectOfType<Academy.MyRoom.NoticeInfo>(), "ok_button_"), () => state.mainState is OtherState.MainState));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Present box, one present: only the present tapped is claimed, and "take all" stays on for the rest.</summary>
		[Fact]
		public void PresentBoxTakesOnePresent() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				PresentBox box = RoomScene.OpenPresentBox(server, folder_.path);
				GameObject go = box.gameObject;
				var take_all = SceneKit.Get<Academy.UI.ButtonTemplate>(box, "all_get_button_");
				int amethyst = GameSystem.user.item_data.amethyst;
				Assert.True(SceneKit.Tap(() => go.GetComponentsInChildren<PresentObject>().FirstOrDefault(p => p.present_data.presentType == 2) is Component gold
					? SceneKit.Get<Component>(gold, "get_button_") : null));
				Assert.True(Engine.RunUntil(() => GameSystem.user.item_data.money == 1500, 300));
				Assert.Equal(amethyst, GameSystem.user.item_data.amethyst);
				Assert.Equal(new[] { false, true, false }, go.GetComponentsInChildren<PresentObject>().OrderBy(p => p.present_data.presentId).Select(p => p.is_received));
				Assert.Equal("button_uketoru_00", take_all.ui_sprite.spriteName);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Today's fortune: the day's first login brings the fortune the server drew for the account and
		/// day, and the room shows its card once: the card and side from the fortune id and position (ids run card * 2 +
		/// position + 1, position 1 reversed), the bonus sprite from the reward rank (7-11 one, 12 and up two), OK closes it;
		/// a later launch that day logs in again, gets the same fortune and shows none.</summary>
		[Theory]
		[InlineData(17, 0, 7, "XVII 星\n(正位置)", "fortune_bonus_01")]
		[InlineData(17, 1, 12, "XVII 星\n(逆位置)", "fortune_bonus_02")]
		[InlineData(0, 0, 6, "0 愚者\n(正位置)", "fortune_bonus_00")]
		public void TodaysFortuneFromLoginIsShownOnceADay(int card, int position, int rank, string name, string bonus) {
			using (GameServer.Server server = SceneKit.Login(folder_.path, (s, player) => s.TodayFortune(player, (card, position, rank)), room: true)) {
				Academy.DailyDivination.DailyDivinationObject shown = null;
				Assert.True(Engine.RunUntil(() => (shown = UnityEngine.Object.FindObjectOfType<Academy.DailyDivination.DailyDivinationObject>()) != null
					&& SceneKit.Get<Component>(shown, "ok_button_").gameObject.activeSelf, Host.WaitFrames));
				Assert.Equal(card, SceneKit.Get<int>(shown, "card_id_"));
				Assert.Equal(position == 1, SceneKit.Get<bool>(shown, "reverse_"));
				Assert.Equal(name, SceneKit.Get<UILabel>(shown, "name_").text);
				Assert.Equal(bonus, SceneKit.Get<UISprite>(shown, "bonus_").spriteName);
				Assert.NotNull(RoomScene.Settle());
				Assert.Null(UnityEngine.Object.FindObjectOfType<Academy.DailyDivination.DailyDivinationObject>());
				Assert.True(AppGameData.temporary.daily_fortune.is_check);
				Assert.Equal(0, Engine.ExceptionCount);

				SceneKit.Login(folder_.path, server: server, room: true);
				Assert.NotNull(RoomScene.Settle());
				Assert.False(GameSystem.user.is_first_login);
				Assert.Null(UnityEngine.Object.FindObjectOfType<Academy.DailyDivination.DailyDivinationObject>());
				Assert.Equal(card * 2 + position + 1, AppGameData.temporary.daily_fortune.id);
				Assert.False(AppGameData.temporary.daily_fortune.is_check);
				// The later launch binds the app's sound bank again: the ACF and the cue sheets, my room's BGM among them, are found.
				Assert.DoesNotContain(Engine.Log, l => l.Contains("[CRIWARE]") || l.Contains("Not Cue Info"));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>After login the room loads: the new title is announced and the title list rebuilt from the
		/// server's (page and sort 0-based), today's print is shown once, the saved battles are read, the launcher's
		/// prophecy badge counts the open prophecies not yet bet on, its summon badge shows the moon shards held are enough
		/// for a moon-shard summon and no summon ticket, its class-room and shop badges show the account's, its news line
		/// runs login's news for the room, by priority, and the room settles in its main state.</summary>
		[Fact]
		public void MyRoomLoadsAfterLogin() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path, (s, player) => {
				s.ProphecyUserOf(player).bets.Add(new GameServer.Server.ProphecyBet { prediction_id = 2, answer_id = 1, amount = 10, ods = 1 });
				player.items[3] = GameServer.Server.ArtemisSummonCost;
				(player.class_badge, player.shop_badge) = (true, true);
				s.launcher_news.Add((new[] { 1 }, "Welcome back.", 1));
				s.launcher_news.Add((new[] { 9, 1 }, "A new term begins.", 5));
				s.launcher_news.Add((new[] { 9 }, "Make friends!", 3));
			})) {
				Academy.MyRoom.NoticeInfo notices = RoomScene.LoadRoom().myroom_menu_.notice_info;
				BadgeNum prophecy = GameSystem.launcher.button_list[(int)Academy.Launcher.Launcher.LauncherScene.ProphecyTest].badg;
				Assert.True(Engine.RunUntil(() => SceneKit.Get<UILabel>(prophecy, "badge_num_label_").text == "3" && prophecy.gameObject.activeSelf, Host.WaitFrames));
				var summon = SceneKit.Get<Academy.Launcher.SummonLauncherButton>(GameSystem.launcher, "summon_launcher_");
				Assert.Equal((false, true), (SceneKit.Get<GameObject>(summon, "ticket_badge_obj_").activeSelf, SceneKit.Get<GameObject>(summon, "moon_badge_obj_").activeSelf));
				Assert.All(new[] { Academy.Launcher.Launcher.LauncherScene.ClassRoom, Academy.Launcher.Launcher.LauncherScene.Shop },
					scene => Assert.True(GameSystem.launcher.button_list[(int)scene].badg.gameObject.activeSelf));
				Assert.Equal(new[] { "A new term begins.", "Welcome back." }, SceneKit.Get<System.Collections.Generic.List<string>>(GameSystem.launcher.time_line, "text_data_"));
				// The news line slides its first label in to where it stops.
				var labels = SceneKit.Get<System.Collections.Generic.List<UILabel>>(GameSystem.launcher.time_line, "text_list_");
				Assert.True(Engine.RunUntil(() => labels.Count > 0 && labels[0].transform.localPosition.x <= SceneKit.Get<float>(GameSystem.launcher.time_line, "stop_pos_"), Host.WaitFrames));
				Assert.Equal("[ffffff]A new term begins.[-]", labels[0].text);
				// The notice board's banners (login's three) hide their loading icons once their pictures are in.
				var banners = SceneKit.Get<System.Collections.Generic.List<Transform>>(notices, "banner_trans_list_");
				Assert.Equal(3, banners.Count);
				Assert.True(Engine.RunUntil(() => banners.All(b => b.GetComponent<UITexture>().mainTexture != null && !b.Find("LoadIcon").gameObject.activeSelf), Host.WaitFrames));

				Assert.Contains("savedBattle/list", server.requests);
				Assert.Equal(3, GameSystem.user.user_info.presentBadge);
				Assert.Equal(new[] { (1, 0, 0), (2, 0, 1) }, AppGameData.temporary.degree_list.Select(d => (d.id, d.consonant_id, d.sort_id)));
				Assert.False(AppGameData.temporary.login_flag);
				Assert.True(GameSystem.daily_print.is_title);
				Assert.DoesNotContain(Engine.Log, l => l.Contains("file not found"));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Badges and records: the room's story and friend badges, and the record page its result button
		/// opens, show what the server counts: story parts open and unread, friend requests waiting, reserved battles,
		/// prophecy results seen and hit.</summary>
		[Fact]
		public void RoomBadgesAndRecordPageShowTheServersCounts() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				// What the server holds of the player: one of the three introductions read (the other two and chapter 1's
				// first part open and unread), the four prophecies' results seen, three of them hit, and one reserved
				// battle (a classmate's friend request waits from the start).
				server.PlayerOf(GameConfig.SessionID).stories_read.Add((0, 11));
				GameServer.Server.ProphecyUser prophecy = server.ProphecyUserOf(GameConfig.SessionID);
				foreach (GameServer.Server.Prophecy p in server.prophecies) {
					p.correct = 1;
					prophecy.bets.Add(new GameServer.Server.ProphecyBet { prediction_id = p.id, answer_id = p.id == 4 ? 2 : 1, amount = 10, ods = 1 });
					prophecy.seen.Add(p.id);
				}
				prophecy.answer_count = 4;
				prophecy.hit_count = 3;
				server.PlayerOf(GameConfig.SessionID).saved_battles.Add(new GameServer.Server.BattleInPlay { id = 7, arcana_id = 1, hp = 10, max_hp = 50 });
				var buttons = RoomScene.LoadRoom().myroom_menu_.myroom_button_;
				var badges = SceneKit.Get<Academy.Common.BadgeNum[]>(buttons, "badge_list_");
				Assert.Equal(("3", true), (SceneKit.Get<UILabel>(badges[0], "badge_num_label_").text, badges[0].gameObject.activeSelf));
				Assert.Equal(("1", true), (SceneKit.Get<UILabel>(badges[3], "badge_num_label_").text, badges[3].gameObject.activeSelf));
				Assert.Equal(1, GameSystem.user.user_info.battleBadge);

				ProphecyTests.RegisterMyRecord();
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate[]>(buttons, "button_push_")[4]));
				Academy.MyRecord.MyRecordState state = null;
				Assert.True(Engine.RunUntil(() => (state = UnityEngine.Object.FindObjectOfType<Academy.MyRecord.MyRecordState>())?.mainState is Academy.MyRecord.MyRecordState.IdleState
					&& GameObject.Find("record_head3_label") != null, Host.WaitFrames));
				Assert.Equal(new[] { "4", "3", "75.00" }, new[] { 1, 2, 3 }.Select(i => GameObject.Find("record_head" + i + "_label").GetComponent<UILabel>().text));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The profile: the room menu opens on its second page, whose avatar enlarges in the zoom window
		/// and a tap closes it; its left arrow centres the first, whose profile button opens the player's profile.</summary>
		[Fact]
		public void TheRoomMenusFirstPageOpensTheProfile() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				var room = RoomScene.LoadRoom();
				var menu = room.myroom_menu_;
				GameObject zoomed = SceneKit.Get<GameObject>(room.zoom_avater_, "zoom_avater_obj_");
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate[]>(menu, "scroll_button_")[1], () => zoomed.activeSelf));
				Assert.Equal(new Vector3(1.3f, 1.3f, 1.3f), zoomed.transform.localScale);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(room.zoom_avater_, "avater_button_"), () => !zoomed.activeSelf));
				SceneKit.Register(SceneName.Profile, SocialTests.BuildProfile, true);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(menu.page_num_list, "left_arrow_button_")));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(menu, "profile_button_")));
				Academy.CharacterDetail.CharacterDetailController detail = null;
				Assert.True(Engine.RunUntil(() => (detail = UnityEngine.Object.FindObjectOfType<Academy.Profile.ProfileContrller>()?.character_detail_contrller) != null
					&& detail.user_profile.gameObject.activeSelf, Host.WaitFrames));
				Assert.Contains("class/classmate", server.requests);
				Assert.DoesNotContain(Engine.Log, l => l.Contains("file not found"));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Rewards: a term's ranking result that closed on the server is announced by the next login, which
		/// shows the class change and then, with a rank present, the rank reward; once shown it is cleared.</summary>
		[Fact]
		public void RankingResultShowsClassChangeAndRankReward() {
			var ranking = new System.Text.Json.Nodes.JsonObject { ["graduatingClass"] = 3, ["termRank"] = 12, ["termRankPresent"] = 100, ["classRankIdPresent"] = 50,
				["nowClassRankId"] = 2, ["classRank"] = 4, ["classRankPresent"] = 30, ["privateRank"] = 7, ["privateRankPresent"] = 20 };
			using (GameServer.Server server = SceneKit.Login(folder_.path, (_, player) => player.ranking_log = ranking, room: true)) {
				var popup = RoomScene.Settle()?.reward_popup_;
				Assert.NotNull(popup);
				Assert.Null(server.PlayerOf(GameConfig.SessionID).ranking_log);
				Assert.Null(AppGameData.temporary.ranking_log_data);
				Assert.False(popup.IsOpen());
				Assert.Equal("Rank 12", SceneKit.Get<UILabel>(SceneKit.Get<object>(popup, "reward_ui_class_change_"), "term_rank_").text);
				Assert.Equal("Class " + GameServer.Server.ClassId, SceneKit.Get<UILabel>(SceneKit.Get<object>(popup, "reward_ui_class_change_"), "class_name_").text);
				Assert.Equal("classroom_rankIcon01", SceneKit.Get<UISprite>(SceneKit.Get<object>(popup, "reward_ui_class_change_"), "class_icon_").spriteName);
				Assert.Equal("Amethyst x20", SceneKit.Get<UILabel>(SceneKit.Get<object>(popup, "reward_ui_rank_"), "private_rank_present_").text);
				// The rewards it names wait in the present box, after the welcome amethyst, each dated the day it was given.
				Academy.Other.PresentBox box = RoomScene.OpenPresentBox(server, folder_.path, RoomScene.Settle());
				Assert.Equal(new[] { 50, 100, 50, 30, 20 }, box.GetComponentsInChildren<PresentObject>().Where(o => o.present_data.presentType == 1)
					.OrderBy(o => o.present_data.presentId).Select(o => o.present_data.presentQuantity));
				Assert.All(box.GetComponentsInChildren<PresentObject>(), o => Assert.EndsWith(DateTime.Today.ToString("yyyy/M/d"), SceneKit.Get<UILabel>(o, "time_").text));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>A title slot takes a newly released title (picked once and cancelled first): the room sends
		/// every slot (an empty one as 0) and keeps the choice; a later launch's login gives the slots back.</summary>
		[Fact]
		public void TitleSlotTakesANewTitle() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				var menu = RoomScene.LoadRoom().myroom_menu_;
				var slots = SceneKit.Get<Academy.UI.ButtonTemplate[]>(menu.myroom_degree, "change_degree_button_list_");
				void Pick() {
					Assert.True(SceneKit.Tap(() => slots[1]));
					Assert.True(SceneKit.Tap(() => UnityEngine.Object.FindObjectsOfType<SelectDegreeObject>()
						.FirstOrDefault(o => SceneKit.Get<UILabel>(o, "name_").text == "占い好き")));
				}
				int[] before = GameSystem.user.parameter.degree_list.degree_id.ToArray();
				Pick();
				// Cancel: the list closes, the slot keeps its title and nothing is sent.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(menu.myroom_degree, "degree_cancel_button_"),
					() => !SceneKit.Get<GameObject>(menu.myroom_degree, "now_degree_object_").activeSelf));
				Assert.DoesNotContain("user/updateTitle", server.requests);
				Assert.Equal(before, GameSystem.user.parameter.degree_list.degree_id);
				Pick();
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(menu.myroom_degree, "degree_select_button_")));
				GameServer.Server.Player account = server.PlayerOf(GameConfig.SessionID);
				Assert.True(Engine.RunUntil(() => account.titles.Count == 5, 300));
				Assert.Equal(new[] { 1, 2, 0, 0, 0 }, account.titles);
				Assert.Equal(new[] { 1, 2, -1, -1, -1 }, GameSystem.user.parameter.degree_list.degree_id);
				Assert.Equal(0, Engine.ExceptionCount);

				SceneKit.Login(folder_.path, server: server);
				Assert.Equal(new[] { 1, 2, -1, -1, -1 }, GameSystem.user.parameter.degree_list.degree_id);
				Assert.Equal((1, "占い好き"), (GameSystem.user.parameter.main_degree, AppGameData.temporary.degree_list.Single(d => d.id == 2).name));
				Assert.Equal(0, Engine.ExceptionCount);

				// Another account (another device on the server) is told of its own new title, and has none of the first's set.
				SceneKit.Login(System.IO.Path.Combine(folder_.path, "second"), server: server, room: true);
				Assert.Equal("[b][i]占い好き[/i][/b]", SceneKit.Get<UILabel>(RoomScene.Settle().degree_pop, "degree_label_").text);
				Assert.Equal(new[] { 1, -1, -1, -1, -1 }, GameSystem.user.parameter.degree_list.degree_id);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>A hat the user owns (login lists it) is put on from the hat list (picked once and closed first):
		/// the room sends the equipment of every slot in the server's order (hat first, an empty slot as 0) and keeps the
		/// new avatar; a later launch's login puts it on again, with the hair chosen at character making.</summary>
		[Fact]
		public void HatIsPutOnAndTheEquipmentSent() {
			using (GameServer.Server server = SceneKit.Login(folder_.path, (_, player) => { (player.sex, player.hair_id, player.face_id) = (1, 10200100, 10300100); player.equip.Add(10900201); }, room: true)) {
				int hat = (int)Academy.CharacterAvatar.EquipCategory.hat;
				var coordination = RoomScene.Settle().myroom_menu_.myroom_coordination;
				void Pick() {
					Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate[]>(coordination, "coordination_button_list_")[0]));
					Assert.True(SceneKit.Tap(() => UnityEngine.Object.FindObjectsOfType<Academy.MyRoom.ChangeClothesObject>().FirstOrDefault(o => o.equipment_data?.equip_id == 10900201)));
				}
				Pick();
				// Close: the list closes and nothing is sent.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(coordination, "close_button_"),
					() => !SceneKit.Get<GameObject>(coordination, "change_clothes_obj_").activeSelf));
				Assert.DoesNotContain("user/updateTitle", server.requests);
				Pick();
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(coordination, "select_button_")));
				GameServer.Server.Player account = server.PlayerOf(GameConfig.SessionID);
				Assert.True(Engine.RunUntil(() => account.worn.Count > 0, 600));
				Assert.Equal(new[] { 10900201, 0, 0, 0, 0, 0, 0, 0 }, account.worn);
				Assert.True(Engine.RunUntil(() => GameSystem.user.avatar.avatars[hat].avatar_id == 2, 600));
				Assert.Equal(1, GameSystem.user.avatar.avatars[hat].avatar_color_id);
				// The hat's picture came with the login's downloads, so the avatar is drawn with it.
				Assert.DoesNotContain(Engine.Log, l => l.Contains("Not found : avatar_"));
				Assert.Equal(0, Engine.ExceptionCount);

				SceneKit.Login(folder_.path, server: server, room: true);
				Assert.NotNull(RoomScene.Settle());
				var avatars = GameSystem.user.avatar.avatars;
				Assert.Equal((2, 1, 1), (avatars[hat].avatar_id, avatars[hat].avatar_color_id, avatars[(int)Academy.CharacterAvatar.EquipCategory.hair].avatar_id));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Today's print taken again from the room: with every task done, the header's print button opens
		/// the sheet (a plain day's, its day named) with its recovery button; with too little amethyst (250 a sheet) it is
		/// refused and asks nothing, and a later launch with enough pays for it (common/printRecovery) and opens the new
		/// sheet. Another account's print on the special day shows the special sheet and pays its x2.</summary>
		[Fact]
		public void TodaysPrintIsTakenAgainFromTheRoomOnceTheAmethystSuffices() {
			using (GameServer.Server server = SceneKit.Login(folder_.path, (_, player) => player.free_amethyst = 100, room: true)) {
				Array.Fill(server.PlayerOf(GameConfig.SessionID).print, 1);
				Assert.NotNull(RoomScene.Settle());
				Academy.DailyPrint.DailyPrintObject sheet = OpenPrint();
				Assert.Equal("Day 1", SceneKit.Get<UILabel>(sheet, "special_day_label_").text);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(sheet, "recovery_button_")));
				Academy.Popup.Popup refusal = null;
				Assert.True(Engine.RunUntil(() => (refusal = UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>()) != null, Host.WaitFrames));
				Assert.StartsWith("アメジストが足りません", SceneKit.Get<UILabel>(refusal, "text_").text);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(refusal, "cancel_button_")));
				Assert.DoesNotContain("common/printRecovery", server.requests);
				Assert.Equal(0, Engine.ExceptionCount);
				server.AccountOf(GameConfig.SessionID).free_amethyst = 300;

				// Another account (another device on the server) has its own print, on the special day: two tasks done, their
				// rewards paid twice over to it as the print is shown, no recovery.
				GameServer.Server.Player other = null;
				SceneKit.Login(System.IO.Path.Combine(folder_.path, "second"), (_, player) => { other = player; other.gold = 0; other.print[0] = other.print[1] = 1; other.print_day = 0; }, server, true);
				Assert.NotNull(RoomScene.Settle());
				Assert.Equal(2 * 200, other.gold);
				sheet = OpenPrint();
				Assert.Equal("Special", SceneKit.Get<UILabel>(sheet, "special_day_label_").text);
				Assert.Equal(new[] { 1, 1, 0 }, GameSystem.daily_print.api_print_data.print.Select(p => p.achieved));
				Assert.False(SceneKit.Get<Component>(sheet, "recovery_button_").gameObject.activeSelf);
				Assert.Equal(0, Engine.ExceptionCount);

				SceneKit.Login(folder_.path, server: server, room: true);
				Assert.NotNull(RoomScene.Settle());
				sheet = OpenPrint();
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(sheet, "recovery_button_")));
				Assert.True(SceneKit.Tap(() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() is Component offer ? SceneKit.Get<Component>(offer, "ok_button_") : null,
					() => UnityEngine.Object.FindObjectsOfType<Academy.DailyPrint.DailyPrintObject>().Any(s => s != sheet && !s.is_animation)));
				Assert.Equal(300 - 250, server.AccountOf(GameConfig.SessionID).free_amethyst);
				Assert.Equal(new[] { 0, 0, 0 }, server.AccountOf(GameConfig.SessionID).print);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Today's print, its first task done before (paid as the room shows it) and its second, the arcana book's,
		/// opening chapter 1's last part: the book's button reports the task, the sheet stamps it and asks to read the story
		/// it opened; yes goes to the bookshelf, where the server holds the part open (its previous part unread).</summary>
		[Fact]
		public void APrintTaskOpensAStoryReadFromTheShelf() {
			using (GameServer.Server server = SceneKit.Login(folder_.path, (_, player) => {
				player.print[0] = 1;
				player.print_story[1] = (1, 3);
				Engine.RegisterScene(SceneName.BookShelf.ToString(), StoryScene.BuildBookShelf);
			}, room: true)) {
				var buttons = SceneKit.Get<Academy.MyRoom.MyRoomButton>(RoomScene.Settle().myroom_menu_, "myroom_button_script_");
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate[]>(buttons, "button_push_")[2],
					() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() is Component && SceneKit.PopupText() == "Read the story it opened?"));
				Assert.True(SceneKit.TapPopup(() => Engine.LoadedScene == SceneName.BookShelf.ToString()));
				BookShelf.BookObject book = null;
				Assert.True(Engine.RunUntil(() => (book = Array.Find(UnityEngine.Object.FindObjectsOfType<BookShelf.BookObject>(), b => b.chapter_disp == 1 && b.data.adv_id == 3)) != null, Host.WaitFrames));
				Assert.Equal(BookShelf.BookStatus.Open, book.data.status);
				Assert.DoesNotContain((1, 2), server.PlayerOf(GameConfig.SessionID).stories_read);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Taps the header's print button once the room takes taps: the sheet, opened.</summary>
		static Academy.DailyPrint.DailyPrintObject OpenPrint() {
			Academy.DailyPrint.DailyPrintObject sheet = null;
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(GameSystem.header, "print_button_"),
				() => (sheet = UnityEngine.Object.FindObjectOfType<Academy.DailyPrint.DailyPrintObject>()) != null && !sheet.is_animation));
			return sheet;
		}

		/// <summary>The muffler button puts the muffler on behind the curtain and sends only the muffler flag (the hat
		/// worn stays as the server had it); a later launch's login puts it on again.</summary>
		[Fact]
		public void MufflerGoesOnAndIsSent() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path, (_, player) => { player.equip.Add(10900201); player.worn.Add(10900201); })) {
				var coordination = RoomScene.LoadRoom().myroom_menu_.myroom_coordination;
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(coordination, "muffler_button_")));
				Assert.True(Engine.RunUntil(() => server.PlayerOf(GameConfig.SessionID).muffler == 1, 600));
				Assert.Equal(new[] { 10900201 }, server.PlayerOf(GameConfig.SessionID).worn);
				Assert.True(GameSystem.user.avatar.muffler);
				Assert.True(SceneKit.Get<GameObject>(coordination, "muffler_obj_").activeSelf);
				Assert.Equal(0, Engine.ExceptionCount);

				SceneKit.Login(folder_.path, server: server);
				Assert.True(GameSystem.user.avatar.muffler);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
