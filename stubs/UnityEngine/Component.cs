// Stands in for Unity's Component and Behaviour: the link to the owning GameObject, the component look-ups that
// forward to it, and Behaviour.enabled with OnEnable/OnDisable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject game_object_;

		public Component() { game_object_ = GameObject.constructing_for_; }

		/// <summary>
		/// This stub returns the stored owner even after the component has been destroyed, while
		/// Unity throws a MissingReferenceException when gameObject is read on a destroyed
		/// component.
		/// </summary>
		public GameObject gameObject { get { return game_object_; } }
		public Transform transform { get { return game_object_?.transform; } }
		public string tag { get { return game_object_.tag; } set { game_object_.tag = value; } }
		internal override string GetName() { return game_object_ != null ? game_object_.name : base.GetName(); }
		internal override void SetName(string value) { if (game_object_ != null) game_object_.name = value; else base.SetName(value); }

		public Component GetComponent(Type type) { return game_object_.GetComponent(type); }
		public T GetComponent<T>() { return game_object_.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return game_object_.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return game_object_.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return game_object_.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { game_object_.GetComponentsInChildren(includeInactive, result); }

		public void SendMessage(string methodName) { game_object_.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { game_object_.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { game_object_.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { game_object_.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabled_ = true;

		public bool enabled
		{
			get { return enabled_; }
			set
			{
				if (enabled_ == value) return;
				enabled_ = value;
				if (this is MonoBehaviour mb && !destroyed_ && game_object_ != null && game_object_.activeInHierarchy)
				{
					if (value) Engine.Enable(mb);
					else if (mb.awoken_) Engine.Call(mb, "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled { get { return enabled_ && game_object_ != null && game_object_.activeInHierarchy; } }
	}
}
