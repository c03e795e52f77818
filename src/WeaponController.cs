/*
 * Runs a character's weapons. ResetWeaponSlots builds one BaseWeapon per WeaponSlot, plus an
 * optional rocket launcher added last, and CurrentWeaponIndex selects the active one. Fire checks
 * ammo and cadence, then spawns pooled bullets spread within the weapon's error cone. Skinned
 * weapons fire through the same Fire path by briefly swapping themselves into the current slot.
 * Reloading, switching and grenade throws change WeaponState and report to the UI only through the
 * public Action fields. Initialize must run before firing, because it sets the host, builds the
 * weapons and creates the fire-point transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ArrayExtension;
using Gui;
using Gui.Panels;
using PathologicalGames;
using UnityEngine;

[Serializable]
public class WeaponController : BaseController
{
    public const string PropertyName = "_VertexColorPower";

    [HideInInspector]
    public int BulletLayerMask;

    [HideInInspector]
    public CharacteristicsController CharacteristicsController;

    public Transform WeaponParent;
    public SkinnedWeapon[] SkinnedWeapons;
    public WeaponSlot[] WeaponSlots;
    public AnimationCurve FireFlashCurve;
    public float FireFlashTime;
    public bool InfinityBullets;
    public bool ExploBullets;
    public Action OnUseRocketLauncher;
    /// <summary>
    /// Index order is slot order, then the rocket launcher if one was created; CurrentWeaponIndex
    /// indexes this list.
    /// </summary>
    public readonly List<BaseWeapon> Weapons = new List<BaseWeapon>();
    [NonSerialized]
    public bool LockedByCustomAttack;
    [NonSerialized]
    public float BonusDamageFactor = 1f;
    /// <summary>
    /// Maps each weapon renderer to its sharedMaterials as they were when the weapons were created;
    /// ResetWeaponSlots rebuilds it, and Dictionary.Add throws if two weapons share a renderer.
    /// </summary>
    public Dictionary<Renderer, Material[]> RendererMaterialDictionary = new Dictionary<Renderer, Material[]>();
    private BaseCharacterController m_Host;
    private Material m_CharacterMaterial;
    /// <summary>
    /// Time of the last shot, used by Update to drive the flash curve; it is only set when a
    /// character material was found.
    /// </summary>
    private float m_FireFlashStartTime;
    private float m_LastFlashValue;
    /// <summary>
    /// Set by DoCustomAttack and copied into every bullet's DestPoint.
    /// </summary>
    private Vector3 m_TargetPosition;

    public BaseWeapon CurrentWeapon
    {
        get
        {
            // Null when the index is past the list, for example before ResetWeaponSlots or when
            // there are no slots.
            return Weapons.Count > CurrentWeaponIndex ? Weapons[CurrentWeaponIndex] : null;
        }
    }

    private BaseWeapon OtherWeapon
    {
        get
        {
            // Next slot after the current one, wrapping; with 2 slots and index 1 this gives
            // (1+1)%2 = 0.
            return WeaponSlots.Length > 1 ? Weapons[(CurrentWeaponIndex + 1) % WeaponSlots.Length] : null;
        }
    }

    public WeaponStateEnum WeaponState { get; private set; }

    public int CurrentWeaponIndex { get; private set; }

    private CharacterGroup m_RelationGroup;

    public void SetRelationGroup(CharacterGroup relationGroup)
    {
        m_RelationGroup = relationGroup;
    }

    private Transform m_FirePointTransform;

    public void SetParentTransform(Transform parent)
    {
        // m_FirePointTransform only exists after Initialize, so this must be called afterwards.
        m_FirePointTransform.parent = parent;
    }

    public void SetRenderer(Renderer renderer)
    {
        // Reading renderer.material gives this renderer its own material instance, so the flash
        // tints only this character; renderers whose shader lacks the property are ignored.
        if (renderer != null && renderer.material.HasProperty(PropertyName))
        {
            m_CharacterMaterial = renderer.material;
        }
    }

    public void SetModelsVisible(bool value)
    {
        foreach (var weapon in Weapons)
        {
            var wRenderer = weapon.WeaponScript.WeaponRenderer;
            if (wRenderer)
            {
                wRenderer.enabled = value;
            }
        }
    }

    public void Update()
    {
        if (CurrentWeapon != null)
        {
            CurrentWeapon.Update();
            // Error angle normalized to its min..max range, then scaled by enhancement accuracy;
            // min 1, max 5, current 3 and multiplier 0.8 give 0.5 × 0.8 = 0.4.
            OnSetErrorAngle((CurrentWeapon.CurrentErrorAngle - CurrentWeapon.WeaponInfoContainer.MinErrorAngle) / (CurrentWeapon.WeaponInfoContainer.MaxErrorAngle - CurrentWeapon.WeaponInfoContainer.MinErrorAngle) * GetAccuracyMultiplier());

            // Seconds of flash left, clamped to 0..1; with FireFlashTime 0.2 and 0.05 s after a
            // shot this is 0.15, and it is 0 once the flash has ended.
            var normFlashTime = Mathf.Clamp01(m_FireFlashStartTime + FireFlashTime - Time.time);
            var flashValue = FireFlashCurve.Evaluate(normFlashTime);
            // The material is written only when the curve value changes, so no SetFloat call is
            // made once the flash has settled.
            if (m_LastFlashValue != flashValue)
            {
                m_LastFlashValue = flashValue;
                if (m_CharacterMaterial != null)
                {
                    m_CharacterMaterial.SetFloat(PropertyName, m_LastFlashValue);
                }
                if (CurrentWeapon.HasVertexColor)
                {
                    CurrentWeapon.Material.SetFloat(PropertyName, m_LastFlashValue);
                }
            }
        }
    }

    public void ResetWeaponSlots()
    {
        foreach (var weapon in Weapons)
        {
            // Every existing weapon object is destroyed before the list is rebuilt, so calling
            // this again replaces the weapons instead of adding to them.
            Destroy(weapon.WeaponScript.gameObject);
        }
        RendererMaterialDictionary.Clear();
        Weapons.Clear();
        CurrentWeaponIndex = 0;

        foreach (var weaponSlot in WeaponSlots)
        {
            var newWeapon = CreateWeapon(weaponSlot);
            newWeapon.Customization();
            Weapons.Add(newWeapon);
            if (newWeapon.WeaponScript.WeaponRenderer)
            {
                RendererMaterialDictionary.Add(newWeapon.WeaponScript.WeaponRenderer, newWeapon.WeaponScript.WeaponRenderer.sharedMaterials);
            }
        }
        if (RocketLauncherContainer)
        {
            var weaponInfo = RocketLauncherContainer;
            // Alien players build their launcher slot from the first weapon slot's info instead of
            // RocketLauncherContainer.
            if (m_Host.NetPlayer && m_Host.NetPlayer.Race == NetClient.Core.NetPlayerRace.Alien)
            {
                weaponInfo = WeaponSlots[0].WeaponInfoContainer;
            }
            var rpgWeaponShopSlot = Armory.Instance.NetGenerateWeaponSlot(Armory.Instance.GetRpgSlot().WeaponTemplate.NetSlotId, weaponInfo);
            // The launcher ends up at index WeaponSlots.Length. It gets no Customization call,
            // SwitchWeapon() never cycles to it, and the enhancement getters skip it because its
            // index is not below WeaponSlots.Length.
            m_RocketLauncherBaseWeapon = CreateWeapon(new WeaponSlot() { WeaponInfoContainer = rpgWeaponShopSlot.WeaponTemplate.Weapon, WeaponShopSlot = rpgWeaponShopSlot });
            Weapons.Add(m_RocketLauncherBaseWeapon);

            if (m_RocketLauncherBaseWeapon.WeaponScript.WeaponRenderer)
            {
                RendererMaterialDictionary.Add(m_RocketLauncherBaseWeapon.WeaponScript.WeaponRenderer, m_RocketLauncherBaseWeapon.WeaponScript.WeaponRenderer.sharedMaterials);
            }
        }

        if (CurrentWeapon != null)
        {
            CurrentWeapon.SetActiveWeapon(true);
            CurrentWeapon.Initialize();
        }
        SetWeapons();
        foreach (var weapon in Weapons)
        {
            // Every weapon, including inactive ones and the launcher, is attached to the host.
            weapon.WeaponScript.AttachOverrider(m_Host);
        }
    }

    public void Initialize(BaseCharacterController host)
    {
        base.Initialize();
        // The host must be set before ResetWeaponSlots, which reads m_Host.NetPlayer and attaches
        // weapons to it.
        m_Host = host;
        ResetWeaponSlots();
        if (SetAmmoAction != null)
        {
            // CurrentWeapon is dereferenced here, so this needs at least one weapon once a
            // listener is set.
            SetAmmoAction(CurrentWeapon.CurrentAmmoInClip, CurrentWeapon.WeaponInfoContainer.AmmoInClip, false);
        }

        m_FirePointTransform = new GameObject("FirePoint").transform;

        foreach (var item in GrenadeContainer)
        {
            if (item.ObjectInHand)
            {
                item.ObjectInHand.SetActive(false);
            }
        }
    }

    public override void Reset()
    {
        // Restarts the attack-group counter that Fire stamps on bullets.
        m_AttackGroup = 0;
        if (CurrentWeapon)
        {
            CurrentWeapon.Reset();
        }
    }

    private BaseWeapon CreateWeapon(WeaponSlot weaponSlot)
    {
        // Each weapon gets its own instance of the prefab, placed at the origin of WeaponParent
        // and left inactive until selected.
        var inWorldWeapon = (GameObject)Instantiate(weaponSlot.WeaponInfoContainer.WeaponPrefab);
        if (WeaponParent == null)
        {
            Debug.LogWarning("WeaponController->CreateWeapon: WeaponParent is null!");
        }
        inWorldWeapon.transform.parent = WeaponParent;
        inWorldWeapon.transform.localPosition = Vector3.zero;
        inWorldWeapon.transform.localRotation = Quaternion.identity;

        var newWeapon = new BaseWeapon
        {
            WeaponInfoContainer = weaponSlot.WeaponInfoContainer,
            WeaponScript = inWorldWeapon.GetComponent<WeaponScript>(),
            WeaponShopSlot = weaponSlot.WeaponShopSlot
        };

        newWeapon.SetActiveWeapon(false);
        newWeapon.Initialize();
        newWeapon.WeaponShopSlot = weaponSlot.WeaponShopSlot;
        return newWeapon;
    }

    public void DoCustomAttack(int index, Vector3 targetPosition)
    {
        m_TargetPosition = targetPosition;
        // Stays set here; nothing in this class clears it.
        LockedByCustomAttack = true;
        m_Host.AnimationController.PlayCustomAttack(index);
        m_Host.MovementSystem.IgnoreLookCommands(true, 0f);
    }

    /// <summary>
    /// Fires a skinned weapon once with a full clip and no cadence wait. Reload fills its clip, and
    /// m_LastFireTime = 0 lets the fire-rate check pass whenever Time.time exceeds the fire rate.
    /// The shot goes straight along the muzzle's forward axis. It returns false for an index past
    /// the array, or when Fire does not shoot.
    /// </summary>
    public bool INTERNAL_FireFromSkinnedWeapon(int index)
    {
        if (index >= SkinnedWeapons.GetLength())
        {
            return false;
        }

        // Fire reads CurrentWeapon, so an empty list gets a null placeholder at index 0 to hold
        // the swapped-in weapon, and the list is cleared again afterwards.
        var tempList = Weapons.Count == 0;
        if (tempList)
        {
            Weapons.Add(null);
        }

        var tempBaseWeapon = Weapons[CurrentWeaponIndex];
        var tempInfinityBullets = InfinityBullets;
        SkinnedWeapons[index].Weapon.Reload();
        m_LastFireTime = 0;
        // Temporarily makes the skinned weapon the current weapon so that Fire uses its ammo,
        // muzzle and bullet settings; the original is put back after the shot.
        Weapons[CurrentWeaponIndex] = SkinnedWeapons[index].Weapon;

        var muzzleTransform = SkinnedWeapons[index].Weapon.WeaponScript.MuzzleFlashTransform;
        var ray = new Ray(muzzleTransform.position, muzzleTransform.forward);
        var result = Fire(ray);

        Weapons[CurrentWeaponIndex] = tempBaseWeapon;
        InfinityBullets = tempInfinityBullets;
        if (tempList)
        {
            Weapons.Clear();
        }

        return result;
    }

    public bool ManualFireFromSkinnedWeapon(int index, Vector3 target)
    {
        if (index >= SkinnedWeapons.GetLength())
        {
            return false;
        }

        var skinnedWeapon = SkinnedWeapons[index];
        // Aims from the muzzle toward the world-space target; the vector is not normalized, which
        // Fire handles because its spread scales with ray length.
        return DoFireFromSkinnedWeapon(skinnedWeapon, target - skinnedWeapon.Weapon.WeaponScript.MuzzleFlashTransform.position);
    }

    public bool ManualFireFromSkinnedWeapon(int index)
    {
        if (index >= SkinnedWeapons.GetLength())
        {
            return false;
        }

        var skinnedWeapon = SkinnedWeapons[index];
        return DoFireFromSkinnedWeapon(skinnedWeapon, skinnedWeapon.Weapon.WeaponScript.MuzzleFlashTransform.forward);
    }

    private bool DoFireFromSkinnedWeapon(SkinnedWeapon sw, Vector3 direction)
    {
        var tempList = Weapons.Count == 0;
        if (tempList)
        {
            Weapons.Add(null);
        }

        var tempBaseWeapon = Weapons[CurrentWeaponIndex];
        // Each skinned weapon keeps its own last-fire time, swapped in here and saved back after
        // the shot, so its cadence is independent of the held weapon's.
        m_LastFireTime = sw.ManualLastFireTime;
        Weapons[CurrentWeaponIndex] = sw.Weapon;

        var muzzleTransform = sw.Weapon.WeaponScript.MuzzleFlashTransform;
        var ray = new Ray(muzzleTransform.position, direction);
        var result = Fire(ray);

        sw.ManualLastFireTime = m_LastFireTime;
        Weapons[CurrentWeaponIndex] = tempBaseWeapon;
        if (tempList)
        {
            Weapons.Clear();
        }

        return result;
    }

    private float m_LastFireTime;

    public bool Fire(Ray ray, bool disableTrails = false)
    {
        var result = false;
        // With an empty clip a locally controlled host starts a reload and does not fire;
        // remote-controlled hosts skip this and go on to the checks below.
        if (CurrentWeapon.CurrentAmmoInClip == 0 && !m_Host.IsRemoteControlled)
        {
            StartCoroutine(Reloading());
            return result;
        }

        // FireRate works as a minimum interval in seconds: with 0.1, a second shot within 0.1 s of
        // the last returns false.
        if (!CurrentWeapon.PreFire() || Time.time - m_LastFireTime <= GetFireRate())
        {
            return result;
        }

        // Every accepted shot, even one with no bullet prefab, counts as a loud sound and updates
        // ammo and the flash.
        SoundController.ReceiveLoudSound(LoudSoundType.Regular);
        m_LastFireTime = Time.time;
        var infinityBullets = !InfinityBullets;
        CurrentWeapon.Fire(infinityBullets);
        result = true;
        SetCurrentAmmo(true);
        if (m_CharacterMaterial)
        {
            m_FireFlashStartTime = Time.time;
        }

        // Weapons without a BulletPrefab stop here, after ammo and cadence have been spent, and
        // skip the rocket-launcher hand-back below.
        if (!CurrentWeapon.WeaponInfoContainer.BulletPrefab)
        {
            return result;
        }

        var bulletsPerShot = CurrentWeapon.WeaponInfoContainer.BulletsPerShot;
        // All pellets of one shot share this value; it is a byte, so after 255 it wraps to 0.
        m_AttackGroup++;
        var aimDirection = ray.direction;
        for (var j = 0; j < bulletsPerShot; j++)
        {
            ray.direction = aimDirection;
            // The fire point sits one ray length ahead of the origin, facing along the aim, so its
            // local XY plane is perpendicular to the shot.
            m_FirePointTransform.position = ray.origin + ray.direction;
            m_FirePointTransform.LookAt(ray.origin + ray.direction * 2f);
            var onUnitSphere = UnityEngine.Random.insideUnitCircle;
            // A random point in the unit circle is scaled by length × tan(error angle × accuracy),
            // which keeps each pellet inside a cone of that half-angle; with a 4° error and 0.5
            // multiplier the offset is at most tan(2°) ≈ 0.035 per unit of distance.
            var localTarget = (Vector3)(onUnitSphere * ray.direction.magnitude * Mathf.Tan(CurrentWeapon.CurrentErrorAngle * GetAccuracyMultiplier() * Mathf.Deg2Rad));
            var worldTarget = m_FirePointTransform.TransformPoint(localTarget);
            // The spread ray is written back to ray for this pellet; each pellet starts again from
            // the original aim direction.
            ray.direction = (worldTarget - ray.origin).normalized;
            // Bullets come from the shared object pool and start at the muzzle, not at the ray
            // origin, but fly along the spread direction.
            var bullet = PoolManager.Pools[PoolName.POOLS[PoolTypes.ObjectsPool]].Spawn(CurrentWeapon.WeaponInfoContainer.BulletPrefab.transform, CurrentWeapon.WeaponScript.MuzzleFlashTransform.position, Quaternion.LookRotation(ray.direction));

            var bbs = bullet.GetComponent<BaseBulletScript>();
            if (bbs)
            {
                bbs.disableTrail = disableTrails;
                var hitEffects = new List<EffectOverTimeType>();
                if (CurrentWeapon.WeaponInfoContainer.HasExtraProperty)
                {
                    // Hit effects are attached only when the weapon info has an extra upgrade
                    // property; otherwise an empty list is used.
                    hitEffects = CurrentWeapon.WeaponInfoContainer.UpgradeWeaponInfo.EffectsList;
                }
                bbs.SetParams(
                    BulletLayerMask,
                    new WeaponHitInfo
                    {
                        ImpactForce = CurrentWeapon.WeaponInfoContainer.ImpactForce,
                        SrcPoint = ray.origin,
                        DestPoint = m_TargetPosition,
                        Direction = ray.direction,
                        Damage = Mathf.RoundToInt(GetDamage() / (float)bulletsPerShot),
                        Initiator = m_Host,
                        DamagerGroup = m_RelationGroup,
                        WeaponType = CurrentWeapon.WeaponInfoContainer.WeaponType,
                        NetSlotId = CurrentWeapon.NetSlotId,
                        EffectList = hitEffects,
                        AttackGroup = m_AttackGroup
                    },
                    (ExploBullets) ? MainController.Instance.BattleController.BonusController.ExploBulletFX : null);
            }

            var bt = bullet.GetComponent<BulletTrail>();
            if (bt)
            {
                bt.Color = CurrentWeapon.BulletTraceColor;
            }
        }
        // A rocket-launcher shot releases the lock first, because SwitchWeapon returns immediately
        // while it is set, and then returns to the weapon held before.
        if (m_RocketLauncherLock)
        {
            if (OnUseRocketLauncher != null)
            {
                OnUseRocketLauncher();
            }
            m_RocketLauncherLock = false;
            SwitchWeapon(m_RocketLauncherPrevWeaponIndex);
        }
        return result;
    }

    public void StartFire()
    {
        ChageWeaponState(WeaponStateEnum.FIRE);
    }

    public void StopFire()
    {
        ChageWeaponState(WeaponStateEnum.IDLE);
    }

    public void Reload()
    {
        // A clip count of -1 never reloads, and neither does a full clip.
        var reload = CurrentWeapon.CurrentAmmoInClip != -1 && (CurrentWeapon.CurrentAmmoInClip < CurrentWeapon.WeaponInfoContainer.AmmoInClip);
        if (reload)
        {
            StartCoroutine(Reloading());
        }
    }

    public void StopReloading()
    {
        // Reloading sees this flag on its next frame, ends without refilling the clip and clears
        // it.
        m_StopReloading = true;
        ChageWeaponState(WeaponStateEnum.IDLE);
    }

    public WeaponInfoContainer RocketLauncherContainer;
    private BaseWeapon m_RocketLauncherBaseWeapon;
    private int m_RocketLauncherPrevWeaponIndex;
    private bool m_RocketLauncherLock;
    private bool m_StopReloading;

    private int m_NewWeaponIndex;
    private GrenadeType m_CurrentGrenadeType;

    [Serializable]
    public class GrenadeContainerItem
    {
        public GrenadeType Type;
        public GameObject ObjectInHand;
        public GameObject GrenadePrefab;
    }

    public enum GrenadeType
    {
        FRAG,
        MOLOTOV,
    }

    public List<GrenadeContainerItem> GrenadeContainer;
    public float ThrowDistance;
    /// <summary>
    /// Per-shot counter stamped on each bullet's WeaponHitInfo; reset by Reset.
    /// </summary>
    private byte m_AttackGroup;

    public Vector3 ThrowGrenade(Ray lookRay, BaseCharacterController preferTarget = null)
    {
        // The grenade type comes from SetGrenadeType; with no matching container item nothing
        // spawns and Vector3.zero is returned.
        var item = GrenadeContainer.Find(x => x.Type == m_CurrentGrenadeType);
        if (item == null)
        {
            return Vector3.zero;
        }

        var parentTransform = item.ObjectInHand.transform;
        var bullet = PoolManager.Pools[PoolName.POOLS[PoolTypes.ObjectsPool]].Spawn(item.GrenadePrefab.transform, parentTransform.position, parentTransform.rotation);

        var nextPoint = Vector3.zero;

        RaycastHit hit;
        var lookOnEnemy = false;
        var doRaycast = false;
        // A hit within ThrowDistance lands the grenade at the ground below the hit point. The
        // far-point path below is used instead when nothing is hit, or when the hit is a HitBox
        // with no character owner while preferTarget is given.
        if (Physics.Raycast(lookRay, out hit, ThrowDistance, BulletLayerMask))
        {
            doRaycast = true;
            var hitBox = hit.collider.GetComponent<HitBox>();
            if (hitBox && preferTarget && !hitBox.HasCharacterOwner)
            {
                lookOnEnemy = true;
            }
            else
            {
                nextPoint = new Vector3(hit.point.x, 0, hit.point.z);
                // The hit point is flattened to y = 0 first, and a downward cast from just above
                // the real hit point replaces it with the ground point when ground is found.
                if (Physics.Raycast(hit.point + Vector3.up * 0.01f, Vector3.down, out hit, Mathf.Infinity, Layers.GroundCastMask))
                {
                    nextPoint = hit.point;
                }
            }
        }
        if (lookOnEnemy || !doRaycast)
        {
            // Takes the point ThrowDistance along the look ray, flattened. With preferTarget the
            // horizontal direction is kept but the length becomes the target's horizontal
            // distance: origin (0,2,0), direction +Z, distance 20 and target (5,0,10) give
            // (0,0,11.18).
            var finalPoint = lookRay.origin + lookRay.direction.normalized * ThrowDistance;
            var nextY = lookRay.origin.y;
            nextPoint = new Vector3(finalPoint.x, 0, finalPoint.z);
            if (preferTarget != null)
            {
                var pos = preferTarget.transform.position;
                var targetPos = new Vector3(pos.x, 0, pos.z);
                var startPos = new Vector3(lookRay.origin.x, 0, lookRay.origin.z);
                var newDir = (nextPoint - startPos).normalized;
                var newLength = (targetPos - startPos).magnitude;
                nextPoint = startPos + newDir * newLength;
                nextY = pos.y;
            }
            // nextPoint has y = 0 here, so the downward ground cast starts at height nextY + 0.01,
            // which is the look-ray height or the target's height.
            if (Physics.Raycast(nextPoint + Vector3.up * (nextY + 0.01f), Vector3.down, out hit, Mathf.Infinity, Layers.GroundCastMask))
            {
                nextPoint = hit.point;
            }
        }

        var grenadeScript = bullet.GetComponent<GrenadeScript>();
        grenadeScript.SetParams(m_Host, m_Host != null && m_Host.Relations != null ? m_Host.Relations.Group : CharacterGroup.None, nextPoint);
        grenadeScript.LayerMask = BulletLayerMask;
        // Throwing puts the grenade away: the current weapon is shown again and every in-hand
        // object is hidden.
        SetGrenadeState(false);

        return nextPoint;
    }

    /// <summary>
    /// Same spawn and setup as the ray overload, but lands at a given destination and returns the
    /// grenade script, or null when no item matches the current type.
    /// </summary>
    public GrenadeScript ThrowGrenade(Vector3 destPoint)
    {
        var item = GrenadeContainer.Find(x => x.Type == m_CurrentGrenadeType);
        if (item == null)
        {
            return null;
        }

        var parentTransform = item.ObjectInHand.transform;
        var bullet = PoolManager.Pools[PoolName.POOLS[PoolTypes.ObjectsPool]].Spawn(item.GrenadePrefab.transform, parentTransform.position, parentTransform.rotation);
        var grenadeScript = bullet.GetComponent<GrenadeScript>();
        grenadeScript.SetParams(m_Host, m_Host != null && m_Host.Relations != null ? m_Host.Relations.Group : CharacterGroup.None, destPoint);
        grenadeScript.LayerMask = BulletLayerMask;
        SetGrenadeState(false);
        return grenadeScript;
    }

    public float HideWeaponTime;
    public float GetWeaponTime;

    public void SwitchWeapon(int nextWeaponIndex, bool instant = false)
    {
        if (m_RocketLauncherLock)
        {
            return;
        }

        // Switching needs at least two weapons.
        if (Weapons.Count <= 1)
        {
            return;
        }

        if (instant)
        {
            // The instant path swaps immediately and sets WeaponState directly, so
            // ChangeWeaponStateAction is not raised.
            m_NewWeaponIndex = nextWeaponIndex;
            GetNewWeaponHandler();
            WeaponState = WeaponStateEnum.IDLE;
        }
        else
        {
            StartCoroutine(SwitchWeaponCoroutine(nextWeaponIndex));
        }
    }

    public void SwitchWeapon()
    {
        // Cycles through the slot weapons only, wrapping to 0; the rocket launcher beyond them is
        // never chosen here.
        SwitchWeapon(CurrentWeaponIndex < WeaponSlots.Length - 1 ? CurrentWeaponIndex + 1 : 0, false);
    }

    /// <summary>
    /// Waits HideWeaponTime, then GetWeaponTime, with WeaponState at SWITCH. It only records the
    /// target index and never swaps weapons itself, so the swap happens only if GetNewWeaponHandler
    /// is called during the wait. WeaponHideStartAction is called without a null check.
    /// </summary>
    private IEnumerator SwitchWeaponCoroutine(int newWeaponIndex)
    {
        WeaponState = WeaponStateEnum.SWITCH;

        WeaponHideStartAction();
        m_NewWeaponIndex = newWeaponIndex;

        var timeEnd = Time.time + HideWeaponTime;
        while (Time.time < timeEnd)
        {
            yield return null;
        }

        timeEnd = Time.time + GetWeaponTime;
        while (Time.time < timeEnd)
        {
            yield return null;
        }
        WeaponState = WeaponStateEnum.IDLE;
    }

    public void GetNewWeaponHandler()
    {
        CurrentWeapon.SetActiveWeapon(false);
        CurrentWeaponIndex = m_NewWeaponIndex;
        // While the launcher lock is set the UI is not told about weapons or ammo.
        if (!m_RocketLauncherLock)
        {
            SetWeapons();
            SetCurrentAmmo(CurrentWeapon.CurrentAmmoInClip < CurrentWeapon.WeaponInfoContainer.AmmoInClip);
        }
        CurrentWeapon.SetActiveWeapon(true);
    }

    public void SetRocketLauncherWeapon()
    {
        if (!m_RocketLauncherLock && m_RocketLauncherBaseWeapon != null)
        {
            m_RocketLauncherPrevWeaponIndex = CurrentWeaponIndex;
            // The switch is requested before the lock is set, because SwitchWeapon returns
            // immediately while locked.
            SwitchWeapon(Weapons.IndexOf(m_RocketLauncherBaseWeapon));
            m_RocketLauncherLock = true;
        }
    }

    private IEnumerator Reloading()
    {
        // The weapon is captured now, so a weapon switch during the reload still refills the
        // weapon that started it.
        var weapon = CurrentWeapon;
        if (m_Host && m_Host == CharacterManager.Player)
        {
            BattleController.LevelStats.WeaponReloaded++;
        }

        ChageWeaponState(WeaponStateEnum.RELOAD);
        // Unscaled time is used, so time scaling does not stretch the reload.
        var reloadTimeEnd = Time.unscaledTime + GetReloadTime();
        if (ReloadStartAction != null)
        {
            ReloadStartAction(reloadTimeEnd);
        }
        weapon.BeforeReload();
        var crosshairPanel = GuiController.Instance.GetPanel<CrosshairPanel>();
        while (!m_StopReloading)
        {
            if (MainController.Paused)
            {
                // While paused the end time moves forward by each frame's real time, so paused
                // time does not count toward the reload.
                reloadTimeEnd += Time.unscaledDeltaTime;
                if (ReloadStartAction != null)
                {
                    crosshairPanel.SetReloadEndTime(reloadTimeEnd);
                }
            }
            if (Time.unscaledTime > reloadTimeEnd)
            {
                break;
            }
            yield return null;
        }
        if (ReloadEndAction != null)
        {
            ReloadEndAction();
        }
        ChageWeaponState(WeaponStateEnum.IDLE);
        // Only a reload that runs to its end refills the clip; a stopped one just clears the stop
        // flag.
        if (!m_StopReloading)
        {
            weapon.Reload();
        }
        else
        {
            m_StopReloading = false;
        }
        SetCurrentAmmo(weapon.CurrentAmmoInClip < weapon.WeaponInfoContainer.AmmoInClip);
    }

    public Action<float> SetErrorAngleAction;
    public Action<WeaponStateEnum> ChangeWeaponStateAction;
    public Action<float> ReloadStartAction;
    public Action ReloadEndAction;
    public Action<int, int, bool> SetAmmoAction;
    public Action WeaponHideStartAction;
    public Action<WeaponInfoContainer, WeaponInfoContainer> SetWeaponsAction;

    private void ChageWeaponState(WeaponStateEnum newWeaponState)
    {
        // Listeners are told only about real changes; repeated StartFire or StopFire calls are
        // no-ops.
        if (WeaponState == newWeaponState)
        {
            return;
        }
        WeaponState = newWeaponState;
        if (ChangeWeaponStateAction != null)
        {
            ChangeWeaponStateAction(WeaponState);
        }
    }

    private void SetCurrentAmmo(bool canReloading)
    {
        if (SetAmmoAction != null)
        {
            SetAmmoAction(CurrentWeapon.CurrentAmmoInClip, CurrentWeapon.WeaponInfoContainer.AmmoInClip, canReloading);
        }
    }

    private void OnSetErrorAngle(float accuracyFactor)
    {
        if (SetErrorAngleAction != null)
        {
            SetErrorAngleAction(accuracyFactor);
        }
    }

    private void OnSetWeapons(WeaponInfoContainer primaryWeapon, WeaponInfoContainer secondaryWeapon)
    {
        if (SetWeaponsAction != null)
        {
            SetWeaponsAction(primaryWeapon, secondaryWeapon);
        }
    }

    private void SetWeapons()
    {
        if (CurrentWeapon != null)
        {
            OnSetWeapons(CurrentWeapon.WeaponInfoContainer, OtherWeapon != null ? OtherWeapon.WeaponInfoContainer : null);
        }
    }

    private int GetDamage()
    {
        // Base damage plus the slot's enhancement bonus, times the character and bonus factors,
        // truncated; 30 + 2 levels × 5 = 40, × 1.5 × 1 = 60.
        float additionalDamage = CurrentWeapon.WeaponInfoContainer.Damage;
        if (CurrentWeaponIndex < WeaponSlots.Length)
        {
            var armorySlot = WeaponSlots[CurrentWeaponIndex].WeaponShopSlot;
            if (armorySlot)
            {
                additionalDamage += armorySlot.GetEnhanceLevel() * armorySlot.WeaponTemplate.EnhanceSettings.DamagePerEhnance;
            }
        }
        additionalDamage *= CharacteristicsController.TotalDamageFactor * BonusDamageFactor;
        return (int)additionalDamage;
    }

    private float GetAccuracyMultiplier()
    {
        var additionalAccuracy = 0f;
        if (CurrentWeaponIndex < WeaponSlots.Length)
        {
            var armorySlot = WeaponSlots[CurrentWeaponIndex].WeaponShopSlot;
            if (armorySlot != null)
            {
                additionalAccuracy += armorySlot.GetEnhanceLevel() * armorySlot.WeaponTemplate.EnhanceSettings.AccuracyPerEhnance;
            }
        }
        // Each enhancement level lowers the spread multiplier, clamped to 0..1; 2 levels at 0.1
        // give 0.8, and 10 or more give 0, which means no spread.
        return Mathf.Clamp01(1f - additionalAccuracy);
    }

    private float GetFireRate()
    {
        var additionalFireRate = CurrentWeapon.WeaponInfoContainer.FireRate;
        if (CurrentWeaponIndex < WeaponSlots.Length)
        {
            var armorySlot = WeaponSlots[CurrentWeaponIndex].WeaponShopSlot;
            if (armorySlot != null)
            {
                // The enhancement bonus is added to the minimum shot interval, so a negative
                // per-level value shortens it.
                additionalFireRate += armorySlot.GetEnhanceLevel() * armorySlot.WeaponTemplate.EnhanceSettings.FireRatePerEhnance;
            }
        }
        return additionalFireRate;
    }

    private float GetReloadTime()
    {
        var additionalReloadTime = CurrentWeapon.WeaponInfoContainer.ReloadTime;
        if (CurrentWeaponIndex < WeaponSlots.Length)
        {
            var armorySlot = WeaponSlots[CurrentWeaponIndex].WeaponShopSlot;
            if (armorySlot != null)
            {
                additionalReloadTime += armorySlot.GetEnhanceLevel() * armorySlot.WeaponTemplate.EnhanceSettings.ReloadTimePerEhnance;
            }
        }
        return additionalReloadTime;
    }

    public void SetGrenadeType(GrenadeType type)
    {
        m_CurrentGrenadeType = type;
    }

    public void SetGrenadeState(bool active)
    {
        // A held grenade hides the current weapon and the weapon is shown again when it is put
        // away; CurrentWeapon must exist.
        CurrentWeapon.SetActiveWeapon(!active);
        if (active)
        {
            foreach (var item in GrenadeContainer)
            {
                if (item.Type == m_CurrentGrenadeType)
                {
                    item.ObjectInHand.SetActive(true);
                }
            }
        }
        else
        {
            foreach (var item in GrenadeContainer)
            {
                if (item.ObjectInHand.activeSelf)
                    item.ObjectInHand.SetActive(false);
            }
        }
    }
}
