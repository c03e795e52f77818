/*
 * Base for character skills: keeps the casting host, the last cast time and a growable target
 * array that subclasses fill in Use and walk in FinishCastedEffects.
 */
using System.Diagnostics;
using ArrayExtension;
using UnityEngine;

using Debug = UnityEngine.Debug;

[System.Serializable]
public class CharacterSkill
{
    private const int ARRAY_SIZE = 10;
    private const float GROW_FACTOR = 2;
    protected BaseCharacterController m_Host = null;
    protected float m_LastCastTime = 0;
    protected BaseCharacterController[] m_Targets = new BaseCharacterController[ARRAY_SIZE];

    public CharacterSkill(BaseCharacterController Host)
    {
        m_Host = Host;
    }
    protected void AddTarget(BaseCharacterController target)
    {
        // When ReplaceFirst returns false the array grows by GROW_FACTOR, so 10 slots become 20,
        // and the insert is retried.
        if (!m_Targets.ReplaceFirst(null, target))
        {
            m_Targets = m_Targets.Resize((int)(m_Targets.Length * GROW_FACTOR));
            m_Targets.ReplaceFirst(null, target);
        }
    }
    protected void ClearTargets()
    {
        foreach (var target in m_Targets)
            m_Targets.ReplaceFirst(target, null);
    }
    public virtual bool CanUse() { return false; }
    public virtual void Use() { }
    public virtual void FinishCastedEffects() { }
    public void ResetCoolDown()
    {
        // Subclass CanUse treats zero as never cast, so the skill is ready at once.
        m_LastCastTime = 0f;
    }
}
