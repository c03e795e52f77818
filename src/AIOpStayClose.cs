/*
 * Moves the subject between waypoints in answer to the movement actions queued in its strategy.
 * The constructor runs the subject to the waypoint nearest the context start point. It also hooks
 * the strategy's add callback, so a newly added allowed action becomes NextAction and raises
 * IShouldGo. Initialize promotes NextAction to CurrentAction, picks the waypoint nearest the
 * action's target, queues the following move action and follows a path to that waypoint. Invoke
 * reports Succeded once path following stops, clearing the current action and raising IShouldGo
 * only when another action is waiting.
 */
using ArrayExtension;
using UnityEngine;


public class AIOpStayClose : IAIOperation
{
    AIStrategy m_Strategy;
    WayPoint m_Dest;
    public AIOpStayClose(AIStrategy strategy, AIStrategyContext context)
    {
        m_Strategy = strategy;
        Context = context;
        FindNearestPoint();
        if (m_Dest != null)
        {
            Context.Subject.MovementSystem.RunToPoint(m_Dest.transform.position, 0f, true);
            Context.Subject.TakeWayPoint(m_Dest);
            // The destination is cleared so that Initialize starts without one unless an action
            // supplies it.
            m_Dest = null;
        }
        m_Strategy.OnActionAdd = action =>
        {
            // A new action is taken only when no next action is pending. Otherwise it stays in the
            // strategy's list, where FindNextAction can pick it up later.
            if (m_Strategy.NextAction == null && TryToSetNextAction(action))
            {
                Context.Subject.RuntimeStates.IShouldGo = true;
            }
        };
    }

    public override void Initialize()
    {
        m_Strategy.CurrentAction = m_Strategy.NextAction;
        m_Strategy.NextAction = null;
        FindNearestPointToAction();
        FindNextAction();

        // If no waypoint was found or the subject already stands on it, the current action ends at
        // once and IShouldGo is lowered.
        if (m_Dest != null && Context.Subject.StayPoint != m_Dest)
        {
            ConstructMover(m_Dest);
        }
        else
        {
            Context.Subject.RuntimeStates.IShouldGo = false;
            m_Strategy.CurrentAction = null;
            m_Dest = null;
        }
    }

    public override AIOpStatus Invoke()
    {
        AIOpStatus rv = Context.Subject.MovementSystem.IsPathFollowing ? AIOpStatus.InWork : AIOpStatus.Succeded;

        if (rv != AIOpStatus.InWork)
        {
            Context.Subject.RuntimeStates.IShouldGo = (m_Strategy.NextAction != null);
            m_Strategy.CurrentAction = null;
            m_Dest = null;
        }
        return rv;
    }

    private void ConstructMover(WayPoint dest)
    {
        if (dest == null)
            return;

        // An empty path leaves the subject where it is, and Invoke then reports Succeded on its
        // next call.
        WayPoint[] pp = WaypointsController.FindPath(Context.Subject.StayPoint, dest);
        if (!pp.IsEmpty())
            Context.Subject.MovementSystem.FollowPath(pp);
    }

    private void FindNearestPointToAction()
    {
        if (m_Strategy.CurrentAction == null)
            return;

        var md = m_Strategy.CurrentAction.Data as GameEvents.CharacterActionInfo.MovementInfoDataType;
        if (md.MoveTo == null)
        {
            return;
        }

        m_Dest = WaypointsController.FindNearestPoint(Context.Subject.StayPoint, md.MoveTo.transform.position);
        if (m_Dest != null)
        {
            Context.Subject.RuntimeStates.IShouldGo = true;
        }
    }

    private void FindNearestPoint()
    {
        if (Context.StartDest == null)
            return;

        m_Dest = WaypointsController.FindNearestPoint(Context.StartDest, Context.Subject.transform.position);
        if (m_Dest != null)
        {
            Context.Subject.RuntimeStates.IShouldGo = true;
        }
    }

    private bool TryToSetNextAction(GameEvents.CharacterActionInfo action)
    {
        bool rv = IsActionAllowed(action);
        if (rv)
        {
            m_Strategy.DelFromActions(action);
            m_Strategy.NextAction = action;
        }
        return rv;
    }

    private void FindNextAction()
    {
        var action = m_Strategy.FindInActions(GameEvents.CharacterActionInfo.DataType.MOVE_INFO);
        TryToSetNextAction(action);
    }

    private bool IsActionAllowed(GameEvents.CharacterActionInfo action)
    {
        if (action == null || Context.Subject.StayPoint == null || !(action.Data is GameEvents.CharacterActionInfo.MovementInfoDataType))
            return false;

        var adt = action.Data as GameEvents.CharacterActionInfo.MovementInfoDataType;
        // Moves whose start and end points are the same are rejected.
        if (adt.MoveFrom == adt.MoveTo)
            return false;

        return true;
    }
}
