// Stands in for the Unity player's own loop (the part of the engine that is not script API): the public class a host
// or a test uses to step frames, register scenes and resources and read the log. It keeps every live GameObject,
// calls the script messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, ...)
// found by reflection on any method of that name, runs coroutines, Invoke and the Animators (after Update), and
// applies Destroy at frame end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects_ = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> pending_destroys_ = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> scenes_ = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> resources_ = new Dictionary<string, Object>();
		internal static readonly List<Coroutine> coroutines_ = new List<Coroutine>();
		internal static readonly List<Invocation> invokes_ = new List<Invocation>();
		internal static readonly List<AsyncOperation> scene_loads_ = new List<AsyncOperation>();
		internal static readonly List<WWW> requests_ = new List<WWW>();
		static readonly Dictionary<(Type, string), MethodInfo> messages_ = new Dictionary<(Type, string), MethodInfo>();
		static readonly List<Action> resets_ = new List<Action>();

		///<summary>Every Debug line (also printed to the console).</summary>
		public static List<string> Log { get; } = new List<string>();
		public static int ErrorCount { get; internal set; }
		public static int ExceptionCount { get; internal set; }
		///<summary>Name of the last scene loaded.</summary>
		public static string LoadedScene { get; internal set; } = "";

		public static void RegisterScene(string name, Action build) { scenes_[name] = build; }
		///<summary>What Resources.Load(path) returns (and an asset bundle's prefab of that name); a GameObject registered
		/// here becomes a prefab (see Prefab).</summary>
		public static void RegisterResource(string path, Object asset)
		{
			if (asset is GameObject go) Prefab(go);
			resources_[path] = asset;
		}

		///<summary>Makes a tree the host built (inactive, so that no Awake ran) into a prefab asset: it leaves the scene
		/// (no messages, not found by Find or FindObjectsOfType, untouched by scene loads) and its root counts as active,
		/// so that Instantiate makes active clones.</summary>
		public static void Prefab(GameObject root)
		{
			if (Object.IsNull(root)) return;
			var tree = new List<GameObject>();
			root.CollectTree(tree, false);
			foreach (GameObject g in tree) { g.prefab_ = true; objects_.Remove(g); }
			root.active_self_ = true;
		}
		internal static Object FindResource(string path) { return path != null && resources_.TryGetValue(path, out Object o) && o != null ? o : null; }

		///<summary>A tap on the screen (at a point in pixels, the origin by default): the mouse rests there and the left
		/// mouse button is released (GetMouseButtonUp(0)) in the next frame.</summary>
		public static void TapScreen(Vector3 at = default) { Input.mouse_position_ = at; Input.mouse_up_frame_ = Time.frameCount + 1; }

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Step();
			}
			return done();
		}

		///<summary>One frame: Start, FixedUpdate, Update, Invoke, coroutines, animators, LateUpdate, end-of-frame coroutines, Destroy, scene loads.</summary>
		public static void Step()
		{
			WWW.WaitInFlight();
			Time.Advance();
			RunStarts();
			Broadcast("FixedUpdate");
			Broadcast("Update");
			RunInvokes();
			RunCoroutines(false);
			StepAnimators();
			Broadcast("LateUpdate");
			RunCoroutines(true);
			ApplyDestroys();
			RunSceneLoads();
		}

		///<summary>What another stand-in (the plugins' libraries) clears of its own statics on Reset: the scripts around
		/// the engine start anew with it, as in a new process.</summary>
		public static void OnReset(Action reset) { lock (resets_) resets_.Add(reset); }

		///<summary>Leaves the engine as a new process has it: clears the log, destroys every object (the log and counts
		/// then hold only what that teardown logged) and clears scenes, resources, time, input, the player settings the
		/// scripts set, and what the other stand-ins registered with OnReset.</summary>
		public static void Reset()
		{
			Log.Clear();
			ErrorCount = 0;
			ExceptionCount = 0;
			foreach (bool kept in new[] { false, true })	// the scene's objects first, then those kept across loads
				foreach (GameObject go in AllObjects())
					if (go.transform.parent_ == null && go.dont_destroy_on_load_ == kept) DestroyNow(go);
			objects_.Clear();
			pending_destroys_.Clear();
			coroutines_.Clear();
			invokes_.Clear();
			scene_loads_.Clear();
			requests_.Clear();
			scenes_.Clear();
			resources_.Clear();
			LoadedScene = "";
			Time.ResetTime();
			Input.Reset();
			PlayerPrefs.Unload();
			Application.targetFrameRate = -1;
			Application.runInBackground = false;
			Screen.orientation = ScreenOrientation.Portrait;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Random.seed = Environment.TickCount;
			Action[] resets;
			lock (resets_) resets = resets_.ToArray();
			foreach (Action reset in resets) reset();
		}

		// --- objects ---

		internal static GameObject[] AllObjects()
		{
			objects_.RemoveAll(g => g.destroyed_);
			return objects_.ToArray();
		}

		internal static void Register(GameObject go, bool subtree)
		{
			objects_.Add(go);
			if (subtree)
				foreach (Transform child in go.transform.children_) Register(child.gameObject, true);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pending_destroys_.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ApplyDestroys()
		{
			var due = new List<Object>();
			for (int i = 0; i < pending_destroys_.Count; i++)
			{
				if (pending_destroys_[i].Value > Time.time) continue;
				due.Add(pending_destroys_[i].Key);
				pending_destroys_.RemoveAt(i--);
			}
			foreach (Object o in due) DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				var tree = new List<GameObject>();
				go.CollectTree(tree, false);
				bool active = go.activeInHierarchy;
				if (active)
					foreach (GameObject g in tree)
						if (g.activeInHierarchy)
							foreach (MonoBehaviour mb in g.Behaviours())
								if (mb.enabled_ && mb.awoken_) Call(mb, "OnDisable");
				foreach (GameObject g in tree)
					foreach (MonoBehaviour mb in g.Behaviours())
						if (mb.awoken_) Call(mb, "OnDestroy");
				if (!Object.IsNull(go.transform.parent_)) go.transform.parent_.children_.Remove(go.transform);
				go.transform.parent_ = null;
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components_) { StopAll(c as MonoBehaviour); c.destroyed_ = true; }
					g.destroyed_ = true;
				}
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.enabled_ && mb.awoken_ && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
					if (mb.awoken_) Call(mb, "OnDestroy");
					StopAll(mb);
				}
				c.gameObject.components_.Remove(c);
				c.destroyed_ = true;
			}
			else obj.destroyed_ = true;
		}

		static void StopAll(MonoBehaviour mb)
		{
			if (ReferenceEquals(mb, null)) return;
			mb.StopAllCoroutines();
			invokes_.RemoveAll(i => ReferenceEquals(i.owner_, mb));
		}

		// --- messages ---

		internal static MethodInfo FindMessage(Type type, string name)
		{
			lock (messages_)
			{
				if (messages_.TryGetValue((type, name), out MethodInfo found)) return found;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && (found == null || m.GetParameters().Length == 0)) found = m;
					if (found != null) break;
				}
				messages_[(type, name)] = found;
				return found;
			}
		}

		///<summary>Calls the message on one behaviour; an exception is logged and the frame goes on, as in Unity.</summary>
		internal static bool Call(Component target, string name, object arg = null, bool hasArg = false, bool sent = false)
		{
			if (target.game_object_ != null && target.game_object_.prefab_) return false;
			MethodInfo m = FindMessage(target.GetType(), name);
			if (m == null) return false;
			object[] args = null;
			var ps = m.GetParameters();
			if (ps.Length == 1 && !hasArg && !sent) return false;
			if (ps.Length == 1)
			{
				object v = hasArg ? arg : null;
				if (v == null && ps[0].ParameterType.IsValueType) v = Activator.CreateInstance(ps[0].ParameterType);
				args = new object[] { v };
			}
			try
			{
				object r = m.Invoke(target, args);
				if (r is IEnumerator e && target is MonoBehaviour mb && name == "Start") mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
			catch (ArgumentException e) { Debug.LogException(e, target); }
			return true;
		}

		internal static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken_) return;
			mb.awoken_ = true;
			Call(mb, "Awake");
		}

		internal static void Enable(MonoBehaviour mb)
		{
			Awake(mb);
			if (mb.enabled_ && !mb.destroyed_ && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				bool any = false;
				foreach (GameObject go in AllObjects())
				{
					if (!go.activeInHierarchy) continue;
					foreach (MonoBehaviour mb in go.Behaviours())
					{
						if (mb.started_ || !mb.enabled_ || mb.destroyed_ || !go.activeInHierarchy) continue;
						mb.started_ = true;
						any = true;
						Call(mb, "Start");
					}
				}
				if (!any) break;
			}
		}

		static void Broadcast(string message)
		{
			foreach (GameObject go in AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in go.Behaviours())
					if (mb.started_ && mb.enabled_ && !mb.destroyed_ && go.activeInHierarchy) Call(mb, message);
			}
		}

		static void StepAnimators()
		{
			foreach (GameObject go in AllObjects())
				foreach (Component c in go.components_.ToArray())
					if (c is Animator a && a.enabled_ && !a.destroyed_ && go.activeInHierarchy) a.Step();
		}

		///<summary>The device pausing or resuming the app: OnApplicationPause(paused) on every live behaviour.</summary>
		public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }

		internal static void SendToAll(string message, object arg = null)
		{
			foreach (GameObject go in AllObjects())
				if (go.activeInHierarchy)
					foreach (MonoBehaviour mb in go.Behaviours())
						if (!mb.destroyed_) Call(mb, message, arg, arg != null);
		}

		// --- invoke ---

		internal sealed class Invocation
		{
			internal MonoBehaviour owner_;
			internal string method_;
			internal float due_;
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in invokes_.ToArray())
			{
				if (inv.due_ > Time.time || !invokes_.Contains(inv)) continue;
				if (Object.IsNull(inv.owner_)) { invokes_.Remove(inv); continue; }
				invokes_.Remove(inv);
				if (!Call(inv.owner_, inv.method_))
					Debug.LogError("Trying to Invoke method: " + inv.owner_.GetType().Name + "." + inv.method_ + " couldn't be called.");
			}
		}

		// --- coroutines ---

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines_.ToArray())
			{
				if (c.done_) continue;
				if (Object.IsNull(c.owner_)) { c.Stop(); continue; }
				if (c.Ready(endOfFrame)) c.Advance();
			}
			coroutines_.RemoveAll(c => c.done_);
		}

		// --- scenes ---

		internal static AsyncOperation LoadScene(string name)
		{
			var op = new AsyncOperation();
			op.scene_ = name ?? "";
			op.progress_ = 0.9f;
			scene_loads_.Add(op);
			return op;
		}

		static void RunSceneLoads()
		{
			foreach (AsyncOperation op in scene_loads_.ToArray())
			{
				if (!op.allowSceneActivation) continue;
				scene_loads_.Remove(op);
				foreach (GameObject go in AllObjects())
					if (go.transform.parent_ == null && !go.dont_destroy_on_load_) DestroyNow(go);
				LoadedScene = op.scene_;
				if (scenes_.TryGetValue(op.scene_, out Action build) && build != null)
				{
					try { build(); } catch (Exception e) { Debug.LogException(e); }
				}
				op.progress_ = 1f;
				op.done_ = true;
			}
		}
	}
}
