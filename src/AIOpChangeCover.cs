/*
 * Moves the character from its stay point along a path that WaypointsController finds for the
 * runtime change-position type. It reports success once path following ends. An empty path sets
 * m_Path to null, so Invoke returns Failed without moving.
 */
using ArrayExtension;
using UnityEngine;

 public class AIOpChangeCover : IAIOperation
 {
    private WayPoint[] m_Path;
    private WayPoint m_Current;

    public override void Initialize()
    {
        m_Current = Context.Subject.StayPoint;
        m_Path = WaypointsController.FindTraversePath(m_Current, Context.Subject.RuntimeStates.ChangePositionType);

        if (!m_Path.IsEmpty())
        {
            Context.Subject.ClearTokenPoints();
            // Locking is only done when the path has a second waypoint.
            if (m_Path.Length > 1)
                Context.Subject.LockWayPointsLine(m_Path[1]);

            Context.Subject.MovementSystem.FollowPath(m_Path);
            Context.Subject.ReleaseWayPoint();
            Context.Subject.StandUp();
            Context.Subject.RuntimeStates.IsPanic = false;
        }
        else m_Path = null;
    }

    public override AIOpStatus Invoke()
    {
        if (m_Path == null) return AIOpStatus.Failed;
        return (Context.Subject.MovementSystem.IsPathFollowing ? AIOpStatus.InWork : AIOpStatus.Succeded);
    }
 }
