/*
 * Runs a hovering attacker's attack as a state machine driven by repeated Invoke calls, which
 * return InWork until the subject's IShouldGo flag is set and then Succeded. Initialize must run
 * first: it caches the aim profile, casts the subject's movement system to HoverMovementSystem and
 * starts in FindTarget. The states go FindTarget, then Idle (crouch and pick a delay), then Seek
 * (stand and lock the hover system on the target), then Attack. Attack fires the main and skinned
 * weapons and hops between linked cover points. Losing Target in any state sends the machine back
 * to FindTarget.
 */
using UnityEngine;
using ArrayExtension;

/// <summary>
/// Класс описывает операцию атаки цели / целей
/// дроном (пиратом) 
/// </summary>
public class AIOpAttackDrone : IAIOperation
{

	private AimParams m_AimParams;
	private ActionState m_Action;
	private float m_ActionTime;
	/// <summary>
	/// Rebuilt on every FIRE tick as a ray from the muzzle to the current target bone position.
	/// </summary>
	private Ray m_LockedRay;
	private HoverMovementSystem MovementSystem;
	/// <summary>
	/// Zero means no stop is scheduled; otherwise it is the Time.time at which the current cover
	/// move is cut short.
	/// </summary>
	private float m_NextStrafe;

	private enum ActionState
	{
		Idle,
		Seek,
		Attack,
		FindTarget,
	}

	public override void Initialize() 
	{
		m_Action = ActionState.FindTarget;
		m_AimParams = Context.Subject.AimParameters;
		m_ActionTime = 0;
		
		MovementSystem = (HoverMovementSystem)Context.Subject.MovementSystem; 	
		MovementSystem.LockTarget = false;
		m_NextStrafe = 0.0f;
	}

	public override AIOpStatus Invoke() 
	{		
		// Stops firing whenever the state is not Attack, so a fall back to FindTarget after losing
		// the target also silences the weapon.
		if (m_Action != ActionState.Attack && Context.Subject.WeaponController.WeaponState == WeaponStateEnum.FIRE)
		{
			Context.Subject.WeaponController.StopFire();
		}
		
		if (Context.Subject.RuntimeStates.IShouldGo)
		{
			return AIOpStatus.Succeded;
		}
		
		if (Target == null)
		{
			m_Action = ActionState.FindTarget;
		} 
		
		switch(m_Action)
		{
			case ActionState.FindTarget:
				// m_ActionTime starts at 0, so the first search happens on the first tick; after a
				// failed search the next try waits FindTargetNextTryTime seconds.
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
				Context.Subject.SitDown();
				// Seek waits a random half-to-full SeekTime; for example, SeekTime 4 gives a delay
				// between 2 and 4 seconds.
				m_ActionTime = Time.time + Random.Range(m_AimParams.SeekTime / 2.0f, m_AimParams.SeekTime);
				m_Action = ActionState.Seek;
				break;
			case ActionState.Seek:
				if (Time.time > m_ActionTime)
				{
					Context.Subject.StandUp();
					MovementSystem.LockTarget = true;
					m_Action = ActionState.Attack;
				}
				break;
			case ActionState.Attack:
				
				// When the scheduled stop time passes, the timer is cleared and movement is
				// stopped; the next check schedules another stop only once the move reports
				// Finished. For example, Finished at t=10 with Random.value 0.4 gives a stop at
				// 14.
				if (m_NextStrafe != 0.0f && Time.time > m_NextStrafe)
				{
					//!!! Костыль!
					m_NextStrafe = 0.0f;
					MovementSystem.StopMoving(false);
				}
				
				if (this.MovementSystem.MoveState == MoveStateEnum.Finished && m_NextStrafe == 0.0f)
				{
					this.m_NextStrafe = Time.time + 2.0f + Random.value * 5.0f;
				}
				
				// When standing still, the drone picks a random ChangeCover link of its current
				// stay point, releases the old waypoint before taking the new one, and runs there.
				if (this.MovementSystem.MoveState == MoveStateEnum.Idle)
				{
					// ловим точку укрытия со стокольки ссылок
					WayPoint sourrceCover = Context.Subject.StayPoint;
					if (sourrceCover != null)
					{
						WayPoint[] arr = sourrceCover.Links(TraverseLinkType.ChangeCover);
						if (!arr.IsEmpty())
						{
							WayPoint newCover = arr[Random.Range(0, arr.Length)];
							Context.Subject.ReleaseWayPoint();
							Context.Subject.TakeWayPoint(newCover);
							MovementSystem.RunToPoint(newCover.Position, 0.5f);
						}
					}
				}
						
				// IDLE starts the weapon and FIRE shoots every tick; any other weapon state does
				// nothing here.
				switch(Context.Subject.WeaponController.WeaponState)
				{
					case WeaponStateEnum.IDLE:
						Context.Subject.WeaponController.StartFire();
						break;
					case WeaponStateEnum.FIRE:
						WeaponController wc = Context.Subject.WeaponController;
						Transform fireTransform;
						if (wc.CurrentWeapon!=null)
						{
							fireTransform = Context.Subject.WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform;
							m_LockedRay = new Ray(fireTransform.position, TargetBonePos(false) - fireTransform.position);
							Context.Subject.WeaponController.Fire(m_LockedRay);
							Context.Subject.AnimationController.Fire();
						}
						
						// A skinned weapon fires only when both the hover system and that weapon's
						// own target system report the target as aimed.
						if (MovementSystem.IsTargetAimed)
							for (int i = 0; i < wc.SkinnedWeapons.Length; ++i)
							{
								if (wc.SkinnedWeapons[i].TargetSystem.IsTargetAimed())
								{
									wc.ManualFireFromSkinnedWeapon(i, TargetBonePos(false));
								}
							}
						break;
				}
				break;
				
		}
		return AIOpStatus.InWork;		
	}
}
