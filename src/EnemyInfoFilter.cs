using System;

/// <summary>
/// Picks enemies out of enemy events: any enemy, the enemies of a spawn tag, or those of a
/// specialization. It accepts Count matches (at least one) and is then depleted; a filter in
/// None mode never matches.
/// </summary>
[Serializable]
public class EnemyInfoFilter
{
    public enum ModeEnum
    {
        None,
        Any,
        SpawnTag,
        Specialization
    }

    public ModeEnum Mode;
    public string SpawnTag;
    public AICharacterController.AISpecializationType Specialization;
    public int Count = 1;

    [NonSerialized]
    private int m_Matched;
    [NonSerialized]
    private Action m_OnDeplete;
    [NonSerialized]
    private GameEvent<GameEvents.EnemyInfo> m_Event;
    [NonSerialized]
    private uint m_EventSID;

    /// <summary>
    /// Restarts the count; onDeplete runs when a captured event depletes the filter. False in None
    /// mode.
    /// </summary>
    public bool Initialize(Action onDeplete)
    {
        ReleaseEvent();
        m_Matched = 0;
        m_OnDeplete = onDeplete;
        return Mode != ModeEnum.None;
    }

    /// <summary>
    /// Runs onEvent for each matching event until the filter is depleted, then lets go of it.
    /// </summary>
    public void CaptureEvent(GameEvent<GameEvents.EnemyInfo> gameEvent, Action onEvent)
    {
        ReleaseEvent();
        m_Event = gameEvent;
        m_EventSID = gameEvent.Subscribe(GameEventFlag.Battle, e =>
        {
            if (!IsValid(e))
                return;
            if (onEvent != null)
                onEvent();
            if (IsDepleted())
            {
                ReleaseEvent();
                if (m_OnDeplete != null)
                    m_OnDeplete();
            }
        });
    }

    public void ReleaseEvent()
    {
        if (m_Event != null)
        {
            m_Event.Unsubscribe(m_EventSID);
            m_Event = null;
        }
    }

    /// <summary>
    /// A matching enemy counts as one of the Count matches.
    /// </summary>
    public bool IsValid(GameEvents.EnemyInfo info)
    {
        if (IsDepleted() || info.Enemy == null)
            return false;

        switch (Mode)
        {
            case ModeEnum.SpawnTag:
                if (info.Enemy.SpawnedBy == null || info.Enemy.SpawnedBy.SpawnTag != SpawnTag)
                    return false;
                break;
            case ModeEnum.Specialization:
                if (info.Enemy.Specialization != Specialization)
                    return false;
                break;
        }
        m_Matched++;
        return true;
    }

    public bool IsDepleted()
    {
        return Mode == ModeEnum.None || m_Matched >= Math.Max(Count, 1);
    }
}
