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
	
		/// <summary>Job 4: a new device (no user id) goes from Loading to the tutorial story; the character-making
		/// scene starts on the teacher's question and, once the made character is confirmed (its end popup enters
		/// FadeOutState), signs in again and creates the account, loads the options, registers the push id and starts
		/// the tutorial story.</summary>
		[Fact]
		public void CharacterMakingCreatesTheAccountAndStartsTheTutorialStory() {
			using (GameServer.Server server = TitleScene.BootToTitle(folder_.path)) {
				TitleScene.StartToLoading();
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Story", Host.WaitFrames));
				Assert.True(Story.StoryManager.is_prologue);
				Assert.Null(GameConfig.UserID);

				GameSystem.scene_manager.NextScene((int)Common.SceneName.CharacterMakeing);
				CharacterMakeing.CharacterMakeingState maker = null;
				Assert.True(Engine.RunUntil(() => (maker = UnityEngine.Object.FindObjectOfType<CharacterMakeing.CharacterMakeingState>())?.mainState is CharacterMakeing.CharacterMakeingState.TeacherQuestionState, Host.WaitFrames));
				var controller = (CharacterMakeing.CharacterMakeingController)GameSystem.scene_controller;
				controller.character_makeing_data.user_name_ = "Sara";
				GameConfig.ObjectId = "push-1";
				maker.SetState<CharacterMakeing.CharacterMakeingState.FadeOutState>();

				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Story", Host.WaitFrames));
				GameServer.Server.Player player = server.players[GameConfig.UUID];
				Assert.Equal(player.user_id.ToString(), GameConfig.UserID);
				Assert.Equal(("Sara", 2, 10200000, 10300000), (player.name, player.sex, player.hair_id, player.face_id));
				Assert.Equal("push-1", player.ncmb_id);
				Assert.Equal("Sara", GameSystem.user.parameter.user_name);
				Assert.True(Story.StoryManager.is_prologue);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
