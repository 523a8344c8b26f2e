using System;
using System.Linq;
using Academy.Common;
using Academy.Other;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The my-room group's jobs: room, clothes, titles, present box, daily print, today's fortune.</summary>
	[Collection("Engine")]
	public sealed class RoomTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			Engine.Reset();
			GameConfig.SetConnectServer("", "", 1);	// the addresses the code starts with
			Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", null);
			folder_.Dispose();
		}

		/// <summary>Job 28: the present box lists the presents, unclaimed first, and "take all" claims them: the
		/// user's amethyst, gold and tickets become the server's totals and the badge drops to 0.</summary>
		[Fact]
		public void PresentBoxListsAndTakesAll() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				GameObject go = RoomScene.Make("PresentBox", typeof(PresentBox));
				var box = go.GetComponent<PresentBox>();
				object prefabs = RoomScene.Get<object>(box, "create_prefabs_");
				RoomScene.Set(prefabs, "present", RoomScene.Prefab("PresentObject", typeof(PresentObject)));
				RoomScene.Get<UILabel>(box, "pop_get_item_").gameObject.AddComponent<BoxCollider>();
				var take_all = RoomScene.Button(box, "all_get_button_");
				GameObject pop = RoomScene.Get<GameObject>(box, "pop_obj_");
				pop.SetActive(false);
				var ok = RoomScene.Button(box, "pop_button_", pop);
				go.SetActive(true);

				box.OpenList();
				Assert.True(Engine.RunUntil(() => server.requests.Contains("present/list") && GameSystem.user.user_info.presentBadge == 3, 300));
				Assert.Equal(3, go.GetComponentsInChildren<PresentObject>().Count(p => !p.is_received));

				RoomScene.Click(take_all);
				Assert.True(Engine.RunUntil(() => server.requests.Contains("present/getPresent") && GameSystem.user.item_data.money == 1500, 300));
				Assert.Equal(350, GameSystem.user.item_data.amethyst);
				Assert.Equal(1, GameSystem.user.item_data.ticket);
				Assert.All(go.GetComponentsInChildren<PresentObject>(), p => Assert.True(p.is_received));
				RoomScene.Click(ok);
				Assert.True(Engine.RunUntil(() => GameSystem.user.user_info.presentBadge == 0, 300));
			}
		}
	
		/// <summary>Job 29: the daily print opens on today's sheet; a challenge is reported to the server only while
		/// it is on today's print and not yet achieved, and the header stamps follow the server's sheet.</summary>
		[Fact]
		public void DailyPrintOpensAndReportsOnlyOpenChallenges() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				var print = GameSystem.daily_print;

				print.StartCoroutine(print.OpenPrint(true, false));
				Academy.DailyPrint.DailyPrintObject sheet = null;
				Assert.True(Engine.RunUntil(() => (sheet = UnityEngine.Object.FindObjectOfType<Academy.DailyPrint.DailyPrintObject>()) != null && !sheet.is_animation, 300));
				Assert.StartsWith(DateTime.Today.ToString("yyyy/MM/dd"), RoomScene.Get<UILabel>(sheet, "print_time_label_").text);
				RoomScene.Click(RoomScene.Get<Component>(sheet, "back_button_"));
				Assert.True(Engine.RunUntil(() => print.is_end, 300));

				print.StartCoroutine(print.PrintClearApi(19));
				Engine.Run(10);
				Assert.DoesNotContain("print/clear", server.requests);
				print.StartCoroutine(print.PrintClearApi(8));
				Assert.True(Engine.RunUntil(() => server.requests.Contains("print/clear"), 300));
				Assert.Equal(0, print.clear_api_code);

				print.StartCoroutine(print.ResetPrintAgain());
				Assert.True(Engine.RunUntil(() => server.requests.Count(r => r == "story/todayPrint") == 2, 300));
				Engine.Run(5);
				Assert.Equal(new[] { 0, 1, 0 }, print.api_print_data.print.Select(p => p.achieved));
				Assert.False(print.StampAllCrear());
				print.StartCoroutine(print.PrintClearApi(8));
				Engine.Run(10);
				Assert.Single(server.requests, "print/clear");
			}
		}
	
		/// <summary>Job 30: today's fortune, as login stores it, opens its card (the card number and the
		/// upright or reversed side worked out from the fortune id and position, the bonus from the reward rank); OK
		/// closes it.</summary>
		[Fact]
		public void TodaysFortuneShowsItsCardAndCloses() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				using (var cpk = new System.IO.Compression.ZipArchive(System.IO.File.Create(System.IO.Path.Combine(folder_.path, "tarotcard.cpk")), System.IO.Compression.ZipArchiveMode.Create)) {
					cpk.CreateEntry("tarotcard_back.png");
					cpk.CreateEntry("tarotcard_17.png");
				}
				// As login stores the server's today_fortune: card XVII (ids run card * 2 + position + 1), upright.
				AppGameData.temporary.daily_fortune = new Academy.GameData.DailyFortuneData {
					id = 35, number = "XVII", arcanaName = "星", position = 0, detail = "希望が見える日", rewardRank = 7, poComment = "いい日" };

				Transform prefab = RoomScene.Prefab("DailyDivination", typeof(Academy.DailyDivination.DailyDivinationObject));
				var card = prefab.GetComponent<Academy.DailyDivination.DailyDivinationObject>();
				RoomScene.Binder(card, "binder_texture_");
				RoomScene.Button(card, "ok_button_");
				var divination = new Academy.DailyDivination.DailyDivination { create_prefab_ = prefab };
				divination.Open();
				Academy.DailyDivination.DailyDivinationObject shown = null;
				Assert.True(Engine.RunUntil(() => (shown = UnityEngine.Object.FindObjectOfType<Academy.DailyDivination.DailyDivinationObject>()) != null
					&& RoomScene.Get<Component>(shown, "ok_button_").gameObject.activeSelf, 600));
				Assert.Equal(17, RoomScene.Get<int>(shown, "card_id_"));
				Assert.False(RoomScene.Get<bool>(shown, "reverse_"));
				Assert.Equal("XVII 星\n(正位置)", RoomScene.Get<UILabel>(shown, "name_").text);
				Assert.Equal("fortune_bonus_01", RoomScene.Get<UISprite>(shown, "bonus_").spriteName);
				Assert.False(divination.is_finish);

				RoomScene.Click(RoomScene.Get<Component>(shown, "ok_button_"));
				Assert.True(divination.is_finish);
			}
		}
	
		/// <summary>Job 6: after login the room loads: the new title is announced and the title list rebuilt from the
		/// server's (page and sort 0-based), today's print is shown once, the saved battles are read, and the room
		/// settles in its main state.</summary>
		[Fact]
		public void MyRoomLoadsAfterLogin() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				RoomScene.LoadRoom(server, folder_.path);

				Assert.Contains("savedBattle/list", server.requests);
				Assert.Equal(3, GameSystem.user.user_info.presentBadge);
				Assert.Equal(new[] { (1, 0, 0), (2, 0, 1) }, AppGameData.temporary.degree_list.Select(d => (d.id, d.consonant_id, d.sort_id)));
				Assert.False(AppGameData.temporary.login_flag);
				Assert.True(GameSystem.daily_print.is_title);
			}
		}

		/// <summary>Job 8: a title slot takes a newly released title: the room sends every slot (an empty one as 0) and
		/// keeps the choice.</summary>
		[Fact]
		public void TitleSlotTakesANewTitle() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				var menu = RoomScene.LoadRoom(server, folder_.path).myroom_menu_;
				var slots = RoomScene.Get<Academy.UI.ButtonTemplate[]>(menu.myroom_degree, "change_degree_button_list_");
				Assert.True(RoomScene.Tap(() => slots[1]));
				Assert.True(RoomScene.Tap(() => UnityEngine.Object.FindObjectsOfType<SelectDegreeObject>()
					.FirstOrDefault(o => RoomScene.Get<UILabel>(o, "name_").text == "占い好き")));
				Assert.True(RoomScene.Tap(() => RoomScene.Get<Component>(menu.myroom_degree, "degree_select_button_")));
				Assert.True(Engine.RunUntil(() => server.room_title_set != null, 300));
				Assert.Equal("[1,2,0,0,0]", server.room_title_set["title"].ToJsonString());
				Assert.Equal(new[] { 1, 2, -1, -1, -1 }, GameSystem.user.parameter.degree_list.degree_id);
			}
		}

		/// <summary>Job 7: the muffler button puts the muffler on behind the curtain and sends only the muffler flag.</summary>
		[Fact]
		public void MufflerGoesOnAndIsSent() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				var coordination = RoomScene.LoadRoom(server, folder_.path).myroom_menu_.myroom_coordination;
				Assert.True(RoomScene.Tap(() => RoomScene.Get<Component>(coordination, "muffler_button_")));
				Assert.True(Engine.RunUntil(() => server.room_title_set != null, 600));
				Assert.Equal("{\"mufflerFlag\":1}", server.room_title_set.ToJsonString());
				Assert.True(GameSystem.user.avatar.muffler);
				Assert.True(RoomScene.Get<GameObject>(coordination, "muffler_obj_").activeSelf);
			}
		}
	}
}
