using System;
using System.IO;
using Academy.Title;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>Jobs 2-5: the title (start, data menu, resource download), login and master-data load, new account
	/// and character making, tutorials.</summary>
	[Collection("Engine")]
	public sealed class TitleTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			Engine.Reset();
			// The addresses login/getUrl gave point at this test's server: back to those the code starts with.
			GameConfig.SetConnectServer(string.Empty, string.Empty, 1);
			folder_.Dispose();
		}

		static TitleState Title() { return UnityEngine.Object.FindObjectOfType<TitleState>(); }

		[Fact]
		public void TitleStartSignsInDownloadsTheResourcesAndGoesToLoading() {
			using (GameServer.Server server = TitleScene.BootToTitle(folder_.path)) {
				Assert.IsType<TitleState.MainState>(Title().mainState);
				Assert.True(Host.Tap("title_button"));
				Assert.True(Engine.RunUntil(() => GameConfig.game_config_data.resVer == 1 && GameObject.Find("touch_icon") != null, Host.WaitFrames));
				Assert.IsType<TitleState.DownloadState>(Title().mainState);
				Assert.Equal("session-1", GameConfig.SessionID);
				Assert.Equal(GameServer.Server.SharedSecurityKey, GameConfig.SharedSecurityKey);
				Assert.True(File.Exists(Path.Combine(folder_.path, "ArcanaData")));

				Engine.TapScreen();
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Loading", Host.WaitFrames));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	
		[Fact]
		public void LoadingReadsTheMasterDataLogsInAndGoesHome() {
			using (GameServer.Server server = TitleScene.BootToTitle(folder_.path)) {
				GameServer.Server.Player player = server.CreatePlayer(GameConfig.UUID);
				player.name = "Sara";
				player.stories_read.Add((1, 1));
				GameConfig.SetUserID(player.user_id.ToString());
				GameConfig.SaveGameData();

				TitleScene.StartToLoading();
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", Host.WaitFrames));
				Assert.True(GameSystem.instance.is_login);
				Assert.Equal("Sara", GameSystem.user.parameter.user_name);
				Assert.Equal(12, AppGameData.temporary.user_data_table[1].max_pp);
				Assert.Equal(new[] { "login/user", "common/optionLoad", "tutorial/finished", "story/info" },
					server.requests.FindAll(r => r is "login/user" or "common/optionLoad" or "tutorial/finished" or "story/info"));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
