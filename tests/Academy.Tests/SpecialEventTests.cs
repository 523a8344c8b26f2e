using System;
using System.Linq;
using Academy.Common;
using Academy.SpecialEvent;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The special event the server offers (login's banner, the master data's replace list, the event's settings
	/// and pictures): its scene opens from the banner, votes, hands out the vote rewards and starts the event battle.</summary>
	[Collection("Engine")]
	public sealed class SpecialEventTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			Engine.Reset();
			folder_.Dispose();
		}

		/// <summary>In the room (just logged in with room: its login windows closed first, RoomScene.Settle; else back Home),
		/// taps the room's notice board's banner of an event the server offers (by its picture; the vote's, number 2, unless
		/// another is given) as a player does; waits for the event's scene to take taps.</summary>
		static SpecialEventState Open(int event_number = 2, bool login = true) {
			SpecialEventScene.Register();
			if (login) Assert.NotNull(RoomScene.Settle());
			Assert.True(SceneKit.Tap(() => UnityEngine.Object.FindObjectOfType<Academy.MyRoom.MyRoomMenu>()?.notice_info.GetComponentsInChildren<Academy.UI.ButtonTemplate>()
				.FirstOrDefault(b => b.GetComponent<UITexture>()?.mainTexture?.name == "event0" + event_number + "_s.png")));
			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == SceneName.SpecialEvent.ToString() && UnityEngine.Object.FindObjectOfType<SpecialEventState>() != null, 3000));
			SpecialEventState state = UnityEngine.Object.FindObjectOfType<SpecialEventState>();
			Assert.True(AtStart(() => state.mainState));
			return state;
		}

		/// <summary>Runs a scene until its state machine (main gives its state) is back at its start (MainState), closing the
		/// day's print each time it is shown.</summary>
		static bool AtStart(Func<object> main) {
			return Engine.RunUntil(() => {
				if (UnityEngine.Object.FindObjectOfType<DailyPrint.DailyPrintObject>() is Component sheet && SceneKit.Ready(SceneKit.Get<Component>(sheet, "back_button_")))
					SceneKit.Click(SceneKit.Get<Component>(sheet, "back_button_"));
				return main()?.GetType().Name == "MainState";
			}, 3000);
		}

		/// <summary>The special print (its banner second on the room's board, the notice before it hidden there): with the day's print done (the server's, before the login) the print event's button
		/// takes the print again (common/printRecovery, the one login granted: a new sheet); once the new sheet is done too
		/// (as the other jobs clear it), the event's reward button takes its bonus, which the client only names: the server
		/// puts it in the present box, whose badge home shows.</summary>
		[Fact]
		public void TheSpecialPrintIsTakenAgainAndItsBonusPaid() {
			using (GameServer.Server server = SceneKit.Login(folder_.path, (s, player) => { Array.Fill(player.print, 1); s.notice.small = "?"; }, room: true)) {
				SpecialEventState state = Open(4);
				var controller = UnityEngine.Object.FindObjectOfType<SpecialEventController>();
				Assert.Equal(4, controller.event_number);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(controller, "special_print_button_"), () => server.requests.Contains("common/printRecovery")));
				TapBalloon(controller, "Here is a new print. Do your best!");
				Assert.True(AtStart(() => state.mainState));
				GameServer.Server.Player player = server.PlayerOf(GameConfig.SessionID);
				Assert.Equal(0, player.event_prints);
				Assert.Equal(new[] { 0, 0, 0 }, player.print);
				Assert.True(controller.savedata.IsGotTodaySpecialPrint(4));

				// Home and into the event again, its new print done as well (as the other jobs clear it).
				Home();
				Array.Fill(player.print, 1);
				int gold = player.gold;
				state = Open(4, false);
				controller = UnityEngine.Object.FindObjectOfType<SpecialEventController>();
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(controller, "get_reward_button_")));
				TapBalloon(controller, "You finished the special print! Here is your bonus.");
				Assert.True(Engine.RunUntil(() => GameSystem.popup_manager.PopupIsActive(), Host.WaitFrames));
				Assert.Equal("You got Gold ×100.", SceneKit.PopupText());
				Assert.True(SceneKit.TapPopup(() => AtStart(() => state.mainState)));
				Assert.Equal(gold + 3 * 100, player.gold);	// the new sheet's three rewards, paid as it was shown
				int asked = server.requests.Count(r => r == "myroom/info");
				Home();
				Assert.True(server.requests.Count(r => r == "myroom/info") > asked);
				Assert.Equal(3 + 1, GameSystem.user.user_info.presentBadge);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The vote: the main button opens the book of candidates (vote/info), each tap on a card spends a
		/// ticket on it, the decision is confirmed and sent (vote/vote); the vote's reward button and then the reward for
		/// the votes cast so far (a card of those offered, vote/getReward) are taken, and the scene is back at its start.
		/// Both rewards, which the client only names, wait in the present box: taken from home, the sides agree.</summary>
		[Fact]
		public void AVoteIsCastAndItsRewardsTaken() {
			using (GameServer.Server server = SceneKit.Login(folder_.path, (_, player) => player.items[5] = 3, room: true)) {
				SpecialEventState state = Open();
				var controller = UnityEngine.Object.FindObjectOfType<SpecialEventController>();
				Assert.Equal(2, controller.event_number);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(controller.main_button, "button_")));
				TapBalloon(controller, "Vote for the cards you like best!");
				TapBalloon(controller, "Each ticket is one vote.");
				Assert.True(Engine.RunUntil(() => Cards().Length == 3, Host.WaitFrames));
				ArcanaBook.ArcanaIcon first = Array.Find(Cards(), c => SceneKit.Get<Arcana.ArcanaData>(c, "arcana_data_").id == 1);
				for (int vote = 0; vote < 2; vote++) Assert.True(SceneKit.Tap(() => first.GetComponent<Academy.UI.DecisionButton>()));
				VoteArcanaList book = controller.main_button.vote_arcana_book;
				Assert.Equal(1, book.rest_ticket_num);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(book, "decision_button_"), () => controller.selectables.is_busy));
				Assert.Equal("Cast these votes?", Said(controller));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(controller.selectables, "ok_button_"), () => server.requests.Contains("vote/vote")));
				Assert.Equal(2, server.votes[1]);
				Assert.Equal(2, server.PlayerOf(GameConfig.SessionID).votes[1]);
				GameServer.Server.Player account = server.PlayerOf(GameConfig.SessionID);
				Assert.Equal(1, account.items[5]);

				// The vote's own reward (its button shines), then the reward of the first vote total reached.
				var contest = SceneKit.Get<SpecialEventContestObject>(controller.main_button, "contest_obj_");
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(contest, "vote_reward_button_"), () => GameSystem.popup_manager.PopupIsActive()));
				Assert.Equal("Thanks for voting! Tap the shining button for your reward.", Said(controller));
				Assert.Equal("You got Vote tickets ×1.", SceneKit.PopupText());
				Assert.True(SceneKit.TapPopup(() => SceneKit.Ready(Balloon(controller))));
				TapBalloon(controller, "Votes have reached 1! Your reward: a card of your choice.");
				Assert.True(Engine.RunUntil(() => Cards().Length == 1, Host.WaitFrames));
				Assert.True(SceneKit.Tap(() => Cards()[0].GetComponent<Academy.UI.DecisionButton>(), () => controller.selectables.is_busy));
				Assert.Equal("Take this card?", Said(controller));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(controller.selectables, "ok_button_"), () => GameSystem.popup_manager.PopupIsActive()));
				Assert.True(SceneKit.TapPopup(() => state.mainState.GetType().Name == "MainState"));
				Assert.Equal(new[] { 1 }, account.vote_rewards_got);
				Assert.Equal(0, Engine.ExceptionCount);

				Other.PresentBox box = RoomScene.OpenPresentBox(server, folder_.path, Home());
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(box, "all_get_button_"), () => GameSystem.user.item_data.event_queen_contest_ticket == 2));
				Assert.Equal(2, account.items[5]);
				Assert.Contains(3, account.arcana.Keys);
				// A new rank-3 card starts at the total that reached its rank (the rank table's: 20), on both sides.
				Assert.Equal((20, 20), (account.arcana[3].evp, GameSystem.arcana_manager.GetHasArcanaData(3).evp));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The vote without a vote ticket, or with tickets while voting is not open (the server's vote/userInfo):
		/// the main button shows the master data's shortage or not-open text and asks for no candidates.</summary>
		[Theory]
		[InlineData(0, true, "Not enough vote tickets.")]
		[InlineData(3, false, "Voting is not open yet.")]
		public void AVoteWithoutATicketOrWhileClosedShowsWhy(int tickets, bool open, string said) {
			using (GameServer.Server server = SceneKit.Login(folder_.path, (s, player) => (player.items[5], s.vote_open) = (tickets, open), room: true)) {
				SpecialEventState state = Open();
				var controller = UnityEngine.Object.FindObjectOfType<SpecialEventController>();
				Academy.Popup.Popup popup = null;
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(controller.main_button, "button_"),
					() => (popup = GameSystem.popup_manager.GetComponentsInChildren<Academy.Popup.Popup>().FirstOrDefault()) != null));
				Assert.Equal(said, SceneKit.Get<UILabel>(popup, "text_").text);
				Assert.True(SceneKit.TapPopup(() => state.mainState.GetType().Name == "MainState"));
				Assert.DoesNotContain("vote/info", server.requests);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The event battle: with five event battle tickets the player agrees to use them and the battle starts
		/// (battle/eventBattleStart, against the event's arcana with its master row's figures; the tickets are spent), and
		/// keeps them when left at its select window and resumed from the room's reserved battles; with none, the scene
		/// offers amethyst instead, finds the player short of it (its own check) and the battle is not asked for.</summary>
		[Theory]
		[InlineData(5)]
		[InlineData(0)]
		public void TheEventBattleStartsOnTicketsAndIsRefusedWithout(int tickets) {
			using (GameServer.Server server = SceneKit.Login(folder_.path, (s, player) => {
				player.items[4] = tickets;
				BattleScene.Account(s, player);
				s.arcana_rows[1] = new GameServer.Server.ArcanaRow { hp = 80, pow = 14, def = 7 };
			}, room: true)) {
				SpecialEventState state = Open();
				BattleScene.RegisterArcanaBattle();
				var controller = UnityEngine.Object.FindObjectOfType<SpecialEventController>();
				var battle = SceneKit.Get<Academy.UI.DecisionButton>(controller, "event_battle_button_");
				if (tickets == 5) {
					Assert.True(SceneKit.Tap(() => battle, () => controller.yesnotables.is_busy));
					Assert.Equal("Use 5 battle tickets for the event battle?", Said(controller));
					Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(controller.yesnotables, "ok_button_")));
					TapBalloon(controller, "Off to the battle. Good luck!");
					Assert.True(Engine.RunUntil(() => Engine.LoadedScene == SceneName.ArcanaBattle.ToString(), Host.WaitFrames));
					Assert.Equal(0, server.PlayerOf(GameConfig.SessionID).items[4]);
					Assert.Equal(1, AppGameData.temporary.arcana_battle_container.battle_enemy.id);
					// The enemy's HP, power and defence are the event card's master row's, on the server as on the client, also
					// once the battle is left at its select window (saved) and resumed from the room's reserved battles.
					void Figures() {
						GameServer.Server.BattleInPlay fought = server.PlayerOf(GameConfig.SessionID).battle;
						Academy.Arcana.BattleArcanaData enemy = AppGameData.temporary.arcana_battle_container.battle_enemy;
						Assert.All(new[] { (fought.arcana_id, fought.max_hp, fought.pow, fought.def), (enemy.id, enemy.hp, enemy.pow, enemy.def) }, f => Assert.Equal((1, 80, 14, 7), f));
					}
					Figures();
					Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(BattleScene.SelectWindow(), "other")));
					Assert.True(AtStart(() => UnityEngine.Object.FindObjectOfType<SpecialEventState>()?.mainState));
					Academy.MyRoom.MyRoomManager room = Home();
					Assert.True(BattleScene.Menu(room));
					Assert.True(SceneKit.Tap(() => BattleScene.MenuButton(room, Academy.MyRoom.MyRoomBattleMenu.BattleButtonType.kReserveBattle)));
					Assert.True(SceneKit.Tap(() => UnityEngine.Object.FindObjectOfType<Academy.MyRoom.ReserveBattleButton>()));
					Assert.NotNull(BattleScene.SelectWindow());
					Figures();
				}
				else {
					Assert.True(SceneKit.Tap(() => battle, () => controller.selectables.is_busy));
					Assert.Equal("You need 5 battle tickets. Use 500 amethyst instead?", Said(controller));
					Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(controller.selectables, "ok_button_"), () => controller.selectables.is_busy
						&& Said(controller) == "Not enough amethyst for the battle."));
					Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(controller.selectables, "cancel_button_"), () => state.mainState.GetType().Name == "MainState"));
					Assert.DoesNotContain("battle/eventBattleStart", server.requests);
				}
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The event's story, from its button: its list and script come from the CDN (special_NN,
		/// story/event/SP), the end is recorded in the event's save data instead of being reported, and the player
		/// returns to the event.</summary>
		[Fact]
		public void TheEventsStoryIsRecordedInTheEventData() {
			using (GameServer.Server server = SceneKit.Login(folder_.path, room: true)) {
				Engine.RegisterScene(SceneName.Story.ToString(), StoryScene.BuildStory);
				Open();
				var controller = UnityEngine.Object.FindObjectOfType<SpecialEventController>();
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(controller, "event_story_button_"), () => Engine.LoadedScene == SceneName.Story.ToString()));
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == SceneName.SpecialEvent.ToString()
					&& UnityEngine.Object.FindObjectOfType<SpecialEventState>()?.mainState?.GetType().Name == "MainState", 3000));

				Assert.Contains("cdn/story/event/SP/special_event_02.lua", server.requests);
				Assert.DoesNotContain("story/readEnd", server.requests);
				SpecialEventExternalData.Instance.Load();
				Assert.True(SpecialEventExternalData.Instance.IsReadEventStory(2));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Home from the event (the header's back button): the room loads and reaches its main state (AtStart);
		/// returns the room's manager.</summary>
		static Academy.MyRoom.MyRoomManager Home() {
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(GameSystem.header, "back_button_"), () => Engine.LoadedScene == "MyRoom"
				&& UnityEngine.Object.FindObjectOfType<SpecialEventState>() == null));
			Assert.True(AtStart(() => UnityEngine.Object.FindObjectOfType<Academy.MyRoom.MyRoomState>()?.mainState));
			return UnityEngine.Object.FindObjectOfType<Academy.MyRoom.MyRoomController>().myroom_manager_;
		}

		/// <summary>The teachers' balloon's button: a tap turns to the balloon's next page.</summary>
		static Component Balloon(SpecialEventController controller) { return SceneKit.Get<Academy.UI.DecisionButton>(controller.balloon_obj, "balloon_button_"); }

		/// <summary>What the teachers' balloon says.</summary>
		static string Said(SpecialEventController controller) { return SceneKit.Get<UILabel>(controller.balloon_obj, "balloon_label_").text; }

		/// <summary>Waits for the teachers' balloon to take a tap, finds it saying the page given and taps on.</summary>
		static void TapBalloon(SpecialEventController controller, string page) {
			Assert.True(Engine.RunUntil(() => SceneKit.Ready(Balloon(controller)), Host.WaitFrames));
			Assert.Equal(page, Said(controller));
			SceneKit.Click(Balloon(controller));
		}

		/// <summary>The cards the event's book shows.</summary>
		static ArcanaBook.ArcanaIcon[] Cards() { return UnityEngine.Object.FindObjectsOfType<ArcanaBook.ArcanaIcon>(); }
	}
}
