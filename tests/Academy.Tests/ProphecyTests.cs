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
				Engine.Prefab(manager);
				ProphecyScene.Set(go.GetComponent<ProphecyListController>(), "prophecy_list_manager_prefab_", manager.transform);
				ProphecyScene.Set(go.GetComponent<ProphecyListController>(), "material_prophecy_list", new Material((Shader)null));
				GameObject cs_log = ProphecyScene.Blank("CsLog", go.transform, typeof(Academy.CsLog.CsLogController), typeof(Academy.CsLog.CsLogState));
				ProphecyScene.Set(go.GetComponent<ProphecyListController>(), "cs_log_controller_", cs_log.GetComponent<Academy.CsLog.CsLogController>());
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
	}
}
