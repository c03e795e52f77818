// Part of the stand-in for the NGUI plug-in: the widget (colour, alpha, size, pivot, depth, corners, anchors).
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	public Color color = Color.white;
	public int depth = 0;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;

	UIDrawCall mDrawCall;

	public override float alpha { get { return color.a; } set { color.a = value; } }

	public int width
	{
		get { return mWidth; }
		set
		{
			mWidth = value;
			if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			mHeight = value;
			if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
		}
	}

	/// <summary>
	/// Changing the pivot keeps the widget where it is on screen.
	/// </summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector3 before = worldCorners[0];
			mPivot = value;
			cachedTransform.position += before - worldCorners[0];
		}
	}

	/// <summary>
	/// Where the pivot sits in the rect: (0, 0) bottom-left to (1, 1) top-right.
	/// </summary>
	public Vector2 pivotOffset { get { return new Vector2((int)mPivot % 3 * 0.5f, 1f - (int)mPivot / 3 * 0.5f); } }

	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = cachedTransform.TransformPoint(c[i]);
			return c;
		}
	}

	public Vector3 worldCenter
	{
		get
		{
			Vector3[] c = localCorners;
			return cachedTransform.TransformPoint((c[0] + c[2]) * 0.5f);
		}
	}

	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

	/// <summary>
	/// Enabled, active, and not faded out by its own or a parent's alpha.
	/// </summary>
	public bool isVisible { get { return isActiveAndEnabled && finalAlpha > 0.001f; } }

	public virtual Material material { get { return null; } set { } }

	/// <summary>
	/// The batch the widget is drawn in: there is one while it is visible inside a panel.
	/// </summary>
	public UIDrawCall drawCall
	{
		get
		{
			if (!isVisible || panel == null) return null;
			if (mDrawCall == null) mDrawCall = new UIDrawCall(material);
			return mDrawCall;
		}
	}

	public void SetDimensions (int w, int h)
	{
		mWidth = w;
		mHeight = h;
	}

	/// <summary>
	/// Places the widget's rect at (x, y) with the given size, in its parent's space.
	/// </summary>
	public void SetRect (float x, float y, float width, float height)
	{
		Vector2 po = pivotOffset;
		Vector3 pos = cachedTransform.localPosition;
		pos.x = x + po.x * width;
		pos.y = y + po.y * height;
		cachedTransform.localPosition = pos;
		SetDimensions(Mathf.RoundToInt(width), Mathf.RoundToInt(height));
	}

	/// <summary>
	/// Nothing is drawn, so there is no geometry to rebuild.
	/// </summary>
	public void MarkAsChanged () { }

	public void ResizeCollider () { NGUITools.UpdateWidgetCollider(gameObject); }

	public override void UpdateAnchors ()
	{
		if (leftAnchor.target == null && rightAnchor.target == null && bottomAnchor.target == null && topAnchor.target == null) return;

		Vector3 pos = cachedTransform.localPosition;
		Vector3[] c = localCorners;
		float left = leftAnchor.target != null ? GetSide(leftAnchor, true) : pos.x + c[0].x;
		float right = rightAnchor.target != null ? GetSide(rightAnchor, true) : pos.x + c[2].x;
		float bottom = bottomAnchor.target != null ? GetSide(bottomAnchor, false) : pos.y + c[0].y;
		float top = topAnchor.target != null ? GetSide(topAnchor, false) : pos.y + c[2].y;

		Vector2 po = pivotOffset;
		pos.x = Mathf.Lerp(left, right, po.x);
		pos.y = Mathf.Lerp(bottom, top, po.y);
		cachedTransform.localPosition = pos;
		SetDimensions(Mathf.RoundToInt(right - left), Mathf.RoundToInt(top - bottom));
	}

	/// <summary>
	/// The anchored side in the parent's space: a point between the target's two sides (or the
	/// target's position when it has no area), plus the absolute offset.
	/// </summary>
	float GetSide (AnchorPoint anchor, bool horizontal)
	{
		UIRect rect = anchor.target.GetComponent<UIRect>();
		Vector3[] corners = rect != null ? rect.worldCorners : null;
		Vector3 lo = corners != null ? corners[0] : anchor.target.position;
		Vector3 hi = corners != null ? corners[2] : lo;
		Transform parent = cachedTransform.parent;
		if (parent != null)
		{
			lo = parent.InverseTransformPoint(lo);
			hi = parent.InverseTransformPoint(hi);
		}
		return (horizontal ? Mathf.Lerp(lo.x, hi.x, anchor.relative) : Mathf.Lerp(lo.y, hi.y, anchor.relative)) + anchor.absolute;
	}
}

/// <summary>
/// A batch of widgets drawn with one material; nothing is drawn here, the material is kept.
/// </summary>
public class UIDrawCall
{
	public enum Clipping { None, SoftClip }

	Material mMaterial;

	public UIDrawCall (Material material) { mMaterial = material != null ? new Material(material) : null; }

	public Material dynamicMaterial { get { return mMaterial; } }
}
