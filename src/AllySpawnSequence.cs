/*
 * Holds inspector settings for spawning one ally: which character to use, when it launches, where
 * it first heads, and trigger-driven moves.
 */
using UnityEngine;
using System;

[Serializable]
public class AllySpawnSequence : MonoBehaviour {
	
    [Tooltip("If field isn't empty then we will spawn ally character from this field, not from armory.")]
    public AICharacterController AllyPrefab;
    
    public MercenaryType MercenaryType;
    
    public int AutoLaunch = 0;
    
    public WayPoint StartDest;
    
    public TriggerAndAction[] TriggersAndActions;
    
    [HideInInspector]
    public WayPoint SpawnPoint;
}
