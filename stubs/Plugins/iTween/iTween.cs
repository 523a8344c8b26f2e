// Stand-in for iTween (tweens started from a Hashtable of arguments): written from the game's call sites, not
// iTween's code. Each tween is an iTween component added to its target; after "delay" it moves the target's
// position, scale or rotation (or a plain value) to the end over "time" seconds of frame time along "easetype",
// sending "onstart", "onupdate" and "oncomplete" by SendMessage to their "...target" (else the target) with
// their "...params".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart,
		easeOutQuart, easeInQuint, easeOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo,
		easeOutCirc,
	}

	public enum LoopType { none, loop, pingPong }

	/// <summary>The arguments of every running tween, each with its "target", "type" and "method".</summary>
	public static ArrayList tweens = new ArrayList();

	static iTween() { Engine.OnReset(() => tweens.Clear()); }

	Hashtable args;
	string type;
	string method;
	GameObject target;
	float time;
	float delayLeft;
	EaseType easeType;
	LoopType loopType;
	bool isLocal;
	bool started;
	bool paused;
	bool disposed;
	bool reverse;
	float elapsed;
	Vector3 from3;
	Vector3 to3;
	float fromValue;
	float toValue;

	//--------------------------------------------------------------
	//  starting tweens
	//--------------------------------------------------------------
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, "move", "from"); }
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, "move", "add"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, "scale", "from"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		Hashtable copy = new Hashtable(args);
		copy["target"] = target;
		copy["type"] = type;
		copy["method"] = method;
		iTween tween = target.AddComponent<iTween>();
		copy["tween"] = tween;
		tween.args = copy;
		tween.target = target;
		tween.type = type;
		tween.method = method;
		tween.time = copy.Contains("time") ? Convert.ToSingle(copy["time"]) : 1f;
		tween.delayLeft = copy.Contains("delay") ? Convert.ToSingle(copy["delay"]) : 0f;
		tween.easeType = copy.Contains("easetype") ? ToEnum<EaseType>(copy["easetype"]) : EaseType.easeOutExpo;
		tween.loopType = copy.Contains("looptype") ? ToEnum<LoopType>(copy["looptype"]) : LoopType.none;
		tween.isLocal = copy.Contains("islocal") && (bool)copy["islocal"];
		tweens.Insert(0, copy);
	}

	static T ToEnum<T>(object o) where T : struct
	{
		if (o is T) return (T)o;
		return (T)Enum.Parse(typeof(T), o.ToString(), true);
	}

	//--------------------------------------------------------------
	//  stopping, counting, pausing
	//--------------------------------------------------------------
	/// <summary>Stops every tween.</summary>
	public static void Stop()
	{
		foreach (Hashtable t in new ArrayList(tweens)) ((iTween)t["tween"]).Dispose();
	}

	/// <summary>Stops every tween on target.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween t in On(target)) t.Dispose();
	}

	/// <summary>Stops the tweens on target of a type ("move", "scale", "rotate", "value", "shake"), or of a type
	/// and method ("moveto", "scalefrom", ...).</summary>
	public static void Stop(GameObject target, string type)
	{
		foreach (iTween t in On(target))
		{
			if (string.Equals(t.type, type, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(t.type + t.method, type, StringComparison.OrdinalIgnoreCase))
			{
				t.Dispose();
			}
		}
	}

	/// <summary>Number of tweens on target.</summary>
	public static int Count(GameObject target)
	{
		return On(target).Count;
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween t in On(target)) t.paused = true;
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween t in On(target)) t.paused = false;
	}

	static ArrayList On(GameObject target)
	{
		ArrayList list = new ArrayList();
		foreach (Hashtable t in tweens)
		{
			if (ReferenceEquals(t["target"], target)) list.Add(t["tween"]);
		}
		return list;
	}

	void Dispose()
	{
		if (disposed) return;
		disposed = true;
		tweens.Remove(args);
		Destroy(this);
	}

	protected void OnDestroy()
	{
		disposed = true;
		tweens.Remove(args);
	}

	//--------------------------------------------------------------
	//  running
	//--------------------------------------------------------------
	protected void Update()
	{
		if (disposed || paused || args == null) return;
		float delta = Time.deltaTime;
		if (!started)
		{
			if (delayLeft > 0f)
			{
				delayLeft -= delta;
				if (delayLeft > 0f) return;
			}
			TweenStart();
			return;
		}
		elapsed += delta;
		float pct = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(reverse ? 1f - pct : pct);
		if (pct >= 1f) TweenComplete();
	}

	/// <summary>Takes the start and end values as they are now; an older tween of the same kind on the target stops.</summary>
	void TweenStart()
	{
		started = true;
		if (type != "value")
		{
			foreach (iTween t in On(target))
			{
				if (t != this && t.started && t.type == type && t.method == method) t.Dispose();
			}
		}
		Transform tr = target.transform;
		switch (type)
		{
		case "move":
			from3 = isLocal ? tr.localPosition : tr.position;
			to3 = method == "add" ? from3 + Amount("amount", Vector3.zero) : Amount("position", from3);
			break;
		case "scale":
			from3 = tr.localScale;
			to3 = Amount("scale", from3);
			break;
		case "rotate":
			from3 = isLocal ? tr.localEulerAngles : tr.eulerAngles;
			to3 = Amount("rotation", from3);
			break;
		case "shake":
			from3 = isLocal ? tr.localPosition : tr.position;
			to3 = Amount("amount", Vector3.zero);
			break;
		case "value":
			fromValue = Convert.ToSingle(args["from"]);
			toValue = Convert.ToSingle(args["to"]);
			break;
		}
		if (method == "from")
		{
			Vector3 swap = from3;
			from3 = to3;
			to3 = swap;
		}
		if (args.Contains("speed") && !args.Contains("time"))
		{
			float speed = Convert.ToSingle(args["speed"]);
			time = speed > 0f ? Vector3.Distance(from3, to3) / speed : 0f;
		}
		Apply(0f);
		CallBack("onstart", null);
	}

	/// <summary>The end value: args[key] as a Vector3, with "x", "y" and "z" overriding its parts.</summary>
	Vector3 Amount(string key, Vector3 start)
	{
		Vector3 v = args.Contains(key) ? (Vector3)args[key] : start;
		if (args.Contains("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.Contains("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.Contains("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	void Apply(float pct)
	{
		Transform tr = target.transform;
		float e = Ease(easeType, pct);
		switch (type)
		{
		case "move":
			SetPosition(tr, from3 + (to3 - from3) * e);
			break;
		case "scale":
			tr.localScale = from3 + (to3 - from3) * e;
			break;
		case "rotate":
			Vector3 r = from3 + (to3 - from3) * e;
			if (isLocal) tr.localRotation = Quaternion.Euler(r.x, r.y, r.z);
			else tr.rotation = Quaternion.Euler(r.x, r.y, r.z);
			break;
		case "shake":
			// Random offsets within the amount, shrinking to none at the end.
			float left = 1f - pct;
			Vector3 offset = new Vector3(UnityEngine.Random.Range(-to3.x, to3.x) * left,
				UnityEngine.Random.Range(-to3.y, to3.y) * left, UnityEngine.Random.Range(-to3.z, to3.z) * left);
			SetPosition(tr, from3 + offset);
			break;
		}
		if (type == "value") CallBack("onupdate", fromValue + (toValue - fromValue) * e);
		else CallBack("onupdate", null);
	}

	void SetPosition(Transform tr, Vector3 pos)
	{
		if (isLocal) tr.localPosition = pos;
		else tr.position = pos;
	}

	void TweenComplete()
	{
		if (loopType == LoopType.none) Dispose();
		else
		{
			elapsed = 0f;
			if (loopType == LoopType.pingPong) reverse = !reverse;
		}
		CallBack("oncomplete", null);
	}

	/// <summary>Sends args[name] (a method name) to args[name + "target"] or the target, with args[name + "params"],
	/// else with value.</summary>
	void CallBack(string name, object value)
	{
		string methodName = args[name] as string;
		if (string.IsNullOrEmpty(methodName)) return;
		GameObject receiver = args[name + "target"] as GameObject;
		if (receiver == null) receiver = target;
		if (receiver == null) return;
		object param = args.Contains(name + "params") ? args[name + "params"] : value;
		receiver.SendMessage(methodName, param, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Share of the way (0..1) at time pct (0..1) for each ease.</summary>
	static float Ease(EaseType ease, float p)
	{
		float q = 1f - p;
		switch (ease)
		{
		case EaseType.easeInQuad: return p * p;
		case EaseType.easeOutQuad: return 1f - q * q;
		case EaseType.easeInOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * q * q;
		case EaseType.easeInCubic: return p * p * p;
		case EaseType.easeOutCubic: return 1f - q * q * q;
		case EaseType.easeInOutCubic: return p < 0.5f ? 4f * p * p * p : 1f - 4f * q * q * q;
		case EaseType.easeInQuart: return p * p * p * p;
		case EaseType.easeOutQuart: return 1f - q * q * q * q;
		case EaseType.easeInQuint: return p * p * p * p * p;
		case EaseType.easeOutQuint: return 1f - q * q * q * q * q;
		case EaseType.easeInSine: return 1f - (float)Math.Cos(p * Math.PI / 2);
		case EaseType.easeOutSine: return (float)Math.Sin(p * Math.PI / 2);
		case EaseType.easeInOutSine: return (1f - (float)Math.Cos(p * Math.PI)) / 2f;
		case EaseType.easeInExpo: return p <= 0f ? 0f : (float)Math.Pow(2, 10 * p - 10);
		case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * p);
		case EaseType.easeOutCirc: return (float)Math.Sqrt(1f - q * q);
		default: return p;
		}
	}
}
