using System;
using System.IO;
using System.Linq;
using Academy.Title;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The title (start, data menu, resource download), login and master-data load, new account
	/// and character making, tutorials.</summary>
	[Collection("Engine")]
	public sealed class TitleTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			Engine.Reset();
			folder_.Dispose();
		}

		static TitleState Title() { return UnityEngine.Object.FindObjectOfType<TitleState>(); }

		/// <summary>Takes the title's start (the resources downloaded) and comes back to the title.</summary>
		static void DownloadAndBackToTitle() {
			TitleScene.StartToLoading();
			GameSystem.scene_manager.NextScene((int)Common.SceneName.Title);
			Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Title" && Title()?.mainState is TitleState.MainState && !GameSystem.fade_controller.IsFade(), Host.WaitFrames));
		}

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
				Assert.True(Engine.RunUntil(TitleScene.Loaded, Host.WaitFrames));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	
		/// <summary>Loading reads the master data, logs in (login/user, push id, options, finished tutorials,
		/// story info) an account past the first levels with its profile and wallet, and goes home once the first
		/// tutorial story is read, else to that story.</summary>
		[Theory]
		[InlineData(true, "MyRoom")]
		[InlineData(false, "Story")]
		public void LoadingReadsTheMasterDataAndLogsIn(bool first_tutorial_read, string next_scene) {
			using (GameServer.Server server = TitleScene.BootToTitle(folder_.path)) {
				GameServer.Server.Player player = server.CreatePlayer(GameConfig.UUID);
				player.name = "Sara";
				(player.level, player.hair_id, player.face_id, player.birthday) = (5, 10200100, 10300102, "1990-05-06");
				(player.gold, player.amethyst, player.free_amethyst, player.items[1]) = (1234, 20, 30, 4);
				if (first_tutorial_read) player.stories_read.Add((1, 1));
				GameConfig.SetUserID(player.user_id.ToString());
				GameConfig.ObjectId = "push-1";
				GameConfig.SaveGameData();

				TitleScene.StartToLoading();
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == next_scene, Host.WaitFrames));
				Assert.True(GameSystem.instance.is_login);
				Common.UserParameter user = GameSystem.user;
				Assert.Equal(("Sara", 5, 10200100, 10300102, "1990-05-06"), (user.parameter.user_name, user.parameter.level, user.parameter.hair_id, user.parameter.face_id, user.personal_info.birthday));
				Assert.Equal((1234, 50, 4), (user.item_data.money, user.item_data.amethyst, user.item_data.ticket));
				// Its level's row of the level table: the total exp that reached it, the next step and the PP limit.
				Assert.Equal((1000, 500, 16), (user.parameter.exp, user.parameter.next_exp, user.parameter.max_pp));
				// The shared atlases' pictures (AtlasController's, the card's one for both cards), each read from the file the image list names.
				Assert.Equal(new[] { "amethyst_buy.png", "number.png", "header.png", "dailyprint.png", "birthday.png", "arcana_attr.png", "arcana_common.png", "arcana_card.png", "arcana_card.png", "divination.png", "noticeinfo.png" },
					SceneKit.Get<System.Collections.Generic.List<Material>>(GameSystem.atlas_controller, "materials").Take((int)AtlasController.TextureType.Battle).Select(m => m.mainTexture?.name));
				Assert.Equal(new[] { "login/user", "user/ncmbIdRegist", "common/optionLoad", "tutorial/finished", "story/info" },
					server.requests.FindAll(r => r is "login/user" or "user/ncmbIdRegist" or "common/optionLoad" or "tutorial/finished" or "story/info"));
				Assert.Equal("push-1", player.ncmb_id);
				// The account's friend code (the server's ten digits), as the friend screens show it.
				Assert.Equal(("3000100001", "300,010,0001"), (player.friend_id, GameConfig.game_config_data.frend_code));
				if (!first_tutorial_read) Assert.True(Story.StoryManager.is_prologue);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>A user id the server does not know (login/user answers 20007) starts new-user creation:
		/// the tutorial story, with no login.</summary>
		[Fact]
		public void LoginOfAnUnknownAccountStartsNewUserCreation() {
			using (GameServer.Server server = TitleScene.BootToTitle(folder_.path)) {
				GameConfig.SetUserID("999");
				GameConfig.SaveGameData();
				TitleScene.StartToLoading();
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Story", Host.WaitFrames));
				Assert.Contains("login/user", server.requests);
				Assert.DoesNotContain("common/optionLoad", server.requests);
				Assert.False(GameSystem.instance.is_login);
				Assert.True(Story.StoryManager.is_prologue);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>A new device goes from Loading into the prologue, whose script calls character making. There the
		/// player answers the teacher, picks the sex (woman), is refused finishing with no name, names the character on the
		/// keyboard, picks a hair, a face and an eye colour of the woman's and enters the sex (a man: the avatar stays a woman) and birthday (the year's pull-down opens); once the character is confirmed the scene signs in again, creates the account
		/// (name, sex, birthday), loads the options, registers the push id and the prologue goes on to its end.</summary>
		[Fact]
		public void ANewPlayerMakesTheCharacterFromThePrologue() {
			using (GameServer.Server server = TitleScene.BootToTitle(folder_.path)) {
				Engine.RegisterScene(Common.SceneName.Story.ToString(), StoryScene.BuildStory);
				GameConfig.ObjectId = "push-1";
				TitleScene.StartToLoading();
				CharacterMakeing.CharacterMakeingState maker = null;
				Assert.True(Engine.RunUntil(() => (maker = UnityEngine.Object.FindObjectOfType<CharacterMakeing.CharacterMakeingState>())?.mainState is CharacterMakeing.CharacterMakeingState.TeacherQuestionState, 3000));
				Assert.True(Story.StoryManager.is_prologue);
				var controller = (CharacterMakeing.CharacterMakeingController)GameSystem.scene_controller;

				TitleScene.Click(controller.teacher_question, "next_button_");
				Assert.True(Engine.RunUntil(() => maker.mainState is CharacterMakeing.CharacterMakeingState.CharacterSexSelectState && controller.is_avater_load, Host.WaitFrames));
				// Man, then woman: the woman's avatar and parts.
				TitleScene.Click(controller.select_sex, "select_man_button_");
				TitleScene.Click(controller.select_sex, "select_woman_button_");
				Assert.Equal(2, GameSystem.user.parameter.sex);
				TitleScene.Click(controller, "next_button_");
				Assert.True(Engine.RunUntil(() => maker.mainState is CharacterMakeing.CharacterMakeingState.CharacterPartsTypeSelectState, Host.WaitFrames));
				// With no name yet, finishing is refused.
				TitleScene.Click(controller, "small_next_button_");
				Popup.Popup refusal = UnityEngine.Object.FindObjectOfType<Popup.Popup>();
				Assert.Equal("Enter your name.", SceneKit.Get<UILabel>(refusal, "text_").text);
				TitleScene.Click(refusal, "ok_button_");
				Assert.IsType<CharacterMakeing.CharacterMakeingState.CharacterPartsTypeSelectState>(maker.mainState);

				TitleScene.Click(controller.user_name_input, "name_input_area_button_");
				Assert.True(Engine.RunUntil(() => maker.mainState is CharacterMakeing.CharacterMakeingState.NameInputState, Host.WaitFrames));
				var keyboard = SceneKit.Get<TouchScreenKeyboard>(SceneKit.Get<object>(controller.user_name_input, "keyboard_"), "keyboard_");
				keyboard.text = "Sara";
				keyboard.active = false;
				Assert.True(Engine.RunUntil(() => controller.user_name_input.input_name == "Sara", Host.WaitFrames));
				TitleScene.Click(controller, "small_next_button_");
				Assert.True(Engine.RunUntil(() => maker.mainState is CharacterMakeing.CharacterMakeingState.CharacterPartsTypeSelectState, Host.WaitFrames));

				// The last hair, face and eye colour, each list offering the woman's three of its kind; each is drawn (its art
				// served) before the list takes a tap again.
				foreach ((string button, int id, int step) in new[] { ("hair_button_", 20200200, 100), ("face_button_", 20300200, 100), ("eye_button_", 2, 1) }) {
					TitleScene.Click(controller.change_of_clothes, button);
					Assert.True(Engine.RunUntil(() => maker.mainState is CharacterMakeing.CharacterMakeingState.CharacterPartsSelectState, Host.WaitFrames));
					CharacterMakeing.ChangeOfClothesList list = controller.change_of_clothes.change_of_clothes_list;
					Assert.Equal(new[] { id - 2 * step, id - step, id }, list.item_object_list.Select(i => i.Key.id));
					var item = list.item_object_list.Single(i => i.Key.id == id).Value.GetComponent<CharacterMakeing.ChangeOfClothesItem>();
					Assert.True(SceneKit.Tap(() => item, () => !list.is_avater_load));
					TitleScene.Click(controller, "small_next_button_");
					Assert.True(Engine.RunUntil(() => maker.mainState is CharacterMakeing.CharacterMakeingState.CharacterPartsTypeSelectState, Host.WaitFrames));
				}

				TitleScene.Click(controller.change_of_clothes, "sex_and_birthday_button_");
				Assert.True(Engine.RunUntil(() => maker.mainState is CharacterMakeing.CharacterMakeingState.UserSexAndBirthdaySelectState, Host.WaitFrames));
				// The year's pull-down opens from its button (and closes itself when left).
				var year = SceneKit.Get<Birthday.PullDownController>(controller.user_sex_and_birthday.birthday_input, "year_pull_down_");
				Assert.True(SceneKit.Tap(() => year.button, () => !year.pull_down_animation.is_close));
				Assert.True(Engine.RunUntil(() => year.pull_down_animation.is_close, Host.WaitFrames));
				// The player's own sex (man) is not the avatar's.
				TitleScene.Click(controller.user_sex_and_birthday, "woman_button_");
				TitleScene.Click(controller.user_sex_and_birthday, "man_button_");
				TitleScene.Click(controller.user_sex_and_birthday, "ok_button_");
				Assert.True(Engine.RunUntil(() => maker.mainState is CharacterMakeing.CharacterMakeingState.CharacterPartsTypeSelectState, Host.WaitFrames));
				TitleScene.Click(controller, "small_next_button_");
				TitleScene.Click(UnityEngine.Object.FindObjectOfType<Popup.Popup>(), "ok_button_");

				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Story", Host.WaitFrames));
				GameServer.Server.Player player = server.players[GameConfig.UUID];
				Assert.Equal(player.user_id.ToString(), GameConfig.UserID);
				Assert.Equal(2, GameSystem.user.parameter.sex);
				Assert.Equal(("Sara", 2, 1, "1985-04-01", 20200200, 20300202), (player.name, player.sex, player.personal_sex, player.birthday, player.hair_id, player.face_id));
				Assert.Equal("push-1", player.ncmb_id);
				// The prologue starts again as the new account's and is read to its end.
				Assert.True(Engine.RunUntil(StoryTests.ChoiceOpen, 3000));
				Assert.True(Host.Tap("choice_0"));
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", 3000));
				Assert.Contains((1, 1), player.stories_read);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	
		/// <summary>Error path: a sign-in that finds no server shows the retry popup (code -1); its button
		/// signs in again, and with the server back the start goes on to the download.</summary>
		[Fact]
		public void AFailedSignInIsRetriedFromItsErrorPopup() {
			GameServer.Server server = TitleScene.BootToTitle(folder_.path);
			int port = server.port;
			server.Dispose();
			Assert.True(Host.Tap("title_button"));
			Popup.Popup popup = null;
			Assert.True(Engine.RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<Popup.Popup>()) != null, Host.WaitFrames));
			Assert.IsType<TitleState.GetBridGetTokenConnectionState>(Title().mainState);

			using (GameServer.Server again = new GameServer.Server()) {
				again.Start(port);
				TitleScene.Click(popup, "ok_button_");
				Assert.True(Engine.RunUntil(() => Title().mainState is TitleState.DownloadState && GameConfig.game_config_data.resVer == 1, Host.WaitFrames));
				Assert.Equal(new[] { "login/getToken", "native/session", "master/getData" }, again.requests.GetRange(0, 3));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Data clear: from the title's data menu, the repair deletes the downloaded resources and
		/// their list, and the next start downloads them all again.</summary>
		[Fact]
		public void DataClearDeletesTheResourcesAndTheNextStartDownloadsThemAgain() {
			using (GameServer.Server server = TitleScene.BootToTitle(folder_.path)) {
				DownloadAndBackToTitle();
				Assert.True(Host.Tap("inheriting_button"));
				Assert.IsType<TitleState.DataState>(Title().mainState);
				Assert.True(Host.Tap("gamedata_clear_button"));
				TitleScene.Click(UnityEngine.Object.FindObjectOfType<Popup.Popup>(), "ok_button_");
				Assert.IsType<TitleState.MainState>(Title().mainState);
				Assert.False(File.Exists(Path.Combine(folder_.path, "ArcanaData")));
				Assert.False(File.Exists(Path.Combine(folder_.path, "resource_list")));
				Assert.Equal(0, GameConfig.game_config_data.resVer);

				int downloads = server.requests.FindAll(r => r == "cdn/ArcanaData").Count;
				TitleScene.StartToLoading();
				Assert.Equal(downloads + 1, server.requests.FindAll(r => r == "cdn/ArcanaData").Count);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Data transfer: after two confirmations the game data is made anew (the resources downloaded
		/// deleted), the restore page opens and, once closed, /user/takeover gives the account the page linked; the next
		/// start downloads the resources again and logs into it.</summary>
		[Fact]
		public void DataTransferTakesOverTheLinkedAccount() {
			using (GameServer.Server server = TitleScene.BootToTitle(folder_.path)) {
				GameServer.Server.Player player = server.CreatePlayer("another-device");
				player.name = "Sara";
				player.stories_read.Add((1, 1));
				server.takeover_user_id = player.user_id;
				DownloadAndBackToTitle();
				string uuid = GameConfig.UUID;

				Assert.True(Host.Tap("inheriting_button"));
				Assert.True(Host.Tap("backup_data_load_button"));
				TitleScene.Click(UnityEngine.Object.FindObjectOfType<Popup.Popup>(), "ok_button_");
				TitlePopUp warning = null;
				Assert.True(Engine.RunUntil(() => (warning = UnityEngine.Object.FindObjectOfType<TitlePopUp>()) != null, Host.WaitFrames));
				TitleScene.Click(warning, "ok_button_");
				WebViewController web = null;
				Assert.True(Engine.RunUntil(() => (web = UnityEngine.Object.FindObjectOfType<WebViewController>()) != null, Host.WaitFrames));
				Assert.IsType<TitleState.InheritingState>(Title().mainState);
				TitleScene.Click(web, "close");
				Assert.True(Engine.RunUntil(() => Title().mainState is TitleState.MainState, Host.WaitFrames));
				Assert.NotEqual(uuid, GameConfig.UUID);
				Assert.Equal(player.user_id.ToString(), GameConfig.UserID);
				// The game data made anew deleted the resources downloaded: the next start downloads them again.
				Assert.False(File.Exists(Path.Combine(folder_.path, "ArcanaData")));
				Assert.False(File.Exists(Path.Combine(folder_.path, "resource_list")));

				int downloads = server.requests.FindAll(r => r == "cdn/ArcanaData").Count;
				TitleScene.StartToLoading();
				Assert.Equal(downloads + 1, server.requests.FindAll(r => r == "cdn/ArcanaData").Count);
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MyRoom", Host.WaitFrames));
				Assert.Equal("Sara", GameSystem.user.parameter.user_name);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Waits at home after SceneKit.Login (a player who has read the first tutorial logs in), the room
		/// settled in its main state (its launcher's buttons taking taps): the player.</summary>
		static GameServer.Server.Player Home(GameServer.Server server) {
			Assert.NotNull(RoomScene.Settle());
			Assert.True(Engine.RunUntil(() => !GameSystem.fade_controller.IsFade(), Host.WaitFrames));
			return server.players[GameConfig.UUID];
		}

		/// <summary>Accepting a launcher's tutorial plays its tutorial story (the tutorial book's part of that
		/// tutorial), which records the tutorial as finished and, read to its end, returns to the scene asked for.</summary>
		[Fact]
		public void AcceptingALaunchersTutorialPlaysItsStory() {
			using (GameServer.Server server = SceneKit.Login(folder_.path, room: true)) {
				GameServer.Server.Player player = Home(server);
				Engine.RegisterScene(Common.SceneName.Story.ToString(), StoryScene.BuildStory);
				Assert.True(Host.Tap("launcher_shop"));
				Popup.Popup offer = null;
				Assert.True(Engine.RunUntil(() => (offer = UnityEngine.Object.FindObjectOfType<Popup.Popup>()) != null, Host.WaitFrames), string.Join("\n", Engine.Log.TakeLast(30)));
				TitleScene.Click(offer, "ok_button_");
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Story", Host.WaitFrames));
				Assert.Equal((0, (int)Tutorial.TutorialContrller.TutorialSequence.kShop), (Story.StoryManager.chapter_number, Story.StoryManager.part_number));
				Assert.True(Story.StoryManager.is_tutorial_book);
				Assert.Equal((int)Common.SceneName.Shop, Story.StoryManager.return_complete);
				Assert.Equal(Tutorial.TutorialContrller.TutorialSequence.kShop, GameSystem.tutorial_contrller.previous_sequence);
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Shop", 3000), string.Join("\n", Engine.Log.TakeLast(20)));
				Assert.Equal(new[] { (int)Tutorial.TutorialContrller.TutorialSequence.kShop }, player.tutorials);
				Assert.Contains("cdn/story/event/00/story_event_00_04.lua", server.requests);
				Assert.Contains((0, (int)Tutorial.TutorialContrller.TutorialSequence.kShop), player.stories_read);
				Assert.False(GameSystem.tutorial_contrller.IsTutorial(Tutorial.TutorialContrller.TutorialSequence.kShop));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The launcher's summon button offers its tutorial once; declining records it as finished and
		/// goes to the summon scene, and after the next launch's login the tap goes straight there.</summary>
		[Fact]
		public void DecliningALaunchersTutorialFinishesItAndOpensTheScene() {
			using (GameServer.Server server = SceneKit.Login(folder_.path, room: true)) {
				GameServer.Server.Player player = Home(server);
				Assert.True(GameSystem.tutorial_contrller.IsTutorial(Tutorial.TutorialContrller.TutorialSequence.kSummon));
				Assert.True(Host.Tap("launcher_gacha"));
				TitleScene.Click(UnityEngine.Object.FindObjectOfType<Popup.Popup>(), "cancel_button_");
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Gacha", Host.WaitFrames));
				Assert.Equal(new[] { (int)Tutorial.TutorialContrller.TutorialSequence.kSummon }, player.tutorials);
				Assert.Equal(0, Engine.ExceptionCount);

				// The next launch's login gives it back as finished: the button goes straight there.
				SceneKit.Login(folder_.path, server: server, room: true);
				Home(server);
				Assert.True(Host.Tap("launcher_gacha"));
				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "Gacha", Host.WaitFrames));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
