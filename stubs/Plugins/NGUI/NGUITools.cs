// Stand-in for NGUI's helpers NGUITools and NGUIText and its scene parts UIRoot, UICamera, UIAtlas, UIFont and
// UIEventListener: written from the game's call sites; nothing is drawn and no input is read.
using UnityEngine;

public static class NGUITools
{
	/// <summary>The nearest T on t or above it.</summary>
	public static T FindInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>Position of t in root's local space (rotations left out).</summary>
	internal static Vector3 PositionIn(Transform t, Transform root)
	{
		Vector3 p = Vector3.zero;
		for (; t != null && t != root; t = t.parent) p = Vector3.Scale(p, t.localScale) + t.localPosition;
		return p;
	}

	/// <summary>Scale of t in root's local space.</summary>
	internal static Vector3 ScaleIn(Transform t, Transform root)
	{
		Vector3 s = Vector3.one;
		for (; t != null && t != root; t = t.parent) s = Vector3.Scale(s, t.localScale);
		return s;
	}

	/// <summary>Makes every widget under t pixel-perfect; other objects get whole positions.</summary>
	public static void MakePixelPerfect(Transform t)
	{
		if (t == null) return;
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null)
		{
			w.MakePixelPerfect();
		}
		else
		{
			Vector3 pos = t.localPosition;
			t.localPosition = new Vector3(Mathf.Floor(pos.x + 0.5f), Mathf.Floor(pos.y + 0.5f), pos.z);
		}
		for (int i = 0; i < t.childCount; ++i) MakePixelPerfect(t.GetChild(i));
	}

	/// <summary>A clone of prefab under parent, at its origin, on its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;

	/// <summary>Height of the virtual screen the UI is laid out for.</summary>
	public int activeHeight { get { return manualHeight; } }
}

public class UICamera : MonoBehaviour
{
	/// <summary>Object that receives the events no widget took.</summary>
	public static GameObject fallThrough;

	/// <summary>World position of the last touch that hit something.</summary>
	public static Vector3 lastWorldPosition = Vector3.zero;

	static UICamera() { Engine.OnReset(() => { fallThrough = null; lastWorldPosition = Vector3.zero; }); }
}

public class UIAtlas : MonoBehaviour { }

public class UIFont : MonoBehaviour { }

public class UIEventListener : MonoBehaviour { }
