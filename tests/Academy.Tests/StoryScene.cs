using System;
using System.Collections.Generic;
using System.Reflection;
using Academy.Story;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>The Story group's scene objects, built as Unity's scene loading would (the scenes are engine assets):
	/// the host's helpers fill the serialised fields the scene leaves to its prefabs.</summary>
	static class StoryScene {
		/// <summary>Fills every component of the scene, those added beside others (RequireComponent) included; then
		/// the values the code relies on that a blank object lacks.</summary>
		public static void FillScene(Transform scene) {
			var filled = new HashSet<Component>();
			for (int pass = 0; pass < 3; pass++)
				foreach (Component c in scene.GetComponentsInChildren<Component>(true)) {
					foreach (var with in companions_) if (with.Key.IsInstanceOfType(c) && c.GetComponent(with.Value) == null) c.gameObject.AddComponent(with.Value);
					if (c is MonoBehaviour && filled.Add(c)) Fill(c, scene);
				}
			foreach (StoryChoiceController choice in scene.GetComponentsInChildren<StoryChoiceController>(true)) Wire(choice, scene);
			foreach (TextWindow window in scene.GetComponentsInChildren<TextWindow>(true)) Wire(window, scene);
			foreach (Component c in scene.GetComponentsInChildren<Component>(true)) {
				if (c is Academy.Common.LoadingAnimation) Host.Set(c, "info_wards_", new[] { "" });
				// A number's digit prefab is a sprite.
				if (c is Academy.Common.SpriteNumber && SceneKit.Get<Transform>(c, "sprite_obj_").GetComponent<UISprite>() == null)
					SceneKit.Get<Transform>(c, "sprite_obj_").gameObject.AddComponent<UISprite>();
			}
		}

		/// <summary>The choice menu's prefab: two choice buttons "choice_0" and "choice_1" under its item parent, and
		/// a position, backing height and sprite per choice count and colour.</summary>
		static void Wire(StoryChoiceController choice, Transform scene) {
			var parent = SceneKit.Get<Transform>(choice, "item_parent_");
			for (int id = 0; id < 2; id++) {
				GameObject item = Host.Blank("choice_" + id, parent, typeof(BoxCollider), typeof(StoryButtonTemplate), typeof(StoryChoiceItem));
				Host.Set(item.GetComponent<StoryChoiceItem>(), "id_", id);
				Host.Set(item.GetComponent<StoryChoiceItem>(), "button_", item.GetComponent<StoryButtonTemplate>());
				Fill(item.GetComponent<StoryChoiceItem>(), scene);
				Fill(item.GetComponent<StoryButtonTemplate>(), scene);
			}
			Host.Set(choice, "button_position_y_", new[] { 0, 50 });
			Host.Set(choice, "button_back_scale_y_", new[] { 1f, 1f });
			Host.Set(choice, "sprite_type_", new[] { "choice_white", "choice_red" });
		}

		/// <summary>The text window's prefab: two lines of 20 character cells (labels named by their index); the
		/// return button shows with the window.</summary>
		static void Wire(TextWindow window, Transform scene) {
			var lines = new List<TextWindowLine>();
			for (int i = 0; i < 2; i++) {
				GameObject line = Host.Blank("line_" + i, window.transform, typeof(TextWindowLine));
				for (int c = 0; c < 20; c++) Host.Blank(c.ToString(), line.transform, typeof(UILabel));
				Fill(line.GetComponent<TextWindowLine>(), scene);
				lines.Add(line.GetComponent<TextWindowLine>());
			}
			Host.Set(window, "lines_", lines);
			Host.Set(window, "hide_include_return_button_", true);
		}

		/// <summary>The host's Fill, for a whole scene: an empty reference to one of the game's own components that
		/// the scene already holds (a manager, a controller) points at it, as scene references do.</summary>
		static void Fill(Component c, Transform scene) { Host.Fill(c, c.transform, 0, 0, t => Shared(t, scene)); }

		/// <summary>Components the scene's prefabs carry beside another that the code reaches for with GetComponent.</summary>
		static readonly Dictionary<Type, Type> companions_ = new Dictionary<Type, Type> {
			[typeof(UIScrollView)] = typeof(UIPanel),
			[typeof(Academy.CustomShader.MonoToneEffect)] = typeof(Camera),
			[typeof(Academy.Story.StoryButtonTemplate)] = typeof(StoryObjectBase),
			[typeof(Academy.Common.SetBinderTexture)] = typeof(UITexture),
		};

		static bool Sharable(Type t) {
			return t.Assembly == typeof(GameSystem).Assembly && t != typeof(Academy.UI.ButtonTemplate) && t != typeof(Academy.UI.DecisionButton)
				&& t != typeof(Academy.Story.StoryButtonTemplate) && t != typeof(Academy.Common.SetBinderTexture);
		}

		/// <summary>The scene's one component of a game type that is not a widget or button.</summary>
		static Component Shared(Type t, Transform scene) {
			if (!Sharable(t)) return null;
			foreach (Component c in scene.GetComponentsInChildren<Component>(true))
				if (t.IsInstanceOfType(c)) return c;
			return null;
		}

		/// <summary>The Story scene: StoryController with its StoryManager and AdvLuaController.</summary>
		public static void BuildStory() { SceneKit.Build(BuildAdv(typeof(StoryController), typeof(StoryManager))); }

		/// <summary>The Introduce scene: IntroduceSceneController with its IntroduceManager and AdvLuaController, two
		/// characters in its line-up (ids 1 and 2; the manager's rows place one or two), the scroll plate the player taps,
		/// the camera, and the UI root scaled as NGUI's (2 / screen height a unit); and the characters' prefabs that
		/// their asset bundles hold.</summary>
		public static void BuildIntroduce() {
			foreach (var (name, id) in new[] { ("player_male", 1), ("player_female", 1), ("rin", 2) }) CharacterPrefab(name, id);
			SceneKit.Build(root => {
				root.parent.localScale = Vector3.one * (2f / Screen.height);	// the UI root
				var controller = (Academy.Introduce.IntroduceSceneController)BuildAdv(typeof(Academy.Introduce.IntroduceSceneController), typeof(Academy.Introduce.IntroduceManager), root);
				for (int id = 1; id <= 2; id++) {
					var chara = Host.Blank("chara_" + id, controller.characters_root_transform, typeof(AdvCharacter)).GetComponent<AdvCharacter>();
					chara.id = id;
					chara.scene_controller = controller;
				}
				var xs = new[] { new List<float> { 0f }, new List<float> { -160f, 160f } };
				var rows = SceneKit.Structs(typeof(Academy.Introduce.IntroduceManager), "PosList", 2, (i, row) => Host.Set(row, "pos_x_", xs[i]));
				Host.Set(SceneKit.Get<object>(controller, "manager_"), "characters_", rows);
				GameObject scroll = Host.Blank("scroll", controller.transform, typeof(UIScrollView), typeof(UIPanel), typeof(BoxCollider), typeof(Academy.UI.DecisionButton));
				Host.Set(controller, "scroll_", scroll.GetComponent<UIScrollView>());
				// The camera sits outside the UI root, as its projection ignores the root's scale.
				GameObject camera = Host.Blank("Camera", null, typeof(Camera));
				camera.SetActive(true);
				Host.Set(controller, "main_camera_", camera);
				FillScene(root);
				// No introduction asks a question and nothing here initialises the choice menu: it stays inactive.
				foreach (StoryChoiceController choice in root.GetComponentsInChildren<StoryChoiceController>(true)) choice.gameObject.SetActive(false);
				return controller;
			});
		}

		/// <summary>A character's prefab (in its asset bundle): AdvCharacterSprite2 with its panel, its character id, and
		/// each layer's texture widget placed at the prefab's root; its touch box is the one Initialize adds.</summary>
		static void CharacterPrefab(string name, int id) {
			GameObject go = Host.Blank(name, null, typeof(UIPanel), typeof(AdvCharacterSprite2));
			var sprite = go.GetComponent<AdvCharacterSprite2>();
			Host.Set(sprite, "character_id_", id);
			Host.Fill(sprite, go.transform);
			Host.Set(sprite, "collider_", null);
			foreach (FieldInfo f in typeof(AdvCharacterSprite2).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
				if (f.FieldType.Name == "CharacterSpriteData") Host.Set(f.GetValue(sprite), "pos_list_", new List<Transform> { go.transform });
			Engine.RegisterResource(name + ".prefab", go);
		}

		/// <summary>A novel scene's objects: its controller, manager and AdvLuaController, the rest filled.</summary>
		static Func<Transform, Academy.Common.SceneControllerBase> BuildAdv(Type controller_type, Type manager_type) {
			return root => { var c = BuildAdv(controller_type, manager_type, root); FillScene(root); return c; };
		}

		static Academy.Story.BaseClass.StorySceneControllerBase BuildAdv(Type controller_type, Type manager_type, Transform root) {
			GameObject scene = Host.Blank(controller_type.Name, root, controller_type);
			GameObject manager = Host.Blank(manager_type.Name, scene.transform, manager_type);
			GameObject lua = Host.Blank("AdvLuaController", scene.transform, typeof(AdvLuaController));
			var controller = (Academy.Story.BaseClass.StorySceneControllerBase)scene.GetComponent(controller_type);
			Host.Set(controller, "manager_", manager.GetComponent(manager_type));
			Host.Set(controller, "lua_controller_", lua.GetComponent<AdvLuaController>());
			Host.Set(controller, "characters_root_transform_", Host.Blank("characters", scene.transform).transform);
			return controller;
		}

		/// <summary>The BookShelf scene (with the launcher and header): BookShelfController with its state machine and
		/// shelf list (a table), and the shelf and book prefabs the list spawns.</summary>
		public static void BuildBookShelf() {
			SceneKit.Build(root => {
				SceneKit.Atlases(root, "Common", "BookShelf");
				GameObject scene = Host.Blank("BookShelf", root, typeof(BookShelf.BookShelfController), typeof(BookShelf.BookShelfState));
				GameObject list = Host.Blank("BookShelfList", scene.transform, typeof(UITable), typeof(UIPanel), typeof(UIScrollView), typeof(BookShelf.BookShelfList));
				GameObject shelf = Host.Blank("BookShelfObject", list.transform, typeof(UISprite), typeof(BookShelf.BookShelfObject));
				GameObject book = Host.Blank("BookObject", list.transform, typeof(UISprite), typeof(BoxCollider), typeof(Academy.UI.DecisionButton), typeof(BookShelf.BookObject));
				Host.Set(list.GetComponent<BookShelf.BookShelfList>(), "book_shelf_prefab_", shelf.GetComponent<BookShelf.BookShelfObject>());
				Host.Set(list.GetComponent<BookShelf.BookShelfList>(), "book_prefab_", book.GetComponent<BookShelf.BookObject>());
				FillScene(root);
				shelf.SetActive(false);
				book.SetActive(false);
				return scene.GetComponent<BookShelf.BookShelfController>();
			}, true);
		}
	}
}
