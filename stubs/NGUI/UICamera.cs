// Part of the stand-in for the NGUI plug-in: the event camera that delivers touches to widgets.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	static readonly List<UICamera> list = new List<UICamera>();
	static readonly Dictionary<int, GameObject> mPressed = new Dictionary<int, GameObject>();

	public static Camera currentCamera = null;

	/// <summary>
	/// The touch being delivered (-100 when none is).
	/// </summary>
	public static int currentTouchID = -100;
	public static MouseOrTouch currentTouch = null;

	public bool useMouse = true;
	public bool useTouch = true;

	/// <summary>
	/// The event camera that handles input: the first one enabled.
	/// </summary>
	public static UICamera first { get { return list.Count > 0 ? list[0] : null; } }

	void OnEnable () { list.Add(this); }
	void OnDisable () { list.Remove(this); }

	/// <summary>
	/// Whether the screen point falls on a visible widget that takes touches (has an enabled
	/// collider), as an enabled event camera sees it.
	/// </summary>
	public static bool Raycast (Vector3 inPos)
	{
		foreach (UICamera uiCam in list)
		{
			Camera cam = uiCam.GetComponent<Camera>();
			if (cam == null) continue;
			foreach (UIWidget w in FindObjectsOfType<UIWidget>())
			{
				if (!w.isVisible || !TakesTouches(w.gameObject, true)) continue;
				Vector3[] c = w.worldCorners;
				Vector3 a = cam.WorldToScreenPoint(c[0]), b = cam.WorldToScreenPoint(c[2]);
				if (inPos.x >= Mathf.Min(a.x, b.x) && inPos.x <= Mathf.Max(a.x, b.x) &&
					inPos.y >= Mathf.Min(a.y, b.y) && inPos.y <= Mathf.Max(a.y, b.y)) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A finger goes down on go: it gets OnPress(true).
	/// </summary>
	public static void Press (GameObject go, int touchID = 0)
	{
		if (!TakesTouches(go, false)) return;
		mPressed[touchID] = go;
		Send(go, touchID, "OnPress", true);
	}

	/// <summary>
	/// The finger lifts over go: the object it pressed gets OnPress(false), and go gets OnClick
	/// when it is that object.
	/// </summary>
	public static void Release (GameObject go, int touchID = 0)
	{
		GameObject pressed;
		if (!mPressed.TryGetValue(touchID, out pressed)) return;
		mPressed.Remove(touchID);
		if (pressed != null) Send(pressed, touchID, "OnPress", false);
		if (pressed == go && TakesTouches(go, false)) Send(go, touchID, "OnClick", null);
	}

	/// <summary>
	/// The finger moves by delta: the object it pressed gets OnDrag(delta).
	/// </summary>
	public static void Drag (Vector2 delta, int touchID = 0)
	{
		GameObject pressed;
		if (mPressed.TryGetValue(touchID, out pressed)) Send(pressed, touchID, "OnDrag", delta);
	}

	/// <summary>
	/// Press and release on go.
	/// </summary>
	public static void Tap (GameObject go, int touchID = 0)
	{
		Press(go, touchID);
		Release(go, touchID);
	}

	/// <summary>
	/// Touches reach an active object whose colliders are enabled (one without a collider counts,
	/// unless a collider is required), and only while the event camera takes touches.
	/// </summary>
	static bool TakesTouches (GameObject go, bool needCollider)
	{
		if (go == null || !go.activeInHierarchy || (first != null && !first.useTouch)) return false;
		Collider col = go.GetComponent<Collider>();
		Collider2D col2D = go.GetComponent<Collider2D>();
		if (col == null && col2D == null) return !needCollider;
		return (col != null && col.enabled) || (col2D != null && col2D.enabled);
	}

	static void Send (GameObject go, int touchID, string funcName, object obj)
	{
		currentTouchID = touchID;
		currentTouch = new MouseOrTouch();
		foreach (Touch t in Input.touches)
			if (t.fingerId == touchID) currentTouch.pos = t.position;
		try { Notify(go, funcName, obj); }
		finally
		{
			currentTouchID = -100;
			currentTouch = null;
		}
	}

	/// <summary>
	/// Sends the message funcName (with obj) to the scripts of go, when it is active.
	/// </summary>
	public static void Notify (GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
