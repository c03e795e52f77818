using System;
using UnityEngine;

/// <summary>
/// This class represents a touchpad area on the screen. The relative movement above the pad while the
/// finger is pressed will be sended to the OnMove callback. To add this event, just attach
/// this script to a gameobject somewhere in the scene and add a touchmanager component in the hierarchy.
/// </summary>
public class TouchControlSlide : MonoBehaviour, ITouchController
{
    private TouchManager host;
    [HideInInspector]
    public int LockedFinger = -1;
    [HideInInspector]
    public Vector2 prevPoint;

    [HideInInspector]
    public Rect WorkZone;

    [HideInInspector]
    public Vector2 startPoint;

    public Rect ScreenZone = new Rect(0f, 0f, 0.5f, 1f);
    private int PriorityOrder = 1;
    public Action<float, float> OnMove;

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
        GUI.Label(new Rect(10, 10, 500, 100), "SlideFingerID = " + LockedFinger);
        if (LockedFinger != -1)
        {
            GUI.Label(new Rect(startPoint.x, startPoint.y, 500, 100), "@ started here");
            GUI.Label(new Rect(prevPoint.x, prevPoint.y, 500, 100), "@");
        }
    }

    public bool FingerDown(int fingerId, float x, float y)
    {
        if (LockedFinger != -1) return false;
        if (x < WorkZone.x || y < WorkZone.y || x > WorkZone.x + WorkZone.width || y > WorkZone.y + WorkZone.height)
        {
            // out of workzone
            return false;
        }

        prevPoint.x = x;
        prevPoint.y = y;
        // DebugRender draws this as the start marker.
        startPoint = prevPoint;
        LockedFinger = fingerId;
        return true;
    }

    public bool FingerMove(int fingerId, float x, float y)
    {
        if (LockedFinger != fingerId) return false;
        // This reports the change since the previous point and then moves that point, so the first
        // move after a press is measured from the press position.
        if (OnMove != null) OnMove(x - prevPoint.x, y - prevPoint.y);
        prevPoint.x = x;
        prevPoint.y = y;
        return true;
    }

    public bool FingerRelease(int fingerId, float x, float y)
    {
        if (LockedFinger != fingerId) return false;
        // Releasing sends no OnMove and just frees the pad for the next finger.
        LockedFinger = -1;
        return true;
    }

    public void Reset()
    {
        LockedFinger = -1;
        // ScreenZone is in screen fractions and WorkZone holds pixels. The default (0, 0, 0.5, 1)
        // on a 1920x1080 screen gives width 960 and height 1080.
        WorkZone.x = ScreenZone.x * Screen.width;
        WorkZone.y = ScreenZone.y * Screen.height;
        WorkZone.width = ScreenZone.width * Screen.width;
        WorkZone.height = ScreenZone.height * Screen.height;
    }
    public int Priority()
    {
        return PriorityOrder;
    }
}
