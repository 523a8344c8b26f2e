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
			"{\"scene\":\"Print\",\"tag\":\"PRINT_DETAIL_TEXT_01\",\"text\":\"物語\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_DETAIL_TEXT_02\",\"text\":\"+{0}{1}\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_DETAIL_TEXT_03\",\"text\":\"{0}{1}\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_TEXT_02\",\"text\":\"{0}日\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_TEXT_03\",\"text\":\"特別\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_TEXT_04\",\"text\":\"引き直し\"}," +
			"{\"scene\":\"Print\",\"tag\":\"PRINT_TEXT_05\",\"text\":\"倍\"}]";

		/// <summary>Boots the start in folder and runs it until GameSystem has loaded its instance, then does what the
		/// title and loading scenes leave behind for the room: the session key, the texts, the scene's pool.</summary>
		public static GameServer.Server Boot(string folder) {
			GameServer.Server server = Host.Boot(folder);
			Engine.Run(30);
			GameConfig.CreateGameData();
			GameConfig.SetSharedSecurityKey(GameServer.Server.SharedSecurityKey);
			GameTextBank.GameTextList.Load(Texts);
			GameSystem.scene_controller.PoolCreate("Room", GameSystem.scene_controller.gameObject);
			Curves(GameSystem.header);
			// The fade prefab's black backdrop (BackType.kBlack is its index 0).
			var black = new GameObject("back_black");
			black.transform.parent = GameSystem.fade_controller.transform;
			black.SetActive(false);
			Set(GameSystem.fade_controller, "back_object_", new[] { black });
			Set(GameSystem.fade_controller, "back_sprite_", new[] { black.AddComponent<UISprite>() });
			return server;
		}

		/// <summary>Prefab values the widgets under root rely on: the move curve a MoveCurveAnimation saves (a 0.3 s
		/// ease from the start point to the end point) and the digit sprite a SpriteNumber clones.</summary>
		public static void Curves(Component root) {
			foreach (var move in root.GetComponentsInChildren<MoveCurveAnimation>(true)) {
				var curve = Get<AnimationCurve>(move, "animation_");
				if (curve == null) Set(move, "animation_", curve = new AnimationCurve());
				if (curve.length == 0) curve.keys = new[] { new Keyframe { time = 0f, value = 0f }, new Keyframe { time = 0.3f, value = 1f } };
			}
			foreach (var number in root.GetComponentsInChildren<SpriteNumber>(true))
				if (Get<Transform>(number, "sprite_obj_").GetComponent<UISprite>() == null) Set(number, "sprite_obj_", Prefab("digit", typeof(UISprite)));
		}

		/// <summary>A GameObject (inactive root) with the components, their serialised fields filled.</summary>
		public static GameObject Make(string name, params Type[] components) {
			var go = new GameObject(name);
			go.SetActive(false);
			foreach (Type t in components) go.AddComponent(t);
			foreach (Type t in components) if (typeof(MonoBehaviour).IsAssignableFrom(t)) Fill(go.GetComponent(t), go.transform);
			return go;
		}

		/// <summary>A prefab asset made of Make's object.</summary>
		public static Transform Prefab(string name, params Type[] components) {
			GameObject go = Make(name, components);
			Curves(go.transform);
			Engine.Prefab(go);
			return go.transform;
		}

		public static void Fill(object target, Transform parent) {
			typeof(Host).GetMethod("Fill", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { target, parent, 0, 0 });
		}

		public static T Get<T>(object target, string field) {
			for (Type t = target.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return (T)f.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>Sets a field of a struct held in target's field (a serialised struct the prefab saves).</summary>
		public static void SetIn(object target, string field, string inner, object value) {
			object box = Get<object>(target, field);
			box.GetType().GetField(inner).SetValue(box, value);
			Set(target, field, box);
		}

		public static void Set(object target, string field, object value) {
			for (Type t = target.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>A decision button (the concrete button the prefabs carry) put in the ButtonTemplate field.</summary>
		public static Academy.UI.DecisionButton Button(Component owner, string field, GameObject parent = null) {
			var go = new GameObject(field.Trim('_'));
			go.transform.parent = (parent ?? owner.gameObject).transform;
			go.AddComponent<UISprite>();
			go.AddComponent<BoxCollider>();
			var button = go.AddComponent<Academy.UI.DecisionButton>();
			Fill(button, go.transform);
			Set(owner, field, button);
			return button;
		}

		/// <summary>A texture binder (with the UITexture it draws into) under owner, put in owner's field when owner has it.</summary>
		public static SetBinderTexture Binder(Component owner, string field) {
			var go = new GameObject(field.Trim('_'));
			go.transform.parent = owner.transform;
			go.AddComponent<UITexture>();
			var binder = go.AddComponent<SetBinderTexture>();
			if (owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) != null) Set(owner, field, binder);
			return binder;
		}

		/// <summary>Clicks a button (NGUI's click message) and runs a frame.</summary>
		public static void Click(Component button) {
			button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Engine.Step();
		}
	}
}
