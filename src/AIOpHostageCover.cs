/*
 * Sends the subject to a cover waypoint and keeps its posture matched to its movement: crouched
 * while stopped, standing while following a path. The move request is sent only on the first
 * Initialize, so re-initializing does not restart the trip. Invoke always returns InWork, so this
 * operation never finishes.
 */
using UnityEngine;

public class AIOpHostageCover : AI.IAIOperation
{
    private WayPoint _dest;
    private bool _sendMoveRequest;

    public AIOpHostageCover(WayPoint dest)
    {
        _dest = dest;
        _sendMoveRequest = true;
    }

    public override void Initialize()
    {
        if (_sendMoveRequest)
        {
            Context.Subject.MovementSystem.FollowToPoint(_dest, false);
            _sendMoveRequest = false;
        }
    }

    public override AI.AIOpStatus Invoke()
    {
        if (!Context.Subject.MovementSystem.IsPathFollowing)
        {
            if (!Context.Subject.AnimationController.IsCrouch())
            {
                Context.Subject.CanSitDown = true;
                Context.Subject.SitDown();
            }
        }
        else
        {
            if (Context.Subject.AnimationController.IsCrouch())
            {
                // Sitting is disallowed before standing so the subject stays upright while it
                // travels.
                Context.Subject.CanSitDown = false;
                Context.Subject.StandUp();
            }
        }

        return AI.AIOpStatus.InWork;
    }
}
