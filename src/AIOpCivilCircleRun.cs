/*
 * Sends the subject running to a random point within PanicRadius of its stay point. Invoke reports
 * InWork while the move state is Moving.
 */
using System;
using UnityEngine;

public class AIOpCivilCircleRun
    : AI.IAIOperation
{

    private float _radius;

    public AIOpCivilCircleRun(float PanicRadius)
    {
        _radius = PanicRadius;
    }

    public override void Initialize()
    {
        Vector3 point = Context.Subject.StayPoint.Position;
        // The 2D offset is up to _radius long, and its x and y are added to world x and z.
        // Example: radius 4 and (0.5, -0.25) shift x by 2 and z by -1.
        Vector2 point2d = UnityEngine.Random.insideUnitCircle * _radius;
        point.x += point2d.x;
        point.z += point2d.y;
        Context.Subject.MovementSystem.RunToPoint(point, 0f, true);
    }

    public override AI.AIOpStatus Invoke()
    {
        return Context.Subject.MovementSystem.MoveState == MoveStateEnum.Moving ? AI.AIOpStatus.InWork : AI.AIOpStatus.Succeded;
    }
}
