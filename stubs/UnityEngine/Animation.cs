// Part of the stand-in for the Unity engine: Animator (parameters, layers, a state per layer whose normalized time
// advances, transitions that the start describes), legacy Animation, clips and their events, and curves.
// Nothing moves bones: only time, states and events are simulated.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public enum AnimatorUpdateMode
	{
		Normal,
		AnimatePhysics,
		UnscaledTime
	}

	public enum AvatarIKGoal
	{
		LeftFoot,
		RightFoot,
		LeftHand,
		RightHand
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum WrapMode
	{
		Once = 1,
		Loop = 2
	}

	[Serializable]
	public struct Keyframe
	{
		[SerializeField] float m_Time;
		[SerializeField] float m_Value;
		[SerializeField] internal float m_InTangent;
		[SerializeField] internal float m_OutTangent;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { m_Keys = keys ?? new Keyframe[0]; }

		public int length { get { return m_Keys.Length; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		// Hermite interpolation between the keys, clamped at both ends.
		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			for (int i = 1; i < m_Keys.Length; i++)
			{
				Keyframe a = m_Keys[i - 1], b = m_Keys[i];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.m_OutTangent
					+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.m_InTangent;
			}
			return m_Keys[m_Keys.Length - 1].value;
		}
	}

	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public float floatParameter;
		public int intParameter;
		public string stringParameter;
		public Object objectReferenceParameter;

		// Calls the named method on the object's behaviours, with the parameter its signature takes.
		internal void Fire(GameObject go)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
				MethodInfo[] ms = Engine.FindMethods(mb.GetType(), functionName);
				if (ms.Length == 0) continue;
				MethodInfo m = Array.Find(ms, x => x.GetParameters().Length == 1) ?? ms[0];
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				object arg = null;
				if (ps.Length == 1)
				{
					Type pt = ps[0].ParameterType;
					arg = pt == typeof(float) ? floatParameter : pt == typeof(int) ? intParameter : pt == typeof(string) ? stringParameter
						: pt == typeof(AnimationEvent) ? this : pt.IsEnum ? Enum.ToObject(pt, intParameter) : (object)objectReferenceParameter;
				}
				try
				{
					m.Invoke(mb, ps.Length == 0 ? null : new[] { arg });
				}
				catch (TargetInvocationException e)
				{
					Engine.Report(e.InnerException);
				}
			}
			if (!received) Debug.LogError("AnimationEvent '" + functionName + "' on animation '" + go.name + "' has no receiver!");
		}

		// Fires the events whose time lies in (from, to], seconds within a clip of the given length (wrapping loops).
		internal static void FireBetween(AnimationEvent[] events, float from, float to, float length, GameObject go)
		{
			if (events == null || events.Length == 0 || to <= from || length <= 0f) return;
			if (from == 0f) from = -1e-6f;
			int loops = Math.Max(0, (int)Math.Floor(from / length));
			for (float start = loops * length; start < to; start += length)
			{
				foreach (AnimationEvent e in events)
				{
					float at = start + e.time;
					if (at > from && at <= to) e.Fire(go);
				}
			}
		}
	}

	public class AnimationClip : Object
	{
		[SerializeField] internal float m_Length = 1f;
		[SerializeField] internal bool m_Loop;
		[SerializeField] internal AnimationEvent[] m_Events = new AnimationEvent[0];

		public float length { get { return m_Length; } }
	}

	public class RuntimeAnimatorController : Object
	{
		// Described by the start through EngineHost (parameters, layers, states and transitions).
		internal readonly List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
		internal readonly List<AnimatorLayer> m_Layers = new List<AnimatorLayer>();

		internal virtual RuntimeAnimatorController Graph { get { return this; } }
		internal virtual AnimationClip Clip(AnimationClip original) { return original; }
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public AnimationClip this[string name]
		{
			get { return m_Overrides.TryGetValue(name, out AnimationClip c) ? c : null; }
			set { m_Overrides[name] = value; }
		}

		internal override RuntimeAnimatorController Graph { get { return runtimeAnimatorController != null ? runtimeAnimatorController.Graph : this; } }

		internal override AnimationClip Clip(AnimationClip original)
		{
			AnimationClip over;
			if (original != null && m_Overrides.TryGetValue(original.name, out over) && over != null) return over;
			return runtimeAnimatorController != null ? runtimeAnimatorController.Clip(original) : original;
		}
	}

	public class AnimatorControllerParameter
	{
		internal string m_Name;
		internal AnimatorControllerParameterType m_Type;
		internal float m_Default;

		public string name { get { return m_Name; } }
		public int nameHash { get { return Animator.StringToHash(m_Name); } }
		public AnimatorControllerParameterType type { get { return m_Type; } }
	}

	internal class AnimatorLayer
	{
		internal string m_Name;
		internal float m_DefaultWeight;
		internal readonly List<AnimatorState> m_States = new List<AnimatorState>();
		internal readonly List<AnimatorTransition> m_AnyState = new List<AnimatorTransition>();
	}

	internal class AnimatorState
	{
		internal string m_Name;
		internal string m_Tag = "";
		internal AnimationClip m_Clip;
		internal float m_Speed = 1f;
		internal bool m_Loop;
		internal int m_FullPathHash, m_ShortNameHash, m_TagHash;
		internal readonly List<AnimatorTransition> m_Transitions = new List<AnimatorTransition>();
		internal readonly List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
	}

	internal class AnimatorTransition
	{
		internal AnimatorState m_To;
		internal float m_Duration;
		internal float m_ExitTime = -1f;
		internal readonly List<string> m_Conditions = new List<string>();
	}

	public struct AnimatorStateInfo
	{
		internal int m_FullPath, m_ShortName, m_Tag;
		internal float m_NormalizedTime, m_Length;

		public int fullPathHash { get { return m_FullPath; } }
		public int shortNameHash { get { return m_ShortName; } }
		public int tagHash { get { return m_Tag; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }

		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return h == m_FullPath || h == m_ShortName;
		}
	}

	/// <summary>
	/// Only OnStateEnter exists here, and the animator calls it when a state is entered or a
	/// transition into it starts; Unity also calls OnStateUpdate, OnStateExit and the other
	/// StateMachineBehaviour callbacks, which this stub never does.
	/// </summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour
	{
		class LayerState
		{
			internal AnimatorState m_Current, m_Next;
			internal float m_Time, m_NextTime, m_Transition, m_Duration;
			internal float m_Weight;
		}

		[SerializeField] RuntimeAnimatorController m_Controller;
		/// <summary>
		/// Root motion is only stored in this stub: no transform is ever moved by the animator,
		/// unlike Unity, where applyRootMotion lets the clips' root motion move the object.
		/// </summary>
		[SerializeField] bool m_ApplyRootMotion;
		[SerializeField] AnimatorUpdateMode m_UpdateMode;
		readonly Dictionary<int, float> m_Values = new Dictionary<int, float>();
		readonly Dictionary<int, AnimatorControllerParameter> m_Params = new Dictionary<int, AnimatorControllerParameter>();
		readonly HashSet<int> m_Warned = new HashSet<int>();
		LayerState[] m_State;
		RuntimeAnimatorController m_Bound;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				m_State = null;
			}
		}

		public bool applyRootMotion { get { return m_ApplyRootMotion; } set { m_ApplyRootMotion = value; } }
		public AnimatorUpdateMode updateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (char ch in name ?? "")
			{
				crc ^= (byte)ch;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
			}
			return (int)~crc;
		}

		// Binds the controller: parameters to their defaults, each layer to its first state.
		LayerState[] Layers
		{
			get
			{
				if (m_State != null && m_Bound == m_Controller) return m_State;
				m_Bound = m_Controller;
				m_Values.Clear();
				m_Params.Clear();
				RuntimeAnimatorController graph = m_Controller != null ? m_Controller.Graph : null;
				List<LayerState> layers = new List<LayerState>();
				if (graph != null)
				{
					foreach (AnimatorControllerParameter p in graph.m_Parameters)
					{
						m_Params[p.nameHash] = p;
						m_Values[p.nameHash] = p.m_Type == AnimatorControllerParameterType.Trigger ? 0f : p.m_Default;
					}
					for (int i = 0; i < graph.m_Layers.Count; i++)
					{
						AnimatorLayer l = graph.m_Layers[i];
						LayerState s = new LayerState();
						s.m_Weight = i == 0 ? 1f : l.m_DefaultWeight;
						layers.Add(s);
						if (l.m_States.Count > 0) Enter(s, i, l.m_States[0], 0f);
					}
				}
				m_State = layers.ToArray();
				return m_State;
			}
		}

		public int parameterCount { get { return parameters.Length; } }

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				RuntimeAnimatorController graph = m_Controller != null ? m_Controller.Graph : null;
				return graph != null ? graph.m_Parameters.ToArray() : new AnimatorControllerParameter[0];
			}
		}

		bool Has(int id, AnimatorControllerParameterType type)
		{
			LayerState[] unused = Layers;
			if (m_Params.TryGetValue(id, out AnimatorControllerParameter p) && p.m_Type == type) return true;
			if (m_Controller != null && m_Warned.Add(id)) Debug.LogWarning("Parameter '" + id + "' does not exist.");
			return false;
		}

		float Get(int id, AnimatorControllerParameterType type) { return Has(id, type) ? m_Values[id] : 0f; }
		void Set(int id, AnimatorControllerParameterType type, float v) { if (Has(id, type)) m_Values[id] = v; }

		public float GetFloat(int id) { return Get(id, AnimatorControllerParameterType.Float); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public void SetFloat(int id, float value) { Set(id, AnimatorControllerParameterType.Float, value); }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public int GetInteger(int id) { return (int)Get(id, AnimatorControllerParameterType.Int); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public void SetInteger(int id, int value) { Set(id, AnimatorControllerParameterType.Int, value); }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public bool GetBool(int id) { return Get(id, AnimatorControllerParameterType.Bool) != 0f; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public void SetBool(int id, bool value) { Set(id, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 1f); }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 0f); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

		public float GetLayerWeight(int layerIndex)
		{
			LayerState[] ls = Layers;
			return layerIndex >= 0 && layerIndex < ls.Length ? ls[layerIndex].m_Weight : 0f;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			LayerState[] ls = Layers;
			if (layerIndex >= 0 && layerIndex < ls.Length) ls[layerIndex].m_Weight = weight;
		}

		public bool IsInTransition(int layerIndex)
		{
			LayerState[] ls = Layers;
			return layerIndex >= 0 && layerIndex < ls.Length && ls[layerIndex].m_Next != null;
		}

		AnimatorStateInfo Info(AnimatorState s, float time)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			if (s == null) return info;
			info.m_FullPath = s.m_FullPathHash;
			info.m_ShortName = s.m_ShortNameHash;
			info.m_Tag = s.m_TagHash;
			info.m_Length = Length(s);
			info.m_NormalizedTime = info.m_Length > 0f ? time / info.m_Length : 0f;
			return info;
		}

		AnimationClip ClipOf(AnimatorState s) { return m_Controller != null ? m_Controller.Clip(s.m_Clip) : s.m_Clip; }

		float Length(AnimatorState s)
		{
			AnimationClip c = ClipOf(s);
			return c != null ? c.m_Length : 1f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState[] ls = Layers;
			return layerIndex >= 0 && layerIndex < ls.Length ? Info(ls[layerIndex].m_Current, ls[layerIndex].m_Time) : new AnimatorStateInfo();
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			LayerState[] ls = Layers;
			return layerIndex >= 0 && layerIndex < ls.Length ? Info(ls[layerIndex].m_Next, ls[layerIndex].m_NextTime) : new AnimatorStateInfo();
		}

		AnimatorState Find(int hash, ref int layer)
		{
			RuntimeAnimatorController graph = m_Controller != null ? m_Controller.Graph : null;
			if (graph == null) return null;
			for (int i = 0; i < graph.m_Layers.Count; i++)
			{
				if (layer >= 0 && layer != i) continue;
				foreach (AnimatorState s in graph.m_Layers[i].m_States)
				{
					if (s.m_FullPathHash == hash || s.m_ShortNameHash == hash)
					{
						layer = i;
						return s;
					}
				}
			}
			return null;
		}

		public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }

		public void Play(int stateNameHash, int layer, float normalizedTime) { CrossFade(stateNameHash, 0f, layer, normalizedTime); }

		public void CrossFade(string stateName, float normalizedTransitionDuration) { CrossFade(StringToHash(stateName), normalizedTransitionDuration, -1, float.NegativeInfinity); }
		public void CrossFade(int stateNameHash, float normalizedTransitionDuration) { CrossFade(stateNameHash, normalizedTransitionDuration, -1, float.NegativeInfinity); }
		public void CrossFade(int stateNameHash, float normalizedTransitionDuration, int layer) { CrossFade(stateNameHash, normalizedTransitionDuration, layer, float.NegativeInfinity); }

		public void CrossFade(int stateNameHash, float normalizedTransitionDuration, int layer, float normalizedTime)
		{
			LayerState[] ls = Layers;
			AnimatorState s = Find(stateNameHash, ref layer);
			if (s == null)
			{
				if (m_Controller != null) Debug.LogWarning("Animator.GotoState: State could not be found");
				return;
			}
			LayerState st = ls[layer];
			float start = float.IsNegativeInfinity(normalizedTime) ? (st.m_Current == s ? st.m_Time / Length(s) : 0f) : normalizedTime;
			float duration = st.m_Current != null ? normalizedTransitionDuration * Length(st.m_Current) : 0f;
			Go(st, layer, s, start * Length(s), duration);
		}

		void Go(LayerState st, int layer, AnimatorState to, float time, float duration)
		{
			if (duration <= 0f)
			{
				st.m_Next = null;
				Enter(st, layer, to, time);
				return;
			}
			st.m_Next = to;
			st.m_NextTime = time;
			st.m_Transition = 0f;
			st.m_Duration = duration;
			EnterBehaviours(to, layer, time);
		}

		void Enter(LayerState st, int layer, AnimatorState s, float time)
		{
			st.m_Current = s;
			st.m_Time = time;
			EnterBehaviours(s, layer, time);
		}

		void EnterBehaviours(AnimatorState s, int layer, float time)
		{
			foreach (StateMachineBehaviour b in s.m_Behaviours)
			{
				try
				{
					b.OnStateEnter(this, Info(s, time), layer);
				}
				catch (Exception e)
				{
					Engine.Report(e);
				}
			}
		}

		// A condition is "Name" (trigger or bool set), "!Name", or "Name>x", "Name<x", "Name==x", "Name!=x".
		bool Holds(string condition, List<int> triggers)
		{
			string[] ops = { "==", "!=", ">", "<" };
			foreach (string op in ops)
			{
				int i = condition.IndexOf(op, StringComparison.Ordinal);
				if (i <= 0) continue;
				int id = StringToHash(condition.Substring(0, i).Trim());
				float v = m_Values.TryGetValue(id, out float f) ? f : 0f;
				float x = float.Parse(condition.Substring(i + op.Length).Trim(), System.Globalization.CultureInfo.InvariantCulture);
				return op == "==" ? v == x : op == "!=" ? v != x : op == ">" ? v > x : v < x;
			}
			bool not = condition.StartsWith("!");
			int h = StringToHash(not ? condition.Substring(1) : condition);
			bool set = m_Values.TryGetValue(h, out float b) && b != 0f;
			if (set && m_Params.TryGetValue(h, out AnimatorControllerParameter p) && p.m_Type == AnimatorControllerParameterType.Trigger) triggers.Add(h);
			return set != not;
		}

		bool TryTransition(LayerState st, int layer, IEnumerable<AnimatorTransition> list, float prevTime)
		{
			foreach (AnimatorTransition t in list)
			{
				if (t.m_To == st.m_Current && t.m_ExitTime < 0f && list != st.m_Current.m_Transitions) continue;
				float len = Length(st.m_Current);
				if (t.m_ExitTime >= 0f && st.m_Time < t.m_ExitTime * len) continue;
				List<int> triggers = new List<int>();
				bool ok = true;
				foreach (string c in t.m_Conditions) ok &= Holds(c, triggers);
				if (!ok) continue;
				foreach (int h in triggers) m_Values[h] = 0f;
				Go(st, layer, t.m_To, 0f, t.m_Duration * len);
				return true;
			}
			return false;
		}

		// Advances every layer by dt seconds: times, transitions, events and state entries.
		public void Update(float deltaTime)
		{
			LayerState[] ls = Layers;
			RuntimeAnimatorController graph = m_Controller != null ? m_Controller.Graph : null;
			if (graph == null) return;
			float dt = deltaTime;
			for (int i = 0; i < ls.Length; i++)
			{
				LayerState st = ls[i];
				if (st.m_Current == null) continue;
				Advance(st.m_Current, ref st.m_Time, dt, i == 0 || st.m_Weight > 0f);
				if (st.m_Next != null)
				{
					Advance(st.m_Next, ref st.m_NextTime, dt, i == 0 || st.m_Weight > 0f);
					st.m_Transition += dt;
					if (st.m_Transition >= st.m_Duration)
					{
						st.m_Current = st.m_Next;
						st.m_Time = st.m_NextTime;
						st.m_Next = null;
					}
					continue;
				}
				if (!TryTransition(st, i, graph.m_Layers[i].m_AnyState, st.m_Time)) TryTransition(st, i, st.m_Current.m_Transitions, st.m_Time);
			}
		}

		void Advance(AnimatorState s, ref float time, float dt, bool events)
		{
			AnimationClip clip = ClipOf(s);
			float len = Length(s), from = time;
			time += dt * s.m_Speed;
			if (events && clip != null) AnimationEvent.FireBetween(clip.m_Events, from, s.m_Loop ? time : Math.Min(time, len), len, m_GameObject);
		}

		/// <summary>
		/// These IK setters have empty bodies, so every IK goal and weight is dropped; in Unity
		/// they place a humanoid's hands and feet during the IK pass.
		/// </summary>
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }

		// The player loop's animation step, between Update and LateUpdate; OnAnimatorIK follows each animator.
		internal static void UpdateAll(float deltaTime)
		{
			foreach (Component c in Engine.s_BuiltIns.ToArray())
			{
				if (c.m_Destroyed) continue;
				if (c is Animation a && a.isActiveAndEnabled) a.Step(deltaTime);
				if (!(c is Animator an) || !an.isActiveAndEnabled) continue;
				// Only UnscaledTime changes the step here. AnimatePhysics runs in this same
				// animation step with the scaled delta, while Unity updates such an animator in
				// the physics loop.
				an.Update(an.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : deltaTime);
				if (an.m_Controller == null) continue;
				// Unity calls OnAnimatorIK only for layers whose IK pass is enabled on a humanoid;
				// this stub sends it once for every layer of any animator that has a controller,
				// with the layer index as argument.
				for (int i = 0; i < an.Layers.Length; i++) Engine.Send(an.m_GameObject, "OnAnimatorIK", i);
			}
		}
	}

	public class Animation : Behaviour
	{
		[SerializeField] AnimationClip m_Clip;
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		[SerializeField] bool m_PlayAutomatically = true;
		AnimationClip m_Playing;
		float m_Time;
		bool m_AutoPlayed;

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool isPlaying { get { return m_Playing != null; } }

		public bool Play() { return Play(PlayMode.StopSameLayer); }

		/// <summary>
		/// The mode argument is ignored, and only one clip is tracked at a time: playing another
		/// clip just replaces it and restarts the time, while Unity's legacy Animation can play and
		/// blend several states and uses StopAll to stop the others.
		/// </summary>
		public bool Play(PlayMode mode)
		{
			if (m_Clip == null) return false;
			Start(m_Clip);
			return true;
		}

		public bool Play(string animation)
		{
			foreach (AnimationClip c in m_Animations)
			{
				if (c != null && c.name == animation)
				{
					Start(c);
					return true;
				}
			}
			if (m_Clip != null && m_Clip.name == animation)
			{
				Start(m_Clip);
				return true;
			}
			return false;
		}

		void Start(AnimationClip c)
		{
			if (m_Playing != c) m_Time = 0f;
			m_Playing = c;
		}

		public void Rewind() { m_Time = 0f; }

		public void Stop()
		{
			m_Playing = null;
			m_Time = 0f;
		}

		internal void Step(float dt)
		{
			if (!m_AutoPlayed)
			{
				m_AutoPlayed = true;
				if (m_PlayAutomatically && m_Playing == null && m_Clip != null) Start(m_Clip);
			}
			if (m_Playing == null) return;
			AnimationClip c = m_Playing;
			float from = m_Time;
			m_Time += dt;
			AnimationEvent.FireBetween(c.m_Events, from, c.m_Loop ? m_Time : Math.Min(m_Time, c.m_Length), c.m_Length, m_GameObject);
			if (!c.m_Loop && m_Time >= c.m_Length && m_Playing == c) Stop();
		}
	}
}
