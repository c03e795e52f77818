/*
 * Drives the player character in battle. It turns input calls (fire, cover, reload, item use,
 * weapon switch) into character-state changes, weapon calls and camera updates, and reports
 * health, armor, inventory and crosshair changes through Action delegates that are invoked without
 * null checks, so they must be assigned first. Initialize wires weapon-controller callbacks and
 * battle event subscriptions, caches renderer materials for the invisibility bonus, then resets
 * and announces the spawn. ChangeCharacterState is the hub that most input and timing paths end
 * in. FixedUpdate advances scripted forced fire, recoil and waypoint walks between covers, while
 * LateUpdate raycasts from the camera each frame to colour the crosshair, place the aim magnet and
 * remember the last enemy seen for grenade throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ArrayExtension;
using PathologicalGames;
using UnityEngine;
using Object = UnityEngine.Object;

public class MainCharacterController : BaseCharacterController
{
    /// <summary>
    /// Range of the GetAimPoint raycast, and the distance along the camera ray of the fallback
    /// point returned when nothing is hit.
    /// </summary>
    private const float AIM_POINT_MAX_DIST = 200f;
    /// <summary>
    /// Seconds an enemy seen under the crosshair or aim magnet stays in m_LastEnemyInsight;
    /// LateUpdate forgets it after this time or as soon as its HP is zero.
    /// </summary>
    private const float LAST_ENEMY_LIFETIME = 1f;

    [NonSerialized]
    public CameraController CameraController;

    public LayerMask HealthBarLayerMask;

    public GameObject HealParticles;
    public AudioClip AidKitUseAudioClip;

    /// <summary>
    /// Seconds of scripted fire left. While it is above float.Epsilon, FixedUpdate keeps the
    /// character aiming and shooting at ForceFireTranform, and LateUpdate skips its input reset and
    /// targeting work. FireTriggerOn sets it to 300.
    /// </summary>
    public float ForceFireTime;
    public Transform ForceFireTranform;

    public AICharacterController DronePrefab;
    /// <summary>
    /// Last drone spawned by UseDrone; CanUseInventoryObject refuses another drone while this one
    /// exists and is not dead.
    /// </summary>
    private AICharacterController CurrentDrone;

    public Material InvisibilityMaterial;
    [NonSerialized]
    public BaseWeaponSystem AttachedWeaponSystem;

    /// <summary>
    /// Cover the player occupies or is walking to. SetNewCover sets it, and it is read for the look
    /// direction, the camera pivot and the cover's mountable weapon system.
    /// </summary>
    public PlayerCover CurrentCover { get; private set; }
    /// <summary>
    /// Set by FireInput and cleared by LateUpdate, which first stops a firing weapon if it is
    /// false. To keep shooting, FireInput must therefore be called again before each LateUpdate.
    /// </summary>
    public bool IsFireInput { get; private set; }

    public bool UseEmbeddedWeapons;

    /// <summary>
    /// Movement is allowed only from the idle (DEF), COVER or MOVE states.
    /// </summary>
    public bool CanMove
    {
        get { return CharacterState == CharacterStateEnum.DEF || CharacterState == CharacterStateEnum.COVER || CharacterState == CharacterStateEnum.MOVE; }
    }

    public Action BeginMoveAction;
    /// <summary>
    /// Has an empty default so SetNewCover can invoke it unconditionally; the other actions have no
    /// default.
    /// </summary>
    public Action<WayPoint, WayPoint> BeginMoveFromToAction = (from, to) => {};

    public Action EndMoveAction;

    public Action PlayerDeadAction;
	public Action<bool> SetActiveCoverButtonAction;
    public Action<IMarkerComponent> SetHealthBarAction;
    public Action<int, int> SetHealthAction;
    public Action<int, int> SetArmorAction;
    public Action<InventoryObject[]> UpdateInventoryObjectsAction;
    public Action<Color> SetCrosshairColorAction;

    [NonSerialized]
    public bool ChangePositionMode;

    /// <summary>
    /// Colour last sent to the HUD; LateUpdate eases it toward the target colour frame by frame.
    /// </summary>
    private Color m_CrosshairColor = Color.white;
    /// <summary>
    /// Active waypoint walk between covers. While it is non-null, firing and camera-driven turning
    /// are suppressed. FixedUpdate invokes it each step until it returns anything other than
    /// InWork.
    /// </summary>
    private AIMovePlayer AIMover;
    [NonSerialized]
    public bool IsBattleInvisible;

    /// <summary>
    /// World point where the camera ray hit the bullet layer mask this frame. Network fire aims the
    /// muzzle ray at it when m_LastAimPointExist is true.
    /// </summary>
    private Vector3 m_LastAimPoint;
    private bool m_LastAimPointExist;
    /// <summary>
    /// When true, LateUpdate turns the body toward a point 10 units along the camera ray, if the
    /// animation controller allows it.
    /// </summary>
    private bool m_LookToCam;
    /// <summary>
    /// Rendered frame on which a waypoint walk ended. A request for DEF on that same frame is
    /// turned into an aim delay instead of a state change.
    /// </summary>
    private int m_DiscardAimFrame;
    /// <summary>
    /// True during scripted fire. It skips the aim delay and is passed to WeaponController.Fire.
    /// </summary>
    private bool m_NoAiming;
    /// <summary>
    /// Aim-in delay. While m_Aiming is true, PureFire will not start firing. FixedUpdate clears it
    /// once Time.time reaches m_EndAimTime (set to now plus CrouchTime) and the look-at weight
    /// exceeds 0.999.
    /// </summary>
    private bool m_Aiming;
    private float m_EndAimTime;

    /// <summary>
    /// Accumulates recoil fed by each shot; LateUpdate turns its Offset into a camera rotation.
    /// </summary>
    private RecoilProcessor RecoilProcessor = new RecoilProcessor();

    /// <summary>
    /// Weapon and inventory slots are built before WeaponController.Initialize so the controller
    /// sees the current loadout. UpdateInventoryObjectsAction and the other HUD actions must
    /// already be assigned, since they are invoked here and below.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        UpdateWeaponSlots();
        UpdateInventorySlots();


        CameraController = MainController.Instance.CameraManager.MainCamera;
        WeaponController.BulletLayerMask = Layers.PlayerTargetsMask;
        // Weapon state changes feed back into the character state. Firing forces AIM. Reloading
        // drops to COVER unless a slide move is active, then plays the reload animation.
        WeaponController.ChangeWeaponStateAction = (weaponState) =>
        {
            switch(weaponState)
            {
                case WeaponStateEnum.FIRE:
                    ChangeCharacterState(CharacterStateEnum.AIM);
                    break;

                case WeaponStateEnum.RELOAD:
                    if (!PlayerSlideMoveSystem.IsActive())
                    {
                        ChangeCharacterState(CharacterStateEnum.COVER);
                    }
                    AnimationController.Reloading();
                    break;
            }
        };

        WeaponController.Initialize(this);

        var weapon = WeaponController.CurrentWeapon;
        AnimationController.SetLeftHandIkTarget(weapon.WeaponScript.LeftHandIkTarget);

        WeaponController.SetParentTransform(transform);
        WeaponController.SetRelationGroup(Relations.Group);
        WeaponController.CharacteristicsController = CharacteristicsController;
        // The rocket launcher is charged here, when the weapon actually uses it, and not in
        // UseInventoryObjectInput, which skips counting for this item. Both the battle inventory
        // count and the shop slot are decremented, the use is sent to the network game, and a
        // negative visible count is logged as an error.
        WeaponController.OnUseRocketLauncher = () =>
        {
            var rocketType = ItemEnum.ROCKET_LAUNCHER.ConsiderNetwork();
            var inventoryObject = this.Inventory.Find(x => x.ItemObject == rocketType);
            this.CountInventoryObject(inventoryObject, 1);
            UpdateInventoryObjectsAction(Inventory.ToArray());
            MainController.Instance.Network.Game.SendItemUse(inventoryObject);

            var info = MainController.GameStates.Shop.ItemSlotInfo(rocketType.ToString());
            info.LastUse = Time.time;
            info.Spend(1);

            if (info.VisibleCount < 0)
            {
                Debug.LogError("Item " + info.ToString() + " buyed count < 0!");
            }
        };

        // Death goes through the state machine so the DEAD branch of ChangeCharacterState handles
        // camera, animation and game-mode callbacks.
        OnDeath += (e) =>
        {
            ChangeCharacterState(CharacterStateEnum.DEAD);
        };
        // Battle-flagged events forward network kills and hits to the characteristics controller,
        // and bonus start and stop to OnBattleBonusAdd and OnBattleBonusRemove.
        GameEvents.OnNetworkPlayerDeath.Subscribe(GameEventFlag.Battle, (info) =>
        {
            CharacteristicsController.NetworkPlayerDeath(info);
        });
        GameEvents.OnHitObject.Subscribe(GameEventFlag.Battle, (hitInfo) =>
        {
            CharacteristicsController.HitEnemy(hitInfo);
        });

        GameEvents.OnBattleBonusAdd.Subscribe(GameEventFlag.Battle, (e) => OnBattleBonusAdd(e.Settings, e.Length));
        GameEvents.OnBattleBonusRemove.Subscribe(GameEventFlag.Battle, (e) => OnBattleBonusRemove(e.Settings));

        CharacteristicsController.Initialize(
            this,
            Armory.Instance.GetHealth(StatsOwnerType.PLAYER),
            Armory.Instance.GetArmor(StatsOwnerType.PLAYER)
        );
        // The character level is narrowed to ushort for SetLevel.
        CharacteristicsController.SetLevel((ushort)MainController.Instance.GetCharacterLevel());
        UpdateInventoryObjectsAction(Inventory.ToArray());

        CharacterManager.Register(this);
        
        ForceFireTime = 0;
        ForceFireTranform = null;
        m_NoAiming = false;

        SetModelVisible(true);

        //player outline cash
        foreach (var renderer in Renderer)
        {
            // The original shared materials of every body renderer and every in-hand grenade
            // renderer are cached so the invisibility bonus can be undone. Dictionary.Add throws
            // on a renderer already present, so running Initialize twice on the same instance
            // throws here.
            _rendererMaterialsDictionary.Add(renderer, renderer.sharedMaterials);
        }
        foreach (var grenadeInHand in WeaponController.GrenadeContainer)
        {
            var rend = grenadeInHand.ObjectInHand.GetComponent<Renderer>();
            _rendererMaterialsDictionary.Add(rend, rend.sharedMaterials);
        }

        // Reset and the spawn event come last, after health, weapons and the material cache are in
        // place.
        Reset();
        
        GameEvents.PlayerSpawn(this);
    }

    /// <summary>
    /// Revives the player. It restores health and armor, refreshes both HUD bars, clears the
    /// inherited death flag, returns the character to COVER, and plays the heal particles.
    /// </summary>
    public void Rise()
    {
        CharacteristicsController.RestoreHealthy();
        SetHealthAction(CharacteristicsController.CurrentHp, CharacteristicsController.GetMaxHp());
        SetArmorAction(CharacteristicsController.CurrentArmor, CharacteristicsController.GetMaxArmor());

        AnimationController.Rise();
        m_DeathReceived = false;

        ChangeCharacterState(CharacterStateEnum.COVER);

        if (HealParticles != null && EffectsManager.IsDamageTypeApplicable(DamageType.HEAL))
        {
            // Zero power and a single one-second tick make this effect visual only: it shows
            // HealParticles without healing.
            var effect = new EffectOverTimeType()
            {
                EffectType = DamageType.HEAL,
                Power = 0,
                TickDuration = 1,
                TicksCount = 1,
                Particles = HealParticles,
                Visible = true
            };
            EffectsManager.ApplyEffectOverTime(effect, WeaponType.NATURAL_POWER, this);
        }
    }


    private bool m_Invisible = false;

    /// <summary>
    /// Shows or hides the body renderers and weapon models. m_Invisible records the last requested
    /// state, so a repeated call with the same value returns early. The flag is updated before the
    /// Renderer null check, so a call made while Renderer is null is also remembered.
    /// </summary>
    public void SetModelVisible(bool value)
    {
        // m_Invisible starts false. SetModelVisible(true) therefore compares !true == false and
        // returns at once, including the first call in Initialize.
        if (m_Invisible == !value)
        {
            return;
        }
        m_Invisible = !value;

        if (Renderer == null)
        {
            return;
        }

        foreach (var renderer in Renderer)
        {
            renderer.enabled = value;
        }

        WeaponController.SetModelsVisible(value);
    }

    /// <summary>
    /// Maps each renderer to its original shared materials. Filled in Initialize and read back by
    /// OnBattleBonusRemove.
    /// </summary>
    private Dictionary<Renderer, Material[]> _rendererMaterialsDictionary = new Dictionary<Renderer, Material[]>();


    /// <summary>
    /// Applies a battle bonus according to its type. workTime is used only by AutoHeal, and
    /// unlisted types are ignored. Factors and flags set here are reset by OnBattleBonusRemove;
    /// Diamonds, AutoHeal and ResurrectAllies have no matching remove case.
    /// </summary>
    public void OnBattleBonusAdd(BonusNodeSettings info, float workTime)
    {
        switch (info.Type)
        {
            case BonusType.Armor:
                CharacteristicsController.BonusArmorFactor = info.Power;
                break;

            case BonusType.Damage:
                WeaponController.BonusDamageFactor = info.Power;
                break;
            
            case BonusType.InfinityBullets:
                WeaponController.InfinityBullets = true;
                break;

            case BonusType.ReflexBoost:
                // Changes the time scale to the bonus power; the remove handler passes 1 with the
                // same second argument.
                MainController.ChangeTimeScale(info.Power, 0.4f, 0f);
                break;

            case BonusType.Invisibility:
                IsBattleInvisible = true;

                //remove player as target for all enemies
                foreach (var enemy in CharacterManager.Enemies)
                {
                    if (enemy.Target == this)
                    {
                        enemy.Target = null;
                    }
                }

                //player outline
                foreach (var values in _rendererMaterialsDictionary)
                {
                    // Every material slot gets InvisibilityMaterial, keeping the original slot
                    // count, e.g. a renderer with 3 materials gets 3 copies. The cached arrays are
                    // left untouched for the restore.
                    var mats = new List<Material>();

                    for (int i = 0; i < values.Value.Length; i++)
                    {
                        mats.Add(InvisibilityMaterial);
                    }

                    values.Key.materials = mats.ToArray();
                }
                //weapon outline
                foreach (var values in WeaponController.RendererMaterialDictionary)
                {
                    var mats = new List<Material>();

                    for (int i = 0; i < values.Value.Length; i++)
                    {
                        mats.Add(InvisibilityMaterial);
                    }

                    values.Key.materials = mats.ToArray();
                }
                break;

            case BonusType.AutoHeal:
                // Power is a fraction of max HP healed over the bonus length. For example, Power
                // 0.5 with 200 max HP heals 100 over workTime.
                CharacteristicsController.GetLongHeal(info.Power * CharacteristicsController.GetMaxHp(), workTime);
                break;

            case BonusType.ExploBullets:
                // Explosive bullets also change the time scale to 0.8 and set the damage factor to
                // Power.
                var slowDown = 0.8f;
                MainController.ChangeTimeScale(slowDown, 0.4f, 0);
                WeaponController.BonusDamageFactor = info.Power;
                WeaponController.ExploBullets = true;
                break;

            case BonusType.Diamonds:
                // Power is rounded to the nearest int and added straight to the player's diamond
                // funds.
                MainController.GameStates.Player.Funds[ArmoryPriceType.DIAMONDS] +=
                    Mathf.RoundToInt(info.Power);
                break;

            case BonusType.ResurrectAllies:
                MainController.Instance.BattleController.ResurrectAllies(Mathf.RoundToInt(info.Power));
                break;
        }
    }

    /// <summary>
    /// Undoes OnBattleBonusAdd. Factors go back to 1, flags are cleared, the time scale returns to
    /// 1, and invisibility puts the cached original materials back on the body, grenade and weapon
    /// renderers.
    /// </summary>
    public void OnBattleBonusRemove(BonusNodeSettings info)
    {
        switch (info.Type)
        {
            case BonusType.Armor:
                CharacteristicsController.BonusArmorFactor = 1f;
                break;

            case BonusType.Damage:
                WeaponController.BonusDamageFactor = 1f;
                break;

            case BonusType.ReflexBoost:
                MainController.ChangeTimeScale(1f, 0.4f, 0);
                break;

            case BonusType.InfinityBullets:
                WeaponController.InfinityBullets = false;
                break;

            case BonusType.Invisibility:
                IsBattleInvisible = false;
                foreach (var values in _rendererMaterialsDictionary)
                {
                    values.Key.materials = values.Value;
                }
                foreach (var values in WeaponController.RendererMaterialDictionary)
                {
                    values.Key.materials = values.Value;
                }
                break;

            case BonusType.ExploBullets:
                MainController.ChangeTimeScale(1f, 0.4f, 0f);
                WeaponController.BonusDamageFactor = 1f;
                WeaponController.ExploBullets = false;
                // Removing explosive bullets also cancels the rampage state in the characteristics
                // controller.
                CharacteristicsController.CancelRampage();
                break;

        }
    }

    /// <summary>
    /// Starts scripted fire at the enemy spawned with the given tag: infinite ammo, 300 seconds of
    /// forced fire aimed at its transform, and no aim delay. Nothing changes if no enemy has that
    /// tag.
    /// </summary>
    protected void FireTriggerOn(string enemyTag)
    {
        var enemy = CharacterManager.GetEnemyBySpawnTag(enemyTag);
        if (enemy)
        {
            WeaponController.InfinityBullets = true;
            ForceFireTime = 300f;
            ForceFireTranform = enemy.transform;

            m_NoAiming = true;
        }
    }

    /// <summary>
    /// Ends scripted fire unconditionally, then deals the tagged enemy, if it is found, damage
    /// equal to its own max HP.
    /// </summary>
    protected void FireTriggerOff(string enemyTag)
    {
        WeaponController.InfinityBullets = false;
        ForceFireTime = 0;

        m_NoAiming = false;

        var enemy = CharacterManager.GetEnemyBySpawnTag(enemyTag);
        if (enemy)
        {
            enemy.CharacteristicsController.GetDamage(enemy.CharacteristicsController.GetMaxHp());
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // During scripted fire, each physics step forces AIM, turns head and body toward the
        // target, and fires along a ray from the head bone to it, counting ForceFireTime down by
        // the step's delta time. ForceFireTranform must be non-null while ForceFireTime is
        // positive.
        if (ForceFireTime > float.Epsilon)
        {
            ChangeCharacterState(CharacterStateEnum.AIM);

            AnimationController.SetLookAtPosition(ForceFireTranform.position);
            MovementSystem.LookToXZ(ForceFireTranform.position.x, ForceFireTranform.position.z, false);
            PureFire(new Ray(HeadBone.position, ForceFireTranform.position - HeadBone.position));

            ForceFireTime -= Time.deltaTime;
        }
        
        RecoilProcessor.FixedUpdate(); //FixedUpdate, not Update. For sync with WeaponController.Fire()

        if (AIMover != null)
        {
            // When the walk stops for any reason other than InWork, the walker is dropped first.
            // The player then faces the cover look point, crouches into cover and runs EndMove,
            // and the frame is recorded so a DEF request on this same frame becomes an aim delay.
            var res = AIMover.Invoke();
            if (res != AIOpStatus.InWork)
            {
                AIMover = null;

                var point = GetCoverLookPoint();
                MovementSystem.LookToXZ(point.x, point.z, false);

                Cover();
                EndMove();
                m_DiscardAimFrame = Time.renderedFrameCount;
            }
        }

        // The aim delay ends only when both the time has passed and the look-at blend is almost
        // full.
        if (m_Aiming && Time.time >= m_EndAimTime && AnimationController.GetLookAtWeight() > 0.999f)
        {
            m_Aiming = false;
        }

        if (ChangePositionMode)
        {
            // While in change-position mode, damage is ignored exactly while moving. The first
            // step not moving ends the mode with damage enabled.
            CharacteristicsController.IgnoreAllDamage = (MoveState == MoveStateEnum.Moving);
            if (!CharacteristicsController.IgnoreAllDamage)
            {
                ChangePositionMode = false;
            }
        }
    }

    void LateUpdate()
    {
        // Recoil is applied before the pause check, so the camera keeps its recoil offset while
        // paused. Offset.y becomes pitch and Offset.x becomes yaw.
        CameraController.RecoilOffset = Quaternion.Euler(new Vector3(RecoilProcessor.Offset.y, RecoilProcessor.Offset.x, 0));

        if (MainController.Paused)
        {
            return;
        }

        Color newCrosshairColor = Color.white;
        // If the weapon is firing but no FireInput arrived since the previous LateUpdate, firing
        // stops.
        if (WeaponController.WeaponState == WeaponStateEnum.FIRE && !IsFireInput)
        {
            WeaponController.StopFire();
        }

        // While scripted fire runs, the input reset, look-at and targeting below are skipped for
        // the whole frame.
        if (ForceFireTime > float.Epsilon)
        {
            return;
        }

        IsFireInput = false;

        var cameraRay = CameraController.GetCameraRay();

        if (m_LookToCam)
        {
            // Passes whether the current stay point is stand-only, or false when there is no stay
            // point.
            if (AnimationController.AllowLookToCam(StayPoint != null ? StayPoint.IsOnlyStand : false))
            {
                // Aim point 10 units along the camera ray. The body is turned toward it only when
                // no waypoint walk is steering.
                Vector3 praxPoint = (cameraRay.direction * 10) + cameraRay.origin;

                if (AIMover == null)
                {
                    MovementSystem.LookToXZ(praxPoint.x, praxPoint.z, false);
                }

            }
        }

        if(CharacterState == CharacterStateEnum.DEF)
        {
            if(AIMover == null)
            {
                AnimationController.SetLookAtPosition(cameraRay.origin + cameraRay.direction * 10);
            }
        }

        int layerMask = Layers.AimHelperLayerMask;
        RaycastHit targetCheckHit;
        AimHelper aimHelper = null;
        // The first raycast, against the aim-helper layer, finds a character's helper collider and
        // switches on its hitbox body. Every collider on this layer is expected to carry an
        // AimHelper.
        if (Physics.Raycast(cameraRay, out targetCheckHit, float.PositiveInfinity , layerMask))
        {
            aimHelper = targetCheckHit.collider.GetComponent<AimHelper>();
            aimHelper.OwnerCharacterController.HitboxBody.TurnOn();
        }

        // shoot direct in enemy
        layerMask = WeaponController.BulletLayerMask;
        BaseCharacterController enemyInSight = null;
        m_LastAimPointExist = false;

        RaycastHit cameraCheckHit;
        // The second raycast, along the bullet mask, sets the aim point and the crosshair colour:
        // grey for a dead owner, green for an ally, yellow for a civilian, red for an enemy or any
        // other group. Only enemies become enemyInSight and refresh the last-enemy memory.
        if (Physics.Raycast(cameraRay, out cameraCheckHit, float.PositiveInfinity, layerMask))
        {
            m_LastAimPointExist = true;
            m_LastAimPoint = cameraCheckHit.point;
            HitBox hitbox = cameraCheckHit.collider.GetComponent<HitBox>();
            if (hitbox != null)
            {
                if (hitbox.HasCharacterOwner)
                {
                    if (hitbox.OwnerCharacterController.CharacteristicsController.CurrentHp <= 0)
                    {
                        newCrosshairColor = Color.gray;
                    }
                    else
                    {
                        switch (hitbox.OwnerCharacterController.Relations.Group)
                        {
                            case CharacterGroup.Ally:
                                newCrosshairColor = Color.green;
                                break;

                            case CharacterGroup.Civil:
                                newCrosshairColor = Color.yellow;
                                break;

                            case CharacterGroup.Enemy:
                                newCrosshairColor = Color.red;
                                enemyInSight = hitbox.OwnerCharacterController;
                                m_LastEnemyInsight = enemyInSight;
                                m_LastEnemyForgetTime = Time.time + LAST_ENEMY_LIFETIME;
                                break;

                            default:
                                newCrosshairColor = Color.red;
                                break;
                        }
                    }
                }
                else
                {
                    // A hitbox with no character owner uses its own override colour. enemyInSight
                    // is set to the player itself, which keeps the aim magnet below from being
                    // placed.
                    newCrosshairColor = hitbox.ColorOverrider;
                    enemyInSight = this;
                }
            }

            // The health bar marker is updated only when the bullet raycast hits something, and
            // cleared when the hit collider has no HitBox.
            SetHealthBarAction(hitbox != null ? hitbox.MarkerComponent : null);
        }

        // magnet to enemy
        CameraController.RemoveAimMagnet();
        if (aimHelper != null)
        {
            if (enemyInSight == null || enemyInSight == aimHelper.OwnerCharacterController)
            {
                CameraController.PlaceAimMagnet(aimHelper.OwnerCharacterController);
                m_LastEnemyInsight = aimHelper.OwnerCharacterController;
                m_LastEnemyForgetTime = Time.time + LAST_ENEMY_LIFETIME;
            }
        }

        if (CameraController.IsOverrided)
        {
            // An overridden camera makes the crosshair fully transparent.
            newCrosshairColor = new Color(0f, 0f, 0f, 0f);
        }

        if (m_CrosshairColor != newCrosshairColor)
        {
            // The colour eases toward the target instead of jumping. At 60 fps the blend factor is
            // about 10/60 ≈ 0.17, covering a sixth of the remaining difference each frame. The
            // action fires on every frame the colours still differ.
            m_CrosshairColor = Color.Lerp(m_CrosshairColor, newCrosshairColor, Time.deltaTime * 10f);
            SetCrosshairColorAction(m_CrosshairColor);
        }

        if (m_LastEnemyInsight != null)
        {
            // The memory is cleared when the remembered enemy has exactly zero HP or its forget
            // time has passed.
            if (m_LastEnemyInsight.CharacteristicsController.CurrentHp == 0 || Time.time > m_LastEnemyForgetTime)
            {
                m_LastEnemyInsight = null;
            }
        }
    }

    /// <summary>
    /// Finishes a move into cover. It attaches the slide system to the new stay point, fires
    /// EndMoveAction, and gives the cover's weapon system manual control when it still has HP.
    /// </summary>
    void EndMove()
    {
        if (PlayerSlideMoveSystem)
        {
            PlayerSlideMoveSystem.AttachToPoint(StayPoint);
        }

        EndMoveAction();
        if (CanUseCoverWeaponSystem())
        {
            CurrentCover.WeaponSystem.AssumeManualControl(0.8f);
        }
    }

    private bool CanUseCoverWeaponSystem()
    {
        return
            CurrentCover != null &&
            CurrentCover.WeaponSystem != null &&
            CurrentCover.WeaponSystem.CurrentHp > 0;
    }

    /// <summary>
    /// Requesting the current state does nothing. Otherwise the old state is left first, then the
    /// state is stored, the cover button is updated, and the new state is entered.
    /// </summary>
    public override void ChangeCharacterState(CharacterStateEnum newCharacterState)
    {
        if (CharacterState == newCharacterState)
        {
            return;
        }

        // A DEF request on the frame a waypoint walk ended is swallowed. The state stays as it is,
        // and the aim delay starts instead.
        if (newCharacterState == CharacterStateEnum.DEF && Time.renderedFrameCount == m_DiscardAimFrame)
        {
            m_Aiming = true;
            m_EndAimTime = Time.time + AnimationController.Parametrs.CrouchTime;
            return;
        }

        var oldState = CharacterState;
        switch (oldState)
        {
            case CharacterStateEnum.MOVE:
                // Leaving MOVE without a waypoint walker, which means a direct run, snaps the
                // rotation to the cover and ends the move here; walker-driven moves end in
                // FixedUpdate. CurrentCover must be non-null on this path.
                if (AIMover == null)
                {
                    transform.rotation = CurrentCover.PlayerCoverTransform.rotation;
                    EndMove();
                }
                break;
            
            case CharacterStateEnum.AIM:
                CameraController.Unaim();
                break;
        }

        CharacterState = newCharacterState;
		// The cover button is shown only while aiming.
		SetActiveCoverButtonAction(newCharacterState == CharacterStateEnum.AIM);
        switch (newCharacterState)
        {
            case CharacterStateEnum.MOVE:
                m_LookToCam = false;
                AnimationController.SetLookAtWeight(0f);

                if (AIMover == null)
                {
                    // Entering MOVE without a walker faces the cover position. This also needs
                    // CurrentCover to be set.
                    MovementSystem.LookToXZ(CurrentCover.PlayerCoverTransform.position.x, CurrentCover.PlayerCoverTransform.position.z, false);
                }
                break;

            case CharacterStateEnum.USE_OBJECT:
                m_LookToCam = true;
                AnimationController.SetLookAtWeight(0f);
                break;

            case CharacterStateEnum.COVER:
                m_LookToCam = false;
                AnimationController.SetLookAtWeight(0f);

                // Entering COVER faces the cover look point and crouches only when no walk is in
                // progress and a cover exists. Any ongoing fire is stopped either way.
                if (AIMover == null && CurrentCover != null)
                {
                    var point = GetCoverLookPoint();
                    MovementSystem.LookToXZ(point.x, point.z, false);
                    Cover();
                }

                if (WeaponController.WeaponState == WeaponStateEnum.FIRE)
                {
                    WeaponController.StopFire();
                }

                break;

            case CharacterStateEnum.USE_OBJECT_AIM:
            case CharacterStateEnum.AIM:
                // Entering AIM starts the aim delay unless scripted fire is active. The camera
                // zooms for the current weapon only when no forced fire is running.
                if (!m_NoAiming)
                {
                    m_Aiming = true;
                    m_EndAimTime = Time.time + AnimationController.Parametrs.CrouchTime;
                }

                m_LookToCam = true;
                Aim();

                AnimationController.SetLookAtWeight(1f);
                if (ForceFireTime <= float.Epsilon)
                {
                    CameraController.Aim(WeaponController.CurrentWeapon.WeaponInfoContainer);
                }
                break;
            
            case CharacterStateEnum.DEAD:
                AnimationController.SetLookAtWeight(0f);
                m_LookToCam = false;
                CameraController.Unaim();
                AnimationController.Death();
                // In Challenge mode, death is counted, all bonuses are cancelled and the time
                // scale is changed to 0. In other modes, PlayerDeadAction runs and the hitboxes
                // are disabled.
                if (MainController.GameMode == GameMode.Challenge)
                {
                    MainController.Instance.BattleController.DeathCount++;
                    MainController.Instance.BattleController.BonusController.CancelAllBonuses();
                    MainController.ChangeTimeScale(0f, 2f, 0f);
                }
                else
                {
                    PlayerDeadAction();
                    DisableHitBoxes();
                }
                
                break;
        }
    }

    public void SetLookVector(float deltaX, float deltaY)
    {
        CameraController.SetLookVector(deltaX, deltaY);
    }

    public void DragCamera(float deltaX, float deltaY)
    {
        CameraController.Drag(deltaX, deltaY);
    }

    /// <summary>
    /// Moves the player to playerCover. It releases any cover weapon, fires BeginMoveAction, stands
    /// the character up and resets MoveState before choosing how to travel. In every case
    /// CurrentCover becomes playerCover, StayPoint becomes its waypoint, and the camera pivot
    /// follows the new cover.
    /// </summary>
    public void SetNewCover(PlayerCover playerCover, bool changePosition, ChangePlayerCoverInputSignal inputSignal = ChangePlayerCoverInputSignal.Void)
    {
        if (CanUseCoverWeaponSystem())
        {
            CurrentCover.WeaponSystem.ReleaseManualControl();
        }
        BeginMoveAction();
        AnimationController.SetStandState(true);

        MoveState = MoveStateEnum.Idle;

        // A direct position change with both cover waypoints present walks straight from one to
        // the other, without a path search, under damage immunity. Without both waypoints the
        // player runs straight to the cover transform.
        if (changePosition && CurrentCover != null)
        {
            ChangePositionMode = true;
            var from = CurrentCover.GetComponentInChildren<WayPoint>();
			var to = playerCover.GetComponentInChildren<WayPoint>();

			if (from != null && to != null)
			{
                AIMover = new AIMovePlayer(MovementSystem, from, to);
                AIMover.Initialize();
            }
			else
			{ 
				MovementSystem.RunToPoint(playerCover.PlayerCoverTransform.position, 0f, true);
			}
            CurrentCover = playerCover;
        }
        else
        {
            WayPoint[] path = null;

            WayPoint from = null, to = null;
            if (CurrentCover != null)
            {
                from = CurrentCover.GetComponentInChildren<WayPoint>();
                to = playerCover.GetComponentInChildren<WayPoint>();
                // A normal move searches the waypoint graph from the old cover to the new one.
                path = WaypointsController.FindPath(from, to);

                // если пути нет, то хоть придется проходить по еобидным врагам, но дойти надо
                if (path.IsEmpty() && from != null && to != null)
                {
                    path = new WayPoint[] {from, to};
                }

                // Listeners get from and to only when there was a previous cover, so the first
                // placement in a battle does not fire this action.
                BeginMoveFromToAction(from, to);
            }

            // With no usable path, for example on the first placement where path stays null, an
            // isolated path is tried from the level's player spawn waypoint. If that is empty too,
            // the player runs straight to the cover.
            if (path.IsNonEmpty())
            {
                AIMover = new AIMovePlayer(MovementSystem, path);
                AIMover.Initialize();
            }
            else
            {
                // Путь от начальной точки до точки назначения игнорируя стены
                from = MainController.Instance.BattleController.LevelSettings.PlayerSpawn.GetComponent<WayPoint>();
                to = playerCover.GetComponentInChildren<WayPoint>();

                path = WaypointsController.FindIsolatedPath(from, to);
                
                if (path.IsEmpty())
                {
                    MovementSystem.RunToPoint(playerCover.PlayerCoverTransform.position, 0f, true);
                }
                else
                {
                    AIMover = new AIMovePlayer(MovementSystem, path);
                    AIMover.Initialize();
                }
            }
			CurrentCover = playerCover;
        }

		StayPoint = CurrentCover.GetComponentInChildren<WayPoint>();

        CameraController.RootTransform = transform;
        var coverRotation = CurrentCover.transform.rotation;
        // The camera's local rotation is combined with the cover's world rotation, so the camera
        // frames the same way for any cover orientation.
        CameraController.SetOffsetCameraPivot(CurrentCover.CamLocalOffset, coverRotation * Quaternion.Euler(CurrentCover.CamLocalRotation));
    }

    /// <summary>
    /// Guard order matters. IsFireInput is set after the dead, object-aim and camera-override
    /// checks but before the move, walker and object-use checks. While moving, a held trigger
    /// therefore still keeps LateUpdate from stopping the weapon, but no shot is fired.
    /// </summary>
    public void FireInput()
    {
        if(CharacterState == CharacterStateEnum.DEAD || CharacterState == CharacterStateEnum.USE_OBJECT_AIM)
        {
            return;
        }

        if (CameraController.IsOverrided)
        {
            return;
        }

        IsFireInput = true;

        if (CharacterState == CharacterStateEnum.MOVE)
        {
            return;
        }

        if(AIMover != null)
        {
            return;
        }

        if(CharacterState == CharacterStateEnum.USE_OBJECT)
        {
            return;
        }

        if (MainController.IsNetworkGame)
        {
            // In a network game the shot starts at the muzzle and heads to this frame's aim point,
            // or along the muzzle's forward axis if the camera raycast hit nothing. Offline the
            // camera ray is used directly.
            var ray = new Ray();
            ray.origin = WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform.position;
            ray.direction = m_LastAimPointExist ? (m_LastAimPoint - ray.origin) : WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform.forward;
            PureFire(ray);
        }
        else
        {
            PureFire(CameraController.GetCameraRay());
        }
    }
    
    void PureFire(Ray ray)
    {
        if (MainController.IsNetworkGame)
        {
            // In a network game, an unzoomed camera, meaning TargetFov within 0.01 of DefaultFov,
            // is zoomed in and the aim delay started before firing.
            if (EqualUtils.FloatEquals.isZero(CameraController.TargetFov - CameraController.DefaultFov, 0.01f))
            {
                m_Aiming = true;
                m_EndAimTime = Time.time + AnimationController.Parametrs.CrouchTime;
                CameraController.Aim(WeaponController.CurrentWeapon.WeaponInfoContainer);
            }
        }

        var weaponFired = false;
        // An attached weapon system takes every shot except during scripted fire (ForceFireTime of
        // 0.01 or more). A successful shot is counted, and the method returns without animation or
        // recoil.
        if(AttachedWeaponSystem != null && ForceFireTime < 0.01f)
        {
            weaponFired = AttachedWeaponSystem.ManualFire();
            if (weaponFired)
            {
                BattleController.LevelStats.ShootsDone += 1;
            }
            return;
        }

        // From an idle weapon, COVER switches to AIM, which normally starts the aim delay. While
        // the delay runs nothing starts, so the first press from cover only aims, and later calls
        // start fire once the delay ends.
        if (WeaponController.WeaponState == WeaponStateEnum.IDLE)
        {
            if (CharacterState == CharacterStateEnum.COVER)
            {
                ChangeCharacterState(CharacterStateEnum.AIM);
            }

            if (m_Aiming)
            {
                return;
            }
            WeaponController.StartFire();
        }

        if (WeaponController.WeaponState == WeaponStateEnum.FIRE)
        {
            // Fire reports whether a shot actually left the weapon. Only then do the animation,
            // the shot stat and the recoil follow.
            weaponFired = WeaponController.Fire(ray, m_NoAiming);
        }

        if (weaponFired)
        {
            AnimationController.Fire();
            // Shots during scripted fire are left out of the level statistics.
            if (ForceFireTime < 0.01f)
            {
                BattleController.LevelStats.ShootsDone += 1;
            }

            RecoilProcessor.Feed(WeaponController.CurrentWeapon.WeaponInfoContainer);
        }
    }

    /// <summary>
    /// A slide move that is not idle consumes the cover input. Otherwise only DEF or AIM drop into
    /// COVER; dead and other states ignore it.
    /// </summary>
    public void CoverInput()
    {
        if (PlayerSlideMoveSystem && PlayerSlideMoveSystem.SlideState != global::PlayerSlideMoveSystem.SlideStateEnum.Idle)
        {
            PlayerSlideMoveSystem.RecvCoverInput();
            return;
        }

        if (CharacterState == CharacterStateEnum.DEAD)
        {
            return;
        }

        if(CharacterState != CharacterStateEnum.DEF && CharacterState != CharacterStateEnum.AIM)
        {
            return;
        }

        ChangeCharacterState(CharacterStateEnum.COVER);
    }

    public void ReloadInput()
    {
        // Ignored while dead or using an object. An attached weapon system reloads instead of the
        // hand weapon, and a reload already in progress is not restarted.
        if(new[] { CharacterStateEnum.DEAD, CharacterStateEnum.USE_OBJECT, CharacterStateEnum.USE_OBJECT_AIM }.Contains(CharacterState))
        {
            return;
        }

        if(AttachedWeaponSystem != null)
        {
            AttachedWeaponSystem.ManualReload();
            return;
        }

        if(WeaponController.WeaponState == WeaponStateEnum.RELOAD)
        {
            return;
        }

        WeaponController.Reload();
    }

    public void UseInventoryObjectInput(int index)
    {
        // An index equal to or above the inventory size is ignored.
        if(Inventory.Count <= index)
        {
            return;
        }

        var itemEnum = Inventory[index].ItemObject;
        var itemObject = StaticData.Instance.ItemObjectData.GetItemObject(itemEnum);

        var info = MainController.GameStates.Shop.ItemSlotInfo(itemEnum.ToString());
        // Rejected while the item is on cooldown, or for a drone while the previous drone is
        // alive.
        if (CanUseInventoryObject(itemObject, info) == false)
        {
            return;
        }

        if (itemEnum.IsEqualBase(ItemEnum.AID_KIT))
        {
            // An aid kit is refused when nothing needs healing: the player must be at full health
            // and full armor, or the attached weapon system must be healthy.
            bool fullHealth = (AttachedWeaponSystem == null) ? CharacteristicsController.IsHealthy && CharacteristicsController.IsFullArmored : AttachedWeaponSystem.IsHealthy;
            
            if (fullHealth)
            {
                return;
            }
        }
        else if (itemEnum.IsEqualBase(ItemEnum.GRENADE) || itemEnum.IsEqualBase(ItemEnum.MOLOTOV))
        {
            // Throwing interrupts a reload, and the throw itself is allowed only from DEF or
            // COVER. Aid kits skip this state check, while every other item needs DEF or COVER.
            if (WeaponController.WeaponState == WeaponStateEnum.RELOAD)
            {
                AnimationController.StopReloading();
                WeaponController.StopReloading();
            }

            if (CharacterState != CharacterStateEnum.DEF && CharacterState != CharacterStateEnum.COVER)
            {
                return;
            }
        }

        else if ((CharacterState != CharacterStateEnum.DEF && CharacterState != CharacterStateEnum.COVER))
        {
            return;
        }

        // The rocket launcher is not charged here; the OnUseRocketLauncher callback set in
        // Initialize charges it when the weapon actually fires.
        if (itemEnum.IsEqualBase(ItemEnum.ROCKET_LAUNCHER) == false)
        {
            info.LastUse = Time.time;
            info.Spend(1);
            CountInventoryObject(Inventory[index], 1);
        }
        UseInventoryObject(Inventory[index], 1);

        // Spend can drive the shop's visible count below zero; that case is only logged.
        if (info.VisibleCount < 0)
        {
            Debug.LogError("Item " + itemEnum.ToString() + " buyed count < 0!");
        }
    }

    /// <summary>
    /// Dispatches the item by its base type. The use is recorded in NetStat, and in a network game
    /// it is sent to the server, except for the rocket launcher, whose callback sends it.
    /// </summary>
    protected void UseInventoryObject(InventoryObject inventoryObject, int countDelta)
    {
        BaseCharacterController allyToSpeak = null;

        var itemEnum = inventoryObject.ItemObject.BaseType();
        NetStat.UseItem(inventoryObject.ItemObject.ToString(), countDelta);

        if (MainController.IsNetworkGame)
        {
            if (itemEnum != ItemEnum.ROCKET_LAUNCHER)
            {
                MainController.Instance.Network.Game.SendItemUse(inventoryObject);
            }
        }

        switch (itemEnum)
        {
            case ItemEnum.GRENADE:
                StartCoroutine(ThrowGrenade(inventoryObject.ItemObject));
                // A random character from CharacterManager.Enemies, if there is one, says the
                // grenade phrase.
                allyToSpeak = CharacterManager.Enemies.GetRandom();
                if (allyToSpeak != null)
                    allyToSpeak.Say(VoiceSystem.Phrases.Grenade);
                break;
            
            case ItemEnum.MOLOTOV:
                StartCoroutine(ThrowMolotov(inventoryObject.ItemObject));
                allyToSpeak = CharacterManager.Enemies.GetRandom();
                if (allyToSpeak != null)
                    allyToSpeak.Say(VoiceSystem.Phrases.Grenade);
                break;
            
            case ItemEnum.AID_KIT:
                UseAidKit();
                break;
            
            case ItemEnum.DRONE:
                UseDrone();
                break;
            
            case ItemEnum.ROCKET_LAUNCHER:
                UseRocketLauncher();
                break;
        }
    }

    /// <summary>
    /// Coroutine that enters USE_OBJECT, puts a frag grenade in hand, aims and plays the throw
    /// animation. It then waits the item's UseTime and returns to the state it started from. The
    /// projectile itself is launched by ThrowEvent.
    /// </summary>
    protected IEnumerator ThrowGrenade(ItemEnum itemEnum)
    {
        var wasState = CharacterState;
        ChangeCharacterState(CharacterStateEnum.USE_OBJECT);

        WeaponController.SetGrenadeType(WeaponController.GrenadeType.FRAG);
        WeaponController.SetGrenadeState(true);

        Aim();

        AnimationController.ThrowGrenade();
        yield return new WaitForSeconds(StaticData.Instance.ItemObjectData.GetItemObject(itemEnum).UseTime);

        ChangeCharacterState(wasState);
    }

    /// <summary>
    /// Same sequence as ThrowGrenade with a molotov in hand, except that the animation starts
    /// before Aim is called.
    /// </summary>
    protected IEnumerator ThrowMolotov(ItemEnum itemEnum)
    {
        var wasState = CharacterState;
        ChangeCharacterState(CharacterStateEnum.USE_OBJECT);

        WeaponController.SetGrenadeType(WeaponController.GrenadeType.MOLOTOV);
        WeaponController.SetGrenadeState(true);

        AnimationController.ThrowGrenade();
        Aim();
        yield return new WaitForSeconds(StaticData.Instance.ItemObjectData.GetItemObject(itemEnum).UseTime);

        ChangeCharacterState(wasState);
    }

    /// <summary>
    /// Decrements the count only when enough items remain, so the count never goes negative.
    /// Otherwise nothing changes and no stat is recorded. The level's use stat is indexed by the
    /// item enum's integer value.
    /// </summary>
    protected void CountInventoryObject(InventoryObject inventoryObject, int countDelta)
    {
        if (inventoryObject.Count < countDelta)
        {
            return;
        }

        inventoryObject.Count -= countDelta;

        BattleController.LevelStats.ItemsUsed[(int) inventoryObject.ItemObject] += countDelta;

    }

    /// <summary>
    /// Heals the player to full health and armor, or the attached weapon system to its max health.
    /// The clip plays at whichever of the two was healed, then the inventory HUD and the heal
    /// particles are refreshed.
    /// </summary>
    protected void UseAidKit()
    {
        Vector3 soundPoint = Vector3.zero;
        if(AttachedWeaponSystem == null)
        {
            CharacteristicsController.GetHeal(CharacteristicsController.GetMaxHp());
            CharacteristicsController.RestoreHealthy();
            SetArmorAction(CharacteristicsController.CurrentArmor, CharacteristicsController.GetMaxArmor());
            soundPoint = transform.position;
        }
        else
        {
            AttachedWeaponSystem.GetHeal(AttachedWeaponSystem.GetMaxHealth());
            soundPoint = AttachedWeaponSystem.transform.position;
        }

        AudioSource.PlayClipAtPoint(AidKitUseAudioClip, soundPoint);

        UpdateInventoryObjectsAction(Inventory.ToArray());

        if (HealParticles != null && EffectsManager.IsDamageTypeApplicable(DamageType.HEAL))
        {
            var effect = new EffectOverTimeType()
            {
                EffectType = DamageType.HEAL,
                Power = 0,
                TickDuration = 1,
                TicksCount = 1,
                Particles = HealParticles,
                Visible = true
            };
            EffectsManager.ApplyEffectOverTime(effect, WeaponType.NATURAL_POWER, this);
        }
    }

    /// <summary>
    /// Switches the hand weapon to the rocket launcher and drops the camera zoom; the item is
    /// charged later, when it is fired.
    /// </summary>
    protected void UseRocketLauncher()
    {
        WeaponController.SetRocketLauncherWeapon();
        CameraController.Unaim();
        UpdateInventoryObjectsAction(Inventory.ToArray());
    }

    protected void UseDrone()
    {
        var levelSettings = MainController.Instance.BattleController.LevelSettings;
        // The drone spawns above the player by the level's vertical offset, with the player's
        // rotation.
        Vector3 startPos = new Vector3(this.transform.position.x, this.transform.position.y + levelSettings.DroneSpawnVertivalOffset, this.transform.position.z);

        var spawnPool = PoolManager.Pools[PoolName.POOLS[PoolTypes.CHARACTER_POOL]];
        var spawnInstance = spawnPool.Spawn(DronePrefab.transform, startPos, this.transform.rotation);
        CurrentDrone = spawnInstance.GetComponent<AICharacterController>();

        if (levelSettings.AllyDronePathPoint == null)
        {
            // A missing path point is only logged; the drone still spawns and receives its AI.
            UnityEngine.Debug.LogWarning("AllyDronePathPoint in LevelSettings is null! Please connect poor little dronie with his path.");
        }

        // The drone is given the player's level before its AI is attached.
        CurrentDrone.CharacteristicsController.SetLevel(CharacteristicsController.Level);
        AIFactory.GiveBrainsTo(CurrentDrone, levelSettings.AllyDronePathPoint);

        UpdateInventoryObjectsAction(Inventory.ToArray());
    }

    /// <summary>
    /// Switching is allowed only in COVER or DEF with an idle weapon. The following CoverInput
    /// turns DEF into COVER and has no effect when already in cover.
    /// </summary>
    public void SwitchWeaponInput()
    {
        if (CharacterState != CharacterStateEnum.COVER && CharacterState != CharacterStateEnum.DEF)
        {
            return;
        }

        if (WeaponController.WeaponState != WeaponStateEnum.IDLE)
        {
            return;
        }

        WeaponController.SwitchWeapon();

        CoverInput();
    }

    /// <summary>
    /// Returns the first bullet-mask hit within 200 units of the camera. Otherwise it returns the
    /// point 200 units along the normalized ray, e.g. an origin at (0,0,0) looking along +z gives
    /// (0,0,200).
    /// </summary>
    public override Vector3 GetAimPoint()
    {
        RaycastHit cameraCheckHit;
        var cameraRay = CameraController.GetCameraRay();
        if (Physics.Raycast(cameraRay, out cameraCheckHit, AIM_POINT_MAX_DIST, WeaponController.BulletLayerMask))
        {
            return cameraCheckHit.point;
        }

        return cameraRay.origin + (cameraRay.direction.normalized * AIM_POINT_MAX_DIST);
    }

    protected override void GetDamageHandler(int damage, WeaponHitInfo hitInfo)
    {
        base.GetDamageHandler(damage, hitInfo);

        var maxHp = CharacteristicsController.GetMaxHp();
        SetHealthAction(CharacteristicsController.CurrentHp, maxHp);
        SetArmorAction(CharacteristicsController.CurrentArmor, CharacteristicsController.GetMaxArmor());

        // Tracks the lowest health fraction reached in the level, e.g. 30 HP of 120 records 0.25
        // if it is lower than the stored value.
        var healthPart = CharacteristicsController.CurrentHp/(float)maxHp;
        BattleController.LevelStats.LowestHealthPercent = Mathf.Min(healthPart, BattleController.LevelStats.LowestHealthPercent);
    }

    protected override void GetHealHandler(int heal)
    {
        base.GetHealHandler(heal);
        SetHealthAction(CharacteristicsController.CurrentHp, CharacteristicsController.GetMaxHp());
    }

    protected override void ThrowEvent()
    {
        var cameraRay = CameraController.GetCameraRay();
        // The grenade follows the camera ray and is given the last remembered enemy, which may be
        // null.
        WeaponController.ThrowGrenade(cameraRay, m_LastEnemyInsight);
        
        UpdateInventoryObjectsAction(Inventory.ToArray());
    }

    /// <summary>
    /// Last enemy targeted by the crosshair or the magnet, and the time after which LateUpdate
    /// forgets it.
    /// </summary>
    BaseCharacterController m_LastEnemyInsight;
    float m_LastEnemyForgetTime;

    /// <summary>
    /// Cooldown check: with LastUse 10 and CoolDown 5, the item is usable once Time.time exceeds
    /// 15. A LastUse of exactly 0 counts as never used.
    /// </summary>
    bool CanUseInventoryObject(ItemObject itemObject, ItemStateInfo info)
    {
        // check item cooldown
        bool res = Time.time > info.LastUse + itemObject.CoolDown || info.LastUse == 0f;

        // check drone existence
        if (itemObject.ItemType.IsEqualBase(ItemEnum.DRONE))
        {
            res = res && (CurrentDrone == null || CurrentDrone.CharacteristicsController.IsDead);
        }
        
        return res;
    }

    /// <summary>
    /// Rebuilds the weapon slot array. In a network game it comes from the network player's primary
    /// and secondary ids; offline it comes from the equipped armory slots.
    /// </summary>
    public void UpdateWeaponSlots()
    {
        var armory = Armory.Instance;
        List<WeaponSlot> slots = new List<WeaponSlot>();
        if (MainController.IsNetworkGame)
        {
            // With embedded weapons, the first existing slot's container is passed for both
            // generated slots. A secondary slot is added only for an id above 0.
            var container = UseEmbeddedWeapons ? WeaponController.WeaponSlots[0].WeaponInfoContainer : null;
            var primarySlot = armory.NetGenerateWeaponSlot(NetPlayer.PrimaryWeaponId, container);

            if (primarySlot != null)
            {
                var slotInfo = new WeaponSlot()
                {
                    WeaponInfoContainer = primarySlot.WeaponTemplate.Weapon,
                    WeaponShopSlot = primarySlot
                };

                slots.Add(slotInfo);
            }

            if (NetPlayer.SecondaryWeaponId > 0)
            {
                container = UseEmbeddedWeapons ? WeaponController.WeaponSlots[0].WeaponInfoContainer : null;
                var secondarySlot = armory.NetGenerateWeaponSlot(NetPlayer.SecondaryWeaponId, container);
                var slotInfo = new WeaponSlot()
                {
                    WeaponInfoContainer = secondarySlot.WeaponTemplate.Weapon,
                    WeaponShopSlot = secondarySlot
                };

                slots.Add(slotInfo);
            }

            WeaponController.WeaponSlots = slots.ToArray();
        }
        else
        {
            // With nothing equipped, the first bought weapon is equipped as primary, so at least
            // one bought weapon must exist.
            if (armory.GetEquippedPrimaryWeaponSlot() == null
                && armory.GetEquippedSecondaryWeaponSlot() == null)
            {
                var buyedWeaponSlot = armory.GetBuyedWeaponSlots();
                armory.EquipMainCharacterPrimaryWeapon(buyedWeaponSlot[0]);
            }

            WeaponSlot primarySlot = new WeaponSlot();
            bool primary = true;
            if (armory.GetEquippedPrimaryWeaponSlot() != null)
            {
                primarySlot.WeaponShopSlot = armory.GetEquippedPrimaryWeaponSlot();
            }
            else
            {
                // Without a primary, the secondary fills the first slot alone. A second slot is
                // added only when both are equipped.
                primary = false;
                primarySlot.WeaponShopSlot = armory.GetEquippedSecondaryWeaponSlot();
            }
            primarySlot.WeaponInfoContainer = primarySlot.WeaponShopSlot != null ? primarySlot.WeaponShopSlot.WeaponTemplate.Weapon : null;
            slots.Add(primarySlot);
            if (armory.GetEquippedSecondaryWeaponSlot() != null && primary)
            {
                primarySlot = new WeaponSlot();
                primarySlot.WeaponShopSlot = armory.GetEquippedSecondaryWeaponSlot();
                primarySlot.WeaponInfoContainer = primarySlot.WeaponShopSlot != null ? primarySlot.WeaponShopSlot.WeaponTemplate.Weapon : null;
                slots.Add(primarySlot);

            }

            WeaponController.WeaponSlots = slots.ToArray();
        }
    }

    /// <summary>
    /// Rebuilds the battle inventory from scratch. In DeathMatch it takes every PvP item slot with
    /// a positive battle count. In other modes it takes the equipped items, and equipped items with
    /// no battle count left are unequipped.
    /// </summary>
    public void UpdateInventorySlots()
    {
        if (MainController.GameMode == GameMode.DeathMatch)
        {
            Inventory.Clear();
            foreach (var item in Armory.Instance.GetItemSlots())
            {
                if (!item.IsPvP()) continue;
                var count = item.GetBattleCount();
                if (count <= 0) continue;

                Inventory.Add(new InventoryObject()
                {
                    ItemObject = item.ItemTemplate.ItemType,
                    Count = count
                });
            }
        }
        else
        {
            Inventory.Clear();
            foreach (var slot in Armory.Instance.GetEquipedItems())
            {
                var count = slot.GetBattleCount();
                if (count > 0)
                {
                    Inventory.Add(new InventoryObject
                    {
                        ItemObject = slot.ItemTemplate.ItemType,
                        Count = count
                    });
                }
                else
                {
                    Armory.Instance.UnequipItem(slot);
                }
            }
        }
    }
}
