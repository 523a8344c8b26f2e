using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Academy.Common;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>The Title group's scenes (engine assets, not in the tree), built as Unity's scene loading would: a UI
	/// root with its anchors, the scene's controller and state machine with the serialised fields their path touches
	/// (empty references filled by the host's rules), and the GameSystemInitializer, woken after the fields are set.</summary>
	static class TitleScene {
		/// <summary>Boots on a fresh folder (against a new server, or the running one given), registers the group's scenes,
		/// and takes the first-launch terms' yes so that the Title scene loads.</summary>
		public static GameServer.Server BootToTitle(string folder, GameServer.Server running = null) {
			StreamingAssets();
			GameServer.Server server = Host.Boot(folder, running);
			Register();
			Engine.Run(30);
			if (!Host.Tap("button_yes") || !Engine.RunUntil(() => Engine.LoadedScene == "Title" && UnityEngine.Object.FindObjectOfType<Title.TitleState>()?.mainState != null
				&& !GameSystem.fade_controller.IsFade(), Host.WaitFrames))
				throw new InvalidOperationException("the Title scene did not load");
			return server;
		}

		/// <summary>The app's own sound bank (StreamingAssets/i_v1.cpk, an engine asset shipped beside the player, not in
		/// persistentDataPath, which the first launch empties): the ACF (blank) and the BGM and SE cue sheets, each listing
		/// the cues the title group plays.</summary>
		static void StreamingAssets() {
			string path = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			Directory.CreateDirectory(path);
			using (ZipArchive cpk = new ZipArchive(File.Create(Path.Combine(path, "i_v1.cpk")), ZipArchiveMode.Create)) {
				cpk.CreateEntry("SoundConfig.acf");
				using (var w = new StreamWriter(cpk.CreateEntry("bgm_i_v1.acb").Open())) w.Write("bgm00_sarah\nbgm06_Academy_standard\n");
				using (var w = new StreamWriter(cpk.CreateEntry("se_i_v1.acb").Open())) w.Write("common_select\ncommon_decide\ncommon_cansel\n");
			}
			Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", path);
		}

		/// <summary>Takes the title's start, lets the resource download run and taps the screen: the Loading scene
		/// loads, with its atlases.</summary>
		public static void StartToLoading() {
			Download();
			Engine.TapScreen();
			if (!Engine.RunUntil(Loaded, Host.WaitFrames))
				throw new InvalidOperationException("the Loading scene did not load");
		}

		/// <summary>The Loading scene is in and its atlases are loaded.</summary>
		public static bool Loaded() { return Engine.LoadedScene == "Loading" && UnityEngine.Object.FindObjectOfType<SceneAtlasManager>()?.is_complete == true; }

		/// <summary>Takes the title's start and lets the resource download run (the title then waits for a tap).</summary>
		public static void Download() {
			if (!Host.Tap("title_button") || !Engine.RunUntil(() => GameConfig.game_config_data.resVer != 0 && GameObject.Find("touch_icon") != null, Host.WaitFrames))
				throw new InvalidOperationException("the resource download did not end");
		}

		/// <summary>Clicks the button a component holds in a serialised field, once no fade holds the buttons and the
		/// button is on the current layer.</summary>
		public static void Click(Component owner, string field) {
			Component button = SceneKit.Get<Component>(owner, field);
			Engine.RunUntil(() => !GameSystem.fade_controller.IsFade() && (!(button is UI.ButtonTemplate b) || b.flag == 1), Host.WaitFrames);
			SceneKit.Click(button);
		}

		public static void Register() {
			Engine.RegisterScene(SceneName.Title.ToString(), () =>
			{
				// The download queue keeps itself across scenes (DontDestroyOnLoad), so it sits on its own object.
				Host.Blank("DownloadManager", null, typeof(DownloadManager)).SetActive(true);
				Build("Title", typeof(Title.TitleController), typeof(Title.TitleState));
			});
			// The loading scene lists the common atlas: loading it binds Atlas_Android.cpk, which holds the pictures the
			// master data's load reads by bare name (AtlasController's).
			Engine.RegisterScene(SceneName.Loading.ToString(), () => { Build("Loading", typeof(Loading.LoadingController), typeof(Loading.LoadingState)); SceneKit.Atlases(null, "Common"); });
			// The home scene's own objects belong to the room group; here it is the scene that shows the launcher.
			Engine.RegisterScene(SceneName.MyRoom.ToString(), () => Build("MyRoom", true, typeof(SceneControllerBase)));
			Engine.RegisterScene(SceneName.CharacterMakeing.ToString(), () => Build("CharacterMakeing", typeof(CharacterMakeing.CharacterMakeingController), typeof(CharacterMakeing.CharacterMakeingState)));
		}

		/// <summary>A scene: the UI root, one object holding the controller (first type) and the rest, and the
		/// initializer pointing at the controller.</summary>
		static void Build(string name, params Type[] components) { Build(name, false, components); }
		static void Build(string name, bool use_launcher, params Type[] components) {
			GameObject ui_root = Host.UiRoot(typeof(UIPanel));
			Transform center = ui_root.transform.Find("centerAnchor");
			GameObject scene = Host.Blank(name, null, components);
			// A field naming another component of the scene object points at it.
			foreach (Type t in components)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
					if (Array.IndexOf(components, f.FieldType) >= 0) f.SetValue(scene.GetComponent(t), scene.GetComponent(f.FieldType));
			foreach (Type t in components) Fill(scene.GetComponent(t), center);
			foreach (Common.MoveCurveAnimation m in ui_root.GetComponentsInChildren<Common.MoveCurveAnimation>(true)) Curve(m);
			GameObject initializer = Host.Initializer(ui_root.transform, (SceneControllerBase)scene.GetComponent(components[0]), use_launcher);
			ui_root.SetActive(true);
			initializer.SetActive(true);
			scene.SetActive(true);
		}

		/// <summary>Fills the component's empty serialised fields as the host does, after giving each plain
		/// ButtonTemplate field a DecisionButton (the kind that runs its delegate when clicked), each TitlePopUp
		/// field a popup with such buttons, and each prefab field (named *_prefab_) a prefab asset.</summary>
		static void Fill(Component c, Transform parent) {
			for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					if (f.FieldType == typeof(UI.ButtonTemplate) && f.GetValue(c) == null)
						f.SetValue(c, Host.Button(f.Name, parent));
					if (f.Name.EndsWith("_prefab_") && typeof(Component).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null) {
						GameObject prefab = Host.Blank(f.Name.Trim('_'), null, f.FieldType);
						Fill(prefab.GetComponent(f.FieldType), prefab.transform);
						foreach (Common.MoveCurveAnimation m in prefab.GetComponentsInChildren<Common.MoveCurveAnimation>(true)) Curve(m);
						Engine.Prefab(prefab);
						f.SetValue(c, prefab.GetComponent(f.FieldType));
					}
					if (f.FieldType == typeof(TextAsset) && f.GetValue(c) == null) f.SetValue(c, new TextAsset(AvatarParts(f.Name.StartsWith("woman") ? 2 : 1)));
					if (f.FieldType == typeof(Title.TitlePopUp) && f.GetValue(c) == null) {
						GameObject popup = Host.Blank(f.Name.Trim('_'), parent, typeof(Title.TitlePopUp));
						Fill(popup.GetComponent<Title.TitlePopUp>(), popup.transform);
						f.SetValue(c, popup.GetComponent<Title.TitlePopUp>());
						popup.SetActive(false);	// shown by its SetData
					}
				}
			Host.Fill(c, parent);
			// What the prefabs carry as authored data: the teacher's one question, with its texts.
			if (c is CharacterMakeing.TeacherQuestion q)
				q.question_list.Add(new CharacterMakeing.TeacherQuestion.QuestionData { question_text_list_ = { "", "Are you ready?" } });
			// and the three labels of the birthday page.
			if (c is CharacterMakeing.UserSexAndBirthday b) {
				Host.Set(b, "birthday_text_list_", SceneKit.Labels(b.transform, 3));
				Host.Set(SceneKit.Get<CharacterMakeing.SelectSexButton>(b, "woman_button_"), "select_sex_type_", CharacterMakeing.CharacterMakeingController.SexType.kWoman);
				// Its pull-downs' clip and softness heights, opening (0) and closing (1), and their backgrounds' scale curves.
				foreach (Birthday.PullDownAnimation pull in b.GetComponentsInChildren<Birthday.PullDownAnimation>(true)) {
					foreach (string heights in new[] { "clip_height_list_", "softness_height_list_" })
						SceneKit.Get<List<Birthday.PullDownAnimation.AnimationData>>(pull, heights).AddRange(new[] { new Birthday.PullDownAnimation.AnimationData { scale_ = 40, height_ = 200 }, new Birthday.PullDownAnimation.AnimationData { scale_ = 240, height_ = -200 } });
					Host.Set(SceneKit.Get<Common.ScaleCurveAnimation>(pull, "back_ground_scale_move_"), "scale_curve_data_list_", new List<float> { 0f, 1f }.ConvertAll(scale => new Common.ScaleCurveAnimation.ScaleCurveData {
						animation_ = Host.Curve(0.3f), scale_point_ = Vector3.one * scale }));
				}
			}
			// The woman buttons pick woman.
			if (c is CharacterMakeing.SelectSex sex)
				Host.Set(sex.select_woman_button, "select_sex_type_", CharacterMakeing.CharacterMakeingController.SexType.kWoman);
			// The avatar's zoom, shrunk (0) and enlarged (1), over 0.3 s,
			if (c is CharacterMakeing.CharacterMakeingController maker)
				Host.Set(maker.avater_data.scale_animation_, "scale_curve_data_list_", new List<float> { 1f, 1.5f }.ConvertAll(scale => new Common.ScaleCurveAnimation.ScaleCurveData {
					animation_ = Host.Curve(0.3f), scale_point_ = Vector3.one * scale }));
			// and the parts window that slides in and out, its list pointing back at it.
			if (c is CharacterMakeing.ChangeOfClothes clothes) {
				Host.Set(clothes, "clothes_move_list_", new List<Common.MoveCurveAnimation> { Host.Blank("clothes_window", clothes.transform, typeof(Common.MoveCurveAnimation)).GetComponent<Common.MoveCurveAnimation>() });
				Host.Set(clothes.change_of_clothes_list, "change_of_clothes_", clothes);
			}
		}

		/// <summary>A move animation as the prefabs author it: a 0.3 s curve and a point for each position the
		/// screens ask for (0-4).</summary>
		static void Curve(Common.MoveCurveAnimation m) {
			Host.Set(m, "animation_", Host.Curve(0.3f));
			Host.Set(m, "point_list_", new List<Vector3> { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero });
		}

		/// <summary>A character-making parts list (a text asset of the prefab, one per sex): three hairs and three faces of
		/// that sex and three eye colours, the first of each the default, as the CDN serves their art (Server.MakeParts).</summary>
		static string AvatarParts(int sex) {
			var parts = new List<string>();
			foreach (var (category, id) in GameServer.Server.MakeParts(sex))
				parts.Add("{\"name\":\"part" + parts.Count + "\",\"category\":" + category + ",\"id\":" + id + "}");
			return "[" + string.Join(",", parts) + "]";
		}
	}
}
