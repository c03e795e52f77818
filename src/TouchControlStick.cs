/*
 * Virtual joystick that holds one finger at a time and turns that finger's offset from a centre
 * point into a Delta no longer than one. A dynamic stick moves its centre to a touch on the left
 * half of the screen. A fixed stick accepts only touches inside a square around a centre that
 * Reset computes. In Awake it finds a TouchManager under its root, and in Start it resets and then
 * registers with it.
 */
using UnityEngine;

public class TouchControlStick : MonoBehaviour, ITouchController
{
	private TouchManager host;
	
	private int		PriorityOrder = 1;
	public float 	Radius = 100f;
	public Vector2	ScreenPos  = Vector2.zero;
	public Vector2	ScreenOffset  = Vector2.zero;
	[HideInInspector]
	public Vector2	SpawnPoint = Vector2.zero;	
	[HideInInspector]
	public Vector2	Delta = Vector2.zero;
	
	/// <summary>
	/// -1 means no finger is held; any other value is the id of the owning finger.
	/// </summary>
	[HideInInspector]
	public int 	LockedFinger = -1;
	public bool 	IsDynamic = true;
	
	void Awake ()
	{
		host = transform.root.GetComponentInChildren<TouchManager>();
	}

	void Start()
	{
		Reset();
		
		if (host != null)
		{
			host.RegisterControl(this);
		}
	}
	
	public void DebugRender()
	{
		GUI.Label(new Rect(10,10,500,100),"StickFingerID = "+LockedFinger);

		if (IsDynamic == false || LockedFinger != -1)
		{		
			GUI.Label( new Rect(SpawnPoint.x, SpawnPoint.y, 500, 100), "@ stick here");
			GUI.Label( new Rect(SpawnPoint.x + Delta.x*Radius, SpawnPoint.y + Delta.y*Radius, 500, 100), "@ finger here");
		}
	}
	
	public bool FingerDown( int fingerId, float x, float y )
	{	
		if (LockedFinger != -1)
			return false;
		
		if (IsDynamic)
		{
			// Dynamic sticks ignore touches on the right half of the screen.
			if (x > 0.5*Screen.width)
				return false;
			
			SpawnPoint = new Vector2( x, y );
			Delta = Vector2.zero;
			LockedFinger = fingerId;
			return true;
		}
		else
		{
			if (x < SpawnPoint.x - Radius || y < SpawnPoint.y - Radius)
				return false;
			
			if (x > SpawnPoint.x + Radius || y > SpawnPoint.y + Radius)
				return false;
			
			LockedFinger = fingerId;
			// Runs the move step at once, so Delta reflects the touch point on the first frame.
			return FingerMove( fingerId, x, y );
		}
	}
	
	public bool FingerMove( int fingerId, float x, float y )
	{
		if (LockedFinger != fingerId)
			return false;
		
		Delta   = new Vector2( x - SpawnPoint.x, y - SpawnPoint.y );
		float fLen  = Delta.magnitude;
		// With Radius 100, an offset of length 50 gives fClip 0.5 and a Delta of length 0.5, while
		// length 250 is clipped to 1.0.
		float fClip = (fLen > Radius) ? 1.0f : (fLen / Radius);
		Delta  = (fLen > 0.01f) ? Delta * (fClip / fLen) : Vector2.zero;
		
		return true;
	}
	
	public bool FingerRelease( int fingerId, float x, float y )
	{
		if (LockedFinger != fingerId)
			return false;
		
		LockedFinger = -1;
		Delta   = Vector2.zero;
		return true;
	}
	
	public void Reset()
	{
		LockedFinger 	= -1;
		// The centre is ScreenPos as a fraction of the screen size, shifted back by half the
		// radius and then by ScreenOffset.
		SpawnPoint.x 	= ScreenPos.x * Screen.width - Radius / 2f + ScreenOffset.x;
		SpawnPoint.y 	= ScreenPos.y * Screen.height - Radius / 2f + ScreenOffset.y;
	}
	
	public int Priority()
	{
		return PriorityOrder;
	}
}
