// Part of the stand-in for the NGUI plug-in: its helper functions (children, activation, sound, colours, points).
using UnityEngine;

public static class NGUITools
{
	static AudioListener mListener;

	public static float soundVolume = 1f;

	/// <summary>
	/// Plays the clip once at volume times soundVolume, from the scene's audio listener.
	/// </summary>
	public static void PlaySound (AudioClip clip, float volume = 1f, float pitch = 1f)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f) return;
		if (mListener == null) mListener = Object.FindObjectOfType<AudioListener>();
		if (mListener == null) return;
		AudioSource source = mListener.GetComponent<AudioSource>();
		if (source == null) source = mListener.gameObject.AddComponent<AudioSource>();
		source.pitch = pitch;
		source.volume = volume;
		source.PlayOneShot(clip);
	}

	/// <summary>
	/// A whole number from min to max, both included.
	/// </summary>
	public static int RandomRange (int min, int max)
	{
		return min == max ? min : Random.Range(min, max + 1);
	}

	/// <summary>
	/// A new empty object under parent, on the parent's layer.
	/// </summary>
	public static GameObject AddChild (GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>
	/// A copy of prefab (keeping its name) under parent, at the parent's origin, on the parent's
	/// layer.
	/// </summary>
	public static GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}

	/// <summary>
	/// A copy of prefab under parent, as AddChild(parent, prefab), and its component T.
	/// </summary>
	public static T AddChild<T> (GameObject parent, GameObject prefab) where T : Component
	{
		return AddChild(parent, prefab).GetComponent<T>();
	}

	static void Attach (GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static void SetActive (GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	/// <summary>
	/// The T on go or on the nearest object above it that has one.
	/// </summary>
	public static T FindInParents<T> (GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// Fits the box collider of go to its widget.
	/// </summary>
	public static void UpdateWidgetCollider (GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		if (w == null) return;
		Vector3[] c = w.localCorners;
		Vector3 center = (c[0] + c[2]) * 0.5f, size = c[2] - c[0];
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box != null)
		{
			box.center = center;
			box.size = new Vector3(size.x, size.y, 0f);
		}
		BoxCollider2D box2D = go.GetComponent<BoxCollider2D>();
		if (box2D != null)
		{
			box2D.offset = center;
			box2D.size = size;
		}
	}
}

public static class NGUIText
{
	/// <summary>
	/// The colour as six hex digits, RRGGBB, for a [RRGGBB] colour tag.
	/// </summary>
	public static string EncodeColor (Color c)
	{
		return ToHex(c.r) + ToHex(c.g) + ToHex(c.b);
	}

	static string ToHex (float v) { return Mathf.RoundToInt(Mathf.Clamp01(v) * 255f).ToString("X2"); }
}

public static class NGUIMath
{
	/// <summary>
	/// The UI point over a world point: where worldCam shows it on screen, seen by uiCam, in the
	/// space of relativeTo's parent (world space when there is none).
	/// </summary>
	public static Vector3 WorldToLocalPoint (Vector3 worldPos, Camera worldCam, Camera uiCam, Transform relativeTo)
	{
		worldPos = uiCam.ViewportToWorldPoint(worldCam.WorldToViewportPoint(worldPos));
		Transform parent = relativeTo != null ? relativeTo.parent : null;
		return parent != null ? parent.InverseTransformPoint(worldPos) : worldPos;
	}
}
