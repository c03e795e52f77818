/// <summary>
/// Sends the character either along a given waypoint array or to a single waypoint, chosen by
/// constructor, with toTheEnd passed through unchanged. It reports InWork while the movement system
/// follows a path and Succeded once it stops. Initialize must run before Invoke, since it caches
/// MovementSystem.
/// </summary>
public class AIOpMoveTo : IAIOperation
{
    public ICharacterMovementSystem MovementSystem;
    private WayPoint[] m_Path;
    private WayPoint m_Dest;

    private bool m_FollowUserPath;
    private bool m_ToTheEnd;

    public AIOpMoveTo(WayPoint Dest, bool toTheEnd = true)
    {
        m_Dest = Dest;
        m_FollowUserPath = false;
        m_ToTheEnd = toTheEnd;
    }

    public AIOpMoveTo(WayPoint[] Path, bool toTheEnd = true)
    {
        m_Path = Path;
        m_FollowUserPath = true;
        m_ToTheEnd = toTheEnd;
    }

    public override void Initialize()
    {
        MovementSystem = Context.Subject.MovementSystem;
        if (m_FollowUserPath)
            MovementSystem.FollowPath(m_Path, m_ToTheEnd);
        else
            MovementSystem.FollowToPoint(m_Dest, m_ToTheEnd);
    }

    public override AIOpStatus Invoke()
    {
        if (MovementSystem.IsPathFollowing)
            return AIOpStatus.InWork;
        else
            return AIOpStatus.Succeded;
    }
}
