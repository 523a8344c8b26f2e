using System;
using System.Linq;
using Academy.CharacterDetail;
using Academy.ClassRoom;
using System.Collections.Generic;
using Academy.Common;
using Academy.Friend;
using Academy.Profile;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The social jobs: class room, friends, another player's detail, own profile edit.</summary>
	[Collection("Engine")]
	public sealed class SocialTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			Engine.Reset();
			GameConfig.SetConnectServer("", "", 1);	// the addresses the code starts with
			Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", null);
			folder_.Dispose();
		}

		static ProfileContrller BuildProfile(Transform center) {
			GameObject go = SocialScene.Blank("Profile", null, typeof(ProfileContrller), typeof(ProfileState));
			SocialScene.Set(go.GetComponent<ProfileContrller>(), "character_detail_contrller_prefab_", SocialScene.CharacterDetailPrefab().GetComponent<CharacterDetailController>());
			SocialScene.Fill(go.GetComponent<ProfileContrller>(), go.transform);
			return go.GetComponent<ProfileContrller>();
		}

		static ClassRoomController BuildClassRoom(Transform center) {
			GameObject go = SocialScene.Blank("ClassRoom", null, typeof(ClassRoomController), typeof(ClassRoomState));
			var controller = go.GetComponent<ClassRoomController>();
			SocialScene.Set(controller, "state_", go.GetComponent<ClassRoomState>());
			foreach (var part in new (string field, Type type)[] { ("member_list_prefab_", typeof(ClassRoomMemberList)), ("detail_prefab_", typeof(ClassDetail)),
				("ranking_prefab_", typeof(ClassRoomRanking)), ("log_prefab_", typeof(ClassRoomLogRanking)), ("event_menu_prefab_", typeof(ClassRoomRankingButton)),
				("open_event_prefab_", typeof(ClassRoomHoldingEvent)), ("sns_prefab_", typeof(ClassSNS)), ("ranking_rule_prefab_", typeof(RankingRule)) })
				SocialScene.Set(controller, part.field, SocialScene.Prefab(part.type.Name, null, typeof(UIPanel), part.type).GetComponent(part.type));
			SocialScene.Set(controller, "character_detail_controller_prefab_", SocialScene.CharacterDetailPrefab().GetComponent<CharacterDetailController>());
			SocialScene.Fill(controller, go.transform);
			return controller;
		}

		static FriendController BuildFriend(Transform center) {
			GameObject go = SocialScene.Blank("Friend", null, typeof(FriendController), typeof(FriendState));
			var controller = go.GetComponent<FriendController>();
			SocialScene.Set(controller, "friend_state_", go.GetComponent<FriendState>());
			foreach (var part in new (string field, Type type)[] { ("friend_list_object_prefab_", typeof(FriendListObject)),
				("friend_search_object_prefab_", typeof(FriendSearchObject)), ("friend_search_window_prefab_", typeof(FriendSearchWindow)) })
				SocialScene.Set(controller, part.field, SocialScene.Prefab(part.type.Name,
					p => { if (p.GetComponent<FriendListObject>() != null) SocialScene.Set(p.GetComponent<FriendListObject>(), "no_friend_list_text_", new List<string> { "", "", "" }); },
					typeof(UIPanel), part.type).GetComponent(part.type));
			SocialScene.Set(controller, "character_detail_controller_prefab_", SocialScene.CharacterDetailPrefab().GetComponent<CharacterDetailController>());
			// The four tabs (list, waiting for approval, applying, search), each with its sprites.
			var tabs = new List<FriendController.TabData>();
			foreach (FriendTabButton.TabType type in Enum.GetValues(typeof(FriendTabButton.TabType))) {
				GameObject tab = SocialScene.Blank("tab_" + type, go.transform, typeof(UISprite), typeof(BoxCollider), typeof(FriendTabButton));
				SocialScene.Set(tab.GetComponent<FriendTabButton>(), "tab_type_", type);
				tabs.Add(new FriendController.TabData { sprite_ = tab.GetComponent<UISprite>(), button_ = tab.GetComponent<FriendTabButton>(), collider_ = tab.GetComponent<BoxCollider>() });
			}
			SocialScene.Set(controller, "tab_list_", tabs);
			SocialScene.Set(controller, "active_tab_list_", tabs.Select(t => SocialScene.Blank("active", t.button_.transform, typeof(UITexture)).GetComponent<UITexture>()).ToList());
			SocialScene.Set(controller, "inactive_tab_list_", tabs.Select(t => SocialScene.Blank("inactive", t.button_.transform)).ToList());
			SocialScene.Fill(controller, go.transform);
			return controller;
		}

		[Fact]
		public void FriendsApproveTheRequestWaitingAndFindAndAskAnother() {
			using (GameServer.Server server = SocialScene.Boot(folder_.path)) {
				SocialScene.Load(SceneName.Friend, BuildFriend);
				FriendState state = null;
				Assert.True(Engine.RunUntil(() => (state = UnityEngine.Object.FindObjectOfType<FriendState>())?.mainState is FriendState.FriendListState, Host.WaitFrames), state?.mainState + SocialScene.Trace());
				var controller = (FriendController)GameSystem.scene_controller;
				Assert.Equal(0, controller.friend_now_count.GetNum());
				Assert.Equal(GameServer.Server.MaxFriendCount, controller.friend_max_count.GetNum());
				Assert.Equal("1", controller.approval_pending_bach.back_count_label.text);

				// The waiting tab lists who asked; approving one makes a friend of them.
				GameServer.Server.SocialPlayer asker = server.classmates.Last();
				var tabs = (List<FriendController.TabData>)SocialScene.Get(controller, "tab_list_");
				Assert.True(SocialScene.Click(tabs[(int)FriendTabButton.TabType.kWait].button_, () => state.mainState is FriendState.FriendApprovalPendingState), SocialScene.Trace());
				FriendItem item = null;
				Assert.True(Engine.RunUntil(() => (item = UnityEngine.Object.FindObjectsOfType<FriendItem>().FirstOrDefault(i => ((FriendData)SocialScene.Get(i, "item_data_"))?.friendId == asker.friend_id)) != null, Host.WaitFrames), SocialScene.Trace());
				var friend_button = (Academy.UI.DecisionButton)SocialScene.Get(SocialScene.Get(item, "friend_button_"), "button_");
				Assert.True(SocialScene.Click(friend_button, () => GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				Assert.True(SocialScene.ClickPopup(() => server.requests.Contains("friend/agree") && state.mainState is FriendState.FriendApprovalPendingState), SocialScene.Trace());
				Assert.Contains(asker.friend_id, server.Social(new System.Text.Json.Nodes.JsonObject()).friends);
				Assert.Equal(1, controller.friend_now_count.GetNum());

				// The search tab finds a player by the friend id typed, and its window's yes asks them.
				GameServer.Server.SocialPlayer found = server.classmates[0];
				Assert.True(SocialScene.Click(tabs[(int)FriendTabButton.TabType.kSearch].button_, () => state.mainState is FriendState.FriendSearchState), SocialScene.Trace());
				FriendSearchObject search = controller.friend_search_object;
				object input = SocialScene.Get(search, "input_keyboard_");
				Assert.True(SocialScene.Click(search.input_area_button, () => SocialScene.Get(input, "keyboard_") != null), SocialScene.Trace());
				var keyboard = (TouchScreenKeyboard)SocialScene.Get(input, "keyboard_");
				keyboard.text = found.friend_id;
				keyboard.active = false;
				Assert.True(SocialScene.Click(search.search_button, () => server.requests.Contains("friend/search")), SocialScene.Trace());
				ScaleCurveAnimation opening = search.friend_search_window.scale_animation;
				Assert.True(Engine.RunUntil(() => search.friend_search_data != null && opening.transform.localScale.x == 1 && !opening.enabled, Host.WaitFrames));
				// (one tap: the window's closing animation runs before the request)
				Assert.True(SocialScene.Click(search.friend_search_window.yes_button, () => opening.enabled));
				Assert.True(Engine.RunUntil(() => server.requests.Contains("friend/request") && state.mainState is FriendState.FriendSearchState, Host.WaitFrames), SocialScene.Trace());
				Assert.Equal(found.name, search.friend_search_window.name_label.text);
				Assert.Contains(found.friend_id, server.Social(new System.Text.Json.Nodes.JsonObject()).sent);
				Assert.Equal("1", controller.applying_list_bach.back_count_label.text);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void ClassRoomShowsTheClassmatesAndTheirTweets() {
			using (GameServer.Server server = SocialScene.Boot(folder_.path)) {
				SocialScene.Load(SceneName.ClassRoom, BuildClassRoom);
				ClassRoomState state = null;
				Assert.True(Engine.RunUntil(() => (state = UnityEngine.Object.FindObjectOfType<ClassRoomState>())?.mainState is ClassRoomState.ClassMenberListState, Host.WaitFrames), state?.mainState + " " + GameSystem.fade_controller.IsFade() + SocialScene.Trace());
				Assert.Equal(new[] { "class/info", "class/tweet" }, server.requests.Where(r => r.StartsWith("class/")));
				var controller = (ClassRoomController)GameSystem.scene_controller;
				Assert.Equal(server.classmates.Select(p => (uint)p.user_id), controller.member_list.character_icon_object_list.Select(i => i.member_param.userId));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void ClassmateDetailSendsAFriendRequest() {
			using (GameServer.Server server = SocialScene.Boot(folder_.path)) {
				SocialScene.Load(SceneName.ClassRoom, BuildClassRoom);
				ClassRoomState state = null;
				Assert.True(Engine.RunUntil(() => (state = UnityEngine.Object.FindObjectOfType<ClassRoomState>())?.mainState is ClassRoomState.ClassMenberListState, Host.WaitFrames), state?.mainState + " " + GameSystem.fade_controller.IsFade() + SocialScene.Trace());
				var controller = (ClassRoomController)GameSystem.scene_controller;
				CharacterDetailController detail = controller.character_detail_controller;

				// A classmate's icon opens their detail, read from the server.
				GameServer.Server.SocialPlayer classmate = server.classmates[1];
				CharaIconObject icon = controller.member_list.character_icon_object_list.Find(i => i.member_param.userId == classmate.user_id);
				Assert.True(SocialScene.Click((Component)SocialScene.Get(icon, "button_"), () => state.mainState is ClassRoomState.ClassMenberState), SocialScene.Trace());
				Assert.True(Engine.RunUntil(() => detail.GetComponentInChildren<CharacterDetailState>().mainState is CharacterDetailState.IdleState && detail.friend_profile.gameObject.activeSelf, Host.WaitFrames), SocialScene.Trace());
				Assert.Equal(classmate.name, detail.user_name_label.text);
				Assert.Equal(classmate.friend_id, detail.character_detail_data.friendId);

				// Its friend request button asks to confirm, then sends the request.
				Assert.True(SocialScene.Click(detail.character_detail_avater.friend_request_button, () => GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				Assert.True(SocialScene.ClickPopup(() => server.requests.Contains("friend/request")
					&& detail.GetComponentInChildren<CharacterDetailState>().mainState is CharacterDetailState.IdleState && !GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				Assert.Contains(classmate.friend_id, server.Social(new System.Text.Json.Nodes.JsonObject()).sent);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void ProfileEditSendsTheIntroductionAndShowsIt() {
			using (GameServer.Server server = SocialScene.Boot(folder_.path)) {
				SocialScene.Load(SceneName.Profile, BuildProfile);
				CharacterDetailController detail = null;
				Assert.True(Engine.RunUntil(() => (detail = UnityEngine.Object.FindObjectOfType<ProfileContrller>()?.character_detail_contrller) != null
					&& detail.GetComponentInChildren<CharacterDetailState>().mainState is CharacterDetailState.IdleState, Host.WaitFrames), SocialScene.Trace());
				Assert.Contains("class/classmate", server.requests);

				// The own profile's edit button opens the keyboard; what is typed is sent and shown.
				ProfileWindow window = detail.profile_window;
				Assert.True(Engine.RunUntil(() => detail.user_profile.gameObject.activeSelf, Host.WaitFrames), SocialScene.Trace());
				Assert.True(SocialScene.Click(window.edit_button, () => SocialScene.Get(SocialScene.Get(window, "input_"), "keyboard_") != null));
				var keyboard = (TouchScreenKeyboard)SocialScene.Get(SocialScene.Get(window, "input_"), "keyboard_");
				keyboard.text = "Tarot every morning";
				keyboard.active = false;
				Assert.True(Engine.RunUntil(() => detail.character_detail_data.introduction == "Tarot e\nvery mo\nrning", Host.WaitFrames), SocialScene.Trace());
				Assert.Equal("Tarot every morning", server.Social(new System.Text.Json.Nodes.JsonObject()).me.introduction);
				Assert.Equal("Tarot e\nvery mo\nrning", window.profile_label);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
