/*
 * Runs a boss fight that alternates laser and rocket attacks while moving the subject between a
 * front and a back waypoint. Invoke is called repeatedly and drives a state machine over
 * AttackPhase using Time.time thresholds. SwitchPhase, StartPhaseSwitching and EndPhaseSwitching
 * commit phase changes, some after a delay. Each call then fires the current weapon at a tracked
 * aim point, strafes across the active waypoint's box collider when idle, and plays a one-time
 * pain animation below half health. The operation always reports InWork.
 */
using System;
using ParticleSystemExtension;
using UnityEngine;
using Object = UnityEngine.Object;

public class AIOpSpiderBossPhases
    : AI.IAIOperation
{
    /// <summary>
    /// LasersCooling is entered and left only through LasersCooling(bool); SwitchPhase is never
    /// asked for it.
    /// </summary>
    private enum AttackPhase
    {
        None,
        Lasers,
        LasersCooling,
        Rockets
    }

    /// <summary>
    /// Radius for rocket hazard warnings. It stays 1 unless the rocket bullet prefab carries a
    /// SwarmRocketScript, in which case it becomes Spread plus Radius.
    /// </summary>
    private float _rocketSplash = 1f;
    private AIOpSpiderBossPhases.AttackPhase _currentPhase;
    private AIOpSpiderBossPhases.AttackPhase _nextPhase;
    /// <summary>
    /// Absolute Time.time deadline for a pending phase switch, not a duration.
    /// </summary>
    private float _weaponSwitchDelay;
    private float _lastWeaponSwitch;
    /// <summary>
    /// Time.time at which the current heat or cooling interval began; the Lasers and LasersCooling
    /// states share it.
    /// </summary>
    private float _lasersCooling;
    private bool _weaponSwitchingInProcess;
    /// <summary>
    /// Aim point for DoCustomAttack. It is refreshed on every call during Lasers, but for Rockets
    /// it is captured once when the switch completes.
    /// </summary>
    private Vector3 _targetPosition;
    private WeaponController _weaponController;
    private BaseWeaponTargetSystem _leftLaserAimController;
    private BaseWeaponTargetSystem _rightLaserAimController;
    private ParticleSystem _leftLaserSteam;
    private ParticleSystem _rightLaserSteam;
    private bool _painAnimationPlayed;
    private float _lastPosChange;
    private WayPoint _frontPoint;
    private BoxCollider _frontBox;
    private WayPoint _backPoint;
    private BoxCollider _backBox;
    private GroundMovementSystem _movementSystem;

    public AIOpSpiderBossPhases(
        AI.AIStrategy strategy,
        AI.AIStrategyContext context,
        WayPoint frontPoint,
        WayPoint backPoint)
    {
        // Context is assigned first because everything below reads the subject from it. The left
        // laser uses skinned weapon 1, the right uses weapon 0, and weapon 2's bullet prefab
        // supplies the rocket splash.
        Context = context;
        this._frontPoint = frontPoint;
        this._frontBox = frontPoint.GetComponentInChildren<BoxCollider>();
        this._backPoint = backPoint;
        this._backBox = backPoint.GetComponentInChildren<BoxCollider>();
        this._movementSystem = Context.Subject.MovementSystem as GroundMovementSystem;
        Context.Subject.Target = CharacterManager.Player;
        this._weaponController = Context.Subject.WeaponController;
        this._leftLaserAimController = this._weaponController.SkinnedWeapons[1].TargetSystem;
        this._rightLaserAimController = this._weaponController.SkinnedWeapons[0].TargetSystem;
        SwarmRocketScript component = this._weaponController.SkinnedWeapons[2].WeaponInfo.BulletPrefab.GetComponent<SwarmRocketScript>();
        if (component)
        {
            this._rocketSplash = component.Spread + component.Radius;
        }
        this._leftLaserAimController.SetTarget(Target.ChestBone);
        this._leftLaserAimController.LockTarget();
        this._rightLaserAimController.SetTarget(Target.ChestBone);
        this._rightLaserAimController.LockTarget();
        // Steam emitters are matched by object name; if several share a name, the last one found
        // is kept.
        foreach (ParticleSystem particleSystem in Context.Subject.GetComponentsInChildren<ParticleSystem>())
        {
            if (particleSystem.name == "left_steam")
            {
                this._leftLaserSteam = particleSystem;
            }
            if (particleSystem.name == "right_steam")
            {
                this._rightLaserSteam = particleSystem;
            }
        }
        // SwitchPhase(None) commits at once and stamps _lastWeaponSwitch, so the first laser phase
        // starts about 2 seconds after construction.
        this.GoToPoint(Context.StartDest);
        this.SwitchPhase(AIOpSpiderBossPhases.AttackPhase.None);
    }

    public override AI.AIOpStatus Invoke()
    {
        // Phase timers advance only while no switch is pending; during a pending switch
        // _currentPhase keeps its old value.
        if (!this._weaponSwitchingInProcess)
        {
            switch (this._currentPhase)
            {
                case AIOpSpiderBossPhases.AttackPhase.None:
                    if (Time.time > this._lastWeaponSwitch + 2f)
                    {
                        this.GoToPoint(this._frontPoint);
                        this.SwitchPhase(AIOpSpiderBossPhases.AttackPhase.Lasers);
                        break;
                    }
                    break;
                case AIOpSpiderBossPhases.AttackPhase.Lasers:
                    // The 16 second check runs before the 5 second heat check and only in Lasers,
                    // not while cooling. Example: a switch at t=0 heats at 5, resumes at 8, heats
                    // at 13, resumes at 16, and then moves on to Rockets.
                    if (Time.time > this._lastWeaponSwitch + 16f)
                    {
                        this.GoToPoint(this._backPoint);
                        // Rockets get a 7 second delay. Because _currentPhase stays Lasers
                        // meanwhile, the lasers keep aiming and firing while the subject walks to
                        // the back point.
                        this.SwitchPhase(AIOpSpiderBossPhases.AttackPhase.Rockets);
                        break;
                    }
                    if (Time.time > this._lasersCooling + 5f)
                    {
                        this.LasersCooling(true);
                        break;
                    }
                    break;
                case AIOpSpiderBossPhases.AttackPhase.LasersCooling:
                    if (Time.time > this._lasersCooling + 3f)
                    {
                        this.LasersCooling(false);
                        break;
                    }
                    break;
                case AIOpSpiderBossPhases.AttackPhase.Rockets:
                    if (Time.time > this._lastWeaponSwitch + 3f)
                    {
                        this.GoToPoint(this._frontPoint);
                        this.SwitchPhase(AIOpSpiderBossPhases.AttackPhase.Lasers);
                        break;
                    }
                    break;
            }
        }
        else if (Time.time > this._weaponSwitchDelay)
        {
            this.EndPhaseSwitching();
            if (this._currentPhase == AIOpSpiderBossPhases.AttackPhase.Rockets)
            {
                this._targetPosition = this.TargetBonePos(false);
            }
        }
        if (this._currentPhase == AIOpSpiderBossPhases.AttackPhase.Lasers)
        {
            this._targetPosition = this.TargetBonePos(false);
        }
        // An attack starts only after the previous custom attack has released the weapon
        // controller, and only in a firing phase.
        if (
            !this._weaponController.LockedByCustomAttack
            && this._currentPhase != AIOpSpiderBossPhases.AttackPhase.None
            && this._currentPhase != AIOpSpiderBossPhases.AttackPhase.LasersCooling)
        {
            this._weaponController.DoCustomAttack(this.GetCurrentWeaponIndex(), this._targetPosition);

            // A 6 second rocket hazard warning is added only when no warning is active, so
            // repeated volleys do not stack warnings.
            if (this._currentPhase == AIOpSpiderBossPhases.AttackPhase.Rockets && MainController.Instance.HazardWarningController.GetActiveWarnings() == 0)
            {
                MainController.Instance.HazardWarningController.Add(6f, this._targetPosition, this._rocketSplash, HazardType.ROCKET_LAUNCHER);
            }
        }
        // Strafing happens only when the subject is not following a path and at least 3 seconds
        // after the last GoToPoint or ChangePosition.
        if (!this._movementSystem.IsPathFollowing && Time.time > this._lastPosChange + 3f)
        {
            this.ChangePosition();
        }
        // The flag makes the pain animation play once, on the first call where health is below
        // half.
        if (!this._painAnimationPlayed && Context.Subject.CharacteristicsController.HealthFactor < 0.5f)
        {
            Context.Subject.AnimationController.PlayTraverseAnimation(TraverseAnimation.Kick);
            this._painAnimationPlayed = true;
        }
        return AI.AIOpStatus.InWork;
    }

    /// <summary>
    /// Restarts the 3 second strafe timer so strafing waits until this move has had time to begin.
    /// </summary>
    private void GoToPoint(WayPoint point)
    {
        this._movementSystem.FollowToPoint(point, false);
        this._lastPosChange = Time.time;
    }

    /// <summary>
    /// Picks a random z across the current point's box, on the opposite side of the waypoint from
    /// the subject, using the box's x size as the span. With size.x 10 (half 5) and the subject 3
    /// units past the waypoint in z, distToWall is (5 - 3) / 2 = 1, so the new z is 1 to 5 units on
    /// the other side. Mathf.Sign(0) is 1, so a centred subject moves to the negative side; the
    /// result is clamped to the half-width.
    /// </summary>
    private void ChangePosition()
    {
        BoxCollider boxCollider = this._currentPhase == AIOpSpiderBossPhases.AttackPhase.Rockets ? this._backBox : this._frontBox;
        WayPoint wayPoint = this._currentPhase == AIOpSpiderBossPhases.AttackPhase.Rockets ? this._backPoint : this._frontPoint;
        float deltaZ = Context.Subject.transform.position.z - wayPoint.Position.z;
        float halfColliderDist = boxCollider.size.x * 0.5f;
        float distToWall = halfColliderDist - (boxCollider.size.x - (halfColliderDist - Mathf.Abs(deltaZ))) * 0.5f;
        float z = wayPoint.Position.z + Mathf.Clamp((distToWall + (halfColliderDist - distToWall) * UnityEngine.Random.value) * -Mathf.Sign(deltaZ), -halfColliderDist, halfColliderDist);
        Vector3 destPoint = new Vector3(wayPoint.Position.x, wayPoint.Position.y, z);
        this._movementSystem.RunToPoint(destPoint, 0.1f, true);
        this._lastPosChange = Time.time;
    }

    /// <summary>
    /// Sets the steam rate to 3 or 0 and flips between LasersCooling and Lasers. It also restarts
    /// the _lasersCooling clock, so the next 3 or 5 second interval counts from now.
    /// </summary>
    private void LasersCooling(bool start)
    {
        float _rate = start
            ? 3f
            : 0.0f;
        this._leftLaserSteam.SetEmissionRate(_rate);
        this._rightLaserSteam.SetEmissionRate(_rate);
        this._currentPhase = start ? AIOpSpiderBossPhases.AttackPhase.LasersCooling : AIOpSpiderBossPhases.AttackPhase.Lasers;
        this._lasersCooling = Time.time;
    }

    /// <summary>
    /// Rockets map to custom attack 1, and every other phase uses 0.
    /// </summary>
    private int GetCurrentWeaponIndex()
    {
        return this._currentPhase == AIOpSpiderBossPhases.AttackPhase.Rockets ? 1 : 0;
    }

    /// <summary>
    /// Only Rockets gets a delay. None and Lasers commit immediately, and any other phase leaves
    /// the state untouched.
    /// </summary>
    private void SwitchPhase(AIOpSpiderBossPhases.AttackPhase phase)
    {
        switch (phase)
        {
            case AIOpSpiderBossPhases.AttackPhase.None:
                this.StartPhaseSwitching(phase, 0.0f);
                break;
            case AIOpSpiderBossPhases.AttackPhase.Lasers:
                this.StartPhaseSwitching(phase, 0.0f);
                break;
            case AIOpSpiderBossPhases.AttackPhase.Rockets:
                this.StartPhaseSwitching(phase, 7f);
                break;
        }
    }

    /// <summary>
    /// A zero delay commits in place through EndPhaseSwitching; otherwise Invoke commits the switch
    /// once Time.time passes _weaponSwitchDelay.
    /// </summary>
    private void StartPhaseSwitching(AIOpSpiderBossPhases.AttackPhase phase, float delay)
    {
        this._nextPhase = phase;
        if (delay != 0f)
        {
            this._weaponSwitchDelay = Time.time + delay;
            this._weaponSwitchingInProcess = true;
        }
        else
        {
            this.EndPhaseSwitching();
        }
    }

    /// <summary>
    /// Resetting _lasersCooling on entering Lasers makes the first heat come 5 seconds after the
    /// switch.
    /// </summary>
    private void EndPhaseSwitching()
    {
        this._currentPhase = this._nextPhase;
        this._lastWeaponSwitch = Time.time;
        if (this._currentPhase == AIOpSpiderBossPhases.AttackPhase.Lasers)
        {
            this._lasersCooling = Time.time;
        }
        this._weaponSwitchingInProcess = false;
    }

    /// <summary>
    /// Named seconds and rates equal to the literal timings used in Invoke, SwitchPhase and
    /// LasersCooling.
    /// </summary>
    private class TimeConstants
    {
        public const float START_FIRE_DELAY = 2f;
        public const float SWITCH_TO_LASERS_DELAY = 0.0f;
        public const float SWITCH_TO_ROCKETS_DELAY = 7f;
        public const float CHANGE_POSITION_DELAY = 3f;
        public const float LASERS_PHASE_DURATION = 16f;
        public const float LASERS_HEAT_DURATION = 5f;
        public const float LASERS_COOLING_DURATION = 3f;
        public const float ROCKETS_PHASE_DURATION = 3f;
        public const float LASER_STEAM_EMISSION_RATE = 3f;
    }
}
