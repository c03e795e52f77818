/*
 * Runs a jet unit's attack as a per-tick state machine that works like the drone variant, with a
 * waypoint flight added and fire routed only through skinned weapons. The constructor that takes a
 * waypoint queues one FollowToPoint request, which Initialize sends and then clears. While the jet
 * follows a path and firing on the move is not allowed, Invoke holds back: it drops Attack to
 * Idle, releases every skinned weapon's target and returns InWork before IShouldGo is checked.
 * Seek turns the jet toward the target in XZ and locks every skinned weapon on the target's chest
 * bone. Attack then fires each aimed skinned weapon once the look point is reached.
 */
using UnityEngine;
using ArrayExtension;

/// <summary>
/// Класс описывает операцию атаки цели / целей
/// реактивным юнитом
/// </summary>
public class AIOpAttackJet : IAIOperation
{
	private AimParams m_AimParams;
	private JetMovementSystem MovementSystem;
	/// <summary>
	/// Initialize does not set this field, so it starts at the enum default Idle; the first tick
	/// with a target crouches at once instead of searching.
	/// </summary>
	private ActionState m_Action;
	private float m_ActionTime;
	/// <summary>
	/// Zero means no stop is scheduled; otherwise it is the time at which the current cover move is
	/// stopped.
	/// </summary>
	private float m_NextStrafe;	
	
	private WayPoint m_Dest;
	private bool		m_SendMoveRequest;
	private bool		m_ToTheEnd;	
	

	
	/// <summary>
	/// Sends no movement request, so Initialize only caches the subsystems.
	/// </summary>
	public AIOpAttackJet()
	{
		m_SendMoveRequest = false;
	}
	
	
	/// <summary>
	/// Stores the destination for a single FollowToPoint call in Initialize; toTheEnd is passed
	/// through unchanged.
	/// </summary>
	public AIOpAttackJet(WayPoint dest, bool toTheEnd = true)
	{
		m_Dest = dest;
		m_ToTheEnd = toTheEnd;
		m_SendMoveRequest = true;
	}
	
	
	private enum ActionState
	{
		Idle,
		Seek,
		Attack,
		FindTarget,
	}

	public override void Initialize() 
	{
		MovementSystem = Context.Subject.MovementSystem as JetMovementSystem; 	
		m_AimParams = Context.Subject.AimParameters;
		
		if (m_SendMoveRequest)
		{
			MovementSystem.FollowToPoint(m_Dest, m_ToTheEnd);
			// Cleared after sending, so a later Initialize does not send the request again.
			m_SendMoveRequest = false;
		}

	}

	public override AIOpStatus Invoke() 
	{
		if (m_Action != ActionState.Attack && Context.Subject.WeaponController.WeaponState == WeaponStateEnum.FIRE)
		{
			Context.Subject.WeaponController.StopFire();
		}
		
		// While the jet flies a path without fire-on-move, it stays InWork and IShouldGo is not
		// checked. Aborting Attack also unlocks the skinned weapons, so the next Seek relocks them
		// on the chest bone.
		if (this.MovementSystem.IsPathFollowing && !this.MovementSystem.FireOnMoveAllowed)
		{
			if (m_Action == ActionState.Attack)
			{
				m_Action = ActionState.Idle;
				WeaponController wc = Context.Subject.WeaponController;
				for (int i = 0; i < wc.SkinnedWeapons.Length; ++i)
				{
					wc.SkinnedWeapons[i].TargetSystem.ReleaseTarget(false);
				}
			}
			
			return AIOpStatus.InWork;
		}
		
		
		if (Context.Subject.RuntimeStates.IShouldGo)
		{
			return AIOpStatus.Succeded;
		}
		
		// A missing target overrides any state and restarts the search.
		if (Target == null)
		{
			m_Action = ActionState.FindTarget;
		} 
		
		switch(m_Action)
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
						m_ActionTime = Time.time + m_AimParams.FindTargetNextTryTime;
					}
				}
				break;
			case ActionState.Idle:
				Context.Subject.SitDown();
				// The delay is random between half and full SeekTime; for example, SeekTime 3
				// gives 1.5 to 3 seconds.
				m_ActionTime = Time.time + Random.Range(m_AimParams.SeekTime / 2.0f, m_AimParams.SeekTime);
				m_Action = ActionState.Seek;
				break;
			case ActionState.Seek:
				if (Time.time > m_ActionTime)
				{
					Context.Subject.StandUp();
					// Turns toward the XZ of the subject's TargetBonePos(false) before the skinned
					// weapons are locked on the chest bone.
					this.MovementSystem.LookToXZ(this.TargetBone().x,this.TargetBone().z	,false);
					m_Action = ActionState.Attack;
					WeaponController wc = Context.Subject.WeaponController;
					for (int i = 0; i < wc.SkinnedWeapons.Length; ++i)
					{
						wc.SkinnedWeapons[i].TargetSystem.SetTarget(this.Target.ChestBone);
						wc.SkinnedWeapons[i].TargetSystem.LockTarget();
					}
				}
				break;
			case ActionState.Attack:
				
				// After a cover move finishes, the stop timer is set 2 to 7 seconds ahead; when it
				// expires, the timer is cleared and movement is stopped.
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
				
				// When idle, the jet moves to a random ChangeCover link of its stay point,
				// releasing the old waypoint before taking the new one.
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
						
				// IDLE starts the main weapon, but the FIRE branch fires no ray from it, only from
				// skinned weapons.
				switch(Context.Subject.WeaponController.WeaponState)
				{
					case WeaponStateEnum.IDLE:
						Context.Subject.WeaponController.StartFire();
						break;
					case WeaponStateEnum.FIRE:
						WeaponController wc = Context.Subject.WeaponController;
						
						// Skinned weapons fire only after the movement system reports the look
						// point reached and their own target system reports the target as aimed.
						if (MovementSystem.IsLookPointReached)
						{
							for (int i = 0; i < wc.SkinnedWeapons.Length; ++i)
							{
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
	/// <summary>
	/// Delegates to the subject's TargetBonePos with false.
	/// </summary>
	private Vector3 TargetBone()
	{
		return Context.Subject.TargetBonePos(false);
	}


}
