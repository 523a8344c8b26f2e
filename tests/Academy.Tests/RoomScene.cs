using System;
using System.Reflection;
using Academy.Common;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>The my-room group's scene objects, built as Unity's scene and prefab loading would: the start's
	/// GameSystem (Host.Boot), the session key the title scene stores, the text bank and texture list the loading
	/// scene reads, and serialised fields filled by the start's own filler.</summary>
	public static class RoomScene {
		/// <summary>The texts the room jobs read, in the game_message_list shape the loading scene hands to GameTextList.</summary>
		const string Texts = "[" +
			"{\"scene\":\"Other\",\"tag\":\"OTHER_TEXT_02\",\"text\":\"件まで\"}," +
			"{\"scene\":\"Present\",\"tag\":\"ITEMTYPE_01\",\"text\":\"受取\"}," +
			"{\"scene\":\"Present\",\"tag\":\"PRESENT_TEXT_03\",\"text\":\"受け取りました\"}," +
			"{\"scene\":\"ItemType\",\"tag\":\"ITEMTYPE_001\",\"text\":\"紫水晶\"}," +
			"{\"scene\":\"ItemType\",\"tag\":\"ITEMTYPE_002\",\"text\":\"ゴールド\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"DEGREE_POP_TEXT_01\",\"text\":\"報酬\"}," +
			"{\"scene\":\"MyRoom\",\"tag\":\"BACK_TITLE_TEXT\",\"text\":\"タイトルへ戻りますか\"}," +
			"{\"scene\":\"Common\",\"tag\":\"LOAD_EQUIP_TEXT_01\",\"text\":\"着替え中\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_TERM_RANK_TITLE_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_TERM_RANK_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_TERM_PRESENT_TITLE_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_TERM_PRESENT_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_CLASS_TITLE_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_CLASS_NAME_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_CLASS_RANK_ID_PRESENT_TITLE_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_CLASS_RANK_ID_PRESENT_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_CLASS_RANK_TITLE_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_CLASS_RANK_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_CLASS_RANK_PRESENT_TITLE_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_CLASS_RANK_PRESENT_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_PRIVATE_RANK_TITLE_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_PRIVATE_RANK_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_PRIVATE_RANK_PRESENT_TITLE_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Popup\",\"tag\":\"CLASS_CHANGE_PRIVATE_RANK_PRESENT_TEXT\",\"text\":\"{0}\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_DETAIL_TEXT_01\",\"text\":\"物語\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_DETAIL_TEXT_02\",\"text\":\"+{0}{1}\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_DETAIL_TEXT_03\",\"text\":\"{0}{1}\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_TEXT_02\",\"text\":\"{0}日\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_TEXT_03\",\"text\":\"特別\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_TEXT_04\",\"text\":\"引き直し\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_TEXT_05\",\"text\":\"倍\"}]";

		/// <summary>The texture list the loading scene reads: tag and file in the bound resources.</summary>
		const string Textures = "[{\"tag_name\":\"MYROOM\",\"file_name\":\"myroom.png\"},{\"tag_name\":\"ARCANA_BOOK\",\"file_name\":\"arcana_book.png\"}," +
			"{\"tag_name\":\"ARCANA_LIST_NUMBER\",\"file_name\":\"arcana_list_number.png\"},{\"tag_name\":\"BATTLE_COMMON\",\"file_name\":\"battle_common.png\"}]";

		/// <summary>The sound list and tags the loading scene sets: the room's music and sounds (cue and sheet, tag and cue).</summary>
		const string Sounds = "[{\"sheet_name\":\"bgm_i_v1\",\"cue_name\":\"bgm_myroom\"},{\"sheet_name\":\"bgm_i_v1\",\"cue_name\":\"bgm_enemy\"}," +
			"{\"sheet_name\":\"se_i_v1\",\"cue_name\":\"myroom_curtain\"},{\"sheet_name\":\"se_i_v1\",\"cue_name\":\"print_stamp\"}]";
		const string SoundTags = "[{\"sheet_name\":\"BGM_MYROOM\",\"cue_name\":\"bgm_myroom\"},{\"sheet_name\":\"BGM_BATTLE_ENEMY_VIEW\",\"cue_name\":\"bgm_enemy\"}," +
			"{\"sheet_name\":\"MYROOM_CURTAIN\",\"cue_name\":\"myroom_curtain\"},{\"sheet_name\":\"PRINT_STAMP\",\"cue_name\":\"print_stamp\"}]";

		/// <summary>The user's master rows the loading scene sets (levels 0 and 1).</summary>
		const string UserTable = "[{\"level\":0,\"total_exp\":0,\"exp\":0,\"max_pp\":12,\"max_mp\":3},{\"level\":1,\"total_exp\":0,\"exp\":100,\"max_pp\":12,\"max_mp\":3}]";

		/// <summary>What the loading scene leaves for the room after login: the user's master rows and defaults, the
		/// first-login flags, no term ranking result, today's fortune (and the downloaded tarot cards), the titles, a notice
		/// banner, the equipment cache, and the room atlases bound from a downloaded archive (blank images).</summary>
		public static void Login(string folder) {
			AppGameData.SetUserData(UserTable);
			GameSystem.SetUserData();
			GameSystem.user.is_first_login = true;
			AppGameData.temporary.login_flag = true;
			AppGameData.temporary.equipment_data_list = new System.Collections.Generic.List<Academy.Equipment.EquipmentData>();
			AppGameData.temporary.ranking_log_data = null;
			// Today's fortune as login stores the server's today_fortune: card XVII upright (ids run card * 2 + position + 1).
			AppGameData.temporary.daily_fortune = new Academy.GameData.DailyFortuneData {
				id = 35, number = "XVII", arcanaName = "星", position = 0, detail = "希望が見える日", rewardRank = 7, poComment = "いい日" };
			Cards(folder, 17);
			// The titles login stores: the list the user holds (title 1, page 1, sort 1) and the slots, emptied (-1)
			// and then filled from the server's (title 1 in slot 1, the main title).
			AppGameData.temporary.degree_list.Clear();
			AppGameData.temporary.degree_list.Add(new Academy.GameData.DegreeData { id = 1, name = "見習い", consonant_id = 0, sort_id = 0 });
			var slots = GameSystem.user.parameter.degree_list.degree_id;
			for (int i = 0; i < slots.Count; i++) slots[i] = -1;
			slots[0] = GameSystem.user.parameter.main_degree = 1;
			GameSystem.user.banner_info = new System.Collections.Generic.List<API.BannerInformationData> {
				new API.BannerInformationData { big = "banner/notice.png", small = "banner/notice_s.png", summon = "banner/notice_g.png", url = "" } };
			using (var cpk = new System.IO.Compression.ZipArchive(System.IO.File.Create(System.IO.Path.Combine(folder, "room.cpk")), System.IO.Compression.ZipArchiveMode.Create))
				foreach (string file in new[] { "myroom.png", "arcana_book.png", "arcana_list_number.png", "battle_common.png" }) cpk.CreateEntry(file);
			GameSystem.scene_controller.StartCoroutine(GameSystem.binder.BindCpk(GameSystem.scene_controller, CRI.BindModule.installTargetPath, "room.cpk"));
			Engine.Run(5);
		}

		/// <summary>The tarot card archive the title scene downloads, with the card back and the given card faces (blank images).</summary>
		public static void Cards(string folder, params int[] cards) {
			using (var cpk = new System.IO.Compression.ZipArchive(System.IO.File.Create(System.IO.Path.Combine(folder, "tarotcard.cpk")), System.IO.Compression.ZipArchiveMode.Create)) {
				cpk.CreateEntry("tarotcard_back.png");
				foreach (int card in cards) cpk.CreateEntry("tarotcard_" + card.ToString("D2") + ".png");
			}
		}

		/// <summary>Boots the start in folder and runs it until GameSystem has loaded its instance, then does what the
		/// title and loading scenes leave behind for the room: the session key, the texts, texture list and sound tags, the
		/// scene's pool; and gives the
		/// GameSystem prefab's header and daily print the prefab values they need (its fade backdrop and default popup are the start's).</summary>
		public static GameServer.Server Boot(string folder) {
			GameConfig.SetConnectServer("", "", 1);	// the addresses the code starts with, whatever ran before
			GameServer.Server server = Host.Boot(folder);
			Engine.Run(30);
			GameConfig.CreateGameData();
			GameConfig.SetSharedSecurityKey(GameServer.Server.SharedSecurityKey);
			GameTextBank.GameTextList.Load(Texts);
			TextureList.LoadTexList(Textures);
			CRI.AtomAudioPlayer.SetSoundData(Sounds, SoundTags, "[ ]");
			GameSystem.scene_controller.PoolCreate("Room", GameSystem.scene_controller.gameObject);
			Wire(GameSystem.header.gameObject);
			// The daily print's sheet prefab (GameSystem's DailyPrint spawns it).
			Transform sheet = SceneKit.Prefab(Wire, "DailyPrintObject", null, typeof(Academy.DailyPrint.DailyPrintObject)).transform;
			var print = sheet.GetComponent<Academy.DailyPrint.DailyPrintObject>();
			Button(print, "back_button_");
			Button(print, "recovery_button_");
			SceneKit.Binder(print, "binders_", "PRINT");
			Host.Set(GameSystem.daily_print, "print_prefab_", sheet);
			return server;
		}

		/// <summary>Prefab values the widgets under root rely on: the decision button behind a button field, the move curve a MoveCurveAnimation saves (a 0.3 s
		/// ease from the start point to the end point) and the sprite a SpriteNumber or PageNumList clones.</summary>
		public static void Wire(GameObject root) {
			SceneKit.Curves(root.transform, 0.3f);
			// A button field holds the concrete decision button the prefab carries, with its sprite.
			foreach (var owner in root.GetComponentsInChildren<MonoBehaviour>(true))
				for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.FieldType == typeof(Academy.UI.ButtonTemplate) && f.GetValue(owner) is Academy.UI.ButtonTemplate plain && plain.GetType() == typeof(Academy.UI.ButtonTemplate)) {
							GameObject go = plain.gameObject;
							UnityEngine.Object.DestroyImmediate(plain);
							if (go.GetComponent<UISprite>() == null) go.AddComponent<UISprite>();
							f.SetValue(owner, go.AddComponent<Academy.UI.DecisionButton>());
						}
			foreach (var number in root.GetComponentsInChildren<SpriteNumber>(true))
				if (SceneKit.Get<Transform>(number, "sprite_obj_")?.GetComponent<UISprite>() == null) Host.Set(number, "sprite_obj_", SceneKit.Prefab(Wire, "digit", null, typeof(UISprite)).transform);
			foreach (var pages in root.GetComponentsInChildren<PageNumList>(true))
			{
				if (SceneKit.Get<Transform>(pages, "icon_obj_")?.GetComponent<UISprite>() == null) Host.Set(pages, "icon_obj_", SceneKit.Prefab(Wire, "page_icon", null, typeof(UISprite)).transform);
				foreach (string arrow in new[] { "left_arrow_", "right_arrow_" })
					if (SceneKit.Get<GameObject>(pages, arrow) is GameObject go && go.GetComponent<UISprite>() == null) go.AddComponent<UISprite>();
			}
		}

		/// <summary>A decision button (the concrete button the prefabs carry) put in the ButtonTemplate field.</summary>
		public static Academy.UI.DecisionButton Button(Component owner, string field, GameObject parent = null) {
			GameObject go = Host.Blank(field.Trim('_'), (parent ?? owner.gameObject).transform, typeof(UISprite), typeof(BoxCollider), typeof(Academy.UI.DecisionButton));
			var button = go.GetComponent<Academy.UI.DecisionButton>();
			Host.Fill(button, go.transform);
			Host.Set(owner, field, button);
			return button;
		}

	
		/// <summary>Puts the object of owner's field under the window object of its other field, the window hidden as
		/// the prefab saves it (its buttons wake when the window opens).</summary>
		public static void Under(Component owner, string field, string window) {
			GameObject go = SceneKit.Get<GameObject>(owner, window);
			SceneKit.Get<Component>(owner, field).transform.parent = go.transform;
			go.SetActive(false);
		}

		/// <summary>n objects of type T under owner (buttons carry their sprite and collider), put in owner's array.</summary>
		public static T[] Items<T>(Component owner, string field, int n) where T : Component {
			var items = new T[n];
			for (int i = 0; i < n; i++) {
				GameObject go = Host.Blank(field.Trim('_') + i, owner.transform);
				if (typeof(Academy.UI.ButtonTemplate).IsAssignableFrom(typeof(T))) { go.AddComponent<UISprite>(); go.AddComponent<BoxCollider>(); }
				items[i] = go.AddComponent<T>();
				Host.Fill(items[i], go.transform);
			}
			Host.Set(owner, field, items);
			return items;
		}

		/// <summary>Registers the MyRoom scene: the UI root with its anchors, the room's controller and state machine
		/// with the prefabs their path spawns, and the GameSystemInitializer, woken in that
		/// order as the scene file does.</summary>
		public static void RegisterMyRoom() {
			Engine.RegisterScene(SceneName.MyRoom.ToString(), () => {
				GameObject ui_root = Host.UiRoot();

				GameObject room = SceneKit.Object("MyRoom", null, typeof(Academy.MyRoom.MyRoomController), typeof(Academy.MyRoom.MyRoomState));
				var controller = room.GetComponent<Academy.MyRoom.MyRoomController>();
				SceneKit.Binder(controller, "binder_");
				foreach (string material in new[] { "material_myroom", "material_arcana_book", "material_arcana_list", "material_battle" })
					Host.Set(controller, material, new Material((Shader)null));
				Host.Set(controller, "daily_divination_obj_", Divination());
				Host.Set(controller, "manager_object_", MyRoomManager().gameObject);


				GameObject initializer = SceneKit.Object("GameSystemInitializer", null, typeof(GameSystemInitializer));
				Host.Set(initializer.GetComponent<GameSystemInitializer>(), "ui_root_", ui_root.transform);
				Host.Set(initializer.GetComponent<GameSystemInitializer>(), "scene_controller_", controller);
				Host.Set(initializer.GetComponent<GameSystemInitializer>(), "use_launcher_", true);
				initializer.SetActive(true);
				room.SetActive(true);
			});
		}

		/// <summary>Logs in (Login), loads the MyRoom scene as the launcher's room button does, taps through the login
		/// windows (today's fortune, notice, the term's ranking result when login brought one, released title, today's print);
		/// login may bring a ranking result and equipment. and runs it to its main state; returns the room's manager.</summary>
		public static Academy.MyRoom.MyRoomManager LoadRoom(GameServer.Server server, string folder, API.UserRankingLogData ranking = null,
			Action<System.Collections.Generic.List<Academy.Equipment.EquipmentData>> equipment = null) {
			Login(folder);
			AppGameData.temporary.ranking_log_data = ranking;
			equipment?.Invoke(AppGameData.temporary.equipment_data_list);
			server.cdn_root = System.IO.Path.Combine(folder, "cdn");
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(server.cdn_root, "banner"));
			System.IO.File.WriteAllBytes(System.IO.Path.Combine(server.cdn_root, "banner", "notice.png"), new byte[] { 1 });
			RegisterMyRoom();
			GameSystem.scene_manager.NextScene((int)SceneName.MyRoom);
			Academy.MyRoom.MyRoomState state = null;
			Academy.MyRoom.MyRoomManager manager = null;
			if (!Engine.RunUntil(() => (state = UnityEngine.Object.FindObjectOfType<Academy.MyRoom.MyRoomState>()) != null
				&& (manager = UnityEngine.Object.FindObjectOfType<Academy.MyRoom.MyRoomController>().myroom_manager_) != null, 600)) return null;
			SceneKit.Tap(() => UnityEngine.Object.FindObjectOfType<Academy.DailyDivination.DailyDivinationObject>() is Component card ? SceneKit.Get<Component>(card, "ok_button_") : null);
			SceneKit.Tap(() => SceneKit.Get<Component>(manager.notice_info_, "ok_button_"));
			if (ranking != null) {
				SceneKit.Tap(() => SceneKit.Get<Component>(manager.reward_popup_, "ok_button_"));
				if (ranking.classRankPresent > 0 || ranking.privateRankPresent > 0) SceneKit.Tap(() => SceneKit.Get<Component>(manager.reward_popup_, "ok_button_"));
			}
			SceneKit.Tap(() => SceneKit.Get<Component>(manager.degree_pop, "ok_button_"));
			SceneKit.Tap(() => UnityEngine.Object.FindObjectOfType<Academy.DailyPrint.DailyPrintObject>() is Component sheet ? SceneKit.Get<Component>(sheet, "back_button_") : null);
			return Engine.RunUntil(() => state.mainState is Academy.MyRoom.MyRoomState.MainState, 3000) ? manager : null;
		}

		/// <summary>The present box as the Other scene spawns it: rows from the present prefab, its result window hidden
		/// with its OK button inside.</summary>
		public static Academy.Other.PresentBox PresentBox() {
			GameObject go = SceneKit.Object("PresentBox", null, typeof(Academy.Other.PresentBox));
			var box = go.GetComponent<Academy.Other.PresentBox>();
			Host.Set(SceneKit.Get<object>(box, "create_prefabs_"), "present", SceneKit.Prefab(Wire, "PresentObject", null, typeof(Academy.Other.PresentObject)).transform);
			SceneKit.Get<UILabel>(box, "pop_get_item_").gameObject.AddComponent<BoxCollider>();
			Wire(box.gameObject);
			Under(box, "pop_button_", "pop_obj_");
			go.SetActive(true);
			return box;
		}

		/// <summary>Today's fortune window: the card drawn through a texture binder.</summary>
		public static Transform Divination() {
			Transform prefab = SceneKit.Prefab(Wire, "DailyDivination", null, typeof(Academy.DailyDivination.DailyDivinationObject)).transform;
			SceneKit.Binder(prefab.GetComponent<Academy.DailyDivination.DailyDivinationObject>(), "binder_texture_");
			return prefab;
		}

		static Transform MyRoomManager() {
			Transform manager = SceneKit.Prefab(Wire, "MyRoomManager", null, typeof(Academy.MyRoom.MyRoomManager)).transform;
			var script = manager.GetComponent<Academy.MyRoom.MyRoomManager>();
			Host.Set(script, "myroom_button_object_", MyRoomMenu().gameObject);
			Host.Set(script, "reserve_battle_object_", SceneKit.Prefab(Wire, "ReserveBattle", null, typeof(Academy.MyRoom.ReserveBattle)).gameObject);
			// The avatar view carries the room's avatar coordinator (the one the room's state finds), drawing into a texture.
			Transform view = SceneKit.Prefab(Wire, "AvaterView", null, typeof(Academy.MyRoom.MyRoomAvaterView)).transform;
			new GameObject("avatar_tex").AddComponent<UITexture>().transform.parent = SceneKit.Get<CharacterCoordinator>(view.GetComponent<Academy.MyRoom.MyRoomAvaterView>(), "avatar_").transform;
			Host.Set(script, "avater_view_object_", view.gameObject);
			// The arcana book (another group's job) is spawned bare: the room only holds it.
			GameObject book = Host.Blank("ArcanaBook", null, typeof(Academy.ArcanaBook.ArcanaBook));
			Engine.Prefab(book);
			Host.Set(script, "arcana_book_object_", book.transform);
			Host.Set(script, "zoom_avater_trans_", SceneKit.Prefab(Wire, "ZoomAvater", null, typeof(Academy.MyRoom.MyRoomZoomAvater)).transform);
			Transform notice = SceneKit.Prefab(Wire, "NoticeInfo", null, typeof(Academy.MyRoom.NoticeInfo)).transform;
			Transform banner = SceneKit.Prefab(Wire, "Banner", null, typeof(UITexture), typeof(UISprite), typeof(BoxCollider), typeof(UIDragScrollView), typeof(Academy.UI.DecisionButton)).transform;
			Host.Set(notice.GetComponent<Academy.MyRoom.NoticeInfo>(), "banner_base_", banner);
			Under(notice.GetComponent<Academy.MyRoom.NoticeInfo>(), "ok_button_", "ui_base_obj_");
			Under(script.degree_pop, "ok_button_", "pop_obj_");
			Host.Set(script, "notice_info_trans_", notice);
			Host.Set(script, "reward_popup_object_", SceneKit.Prefab(Wire, "RewardPopup", null, typeof(RewardPopup)).transform);
			SceneKit.Binder(script, "binders_", "DEGREE");
			return manager;
		}

		static Transform MyRoomMenu() {
			Transform menu = SceneKit.Prefab(Wire, "MyRoomMenu", null, typeof(UIScrollView), typeof(UICenterOnChild), typeof(Academy.MyRoom.MyRoomMenu)).transform;
			var script = menu.GetComponent<Academy.MyRoom.MyRoomMenu>();
			Host.Set(script, "scroll_count_obj_", SceneKit.Prefab(Wire, "PageNumList", null, typeof(PageNumList)).transform);
			Host.Set(script, "page_count_", 2);
			Button(script, "present_button_");
			Button(script, "profile_button_");
			Items<BoxCollider>(script, "scroll_collider_", 2);
			// The title panel: four slot buttons, and one decision button both the panel and its title list drive.
			var degree = SceneKit.Get<Academy.MyRoom.MyRoomDegree>(script, "myroom_degree_");
			Items<Academy.UI.DecisionButton>(degree, "change_degree_button_list_", 4);
			var titles = SceneKit.Get<Academy.MyRoom.MyRoomChangeDegreeSet>(degree, "change_degree_");
			Host.Set(titles, "decision_button_", Button(degree, "degree_select_button_"));
			Host.Set(titles, "degree_onject_prefab_", SceneKit.Prefab(Wire, "SelectDegree", null, typeof(UISprite), typeof(BoxCollider), typeof(SelectDegreeObject)).transform);
			// The coordination panel's curtain.
			var coordination = SceneKit.Get<Academy.MyRoom.MyRoomCoordination>(script, "myroom_coordination_");
			Host.Set(coordination, "curtain_trans_", SceneKit.Prefab(Wire, "Curtain", null, typeof(Curtain)).transform);
			// The coordination panel: seven category buttons, and one decision button both it and its changer drive;
			// the changer's rows and its two status pages.
			Items<Academy.UI.DecisionButton>(coordination, "coordination_button_list_", 7);
			var clothes = SceneKit.Get<Academy.MyRoom.ChangeClothes>(coordination, "change_clothes_");
			Host.Set(clothes, "desicion_button_", Button(coordination, "select_button_"));
			Under(coordination, "select_button_", "change_clothes_obj_");
			Host.Set(clothes, "create_prefab_", SceneKit.Prefab(Wire, "ClothesRow", null, typeof(UISprite), typeof(BoxCollider), typeof(Academy.MyRoom.ChangeClothesObject)).transform);
			SceneKit.Get<System.Collections.Generic.List<Transform>>(clothes, "item_status_list_").AddRange(new[] { new GameObject("params").transform, new GameObject("paramsText").transform });
			var buttons = SceneKit.Get<Academy.MyRoom.MyRoomButton>(script, "myroom_button_script_");
			Items<Academy.UI.DecisionButton>(buttons, "button_push_", 6);
			Items<BadgeNum>(buttons, "badge_list_", 6);
			Wire(menu.gameObject);
			return menu;
		}
	}
}
