// Part of the stand-in for the NGUI plug-in: the callback lists that buttons, toggles, triggers and tweens run.
using System;
using System.Collections.Generic;
using UnityEngine;

// Kept by a scene or prefab (and copied with it) when made of a script and the name of its method.
[Serializable]
public class EventDelegate
{
	public delegate void Callback ();

	/// <summary>
	/// A one-shot delegate leaves its list once it has run.
	/// </summary>
	public bool oneShot = false;

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCallback;

	public EventDelegate (Callback call) { mCallback = call; }

	public EventDelegate (MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public bool Execute ()
	{
		if (mCallback == null && mTarget != null) mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, mMethodName);
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	/// <summary>
	/// Runs the delegates that are in the list when it starts. A delegate that an earlier one
	/// removed (or cleared) is skipped, and one added meanwhile waits for the next run.
	/// </summary>
	public static void Execute (List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null || !list.Contains(del)) continue;
			if (del.oneShot) list.Remove(del);
			del.Execute();
		}
	}

	public static void Add (List<EventDelegate> list, EventDelegate del)
	{
		if (del != null && !list.Contains(del)) list.Add(del);
	}

	public static void Set (List<EventDelegate> list, EventDelegate del)
	{
		list.Clear();
		Add(list, del);
	}
}
