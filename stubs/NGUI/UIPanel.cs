// Part of the stand-in for the NGUI plug-in: panels (depth, alpha, clipping) and the UI root.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	static readonly List<UIPanel> list = new List<UIPanel>();

	[SerializeField] float mAlpha = 1f;

	public int depth = 0;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

	/// <summary>
	/// The clip rect in the panel's space: centre (x, y), size (z, w).
	/// </summary>
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
	public Vector2 clipSoftness = new Vector2(4f, 4f);

	/// <summary>
	/// How far the clip rect has been scrolled; it moves opposite to the panel so that the clipped
	/// area stays in place on screen.
	/// </summary>
	public Vector2 clipOffset = Vector2.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	/// <summary>
	/// One above the deepest enabled panel, so a panel given it is drawn over all the others.
	/// </summary>
	public static int nextUnusedDepth
	{
		get
		{
			int highest = int.MinValue;
			foreach (UIPanel p in list) highest = Mathf.Max(highest, p.depth);
			return highest == int.MinValue ? 0 : highest + 1;
		}
	}

	/// <summary>
	/// The clip rect (softness taken off) in the panel's space: left, bottom, right, top.
	/// </summary>
	internal Vector4 clipRect
	{
		get
		{
			float x = baseClipRegion.x + clipOffset.x, y = baseClipRegion.y + clipOffset.y;
			float hw = baseClipRegion.z * 0.5f - clipSoftness.x, hh = baseClipRegion.w * 0.5f - clipSoftness.y;
			return new Vector4(x - hw, y - hh, x + hw, y + hh);
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			if (clipping == UIDrawCall.Clipping.None) return null;
			Vector4 r = clipRect;
			return new Vector3[] {
				cachedTransform.TransformPoint(new Vector3(r.x, r.y, 0f)), cachedTransform.TransformPoint(new Vector3(r.x, r.w, 0f)),
				cachedTransform.TransformPoint(new Vector3(r.z, r.w, 0f)), cachedTransform.TransformPoint(new Vector3(r.z, r.y, 0f)) };
		}
	}

	/// <summary>
	/// The move that brings content spanning min..max (panel space) into the clip rect: content
	/// smaller than the rect must lie inside it, larger content must cover it.
	/// </summary>
	public Vector3 CalculateConstrainOffset (Vector2 min, Vector2 max)
	{
		Vector4 r = clipRect;
		return new Vector3(Constrain(min.x, max.x, r.x, r.z), Constrain(min.y, max.y, r.y, r.w), 0f);
	}

	static float Constrain (float min, float max, float areaMin, float areaMax)
	{
		bool inside = max - min <= areaMax - areaMin;
		if (inside ? min < areaMin : min > areaMin) return areaMin - min;
		if (inside ? max > areaMax : max < areaMax) return areaMax - max;
		return 0f;
	}

	/// <summary>
	/// Nothing is drawn, so there is nothing to rebuild.
	/// </summary>
	public void RebuildAllDrawCalls () { }

	/// <summary>
	/// Moves the panel by delta (parent space) while the clip rect stays in place on screen.
	/// </summary>
	public void MoveBy (Vector3 delta)
	{
		cachedTransform.localPosition += delta;
		clipOffset -= new Vector2(delta.x, delta.y);
	}

	void OnEnable () { list.Add(this); }
	void OnDisable () { list.Remove(this); }
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	/// <summary>
	/// The screen height the UI is laid out for.
	/// </summary>
	public int manualHeight = 720;

	/// <summary>
	/// UI units per screen pixel under the root of go (1 when there is none).
	/// </summary>
	public static float GetPixelSizeAdjustment (GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		return root != null ? (float)root.manualHeight / Mathf.Max(2, Screen.height) : 1f;
	}

	void OnEnable () { list.Add(this); }
	void OnDisable () { list.Remove(this); }
}
