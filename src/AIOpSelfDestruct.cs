/*
 * Removes its subject once a delay, counted from the first Invoke, has passed. Removal is either
 * silent, by firing the death event and returning the object to its pool, or done by dealing
 * damage equal to maximum health.
 */
using UnityEngine;


public class AIOpSelfDestruct : IAIOperation
{
    float m_DestroyTime;
    bool m_Launched;
    bool m_Silence;

    public AIOpSelfDestruct(float Seconds, bool Silence = false)
    {
        m_DestroyTime = Seconds;
        m_Launched = false;
        m_Silence = Silence;
    }

    public override AIOpStatus Invoke()
    {
        if (!m_Launched)
        {
            m_Launched = true;
            // A zero delay is not shifted, so the deadline 0 is already past. A 3 second delay
            // started at time 10 ends after 13.
            if (m_DestroyTime != 0)
                m_DestroyTime += Time.time;
        }

        if (Time.time > m_DestroyTime)
        {
            if (m_Silence)
            {
                Context.Subject.OnDeath.Invoke(GameEvents.ZeroInfo);
                Context.Subject.OwnerPool.Despawn(Context.Subject.transform);
            }
            else
            {
                CharacteristicsController cc = Context.Subject.CharacteristicsController;
                cc.GetDamage(cc.GetMaxHp(), null);
            }
            return AIOpStatus.Succeded;
        }
        return AIOpStatus.InWork;
    }
}
