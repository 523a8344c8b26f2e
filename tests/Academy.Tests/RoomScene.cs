using System;
using System.Linq;
using System.Reflection;
using Academy.Common;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>The my-room group's scene objects, built as Unity's scene and prefab loading would: the start's
	/// GameSystem and a login (SceneKit.Login, which brings the texts, texture list and sound tags), and serialised
	/// fields filled by the start's own filler.</summary>
	public static class RoomScene {
		/// <summary>Logs in as the program does (SceneKit.Login: the texts, texture list and sound tags come with the
		/// download; before sets the account first; the room's own scene when room is set; another device on the running server
		/// when given one) and gives the room its pool.</summary>
		public static GameServer.Server Boot(string folder, Action<GameServer.Server, GameServer.Server.Player> before = null, bool room = false, GameServer.Server server = null) {
			server = SceneKit.Login(folder, before, server, room);
			GameSystem.scene_controller.PoolCreate("Room", GameSystem.scene_controller.gameObject);
			return server;
		}

		/// <summary>The prefab values of GameSystem's header (its fade backdrop, default popup and print sheet are the start's).</summary>
		static void Data() {
			Wire(GameSystem.header.gameObject);
			// The atlas controller prefab's materials, one for each texture type.
			Host.Set(GameSystem.atlas_controller, "materials", Enumerable.Range(0, 14).Select(i => new Material((Shader)null)).ToList());
		}

		/// <summary>Prefab values the widgets under root rely on: the decision button behind a button field, the move curve a MoveCurveAnimation saves (a 0.3 s
		/// ease from the start point to the end point) and the sprite a SpriteNumber or PageNumList clones.</summary>
		public static void Wire(GameObject root) {
			SceneKit.Curves(root.transform, 0.3f);
			SceneKit.Buttons(root);
			foreach (var number in root.GetComponentsInChildren<SpriteNumber>(true))
				if (SceneKit.Get<Transform>(number, "sprite_obj_")?.GetComponent<UISprite>() == null) Host.Set(number, "sprite_obj_", SceneKit.Prefab(Wire, "digit", null, typeof(UISprite)).transform);
			foreach (var pages in root.GetComponentsInChildren<PageNumList>(true))
			{
				if (SceneKit.Get<Transform>(pages, "icon_obj_")?.GetComponent<UISprite>() == null) Host.Set(pages, "icon_obj_", SceneKit.Prefab(Wire, "page_icon", null, typeof(UISprite)).transform);
				foreach (string arrow in new[] { "left_arrow_", "right_arrow_" })
					if (SceneKit.Get<GameObject>(pages, arrow) is GameObject go && go.GetComponent<UISprite>() == null) go.AddComponent<UISprite>();
			}
		}

		/// <summary>The banner prefab a notice board clones for each banner login brings, with its loading icon (shown
		/// until the banner's picture is in).</summary>
		public static Transform Banner() {
			return SceneKit.Prefab(Wire, "Banner", go => Host.Blank("LoadIcon", go.transform, typeof(UISprite)), typeof(UITexture), typeof(UISprite), typeof(BoxCollider), typeof(UIDragScrollView), typeof(Academy.UI.DecisionButton)).transform;
		}

		/// <summary>Puts the object of owner's field under the window object of its other field, the window hidden as
		/// the prefab saves it (its buttons wake when the window opens).</summary>
		public static void Under(object owner, string field, string window) {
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
		public static void RegisterMyRoom(bool data = false) {
			Engine.RegisterScene(SceneName.MyRoom.ToString(), () => {
				if (data) Data();	// after the loading scene set the header up
				GameObject ui_root = Host.UiRoot();
				SceneKit.Atlases(ui_root.transform, "Common", "MyRoom");

				GameObject room = SceneKit.Object("MyRoom", null, typeof(Academy.MyRoom.MyRoomController), typeof(Academy.MyRoom.MyRoomState));
				var controller = room.GetComponent<Academy.MyRoom.MyRoomController>();
				Host.Binder(controller, "binder_");
				foreach (string material in new[] { "material_myroom", "material_arcana_book", "material_arcana_list", "material_battle" })
					Host.Set(controller, material, new Material((Shader)null));
				Host.Set(controller, "daily_divination_obj_", SceneKit.Divination());
				Host.Set(controller, "manager_object_", MyRoomManager().gameObject);


				GameObject initializer = SceneKit.Object("GameSystemInitializer", null, typeof(GameSystemInitializer));
				Host.Set(initializer.GetComponent<GameSystemInitializer>(), "ui_root_", ui_root.transform);
				Host.Set(initializer.GetComponent<GameSystemInitializer>(), "scene_controller_", controller);
				Host.Set(initializer.GetComponent<GameSystemInitializer>(), "use_launcher_", true);
				initializer.SetActive(true);
				room.SetActive(true);
			});
		}

		/// <summary>Loads the MyRoom scene as the launcher's room button does and settles it (Settle).</summary>
		public static Academy.MyRoom.MyRoomManager LoadRoom(Action<string> major = null) {
			RegisterMyRoom();
			GameSystem.scene_manager.NextScene((int)SceneName.MyRoom);
			return Settle(major);
		}

		/// <summary>Runs the room loading and taps through its login windows (today's fortune when login brought one,
		/// notice, the term's ranking result when login brought one, released title, today's print, the great arcana's
		/// windows); returns the room's manager once the room is in its main state.</summary>
		public static Academy.MyRoom.MyRoomManager Settle(Action<string> major = null) {
			Academy.MyRoom.MyRoomState state = null;
			Academy.MyRoom.MyRoomManager manager = null;
			if (!Engine.RunUntil(() => (state = UnityEngine.Object.FindObjectOfType<Academy.MyRoom.MyRoomState>()) != null
				&& (manager = UnityEngine.Object.FindObjectOfType<Academy.MyRoom.MyRoomController>().myroom_manager_) != null, Host.WaitFrames)) return null;
			API.UserRankingLogData ranking = AppGameData.temporary.ranking_log_data;
			if (GameSystem.user.is_first_login && AppGameData.temporary.daily_fortune is { is_check: false })
				SceneKit.Tap(() => UnityEngine.Object.FindObjectOfType<Academy.DailyDivination.DailyDivinationObject>() is Component card ? SceneKit.Get<Component>(card, "ok_button_") : null);
			SceneKit.Tap(() => SceneKit.Get<Component>(manager.notice_info_, "ok_button_"));
			if (ranking != null) {
				SceneKit.Tap(() => SceneKit.Get<Component>(manager.reward_popup_, "ok_button_"));
				if (ranking.classRankPresent > 0 || ranking.privateRankPresent > 0) SceneKit.Tap(() => SceneKit.Get<Component>(manager.reward_popup_, "ok_button_"));
			}
			SceneKit.Tap(() => SceneKit.Get<Component>(manager.degree_pop, "ok_button_"));
			SceneKit.Tap(() => UnityEngine.Object.FindObjectOfType<Academy.DailyPrint.DailyPrintObject>() is Component sheet ? SceneKit.Get<Component>(sheet, "back_button_") : null);
			// A great arcana's appearance, or its defeat (its popup first), holds the room on the battle menu's jack until its
			// OK button is tapped: major gets each text shown before the tap.
			Component ok = SceneKit.Get<Component>(manager.myroom_menu_.myroom_battle_menu, "ok_button_");
			Func<Academy.Popup.Popup> popup = () => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>();
			while (Engine.RunUntil(() => state.mainState is Academy.MyRoom.MyRoomState.MainState || SceneKit.Ready(ok) || popup() != null, 3000)
				&& !(state.mainState is Academy.MyRoom.MyRoomState.MainState)) {
				major?.Invoke(popup() != null ? SceneKit.PopupText() : manager.myroom_menu_.myroom_battle_menu.jack_label.text);
				if (popup() != null) SceneKit.TapPopup(() => popup() == null);
				else SceneKit.Tap(() => ok, () => !ok.gameObject.activeInHierarchy);
			}
			return state.mainState is Academy.MyRoom.MyRoomState.MainState ? manager : null;
		}

		/// <summary>The present box prefab the Other scene spawns: rows from the present prefab, the mixing prefab
		/// (BattleScene.Mixing), its result window hidden with its OK button inside.</summary>
		internal static Transform PresentBox() {
			GameObject go = SceneKit.Object("PresentBox", null, typeof(Academy.Other.PresentBox));
			var box = go.GetComponent<Academy.Other.PresentBox>();
			Host.Set(SceneKit.Get<object>(box, "create_prefabs_"), "present", SceneKit.Prefab(Wire, "PresentObject", null, typeof(Academy.Other.PresentObject)).transform);
			Host.Set(SceneKit.Get<object>(box, "create_prefabs_"), "arcana_mix", BattleScene.Mixing());
			SceneKit.Get<UILabel>(box, "pop_get_item_").gameObject.AddComponent<BoxCollider>();
			Wire(box.gameObject);
			Under(box, "pop_button_", "pop_obj_");
			Engine.Prefab(go);
			return go.transform;
		}

		/// <summary>Loads the room (LoadRoom; or takes the room loaded) and taps its present button: the Other scene
		/// (ShopScene.Other) loads and opens the present box; returns the box once it lists
		/// the server's presents.</summary>
		public static Academy.Other.PresentBox OpenPresentBox(GameServer.Server server, string folder, Academy.MyRoom.MyRoomManager room = null) {
			var menu = (room ?? LoadRoom()).myroom_menu_;
			SceneKit.Register(SceneName.Other, center => ShopScene.Other(center), true);
			SceneKit.Tap(() => SceneKit.Get<Component>(menu, "present_button_"));
			Academy.Other.PresentBox box = null;
			Engine.RunUntil(() => (box = UnityEngine.Object.FindObjectOfType<Academy.Other.PresentBox>()) != null && server.requests.Contains("present/list")
				&& box.GetComponentsInChildren<Academy.Other.PresentObject>().Length > 0, Host.WaitFrames);
			return box;
		}

		static Transform MyRoomManager() {
			Transform manager = SceneKit.Prefab(Wire, "MyRoomManager", null, typeof(Academy.MyRoom.MyRoomManager)).transform;
			var script = manager.GetComponent<Academy.MyRoom.MyRoomManager>();
			Host.Set(script, "myroom_button_object_", MyRoomMenu().gameObject);
			// The reserved battles' list and its button prefab; the list's base, saved hidden, holds its back button.
			Host.Set(script, "reserve_battle_object_", SceneKit.Prefab(Wire, "ReserveBattle", go => {
				var reserve = go.GetComponent<Academy.MyRoom.ReserveBattle>();
				Host.Set(reserve, "reserve_button_obuject_", SceneKit.Prefab(Wire, "ReserveBattleButton", null, typeof(UISprite), typeof(BoxCollider), typeof(Academy.MyRoom.ReserveBattleButton)));
				GameObject list = Host.Blank("list_base", go.transform);
				Host.Set(reserve, "list_base_", list.transform);
				Host.Button("back_button_", list.transform, reserve);
				list.SetActive(false);
			}, typeof(Academy.MyRoom.ReserveBattle)));
			// The avatar view carries the room's avatar coordinator (the one the room's state finds), drawing into a texture.
			Transform view = SceneKit.Prefab(Wire, "AvaterView", null, typeof(Academy.MyRoom.MyRoomAvaterView)).transform;
			new GameObject("avatar_tex").AddComponent<UITexture>().transform.parent = SceneKit.Get<CharacterCoordinator>(view.GetComponent<Academy.MyRoom.MyRoomAvaterView>(), "avatar_").transform;
			Host.Set(script, "avater_view_object_", view.gameObject);
			// The arcana book: its two panels, each with the texture a binder fills (the book's and the list's art); in the
			// book's panel the type select (its type buttons) and the card list (the minor list, hidden, with its card icon,
			// row and number prefabs); the detail views, hidden (the minor's pages, one a rank from 0 to 8 named by it, each
			// with its picture, zoom button and text). Every part's reference to the book is the book.
			GameObject book = Host.Blank("ArcanaBook", null, typeof(Academy.ArcanaBook.ArcanaBook));
			var book_script = book.GetComponent<Academy.ArcanaBook.ArcanaBook>();
			Func<Type, Component> shared = t => t == typeof(Academy.ArcanaBook.ArcanaBook) ? book_script : null;
			var binders = (System.Collections.IList)Activator.CreateInstance(book_script.GetType().GetField("binders_", BindingFlags.Instance | BindingFlags.NonPublic).FieldType);
			foreach (var (panel, tag) in new[] { ("select_arcana", "ARCANA_BOOK"), ("arcana_list", "ARCANA_LIST_NUMBER") }) {
				GameObject go = Host.Blank(panel, book.transform);
				Host.Set(book_script, panel + "_object_", go);
				var binder = SceneKit.Object(panel + "_tex", go.transform, typeof(UITexture), typeof(SetBinderTexture)).GetComponent<SetBinderTexture>();
				Host.Set(book_script, panel + "_tex_", binder.GetComponent<UITexture>());
				object file = Activator.CreateInstance(binders.GetType().GetGenericArguments()[0]);
				Host.Set(file, "tag_", tag);
				Host.Set(file, "binder_", binder);
				binders.Add(file);
			}
			Host.Set(book_script, "binders_", binders);
			Transform select = SceneKit.Get<GameObject>(book_script, "select_arcana_object_").transform;
			Component Part(string field, Transform parent, params Type[] components) {
				GameObject go = Host.Blank(field.Trim('_'), parent, components);
				Component part = go.GetComponent(components[components.Length - 1]);
				Host.Set(book_script, field, part);
				return part;
			}
			Part("list_select_", select, typeof(Academy.ArcanaBook.ListSelect));
			var cards = (Academy.ArcanaBook.ArcanaCardList)Part("arcana_card_list_", select, typeof(Academy.ArcanaBook.ArcanaCardList));
			var minor = Host.Blank("minor_arcana_list", cards.transform, typeof(UIPanel), typeof(UIScrollView), typeof(Academy.ArcanaBook.MinorArcanaList)).GetComponent<Academy.ArcanaBook.MinorArcanaList>();
			Host.Set(cards, "minor_arcana_list_", minor);
			minor.gameObject.SetActive(false);
			Host.Set(minor, "card_icon_", SceneKit.Prefab(Wire, "ArcanaIcon", go => {
				Host.Set(go.GetComponent<Academy.ArcanaBook.ArcanaIcon>(), "icon_button_", go.GetComponent<Academy.UI.DecisionButton>());
				Host.Set(go.GetComponent<Academy.ArcanaBook.ArcanaIcon>(), "collider_", go.GetComponent<BoxCollider>());
			}, typeof(UISprite), typeof(BoxCollider), typeof(Academy.UI.DecisionButton), typeof(Academy.ArcanaBook.ArcanaIcon)).transform);
			Host.Set(minor, "line_object_", SceneKit.Prefab(Wire, "ArcanaIconLine", null, typeof(UIGrid), typeof(Academy.ArcanaBook.ArcanaIconLine)).transform);
			Host.Set(minor, "arcana_number_", SceneKit.Prefab(Wire, "ArcanaNumber", null, typeof(UISprite)).transform);
			foreach (string grid in new[] { "arcana_", "number_" }) Host.Set(minor, grid, Host.Blank(grid.Trim('_'), minor.transform, typeof(UIGrid)).transform);
			var detail = (Academy.ArcanaBook.ArcanaDetileView)Part("arcana_detile_view_", book.transform, typeof(UIPanel), typeof(Academy.ArcanaBook.ArcanaDetileView));
			SceneKit.ArcanaPages(detail.gameObject);
			detail.gameObject.SetActive(false);
			Part("major_arcana_detile_view_", book.transform, typeof(UIPanel), typeof(Academy.ArcanaBook.MajorArcanaDetileView)).gameObject.SetActive(false);
			// The major list, hidden, with its card icon prefab (a button with its picture).
			var major = Host.Blank("major_arcana_list", cards.transform, typeof(UIPanel), typeof(UIScrollView), typeof(Academy.ArcanaBook.MajorArcanaList)).GetComponent<Academy.ArcanaBook.MajorArcanaList>();
			Host.Set(cards, "major_arcana_list_", major);
			major.gameObject.SetActive(false);
			Host.Set(major, "arcana_icon_", SceneKit.Prefab(Wire, "MajorArcanaIcon", null, typeof(UITexture), typeof(BoxCollider), typeof(Academy.UI.DecisionButton), typeof(Academy.ArcanaBook.MajorArcanaIcon)).transform);
			foreach (MonoBehaviour part in book.GetComponentsInChildren<MonoBehaviour>(true))
				if (part.GetType().Namespace?.StartsWith("Academy") == true) Host.Fill(part, part.transform, 0, 0, shared);
			// The detail's zoom window, saved hidden, holds its close button.
			Under(SceneKit.Get<object>(detail, "zoom_obj_"), "zoom_close_button_", "zoom_base_obj_");
			Wire(book);
			Engine.Prefab(book);
			Host.Set(script, "arcana_book_object_", book.transform);
			// The avatar's zoom window, saved hidden, holds its close button (the enlarged avatar).
			Transform zoom = SceneKit.Prefab(Wire, "ZoomAvater", null, typeof(Academy.MyRoom.MyRoomZoomAvater)).transform;
			Under(zoom.GetComponent<Academy.MyRoom.MyRoomZoomAvater>(), "avater_button_", "zoom_avater_obj_");
			Host.Set(script, "zoom_avater_trans_", zoom);
			Under(script.degree_pop, "ok_button_", "pop_obj_");
			Host.Set(script, "notice_info_trans_", Notice());
			Host.Set(script, "reward_popup_object_", SceneKit.Prefab(Wire, "RewardPopup", null, typeof(RewardPopup)).transform);
			Host.Binder(script, "binders_", "DEGREE");
			return manager;
		}

		/// <summary>The notice board prefab (my room's and the Other scene's): the banner prefab, its OK button inside its base.</summary>
		internal static Transform Notice() {
			Transform notice = SceneKit.Prefab(Wire, "NoticeInfo", null, typeof(Academy.MyRoom.NoticeInfo)).transform;
			Host.Set(notice.GetComponent<Academy.MyRoom.NoticeInfo>(), "banner_base_", Banner());
			Under(notice.GetComponent<Academy.MyRoom.NoticeInfo>(), "ok_button_", "ui_base_obj_");
			return notice;
		}

		static Transform MyRoomMenu() {
			Transform menu = SceneKit.Prefab(Wire, "MyRoomMenu", null, typeof(UIPanel), typeof(UIScrollView), typeof(UICenterOnChild), typeof(Academy.MyRoom.MyRoomMenu)).transform;
			var script = menu.GetComponent<Academy.MyRoom.MyRoomMenu>();
			Host.Set(script, "scroll_count_obj_", SceneKit.Prefab(Wire, "PageNumList", null, typeof(PageNumList)).transform);
			Host.Set(script, "page_count_", 2);
			Host.Button("present_button_", menu, script);
			Host.Button("profile_button_", menu, script);
			// The avatar on each page: a button that enlarges it.
			Items<Academy.UI.DecisionButton>(script, "scroll_button_", 2);
			// The two pages' colliders: page 1 (the battle menu's) in the middle, page 0 (the room's, with the profile
			// button) a page width (400) to its left.
			Items<BoxCollider>(script, "scroll_collider_", 2)[1].transform.localPosition = new Vector3(-400, 0, 0);
			// The title panel: four slot buttons, and one decision button both the panel and its title list drive; the
			// list's cancel in the list's window.
			var degree = SceneKit.Get<Academy.MyRoom.MyRoomDegree>(script, "myroom_degree_");
			Items<Academy.UI.DecisionButton>(degree, "change_degree_button_list_", 4);
			var titles = SceneKit.Get<Academy.MyRoom.MyRoomChangeDegreeSet>(degree, "change_degree_");
			Host.Set(titles, "decision_button_", Host.Button("degree_select_button_", degree.transform, degree));
			Host.Set(titles, "degree_onject_prefab_", SceneKit.Prefab(Wire, "SelectDegree", null, typeof(UISprite), typeof(BoxCollider), typeof(SelectDegreeObject)).transform);
			Under(degree, "degree_cancel_button_", "now_degree_object_");
			// The coordination panel's curtain.
			var coordination = SceneKit.Get<Academy.MyRoom.MyRoomCoordination>(script, "myroom_coordination_");
			Host.Set(coordination, "curtain_trans_", SceneKit.Prefab(Wire, "Curtain", null, typeof(Curtain)).transform);
			// The coordination panel: seven category buttons, and one decision button both it and its changer drive;
			// its close button in the changer's window; the changer's rows and its two status pages.
			Items<Academy.UI.DecisionButton>(coordination, "coordination_button_list_", 7);
			var clothes = SceneKit.Get<Academy.MyRoom.ChangeClothes>(coordination, "change_clothes_");
			Host.Set(clothes, "desicion_button_", Host.Button("select_button_", coordination.transform, coordination));
			Under(coordination, "select_button_", "change_clothes_obj_");
			Under(coordination, "close_button_", "change_clothes_obj_");
			Host.Set(clothes, "create_prefab_", SceneKit.Prefab(Wire, "ClothesRow", null, typeof(UISprite), typeof(BoxCollider), typeof(Academy.MyRoom.ChangeClothesObject)).transform);
			SceneKit.Get<System.Collections.Generic.List<Transform>>(clothes, "item_status_list_").AddRange(new[] { new GameObject("params").transform, new GameObject("paramsText").transform });
			// The battle menu's buttons (back, battle, reserved battles).
			Items<Academy.UI.DecisionButton>(SceneKit.Get<Academy.MyRoom.MyRoomBattleMenu>(script, "myroom_battle_menu_script_"), "battle_button_push_", 3);
			// The great arcana's alarm effect it spawns, its sorting order set on it.
			Host.Set(SceneKit.Get<Academy.MyRoom.MyRoomBattleMenu>(script, "myroom_battle_menu_script_"), "major_arcana_alarm_trans_",
				SceneKit.Prefab(Wire, "MajorArcanaAlarm", null, typeof(Academy.Common.EffectDepthSet)).transform);
			// Its special event part (login's event banner wakes it): its state machine points back at it, as the prefab wires them.
			var event_part = SceneKit.Get<Component>(SceneKit.Get<Academy.MyRoom.MyRoomBattleMenu>(script, "myroom_battle_menu_script_"), "spev_Ctrl_");
			Host.Set(SceneKit.Get<Component>(event_part, "state_"), "scene_controller_", event_part);
			// The page's notice board: login's banners, small, shown as the menu starts; an event's banner opens its scene.
			Host.Set(script.notice_info, "banner_base_", Banner());
			Host.Set(script.notice_info, "notice_type_", Academy.MyRoom.NoticeInfo.NoticeType.Banner);
			Host.Set(script.notice_info, "on_start_", true);
			var buttons = SceneKit.Get<Academy.MyRoom.MyRoomButton>(script, "myroom_button_script_");
			Items<Academy.UI.DecisionButton>(buttons, "button_push_", 6);
			Items<BadgeNum>(buttons, "badge_list_", 6);
			Wire(menu.gameObject);
			return menu;
		}
	}
}
