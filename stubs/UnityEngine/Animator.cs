// Stand-in for UnityEngine's Animator, AnimatorStateInfo and StateMachineBehaviour: parameters by name or hash, and a
// plain controller table given by the object's data (states with a length, the StateMachineBehaviour types on each,
// transitions on triggers/bools/floats or at an exit time, the default state). No blending (a transition is immediate
// after one last update of the old state, in transition), no root motion, nothing moves.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	// The controller table, read from JSON, e.g.
	// { "defaultState": "Idle",
	//   "anyState": [ { "to": "Dead", "when": ["Die"] } ],
	//   "states": [
	//     { "name": "Idle", "length": 1, "behaviours": ["Idle"],
	//       "transitions": [ { "to": "Running", "when": ["IsMoving", "Movement speed>0.1"] } ] },
	//     { "name": "Attack", "length": 0.8, "transitions": [ { "to": "Idle", "exitTime": 1 } ] } ] }
	// A condition is a parameter name (a trigger that is set, or a bool that is true), "!name" (a bool that is false),
	// or "name>x", "name<x", "name==x", "name!=x" (a float or int value). A transition is taken when all its conditions
	// hold and, if exitTime > 0, the state's normalizedTime has reached it; the triggers it names are then used up.
	[Serializable]
	public class AnimatorTable
	{
		public string defaultState;
		public AnimatorTableState[] states = new AnimatorTableState[0];
		public AnimatorTableTransition[] anyState = new AnimatorTableTransition[0];

		internal AnimatorTableState Find(string name)
		{
			foreach (AnimatorTableState s in states ?? new AnimatorTableState[0])
			{
				if (s != null && (s.name == name || "Base Layer." + s.name == name))
					return s;
			}
			return null;
		}
	}

	[Serializable]
	public class AnimatorTableState
	{
		public string name;
		public float length = 1f;
		public string[] behaviours = new string[0];
		public AnimatorTableTransition[] transitions = new AnimatorTableTransition[0];
	}

	[Serializable]
	public class AnimatorTableTransition
	{
		public string to;
		public string[] when = new string[0];
		public float exitTime;
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		internal float stateLength;
		internal float stateTime;

		public bool IsName(string name)
		{
			return this.name != null && (name == this.name || name == "Base Layer." + this.name);
		}

		public int shortNameHash { get { return name == null ? 0 : Animator.StringToHash(name); } }
		public float length { get { return stateLength; } }
		// Counts loops: 0 at entry, 1 after one length, and on past 1.
		public float normalizedTime { get { return stateLength > 0f ? stateTime / stateLength : 0f; } }
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public class Animator : Behaviour
	{
		// The table itself, or (when it is null or has no states, as prefab data leaves it) a Resources path of a JSON text file holding one, shared by prefabs.
		public AnimatorTable controller;
		public string controllerPath;
		public float speed = 1f;

		static readonly Dictionary<string, AnimatorTable> sharedTables = new Dictionary<string, AnimatorTable>();

		// Runtime state (not copied by Instantiate, so a copy starts afresh).
		class Runtime
		{
			internal AnimatorTable table;
			internal readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
			internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
			internal readonly HashSet<int> triggers = new HashSet<int>();
			internal readonly Dictionary<AnimatorTableState, StateMachineBehaviour[]> behaviours = new Dictionary<AnimatorTableState, StateMachineBehaviour[]>();
			internal AnimatorTableState current;
			internal float time;
			internal string pendingPlay;
			internal bool stopped;
			internal bool blending;
		}

		[NonSerialized]
		Runtime run;

		Runtime Run
		{
			get
			{
				if (run == null)
					run = new Runtime();
				if (run.table == null)
					run.table = LoadTable();
				return run;
			}
		}

		AnimatorTable LoadTable()
		{
			if ((controller != null && controller.states != null && controller.states.Length > 0) || string.IsNullOrEmpty(controllerPath))
				return controller;
			AnimatorTable table;
			if (!sharedTables.TryGetValue(controllerPath, out table))
			{
				TextAsset text = Resources.Load<TextAsset>(controllerPath);
				table = text != null ? JsonUtility.FromJson<AnimatorTable>(text.text) : null;
				if (table == null)
					Debug.LogWarning("Animator: no controller table at " + controllerPath);
				sharedTables[controllerPath] = table;
			}
			return table;
		}

		// A stable 32-bit hash of the name (FNV-1a over its UTF-16 units).
		public static int StringToHash(string name)
		{
			uint h = 2166136261u;
			foreach (char c in name ?? "")
			{
				h ^= c;
				h *= 16777619u;
			}
			return (int)h;
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { Run.triggers.Add(id); }
		public void ResetTrigger(int id) { Run.triggers.Remove(id); }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Run.bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool b; return Run.bools.TryGetValue(id, out b) && b; }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Run.floats[id] = value; }
		public float GetFloat(int id) { float f; return Run.floats.TryGetValue(id, out f) ? f : 0f; }

		// A change of state is immediate; only the old state's last update (see Step) runs as in a transition.
		public bool IsInTransition(int layerIndex)
		{
			return Run.blending;
		}

		// The current state (before the first update: the default state at its start).
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Runtime r = Run;
			return Info(r.current ?? DefaultState(r), r.current != null ? r.time : 0f);
		}

		static AnimatorStateInfo Info(AnimatorTableState state, float time)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			if (state != null)
			{
				info.name = state.name;
				info.stateLength = state.length;
				info.stateTime = time;
			}
			return info;
		}

		// Goes to the state at the next update.
		public void Play(string stateName)
		{
			Runtime r = Run;
			r.stopped = false;
			if (r.table == null || r.table.Find(stateName) == null)
			{
				Debug.LogWarning("Animator: no state " + stateName);
				return;
			}
			r.pendingPlay = stateName;
		}

		public void Stop()
		{
			Run.stopped = true;
		}

		static AnimatorTableState DefaultState(Runtime r)
		{
			if (r.table == null)
				return null;
			AnimatorTableState s = r.table.Find(r.table.defaultState);
			if (s == null && r.table.states != null && r.table.states.Length > 0)
				s = r.table.states[0];
			return s;
		}

		// Called by the engine loop once a frame with the scaled frame time.
		internal static void StepAll(float deltaTime)
		{
			foreach (Animator a in FindObjectsOfType<Animator>())
			{
				if (a != null && a.enabled)
					a.Step(deltaTime);
			}
		}

		// First update: enter the default state (or the one Play asked for). Later a pending Play changes state at
		// once; else time advances, then the first transition whose conditions hold (any-state transitions first)
		// changes state after one last OnStateUpdate of the old state in transition (the first frame of Unity's blend),
		// or else OnStateUpdate runs.
		void Step(float deltaTime)
		{
			Runtime r = Run;
			if (r.stopped || r.table == null)
				return;
			if (r.current == null)
			{
				AnimatorTableState first = r.pendingPlay != null ? r.table.Find(r.pendingPlay) : DefaultState(r);
				r.pendingPlay = null;
				if (first != null)
					Enter(r, first);
				return;
			}
			if (r.pendingPlay != null)
			{
				AnimatorTableState target = r.table.Find(r.pendingPlay);
				r.pendingPlay = null;
				if (target != null)
					Switch(r, target);
				return;
			}
			r.time += deltaTime * speed;
			AnimatorTableState next = Transition(r);
			if (next != null)
			{
				r.blending = true;
				Call(r, r.current, r.time, 1);
				r.blending = false;
				Switch(r, next);
				return;
			}
			Call(r, r.current, r.time, 1);
		}

		AnimatorTableState Transition(Runtime r)
		{
			float normalized = Info(r.current, r.time).normalizedTime;
			foreach (AnimatorTableTransition[] list in new[] { r.table.anyState, r.current.transitions })
			{
				if (list == null)
					continue;
				foreach (AnimatorTableTransition t in list)
				{
					if (t == null || (t.exitTime > 0f && normalized < t.exitTime))
						continue;
					AnimatorTableState target = r.table.Find(t.to);
					if (target == null || (list == r.table.anyState && target == r.current) || !Holds(r, t.when))
						continue;
					foreach (string c in t.when ?? new string[0])
						r.triggers.Remove(StringToHash(c.Trim()));
					return target;
				}
			}
			return null;
		}

		static readonly string[] operators = { "==", "!=", ">", "<" };

		static bool Holds(Runtime r, string[] conditions)
		{
			foreach (string raw in conditions ?? new string[0])
			{
				string c = (raw ?? "").Trim();
				string op = null;
				int at = -1;
				foreach (string o in operators)
				{
					at = c.IndexOf(o, StringComparison.Ordinal);
					if (at > 0)
					{
						op = o;
						break;
					}
				}
				if (op != null)
				{
					float value, threshold;
					r.floats.TryGetValue(StringToHash(c.Substring(0, at).Trim()), out value);
					float.TryParse(c.Substring(at + op.Length).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out threshold);
					bool ok = op == "==" ? Math.Abs(value - threshold) < 1e-4f : op == "!=" ? Math.Abs(value - threshold) >= 1e-4f : op == ">" ? value > threshold : value < threshold;
					if (!ok)
						return false;
				}
				else if (c.StartsWith("!"))
				{
					bool b;
					if (r.bools.TryGetValue(StringToHash(c.Substring(1).Trim()), out b) && b)
						return false;
				}
				else
				{
					int id = StringToHash(c);
					bool b;
					if (!r.triggers.Contains(id) && !(r.bools.TryGetValue(id, out b) && b))
						return false;
				}
			}
			return true;
		}

		// As in Unity, the new state's OnStateEnter comes before the old state's OnStateExit.
		void Switch(Runtime r, AnimatorTableState target)
		{
			AnimatorTableState old = r.current;
			float oldTime = r.time;
			Enter(r, target);
			Call(r, old, oldTime, 2);
		}

		void Enter(Runtime r, AnimatorTableState state)
		{
			r.current = state;
			r.time = 0f;
			Call(r, state, 0f, 0);
		}

		// Calls OnStateEnter (0), OnStateUpdate (1) or OnStateExit (2) on the state's behaviours; an exception is
		// logged and the others still run.
		void Call(Runtime r, AnimatorTableState state, float time, int which)
		{
			foreach (StateMachineBehaviour b in Behaviours(r, state))
			{
				if (this == null)
					return;
				AnimatorStateInfo info = Info(state, time);
				try
				{
					if (which == 0)
						b.OnStateEnter(this, info, 0);
					else if (which == 1)
						b.OnStateUpdate(this, info, 0);
					else
						b.OnStateExit(this, info, 0);
				}
				catch (Exception e)
				{
					Engine.LogException(e);
				}
			}
		}

		StateMachineBehaviour[] Behaviours(Runtime r, AnimatorTableState state)
		{
			StateMachineBehaviour[] list;
			if (r.behaviours.TryGetValue(state, out list))
				return list;
			List<StateMachineBehaviour> made = new List<StateMachineBehaviour>();
			foreach (string name in state.behaviours ?? new string[0])
			{
				Type type = Types.Find(name, typeof(StateMachineBehaviour));
				if (type == null)
				{
					Debug.LogError("Animator: no StateMachineBehaviour type named " + name);
					continue;
				}
				made.Add((StateMachineBehaviour)ScriptableObject.CreateInstance(type));
			}
			list = made.ToArray();
			r.behaviours[state] = list;
			return list;
		}
	}
}
