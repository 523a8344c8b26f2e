// Stands in for Unity's Transform: parent and ordered children, local position/rotation/scale with the world values
// worked out through the parents, Find/FindChild by name or path, and the direction/point conversions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform parent_;
		internal readonly List<Transform> children_ = new List<Transform>();
		internal Vector3 local_position_ = Vector3.zero;
		internal Quaternion local_rotation_ = Quaternion.identity;
		internal Vector3 local_scale_ = Vector3.one;

		protected Transform() { }

		public Vector3 localPosition { get { return local_position_; } set { local_position_ = value; } }
		public Quaternion localRotation { get { return local_rotation_; } set { local_rotation_ = value; } }
		public Vector3 localScale { get { return local_scale_; } set { local_scale_ = value; } }
		public Vector3 localEulerAngles { get { return local_rotation_.eulerAngles; } set { local_rotation_ = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parent_ == null ? local_position_ : parent_.TransformPoint(local_position_); }
			set { local_position_ = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parent_ == null ? local_rotation_ : parent_.rotation * local_rotation_; }
			set { local_rotation_ = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parent_ == null ? local_scale_ : Vector3.Scale(parent_.lossyScale, local_scale_); } }

		public Transform parent { get { return parent_; } set { SetParent(value, true); } }
		/// <summary>
		/// Internal in this stub, while Unity's Transform.root is public.
		/// </summary>
		internal Transform root { get { Transform t = this; while (t.parent_ != null) t = t.parent_; return t; } }
		public int childCount { get { return children_.Count; } }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parent_)) return;
			for (Transform t = p; t != null; t = t.parent_) if (ReferenceEquals(t, this)) return;
			var was = new List<GameObject>();
			gameObject.CollectTree(was, true);
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			if (parent_ != null) parent_.children_.Remove(this);
			parent_ = p;
			if (p != null) p.children_.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				if (p != null)
				{
					Vector3 ps = p.lossyScale;
					local_scale_ = new Vector3(ps.x != 0f ? scale.x / ps.x : scale.x, ps.y != 0f ? scale.y / ps.y : scale.y, ps.z != 0f ? scale.z / ps.z : scale.z);
				}
				else local_scale_ = scale;
			}
			bool active = gameObject.activeInHierarchy;
			if (was.Count > 0 && !active) GameObject.Deactivated(was);
			else if (was.Count == 0 && active) gameObject.Activate();
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= children_.Count) throw new UnityException("Transform child out of bounds");
			return children_[index];
		}
		public void SetAsLastSibling()
		{
			// With no parent this stub does nothing, while Unity moves a root object to the end of
			// its scene's root list.
			if (parent_ == null) return;
			parent_.children_.Remove(this);
			parent_.children_.Add(this);
		}

		///<summary>A child by name, or by a path of names separated by '/' (inactive children included).</summary>
		public Transform Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return this;
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.children_) if (!IsNull(c) && c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return children_.ToArray().GetEnumerator(); }

		// --- conversions ---

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		// --- moving ---

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Translate(Vector3 translation, Transform relativeTo)
		{
			if (relativeTo != null) position += relativeTo.TransformDirection(translation);
			else position += translation;
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) local_rotation_ = local_rotation_ * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) local_rotation_ = local_rotation_ * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}
	}
}
