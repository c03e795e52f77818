/*
 * Defines a rectangular on-screen button that one finger at a time can hold, raising press,
 * release and click callbacks. Awake finds a TouchManager under the root object, and Start places
 * the button's rectangle via Reset before registering with that manager. A press inside the
 * rectangle locks that finger, and its release unlocks the button.
 */
using System;
using UnityEngine;

/// <summary>
/// This class represents a button area on the screen. Just attach it to a gameobject anywhere. The
/// OnDown, OnUp and OnClick callbacks are raised when the button is pressed, released or clicked.
/// </summary>
public class TouchControlButton : MonoBehaviour, ITouchController
{
    private TouchManager host;
    public string Name;
    public Vector2 Size = new Vector2(100f, 100f);
    public Vector2 ScreenPos = Vector2.zero;
    public Vector2 ScreenOffset = Vector2.zero;

    [HideInInspector]
    public Vector2 SpawnPoint = Vector2.zero;
    /// <summary>
    /// Holds -1 while the button is free, otherwise the id of the finger holding it.
    /// </summary>
    [HideInInspector]
    public int LockedFinger = -1;
    private int PriorityOrder = 0;
    public System.Action OnDown;
    public System.Action OnUp;
    public System.Action OnClick;

    private void Awake()
    {
        host = transform.root.GetComponentInChildren<TouchManager>();
    }

    private void Start()
    {
        Reset();
        if (host != null) host.RegisterControl(this);
    }

    public void DebugRender()
    {
        if (LockedFinger != -1)
        {
            GUI.Label(new Rect(SpawnPoint.x, SpawnPoint.y, 500, 100), "button locked");
        } else
        {
            GUI.Label(new Rect(SpawnPoint.x, SpawnPoint.y, 500, 100), "button here");
        }
    }

    public bool FingerDown(int fingerId, float x, float y)
    {
        // A second finger is refused while one already holds the button.
        if (LockedFinger != -1) return false;
        if (x < SpawnPoint.x || y < SpawnPoint.y || x > SpawnPoint.x + Size.x || y > SpawnPoint.y + Size.y)
        {
            // out of button bounding box
            return false;
        }
        LockedFinger = fingerId;
        
        if (OnDown != null) OnDown();
        return true;
    }

    public bool FingerMove(int fingerId, float x, float y)
    {
        // Moves change nothing and only report whether this finger owns the button.
        if (LockedFinger != fingerId) return false;
        return true;
    }

    public bool FingerRelease(int fingerId, float x, float y)
    {
        if (LockedFinger != fingerId) return false;
        LockedFinger = -1;
        // Edges count as inside, and OnUp still fires when the finger ends outside.
        var clicked = !(x < SpawnPoint.x || y < SpawnPoint.y || x > SpawnPoint.x + Size.x || y > SpawnPoint.y + Size.y);

        if (clicked && OnClick != null) OnClick();
        if (OnUp != null) { OnUp(); }
        return true;
    }

    public void Reset()
    {
        LockedFinger = -1;
        // ScreenPos (0.5, 0.5) on a 1920x1080 screen with Size 100 gives (910, 490) before the
        // offset, centring the button.
        SpawnPoint.x = ScreenPos.x * Screen.width - Size.x / 2f + ScreenOffset.x;
        SpawnPoint.y = ScreenPos.y * Screen.height - Size.y / 2f + ScreenOffset.y;
    }

    public int Priority ()
    {
        return PriorityOrder;
    }
}
