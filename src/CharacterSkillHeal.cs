/*
 * Single-target skill cast by an AI host. It applies the heal effect over time to the given
 * character and scales its tick by the host's level. It also plays the cast animation and turns
 * the host toward the target. The target is remembered so FinishCastedEffects can end this host's
 * effects on it.
 */
using System.Diagnostics;
using ArrayExtension;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class CharacterSkillHeal: CharacterSkill
{
    private AICharacterController m_AiHost;
    private HealSkillInfoContainer m_SkillInfo = null;
    public CharacterSkillHeal(BaseCharacterController Host, HealSkillInfoContainer SkillInfo) : base(Host)
    {
        m_LastCastTime = 0f;
        // Use needs the host to be an AICharacterController, since its animation and movement
        // calls go through this cast.
        m_AiHost = m_Host as AICharacterController;
        m_SkillInfo = SkillInfo;
    }
    public HealSkillInfoContainer SkillInfo
    {
        get { return m_SkillInfo; }
    }
    public override bool CanUse()
    {
        return Time.time > (m_LastCastTime + m_SkillInfo.CoolDown) || m_LastCastTime == 0;
    }

    /// <summary>
    /// Overloads rather than overrides the base Use(). A null target does nothing and leaves the
    /// cooldown untouched.
    /// </summary>
    public void Use(BaseCharacterController target)
    {
        if (target != null)
        {
            ClearTargets();
            if (target.EffectsManager != null)
            {
                // The position is read before the effect is applied and is used below to turn the
                // host.
                var point = target.transform.position;
                if (target.EffectsManager.IsDamageTypeApplicable(m_SkillInfo.Effect.EffectType))
                {
                    var effect = target.EffectsManager.ApplyEffectOverTime(m_SkillInfo.Effect, WeaponType.NATURAL_POWER, m_Host);
                    // The tick grows by factor times level: tick 10, factor 0.1 and level 3 give
                    // 10 + 10 × 0.1 × 3 = 13.
                    effect.TickDamage += effect.TickDamage * m_Host.CharacteristicsController.DamageFactorPerLvl * m_Host.CharacteristicsController.Level;
                }
                AddTarget(target);
                m_AiHost.AnimationController.PlayCustomAnimation(CustomAnimation.HealCast);
                m_AiHost.MovementSystem.LookToXZ(point.x, point.z, false);
                m_AiHost.MovementSystem.IgnoreLookCommands(true, 2f);
                m_AiHost.StandUp();
            }
            // The cooldown starts even when the target has no EffectsManager.
            m_LastCastTime = Time.time;
        }
    }
    public override void FinishCastedEffects()
    {
        foreach (var target in m_Targets)
        {
            if (target != null)
                target.EffectsManager.FinishEffects(m_Host);
        }
    }
}
