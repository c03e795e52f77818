/*
 * Drives a sniper-type AI through a timed state machine that advances once per Invoke. It finds a
 * target and waits crouched. It then stands and glances off to one side of the target, and sweeps
 * a laser sight toward it through a deliberate miss (DirtyAim). Next it settles onto the target
 * (AccurateAim), fires until the weapon reloads, and returns to waiting or to target search. Every
 * phase reads the shared deadline m_ActionTime and the duration m_ActionTimeLength to get a 0..1
 * progress value. Initialize must run before Invoke, because it caches the movement system, laser
 * scope and aim parameters and takes manual control of aiming.
 */
using UnityEngine;

public class AIOpAttackSniper : IAIOperation
{
    public ICharacterMovementSystem MovementSystem;
    AimParams m_AimParams;
    private enum ActionState
    {
        Idle,
        Seek,
        OffHand,
        DirtyAim,
        AccurateAim,
        Attack,
        Reload,
        FindNewTarget
    }
    /// <summary>
    /// Used as a plain distance of 0.1 for the aim error drop, the side spacing of rays and the
    /// minimum ray length, and squared as the cache tolerance in CheckFirePosition.
    /// </summary>
    const float OFFSET_TARGET_LOST_SQR = 0.1f;
    /// <summary>
    /// Compared against a squared distance, so the target counts as run away once it is more than 1
    /// unit from the locked position.
    /// </summary>
    const float OFFSET_TARGET_RUNAWAY_SQR = 1;

    private ActionState m_Action;
    private Vector3 m_CurrentPoint;
    private Vector3 m_LockedPoint;
    private Vector3 m_LockedPlayerPos;
    private Vector3 m_ScopeStart;
    private Vector3 m_ScopeTarget;
    private Vector3 m_ScopeError;
    private float m_DirtyErrorPhase;
    private Ray m_LockedRay;
    private bool m_TargetRunAway;

    private float m_ActionTime;
    private float m_SubActionTime;
    private float m_ActionTimeLength;

    /// <summary>
    /// Besides the glance duration, this value is reused as the base vertical offset in Seek and as
    /// the cap on the look-at fade-out when entering Reload.
    /// </summary>
    const float OFFHAND_TIME = 0.2f;
    private CharFXLaserScope m_LaserScope;

    public override void Initialize()
    {
        MovementSystem = Context.Subject.MovementSystem;
        // m_ActionTime starts at 0, so the first Invoke tries FindTarget at once.
        m_Action = ActionState.FindNewTarget;
        m_LaserScope = Context.Subject.GetComponentInChildren<CharFXLaserScope>();
        m_AimParams = Context.Subject.AimParameters;
        // With custom control on, the look-at position is set by this operation each frame instead
        // of by the aim controller.
        Context.Subject.AIAimController.CustomControl = true;
    }

    public override AIOpStatus Invoke()
    {
        // Only the Attack state may keep a weapon firing, so leaving Attack for any reason stops
        // fire on the next call.
        if (m_Action != ActionState.Attack && Context.Subject.WeaponController.WeaponState == WeaponStateEnum.FIRE)
        {
            Context.Subject.WeaponController.StopFire();
        }
        
        // Recomputed every call against the position captured at the last lock; a null target
        // counts as run away, and the short-circuit keeps TargetBonePos from being called without
        // a target.
        m_TargetRunAway = Target == null || (m_LockedPlayerPos - TargetBonePos()).sqrMagnitude > OFFSET_TARGET_RUNAWAY_SQR;

        switch (m_Action)
        {
            case ActionState.FindNewTarget:
                // Target search is throttled: after a failed FindTarget the character crouches and
                // retries after FindTargetNextTryTime.
                if (Time.time > m_ActionTime)
                    if (FindTarget())
                        m_Action = ActionState.Idle;
                    else
                    {
                        m_ActionTime = Time.time + m_AimParams.FindTargetNextTryTime;
                        Context.Subject.SitDown();
                    }
                break;

            case ActionState.Idle:
                Context.Subject.SitDown();
                // Waits crouched for a random time between half and all of SeekTime, e.g. SeekTime
                // 4 gives 2 to 4 seconds.
                m_ActionTime = Time.time + Random.Range(m_AimParams.SeekTime / 2, m_AimParams.SeekTime);
                m_Action = ActionState.Seek;

                m_LaserScope.SwitchLaserSight(false);
                break;

            case ActionState.Seek:
                if (Time.time > m_ActionTime)
                {
                    // The character stays seated only at a CoverCenter stay point whose facing is
                    // within 45 degrees of the target and whose fire line passes
                    // CheckFirePosition; in every other case it stands.
                    if (Context.Subject.StayPoint == null || Context.Subject.StayPoint.CoverType != CoverType.CoverCenter || StandUpByAngle() || !CheckFirePosition())
                        Context.Subject.StandUp();

                    Vector3 charPos = Context.Subject.transform.position;
                    m_LockedPlayerPos = TargetBonePos();

                    m_CurrentPoint = m_LockedPlayerPos;

                    // Swings the look point 5 to 15 degrees to a random side around the vertical
                    // axis through the character, e.g. y = 12 rotates the target point 12 degrees
                    // about the character.
                    float y = 5.0f + Random.Range(0.0f, 10.0f);
                    if (Random.value > 0.5f)
                        y = -y;
                    m_CurrentPoint = Quaternion.AngleAxis(y, Vector3.up) * (m_CurrentPoint - charPos) + charPos;

                    // Then shifts it up or down by 0.2 to 2.2 units.
                    y = OFFHAND_TIME + Random.Range(0.0f, 2.0f);
                    if (Random.value > 0.5f)
                        y = -y;
                    m_CurrentPoint.y += y;

                    // Look-at weight starts at zero here and is ramped up by the OffHand state.
                    Context.Subject.AnimationController.SetLookAtWeight(0);
                    Context.Subject.AnimationController.SetLookAtPosition(m_CurrentPoint);

                    m_ActionTime = Time.time + OFFHAND_TIME;
                    m_Action = ActionState.OffHand;
                }
                break;

            case ActionState.OffHand:
                // Linear ramp over OFFHAND_TIME; with 0.1 s left, weight = (0.2 - 0.1) / 0.2 =
                // 0.5.
                float weight = Time.time > m_ActionTime ? 1 : (OFFHAND_TIME - (m_ActionTime - Time.time)) / OFFHAND_TIME;

                if (weight >= 1)
                {
                    if (m_TargetRunAway)
                        m_Action = ActionState.FindNewTarget;
                    else
                        Goto_DirtyAim(this.Context);
                }
                Context.Subject.AnimationController.SetLookAtWeight(weight);
                break;

            case ActionState.DirtyAim:
                // When the target moves away mid-sweep, the Reload state serves as a cooldown: the
                // look-at fades over min(0.2, ReloadTime) and the state lasts the full ReloadTime.
                if (m_TargetRunAway)
                {
                    m_LaserScope.SwitchLaserSight(false);
                    m_Action = ActionState.Reload;
                    m_ActionTimeLength = Mathf.Min(OFFHAND_TIME, Context.Subject.WeaponController.CurrentWeapon.WeaponInfoContainer.ReloadTime);
                    m_SubActionTime = Time.time + m_ActionTimeLength;
                    m_ActionTime = Time.time + Context.Subject.WeaponController.CurrentWeapon.WeaponInfoContainer.ReloadTime;
                    Context.Subject.SitDown();
                }
                else
                {
                    // Linear progress is eased with smoothstep; e.g. 0.25 becomes 0.0625 * 2.5 =
                    // 0.15625.
                    float phase = Time.time > m_ActionTime ? 1 : (m_ActionTimeLength - (m_ActionTime - Time.time)) / m_ActionTimeLength;
                    phase = phase * phase * (3 - 2 * phase);

                    if (phase >= 1)
                    {
                        m_CurrentPoint = m_ScopeTarget;
                        Goto_AccurateAim(m_AimParams.AccurateAimBaseTime, m_AimParams.AccurateAimRandomTime);
                    }
                    else
                    {
                        // Two-leg sweep: start to error while phase is below m_DirtyErrorPhase,
                        // then error to target with phase rescaled to 0..1. E.g. m_DirtyErrorPhase
                        // 0.4 and phase 0.7 give (0.7 - 0.4) / 0.6 = 0.5 along the second leg. A
                        // zero m_DirtyErrorPhase skips the first leg and avoids dividing by zero.
                        if (m_DirtyErrorPhase != 0 && phase < m_DirtyErrorPhase)
                            m_CurrentPoint = Vector3.Lerp(m_ScopeStart, m_ScopeError, phase / m_DirtyErrorPhase);
                        else
                            m_CurrentPoint = Vector3.Lerp(m_ScopeError, m_ScopeTarget, (phase - m_DirtyErrorPhase) / (1 - m_DirtyErrorPhase));
                    }
                    Context.Subject.AnimationController.SetLookAtPosition(m_CurrentPoint);
                }
                break;

            case ActionState.AccurateAim:
                // Same eased progress as DirtyAim, over the accurate-aim duration.
                float phase_acc = Time.time > m_ActionTime ? 1 : (m_ActionTimeLength - (m_ActionTime - Time.time)) / m_ActionTimeLength;
                phase_acc = phase_acc * phase_acc * (3 - 2 * phase_acc);

                if (phase_acc >= 1)
                {
                    m_CurrentPoint = TargetBonePos();
                    m_Action = ActionState.Attack;
                }
                else
                {
                    // The lerp factor is the phase itself, so by phase 0.5 the point is only
                    // halfway from start to target; from then on it snaps to and tracks the live
                    // bone position.
                    m_CurrentPoint = phase_acc < 0.5f ? Vector3.Lerp(m_ScopeStart, m_ScopeTarget, phase_acc) : TargetBonePos();
                }
                // The laser fades out as the aim settles, reaching zero when Attack begins.
                m_LaserScope.SetLaserWeight(1 - phase_acc);
                Context.Subject.AnimationController.SetLookAtPosition(m_CurrentPoint);
                break;

            case ActionState.Attack:
                // The weapon state drives this step: IDLE starts fire, FIRE shoots each frame
                // along a fresh ray from the muzzle to the current bone, and RELOAD hands over to
                // the Reload state.
                switch (Context.Subject.WeaponController.WeaponState)
                {
                    case WeaponStateEnum.IDLE:
                        Context.Subject.WeaponController.StartFire();
                        break;
                    case WeaponStateEnum.FIRE:
                        Transform muzzle = Context.Subject.WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform;
                        m_LockedRay = new Ray(muzzle.position, TargetBonePos() - muzzle.position);
                        bool fired = Context.Subject.WeaponController.Fire(m_LockedRay);

                        if (fired)
                            Context.Subject.AnimationController.Fire();
                        break;
                    case WeaponStateEnum.RELOAD:
                        m_LaserScope.SwitchLaserSight(false);
                        m_Action = ActionState.Reload;
                        m_ActionTimeLength = Mathf.Min(OFFHAND_TIME, Context.Subject.WeaponController.CurrentWeapon.WeaponInfoContainer.ReloadTime);
                        m_SubActionTime = Time.time + m_ActionTimeLength;
                        m_ActionTime = Time.time + Context.Subject.WeaponController.CurrentWeapon.WeaponInfoContainer.ReloadTime;
                        Context.Subject.SitDown();

                        Context.Subject.AnimationController.Reloading();
                        Context.Subject.AnimationController.SetLookAtWeight(1);
                        break;
                }
                break;

            case ActionState.Reload:
                // phase_rel is the share of reload time still left (0 after the deadline), and
                // blend fades look-at weight from 1 to 0 over m_ActionTimeLength.
                float phase_rel = Time.time > m_ActionTime ? 0 : (m_ActionTime - Time.time) / Context.Subject.WeaponController.CurrentWeapon.WeaponInfoContainer.ReloadTime;
                float blend = Time.time > m_SubActionTime ? 0 : (m_SubActionTime - Time.time) / m_ActionTimeLength;

                Context.Subject.AnimationController.SetLookAtWeight(blend);
                // Leaves only when both the timer has expired and the weapon has stopped
                // reloading, so a longer weapon reload keeps the character here.
                if (phase_rel == 0 && Context.Subject.WeaponController.WeaponState != WeaponStateEnum.RELOAD)
                {
                    m_Action = m_TargetRunAway ? ActionState.FindNewTarget : ActionState.Idle;
                }
                break;
        }
        return AIOpStatus.InWork;
    }

    /// <summary>
    /// Builds the dirty-aim sweep. It goes from the current look point to an error point just below
    /// the target, then to a final point rotated slightly sideways, and it splits the duration
    /// between the two legs by their visible lengths.
    /// </summary>
    void Goto_DirtyAim(AIStrategyContext Context)
    {
        m_LaserScope.SwitchLaserSight(true);
        m_LaserScope.SetLaserWeight(1);

        m_LockedPoint = TargetBonePos();
        m_LockedPlayerPos = TargetBonePos();
        Vector3 charPos = Context.Subject.transform.position;
        m_ScopeStart = m_CurrentPoint;
        m_ScopeError = m_LockedPoint;
        // The error point is 0.05 to 0.15 units below the target.
        m_ScopeError.y -= 0.05f + Random.Range(0f, OFFSET_TARGET_LOST_SQR);

        // Mathf.Sign yields 1 or -1 from the cross product of the two points taken as vectors, and
        // the integer Random.Range(0, 2) adds 0 or 1, so the final rotation is 1 or 2 degrees in
        // that direction.
        float sign = 1 * Mathf.Sign(Vector3.Cross(m_CurrentPoint, m_LockedPoint).y);
        if (sign > 0)
            sign += Random.Range(0, 2);
        else
            sign -= Random.Range(0, 2);
        m_ScopeTarget = Quaternion.AngleAxis(sign, Vector3.up) * (m_ScopeError - charPos) + charPos;

        m_ActionTimeLength = m_AimParams.DirtyAimBaseTime + Random.value * m_AimParams.DirtyAimRandomTime;
        m_ActionTime = Time.time + m_ActionTimeLength;
        m_Action = ActionState.DirtyAim;

        // Both leg lengths are measured after projecting onto the plane perpendicular to the
        // horizontal line of sight, so only sideways and vertical travel counts. E.g. legs of 0.3
        // and 0.1 give m_DirtyErrorPhase 0.75.
        Vector3 projectOn = m_LockedPoint - charPos;
        projectOn.y = 0;
        float partAbove = Vector3.ProjectOnPlane(m_ScopeError - m_CurrentPoint, projectOn).magnitude;
        float partUnder = Vector3.ProjectOnPlane(m_ScopeTarget - m_ScopeError, projectOn).magnitude;

        float whole = partAbove + partUnder;
        // Clamps the total so that legs of near-zero length do not divide by zero.
        if (Mathf.Abs(whole) < 0.01f) whole = 0.01f;
        m_DirtyErrorPhase = partAbove / whole;

        // A negligible first leg is dropped and the error point collapsed onto the start, which
        // makes DirtyAim use only the second leg.
        if (m_DirtyErrorPhase < 0.01f)
        {
            m_DirtyErrorPhase = 0;
            m_ScopeError = m_ScopeStart;
        }
    }

    /// <summary>
    /// Starts a sweep from wherever dirty aim ended toward the bone position at this moment,
    /// lasting BaseTime plus up to RandomTime.
    /// </summary>
    void Goto_AccurateAim(float BaseTime, float RandomTime)
    {
        m_LockedPoint = TargetBonePos();
        m_ScopeStart = m_CurrentPoint;
        m_ScopeTarget = m_LockedPoint;

        m_ActionTimeLength = BaseTime + Random.value * RandomTime;
        m_ActionTime = Time.time + m_ActionTimeLength;
        m_Action = ActionState.AccurateAim;
    }

    /// <summary>
    /// Returns true when the direction to the target is more than 45 degrees off the stay point's
    /// forward, and false with no stay point or no target.
    /// </summary>
    private bool StandUpByAngle()
    {
        if (Context.Subject.StayPoint != null && Target != null)
        {
            Vector3 sp = Context.Subject.StayPoint.transform.forward;
            Vector3 toTarget = TargetBonePos(false) - Context.Subject.transform.position;
            float angle = Vector3.Angle(sp, toTarget);
            return angle > 45f;
        }
        return false;
    }
    
    /// <summary>
    /// Cache for CheckFirePosition: the last tested muzzle-height position, the last target top and
    /// the result. It starts as true.
    /// </summary>
    Vector3 m_LastCheckPos = Vector3.zero;
    Vector3 m_LastCheckTargetTop = Vector3.zero;
    bool m_LastCheckResult = true;
    private bool CheckFirePosition()
    {
        var testPos = Context.Subject.transform.position;
        var fireHeight = Context.Subject.WeaponController.CurrentWeapon.WeaponScript.MuzzleFlashTransform.position.y;
        testPos.y = fireHeight;

        // Raycasts run again only if the character's test position or the target top moved more
        // than 0.1 since the last check; otherwise the cached answer is returned.
        bool needCheck = (m_LastCheckTargetTop - TargetTopPos()).sqrMagnitude > OFFSET_TARGET_LOST_SQR * OFFSET_TARGET_LOST_SQR  || (m_LastCheckPos - testPos).sqrMagnitude > OFFSET_TARGET_LOST_SQR * OFFSET_TARGET_LOST_SQR;
        if (!needCheck)
        {
            return m_LastCheckResult;
        }

        m_LastCheckPos = testPos;
        m_LastCheckTargetTop = TargetTopPos();

        const float CheckHelpHeight = -0.2f;

        // Three parallel rays aim 0.2 below the target top, starting 0.1 to the left, at the
        // centre and 0.1 to the right of the muzzle-height position.
        Vector3 delta = new Vector3(0, CheckHelpHeight, 0);
        Vector3 dir = m_LastCheckTargetTop - testPos + delta;
        float checkDistance = dir.magnitude;

        Vector2 forw = new Vector2(dir.x, dir.z).normalized;
        Vector3 offset = new Vector3(-forw.y, 0, forw.x) * OFFSET_TARGET_LOST_SQR;

        Ray castRay = new Ray(testPos + delta - offset, dir);
        RaycastHit hitInfo;
        for (int i = 0; i < 3; ++i)
        {
            int mask = Context.Subject.WeaponController.BulletLayerMask & ~Layers.HitBoxLayerMask;
            // Rays stop 4 units short of the target (at least 0.1 long) and skip hitbox layers, so
            // only obstacles before that point count; any single hit marks the position as
            // blocked.
            if (Physics.Raycast(castRay, out hitInfo, Mathf.Max(OFFSET_TARGET_LOST_SQR, checkDistance - 4), mask))
            {
                m_LastCheckResult = false;
                return m_LastCheckResult;
            }
            castRay.origin += offset;
        }
        m_LastCheckResult = true;
        return m_LastCheckResult;
    }
}
