using System;
using System.Linq;
using System.Reflection;
using Academy.Common;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>Scenes of the social jobs (class room, friends, profile), built as the engine's scene files would
	/// hold them, on top of the start (Host.Boot) with a logged-in player.</summary>
	static class SocialScene {
		/// <summary>Logs in as the program does (SceneKit.Login: the texts the social scenes show come with the download;
		/// the account named Player, no birthday registered yet; before sets more of it).</summary>
		public static GameServer.Server Boot(string folder, Action<GameServer.Server.Player> before = null) {
			return SceneKit.Login(folder, (_, player) => { player.name = "Player"; before?.Invoke(player); });
		}

		/// <summary>The log for a failure message: its first exceptions and its last lines.</summary>
		public static string Trace() {
			return string.Join("\n", Engine.Log.Where(l => l.StartsWith("Exception")).Distinct().Take(3).Concat(Engine.Log.TakeLast(20)));
		}

		/// <summary>What the prefabs hold beside each part: a texture setter sits on its UITexture.</summary>
		public static void Complete(GameObject root) {
			foreach (SetBinderTexture setter in root.GetComponentsInChildren<SetBinderTexture>(true))
				if (setter.GetComponent<UITexture>() == null) setter.gameObject.AddComponent<UITexture>();
			// A notice board holds the banner it clones for each banner login brings, and its page icons (as the room's).
			foreach (Academy.MyRoom.NoticeInfo notice in root.GetComponentsInChildren<Academy.MyRoom.NoticeInfo>(true))
				if (SceneKit.Get<Transform>(notice, "banner_base_")?.GetComponent<UIDragScrollView>() == null) {
					Host.Set(notice, "banner_base_", RoomScene.Banner());
					RoomScene.Wire(notice.gameObject);
				}
			// A button a prefab wires is one that decides (the base class does nothing on a click).
			SceneKit.Buttons(root);
			// A part's reference to the part above it (a list's ranking, a schedule's detail) points up the tree, where
			// the start's filling made a blank child.
			foreach (MonoBehaviour part in root.GetComponentsInChildren<MonoBehaviour>(true))
				for (Type t = part.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (!(f.GetValue(part) is Component blank) || blank == null || blank.transform.parent != part.transform || blank.name != f.Name.Trim('_')) continue;
						// The CS log is a scene object of its own that the SNS buttons find when they need it.
						if (blank is Academy.CsLog.CsLogController) { f.SetValue(part, null); UnityEngine.Object.DestroyImmediate(blank.gameObject); continue; }
						if (!typeof(MonoBehaviour).IsAssignableFrom(f.FieldType)) continue;
						Component above = null;
						for (Transform up = part.transform; up != null && above == null; up = up.parent) above = up.GetComponent(f.FieldType);
						if (above == null || above == part) continue;
						f.SetValue(part, above);
						UnityEngine.Object.DestroyImmediate(blank.gameObject);
					}
			// The panels learn their scene controller in Preparation: a prefab holds none.
			foreach (Academy.ClassRoom.ClassRoomObjectBase panel in root.GetComponentsInChildren<Academy.ClassRoom.ClassRoomObjectBase>(true))
				if (panel.class_room_ != null && panel.class_room_.gameObject != root) { UnityEngine.Object.DestroyImmediate(panel.class_room_.gameObject); panel.class_room_ = null; }
			// A number is drawn with digit sprites.
			foreach (MonoBehaviour number in root.GetComponentsInChildren<MonoBehaviour>(true).Where(n => n is SpriteNumber || n is NumberSprite))
				if (SceneKit.Get<object>(number, "sprite_obj_") is Transform digit && digit.GetComponent<UISprite>() == null) digit.gameObject.AddComponent<UISprite>();
			// A time line spawns labels.
			foreach (Academy.UI.TimeLineScroll line in root.GetComponentsInChildren<Academy.UI.TimeLineScroll>(true))
				if (SceneKit.Get<GameObject>(line, "text_obj_").GetComponent<UILabel>() == null) SceneKit.Get<GameObject>(line, "text_obj_").AddComponent<UILabel>();
			SceneKit.Curves(root.transform, 0.1f, false);
			// A scale curve closes (0) and opens (1).
			foreach (ScaleCurveAnimation scale in root.GetComponentsInChildren<ScaleCurveAnimation>(true)) {
				var list = SceneKit.Get<System.Collections.Generic.List<ScaleCurveAnimation.ScaleCurveData>>(scale, "scale_curve_data_list_");
				if (list.Count == 0)
					foreach (float size in new[] { 0f, 1f })
						list.Add(new ScaleCurveAnimation.ScaleCurveData { animation_ = Host.Curve(0.1f), scale_point_ = Vector3.one * size });
			}
		}
	}
}
