/*
 * Applies the configured effect over time to each friendly character within range of the host and
 * records them as targets, so FinishCastedEffects can later end the effects this host placed.
 * CanUse gates casting on the cooldown measured from the last Use.
 */
using System.Diagnostics;
using ArrayExtension;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class CharacterSkillAttackPower: CharacterSkill
{
    private AttackPowerSkillInfoContainer m_SkillInfo = null;
    public CharacterSkillAttackPower(BaseCharacterController Host, AttackPowerSkillInfoContainer SkillInfo) : base(Host)
    {
        m_LastCastTime = 0f;
        m_SkillInfo = SkillInfo;
    }
    public AttackPowerSkillInfoContainer SkillInfo
    {
        get { return m_SkillInfo; }
    }
    public override bool CanUse()
    {
        // With CoolDown 5 and a cast at 10, the skill is ready once Time.time passes 15; a cast
        // time of zero means never cast or reset.
        return Time.time > (m_LastCastTime + m_SkillInfo.CoolDown) || m_LastCastTime == 0;
    }
    public override void Use()
    {
        // Comparing squared lengths skips the square root: Distance 3 compares against 9.
        var distSq = (m_SkillInfo.Distance * m_SkillInfo.Distance);
        ClearTargets();
        foreach (var player in CharacterManager.Merged)
        {
            if (player.EffectsManager != null && player != m_Host)
            {
                if (m_Host.Relations.Friends.Contains(player.Relations.Group))
                {
                    if ((m_Host.transform.position - player.transform.position).sqrMagnitude < distSq)
                    {
                        // Characters are recorded even when the effect type isn't applicable, so
                        // FinishCastedEffects still visits them.
                        AddTarget(player);
                        if (player.EffectsManager.IsDamageTypeApplicable(m_SkillInfo.Effect.EffectType))
                            player.EffectsManager.ApplyEffectOverTime(m_SkillInfo.Effect, WeaponType.NATURAL_POWER, m_Host);
                    }
                }
            }
        }
        // Set after the loop, so the cooldown starts even when nobody was in range.
        m_LastCastTime = Time.time;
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
