// Stands in for Unity's Animator and the Animator Controller asset it runs (an engine asset: a scene builder hands it in
// as an AnimatorController through runtimeAnimatorController). The Animator keeps its parameters; with a controller it
// enters the entry state on its first frame, then each frame (after Update) takes the first transition whose conditions
// hold, consuming the triggers it used (OnStateExit, OnStateMachineExit of the machines left, OnStateMachineEnter of
// those entered, OnStateEnter), or else calls OnStateUpdate. A state's callbacks reach its own StateMachineBehaviours
// and those of the sub-state machines holding it, as in Unity. Without a controller a state "plays" for one second
// from its entry (Play or a trigger). A state's time runs only while the Animator is active and enabled, and starts
// over when it is shown again, as Unity rebinds an Animator on enable; an inactive one reports time 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal float normalized_time_;
		internal int hash_;
		public float normalizedTime { get { return normalized_time_; } }
		public float length { get { return 1f; } }
		public bool loop { get { return false; } }
		public int shortNameHash { get { return hash_; } }
		public bool IsTag(string tag) { return false; }
	}

	public class RuntimeAnimatorController : Object { }

	///<summary>An Animator Controller asset: its states ("Machine/State" puts a state in a sub-state machine), each with
	/// its behaviours; the behaviours of a sub-state machine (Machine); the transitions between states, tried in the order
	/// added. A transition leaves a state, or any state of a machine, and enters a state or a machine's first state, when
	/// every condition holds: "Name" (a trigger or bool set), "!Name", "Name==n", "Name!=n", "Name&gt;n", "Name&lt;n".
	/// The first state added is the entry state.</summary>
	public sealed class AnimatorController : RuntimeAnimatorController
	{
		internal readonly List<string> states_ = new List<string>();
		internal readonly Dictionary<string, List<StateMachineBehaviour>> behaviours_ = new Dictionary<string, List<StateMachineBehaviour>>();
		internal readonly List<(string from, string to, string[] conditions)> transitions_ = new List<(string, string, string[])>();

		public AnimatorController State(string path, params StateMachineBehaviour[] behaviours) { states_.Add(path); return Machine(path, behaviours); }
		public AnimatorController Machine(string path, params StateMachineBehaviour[] behaviours) { behaviours_[path] = new List<StateMachineBehaviour>(behaviours); return this; }
		public AnimatorController Transition(string from, string to, params string[] conditions) { transitions_.Add((from, to, conditions)); return this; }

		///<summary>The machines holding the state, outermost first, then the state itself.</summary>
		internal static List<string> Path(string state)
		{
			var path = new List<string>();
			for (int i = state.IndexOf('/'); i >= 0; i = state.IndexOf('/', i + 1)) path.Add(state.Substring(0, i));
			path.Add(state);
			return path;
		}
		internal IEnumerable<StateMachineBehaviour> Behaviours(string path) { return behaviours_.TryGetValue(path, out var list) ? list : new List<StateMachineBehaviour>(); }
	}

	public sealed class Animator : Behaviour
	{
		Dictionary<string, object> parameters_ = new Dictionary<string, object>();
		HashSet<string> triggers_ = new HashSet<string>();
		float played_;
		int stepped_ = -1;
		float start_normalized_;
		int state_;
		string current_;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name ?? "") h = h * 31 + c; return h; } }

		internal override void OwnState()
		{
			parameters_ = new Dictionary<string, object>(parameters_);
			triggers_ = new HashSet<string>(triggers_);
		}

		void Enter(int state, float normalizedTime)
		{
			state_ = state;
			played_ = 0f;
			stepped_ = Math.Max(stepped_, Time.frameCount - 1);	// entered now: plays on from here
			start_normalized_ = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		public void SetTrigger(string name)
		{
			parameters_[name] = true;
			triggers_.Add(name);
			if (!(runtimeAnimatorController is AnimatorController)) Enter(StringToHash(name), 0f);
		}
		public void ResetTrigger(string name) { parameters_[name] = false; triggers_.Remove(name); }
		public void SetBool(string name, bool value) { parameters_[name] = value; }
		public bool GetBool(string name) { return parameters_.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetInteger(string name, int value) { parameters_[name] = value; }
		public int GetInteger(string name) { return parameters_.TryGetValue(name, out object v) && v is int i ? i : 0; }

		public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { Enter(stateNameHash, normalizedTime); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			bool playing = isActiveAndEnabled && stepped_ >= Time.frameCount - 1;
			return new AnimatorStateInfo { normalized_time_ = playing ? start_normalized_ + played_ : 0f, hash_ = state_ };
		}

		///<summary>One frame (Engine calls it after Update, while active): the state's time; with a controller the entry state on the first frame, then the
		/// first transition that holds, or OnStateUpdate.</summary>
		internal void Step()
		{
			// Stepped the frame before: the state plays on; else it was hidden or is new, and starts over.
			if (stepped_ == Time.frameCount - 1) played_ += Time.deltaTime;
			else played_ = start_normalized_ = 0f;
			stepped_ = Time.frameCount;
			if (!(runtimeAnimatorController is AnimatorController graph) || graph.states_.Count == 0) return;
			if (current_ == null) { Switch(graph, null, graph.states_[0]); return; }
			foreach (var (from, to, conditions) in graph.transitions_)
			{
				if (current_ != from && !current_.StartsWith(from + "/")) continue;
				if (!Array.TrueForAll(conditions, Holds)) continue;
				foreach (string c in conditions) if (triggers_.Contains(c)) ResetTrigger(c);
				Switch(graph, current_, graph.states_.Contains(to) ? to : graph.states_.Find(s => s.StartsWith(to + "/")));
				return;
			}
			foreach (StateMachineBehaviour b in Behaviours(graph, current_)) Guard(() => b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0));
		}

		void Switch(AnimatorController graph, string from, string to)
		{
			List<string> left = from == null ? new List<string>() : AnimatorController.Path(from), entered = AnimatorController.Path(to);
			int shared = 0;
			while (shared < left.Count - 1 && shared < entered.Count - 1 && left[shared] == entered[shared]) shared++;
			if (from != null)
			{
				foreach (StateMachineBehaviour b in Behaviours(graph, from)) Guard(() => b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0));
				for (int i = left.Count - 2; i >= shared; i--)
					foreach (StateMachineBehaviour b in graph.Behaviours(left[i])) Guard(() => b.OnStateMachineExit(this, StringToHash(left[i])));
			}
			current_ = to;
			Enter(StringToHash(to.Substring(to.LastIndexOf('/') + 1)), 0f);
			for (int i = shared; i < entered.Count - 1; i++)
				foreach (StateMachineBehaviour b in graph.Behaviours(entered[i])) Guard(() => b.OnStateMachineEnter(this, StringToHash(entered[i])));
			foreach (StateMachineBehaviour b in Behaviours(graph, to)) Guard(() => b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0));
		}

		static List<StateMachineBehaviour> Behaviours(AnimatorController graph, string state)
		{
			var all = new List<StateMachineBehaviour>();
			foreach (string p in AnimatorController.Path(state)) all.AddRange(graph.Behaviours(p));
			return all;
		}

		bool Holds(string condition)
		{
			if (condition.StartsWith("!")) return !GetBool(condition.Substring(1));
			foreach (string op in new[] { "==", "!=", ">", "<" })
			{
				int at = condition.IndexOf(op, StringComparison.Ordinal);
				if (at < 0) continue;
				int have = GetInteger(condition.Substring(0, at)), want = int.Parse(condition.Substring(at + op.Length));
				return op == "==" ? have == want : op == "!=" ? have != want : op == ">" ? have > want : have < want;
			}
			return GetBool(condition);
		}

		///<summary>An exception in a behaviour is logged and the frame goes on, as in Unity.</summary>
		void Guard(Action callback)
		{
			try { callback(); } catch (Exception e) { Debug.LogException(e, this); }
		}
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}
}
