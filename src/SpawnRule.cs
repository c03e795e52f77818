using System;
using UnityEngine;

/// <summary>
/// Serializable lets Unity save and edit the public fields below wherever a rule is held by a
/// serialized object.
/// </summary>
[Serializable]
public class SpawnRule
{
    public int EnemyLevel = 1;

    public string SpawnTag;

    public AICharacterController EnemyTemplate;

    public int RepeatCount;

    public int CountBound;

    public float StartDelay;

    public float StartDelayRandom;

    public float Delay;

    public float DelayRandom;

    public WayPoint StartDest;

    public PlayerCover StartCover;

    public EnemyEventsObserver SpawnByEvents;

    public bool BlockWave;

    public bool WaitAllDie = true;

    public bool IgnoreWaves;

    /// <summary>
    /// NonSerialized fields hold runtime state that Unity neither saves nor shows, so each load
    /// starts them at their defaults.
    /// </summary>
    [NonSerialized] public SpawnSequence Sequence;

    [NonSerialized] public bool UnDocker;

    [NonSerialized] public WayPoint SpawnPoint;

    [NonSerialized] public ActionStatus Status;

    [NonSerialized] public int TotalSpawned;

    [NonSerialized] public int ActiveCount;

    [NonSerialized] public bool BlockedByBound;

    [NonSerialized] public float SpawnTime;

    [NonSerialized] public AICharacterController LastSpawned;

    /// <summary>
    /// Lets a rule be used directly in conditions; the cast makes the comparison a plain reference
    /// check, so a null rule gives false.
    /// </summary>
    public static implicit operator bool(SpawnRule foo)
    {
        return foo != (SpawnRule)null;
    }
}
