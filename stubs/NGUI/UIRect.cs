// Part of the stand-in for the NGUI plug-in: the base of widgets and panels (alpha and anchors).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint () { }
		public AnchorPoint (float relative) { this.relative = relative; }

		public void Set (Transform target, float relative, float absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public Transform cachedTransform { get { return transform; } }
	public GameObject cachedGameObject { get { return gameObject; } }

	public abstract float alpha { get; set; }

	/// <summary>
	/// Bottom-left, top-left, top-right and bottom-right corners in world space; null where the
	/// rect has no area.
	/// </summary>
	public virtual Vector3[] worldCorners { get { return null; } }

	/// <summary>
	/// Alpha times the alpha of every rect above this one.
	/// </summary>
	public float finalAlpha
	{
		get
		{
			Transform parent = cachedTransform.parent;
			UIRect rect = parent != null ? NGUITools.FindInParents<UIRect>(parent.gameObject) : null;
			return (rect != null ? rect.finalAlpha : 1f) * alpha;
		}
	}

	/// <summary>
	/// Anchors all four sides to go (left and bottom to its start, right and top to its end) with
	/// the given offsets; null removes the anchors.
	/// </summary>
	public void SetAnchor (GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.Set(t, 0f, left);
		bottomAnchor.Set(t, 0f, bottom);
		rightAnchor.Set(t, 1f, right);
		topAnchor.Set(t, 1f, top);
		UpdateAnchors();
	}

	/// <summary>
	/// Moves the anchored sides to their targets.
	/// </summary>
	public virtual void UpdateAnchors () { }
}
