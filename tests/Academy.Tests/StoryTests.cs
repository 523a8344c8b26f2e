using System;
using System.IO;
using Academy.Common;
using Academy.Story;
using Academy.Story.BaseClass;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>Story reading: the story scene fetches the chapter list, starts the Lua story state from LuaRoot,
	/// downloads the part's list and script from the CDN, plays the script to its end and reports the read.</summary>
	[Collection("Engine")]
	public sealed class StoryTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			Engine.Reset();
			GameConfig.SetConnectServer("", "", 1);
			GameConfig.SetSharedSecurityKey(null);
			Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", null);
			AppGameData.temporary.story_chapter_info_list_.Clear();
			folder_.Dispose();
		}

		/// <summary>Boots to the first launch's game data (addresses, resource key) and sets the story key list as
		/// the loading scene leaves it.</summary>
		GameServer.Server Start() {
			GameServer.Server server = Host.Boot(folder_.path);
			Engine.Run(60);
			Assert.True(Host.Tap("button_yes"));
			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Title", Host.WaitFrames));
			GameConfig.SetSharedSecurityKey(GameServer.Server.SharedSecurityKey);	// as the title's native/session leaves it
			StoryManagerBase.SetKeyList(File.ReadAllText(Path.Combine(server.cdn_root, "story_key")));
			StoryScene.WriteLuaRoot(folder_.path);
			Engine.RegisterScene(SceneName.Story.ToString(), StoryScene.BuildStory);
			return server;
		}

		[Fact]
		public void StoryPlaysToItsEndAndReportsTheRead() {
			using (GameServer.Server server = Start()) {
				StoryManager.SetStoryNumber(1, 1);
				GameSystem.scene_manager.NextScene((int)SceneName.Story);
				// The script asks a question; the second answer is tapped once the menu is open.
				Assert.True(Engine.RunUntil(() => AdvLuaController.GetInstance()?.is_playing == true
					&& AdvLuaController.GetInstance().choice_controller.is_busy
					&& GameObject.Find("choice_1").GetComponent<StoryButtonTemplate>().flag == 1, 3000));
				Assert.DoesNotContain("story/readEnd", server.requests);
				Assert.True(Host.Tap("choice_1"));
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == SceneName.BookShelf.ToString(), 3000));

				Assert.Contains("story/info", server.requests);
				Assert.Contains(1, server.read_parts);
				Assert.True(File.Exists(Path.Combine(folder_.path, "story", "event", "01", "story_event_01_01.lua")));
				Assert.Equal(new[] { 1 }, StoryExternalData.Instance.data.selectList);
				Assert.Equal(new[] { 1, 2 }, AppGameData.temporary.open_character_introduce_temp_list_);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
