// Stand-in for the Unity engine (animation: Animator, RuntimeAnimatorController, AnimatorStateInfo, StateMachineBehaviour, Avatar): named states and parameters, no poses.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Avatar : Object { }

	/// <summary>
	/// A controller the host builds: named states, the first being the default one. A state may have a
	/// parameter condition by which it is entered (a Bool value, or a Trigger), a state it
	/// goes on to when its time has run once (Then), StateMachineBehaviours (one instance per Animator) and the
	/// animation events of its clip (Event).
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		internal readonly List<AnimatorControllerState> states = new List<AnimatorControllerState>();

		public RuntimeAnimatorController() { }
		public RuntimeAnimatorController(string name) { this.name = name; }

		public AnimatorControllerState AddState(string name, float length = 1f)
		{
			var state = new AnimatorControllerState(name, length);
			states.Add(state);
			return state;
		}

		internal AnimatorControllerState Find(string name)
		{
			foreach (AnimatorControllerState s in states)
				if (s.name == name || "Base Layer." + s.name == name)
					return s;
			return null;
		}
	}

	public class AnimatorControllerState
	{
		public readonly string name;
		public readonly float length;
		internal string parameter, next;
		internal object value; // a bool; null: the parameter is a trigger
		internal readonly List<Func<StateMachineBehaviour>> behaviours = new List<Func<StateMachineBehaviour>>();
		internal readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();

		internal AnimatorControllerState(string name, float length) { this.name = name; this.length = length; }

		public AnimatorControllerState When(string parameter, bool value) { this.parameter = parameter; this.value = value; return this; }
		public AnimatorControllerState Then(string nextState) { next = nextState; return this; }
		/// <summary>An animation event: the method sent to the animator's GameObject when the state's time passes time (&gt; 0).</summary>
		public AnimatorControllerState Event(float time, string function) { events.Add(new KeyValuePair<float, string>(time, function)); return this; }

		public AnimatorControllerState AddBehaviour<T>(Action<T> setup = null) where T : StateMachineBehaviour
		{
			behaviours.Add(() =>
			{
				T b = ScriptableObject.CreateInstance<T>();
				if (setup != null)
					setup(b);
				return b;
			});
			return this;
		}

		/// <summary>Whether the condition holds; a parameter never set counts at its default (false).</summary>
		internal bool Holds(Dictionary<string, object> p)
		{
			object v = null;
			if (parameter == null || (p != null && p.TryGetValue(parameter, out v) && v == null))
				return false;
			if (value == null)
				return v is bool && (bool)v;
			return value.Equals(v ?? false);
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		internal float time;
		public float length { get; internal set; }
		public float normalizedTime { get { return length > 0f ? time / length : (time > 0f ? 1f : 0f); } }
		public int shortNameHash { get { return name == null ? 0 : Animator.StringToHash(name); } }
		public bool IsName(string name) { return this.name != null && (name == this.name || name == "Base Layer." + this.name); }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
	}

	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	/// <summary>
	/// Runs its controller once a frame: a Play/CrossFade asked for, else a state whose condition has just
	/// come to hold (a trigger is used up on entry), else, at the start, the default state, is entered
	/// (OnStateExit of the old state's behaviours, then OnStateEnter); on later frames the state's time
	/// grows by deltaTime (unscaled with updateMode UnscaledTime) * speed, the animation events that time passed are sent
	/// (SendMessage, as the engine sends them to the animator's GameObject), and its behaviours get OnStateUpdate (normalizedTime = time / length,
	/// rising past 1); at normalizedTime 1 a state with Then goes on to that state.
	/// </summary>
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public Avatar avatar;
		public float speed = 1f;
		public AnimatorUpdateMode updateMode;

		[NonSerialized] Dictionary<string, object> parameters;
		[NonSerialized] Dictionary<AnimatorControllerState, bool> held;
		[NonSerialized] Dictionary<AnimatorControllerState, List<StateMachineBehaviour>> instances;
		[NonSerialized] RuntimeAnimatorController bound;
		[NonSerialized] AnimatorControllerState current;
		[NonSerialized] float time, fade;
		[NonSerialized] string pending;
		[NonSerialized] float pendingFade;
		[NonSerialized] Vector3 lookAtPosition;
		[NonSerialized] float lookAtWeight;

		public bool isInitialized { get { return runtimeAnimatorController != null && gameObject.activeInHierarchy; } }

		public static int StringToHash(string name) { return (int)Crc32(Encoding.UTF8.GetBytes(name)); }

		internal static uint Crc32(byte[] bytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
			}
			return ~crc;
		}

		Dictionary<string, object> Parameters { get { return parameters ?? (parameters = new Dictionary<string, object>()); } }

		T Get<T>(string name)
		{
			object v;
			return Parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T);
		}

		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetBool(string name, bool value) { Parameters[name] = value; }
		public void SetInteger(string name, int value) { Parameters[name] = value; }
		public void SetTrigger(string name) { Parameters[name] = true; }
		public void ResetTrigger(string name) { Parameters[name] = false; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { pending = stateName; pendingFade = 0f; }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) { pending = stateName; pendingFade = normalizedTransitionDuration; }

		public bool IsInTransition(int layerIndex) { return fade > 0f; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return current == null ? new AnimatorStateInfo() : new AnimatorStateInfo { name = current.name, time = time, length = current.length };
		}

		public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }
		public void SetLookAtWeight(float weight) { lookAtWeight = weight; }

		/// <summary>Back to the start: no state (the default one is entered at the next update), parameters at their defaults.</summary>
		public void Rebind()
		{
			parameters = null;
			pending = null;
			Restart();
		}

		void Restart()
		{
			current = null;
			held = null;
			instances = null;
			time = fade = 0f;
		}

		internal override void EngineUpdate()
		{
			RuntimeAnimatorController c = runtimeAnimatorController;
			if (c != bound)
			{
				Restart();
				bound = c;
			}
			if (c == null || c.states.Count == 0)
				return;
			if (held == null)
			{
				// Conditions are first weighed against the parameters' defaults, so a value set before
				// the first update still counts as a change.
				held = new Dictionary<AnimatorControllerState, bool>();
				foreach (AnimatorControllerState s in c.states)
					held[s] = s.Holds(null);
			}

			AnimatorControllerState target = null;
			float targetFade = 0f;
			bool played = pending != null;
			if (played)
			{
				target = c.Find(pending);
				targetFade = pendingFade;
				pending = null;
			}
			foreach (AnimatorControllerState s in c.states)
			{
				bool holds = s.Holds(parameters);
				if (target == null && holds && (s.value == null || (!held[s] && s != current)))
					target = s;
				held[s] = holds;
			}
			if (target == null && current == null)
				target = c.states[0];

			if (target != null)
			{
				if (target.value == null && target.parameter != null && !played)
					Parameters[target.parameter] = false;
				if (played && target == current)
					time = 0f; // Play of the running state starts it over, without callbacks
				else
					Enter(target, targetFade);
				return;
			}

			float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			float before = time;
			time += dt;
			fade = Mathf.Max(0f, fade - dt);
			AnimatorControllerState state = current;
			foreach (KeyValuePair<float, string> e in state.events)
				if (e.Key > before && e.Key <= time)
				{
					gameObject.SendMessage(e.Value);
					if (current != state)
						return;
				}
			foreach (StateMachineBehaviour b in Behaviours(state))
			{
				b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
				if (current != state)
					return;
			}
			if (state.next != null && GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				AnimatorControllerState next = c.Find(state.next);
				if (next != null)
					Enter(next, 0f);
			}
		}

		void Enter(AnimatorControllerState state, float crossFade)
		{
			AnimatorControllerState old = current;
			if (old != null)
			{
				AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
				foreach (StateMachineBehaviour b in Behaviours(old))
					b.OnStateExit(this, info, 0);
			}
			current = state;
			time = 0f;
			fade = crossFade * state.length;
			foreach (StateMachineBehaviour b in Behaviours(state))
				b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
		}

		List<StateMachineBehaviour> Behaviours(AnimatorControllerState state)
		{
			if (instances == null)
				instances = new Dictionary<AnimatorControllerState, List<StateMachineBehaviour>>();
			List<StateMachineBehaviour> list;
			if (!instances.TryGetValue(state, out list))
			{
				list = new List<StateMachineBehaviour>();
				foreach (Func<StateMachineBehaviour> make in state.behaviours)
					list.Add(make());
				instances[state] = list;
			}
			return list;
		}
	}
}
