/*
 * Moves a character either to one destination waypoint or along a given waypoint path. Each
 * constructor first hands the start waypoint to the movement system's host. Initialize starts the
 * chosen kind of following, and Invoke polls IsPathFollowing, returning InWork until movement
 * stops and then Succeded.
 */
using UnityEngine;

public class AIMovePlayer
    : AI.IAIOperation
{
    public ICharacterMovementSystem MovementSystem;
    private WayPoint[] _path;
    private WayPoint _dest;
    private bool _followUserPath;

    public AIMovePlayer(ICharacterMovementSystem MovementSystem, WayPoint From, WayPoint Dest)
    {
        MovementSystem.Host.TakeWayPoint(From);
        _dest = Dest;
        _followUserPath = false;
        this.MovementSystem = MovementSystem;
    }

    public AIMovePlayer(ICharacterMovementSystem MovementSystem, WayPoint[] Path)
    {
        // An empty Path array throws here, because index zero is read before anything else is
        // stored.
        MovementSystem.Host.TakeWayPoint(Path[0]);
        _path = Path;
        _followUserPath = true;
        this.MovementSystem = MovementSystem;
    }

    public override void Initialize()
    {
        if (_followUserPath)
            MovementSystem.FollowPath(_path, false);
        else
            MovementSystem.FollowToPoint(_dest, false);
    }

    public override AI.AIOpStatus Invoke()
    {
        if (MovementSystem.IsPathFollowing)
            return AI.AIOpStatus.InWork;

        return AI.AIOpStatus.Succeded;
    }
}
