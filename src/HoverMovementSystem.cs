/*
 * Moves a hovering character by simulating it during fixed steps and writing the result to its
 * Rigidbody. Each FixedUpdate copies the body pose into m_CachedPosition and m_Rotation, then
 * swings a balancer weight hanging below the body, turns and tilts the body, and sets vertical
 * lift toward the destination height. It then speeds up, brakes or coasts horizontally before
 * writing the position back. Speed carries over between steps, so a stop only takes effect as the
 * body slows to a halt. The constructor calls Reset, which puts the balancer below the body and
 * makes the current position the destination.
 */
using System;
using UnityEngine;
using EqualUtils;

using Random = UnityEngine.Random;

public sealed class HoverMovementSystem : ICharacterMovementSystem
{
    /// <summary>
    /// When set, arrival is tested with the full 3D squared distance, height included, instead of
    /// only XZ.
    /// </summary>
    public Boolean CheckLiftThreshold = false;
    public HoverMovementSystem(BaseCharacterController Host) : base(Host)
    {
        // Reset calls the base Reset, which also calls StopMoving and IgnoreLookCommands.
        Reset();
    }

    public override void Reset()
    {
        base.Reset();

        m_BalancerPos = rigbody.position;
        // The balancer starts hanging straight below the body, BalancerLength away.
        m_BalancerPos.y -= Host.BalancerLength;

        BalancerSpeed = Vector3.zero;

        MovingDest = rigbody.position;
        Speed = Vector3.zero;
        IsHoverProcessActive = true;
        HaveGizmoz = true;

        LockTarget = false;
        RunawayMode = false;
    }

    private const float LINEAR_ACCEL = 4.0f;
    private const float LINEAR_STOP_DECEL = 4.0f;


    /// <summary>
    /// In runaway mode, the upper limit of upward lift and the rate of downward lift are both
    /// scaled by MoveSpeedFactor.
    /// </summary>
    public Boolean RunawayMode = false;

    public Boolean IsHoverProcessActive;

    private Boolean m_LiftIgnition = false;
    /// <summary>
    /// Vertical acceleration built up during lift. It keeps its value after lift switches off.
    /// </summary>
    public float LiftAccel = 0;


    private Vector3 m_CachedPosition;
    private Vector3 m_BalancerPos;
    public Vector3 BalancerSpeed;

    public Vector3 Speed = Vector3.zero;
    private Quaternion m_Rotation;

    //MoveTo status
    private Boolean MovingAutoIdle;
    private float MovingThreshold;
    private Vector3 MovingDest;
    private float CurMagnitude;

    //Rotation
    private Quaternion LookTarget;

    public Boolean LockTarget = false;
    public Boolean IsTargetAimed = false;
    

    public override float MovementSpeed()
    {
        return Speed.getXZ().magnitude;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!IsHoverProcessActive)
        {
            return;
        }
    

        m_CachedPosition = rigbody.position;
        m_Rotation = rigbody.rotation;

        {
            UpdateBalancer();
        }
        UpdateRotation();
        UpdateLift();

        Vector3 tempCache;

        if (MoveState != MoveStateEnum.Moving)
        {
            // When not moving, horizontal speed falls toward zero at 4 units/s². Below 0.1 units/s
            // it is cut to zero, so the body settles exactly.
            if (Speed.sqrMagnitudeXZ() > 0.01f)
            {
                Speed = Speed.AccelerateXZ(LINEAR_ACCEL * Time.fixedDeltaTime, Vector3.zero);
                tempCache = m_CachedPosition + Speed * Time.fixedDeltaTime;
                m_CachedPosition = new Vector3(tempCache.x, m_CachedPosition.y, tempCache.z);
            }
            else
            {
                Speed.x = 0;
                Speed.z = 0;
            }
            // Writes back the height set by UpdateLift even when there is no horizontal movement.
            rigbody.position = m_CachedPosition;
            return;
        }

        Vector3 MovingDirection = MovingDest - m_CachedPosition;
        CurMagnitude = MovingDirection.sqrMagnitudeXZ();

        // Inside the threshold the target speed is zero, so the body slows down instead of
        // circling the point.
        if (CurMagnitude < MovingThreshold)
        {
            MovingDirection = Vector3.zero;
        }

        Vector2 m2dVelocity = Speed.getXZ();
        float m2dVelocityMagnitude = m2dVelocity.magnitude;

        float timeToZero = m2dVelocityMagnitude / LINEAR_STOP_DECEL;
        // Distance needed to stop at the braking rate, computed as v·t − a·t²/2 with t = v/a. For
        // example, v = 4 gives t = 1 and a distance of 2, so braking starts within 2 units
        // (squared distance below 4).
        float distToZero = m2dVelocityMagnitude * timeToZero - LINEAR_STOP_DECEL * timeToZero * timeToZero / 2;

        if (CurMagnitude < distToZero * distToZero && MovingAutoIdle)
        {


            m2dVelocityMagnitude -= LINEAR_STOP_DECEL * Time.fixedDeltaTime;
            if (m2dVelocityMagnitude < 0.5f)
            {
                // Braking never goes below 0.5 units/s, so the body still reaches the threshold
                // and does not stall just short of it.
                m2dVelocityMagnitude = 0.5f;
            }
            m2dVelocity = m2dVelocity.normalized * m2dVelocityMagnitude;
            Speed = new Vector3(m2dVelocity.x, Speed.y, m2dVelocity.y);
        }
        else
        {

            MovingDirection.y = 0;            
            // Speeds up at 4 units/s² toward RunSpeed scaled by MoveSpeedFactor, aimed at the
            // destination on the flat plane.
            Speed = Speed.AccelerateXZ(LINEAR_ACCEL * Time.fixedDeltaTime, MovingDirection.normalized * Host.RunSpeed * MoveSpeedFactor);
        }

        tempCache = m_CachedPosition + Speed * Time.fixedDeltaTime;
                

        Host.ChangeCharacterState(CharacterStateEnum.MOVE);

        m_CachedPosition = new Vector3(tempCache.x, m_CachedPosition.y, tempCache.z);
        rigbody.position = m_CachedPosition;

        if (CheckLiftThreshold)
        {
            CurMagnitude = (MovingDest - m_CachedPosition).sqrMagnitude;
        }

        if (CurMagnitude < MovingThreshold)
        {
            // StopMoving leaves Speed as it is, so the next steps brake to a halt through the
            // not-moving branch.
            StopMoving(MovingAutoIdle);
           
            MoveState = MoveStateEnum.Finished;
            return;
        }

    }

    private void UpdateBalancer()
    {
        Vector3 CachedBalancer = m_CachedPosition;
        CachedBalancer.y -= Host.BalancerLength;

        // Keeps the balancer at BalancerLength from the body. The pull toward its resting point
        // straight below is turned into acceleration by dividing by BalancerMass, and the
        // balancer's position is then advanced by its speed.
        m_BalancerPos = m_CachedPosition + (m_BalancerPos - m_CachedPosition).normalized * Host.BalancerLength;

        Vector3 TwistVector = CachedBalancer - m_BalancerPos;

        BalancerSpeed = BalancerSpeed + TwistVector * Time.fixedDeltaTime / Host.BalancerMass;
        m_BalancerPos = m_BalancerPos + BalancerSpeed * Time.fixedDeltaTime;
    }

    private void UpdateRotation()
    {
        if (LockTarget)
        {
            // Locking assumes the host is an AICharacterController. A missing target turns the
            // lock off.
            BaseCharacterController Target = (Host as AICharacterController).Target;
            if (Target == null)
            {
                LockTarget = false;
            }
            else
            {
                Vector3 pos = Target.transform.position;
                pos.y = 0; 

                LookTarget = Quaternion.LookRotation(new Vector3(pos.x, m_CachedPosition.y, pos.z) - m_CachedPosition, Vector3.up);
            }
        }else if (MoveState == MoveStateEnum.Moving)
        {
            LookTarget = Quaternion.LookRotation(new UnityEngine.Vector3(MovingDest.x, m_CachedPosition.y, MovingDest.z) - m_CachedPosition, Vector3.up);
        }
        


        // Turns the heading by at most RotationSpeed degrees per second toward LookTarget.
        m_Rotation = Quaternion.RotateTowards(m_Rotation, LookTarget, Time.fixedDeltaTime * Host.RotationSpeed);

        IsTargetAimed = LockTarget && (Quaternion.Angle(m_Rotation, LookTarget) < 1);

        // Tilts the body so that its down axis points at the balancer, applied on top of the
        // heading.
        rigbody.rotation = Quaternion.FromToRotation(-transform.up, m_BalancerPos - m_CachedPosition) * m_Rotation;
    }

    private void UpdateLift()
    {
        float Diff = MovingDest.y - m_CachedPosition.y;

        //IGNITION !
        if (Diff < -0.6f)
        {
            m_LiftIgnition = true;
        }

        if (Diff > 0.2f)
        {
            m_LiftIgnition = true;
        }

        if (Mathf.Abs(Diff) < 0.1f)
        {
            m_LiftIgnition = false;
        }
        
        if (m_LiftIgnition)
        {
            var MoveAccelFactor = RunawayMode ? MoveSpeedFactor : 1;

            if (Diff > 0)
            {
                // Lift acceleration changes by 16 units/s³ and is capped at ±3 (upward scaled by
                // the factor in runaway mode). With a 0.02 s step it changes by 0.32 per step.
                LiftAccel += 4.0f * LINEAR_ACCEL * Time.fixedDeltaTime;
                if (LiftAccel > 3.0f * MoveAccelFactor) LiftAccel = 3.0f * MoveAccelFactor;
            }
            else
            {
                LiftAccel -= 4.0f * LINEAR_ACCEL * Time.fixedDeltaTime * MoveAccelFactor;
                if (LiftAccel < -3.0f) LiftAccel = -3.0f;
            }

            Speed.y += LiftAccel * Time.fixedDeltaTime;
         
        }

        // A constant 0.6 units/s² pull downward and a damping of 1.08 per second are applied every
        // step, with or without lift.
        Speed.y -= 0.6f*Time.fixedDeltaTime; 
        Speed.y = Speed.y * (1 - Time.fixedDeltaTime * 1.08f);
        m_CachedPosition = new Vector3(m_CachedPosition.x, m_CachedPosition.y + Speed.y * Time.fixedDeltaTime,  m_CachedPosition.z);

    }

#region INTERFACE

    public override void RunToPoint(Transform point, float targetThreshold = 0f, Boolean GoIdleAtFinish = true)
    {
        RunToPoint(point.position, targetThreshold, GoIdleAtFinish);
    }

    public override void RunToPoint(Vector3 point, float targetThreshold = 0, Boolean GoIdleAtFinish = true)
    {
        MovingAutoIdle = GoIdleAtFinish;
        MovingDest = point;
        MovingThreshold = targetThreshold == 0 ? Host.TargetThreshold : targetThreshold;
        // Thresholds below 1 are multiplied by 5, so 0.5 becomes 2.5. The threshold is compared
        // with squared distances.
        MovingThreshold = MovingThreshold < 1 ? 5.0f * MovingThreshold : MovingThreshold;

        // Uses the position cached in the last fixed step, not the live body position.
        if (Vector3.SqrMagnitude(m_CachedPosition - MovingDest) <= MovingThreshold)
        {
            if (MoveState == MoveStateEnum.Moving)
            {
                StopMoving(MovingAutoIdle);
            }
            MoveState = MoveStateEnum.Finished;
            return;
        }

        MoveState = MoveStateEnum.Moving;
        
        CurMagnitude = float.MaxValue;
    }

    public override void StopMoving(Boolean NeedIdleAnim = true)
    {
        // NeedIdleAnim has no effect here, and horizontal speed is left for FixedUpdate to brake
        // away.
        MoveState = MoveStateEnum.Idle;
        Host.ChangeCharacterState(CharacterStateEnum.COVER);
    }

    public override void Update()
    {

    }

    public override void LookToXZ(float x, float z, bool instant = false)
    {
        // The instant flag has no effect. While LockTarget is set or a move is running,
        // UpdateRotation replaces this target on the next step.
        LookTarget = Quaternion.LookRotation(new Vector3(x, rigbody.position.y, z) - rigbody.position, Vector3.up);
    }
#endregion




#region GIZMOZ

    public override void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(m_BalancerPos, rigbody.position);
        Gizmos.DrawSphere(m_BalancerPos, 0.2f);

        Gizmos.color = Color.red;
        // The red lines show vertical and horizontal speed, drawn at twice their length.
        Gizmos.DrawLine(new Vector3(rigbody.position.x, rigbody.position.y + 2*Speed.y, rigbody.position.z), rigbody.position);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(new Vector3(rigbody.position.x + 2*Speed.x, rigbody.position.y, rigbody.position.z + 2*Speed.z), rigbody.position);
    }

    #endregion
    

}
