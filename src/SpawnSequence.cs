/*
 * Holds a spawn rule and the runtime state for a named enemy spawn sequence. It also exposes the
 * last spawned character as its enemy pointer. The deactivation event is created in the
 * constructor, so it exists before Awake.
 */
using System;
using UnityEngine;

using NetClient.SharedTypes;
using Vexe.Runtime.Types;

[Serializable]
public class SpawnSequence: BetterBehaviour, IEnemySource
{
    // Script variables
    public string Name;

    public int AutoLaunch = 0; // It use for Tutorial

    public SpawnRule Rule;

    [NonSerialized]
    public AICharacterController LastSpawned;

    [NonSerialized]
    public ActionStatus Status;

    [NonSerialized]
    public int GroupID;

    [NonSerialized]
    public CustomIdleAnimation IdleAnimation;

    [NonSerialized]
    public IAIStrategyTemplate StrategyOverride;

    [DontSerialize]
    public GameEvent<GameEvents.EventInfo> OnDeactivation { get; private set; }

    public SpawnSequence()
    {
        OnDeactivation = new GameEvent<GameEvents.EventInfo>(false);
    }
                    
    void Awake()
    {
        // Any IAIStrategyTemplate on the same GameObject becomes the override. If there is none,
        // the override is null.
        StrategyOverride = gameObject.GetComponent<IAIStrategyTemplate>();
    }
    
    public BaseCharacterController ExtractEnemyPointer()
    {
        return LastSpawned;
    }
}
