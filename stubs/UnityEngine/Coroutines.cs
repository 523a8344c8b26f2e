// Stands in for Unity's coroutine scheduler and yield instructions: Coroutine, WaitForSeconds, WaitForEndOfFrame,
// AsyncOperation and the asset-bundle requests. A coroutine runs at once up to its first yield, then is resumed by
// Engine.Step per what it yielded (null, seconds, end of frame, a Coroutine, a WWW, an AsyncOperation); a yielded
// IEnumerator runs nested.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner_;
		internal readonly IEnumerator routine_;
		internal readonly string method_name_;
		readonly Stack<IEnumerator> stack_ = new Stack<IEnumerator>();
		internal bool done_;
		object wait_;
		int wait_frame_;
		float wait_until_;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			owner_ = owner;
			routine_ = routine;
			method_name_ = methodName;
			stack_.Push(routine);
		}

		internal void Stop() { done_ = true; stack_.Clear(); wait_ = null; }

		internal bool Ready(bool endOfFrame)
		{
			if (wait_ is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (Time.frameCount <= wait_frame_ && !(wait_ is Coroutine) && !(wait_ is WWW) && !(wait_ is AsyncOperation)) return false;
			switch (wait_)
			{
				case WaitForSeconds ws: return Time.time >= wait_until_;
				case Coroutine c: return c.done_;
				case WWW w: return w.isDone;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		internal void Advance()
		{
			while (!done_)
			{
				if (stack_.Count == 0)
				{
					done_ = true;
					// whoever waits on this coroutine goes on at once, as in Unity
					foreach (Coroutine waiting in Engine.coroutines_.ToArray())
						if (!waiting.done_ && ReferenceEquals(waiting.wait_, this)) waiting.Advance();
					return;
				}
				IEnumerator top = stack_.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e, owner_);
					Stop();
					return;
				}
				if (done_) return;
				if (!moved) { if (stack_.Count > 0) stack_.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { stack_.Push(nested); continue; }
				wait_ = y;
				wait_frame_ = Time.frameCount;
				if (y is WaitForSeconds ws) wait_until_ = Time.time + ws.seconds_;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds_;
		public WaitForSeconds(float seconds) { seconds_ = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal string scene_;
		internal float progress_;
		internal bool done_;
		public bool isDone { get { return done_; } }
		public float progress { get { return progress_; } }
		public bool allowSceneActivation { get; set; } = true;
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(Object asset) { this.asset = asset; progress_ = 1f; done_ = true; }
		public Object asset { get; }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; progress_ = 1f; done_ = true; }
		public AssetBundle assetBundle { get; }
	}
}
