using System;
using System.Linq;
using Academy.Arcana;
using Academy.ArcanaBattle;
using Academy.GameData;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The Battle group's jobs: the arcana battle (simulation, server stacks, resume, start, deck,
	/// end), reserved battles and mixing.</summary>
	[Collection("Engine")]
	public sealed class BattleTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();
		readonly System.Collections.Generic.Dictionary<string, ResourceManager.ResourceCode> resources_ = ResourceManager.resource_code_list_;
		GameServer.Server server_;

		public void Dispose() {
			ResourceManager.resource_code_list_ = resources_;
			server_?.Dispose();
			Engine.Reset();
			folder_.Dispose();
		}

		/// <summary>Reserved battles from my room's battle menu: with none the list's notice closes back to the menu; two
		/// battles left at their select window are saved and listed (reversed and sure to be captured, as the server set
		/// their enemy), the list's back button closes it and the menu takes
		/// taps again; one resumed and left again is saved again; one the party falls in, taken back to before it for 300
		/// amethyst on the continue panel, ends and is listed, and resumed starts again as a battle of the list (type 3), and
		/// is deleted when lost; the other resumed and escaped is deleted.</summary>
		[Fact]
		public void ReservedBattlesAreListedResumedSavedAgainAndDeleted() {
			server_ = RoomScene.Boot(folder_.path, (server, player) => {
				BattleScene.Account(server, player);
				(server.battle_enemy_arcana_id, server.arcana_rows[900]) = (900, new GameServer.Server.ArcanaRow { hp = 120, pow = 200, def = 100 });
				(server.battle_enemy_capture_rate, server.battle_enemy_upside_down) = (100, 1);
				(player.free_amethyst, player.pp) = (300, 3 * GameServer.Server.BattlePp);	// three new battles
			});
			MyRoom.MyRoomManager room = BattleScene.Room();
			Func<Component> reserve = () => BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kReserveBattle);
			Assert.True(SceneKit.Tap(reserve, () => GameSystem.popup_manager.PopupIsActive()));
			Assert.Equal("No reserved battles.", SceneKit.PopupText());
			Assert.True(SceneKit.TapPopup(() => !GameSystem.popup_manager.PopupIsActive()));

			// Each battle left at its select window ("other") is saved and my room comes back; a resumed one is saved
			// again, and an escaped one deleted. After a battle of the list ("バトルリスト", type 3) my room reopens the list.
			Func<int, Component> listed = i => UnityEngine.Object.FindObjectsOfType<MyRoom.ReserveBattleButton>().SingleOrDefault(b => b.return_flag == i);
			Func<Component> list_back = () => SceneKit.Get<Component>(UnityEngine.Object.FindObjectOfType<MyRoom.ReserveBattle>(), "back_button_");
			void Leave(Component button, string window_button) {
				Assert.True(SceneKit.Tap(() => button));
				Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(BattleScene.SelectWindow(), window_button)));
				bool of_list = AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Free;
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", 3000));
				room = RoomScene.Settle();
				if (of_list) Assert.True(Engine.RunUntil(() => listed(0) != null, 3000) && SceneKit.Tap(list_back, () => listed(0) == null));
				Assert.True(BattleScene.Menu(room));
			}
			Leave(BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle), "other");
			Leave(BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle), "other");
			int[] saved = server_.PlayerOf(GameConfig.SessionID).saved_battles.Select(b => b.id).ToArray();
			Assert.Equal(2, saved.Distinct().Count());

			Assert.True(SceneKit.Tap(reserve, () => listed(1) != null));
			// Each with its enemy's HP from the master row, and its card (a major one) by its id.
			Assert.All(SceneKit.Get<API.SavedBattle>(UnityEngine.Object.FindObjectOfType<MyRoom.ReserveBattle>(), "saved_battle_data_").savedBattle,
				b => Assert.Equal((120, 5, 1, 1), (b.hp, b.suit, b.number, b.rank)));
			// Each reversed and sure to be captured (rate 100) as the server set its enemy: its button shows the reversed icon and the MAX badge.
			Assert.All(new[] { 0, 1 }.Select(i => SceneKit.Get<object>(listed(i), "param_obj_")),
				p => Assert.Equal((true, true, false), (SceneKit.Get<GameObject>(p, "reverse_icon").activeSelf, SceneKit.Get<GameObject>(p, "max_capture").activeSelf, SceneKit.Get<UILabel>(p, "capture").gameObject.activeSelf)));
			Assert.True(SceneKit.Tap(list_back, () => listed(0) == null));
			Assert.True(SceneKit.Tap(reserve, () => listed(1) != null));
			Leave(listed(0), "other");
			Assert.Equal(saved, server_.PlayerOf(GameConfig.SessionID).saved_battles.Select(b => b.id));
			Assert.Equal(-1, ArcanaBattleResume.GetState());

			// The party falls: "back to before the battle" on the continue panel costs 300 amethyst, its closing message ends
			// the battle, and the battle is listed.
			Assert.True(SceneKit.Tap(() => BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle)));
			ArcanaBattleController battle = BattleScene.SelectWindow();
			Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(battle, "battle")));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.arcana_select, "auto_button1_")));
			Assert.False(BattleScene.Watch(battle, server_, () => battle.battle_continue.hide == BattleObjectBase.HideStates.Display));
			int lost = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(battle.battle_continue, "popup_param_"), "resave_button_"),
				() => battle.chara_popup.hide == BattleObjectBase.HideStates.Display && !battle.chara_popup.is_anime));
			Assert.Equal((0, 0), (server_.PlayerOf(GameConfig.SessionID).free_amethyst, GameSystem.user.item_data.amethyst));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.chara_popup, "ok_button_"), () => server_.requests.Contains("battle/end")));
			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", 3000));
			Assert.True(BattleScene.Menu(room = RoomScene.Settle()));
			Assert.Equal(saved.Append(lost), server_.PlayerOf(GameConfig.SessionID).saved_battles.Select(b => b.id));
			// Resumed from the list it starts again; the party falls again and the player declines: left so, it is gone.
			Assert.True(SceneKit.Tap(reserve, () => listed(2) != null));
			Assert.True(SceneKit.Tap(() => listed(2)));
			battle = BattleScene.SelectWindow();
			// A battle of the list ("バトルリスト", type 3).
			Assert.Equal((int)GameData.BattleType.Free, AppGameData.temporary.arcana_battle_container.battle_environment.battle_type);
			Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(battle, "battle")));
			Assert.Equal(lost, server_.PlayerOf(GameConfig.SessionID).battle.id);
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.arcana_select, "auto_button1_")));
			server_.requests.Clear();
			Assert.False(BattleScene.Watch(battle, server_, () => battle.battle_continue.hide == BattleObjectBase.HideStates.Display));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(battle.battle_continue, "popup_param_"), "no_button_"), () => server_.requests.Contains("battle/end")));
			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", 3000));
			room = RoomScene.Settle();
			// My room reopens the list after a battle of the list.
			Assert.True(Engine.RunUntil(() => listed(1) != null, 3000));
			Assert.Equal(saved, server_.PlayerOf(GameConfig.SessionID).saved_battles.Select(b => b.id));
			Leave(listed(1), "escape");
			Assert.Equal(saved[0], Assert.Single(server_.PlayerOf(GameConfig.SessionID).saved_battles).id);
			Assert.False(GameSystem.popup_manager.PopupIsActive());
			Assert.Equal(0, Engine.ExceptionCount);

			// Another account (another device on the server) has none of them reserved.
			RoomScene.Boot(System.IO.Path.Combine(folder_.path, "second"), BattleScene.Account, server: server_);
			room = BattleScene.Room();
			Assert.True(SceneKit.Tap(reserve, () => GameSystem.popup_manager.PopupIsActive()));
			Assert.Equal("No reserved battles.", SceneKit.Get<UILabel>(UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>(), "text_").text);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		/// <summary>A battle from my room's battle menu: the server starts it for 8 PP, the battle scene loads, the just deck's
		/// button shows beside the best deck's, the best deck is chosen on its button (the deck decision refreshes the player's arcanas from the server), the player's skill is
		/// used from the skill list in the first round (its MP given back by the next round's watch, skill 1), the states play
		/// the turns with the Lua rules (25 a hit, 30 a critical one: the enemy's 100 HP fall by 75 to 90 in the first round)
		/// until the enemy falls; the end is sent and the server records it; the win's effect plays its 4 seconds; the result
		/// screens mix the captured enemy into the player's card of it and lead back to my room.</summary>
		[Fact]
		public void AWonBattleFromMyRoomPlaysItsTurnsUntilTheEnemyFallsAndEndsOnTheServer() {
			server_ = RoomScene.Boot(folder_.path, (server, player) => {
				BattleScene.Account(server, player);
				(server.battle_enemy_arcana_id, server.arcana_rows[900].pow) = (900, 12);
				player.arcana[900] = new GameServer.Server.BattleArcana { arcana_id = 900, evp = 3 };
				foreach (int id in new[] { 37, 46 }) player.arcana[id] = new GameServer.Server.BattleArcana { arcana_id = id };
			});
			MyRoom.MyRoomManager room = BattleScene.Room();
			server_.PlayerOf(GameConfig.SessionID).arcana[10].exp = 5;	// after the login: the deck decision brings it
			Assert.True(SceneKit.Tap(() => BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle)));

			ArcanaBattleController battle = BattleScene.SelectWindow();
			Assert.NotNull(battle);
			// The battle took its 8 PP, on the server as on the client.
			GameServer.Server.Player account = server_.PlayerOf(GameConfig.SessionID);
			Assert.Equal((account.max_pp - 8, account.max_pp - 8), (account.pp, GameSystem.user.parameter.pp));
			Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(battle, "battle")));
			// The just deck's button shows beside the best deck's: the four whose ratings (105, 104, 103 and none for the
			// others) add up to the least that reaches the enemy's 132 (100 + 12 + 5 + 10 + 5).
			var just = SceneKit.Get<ArcanaAutoSelectButton>(battle.arcana_select, "auto_button0_");
			Assert.True(Engine.RunUntil(() => SceneKit.Ready(just), Host.WaitFrames));
			Assert.Equal(new[] { 10, 19, 900, 37 }, SceneKit.Get<System.Collections.Generic.List<ArcanaBattleSelectButton>>(just, "arcanas_").Select(c => c.arcana_data.id));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.arcana_select, "auto_button1_")));
			Assert.True(Engine.RunUntil(() => GameSystem.arcana_manager.GetHasArcanaData(10)?.exp == 5, Host.WaitFrames));
			Assert.Equal(50, GameSystem.arcana_manager.GetHasArcanaData(10).hp);
			Assert.Equal(3, GameSystem.arcana_manager.GetHasArcanaData(900).evp);
			ArcanaBattleContainer container = AppGameData.temporary.arcana_battle_container;

			// The skill list: opened on the command button, closed on its out button, opened again; the player's skill (the
			// level's) aimed at the enemy is the player's action of the turn, and the list closes.
			PlayerCommand command = battle.player_command;
			GameObject list = SceneKit.Get<GameObject>(command, "command_list_");
			Func<Component> open = () => !SceneKit.Get<bool>(command, "is_move") && command.push_skill_open != null ? SceneKit.Get<Component>(command, "command_button_") : null;
			Assert.True(SceneKit.Tap(open, () => list.activeSelf));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(command, "skill_out_button_"), () => !list.activeSelf));
			Assert.True(SceneKit.Tap(open, () => list.activeSelf));
			Assert.True(SceneKit.Tap(() => Assert.Single(command.skill_panel_list_), () => !list.activeSelf));
			SceneKit.Click(container.arcana_objects[4]);
			Assert.Equal(BattleScene.PlayerSkill, container.use_player_skill);
			var enemy_hp = new System.Collections.Generic.List<int>();
			var mps = new System.Collections.Generic.List<string>();
			var infos = new System.Collections.Generic.HashSet<string>();
			Assert.True(BattleScene.Watch(battle, server_, () => {
				int? hp = container.arcana_objects?.ElementAtOrDefault(4)?.parameter?.current_hp;
				if (hp != null && (enemy_hp.Count == 0 || enemy_hp[enemy_hp.Count - 1] != hp)) enemy_hp.Add(hp.Value);
				string mp = SceneKit.Get<UILabel>(SceneKit.Get<object>(command, "parameter_"), "mp_").text;
				if (mps.LastOrDefault() != mp) mps.Add(mp);
				infos.Add(SceneKit.Get<UILabel>(battle.battle_info, "skill_info_label_").text);
				return false;
			}));

			Assert.Contains(100 - enemy_hp[1], new[] { 75, 80, 85, 90 });
			// The skill's 5 MP spent, then the next round's watch gives back its skill's (1) 5 MP, as the info line says.
			Assert.Equal(new[] { "10/10", "5/10", "10/10" }, mps);
			Assert.Contains(infos, i => i.EndsWith(" gets 5 MP back.[-]"));
			// The last blow flashed the screen: its mask, under the scene's screen mask, shown.
			Assert.Equal(("ScreenMask", true), (battle.LastShotMask.transform.parent.name, battle.LastShotMask.activeSelf));
			int battle_id = container.battle_environment.battle_id;
			Assert.Equal(new[] { 1, 10, 19 }, container.battle_arcana_entry_list.Take(3).Select(a => a.id));
			Assert.True(container.battle_environment.is_win);
			Assert.True(container.battle_environment.battle_round >= 2);
			Assert.Equal(0, container.arcana_params[4].current_hp);
			Assert.True(Engine.RunUntil(() => server_.PlayerOf(GameConfig.SessionID).battles[battle_id].hp == 0, 300));
			// The enemy's HP, power and defence are its master row's, on the server as on the client.
			GameServer.Server.BattleInPlay fought = server_.PlayerOf(GameConfig.SessionID).battles[battle_id];
			BattleArcanaData enemy = container.battle_enemy, row = GameSystem.arcana_manager.GetEnemyArcanaData(900);
			Assert.All(new[] { (fought.max_hp, fought.pow, fought.def), (enemy.hp, enemy.pow, enemy.def), (row.hp, row.pow, row.def) }, f => Assert.Equal((100, 12, 5), f));
			// Its actions a turn as the row's "1" reads: one, never more.
			Assert.Equal((1, 1, 100), (enemy.min_action_count, enemy.max_action_count, enemy.max_action_probability));
			Assert.Equal(new[] { 10, 15, 10 }, new[] { 1, 10, 19 }.Select(id => server_.PlayerOf(GameConfig.SessionID).arcana[id].exp));

			// Untapped, the win's effect plays its 4 seconds (30 frames a second), then the result follows.
			Func<bool> win = () => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith("ef_battle_win") && t.gameObject.activeInHierarchy);
			int shown = 0;
			Assert.True(Engine.RunUntil(win, 300));
			Assert.True(Engine.RunUntil(() => { ++shown; return !win(); }, 300));
			Assert.InRange(shown, 4 * 30, 4 * 30 + 10);
			Assert.True(BattleScene.Result(battle));
			// The exp panel's gauges bring the client's cards to the server's exp, each card a level up showing its new level.
			Assert.Equal(new[] { 1, 10, 19 }.Select(id => server_.PlayerOf(GameConfig.SessionID).arcana[id].exp), new[] { 1, 10, 19 }.Select(id => GameSystem.arcana_manager.GetHasArcanaData(id).exp));
			Assert.Equal(new[] { "[00FFFF]2[-]", "[00FFFF]2[-]", "[00FFFF]2[-]", null }, SceneKit.Get<ResultArcana[]>(battle.result, "result_arcana_")
				.Select(r => SceneKit.Get<System.Collections.Generic.List<UILabel>>(SceneKit.Get<object>(r, "param_obj_"), "up_level_label")[1]).Select(l => l.gameObject.activeSelf ? l.text : null));
			// Captured (the first battle's draw is under its rate): the card by its id, mixed into the one held, 5 evolve points
			// more on the server as on the client.
			Assert.True(server_.PlayerOf(GameConfig.SessionID).battles[battle_id].captured);
			Assert.Equal(1, server_.PlayerOf(GameConfig.SessionID).battles_won);	// the records' battles won
			API.MixedArcanaData got = container.battle_environment.roulette_result.getArcanaData;
			Assert.Equal((900, 5, 1, 1), (got.id, got.suitId, got.number, got.rank));
			Assert.Equal((8, 8), (server_.PlayerOf(GameConfig.SessionID).arcana[900].evp, GameSystem.arcana_manager.GetHasArcanaData(900).evp));
			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", 3000));
			Assert.NotNull(RoomScene.Settle());
			Assert.Equal(-1, ArcanaBattleResume.GetState());
			Assert.DoesNotContain(Engine.Log, l => l.Contains("movie not found"));	// the battle's own movies are downloaded too
			Assert.Equal(0, Engine.ExceptionCount);
		}

		/// <summary>A battle from my room with less PP than it costs (8): the server refuses it (30014) and the battle menu opens
		/// the header's PP recovery ("PP short"); its OK recovers the PP for amethyst and loads the battle, which takes its
		/// 8 PP from the recovered PP, on the server as on the client.</summary>
		[Fact]
		public void ABattleShortOfPpOffersThePpRecoveryAndItsOkLoadsTheBattle() {
			server_ = RoomScene.Boot(folder_.path, (server, player) => { BattleScene.Account(server, player); (player.pp, player.free_amethyst) = (GameServer.Server.BattlePp - 1, 150); });
			MyRoom.MyRoomManager room = BattleScene.Room();
			Academy.Popup.PpPopup popup = null;
			Assert.True(SceneKit.Tap(() => BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle),
				() => (popup = GameSystem.popup_manager.GetComponentsInChildren<Academy.Popup.PpPopup>().FirstOrDefault()) != null));
			Assert.StartsWith("予知力が足りません。", SceneKit.Get<UILabel>(popup, "text_").text);
			Assert.Equal("MyRoom", Engine.LoadedScene);
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(popup, "ok_button_")));
			Assert.NotNull(BattleScene.SelectWindow());
			Assert.Equal(new[] { "battle/start", "common/ppRecover", "battle/start" }, server_.requests.FindAll(r => r is "battle/start" or "common/ppRecover"));
			GameServer.Server.Player account = server_.PlayerOf(GameConfig.SessionID);
			int recovered = 7 + (int)Math.Ceiling((account.max_pp - 7) * 1.05);
			Assert.Equal((recovered - 8, recovered - 8, 150 - GameServer.Server.PpRecoveryCost), (account.pp, GameSystem.user.parameter.pp, account.free_amethyst));
			Assert.Equal(0, Engine.ExceptionCount);
		}

		/// <summary>The victory meter tapped at the first command selection: under 100 % (an enemy of power 200 and defence
		/// 100 that the simulated rounds leave standing) its button escapes: the battle is left with no battle/end sent, as
		/// the game's code sends none on this path; at 100 % it plays the battle out to a win, ended on the server, and the
		/// result screens. Either way the player is back in my room, the scene the battle started from.</summary>
		[Theory]
		[InlineData(200, 100, false)]
		[InlineData(30, 5, true)]
		public void TheVictoryMeterLeavesTheBattleUnderAHundredPercentAndPlaysItOutToAWinAtAHundred(int pow, int def, bool sure) {
			server_ = RoomScene.Boot(folder_.path, (server, player) => { BattleScene.Account(server, player); (server.battle_enemy_arcana_id, server.arcana_rows[900].pow, server.arcana_rows[900].def) = (900, pow, def); });
			MyRoom.MyRoomManager room = BattleScene.Room();
			Assert.True(SceneKit.Tap(() => BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle)));
			ArcanaBattleController battle = BattleScene.SelectWindow();
			Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(battle, "battle")));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.arcana_select, "auto_button1_")));
			Component meter = null;
			Assert.True(Engine.RunUntil(() => SceneKit.Ready(meter = BattleScene.Meter(battle)), Host.WaitFrames));
			Assert.Equal(sure, battle.simulater.GetVictoryPercentage() == 100);
			int battle_id = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;
			SceneKit.Click(meter);
			if (sure) {
				Assert.True(Engine.RunUntil(() => server_.PlayerOf(GameConfig.SessionID).battles[battle_id].hp == 0, 3000));
				Assert.True(AppGameData.temporary.arcana_battle_container.battle_environment.is_win);
				Assert.True(BattleScene.Result(battle));
			}
			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", 3000));
			Assert.NotNull(RoomScene.Settle());
			Assert.Equal(sure, server_.requests.Contains("battle/end"));
			Assert.Equal(-1, ArcanaBattleResume.GetState());
			Assert.Equal(0, Engine.ExceptionCount);
		}

		/// <summary>A battle lost: against an enemy too strong for the deck (a major card the server names, 777, its art and
		/// movies served with its master row; the deck selection's ratings, warning, beginner battles and weekly mark; the deck picked by hand, a slot left empty, a resting card in it healed for 30
		/// amethyst, another too short of amethyst for it) the party falls, a continue without
		/// the amethyst for it is refused with the shop's offer; the offer taken, a pack bought, the continue goes through; the
		/// party falls again, the player declines to continue, the battle ends as left (battle/end's escapedFlag) and the server
		/// gives no experience and no capture; the battle leaves for my room.</summary>
		[Fact]
		public void ALostBattleEndsWithNoExperienceAndNoCapture() {
			server_ = RoomScene.Boot(folder_.path, (server, player) => { BattleScene.Account(server, player); server.battle_enemy_arcana_id = 777; server.arcana_rows[777] = new GameServer.Server.ArcanaRow { pow = 200, def = 100, action_count = "2.05" };
				(player.free_amethyst, player.arcana[19].rest_end, player.arcana[1].rest_end) = (20 + GameServer.Server.RestRecoverCost, DateTime.Now.AddMinutes(10), DateTime.Now.AddMinutes(10));
				(player.rest_beginner_cnt, player.arcana[10].week_flag) = (2, 1);
			});
			MyRoom.MyRoomManager room = BattleScene.Room();
			Assert.True(SceneKit.Tap(() => BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle)));
			ArcanaBattleController battle = BattleScene.SelectWindow();
			// Its actions a turn as its row's "2.05" reads: two, and a 5 % chance of a third.
			BattleArcanaData enemy = AppGameData.temporary.arcana_battle_container.battle_enemy;
			Assert.Equal((2, 3, 5), (enemy.min_action_count, enemy.max_action_count, enemy.max_action_probability));
			Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(battle, "battle")));
			// The deck picked by hand: the list opened on the select button, the three cards tapped into the slots, the
			// decision with a slot left empty confirmed on the character's popup.
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.arcana_select, "select_button_")));
			Func<int, ArcanaBattleSelectButton> card = id => UnityEngine.Object.FindObjectsOfType<ArcanaBattleSelectButton>().FirstOrDefault(c => c.arcana_data?.id == id && !c.is_auto && c.list_ist_obj);
			// Card 19 rests (10 minutes left, its timer shown): its tap asks to heal it, yes pays the 30 amethyst on the server
			// and the client, ends its rest and puts it in the deck.
			Assert.True(Engine.RunUntil(() => SceneKit.Ready(card(19)), Host.WaitFrames));
			// The deck selection's figures: each card's rating (its summed stats), the enemy's (50 + 200 + 100 + 10 + 10) and the
			// warning it brings against the best deck's 312; the beginner battles left; card 10's weekly evolution mark.
			BattleArcanaSelect select = battle.arcana_select;
			Assert.Equal(new[] { "105", "104", "103" }, new[] { 1, 10, 19 }.Select(id => SceneKit.Get<UILabel>(card(id), "eval_point").text));
			Assert.Equal(("ENEMY: 370", "The enemy is a little stronger."), (SceneKit.Get<UILabel>(select, "enemy_eval_").text, SceneKit.Get<UILabel>(select, "jack_label_").text));
			Assert.Equal(("Beginner battles left: 2", true), (SceneKit.Get<UILabel>(select, "biginer_label_").text, SceneKit.Get<GameObject>(select, "biginer_obj_").activeSelf));
			Assert.Equal(new[] { false, true, false }, new[] { 1, 10, 19 }.Select(id => SceneKit.Get<GameObject>(card(id), "week_effect_").activeSelf));
			string rest = SceneKit.Get<UILabel>(card(19), "rest_timer_").text;
			Assert.Matches(@"^(10:00|09:5\d)$", rest);
			// Three seconds of frames later its timer has counted down towards the end of the rest, never up.
			Engine.Run(90);
			string later = SceneKit.Get<UILabel>(card(19), "rest_timer_").text;
			Assert.Matches(@"^(10:00|09:\d\d)$", later);
			Assert.True(string.CompareOrdinal(later, rest) <= 0, later + " after " + rest);
			Assert.True(SceneKit.Tap(() => card(19), () => battle.chara_popup.hide == BattleObjectBase.HideStates.Display && !battle.chara_popup.is_anime));
			Assert.Equal("Heal this card for 30 amethyst?", SceneKit.Get<UILabel>(battle.chara_popup, "text_").text);
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.chara_popup, "yes_button_"), () => !GameSystem.arcana_manager.IsRest(19)));
			GameServer.Server.Player account = server_.AccountOf(GameConfig.SessionID);
			Assert.Equal((20, 20, true), (account.free_amethyst, GameSystem.user.item_data.amethyst, account.arcana[19].rest_end <= DateTime.Now));
			// Card 1 rests too: with 20 amethyst left its heal is refused (20006) with the shortage popup, declined; it rests on.
			Assert.True(SceneKit.Tap(() => card(1), () => battle.chara_popup.hide == BattleObjectBase.HideStates.Display && !battle.chara_popup.is_anime));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.chara_popup, "yes_button_"), () => GameSystem.popup_manager.PopupIsActive()));
			Assert.Equal("Not enough amethyst. Go to the shop?", SceneKit.PopupText());
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>(), "cancel_button_"), () => !GameSystem.popup_manager.PopupIsActive()));
			Assert.Equal((20, 20, true, true), (account.free_amethyst, GameSystem.user.item_data.amethyst, account.arcana[1].rest_end > DateTime.Now, GameSystem.arcana_manager.IsRest(1)));
			Assert.True(SceneKit.Tap(() => card(10)));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.arcana_select, "ok_button_"), () => battle.chara_popup.hide == BattleObjectBase.HideStates.Display && !battle.chara_popup.is_anime));
			Assert.Equal("Some places have no card. Fight anyway?", SceneKit.Get<UILabel>(battle.chara_popup, "text_").text);
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.chara_popup, "yes_button_"), () => server_.requests.Contains("deck/decide")));
			Assert.True(Engine.RunUntil(() => AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list?.Count > 2, Host.WaitFrames));
			Assert.Equal(new[] { 19, 1, 10 }, AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list.Take(3).Select(a => a.id));
			var no = SceneKit.Get<Component>(SceneKit.Get<object>(battle.battle_continue, "popup_param_"), "no_button_");
			Assert.False(BattleScene.Watch(battle, server_, () => battle.battle_continue.hide == BattleObjectBase.HideStates.Display));
			Assert.Equal("Continue for 100 amethyst, or go back to before the battle for 300?", SceneKit.Get<UILabel>(SceneKit.Get<object>(battle.battle_continue, "popup_param_"), "popup_label_").text);
			int battle_id = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(battle.battle_continue, "popup_param_"), "yse_button_"), () => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() != null));
			Assert.Equal("Not enough amethyst. Go to the shop?", SceneKit.PopupText());
			// The shop offer taken: the continue panel's amethyst menu asks the age (none on record), a pack is paid (the test's
			// own call), the store is closed; the continue then goes through for 100 (server and client agree), the battle plays
			// on and the party falls again.
			GoogleIAB.CompleteNextPurchaseForTest(new GoogleSkuInfo { productId = "amethyst_500", title = "500 Amethyst (Academy)", price = "¥980", priceCurrencyCode = "JPY" });
			Func<Academy.Popup.AmethystBuyMenuPop> menu = () => SceneKit.Get<Academy.Popup.AmethystBuyMenuPop>(battle.battle_continue, "amethyst_menu");
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>(), "ok_button_"), () => menu() != null));
			Assert.True(ShopScene.BuyPack(server_, SceneKit.Get<Academy.Shop.AccountingAgePopup>(menu(), "accounting_age_")));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(GameSystem.store_manager, "close_button")));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(battle.battle_continue, "popup_param_"), "yse_button_"),
				() => battle.battle_continue.hide == BattleObjectBase.HideStates.Hide));
			Assert.Equal((20 + 500 + 50 - 100, 20 + 500 + 50 - 100), (account.amethyst + account.free_amethyst, GameSystem.user.item_data.amethyst));
			Assert.False(BattleScene.Watch(battle, server_, () => battle.battle_continue.hide == BattleObjectBase.HideStates.Display));
			Assert.True(SceneKit.Tap(() => no, () => server_.requests.Contains("battle/end")));

			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", 3000));
			Assert.NotNull(RoomScene.Settle());
			Assert.All(new[] { 1, 10, 19 }, id => Assert.Equal(0, server_.PlayerOf(GameConfig.SessionID).arcana[id].exp));
			Assert.False(server_.PlayerOf(GameConfig.SessionID).battles[battle_id].captured);
			Assert.Equal(0, server_.PlayerOf(GameConfig.SessionID).battles_won);
			Assert.False(server_.PlayerOf(GameConfig.SessionID).arcana.ContainsKey(777));
			Assert.Equal(0, Engine.ExceptionCount);
		}

		/// <summary>A level-2 player's skill list holds both levels' skills. After a skill item (of two held) and a prophecy the command bar shows again while the turn plays: a "watch"
		/// tap on it then (its command selection over) starts nothing, and the battle plays on to its end, where the server
		/// takes off the item used. The enemy's beauty and speed, and the captured card's stats, are its master row's; its
		/// skill, a sure poisoning, takes 1 HP of the ally it lands on at the turn's end (the chunk's GetPoisonDamage). Its
		/// speed (4) has it act after the party's (8-10) whatever the speed draws; the battle's draw of a first strike may
		/// give it a turn of its own before the first, or the party one, after which it falls before it acts. The enemy is
		/// the plain battle's own, a minor card, reversed and sure to be captured as the server sets the next enemy: it
		/// comes in reversed (the reversed banner), and the capture roulette stops by itself.</summary>
		[Fact]
		public void AWatchTapWhileTheTurnPlaysAfterAProphecyStartsNothing() {
			int enemy_id = 0;
			server_ = RoomScene.Boot(folder_.path, (server, player) => {
				BattleScene.Account(server, player);
				enemy_id = server.battle_enemy_arcana_id;
				server.arcana_rows[enemy_id] = new GameServer.Server.ArcanaRow { hp = 100, pow = 10, def = 5, beauty = 12, agi = 4, skill = BattleScene.PoisonSkill };
				(server.battle_enemy_upside_down, server.battle_enemy_capture_rate) = (1, 100);
				server.ShopUserOf(player).skill_items[6] = 2;
				player.level = 2;
			});
			MyRoom.MyRoomManager room = BattleScene.Room();
			Assert.True(SceneKit.Tap(() => BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle)));
			ArcanaBattleController battle = BattleScene.SelectWindow();
			Assert.Equal((12, 4), (AppGameData.temporary.arcana_battle_container.battle_enemy.beauty, AppGameData.temporary.arcana_battle_container.battle_enemy.agi));
			// A minor card (wands 4), come in reversed: the enemy's reversed banner shown.
			Assert.Equal((1, 4, 1), server_.CardOf(AppGameData.temporary.arcana_battle_container.battle_enemy.id));
			Assert.True(AppGameData.temporary.arcana_battle_container.battle_environment.reverse);
			Assert.True(SceneKit.Get<GameObject>(SceneKit.Get<object>(battle.enemy_info, "minor_"), "reverse_obj").activeSelf);
			Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(battle, "battle")));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.arcana_select, "auto_button1_")));

			var command = battle.player_command;
			Func<bool> still = () => !SceneKit.Get<bool>(command, "is_move");
			// The two skill items held are listed with their count; one is used on the enemy.
			GameObject list = SceneKit.Get<GameObject>(command, "command_list_");
			Assert.True(SceneKit.Tap(() => still() && command.push_skill_open != null ? SceneKit.Get<Component>(command, "command_button_") : null, () => list.activeSelf));
			int first = battle.simulater.GetNextTurnData().preemptiveAttack;	// the first strike drawn: 0 none, 1 the party's, 2 the enemy's
			// The player's skills of levels 1 and 2 (the level table's), and the items.
			Assert.Equal(new[] { BattleScene.PlayerSkill, BattleScene.PoisonSkill, BattleScene.ItemSkill }, command.skill_panel_list_.Select(p => p.skill_data_.id));
			SkillPanel item = command.skill_panel_list_.Single(p => p.skill_data_.id == BattleScene.ItemSkill);
			Assert.Equal(("item skill", "x2"), (SceneKit.Get<UILabel>(item, "text_").text, SceneKit.Get<UILabel>(item, "use_mp_").text));
			Assert.True(SceneKit.Tap(() => item, () => !list.activeSelf));
			SceneKit.Click(AppGameData.temporary.arcana_battle_container.arcana_objects[4]);
			Assert.True(SceneKit.Tap(() => still() && command.push_prophecy != null ? SceneKit.Get<Component>(command, "prophecy_button_") : null));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.battle_Prophecy, "finish_button_")));
			Assert.True(SceneKit.Tap(() => still() ? SceneKit.Get<Component>(command, "see_button_") : null));
			Assert.True(BattleScene.Watch(battle, server_));
			Assert.True(AppGameData.temporary.arcana_battle_container.battle_environment.is_win);
			Assert.True(Engine.RunUntil(() => server_.ShopUserOf(GameConfig.SessionID).skill_items[6] == 1, 300));
			// A poisoning each turn the enemy acts in (one, none after the party's first strike, two with its own), the ally
			// it last landed on shown poisoned and down.
			var allies = AppGameData.temporary.arcana_battle_container.arcana_params.Take(3).Select(p => (hp: p.current_hp, poisoned: p.t_receive_skills.Exists(k => k.type == (int)Skill.SkillType.Poison))).ToArray();
			Assert.Equal((150 - new[] { 1, 0, 2 }[first], first == 1 ? 0 : 1), (allies.Sum(a => a.hp), allies.Count(a => a.poisoned)));
			Assert.All(allies.Where(a => a.poisoned), a => Assert.True(a.hp < 50));
			// Sure to be captured (rate 100): the roulette shows no stop button and stops by itself on the capture.
			ResultObject result = battle.result;
			Assert.True(Engine.RunUntil(() => SceneKit.Get<GameObject>(result, "roulette_panel_").activeSelf, 3000));
			Assert.False(SceneKit.Get<Component>(result, "roulette_stop_button_").gameObject.activeSelf);
			Assert.True(Engine.RunUntil(() => SceneKit.Get<GameObject>(result, "capture_panel_").activeSelf, 3000));
			Assert.True(BattleScene.Result(battle));
			// The enemy captured is a new card of the player's, with its master row's figures on the server.
			GameServer.Server.BattleArcana captured = server_.PlayerOf(GameConfig.SessionID).arcana[enemy_id];
			Assert.Equal((1, 100, 10, 5, 12, 4), (GameSystem.arcana_manager.GetHasArcanaData(enemy_id).isNew, captured.hp, captured.pow, captured.def, captured.beauty, captured.speed));
			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", 3000));
			Assert.NotNull(RoomScene.Settle());
			Assert.Equal(0, Engine.ExceptionCount);
		}

		/// <summary>The great arcana (battle type 2), the class's on the server (its master row: power 60, defence 10; 80 of
		/// its 120 HP left; found by a classmate): my room's battle menu shows its appearance (the jack's text, its OK button,
		/// the alarm), the class's schedule shows it invading. The battle button starts its battle: the select window's major
		/// layout, whose escape (or avoid) button leaves it for my room, the great arcana standing; started again, the deck's
		/// turn limit; each "watch" plays the server's round (the party's three cards hit it for 30 - 10 = 20 each, in speed
		/// order, and it fells one card last). Within 3 turns, with a classmate's card as the helper, its offer swaps the card in
		/// for the fallen one, the server's prophecy (battle/getProphecy) and next round take it in at full HP; the great
		/// arcana falls in the second round: the capture, mix and exp panels and the friend request lead back to
		/// my room, which shows its defeat (popup, jack), and the class shows it beaten and captured in its log. With a limit
		/// of 1 turn it withdraws after the first round with its HP left (the battle's message), my room still shows it
		/// waiting and the class's log shows it escaped. Captured, the next launch's login brings it to the arcana book's
		/// major arcana shelf, whose card's detail clears its new mark on the server.</summary>
		[Theory]
		[InlineData(3, true)]
		[InlineData(1, false)]
		public void TheGreatArcanaAppearsInMyRoomAndItsBattleFromThereEndsOnTheServer(int turns, bool won) {
			server_ = RoomScene.Boot(folder_.path, (server, player) => {
				BattleScene.Account(server, player);
				server.arcana_rows[901] = new GameServer.Server.ArcanaRow { hp = 120, pow = 60, def = 10, agi = 5 };
				server.great_arcana = new GameServer.Server.GreatArcana { arcana_id = 901, hp = 80, max_hp = 120, turns = turns, found_by = server.classmates[0].user_id };
				(player.level, player.pp) = (5, 16);	// PP for two battles (8 each)
				server.arcana_rows[28] = new GameServer.Server.ArcanaRow { hp = 70, pow = 40, def = 5, agi = 20 };
				if (won) (player.helper_friend_id, player.helper_arcana_id) = (server.classmates[1].friend_id, 28);
				server.great_arcana_random = new Drawn(9999, 9999);	// no first strike
			});
			var shown = new System.Collections.Generic.List<string>();
			MyRoom.MyRoomManager room = RoomScene.LoadRoom(shown.Add);
			Assert.Equal(new[] { "A great arcana has appeared!" }, shown);
			MyRoom.MyRoomBattleMenu menu = room.myroom_menu_.myroom_battle_menu;
			Assert.Equal("The great arcana is waiting for you.", menu.jack_label.text);
			Assert.NotNull(SceneKit.Get<Transform>(menu, "alarm_trans_"));
			Assert.Equal((80, 901, true), (GameSystem.user.user_info.bigArcanaHp, GameSystem.user.user_info.bigArcanaId, GameSystem.user.user_info.bigArcanaFound));

			// The class's schedule: the great arcana found (by the classmate) and invading.
			Func<ClassRoom.ClassRoomController> schedule = () => {
				SocialTests.EnterClassRoom();
				var controller = (ClassRoom.ClassRoomController)GameSystem.scene_controller;
				Assert.True(SceneKit.Tap(() => SceneKit.Get<UI.ButtonTemplate>(controller.detail, "schedule_button_"),
					() => SceneKit.Get<Common.ScaleCurveAnimation>(controller.detail.class_schedule_list, "scale_animation_").enabled));
				return controller;
			};
			Func<ClassRoom.ClassRoomController, string> status = controller =>
				SceneKit.Get<UISprite>(SceneKit.Get<System.Collections.Generic.List<ClassRoom.ScheduleItem>>(controller.detail.class_schedule_list, "schedule_item_list_")[0], "status_sprite_").spriteName;
			Assert.Equal("classroom_invation", status(schedule()));
			Assert.Equal(0, Engine.ExceptionCount);

			// Its battle from my room's battle button: the select window's major layout, the deck's turn limit.
			room = BattleScene.Room();
			Assert.True(SceneKit.Tap(() => BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle)));
			ArcanaBattleController battle = BattleScene.SelectWindow(layout: "major_");
			Assert.NotNull(battle);
			Func<string, bool> at = state => battle.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash(state);
			ArcanaBattleContainer container = AppGameData.temporary.arcana_battle_container;
			Assert.Equal((2, 80, 120, turns), (container.battle_environment.battle_type, container.battle_environment.enemy_hp, container.battle_environment.enemy_max_hp, container.battle_environment.major_turn));
			Assert.True(BattleScene.MajorMeter(1));
			// Escaped (won case) or avoided (its major layout's third button) from the window: my room again, the great arcana
			// waiting on the server; its battle button starts it again.
			Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(battle, won ? "escape" : "other", "major_")));
			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", 3000));
			Assert.True(BattleScene.Menu(room = RoomScene.Settle()));
			Assert.Equal(("The great arcana is waiting for you.", 80), (room.myroom_menu_.myroom_battle_menu.jack_label.text, server_.great_arcana.hp));
			Assert.True(SceneKit.Tap(() => BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle)));
			battle = BattleScene.SelectWindow(layout: "major_");
			container = AppGameData.temporary.arcana_battle_container;
			Assert.True(BattleScene.MajorMeter(2));
			Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(battle, "battle", "major_")));
			Assert.True(Engine.RunUntil(() => at("ArcanaSelect"), 3000));
			Assert.Equal("Win within " + turns + " turns!", SceneKit.Get<UILabel>(battle.arcana_select, "jack_label_").text);
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.arcana_select, "auto_button1_")));
			// Each round "watch" is tapped and the server's round plays, until the server ends the battle.
			// The great arcana strikes last (60 - 5 = 55): a card falls in the first round.
			var enemy_hp = new System.Collections.Generic.List<int>();
			ArcanaBattle.ArcanaCardObject fallen = null;
			for (int round = 0; round < 4 && !container.battle_environment.is_get_result; round++) {
				server_.requests.Clear();
				Assert.True(BattleScene.Watch(battle, server_));
				if (won && round == 0) {
					// With a classmate's card as the helper (won case) its offer comes: yes and the fallen card tapped swap it in
					// at full HP, and the client asks the server's prophecy for its slot (battle/getProphecy).
					Component yes = SceneKit.Get<Component>(SceneKit.Get<object>(battle.battle_support, "relief_"), "support_select_ok");
					Assert.True(SceneKit.Tap(() => battle.battle_support.push_support_select != null ? yes : null));
					SceneKit.Click(fallen = battle.player_party.card_list.First(c => c.arcana != null && c.parameter.GetTempHp() <= 0));
					Assert.True(Engine.RunUntil(() => server_.requests.Contains("battle/getProphecy"), 300));
				}
				Assert.True(Engine.RunUntil(() => container.arcana_params[4].current_hp == server_.great_arcana.hp, 3000));
				enemy_hp.Add(container.arcana_params[4].current_hp);
			}
			Assert.Equal(won ? new[] { 20, 0 } : new[] { 20 }, enemy_hp);
			// The server's rounds from the swap on have the helper (its master row: 70 HP) in that slot, standing.
			if (won) Assert.Equal((28, 70, 70), (fallen.arcana.id, fallen.parameter.current_hp, fallen.parameter.GetMaxHp()));
			Assert.Equal(won, container.battle_environment.is_win);
			if (!won)
				Assert.True(Engine.RunUntil(() => SceneKit.Get<UILabel>(battle.battle_info, "skill_info_label_").text.Contains("The great arcana withdraws."), 300));

			// Its end: the capture, the mix panel, the exp panel (won: the deck's exp from the server), my room.
			Assert.True(SceneKit.Tap(() => SceneKit.Get<GameObject>(battle.result, "mix_panel_").activeSelf ? SceneKit.Get<Component>(battle.result, "mix_button_") : null));
			if (won) Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.result, "exp_button_")));
			Assert.True(SceneKit.Tap(() => battle.result.is_all_level_up ? SceneKit.Get<Component>(battle.result, "exp_button_") : null));
			// Won with the classmate's card: its friend request, declined.
			if (won) Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.result, "friend_no_button_")));
			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", 3000));
			// Back in my room: beaten, its popup, then the jack's text; the server holds it beaten by the player, captured among
			// the account's major arcana. Withdrawn, the room shows it waiting still.
			shown.Clear();
			Assert.NotNull(RoomScene.Settle(shown.Add));
			GameServer.Server.Player account = server_.PlayerOf(GameConfig.SessionID);
			if (won) {
				Assert.Equal(new[] { "The great arcana major1  arcana901 has been defeated!", "You beat the great arcana. Well done!" }, shown);
				Assert.Equal((0, (int)account.user_id, 1), (server_.great_arcana.hp, server_.great_arcana.ko_by, account.arcana[901].big_new));
			} else {
				Assert.Empty(shown);
				Assert.Equal("The great arcana is waiting for you.", RoomScene.Settle().myroom_menu_.myroom_battle_menu.jack_label.text);
				Assert.Equal((20, 0, false), (server_.great_arcana.hp, server_.great_arcana.ko_by, account.arcana.ContainsKey(901)));
			}
			Assert.Equal(new[] { 1, 10, 19 }.Select(_ => won ? 10 : 0), new[] { 1, 10, 19 }.Select(id => account.arcana[id].exp));

			// The class: its schedule shows it beaten or invading still, its log the player's capture or its escape.
			ClassRoom.ClassRoomController room_controller = schedule();
			Assert.Equal(won ? "classroom_snbjugationsuccess" : "classroom_invation", status(room_controller));
			Func<ClassRoom.ClassRankingLogItem[]> rows = () => SceneKit.Get<ClassRoom.ClassLogRankingList>(room_controller.log, "log_list_").GetComponentsInChildren<ClassRoom.ClassRankingLogItem>();
			Assert.True(SceneKit.Tap(() => SceneKit.Get<UI.ButtonTemplate>(room_controller.detail.class_schedule_list, "ranking_log_button_"), () => rows().Length > 0));
			Assert.Equal("[0000FF]arcana901" + (won ? " was captured" : " escaped") + "[-]", SceneKit.Get<UILabel>(rows()[0], "message_label_").text);
			Assert.Equal(0, Engine.ExceptionCount);
			if (!won) return;

			// The major arcana shelf: the next launch's login brings the great arcana captured; the arcana book's type select
			// shows its Major Arcana button, the shelf its card, whose detail clears its new mark on the server.
			RoomScene.Boot(folder_.path, server: server_);
			room = RoomScene.LoadRoom();
			Assert.Equal((901, 1), (AppGameData.temporary.major_arcana_list.Single(a => a.arcanaId != -1).arcanaId, AppGameData.temporary.major_arcana_list.Single(a => a.arcanaId != -1).isNew));
			var buttons = SceneKit.Get<MyRoom.MyRoomButton>(room.myroom_menu_, "myroom_button_script_");
			Assert.True(SceneKit.Tap(() => SceneKit.Get<UI.ButtonTemplate[]>(buttons, "button_push_")[2]));
			// Today's print shows the book's challenge cleared as the book opens; its back button closes it.
			Assert.True(SceneKit.Tap(() => UnityEngine.Object.FindObjectOfType<DailyPrint.DailyPrintObject>() is Component sheet ? SceneKit.Get<Component>(sheet, "back_button_") : null));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<UI.ButtonTemplate>(room.arcana_book_.list_select, "big_arcana_button_")));
			Assert.True(SceneKit.Tap(() => room.arcana_book_.arcana_card_list.major_arcana_list.GetComponentsInChildren<UI.ButtonTemplate>().FirstOrDefault(b => b.return_flag == 901)));
			Assert.True(Engine.RunUntil(() => account.arcana[901].big_new == 0, 300));
			Assert.True(room.arcana_book_.major_arcana_detile_view.gameObject.activeSelf);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		/// <summary>The great arcana's draws: the values given, then random ones.</summary>
		class Drawn : System.Random {
			readonly System.Collections.Generic.Queue<int> values_;
			public Drawn(params int[] values) { values_ = new System.Collections.Generic.Queue<int>(values); }
			public override int Next(int count) { return values_.Count > 0 ? values_.Dequeue() : base.Next(count); }
		}

		/// <summary>The great arcana with 30 HP left and the party's first strike drawn (deck/decide's preemptiveAttack, by the
		/// client's odds for the other battles): the first strike's round (the three cards' hits of 20) fells it before any
		/// turn; its answer brings the result, and the battle goes to the great arcana's tally (BattleStatus 3): its rows the
		/// server's giveaway (total damage 30), the screen's tap closes it, the transfer panel's OK leads to my room, and the
		/// server holds it beaten by the player.</summary>
		[Fact]
		public void AGreatArcanaFelledByTheFirstStrikeShowsItsTally() {
			server_ = RoomScene.Boot(folder_.path, (server, player) => {
				BattleScene.Account(server, player);
				server.arcana_rows[901] = new GameServer.Server.ArcanaRow { hp = 120, pow = 60, def = 10, agi = 5 };
				server.great_arcana = new GameServer.Server.GreatArcana { arcana_id = 901, hp = 30, max_hp = 120 };
				server.great_arcana_random = new Drawn(0, 9999);	// the party's first strike, not the great arcana's
				(player.level, player.pp) = (5, 16);
			});
			MyRoom.MyRoomManager room = BattleScene.Room();
			Assert.True(SceneKit.Tap(() => BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle)));
			ArcanaBattleController battle = BattleScene.SelectWindow(layout: "major_");
			Assert.True(BattleScene.MajorMeter(1));
			Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(battle, "battle", "major_")));
			Func<string, bool> at = state => battle.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash(state);
			Assert.True(Engine.RunUntil(() => at("ArcanaSelect"), 3000));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.arcana_select, "auto_button1_")));
			Assert.True(Engine.RunUntil(() => at("MajorResult"), 3000));
			Assert.Equal((0, 1), (AppGameData.temporary.arcana_battle_container.arcana_params[4].current_hp, AppGameData.temporary.arcana_battle_container.prior));
			Assert.Equal(30, SceneKit.Get<Common.SpriteNumber>(SceneKit.Get<object>(battle.major_result, "total_damage_"), "number").GetNum());
			Assert.True(SceneKit.Tap(() => battle.screen_button.gameObject.activeSelf ? battle.screen_button : null));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<GameObject>(battle.result, "trans_panel_").activeSelf ? SceneKit.Get<Component>(battle.result, "trans_button_") : null));
			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", 3000));
			Assert.NotNull(RoomScene.Settle());
			Assert.Equal((0, (int)server_.PlayerOf(GameConfig.SessionID).user_id), (server_.great_arcana.hp, server_.great_arcana.ko_by));
			Assert.Equal(0, Engine.ExceptionCount);
		}

		/// <summary>A battle from my room with a classmate's card as its helper (deck/decide, the account's state): when a party
		/// card falls, the client's own draw (25 % and the level table's protection, set on the server to make it sure) brings
		/// the offer, after its cut-in, with the classmate's name, title, whether they are the player's friend, and their icon; yes
		/// and the fallen card tapped swap the helper in, and it wins the battle. After the result the friend request panel shows,
		/// unless the helper is a friend already (the server's friends, set before the login): then no panel and no request.
		/// The won battle's end leads to the event battle (the server's state): the scene restarts as a type 5 battle against
		/// its enemy with the spotlight entrance; won, its end (by its own id) captures nothing and puts its two rewards in the
		/// present box, which the popup names, and my room follows. Declined, the offer closes and the battle goes on with the
		/// party's own cards until they fall.</summary>
		[Theory]
		[InlineData(true, false)]
		[InlineData(true, true)]
		[InlineData(false, false)]
		public void AClassmatesCardHelpsWhenACardFallsAndTheWonBattleLeadsToTheEventBattleAndItsRewards(bool take, bool friend) {
			GameServer.Server.SocialPlayer helper = null;
			server_ = RoomScene.Boot(folder_.path, (server, player) => {
				BattleScene.Account(server, player);
				(server.battle_enemy_arcana_id, server.arcana_rows[900].hp, server.arcana_rows[900].pow) = (900, 300, 200);
				server.arcana_rows[28] = new GameServer.Server.ArcanaRow { hp = 500, pow = 400, agi = 20 };
				server.arcana_rows[901] = new GameServer.Server.ArcanaRow { hp = 60, pow = 10, def = 5, agi = 5 };
				server.level_protection = 1500;	// the offer sure when a card falls: 25 % and 0.05 % of it
				helper = server.classmates[1];
				(player.helper_friend_id, player.helper_arcana_id, player.event_battle_arcana_id) = (helper.friend_id, 28, 901);
				player.event_battle_rewards.AddRange(new[] { (2, 0, 300), (5, 1, 2) });
				if (friend) server.Social(player).friends.Add(helper.friend_id);
			});
			MyRoom.MyRoomManager room = BattleScene.Room();
			Assert.True(SceneKit.Tap(() => BattleScene.MenuButton(room, MyRoom.MyRoomBattleMenu.BattleButtonType.kBattle)));
			ArcanaBattleController battle = BattleScene.SelectWindow();
			Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(battle, "battle")));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.arcana_select, "auto_button1_")));
			object relief = SceneKit.Get<object>(battle.battle_support, "relief_"), friend_ui = SceneKit.Get<object>(battle.battle_support, "friend_ui_");
			Component yes = SceneKit.Get<Component>(relief, "support_select_ok");
			UITexture icon = SceneKit.Get<UITexture>(battle.battle_support, "icon_texture_");
			Assert.Null(icon.mainTexture);
			Assert.False(BattleScene.Watch(battle, server_, () => battle.battle_support.push_support_select != null && SceneKit.Ready(yes)));
			Assert.Equal((helper.name, "見習い", friend ? "btl_hlp_01" : "btl_hlp_00"), (SceneKit.Get<UILabel>(friend_ui, "name").text, SceneKit.Get<UILabel>(friend_ui, "degree").text, SceneKit.Get<UISprite>(friend_ui, "message").spriteName));
			Assert.NotNull(icon.mainTexture);
			if (!take) {
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(relief, "support_select_cancel"), () => !battle.relief_select));
				Assert.False(BattleScene.Watch(battle, server_, () => battle.battle_continue.hide == BattleObjectBase.HideStates.Display));
				Assert.Equal(new[] { 1, 10, 19 }, battle.player_party.card_list.Where(c => c.arcana != null).Select(c => c.arcana.id));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(battle.battle_continue, "popup_param_"), "no_button_"), () => Engine.LoadedScene == "MyRoom"));
				Assert.NotNull(RoomScene.Settle());
				Assert.Equal(0, Engine.ExceptionCount);
				return;
			}
			Assert.True(SceneKit.Tap(() => yes));
			ArcanaBattle.ArcanaCardObject fallen = battle.player_party.card_list.First(c => c.arcana != null && c.parameter.GetTempHp() <= 0);
			SceneKit.Click(fallen);
			Assert.Equal(28, fallen.arcana.id);
			Assert.True(BattleScene.Watch(battle, server_));
			Assert.True(AppGameData.temporary.arcana_battle_container.battle_environment.is_win);
			int first = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;
			Assert.True(BattleScene.Result(battle));
			ResultObject result = battle.result;
			// Its yes asks the helper's classmate to be a friend.
			Assert.True(friend || SceneKit.Tap(() => SceneKit.Get<Component>(result, "friend_yes_button_")));
			Assert.True(friend || Engine.RunUntil(() => server_.Social(new System.Text.Json.Nodes.JsonObject { ["sessionId"] = GameConfig.SessionID }).sent.Contains(helper.friend_id), 300));

			// The event battle: the scene again, its enemy brought in by the spotlight (its search light's sound).
			Engine.Log.Clear();
			Assert.True(Engine.RunUntil(() => battle == null || SceneKit.Get<GameObject>(result, "friend_panel_").activeSelf, 3000));
			Assert.Equal((true, !friend), (battle == null, server_.requests.Contains("friend/request")));
			battle = BattleScene.SelectWindow();
			ArcanaBattleContainer container = AppGameData.temporary.arcana_battle_container;
			Assert.Equal((901, 5, true), (container.battle_enemy.id, container.battle_environment.battle_type, container.is_event_battle));
			Assert.Contains(Engine.Log, l => l.Contains("CueName:answer_trans_search_lirht"));
			int second = container.battle_environment.battle_id;
			Assert.NotEqual(first, second);
			server_.requests.Clear();
			Assert.True(SceneKit.Tap(() => BattleScene.WindowButton(battle, "battle"), () => battle.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("ArcanaSelect")));
			// The deck selection rates it as the server does (60 + 10 + 5 + 10 + 5).
			Assert.True(Engine.RunUntil(() => SceneKit.Get<UILabel>(battle.arcana_select, "enemy_eval_").text == "ENEMY: 90", 300));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(battle.arcana_select, "auto_button1_")));
			Assert.True(BattleScene.Watch(battle, server_));
			Assert.True(Engine.RunUntil(() => server_.PlayerOf(GameConfig.SessionID).battles[second].hp == 0, 300));
			Assert.False(server_.PlayerOf(GameConfig.SessionID).battles[second].captured);
			// No roulette (type 5): the experience, the friend request (none for a friend), then the rewards' popup.
			result = battle.result;
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(result, "exp_button_")));
			Assert.True(SceneKit.Tap(() => result.is_all_level_up ? SceneKit.Get<Component>(result, "exp_button_") : null));
			Func<bool> popup = () => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() != null;
			Assert.True(friend ? Engine.RunUntil(popup, 300) : SceneKit.Tap(() => SceneKit.Get<Component>(result, "friend_no_button_"), popup));
			Assert.Equal("You got Gold ×300 Ticket ×2!", SceneKit.PopupText());
			Assert.True(SceneKit.TapPopup(() => Engine.LoadedScene == "MyRoom"));
			// The present box holds them after the operators' three.
			Other.PresentBox box = RoomScene.OpenPresentBox(server_, folder_.path, RoomScene.Settle());
			Assert.Equal(new[] { (2, 300), (5, 2) }, box.GetComponentsInChildren<Other.PresentObject>().Where(p => p.present_data.presentId > 3)
				.OrderBy(p => p.present_data.presentId).Select(p => (p.present_data.presentType, p.present_data.presentQuantity)));
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public void TheServersStacksBecomeTheTurnsTheBattlePlays() {
			// A major battle's rv2 (deck/decide, battle/end), read as APIBase reads it: a party attack with a
			// critical hit, a classmate attack, a rolled-back turn, and a turn with no actions.
			string rv2 = @"{""all_stack"":[
				{""action_stack"":[
					{""id"":1,""receive_skill_type"":[{""type"":25,""turn"":2}],""is_rollback"":0,""skills"":[{""id"":1,""use_special_skill"":1,""actions"":[{""skill_id"":36,""reactions"":[
						{""id"":9,""fix_damage"":40,""buff_only_hit"":0,""avoid"":0,""critical"":1,""r_receive_skills"":[{""type"":19,""turn"":3}]}]}]}]},
					{""id"":6,""receive_skill_type"":[ ],""skills"":[{""id"":6,""actions"":[{""skill_id"":99,""reactions"":[
						{""id"":4,""fix_damage"":15,""buff_only_hit"":0,""r_receive_skills"":[ ]}]}]}]}],
				 ""end_stack"":[{""id"":7,""end_skill_point"":5,""poison_damage"":2,""poison_type"":3}],
				 ""param_stack"":[{""battle_id"":1,""current_hp"":30,""max_hp_"":50,""current_skill_point_"":20,""t_receive_skills"":[{""type"":25,""turn"":1}]},{""battle_id"":5,""current_hp"":1}]},
				{""action_stack"":[{""id"":4,""receive_skill_type"":[ ],""is_rollback"":1,""skills"":[ ]}]},
				{""end_stack"":[ ]}]}";
			var server = LitJson.JsonMapper.ToObject<API.BattleResponseV2>(rv2);
			server_ = SceneKit.Login(folder_.path);
			AppGameData.temporary.arcana_battle_container = new ArcanaBattleContainer { battle_environment = new ArcanaBattleContainer.BattleEnvironment() };
			var stacks = new APIresponseToStack().ToStack(server);

			Assert.Equal(2, stacks.Count);
			BattleTurnActionStack party = stacks[0].action_stack[0];
			Assert.Equal(new[] { (int)Skill.SkillType.PowUp }, party.receive_skill_type);
			BattleReactionStack hit = party.skills[0].actions[0].reactions[0];
			Assert.Equal(4, hit.id);
			Assert.True(hit.is_critical);
			Assert.Equal((int)BattleSkillType.SPECIAL, party.skills[0].actions[0].skill_num);
			Assert.Equal(new[] { (int)Skill.SkillType.PowDown }, hit.receive_skill_type);

			// The classmate's attack: its skill is the classmate skill, its hits count as buff hits, and its
			// damage waits for SetClassmateAttack, which hands it on once.
			BattleTurnActionStack classmate = stacks[0].action_stack[1];
			Assert.Equal(BattleConst.ClassmateSkillId, classmate.skills[0].actions[0].skill_id);
			Assert.True(classmate.skills[0].actions[0].reactions[0].buff_only_hit);
			Assert.Equal(15, new APIresponseToStack().SetClassmateAttack().skills[0].actions[0].reactions[0].fix_damage);
			Assert.Equal(0, AppGameData.temporary.arcana_battle_container.battle_environment.classmate_damage);

			Assert.Equal(4, stacks[0].end_stack[0].id);
			ArcanaObject.Parameter param = Assert.Single(stacks[0].param_stack);
			Assert.Equal(20, param.temp_skill_point_);
			Assert.False(stacks[0].is_rollback);
			Assert.True(stacks[1].is_rollback);
		}

		/// <summary>An arcana given as a present whose suit row the player holds already (the present a rank above the card
		/// held, with the points login brought) is mixed into the held card, the one card of its row: the present box (from my room's present button) plays the mix (the card's image from the downloaded
		/// art) to the evolve-point bar, filled to the points the server gave (5 a card). Short of the rank's cap its next
		/// button ends the mix; at the cap (10/10) the rank-up plays to its end button, and the arcana stands a rank up,
		/// the next arcana of its suit, on the client as on the server.</summary>
		[Theory]
		[InlineData(0, false)]
		[InlineData(5, true)]
		public void AnArcanaPresentAlreadyHeldMixesToTheServersPointsAndRanksUpAtTheCap(int held_evp, bool rank_up) {
			GameServer.Server.Player user = null;
			server_ = SceneKit.Login(folder_.path, (_, player) => (user = player).arcana[28] = new GameServer.Server.BattleArcana { arcana_id = 28, evp = held_evp }, room: true);
			server_.GivePresent(3, 29);
			MyRoom.MyRoomManager room = RoomScene.Settle();
			int suit = GameSystem.arcana_manager.GetSuit(28);
			Assert.Equal(held_evp, GameSystem.arcana_manager.arcana_list[suit].evp);

			Other.PresentBox box = RoomScene.OpenPresentBox(server_, folder_.path, room);
			Assert.True(SceneKit.Tap(() => box.GetComponentsInChildren<Other.PresentObject>().FirstOrDefault(p => p.present_data.presentType == 3) is Component arcana
				? SceneKit.Get<Component>(arcana, "get_button_") : null));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(box, "pop_button_")));

			ArcanaMixed.ArcanaMixedControl control = Assert.Single(UnityEngine.Object.FindObjectsOfType<ArcanaMixed.ArcanaMixedControl>());
			var mix = Assert.Single(UnityEngine.Object.FindObjectsOfType<ArcanaMixed.ArcanaMixidProduction>());
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(mix, "next_button_")));
			Assert.Equal(held_evp + 5 + "/10", SceneKit.Get<UILabel>(SceneKit.Get<object>(control.arcana_evp_up, "param_obj_"), "evp_label_").text);
			Assert.Equal(rank_up, control.arcana_evp_up.ArcanaMixidRankUpFlag());
			if (rank_up)
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<Component>(control, "rankup_production_"), "rank_up_end_button_")));
			Assert.True(Engine.RunUntil(() => SceneKit.Get<bool>(box, "is_mixing_") == false, 300));

			Arcana.ArcanaData mixed = GameSystem.arcana_manager.arcana_list[suit];
			Assert.Equal(rank_up ? 29 : 28, mixed.id);
			Assert.Equal(rank_up ? 1 : 0, mixed.rank);
			Assert.Equal(held_evp + 5, mixed.evp);
			GameServer.Server.BattleArcana held = Assert.Single(user.arcana.Values);
			Assert.Equal((mixed.id, mixed.rank + 1, held_evp + 5), (held.arcana_id, held.rank, held.evp));
			Assert.Equal(0, Engine.ExceptionCount);
		}

		/// <summary>The effects an arcana carries when a skill lands (SkillManager.AddResaveSkill): a cure lifts its
		/// status (a poison cure the deadly one too), a down and its up offset, deadly poison replaces poison and
		/// poison does not stack on it, a buff of the same type lasts the longest turn of the two.</summary>
		[Theory]
		[InlineData(new[] { 3, 4, 7 }, 49, new[] { 7 })]
		[InlineData(new[] { 7, 8 }, 53, new[] { 8 })]
		[InlineData(new[] { 25 }, 19, new int[0])]
		[InlineData(new[] { 20 }, 26, new int[0])]
		[InlineData(new[] { 3 }, 4, new[] { 4 })]
		[InlineData(new[] { 4 }, 3, new[] { 4 })]
		[InlineData(new[] { 25 }, 25, new[] { 25, 25 })]
		public void ALandedSkillCuresOffsetsOrStacksTheEffects(int[] carried, int landed, int[] left) {
			var effects = carried.Select(t => new Skill.SkillData { type = t, turn = 2 }).ToList();
			effects = Skill.SkillManager.AddResaveSkill(effects, new Skill.SkillData { type = landed, turn = 4 });
			Assert.Equal(left, effects.Select(e => e.type));
			Assert.All(effects.Where(e => e.type == landed), e => Assert.Equal(4, e.turn));
		}
	}
}
