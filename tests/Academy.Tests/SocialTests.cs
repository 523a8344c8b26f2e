/*
 * Runs the social scenes end to end against the in-process game server. Each test boots a
 * logged-in account through SocialScene.Boot, registers a builder for the scene it needs, and asks
 * the scene manager for that scene. It then waits frame by frame until the scene's state machine
 * reaches the expected state. Taps go through SceneKit.Tap or SceneKit.TapPopup together with a
 * condition to wait for, and each step is checked both on screen and in the server's request log
 * and social record. Every builder sets its real prefabs first, then calls Host.Fill, then
 * SocialScene.Complete, and that order matters.
 */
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
		/// <summary>
		/// Each test instance gets its own persistent folder, and Boot receives its path, so saved
		/// data does not carry from one test to the next.
		/// </summary>
		readonly PersistentFolder folder_ = new PersistentFolder();

		/// <summary>
		/// xUnit creates a new instance for each test and disposes it afterwards, so this teardown
		/// runs once per test.
		/// </summary>
		public void Dispose() {
			// The engine is reset before the folder is removed, so no scene object from this test
			// is still using the folder or shows up in the next test of the shared "Engine"
			// collection.
			Engine.Reset();
			folder_.Dispose();
		}

		/// <summary>
		/// Registered as the Profile scene's builder. The center transform is not used here, unlike
		/// the class room and friend builders, which load atlases under it.
		/// </summary>
		internal static ProfileContrller BuildProfile(Transform center) {
			// The blank object carries both the controller and its state component, so anything
			// that looks up one from the other finds it on the same object.
			GameObject go = Host.Blank("Profile", null, typeof(ProfileContrller), typeof(ProfileState));
			// The character detail prefab has to be set before Host.Fill. Fill would otherwise
			// leave only a blank child in this field, and the profile reads its detail controller
			// from this prefab.
			Host.Set(go.GetComponent<ProfileContrller>(), "character_detail_contrller_prefab_", SceneKit.CharacterDetailPrefab(SocialScene.Complete).GetComponent<CharacterDetailController>());
			// Fill runs after the real prefab is set, so it only creates the references still
			// missing.
			Host.Fill(go.GetComponent<ProfileContrller>(), go.transform);
			// Complete runs last because it replaces the blank children that Fill made with
			// references to the real parts higher up the tree, and it adds the renderers the
			// prefabs would hold.
			SocialScene.Complete(go);
			return go.GetComponent<ProfileContrller>();
		}

		/// <summary>
		/// Builds the class room scene: eight panel prefabs, the share buttons, the scene's CS log
		/// and one schedule slot, all before Host.Fill.
		/// </summary>
		static ClassRoomController BuildClassRoom(Transform center) {
			SceneKit.Atlases(center, "Common", "Social");
			GameObject go = Host.Blank("ClassRoom", null, typeof(ClassRoomController), typeof(ClassRoomState));
			var controller = go.GetComponent<ClassRoomController>();
			// The state is wired by hand to the component on the same object, so Fill does not
			// make a separate blank state child for it.
			Host.Set(controller, "state_", go.GetComponent<ClassRoomState>());
			// Each tuple pairs a controller field with the component type its prefab carries.
			// Every prefab gets a UIPanel, and it is run through SocialScene.Complete as it is
			// built, so its buttons and curves are usable once it is instantiated.
			foreach (var part in new (string field, Type type)[] { ("member_list_prefab_", typeof(ClassRoomMemberList)), ("detail_prefab_", typeof(ClassDetail)),
				("ranking_prefab_", typeof(ClassRoomRanking)), ("log_prefab_", typeof(ClassRoomLogRanking)), ("event_menu_prefab_", typeof(ClassRoomRankingButton)),
				("open_event_prefab_", typeof(ClassRoomHoldingEvent)), ("sns_prefab_", typeof(ClassSNS)), ("ranking_rule_prefab_", typeof(RankingRule)) })
				Host.Set(controller, part.field, SceneKit.Prefab(SocialScene.Complete, part.type.Name, null, typeof(UIPanel), part.type).GetComponent(part.type));
			// The share prefab's buttons each name their network.
			SceneKit.Get<SNSButton>(SceneKit.Get<ClassSNS>(controller, "sns_prefab_"), "line_button_").snsType = SNSButton.SNSType.Line;
			// The network type is set on each share button of the prefab itself, so every copy the
			// scene instantiates keeps it. This test needs it to reach the Line and Facebook
			// branches.
			SceneKit.Get<SNSButton>(SceneKit.Get<ClassSNS>(controller, "sns_prefab_"), "facebook_button_").snsType = SNSButton.SNSType.Facebook;
			// This uses the same character detail prefab as the other scenes. The class room opens
			// it both for the player's own icon and for a classmate's icon.
			Host.Set(controller, "character_detail_controller_prefab_", SceneKit.CharacterDetailPrefab(SocialScene.Complete).GetComponent<CharacterDetailController>());
			// The CS log is placed directly under the scene root. Complete removes any CS log that
			// is only a blank field child, so this one is the log the share buttons find.
			ShopScene.CsLog(go.transform);	// the scene's CS log, which its share buttons find
			// The detail's schedule window holds a slot for the week's battle.
			ClassScheduleList schedules = SceneKit.Get<ClassScheduleList>(SceneKit.Get<ClassDetail>(controller, "detail_prefab_"), "class_schedule_list_");
			// The slot is a child of the schedule list and is added to its item list before Fill.
			// The list therefore holds exactly this one ScheduleItem, at index 0.
			SceneKit.Get<List<ScheduleItem>>(schedules, "schedule_item_list_").Add(SceneKit.Object("schedule0", schedules.transform, typeof(ScheduleItem)).GetComponent<ScheduleItem>());
			// Fill runs after the prefabs, state and schedule slot are set, so it only adds what
			// is still empty.
			Host.Fill(controller, go.transform);
			// Complete has to come after Fill, because it replaces the blank children Fill created
			// and drops the blank class room controllers that panels may hold.
			SocialScene.Complete(go);
			// This is the scene controller that the class room tests later read back through
			// GameSystem.scene_controller.
			return controller;
		}

		/// <summary>
		/// Builds the friend scene: the list, search object and search window prefabs, the share
		/// buttons, the CS log, and one tab button for each tab type.
		/// </summary>
		static FriendController BuildFriend(Transform center) {
			SceneKit.Atlases(center, "Common", "Social");
			GameObject go = Host.Blank("Friend", null, typeof(FriendController), typeof(FriendState));
			var controller = go.GetComponent<FriendController>();
			Host.Set(controller, "friend_state_", go.GetComponent<FriendState>());
			// Only the friend list prefab gets the hook, which sets a list of three empty
			// no-friend texts. Index lookups into that list then succeed however many friends the
			// account has.
			foreach (var part in new (string field, Type type)[] { ("friend_list_object_prefab_", typeof(FriendListObject)),
				("friend_search_object_prefab_", typeof(FriendSearchObject)), ("friend_search_window_prefab_", typeof(FriendSearchWindow)) })
				Host.Set(controller, part.field, SceneKit.Prefab(SocialScene.Complete, part.type.Name,
					p => { if (p.GetComponent<FriendListObject>() != null) Host.Set(p.GetComponent<FriendListObject>(), "no_friend_list_text_", new List<string> { "", "", "" }); },
					typeof(UIPanel), part.type).GetComponent(part.type));
			// This is the detail prefab the friend list entry's detail button opens, as the second
			// test checks.
			Host.Set(controller, "character_detail_controller_prefab_", SceneKit.CharacterDetailPrefab(SocialScene.Complete).GetComponent<CharacterDetailController>());
			// The search prefab's share buttons each name their network; the scene's CS log is what they find.
			SceneKit.Get<SNSButton>(SceneKit.Get<FriendSearchObject>(controller, "friend_search_object_prefab_"), "line_button_").snsType = SNSButton.SNSType.Line;
			// The Facebook button is set here just like the Line button, but on the search
			// object's own face_book_button_ field name.
			SceneKit.Get<SNSButton>(SceneKit.Get<FriendSearchObject>(controller, "friend_search_object_prefab_"), "face_book_button_").snsType = SNSButton.SNSType.Facebook;
			// This CS log sits under the friend root, so a share from the search tab is logged
			// through it. The first test expects a single entry, 78.
			ShopScene.CsLog(go.transform);
			// The four tabs (list, waiting for approval, applying, search), each with its sprites.
			var tabs = new List<FriendController.TabData>();
			// Tabs are built in Enum.GetValues order. The tests index tab_list_ by (int)TabType,
			// which lines up only while the enum's values run from zero without gaps.
			foreach (FriendTabButton.TabType type in Enum.GetValues(typeof(FriendTabButton.TabType))) {
				// Host.Button gives each tab the UISprite and BoxCollider that the next lines read
				// into its TabData.
				var tab = Host.Button<FriendTabButton>("tab_" + type, go.transform);
				Host.Set(tab, "tab_type_", type);
				// Each TabData points at the components of the same tab button, so the
				// controller's sprite, button and collider for one tab stay together.
				tabs.Add(new FriendController.TabData { sprite_ = tab.GetComponent<UISprite>(), button_ = tab, collider_ = tab.GetComponent<BoxCollider>() });
			}
			// The tab list is set before the active and inactive lists, which are derived from it
			// and follow the same order.
			Host.Set(controller, "tab_list_", tabs);
			// Each tab gets an "active" child with a UITexture and, on the next line, an
			// "inactive" child. Index i of each list belongs to tab i.
			Host.Set(controller, "active_tab_list_", tabs.Select(t => Host.Blank("active", t.button_.transform, typeof(UITexture)).GetComponent<UITexture>()).ToList());
			// The inactive marks are plain blank objects, with no renderer added.
			Host.Set(controller, "inactive_tab_list_", tabs.Select(t => Host.Blank("inactive", t.button_.transform)).ToList());
			// Fill comes last among the builder's own settings, after the tabs, prefabs and
			// buttons are in place.
			Host.Fill(controller, go.transform);
			// Complete then wires the prefab buttons and the parent references, as in the other
			// builders.
			SocialScene.Complete(go);
			// The returned controller becomes GameSystem.scene_controller, which the tests cast
			// back to FriendController.
			return controller;
		}

		/// <summary>
		/// Covers the waiting tab's reject-then-approve path, the search tab's three refusals and
		/// its request, and the Line share from the search tab.
		/// </summary>
		[Fact]
		public void FriendsApproveTheRequestWaitingAndFindAndAskAnother() {
			// The using block disposes the server when the test ends, whether or not an assertion
			// fails.
			using (GameServer.Server server = SocialScene.Boot(folder_.path)) {
				// Registering with the builder before NextScene means the scene change constructs
				// the friend scene through BuildFriend.
				SceneKit.Register(SceneName.Friend, BuildFriend, true);
				// NextScene only starts the change; the scene appears over the following frames.
				GameSystem.scene_manager.NextScene((int)SceneName.Friend);
				FriendState state = null;
				// state is assigned inside the lambda, so later lambdas can read the same
				// FriendState. If the wait fails, the message also shows the main state it
				// reached.
				Assert.True(Engine.RunUntil(() => (state = UnityEngine.Object.FindObjectOfType<FriendState>())?.mainState is FriendState.FriendListState, Host.WaitFrames), state?.mainState + SocialScene.Trace());
				var controller = (FriendController)GameSystem.scene_controller;
				// The account starts with no friends, so the current count is 0.
				Assert.Equal(0, controller.friend_now_count.GetNum());
				// The maximum count shown comes from the server's MaxFriendCount.
				Assert.Equal(GameServer.Server.MaxFriendCount, controller.friend_max_count.GetNum());
				// The pending badge reads "1": the server starts the account with one request
				// waiting. That request comes from the last classmate, taken as the asker on the
				// next line.
				Assert.Equal("1", controller.approval_pending_bach.back_count_label.text);

				// The waiting tab lists who asked; its reject asks first (no keeps the request), approving makes a friend of them.
				GameServer.Server.SocialPlayer asker = server.classmates.Last();
				// Tabs are indexed by their TabType's integer value, which matches the order
				// BuildFriend gave them.
				var tabs = SceneKit.Get<List<FriendController.TabData>>(controller, "tab_list_");
				// The button is passed as a lambda, so it is looked up at tap time. The tap is
				// accepted once the state machine has moved to the pending state.
				Assert.True(SceneKit.Tap(() => tabs[(int)FriendTabButton.TabType.kWait].button_, () => state.mainState is FriendState.FriendApprovalPendingState), SocialScene.Trace());
				FriendItem item = null;
				// The waiting list is filled over several frames, so the test polls until an entry
				// whose FriendData has the asker's friend id exists.
				Assert.True(Engine.RunUntil(() => (item = UnityEngine.Object.FindObjectsOfType<FriendItem>().FirstOrDefault(i => SceneKit.Get<FriendData>(i, "item_data_")?.friendId == asker.friend_id)) != null, Host.WaitFrames), SocialScene.Trace());
				// On the waiting tab, denial_button_ is the reject control. Its inner
				// DecisionButton is what receives the tap.
				var reject_button = SceneKit.Get<Academy.UI.DecisionButton>(SceneKit.Get<object>(item, "denial_button_"), "button_");
				// Reject does not act at once: the tap only has to bring up a confirmation popup.
				Assert.True(SceneKit.Tap(() => reject_button, () => GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				Assert.Equal("Reject this request?", SceneKit.PopupText());
				// Cancelling the popup has to close it without sending anything; the next request
				// check depends on that.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>(), "cancel_button_"), () => !GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				// On the waiting tab, friend_button_ is the approve control.
				var friend_button = SceneKit.Get<Academy.UI.DecisionButton>(SceneKit.Get<object>(item, "friend_button_"), "button_");
				// Approve also asks for confirmation before sending.
				Assert.True(SceneKit.Tap(() => friend_button, () => GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				Assert.Equal("Accept this request?", SceneKit.PopupText());
				// Confirming sends friend/agree, and the scene stays on the pending tab.
				Assert.True(SceneKit.TapPopup(() => server.requests.Contains("friend/agree") && state.mainState is FriendState.FriendApprovalPendingState), SocialScene.Trace());
				// This proves the earlier cancel sent no friend/reject.
				Assert.DoesNotContain("friend/reject", server.requests);
				// The server's social record for this session now lists the asker as a friend.
				Assert.Contains(asker.friend_id, server.Social(new System.Text.Json.Nodes.JsonObject { ["sessionId"] = GameConfig.SessionID }).friends);
				// The on-screen friend count goes from 0 to 1 after the approval.
				Assert.Equal(1, controller.friend_now_count.GetNum());

				// The search tab finds a player by the friend id typed, and its window's yes asks them.
				GameServer.Server.SocialPlayer found = server.classmates[0];
				// The search tab's object is reachable as controller.friend_search_object once the
				// state is FriendSearchState.
				Assert.True(SceneKit.Tap(() => tabs[(int)FriendTabButton.TabType.kSearch].button_, () => state.mainState is FriendState.FriendSearchState), SocialScene.Trace());
				FriendSearchObject search = controller.friend_search_object;
				object input = SceneKit.Get<object>(search, "input_keyboard_");
				// Tapping the input area creates the TouchScreenKeyboard that input_keyboard_
				// holds.
				Assert.True(SceneKit.Tap(() => search.input_area_button, () => SceneKit.Get<object>(input, "keyboard_") != null), SocialScene.Trace());
				var keyboard = SceneKit.Get<TouchScreenKeyboard>(input, "keyboard_");
				// (a code too short is refused first, and the player's own code is not searched)
				keyboard.text = "123";
				// Setting active to false stands in for the keyboard closing with that text; the
				// refusal follows without a search tap.
				keyboard.active = false;
				// The too-short popup shows up after the keyboard closes, so the test waits for
				// any popup to exist before reading its text.
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() != null, Host.WaitFrames));
				Assert.Equal("That code is too short.", SceneKit.PopupText());
				// TapPopup here only has to close the notice.
				Assert.True(SceneKit.TapPopup(() => !GameSystem.popup_manager.PopupIsActive()));
				// A new keyboard is fetched after every tap, because each tap on the input area
				// creates its own.
				Assert.True(SceneKit.Tap(() => search.input_area_button, () => (keyboard = SceneKit.Get<TouchScreenKeyboard>(input, "keyboard_")) != null && keyboard.active), SocialScene.Trace());
				// Typing the player's own friend id, read from the server's record, is meant to
				// hit the own-code refusal.
				keyboard.text = server.Social(new System.Text.Json.Nodes.JsonObject { ["sessionId"] = GameConfig.SessionID }).me.friend_id;
				keyboard.active = false;
				// This refusal appears only when the search button is tapped, not when the
				// keyboard closes.
				Assert.True(SceneKit.Tap(() => search.search_button, () => GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				Assert.Equal("That is your own code.", SceneKit.PopupText());
				Assert.True(SceneKit.TapPopup(() => !GameSystem.popup_manager.PopupIsActive()));
				// Neither the short code nor the player's own code reached the server: no
				// friend/search request was made.
				Assert.DoesNotContain("friend/search", server.requests);
				Assert.True(SceneKit.Tap(() => search.input_area_button, () => (keyboard = SceneKit.Get<TouchScreenKeyboard>(input, "keyboard_")) != null && keyboard.active), SocialScene.Trace());
				// The first classmate's id is a valid search.
				keyboard.text = found.friend_id;
				keyboard.active = false;
				// The tap counts once the server has received friend/search.
				Assert.True(SceneKit.Tap(() => search.search_button, () => server.requests.Contains("friend/search")), SocialScene.Trace());
				ScaleCurveAnimation opening = search.friend_search_window.scale_animation;
				// The window has finished opening when its scale is 1 and the scale animation has
				// switched itself off. The yes tap that follows depends on this, because its wait
				// condition is the animation being enabled again.
				Assert.True(Engine.RunUntil(() => search.friend_search_data != null && opening.transform.localScale.x == 1 && !opening.enabled, Host.WaitFrames));
				// The found player's own record: classmate 1 has hit 5 of 10.
				Assert.Equal((found.hits * 100.0 / found.results).ToString("0.00") + "%", search.friend_search_window.all_hit_label.text);
				// (one tap: the window's closing animation runs before the request)
				Assert.True(SceneKit.Tap(() => search.friend_search_window.yes_button, () => opening.enabled));
				// The friend/request is sent only after the closing animation, so this waits for
				// it separately from the tap and expects the scene to stay on the search tab.
				Assert.True(Engine.RunUntil(() => server.requests.Contains("friend/request") && state.mainState is FriendState.FriendSearchState, Host.WaitFrames), SocialScene.Trace());
				Assert.Equal(found.name, search.friend_search_window.name_label.text);
				// The found player shows the title-1 name, like every account in the server's
				// seed.
				Assert.Equal("見習い", search.friend_search_window.main_degree_label.text);
				// The request is stored in the server's sent list for this session.
				Assert.Contains(found.friend_id, server.Social(new System.Text.Json.Nodes.JsonObject { ["sessionId"] = GameConfig.SessionID }).sent);
				// The applying tab's badge shows "1", the one request just sent.
				Assert.Equal("1", controller.applying_list_bach.back_count_label.text);

				// The search's Line button has the share logged (CS log 78), then opens Line's page with the player's code.
				string me = server.Social(new System.Text.Json.Nodes.JsonObject { ["sessionId"] = GameConfig.SessionID }).me.friend_id;
				// The expected log line uses Uri.AbsoluteUri, so it carries the text's spaces
				// percent-escaped. The text ends with the player's name and their own friend id,
				// not the found player's.
				string line = "Application.OpenURL: " + new Uri("https://sns.example/line?text=Be my friend: Player " + me).AbsoluteUri;
				// The OpenURL line is written to Engine.Log, which is why the wait is on the log
				// rather than on any scene state.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<SNSButton>(search, "line_button_"), () => Engine.Log.Contains(line)), SocialScene.Trace());
				// Only one CS log was made in this test, type 78, and it comes from the search
				// tab's Line button.
				Assert.Equal(new[] { 78 }, server.ShopUserOf(GameConfig.SessionID).cs_logs.Select(l => (int)l["csLogType"]));
				// No exception may have been logged anywhere in the run, including by frames the
				// waits only passed through.
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>
		/// A friend who exists before the scene opens shows up in the list, opens their detail, and
		/// can be removed.
		/// </summary>
		[Fact]
		public void AFriendsEntryOpensTheirDetailAndItsRemoveButtonEndsTheFriendship() {
			using (GameServer.Server server = SocialScene.Boot(folder_.path)) {
				// classmates[2] is chosen so that it differs from the asker and the search target
				// used in the first test.
				GameServer.Server.SocialPlayer friend = server.classmates[2];
				// Adding the id straight to the server's friends list, before the scene opens,
				// makes the list fetch return this friend.
				server.Social(new System.Text.Json.Nodes.JsonObject { ["sessionId"] = GameConfig.SessionID }).friends.Add(friend.friend_id);
				SceneKit.Register(SceneName.Friend, BuildFriend, true);
				GameSystem.scene_manager.NextScene((int)SceneName.Friend);
				FriendState state = null;
				// The list state means the first friend fetch has finished.
				Assert.True(Engine.RunUntil(() => (state = UnityEngine.Object.FindObjectOfType<FriendState>())?.mainState is FriendState.FriendListState, Host.WaitFrames), SocialScene.Trace());
				var controller = (FriendController)GameSystem.scene_controller;
				// Single requires exactly one entry for this friend; two or none would fail the
				// test.
				FriendItem item = UnityEngine.Object.FindObjectsOfType<FriendItem>().Single(i => SceneKit.Get<FriendData>(i, "item_data_")?.friendId == friend.friend_id);
				// The entry shows their title (title 1, which every account holds).
				Assert.Equal("見習い", SceneKit.Get<UILabel>(item, "degree_name_label_").text);

				// The entry's detail button opens the friend's detail, read from the server by their user id.
				CharacterDetailController detail = controller.character_detail_controller;
				// On the list tab, friend_button_ opens the friend's detail. On the waiting tab
				// the same field approved a request.
				var detail_button = SceneKit.Get<Academy.UI.DecisionButton>(SceneKit.Get<object>(item, "friend_button_"), "button_");
				// Three things must all hold: the scene in its information state, the detail's own
				// state machine idle, and the friend profile (not the user profile) showing.
				Assert.True(SceneKit.Tap(() => detail_button, () => state.mainState is FriendState.FriendInformationState
					&& detail.GetComponentInChildren<CharacterDetailState>().mainState is CharacterDetailState.IdleState && detail.friend_profile.gameObject.activeSelf), SocialScene.Trace());
				// The name comes from the detail that was read from the server, not from the list
				// entry.
				Assert.Equal(friend.name, detail.user_name_label.text);
				// isFriend is true because the id was added to the server's friends list.
				Assert.True(detail.character_detail_data.isFriend);
				// Their profile names the clothes they wear and their title.
				Assert.Equal("equip " + detail.character_detail_data.equipments.wear.equipId, SceneKit.Get<List<UILabel>>(detail.friend_profile, "equipment_label_list_")[2].text);
				Assert.Equal(new[] { "見習い", "", "", "" }, SceneKit.Get<List<UILabel>>(detail.friend_profile, "degree_label_list_").Select(l => l.text));

				// Back on the list, its remove button (after the confirmation) ends the friendship.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(GameSystem.header, "back_button_"), () => state.mainState is FriendState.FriendListState), SocialScene.Trace());
				// The item reference from before still works, because the list entry survives the
				// round trip through the detail. On the list tab, denial_button_ is the remove
				// control.
				var remove_button = SceneKit.Get<Academy.UI.DecisionButton>(SceneKit.Get<object>(item, "denial_button_"), "button_");
				// Removing asks for confirmation first.
				Assert.True(SceneKit.Tap(() => remove_button, () => GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				Assert.Equal("Release this friend?", SceneKit.PopupText());
				// Removal is sent as friend/reject, the same request a rejected request would use,
				// and the scene stays on the list.
				Assert.True(SceneKit.TapPopup(() => server.requests.Contains("friend/reject") && state.mainState is FriendState.FriendListState), SocialScene.Trace());
				// The only friend has been removed, so the server's list is empty.
				Assert.Empty(server.Social(new System.Text.Json.Nodes.JsonObject { ["sessionId"] = GameConfig.SessionID }).friends);
				// The detail round trip and the removal must leave no logged exception.
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Opens the class room and waits for its member list, whose taps are wired once its print check ends.</summary>
		internal static ClassRoomState EnterClassRoom() {
			// Registered with BuildClassRoom; each call to EnterClassRoom enters a fresh scene.
			SceneKit.Register(SceneName.ClassRoom, BuildClassRoom, true);
			GameSystem.scene_manager.NextScene((int)SceneName.ClassRoom);
			ClassRoomState state = null;
			// Being in the member list state is not enough: taps on icons only work once
			// push_member is set, so the wait covers both.
			Assert.True(Engine.RunUntil(() => (state = UnityEngine.Object.FindObjectOfType<ClassRoomState>())?.mainState is ClassRoomState.ClassMenberListState
				&& ((ClassRoomController)GameSystem.scene_controller).member_list.push_member != null, Host.WaitFrames), SocialScene.Trace());
			// The returned state lets callers wait on later main-state changes.
			return state;
		}

		[Fact]
		public void ClassRoomShowsTheClassmatesAndTheirTweets() {
			// The hook gives the player title 2 and sets titles to {2, 1}, so the second title is
			// shown first.
			using (GameServer.Server server = SocialScene.Boot(folder_.path, player => { player.titles_held.Add(2); player.titles = new List<int> { 2, 1 }; })) {
				// EnterClassRoom ends only when the icons can be tapped.
				ClassRoomState state = EnterClassRoom();
				// Entering the class room makes exactly two class requests, in this order: info,
				// then tweet.
				Assert.Equal(new[] { "class/info", "class/tweet" }, server.requests.Where(r => r.StartsWith("class/")));
				// The cast holds because BuildClassRoom made the scene controller.
				var controller = (ClassRoomController)GameSystem.scene_controller;
				// The icons follow the server's classmates in order, and the player's own icon
				// comes last.
				Assert.Equal(server.classmates.Select(p => (uint)p.user_id).Append((uint)server.PlayerOf(GameConfig.SessionID).user_id), controller.member_list.character_icon_object_list.Select(i => i.member_param.userId));
				// The class's tweets run on the share panel's time line.
				Assert.Equal(server.classmates.Take(2).Select(p => p.name + ":" + p.introduction),
					SceneKit.Get<List<string>>(controller.sns.time_line, "text_data_"));
				// The player's card shows the title they set (the second title, in the first slot), a classmate's title 1.
				Assert.Equal("占い好き", SceneKit.Get<UILabel>(controller.member_list.character_icon_object_list.Last(), "degree_").text);
				// The first classmate shows the title-1 name; the player's card above shows title
				// 2.
				Assert.Equal("見習い", SceneKit.Get<UILabel>(controller.member_list.character_icon_object_list[0], "degree_").text);
				// The player's own icon opens their detail, which holds the two titles set.
				CharacterDetailController detail = controller.character_detail_controller;
				// The player's own icon is the last one. Its tap waits for the user profile, not
				// the friend profile.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(controller.member_list.character_icon_object_list.Last(), "button_"),
					() => detail.GetComponentInChildren<CharacterDetailState>()?.mainState is CharacterDetailState.IdleState && detail.user_profile.gameObject.activeSelf), SocialScene.Trace());
				// The degrees keep the order of titles {2, 1}: title 2's name, then title 1's
				// name.
				Assert.Equal(new[] { "占い好き", "見習い" }, detail.character_detail_data.degrees.Select(d => d.degreeName));
				// Entering and opening the detail must leave no logged exception.
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void TheSchedulesRankingLogListsTheClassBattlesAndClosesBackToTheMemberList() {
			using (GameServer.Server server = SocialScene.Boot(folder_.path)) {
				ClassRoomState state = EnterClassRoom();
				// The controller holds the detail and log panels that the steps below read.
				var controller = (ClassRoomController)GameSystem.scene_controller;

				// The week's schedule opens over the member list; its ranking log button fetches the class's log.
				ClassScheduleList schedule = controller.detail.class_schedule_list;
				// The schedule opening is detected by its scale animation switching on.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(controller.detail, "schedule_button_"), () => SceneKit.Get<ScaleCurveAnimation>(schedule, "scale_animation_").enabled), SocialScene.Trace());
				// The ranking log button switches the main state to ClassRankingLogState.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(schedule, "ranking_log_button_"), () => state.mainState is ClassRoomState.ClassRankingLogState), SocialScene.Trace());
				// The log's contents come from a class/classRankingLog request.
				Assert.Contains("class/classRankingLog", server.requests);
				// One row for each classmate who has fought the week's arcana, latest first, with the damage dealt.
				var rows = SceneKit.Get<ClassLogRankingList>(controller.log, "log_list_").GetComponentsInChildren<ClassRankingLogItem>();
				// Only classmates with a contribution above zero get a row, in the server's
				// classmate order. With contributions {5, 0, 3}, for example, there would be two
				// rows: the first and the third classmate.
				Assert.Equal(server.classmates.Where(p => p.contribution > 0).Select(p => p.name), rows.Select(r => SceneKit.Get<UILabel>(r, "name_label_").text));
				// The first row is classmates[0], which this requires to have fought. Its message
				// ends with its contribution followed by " damage[-]".
				Assert.EndsWith(server.classmates[0].contribution + " damage[-]", SceneKit.Get<UILabel>(rows[0], "message_label_").text);
				// The warning label is hidden when the list has rows.
				Assert.False(SceneKit.Get<UILabel>(controller.log, "warning_label_").gameObject.activeSelf);

				// Closing the log returns to the member list, its panels left as they were.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(controller.log, "close_"), () => state.mainState is ClassRoomState.ClassMenberListState), SocialScene.Trace());
				// Back on the member list, the wait for push_member again shows that the icons can
				// be tapped after the log closes.
				Assert.True(Engine.RunUntil(() => controller.member_list.push_member != null, Host.WaitFrames));
				// The log round trip must leave no logged exception.
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The class room's share: its Line button has the share logged with the server (CS log 78), then
		/// opens Line's page with the class's text (the account's term and class); its tweet button logs 76 and opens the
		/// tweet page.</summary>
		[Fact]
		public void TheClassRoomsShareIsLoggedAndOpened() {
			// The term is set to 3 so the share text starts with "Term 3".
			using (GameServer.Server server = SocialScene.Boot(folder_.path, player => player.term = 3)) {
				// The share pages' addresses, as the master data's url list gives them.
				EnterClassRoom();
				// The share panel is reached through controller.sns once the member list state is
				// reached.
				var controller = (ClassRoomController)GameSystem.scene_controller;
				// The text combines the account's term with the server's ClassId.
				string text = "Term 3, class " + GameServer.Server.ClassId;
				// The Line address is built with Uri.AbsoluteUri, which escapes the spaces in the
				// text.
				string line = "Application.OpenURL: " + new Uri("https://sns.example/line?text=" + text).AbsoluteUri;
				// Tapping the Line button writes the OpenURL line to Engine.Log, and the test
				// waits for it there.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<SNSButton>(controller.sns, "line_button_"), () => Engine.Log.Contains(line)), SocialScene.Trace());
				string page = "Application.OpenURL: https://sns.example/share?text=" + WWW.EscapeURL(text, System.Text.Encoding.UTF8);
				// The tweet button's field is named twiter_button_ and is looked up under that
				// name.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<SNSButton>(controller.sns, "twiter_button_"), () => Engine.Log.Contains(page)), SocialScene.Trace());
				// The two shares are logged in tap order: 78 for Line, then 76 for the tweet.
				Assert.Equal(new[] { 78, 76 }, server.ShopUserOf(GameConfig.SessionID).cs_logs.Select(l => (int)l["csLogType"]));
				// Both shares must leave no logged exception.
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>
		/// The same path is run once for the class ranking and once for the solo ranking; the
		/// button field names pick which.
		/// </summary>
		[Theory]
		[InlineData("class_ranking_button_")]
		[InlineData("solo_ranking_button_")]
		public void ClassRankingsOpenAroundTheClassAndThePlayer(string button) {
			// Each case boots its own server and scene.
			using (GameServer.Server server = SocialScene.Boot(folder_.path)) {
				// The ranking menu is opened from the class detail, which follows the member list.
				ClassRoomState state = EnterClassRoom();
				var controller = (ClassRoomController)GameSystem.scene_controller;

				// The class detail opens the ranking menu; each ranking lists from two rows above the own place.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(controller.detail, "detail_button"), () => state.mainState is ClassRoomState.ClassDetailState), SocialScene.Trace());
				// Its rule opens in the browser (the URL list's type), and the menu is back for the ranking.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(controller.event_menu, "ranking_rule_button_"),
					() => Engine.Log.Contains("Application.OpenURL: https://www.game.example/big_arcana_rule") && state.mainState is ClassRoomState.ClassDetailState), SocialScene.Trace());
				// solo decides both which state the tap waits for and which checks follow.
				bool solo = button == "solo_ranking_button_";
				// The class button leads to ClassRankingState and the solo button to
				// PrivateRankingState.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(controller.event_menu, button),
					() => solo ? state.mainState is ClassRoomState.PrivateRankingState : state.mainState is ClassRoomState.ClassRankingState), SocialScene.Trace());
				// Both rankings fill the same ClassRankingList inside the ranking panel.
				var rows = SceneKit.Get<ClassRankingList>(controller.ranking, "ranking_list_").item_list;
				// The solo ranking is expected to start two places above the player's own place,
				// but no higher than place 1.
				if (solo) {
					// The player's expected place is one below the classmates who have a
					// contribution. With 4 such classmates, own = 5.
					int own = server.classmates.Count(p => p.contribution > 0) + 1;
					// With own = 5 the first row's rank is max(1, 3) = 3. With own = 2 it would be
					// max(1, 0) = 1.
					Assert.Equal(Math.Max(1, own - 2), rows[0].rank);
					// Exactly one row has the own place, and it is flagged as the player's.
					Assert.True(rows.Single(r => r.rank == own).is_self);
				} else {
					// The class ranking lists every class: ranks 1 through ClassTotal, with no
					// gaps.
					Assert.Equal(Enumerable.Range(1, GameServer.Server.ClassTotal), rows.Select(r => r.rank));
					// The class's row shows the points and colour the class detail shows.
					var mine = rows.Single(r => r.applicable);
					// The single applicable row is the player's own class, the server's ClassId.
					Assert.Equal(GameServer.Server.ClassId, mine.classId);
					// The detail's point label starts with the same points in "#,0" format
					// followed by "\r". For example, 12345 gives "12,345\r".
					Assert.StartsWith(mine.point.ToString("#,0") + "\r", SceneKit.Get<UILabel>(controller.detail, "arcana_point_").text);
					// The colour sprite name pads the class colour to three digits, so colour 7
					// gives "classcolor_007".
					Assert.Equal("classcolor_" + mine.class_color.ToString("D3"), SceneKit.Get<UISprite>(SceneKit.Get<object>(controller.detail, "class_color_icon_data_"), "color_").spriteName);
				}
				// Unlike the other tests, the message here also carries the trace.
				Assert.True(Engine.ExceptionCount == 0, SocialScene.Trace());
			}
		}

		[Fact]
		public void ClassmateDetailSendsAFriendRequest() {
			// The server starts with no request from the player to any classmate.
			using (GameServer.Server server = SocialScene.Boot(folder_.path)) {
				ClassRoomState state = EnterClassRoom();
				var controller = (ClassRoomController)GameSystem.scene_controller;
				// The same detail controller serves both the player's icon and classmates' icons.
				CharacterDetailController detail = controller.character_detail_controller;

				// A classmate's icon opens their detail, read from the server.
				GameServer.Server.SocialPlayer classmate = server.classmates[1];
				// The icon is found by the classmate's user id, not by its position in the list.
				CharaIconObject icon = controller.member_list.character_icon_object_list.Find(i => i.member_param.userId == classmate.user_id);
				// Tapping a classmate's icon first moves the class room to ClassMenberState.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(icon, "button_"), () => state.mainState is ClassRoomState.ClassMenberState), SocialScene.Trace());
				// The detail is read from the server after that, so its idle state and the friend
				// profile are waited for separately.
				Assert.True(Engine.RunUntil(() => detail.GetComponentInChildren<CharacterDetailState>().mainState is CharacterDetailState.IdleState && detail.friend_profile.gameObject.activeSelf, Host.WaitFrames), SocialScene.Trace());
				// The detail's name label shows the classmate's name.
				Assert.Equal(classmate.name, detail.user_name_label.text);
				// The friend id in the detail data is the one the request will be sent for.
				Assert.Equal(classmate.friend_id, detail.character_detail_data.friendId);
				// A classmate's profile holds four title slots: title 1's name, then three empty
				// ones.
				Assert.Equal(new[] { "見習い", "", "", "" }, SceneKit.Get<List<UILabel>>(detail.friend_profile, "degree_label_list_").Select(l => l.text));

				// Its friend request button asks to confirm, then sends the request.
				Assert.True(SceneKit.Tap(() => detail.character_detail_avater.friend_request_button, () => GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				// After confirming, the request is sent, the detail returns to idle, and no popup
				// is left open.
				Assert.True(SceneKit.TapPopup(() => server.requests.Contains("friend/request")
					&& detail.GetComponentInChildren<CharacterDetailState>().mainState is CharacterDetailState.IdleState && !GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				// The server recorded the request in this session's sent list.
				Assert.Contains(classmate.friend_id, server.Social(new System.Text.Json.Nodes.JsonObject { ["sessionId"] = GameConfig.SessionID }).sent);

				// Asking again is refused (already asked): the error shows, and closing it returns to the detail.
				server.requests.Clear();
				// Clearing the request log first means the next Contains check proves that a
				// second friend/request was actually sent.
				Assert.True(SceneKit.Tap(() => detail.character_detail_avater.friend_request_button, () => GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				// The refused answer must still leave the detail idle with no popup open once the
				// error is closed.
				Assert.True(SceneKit.TapPopup(() => server.requests.Contains("friend/request")
					&& detail.GetComponentInChildren<CharacterDetailState>().mainState is CharacterDetailState.IdleState && !GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				// The log line with this result code is what shows the second request was answered
				// as an error.
				Assert.Contains(Engine.Log, l => l.EndsWith("ResCode : 20027"));
				// A refused request shows up as a logged error response, not as an exception.
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The own profile shows the player as the account has them (character making's hair, a hat worn, the
		/// muffler on); with no birthday yet, its button registers the birthday and sex.</summary>
		[Fact]
		public void ProfileRegistersTheBirthdayAndSex() {
			// The hook sets hair, face and muffler and adds one worn item, so that the avatar
			// check below has something to compare.
			using (GameServer.Server server = SocialScene.Boot(folder_.path, player => {
				(player.hair_id, player.face_id, player.muffler) = (10200200, 10300102, 1);
				player.worn.Add(10900100);
			})) {
				// The profile scene is built by BuildProfile, which has no atlas step.
				SceneKit.Register(SceneName.Profile, BuildProfile, true);
				// NextScene starts the change to the profile scene.
				GameSystem.scene_manager.NextScene((int)SceneName.Profile);
				CharacterDetailController detail = null;
				// The profile controller's detail is read once per frame until it exists and its
				// user profile is showing.
				Assert.True(Engine.RunUntil(() => (detail = UnityEngine.Object.FindObjectOfType<ProfileContrller>()?.character_detail_contrller) != null
					&& detail.user_profile.gameObject.activeSelf, Host.WaitFrames), SocialScene.Trace());
				// The state is taken once here and reused by the later waits.
				var state = detail.GetComponentInChildren<CharacterDetailState>();
				// The avatar data list is read from the coordinator of the detail's avatar.
				var avatar = SceneKit.Get<List<Academy.CharacterAvatar.AvatarData>>(SceneKit.Get<CharacterCoordinator>(detail.character_detail_avater, "coordinator_"), "avatar_data_list");
				// Single requires exactly one avatar entry for each of hair, hat and muffler. Each
				// is compared as an (avatar id, colour id) pair.
				Assert.Equal(new[] { (2, 0), (1, 0), (1, 0) }, new[] { Academy.CharacterAvatar.AvatarCategory.hair, Academy.CharacterAvatar.AvatarCategory.hat,
					Academy.CharacterAvatar.AvatarCategory.muffler }.Select(c => avatar.Where(a => a.avatar_category_id == (int)c).Select(a => (a.avatar_id, a.avatar_color_id)).Single()));

				// No birthday yet: its button opens the sex and birthday input; OK asks to confirm, then sends both.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(detail.user_profile, "birthday_button_"), () => state.mainState is CharacterDetailState.UserBirthdayInputState), SocialScene.Trace());
				// The input is a component of the detail; the birthday button only switches the
				// state so that it shows.
				var input = detail.user_sex_and_birthday;
				// OK is tapped with the input's default values and asks for confirmation.
				Assert.True(SceneKit.Tap(() => input.ok_button, () => GameSystem.popup_manager.PopupIsActive()), SocialScene.Trace());
				// Confirming sends user/updateInfo and returns the detail to idle.
				Assert.True(SceneKit.TapPopup(() => server.requests.Contains("user/updateInfo") && state.mainState is CharacterDetailState.IdleState), SocialScene.Trace());
				// The expected values are read back from the input, so the test holds whatever
				// default it showed.
				var data = input.sex_and_birthday_data;
				// Month and day are zero-padded: year 2001, month 2, day 3 gives "2001-02-03".
				string birthday = data.year + "-" + data.month.ToString("D2") + "-" + data.day.ToString("D2");
				GameServer.Server.SocialPlayer me = server.Social(new System.Text.Json.Nodes.JsonObject { ["sessionId"] = GameConfig.SessionID }).me;
				// The server stores the sex on the account and the birthday on the social record.
				Assert.Equal((data.sex, birthday), (server.AccountOf(GameConfig.SessionID).personal_sex, me.birthday));
				// The client's personal info must hold the same pair after the update.
				Assert.Equal((data.sex, birthday), (GameSystem.user.personal_info.sex, GameSystem.user.personal_info.birthday));
				// The birthday registration must leave no logged exception.
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The own profile's edit button opens the keyboard; what is typed is sent (the name kept) and shown in rows of seven.
		/// Over 21 characters, a warning comes first and only the first 21 are kept. With the birthday registered, its
		/// today's fortune button shows the fortune the server drew for the day, and OK closes it.</summary>
		[Theory]
		[InlineData("Tarot every morning", "Tarot every morning", "Tarot e\nvery mo\nrning")]
		[InlineData("Tarot every single morning!", "Tarot every single mo", "Tarot e\nvery si\nngle mo")]
		public void ProfileEditSendsTheIntroductionAndShowsIt(string typed, string sent, string shown) {
			// With the sex and birthday already set, the birthday path is skipped and the fortune
			// button can be used.
			using (GameServer.Server server = SocialScene.Boot(folder_.path, player => (player.personal_sex, player.birthday) = (2, "2001-02-03"))) {
				SceneKit.Register(SceneName.Profile, BuildProfile, true);
				GameSystem.scene_manager.NextScene((int)SceneName.Profile);
				CharacterDetailController detail = null;
				// The wait needs the profile's detail to exist and to be idle.
				Assert.True(Engine.RunUntil(() => (detail = UnityEngine.Object.FindObjectOfType<ProfileContrller>()?.character_detail_contrller) != null
					&& detail.GetComponentInChildren<CharacterDetailState>().mainState is CharacterDetailState.IdleState, Host.WaitFrames), SocialScene.Trace());
				// Opening the profile also makes a class/classmate request.
				Assert.Contains("class/classmate", server.requests);

				ProfileWindow window = detail.profile_window;
				// The edit button is only tapped once the user profile is showing.
				Assert.True(Engine.RunUntil(() => detail.user_profile.gameObject.activeSelf, Host.WaitFrames), SocialScene.Trace());
				// Tapping edit creates the keyboard under the window's input_ field.
				Assert.True(SceneKit.Tap(() => window.edit_button, () => SceneKit.Get<object>(SceneKit.Get<object>(window, "input_"), "keyboard_") != null));
				var keyboard = SceneKit.Get<TouchScreenKeyboard>(SceneKit.Get<object>(window, "input_"), "keyboard_");
				// Typed text longer than 21 characters is cut to its first 21, as the second
				// case's sent value shows.
				keyboard.text = typed;
				// Closing the keyboard triggers the send. For the long text a warning popup
				// appears first.
				keyboard.active = false;
				// TapPopup closes the popup that follows the edit. The wait ends when the detail
				// holds the text split into rows of seven: for example "Tarot every morning"
				// becomes "Tarot e", "very mo", "rning".
				Assert.True(SceneKit.TapPopup(() => detail.character_detail_data.introduction == shown), SocialScene.Trace());
				// The server holds the text as sent: cut to 21 characters but not split into rows.
				Assert.Equal(sent, server.Social(new System.Text.Json.Nodes.JsonObject { ["sessionId"] = GameConfig.SessionID }).me.introduction);
				// Editing the introduction must not change the account name set at boot.
				Assert.Equal("Player", server.AccountOf(GameConfig.SessionID).name);
				// The window's label holds the same split text as the detail data.
				Assert.Equal(shown, window.profile_label);

				// The fortune is fetched from the server for the same account, so the card can be
				// compared with it.
				var fortune = server.TodayFortune(server.AccountOf(GameConfig.SessionID));
				Academy.DailyDivination.DailyDivinationObject card = null;
				// The card is shown once its OK button is active.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(detail.user_profile, "today_fortune_button_"),
					() => (card = UnityEngine.Object.FindObjectOfType<Academy.DailyDivination.DailyDivinationObject>()) != null && SceneKit.Get<Component>(card, "ok_button_").gameObject.activeSelf), SocialScene.Trace());
				// The card id is (id − 1) / 2 in integer division: ids 1 and 2 give card 0, and id
				// 5 gives card 2.
				Assert.Equal(((int)fortune["id"] - 1) / 2, SceneKit.Get<int>(card, "card_id_"));
				// The name is the number, a space and the arcana name. A second line follows, and
				// which one depends on whether position is 1.
				Assert.Equal(fortune["number"] + " " + fortune["arcanaName"] + ((int)fortune["position"] == 1 ? "\n(逆位置)" : "\n(正位置)"), SceneKit.Get<UILabel>(card, "name_").text);
				// OK marks the daily fortune as finished and removes the card.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(card, "ok_button_"), () => detail.user_profile.daily_divination.is_finish
					&& UnityEngine.Object.FindObjectOfType<Academy.DailyDivination.DailyDivinationObject>() == null), SocialScene.Trace());
				// The edit and the fortune must leave no logged exception.
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
