// Part of the stand-in for the Unity engine: the host API, for the start and the tests (not part of Unity).
//
// Setup:   PersistentDataPath, Version, DeviceId, SetScreen, SetLayerName (before the game reads its layers),
//          SetResourceRoots, RegisterResource, SetScenes(builder, scene names in build order), ThrowExceptions
//          (rethrow the game's exceptions instead of logging them), DebugBuild, StorePays (tests only).
//          Unity's own settings stay where Unity has them (Time.fixedDeltaTime, Physics.queriesHitTriggers).
// Objects: Build(action): objects created inside wake (Awake, OnEnable) only after the action has set them up, as
//          a scene load deserializes before Awake. Prefab(obj): marks a hierarchy as an asset (no messages, not
//          found by FindObjectsOfType, survives loads, only copied by Instantiate). LoadScene(name): builds a scene
//          now (the first one); later loads go through SceneManager as the game calls it.
// Animation: Clip, Parameter, Layer, State, Transition describe clips and animator controllers.
// Time:    Frame() runs one frame of FrameLength seconds (one FixedUpdate at the default fixedDeltaTime);
//          Run(seconds) runs frames for that much unscaled time; RunUntil(condition, seconds).
// Input:   TouchDown/TouchMove/TouchUp (screen pixels, origin bottom left); a touch gets its phase each frame, and
//          a new first touch sends OnMouseDown to the collider under it (seen through the camera tagged MainCamera).
// Pause(bool) sends OnApplicationPause; QuitRequested tells that the game called Application.Quit.
// Reset(): drops every object (without messages) and the registered resources, and sets time, input, loaded
//          resources, scene, store and random numbers back to their start; the rest of the setup stays.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static bool ThrowExceptions { get; set; }
		public static bool DebugBuild { get; set; }
		public static bool QuitRequested { get { return Application.s_QuitRequested; } }
		public static float FrameLength { get { return Engine.s_FrameLength; } set { Engine.s_FrameLength = value; } }
		public static string PersistentDataPath { get { return Application.s_PersistentDataPath; } set { Application.s_PersistentDataPath = value; } }
		public static string Version { get { return Application.s_Version; } set { Application.s_Version = value; } }
		public static string DeviceId { get { return SystemInfo.s_DeviceId; } set { SystemInfo.s_DeviceId = value; } }

		// The billing stand-in declines every purchase; a test may set this to have purchases paid.
		public static bool StorePays { get { return Purchasing.UnityPurchasing.s_Pays; } set { Purchasing.UnityPurchasing.s_Pays = value; } }

		public static void SetScreen(int width, int height)
		{
			Screen.s_Width = width;
			Screen.s_Height = height;
		}

		public static void SetLayerName(int layer, string name) { LayerMask.s_Names[layer] = name; }

		public static void SetResourceRoots(params string[] folders)
		{
			Resources.s_Roots.Clear();
			Resources.s_Roots.AddRange(folders);
			Resources.Reset();
		}

		// An asset that Resources.Load finds under this path and data files may name; a GameObject becomes a prefab.
		public static void RegisterResource(string path, Object asset)
		{
			if (asset is GameObject go) Prefab(go);
			Resources.s_Registered[path.Replace('\\', '/').Trim('/')] = asset;
		}

		public static void SetScenes(Action<string> builder, params string[] buildOrder)
		{
			SceneManager.s_Builder = builder;
			SceneManager.s_BuildOrder.Clear();
			SceneManager.s_BuildOrder.AddRange(buildOrder);
		}

		public static void LoadScene(string name) { SceneManager.Load(name); }

		public static void Build(Action build)
		{
			Engine.BeginDefer();
			try
			{
				build();
			}
			finally
			{
				Engine.EndDefer();
			}
		}

		public static T Prefab<T>(T obj) where T : Object
		{
			GameObject go = obj is Component c ? c.m_GameObject : obj as GameObject;
			if (go != null)
			{
				foreach (Transform t in go.m_Transform.Hierarchy()) t.m_GameObject.m_IsAsset = true;
			}
			return obj;
		}

		public static AnimationClip Clip(string name, float length, bool loop, params AnimationEvent[] events)
		{
			AnimationClip clip = new AnimationClip();
			clip.m_Name = name;
			clip.m_Length = length;
			clip.m_Loop = loop;
			clip.m_Events = events;
			return clip;
		}

		public static void Parameter(RuntimeAnimatorController controller, string name, AnimatorControllerParameterType type, float defaultValue = 0f)
		{
			controller.m_Parameters.Add(new AnimatorControllerParameter { m_Name = name, m_Type = type, m_Default = defaultValue });
		}

		// Layers are numbered in the order they are added; layer 0 always has weight 1.
		public static void Layer(RuntimeAnimatorController controller, string name, float defaultWeight)
		{
			controller.m_Layers.Add(new AnimatorLayer { m_Name = name, m_DefaultWeight = defaultWeight });
		}

		// The first state of a layer is where it starts. A clip of null makes a state of one second.
		public static void State(RuntimeAnimatorController controller, int layer, string name, AnimationClip clip, string tag = "", float speed = 1f, params StateMachineBehaviour[] behaviours)
		{
			AnimatorLayer l = controller.m_Layers[layer];
			AnimatorState s = new AnimatorState { m_Name = name, m_Tag = tag ?? "", m_Clip = clip, m_Speed = speed, m_Loop = clip != null && clip.m_Loop };
			s.m_FullPathHash = Animator.StringToHash(l.m_Name + "." + name);
			s.m_ShortNameHash = Animator.StringToHash(name);
			s.m_TagHash = Animator.StringToHash(s.m_Tag);
			s.m_Behaviours.AddRange(behaviours);
			l.m_States.Add(s);
		}

		// A transition from a state (null: from any state) when every condition holds ("Name" for a set trigger or
		// bool, "!Name", "Name>x", "Name<x", "Name==x", "Name!=x"), after exitTime (normalized; negative: none).
		// Triggers it uses are consumed. duration is normalized to the source state's length.
		public static void Transition(RuntimeAnimatorController controller, int layer, string from, string to, float duration, float exitTime, params string[] conditions)
		{
			AnimatorLayer l = controller.m_Layers[layer];
			AnimatorTransition t = new AnimatorTransition { m_To = l.m_States.Find(s => s.m_Name == to), m_Duration = duration, m_ExitTime = exitTime };
			if (t.m_To == null) throw new ArgumentException("No state " + to);
			t.m_Conditions.AddRange(conditions);
			if (from == null) l.m_AnyState.Add(t);
			else l.m_States.Find(s => s.m_Name == from).m_Transitions.Add(t);
		}

		public static void Frame() { Engine.RunFrame(); }

		public static void Run(float seconds)
		{
			float end = Time.s_UnscaledTime + seconds - Engine.s_FrameLength * 0.5f;
			while (Time.s_UnscaledTime < end) Engine.RunFrame();
		}

		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			float end = Time.s_UnscaledTime + seconds;
			while (!condition())
			{
				if (Time.s_UnscaledTime >= end) return false;
				Engine.RunFrame();
			}
			return true;
		}

		public static void TouchDown(int fingerId, Vector2 position) { Input.Press(fingerId, position); }
		public static void TouchMove(int fingerId, Vector2 position) { Input.Press(fingerId, position); }
		public static void TouchUp(int fingerId) { Input.Release(fingerId); }

		public static void Pause(bool paused) { Engine.SendToAll("OnApplicationPause", paused); }

		public static void Reset()
		{
			Engine.Reset();
			Physics.Reset();
			Input.Reset();
			Resources.Reset();
			Resources.s_Registered.Clear();
			SceneManager.Reset();
			Purchasing.UnityPurchasing.Reset();
			Application.s_QuitRequested = false;
		}
	}
}
