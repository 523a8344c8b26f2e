// Stands in for Unity's UnityEngine.Object: Unity's null rules (a destroyed object equals null), names, instance ids,
// Destroy at the end of the frame, Instantiate (clones a GameObject tree, remapping references inside it),
// DontDestroyOnLoad and FindObject(s)OfType. No native side: everything is plain managed state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
		DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
	}

	public class Object
	{
		static int next_id_;
		int id_ = System.Threading.Interlocked.Increment(ref next_id_);
		string name_ = "";
		internal bool destroyed_;
		internal bool dont_destroy_on_load_;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return name_; }
		internal virtual void SetName(string value) { name_ = value; }

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return id_; }

		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
		public override int GetHashCode() { return id_; }

		///<summary>After a shallow copy: take copies of what must not be shared with the original.</summary>
		internal virtual void OwnState() { }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed_; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// --- destroying ---

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so any live object is destroyed at once;
		/// Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dont_destroy_on_load_ = true;
			else target.dont_destroy_on_load_ = true;
		}

		// --- finding ---

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		internal static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				// When asked for GameObject or a base of it such as Object, this returns only
				// GameObjects and never their components; Unity's
				// FindObjectsOfType(typeof(Object)) returns the components too.
				if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
				foreach (Component c in go.components_)
					if (!IsNull(c) && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			var typed = new T[all.Length];
			for (int i = 0; i < all.Length; i++) typed[i] = (T)all[i];
			return typed;
		}

		// --- cloning ---

		public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// An asset is only shallow-copied, so apart from what an OwnState override copies, the
			// clone shares its inner lists and arrays with the original; Unity duplicates an
			// asset's serialised data.
			if (source == null)
			{
				// an asset (texture, material, scriptable object...): a shallow copy
				Object copy = (Object)original.MemberwiseClone();
				copy.destroyed_ = false;
				copy.dont_destroy_on_load_ = false;
				copy.id_ = System.Threading.Interlocked.Increment(ref next_id_);
				copy.name = original.name + "(Clone)";
				copy.OwnState();
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(source, map);
			root.name = source.name + "(Clone)";
			if (placed) { root.transform.localPosition = position; root.transform.localRotation = rotation; }
			else { root.transform.localPosition = source.transform.position; root.transform.localRotation = source.transform.rotation; }
			var copier = new FieldCopier(map);
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform)) copier.CopyFields(c, (Component)pair.Value);
			Engine.Register(root, true);
			root.Activate();
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, false);
			go.active_self_ = source.active_self_;
			go.layer = source.layer;
			go.tag = source.tag;
			go.hideFlags = source.hideFlags;
			map[source] = go;
			Transform st = source.transform, ct = go.transform;
			map[st] = ct;
			ct.local_position_ = st.local_position_;
			ct.local_rotation_ = st.local_rotation_;
			ct.local_scale_ = st.local_scale_;
			foreach (Component c in source.components_)
			{
				if (IsNull(c) || c is Transform) continue;
				Component copy = go.CreateComponent(c.GetType());
				map[c] = copy;
			}
			foreach (Transform child in st.children_)
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.parent_ = ct;
				ct.children_.Add(cc.transform);
			}
			return go;
		}

		/// <summary>Copies the fields Unity would serialise, pointing references inside the cloned tree at the clones.</summary>
		sealed class FieldCopier
		{
			readonly Dictionary<Object, Object> map_;
			readonly Dictionary<object, object> copies_ = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			public FieldCopier(Dictionary<Object, Object> map) { map_ = map; }

			public void CopyFields(object from, object to)
			{
				for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					if (t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// the engine's own components (colliders, renderers...) keep all their state, as Unity's native side does
						if (!Serialized(f) && t.Assembly != typeof(Object).Assembly) continue;
						bool ok;
						object v = Copy(f.GetValue(from), out ok);
						if (ok) f.SetValue(to, v);
					}
				}
				if (from is Behaviour b) ((Behaviour)to).enabled_ = b.enabled_;
			}

			static bool Serialized(FieldInfo f)
			{
				if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
				return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
			}

			object Copy(object v, out bool ok)
			{
				ok = true;
				if (v == null) return null;
				if (v is Object o) return o != null && map_.TryGetValue(o, out Object m) ? m : v;
				Type t = v.GetType();
				// a game's [Serializable] struct is copied field by field below, so that its references are remapped too
				if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && (!t.IsSerializable || t.Assembly == typeof(Object).Assembly))) return v;
				// An instance that several fields share gets one shared copy here, while Unity's
				// serialiser without SerializeReference gives each field its own copy.
				if (copies_.TryGetValue(v, out object done)) return done;
				if (v is Array a)
				{
					Array na = Array.CreateInstance(t.GetElementType(), a.Length);
					copies_[v] = na;
					for (int i = 0; i < a.Length; i++) { bool eok; object e = Copy(a.GetValue(i), out eok); na.SetValue(eok ? e : null, i); }
					return na;
				}
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					var nl = (IList)Activator.CreateInstance(t);
					copies_[v] = nl;
					foreach (object e in (IList)v) { bool eok; object ce = Copy(e, out eok); nl.Add(eok ? ce : null); }
					return nl;
				}
				if (t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !(v is IDictionary))
				{
					// Made by its constructor, as Unity's deserialiser does: fields it does not serialise keep their initial values.
					object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
						? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
					copies_[v] = n;
					for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
						foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							// Inside a nested object this copies every field except NonSerialized
							// ones, including private and readonly fields; Unity copies only
							// public and SerializeField fields there.
							if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
							bool fok;
							object fv = Copy(f.GetValue(v), out fok);
							f.SetValue(n, fok ? fv : f.GetValue(v));
						}
					return n;
				}
				ok = false;	// not serialised by Unity: the clone keeps its own value
				return null;
			}
		}
	}
}
