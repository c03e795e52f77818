/*
 * Reports when a set of enemy conditions has been met. Spawn and kill filters hook game events,
 * and each deactivation source gets a one-call subscription. A shared counter rises once per
 * active condition in Initialize and falls as each one depletes, and IsDepleted checks it for
 * zero.
 */
using ArrayExtension;
using System;

[Serializable]
public class EnemyEventsObserver
{
    public Action OnEvent;
    public EnemyInfoFilter BySpawned;
    public EnemyInfoFilter ByKilled;
    public IEnemySource[] ByDeactivation;
    
    /// <summary>
    /// Holds the subscription id for each deactivation source. Zero marks a slot that has fired or
    /// been unsubscribed, and Release skips such slots.
    /// </summary>
    uint[] m_ByDeactivationSID;
    /// <summary>
    /// Counts deactivation sources still pending. OnEvent runs only when this reaches zero, so with
    /// three sources it runs on the third deactivation.
    /// </summary>
    int m_ByDeactivationCount;
    int m_UndepletedCount;

    public void Initialize(Action onEvent = null)
    {
        // Drops old subscriptions first so Initialize can be called again without doubling
        // handlers.
        Release();
        
        OnEvent = onEvent;
        
        m_UndepletedCount = 0;

        // The filter is counted only when its Initialize returns true. Its later depletion
        // decrements the counter through OnDeplete.
        if (BySpawned.Initialize(OnDeplete))
        {
            BySpawned.CaptureEvent(GameEvents.OnEnemySpawn, OnEvent);
            m_UndepletedCount++;
        }
        if (ByKilled.Initialize(OnDeplete))
        {
            ByKilled.CaptureEvent(GameEvents.OnEnemyKill, OnEvent);
            m_UndepletedCount++;
        }
        if (ByDeactivation.IsNonEmpty())
        {
            m_ByDeactivationCount = ByDeactivation.Length;
            m_ByDeactivationSID = new uint[ByDeactivation.Length];
            for (int i = 0; i < ByDeactivation.Length; ++i)
            {
                // Copies the loop index so each closure clears its own subscription slot.
                int indexLock = i;
                m_ByDeactivationSID[i] = ByDeactivation[i].OnDeactivation.Subscribe(GameEventFlag.BattleOneCall,
                    (e) => { m_UndepletedCount--; m_ByDeactivationCount--; m_ByDeactivationSID[indexLock] = 0; if(m_ByDeactivationCount == 0) OnEvent(); });
                m_UndepletedCount++;
            }
        }
    }
    
    public void Release()
    {
        m_ByDeactivationCount = 0;
        m_UndepletedCount = 0;

        BySpawned.ReleaseEvent();
        ByKilled.ReleaseEvent();
        if (m_ByDeactivationSID.IsNonEmpty())
        {
            // This loop bounds on ByDeactivation.Length, so that array must keep the length it had
            // during Initialize.
            for (int i = 0; i < ByDeactivation.Length; ++i)
            {
                if (m_ByDeactivationSID[i] != 0)
                {
                    ByDeactivation[i].OnDeactivation.Unsubscribe(m_ByDeactivationSID[i]);
                    m_ByDeactivationSID[i] = 0;
                }
            }
        }
    }
    
    public bool IsDepleted()
    {
        return m_UndepletedCount == 0;
    }

    void OnDeplete()
    {
        m_UndepletedCount--;
    }
}
