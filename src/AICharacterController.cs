/*
 * Drives a computer-controlled combatant. Awake runs Initialize, which records the head and
 * bound-capsule heights, builds the aim controller and runtime states, sets health, armor, skills,
 * bullet mask and weapon callbacks, and hooks a death handler. Reset, which needs those objects
 * already built, restores physics, flags and registration. Each fixed step advances aiming, a
 * deferred sit-down command and the active strategy until death. Damage feeds panic rolls and
 * medic calls tuned by AIParams, and the death handler tears down effects, waypoints and
 * registration before a coroutine despawns the object five seconds later.
 */
using Gui;
using Gui.Panels;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ArrayExtension;

using UnityEngine;

public class AICharacterController : BaseCharacterController
{
    public enum AIBasicTypeEnum
    {
        StormTrooper,
        Sniper,
        Medic,
        Commander,
        Protector,
        Drone,
        Civil,
        Transport,
        Mercenary,
        JetTroop
    }

    /// <summary>
    /// Types whose IsHuman result is false; only human enemies play the hit-death sound when killed
    /// by a bullet.
    /// </summary>
    public static AIBasicTypeEnum[] NonHumanSpecs = new AIBasicTypeEnum[]
    {
        AIBasicTypeEnum.Drone,
        AIBasicTypeEnum.Transport,
    };

    public enum AISpecializationType
    {
        Assault,
        Grenadier,
        Sniper,
        Shotgunner,
        Medic,
        Commander,
        MachineGunner,
        Rocketeer,
        Flamethrower,
        Civilian,
        Engineer,
        Protector,
        Vehicle,
        Drone,
        Boss,
        Opponent,
    }

    /// <summary>
    /// Boss always picks the player in FindTarget and is bound to the boss health panel in
    /// Initialize.
    /// </summary>
    public AISpecializationType Specialization;

    /// <summary>
    /// When assigned, Reset hides it and makes the body kinematic; on death it is enabled and the
    /// body is thrown with physics.
    /// </summary>
    public GameObject AfterDieCollider;

    /// <summary>
    /// When assigned, death hides Root and spawns a decor explosion from this prefab, and Reset
    /// keeps the body kinematic while alive.
    /// </summary>
    public ParticleSystem DeathExplosionParticleSystem;

    public AudioClip DeathExplosionAudioClip;

    public SkillInfoContainer[] SkillTemplates;

    public AIBasicTypeEnum AIBasicType;

    public MercenaryType MercenaryType;

    [NonSerialized]
    public Rigidbody Rigbody;

    [NonSerialized]
    public CharacterSkill[] Skills;

    public AimParams AimParameters;

    public AIProbabilityVector AIParams;

    [NonSerialized]
    public AIAimController AIAimController;

    [NonSerialized]
    public AIRuntimeStates RuntimeStates;

    public CapsuleCollider BoundCapsule { get; private set; }

    /// <summary>
    /// Head height above the root captured in Initialize; Update divides the live height by it to
    /// scale the capsule. It stays 1 when no capsule is found, and Update then skips scaling.
    /// </summary>
    float m_ZeroHeadHeight = 1;

    float m_ZeroBoundCenter = 1;

    float m_ZeroBoundHeight = 1;

    public System.Action OnThrowEvent;

    public WayPoint AquiredSplitter { get; private set; }

    /// <summary>
    /// Its ActiveCount is decremented once when this character dies.
    /// </summary>
    [NonSerialized]
    public SpawnRule SpawnedBy;

    [NonSerialized]
    public bool CanSitDown;

    [NonSerialized]
    public AIStrategy ActiveAIStrategy;

    /// <summary>
    /// Set by the death handler so repeated OnDeath calls return early; it also stops the per-frame
    /// capsule scaling and FixedUpdate AI work. Reset clears it.
    /// </summary>
    bool m_GoingToDeath;

    /// <summary>
    /// Set by SitDown and consumed in FixedUpdate, which runs DoSitDown only once the look-at
    /// weight has faded or firing on the move is allowed.
    /// </summary>
    bool m_SitDownCommandReceived;

    public void Awake()
    {
        // Cleared first so it stays null unless Initialize finds an AimHelper with a
        // CapsuleCollider.
        BoundCapsule = null;
        Initialize();

        // Registers every material of every child renderer with the rage controller under this
        // character's relation group.
        MainController.Instance.BattleController.RageController
            .RegisterMaterials(Relations.Group, GetComponentsInChildren<Renderer>().SelectMany(renderer => renderer.materials).ToArray());
    }

    public override void Reset()
    {
        // AIAimController and RuntimeStates are created in Initialize, so Reset must run after it.
        AIAimController.Reset();
        RuntimeStates.Reset();

        base.Reset();

        // The rigidbody is looked up lazily and may be absent; every later use checks for null.
        if (Rigbody == null)
        {
            Rigbody = gameObject.GetComponent<Rigidbody>();
        }
        // The body is first made dynamic, then frozen again below when an after-death collider or
        // death explosion exists, so only characters with neither keep dynamic physics while
        // alive.
        if (Rigbody != null)
        {
            Rigbody.detectCollisions = true;
            Rigbody.isKinematic = false;
        }

        if (AfterDieCollider != null)
        {
            AfterDieCollider.SetActive(false);

            if (Rigbody != null)
            {
                Rigbody.detectCollisions = false;
                Rigbody.isKinematic = true;
            }
        }

        if (DeathExplosionParticleSystem != null)
        {
            if (Rigbody != null)
            {
                Rigbody.detectCollisions = false;
                Rigbody.isKinematic = true;
            }
        }

        // Paired with the Unregister call in the death handler.
        CharacterManager.Register(this);

        StayPoint = null;
        AquiredSplitter = null;
        CanSitDown = false;
        m_GoingToDeath = false;
        WeaponSystemOperator = false;

        SetCharacterControllerEnabled(true);

        WeaponController.SetRelationGroup(Relations.Group);
    }

    public override void Initialize()
    {
        if (HeadBone != null)
        {
            var bounds = GetComponentInChildren<AimHelper>();

            if (bounds)
            {
                BoundCapsule = bounds.GetComponent<CapsuleCollider>();

                if (BoundCapsule != null)
                {
                    // Baseline for Update's scaling, e.g. head 1.7 above the root, capsule center
                    // 0.9 and height 1.8.
                    m_ZeroHeadHeight = HeadBone.position.y - transform.position.y;
                    m_ZeroBoundCenter = BoundCapsule.center.y;
                    m_ZeroBoundHeight = BoundCapsule.height;
                }
            }
        }

        AIAimController = new AIAimController(this);
        RuntimeStates = new AIRuntimeStates(this);

        base.Initialize();

        // Health and armor come from the Armory, keyed by the mercenary type converted to a stats
        // owner type.
        CharacteristicsController.Initialize(this,
            Armory.Instance.GetHealth(MercenaryType.ConvertToStatsOwnerType()),
            Armory.Instance.GetArmor(MercenaryType.ConvertToStatsOwnerType()));

        // Skills stays null when there are no templates; FinishCastedEffects checks for that
        // before looping.
        if (SkillTemplates.IsNonEmpty())
        {
            Skills = new CharacterSkill[SkillTemplates.Length];
            for (int i = 0; i < Skills.Length; i++)
            {
                Skills[i] = SkillTemplates[i].Construct(this);
            }
        }

        // Groups other than Enemy and Ally keep whatever mask the WeaponController already had.
        switch (Relations.Group)
        {
            case CharacterGroup.Enemy:
                {
                    WeaponController.BulletLayerMask = Layers.AIEnemyTargetsMask;
                }
                break;

            case CharacterGroup.Ally:
                {
                    WeaponController.BulletLayerMask = Layers.AIAllyTargetsMask;
                }
                break;
        }

        // Weapon state changes feed ChangeWeaponStateHandler; the reload and ammo callbacks are
        // cleared, all before WeaponController.Initialize runs.
        WeaponController.ChangeWeaponStateAction = ChangeWeaponStateHandler;
        WeaponController.ReloadStartAction = null;
        WeaponController.SetAmmoAction = null;
        WeaponController.Initialize(this);

        var weapon = WeaponController.CurrentWeapon;
        
        if (weapon != null)
        {
            AnimationController.SetLeftHandIkTarget(weapon.WeaponScript.LeftHandIkTarget);
            weapon.WeaponScript.HideAimMuzzleFlash = false;
        }

        WeaponController.SetParentTransform(transform);

        WeaponController.CharacteristicsController = CharacteristicsController;

        // Order matters: visuals and physics first, then the flag, then teardown of effects,
        // registration, spawn count, waypoints and movement, the DEAD state and kill event, and
        // finally the despawn timer.
        OnDeath += e =>
        {
            if (m_GoingToDeath)
            {
                return;
            }
            if (IsHuman() && Relations.Group == CharacterGroup.Enemy)
            {
                var soundController = MainController.Instance.SoundController;
                if (CharacteristicsController.LastHitInfo != null &&
                    CharacteristicsController.LastHitInfo.DamageType == DamageType.BULLET)
                {
                    SoundController.Play3DRandomSound(soundController.HumanHitDie, transform.position, .25f);
                }
            }
            AnimationController.Death();

            // With neither a ragdoll nor an after-death collider, the body is frozen so the corpse
            // stops colliding.
            if (m_Ragdoll == null && AfterDieCollider == null)
            {
                if (Rigbody != null)
                {
                    Rigbody.detectCollisions = false;
                    Rigbody.isKinematic = true;
                }
            }
            if (MovementSystem is HoverMovementSystem)
            {
                ((HoverMovementSystem)MovementSystem).IsHoverProcessActive = false;
            }

            if (AfterDieCollider != null)
            {
                AfterDieCollider.SetActive(true);

                if (Rigbody != null)
                {
                    var mSys = (HoverMovementSystem)MovementSystem;
                    Rigbody.detectCollisions = true;
                    Rigbody.isKinematic = false;
                    Rigbody.velocity = mSys.Speed;
                    // Random horizontal offset: length 0.05 to 1 along x, turned 0 to 180 degrees
                    // about up. With offset (0.5, 0, 0) the force is (-50, 200, 0) applied half a
                    // unit to the side, which lifts and spins the body.
                    var offset = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 180f), Vector3.up) * new Vector3(UnityEngine.Random.Range(0.05f, 1f), 0f, 0f);
                    Rigbody.AddForceAtPosition(200 * Vector3.up - 100 * offset, transform.position + offset);
                }
            }

            if (DeathExplosionParticleSystem != null)
            {
                if (Root != null)
                {
                    Root.SetActive(false);
                }

                Explosions.DecorExplosion(transform.position,
                    DeathExplosionParticleSystem.gameObject, DeathExplosionAudioClip, false);
            }

            m_GoingToDeath = true;

            EffectsManager.FinishEffects();
            FinishCastedEffects();

            CharacterManager.Unregister(this);

            // Lets the spawn rule count this character as no longer active.
            if (SpawnedBy != null)
            {
                SpawnedBy.ActiveCount--;
            }

            SetCharacterControllerEnabled(false);

            ReleaseWayPoint();
            ReleaseSplitter();

            MovementSystem.StopMoving(false);
            ChangeCharacterState(CharacterStateEnum.DEAD);

            GameEvents.EnemyKill(new GameEvents.EnemyInfo(this));

            // Cancels any coroutines still running on this character so only the despawn timer
            // remains.
            StopAllCoroutines();
            StartCoroutine(DelayedDie());
        };

        // Bosses are bound to the boss health panel once, at initialization.
        if (Specialization == AISpecializationType.Boss)
        {
            var panel = GuiController.Instance.GetPanel<BossHealthPanel>();
            panel.BossAssign(this);
        }
    }

    /// <summary>
    /// Waits five seconds of scaled game time, then returns the object to its owner pool.
    /// </summary>
    IEnumerator DelayedDie()
    {
        yield return new WaitForSeconds(5);

        OwnerPool.Despawn(transform);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Squared relative speed below 1, i.e. under 1 unit per second, is ignored.
        var squaredSpeed = collision.relativeVelocity.sqrMagnitude;
        if (squaredSpeed < 1f)
        {
            return;
        }

        var drone = collision.collider.GetComponent<AICharacterController>();
        // Only a hit from a Transport-type AI deals damage, equal to current HP and so always
        // lethal. ImpactForce is the squared speed, e.g. 4 units per second gives 16, and the
        // direction gets an upward tilt of 0.5 after normalising.
        if (drone != null && drone.AIBasicType == AIBasicTypeEnum.Transport)
        {
            var hitInfo = new WeaponHitInfo()
            {
                Damage = CharacteristicsController.CurrentHp,
                DamageType = DamageType.IMPACT_FORCE,
                Direction = collision.relativeVelocity.normalized,
                DestPoint = collision.contacts[0].point,
                ImpactForce = squaredSpeed,
            };
            hitInfo.Direction.y += 0.5f;
            CharacteristicsController.GetDamage(hitInfo.Damage, hitInfo);
        }
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        if ((RuntimeStates != null) && RuntimeStates.IsPanic)
        {
            Gizmos.color = Color.red;
            // Pulsing red sphere marks panic; its radius swings between 0.05 and 0.25.
            Gizmos.DrawSphere(TopPos, 0.15f + 0.1f * Mathf.Sin(Time.time * 3));
        }
    }

    public override void Update()
    {
        base.Update();

        if (!m_GoingToDeath && BoundCapsule != null)
        {
            // Ratio of live to captured head height, e.g. crouching from 1.7 to 0.85 gives 0.5, so
            // the capsule center becomes 0.45 and height 0.9. Resizes only on changes above 0.1;
            // m_LastBoundFactor starts at 0.
            float factor = (HeadBone.position.y - transform.position.y) / m_ZeroHeadHeight;
            if (Mathf.Abs(factor - m_LastBoundFactor) > 0.1f)
            {
                m_LastBoundFactor = factor;
                BoundCapsule.center = new Vector3(BoundCapsule.center.x, m_ZeroBoundCenter * factor, BoundCapsule.center.z);
                BoundCapsule.height = m_ZeroBoundHeight * factor;
            }
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!m_GoingToDeath)
        {
            AIAimController.FixedUpdate();

            if (m_SitDownCommandReceived)
            {
                if(AnimationController.GetLookAtWeight() <= 0.01f || MovementSystem.FireOnMoveAllowed)
                {
                    DoSitDown();
                }
            }

            if (ActiveAIStrategy != null)
            {
                // With no player or a failed objective the strategy is dropped and movement
                // stopped; nothing here restores it later.
                if (CharacterManager.Player == null || ObjectiveController.Status == ObjectiveStatus.Failed)
                {
                    ActiveAIStrategy = null;
                    MovementSystem.StopMoving(true);
                    MovementSystem.Reset();
                }
                else
                {
                    ActiveAIStrategy.Update();
                }
            }
        }
    }

    protected override void ThrowEvent()
    {
        if (OnThrowEvent != null)
        {
            OnThrowEvent();
        }
    }

    /// <summary>
    /// Releases any held splitter first, so at most one is held at a time.
    /// </summary>
    public void TakeSplitter(WayPoint Point)
    {
        ReleaseSplitter();
        AquiredSplitter = Point;
    }

    public void ReleaseSplitter()
    {
        if (AquiredSplitter != null)
        {
            AquiredSplitter.Splitter_Release();
            AquiredSplitter = null;
        }
    }

    /// <summary>
    /// In stand cover at a left or right cover it only turns toward the cover look point and stays
    /// standing. Otherwise it crouches when allowed or hovering, facing the cover point or the
    /// target's chest; if neither applies it just faces the target.
    /// </summary>
    void DoSitDown()
    {
        m_SitDownCommandReceived = false;
        AnimationController.SetMoveDirection(0, 0);

        if (StandCoverToken && StayPoint != null)
        {
            if (StayPoint.CoverType == CoverType.CoverLeft || StayPoint.CoverType == CoverType.CoverRight)
            {
                var lookPoint = GetCoverLookPoint();
                MovementSystem.LookToXZ(lookPoint.x, lookPoint.z, false);
                return;
            }
        }

        if (CanSitDown || MovementType == CharacterMovementSystemEnum.Hover)
        {
            AnimationController.SetStandState(false);
            if (StayPoint != null)
            {
                var lookPoint = GetCoverLookPoint();
                if (StayPoint.CoverType == CoverType.CoverCenter)
                {
                    AnimationController.ToCover(CoverType.CoverCenter);
                }

                MovementSystem.LookToXZ(lookPoint.x, lookPoint.z, false);
            }
            else if (Target != null)
            {
                var dest = TargetBonePos();
                MovementSystem.LookToXZ(dest.x, dest.z, false);
            }
        }
        else if (Target != null)
        {
            var dest = TargetBonePos();
            MovementSystem.LookToXZ(dest.x, dest.z, false);
        }
    }

    /// <summary>
    /// Deferred: FixedUpdate runs DoSitDown once aiming has eased off.
    /// </summary>
    public void SitDown()
    {
        m_SitDownCommandReceived = true;
    }

    public void SetCoverType(CoverType coverType, bool standCover)
    {
        StandCoverToken = standCover;
        AnimationController.ToCover(coverType);
    }

    /// <summary>
    /// Faces the target only when not holding stand cover, then always aims.
    /// </summary>
    public void StandUp()
    {
        if (!StandCoverToken)
        {
            if (Target != null)
            {
                MovementSystem.LookToXZ(TargetBonePos().x, TargetBonePos().z, false);
            }
        }

        Aim();
    }

    /// <summary>
    /// Enemies target the player (always for a Boss, otherwise with 75% chance) or a random ally.
    /// The player is replaced by the host of a weapon system it is attached to, or dropped when
    /// invisible. Other groups prefer a random aiming enemy, then any enemy. With no player, the
    /// result is always false.
    /// </summary>
    public bool FindTarget()
    {
        Target = null;

        if (CharacterManager.Player == null)
        {
            return false;
        }

        if (Relations != null)
        {
            if (Relations.Group == CharacterGroup.Enemy)
            {
                if (Specialization == AISpecializationType.Boss || UnityEngine.Random.value > 0.25f)
                {
                    Target = CharacterManager.Player;
                    var weaponTarget = CharacterManager.Player.AttachedWeaponSystem;
                    if (weaponTarget != null && weaponTarget.Host != null)
                    {
                        Target = weaponTarget.Host;
                    }
                    else if (CharacterManager.Player.IsBattleInvisible)
                    {
                        Target = null;
                    }
                }
                else
                {
                    Target = CharacterManager.Allies.GetRandom();
                }

                return Target != null;
            }

            Target = CharacterManager.GetRandom(character => Relations.Enemies.Contains(character.Relations.Group) &&
                                                character.AnimationController.IsAiming());

            if (Target == null)
            {
                Target = CharacterManager.GetRandom(character => Relations.Enemies.Contains(character.Relations.Group));
            }
        }
        return Target != null;
    }

    /// <summary>
    /// Chest by default, head when asked, each falling back to the target's root; zero vector
    /// without a target.
    /// </summary>
    public Vector3 TargetBonePos(bool head = false)
    {
        if (Target != null)
        {
            if (head)
            {
                return Target.HeadBone != null ? Target.HeadBone.transform.position : Target.transform.position;
            }
            else
            {
                return Target.ChestBone != null ? Target.ChestBone.transform.position : Target.transform.position;
            }
        }

        return new Vector3(0, 0, 0);
    }

    public void ResetSkillsCoolDowns()
    {
        Skills.ForEach(skill => skill.ResetCoolDown());
    }

    float m_LastMedicCall;

    /// <summary>
    /// Raises a health event with current HP and stamps the time that GetDamageHandler uses to
    /// throttle further calls.
    /// </summary>
    public void CallMedic()
    {
        Say(VoiceSystem.Phrases.CallMedic);

        InvokeHealthEvent(CharacteristicsController.CurrentHp);

        m_LastMedicCall = Time.time;
    }

    /// <summary>
    /// FIRE switches to AIM and RELOAD to COVER; IDLE and SWITCH leave the character state
    /// unchanged.
    /// </summary>
    private void ChangeWeaponStateHandler(WeaponStateEnum weaponState)
    {
        switch (weaponState)
        {
            case WeaponStateEnum.FIRE:
                ChangeCharacterState(CharacterStateEnum.AIM);
                break;

            case WeaponStateEnum.IDLE:
                break;

            case WeaponStateEnum.RELOAD:
                ChangeCharacterState(CharacterStateEnum.COVER);
                break;

            case WeaponStateEnum.SWITCH:
                break;
        }
    }

    float m_LastBoundFactor;

    protected override void GetDamageHandler(int damage, WeaponHitInfo hitInfo)
    {
        base.GetDamageHandler(damage, hitInfo);
        // Negative damage returns after the base handler, skipping panic and medic logic; zero
        // still passes.
        if (damage < 0)
        {
            return;
        }

        if (CharacteristicsController.HealthFactor <= AIParams.CallMedicByHealthFactor)
        {
            // A zero timestamp means no call yet. E.g. health factor 0.6 under 0.7, last call at
            // 10 s and delay 15 allows the next call after 25 s.
            if (Time.time > m_LastMedicCall + AIParams.CallMedicDelay || m_LastMedicCall == 0)
            {
                CallMedic();
            }
        }

        var wasPanic = RuntimeStates.IsPanic;

        // Every hit rolls for panic independently.
        if (UnityEngine.Random.value < AIParams.PanicByShot)
        {
            RuntimeStates.IsPanic = true;
        }

        // The health panic roll happens at most once per life, the first time HP drops below
        // CriticalHP of max HP.
        if (!RuntimeStates.IsHealthPanicChecked && (CharacteristicsController.CurrentHp < CharacteristicsController.GetMaxHp() * AIParams.CriticalHP))
        {
            RuntimeStates.IsHealthPanicChecked = true;
            if (UnityEngine.Random.value < AIParams.PanicByHealth)
            {
                RuntimeStates.IsPanic = true;
            }
        }

        // The panic phrase is spoken only on the transition into panic.
        if (!wasPanic && RuntimeStates.IsPanic)
        {
            Say(VoiceSystem.Phrases.Panic);
        }
    }

    public void FinishCastedEffects()
    {
        if(Skills.IsNonEmpty())
        {
            foreach (var skill in Skills)
            {
                skill.FinishCastedEffects();
            }
        }
    }

    /// <summary>
    /// True unless the basic type is listed in NonHumanSpecs.
    /// </summary>
    public bool IsHuman()
    {
        return !NonHumanSpecs.Contains(AIBasicType);
    }
}
