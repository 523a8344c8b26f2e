// Stand-in for NGUI's EventDelegate (a callback held by buttons, toggles, progress bars and tweens):
// written from the game's call sites; not NGUI's code.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
		if (call != null)
		{
			mTarget = call.Target as MonoBehaviour;
			mMethodName = call.Method.Name;
		}
	}

	/// <summary>The form a scene or prefab stores: a component and the name of its method.</summary>
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		mCallback = Bind(target, methodName);
	}

	/// <summary>The component the method is called on; setting it calls the same method on the new target.</summary>
	public MonoBehaviour target
	{
		get { return mTarget; }
		set
		{
			mTarget = value;
			mCallback = Bind(value, mMethodName);
		}
	}

	static Callback Bind(MonoBehaviour target, string methodName)
	{
		if (target == null || string.IsNullOrEmpty(methodName)) return null;
		return (Callback)Delegate.CreateDelegate(typeof(Callback), target, methodName, false, false);
	}

	public bool Execute()
	{
		if (mCallback == null) return false;
		// A method on a destroyed component is not called.
		if (mTarget == null && !ReferenceEquals(mTarget, null)) return false;
		mCallback();
		return true;
	}

	/// <summary>Calls each delegate of the list once; the list may change while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null) del.Execute();
		}
	}

	public override bool Equals(object obj)
	{
		EventDelegate other = obj as EventDelegate;
		if (other == null) return false;
		if (mCallback != null && other.mCallback != null) return mCallback.Equals(other.mCallback);
		return ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
	}

	public override int GetHashCode()
	{
		return mMethodName == null ? 0 : mMethodName.GetHashCode();
	}
}
