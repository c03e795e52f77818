/*
 * Walks a character along waypoints one leg at a time, driven by repeated Invoke calls that return
 * InWork until the route ends and then Succeded. SetDestWayPoint or SetPath chooses the route, and
 * Prepare must run before the first Invoke: it picks the start point and, for a bare destination,
 * asks WaypointsController for a path. Invoke reads the movement system's MoveState to decide when
 * a leg is done, and GetNextPoint picks a new target once m_Next has caught up with m_Current.
 * TryToReservePoint and LaunchWayPointActions announce the point, roll cover at stops and play
 * traverse animations, while AI characters also take and release splitter points and wait when one
 * cannot be walked.
 */
using ArrayExtension;
using UnityEngine;

public class CharacterMovementSystemPathFollower
{
    public CharacterMovementSystemPathFollower(ICharacterMovementSystem host)
    {
        m_MovementSystem = host;
        // m_AI stays null for any host that is not an AICharacterController, and each AI-only step
        // below checks it.
        m_AI = m_MovementSystem.Host is AICharacterController ? (AICharacterController)m_MovementSystem.Host : null;
    }

    public void SetDestWayPoint(WayPoint Dest, bool toTheEnd = true)
    {
        // The path is left null here and is filled in by Prepare, starting from the current point.
        m_Path = null;
        m_Dest = Dest;
        m_FollowUserPath = false;
        m_ToTheEnd = toTheEnd;
    }

    public void SetPath(WayPoint[] Path, bool toTheEnd = true)
    {
        m_Path = Path;
        // The destination is the last element, so the array must hold at least one point.
        m_Dest = m_Path[m_Path.Length - 1];
        // Marks the path as caller-given, so Prepare keeps it instead of searching for one.
        m_FollowUserPath = true;
        m_ToTheEnd = toTheEnd;
    }

    public void Prepare()
    {
        if (m_AI)
        {
            // Sitting down is blocked while walking; TryToReservePoint decides it again at a stop
            // point.
            m_AI.CanSitDown = false;
            // AI characters start from their stay point, or from their spawner's spawn point when
            // they have none.
            m_Current = m_AI.StayPoint == null ? m_AI.SpawnedBy.SpawnPoint : m_AI.StayPoint;
        }
        else
            m_Current = m_MovementSystem.Host.StayPoint;

        // Setting next equal to current makes the first GetNextPoint call choose a new target
        // instead of treating a leg as already in progress.
        m_Next = m_Current;
        m_Prev = m_Current;

        m_CurrentIndex = 0;

        // A path is searched only for a destination set by SetDestWayPoint; with neither a
        // destination nor a path, GetNextPoint falls back to the waypoints' own links.
        if(!m_FollowUserPath && m_Dest != null)
            m_Path = WaypointsController.FindPath(m_Current, m_Dest, false);

        IsWaiting = false;
    }

    public AIOpStatus Invoke()
    {
        // Nothing advances while the host is held by a stand cover or is playing a custom
        // animation.
        if(m_MovementSystem.Host.HoldByStandCover || m_MovementSystem.Host.AnimationController.IsCustomPlaying)
            return AIOpStatus.InWork;

        // GetNextPoint returns true only when the route has ended; the AI then sits down and
        // records whether its final point offers a ChangeCover traverse.
        if (GetNextPoint())
        {
            if (m_AI != null)
            {
                m_AI.SitDown();
                m_AI.RuntimeStates.CanChangeCover = m_Current.HaveTraverseFor(TraverseLinkType.ChangeCover);
            }

            return AIOpStatus.Succeded;
        }

        if (m_AI != null)
        {

            // A splitter is contested only when the AI holds none and the next point is one; while
            // Spliiter_CanIWalk refuses, the AI stops once and keeps returning InWork.
            if (m_AI.AquiredSplitter == null && m_Next.IsSplitter)
            {
                // Try Acquire Splitter
                if (m_Next.Spliiter_CanIWalk())
                {
                    IsWaiting = false;
                    if (m_Next.IsSplitWarper)
                    {
                        // Warper splitters skip walking, because DoWarp teleports the character
                        // past them.
                        DoWarp();
                        return AIOpStatus.InWork;
                    }
                    else
                    {
                        m_AI.TakeSplitter(m_Next);

                        if (m_MovementSystem.MoveState != MoveStateEnum.Moving)
                        {
                            // From a standstill the AI is first warped half a unit from the
                            // current point toward the splitter, then sent running to it.
                            m_MovementSystem.WarpToPoint(m_Current.Position + (m_Next.Position - m_Current.Position).normalized * 0.5f, false);
                            m_MovementSystem.RunToPoint(m_Next.transform, m_Next.StopZone, false);
                        }
                    }
                }
                else
                {
                    if (!IsWaiting)
                    {
                        IsWaiting = true;
                        m_MovementSystem.StopMoving(true);
                    }

                    return AIOpStatus.InWork;
                }
            }
        }
        else if (m_Next.IsSplitWarper)
        {
            // Characters without an AI controller warp at split warpers without acquiring
            // anything.
            DoWarp();
            return AIOpStatus.InWork;
        }

        // Finished means the movement system reached m_Next; making it current lets the next
        // Invoke pick a new target, and StopMoving is called without the idle animation.
        if (m_MovementSystem.MoveState == MoveStateEnum.Finished)
        {
            m_Current = m_Next;
            m_CurrentIndex++;
            m_MovementSystem.StopMoving(false);
            return AIOpStatus.InWork;
        }

        // A new run starts only from Idle and never while waiting at a splitter. The run goes idle
        // at the finish when the next point has no Link traverses and the system is not a
        // GroundMovementSystem, or when the point is BlockForAutoPath.
        if (m_MovementSystem.MoveState == MoveStateEnum.Idle && !IsWaiting)
            m_MovementSystem.RunToPoint(m_Next.transform, m_Next.StopZone, (m_Next.Links(TraverseLinkType.Link).IsEmpty() && !(m_MovementSystem is GroundMovementSystem)) || m_Next.BlockForAutoPath);

        if (m_MovementSystem.MoveState == MoveStateEnum.Stucked)
        {
            // A stuck vehicle counts the point as reached and moves on.
            if (m_MovementSystem is VehicleMovementSystem)
            {
                m_Current = m_Next;
                m_CurrentIndex++;
                m_MovementSystem.StopMoving(true);
                return AIOpStatus.InWork;
            }
            else if(m_Next.Links(TraverseLinkType.Link).Length == 0)
            {
                    // When a character gets stuck near a point with no Link traverses, that point
                    // is treated as reached.
                    m_Current = m_Next;
                    m_CurrentIndex++;
            }
            else
            {
                    // Otherwise the character tries to wait at or before a splitter, and simply
                    // stops if TryGoWaitMode finds no reason to wait.
                    if (TryGoWaitMode())
                        return AIOpStatus.InWork;
                    else
                        m_MovementSystem.StopMoving(true);
            }
        }

        return AIOpStatus.InWork;
    }

    /// <summary>
    /// Returns true when it has put the character into a waiting or restarted state. An AI holding
    /// a splitter releases it and restarts from its spawner's spawn point with the index reset to
    /// 0. A next point that is not a splitter, but whose only Link is one, becomes current, and the
    /// splitter becomes the next target. A next point that is itself a splitter just makes the
    /// character wait.
    /// </summary>
    private bool TryGoWaitMode()
    {
        if (m_AI != null && m_AI.AquiredSplitter != null)
        {
            m_AI.ReleaseSplitter();
            m_MovementSystem.WarpToPoint(m_AI.SpawnedBy.SpawnPoint.Position, true);
            m_CurrentIndex = 0;
            m_Current = m_AI.SpawnedBy.SpawnPoint;
            m_Next = m_Current;
            return true;
        }
        else if (!m_Next.IsSplitter)
        {
            if (m_Next.Links(TraverseLinkType.Link).Length == 1 && m_Next.Links(TraverseLinkType.Link)[0].IsSplitter)
            {
                IsWaiting = true;
                m_MovementSystem.StopMoving(true);
                m_Current = m_Next;
                m_Next = m_Next.Links(TraverseLinkType.Link)[0];
                return true;
            }
        }
        else
        {
            IsWaiting = true;
            m_MovementSystem.StopMoving(true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Advances two points in one call. The warper becomes current, GetNextPoint chooses the point
    /// behind it, and the character is teleported there with collisions off for that point, which
    /// then becomes current in turn. Ending with m_Next equal to m_Current lets the next Invoke
    /// choose a fresh target.
    /// </summary>
    private void DoWarp()
    {
        m_MovementSystem.StopMoving(true);
        m_Current = m_Next;
        m_CurrentIndex++;
        GetNextPoint();
        m_MovementSystem.WarpToPoint(m_Next.Position, false);
        m_MovementSystem.Host.TurnOffCollides(m_Next);
        LaunchWayPointActions();
        m_Current = m_Next;
        m_CurrentIndex++;
    }

    /// <summary>
    /// Picks a new m_Next only once the last one was reached, that is when m_Next equals m_Current,
    /// and otherwise returns false at once. Returns true when the route is over, after raising the
    /// move event with a null target.
    /// </summary>
    private bool GetNextPoint()
    {
        if (m_Next != m_Current)
            return false;

        // An AI releases any held splitter on each new leg. Only non-AI characters stop on
        // reaching m_Dest directly; AI stops come from the path end or a dead end below.
        if (m_AI != null)
            m_AI.ReleaseSplitter();
        else if (m_Current == m_Dest)
        {
            m_MovementSystem.Host.InvokeMoveEvent(m_Current, null);
            LaunchWayPointActions();
            return true;
        }
        
        // Without a path, or with m_ToTheEnd set and the path used up, the route continues along
        // the waypoints' own links, with GetNext given the previous point; a null result ends the
        // route.
        if (m_Path == null || (m_ToTheEnd && m_CurrentIndex + 1 >= m_Path.Length))
        {
            m_Next = m_Current.GetNext(m_Prev, m_AI);

            if (m_Next == null)
            {
                m_MovementSystem.Host.InvokeMoveEvent(m_Current, null);
                LaunchWayPointActions();
                return true;
            }

            TryToReservePoint(m_Next);
            LaunchWayPointActions();
            return false;
        }

        // This branch is reached only when m_ToTheEnd is false. A path of 3 points ends once
        // m_CurrentIndex is 2, because 2 + 1 >= 3.
        if (m_CurrentIndex + 1 >= m_Path.Length)
        {
            m_MovementSystem.Host.InvokeMoveEvent(m_Current, null);
            LaunchWayPointActions();
            return true;
        }
        else
            m_Next = m_Path[m_CurrentIndex + 1];

        TryToReservePoint(m_Next);
        LaunchWayPointActions();
        return false;
    }

    private void LaunchWayPointActions()
    {
        // m_Next is null when GetNext found no onward point; in that case only the current point's
        // actions run.
        if (m_Next != null)
        {
            var anim = m_Current.GetTraverseAnimation(m_Next);

            if(anim != TraverseAnimation.None)
            {
                RaycastHit gc_hit;
                // Before a traverse animation the character is snapped onto the current point. For
                // non-dynamic points its height comes from a ray cast downward from one unit above
                // the point, reaching 2 units, so it lands on the ground under the point.
                if (!m_Current.IsDynamic && Physics.Raycast(new Ray(m_Current.Position + Vector3.up, Vector3.down), out gc_hit, 2f, Layers.DefaultLayerMask))
                {
                    Vector3 pos = m_Current.Position;
                    pos.y = gc_hit.point.y;
                    m_MovementSystem.WarpToPoint(pos, true);
                }
                else
                    m_MovementSystem.WarpToPoint(m_Current.Position, true);

                if (anim.NeedFaceTo())
                    m_MovementSystem.LookToXZ(m_Next.Position.x, m_Next.Position.z, true);

                m_MovementSystem.Host.AnimationController.PlayTraverseAnimation(anim);
            }
            
            var env_anims = m_Current.GetTraverseEnvAnimsHolder(m_Next);

            if (env_anims != null)
                env_anims.PlayOnes();
        }

        // The current point's actions run on every call, with or without a next point.
        m_Current.LaunchActions(m_MovementSystem.Host);
    }

    private void TryToReservePoint(WayPoint Point)
    {
        // The path's last point counts as a stop even when it has onward links.
        WayPoint m_PathDestination = m_Path != null ? m_Path[m_Path.Length - 1] : null;

        bool destpoint = m_PathDestination != null && Point == m_PathDestination;
      
        // m_Prev is the point GetNext receives when the route runs along links.
        m_Prev = m_Current;

        m_MovementSystem.Host.InvokeMoveEvent(m_Current, Point);
      
        // At a stop (a dead end or the path end) the AI enters its deploy zone and settles its
        // cover. Stand-only side covers always apply their cover type and allow sitting. Otherwise
        // one cover roll decides, and sitting also needs a point that is not stand-only.
        if (Point.Links(TraverseLinkType.Link).Length == 0 || destpoint)
        {
            if (m_AI != null)
            {
                m_AI.RuntimeStates.InDeployZone = true;

                var roll_nocover_at_stop = Point.IsOnlyStand && (Point.CoverType == CoverType.CoverLeft || Point.CoverType == CoverType.CoverRight);

                if (roll_nocover_at_stop)
                {
                    m_AI.CanSitDown = true;
                    m_AI.SetCoverType(Point.CoverType, Point.IsOnlyStand);
                }
                else
                {
                    var truth = m_AI.RuntimeStates.RollCoverChance();
                    m_AI.CanSitDown = !Point.IsOnlyStand && truth;

                    if (truth)
                        m_AI.SetCoverType(Point.CoverType, Point.IsOnlyStand);
                    else
                        m_AI.SetCoverType(CoverType.NoCover, false);
                }
            }
        }
        
        // The host takes the point in every case, after the move event has been raised.
        m_MovementSystem.Host.TakeWayPoint(Point);
    }

    ICharacterMovementSystem m_MovementSystem;
    AICharacterController m_AI;
    /// <summary>
    /// Set while stopped in front of a splitter or while waiting for one; it keeps Invoke from
    /// starting a new run.
    /// </summary>
    bool IsWaiting;

    WayPoint[] m_Path;
    WayPoint m_Current;
    WayPoint m_Next;
    WayPoint m_Prev;
    WayPoint m_Dest;

    /// <summary>
    /// Index of m_Current within m_Path; Prepare and the splitter fallback reset it to 0.
    /// </summary>
    int m_CurrentIndex;
    bool m_FollowUserPath;
    /// <summary>
    /// When true, reaching the end of m_Path hands the route over to the waypoint links instead of
    /// ending it.
    /// </summary>
    bool m_ToTheEnd;
}
