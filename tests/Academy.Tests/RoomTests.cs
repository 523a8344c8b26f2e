using System;
using System.Linq;
using Academy.Other;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The my-room group's jobs: room, clothes, titles, present box, daily print, today's fortune.</summary>
	[Collection("Engine")]
	public sealed class RoomTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			System.IO.File.WriteAllLines("/tmp/room/log.txt", Engine.Log);//DEBUG
			Engine.Reset();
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
	}
}
