using System;
using System.Reflection;
using Academy.Common;
using Academy.UI;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>The Title group's scenes (engine assets, not in the tree), built as Unity's scene loading would: a UI
	/// root with its anchors, the scene's controller and state machine with the serialised fields their path touches
	/// (empty references filled by the host's rules), and the GameSystemInitializer, woken after the fields are set.</summary>
	static class TitleScene {
		static readonly MethodInfo blank_ = typeof(Host).GetMethod("Blank", BindingFlags.NonPublic | BindingFlags.Static);
		static readonly MethodInfo set_ = typeof(Host).GetMethod("Set", BindingFlags.NonPublic | BindingFlags.Static);
		static readonly MethodInfo fill_ = typeof(Host).GetMethod("Fill", BindingFlags.NonPublic | BindingFlags.Static);

		/// <summary>Boots on a fresh folder, registers the group's scenes, and takes the first-launch terms' yes so
		/// that the Title scene loads.</summary>
		public static GameServer.Server BootToTitle(string folder) {
			GameServer.Server server = Host.Boot(folder);
			Register();
			Engine.Run(30);
			if (!Host.Tap("button_yes") || !Engine.RunUntil(() => Engine.LoadedScene == "Title" && UnityEngine.Object.FindObjectOfType<Title.TitleState>()?.mainState != null
				&& !GameSystem.fade_controller.IsFade(), Host.WaitFrames))
				throw new InvalidOperationException("the Title scene did not load");
			return server;
		}

		/// <summary>Takes the title's start, lets the resource download run and taps the screen: the Loading scene
		/// loads.</summary>
		public static void StartToLoading() {
			if (!Host.Tap("title_button") || !Engine.RunUntil(() => GameConfig.game_config_data.resVer != 0 && GameObject.Find("touch_icon") != null, Host.WaitFrames))
				throw new InvalidOperationException("the resource download did not end");
			Engine.TapScreen();
			if (!Engine.RunUntil(() => Engine.LoadedScene == "Loading", Host.WaitFrames))
				throw new InvalidOperationException("the Loading scene did not load");
		}

		public static void Register() {
			Engine.RegisterScene(SceneName.Title.ToString(), () => Build("Title", typeof(Title.TitleController), typeof(Title.TitleState), typeof(DownloadManager)));
			Engine.RegisterScene(SceneName.Loading.ToString(), () => Build("Loading", typeof(Loading.LoadingController), typeof(Loading.LoadingState)));
		}

		/// <summary>A scene: the UI root, one object holding the controller (first type) and the rest, and the
		/// initializer pointing at the controller.</summary>
		static void Build(string name, params Type[] components) {
			GameObject ui_root = Blank("UI Root", null, typeof(UIPanel));
			Blank("headerAnchor", ui_root.transform);
			Blank("footerAnchor", ui_root.transform);
			Transform center = Blank("centerAnchor", ui_root.transform).transform;
			GameObject scene = Blank(name, null, components);
			foreach (Type t in components) Fill(scene.GetComponent(t), center);
			GameObject initializer = Blank("GameSystemInitializer", null, typeof(GameSystemInitializer));
			set_.Invoke(null, new object[] { initializer.GetComponent<GameSystemInitializer>(), "ui_root_", ui_root.transform });
			set_.Invoke(null, new object[] { initializer.GetComponent<GameSystemInitializer>(), "scene_controller_", scene.GetComponent(components[0]) });
			ui_root.SetActive(true);
			initializer.SetActive(true);
			scene.SetActive(true);
		}

		/// <summary>Fills the component's empty serialised fields as the host does, after giving each plain
		/// ButtonTemplate field a DecisionButton (the kind that runs its delegate when clicked), and each TitlePopUp
		/// field a popup with such buttons.</summary>
		static void Fill(Component c, Transform parent) {
			for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					if (f.FieldType == typeof(UI.ButtonTemplate) && f.GetValue(c) == null)
						f.SetValue(c, Blank(f.Name.Trim('_'), parent, typeof(BoxCollider), typeof(DecisionButton)).GetComponent<DecisionButton>());
					if (f.FieldType == typeof(Title.TitlePopUp) && f.GetValue(c) == null) {
						GameObject popup = Blank(f.Name.Trim('_'), parent, typeof(Title.TitlePopUp));
						Fill(popup.GetComponent<Title.TitlePopUp>(), popup.transform);
						f.SetValue(c, popup.GetComponent<Title.TitlePopUp>());
					}
				}
			fill_.Invoke(null, new object[] { c, parent, 0, 0 });
		}

		static GameObject Blank(string name, Transform parent, params Type[] components) {
			return (GameObject)blank_.Invoke(null, new object[] { name, parent, components });
		}
	}
}
