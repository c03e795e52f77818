/*
 * Polls Unity touches each frame and passes them to the registered controls in ascending Priority
 * order. A new touch goes to the first control whose FingerDown accepts it, and LockedFingers
 * marks that finger as claimed until some control accepts its release. Move events go to every
 * control, and each control ignores fingers it does not hold. Touch handling and debug drawing run
 * only when the device supports multi-touch.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchManager : MonoBehaviour
{
	const int MAX_FINGERS = 10;

	[HideInInspector]
	public bool CanUseTouchControl;

	/// <summary>
	/// Indexed by finger id, so ids outside 0 to MAX_FINGERS-1 are skipped when touches are
	/// processed.
	/// </summary>
	bool[]  LockedFingers = new bool [MAX_FINGERS];
	List<ITouchController> Controls = new List<ITouchController>();

	void Start ()
	{
		CanUseTouchControl = true;
		
		if (!(Input.touchSupported && Input.multiTouchEnabled))
		{
			CanUseTouchControl = false;
		}
		
		if (CanUseTouchControl) 
		{
			Reset();
		}
	}

	void Update ()
	{		
		if (CanUseTouchControl) 
		{
			ProcessTouchControl();
		}
	}
	
	public void RegisterControl(ITouchController Control)
	{
		Controls.Add(Control);
		// Sorting after each add keeps lower Priority values first, so those controls get the
		// first claim on new touches.
		Controls.Sort( (ITouchController lhs, ITouchController rhs) =>
		              {	
			if (lhs.Priority() < rhs.Priority()) return -1;
			else if (lhs.Priority() > rhs.Priority()) return 1;
			else return 0;
		} );
	}
	
	void OnGUI ()
	{
		if (CanUseTouchControl) 
		{
			foreach (var Controller in Controls)
			{
				Controller.DebugRender();
			}
		}
	}
	
	private void ProcessTouchControl()
	{
		int TouchCount = Input.touchCount;
		
		if (TouchCount > 0) 
		{
			for (int iTouch = 0; iTouch < TouchCount; iTouch++)
			{
				var Touch = Input.GetTouch(iTouch);
				var Phase = Touch.phase;
				
				if (Touch.fingerId < 0 || Touch.fingerId >= MAX_FINGERS)
					continue;
				
				float mx = Touch.position.x;
				// Flips Y so that y grows downward, matching the GUI space in which the stick
				// draws its labels.
				float my = Screen.height - Touch.position.y;		
				int fid = Touch.fingerId;
				
				switch (Phase)
				{
				case TouchPhase.Began:
					// A finger that is already claimed is not offered to the controls again.
					if (!LockedFingers[fid])
					{
						foreach (var Controller in Controls)
						{
							if (Controller.FingerDown(fid, mx, my))
							{
								LockedFingers[fid] = true;
								break;
							}
						}
					}
					break;
					
				case TouchPhase.Moved:
					foreach (var Controller in Controls)
					{
						Controller.FingerMove(fid, mx, my);
					}
					break;
					
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					foreach (var Controller in Controls)
					{
						if(Controller.FingerRelease( fid, mx, my ))
						{
							LockedFingers[fid] = false;
							break;
						}
					}
					break;
					
				case TouchPhase.Stationary:
					break;
				}
			}
		}
	}
	
	public void Reset()
	{
		for (int i = 0; i < MAX_FINGERS; i ++) 
		{
			LockedFingers[i] = false;
		}
		
		foreach (var Controller in Controls)
		{
			Controller.Reset();
		}
	}
}
