/*
 * Holds a name and a list of waypoints set in the inspector, with no logic of its own.
 */
using UnityEngine;

public class WayPointPossibilitiesHolder : MonoBehaviour
{
	public string Name;
	public WayPoint[] Possibilities;
}
