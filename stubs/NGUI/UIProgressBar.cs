// Part of the stand-in for the NGUI plug-in: progress bars, scroll bars and sliders.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	static UIProgressBar current;

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public Transform thumb;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	public Transform cachedTransform { get { return transform; } }

	/// <summary>
	/// 0 to 1. A change is shown at once and runs onChange while the bar is active (not from inside
	/// another bar's onChange).
	/// </summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			ForceUpdate();
			if (current != null || !isActiveAndEnabled) return;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}

	/// <summary>
	/// Shows the value: a sprite foreground is filled up to it, and the thumb moves to that point
	/// along the foreground, left to right.
	/// </summary>
	public void ForceUpdate ()
	{
		if (foregroundWidget == null) return;
		UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
		if (sprite != null) sprite.fillAmount = mValue;
		if (thumb != null)
		{
			Vector3[] c = foregroundWidget.worldCorners;
			thumb.position = Vector3.Lerp((c[0] + c[1]) * 0.5f, (c[2] + c[3]) * 0.5f, mValue);
		}
	}
}

/// <summary>
/// A progress bar with a second value (such as where the bar is heading), kept from 0 to 1.
/// </summary>
public class UIProgressBarEx : UIProgressBar
{
	[SerializeField] float mValueEx = 0f;

	public float valueEx { get { return mValueEx; } set { mValueEx = Mathf.Clamp01(value); } }
}

/// <summary>
/// The bar beside a scroll view; its value is the scrolled amount.
/// </summary>
public class UIScrollBar : UIProgressBar { }

/// <summary>
/// A bar that the finger sets: where it presses or drags along the foreground (left to right)
/// becomes the value.
/// </summary>
public class UISlider : UIProgressBar
{
	void OnPress (bool isPressed) { if (isPressed) OnDrag(Vector2.zero); }

	void OnDrag (Vector2 delta)
	{
		Camera cam = UICamera.currentCamera;
		Vector3[] c = foregroundWidget.worldCorners;
		Vector2 from = cam.WorldToScreenPoint((c[0] + c[1]) * 0.5f), to = cam.WorldToScreenPoint((c[2] + c[3]) * 0.5f);
		value = Vector3.Dot(UICamera.currentTouch.pos - from, to - from) / (to - from).sqrMagnitude;
	}
}
