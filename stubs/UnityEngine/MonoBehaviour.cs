// Stands in for Unity's MonoBehaviour and ScriptableObject: the script base, its coroutines (StartCoroutine /
// StopCoroutine(s)) and Invoke; the messages themselves are called by Engine.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken_;
		internal bool started_;

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMessage(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); return null; }
			return Begin(routine, methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (game_object_ != null && !game_object_.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine, methodName);
			Engine.coroutines_.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null && ReferenceEquals(routine.owner_, this)) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Engine.coroutines_.ToArray())
				if (ReferenceEquals(c.owner_, this) && ReferenceEquals(c.routine_, routine)) c.Stop();
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines_.ToArray())
				if (ReferenceEquals(c.owner_, this) && c.method_name_ == methodName) c.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines_.ToArray())
				if (ReferenceEquals(c.owner_, this)) c.Stop();
		}

		public void Invoke(string methodName, float time)
		{
			Engine.invokes_.Add(new Engine.Invocation { owner_ = this, method_ = methodName, due_ = Time.time + time });
		}
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// CreateInstance only builds the object through Activator, so no Awake or OnEnable message
		/// reaches it, unlike Unity, which sends both to a new ScriptableObject.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
