/*
 * Picks at most one advice to show after a lost regular battle. Advices are asked in constructor
 * order, and the first one whose Context has an empty FailSafe wins outright. Otherwise the first
 * failsafe advice is used, unless its FailSafe equals the one shown last time. The chosen advice
 * gets CleanUp and its Context becomes this controller's Context.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmartAdvisorController
{
    public SmartAdviceContext Context { get; private set; }

    /// <summary>
    /// FailSafe of the last failsafe advice shown, so the same one is not shown twice in a row;
    /// showing a primary advice does not reset it.
    /// </summary>
    private string m_LastFailsafe;
    private List<ISmartAdvice> m_Advices;

    public SmartAdvisorController()
    {
        var list = new List<ISmartAdvice>();
        
        list.Add(new SAC_PlayerFastDeath());
        list.Add(new SAC_AllyFastDeath());
        list.Add(new SAC_PlayerLongDeath());
        list.Add(new SAC_AllAlliesDeath());
        list.Add(new SAC_ManyLooseInRow());

        m_Advices = list;

        m_LastFailsafe = string.Empty;
        Context.Clear();
    }

    public bool HaveAdvice()
    {
        Context.Clear();

        // Both settings must be on for any advice.
        if (!MainController.GameStates.Settings.ShowSmartAdvisor || !MainController.GameStates.Settings.ShowSmartAdvisorInPlaySession)
        {
            return false;
        }

        RuntimeStates rs = MainController.GameStates.Runtime;

        if (!rs.RegularBattlePlayedAndLoose)
        {
            return false;
        }

        if (m_Advices.Count == 0)
        {
            return false;
        }

        ISmartAdvice primaryAdvice = null;
        ISmartAdvice failsafeAdvice = null;

        for (int i = 0; i < m_Advices.Count; i++)
        {
            var recommendation = m_Advices[i].GetRecommendation(rs);

            if (recommendation == SmartAdvisorRecommendation.NONE)
            {
                continue;
            }

            // After a failsafe match the loop keeps evaluating, because a primary advice further
            // down takes precedence.
            if (m_Advices[i].Context.FailSafe == string.Empty)
            {
                primaryAdvice = m_Advices[i];
                break;
            }
            else
            {
                if (failsafeAdvice == null)
                {
                    failsafeAdvice = m_Advices[i];
                }
            }
        }

        if (primaryAdvice != null)
        {
            primaryAdvice.CleanUp(rs);
            Context = primaryAdvice.Context;
            return true;
        }
        else if (failsafeAdvice != null && m_LastFailsafe != failsafeAdvice.Context.FailSafe)
        {
            failsafeAdvice.CleanUp(rs);
            Context = failsafeAdvice.Context;
            m_LastFailsafe = failsafeAdvice.Context.FailSafe;
            return true;
        }

        return false;
    }

}
