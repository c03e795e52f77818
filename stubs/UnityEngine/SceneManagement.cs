// Part of the stand-in for the Unity engine: scene loading. A scene is built in code by the builder the host
// registers (EngineHost.SetScenes); loading destroys every scene object not kept by DontDestroyOnLoad first.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal string m_Name;
		internal int m_BuildIndex;

		public string name { get { return m_Name; } }
	}

	public static class SceneManager
	{
		internal static Action<string> s_Builder;
		internal static readonly List<string> s_BuildOrder = new List<string>();
		static Scene s_Active;

		public static Scene GetActiveScene() { return s_Active; }

		public static void LoadScene(string sceneName) { Queue(sceneName, true); }
		public static void LoadScene(int sceneBuildIndex) { Queue(NameOf(sceneBuildIndex), true); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(sceneName, false); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Queue(NameOf(sceneBuildIndex), false); }

		static string NameOf(int index) { return index >= 0 && index < s_BuildOrder.Count ? s_BuildOrder[index] : null; }

		static AsyncOperation Queue(string name, bool now)
		{
			if (name == null || s_Builder == null || s_BuildOrder.Count > 0 && !s_BuildOrder.Contains(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			op.m_Activate = () => Load(name);
			op.m_Progress = now ? 0.9f : 0f;
			Engine.s_Operations.Add(op);
			return op;
		}

		// At the end of each frame: loading goes to 0.9 over a few frames, then the scene is built.
		internal static void Advance(AsyncOperation op)
		{
			if (op.m_Progress < 0.9f)
			{
				op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.3f);
				return;
			}
			Engine.s_Operations.Remove(op);
			op.m_Activate();
			op.m_Progress = 1f;
			op.m_IsDone = true;
		}

		// Destroys what isn't kept, then builds the scene; its objects wake once the builder has set them up.
		internal static void Load(string name)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.m_Transform.m_Parent == null && !go.m_DontDestroy) Engine.DestroyNow(go);
			}
			s_Active.m_Name = name;
			s_Active.m_BuildIndex = s_BuildOrder.IndexOf(name);
			Engine.BeginDefer();
			try
			{
				s_Builder(name);
			}
			finally
			{
				Engine.EndDefer();
			}
		}

		internal static void Reset() { s_Active = new Scene(); }
	}
}
