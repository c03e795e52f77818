using System;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using VoiceSystem;

/// <summary>
/// Base of every battle character: holds its controllers and drives them from the engine's frame
/// calls, takes damage from its hit boxes, dies once per life, holds waypoints and answers its pool.
/// </summary>
public class BaseCharacterController : MonoBehaviour
{
    public WeaponController WeaponController = new WeaponController();
    public AnimationController AnimationController = new AnimationController();
    public CharacteristicsController CharacteristicsController = new CharacteristicsController();
    public CharacterRelations Relations;
    public CharacterMovementSystemEnum MovementType;

    public float RunSpeed;
    public float RotationSpeed;
    public float TargetThreshold;
    public float BalancerLength;
    public float BalancerMass = 1f;
    public float BaseAnimSpeed = 1f;
    public int PoolSize;
    public Transform HeadBone;
    public Transform ChestBone;
    public GameObject Root;
    public Renderer[] Renderer;
    public CapsuleCollider Capsule;

    [NonSerialized]
    public ICharacterMovementSystem MovementSystem;
    [NonSerialized]
    public EffectOverTimeManager EffectsManager;
    [NonSerialized]
    public PlayerSlideMoveSystem PlayerSlideMoveSystem;
    [NonSerialized]
    public PlayerFreeMoveSystem PlayerFreeMoveSystem;
    [NonSerialized]
    public NetClient.Core.NetPlayer NetPlayer;
    [NonSerialized]
    public List<InventoryObject> Inventory = new List<InventoryObject>();
    [NonSerialized]
    public HitboxBody HitboxBody;
    [NonSerialized]
    public BaseCharacterController Target;

    [NonSerialized]
    public bool IsRemoteControlled;
    [NonSerialized]
    public bool StandCoverToken;
    [NonSerialized]
    public bool TransportCaptured;
    [NonSerialized]
    public bool WeaponSystemOperator;
    [NonSerialized]
    public bool SilentDeath;
    [NonSerialized]
    public bool HoldByStandCover;
    [NonSerialized]
    public int OperatorsCount;

    // Per-character events, kept out of GameEvents' list so a battle cleanup does not drop them.
    public GameEvent<GameEvents.EventInfo> OnDeath = new GameEvent<GameEvents.EventInfo>(false);
    public GameEvent<GameEvents.EventInfo> OnSpawn = new GameEvent<GameEvents.EventInfo>(false);
    public GameEvent<GameEvents.EventInfo> OnHealthChanged = new GameEvent<GameEvents.EventInfo>(false);

    public WayPoint StayPoint { get; set; }
    public CharacterStateEnum CharacterState { get; protected set; }
    public MoveStateEnum MoveState { get; set; }
    public SpawnPool OwnerPool { get; private set; }

    public Vector3 TopPos
    {
        get { return HeadBone != null ? HeadBone.position : transform.position; }
    }

    protected bool m_DeathReceived;
    protected Rigidbody[] m_Ragdoll;

    private HitBox[] m_HitBoxes;
    private CharacterVoice m_Voice;
    private WeaponHitInfo m_LastHit;
    private WayPoint m_TakenPoint;
    private readonly List<WayPoint> m_TokenPoints = new List<WayPoint>();
    private Collider[] m_IgnoredColliders;

    public virtual void Initialize()
    {
        AnimationController.Initialize(this);
        MovementSystem = ICharacterMovementSystem.GetMovementSystem(this);
        PlayerSlideMoveSystem = new PlayerSlideMoveSystem(this);
        m_Voice = GetComponent<CharacterVoice>();

        EffectsManager = GetComponent<EffectOverTimeManager>();
        if (EffectsManager)
        {
            EffectsManager.Initialize();
        }

        CharacteristicsController.GetDamageAction = GetDamageHandler;
        CharacteristicsController.GetHealAction = GetHealHandler;
        WeaponController.WeaponHideStartAction = AnimationController.SwitchWeapon;

        // Hit boxes of a destructible part are wired by that part, which passes the damage on.
        m_HitBoxes = Array.FindAll(GetComponentsInChildren<HitBox>(true), hitBox =>
            hitBox.GetComponentInParent<BaseCharacterController>() == this && hitBox.GetComponentInParent<DestructibleObjScript>() == null);
        foreach (var hitBox in m_HitBoxes)
        {
            hitBox.GetDamageAction = hitInfo => GetDamage(hitInfo.Damage, hitInfo);
        }
        HitboxBody = new HitboxBody(Array.FindAll(m_HitBoxes, hitBox => hitBox.gameObject != gameObject));

        var ragdoll = Array.FindAll(GetComponentsInChildren<Rigidbody>(true), body =>
            body.gameObject != gameObject && ((1 << body.gameObject.layer) & Layers.RagdollLayerMask) != 0);
        if (ragdoll.Length > 0)
        {
            m_Ragdoll = ragdoll;
            OnDeath += e => SetRagdoll(true);
        }
    }

    public virtual void Reset()
    {
        m_DeathReceived = false;
        m_LastHit = null;
        SilentDeath = false;
        HoldByStandCover = false;
        Target = null;
        CharacterState = CharacterStateEnum.DEF;

        ClearTokenPoints();
        if (EffectsManager)
        {
            EffectsManager.Initialize();
        }
        AnimationController.Reset();
        WeaponController.Reset();
        MovementSystem.Reset();
        SetRagdoll(false);
        SetHitBoxCollidersEnabled(true);
    }

    public virtual void Update()
    {
        AnimationController.Update();
        CharacteristicsController.Update();
        WeaponController.Update();
        MovementSystem.Update();
        HitboxBody.Update();
    }

    protected virtual void FixedUpdate()
    {
        MovementSystem.FixedUpdate();
        if (PlayerSlideMoveSystem)
        {
            PlayerSlideMoveSystem.FixedUpdate();
        }
        if (PlayerFreeMoveSystem)
        {
            PlayerFreeMoveSystem.FixedUpdate();
        }
    }

    private void OnAnimatorIK(int layerIndex)
    {
        AnimationController.OnAnimatorIK();
    }

    protected virtual void OnDrawGizmos()
    {
        if (MovementSystem != null && MovementSystem.HaveGizmoz)
        {
            MovementSystem.OnDrawGizmos();
        }
    }

    /// <summary>
    /// Pool message: each spawn from the pool starts a new life with fresh stats.
    /// </summary>
    private void OnSpawned(SpawnPool pool)
    {
        OwnerPool = pool;
        CharacteristicsController.Reset();
        Reset();
        OnSpawn.Invoke(GameEvents.ZeroInfo);
    }

    private void OnDespawned(SpawnPool pool)
    {
        ClearTokenPoints();
        ReleaseWayPoint();
    }

    public virtual void ChangeCharacterState(CharacterStateEnum newCharacterState)
    {
        CharacterState = newCharacterState;
    }

    public virtual Vector3 GetAimPoint()
    {
        return AnimationController.AimIk != null ? AnimationController.GetAimPosition() : transform.position + transform.forward * 10f;
    }

    public void GetDamage(int damage, WeaponHitInfo hitInfo)
    {
        // One hit reaches the character once, even when it strikes several of its hit boxes.
        if (hitInfo != null && hitInfo == m_LastHit)
        {
            return;
        }
        m_LastHit = hitInfo;
        CharacteristicsController.GetDamage(damage, hitInfo);
    }

    /// <summary>
    /// Runs after CharacteristicsController has applied the damage. Reports the hit, and on the
    /// first drop to zero hp counts the player's kill and raises OnDeath.
    /// </summary>
    protected virtual void GetDamageHandler(int damage, WeaponHitInfo hitInfo)
    {
        var group = Relations != null ? Relations.Group : CharacterGroup.None;
        var byPlayer = hitInfo != null && (hitInfo.DamagerGroup == CharacterGroup.Player || (hitInfo.Initiator != null && hitInfo.Initiator == CharacterManager.Player));

        OnHealthChanged.Invoke(GameEvents.ZeroInfo);
        if (hitInfo != null)
        {
            if (byPlayer && group != CharacterGroup.Player && damage > 0)
            {
                BattleController.LevelStats.InflictedDamage += damage;
            }
            GameEvents.HitObject(new GameEvents.DamageInfo(damage, gameObject, group, hitInfo.DamagerGroup, hitInfo.SrcPoint,
                hitInfo.BodyPart, hitInfo.DestPoint, hitInfo.DamageType, hitInfo.Initiator));
        }

        if (m_DeathReceived || CharacteristicsController.CurrentHp > 0)
        {
            return;
        }
        m_DeathReceived = true;

        if (byPlayer && group == CharacterGroup.Enemy)
        {
            var stats = BattleController.LevelStats;
            stats.EnemyKills++;
            if (hitInfo.BodyPart == BodyPart.HEAD)
            {
                stats.HeadShootKills++;
            }
            stats.WeaponTypeKilled[(int)hitInfo.WeaponType]++;
            // The player's combo was already advanced by the hit event above; index 0 is a kill
            // without combo.
            if (CharacterManager.Player != null)
            {
                var combo = CharacterManager.Player.CharacteristicsController.CurrentCombo;
                stats.KillsWithCombo[Mathf.Clamp(combo - 1, 0, stats.KillsWithCombo.Length - 1)]++;
            }
        }

        OnDeath.Invoke(GameEvents.ZeroInfo);
    }

    protected virtual void GetHealHandler(int heal)
    {
        OnHealthChanged.Invoke(GameEvents.ZeroInfo);
    }

    public void SetInvariable(InvuriableStateType state)
    {
        CharacteristicsController.SetInvuriable(state);
    }

    public void Aim()
    {
        AnimationController.SetStandState(true);
        AnimationController.ReleaseIK();
    }

    /// <summary>
    /// Takes the stay point's cover: crouched, or standing at a stand-only point.
    /// </summary>
    public void Cover()
    {
        AnimationController.SetStandState(StayPoint != null && StayPoint.IsOnlyStand);
        AnimationController.ToCover(StayPoint != null ? StayPoint.CoverType : CoverType.NoCover);
    }

    public Vector3 GetCoverLookPoint()
    {
        var from = StayPoint != null ? StayPoint.transform : transform;
        return from.position + from.forward * 10f;
    }

    public void Say(Phrases phrase)
    {
        if (m_Voice)
        {
            m_Voice.Say(phrase);
        }
    }

    public void DisableHitBoxes()
    {
        SetHitBoxCollidersEnabled(false);
    }

    private void SetHitBoxCollidersEnabled(bool value)
    {
        foreach (var hitBox in m_HitBoxes)
        {
            var hitCollider = hitBox.GetComponent<Collider>();
            if (hitCollider)
            {
                hitCollider.enabled = value;
            }
        }
    }

    /// <summary>
    /// Without physics the body is left to animations: no capsule and no gravity of the rigidbody.
    /// </summary>
    public void SetPhysic(bool value)
    {
        if (Capsule)
        {
            Capsule.enabled = value;
        }
        var body = GetComponent<Rigidbody>();
        if (body)
        {
            body.useGravity = value;
        }
    }

    /// <summary>
    /// Switches the colliders that make the living body solid and targetable by the aim helper.
    /// </summary>
    public void SetCharacterControllerEnabled(bool value)
    {
        if (Capsule)
        {
            Capsule.enabled = value;
        }
        foreach (var aimHelper in GetComponentsInChildren<AimHelper>(true))
        {
            var aimCollider = aimHelper.GetComponent<Collider>();
            if (aimCollider)
            {
                aimCollider.enabled = value;
            }
        }
    }

    private void SetRagdoll(bool active)
    {
        if (m_Ragdoll == null)
        {
            return;
        }
        if (AnimationController.Animator)
        {
            AnimationController.Animator.enabled = !active;
        }
        var hit = CharacteristicsController.LastHitInfo;
        foreach (var body in m_Ragdoll)
        {
            body.isKinematic = !active;
            if (active && hit != null)
            {
                body.AddForce(hit.Direction.normalized * hit.ImpactForce, ForceMode.Impulse);
            }
        }
    }

    /// <summary>
    /// Occupies one slot of the point, which becomes the stay point; the point held before is freed.
    /// </summary>
    public void TakeWayPoint(WayPoint point)
    {
        ReleaseWayPoint();
        StayPoint = point;
        m_TakenPoint = point;
        if (point != null)
        {
            point.SlotsCount--;
        }
    }

    /// <summary>
    /// Frees the slot taken by TakeWayPoint; the stay point itself is kept.
    /// </summary>
    public void ReleaseWayPoint()
    {
        if (m_TakenPoint != null)
        {
            m_TakenPoint.SlotsCount++;
            m_TakenPoint = null;
        }
    }

    /// <summary>
    /// Takes a slot on each point of the unbranched line of links that starts at the given point,
    /// so other characters do not pick that line while this one runs it.
    /// </summary>
    public void LockWayPointsLine(WayPoint start)
    {
        var point = start;
        while (point != null && !m_TokenPoints.Contains(point))
        {
            point.SlotsCount--;
            m_TokenPoints.Add(point);
            var links = point.Links(TraverseLinkType.Link);
            point = links != null && links.Length == 1 ? links[0] : null;
        }
    }

    public void ClearTokenPoints()
    {
        foreach (var point in m_TokenPoints)
        {
            if (point != null)
            {
                point.SlotsCount++;
            }
        }
        m_TokenPoints.Clear();
    }

    /// <summary>
    /// Stops the capsule colliding with the solid colliders found around the point (its physic
    /// black list), and lets it collide again with those of the point before.
    /// </summary>
    public void TurnOffCollides(WayPoint point)
    {
        if (!Capsule)
        {
            return;
        }
        if (m_IgnoredColliders != null)
        {
            foreach (var other in m_IgnoredColliders)
            {
                if (other)
                {
                    Physics.IgnoreCollision(Capsule, other, false);
                }
            }
        }
        m_IgnoredColliders = point != null ? point.PhysicBlackList : null;
        if (m_IgnoredColliders != null)
        {
            foreach (var other in m_IgnoredColliders)
            {
                if (other)
                {
                    Physics.IgnoreCollision(Capsule, other, true);
                }
            }
        }
    }

    public void InvokeMoveEvent(WayPoint from, WayPoint to)
    {
        GameEvents.CharacterAction(new GameEvents.CharacterActionInfo(this, new GameEvents.CharacterActionInfo.MovementInfoDataType(from, to)));
    }

    public void InvokeHealthEvent(int health)
    {
        GameEvents.CharacterAction(new GameEvents.CharacterActionInfo(this, new GameEvents.CharacterActionInfo.HealthInfoDataType(health)));
    }

    // Called by the stand cover state behaviours: the character holds its place while it leans
    // out of a stand cover.
    public void CoverRootLock()
    {
        HoldByStandCover = true;
    }

    public void CoverRootRelease()
    {
        HoldByStandCover = false;
    }

    #region Animation events

    protected virtual void ThrowEvent()
    {
    }

    public void GetNewWeaponEvent()
    {
        WeaponController.GetNewWeaponHandler();
    }

    public void FireFromSkinnedWeaponEvent(int index)
    {
        WeaponController.INTERNAL_FireFromSkinnedWeapon(index);
    }

    /// <summary>
    /// A foot or the body touching the ground: plays the walk sound of the surface below.
    /// </summary>
    public void FootGroundHit(float volume)
    {
        RaycastHit hit;
        var tag = Physics.Raycast(new Ray(transform.position + Vector3.up * 0.5f, Vector3.down), out hit, 1f, Layers.GroundCastMask)
            ? hit.collider.gameObject.tag : string.Empty;
        SoundController.Play3DRandomSound(SoundController.Instance.DispatchGroundSounds(tag), transform.position, volume * SoundController.MasterFeetVolumeFactor);
    }

    #endregion
}
