// Part of the stand-in for the Unity engine: the player loop (message methods found by reflection, called in the
// engine's order), coroutines, destruction at the end of the frame, and simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time, s_DeltaTime, s_FixedTime, s_UnscaledTime, s_UnscaledDeltaTime;
		internal static float s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
		internal static int s_FrameCount;
		internal static bool s_InFixed;

		public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixed ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = Math.Max(value, 0.0001f); } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		/// <summary>
		/// realtimeSinceStartup gives the simulated unscaled time here, which grows by the frame
		/// length each frame. In Unity it is the real time that has passed since startup.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static int renderedFrameCount { get { return s_FrameCount; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = Math.Max(value, 0f); }
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSecondsRealtime(float time) { m_Seconds = time; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_Until;
		internal int m_Stamp;
		internal bool m_Done;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal float m_Progress;
		internal bool m_IsDone;
		internal Action m_Activate;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_Progress; } }
	}

	// The engine's state and its loop. EngineHost is the public face of it for the start and the tests.
	internal static class Engine
	{
		enum Phase { AfterFixed, AfterUpdate, EndOfFrame }

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Component> s_BuiltIns = new List<Component>();
		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<Component> s_PendingAwake = new List<Component>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<(Type, string), Action<object>> s_Plain = new Dictionary<(Type, string), Action<object>>();
		internal static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
		static readonly List<Action> s_NextFrame = new List<Action>();
		static int s_DeferDepth;
		static int s_FixedSteps;
		internal static float s_FrameLength = 0.02f;

		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.m_Destroyed && !go.m_IsAsset) yield return go;
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_Components.ToArray())
				{
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
				}
			}
		}

		// ---- components and their messages ----

		internal static Component CreateComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform)) throw new ArgumentException("A GameObject has its Transform already.");
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
			else s_BuiltIns.Add(c);
			return c;
		}

		// Awake and OnEnable at once on an active object, or when the current scene build or copy ends.
		internal static void ComponentAdded(Component c)
		{
			if (s_DeferDepth > 0)
			{
				c.m_Pending = true;
				s_PendingAwake.Add(c);
				return;
			}
			if (c.m_GameObject.activeInHierarchy) Activate(c);
		}

		internal static void BeginDefer() { s_DeferDepth++; }

		internal static void EndDefer()
		{
			if (--s_DeferDepth > 0) return;
			List<Component> pending = new List<Component>(s_PendingAwake);
			s_PendingAwake.Clear();
			foreach (Component c in pending) c.m_Pending = false;
			foreach (Component c in pending)
			{
				if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy) Activate(c);
			}
		}

		static void Activate(Component c)
		{
			if (c.m_Pending || c.m_Destroyed) return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				if (c is MonoBehaviour mb) Call(mb, "Awake");
				if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
			}
			if (c is Behaviour b && b.m_Enabled && !b.m_EnableCalled) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			if (b.m_EnableCalled) return;
			b.m_EnableCalled = true;
			if (!(b is MonoBehaviour mb)) return;
			Call(mb, "OnEnable");
			if (!mb.m_Started && !mb.m_StartQueued)
			{
				mb.m_StartQueued = true;
				s_StartQueue.Add(mb);
			}
		}

		internal static void Disable(Behaviour b, bool objectDeactivated)
		{
			if (!b.m_EnableCalled) return;
			b.m_EnableCalled = false;
			if (!(b is MonoBehaviour mb)) return;
			Call(mb, "OnDisable");
			if (objectDeactivated) StopCoroutines(mb);
		}

		// Runs a change of active flags or parents, then sends OnEnable/OnDisable where activeInHierarchy changed.
		internal static void ChangeHierarchy(GameObject go, Action change)
		{
			List<Transform> subtree = new List<Transform>(go.m_Transform.Hierarchy());
			bool[] before = new bool[subtree.Count];
			for (int i = 0; i < subtree.Count; i++) before[i] = subtree[i].m_GameObject.activeInHierarchy;
			change();
			for (int i = 0; i < subtree.Count; i++)
			{
				GameObject g = subtree[i].m_GameObject;
				bool after = g.activeInHierarchy;
				if (after == before[i]) continue;
				foreach (Component c in g.m_Components.ToArray())
				{
					if (after) Activate(c);
					else if (c is Behaviour b) Disable(b, true);
				}
			}
		}

		internal static void AwakeScriptable(ScriptableObject so)
		{
			CallAny(so, "Awake", null, false);
			CallAny(so, "OnEnable", null, false);
		}

		// The methods of that name with no or one parameter, from the most derived class that declares any.
		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			(Type, string) key = (type, name);
			if (s_Methods.TryGetValue(key, out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly && list.Count == 0; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
				}
			}
			return s_Methods[key] = list.ToArray();
		}

		// A method taking the argument, else one without parameters; with loose (SendMessage without a value) a
		// reference parameter may take null.
		static MethodInfo Pick(MethodInfo[] methods, object arg, bool loose)
		{
			MethodInfo none = null, nullable = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) none = m;
				else if (arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) return m;
				else if (loose && arg == null && !ps[0].ParameterType.IsValueType) nullable = m;
			}
			return none ?? nullable;
		}

		internal static bool Call(MonoBehaviour mb, string name, object arg = null)
		{
			return CallAny(mb, name, arg, false);
		}

		// Calls the named method if the object's class defines it; a method that returns IEnumerator runs as a coroutine.
		internal static bool CallAny(object target, string name, object arg, bool loose)
		{
			if (arg == null && !loose)
			{
				(Type, string) key = (target.GetType(), name);
				if (!s_Plain.TryGetValue(key, out Action<object> call)) s_Plain[key] = call = Bind(Pick(FindMethods(key.Item1, name), null, false));
				if (call == null) return false;
				try
				{
					call(target);
				}
				catch (Exception e)
				{
					Report(e);
				}
				return true;
			}
			MethodInfo m = Pick(FindMethods(target.GetType(), name), arg, loose);
			if (m == null) return false;
			try
			{
				Finish(target, m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg }));
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
			return true;
		}

		static void Finish(object target, object result)
		{
			if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
		}

		// A fast call of a method without parameters (the messages of every frame).
		static Action<object> Bind(MethodInfo m)
		{
			if (m == null) return null;
			if (m.ReturnType != typeof(void)) return o => Finish(o, m.Invoke(o, null));
			MethodInfo wrap = typeof(Engine).GetMethod(nameof(Wrap), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(m.DeclaringType);
			return (Action<object>)wrap.Invoke(null, new object[] { m });
		}

		static Action<object> Wrap<T>(MethodInfo m)
		{
			Action<T> a = (Action<T>)m.CreateDelegate(typeof(Action<T>));
			return o => a((T)o);
		}

		internal static void Report(Exception e)
		{
			Debug.LogException(e);
			if (EngineHost.ThrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.m_Destroyed) received |= CallAny(mb, name, arg, true);
			}
			return received;
		}

		// ---- destruction ----

		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, t > 0f ? Time.time + t : float.NegativeInfinity));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				List<Transform> all = new List<Transform>(go.m_Transform.Hierarchy());
				foreach (Transform t in all)
				{
					foreach (Component c in t.m_GameObject.m_Components.ToArray()) if (c is Behaviour b) Disable(b, true);
				}
				foreach (Transform t in all)
				{
					foreach (Component c in t.m_GameObject.m_Components.ToArray()) EndComponent(c);
				}
				foreach (Transform t in all) t.m_GameObject.m_Destroyed = true;
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				go.m_Transform.m_Parent = null;
			}
			else if (obj is Transform)
			{
				Destroy(obj, 0f);
			}
			else if (obj is Component comp)
			{
				if (comp is Behaviour b) Disable(b, true);
				EndComponent(comp);
				comp.m_GameObject.m_Components.Remove(comp);
			}
			else
			{
				if (obj is ScriptableObject) CallAny(obj, "OnDestroy", null, false);
				obj.m_Destroyed = true;
			}
		}

		static void EndComponent(Component c)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb);
				if (mb.m_Awoken) Call(mb, "OnDestroy");
			}
			c.m_Destroyed = true;
		}

		static void ProcessDestroys()
		{
			float now = Time.time;
			for (int i = 0; i < s_DestroyQueue.Count; i++)
			{
				KeyValuePair<Object, float> d = s_DestroyQueue[i];
				if (d.Value > now) continue;
				s_DestroyQueue.RemoveAt(i--);
				DestroyNow(d.Key);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Run(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Coroutines) if (co.m_Owner == (object)owner) co.m_Done = true;
		}

		static void Run(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					co.m_Done = true;
					Report(e);
					return;
				}
				if (co.m_Done) return;
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) co.m_Done = true;
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator nested)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				co.m_Wait = cur;
				co.m_Stamp = cur is WaitForFixedUpdate ? s_FixedSteps : Time.frameCount;
				if (cur is WaitForSeconds ws) co.m_Until = Time.time + ws.m_Seconds;
				else if (cur is WaitForSecondsRealtime wr) co.m_Until = Time.realtimeSinceStartup + wr.m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, Phase phase)
		{
			object w = co.m_Wait;
			if (w is WaitForFixedUpdate) return phase == Phase.AfterFixed && s_FixedSteps > co.m_Stamp;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.AfterUpdate) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_Until && Time.frameCount > co.m_Stamp;
			if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= co.m_Until && Time.frameCount > co.m_Stamp;
			if (w is Coroutine other) return other.m_Done;
			if (w is AsyncOperation op) return op.isDone;
			return Time.frameCount > co.m_Stamp;
		}

		static void ResumeCoroutines(Phase phase)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				MonoBehaviour owner = co.m_Owner;
				if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
				{
					co.m_Done = true;
					continue;
				}
				if (Ready(co, phase)) Run(co);
			}
			s_Coroutines.RemoveAll(co => co.m_Done);
		}

		// ---- the frame ----

		// Runs an action at the start of the next frame (the answers of the billing stand-in).
		internal static void NextFrame(Action action) { s_NextFrame.Add(action); }

		static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		static void RunStarts()
		{
			while (s_StartQueue.Count > 0)
			{
				MonoBehaviour[] queue = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in queue)
				{
					mb.m_StartQueued = false;
					if (mb.m_Destroyed || mb.m_Started || !mb.isActiveAndEnabled) continue;
					mb.m_Started = true;
					Call(mb, "Start");
				}
			}
		}

		// The messages of every frame, looked up once per class.
		static readonly string[] s_FrameMessages = { "FixedUpdate", "Update", "LateUpdate", "OnGUI" };
		static readonly Dictionary<Type, Action<object>[]> s_FrameCalls = new Dictionary<Type, Action<object>[]>();

		static void Broadcast(int message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_FrameCalls == null)
				{
					Type type = mb.GetType();
					if (!s_FrameCalls.TryGetValue(type, out mb.m_FrameCalls))
					{
						s_FrameCalls[type] = mb.m_FrameCalls = Array.ConvertAll(s_FrameMessages, m => Bind(Pick(FindMethods(type, m), null, false)));
					}
				}
				Action<object> call = mb.m_FrameCalls[message];
				if (call == null || !mb.m_Started || mb.m_Destroyed || !mb.m_EnableCalled || !mb.isActiveAndEnabled) continue;
				try
				{
					call(mb);
				}
				catch (Exception e)
				{
					Report(e);
				}
			}
		}

		// Sends a message to every live behaviour in the scene, enabled or not (OnApplicationPause, OnApplicationQuit).
		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) Call(mb, message, arg);
			}
		}

		internal static void RunFrame()
		{
			float dt = s_FrameLength;
			Time.s_FrameCount++;
			Time.s_UnscaledDeltaTime = dt;
			Time.s_UnscaledTime += dt;
			Time.s_DeltaTime = Math.Min(dt, 0.3333333f) * Time.s_TimeScale;
			Time.s_Time += Time.s_DeltaTime;
			Input.NextFrame();
			Action[] calls = s_NextFrame.ToArray();
			s_NextFrame.Clear();
			foreach (Action call in calls) Guard(call);

			RunStarts();
			int steps = 0;
			while (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + 1e-5f && steps++ < 50)
			{
				Time.s_FixedTime += Time.s_FixedDeltaTime;
				Time.s_InFixed = true;
				try
				{
					Broadcast(0);
					Physics.Step();
					s_FixedSteps++;
					ResumeCoroutines(Phase.AfterFixed);
				}
				finally
				{
					Time.s_InFixed = false;
				}
				RunStarts();
			}
			if (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time) Time.s_FixedTime = Time.s_Time;
			Input.SendMouseEvents();

			RunStarts();
			Broadcast(1);
			ResumeCoroutines(Phase.AfterUpdate);
			Animator.UpdateAll(Time.s_DeltaTime);
			Broadcast(2);
			ProcessDestroys();
			// OnGUI is called once per frame here, with no GUI event behind it. Unity calls it
			// once for each GUI event, which can be several times a frame.
			Broadcast(3);
			ResumeCoroutines(Phase.EndOfFrame);
			ProcessDestroys();
			foreach (AsyncOperation op in s_Operations.ToArray()) SceneManagement.SceneManager.Advance(op);
			ProcessDestroys(); // what a loaded scene destroyed in its Awake is gone before the next frame

			s_Objects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_BuiltIns.RemoveAll(c => c.m_Destroyed);
		}

		// Drops every object without messages, and sets time, input and random numbers back to their start.
		internal static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_BuiltIns.Clear();
			s_StartQueue.Clear();
			s_Coroutines.Clear();
			s_DestroyQueue.Clear();
			s_PendingAwake.Clear();
			s_Operations.Clear();
			s_NextFrame.Clear();
			s_DeferDepth = 0;
			s_FixedSteps = 0;
			Time.s_Time = Time.s_DeltaTime = Time.s_FixedTime = Time.s_UnscaledTime = Time.s_UnscaledDeltaTime = 0f;
			Time.s_TimeScale = 1f;
			Time.s_FixedDeltaTime = 0.02f;
			Time.s_FrameCount = 0;
			Time.s_InFixed = false;
			Random.InitState(0);
		}
	}
}
