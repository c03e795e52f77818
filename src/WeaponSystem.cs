/*
 * Drives a weapon mounted on a character host: it either aims and fires on its own at a locked
 * target or is steered by the player under manual control. Awake finds the host and, unless
 * OnlyManualControl is set, hooks the host's spawn and death. OnAISpawn can spawn an operator from
 * the enemy pool, counts operators on the host and locks onto the player. FixedUpdate turns the X
 * and Y joints toward the target's chest and fires when a throttled raycast finds nothing in the
 * way; otherwise it asks the host AI for a new target. Health is either the weapon's own Hp,
 * drained through its hit boxes, or the host's, copied to the player's health display.
 */
using UnityEngine;
using System;
using System.Linq;
using PathologicalGames;

public class WeaponSystem : BaseWeaponSystem
{
	public Transform transform
	{
		get
		{
			// Caches base.transform on first read, so later reads return the stored reference.
			return m_Transform ?? (m_Transform = base.transform);
		}
	}
	public AICharacterController AutoOperatorPrefab;
	public bool OperatorRotateWithWeapon;
	public bool CanWorkWithoutOperator;
	public bool OnlyManualControl;
	[HideInInspector] public AICharacterController Operator { get; private set; }
	[HideInInspector] public BaseCharacterController Target { get; private set; }
	[HideInInspector] public bool TargetLocked { get; private set; }

	public void Awake()
	{
		// Host is the nearest BaseCharacterController on this object or a parent; m_VehicleHost
		// stays null unless the host's movement system is a VehicleMovementSystem.
		Host = GetComponentInParent<BaseCharacterController>();
		m_VehicleHost = Host ? Host.MovementSystem as VehicleMovementSystem : null;
		Operator = null;
		Target = null;
		TargetLocked = false;
		// Only-manual weapons skip these hooks, so OnAISpawn never gives them an operator or an
		// automatic target.
		if (Host != null && !OnlyManualControl)
		{
			Host.OnSpawn += OnAISpawn;
			Host.OnDeath += OnAIDeath;
		}
	}

	public override void Start()
    {
		base.Start();
		// Registers the operator prefab with the enemy pool only once, preloading PoolSize
		// instances, so that OnAISpawn can spawn from it.
		if (AutoOperatorPrefab)
		{
			SpawnPool SP = SpawnSequenceController.EnemyPool;
			if (!SP.prefabs.Values.Contains(AutoOperatorPrefab.transform))
			{
				var PrefPool = new PrefabPool(AutoOperatorPrefab.transform);
				PrefPool.limitInstances = false;
				PrefPool.limitAmount = AutoOperatorPrefab.PoolSize;
				PrefPool.preloadAmount = AutoOperatorPrefab.PoolSize;
				SP.CreatePrefabPool(PrefPool);
			}
		}
		// The weapon takes the host's relation group and characteristics; without a host this
		// method leaves both unchanged.
		if (Host != null)
		{
			WeaponController.SetRelationGroup(Host.Relations.Group);
			WeaponController.CharacteristicsController = Host.CharacteristicsController;
		}
       
		WeaponController.SetParentTransform(transform);

		WeaponScript weapon = WeaponController.CurrentWeapon.WeaponScript;
		// Joints set in the inspector win; otherwise the current weapon's own joints are used,
		// falling back to WeaponParent.
		if (XJoint == null)
		{
			XJoint = (weapon.XJoint == null ? WeaponController.WeaponParent : weapon.XJoint);
		}
		if (YJoint == null)
		{
			YJoint = (weapon.YJoint == null ? WeaponController.WeaponParent : weapon.YJoint);
		}
		m_HitBoxes = GetComponentsInChildren<HitBox>();
		// With Hp 0 no damage action is assigned here; otherwise each hit subtracts Damage, e.g.
		// Hp 100 hit for 40 three times reaches -20 and calls Death.
		if (Hp != 0)
		{
			foreach(HitBox hitBox in m_HitBoxes)
			{
				hitBox.GetDamageAction = (WeaponHitInfo hitInfo) =>
				{
					CurrentHp -= hitInfo.Damage;
					if (CurrentHp <= 0)
					{
						Death();
					}
					else
					{
						// While the player drives the weapon, its own health is shown as the
						// player's, with armor shown as 0 of 0.
						if (m_ManualControlled)
						{
							CharacterManager.Player.SetHealthAction(CurrentHp, Hp);
							CharacterManager.Player.SetArmorAction(0, 0);
						}
					}
				};
			}
		}
    }

	public override void AssumeManualControl(float FireFov = 0.8f)
	{
		base.AssumeManualControl(FireFov);
		// Hit boxes sit on the player hit-box layer during manual control; ReleaseManualControl
		// moves them back to the default layer.
		foreach (HitBox hb in m_HitBoxes)
		{
			hb.gameObject.layer = Layers.PlayerHitBoxObjectLayer;
		}
		MainCharacterController player = CharacterManager.Player;
		// Only-manual weapons with a host show the host's health and follow its damage through
		// PropagadeHostDamage; others show their own Hp and no armor.
		if (OnlyManualControl && Host != null)
		{
			CharacteristicsController hostChar = Host.CharacteristicsController;
			hostChar.OnReceiveDamage.Subscribe(PropagadeHostDamage);
			player.SetHealthAction(hostChar.CurrentHp, hostChar.GetMaxHp());
			player.SetArmorAction(hostChar.CurrentArmor, hostChar.GetMaxArmor());
		}
		else
		{
			player.SetHealthAction(CurrentHp, Hp);
			player.SetArmorAction(0, 0);
		}
		if (OnlyManualControl)
		{
			// Each enemy is cast to AICharacterController and runs FindTarget again after the
			// player takes over an only-manual weapon.
			foreach (BaseCharacterController current in CharacterManager.Enemies)
			{
				AICharacterController others = (current as AICharacterController);
				others.FindTarget();
			}
		}
	}
	
	public override void GetHeal(int heal)
	{
		// Without a host, healing is clamped to 0..Hp, e.g. CurrentHp 90 plus 30 with Hp 100 gives
		// 100; with a host, the host heals instead.
		if (Host == null)
		{
			CurrentHp = Mathf.Clamp(CurrentHp + heal, 0, Hp);
		}
		else
		{
			Host.CharacteristicsController.GetHeal(heal);
		}
		// The display is refreshed only when the player is attached to this weapon.
		if (CharacterManager.Player && CharacterManager.Player.AttachedWeaponSystem == this)
		{
			CharacterManager.Player.SetHealthAction(GetCurrentHealth(), GetMaxHealth());
			CharacterManager.Player.SetArmorAction(GetCurrentArmor(), GetMaxArmor());
		}
	}

	public override void ReleaseManualControl()
	{
		base.ReleaseManualControl();
		// Undoes the subscription made in AssumeManualControl, so host damage stops updating the
		// player display.
		if (OnlyManualControl && Host != null)
		{
			Host.CharacteristicsController.OnReceiveDamage.Unsubscribe(PropagadeHostDamage);
		}
		foreach (HitBox hb in m_HitBoxes)
		{
			hb.gameObject.layer = Layers.DefaultObjectLayer;
		}
	}

	public void PropagadeHostDamage(GameEvents.EventInfo e)
	{
		CharacteristicsController c = Host.CharacteristicsController;
		CharacterManager.Player.SetHealthAction(c.CurrentHp, c.GetMaxHp());
		CharacterManager.Player.SetArmorAction(c.CurrentArmor, c.GetMaxArmor());
		// On host death the camera holder is created once; a non-null m_CamShotObject blocks any
		// repeat.
		if (c.CurrentHp <= 0 && m_CamShotObject == null)
		{
			m_CamShotObject = new GameObject("one shot cam holder");
			Ray CamRay = m_CamController.GetCameraRay();
			// The holder is one unit above the ray origin and pulled back by twice the ray's
			// horizontal direction, e.g. direction (0.5, 0, 0.8) gives an offset of (-1, +1,
			// -1.6).
			m_CamShotObject.transform.position = CamRay.origin - new Vector3(2*CamRay.direction.x, -1, 2*CamRay.direction.z);
			m_CamController.MoveTo(m_CamShotObject.transform, 1.0f);
			m_CamController.LookTo(Host.transform, Vector3.zero, 1.0f, true);
		}
	}

	public override void AssumePlayerDamage(GameEvents.EventInfo e)
	{
		// Only-manual weapons take this path no further; their display is updated by
		// PropagadeHostDamage instead.
		if (OnlyManualControl)
		{
			return;
		}
		base.AssumePlayerDamage(e);
	}

	public override void Death()
	{
		base.Death();
		// Deactivates the hit box objects so they stop taking hits after death.
		foreach (HitBox hb in m_HitBoxes)
		{
			hb.gameObject.SetActive(false);
		}
	}

	public override bool ManualFire()
	{
		bool FireState = false;
		// A dead host blocks firing for only-manual weapons, and the method returns false.
		if (Host != null && OnlyManualControl && Host.CharacteristicsController.CurrentHp <= 0)
		{
			return FireState;
		}
		// The FIRE check is separate, so a state set to FIRE by StartFire can shoot in the same
		// call.
		if (this.WeaponHeatSystem == null || !this.WeaponHeatSystem.IsOverheated)
		{
			if (WeaponController.WeaponState == WeaponStateEnum.IDLE)
			{
				WeaponController.StartFire();
			}
			if (WeaponController.WeaponState == WeaponStateEnum.FIRE)
			{
				Transform tMuzzleFlash = WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform;
				// If the Y joint's yaw is within 1 degree of m_LookAngles, the shot aims at
				// m_LookPoint; otherwise it goes straight out of the muzzle. Yaws of 359 and 1
				// differ by 358 here, so the muzzle direction is used.
				if (Mathf.Abs(YJoint.rotation.eulerAngles.y - m_LookAngles.y) < 1)
				{
					FireState = WeaponController.Fire(new Ray(tMuzzleFlash.position, m_LookPoint - tMuzzleFlash.position), false);
				}
				else
				{
					FireState = WeaponController.Fire(new Ray(tMuzzleFlash.position, tMuzzleFlash.forward), false);
				}
				if (this.WeaponHeatSystem != null)
				{
					this.WeaponHeatSystem.ShotFired();
				}
			}
		}
		return FireState;
	}

	public override void ManualReload()
	{
		if (Host != null && OnlyManualControl && Host.CharacteristicsController.CurrentHp <= 0)
		{
			return;
		}
		base.ManualReload();
	}

	public void LockTarget(BaseCharacterController target, bool permanent = false)
	{
		// The permanent flag is stored even for a null target; a null target only clears
		// TargetLocked and keeps the old Target reference.
		m_PermanentTargetLock = permanent;

		if (target == null)
		{
			TargetLocked = false;
			return;
		}
		// Locking needs an operator or CanWorkWithoutOperator; otherwise the request leaves the
		// weapon unlocked.
		if (Operator || CanWorkWithoutOperator)
		{
			Target = target;
			TargetLocked = true;
		}
		else
		{
			TargetLocked = false;
		}
	}
	
	public override void Update()
	{
		WeaponController.Update();
		if (m_ManualControlled)
		{
			if (CharacterManager.Player != null)
			{
				CharacterManager.Player.AnimationController.SetStandState(true);
			}
		}
		// Pins the operator to OperatorDock, turning it with the Y joint or with the weapon's own
		// rotation.
		if (Operator)
		{
			Operator.transform.position = OperatorDock.position;
			Operator.transform.rotation = (OperatorRotateWithWeapon) ? YJoint.rotation : transform.rotation;
		}
	}
	
	protected override Vector3 GetAimingPoint()
	{
		return WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform.position;
	}
    
	public override void FixedUpdate()
	{
		base.FixedUpdate();
		// Automatic aiming runs only while locked and not overheated; a lock always comes with a
		// non-null Target from LockTarget.
		if (TargetLocked)
		{
			if (this.WeaponHeatSystem == null || !this.WeaponHeatSystem.IsOverheated)
			{
				Vector3 angles = Quaternion.FromToRotation(Vector3.forward, Target.ChestBone.position - transform.position).eulerAngles;
				// A shared joint takes pitch and yaw together; separate joints take one angle
				// each, at their own speed.
				if (XJoint == YJoint)
				{
					RotateJoint(XJoint, false, angles.x, angles.y, 0, XRotationSpeed);
				}
				else
				{
					RotateJoint(XJoint, m_XJointIsLocal, angles.x, 0, 0, XRotationSpeed);
					RotateJoint(YJoint, m_YJointIsLocal, 0, angles.y, 0, YRotationSpeed);
				}
				// A vehicle host can forbid firing while moving, and then neither firing nor
				// retargeting happens.
				bool fireableByVehicle = (m_VehicleHost == null || m_VehicleHost.FireOnMoveAllowed);
				if (fireableByVehicle)
				{
					if (CheckFirePosition())
					{
						// IDLE only starts fire in this step; shots come on later steps while in
						// FIRE, and other states such as RELOAD wait.
						switch (WeaponController.WeaponState)
						{
							case WeaponStateEnum.IDLE:
								WeaponController.StartFire();
								break;
							case WeaponStateEnum.FIRE:
								Transform tMuzzleFlash = WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform;
								WeaponController.Fire(new Ray(tMuzzleFlash.position, Target.ChestBone.position - tMuzzleFlash.position), false);
								if (this.WeaponHeatSystem != null)
								{
									this.WeaponHeatSystem.ShotFired();
								}
								break;
							default:
								break;
						}
					}
					else
					{
						// With line of sight blocked, a lock that is not permanent asks the host,
						// as AICharacterController, to FindTarget and locks onto the result.
						if (!m_PermanentTargetLock)
						{
							AICharacterController myhost = Host as AICharacterController;
							if (myhost.FindTarget())
							{
								LockTarget(myhost.Target);
							}
						}
					}
				}
			}
		}
	}

	private bool CheckFirePosition()
	{
		Vector3 LOSSource = transform.position;
		LOSSource.y = WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform.position.y;
		// Rechecks only after 0.5 s and when the target top or the source moved more than 0.1
		// (0.01 squared); otherwise the cached result is returned.
		bool newPosition = (Time.time > m_NextCheckTime) && (((m_LastCheckTargetTop - Target.TopPos).sqrMagnitude > 0.01f) || ((m_LastCheckPos - LOSSource).sqrMagnitude > 0.01f));
		if (!newPosition)
		{
			return m_LastCheckResult;
		}

		m_NextCheckTime = Time.time + 0.5f;
		m_LastCheckPos = LOSSource;
		m_LastCheckTargetTop = Target.TopPos;
		// The y of -0.2 shifts both the ray start and its end down by 0.2.
		Vector3 aLittleLower = new Vector3(0, -0.2f, 0);
		Vector3 FromAimToTargetDir = m_LastCheckTargetTop - LOSSource + aLittleLower;
		float TargetDistance = FromAimToTargetDir.magnitude;
		Ray LOSRay = new Ray(LOSSource + aLittleLower, FromAimToTargetDir);
		RaycastHit hitAim;
		// Hit boxes are masked out, so only other layers on the bullet mask can block.
		int PhysicLayers = WeaponController.BulletLayerMask & ~Layers.HitBoxLayerMask;
		// The ray stops 4 units short of the target, with a minimum of 0.1: a target 10 away is
		// checked to 6, so blockers in the last 4 units are ignored.
		if (Physics.Raycast(LOSRay, out hitAim, Mathf.Max(0.1f, TargetDistance - 4.0f), PhysicLayers))
		{
			m_LastCheckResult = false;
			return m_LastCheckResult;
		}
		m_LastCheckResult = true;
		return m_LastCheckResult;
	}

	private void OnAIDeath(GameEvents.EventInfo e)
	{
		// Host death drops the lock, damages the operator by its max HP, undoes the operator-less
		// count and deactivates the weapon.
		LockTarget(null);
		if (Operator)
		{
			Operator.CharacteristicsController.GetDamage(Operator.CharacteristicsController.GetMaxHp());
			Operator = null;
		}
		if (CanWorkWithoutOperator)
		{
			Host.OperatorsCount--;
		}
		gameObject.SetActive(false);
	}

	private void OnAISpawn(GameEvents.EventInfo e)
	{
		this.WeaponController.Reset();
		if (AutoOperatorPrefab)
		{
			// Spawns from the shared enemy pool at OperatorDock; a null result logs an error and
			// returns, which also skips the CanWorkWithoutOperator step below.
			Transform oper = SpawnSequenceController.EnemyPool.Spawn(AutoOperatorPrefab.transform, OperatorDock.position, OperatorDock.rotation);
			if (oper == null)
			{
				Debug.LogError("WeaponSystem.OnSpawn> cannot spawn enemy, there is no free slot");
				return;
			}

			Operator = oper.GetComponent<AICharacterController>();
			Operator.WeaponSystemOperator = true;
			Operator.SetPhysic(false);
			// Each operator adds one to Host.OperatorsCount, and its OnDeath handler subtracts it
			// again.
			Host.OperatorsCount++;
			AIFactory.GiveBrainsTo(Operator);
			GameEvents.EnemySpawn(new GameEvents.EnemyInfo(Operator));

			LockTarget(CharacterManager.Player);
			// This one-call battle handler clears Operator and drops the lock unless the weapon
			// can work alone.
			Operator.OnDeath.Subscribe(GameEventFlag.BattleOneCall, delegate(GameEvents.EventInfo evt)
			{
				Host.OperatorsCount--;
				Operator = null;
				if (!CanWorkWithoutOperator)
				{
					LockTarget(null);
				}
			});
		}
		// An operator-less weapon counts itself as one operator and locks onto the player; with an
		// auto operator as well, the count rises by two.
		if (CanWorkWithoutOperator)
		{
			Host.OperatorsCount++;
			LockTarget(CharacterManager.Player);
		}
	}

	private void OnDrawGizmos()
	{
		if (WeaponController.WeaponParent != null)
		{
			Transform tAimTarget = WeaponController.WeaponParent;
			Gizmos.DrawWireSphere(tAimTarget.position, 0.1f);
			DebugExtension.DrawArrow(tAimTarget.position, tAimTarget.forward, Color.blue);
		}
	}
	
	private Transform m_Transform;
	private HitBox[] m_HitBoxes;
	private VehicleMovementSystem m_VehicleHost;
	
	private GameObject m_CamShotObject;

	/// <summary>
	/// Set by LockTarget; a permanent lock never retargets when the line-of-sight check fails.
	/// </summary>
	private bool m_PermanentTargetLock;
	private float m_NextCheckTime;
	/// <summary>
	/// Starts true, so firing is allowed when a check is skipped before any raycast has run.
	/// </summary>
	private bool m_LastCheckResult = true;
	private Vector3 m_LastCheckPos = Vector3.zero;
	private Vector3 m_LastCheckTargetTop = Vector3.zero;
}
