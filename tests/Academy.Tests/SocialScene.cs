using System;
using System.Linq;
using System.Reflection;
using Academy.Common;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>Scenes of the social jobs (class room, friends, profile), built as the engine's scene files would
	/// hold them, on top of the start (Host.Boot) with a logged-in player.</summary>
	static class SocialScene {
		public const int UserId = 77;

		/// <summary>Boots to the title, lets its start download the resources, and sets what login leaves behind: the player and the texts
		/// the social scenes show.</summary>
		public static GameServer.Server Boot(string folder) {
			GameConfig.SetConnectServer("", "", 1);	// the addresses the code starts with, whatever ran before
			GameServer.Server server = TitleScene.BootToTitle(folder);
			TitleScene.Download();
			GameSystem.user.parameter.user_id = UserId;
			GameSystem.user.parameter.user_name = "Player";
			GameSystem.user.parameter.friendId = "3000000077";
			GameSystem.user.personal_info = new API.PersonalInfo();	// no birthday registered yet
			GameSystem.instance.is_login = true;
			GameConfig.SetSharedSecurityKey(GameServer.Server.SharedSecurityKey);
			GameTextBank.GameTextList.Load(Texts);
			CRI.AtomAudioPlayer.SetSoundData(@"[{""sheet_name"":""bgm_i_v1"",""cue_name"":""bgm_myroom""}]", @"[{""sheet_name"":""BGM_MYROOM"",""cue_name"":""bgm_myroom""}]", "[ ]");
			return server;
		}

		/// <summary>The log for a failure message: its first exceptions and its last lines.</summary>
		public static string Trace() {
			return string.Join("\n", Engine.Log.Where(l => l.StartsWith("Exception")).Distinct().Take(3).Concat(Engine.Log.TakeLast(20)));
		}

		/// <summary>What the prefabs hold beside each part: a texture setter sits on its UITexture.</summary>
		public static void Complete(GameObject root) {
			foreach (SetBinderTexture setter in root.GetComponentsInChildren<SetBinderTexture>(true))
				if (setter.GetComponent<UITexture>() == null) setter.gameObject.AddComponent<UITexture>();
			// A part's reference to the part above it (a list's ranking, a schedule's detail) points up the tree, where
			// the start's filling made a blank child.
			foreach (MonoBehaviour part in root.GetComponentsInChildren<MonoBehaviour>(true))
				for (Type t = part.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (!(f.GetValue(part) is Component blank) || blank == null || blank.transform.parent != part.transform || blank.name != f.Name.Trim('_')) continue;
						// A button a prefab wires is one that decides (the base class does nothing on a click).
						if (blank.GetType() == typeof(Academy.UI.ButtonTemplate)) {
							GameObject holder = blank.gameObject;
							UnityEngine.Object.DestroyImmediate(blank);
							f.SetValue(part, holder.AddComponent<Academy.UI.DecisionButton>());
							continue;
						}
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
						list.Add(new ScaleCurveAnimation.ScaleCurveData { animation_ = Curve(), scale_point_ = Vector3.one * size });
			}
		}
		/// <summary>An animation curve from 0 to 1 in a tenth of a second.</summary>
		static AnimationCurve Curve() {
			return new AnimationCurve { keys = new[] { new Keyframe { time = 0, value = 0 }, new Keyframe { time = 0.1f, value = 1 } } };
		}

		/// <summary>The texts of the master data's message list that the social scenes show.</summary>
		const string Texts = @"[
			{""scene"":""ClassRoom"",""tag"":""CLASS_ROOM_TEXT_02"",""text"":""Lv""},
			{""scene"":""ClassRoom"",""tag"":""CLASS_ROOM_TEXT_03"",""text"":""組""},
			{""scene"":""ClassRoom"",""tag"":""CLASS_ROOM_TEXT_04"",""text"":""pt""},
			{""scene"":""ClassRoom"",""tag"":""CLASS_ROOM_TEXT_05"",""text"":""位""},
			{""scene"":""ClassRoom"",""tag"":""CLASS_ROOM_TEXT_09"",""text"":""に""},
			{""scene"":""ClassRoom"",""tag"":""CLASS_ROOM_TEXT_12"",""text"":""のダメージ""},
			{""scene"":""ClassRoom"",""tag"":""CLASS_ROOM_TEXT_16"",""text"":""データがありません""},
			{""scene"":""ClassRoom"",""tag"":""CLASS_ROOM_TEXT_17"",""text"":""ログがありません""},
			{""scene"":""Twitter"",""tag"":""TW_CLASS_ROOM"",""text"":""{0}期生 {1}組""},
			{""scene"":""Facebook"",""tag"":""FB_CLASS_ROOM"",""text"":""{0}期生 {1}組""},
			{""scene"":""LINE"",""tag"":""LINE_CLASS_ROOM"",""text"":""{0}期生 {1}組""},
			{""scene"":""Twitter"",""tag"":""TW_FRIENDROOM"",""text"":""{0} {1}""},
			{""scene"":""Facebook"",""tag"":""FB_FRIENDROOM"",""text"":""{0} {1}""},
			{""scene"":""LINE"",""tag"":""LINE_FRIENDROOM"",""text"":""{0} {1}""},
			{""scene"":""Friend"",""tag"":""FRIEND_TEXT_01"",""text"":""フレンドがいません""},
			{""scene"":""Friend"",""tag"":""FRIEND_TEXT_02"",""text"":""承認待ちはいません""},
			{""scene"":""Friend"",""tag"":""FRIEND_TEXT_03"",""text"":""申請中はいません""},
			{""scene"":""Friend"",""tag"":""FRIEND_TEXT_07"",""text"":""承認しますか？""},
			{""scene"":""Friend"",""tag"":""FRIEND_TEXT_08"",""text"":""申請を取り消しますか？""},
			{""scene"":""Friend"",""tag"":""FRIEND_TEXT_17"",""text"":""日前""},
			{""scene"":""Friend"",""tag"":""FRIEND_TEXT_18"",""text"":""時間前""},
			{""scene"":""Friend"",""tag"":""FRIEND_TEXT_19"",""text"":""分前""},
			{""scene"":""Friend"",""tag"":""FRIEND_TEXT_12"",""text"":""にフレンド申請しますか？""},
			{""scene"":""Friend"",""tag"":""FRIEND_TEXT_15"",""text"":""フレンド申請しました""},
			{""scene"":""Profile"",""tag"":""PROFILE_TEXT_01"",""text"":""21文字まで""},
			{""scene"":""CharacterMake"",""tag"":""CHARACTER_MAKE_TEXT_02"",""text"":""年""},
			{""scene"":""CharacterMake"",""tag"":""CHARACTER_MAKE_TEXT_03"",""text"":""月""},
			{""scene"":""CharacterMake"",""tag"":""CHARACTER_MAKE_TEXT_04"",""text"":""日""},
			{""scene"":""CharacterMake"",""tag"":""CHARACTER_MAKE_TEXT_13"",""text"":""よろしいですか？""},
			{""scene"":""CharacterMake"",""tag"":""CHARACTER_MAKE_TEXT_14"",""text"":""登録しました""}
		]";
	}
}
