// Stands in for Unity's UnityEngine.Events (UnityAction, UnityEvent) and the UnityEngine.EventSystems namespace
// (ExecuteEvents, named only in a using alias).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase { }

	[System.Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners_ = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners_.Add(call); }
		public void RemoveListener(UnityAction call) { listeners_.Remove(call); }
		public void RemoveAllListeners() { listeners_.Clear(); }
		public void Invoke() { foreach (UnityAction a in listeners_.ToArray()) a(); }
	}

	[System.Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners_ = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners_.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners_.Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners_.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents { }
}
