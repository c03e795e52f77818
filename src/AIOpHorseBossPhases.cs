/*
 * Runs a ground boss through a cycle of finding a target, idling, seeking and attacking. It can
 * optionally start by following a path to a given waypoint. Each Invoke call first handles
 * movement and firing guards, then advances the state in m_Action; timed states wait on the
 * m_ActionTime deadline. In the attack state the boss fires each skinned weapon at the target once
 * aimed, and it hops between ChangeCover waypoints whenever its movement falls idle. The operation
 * reports success as soon as the subject's IShouldGo flag is raised.
 */
using ArrayExtension;
using UnityEngine;

public class AIOpHorseBossPhases : IAIOperation
{
    private AimParams m_AimParams;

    /// <summary>
    /// Normal order: FindTarget, then Idle, Seek and Attack; losing the target sends it back to
    /// FindTarget, and a move without fire-on-move drops Attack back to Idle.
    /// </summary>
    private enum ActionState
    {
        Idle,
        Seek,
        Attack,

        FindTarget
    }
    private ActionState m_Action;
    /// <summary>
    /// Game-time deadline for the FindTarget retry and for the end of Seek.
    /// </summary>
    private float m_ActionTime;

    private Ray m_LockedRay;

    public GroundMovementSystem MovementSystem;

    private WayPoint m_Dest;
    /// <summary>
    /// Set only by the waypoint constructor, and cleared after Initialize issues the single move
    /// order.
    /// </summary>
    private bool m_SendMoveRequest;
    private bool m_ToTheEnd;
    
    public AIOpHorseBossPhases()
    {
        m_SendMoveRequest = false;
    }

    public AIOpHorseBossPhases(WayPoint dest, bool toTheEnd = true)
    {
        m_Dest = dest;
        m_ToTheEnd = toTheEnd;
        m_SendMoveRequest = true;
    }

    public override void Initialize()
    {
        MovementSystem = Context.Subject.MovementSystem as GroundMovementSystem;
        if (m_SendMoveRequest)
        {
            MovementSystem.FollowToPoint(m_Dest, m_ToTheEnd);
            m_SendMoveRequest = false;
        }
        // m_ActionTime = 0 lets the first target search happen on the first Invoke.
        m_Action = ActionState.FindTarget;
        m_AimParams = Context.Subject.AimParameters;
        m_ActionTime = 0;
    }

    public override AIOpStatus Invoke()
    {
        // While moving without fire-on-move, nothing else is processed; an attack is demoted to
        // Idle so it passes through Seek again after the move.
        if (MovementSystem.IsPathFollowing && !MovementSystem.FireOnMoveAllowed)
        {
            if (m_Action == ActionState.Attack)
            {
                m_Action = ActionState.Idle;
            }
            return AIOpStatus.InWork;
        }
        // Any state other than Attack stops fire left over from an earlier attack.
        if (m_Action != ActionState.Attack && Context.Subject.WeaponController.WeaponState == WeaponStateEnum.FIRE)
        {
            Context.Subject.WeaponController.StopFire();
        }

        if (Context.Subject.RuntimeStates.IShouldGo)
        {
            return AIOpStatus.Succeded;
        }

        // A lost target overrides whatever state is current.
        if (Target == null)
        {
            m_Action = ActionState.FindTarget;
        }

        switch (m_Action)
        {
            case ActionState.FindTarget:
                if (Time.time > m_ActionTime)
                {
                    if (FindTarget())
                    {
                        m_Action = ActionState.Idle;
                    }
                    else
                    {
                        // A failed search waits FindTargetNextTryTime seconds before trying again.
                        m_ActionTime = Time.time + m_AimParams.FindTargetNextTryTime;
                    }
                }
                break;
            case ActionState.Idle:
                // Idle lasts a single call: it sits down and sets the Seek deadline. Example:
                // SeekTime 4 gives a wait between 2 and 4 s.
                Context.Subject.SitDown();
                m_ActionTime = Time.time + Random.Range(m_AimParams.SeekTime / 2, m_AimParams.SeekTime);
                m_Action = ActionState.Seek;
                break;
            case ActionState.Seek:
                if (Time.time > m_ActionTime)
                {
                    var wc = Context.Subject.WeaponController;
                    for (var i = 0; i < wc.SkinnedWeapons.Length; i++)
                    {
						// Every skinned weapon is pointed at the target's chest bone before the
						// boss stands and turns to face the target on the XZ plane.
						wc.SkinnedWeapons[i].TargetSystem.SetTarget(TargetBone());
                    }

                    Context.Subject.StandUp();
                    MovementSystem.LookToXZ(Target.ChestBone.position.x, Target.ChestBone.position.z, false);
                    m_Action = ActionState.Attack;
                }
                break;
            case ActionState.Attack:
                // Movement being idle in Attack picks a random ChangeCover link and reserves it.
                // The old point is released first, so the boss never holds two points.
                if (MovementSystem.MoveState == MoveStateEnum.Idle)
                {
                    var wayPoint = Context.Subject.StayPoint;
                    if (wayPoint != null)
                    {
                        var links = wayPoint.Links(TraverseLinkType.ChangeCover);
                        if (!links.IsEmpty())
                        {
                            var newPoint = links[Random.Range(0, links.Length)];
                            Context.Subject.ReleaseWayPoint();
                            Context.Subject.TakeWayPoint(newPoint);
                            MovementSystem.RunToPoint(newPoint.Position, 0.5f, true);
                        }
                    }
                }
                // Fire starts from IDLE; in FIRE, shots wait until the body faces the look point,
                // and each weapon fires only once it reports its target aimed.
                switch (Context.Subject.WeaponController.WeaponState)
                {
                    case WeaponStateEnum.IDLE:
                        Context.Subject.WeaponController.StartFire();
                        break;
                    case WeaponStateEnum.FIRE:
                        var wc = Context.Subject.WeaponController;
                        if (MovementSystem.IsLookPointReached)
                        {
                            for (var i = 0; i < wc.SkinnedWeapons.Length; i++)
                            {
                                wc.SkinnedWeapons[i].TargetSystem.LockTarget();
                                if (wc.SkinnedWeapons[i].TargetSystem.IsTargetAimed())
                                {
                                    wc.ManualFireFromSkinnedWeapon(i, TargetBonePos(false));
                                }
                            }
                        }
                        break;
                }
                break;
        }
        return AIOpStatus.InWork;
    }

    private Transform TargetBone()
    {
        return Target.ChestBone;
    }
}
