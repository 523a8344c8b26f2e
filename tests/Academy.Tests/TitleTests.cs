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
	}
}
