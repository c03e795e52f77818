/*
 * Spawns enemies according to a SpawnRule and hands all start, update and spawn work to
 * SpawnSequenceController. Awake arms the rule for an immediate start, arms it when a chosen wave
 * starts, or leaves it idle until Launch is called. Update then moves the rule's status through
 * its phases. When the controller marks the rule Finished, Update resets it and raises
 * OnDeactivation once.
 */
using UnityEngine;

public class CustomSpawner: MonoBehaviour, IEnemySource
{
    public int AutoLaunch;
    public bool CustomActivate;
    public SpawnRule Rule;

    [System.NonSerialized]
    [HideInInspector]
    public ActionStatus Status;

    public GameEvent<GameEvents.EventInfo> OnDeactivation { get; private set; }
    public NetClient.Core.NetPlayer NetworkPlayer { get; set; }
    
    // MonoBehaviour methods
    
    void Awake()
    {
        OnDeactivation = new GameEvent<GameEvents.EventInfo>(false);

        Rule.Status = ActionStatus.NotActive;
        Rule.SpawnPoint = GetComponent<WayPoint>();

        if (Application.isPlaying && !CustomActivate)
        {
            // AutoLaunch counts waves from 1 and the wave index counts from 0. With AutoLaunch 3,
            // the rule is armed when the wave with index 2 starts.
            if (AutoLaunch == 0)
            {
                Rule.Status = ActionStatus.AwaitingStart;
            }
            else
            {
                // Battle 0 calls has been hardcoded to preserve execution order with existing code.
                GameEvents.OnWaveStart.Subscribe(GameEventFlag.BattleOneCall,
                    (w) => { if (w.Wave.Index + 1 == AutoLaunch) Rule.Status = ActionStatus.AwaitingStart; });
            }
        }
    }
    
    void Update()
    {
        // AwaitingStart is handed to RuleStart on the next frame, so a status set in Awake, in the
        // wave callback or in Launch takes effect here.
        switch (Rule.Status)
        {
            case ActionStatus.AwaitingStart:
                SpawnSequenceController.RuleStart(Rule);
                break;
            case ActionStatus.InWork:
                SpawnSequenceController.RuleUpdate(Rule);
                break;
            case ActionStatus.Finished:
                // Status is reset before OnDeactivation is raised, so the event fires once and a
                // later Launch can rearm the rule.
                Rule.Status = ActionStatus.NotActive;
                OnDeactivation.Invoke(GameEvents.ZeroInfo);
                break;
        }
    }

    // Script interface
    public void Launch()
    {
        // Used when CustomActivate is set, because Awake then leaves the rule NotActive.
        Rule.Status = ActionStatus.AwaitingStart;
    }

    public AICharacterController Spawn()
    {
        // The call skips the status machine, so it spawns whatever the rule's state is.
        return SpawnSequenceController.RuleSpawn(Rule);
    }

    public BaseCharacterController ExtractEnemyPointer()
    {
        return Rule.LastSpawned;
    }
}
