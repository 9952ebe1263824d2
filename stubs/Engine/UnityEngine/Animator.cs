// Stand-in for Unity's Animator. It plays the controller data the host gives it (a RuntimeAnimatorController:
// states with a clip length, the state that follows, animation events, and child positions moved over the
// clip; transitions fired by triggers, optionally only when an int or bool parameter has a value).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public class State
		{
			public string name;
			public float length;
			public string next;                         // entered when the clip ends; null: stay
			public string[] events = new string[0];     // methods called on the object's behaviours at the end
			public List<Track> tracks = new List<Track>();
		}

		/// <summary>Moves a child (path under the animated object) from one local position to another.</summary>
		public class Track
		{
			public string path;
			public Vector3 from, to;
		}

		public class Transition
		{
			public string trigger;
			public string from;                         // null: from any state
			public string parameter;                    // null: no condition
			public int value;
			public string to;
		}

		public string defaultState = "Idle";
		public readonly Dictionary<string, State> states = new Dictionary<string, State>();
		public readonly List<Transition> transitions = new List<Transition>();

		public RuntimeAnimatorController(string name) { this.name = name; }

		public State AddState(string name, float length = 0f, string next = null, params string[] events)
		{
			State s = new State { name = name, length = length, next = next, events = events };
			states[name] = s;
			return s;
		}

		public RuntimeAnimatorController On(string trigger, string to, string from = null, string parameter = null, int value = 0)
		{
			transitions.Add(new Transition { trigger = trigger, to = to, from = from, parameter = parameter, value = value });
			return this;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		public bool IsName(string name) { return m_Name == name; }
	}

	public class Animator : Behaviour
	{
		internal static readonly List<Animator> s_Animators = new List<Animator>();

		public RuntimeAnimatorController runtimeAnimatorController;

		[NonSerialized] string m_State;
		[NonSerialized] float m_Time;
		[NonSerialized] readonly Dictionary<string, int> m_Params = new Dictionary<string, int>();
		[NonSerialized] readonly HashSet<string> m_Triggers = new HashSet<string>();

		// As in Unity, an Animator whose object is switched off starts again from its default state.
		internal override void EngineEnabled(bool on)
		{
			if (on) { s_Animators.Add(this); return; }
			s_Animators.Remove(this);
			if (!gameObject.activeInHierarchy) { m_State = null; m_Params.Clear(); m_Triggers.Clear(); }
		}

		string State
		{
			get
			{
				if (m_State == null && runtimeAnimatorController != null) Enter(runtimeAnimatorController.defaultState);
				return m_State;
			}
		}

		RuntimeAnimatorController.State Data(string name)
		{
			RuntimeAnimatorController.State s = null;
			if (runtimeAnimatorController != null && name != null) runtimeAnimatorController.states.TryGetValue(name, out s);
			return s;
		}

		void Enter(string name)
		{
			m_State = name;
			m_Time = 0f;
			ApplyTracks();
		}

		public void Play(string stateName) { Enter(stateName); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			Enter(stateName);
			RuntimeAnimatorController.State s = Data(stateName);
			if (s != null) m_Time = s.length * normalizedTime;
		}

		public void SetTrigger(string name) { m_Triggers.Add(name); Transit(); }
		public void ResetTrigger(string name) { m_Triggers.Remove(name); }
		public void SetBool(string name, bool value) { m_Params[name] = value ? 1 : 0; }
		public void SetInteger(string name, int value) { m_Params[name] = value; }
		int GetInteger(string name) { int v; return m_Params.TryGetValue(name, out v) ? v : 0; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_Name = State };
		}

		/// <summary>The current state's name, for the player's `show`.</summary>
		public string currentState { get { return State; } }

		// A set trigger stays set until a transition uses it, as in Unity.
		void Transit()
		{
			if (runtimeAnimatorController == null) return;
			string current = State;
			foreach (RuntimeAnimatorController.Transition t in runtimeAnimatorController.transitions)
			{
				if (!m_Triggers.Contains(t.trigger) || (t.from != null && t.from != current)) continue;
				if (t.parameter != null && GetInteger(t.parameter) != t.value) continue;
				m_Triggers.Remove(t.trigger);
				Enter(t.to);
				return;
			}
		}

		internal void Advance(float dt)
		{
			if (!enabled || m_Destroyed || runtimeAnimatorController == null) return;
			Transit();
			RuntimeAnimatorController.State s = Data(State);
			if (s == null) return;
			float before = m_Time;
			m_Time += dt;
			ApplyTracks();
			bool ended = s.length > 0 ? before < s.length && m_Time >= s.length : before == 0f;
			if (!ended) return;
			foreach (string e in s.events)
				foreach (Component c in gameObject.m_Components.ToArray())
					if (c is MonoBehaviour && !c.m_Destroyed) Host.Call(c, e);
			if (s.next != null && m_State == s.name) Enter(s.next);
		}

		void ApplyTracks()
		{
			RuntimeAnimatorController.State s = Data(m_State);
			if (s == null) return;
			float t = s.length > 0 ? Mathf.Clamp01(m_Time / s.length) : 1f;
			foreach (RuntimeAnimatorController.Track k in s.tracks)
			{
				Transform child = transform.Find(k.path);
				if (child != null) child.localPosition = Vector3.Lerp(k.from, k.to, t);
			}
		}
	}
}
