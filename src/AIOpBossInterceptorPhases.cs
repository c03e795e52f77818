/*
 * Drives an interceptor boss that alternates two phases on timers. In the laser phase it fires
 * from the front waypoint; in the plasma phase it fires from the back one. Invoke watches the
 * timers and orders the move and the switch. The DelayedWeaponSwitch coroutine locks both cannons
 * on the player, then sets the matching weapon slot on each cannon's controller. Between moves the
 * boss wanders inside the active waypoint's box. A forced-update callback turns on damage effects
 * as health falls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIOpBossInterceptorPhases : IAIOperation
{
    private class TimeConstants
    {
        /// <summary>
        /// SWITCH_TO_PLASMA is how long the laser phase lasts and SWITCH_TO_LASER how long the
        /// plasma phase lasts, both counted from the last completed switch; the DELAY values are
        /// the waits before the cannons re-arm.
        /// </summary>
        public const float SWITCH_TO_LASER = 10.0f;
        public const float SWITCH_TO_PLASMA = 20.0f;
        public const float SWITCH_TO_LASER_DELAY = 0.0f;
        public const float SWITCH_TO_PLASMA_DELAY = 3.0f;
        public const float CHANGE_POSITION = 5.0f;
    }

    private class DamageConstants
    {
        /// <summary>
        /// Health-factor thresholds for the Low (0.8), Medium (0.5) and High (0.2) damage states.
        /// </summary>
        public const float LOW_DAMAGE = 0.8f;
        public const float MEDIUM_DAMAGE = 0.5f;
        public const float HIGHT_DAMAGE = 0.2f;
    }

    private enum WeaponState
    {
        None,
        Laser,
        Plasma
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
    /// Guards Invoke from queuing a second switch while a delayed one is still pending.
    /// </summary>
    private bool m_WeaponSwitchingInProcess = false;
    private float m_LastWeaponSwitch;
    private float m_LastPosChange;

    // waypoint attributes
    private WayPoint m_FrontPoint;
    private BoxCollider2D m_FrontBox;
    private WayPoint m_BackPoint;
    private BoxCollider2D m_BackBox;

    private HoverMovementSystem m_MovementSystem;
    private WeaponSystem m_CannonLeft;
    private WeaponSystem m_CannonRight;

    /// <summary>
    /// Direct ExplosionAndEffect children in transform order, indexed by damage state minus one.
    /// </summary>
    private List<GameObject> m_ExplosionsAndEffects = new List<GameObject>();

    public AIOpBossInterceptorPhases(AIStrategy strategy, AIStrategyContext context, WayPoint frontPoint, WayPoint backPoint)
    {
        Context = context;
        m_FrontPoint = frontPoint;
        m_FrontBox = frontPoint.GetComponentInChildren<BoxCollider2D>();
        m_BackPoint = backPoint;
        m_BackBox = backPoint.GetComponentInChildren<BoxCollider2D>();
        m_MovementSystem = Context.Subject.MovementSystem as HoverMovementSystem;
        
        WeaponSystem[] weaponSystems = Context.Subject.GetComponentsInChildren<WeaponSystem>();
        foreach(WeaponSystem weapon in weaponSystems)
        {
            if(weapon.name == "CannonLeft") m_CannonLeft = weapon;
            if(weapon.name == "CannonRight") m_CannonRight = weapon;
        }

        foreach(Transform child in Context.Subject.transform)
        {
            if(child.name == "ExplosionAndEffect") m_ExplosionsAndEffects.Add(child.gameObject);
        }

        // Death hides all effects by resetting the damage state.
        Context.Subject.OnDeath += e =>
        {
            SetDamageState(DamageState.None);
        };

        // Damage effects are updated from the strategy's forced updates, not from Invoke.
        strategy.AddToForceUpdate(() =>
        {
            CheckDamageState();
        });

        SetDamageState(DamageState.None);
        Context.Subject.Target = CharacterManager.Player;
        m_MovementSystem.LockTarget = true;
        GoToPoint(m_FrontPoint);
        // The laser has no delay, so the cannons lock and select slot 0 during construction.
        SwitchWeapon(WeaponState.Laser);
    }

    public override AIOpStatus Invoke()
    {
        // Example cycle: laser armed at t=0; after t=20 the boss moves back, both cannons unlock,
        // and plasma arms at t=23; after t=33 it returns forward and the laser arms at once.
        if(!m_WeaponSwitchingInProcess)
        {
            switch(m_WeaponState)
            {
                case WeaponState.Laser:
                    if(Time.time > m_LastWeaponSwitch + TimeConstants.SWITCH_TO_PLASMA)
                    {
                        GoToPoint(m_BackPoint);
                        SwitchWeapon(WeaponState.Plasma, true);
                    }
                    break;
                case WeaponState.Plasma:
                    if(Time.time > m_LastWeaponSwitch + TimeConstants.SWITCH_TO_LASER)
                    {
                        GoToPoint(m_FrontPoint);
                        SwitchWeapon(WeaponState.Laser);
                    }
                    break;
            }
        }

        // Once the current path is done and 5 s have passed since the last move order, the boss
        // picks a new spot in the box.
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
        // Uses the back box in the plasma phase and the front box otherwise. The new x lies on the
        // opposite side of the box centre from the boss, at least safeDist from it, and clamped to
        // half the box width.
        BoxCollider2D box = m_WeaponState == WeaponState.Plasma ? m_BackBox : m_FrontBox;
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
        // None hides every effect; Low, Medium and High each turn on entries 0, 1 and 2 in turn,
        // and earlier ones stay lit.
        if(damageState == DamageState.None) m_ExplosionsAndEffects.ForEach(e => e.SetActive(false) );
        else m_ExplosionsAndEffects[(int)damageState - 1].SetActive(true);

        m_DamageState = damageState;
    }

    private void CheckDamageState()
    {
        // Advances one stage per call at most; High is terminal until death resets it.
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
        // Stops the cannons before the plasma delay so they stay silent while repositioning.
        if(withStop) SetWeaponsTargets(false, false, false);

        switch(weapon)
        {
            // A WeaponState value not listed here starts no coroutine and leaves the phase
            // unchanged.
            case WeaponState.Laser: Context.Subject.StartCoroutine(DelayedWeaponSwitch(weapon, TimeConstants.SWITCH_TO_LASER_DELAY)); break;
            case WeaponState.Plasma: Context.Subject.StartCoroutine(DelayedWeaponSwitch(weapon, TimeConstants.SWITCH_TO_PLASMA_DELAY)); break;
            case WeaponState.None: Context.Subject.StartCoroutine(DelayedWeaponSwitch(weapon, 0.0f)); break;
        }
    }

    /// <summary>
    /// The same slot is selected on both cannons, and SwitchWeapon is passed true for each.
    /// </summary>
    private void SwitchWeaponOfController(int index)
    {
        m_CannonLeft.WeaponController.SwitchWeapon(index, true);
        m_CannonRight.WeaponController.SwitchWeapon(index, true);
    }

    private void SetWeaponsTargets(bool turret, bool rocketLauncherLeft, bool rocketLauncherRight)
    {
        // The left cannon follows the second flag and the right cannon the third.
        BaseCharacterController newTarget = rocketLauncherLeft ? CharacterManager.Player : null;
        m_CannonLeft.LockTarget(newTarget, newTarget != null);

        newTarget = rocketLauncherRight ? CharacterManager.Player : null;
        m_CannonRight.LockTarget(newTarget, newTarget != null);
    }

    private IEnumerator DelayedWeaponSwitch(WeaponState weapon, float delay)
    {
        m_WeaponSwitchingInProcess = true;
        if(delay > 0.0f) yield return new WaitForSeconds(delay);
        switch(weapon)
        {
            case WeaponState.Laser:
                // Laser and Plasma both lock both cannons; the phases differ only in the
                // controller slot selected below.
                SetWeaponsTargets(true, true, true);
                break;
            case WeaponState.Plasma:
                SetWeaponsTargets(false, true, true);
                break;
            case WeaponState.None:
                SetWeaponsTargets(false, false, false);
                break;
        }

        // Laser (1) maps to slot 0, Plasma (2) to slot 1, and None falls back to slot 0.
        SwitchWeaponOfController(weapon != WeaponState.None ? (int)weapon - 1 : 0);

        // Phase and timestamp are committed only after the cannons are set, so phase timing counts
        // from arming.
        m_WeaponState = weapon;
        m_WeaponSwitchingInProcess = false;
        m_LastWeaponSwitch = Time.time;
    }
}
