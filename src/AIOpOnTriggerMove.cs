/*
 * Moves the character in response to the strategy's queued move actions, matched against the
 * context's triggers. The constructor hooks OnActionAdd, so a newly added action is matched only
 * when no next action is waiting. TryToFindTriggers pairs a movement action with a trigger, stores
 * it as NextAction, removes it from the queue and sets IShouldGo. Initialize promotes the pending
 * pair to current, paths to the trigger's MoveTo and pre-matches the following move action. Invoke
 * waits for path following to end and then clears the current action.
 */
using ArrayExtension;
using UnityEngine;

public class AIOpOnTriggerMove : IAIOperation
{
    private TriggerAndAction m_CurrentTrigger;
    private TriggerAndAction m_NextTrigger;
    private AIStrategy m_Strategy;

    public AIOpOnTriggerMove(AIStrategy strategy)
    {
        m_Strategy = strategy;
        m_Strategy.OnActionAdd = action =>
        {
            if (m_Strategy.NextAction == null)
                TryToFindTriggers(action);
        };
    }

    
    public override void Initialize()
    {
        // With nothing current or pending, the character is told not to go and the operation ends.
        if (m_Strategy.CurrentAction == null && m_Strategy.NextAction == null)
        {
            Context.Subject.RuntimeStates.IShouldGo = false;
            EndAction();
            return;
        }

        m_Strategy.CurrentAction = m_Strategy.NextAction;
        m_Strategy.NextAction = null;

        m_CurrentTrigger = m_NextTrigger;
        m_NextTrigger = null;

        

        // Go
        if (Context.Subject.StayPoint != m_CurrentTrigger.MoveTo)
        {
            WayPoint[] wp;
            wp = WaypointsController.FindPath(Context.Subject.StayPoint, m_CurrentTrigger.MoveTo);
            
            if (!wp.IsEmpty())
            {
                Context.Subject.StandUp();
                Context.Subject.MovementSystem.FollowPath(wp);
                Context.Subject.RuntimeStates.IsPanic = false;
            }
            else
                EndAction();
        }
        else
        {
            EndAction();
        }


        // Looks ahead for another move action, so IShouldGo stays true only while a further
        // matched move is queued.
        if (!TryToFindTriggers(m_Strategy.FindInActions(GameEvents.CharacterActionInfo.DataType.MOVE_INFO)))
        {
            Context.Subject.RuntimeStates.IShouldGo = false;
        }
    }

    public override AIOpStatus Invoke()
    {
        AIOpStatus stat = Context.Subject.MovementSystem.IsPathFollowing ? AIOpStatus.InWork : AIOpStatus.Succeded;
        if (stat != AIOpStatus.InWork)
        {
            EndAction();
        }
        return stat;
    }

    private bool TryToFindTriggers(GameEvents.CharacterActionInfo action)
    {
        if (action == null || !(action.Data is GameEvents.CharacterActionInfo.MovementInfoDataType))
            return false;

        GameEvents.CharacterActionInfo.MovementInfoDataType data = action.Data as GameEvents.CharacterActionInfo.MovementInfoDataType;
        if (!Context.TriggersAndActions.IsEmpty())
        {
            foreach (TriggerAndAction trigger in Context.TriggersAndActions)
            {
                if (trigger.Trigger == null)
                    continue;
                // Triggers flagged StartMove compare against the action's destination, and the
                // others against its origin; the first match in list order wins.
                if ((trigger.StartMove && trigger.Trigger == data.MoveTo) ||
                    (!trigger.StartMove && trigger.Trigger == data.MoveFrom) )
                {
                    Context.Subject.RuntimeStates.IShouldGo = true;
                    m_Strategy.NextAction = action;
                    m_Strategy.DelFromActions(action);
                    m_NextTrigger = trigger;
                    return true;
                }
            }
        }

        return false;
    }

    private void EndAction()
    {
        m_Strategy.CurrentAction = null;
        m_CurrentTrigger = null;
    }
}
