using System;
using System.Linq;
using Academy.Common;
using Academy.ProphecyList;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The prophecy jobs: the list (open / waiting / old), making a prophecy, the results, records and rankings.</summary>
	[Collection("Engine")]
	public sealed class ProphecyTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			Engine.Reset();
			folder_.Dispose();
		}

		/// <summary>The ProphecyList scene (with the launcher and header): controller and state machine, the list manager prefab with its three pages
		/// and the row prefabs of each page.</summary>
		static void RegisterProphecyList() {
			SceneKit.Register(SceneName.ProphecyList, center => {
				SceneKit.Atlases(center, "Common", "Prophecy");
				GameObject scene = SceneKit.Object("ProphecyList", null, go => {
					GameObject manager = SceneKit.Prefab(ProphecyScene.Ready, "ProphecyListManager", null, typeof(ProphecyListManager));
					var m = manager.GetComponent<ProphecyListManager>();
					Host.Set(m, "prediction_obj_list_", Enumerable.Range(0, 3).Select(i => Host.Blank("page" + i, manager.transform)).ToArray());
					Host.Set(m, "non_prophecy_text_obj_", Enumerable.Range(0, 3).Select(i => Host.Blank("non_prophecy" + i, manager.transform)).ToArray());
					Host.Set(m, "prophecy_object_prefab_", SceneKit.Prefab(ProphecyScene.Ready, "ProphecyListButton", null, typeof(ProphecyListButton)).transform);
					Host.Set(m, "prophecy_wait_obj_prefab_", SceneKit.Prefab(ProphecyScene.Ready, "ProphecyWaitListButton", null, typeof(ProphecyWaitListButton)).transform);
					Host.Set(m, "prophecy_old_obj_prefab_", SceneKit.Prefab(ProphecyScene.Ready, "ProphecyOldListButton", null, typeof(ProphecyOldListButton)).transform);
					// The scroll bar: its background and foreground (its thumb) are sprites.
					Host.Set(m, "scrolll_bar_prefab_", SceneKit.Prefab(ProphecyScene.Ready, "ScrollBar", bar => {
						var progress = bar.GetComponent<UIProgressBar>();
						progress.backgroundWidget = Host.Blank("background", bar.transform, typeof(UISprite)).GetComponent<UISprite>();
						progress.foregroundWidget = Host.Blank("foreground", bar.transform, typeof(UISprite)).GetComponent<UISprite>();
						progress.thumb = progress.foregroundWidget.transform;
					}, typeof(UIProgressBar)).transform);
					ProphecyScene.Elements(m, "prediction_params_", 3, manager.transform);
					Host.Set(m, "page_num_list_", ProphecyScene.PageNumList(manager.transform));
					Host.Fill(m, manager.transform);
					ProphecyScene.Ready(manager);
					Engine.Prefab(manager);
					Host.Set(go.GetComponent<ProphecyListController>(), "prophecy_list_manager_prefab_", manager.transform);
					Host.Set(go.GetComponent<ProphecyListController>(), "material_prophecy_list", new Material((Shader)null));
					GameObject cs_log = Host.Blank("CsLog", go.transform, typeof(Academy.CsLog.CsLogController), typeof(Academy.CsLog.CsLogState));
					Host.Set(go.GetComponent<ProphecyListController>(), "cs_log_controller_", cs_log.GetComponent<Academy.CsLog.CsLogController>());
				}, typeof(ProphecyListController), typeof(ProphecyListState));
				ProphecyScene.Ready(scene);
				return scene.GetComponent<ProphecyListController>();
			}, true);
		}

		/// <summary>The bet popup: the gold choice (its buttons under its base, hidden until shown; five digit reels of
		/// ten numbers each, with their up and down arrows) and the declaration buttons (under their base, hidden until shown).</summary>
		static GameObject BetPopupPrefab() {
			GameObject go = Host.Blank("ProphecyPopup", null, typeof(Academy.Prophecy.ProphecyPopup));
			var popup = go.GetComponent<Academy.Prophecy.ProphecyPopup>();
			GameObject gold = Host.Blank("popup_gold", go.transform, typeof(Academy.Prophecy.AnswerPopupGold));
			GameObject gold_base = Host.Blank("gold_base", gold.transform);
			foreach (string button in new[] { "ok_button_", "no_button_", "bet_max_button_", "bet_clear_button_" })
				Host.Button(button, gold_base.transform, gold.GetComponent<Academy.Prophecy.AnswerPopupGold>());
			Host.Set(gold.GetComponent<Academy.Prophecy.AnswerPopupGold>(), "gold_base_object_", gold_base);
			GameObject drum = Host.Blank("drum_roll", gold_base.transform, typeof(Academy.Prophecy.AnswerDrumRoll));
			Host.Set(drum.GetComponent<Academy.Prophecy.AnswerDrumRoll>(), "drum_roll_num_", Enumerable.Range(0, 5).Select(i => {
				GameObject view = Host.Blank("reel_view" + i, drum.transform, typeof(UIPanel), typeof(UIScrollView));
				GameObject reel = Host.Blank("reel" + i, view.transform, typeof(UICenterOnChild), typeof(Academy.Prophecy.AnswerDrumRollNum));
				Host.Set(reel.GetComponent<Academy.Prophecy.AnswerDrumRollNum>(), "reel_center_", reel.GetComponent<UICenterOnChild>());
				for (int n = 0; n < 10; n++) Host.Blank(n.ToString(), reel.transform);
				return reel.GetComponent<Academy.Prophecy.AnswerDrumRollNum>();
			}).ToArray());
			// Each reel's up and down arrows (decision buttons).
			foreach (string arrow in new[] { "up_button_", "down_button_" })
				Host.Set(drum.GetComponent<Academy.Prophecy.AnswerDrumRoll>(), arrow, Enumerable.Range(0, 5).Select(i =>
					(Academy.UI.ButtonTemplate)Host.Button(arrow + i, drum.transform)).ToArray());
			Host.Fill(drum.GetComponent<Academy.Prophecy.AnswerDrumRoll>(), drum.transform);
			Host.Set(gold.GetComponent<Academy.Prophecy.AnswerPopupGold>(), "drum_roll_", drum.GetComponent<Academy.Prophecy.AnswerDrumRoll>());
			Host.Fill(gold.GetComponent<Academy.Prophecy.AnswerPopupGold>(), gold.transform);
			Host.Set(popup, "popup_gold_", gold.GetComponent<Academy.Prophecy.AnswerPopupGold>());
			GameObject choices = Host.Blank("popup_button", go.transform, typeof(Academy.Prophecy.AnswerPopupChoices));
			GameObject end_base = Host.Blank("prophecy_end_base", choices.transform);
			foreach (string button in new[] { "cancel_button_", "finish_button_" })
				Host.Button(button, end_base.transform, choices.GetComponent<Academy.Prophecy.AnswerPopupChoices>());
			Host.Set(choices.GetComponent<Academy.Prophecy.AnswerPopupChoices>(), "prophecy_end_base_", end_base);
			GameObject sns_base = Host.Blank("sns_share_base", choices.transform);
			Host.Button("next_button_", sns_base.transform, choices.GetComponent<Academy.Prophecy.AnswerPopupChoices>());
			Host.Set(choices.GetComponent<Academy.Prophecy.AnswerPopupChoices>(), "sns_share_base_", sns_base);
			Host.Fill(choices.GetComponent<Academy.Prophecy.AnswerPopupChoices>(), choices.transform);
			Host.Set(popup, "popup_button_", choices.GetComponent<Academy.Prophecy.AnswerPopupChoices>());
			// The push notice row: its check box button under it, hidden until shown.
			object push = SceneKit.Get<object>(popup, "push_state_param_");
			GameObject push_obj = Host.Blank("push_obj", go.transform);
			Host.Set(push, "push_obj_", push_obj);
			Host.Button("push_button_", push_obj.transform, push);
			// The friend list and its row prefab (a friend's bet on the answer, a button).
			GameObject friends = Host.Blank("friend_list", go.transform, typeof(Academy.Prophecy.ProphecyFriendList));
			Host.Set(friends.GetComponent<Academy.Prophecy.ProphecyFriendList>(), "friend_list_trans_",
				SceneKit.Prefab(ProphecyScene.Ready, "ProphecyFriend", null, typeof(BoxCollider), typeof(Academy.UI.DecisionButton), typeof(Academy.Prophecy.ProphecyFriend)).transform);
			Host.Fill(friends.GetComponent<Academy.Prophecy.ProphecyFriendList>(), friends.transform);
			Host.Set(popup, "prophecy_friend_list_", friends.GetComponent<Academy.Prophecy.ProphecyFriendList>());
			Host.Fill(popup, go.transform);
			// The title art comes from the app's own archive (an engine asset): a blank placeholder.
			SceneKit.Get<UITexture>(popup, "header_title_").mainTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			foreach (GameObject hidden in new[] { gold_base, end_base, sns_base, push_obj }) hidden.SetActive(false);
			ProphecyScene.Ready(go);
			Engine.Prefab(go);
			return go;
		}

		/// <summary>The Prophecy scene (with the launcher and header): controller and state machine, the manager prefab
		/// with the prefabs it pools (answer buttons, question panel, bet popup, time line, amethyst and special popups).</summary>
		static void RegisterProphecy() {
			ProphecyScene.Effects("ef_answer_flameflash", "ef_answer_flash", "ef_answer_prophecy_00", "ef_answer_prophecy_01");
			SceneKit.Register(SceneName.Prophecy, center => {
				SceneKit.Atlases(center, "Common", "Prophecy");
				GameObject scene = SceneKit.Object("Prophecy", null, go => {
					GameObject manager = Host.Blank("ProphecyManager", null, typeof(UIGrid), typeof(Academy.Prophecy.ProphecyManager));
					var m = manager.GetComponent<Academy.Prophecy.ProphecyManager>();
					Host.Set(m, "answer_button_object_", SceneKit.Prefab(ProphecyScene.Ready, "AnswerButton", null, typeof(Academy.Prophecy.AnswerButton)));
					GameObject question = SceneKit.Prefab(ProphecyScene.Ready, "ProphecyQuestion", null, typeof(Academy.Prophecy.ProphecyQuestion));
					Host.Binder(question.GetComponent<Academy.Prophecy.ProphecyQuestion>(), "binders_", "PROPHECY");
					Host.Set(m, "prophecy_panel_object_", question);
					Host.Set(m, "answer_popup_object_", BetPopupPrefab());
					Host.Set(m, "timeline_object_", SceneKit.Prefab(ProphecyScene.Ready, "TimeLine", null, typeof(Academy.UI.TimeLineScroll)));
					Host.Set(m, "special_pop_trans_", SceneKit.Prefab(ProphecyScene.Ready, "SpecialPopup", null, typeof(Academy.Prophecy.ProphecySpecialPopup)).transform);
					Host.Fill(m, manager.transform);
					ProphecyScene.Ready(manager);
					Engine.Prefab(manager);
					var c = go.GetComponent<Academy.Prophecy.ProphecyController>();
					Host.Set(c, "prophecy_manager_object_", manager);
					foreach (string material in new[] { "material_prophecy_list", "material_prophecy", "material_arcana_book", "material_myroom" })
						Host.Set(c, material, new Material((Shader)null));
					Host.Set(c, "effect_manager_", Host.Blank("effect_manager", go.transform, typeof(Academy.Prophecy.ProphecyEffectManager)).GetComponent<Academy.Prophecy.ProphecyEffectManager>());
				}, typeof(Academy.Prophecy.ProphecyController), typeof(Academy.Prophecy.ProphecyState));
				ProphecyScene.Ready(scene);
				return scene.GetComponent<Academy.Prophecy.ProphecyController>();
			}, true);
		}

		/// <summary>The MyRecord scene (with the launcher and header): controller and state machine, the record manager (paging, the week's page with its
		/// two figures, chart, sheet, ranking list, the record table with its ten heads and the label it places on each) and
		/// the page counter and ranking row prefabs.</summary>
		internal static void RegisterMyRecord() {
			SceneKit.Register(SceneName.MyRecord, center => {
				SceneKit.Atlases(center, "Common", "Prophecy");
				GameObject scene = SceneKit.Object("MyRecord", null, go => {
					GameObject manager = Host.Blank("MyRecordManager", go.transform, typeof(UIScrollView), typeof(UICenterOnChild), typeof(Academy.MyRecord.MyRecordManager));
					var m = manager.GetComponent<Academy.MyRecord.MyRecordManager>();
					Host.Set(m, "scroll_count_obj_", ProphecyScene.PageNumList(null).transform);
					Host.Set(m, "page_count_", 3);
					Host.Set(m, "scroll_collider_", Enumerable.Range(0, 3).Select(i => Host.Blank("page" + i, manager.transform, typeof(BoxCollider)).GetComponent<BoxCollider>()).ToArray());
					GameObject ranking = Host.Blank("ranking", manager.transform, typeof(Academy.MyRecord.RecodeRanking));
					Host.Set(ranking.GetComponent<Academy.MyRecord.RecodeRanking>(), "ranking_item_prefab_",
						SceneKit.Prefab(ProphecyScene.Ready, "RecodeRankingItem", null, typeof(Academy.MyRecord.RecodeRankingItem)).GetComponent<Academy.MyRecord.RecodeRankingItem>());
					Host.Set(ranking.GetComponent<Academy.MyRecord.RecodeRanking>(), "recode_manager_", m);
					Host.Fill(ranking.GetComponent<Academy.MyRecord.RecodeRanking>(), ranking.transform);
					Host.Set(m, "ranking_obj_", ranking.GetComponent<Academy.MyRecord.RecodeRanking>());
					Host.Set(m, "ranking_object_", ranking);
					Host.Fill(m, manager.transform);
					// The week's page: its hit rate and success count labels.
					Host.Set(m.my_record_rank, "num_label", SceneKit.Labels(m.my_record_rank.transform, 2).ToArray());
					var table = Host.Blank("record_table", manager.transform, typeof(Academy.MyRecord.MyRecordTableManager)).GetComponent<Academy.MyRecord.MyRecordTableManager>();
					Host.Set(table, "record_head", Enumerable.Range(0, 10).Select(i => Host.Blank("record_head" + i, table.transform)).ToArray());
					Host.Set(table, "label_obj", SceneKit.Object("record_label", table.transform, typeof(Academy.MyRecord.MyRecordLabel)));
					Host.Fill(table, table.transform);
					// The chart draws a mesh, and its vertex light with its atlas's material.
					foreach (var chart in manager.GetComponentsInChildren<Academy.MyRecord.MyRecordChart>(true)) {
						chart.gameObject.AddComponent<MeshFilter>();
						chart.gameObject.AddComponent<MeshRenderer>();
						SceneKit.Get<UISprite>(chart, "vertex_light_").material = new Material((Shader)null);
					}
					Host.Set(go.GetComponent<Academy.MyRecord.MyRecordController>(), "manager_", m);
					Host.Set(go.GetComponent<Academy.MyRecord.MyRecordController>(), "state_", go.GetComponent<Academy.MyRecord.MyRecordState>());
					Host.Set(go.GetComponent<Academy.MyRecord.MyRecordController>(), "character_detail_controller_prefab_", SceneKit.CharacterDetailPrefab(ProphecyScene.Ready).GetComponent<Academy.CharacterDetail.CharacterDetailController>());
					manager.SetActive(false);
				}, typeof(Academy.MyRecord.MyRecordController), typeof(Academy.MyRecord.MyRecordState));
				ProphecyScene.Ready(scene);
				return scene.GetComponent<Academy.MyRecord.MyRecordController>();
			}, true);
		}

		/// <summary>Records: the week's page shows the player's hit rate and place, the record table the account's counts;
		/// the ranking button asks the player's rank first, then the ranking from two ranks above it; its rows show the
		/// server's ranking of the player (by name and level) among the classmates, and a classmate's row opens their
		/// detail; the header's back buttons lead from the detail to the ranking, to the records and to my room.</summary>
		[Fact]
		public void RecordsShowTheRankingAroundThePlayer() {
			// Logged in once before; one hit (confident, at odds 2.5) then twelve misses: 7.7 %, between the fourth classmate
			// (2 in 16) and the fifth (1 in 18); three battles fought, two won, one enemy captured; a card summoned for amethyst;
			// second in the class once (the class is first now), no hit-ranking place seen yet.
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path, (s, player) => {
				(player.name, player.level, player.logins, player.rare_summons, player.battles_won, player.best_private_rank) = ("Player", 3, 1, 1, 2, 2);
				player.battles[1] = new GameServer.Server.BattleInPlay { id = 1, captured = true };
				player.battles[2] = new GameServer.Server.BattleInPlay { id = 2 };
				player.battles[3] = new GameServer.Server.BattleInPlay { id = 3 };
				(s.ProphecyUserOf(player).answer_count, s.ProphecyUserOf(player).hit_count, s.ProphecyUserOf(player).confidence_hit_count, s.ProphecyUserOf(player).best_ods) = (13, 1, 1, 2.5);
			})) {
				RegisterMyRecord();
				GameSystem.scene_manager.NextScene((int)SceneName.MyRecord);
				var state = (Academy.MyRecord.MyRecordState)null;
				Assert.True(Engine.RunUntil(() => (state = UnityEngine.Object.FindObjectOfType<Academy.MyRecord.MyRecordState>())?.mainState is Academy.MyRecord.MyRecordState.IdleState
					&& GameSystem.daily_print.is_end, 600));
				var manager = ((Academy.MyRecord.MyRecordController)GameSystem.scene_controller).myrecord_manager_;
				const int own = 5;
				Assert.Equal(("8", "1", "No. " + own), (SceneKit.Get<UILabel[]>(manager.my_record_rank, "num_label")[0].text, SceneKit.Get<UILabel[]>(manager.my_record_rank, "num_label")[1].text,
					SceneKit.Get<UILabel>(manager.my_record_rank, "current_text").text));
				// The table: logins, results, hits, hit rate, confident hits and their rate, battles, captures, battles won,
				// rare summons; the best odds hit and the best hit-ranking place (today's).
				Assert.Equal(new[] { "2", "13", "1", "7.69", "1", "7.69", "3", "1", "2", "1" }, Enumerable.Range(0, 10)
					.Select(i => GameObject.Find("record_head" + i + "_label").GetComponent<UILabel>().text));
				var table = manager.GetComponentInChildren<Academy.MyRecord.MyRecordTableManager>();
				Assert.Equal(("[000000]2.50[-]", "[000000]" + own + "[-]"), (SceneKit.Get<UILabel>(table, "best_hit_rate_").text, SceneKit.Get<UILabel>(table, "best_record_max_rank_").text));
				// The sheet's best places: the class's (first now) and the player's (second once, lower now).
				var sheet = SceneKit.Get<Academy.MyRecord.MyRecordSheet1>(manager, "my_record_sheet1_");
				Assert.Equal(("[000000]1[-]", "[000000]2[-]"), (SceneKit.Get<UILabel>(sheet, "best_class_ranking_label_").text, SceneKit.Get<UILabel>(sheet, "best_private_ranking_label_").text));
				Assert.NotEqual("[000000]2[-]", SceneKit.Get<UILabel>(sheet, "private_ranking_label_").text);
				Assert.True(SceneKit.Tap(() => manager.my_record_rank.ranking_button, () => state.mainState is Academy.MyRecord.MyRecordState.RankingState));
				Assert.Equal(own, manager.ranking_obj.my_recode_data.id);
				Assert.Equal(own - 2, manager.ranking_obj.begin_rank);
				var rows = Rows<Academy.MyRecord.RecodeRankingItem>().Where(r => r.gameObject.activeInHierarchy)
					.OrderBy(r => SceneKit.Get<global::API.RecodeRankingData.RecodeData>(r, "item_data_").ranking).ToList();
				Assert.Equal(new[] { own - 2, own - 1, own, own + 1 }, rows.Select(r => SceneKit.Get<global::API.RecodeRankingData.RecodeData>(r, "item_data_").ranking));
				Assert.True(SceneKit.Get<global::API.RecodeRankingData.RecodeData>(rows[2], "item_data_").isMy);
				Assert.Equal(("Player", "Lv3"), (SceneKit.Get<UILabel>(rows[2], "name_label_").text, SceneKit.Get<UILabel>(rows[2], "level_label_").text));

				// The row above the player's is the fourth classmate's: it opens their detail.
				GameServer.Server.SocialPlayer above = server.classmates[3];
				Assert.Equal(above.name, SceneKit.Get<UILabel>(rows[1], "name_label_").text);
				var detail = ((Academy.MyRecord.MyRecordController)GameSystem.scene_controller).character_detail_controller;
				Assert.True(SceneKit.Tap(() => rows[1], () => detail.GetComponentInChildren<Academy.CharacterDetail.CharacterDetailState>().mainState is Academy.CharacterDetail.CharacterDetailState.IdleState
					&& detail.friend_profile.gameObject.activeSelf), SocialScene.Trace());
				Assert.Equal(above.name, detail.user_name_label.text);

				// Back (the header's): to the ranking, to the records, to my room.
				Func<Component> back = () => SceneKit.Get<Component>(GameSystem.header, "back_button_");
				Assert.True(SceneKit.Tap(back, () => state.mainState is Academy.MyRecord.MyRecordState.RankingState));
				Assert.True(SceneKit.Tap(back, () => state.mainState is Academy.MyRecord.MyRecordState.IdleState));
				RoomScene.RegisterMyRoom();
				Assert.True(SceneKit.Tap(back, () => Engine.LoadedScene == "MyRoom"));
				Assert.NotNull(RoomScene.Settle());
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The Answer scene: controller and state machine, the answer manager prefab with the parts it pools
		/// (production, question panel, answer rows, odds result, player result, group change), and the effects.</summary>
		static void RegisterAnswer() {
			var art = ProphecyScene.Effects("ef_answer_brackout", "ef_answer_confetti", "ef_answer_confidence", "ef_answer_congratulation", "ef_answer_failure",
				"ef_answer_flameflash_00", "ef_answer_flameflash_correct_00", "ef_answer_gold_get", "ef_answer_just_01", "ef_answer_levelup",
				"ef_answer_levelup_flash", "ef_answer_miss", "ef_answer_start", "ef_answer_whiteout", "ef_battle_trance_discovery_00");
			art["ef_answer_levelup_flash"].AddComponent<Academy.Common.EffectDepthSet>();
			SceneKit.Register(SceneName.Answer, center => {
				SceneKit.Atlases(center, "Common", "Prophecy");
				GameObject scene = SceneKit.Object("Answer", null, go => {
					GameObject manager = Host.Blank("AnswerManager", null, typeof(Academy.Answer.AnswerManager));
					var m = manager.GetComponent<Academy.Answer.AnswerManager>();
					Host.Set(m, "answer_production_trans_", SceneKit.Prefab(ProphecyScene.Ready, "AnswerProduction", null, typeof(Academy.Answer.AnswerProduction)).transform);
					GameObject panel = SceneKit.Prefab(ProphecyScene.Ready, "AnswerPanel", null, typeof(Academy.Answer.AnswerPanel));
					Host.Binder(panel.GetComponent<Academy.Answer.AnswerPanel>(), "binders_", "ANSWER_ON");
					Host.Set(m, "question_panel_trans_", panel.transform);
					Host.Set(m, "answer_list_trans_", SceneKit.Prefab(ProphecyScene.Ready, "AnswerList", null, typeof(Academy.Answer.AnswerList)).transform);
					Host.Set(m, "odds_result_trans_", SceneKit.Prefab(ProphecyScene.Ready, "AnswerOddsResult", null, typeof(Academy.Answer.AnswerOddsResult)).transform);
					Host.Set(m, "player_result_trans_", SceneKit.Prefab(ProphecyScene.Ready, "AnswerPlayerResult", null, typeof(Academy.Answer.AnswerPlayerResult)).transform);
					GameObject trans = SceneKit.Prefab(ProphecyScene.Ready, "AnswerTransProduction", null, typeof(Academy.Answer.AnswerTransProduction));
					// The group-change show stays hidden until it starts.
					foreach (string hidden in new[] { "trans_effect_obj", "base_object" }) trans.transform.Find(hidden).gameObject.SetActive(false);
					Host.Set(m, "trans_clan_trans_", trans.transform);
					Host.Set(m, "web_view_point_", new System.Collections.Generic.List<Transform> { Host.Blank("web_view_top", manager.transform).transform, Host.Blank("web_view_bottom", manager.transform).transform });
					Host.Fill(m, manager.transform);
					ProphecyScene.Ready(manager);
					Engine.Prefab(manager);
					var c = go.GetComponent<Academy.Answer.AnswerController>();
					Host.Set(c, "main_camera_", Host.Blank("main_camera", go.transform, typeof(Camera)));
					Host.Set(c, "answer_manager_trans_", manager.transform);
					foreach (string material in new[] { "material_answeron", "material_prophecy_list", "material_prophecy" })
						Host.Set(c, material, new Material((Shader)null));
					Host.Set(c, "effect_manager_", Host.Blank("effect_manager", go.transform, typeof(Academy.Answer.AnswerEffectManager)).GetComponent<Academy.Answer.AnswerEffectManager>());
				}, typeof(Academy.Answer.AnswerController), typeof(Academy.Answer.AnswerState));
				ProphecyScene.Ready(scene);
				return scene.GetComponent<Academy.Answer.AnswerController>();
			});
		}

		/// <summary>Taps the answer scene's next, skip and comment buttons as they show, until done.</summary>
		static bool TapThroughAnswer(Func<bool> done) {
			int frame = 0;
			return Engine.RunUntil(() => {
				var m = (GameSystem.scene_controller as Academy.Answer.AnswerController)?.answer_manager;
				if (m != null && ++frame % 10 == 0)
					foreach (string b in new[] { "all_next_button_", "all_skip_buttin_", "jyan_pop_button_" }) {
						var button = SceneKit.Get<Component>(m, b);
						if (button != null && button.gameObject.activeInHierarchy) button.SendMessage("OnClick");
					}
				return done();
			}, 3000);
		}

		/// <summary>The account's bet on a prophecy, and the prophecy settled on the correct answer (before the login).</summary>
		static void Bet(GameServer.Server server, GameServer.Server.Player player, GameServer.Server.ProphecyBet bet, int correct) {
			server.ProphecyUserOf(player).bets.Add(bet);
			server.Settle(bet.prediction_id, correct);
		}

		/// <summary>A settled prophecy the player bet on (nothing, on a wrong answer): the list offers its result, yes
		/// asks the server for it, the Answer scene marks the bet and the correct answer and reads the editor's
		/// comment; through the show to its end the result is reported seen, and the server counts it (a miss: the run
		/// of hits ends). With another result waiting, yes to the next shows it on the buttons as the first.</summary>
		[Fact]
		public void AnswerResultsShowTheBetAndReportItSeen() {
			// The player bet on two prophecies settled before the login (which brings the waiting results' badge), after a hit.
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path, (s, player) => {
				(s.ProphecyUserOf(player).answer_count, s.ProphecyUserOf(player).hit_count, s.ProphecyUserOf(player).run) = (1, 1, 1);
				Bet(s, player, new GameServer.Server.ProphecyBet { prediction_id = 1, answer_id = 1, amount = 0, ods = 3.3 }, 2);
				Bet(s, player, new GameServer.Server.ProphecyBet { prediction_id = 3, answer_id = 1, amount = 0, ods = 3.0 }, 2);
			})) {
				GameServer.Server.ProphecyUser user = server.ProphecyUserOf(GameConfig.SessionID);
				RegisterProphecyList();
				RegisterAnswer();
				GameSystem.scene_manager.NextScene((int)SceneName.ProphecyList);
				Assert.True(SceneKit.TapPopup(() => UnityEngine.Object.FindObjectOfType<Academy.Answer.AnswerState>()?.mainState is Academy.Answer.AnswerState.ProductionState));
				var answer = (Academy.Answer.AnswerController)GameSystem.scene_controller;
				Assert.Equal(new[] { 0, -1, -1 }, answer.GetAnswerData().Select(a => a.bet_price));
				Assert.Equal(new[] { false, true, false }, answer.GetAnswerData().Select(a => a.answer_correct));
				Assert.False(answer.AnswerHitCheck());
				Assert.False(answer.TransClanCheck());
				Assert.Equal("It rained.", answer.jan_text_data.janAnswer);

				// Done once the server has answered the report (the scene has moved on from it).
				Assert.True(TapThroughAnswer(() => server.requests.Contains("prediction/answerDone")
					&& !(UnityEngine.Object.FindObjectOfType<Academy.Answer.AnswerState>()?.mainState is Academy.Answer.AnswerState.AnswerDoneConnectionState)));
				Assert.Equal(new[] { 1 }, user.seen);
				Assert.Equal((2, 1, 0), (user.answer_count, user.hit_count, user.run));
				Assert.True(SceneKit.TapPopup(() => AppGameData.temporary.prediction_answer_data?.prediction?.id == 3));
				Assert.True(TapThroughAnswer(() => UnityEngine.Object.FindObjectOfType<Academy.Answer.AnswerState>()?.mainState is Academy.Answer.AnswerState.AnswerListRouletteState));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(((Academy.Answer.AnswerController)GameSystem.scene_controller).answer_manager, "all_skip_buttin_"),
					() => !(UnityEngine.Object.FindObjectOfType<Academy.Answer.AnswerState>()?.mainState is Academy.Answer.AnswerState.AnswerListRouletteState)));
				Assert.True(TapThroughAnswer(() => user.seen.Count == 2
					&& !(UnityEngine.Object.FindObjectOfType<Academy.Answer.AnswerState>()?.mainState is Academy.Answer.AnswerState.AnswerDoneConnectionState)));
				Assert.Equal(new[] { 1, 3 }, user.seen);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>A confident hit that two classmates rode on: the show pays out at twice the odds (as it shows them) and
		/// the riders' bonus (x1.2 for two), the player gains the result's exp (5 short of level 2 before: a level up, on the
		/// server as here, its popup telling the level table's amethyst, which the server pays, then the skill level 2 brings), the result is reported (the
		/// server credits the payout and counts the hit: a run of two after an earlier hit, at better odds than its) and the
		/// prophecy's enemy is fought.</summary>
		[Fact]
		public void AHitPaysOutAndLeadsToTheBattle() {
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path, (s, player) => {
				player.exp = 95;
				(s.ProphecyUserOf(player).answer_count, s.ProphecyUserOf(player).hit_count, s.ProphecyUserOf(player).run, s.ProphecyUserOf(player).best_ods) = (1, 1, 1, 1.2);
				foreach (int rider in new[] { 1000, 1001 })
					s.prophecies[0].others.Add(new GameServer.Server.ProphecyBet { prediction_id = 1, user_id = rider, answer_id = 2, amount = 100, friend_id = (int)player.user_id });
				Bet(s, player, new GameServer.Server.ProphecyBet { prediction_id = 1, answer_id = 2, amount = 100, ods = 1.6, confident = 1 }, 2);
			})) {
				GameServer.Server.ProphecyUser user = server.ProphecyUserOf(GameConfig.SessionID);
				RegisterProphecyList();
				RegisterAnswer();
				GameSystem.scene_manager.NextScene((int)SceneName.ProphecyList);
				Assert.True(SceneKit.TapPopup(() => Engine.LoadedScene == SceneName.Answer.ToString()));
				// The level up's popup, closed; the odds result showed 3.2 and the two riders' x1.2, and paid 100 at them.
				Assert.True(TapThroughAnswer(() => UnityEngine.Object.FindObjectOfType<Academy.Answer.AnswerState>()?.mainState is Academy.Answer.AnswerState.AnswerPlayerLevelUpState));
				Assert.Contains("You got 5 amethyst.", SceneKit.PopupText());
				var odds = ((Academy.Answer.AnswerController)GameSystem.scene_controller).answer_manager.odds_result;
				Assert.Equal((3, 2, 384), (SceneKit.Get<Academy.Common.SpriteNumber>(odds, "big_odds_number_").GetNum(), SceneKit.Get<Academy.Common.SpriteNumber>(odds, "min_odds_number_").GetNum(),
					SceneKit.Get<Academy.Common.SpriteNumber>(odds, "get_number_").GetNum()));
				Assert.Equal((2, 1, 2), (SceneKit.Get<Academy.Common.SpriteNumber>(odds, "free_ride_num_").GetNum(), SceneKit.Get<Academy.Common.SpriteNumber>(odds, "free_big_num_").GetNum(),
					SceneKit.Get<Academy.Common.SpriteNumber>(odds, "free_min_num_").GetNum()));
				// Closed, it leads to the skill level 2 brings (the one its row of the level table names), shown on its own popup.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>(), "ok_button_"),
					() => UnityEngine.Object.FindObjectOfType<Academy.Answer.AnswerState>()?.mainState is Academy.Answer.AnswerState.AnswerPlayerNewSkillState));
				Assert.Equal("New skill:\n\n\n[0000ff]poison[-]\n\n[000000]Poisons one enemy.[-]", SceneKit.PopupText());
				Assert.True(SceneKit.TapPopup(() => UnityEngine.Object.FindObjectOfType<Academy.Answer.AnswerState>()?.mainState is not Academy.Answer.AnswerState.AnswerPlayerNewSkillState));
				// The hit's share: its Line button logs the share (CS log 78) and opens Line's page with the hit's text.
				Assert.True(TapThroughAnswer(() => UnityEngine.Object.FindObjectOfType<Academy.Answer.AnswerState>()?.mainState is Academy.Answer.AnswerState.ReviewState));
				string line = "Application.OpenURL: " + new Uri("https://sns.example/line?text=Prophecy 1: 2, Sun, came true!").AbsoluteUri;
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(((Academy.Answer.AnswerController)GameSystem.scene_controller).answer_manager.answer_production, "line_button_"),
					() => Engine.Log.Contains(line)), string.Join("\n", Engine.Log.TakeLast(20)));
				Assert.Contains(78, server.ShopUserOf(GameConfig.SessionID).cs_logs.Select(l => (int)l["csLogType"]));
				Assert.True(TapThroughAnswer(() => Engine.LoadedScene == SceneName.ArcanaBattle.ToString()));
				Assert.Equal((2, 95 + 10), (GameSystem.user.parameter.level, GameSystem.user.parameter.exp));
				GameServer.Server.Player account = server.AccountOf(GameConfig.SessionID);
				Assert.Equal((2, 95 + 10 - 100, 13), (account.level, account.exp, account.max_pp));
				Assert.Equal((2, 2, 500 + 384, 300 + 5), (user.answer_count, user.hit_count, account.gold, account.free_amethyst));
				Assert.Equal((2, 1.6), (user.run, user.best_ods));
				Assert.Contains("battle/start", server.requests);
				Assert.Null(AppGameData.temporary.prediction_answer_data);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>A cancelled prophecy: its result goes to the cancel's screen, no roulette, no battle, and once reported
		/// seen the server gives both bets' gold back and counts no result.</summary>
		[Fact]
		public void ACancelledProphecyGivesTheBetsBack() {
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path, (s, player) => {
				s.ProphecyUserOf(player).bets.Add(new GameServer.Server.ProphecyBet { prediction_id = 2, answer_id = 1, amount = 100, ods = 2.0 });
				s.ProphecyUserOf(player).bets.Add(new GameServer.Server.ProphecyBet { prediction_id = 2, answer_id = 2, amount = 50, ods = 2.0 });
				s.Cancel(2);
			})) {
				RegisterProphecyList();
				RegisterAnswer();
				GameSystem.scene_manager.NextScene((int)SceneName.ProphecyList);
				Assert.True(SceneKit.TapPopup(() => Engine.LoadedScene == SceneName.Answer.ToString()));
				GameServer.Server.ProphecyUser user = server.ProphecyUserOf(GameConfig.SessionID);
				Assert.True(TapThroughAnswer(() => UnityEngine.Object.FindObjectOfType<Academy.Answer.AnswerState>()?.mainState is Academy.Answer.AnswerState.AnswerCancelState));
				Assert.True(TapThroughAnswer(() => server.requests.Contains("prediction/answerDone")
					&& !(UnityEngine.Object.FindObjectOfType<Academy.Answer.AnswerState>()?.mainState is Academy.Answer.AnswerState.AnswerDoneConnectionState)));
				Assert.Equal((500 + 150, 0), (server.AccountOf(GameConfig.SessionID).gold, user.answer_count));
				Assert.Equal(new[] { 2 }, user.seen);
				Assert.DoesNotContain("battle/start", server.requests);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>A miss with gold on it: the result changes the player's group, the change's show draws the
		/// prophecy's enemy (the one the server's battle/start hands out), and the battle against it follows.</summary>
		[Fact]
		public void AMissWithGoldLeadsToTheGroupChangeBattle() {
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path, (s, player) => Bet(s, player, new GameServer.Server.ProphecyBet { prediction_id = 3, answer_id = 1, amount = 100, ods = 3.0 }, 2))) {
				RegisterProphecyList();
				RegisterAnswer();
				GameSystem.scene_manager.NextScene((int)SceneName.ProphecyList);
				Assert.True(SceneKit.TapPopup(() => (GameSystem.scene_controller as Academy.Answer.AnswerController)?.TransClanCheck() == true));
				Assert.True(TapThroughAnswer(() => Engine.LoadedScene == SceneName.ArcanaBattle.ToString()));
				Assert.Contains("battle/start", server.requests);
				Assert.Equal(19, AppGameData.temporary.arcana_battle_container.battle_enemy.id);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>A past prophecy opens from the old list as a record: its odds come, no friend free-ride count is
		/// asked, and the correct answer's button shows its hit.</summary>
		[Fact]
		public void APastProphecyOpensWithItsCorrectAnswer() {
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path, (s, player) => Bet(s, player, new GameServer.Server.ProphecyBet { prediction_id = 1, answer_id = 2, amount = 30, ods = 1.6 }, 2))) {
				RegisterProphecyList();
				RegisterProphecy();
				OpenListDecliningTheResult();
				Rows<Academy.ProphecyList.ProphecyOldListButton>().Single().SendMessage("OnClick");
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Academy.Prophecy.ProphecyState>()?.mainState is Academy.Prophecy.ProphecyState.ListView
					&& Rows<Academy.Prophecy.AnswerButton>().Length == 3, 600));
				Assert.Contains("prediction/getOds", server.requests);
				Assert.DoesNotContain("prediction/friendAnsNum", server.requests);
				Assert.Equal(new[] { 1 }, Rows<Academy.Prophecy.AnswerButton>().Where(b => SceneKit.Get<GameObject>(b, "answer_hit_effect_").activeSelf)
					.Select(b => SceneKit.Get<int>(b, "answer_num_")));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Whether a prophecy still takes a prediction, and whether the one-left alarm shows: by the allowed
		/// count (from the data, else one for a special prophecy, else one per answer), the bets made (0 gold counts)
		/// and the once-only flag.</summary>
		[Theory]
		[InlineData(1, 0, 0, new[] { -1, -1, -1 }, true, false)]
		[InlineData(1, 2, 0, new[] { 5, -1, -1 }, true, true)]
		[InlineData(1, 2, 0, new[] { 5, 0, -1 }, false, false)]
		[InlineData(1, 0, 1, new[] { 0, -1, -1 }, false, false)]
		[InlineData(9, 0, 0, new[] { -1, -1, -1 }, true, false)]
		[InlineData(9, 0, 0, new[] { -1, 10, -1 }, false, false)]
		public void PredictionChoicesFollowTheAllowedCount(int category, int possible, int once, int[] bets, bool has_choices, bool alarm) {
			var data = new GameData.ProphecyData { category = category, prediction_possible_cnt = possible, onceAnswerFlag = once,
				detail_data = new GameData.ProphecyDetailData { prophecy_answer_data_list = bets.Select(b => new GameData.ProphecyAnswerData { bet_price = b }).ToList() } };
			Assert.Equal(has_choices, Academy.Prophecy.ProphecyUtil.HasAnswerChoices(data));
			Assert.Equal(alarm, Academy.Prophecy.ProphecyUtil.IsShowAlarmPossibleCnt(data));
		}

		static T[] Rows<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>(); }

		/// <summary>Opens the prophecy list: it first asks whether to see the result waiting (settled before the login), no.</summary>
		static void OpenListDecliningTheResult() {
			GameSystem.scene_manager.NextScene((int)SceneName.ProphecyList);
			Assert.True(SceneKit.Tap(() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() is Component popup ? SceneKit.Get<Component>(popup, "cancel_button_") : null,
				() => UnityEngine.Object.FindObjectOfType<ProphecyListState>()?.mainState is ProphecyListState.Wait));
		}

		static GameData.ProphecyData RowData(Component row) {
			return SceneKit.Get<GameData.ProphecyData>(row, "prophecy_data_");
		}

		/// <summary>Open prophecies come from the server with the special one on top and the rest newest first, a
		/// prophecy bet on shows its stamp and bet, and it is also waiting for its result; a settled one is in the
		/// old list.</summary>
		[Fact]
		public void ProphecyListShowsOpenWaitingAndOldProphecies() {
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path, (s, player) => {
				s.ProphecyUserOf(player).bets.Add(new GameServer.Server.ProphecyBet { prediction_id = 2, answer_id = 1, amount = 50, ods = 2.0 });
				Bet(s, player, new GameServer.Server.ProphecyBet { prediction_id = 1, answer_id = 2, amount = 30, ods = 1.6 }, 2);
			})) {
				RegisterProphecyList();
				OpenListDecliningTheResult();

				var open = AppGameData.temporary.current_prediction_prophecy_data_list;
				Assert.Equal(new[] { 3, 4, 2 }, open.Select(p => p.index));
				Assert.True(open[2].already_stamp);
				Assert.Equal(new[] { 50, -1 }, open[2].detail_data.prophecy_answer_data_list.Select(a => a.bet_price));
				Assert.Equal(10, open[2].hit_enemy_id);
				Assert.Equal(new[] { 2, 3, 4 }, Rows<ProphecyListButton>().Select(r => RowData(r).index).OrderBy(i => i));
				Assert.Equal(new[] { 2 }, Rows<Academy.ProphecyList.ProphecyWaitListButton>().Select(r => RowData(r).index));
				Assert.Equal(new[] { 1 }, Rows<Academy.ProphecyList.ProphecyOldListButton>().Select(r => RowData(r).index));
				Assert.All(NoProphecyTexts(), t => Assert.False(t.activeSelf));
				// Each page's scroll bar is set up to take drags: its foreground and background sprites get their listeners.
				Assert.All(SceneKit.Get<Array>(UnityEngine.Object.FindObjectOfType<ProphecyListManager>(), "prediction_params_").Cast<object>().Select(p => SceneKit.Get<UIProgressBar>(p, "progress_bar_")),
					bar => Assert.True(bar.thumb.GetComponent<UIEventListener>() != null && bar.backgroundWidget.GetComponent<UIEventListener>() != null));

				// The sort button turns to oldest first: the special one stays on top, the rows follow, the choice is kept.
				SceneKit.Get<Component>(UnityEngine.Object.FindObjectOfType<ProphecyListManager>(), "sort_button_").SendMessage("OnClick");
				Engine.Step();
				Assert.Equal(new[] { 3, 2, 4 }, AppGameData.temporary.current_prediction_prophecy_data_list.Select(p => p.index));
				Assert.Equal((int)ProphecyListController.SortType.ReleaseDateAsc, PlayerPrefs.GetInt(ProphecyListManager.SaveKeyProphecySort));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The list manager's "no prophecy" texts of the open, waiting and old pages.</summary>
		static GameObject[] NoProphecyTexts() {
			return SceneKit.Get<GameObject[]>(UnityEngine.Object.FindObjectOfType<ProphecyListManager>(), "non_prophecy_text_obj_");
		}

		/// <summary>With no prophecy open, waiting or past, the server says each list is empty and each page shows its
		/// "no prophecy" text.</summary>
		[Fact]
		public void EmptyPagesShowTheirNoProphecyText() {
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path)) {
				server.prophecies.Clear();
				RegisterProphecyList();
				GameSystem.scene_manager.NextScene((int)SceneName.ProphecyList);
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ProphecyListState>()?.mainState is ProphecyListState.Wait, 600));
				Assert.Empty(AppGameData.temporary.current_prediction_prophecy_data_list);
				Assert.All(NoProphecyTexts(), t => Assert.True(t.activeSelf));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>From the list, opens prophecy 1 (checking its odds) and taps its first answer, with the PP and gold
		/// login brought; returns the bet popup.</summary>
		static Academy.Prophecy.ProphecyPopup OpenAndTapTheFirstAnswer() {
			RegisterProphecyList();
			RegisterProphecy();
			GameSystem.scene_manager.NextScene((int)SceneName.ProphecyList);
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ProphecyListState>()?.mainState is ProphecyListState.Wait, 600));
			Rows<ProphecyListButton>().First(r => RowData(r).index == 1).SendMessage("OnClick");
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Academy.Prophecy.ProphecyState>()?.mainState is Academy.Prophecy.ProphecyState.ListView
				&& Rows<Academy.Prophecy.AnswerButton>().Length == 3, 600));
			Assert.Equal(new[] { 3.3, 1.6, 10.0 }, AppGameData.temporary.select_prophecy_data.detail_data.prophecy_answer_data_list.Select(a => a.odds_rate));

			var first = Rows<Academy.Prophecy.AnswerButton>().Single(b => SceneKit.Get<int>(b, "answer_num_") == 0);
			Assert.True(Engine.RunUntil(() => first.flag == 1 && !GameSystem.fade_controller.IsFade(), 300));
			first.SendMessage("OnClick");
			return UnityEngine.Object.FindObjectOfType<Academy.Prophecy.ProphecyPopup>();
		}

		/// <summary>Opens prophecy 1 and declares the maximum bet on its first answer (at level 1 at most 100): maximum,
		/// decide, declare; before the declaration, closing runs (the server settling it meanwhile).</summary>
		static void OpenAndDeclare(Action before_declaring = null) {
			var popup = OpenAndTapTheFirstAnswer();
			var gold = SceneKit.Get<Component>(popup, "popup_gold_");
			Assert.True(Engine.RunUntil(() => SceneKit.Get<Component>(gold, "bet_max_button_").gameObject.activeInHierarchy, 60));
			foreach (Component button in new[] { SceneKit.Get<Component>(gold, "bet_max_button_"), SceneKit.Get<Component>(gold, "ok_button_"), SceneKit.Get<Component>(SceneKit.Get<Component>(popup, "popup_button_"), "finish_button_") }) {
				Engine.Run(5);
				if (button.name == "finish_button") before_declaring?.Invoke();
				button.SendMessage("OnClick");
			}
		}

		/// <summary>Making a prophecy: the open prophecy shows the server's odds, the declared bet is recorded at the
		/// odds shown with its PP and gold spent and marked on the prophecy, the answer notice asked the first time is
		/// saved, and the prophecy's enemy is fought.</summary>
		[Fact]
		public void MakeAProphecy() {
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path)) {
				OpenAndDeclare();
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Academy.Prophecy.ProphecyState>().mainState is Academy.Prophecy.ProphecyState.End, 600));
				GameServer.Server.ProphecyBet bet = server.ProphecyUserOf(GameConfig.SessionID).bets.Single();
				Assert.Equal((1, 1, 100, 3.3), (bet.prediction_id, bet.answer_id, bet.amount, bet.ods));
				GameServer.Server.Player account = server.AccountOf(GameConfig.SessionID);
				Assert.Equal((account.max_pp - 10, 400), (account.pp, account.gold));
				var answered = AppGameData.temporary.select_prophecy_data;
				Assert.True(answered.already_stamp);
				Assert.Equal(new[] { 100, -1, -1 }, answered.detail_data.prophecy_answer_data_list.Select(a => a.bet_price));

				// Asked the first time, the player checks the answer notice and goes on: the notice setting is saved
				// and the prophecy's enemy is fought.
				var popup = UnityEngine.Object.FindObjectOfType<Academy.Prophecy.ProphecyPopup>();
				object push = SceneKit.Get<object>(popup, "push_state_param_");
				var check = SceneKit.Get<Component>(push, "push_button_");
				Assert.True(Engine.RunUntil(() => check.gameObject.activeInHierarchy, 300));
				Engine.Run(5);
				check.SendMessage("OnClick");
				SceneKit.Get<Component>(SceneKit.Get<Component>(popup, "popup_button_"), "next_button_").SendMessage("OnClick");
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == SceneName.ArcanaBattle.ToString(), 600));
				Assert.Contains("common/optionSave", server.requests);
				Assert.Equal((int)Academy.GlobalConstants.OpenAnswerPushNoticeFlag.kPositive, AppGameData.temporary.open_answer_push_notice_flag_);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Declaring with too little PP offers the PP recovery: its OK has the server recover the PP for amethyst
		/// (common/ppRecover), and the bet set on the drum's arrows (the hundreds up once) is declared with the new PP.</summary>
		[Fact]
		public void TooLittlePpIsRecoveredForAmethystAndTheBetIsDeclared() {
			// The player logs in with 5 PP and 150 amethyst.
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path, (_, player) => (player.pp, player.free_amethyst) = (5, 150))) {
				GameServer.Server.Player account = server.AccountOf(GameConfig.SessionID);
				var popup = OpenAndTapTheFirstAnswer();
				var gold = SceneKit.Get<Component>(popup, "popup_gold_");
				var hundreds = SceneKit.Get<Academy.UI.ButtonTemplate[]>(SceneKit.Get<Component>(gold, "drum_roll_"), "up_button_")[2];
				Assert.True(SceneKit.Tap(() => hundreds, () => SceneKit.Get<Academy.Prophecy.AnswerDrumRoll>(gold, "drum_roll_").GetDrumNum() == 100));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(gold, "ok_button_")));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(SceneKit.Get<Component>(popup, "popup_button_"), "finish_button_")));
				Assert.True(SceneKit.Tap(() => GameSystem.popup_manager.GetComponentsInChildren<Academy.Popup.PpPopup>().Select(p => SceneKit.Get<Academy.UI.ButtonTemplate>(p, "ok_button_")).FirstOrDefault(),
					() => server.requests.Contains("prediction/predict")), string.Join("\n", Engine.Log.TakeLast(20)));
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Academy.Prophecy.ProphecyState>().mainState is Academy.Prophecy.ProphecyState.End, 600));

				Assert.Equal(new[] { "common/ppRecover", "prediction/predict" }, server.requests.FindAll(r => r is "common/ppRecover" or "prediction/predict"));
				GameServer.Server.ProphecyBet bet = server.ProphecyUserOf(GameConfig.SessionID).bets.Single();
				Assert.Equal((1, 1, 100), (bet.prediction_id, bet.answer_id, bet.amount));
				Assert.Equal((5 + (int)Math.Ceiling((account.max_pp - 5) * 1.05) - 10, 150 - GameServer.Server.PpRecoveryCost, 400), (account.pp, account.free_amethyst, account.gold));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>A declaration the server refuses (the prophecy closed meanwhile) shows the error, and its popup
		/// cancels the answer: nothing is marked.</summary>
		[Fact]
		public void ARefusedDeclarationMarksNothing() {
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path)) {
				OpenAndDeclare(() => server.Settle(1, 2));
				var popup = UnityEngine.Object.FindObjectOfType<Academy.Prophecy.ProphecyPopup>();
				Assert.True(SceneKit.TapPopup(() => !popup.gameObject.activeSelf));
				Assert.Empty(server.ProphecyUserOf(GameConfig.SessionID).bets);
				var answer = AppGameData.temporary.select_prophecy_data;
				Assert.False(answer.already_stamp);
				Assert.All(answer.detail_data.prophecy_answer_data_list, a => Assert.Equal(-1, a.bet_price));
				Assert.IsType<Academy.Prophecy.ProphecyState.ListView>(UnityEngine.Object.FindObjectOfType<Academy.Prophecy.ProphecyState>().mainState);
				// The question's Line button logs the share (CS log 78) and opens Line's page with the question.
				string line = "Application.OpenURL: " + new Uri("https://sns.example/line?text=Prophecy 1: Will it rain tomorrow?").AbsoluteUri;
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(UnityEngine.Object.FindObjectOfType<Academy.Prophecy.ProphecyQuestion>(), "line_button_"),
					() => Engine.Log.Contains(line)), string.Join("\n", Engine.Log.TakeLast(20)));
				Assert.Contains(78, server.ShopUserOf(GameConfig.SessionID).cs_logs.Select(l => (int)l["csLogType"]));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Betting with a friend: the open prophecy runs the players' tweets on its time line; the first answer,
		/// which a friend bet on, lists that friend, and riding on them declares the friend's bet for a ticket, which
		/// the server records as a ride (no gold, no PP).</summary>
		[Fact]
		public void ABetRidesOnAFriendsAnswer() {
			// One ride ticket, which the server keeps and login brings.
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path, (_, player) => player.items[1] = 1)) {
				GameServer.Server.SocialPlayer friend = server.classmates[0];
				server.Social(new System.Text.Json.Nodes.JsonObject { ["sessionId"] = GameConfig.SessionID }).friends.Add(friend.friend_id);
				var popup = OpenAndTapTheFirstAnswer();
				Assert.Equal(new[] { "classmate1002:The sky says sun.", "classmate1001:Rain, I am sure of it." },
					SceneKit.Get<System.Collections.Generic.List<string>>(SceneKit.Get<Academy.UI.TimeLineScroll>(UnityEngine.Object.FindObjectOfType<Academy.Prophecy.ProphecyManager>(), "time_line_"), "text_data_"));

				var list = SceneKit.Get<Academy.Prophecy.ProphecyFriendList>(popup, "prophecy_friend_list_");
				Component row = null;
				Assert.True(Engine.RunUntil(() => (row = Rows<Academy.Prophecy.ProphecyFriend>().FirstOrDefault(r => r.transform.parent == SceneKit.Get<Transform>(list, "list_parent_trans_"))) != null, 60));
				Assert.Equal(friend.name, SceneKit.Get<UILabel>(SceneKit.Get<object>(row, "param_obj_"), "name_label_").text);
				// Their hit rate is their record's, as the friend list shows it.
				Assert.Equal(friend.hits * 100 / friend.results, SceneKit.Get<Academy.Common.SpriteNumber>(SceneKit.Get<object>(row, "param_obj_"), "all_hit_sprite_").GetNum());
				foreach (Component button in new[] { row, SceneKit.Get<Component>(list, "friend_select_button_"), SceneKit.Get<Component>(SceneKit.Get<Component>(popup, "popup_button_"), "finish_button_") }) {
					Engine.Run(10);
					SceneKit.Click(button);
				}
				Assert.True(Engine.RunUntil(() => server.requests.Contains("prediction/predict"), 300));
				GameServer.Server.ProphecyBet bet = server.ProphecyUserOf(GameConfig.SessionID).bets.Single();
				Assert.Equal((1, 1, 200, friend.user_id), (bet.prediction_id, bet.answer_id, bet.amount, bet.friend_id));
				GameServer.Server.Player account = server.AccountOf(GameConfig.SessionID);
				Assert.Equal((0, 500, account.max_pp), (account.items[1], account.gold, account.pp));
				// The friend's icon is one the CDN serves.
				Assert.DoesNotContain(Engine.Log, l => l.Contains("file not found"));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
