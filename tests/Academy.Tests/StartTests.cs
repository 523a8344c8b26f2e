using System;
using System.IO;
using Academy.Boot;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The start (host/): scene 0 on a first launch reaches the terms, and their yes button saves the game
	/// data and moves on to the next scene.</summary>
	[Collection("Engine")]
	public sealed class StartTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			Engine.Reset();
			folder_.Dispose();
		}

		[Fact]
		public void FirstLaunchShowsTheTermsAndYesSavesGameDataAndLeavesBoot() {
			using (GameServer.Server server = Host.Boot(folder_.path)) {
				Engine.Run(60);
				Assert.NotNull(GameSystem.instance);
				Assert.NotNull(GameSystem.scene_manager);
				Assert.Contains("login/getUrl", server.requests);
				Assert.IsType<BootState.UseRuleState>(UnityEngine.Object.FindObjectOfType<BootState>().mainState);
				Assert.NotNull(GameObject.Find("ues_rule"));
				Assert.False(File.Exists(Path.Combine(folder_.path, "game_data")));

				Assert.True(Host.Tap("button_yes"));
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Title", Host.WaitFrames));
				Assert.True(File.Exists(Path.Combine(folder_.path, "game_data")));
				Assert.DoesNotContain(GameConfig.UUID, File.ReadAllText(Path.Combine(folder_.path, "game_data")));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
