// Part of the stand-in for the NGUI plug-in: buttons, toggles, event triggers, press sounds and text input.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public State state { get; private set; }

	public void SetState (State state, bool instant) { this.state = state; }
}

public class UIButton : UIButtonColor
{
	static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>
	/// Enabled, with its collider (if it has one) enabled. Turning it off disables the collider,
	/// or the button itself when it has none, and shows the disabled state.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			if (col != null) return col.enabled;
			Collider2D col2D = GetComponent<Collider2D>();
			return col2D == null || col2D.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			Collider2D col2D = GetComponent<Collider2D>();
			if (col != null) col.enabled = value;
			else if (col2D != null) col2D.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	void OnPress (bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false);
	}

	void OnClick ()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();
	static UIToggle current;

	/// <summary>
	/// Toggles of one group (other than 0) are exclusive: checking one unchecks the others.
	/// </summary>
	public int group = 0;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;
	bool mStarted;

	/// <summary>
	/// Before Start the value only sets startsActive. A checked toggle of a group can't be
	/// unchecked unless optionCanBeNone.
	/// </summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	void OnEnable () { list.Add(this); }
	void OnDisable () { list.Remove(this); }

	void Start ()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	void OnClick ()
	{
		if (enabled) value = !value;
	}

	/// <summary>
	/// Changes the state (before Start, the state it starts in), unchecking the enabled toggles of
	/// the same group first, and runs onChange unless this happens inside another toggle's onChange.
	/// </summary>
	void Set (bool state)
	{
		if (!mStarted) startsActive = state;
		if (!mStarted || mIsActive == state) return;
		if (group != 0 && state)
			foreach (UIToggle tog in list.ToArray())
				if (tog != this && tog.group == group) tog.Set(false);
		mIsActive = state;
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = null; }
	}
}

public class UIEventTrigger : MonoBehaviour
{
	static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDragStart = new List<EventDelegate>();
	public List<EventDelegate> onDragEnd = new List<EventDelegate>();

	/// <summary>
	/// Run when the trigger is disabled or its object deactivated.
	/// </summary>
	public List<EventDelegate> onDisable = new List<EventDelegate>();

	void OnPress (bool pressed) { Run(pressed ? onPress : onRelease); }
	void OnClick () { Run(onClick); }
	void OnDragStart () { Run(onDragStart); }
	void OnDragEnd () { Run(onDragEnd); }
	void OnDisable () { EventDelegate.Execute(onDisable); }

	void Run (List<EventDelegate> list)
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = null; }
	}
}

public class UIPlaySound : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }

	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1f;
	public float pitch = 1f;

	void OnPress (bool isPressed)
	{
		if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Play();
	}

	void OnClick ()
	{
		if (trigger == Trigger.OnClick) Play();
	}

	void Play ()
	{
		if (enabled) NGUITools.PlaySound(audioClip, volume, pitch);
	}
}

public class UIInput : MonoBehaviour
{
	/// <summary>
	/// Shows the value, or defaultText while the value is empty.
	/// </summary>
	public UILabel label;

	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; UpdateLabel(); }
	}

	public string defaultText
	{
		get { return mDefaultText; }
		set { mDefaultText = value; UpdateLabel(); }
	}

	void UpdateLabel ()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}
}
