// Stands in for Unity's UnityEngine.Events (UnityAction, UnityEvent) and the UnityEngine.EventSystems namespace
// (ExecuteEvents, named only in a using alias).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	///<summary>Calls its listeners in order (no listeners are set from an editor here).</summary>
	[System.Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners_ = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners_.Add(call); }
		public void Invoke() { foreach (UnityAction a in listeners_.ToArray()) a(); }
	}
}

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents { }
}
