// Stands in for Unity's GameObject: a named node with a Transform and components, active flags with
// OnEnable/OnDisable, AddComponent (Awake/OnEnable at once), GetComponent(s)(InChildren), SendMessage, Find by name or tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components_ = new List<Component>();
		internal bool active_self_ = true;
		internal bool prefab_;
		[ThreadStatic] internal static GameObject constructing_for_;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool register)
		{
			this.name = name;
			CreateComponent(typeof(Transform));
			if (register) Engine.Register(this, false);
		}

		public Transform transform { get { return (Transform)components_[0]; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return active_self_; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed_) return false;
				for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent_)
					if (!t.gameObject.active_self_) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (active_self_ == value || destroyed_) return;
			if (value)
			{
				active_self_ = true;
				Activate();
			}
			else
			{
				var was = new List<GameObject>();
				CollectTree(was, true);
				active_self_ = false;
				Deactivated(was);
			}
		}

		/// <summary>After this subtree became active: Awake where not yet called, OnEnable on enabled behaviours.</summary>
		internal void Activate()
		{
			if (!activeInHierarchy) return;
			var now = new List<GameObject>();
			CollectTree(now, true);
			foreach (GameObject g in now)
				foreach (MonoBehaviour mb in g.Behaviours())
					if (!mb.destroyed_ && g.activeInHierarchy) Engine.Enable(mb);
		}

		/// <summary>After these objects became inactive: OnDisable on enabled behaviours; their coroutines stop.</summary>
		internal static void Deactivated(List<GameObject> was)
		{
			foreach (GameObject g in was)
				foreach (MonoBehaviour mb in g.Behaviours())
				{
					if (mb.destroyed_) continue;
					mb.StopAllCoroutines();
					if (mb.enabled_ && mb.awoken_) Engine.Call(mb, "OnDisable");
				}
		}

		/// <summary>This object and its descendants (only those active in the hierarchy when activeOnly).</summary>
		internal void CollectTree(List<GameObject> into, bool activeOnly)
		{
			if (activeOnly && !activeInHierarchy) return;
			into.Add(this);
			foreach (Transform child in transform.children_.ToArray())
				if (!activeOnly || child.gameObject.active_self_) child.gameObject.CollectTree(into, activeOnly);
		}

		internal MonoBehaviour[] Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (Component c in components_) if (c is MonoBehaviour mb) list.Add(mb);
			return list.ToArray();
		}

		internal Component CreateComponent(Type type)
		{
			GameObject before = constructing_for_;
			constructing_for_ = this;
			try
			{
				var c = (Component)Activator.CreateInstance(type, true);
				c.game_object_ = this;
				components_.Add(c);
				return c;
			}
			finally { constructing_for_ = before; }
		}

		// --- components ---

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>
		/// DisallowMultipleComponent is not checked, so a second copy of such a type is added,
		/// whereas Unity refuses it.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform) || destroyed_) return destroyed_ ? null : transform;
			foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				var rc = (RequireComponent)a;
				foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
			}
			Component c = CreateComponent(componentType);
			if (c is MonoBehaviour mb && activeInHierarchy) Engine.Enable(mb);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components_) if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		/// <summary>
		/// Internal in this stub, whereas Unity's GetComponents is public.
		/// </summary>
		internal T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components_) if (!IsNull(c) && c is T t) list.Add(t);
			return list.ToArray();
		}

		internal Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in transform.children_.ToArray())
			{
				c = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			var tree = new List<GameObject>();
			CollectTree(tree, !includeInactive);
			foreach (GameObject g in tree) results.AddRange(g.GetComponents<T>());
		}

		// --- messages ---

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components_.ToArray())
				if (c is MonoBehaviour && !IsNull(c) && Engine.Call(c, methodName, value, value != null, true)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// --- finding ---

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject go in Engine.AllObjects())
				{
					if (!go.activeInHierarchy || go.name != parts[0]) continue;
					if (name.StartsWith("/") && go.transform.parent_ != null) continue;
					Transform t = go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.AllObjects())
				if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		/// <summary>
		/// Any string is compared as it stands, so a tag that was never defined gives an empty
		/// array here (and null from FindWithTag), unlike Unity, which throws a UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject go in Engine.AllObjects()) if (go.activeInHierarchy && go.tag == tag) list.Add(go);
			return list.ToArray();
		}
	}
}
