// Part of the stand-in for the Unity engine: blank placeholders for audio, particles, renderers, materials,
// shaders, textures, meshes, fonts, immediate-mode GUI, gizmos, 2D colliders and static batching. They keep the
// values they are given and draw or play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip reports a length of one second unless this field is changed, whereas in Unity
		/// length comes from the clip's audio data.
		/// </summary>
		[SerializeField] internal float m_Length = 1f;

		public float length { get { return m_Length; } }
	}

	// Plays nothing, but a clip "plays" for its length in real time, so isPlaying and time behave.
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] int m_Priority = 128;
		[SerializeField] float m_MinDistance = 1f;
		[SerializeField] bool m_IgnoreListenerVolume;
		float m_StartedAt = float.NaN;
		float m_Offset;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public int priority { get { return m_Priority; } set { m_Priority = value; } }
		public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
		public bool ignoreListenerVolume { get { return m_IgnoreListenerVolume; } set { m_IgnoreListenerVolume = value; } }

		float Elapsed { get { return (Time.unscaledTime - m_StartedAt) * m_Pitch + m_Offset; } }

		public bool isPlaying
		{
			get
			{
				if (float.IsNaN(m_StartedAt) || m_Clip == null) return false;
				return m_Loop || Elapsed < m_Clip.m_Length;
			}
		}

		public float time
		{
			get
			{
				if (!isPlaying) return m_Offset;
				float e = Elapsed;
				return m_Loop && m_Clip.m_Length > 0f ? e % m_Clip.m_Length : e;
			}
			set
			{
				m_Offset = value;
				if (!float.IsNaN(m_StartedAt)) m_StartedAt = Time.unscaledTime;
			}
		}

		public void Play()
		{
			m_StartedAt = Time.unscaledTime;
		}

		public void Stop()
		{
			m_StartedAt = float.NaN;
			m_Offset = 0f;
		}

		public void PlayOneShot(AudioClip clip) { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant) { this.constant = constant; }

			public float constant { get; set; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		// Like the engine's modules, a copy of the struct writes through to its particle system.
		public struct EmissionModule
		{
			internal ParticleSystem m_System;

			public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return m_System.m_Rate; } set { m_System.m_Rate = value.constant; } }
		}

		[SerializeField] bool m_EmissionEnabled = true;
		[SerializeField] float m_Rate = 10f;

		public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }

		public void Emit(int count) { }
	}

	public class LensFlare : Behaviour
	{
		public float brightness { get; set; } = 1f;
	}

	public class Shader : Object
	{
		public static void SetGlobalFloat(string name, float value) { }
	}

	public class Texture : Object
	{
		[SerializeField] internal int m_Width = 4;
		[SerializeField] internal int m_Height = 4;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		Texture2D() { }

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}
	}

	public class Cubemap : Texture
	{
	}

	public class Font : Object
	{
	}

	// Keeps every property it is given; HasProperty tells which were set (here or in the material it was copied from).
	public class Material : Object
	{
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

		public Material(Material source)
		{
			m_Name = source.m_Name;
			foreach (KeyValuePair<string, object> p in source.m_Values) m_Values[p.Key] = p.Value;
		}

		/// <summary>
		/// The shader is ignored, so a new material has no properties until they are set, whereas
		/// in Unity HasProperty is also true for each property the shader declares.
		/// </summary>
		public Material(Shader shader) { }

		Material() { }

		public bool HasProperty(string name) { return m_Values.ContainsKey(name); }

		public void SetFloat(string name, float value) { m_Values[name] = value; }
		public void SetColor(string name, Color value) { m_Values[name] = value; }
		public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
		public void SetTexture(string name, Texture value) { m_Values[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { m_Values[name + "_ST"] = value; }
	}

	public class Mesh : Object
	{
		[SerializeField] Vector3[] m_Vertices = new Vector3[0];
		[SerializeField] Vector2[] m_UV = new Vector2[0];
		[SerializeField] Color32[] m_Colors32 = new Color32[0];
		[SerializeField] int[] m_Indices = new int[0];

		public int vertexCount { get { return m_Vertices.Length; } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value ?? new Vector2[0]; } }
		public Color32[] colors32 { get { return (Color32[])m_Colors32.Clone(); } set { m_Colors32 = value ?? new Color32[0]; } }

		/// <summary>
		/// The submesh argument is ignored and every index comes back, whereas Unity returns only
		/// the indices of the submesh asked for.
		/// </summary>
		public int[] GetIndices(int submesh) { return (int[])m_Indices.Clone(); }

		/// <summary>
		/// UVs come back as zeros, vertex colours are dropped, and mergeSubMeshes and subMeshIndex
		/// are ignored, so every source ends up in one index list; Unity carries each source mesh's
		/// attributes over.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<int> indices = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				foreach (int i in ci.mesh.m_Indices) indices.Add(i + vertices.Count);
				foreach (Vector3 v in ci.mesh.m_Vertices) vertices.Add(ci.transform.MultiplyPoint3x4(v));
			}
			m_Vertices = vertices.ToArray();
			m_Indices = indices.ToArray();
			m_UV = new Vector2[m_Vertices.Length];
			m_Colors32 = new Color32[0];
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;

		/// <summary>
		/// A mesh that was set is returned as it is, whereas Unity gives the filter its own copy of
		/// the shared mesh the first time mesh is read.
		/// </summary>
		public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[SerializeField] bool m_UseLightProbes = true;
		[SerializeField] Transform m_ProbeAnchor;
		bool m_Instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool useLightProbes { get { return m_UseLightProbes; } set { m_UseLightProbes = value; } }
		public Transform probeAnchor { get { return m_ProbeAnchor; } set { m_ProbeAnchor = value; } }

		// There is no mesh: the box is the object's position.
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new[] { value }; }
		}

		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; } }

		// As in the engine, reading material or materials gives this renderer its own copies.
		public Material material
		{
			get
			{
				Material[] m = materials;
				return m.Length > 0 ? m[0] : null;
			}
			set { m_Materials = new[] { value }; m_Instanced = true; }
		}

		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
					m_Instanced = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set
			{
				m_Materials = value ?? new Material[0];
				m_Instanced = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = new Vector3[2];
		[SerializeField] Color m_StartColor = Color.white;
		[SerializeField] Color m_EndColor = Color.white;

		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }

		public void SetColors(Color start, Color end)
		{
			m_StartColor = start;
			m_EndColor = end;
		}
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = new Vector2(1f, 1f);
		[SerializeField] Vector2 m_Offset;

		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }
	}

	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop,
		ScaleToFit
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;

		public static void Label(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot) { }
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
	}
}
