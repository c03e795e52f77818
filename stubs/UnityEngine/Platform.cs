// Part of the stand-in for the Unity engine: application, log, screen, input fed by the host, cameras with a real
// projection, cursor and device facts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static string s_PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin");
		internal static string s_Version = "1.0";
		internal static bool s_QuitRequested;

		public static string persistentDataPath { get { return s_PersistentDataPath; } }
		public static string version { get { return s_Version; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool runInBackground { get; set; }

		// Sends OnApplicationQuit; the host ends its loop when it sees EngineHost.QuitRequested.
		public static void Quit()
		{
			if (s_QuitRequested) return;
			s_QuitRequested = true;
			Engine.SendToAll("OnApplicationQuit", null);
		}

		internal static void Log(LogType type, string message, string stackTrace)
		{
			Console.Out.WriteLine(type == LogType.Log ? message : type == LogType.Exception ? type + ": " + message + "\n" + stackTrace : type + ": " + message);
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(message, stackTrace ?? "", type);
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return EngineHost.DebugBuild; } }

		public static void Log(object message) { Application.Log(LogType.Log, Text(message), null); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Application.Log(LogType.Warning, Text(message), null); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Application.Log(LogType.Error, Text(message), null); }
		public static void LogError(object message, Object context) { LogError(message); }
		// The stack ends where the engine called the game (the reflection frames below it are left out).
		public static void LogException(Exception exception)
		{
			string stack = exception.StackTrace ?? "";
			int cut = -1;
			foreach (string frame in new[] { "\n   at System.Reflection.", "\n   at InvokeStub_", "\n   at UnityEngine.Engine." })
			{
				int i = stack.IndexOf(frame, StringComparison.Ordinal);
				if (i >= 0 && (cut < 0 || i < cut)) cut = i;
			}
			Application.Log(LogType.Exception, exception.GetType().Name + ": " + exception.Message, cut < 0 ? stack : stack.Substring(0, cut).TrimEnd('\r'));
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		internal static int s_Width = 1280, s_Height = 720;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		/// <summary>
		/// A fixed 160, whereas Unity reports the display's own density, or 0 when it cannot be
		/// found.
		/// </summary>
		public static float dpi { get { return 160f; } }
		/// <summary>
		/// Starts at 0 and only stores what is set, whereas Unity starts at
		/// SleepTimeout.SystemSetting and uses the value to keep the screen awake or let it sleep.
		/// </summary>
		public static int sleepTimeout { get; set; }
	}

	public enum CursorLockMode
	{
		None,
		Locked,
		Confined
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	public static class SystemInfo
	{
		internal static string s_DeviceId;

		public static string deviceModel { get { return "Stand-in device"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }

		// The host's id, or one derived from the data folder, so that two players on one machine differ.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId != null) return s_DeviceId;
				uint h = 2166136261u;
				foreach (char c in Application.persistentDataPath) h = (h ^ c) * 16777619u;
				return h.ToString("x8");
			}
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		internal int m_FingerId;
		internal Vector2 m_Position;
		internal Vector2 m_Delta;
		internal TouchPhase m_Phase;

		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	// Touches come from the host (EngineHost.TouchDown/TouchMove/TouchUp); each frame gives them their phase.
	public static class Input
	{
		static readonly List<Touch> s_Touches = new List<Touch>();
		static readonly Dictionary<int, Vector2> s_Down = new Dictionary<int, Vector2>();
		static readonly HashSet<int> s_Released = new HashSet<int>();

		public static bool touchSupported { get { return true; } }
		public static bool multiTouchEnabled { get { return true; } }
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch[] touches { get { return s_Touches.ToArray(); } }

		public static Touch GetTouch(int index) { return s_Touches[index]; }

		internal static void Press(int fingerId, Vector2 position)
		{
			s_Down[fingerId] = position;
			s_Released.Remove(fingerId);
		}

		internal static void Release(int fingerId)
		{
			if (s_Down.ContainsKey(fingerId)) s_Released.Add(fingerId);
		}

		internal static void NextFrame()
		{
			Dictionary<int, Touch> last = new Dictionary<int, Touch>();
			foreach (Touch t in s_Touches) if (t.m_Phase != TouchPhase.Ended) last[t.m_FingerId] = t;
			s_Touches.Clear();
			List<int> ids = new List<int>(s_Down.Keys);
			ids.Sort();
			foreach (int id in ids)
			{
				Touch t = new Touch();
				t.m_FingerId = id;
				t.m_Position = s_Down[id];
				if (!last.TryGetValue(id, out Touch before)) t.m_Phase = TouchPhase.Began;
				else
				{
					t.m_Delta = t.m_Position - before.m_Position;
					t.m_Phase = s_Released.Contains(id) ? TouchPhase.Ended : t.m_Delta.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
				}
				if (t.m_Phase == TouchPhase.Ended)
				{
					s_Down.Remove(id);
					s_Released.Remove(id);
				}
				s_Touches.Add(t);
			}
		}

		// OnMouseDown on the collider under a new first touch, seen through the main camera.
		internal static void SendMouseEvents()
		{
			// Only OnMouseDown is sent here; Unity also sends OnMouseUp, OnMouseDrag,
			// OnMouseEnter, OnMouseExit and OnMouseOver.
			foreach (Touch t in s_Touches)
			{
				if (t.m_Phase != TouchPhase.Began || t.m_FingerId != 0) continue;
				Camera cam = Camera.main;
				if (cam != null && Physics.Raycast(cam.ScreenPointToRay(t.m_Position), out RaycastHit hit, Camera.FarClip))
				{
					Engine.Send(hit.collider.gameObject, "OnMouseDown", null);
				}
			}
		}

		internal static void Reset()
		{
			s_Touches.Clear();
			s_Down.Clear();
			s_Released.Clear();
		}
	}

	public class Camera : Behaviour
	{
		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5f;
		internal const float FarClip = 1000f;

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.tag == "MainCamera") return c;
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Component c in Engine.s_BuiltIns) if (c is Camera cam && !cam.m_Destroyed && cam.isActiveAndEnabled) list.Add(cam);
				return list.ToArray();
			}
		}

		// Half the view's width and height at one unit of distance (an orthographic view: at any distance).
		Vector2 HalfExtent
		{
			get
			{
				float h = m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
				return new Vector2(h * Screen.width / Screen.height, h);
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 e = HalfExtent;
			float d = m_Orthographic ? 1f : l.z != 0f ? l.z : 1e-6f;
			return new Vector3(0.5f + 0.5f * l.x / (d * e.x), 0.5f + 0.5f * l.y / (d * e.y), l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 e = HalfExtent;
			float d = m_Orthographic ? 1f : position.z;
			Vector3 l = new Vector3((position.x - 0.5f) * 2f * d * e.x, (position.y - 0.5f) * 2f * d * e.y, position.z);
			return transform.position + transform.rotation * l;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z); }
		static Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
			// The ray starts at the camera's position, whereas Unity starts it on the near clip
			// plane; for an orthographic camera Unity's rays all run parallel to the view
			// direction, while here they fan out from the camera's position.
			return new Ray(transform.position, far - transform.position);
		}
	}
}
