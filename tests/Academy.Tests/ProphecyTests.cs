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

		/// <summary>The ProphecyList scene: controller and state machine, the list manager prefab with its three pages
		/// and the row prefabs of each page.</summary>
		static void RegisterProphecyList() {
			ProphecyScene.Register(SceneName.ProphecyList, typeof(ProphecyListController), typeof(ProphecyListState), go => {
				GameObject manager = ProphecyScene.Prefab("ProphecyListManager", typeof(ProphecyListManager));
				var m = manager.GetComponent<ProphecyListManager>();
				ProphecyScene.Set(m, "prediction_obj_list_", Enumerable.Range(0, 3).Select(i => ProphecyScene.Blank("page" + i, manager.transform)).ToArray());
				ProphecyScene.Set(m, "non_prophecy_text_obj_", Enumerable.Range(0, 3).Select(i => ProphecyScene.Blank("non_prophecy" + i, manager.transform)).ToArray());
				ProphecyScene.Set(m, "prophecy_object_prefab_", ProphecyScene.Prefab("ProphecyListButton", typeof(ProphecyListButton)).transform);
				ProphecyScene.Set(m, "prophecy_wait_obj_prefab_", ProphecyScene.Prefab("ProphecyWaitListButton", typeof(ProphecyWaitListButton)).transform);
				ProphecyScene.Set(m, "prophecy_old_obj_prefab_", ProphecyScene.Prefab("ProphecyOldListButton", typeof(ProphecyOldListButton)).transform);
				ProphecyScene.Set(m, "scrolll_bar_prefab_", ProphecyScene.Prefab("ScrollBar", typeof(UIProgressBar)).transform);
				ProphecyScene.Elements(m, "prediction_params_", 3, manager.transform);
				ProphecyScene.Set(m, "page_num_list_", ProphecyScene.PageNumList(manager.transform));
				ProphecyScene.Fill(m, manager.transform);
				ProphecyScene.Ready(manager);
				Engine.Prefab(manager);
				ProphecyScene.Set(go.GetComponent<ProphecyListController>(), "prophecy_list_manager_prefab_", manager.transform);
				ProphecyScene.Set(go.GetComponent<ProphecyListController>(), "material_prophecy_list", new Material((Shader)null));
				GameObject cs_log = ProphecyScene.Blank("CsLog", go.transform, typeof(Academy.CsLog.CsLogController), typeof(Academy.CsLog.CsLogState));
				ProphecyScene.Set(go.GetComponent<ProphecyListController>(), "cs_log_controller_", cs_log.GetComponent<Academy.CsLog.CsLogController>());
			});
		}

		/// <summary>The Prophecy scene: controller and state machine, the manager prefab with the prefabs it pools
		/// (answer buttons, question panel, bet popup, time line, amethyst and special popups).</summary>
		static void RegisterProphecy() {
			ProphecyScene.Register(SceneName.Prophecy, typeof(Academy.Prophecy.ProphecyController), typeof(Academy.Prophecy.ProphecyState), go => {
				GameObject manager = ProphecyScene.Blank("ProphecyManager", null, typeof(UIGrid), typeof(Academy.Prophecy.ProphecyManager));
				var m = manager.GetComponent<Academy.Prophecy.ProphecyManager>();
				ProphecyScene.Set(m, "answer_button_object_", ProphecyScene.Prefab("AnswerButton", typeof(Academy.Prophecy.AnswerButton)));
				ProphecyScene.Set(m, "prophecy_panel_object_", ProphecyScene.Prefab("ProphecyQuestion", typeof(Academy.Prophecy.ProphecyQuestion)));
				ProphecyScene.Set(m, "answer_popup_object_", ProphecyScene.Prefab("ProphecyPopup", typeof(Academy.Prophecy.ProphecyPopup)));
				ProphecyScene.Set(m, "timeline_object_", ProphecyScene.Prefab("TimeLine", typeof(Academy.UI.TimeLineScroll)));
				ProphecyScene.Set(m, "special_pop_trans_", ProphecyScene.Prefab("SpecialPopup", typeof(Academy.Prophecy.ProphecySpecialPopup)).transform);
				ProphecyScene.Fill(m, manager.transform);
				ProphecyScene.Ready(manager);
				Engine.Prefab(manager);
				var c = go.GetComponent<Academy.Prophecy.ProphecyController>();
				ProphecyScene.Set(c, "prophecy_manager_object_", manager);
				foreach (string material in new[] { "material_prophecy_list", "material_prophecy", "material_arcana_book", "material_myroom" })
					ProphecyScene.Set(c, material, new Material((Shader)null));
				// The answer effects come from asset bundles (art): blank prefabs, already loaded.
				var effects = ProphecyScene.Blank("effect_manager", go.transform, typeof(Academy.Prophecy.ProphecyEffectManager)).GetComponent<Academy.Prophecy.ProphecyEffectManager>();
				var table = (System.Collections.Hashtable)typeof(Academy.Prophecy.ProphecyEffectManager).GetField("effect_table", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(effects);
				foreach (string effect in new[] { "ef_answer_flameflash", "ef_answer_flash", "ef_answer_prophecy_00", "ef_answer_prophecy_01" })
					table[effect] = ProphecyScene.Prefab(effect).transform;
				ProphecyScene.Set(c, "effect_manager_", effects);
			});
		}

		static T[] Rows<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>(); }

		static GameData.ProphecyData RowData(Component row) {
			return (GameData.ProphecyData)row.GetType().GetField("prophecy_data_", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(row);
		}

		/// <summary>Open prophecies come from the server with the special one on top and the rest newest first, a
		/// prophecy bet on shows its stamp and bet, and it is also waiting for its result; a settled one is in the
		/// old list.</summary>
		[Fact]
		public void ProphecyListShowsOpenWaitingAndOldProphecies() {
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path)) {
				GameServer.Server.ProphecyUser user = server.ProphecyUserOf(GameConfig.SessionID);
				user.bets.Add(new GameServer.Server.ProphecyBet { prediction_id = 2, answer_id = 1, amount = 50, ods = 2.0 });
				user.bets.Add(new GameServer.Server.ProphecyBet { prediction_id = 1, answer_id = 2, amount = 30, ods = 1.6 });
				server.Settle(1, 2);
				RegisterProphecyList();
				GameSystem.scene_manager.NextScene((int)SceneName.ProphecyList);
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ProphecyListState>()?.mainState is ProphecyListState.ProphecyListDailyPrintState, 600));

				var open = AppGameData.temporary.current_prediction_prophecy_data_list;
				Assert.Equal(new[] { 3, 2 }, open.Select(p => p.index));
				Assert.True(open[1].already_stamp);
				Assert.Equal(new[] { 50, -1 }, open[1].detail_data.prophecy_answer_data_list.Select(a => a.bet_price));
				Assert.Equal(101 + 1, open[1].hit_enemy_id);
				Assert.Equal(new[] { 3, 2 }, Rows<ProphecyListButton>().Select(r => RowData(r).index).OrderByDescending(i => i));
				Assert.Equal(new[] { 2 }, Rows<Academy.ProphecyList.ProphecyWaitListButton>().Select(r => RowData(r).index));
				Assert.Equal(new[] { 1 }, Rows<Academy.ProphecyList.ProphecyOldListButton>().Select(r => RowData(r).index));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Tapping an open prophecy opens it with the server's odds on its answers, one answer button
		/// each.</summary>
		[Fact]
		public void MakeAProphecy() {
			using (GameServer.Server server = ProphecyScene.Boot(folder_.path)) {
				RegisterProphecyList();
				RegisterProphecy();
				GameSystem.scene_manager.NextScene((int)SceneName.ProphecyList);
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ProphecyListState>()?.mainState is ProphecyListState.ProphecyListDailyPrintState, 600));
				ProphecyListButton row = Rows<ProphecyListButton>().First(r => RowData(r).index == 1);
				row.SendMessage("OnClick");
				bool ok = Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Academy.Prophecy.ProphecyState>()?.mainState is Academy.Prophecy.ProphecyState.ListView
					&& Rows<Academy.Prophecy.AnswerButton>().Length == 3, 600);
				foreach (var st in UnityEngine.Object.FindObjectsOfType<Academy.CsLog.CsLogState>()) { string path = st.name; for (Transform t = st.transform.parent; t != null; t = t.parent) path = t.name + "/" + path; Engine.Log.Add("CSLOG " + path + " " + (st.GetComponent<Academy.CsLog.CsLogController>() != null)); }
				System.IO.File.WriteAllLines("/tmp/prophecy.log", Engine.Log);
				Assert.True(ok);
				Assert.Equal(new[] { 3.3, 1.6, 10.0 }, AppGameData.temporary.select_prophecy_data.detail_data.prophecy_answer_data_list.Select(a => a.odds_rate));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
