using System;
using System.Linq;
using Academy.Arcana;
using Academy.ArcanaBattle;
using Academy.GameData;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The Battle group's jobs: the arcana battle (simulation, server stacks, resume, start, deck,
	/// end), reserved battles and the arcana book.</summary>
	[Collection("Engine")]
	public sealed class BattleTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();
		GameServer.Server server_;

		public void Dispose() {
			server_?.Dispose();
			Engine.Reset();
			folder_.Dispose();
		}

		void Boot() {
			server_ = Host.Boot(folder_.path);
			Engine.Run(60);
		}

		[Fact]
		public void SimulationPlaysTheTurnsWithTheLuaRulesUntilTheEnemyFalls() {
			Boot();
			ArcanaBattleController controller = BattleScene.Controller();
			BattleScene.Master(new[] { 900, 100, 10, 5, 1 }, new[] { 1, 50, 30, 0, 10 }, new[] { 2, 50, 30, 0, 9 });
			BattleScene.Container((int)BattleType.Minor, GameSystem.arcana_manager.GetEnemyArcanaData(900),
				GameSystem.arcana_manager.CreateArcanaData(1), GameSystem.arcana_manager.CreateArcanaData(2));

			controller.simulater.Initialize();
			controller.simulater.SimulateStart();
			BattleTurnStack turn = controller.simulater.GetNextTurnData();

			// Each ally's plain attack does power less the enemy's defence (the chunk's GetSkillDamage), 25 a hit; a
			// critical hit skips the defence, 30.
			var hits = turn.action_stack.Where(a => a.id < 4).SelectMany(a => a.skills).SelectMany(s => s.actions).SelectMany(x => x.reactions).Where(r => r.id == 4).ToList();
			Assert.Equal(2, hits.Count);
			Assert.All(hits, r => Assert.Equal(r.is_critical ? 30 : 25, r.fix_damage));
			Assert.Equal(100 - hits.Sum(r => r.fix_damage), turn.param_stack[4].current_hp);
			Assert.Equal(100, controller.simulater.GetVictoryPercentage());
		}
	}
}
