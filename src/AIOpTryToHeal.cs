/*
 * Lets a healer walk to friendly characters that report health events, heal them with its heal
 * skill and then walk back to where it started. The strategy's add callback filters incoming
 * actions into a patient queue. When the healer is idle, it picks the first reachable patient as
 * NextAction, with a waypoint within skill range as the destination. If the healer is moving, the
 * search is deferred to the next Initialize. Initialize then heals on the spot, follows a path to
 * the patient's waypoint or returns to the start point. Two timers registered as forced updates
 * move the skill from InProcess to AfterProcess after a fixed delay and raise IShouldGo again once
 * the skill cools down.
 */
using System;
using ArrayExtension;
using UnityEngine;

using System.Collections.Generic;

public class AIOpTryToHeal : IAIOperation
{
    /// <summary>
    /// Seconds after a heal before Invoke treats it as finished: a heal at time 5 completes after
    /// time 7.
    /// </summary>
    const float DELAY_AFTER_SKILL_USE = 2f;
    /// <summary>
    /// InProcess holds Invoke in work until the timer moves it on, and AfterProcess makes the next
    /// Invoke finish and search for another patient.
    /// </summary>
    enum SkillProcessStatus
    {
        None,
        InProcess,
        AfterProcess
    }

    AIStrategy m_Strategy;
    CharacterSkillHeal m_HealSkill;
    List<GameEvents.CharacterActionInfo> m_Patients = new List<GameEvents.CharacterActionInfo>();
    WayPoint m_Dest;
    WayPoint m_StartPoint;
    bool m_DeferredSearch;
    bool m_SkillWasUsed;
    SkillProcessStatus m_SkillProcess;
    float m_SkillUseTime;
    public AIOpTryToHeal(AIStrategy strategy, AIStrategyContext context)
    {
        m_Strategy = strategy;
        m_HealSkill = context.Subject.Skills.Find(skill => skill is CharacterSkillHeal) as CharacterSkillHeal;

        m_Strategy.OnActionAdd = action =>
        {
            if (PatientChecked(action))
            {
                m_Patients.Add(action);
                if (m_Strategy.CurrentAction == null && m_Strategy.NextAction == null)
                {
                    if (Context.Subject.MovementSystem.IsPathFollowing)
                    {
                        m_DeferredSearch = true;
                        Context.Subject.RuntimeStates.IShouldGo = true;
                    }
                    else
                    {
                        TryToFindPatient();
                    }
                }
            }
        };

        m_Strategy.AddToForceUpdate(() => SkillProcessTimer());
        m_Strategy.AddToForceUpdate(() => SkillCoolDownTimer());
    }

    public override void Initialize()
    {
        // The start point is taken only when none is stored and is cleared when the healer is back
        // at it, so returns lead to the point where healing began.
        m_StartPoint = (m_StartPoint == null) ? Context.Subject.StayPoint : m_StartPoint;

        if (m_DeferredSearch)
        {
            m_DeferredSearch = false;
            TryToFindPatient();
        }

        // While a used skill is still marked as unused-after-cooldown, the current patient is kept
        // and NextAction is not promoted.
        if (!m_SkillWasUsed)
        {
            m_Strategy.CurrentAction = m_Strategy.NextAction;
            m_Strategy.NextAction = null;
        }

        if (m_Strategy.CurrentAction != null && m_HealSkill.CanUse() && m_Strategy.CurrentAction.Character.CharacteristicsController.CanBeHealed)
        {
            if (Context.Subject.StayPoint == m_Dest)
            {
                TryToHealPatient();
            }
            else
            {
                ConstructMover(m_Dest);
            }
        }
        else if (Context.Subject.StayPoint != m_StartPoint)
        {
            ConstructMover(m_StartPoint);
        }
        else
        {
            m_StartPoint = null;
            Context.Subject.RuntimeStates.IShouldGo = false;
        }
    }

    public override AIOpStatus Invoke()
    {
        if (Context.Subject.MovementSystem.IsPathFollowing)
        {
            return AIOpStatus.InWork;
        }
        
        switch (m_SkillProcess)
        {
            case SkillProcessStatus.InProcess:
                return AIOpStatus.InWork;
                
            case SkillProcessStatus.AfterProcess:
                m_SkillProcess = SkillProcessStatus.None;
                m_Strategy.CurrentAction = null;
                m_Dest = null;
                TryToFindPatient();

                return AIOpStatus.Succeded;

            case SkillProcessStatus.None:
                if (m_Strategy.CurrentAction != null)
                {
                    TryToHealPatient();
                    return AIOpStatus.InWork;
                }
                Context.Subject.RuntimeStates.IShouldGo = false;
                m_StartPoint = null;
                return AIOpStatus.Succeded;

            default:
                return AIOpStatus.Failed;
        }
    }

    private void TryToFindPatient()
    {
        // The range is passed squared: a skill distance of 4 gives 16.
        var rangeToSee = m_HealSkill.SkillInfo.Distance * m_HealSkill.SkillInfo.Distance;
        WayPoint nearPoint = null;
        // Patients are taken in arrival order. Those that cannot be healed or have no waypoint in
        // range are dropped, and the loop stops at the first match.
        while (m_Patients.Count > 0)
        {
            var patient = m_Patients[0];
            m_Patients.Remove(patient);
            if (patient != null && patient.Character.CharacteristicsController.CanBeHealed)
            {
                nearPoint = WaypointsController.FindNearPointByDist(Context.Subject.StayPoint, patient.Character.transform.position, rangeToSee, false);
                if (nearPoint != null)
                {
                    // IShouldGo is raised only if the skill is ready. Otherwise SkillCoolDownTimer
                    // raises it later, because NextAction is set.
                    if (m_HealSkill.CanUse())
                    {
                        Context.Subject.RuntimeStates.IShouldGo = true;
                    }
                    m_Strategy.NextAction = patient;
                    m_Dest = nearPoint;
                    break;
                }
            }
        }
    }

    private void TryToHealPatient()
    {
        if (m_HealSkill.CanUse() && m_Strategy.CurrentAction.Character.CharacteristicsController.CanBeHealed)
        {
            m_HealSkill.Use(m_Strategy.CurrentAction.Character);
            m_SkillWasUsed = true;
            m_SkillUseTime = Time.time;
            m_SkillProcess = SkillProcessStatus.InProcess;
        }
        else
        {
            // When the skill is unavailable or the patient cannot be healed, the heal is skipped
            // and the next Invoke ends the attempt.
            m_SkillProcess = SkillProcessStatus.AfterProcess;
        }
    }

    private void ConstructMover(WayPoint dest)
    {
        if (dest == null)
            return;

        WayPoint[] pp = WaypointsController.FindPath(Context.Subject.StayPoint, dest);
        if (!pp.IsEmpty())
        {
            // The healer stands up only when a non-empty path exists.
            Context.Subject.StandUp();
            Context.Subject.MovementSystem.FollowPath(pp);
        }
    }

    private bool PatientChecked(GameEvents.CharacterActionInfo action)
    {
        if (action != null && action.Data is GameEvents.CharacterActionInfo.HealthInfoDataType)
        {
            var character = action.Character as AICharacterController;
            // A patient is accepted once, must not be the healer, must be healable, must not
            // already carry this healer's heal effect and must belong to a friendly group.
            if (!m_Patients.Contains(action) && Context.Subject != character && character.CharacteristicsController.CanBeHealed
                && character.EffectsManager.GetEffect(m_HealSkill.SkillInfo.Effect.EffectType, Context.Subject) == null
                && Context.Subject.Relations.Friends.Contains(character.Relations.Group))
                return true;
        }

        return false;
    }

    private void SkillProcessTimer()
    {
        if (m_SkillProcess == SkillProcessStatus.InProcess && Time.time > m_SkillUseTime + DELAY_AFTER_SKILL_USE)
            m_SkillProcess = SkillProcessStatus.AfterProcess;
    }

    private void SkillCoolDownTimer()
    {
        if (m_SkillWasUsed && m_HealSkill.CanUse())
        {
            if (m_Strategy.NextAction != null)
            {
                Context.Subject.RuntimeStates.IShouldGo = true;
            }
            m_SkillWasUsed = false;
        }
    }
}
