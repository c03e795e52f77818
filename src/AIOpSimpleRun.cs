/*
 * Sends the subject along a path to a waypoint, then keeps its posture in step with movement:
 * standing while the path is followed and, if requested, crouching once it stops. It never
 * finishes by itself, because Invoke returns InWork on every call.
 */
using UnityEngine;


public class AIOpSimpleRun : IAIOperation
{
    WayPoint m_Dest;
    bool m_ToTheEnd;
    bool m_SitAtTheEnd;
    bool m_SendMoveRequest;
    public AIOpSimpleRun(AIStrategyContext context, WayPoint dest, bool toTheEnd, bool sitAtTheEnd)
    {
        m_Dest = dest;
        m_ToTheEnd = toTheEnd;
        m_SitAtTheEnd = sitAtTheEnd;
        // No move request is made when the destination is already the subject's stay point.
        m_SendMoveRequest = (dest != context.Subject.StayPoint);
    }

    public override void Initialize()
    {
        if (m_SendMoveRequest)
        {
            Context.Subject.MovementSystem.FollowToPoint(m_Dest, m_ToTheEnd);
            m_SendMoveRequest = false;
        }
    }

    public override AIOpStatus Invoke()
    {
        // Posture changes are skipped for subjects without an animation controller or animator.
        if (Context.Subject.AnimationController != null && Context.Subject.AnimationController.Animator != null)
        {
            if (!Context.Subject.MovementSystem.IsPathFollowing)
            {
                if (m_SitAtTheEnd && !Context.Subject.AnimationController.IsCrouch())
                {
                    Context.Subject.CanSitDown = true;
                    Context.Subject.SitDown();
                }
            }
            else if (Context.Subject.AnimationController.IsCrouch())
            {
                Context.Subject.CanSitDown = false;
                Context.Subject.StandUp();
            }
        }

        return AIOpStatus.InWork;
    }
}
