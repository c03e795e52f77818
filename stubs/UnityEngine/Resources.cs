// Part of the stand-in for the Unity engine: Resources.Load/LoadAll over the game's Resources folders (the host sets
// the roots). A ScriptableObject is read from <path>.json (keys are field names, "$type" may name the class); a
// TextAsset from a text file; other assets (prefabs, clips, ...) are the ones the host registered under a path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];

		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml" };
		internal static readonly List<string> s_Roots = new List<string>();
		internal static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		static string Clean(string path) { return path.Replace('\\', '/').Trim('/'); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		// A registered asset as the type asked for; a component type asked of a prefab gives the prefab's component.
		static Object As(Object asset, Type type)
		{
			if (asset == null) return null;
			if (type.IsInstanceOfType(asset)) return asset;
			return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Clean(path);
			if (s_Registered.TryGetValue(path, out Object asset) && As(asset, systemTypeInstance) != null) return As(asset, systemTypeInstance);
			bool text = systemTypeInstance == typeof(TextAsset);
			string key = (text ? "text:" : "data:") + path;
			if (s_Loaded.TryGetValue(key, out Object loaded)) return systemTypeInstance.IsInstanceOfType(loaded) ? loaded : null;
			foreach (string root in s_Roots)
			{
				string file = Path.Combine(root, path);
				if (!text && File.Exists(file + ".json"))
				{
					Object o = ReadData(file + ".json", path, systemTypeInstance, key);
					if (o != null) return systemTypeInstance.IsInstanceOfType(o) ? o : null;
				}
				if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) continue;
				foreach (string ext in s_TextExtensions)
				{
					if (!File.Exists(file + ext)) continue;
					TextAsset t = new TextAsset();
					t.m_Name = Path.GetFileName(path);
					t.m_Bytes = File.ReadAllBytes(file + ext);
					s_Loaded["text:" + path] = s_Loaded[key] = t;
					return t;
				}
			}
			return null;
		}

		static Object ReadData(string file, string path, Type type, string key)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				JsonElement json = doc.RootElement;
				Type cls = json.TryGetProperty("$type", out JsonElement name) ? Cloner.FindType(name.GetString(), typeof(Object)) : type;
				if (cls == typeof(Object) || cls.IsAbstract || !typeof(Object).IsAssignableFrom(cls)) return null;
				Object o = (Object)Cloner.New(cls);
				o.m_Name = Path.GetFileName(path);
				s_Loaded[key] = o;
				Cloner.ReadInto(json, o, 0);
				if (o is ScriptableObject so) Engine.AwakeScriptable(so);
				return o;
			}
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			path = Clean(path);
			SortedSet<string> paths = new SortedSet<string>(StringComparer.Ordinal);
			foreach (string key in s_Registered.Keys)
			{
				if (path.Length == 0 || key.Equals(path, StringComparison.OrdinalIgnoreCase) || key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)) paths.Add(key);
			}
			foreach (string root in s_Roots)
			{
				string dir = Path.Combine(root, path);
				List<string> files = new List<string>();
				if (Directory.Exists(dir)) files.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				foreach (string ext in s_TextExtensions) if (File.Exists(dir + ext)) files.Add(dir + ext);
				foreach (string f in files)
				{
					string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
					paths.Add(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
				}
			}
			List<T> list = new List<T>();
			foreach (string p in paths)
			{
				if (Load(p, typeof(T)) is T t) list.Add(t);
			}
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			// In this stub the operation is already done when it is returned, and no asset is
			// unloaded. In Unity the unload runs asynchronously and frees assets that are no
			// longer used.
			op.m_Progress = 1f;
			op.m_IsDone = true;
			return op;
		}

		// A reference from a data file: the name of a registered asset, or the path of another resource.
		internal static Object Reference(string pathOrName, Type type)
		{
			if (string.IsNullOrEmpty(pathOrName)) return null;
			foreach (KeyValuePair<string, Object> p in s_Registered)
			{
				Object found = As(p.Value, type);
				if (found != null && (p.Key.Equals(pathOrName, StringComparison.OrdinalIgnoreCase) || p.Value.name == pathOrName)) return found;
			}
			Object o = Load(pathOrName, type);
			if (o == null) Debug.LogWarning("Resources: no " + type.Name + " named " + pathOrName);
			return o;
		}

		internal static void Reset() { s_Loaded.Clear(); }
	}
}
