/*
 * Uses one skill and signals readiness through IShouldGo. In one-shot mode it raises the flag
 * immediately. In every-cooldown mode it registers a forced update that raises the flag each time
 * the skill becomes usable after a use. Invoke fails while the skill cannot be used.
 */
using UnityEngine;


public class AIOpUseSkill : IAIOperation
{
    CharacterSkill m_Skill;
    /// <summary>
    /// The flag starts true, so the first cooldown check raises IShouldGo as soon as the skill can
    /// be used.
    /// </summary>
    bool m_SkillWasUsed = true;
    public AIOpUseSkill(AIStrategy strategy, CharacterSkill skill, bool onEveryCoolDown)
    {
        m_Skill = skill;
        if (onEveryCoolDown)
            strategy.AddToForceUpdate(() => CoolDownTimer());
        else
            Context.Subject.RuntimeStates.IShouldGo = true;
    }

    public override AIOpStatus Invoke()
    {
        if (m_Skill.CanUse())
        {
            m_Skill.Use();
            Context.Subject.RuntimeStates.IShouldGo = false;
            m_SkillWasUsed = true;
            return AIOpStatus.Succeded;
        }
        return AIOpStatus.Failed;
    }

    private void CoolDownTimer()
    {
        if (m_SkillWasUsed && m_Skill.CanUse())
        {
            Context.Subject.RuntimeStates.IShouldGo = true;
            m_SkillWasUsed = false;
        }
    }
}
