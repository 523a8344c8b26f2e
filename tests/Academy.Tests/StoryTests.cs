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
			folder_.Dispose();
		}

		/// <summary>Logs in (SceneKit.Login: the texts, sound tables, texture list and story key list come with the download
		/// and login; before sets the account first) with the story group's scenes registered.</summary>
		GameServer.Server Start(Action<GameServer.Server, GameServer.Server.Player> before = null) {
			return SceneKit.Login(folder_.path, (server, player) => {
				Engine.RegisterScene(SceneName.Story.ToString(), StoryScene.BuildStory);
				Engine.RegisterScene(SceneName.Introduce.ToString(), StoryScene.BuildIntroduce);
				Engine.RegisterScene(SceneName.BookShelf.ToString(), StoryScene.BuildBookShelf);
				before?.Invoke(server, player);
			});
		}

		/// <summary>The prologue (chapter 1's first part) plays to its end and its read is reported; only the first read of
		/// a chapter's last part, from the shelf, names and pays the chapter's reward, a read of it again is announced and pays
		/// nothing.</summary>
		[Fact]
		public void StoryPlaysToItsEndAndReportsTheRead() {
			// The account has not read the first tutorial story: login goes on to it, the prologue. It has read chapter 1's
			// second part, so the last part is open.
			using (GameServer.Server server = Start((_, player) => { player.stories_read.Clear(); player.stories_read.Add((1, 2)); })) {
				Assert.True(StoryManager.is_prologue);
				// The script asks a question; the second answer is tapped once the menu is open.
				Assert.True(Engine.RunUntil(ChoiceOpen, 3000));
				Assert.DoesNotContain("story/readEnd", server.requests);
				Assert.True(Host.Tap("choice_1"));
				// The prologue ends at home.
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == SceneName.MyRoom.ToString(), 3000));

				Assert.Contains((1, 1), server.PlayerOf(GameConfig.SessionID).stories_read);
				Assert.True(File.Exists(Path.Combine(folder_.path, "story", "event", "01", "story_event_01_01.lua")));
				Assert.Equal(new[] { 1 }, StoryExternalData.Instance.data.selectList);
				Assert.Equal(new[] { 1, 2 }, AppGameData.temporary.open_character_introduce_temp_list_);
				// The shelf (the launcher's story button) names no reward for the first part: it announces the characters the
				// read part opened, one popup each, and unlocks them with the second part's.
				GameSystem.scene_manager.NextScene((int)SceneName.BookShelf);
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() != null, Host.WaitFrames));
				Assert.EndsWith("can now be introduced.", SceneKit.PopupText());
				Assert.True(SceneKit.TapPopup(() => AppGameData.temporary.open_character_introduce_temp_list_.Count == 0
					&& !GameSystem.popup_manager.PopupIsActive() && UnityEngine.Object.FindObjectOfType<BookShelf.BookObject>() != null));
				Assert.Equal(new[] { 1, 2, 3 }, AppGameData.temporary.open_character_introduce_list_);
				BookShelf.BookShelfObject shelf = Array.Find(UnityEngine.Object.FindObjectsOfType<BookShelf.BookShelfObject>(), s => s.bool_shelf_data.chapterDisp == 1);
				Assert.Equal(("Chapter 1", "The Fool Sets Out", "Bonus: Gold", "100こ"), (SceneKit.Get<UILabel>(shelf, "chapter_label_").text, SceneKit.Get<UILabel>(shelf, "title_label_").text,
					SceneKit.Get<UILabel>(shelf, "bonus_label_").text, SceneKit.Get<UILabel>(shelf, "quantity_label_").text));
				// The last part read from the shelf: back on it, the chapter's reward, the bonus its shelf shows, is named; read
				// again, the chapter is announced read again.
				foreach (string said in new[] { "Chapter 1 \"The Fool Sets Out\" read. Reward: Gold ×100", "Chapter 1 \"The Fool Sets Out\" read again." }) {
					TapBook(1, 3);
					Assert.True(Engine.RunUntil(() => Engine.LoadedScene == SceneName.BookShelf.ToString() && UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() != null, 3000));
					Assert.Equal(said, SceneKit.PopupText());
					Assert.True(SceneKit.TapPopup(() => !GameSystem.popup_manager.PopupIsActive()));
				}
				// The present box pays it once: taking all shows it beside the welcome presents.
				Academy.Other.PresentBox box = RoomScene.OpenPresentBox(server, folder_.path);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.ButtonTemplate>(box, "all_get_button_"), () => SceneKit.Get<GameObject>(box, "pop_obj_").activeSelf));
				Assert.Equal("Amethyst ×50\nGold ×1000\nGold ×100\nTicket×1\n", SceneKit.Get<UILabel>(box, "pop_get_item_").text);
				Assert.Equal(500 + 1000 + 100, GameSystem.user.item_data.money);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	

		/// <summary>Character introductions, from the bookshelf's tutorial page: the category's line-up and background
		/// come from the CDN, the visit is reported as a read of the category's story (id category + 10 in chapter id 1,
		/// the tutorial book), a tapped character that the read parts unlocked plays its introduction, reported to the
		/// CS log, and the return button goes back to the bookshelf.</summary>
		[Fact]
		public void IntroductionsOpenByTappingTheUnlockedCharacters() {
			using (GameServer.Server server = Start()) {
				GameSystem.scene_manager.NextScene((int)SceneName.BookShelf);
				BookShelf.BookShelfState shelf = null;
				Assert.True(Engine.RunUntil(() => (shelf = UnityEngine.Object.FindObjectOfType<BookShelf.BookShelfState>()) != null, Host.WaitFrames));
				var tutorial_page = SceneKit.Get<Academy.UI.DecisionButton>(shelf, "tutorial_page_button");
				Assert.True(SceneKit.Tap(() => tutorial_page, () => Array.Exists(UnityEngine.Object.FindObjectsOfType<BookShelf.BookObject>(), b => b.data.is_introduce)));
				BookShelf.BookObject book = Array.Find(UnityEngine.Object.FindObjectsOfType<BookShelf.BookObject>(), b => b.data.adv_id == 11);
				Introduce.IntroduceSceneController scene = null;
				// Ready once the visit is reported and the line-up can be tapped.
				Assert.True(SceneKit.Tap(() => book.GetComponent<Academy.UI.DecisionButton>(), () => server.PlayerOf(GameConfig.SessionID).stories_read.Contains((0, 11))
					&& (scene = UnityEngine.Object.FindObjectOfType<Introduce.IntroduceSceneController>())?.scroll.gameObject.activeSelf == true));
				Assert.False(scene.background.is_loading);

				foreach (AdvCharacter chara in scene.introduce_manager.character_list) {
					Vector3 centre = chara.transform.parent.TransformPoint(chara.transform.localPosition + new Vector3(0f, 500f, 0f));
					Engine.TapScreen(scene.main_camera.WorldToScreenPoint(centre));
					SceneKit.Click(scene.scroll);
					string lua = "story/introduce/" + chara.name + ".lua";
					Assert.True(Engine.RunUntil(() => AdvLuaController.GetInstance().playing_lua_path == lua, Host.WaitFrames));
					Assert.True(Engine.RunUntil(() => scene.scroll.gameObject.activeSelf, 3000));
				}
				Assert.Equal(new[] { "player_male", "rin" }, scene.introduce_manager.character_list.ConvertAll(c => c.name));
				Assert.Equal(new[] { 1, 2 }, server.ShopUserOf(GameConfig.SessionID).cs_logs.ConvertAll(log => (int)log["param"]));

				SceneKit.Click(scene.return_button);
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == SceneName.BookShelf.ToString(), Host.WaitFrames));
				Engine.Run(5);	// the introductions' objects go
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Leaving a story part way saves a bookmark (chapter, part, text reached); reopening it from the shelf's
		/// bookmarked book to resume skips the text already read, then plays on to the end, and the bookmark is used up.</summary>
		[Fact]
		public void ReturningMidStoryBookmarksItAndResumingSkipsToThere() {
			using (GameServer.Server server = Start()) {
				GameSystem.scene_manager.NextScene((int)SceneName.BookShelf);
				TapBook(1, 1);
				Assert.True(Engine.RunUntil(ChoiceOpen, 3000));
				StoryButtonTemplate back = UnityEngine.Object.FindObjectOfType<StoryController>().return_button;
				Assert.True(Engine.RunUntil(() => back.flag == 1, Host.WaitFrames));
				SceneKit.Click(back);
				// The interruption dialog is the start's own popup; its OK button is tapped through it (the name
				// "ok_button" is also the major arcana alert's).
				Assert.True(SceneKit.TapPopup(() => Engine.LoadedScene == SceneName.BookShelf.ToString()));
				StoryExternalData.Instance.Load(true);
				Data saved = StoryExternalData.Instance.data;
				Assert.Equal((1, 1, 1, false), (saved.chapter, saved.part, saved.currentReadIndex, saved.battleMode));

				// On the shelf a locked book says so; the bookmarked book asks whether to go on from the bookmark: OK.
				BookShelf.BookObject locked = null;
				Assert.True(Engine.RunUntil(() => (locked = Array.Find(UnityEngine.Object.FindObjectsOfType<BookShelf.BookObject>(), b => b.data.book_category == (int)BookShelf.BookCategory.ADV_LOCK)) != null, Host.WaitFrames));
				Assert.True(SceneKit.Tap(() => locked.GetComponent<Academy.UI.DecisionButton>(), () => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() != null));
				Assert.Equal("This part is locked.", SceneKit.PopupText());
				Assert.True(SceneKit.TapPopup(() => !GameSystem.popup_manager.PopupIsActive()));
				TapBook(1, 1);
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() != null, Host.WaitFrames));
				Assert.Equal("Go on from your bookmark?", SceneKit.PopupText());
				Assert.True(SceneKit.TapPopup(() => Engine.LoadedScene == SceneName.Story.ToString()));
				Assert.True(Engine.RunUntil(() => AdvLuaController.GetInstance()?.is_continue_skipping == true, 3000));
				Assert.True(Engine.RunUntil(ChoiceOpen, 3000));
				Assert.True(Host.Tap("choice_0"));
				// The account's next part is open: the story offers it; no goes to the shelf.
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() != null, Host.WaitFrames));
				Assert.Equal("Read the next part now?", SceneKit.PopupText());
				Assert.True(SceneKit.Tap(() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() is Component offer ? SceneKit.Get<Component>(offer, "cancel_button_") : null,
					() => Engine.LoadedScene == SceneName.BookShelf.ToString()));
				Assert.Contains((1, 1), server.PlayerOf(GameConfig.SessionID).stories_read);
				StoryExternalData.Instance.Load(true);
				Assert.Equal(-1, StoryExternalData.Instance.data.chapter);
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<SceneAtlasManager>().is_complete, 3000));	// the shelf's atlases load
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>A written answer: the script opens the input, what the player types is sent with the question
		/// (story/answer), the server judges it by the question's answer, and its verdict reaches the script, which
		/// takes its right or wrong branch, and is kept with the story's save data.</summary>
		[Theory]
		[InlineData("The Fool", true, "The Fool, well answered.")]
		[InlineData("The Tower", false, "Think about it again.")]
		public void WrittenAnswerIsJudgedByTheServerAndTheScriptTakesItsBranch(string typed, bool right, string said) {
			using (GameServer.Server server = Start()) {
				GameSystem.scene_manager.NextScene((int)SceneName.BookShelf);
				TapBook(1, 2);
				StoryTextInput input = null;
				Assert.True(Engine.RunUntil(() => AdvLuaController.GetInstance()?.is_playing == true
					&& (input = UnityEngine.Object.FindObjectOfType<StoryTextInput>()).is_busy, 3000));
				var keyboard = SceneKit.Get<TouchScreenKeyboard>(SceneKit.Get<object>(input, "keyboard_"), "keyboard_");
				keyboard.text = typed;
				keyboard.active = false;
				var decide = SceneKit.Get<Academy.UI.DecisionButton>(input, "decision_button_");
				Assert.True(Engine.RunUntil(() => decide.gameObject.activeInHierarchy, Host.WaitFrames));
				SceneKit.Click(decide);
				// A line of the text window shows what the script's branch says (its first words).
				var lines = SceneKit.Get<System.Collections.Generic.List<TextWindowLine>>(UnityEngine.Object.FindObjectOfType<TextWindow>(), "lines_");
				Assert.True(Engine.RunUntil(() => lines.Exists(l => l.text.Length >= 8 && said.StartsWith(l.text)), 3000));
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == SceneName.BookShelf.ToString(), 3000));

				Assert.Contains("story/answer", server.requests);
				Assert.Contains((1, 2), server.PlayerOf(GameConfig.SessionID).stories_read);
				InputText kept = Assert.Single(StoryExternalData.Instance.data.inputList);
				Assert.Equal((right, typed), (kept.sucsess, kept.text));
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<SceneAtlasManager>().is_complete, 3000));	// the shelf's atlases load
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The bookshelf marks the last part of a chapter as its last book, finding the chapter by its id in
		/// the chapter list (the tutorial book comes first, so an id is not a position).</summary>
		[Fact]
		public void BookOfAChaptersLastPartIsMarkedLast() {
			using (GameServer.Server server = Start()) {
				GameSystem.scene_manager.NextScene((int)SceneName.BookShelf);
				BookShelf.BookObject[] books = null;
				Assert.True(Engine.RunUntil(() => (books = Array.FindAll(UnityEngine.Object.FindObjectsOfType<BookShelf.BookObject>(), b => b.chapter_disp == 1)).Length > 1, Host.WaitFrames));
				API.Chapter chapter = AppGameData.temporary.story_chapter_info_list_.Find(c => c.chapterDisp == 1);
				Assert.Equal(chapter.storys.Count, books.Length);
				foreach (BookShelf.BookObject book in books)
					Assert.Equal(book.data.adv_id == chapter.storys[chapter.storys.Count - 1].id, SceneKit.Get<UISprite>(book, "last_book_").gameObject.activeSelf);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Taps the shelf's book of a chapter's part once the shelf takes taps.</summary>
		static void TapBook(int chapter, int part) {
			Assert.True(SceneKit.Tap(() => Array.Find(UnityEngine.Object.FindObjectsOfType<BookShelf.BookObject>(), b => b.chapter_disp == chapter && b.data.adv_id == part)?.GetComponent<Academy.UI.DecisionButton>()));
		}

		/// <summary>The story's question is open: the script is playing and waits on the menu, whose buttons can be
		/// tapped.</summary>
		internal static bool ChoiceOpen() {
			return AdvLuaController.GetInstance()?.is_playing == true && AdvLuaController.GetInstance().choice_controller.is_busy
				&& GameObject.Find("choice_1").GetComponent<StoryButtonTemplate>().flag == 1;
		}
	}
}
