/*
 * Applies the protection effect over time to each friendly character within range of the host,
 * records them as targets and starts the cooldown. FinishCastedEffects later ends the effects this
 * host placed on those targets. AI allies that carry their own protection skill are left out.
 */
using System.Diagnostics;
using ArrayExtension;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class CharacterSkillProtection: CharacterSkill
{
    private ProtectionSkillInfoContainer m_SkillInfo = null;
    public CharacterSkillProtection(BaseCharacterController Host, ProtectionSkillInfoContainer SkillInfo) : base(Host)
    {
        m_LastCastTime = 0f;
        m_SkillInfo = SkillInfo;
    }
    public ProtectionSkillInfoContainer SkillInfo
    {
        get { return m_SkillInfo; }
    }
    public override bool CanUse()
    {
        return Time.time > (m_LastCastTime + m_SkillInfo.CoolDown) || m_LastCastTime == 0;
    }
    public override void Use()
    {
        // Squared distance avoids a square root: Distance 4 compares against 16.
        var distSq = (m_SkillInfo.Distance * m_SkillInfo.Distance);
        ClearTargets();
        foreach (var player in CharacterManager.Merged)
        {
            if (player.EffectsManager != null && player != m_Host)
            {
                if(m_Host.Relations.Friends.Contains(player.Relations.Group))
                {
                    if ((m_Host.transform.position - player.transform.position).sqrMagnitude < distSq)
                    {
                        var aiPlayyer = player as AICharacterController;
                        // Unity's bool conversion is false for a null or destroyed object, so
                        // characters that aren't AI go straight to being targeted.
                        if (aiPlayyer)
                        {
                            // An ally with its own CharacterSkillProtection is skipped entirely
                            // and is not recorded as a target.
                            if (aiPlayyer.Skills.Exists((skill) => (skill is CharacterSkillProtection)))
                                continue;
                        }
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
