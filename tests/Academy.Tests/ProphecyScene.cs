using System;
using System.Reflection;
using Academy.Common;
using UnityEngine;

namespace Academy.Tests {
	/// <summary>The prophecy group's scenes, built as Unity's scene loading would: the start (Host.Boot), the player
	/// as login leaves it, then a scene's GameSystemInitializer, controller and state machine with their serialised
	/// fields filled the way host/ fills a prefab's.</summary>
	public static class ProphecyScene {
		/// <summary>Logs in as the program does (SceneKit.Login: the master data the group's scenes read comes with the
		/// download; the account's tutorials finished, before sets the rest first). The GameSystem prefab (host/Host.cs)
		/// holds the launcher's buttons with their badges and the header's move curves.</summary>
		public static GameServer.Server Boot(string folder, Action<GameServer.Server, GameServer.Server.Player> before = null) {
			// The tutorials finished (the server's, which /tutorial/finished brings), so no tutorial question interrupts.
			return SceneKit.Login(folder, (s, player) => {
				player.tutorials.AddRange(Array.ConvertAll((Academy.Tutorial.TutorialContrller.TutorialSequence[])Enum.GetValues(typeof(Academy.Tutorial.TutorialContrller.TutorialSequence)), t => (int)t));
				before?.Invoke(s, player);
			});
		}

		/// <summary>Objects the game's prefabs give a component that the code fetches with GetComponent: (owner,
		/// field, component).</summary>
		static readonly (Type owner, string field, Type component)[] needs_ = {
			(typeof(Academy.Common.SpriteNumber), "sprite_obj_", typeof(UISprite)),
			(typeof(Academy.Prophecy.AnswerButton), "ride_badge_", typeof(UISprite)),
			(typeof(Academy.Common.UiLabelSet), "label_object_", typeof(UILabel)),
			(typeof(Academy.UI.TimeLineScroll), "text_obj_", typeof(UILabel)),
		};

		/// <summary>A CS-log controller and its state machine share one object in the game's prefabs.</summary>
		static void CsLog(GameObject root) {
			foreach (Academy.CsLog.CsLogState state in root.GetComponentsInChildren<Academy.CsLog.CsLogState>(true))
				if (state.GetComponent<Academy.CsLog.CsLogController>() == null) ((Component)state).gameObject.SetActive(false);
			foreach (Academy.CsLog.CsLogController log in root.GetComponentsInChildren<Academy.CsLog.CsLogController>(true)) {
				Academy.CsLog.CsLogState state = log.GetComponent<Academy.CsLog.CsLogState>() ?? log.gameObject.AddComponent<Academy.CsLog.CsLogState>();
				Host.Set(log, "cs_log_state_", state);
			}
		}

		/// <summary>Gives a filled tree what the game's prefabs hold beyond the filling: CS-log pairs, move curves,
		/// decision buttons, texture widgets under binders, and the components in needs_.</summary>
		public static void Ready(GameObject root) {
			CsLog(root);
			SceneKit.Curves(root.transform, 0.1f);	// a move curve runs from 0 to 1 in a tenth of a second where none is set
			SceneKit.Buttons(root);
			// A binder draws into the texture widget beside it.
			foreach (Academy.Common.SetBinderTexture binder in root.GetComponentsInChildren<Academy.Common.SetBinderTexture>(true))
				if (binder.GetComponent<UITexture>() == null) binder.gameObject.AddComponent<UITexture>();
			SceneKit.Needs(root, needs_);
			// A share button names its network (Twitter unless the prefab says otherwise).
			foreach (MonoBehaviour part in root.GetComponentsInChildren<MonoBehaviour>(true))
				foreach (var (field, type) in new[] { ("line_button_", Academy.SNSButton.SNSType.Line), ("face_book_button_", Academy.SNSButton.SNSType.Facebook) })
					if (part.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(part) is Academy.SNSButton button) button.snsType = type;
		}

		/// <summary>Effects are art in the asset bundles of the effect packs, which the effect managers bind and load
		/// themselves: blank prefabs (a "body" child with its animator), registered under the bundles' asset names.</summary>
		public static System.Collections.Generic.Dictionary<string, GameObject> Effects(params string[] names) {
			var made = new System.Collections.Generic.Dictionary<string, GameObject>();
			foreach (string name in names) {
				GameObject go = Host.Blank(name, null);
				Host.Blank("body", go.transform, typeof(Animator));
				Engine.RegisterResource(name + ".prefab", go);
				made[name] = go;
			}
			return made;
		}

		/// <summary>A page-number widget whose page icon prefab and arrows carry their sprites.</summary>
		public static Academy.Common.PageNumList PageNumList(Transform parent) {
			GameObject go = Host.Blank("page_num_list", parent, typeof(Academy.Common.PageNumList));
			if (parent == null) Engine.Prefab(go);
			Host.Set(go.GetComponent<Academy.Common.PageNumList>(), "icon_obj_", SceneKit.Prefab(Ready, "page_icon", null, typeof(UISprite)).transform);
			Host.Set(go.GetComponent<Academy.Common.PageNumList>(), "left_arrow_", Host.Blank("left_arrow", go.transform, typeof(UISprite)));
			Host.Set(go.GetComponent<Academy.Common.PageNumList>(), "right_arrow_", Host.Blank("right_arrow", go.transform, typeof(UISprite)));
			Host.Fill(go.GetComponent<Academy.Common.PageNumList>(), go.transform);
			return go.GetComponent<Academy.Common.PageNumList>();
		}

		/// <summary>A serialised array of [Serializable] objects as Unity leaves it: n new elements, each filled.</summary>
		public static Array Elements(object target, string field, int n, Transform parent) {
			FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			Array a = Array.CreateInstance(f.FieldType.GetElementType(), n);
			for (int i = 0; i < n; i++) {
				object e = Activator.CreateInstance(f.FieldType.GetElementType(), true);
				Host.Fill(e, parent);
				a.SetValue(e, i);
			}
			f.SetValue(target, a);
			return a;
		}
	}
}
