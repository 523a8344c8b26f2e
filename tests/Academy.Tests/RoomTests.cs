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
			System.IO.File.AppendAllLines("/tmp/room/log.txt", Engine.Log.Prepend("======== TEST"));//DEBUG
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
				Transform prefab = RoomScene.Prefab("DailyPrintObject", typeof(Academy.DailyPrint.DailyPrintObject));
				var back = RoomScene.Button(prefab.GetComponent<Academy.DailyPrint.DailyPrintObject>(), "back_button_");
				RoomScene.SetIn(prefab.GetComponent<Academy.DailyPrint.DailyPrintObject>(), "binders_", "tag_", "PRINT");
				RoomScene.SetIn(prefab.GetComponent<Academy.DailyPrint.DailyPrintObject>(), "binders_", "binder_",
					RoomScene.Binder(prefab.GetComponent<Academy.DailyPrint.DailyPrintObject>(), "binder_"));
				RoomScene.Set(print, "print_prefab_", prefab);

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
	
		/// <summary>Job 30: today's fortune, as the user update answers it, opens its card (the card number and the
		/// upright or reversed side worked out from the fortune id and position, the bonus from the reward rank); OK
		/// closes it.</summary>
		[Fact]
		public void TodaysFortuneShowsItsCardAndCloses() {
			using (GameServer.Server server = RoomScene.Boot(folder_.path)) {
				using (var cpk = new System.IO.Compression.ZipArchive(System.IO.File.Create(System.IO.Path.Combine(folder_.path, "tarotcard.cpk")), System.IO.Compression.ZipArchiveMode.Create)) {
					cpk.CreateEntry("tarotcard_back.png");
					cpk.CreateEntry("tarotcard_17.png");
				}
				var update = new API.UserUpdateAPI(GameSystem.scene_controller);
				GameSystem.scene_controller.StartCoroutine(update.RequestToPost());
				Assert.True(Engine.RunUntil(() => AppGameData.temporary.daily_fortune != null, 300));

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
	}
}
