// Part of the stand-in for the NGUI plug-in: tweens of alpha, colour, position and scale.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mFactor;
	float mSign = 1f;

	public Direction direction { get { return mSign < 0f ? Direction.Reverse : Direction.Forward; } }

	/// <summary>
	/// Advances the tween on unscaled or scaled time; the delay counts from the first update after
	/// a reset. A finished Once tween disables itself and then runs onFinished.
	/// </summary>
	void Update ()
	{
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
			delta = 0f;
		}
		if (time < mStartTime) return;

		mFactor += duration > 0f ? mSign * delta / duration : mSign;
		if (style == Style.Loop && (mFactor > 1f || mFactor < 0f))
		{
			mFactor -= (float)System.Math.Floor(mFactor);
		}
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
			mSign = -mSign;
		}

		if (style == Style.Once && (duration <= 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor);
	}

	void Sample (float factor) { OnUpdate(animationCurve != null ? animationCurve.Evaluate(factor) : factor); }

	protected abstract void OnUpdate (float factor);

	/// <summary>
	/// Plays toward the end (forward) or back toward the start, from where the tween is now.
	/// </summary>
	public void Play (bool forward)
	{
		mSign = forward ? 1f : -1f;
		enabled = true;
		Update();
	}

	public void PlayForward () { Play(true); }

	/// <summary>
	/// Puts the tween at the start of its current direction; the delay runs again.
	/// </summary>
	public void ResetToBeginning ()
	{
		mStarted = false;
		mFactor = mSign < 0f ? 1f : 0f;
		Sample(mFactor);
	}

	/// <summary>
	/// Puts the tween at the end of its current direction.
	/// </summary>
	public void ResetToEnd ()
	{
		mStarted = false;
		mFactor = mSign < 0f ? 0f : 1f;
		Sample(mFactor);
	}

	public void SetOnFinished (EventDelegate del) { EventDelegate.Set(onFinished, del); }
	public void AddOnFinished (EventDelegate del) { EventDelegate.Add(onFinished, del); }
	public void AddOnFinished (EventDelegate.Callback del) { EventDelegate.Add(onFinished, new EventDelegate(del)); }

	public abstract void SetStartToCurrentValue ();
	public abstract void SetEndToCurrentValue ();
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	UIRect rect
	{
		get
		{
			if (mRect == null) mRect = GetComponent<UIRect>();
			if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			return mRect;
		}
	}

	public float value { get { return rect.alpha; } set { rect.alpha = value; } }

	protected override void OnUpdate (float factor) { value = Mathf.Lerp(from, to, factor); }
	public override void SetStartToCurrentValue () { from = value; }
	public override void SetEndToCurrentValue () { to = value; }
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value { get { return GetComponent<UIWidget>().color; } set { GetComponent<UIWidget>().color = value; } }

	protected override void OnUpdate (float factor) { value = Color.Lerp(from, to, factor); }
	public override void SetStartToCurrentValue () { from = value; }
	public override void SetEndToCurrentValue () { to = value; }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate (float factor) { value = Vector3.Lerp(from, to, factor); }
	public override void SetStartToCurrentValue () { from = value; }
	public override void SetEndToCurrentValue () { to = value; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate (float factor) { value = Vector3.Lerp(from, to, factor); }
	public override void SetStartToCurrentValue () { from = value; }
	public override void SetEndToCurrentValue () { to = value; }
}
