/*
 * Drives a boss through a repeating cycle of finding a target, waiting, aiming and firing custom
 * attacks, advancing one state per Invoke call. Initialize must run first. It caches the movement
 * system, the first skinned weapon's target system, the subject's aim parameters and its runtime
 * states, and it can start a queued path. While the subject follows a path and may not fire on the
 * move, the state machine is frozen and any aim is dropped. Invoke returns InWork on every path
 * except one: in Idle with the panic flag set, it requests a fallback position change and returns
 * Succeded.
 */
using System;
using UnityEngine;


public class AIOpBigBossPhases : IAIOperation
{
    private const float OFFHAND_TIME = 0.2f;
    /// <summary>
    /// Attack identifiers passed to WeaponController.DoCustomAttack.
    /// </summary>
    private const int ATTACK_LASER = 0;
    private const int ATTACK_ROCKET = 1;
    private const int ATTACK_LASER_HORIZONTAL = 2;

	/// <summary>
	/// The states are cycled by Invoke: FindNewTarget, then Idle, Seek, Aim, Attack, OffHand, and
	/// from OffHand back to Idle or FindNewTarget.
	/// </summary>
	enum ActionState
	{
		Idle = 0,
		Seek,
		OffHand,
		Aim,
		Attack,
		FindNewTarget,
	}

    public ICharacterMovementSystem MovementSystem;
	public BaseWeaponTargetSystem AimController;

	AimParams m_AimParams;
	AIRuntimeStates m_RuntimeStates;
	
	ActionState m_Action;
	bool m_TargetLost;
	int m_RetargetingFactor;
	float m_AttackTime;
	float m_ActionTime;
	float m_ActionTimeLength;
    WayPoint m_Dest;
    bool m_SendMoveRequest;
    bool m_ToTheEnd;

    public AIOpBigBossPhases()
    {
        m_SendMoveRequest = false;
    }
    /// <summary>
    /// The path request is only stored here and is sent from Initialize, once the subject's
    /// movement system has been read from the context.
    /// </summary>
    public AIOpBigBossPhases(WayPoint dest, bool toTheEnd = true)
    {
        m_Dest = dest;
        m_ToTheEnd = toTheEnd;
        m_SendMoveRequest = true;
    }
	
	public override void Initialize()
	{
        MovementSystem = Context.Subject.MovementSystem;
        if (m_SendMoveRequest)
        {
            MovementSystem.FollowToPoint(m_Dest, m_ToTheEnd);
            m_SendMoveRequest = false;
        }

		AimController = Context.Subject.WeaponController.SkinnedWeapons[0].TargetSystem;
		m_Action = ActionState.FindNewTarget;
        m_AimParams = Context.Subject.AimParameters;
        m_RuntimeStates = Context.Subject.RuntimeStates;
		m_ActionTime = 0.0f;
		m_RuntimeStates.IsPanic = false;
		// The factor starts at 1 and grows each time the target is lost while aiming, which
		// divides the next aim time: with AccurateAimBaseTime 2 and a factor of 2, the base aim
		// becomes 1 second.
		m_RetargetingFactor = 1;
	}
	
	public override AIOpStatus Invoke()
    {
		// Moving without fire permission cancels any aim or attack, and the other states keep
		// their timers until movement allows firing again.
		if (MovementSystem.IsPathFollowing && !MovementSystem.FireOnMoveAllowed)
        {
			if (m_Action == ActionState.Attack || m_Action == ActionState.Aim)
            {
				m_Action = ActionState.Idle;
				AimController.ReleaseTarget();
			}
            return AIOpStatus.InWork;
		}
		
		m_TargetLost = Target == null;
		
		if (MovementSystem.IsPathFollowing && Target != null)
        {
			MovementSystem.LookToXZ(TargetBone().position.x, TargetBone().position.z);
		}
		
		switch (m_Action)
        {
		  case ActionState.FindNewTarget:
			// A failed search is retried after FindTargetNextTryTime seconds instead of on every
			// call.
			if (Time.time > m_ActionTime)
            {
				if (FindTarget())
                {
					m_Action = ActionState.Idle;
				}
                else
                {
					m_ActionTime = Time.time + m_AimParams.FindTargetNextTryTime;
				}
			}
			break;
			
		  case ActionState.Idle:
			if (m_RuntimeStates.IsPanic)
            {
				m_RuntimeStates.ChangePositionType = TraverseLinkType.Fallback;
				return AIOpStatus.Succeded;
			}
			// The seek wait is random between half and all of SeekTime, for example 1 to 2 seconds
			// when SeekTime is 2.
			m_ActionTime = Time.time + UnityEngine.Random.Range(m_AimParams.SeekTime / 2.0f, m_AimParams.SeekTime);
			m_Action = ActionState.Seek;
			break;

		  case ActionState.Seek:
			if (Time.time > m_ActionTime)
            {
                if (!MovementSystem.IsPathFollowing)
                {
                    // The subject stands up only when it is not moving and is not at a center
                    // cover point, so a center cover stance is kept.
                    if (Context.Subject.StayPoint == null || Context.Subject.StayPoint.CoverType != CoverType.CoverCenter)
                    {
                        Context.Subject.StandUp();
                    }
                }
				Goto_Aim(m_AimParams.AccurateAimBaseTime, m_AimParams.AccurateAimRandomTime);
			}
			break;
			
		  case ActionState.OffHand:
			if (m_TargetLost)
            {
				AimController.ReleaseTarget();
				// OffHand is left only once the target system reports that it is free. With a live
				// target, the boss loops back to Idle for another seek, aim and attack cycle.
				if (AimController.IsTargetFree())
					m_Action = ActionState.FindNewTarget;
			}
            else
            {
				m_Action = ActionState.Idle;
			}
			break;
			
		  case ActionState.Aim:
			if (m_TargetLost)
            {
				m_RetargetingFactor++;
				if (Target == null)
                {
					m_ActionTime = Time.time + OFFHAND_TIME;
					m_Action = ActionState.OffHand;
					return AIOpStatus.InWork;
				}
				Goto_Aim(m_AimParams.AccurateAimBaseTime / m_RetargetingFactor, m_AimParams.AccurateAimRandomTime / m_RetargetingFactor);
				return AIOpStatus.InWork;
			}

			// t is aim progress from 0 to 1: with a 2 second aim and 0.5 seconds left, t = 1 -
			// 0.5/2 = 0.75. Once the deadline passes, t is 1 and the burst begins, lasting
			// BurstFireBaseTime plus a random share of BurstFireRandomTime.
			float t = (Time.time > m_ActionTime) ? 1.0f : (1.0f-(m_ActionTime - Time.time) / m_ActionTimeLength);
			if (t >= 1.0f)
            {
				m_Action = ActionState.Attack;
				m_AttackTime = Time.time + m_AimParams.BurstFireBaseTime + UnityEngine.Random.value * m_AimParams.BurstFireRandomTime;
			}
			break;
			
		  case ActionState.Attack:
			// While a custom attack locks the weapon controller, no timer or target check runs on
			// this call.
			if (Context.Subject.WeaponController.LockedByCustomAttack)
            {
				return AIOpStatus.InWork;
			}
			if (Time.time > m_AttackTime)
            {
				m_ActionTime = Time.time + OFFHAND_TIME;
				m_Action = ActionState.OffHand;
			}
			if (Target == null)
            {
				m_ActionTime = Time.time + OFFHAND_TIME;
				m_Action = ActionState.OffHand;
				return AIOpStatus.InWork;
			}
			
			// Each call re-points the aim and the body at the target's chest before issuing
			// another custom attack.
			AimController.SetTarget(TargetBone());

            MovementSystem.LookToXZ(TargetBone().position.x, TargetBone().position.z);

            if (UnityEngine.Random.value > 10f)
				Context.Subject.WeaponController.DoCustomAttack(ATTACK_LASER, TargetBone().position);
			else
				Context.Subject.WeaponController.DoCustomAttack(ATTACK_LASER_HORIZONTAL, TargetBone().position);
			break;
		}
		return AIOpStatus.InWork;
	}

    /// <summary>
    /// The aim length is stored so the Aim state can turn the remaining time into progress.
    /// </summary>
    void Goto_Aim(float BaseTime, float RandomTime)
	{
		m_ActionTimeLength = BaseTime + UnityEngine.Random.value * RandomTime;
		m_ActionTime = Time.time + m_ActionTimeLength;
		m_Action = ActionState.Aim;
	}

	/// <summary>
	/// Callers check Target for null first, because this reads its chest bone.
	/// </summary>
	private Transform TargetBone()
	{
		return Target.ChestBone;
	}
}
