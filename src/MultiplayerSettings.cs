using UnityEngine;

/// <summary>
/// PvP settings on a level's scenario: the spawners the server picks by index, and whether the
/// camera may turn all the way round.
/// </summary>
public class MultiplayerSettings : MonoBehaviour
{
	public CustomSpawner[] Spawners;
	public bool DisableXLimitForCam;
}
