/*
 * Per-level settings: player spawn, a waypoint linking the drone path, a win-animation switch, the
 * drone spawn height offset and the wave list. Awake caches the AckManager found among its
 * children.
 */
using System;
using AckSystem;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class LevelSettings : MonoBehaviour
{
	[HideInInspector]
	public AckManager AckManager;
	public Transform PlayerSpawn;
	[Tooltip("Set any WayPoint of drone WayPoints tree for their connection.")]
	public WayPoint AllyDronePathPoint;
	public bool DisableWinAnimation;
	public float DroneSpawnVertivalOffset = 5f;
	public LevelWave[] Waves;

	void Awake()
	{
		AckManager = GetComponentInChildren<AckManager>();
	}
}
