/*
 * Runs a helicopter boss fight in timed weapon phases. The turret fires from the front waypoint,
 * rockets fire from the back one, and all weapons fire together once 150 seconds have passed since
 * spawn. Each Invoke call checks the phase timers and orders both the move and the weapon switch.
 * DelayedWeaponSwitch, a coroutine on the subject, arms the new weapons after a delay;
 * m_WeaponSwitchingInProcess holds off further switches until it ends. Between moves the boss
 * drifts to random spots inside the active waypoint's box. Damage effects are driven apart from
 * Invoke, by a forced-update callback that compares health against three thresholds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIOpBossHelicopterPhases : IAIOperation
{
    /// <summary>
    /// A SWITCH_TO_* value without DELAY is how many seconds the current phase lasts, counted from
    /// m_LastWeaponSwitch; SWITCH_TO_ALL_WEAPONS is counted from spawn instead. A *_DELAY value is
    /// how long the coroutine waits before the new weapons lock on.
    /// </summary>
    private class TimeConstants
    {
        public const float SWITCH_TO_TURRET = 10.0f;
        public const float SWITCH_TO_ROCKETS = 20.0f;
        public const float SWITCH_TO_ALL_WEAPONS = 150.0f;
        public const float SWITCH_TO_TURRET_DELAY = 0.0f;
        public const float SWITCH_TO_ROCKETS_DELAY = 3.0f;
        public const float SWITCH_TO_ALL_WEAPONS_DELAY = 3.0f;
        public const float CHANGE_POSITION = 5.0f;
    }

    private class DamageConstants
    {
        /// <summary>
        /// Fractions of full health: the damage state steps to Low below 0.8, to Medium below 0.5
        /// and to High below 0.2.
        /// </summary>
        public const float LOW_DAMAGE = 0.8f;
        public const float MEDIUM_DAMAGE = 0.5f;
        public const float HIGHT_DAMAGE = 0.2f;
    }

    private enum WeaponState
    {
        None,
        Turret,
        Rockets,
        AllWeapons
    }

    private WeaponState m_WeaponState;
    private enum DamageState
    {
        None,
        Low,
        Medium,
        High
    }

    private DamageState m_DamageState;
    /// <summary>
    /// Set the moment a switch coroutine starts and cleared once its weapons are locked; while it
    /// is set, Invoke starts no other phase change.
    /// </summary>
    private bool m_WeaponSwitchingInProcess = false;
    private float m_LastWeaponSwitch;
    private float m_LastPosChange;
    private float m_SpawnTime;

    // waypoint attributes
    private WayPoint m_FrontPoint;
    private BoxCollider2D m_FrontBox;
    private WayPoint m_BackPoint;
    private BoxCollider2D m_BackBox;

    private HoverMovementSystem m_MovementSystem;
    private WeaponSystem m_Turret;
    private WeaponSystem m_RocketLauncherLeft;
    private WeaponSystem m_RocketLauncherRight;

    /// <summary>
    /// Direct children named ExplosionAndEffect, kept in transform order; damage state N lights
    /// entry N-1, so their order decides which effect belongs to which stage.
    /// </summary>
    private List<GameObject> m_ExplosionsAndEffects = new List<GameObject>();

    public AIOpBossHelicopterPhases(AIStrategy strategy, AIStrategyContext context, WayPoint frontPoint, WayPoint backPoint)
    {
        Context = context;
        m_SpawnTime = Time.time;
        m_FrontPoint = frontPoint;
        m_FrontBox = frontPoint.GetComponentInChildren<BoxCollider2D>();
        m_BackPoint = backPoint;
        m_BackBox = backPoint.GetComponentInChildren<BoxCollider2D>();
        m_MovementSystem = Context.Subject.MovementSystem as HoverMovementSystem;

        WeaponSystem[] weaponSystems = Context.Subject.GetComponentsInChildren<WeaponSystem>();
        foreach(WeaponSystem weapon in weaponSystems)
        {
            if(weapon.name == "HelicopterTurret") m_Turret = weapon;
            if(weapon.name == "HelicopterRocketLeft") m_RocketLauncherLeft = weapon;
            if(weapon.name == "HelicopterRocketRight") m_RocketLauncherRight = weapon;
        }

        foreach(Transform child in Context.Subject.transform)
        {
            if(child.name == "ExplosionAndEffect") m_ExplosionsAndEffects.Add(child.gameObject);
        }

        // On death every damage effect is hidden and the damage state drops back to None.
        Context.Subject.OnDeath += e =>
        {
            SetDamageState(DamageState.None);
        };

        // The damage check runs through the strategy's forced updates, so damage effects keep
        // advancing no matter what Invoke does.
        strategy.AddToForceUpdate(() =>
        {
            CheckDamageState();
        });

        // Startup: effects hidden, player targeted, then a move to the front point and the turret
        // armed with no delay.
        SetDamageState(DamageState.None);
        Context.Subject.Target = CharacterManager.Player;
        m_MovementSystem.LockTarget = true;
        GoToPoint(m_FrontPoint);
        SwitchWeapon(WeaponState.Turret);
    }

    public override AIOpStatus Invoke()
    {
        // AllWeapons is final; once it is reached this block is skipped for good.
        if(!m_WeaponSwitchingInProcess && m_WeaponState != WeaponState.AllWeapons)
        {
            if(Time.time > m_SpawnTime + TimeConstants.SWITCH_TO_ALL_WEAPONS)
            {
                GoToPoint(m_FrontPoint);
                SwitchWeapon(WeaponState.AllWeapons);
            }

            // Example cycle: turret armed at t=0; after t=20 the boss heads back and rockets arm
            // at t=23; after t=33 it returns to the front and the turret arms at once.
            switch(m_WeaponState)
            {
                case WeaponState.Turret:
                    if(Time.time > m_LastWeaponSwitch + TimeConstants.SWITCH_TO_ROCKETS)
                    {
                        GoToPoint(m_BackPoint);
                        SwitchWeapon(WeaponState.Rockets, true);
                    }
                    break;
                case WeaponState.Rockets:
                    if(Time.time > m_LastWeaponSwitch + TimeConstants.SWITCH_TO_TURRET)
                    {
                        GoToPoint(m_FrontPoint);
                        SwitchWeapon(WeaponState.Turret);
                    }
                    break;
            }
        }

        // After 5 s without a new move order, and only once the current path is finished, the boss
        // shifts to a new spot inside the box.
        if(!m_MovementSystem.IsPathFollowing && Time.time > m_LastPosChange + TimeConstants.CHANGE_POSITION)
        {
            ChangePosition();
        }

        return AIOpStatus.InWork;
    }

    private void GoToPoint(WayPoint point)
    {
        m_MovementSystem.FollowToPoint(point, false);
        m_LastPosChange = Time.time;
    }

    private void ChangePosition()
    {
        // Trace with box width 10 (half 5) and the boss 2 right of centre: safeDist = 5 - (10 - 3)
        // * 0.5 = 1.5, so the new x lands 1.5 to 5 left of centre. The target is on the far side
        // and the clamp keeps it within the half-width.
        BoxCollider2D box = m_WeaponState == WeaponState.Rockets ? m_BackBox : m_FrontBox;
        Vector3 boxPos = box.transform.position;
        float dif = Context.Subject.transform.position.x - boxPos.x;
        float boxColSize = box.size.x * 0.5f;
        float safeDist = boxColSize - (box.size.x - (boxColSize - Mathf.Abs(dif))) * 0.5f;
        float xPos = boxPos.x + Mathf.Clamp((safeDist + (boxColSize - safeDist) * UnityEngine.Random.value) * -Mathf.Sign(dif), -boxColSize, boxColSize);
        Vector3 targetPoint = new Vector3(xPos, boxPos.y, boxPos.z);
        m_MovementSystem.RunToPoint(targetPoint, 0.1f, true);
        m_LastPosChange = Time.time;
    }

    private void SetDamageState(DamageState damageState)
    {
        // Effects build up: None hides them all, and each higher state turns on one more without
        // hiding the earlier ones.
        if(damageState == DamageState.None) m_ExplosionsAndEffects.ForEach(e => e.SetActive(false) );
        else m_ExplosionsAndEffects[(int)damageState - 1].SetActive(true);

        m_DamageState = damageState;
    }

    private void CheckDamageState()
    {
        // The state moves at most one step per call, so a sudden drop to 0.1 health reaches High
        // over three calls; High has no case and stays put.
        switch(m_DamageState)
        {
            case DamageState.Low:
                if(Context.Subject.CharacteristicsController.HealthFactor < DamageConstants.MEDIUM_DAMAGE)
                {
                    SetDamageState(DamageState.Medium);
                }
                break;
            case DamageState.Medium:
                if(Context.Subject.CharacteristicsController.HealthFactor < DamageConstants.HIGHT_DAMAGE)
                {
                    SetDamageState(DamageState.High);
                }
                break;
            case DamageState.None:
                if(Context.Subject.CharacteristicsController.HealthFactor < DamageConstants.LOW_DAMAGE)
                {
                    SetDamageState(DamageState.Low);
                }
                break;
        }
    }

    private void SwitchWeapon(WeaponState weapon, bool withStop = false)
    {
        // Used for the move to rockets: every weapon is unlocked, so nothing fires during the 3 s
        // arming delay.
        if(withStop) SetWeaponsTargets(false, false, false);

        switch(weapon)
        {
            case WeaponState.Turret: Context.Subject.StartCoroutine(DelayedWeaponSwitch(weapon, TimeConstants.SWITCH_TO_TURRET_DELAY)); break;
            case WeaponState.Rockets: Context.Subject.StartCoroutine(DelayedWeaponSwitch(weapon, TimeConstants.SWITCH_TO_ROCKETS_DELAY)); break;
            case WeaponState.AllWeapons: Context.Subject.StartCoroutine(DelayedWeaponSwitch(weapon, TimeConstants.SWITCH_TO_ALL_WEAPONS_DELAY)); break;
            case WeaponState.None: Context.Subject.StartCoroutine(DelayedWeaponSwitch(weapon, 0.0f)); break;
            default: Context.Subject.StartCoroutine(DelayedWeaponSwitch(weapon, 0.0f)); break;
        }
    }

    private void SetWeaponsTargets(bool turret, bool rocketLauncherLeft, bool rocketLauncherRight)
    {
        BaseCharacterController newTarget = turret ? CharacterManager.Player : null;
        // A null target with false unlocks the weapon; true locks it onto the player.
        m_Turret.LockTarget(newTarget, newTarget != null);

        newTarget = rocketLauncherLeft ? CharacterManager.Player : null;
        m_RocketLauncherLeft.LockTarget(newTarget, newTarget != null);

        newTarget = rocketLauncherRight ? CharacterManager.Player : null;
        m_RocketLauncherRight.LockTarget(newTarget, newTarget != null);
    }

    private IEnumerator DelayedWeaponSwitch(WeaponState weapon, float delay)
    {
        // StartCoroutine runs this body up to its first yield at once, so the flag is already set
        // when SwitchWeapon returns; with zero delay the whole switch finishes in that same call.
        m_WeaponSwitchingInProcess = true;
        if(delay > 0.0f) yield return new WaitForSeconds(delay);
        switch(weapon)
        {
            case WeaponState.Turret:
                SetWeaponsTargets(true, false, false);
                break;
            case WeaponState.Rockets:
                SetWeaponsTargets(false, true, true);
                break;
            case WeaponState.AllWeapons:
                SetWeaponsTargets(true, true, true);
                break;
            case WeaponState.None:
                SetWeaponsTargets(false, false, false);
                break;
            default:
                SetWeaponsTargets(false, false, false);
                break;
        }

        // The phase and its timestamp change only after the weapons are set, so phase timers count
        // from arming, not from the order.
        m_WeaponState = weapon;
        m_WeaponSwitchingInProcess = false;
        m_LastWeaponSwitch = Time.time;
    }
}
