// Stands in for Unity's UnityEngine.Events (UnityAction, UnityEvent) and the UnityEngine.EventSystems namespace
// (ExecuteEvents, named only in a using alias).

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	///<summary>An event whose listeners an editor would set; none are set here, so Invoke calls nothing.</summary>
	[System.Serializable]
	public class UnityEvent
	{
		public void Invoke() { }
	}
}

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents { }
}
