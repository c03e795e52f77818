/*
 * Runs the main attack loop for a regular AI soldier as a state machine, advanced by one Invoke
 * call per tick. Initialize caches the movement, aim and runtime-state objects, sends any queued
 * FollowToPoint, starts in FindNewTarget and clears panic. The usual cycle is FindNewTarget, then
 * Idle (crouch and wait), then Seek. Seek either prepares a heavy weapon through WaitTime and
 * UseHeavyWeapon, or stands, locks the aim and enters Aim. Aim leads to Attack, which fires a
 * burst and then goes to OffHand or Reload, both of which lead back to Idle or FindNewTarget.
 * WaitTime is a generic delay that jumps to m_AfterWaitAction. The operation ends with Succeded or
 * Failed after writing ChangePositionType, so the caller knows which kind of move to make.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using ArrayExtension;

/// <summary>
/// Операция атаки основной цели
/// </summary>
public class AIOpAttackRegular : IAIOperation
{
	#region Настройки

	/// <summary>
	/// Время восстановления атаки из тяжелого оружия + кулдаун
	/// </summary>
	private const float HEAVY_WEAPON_COOLDOWN = 12.0f;
	
	/// <summary>
	/// Порог расчета потери цели
	/// </summary>
	private const float OFFSET_TARGET_LOST_SQR = 0.1f;
	
	/// <summary>
	/// Время убирания от укрытия
	/// </summary>
	private const float OFFHAND_TIME = 0.2f;
	
	#endregion
	
	#region Поля и конструкторы

	/// <summary>
	/// На деле - основная система управления движением AI.
	/// </summary>
	public ICharacterMovementSystem MovementSystem;
	/// <summary>
	/// Основная система наведения на цель
	/// </summary>
	public AIAimController AimController;
	
	/// <summary>
	/// Текущий профиль наведения AI 
	/// </summary>
	private AimParams 					m_AimParams;
	/// <summary>
	/// На деле - копия набора аттрибутов AI для актуализации
	/// </summary>
	private AIProbabilityVector 		m_AIProfile;
	/// <summary>
	/// Состояния AI из контроллера,
	/// служит для механизма команд из движения
	/// </summary>
	private AIRuntimeStates 			m_RuntimeStates;
	/// <summary>
	/// Выбранное тяжелое оружие
	/// </summary>
	private ItemEnum 	m_SelectedHeavyWeapon;
	
	/// <summary>
	/// Точка движения
	/// </summary>
	private WayPoint 	m_Dest;
	/// <summary>
	/// Нужно ли отправить запрос на перемещение?
	/// </summary>
	private bool		m_SendMoveRequest;
	/// <summary>
	/// Указатель на конец или начало
	/// </summary>
	private bool		m_ToTheEnd;	
	/// <summary>
	/// Флаг выстрела с фиксацией
	/// </summary>
	private bool 		m_SingleFixedShoot;
	
	/// <summary>
	/// Leaves m_SendMoveRequest false, so Initialize issues no FollowToPoint.
	/// </summary>
	public AIOpAttackRegular()
    {
		m_SendMoveRequest = false;
    }
	
	
	/// <summary>
	/// Queues one FollowToPoint to dest; Initialize sends it and clears the flag, so it is not sent
	/// twice.
	/// </summary>
	public AIOpAttackRegular(WayPoint dest, bool toTheEnd = true)
    {
		m_Dest = dest;
		m_ToTheEnd = toTheEnd;
		m_SendMoveRequest = true;
    }

	#endregion
	
	#region Состояния и переменные
	
	private ActionState 				m_Action;   //текущее состояние
	/// <summary>
	/// Состояние после ожидания
	/// </summary>
	private ActionState 				m_AfterWaitAction;
	/// <summary>
	/// Cache for CheckFirePosition: the last result and the shooter and target positions it was
	/// computed for. Starting at true means the first check always raycasts because the positions
	/// differ.
	/// </summary>
	private bool 		m_LastCheckResult = true;
	private Vector3 						m_LastCheckPos = Vector3.zero;
	private Vector3 		m_LastCheckTargetTop = Vector3.zero;
	/// <summary>
	/// Recomputed on every tick that gets past the movement guard in Invoke.
	/// </summary>
	private bool						m_TargetLost; // потеряно наведение с прить
	/// <summary>
	/// Инвалидация цели
	/// </summary>
	private bool						m_ChangePositionTargetNA;
	/// <summary>
	/// Divides the aim time on each target loss during Aim and is reset to 1 only in Initialize;
	/// for example, base 2 s with factor 3 gives 0.67 s.
	/// </summary>
	private int 		m_RetargetingFactor;
	/// <summary>
	/// Time.time at which the current burst ends.
	/// </summary>
	private float 					m_AttackTime;
	private float						m_ActionTime;	//время, после которого можно перейти на новое состояние
	/// <summary>
	/// Full length of the current aim, used to turn the remaining time into a progress value.
	/// </summary>
	private float					m_ActionTimeLength;
	/// <summary>
	/// Time.time before which CanUseHeavyWeapon refuses.
	/// </summary>
	private float						m_NextThrow; // время доступности использования тяжелого оружия

	/// <summary>
	/// Chosen by SelectBone and read by TargetBone, so SelectBone must run before the lock it is
	/// meant to affect.
	/// </summary>
	private bool m_IsHeadBoneTarget; // Чей кость использовать для таргетинга
	
	private enum ActionState
	{
		WaitTime,
		Idle,
		Seek,
		OffHand,
		Aim,
		Attack,
		UseHeavyWeapon,
		Reload,
		FindNewTarget,
	}
	
	#endregion
	
	public override void Initialize() 
	{
		MovementSystem = Context.Subject.MovementSystem; 
		if (m_SendMoveRequest)
		{
			MovementSystem.FollowToPoint(m_Dest, m_ToTheEnd);
			m_SendMoveRequest = false;
		}
		
		AimController = Context.Subject.AIAimController;
		m_Action = ActionState.FindNewTarget;
		m_AimParams = Context.Subject.AimParameters;
		m_AIProfile = Context.Subject.AIParams;
		m_RuntimeStates = Context.Subject.RuntimeStates;
		m_ActionTime = 0;
		m_NextThrow = 0;
		
		m_ChangePositionTargetNA = false;
		
		m_RuntimeStates.IsPanic = false;
		
		// Starts at 1 so the first aim uses the unscaled aim times.
		m_RetargetingFactor = 1;
	}

	public override AIOpStatus Invoke() 
	{
		if (m_Action != ActionState.Attack && Context.Subject.WeaponController.WeaponState == WeaponStateEnum.FIRE)
		{
			Context.Subject.WeaponController.StopFire();
		}
		
		// While following a path without fire-on-move, Aim or Attack is dropped to Idle and the
		// aim released. The return comes before the IShouldGo check, so the operation cannot
		// finish while moving.
		if (this.MovementSystem.IsPathFollowing && !this.MovementSystem.FireOnMoveAllowed)
		{
			if (m_Action == ActionState.Attack || m_Action == ActionState.Aim)
			{
				m_Action = ActionState.Idle;
				AimController.ReleaseTarget();
			}
			
			return AIOpStatus.InWork;
		}
		
		// The target counts as lost when it is null or when the aim point has drifted more than
		// about 0.316 units (square root of 0.1) from TargetBone; for example, a 0.4 drift gives
		// 0.16 > 0.1.
		m_TargetLost = Target == null 
			|| (AimController.DesiredTarget - TargetBone()).sqrMagnitude > OFFSET_TARGET_LOST_SQR;
		
		
		// While moving with a target, the body turns toward it; only when that branch is not taken
		// can IShouldGo release the aim and end the operation.
		if (MovementSystem.IsPathFollowing &&Target!=null)
		{
			MovementSystem.LookToXZ(TargetBone().x, TargetBone().z,false);
		}
		else if (m_RuntimeStates.IShouldGo)
		{
			this.AimController.ReleaseTarget();
			return AIOpStatus.Succeded;
		}

		switch(m_Action)
		{
			case ActionState.UseHeavyWeapon:
				if (Time.time > m_ActionTime)
				{
					if (m_SelectedHeavyWeapon == ItemEnum.GRENADE)
					{
						// The muzzle position is captured now, but the grenade leaves later in the
						// callback assigned to OnThrowEvent, which clears itself after it runs.
						Vector3 fireFrom = Context.Subject.WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform.position;
						Context.Subject.AnimationController.ThrowGrenade();
						Context.Subject.OnThrowEvent = () => {
							Vector3 grenadeTerminativePos;
							// Without a target stay point, the grenade is thrown along a ray
							// toward TargetBone and the landing point comes back from
							// ThrowGrenade.
							if (Target == null || Target.StayPoint == null)
							{
								grenadeTerminativePos = Context.Subject.WeaponController.ThrowGrenade(new Ray(fireFrom, TargetBone() - fireFrom));
							}
							else
							{
								// Otherwise it lands 1.5 units from the target's stay point on the
								// thrower's side; for example, stay point (0,0,0) and muzzle
								// (10,y,0) with equal heights give (1.5,0,0).
								grenadeTerminativePos = Target.StayPoint.Position + (fireFrom - Target.StayPoint.Position).normalized * 1.5f;
								Context.Subject.WeaponController.ThrowGrenade(grenadeTerminativePos);
							}

							Context.Subject.OnThrowEvent = null;
							// The hazard is registered at the landing point; CanUseHeavyWeapon
							// refuses while any hazard is registered.
							MainController.Instance.HazardWarningController.Add(3.2f, grenadeTerminativePos, 2.0f, HazardType.GRENADE);
						};
						
						m_AfterWaitAction = ActionState.Idle;
					}
					if (m_SelectedHeavyWeapon == ItemEnum.ROCKET_LAUNCHER)
					{
						// The rocket launcher is not fired here. It sets m_SingleFixedShoot and
						// returns to Seek. Because CanUseHeavyWeapon refuses while that flag is
						// set, Seek then takes the aiming branch with the hazard warning and the
						// beep.
						Context.Subject.WeaponController.SetRocketLauncherWeapon();
						m_AfterWaitAction = ActionState.Seek;
						m_SingleFixedShoot = true;
						AimController.LockTarget(TargetBone());

					}
					// Waits one second before m_AfterWaitAction and starts the 12-second
					// heavy-weapon cooldown.
					m_ActionTime = Time.time + 1.0f; // время перед следующим процессом
					m_Action = ActionState.WaitTime;
					m_NextThrow = Time.time + HEAVY_WEAPON_COOLDOWN; // Время восстановления атаки из тяжелого оружия
				}
				break;
				
				
			case ActionState.WaitTime:
				// если время действия прошло
				if (Time.time > m_ActionTime)
				{
					m_Action = m_AfterWaitAction;
				}
				break;
			
			case ActionState.FindNewTarget:
				if (Time.time > m_ActionTime)
				{
					// If the search fails, it is retried after FindTargetNextTryTime seconds.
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
				// In panic, the operation ends with a Fallback position change instead of
				// attacking.
				if (m_RuntimeStates.IsPanic)
				{
					m_RuntimeStates.ChangePositionType = TraverseLinkType.Fallback;
					return AIOpStatus.Succeded;
				}
				AttackSitDown();
				// Seek waits between half and full SeekTime; for example, SeekTime 4 gives 2 to 4
				// seconds.
				m_ActionTime = Time.time + Random.Range(m_AimParams.SeekTime / 2.0f, m_AimParams.SeekTime);
				m_Action = ActionState.Seek;
				break;
			
			case ActionState.Seek:
				if (Time.time > m_ActionTime)
				{
					if (CanUseHeavyWeapon())
					{
						AttackStandUp();
						
						// The aim is released before the throw; the target may be replaced by
						// ValidateTargetForHeavyWeapon during the OFFHAND_TIME wait.
						AimController.ReleaseTarget();
						
						m_ActionTime = Time.time + OFFHAND_TIME;// время перед следующим процессом
						m_Action = ActionState.WaitTime;
						m_AfterWaitAction = ActionState.UseHeavyWeapon;
						ValidateTargetForHeavyWeapon();
					}
					else
					{
						if (!this.MovementSystem.IsPathFollowing)
						{
							// стоим, только если в обычном укрытии или мы пытаемся стрелять из укрытия вбок по диагонали
							// не стоим, если в центральном укрытии, я затрею стрельбать точно по углу укрытия
							if (Context.Subject.StayPoint == null || Context.Subject.StayPoint.CoverType!=CoverType.CoverCenter || this.StandUpByAngle() || !this.CheckFirePosition())
							{
								// The soldier stands unless it is in a center cover, the target
								// lies within 45 degrees of the cover's forward direction and the
								// fire line is clear.
								Context.Subject.StandUp();
							}
						}
						SelectBone();
						AimController.LockTarget(TargetBone());
						// The rocket shot uses a fixed 2 to 3 second aim and warns with a hazard
						// at the aim point and a beep at the current aim target.
						if (m_SingleFixedShoot)
						{
							MainController.Instance.HazardWarningController.Add(3.2f, TargetBone(), 2.0f, HazardType.ROCKET_LAUNCHER);
							Goto_Aim(2.0f, 1.0f);
                            SoundController soundController = MainController.Instance.SoundController;
                            SoundController.Play3DSound(soundController.GrenadeBeep, this.AimController.CurrentTarget, OFFHAND_TIME, 0.0f);
                        }
						else
						{
							Goto_Aim(m_AimParams.AccurateAimBaseTime , m_AimParams.AccurateAimRandomTime);
						}
					}
				}
				break;
				
			case ActionState.OffHand:
				// Releases the aim if the cover is not usable, the target is lost or the cover
				// needs the aim released, and waits for the IK weight to reach zero before
				// changing state. When the cover is not usable, the operation fails with a
				// ChangeCover request. If none of those three holds, the state moves on at once.
				if (m_ChangePositionTargetNA || m_TargetLost || NeedAttackAimRelease())
				{
					this.AimController.ReleaseTarget();
					if (AimController.IsIKZero())
					{
						m_Action = m_TargetLost ? ActionState.FindNewTarget : ActionState.Idle;

						if (m_ChangePositionTargetNA)
						{
							m_RuntimeStates.ChangePositionType = TraverseLinkType.ChangeCover;
							return AIOpStatus.Failed;
						}
					}
				}
				else
				{
					m_Action = m_TargetLost ? ActionState.FindNewTarget : ActionState.Idle;
				}
				break;
			
			case ActionState.Aim:
				// если одиночная стрельба, то мы уже начали прицеливаться и бежим в исображенное место противника
				if (!m_SingleFixedShoot)
				{
					// в панике - не целимся
					if (m_RuntimeStates.IsPanic)
					{
						// In panic, a regular aim is abandoned through OffHand; a fixed rocket
						// shot skips this and clears panic instead.
						m_ActionTime = Time.time + OFFHAND_TIME;
						m_Action = ActionState.OffHand;
						return AIOpStatus.InWork;
					}
					
					// если цель потеряна
					if (m_TargetLost)
					{
						// Each loss makes the next aim shorter; with no target at all, the aim is
						// dropped through OffHand.
						++m_RetargetingFactor;
						if (Target == null)
						{
							m_ActionTime = Time.time + OFFHAND_TIME;
							m_Action = ActionState.OffHand;
							return AIOpStatus.InWork;
						}
						Goto_Aim(m_AimParams.AccurateAimBaseTime / m_RetargetingFactor, m_AimParams.AccurateAimRandomTime / m_RetargetingFactor);
						AimController.LockTarget(TargetBone());
						return AIOpStatus.InWork;
					}
				
					// The lock is refreshed every tick, so the aim follows a moving target.
					AimController.LockTarget(TargetBone());
				}
				else
				{
					// если мы хотим выстрел с фиксацией, то нам не могут помешать
					m_RuntimeStates.IsPanic = false;
				}
				
				// время процесса прицеливания
				float aimTimeProgress = Time.time > m_ActionTime ? 1.0f : 1.0f - (m_ActionTime - Time.time) / m_ActionTimeLength;
				
								// если совсем прицелились - атакуем
				if (aimTimeProgress >= 1.0f && Context.Subject.AnimationController.GetLookAtWeight() > 0.999f) //0.999 потому что float
				{
					// Attack starts only when aim progress reaches 1 and the look-at weight is
					// above 0.999. For example, a 2 s aim with 0.5 s left gives progress 0.75, so
					// the soldier keeps aiming.
					m_Action = ActionState.Attack;
					// The burst lasts BurstFireBaseTime plus up to BurstFireRandomTime seconds.
					m_AttackTime = Time.time + m_AimParams.BurstFireBaseTime + Random.value * m_AimParams.BurstFireRandomTime;
					// If the fire line is blocked while standing still, a standing soldier that
					// may change cover marks the cover as unusable, which leads OffHand to fail
					// with ChangeCover; otherwise it stands up to shoot over the obstacle.
					if (!this.MovementSystem.IsPathFollowing && !CheckFirePosition())
					{
						if (!Context.Subject.AnimationController.IsCrouch() && Context.Subject.RuntimeStates.CanChangeCover)
						{
							m_ActionTime = Time.time + OFFHAND_TIME;// время перед следующим процессом
							m_Action = ActionState.OffHand;
							m_ChangePositionTargetNA = true;
							return AIOpStatus.InWork;
						}
						else
						{
							this.AttackStandUp();
						}
					}
				}
				break;
			
			case ActionState.Attack:
				//Если мы командуем выстрел с фиксацией, то мы не залипнем из-за неудачного выстрела
				if (!m_SingleFixedShoot)
				{
				
					// A regular burst ends through OffHand when the target disappears or the aim
					// controller refuses to fire; a fixed shot is not interrupted this way.
					if (Target == null || !AimController.CanFire())
					{
						m_ActionTime = Time.time + OFFHAND_TIME;// время перед следующим процессом
						m_Action = ActionState.OffHand;
						return AIOpStatus.InWork;
					}
				}
				
				if (!this.MovementSystem.IsPathFollowing)
				{
					if (this.StandUpByAngle())
					{
						Context.Subject.StandUp();
					}
				}
				
				switch(Context.Subject.WeaponController.WeaponState)
				{
					case WeaponStateEnum.IDLE:
						Context.Subject.WeaponController.StartFire();
						break;
					case WeaponStateEnum.FIRE:	
						AimController.LockTarget(TargetBone());
                        Transform fireTransform = Context.Subject.WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform;
                        // The ray goes from the muzzle toward the aim controller's current target,
                        // and the fire animation plays only when Fire reports a shot.
                        bool firebulletCheck = Context.Subject.WeaponController.Fire(new Ray(fireTransform.position, AimController.CurrentTarget - fireTransform.position));
                        
						if (firebulletCheck)
						{
							Context.Subject.AnimationController.Fire();
                        }
						
						
						// After the single fixed shot, the soldier goes to Reload for the weapon's
						// full ReloadTime and crouches. Clearing the flag lets a later Seek
						// consider heavy weapons again.
						if (m_SingleFixedShoot && firebulletCheck)
						{
							m_Action = ActionState.Reload;
							m_ActionTimeLength = Mathf.Min(OFFHAND_TIME, Context.Subject.WeaponController.CurrentWeapon.WeaponInfoContainer.ReloadTime);
							m_ActionTime = Time.time + Context.Subject.WeaponController.CurrentWeapon.WeaponInfoContainer.ReloadTime;
							AttackSitDown();
							if (NeedAttackAimRelease())
							{
								AimController.ReleaseTarget();
							}
							m_SingleFixedShoot = false;

						} 
						// если время атаки прошло, перестаем атаковать
						if (Time.time > m_AttackTime)
						{
							// When the burst time has passed, the soldier leaves Attack through
							// OffHand, which releases or keeps the aim as the cover requires.
							m_ActionTime = Time.time + OFFHAND_TIME;// время перед следующим процессом
							m_Action = ActionState.OffHand;
						}
						break;
					case WeaponStateEnum.RELOAD:
						// When the weapon reloads by itself, the soldier crouches, plays the
						// reload animation and waits ReloadTime in Reload.
						m_Action = ActionState.Reload;
						m_ActionTimeLength = Mathf.Min(OFFHAND_TIME, Context.Subject.WeaponController.CurrentWeapon.WeaponInfoContainer.ReloadTime);
						m_ActionTime = Time.time + Context.Subject.WeaponController.CurrentWeapon.WeaponInfoContainer.ReloadTime;
						AttackSitDown();
						Context.Subject.AnimationController.Reloading();
						if (NeedAttackAimRelease())
						{
							AimController.ReleaseTarget();
						}
						break;
				}
				break;
			
			case ActionState.Reload:
				// This is the remaining fraction of the reload, and it becomes 0 once m_ActionTime
				// passes. Reload ends only when that is 0 and the weapon has left its RELOAD
				// state.
				float reloadTimeProgress = Time.time > m_ActionTime ? 0.0f : (m_ActionTime - Time.time) / Context.Subject.WeaponController.CurrentWeapon.WeaponInfoContainer.ReloadTime;
				if (reloadTimeProgress==0.0f && Context.Subject.WeaponController.WeaponState != WeaponStateEnum.RELOAD)
				{
					m_Action = m_TargetLost ? ActionState.FindNewTarget : ActionState.Idle;
					
					// After a reload, a soldier standing still on a stay point may change cover,
					// with a probability of ChangeCoverOnReload (0.3 means 30%). Values up to 0.01
					// never trigger it, and a ChangeCover link is required. It crouches and
					// succeeds so the caller performs the move.
					if (!this.MovementSystem.IsPathFollowing && m_AIProfile.ChangeCoverOnReload > 0.01f && Random.value < m_AIProfile.ChangeCoverOnReload && Context.Subject.StayPoint != null && Context.Subject.StayPoint.HaveTraverseFor(TraverseLinkType.ChangeCover))
					{
						// Move to Idle
						m_RuntimeStates.ChangePositionType = TraverseLinkType.ChangeCover;
						Context.Subject.SitDown();
						return AIOpStatus.Succeded;
					}
					
					// Otherwise it may run to an Attack link with a probability of
					// RunAttackOnReload, under the same conditions.
					if (!this.MovementSystem.IsPathFollowing && m_AIProfile.RunAttackOnReload > 0.01f && Random.value < m_AIProfile.RunAttackOnReload && Context.Subject.StayPoint != null && Context.Subject.StayPoint.HaveTraverseFor(TraverseLinkType.Attack))
					{
						// Move to Idle
						m_RuntimeStates.ChangePositionType = TraverseLinkType.Attack;
						Context.Subject.SitDown();
						return AIOpStatus.Succeded;
					}

				}
                break;
		}

		return AIOpStatus.InWork;
	}
	
	/// <summary>
	/// Acts only when the current target is an AI drone. It then retargets to the player if the
	/// player's group is an enemy. Otherwise it picks the first non-drone AI enemy in
	/// CharacterManager.Merged, and keeps the drone if there is none.
	/// </summary>
	private void ValidateTargetForHeavyWeapon()
	{
		AICharacterController aicc = Target as AICharacterController;
		if (aicc == null)
			return;
		
		if (Target != null && aicc.Specialization != AICharacterController.AISpecializationType.Drone)
			return;
		
		CharacterGroup[] enemies = Context.Subject.Relations.Enemies;
		
		if (enemies.Contains(CharacterManager.Player.Relations.Group))
		{
			Target = (BaseCharacterController)CharacterManager.Player;
			return;
		}
		
		foreach (var ch in CharacterManager.Merged)
		{
			if (!enemies.Contains(ch.Relations.Group))
				continue;
			
			aicc = ch as AICharacterController;
			if (aicc == null)
				continue;
			
			if (aicc.Specialization == AICharacterController.AISpecializationType.Drone)
				continue;
			
			Target = aicc;
			break;
		}
	}
	
	/// <summary>
	/// Определяет возможность AI использовать тяжелое оружие
	/// </summary>
	private bool CanUseHeavyWeapon()
	{
		// Checks run in order: cooldown and pending fixed shot, movement and camera override,
		// weapon choice, free hazard list, range, then chance. The grenade type is set even when a
		// later check refuses.
		if (Time.time < m_NextThrow || m_SingleFixedShoot) // если время кулдауна до следующего использования не кончилось
		{
			return false;
		}	
		
		if (this.MovementSystem.IsPathFollowing || CharacterManager.Player.CameraController.IsOverrided)
		{
			return false;
		}
		
		m_SelectedHeavyWeapon = ItemEnum.NONE;
		
		// выбираем гранату
		if (Context.Subject.WeaponController.GrenadeContainer.Count > 0)
		{
			List<WeaponController.GrenadeContainerItem> graList = Context.Subject.WeaponController.GrenadeContainer;
			// Picks a random entry of the grenade container; grenades take precedence over the
			// rocket launcher.
			WeaponController.GrenadeType selectedGranadeType = graList[Random.Range(0, graList.Count)].Type;
			
			Context.Subject.WeaponController.SetGrenadeType(selectedGranadeType);
			
			m_SelectedHeavyWeapon = ItemEnum.GRENADE;
		}
		// выбираем гранатомет
		else if (Context.Subject.WeaponController.RocketLauncherContainer != null)
		{
			m_SelectedHeavyWeapon = ItemEnum.ROCKET_LAUNCHER;
		}
		
		if (m_SelectedHeavyWeapon == ItemEnum.NONE)
		{
			return false;
		}
		
		if (!MainController.Instance.HazardWarningController.IsEmpty())
		{
			return false;
		}
		
		// цель должна быть в пределах дальности броска
		
		float sqrRadiusWarning = Context.Subject.WeaponController.ThrowDistance * Context.Subject.WeaponController.ThrowDistance;
		// Compares squared values; for example, ThrowDistance 10 allows up to 100, so a point 11
		// units away (121) is out of range.
		if (sqrRadiusWarning < (TargetBone() - Context.Subject.transform.position).sqrMagnitude)
			return false;
		
		// A forced use is consumed only after all earlier checks pass, and it skips the ToUseItem
		// roll.
		if (Context.Subject.RuntimeStates.IsForcedToUseItem)
		{
			Context.Subject.RuntimeStates.IsForcedToUseItem = false;
			return true;
		}
		
		return UnityEngine.Random.value < m_AIProfile.ToUseItem;		
	}
	
	/// <summary>
	/// Переход к модуляции атаки
	/// </summary>
	/// <param name="BaseTime">
	/// Base time.
	/// </param>
	/// <param name="RandomTime">
	/// Random time.
	/// </param>
	private void Goto_Aim(float BaseTime, float RandomTime)
	{
		// Sets the aim length and deadline; for example, BaseTime 1.5, RandomTime 1 and
		// Random.value 0.4 give 1.9 seconds.
		m_ActionTimeLength = BaseTime + Random.value * RandomTime;
		m_ActionTime = Time.time + m_ActionTimeLength;
		m_Action= ActionState.Aim;
	}
	
	/// <summary>
	/// Требуется ли аварийный подъем из-за неудобной позиции игрока
	/// </summary>
	private bool StandUpByAngle()
	{
		if (Context.Subject.StayPoint!=null && this.Target!=null)
		{
			Vector3 stayForVector = Context.Subject.StayPoint.transform.forward;
			Vector3 selfSrcPos = this.TargetBone() - Context.Subject.transform.position;
			// Returns true when the direction from the subject to TargetBone is more than 45
			// degrees off the stay point's forward direction; it is false without a stay point or
			// a target.
			float angle = Vector3.Angle(stayForVector, selfSrcPos);
			return angle > 45.0f;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Проверка позиции стрельбы
	/// </summary>
	/// <returns>true если позиция нормальная и преграды окладок не видим, false иначе</returns>
	private bool CheckFirePosition()
	{
		Vector3 selfSrcPos = Context.Subject.transform.position;
		selfSrcPos.y = Context.Subject.WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform.position.y;
		// A new raycast happens only when the shooter or the target top has moved more than 0.1
		// units; otherwise the cached result is returned.
		bool posChanged = (this.m_LastCheckTargetTop - this.TargetTopPos()).sqrMagnitude > 0.01f 
			|| (this.m_LastCheckPos - selfSrcPos).sqrMagnitude > 0.01f;	
		if (!posChanged)
		{
			return this.m_LastCheckResult;
		}
		m_LastCheckPos = selfSrcPos;
		m_LastCheckTargetTop = TargetTopPos();

		// The rays are lowered 0.2 units from muzzle height toward a point 0.2 below the target
		// top.
		Vector3 offset = new Vector3(0, -0.2f, 0);
		Vector3 selfChestPos = m_LastCheckTargetTop - selfSrcPos + offset;
		
		float distToTarget = selfChestPos.magnitude;

		Vector2 vf = new Vector2(selfChestPos.x, selfChestPos.z).normalized;
		// This is a sideways unit vector in XZ scaled by 0.1, so three parallel rays start at
		// -0.1, 0 and +0.1 across the line of fire.
		Vector3 vfOfset = new Vector3(-vf.y, 0, vf.x) * OFFSET_TARGET_LOST_SQR;
		Ray ray = new Ray(selfSrcPos + offset - vfOfset, selfChestPos);
		RaycastHit hitInfo;
		for (int i=0;i<3;++i)
		{
			int raycastLayerMask = Context.Subject.WeaponController.BulletLayerMask & ~Layers.HitBoxLayerMask;
			// Each ray stops 4 units short of the target, but is at least 0.1 long; for example,
			// 10 units away gives 6. Any hit on bullet layers other than hitboxes marks the
			// position as blocked.
			if (Physics.Raycast(ray, out hitInfo, Mathf.Max(OFFSET_TARGET_LOST_SQR, distToTarget - 4.0f), raycastLayerMask))
			{
				m_LastCheckResult = false;
				return m_LastCheckResult;
			}
			ray.origin += vfOfset;
		}

		m_LastCheckResult = true;
		return m_LastCheckResult;
	}
	
	/// <summary>
	/// Определяет какую кость стрелять  
	/// </summary>
	private void SelectBone()
	{
		// Ally soldiers aim at the head half of the time; every other group aims with
		// m_IsHeadBoneTarget false.
		m_IsHeadBoneTarget = Context.Subject.Relations.Group == CharacterGroup.Ally 
			? UnityEngine.Random.value > 0.5 
				: false;
	}
	
	/// <summary>
	/// Расчет положения выбранной кости
	/// </summary>
	private Vector3 TargetBone()
	{
		return Context.Subject.TargetBonePos(m_IsHeadBoneTarget);
	}
	
	#region Методы для действий юнита

	/// <summary>
	/// Вставание при атаке
	/// </summary>
	private void AttackStandUp()
	{
		// Posture changes are skipped while following a path, so movement keeps its own stance.
		if (!this.MovementSystem.IsPathFollowing)
		{
			Context.Subject.StandUp();
		}
		
	}
	
	// Присядание при атаке
	private void AttackSitDown()
	{
		if (!this.MovementSystem.IsPathFollowing)
		{
			Context.Subject.SitDown();
		}
	}
	
	// Проверка Необходимости перехода в смещенное состояние стрельбы при действии приседания и укрытия в обычном диагональном укрытии
	private bool NeedAttackAimRelease()
	{
		// Returns false when the subject cannot sit down. In a center cover, it returns true only
		// while not crouched; in any other cover, it always returns true.
		if (!Context.Subject.CanSitDown)
			return false;
		
		if (Context.Subject.CanSitDown && Context.Subject.StayPoint.CoverType == CoverType.CoverCenter)
		{
			return !Context.Subject.AnimationController.IsCrouch();
		}
		else
		{
			return true;
		}
	}
	
	#endregion
}
