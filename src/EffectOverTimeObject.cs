/*
 * Each instance holds one effect on an object. The constructor signs the tick damage, puts a
 * particle holder under the parent, and raises the power-up factors of the parent's character if
 * it has one. UpdateEffect counts elapsed time in TickDuration steps and calls the tick callback
 * once per step until the ticks run out. Finish then takes the factors back and destroys the
 * particles.
 */
using System;
using UnityEngine;

/// <summary>
/// One running effect over time on an object; EffectOverTimeManager advances it and applies its
/// ticks. A heal ticks as negative damage.
/// </summary>
public class EffectOverTimeObject
{
    public EffectOverTimeType EffectType { get; private set; }
    public BaseCharacterController Caster { get; private set; }
    public WeaponType SourceWeaponType { get; private set; }
    public float TickDamage { get; set; }
    public bool Finished { get; private set; }

    /// <summary>
    /// Holder of the effect's particles; it stays after the effect ends, emptied.
    /// </summary>
    public Transform ParticlesTransform { get; private set; }

    private readonly Action<EffectOverTimeObject> m_OnTick;
    private readonly CharacteristicsController m_Target;
    private GameObject m_Particles;
    private int m_TicksLeft;
    private float m_TickTime;

    public EffectOverTimeObject(EffectOverTimeType effectType, Action<EffectOverTimeObject> onTick, Transform parent, WeaponType sourceWeaponType, BaseCharacterController caster)
    {
        EffectType = effectType;
        m_OnTick = onTick;
        SourceWeaponType = sourceWeaponType;
        Caster = caster;
        // This is a starting value that ApplyWeaponDamage may rescale; for a heal with Power 5 it
        // is -5.
        TickDamage = Sign() * effectType.Power;
        m_TicksLeft = effectType.TicksCount;

        ParticlesTransform = new GameObject("EffectOverTime").transform;
        ParticlesTransform.parent = parent;
        ParticlesTransform.localPosition = Vector3.zero;
        if (effectType.Visible && effectType.Particles != null)
        {
            m_Particles = UnityEngine.Object.Instantiate(effectType.Particles, parent.position, parent.rotation);
            m_Particles.transform.parent = ParticlesTransform;
        }

        var host = parent.GetComponent<BaseCharacterController>();
        m_Target = host != null ? host.CharacteristicsController : null;
        // Adds the power-up factors here; Finish subtracts the same amount, so the two stay
        // paired.
        ChangeFactors(1f);
    }

    /// <summary>
    /// Bases the tick on the damage of the weapon hit that brought the effect: Power becomes the
    /// share of that damage dealt per tick.
    /// </summary>
    public void ApplyWeaponDamage(int damage)
    {
        if (!IsPowerUp())
        {
            // For example, damage 40 and Power 0.25 give 10 per tick, or -10 for a heal. Power-ups
            // are left as they are, because their Power is the factor change ChangeFactors adds.
            TickDamage = Sign() * damage * EffectType.Power;
        }
    }

    public void UpdateEffect(float dt)
    {
        if (Finished)
        {
            return;
        }

        m_TickTime += dt;
        // A long dt can fire several ticks in one call, and the remainder carries over:
        // TickDuration 0.5 and dt 1.2 fire two ticks and keep 0.2.
        while (m_TicksLeft > 0 && m_TickTime >= EffectType.TickDuration)
        {
            m_TickTime -= EffectType.TickDuration;
            m_TicksLeft--;
            m_OnTick(this);
        }

        // An effect with no ticks left finishes here, so one whose TicksCount is zero finishes on
        // its first update without ticking.
        if (m_TicksLeft <= 0)
        {
            Finish();
        }
    }

    public void Finish()
    {
        // Because of this guard, a second call cannot subtract the factors twice.
        if (Finished)
        {
            return;
        }
        Finished = true;
        ChangeFactors(-1f);
        if (m_Particles != null)
        {
            UnityEngine.Object.Destroy(m_Particles);
        }
    }

    private float Sign()
    {
        return EffectType.EffectType == DamageType.HEAL ? -1f : 1f;
    }

    private bool IsPowerUp()
    {
        return EffectType.EffectType == DamageType.POWERUP_ATTACK || EffectType.EffectType == DamageType.POWERUP_PROTECTION;
    }

    private void ChangeFactors(float sign)
    {
        if (m_Target == null)
        {
            return;
        }
        if (EffectType.EffectType == DamageType.POWERUP_ATTACK)
        {
            m_Target.DamageFactor += sign * EffectType.Power;
            m_Target.RecalculateCharacteristics();
        }
        else if (EffectType.EffectType == DamageType.POWERUP_PROTECTION)
        {
            m_Target.ProtectionFactor += sign * EffectType.Power;
        }
    }
}
