// Part of the stand-in for the NGUI plug-in: grids, scroll views and the springs that scroll them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public Comparison<Transform> onCustomSort;

	/// <summary>
	/// Places the children (only the active ones if hideInactive) in sorted order, one cell apart
	/// from the grid's origin: rightward (Horizontal) or downward (Vertical), starting a new line
	/// after maxPerLine cells (0 keeps one line).
	/// </summary>
	public void Reposition ()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) children.Add(t);
		}

		if (sorting == Sorting.Alphabetic) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) children.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) children.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (sorting == Sorting.Custom && onCustomSort != null) children.Sort(onCustomSort);

		for (int i = 0; i < children.Count; ++i)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i, line = maxPerLine > 0 ? i / maxPerLine : 0;
			int x = arrangement == Arrangement.Horizontal ? along : line;
			int y = arrangement == Arrangement.Horizontal ? line : along;
			children[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, children[i].localPosition.z);
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
	public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	/// <summary>
	/// The box around the active widgets under the scroll view, in its own space.
	/// </summary>
	public Bounds bounds
	{
		get
		{
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
			{
				foreach (Vector3 corner in w.worldCorners)
				{
					Vector3 p = transform.InverseTransformPoint(corner);
					x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y);
					x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
				}
			}
			if (x0 > x1) return new Bounds(Vector3.zero, Vector3.zero);
			return new Bounds(new Vector3((x0 + x1) * 0.5f, (y0 + y1) * 0.5f, 0f), new Vector3(x1 - x0, y1 - y0, 0f));
		}
	}

	/// <summary>
	/// Scrolls back so that the content's top-left meets the clip rect's top-left, on the axes the
	/// view moves along.
	/// </summary>
	public void ResetPosition ()
	{
		UIPanel p = panel;
		Bounds b = bounds;
		Vector4 clip = p.clipRect;
		p.MoveBy(new Vector3(canMoveHorizontally ? clip.x - b.min.x : 0f, canMoveVertically ? clip.w - b.max.y : 0f, 0f));
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;

	/// <summary>
	/// Springs the scroll view above so that target comes to the centre of its clip rect, on the
	/// axes the view moves along.
	/// </summary>
	public void CenterOn (Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null || target == null) return;
		UIPanel p = sv.panel;
		Vector3 offset = p.cachedTransform.InverseTransformPoint(target.position);
		offset.x = sv.canMoveHorizontally ? offset.x - p.baseClipRegion.x - p.clipOffset.x : 0f;
		offset.y = sv.canMoveVertically ? offset.y - p.baseClipRegion.y - p.clipOffset.y : 0f;
		offset.z = 0f;
		SpringPanel.Begin(p.cachedGameObject, p.cachedTransform.localPosition - offset, springStrength);
	}
}

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	/// <summary>
	/// Eases the panel toward target on unscaled time, its clip rect staying in place on screen,
	/// and stops once there.
	/// </summary>
	void Update ()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - (float)Math.Exp(-strength * Time.unscaledDeltaTime));
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.MoveBy(after - before);
		else transform.localPosition = after;
	}

	public static SpringPanel Begin (GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
