/*
 * Base for trigger zones, with their shared entry event and the one-shot flag.
 */
using UnityEngine;

public class TriggerZone: MonoBehaviour
{    
    public bool DestroyAfterEnter;

    public GameEvent<GameEvents.EnemyInfo> OnEnter = new GameEvent<GameEvents.EnemyInfo>(false);
}
