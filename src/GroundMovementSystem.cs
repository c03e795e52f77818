/*
 * Drives a walking character on the ground through its Rigidbody during fixed steps. Each
 * FixedUpdate first clears an expired look-ignore window, then runs the shared base step, then
 * moves the body toward the destination set by RunToPoint, then turns it toward the look target.
 * Movement writes rigbody.position directly, and adds its own gravity force only when root motion
 * is off. The turn is built up in m_CurrentRotation during fixed steps and is copied to the body
 * in the next Update.
 */
using System;
using UnityEngine;
using EqualUtils;

public sealed class GroundMovementSystem : ICharacterMovementSystem
{

    /// <summary>
    /// Starts with the look point marked as reached, so no turn runs until LookToXZ or
    /// UpdateDirection sets a target.
    /// </summary>
    public GroundMovementSystem(BaseCharacterController Host) : base(Host)
    {
        this.IsLookPointReached = true;
    }

    public const float BASE_ANIMATION_MOVE_SPEED = 4.0f;

    /// <summary>
    /// Last position whose move counted for the ground test. It only changes once a step has moved
    /// more than 0.1 units from it, so smaller moves add up.
    /// </summary>
    private Vector3 m_PrevPosition = Vector3.zero;
    private bool m_NeedGroundHitSound = true;

    private const float EPSILON_RUNAWAY = 0.1f;
    private const float EPSILON_MOVE = 0.01f;
    private const float WAIT_TO_STOP = 0.2f;
    private const float FALL_SPEED_BOUND = 9.8f;

    private float m_PrevRigBodyFallSpeed = 0f;
    private float m_FallSpeed = 0f;
    private float m_GravitySleepTime = 0f;

    /// <summary>
    /// Set by StopMoving(false). The next fixed step that is not Moving adds m_LastMovingDelta once
    /// more, then clears it.
    /// </summary>
    private bool m_RepeatOneMove = false;

    private bool m_MovingAutoIdle = false;
    private float m_MovingThreshold = 0f;
    private Vector3 m_MovingDest = Vector3.zero;
    private Vector3 m_LastMovingDelta = Vector3.zero;
    private Vector3 m_MovingDirection = Vector3.zero;
    private float m_StopStateTarget = 0f;
    /// <summary>
    /// m_OldMagnitude and m_CurMagnitude hold the squared XZ distance to m_MovingDest before and
    /// after the latest step.
    /// </summary>
    private float m_OldMagnitude = 0f;
    private float m_CurMagnitude = 0f;

    private bool m_IgnoreLookCommands = false;
    /// <summary>
    /// Time.time at which the look-ignore window ends. Zero means no automatic end.
    /// </summary>
    private float m_IgnoreLookAutoEnd = 0.0f;

    private Quaternion m_LookTarget;

    public Boolean IsLookPointReached
    {
        get;
        private set;
    }

    public Boolean UseTransformRotation = false;

    private Quaternion m_CurrentRotation;
    private Boolean m_LookChanged = false;

    public override void Reset()
    {
        base.Reset();
        UseTransformRotation = false;
    }

    public override void FixedUpdate()
    {
        // A zero end time means the ignore was set with no duration, so it stays on until
        // IgnoreLookCommands is called again.
        if ((m_IgnoreLookAutoEnd != 0) && (Time.time > m_IgnoreLookAutoEnd))
        {
            m_IgnoreLookAutoEnd = 0;
            m_IgnoreLookCommands = false;
        }

        base.FixedUpdate();
        ProcessMove();
        ProcessLook();
    }

    public override float MovementSpeed()
    {
        if (MoveState == MoveStateEnum.Moving)
        {
            // Returns how much the squared XZ distance to the destination changed in the last
            // fixed step, divided by the step length. It is zero in every other state.
            return Mathf.Abs(m_OldMagnitude - m_CurMagnitude) / Time.fixedDeltaTime;
        }
        return  0;
    }

    public override void LookToXZ(float x, float z, bool instant = false)
    {
        if(instant)
        {

            IsLookPointReached = true;
            // The target is taken at the body's own height, so the rotation only turns around the
            // vertical axis.
            m_LookTarget = Quaternion.LookRotation(new Vector3(x, rigbody.position.y, z) - rigbody.position);

         
            m_CurrentRotation = m_LookTarget;

            // While the host is captured by transport, ProcessMove does nothing, so the rotation
            // is written to the transform instead.
            if (Host.TransportCaptured)
            {
                transform.rotation = m_LookTarget;
            }
            else
            {
                rigbody.rotation = m_LookTarget;
            }

        }else
        {
          
            // Only turns that are not instant are blocked by IgnoreLookCommands.
            if (m_IgnoreLookCommands) return;

            m_LookTarget = Quaternion.LookRotation(new Vector3(x, rigbody.position.y, z) - rigbody.position);
         
            IsLookPointReached = false;
          
        }
           
    }

    public override void IgnoreLookCommands(bool value, float time = 0f)
    {
        m_IgnoreLookCommands = value;
        // A time of 0 keeps the ignore on with no end. For example, a time of 2 makes it end 2
        // seconds from now.
        m_IgnoreLookAutoEnd = time == 0 ? 0 : Time.time + time;
    }

    public override void RunToPoint(Transform point, float targetThreshold = 0f, Boolean GoIdleAtFinish = true)
    {
        RunToPoint(point.position, targetThreshold, GoIdleAtFinish);
    }

    public override void RunToPoint(Vector3 point, float targetThreshold = 0f, Boolean GoIdleAtFinish = true)
    {
        m_RepeatOneMove = false;
        // A new move order always cancels any look-ignore window.
        IgnoreLookCommands(false,0);

        m_MovingAutoIdle = GoIdleAtFinish;
        m_MovingDest = point;

        // A threshold of 0 falls back to the host's default. Here it is compared with the squared
        // distance as it is, while ProcessMove squares thresholds of 1 or more. For example, a
        // threshold of 2 is compared here as 2 and per step as 4.
        m_MovingThreshold = targetThreshold == 0 ? Host.TargetThreshold : targetThreshold;
        
        if (Vector3.SqrMagnitude(rigbody.position - m_MovingDest) <= m_MovingThreshold)
        {
            if (MoveState == MoveStateEnum.Moving)
            {
                StopMoving(m_MovingAutoIdle);
            }
            MoveState = MoveStateEnum.Finished;
            return;
        }

        MoveState = MoveStateEnum.Moving;

        // MaxValue makes the first step's change in distance read as a large drop, so the stuck
        // timer is not started at once.
        m_OldMagnitude = float.MaxValue;
        m_CurMagnitude = float.MaxValue;
        m_StopStateTarget = 0;
        UpdateDirection();
    }

    public override void StopMoving(Boolean NeedIdleAnim = true)
    {
        MoveState = MoveStateEnum.Idle;

        IsLookPointReached = true;
        // Stopping without the idle animation arms one more repeat of the last step's movement.
        m_RepeatOneMove = !NeedIdleAnim;

        if (NeedIdleAnim)
        {
            Host.AnimationController.SetMoveDirection(0f, 0f);
        }
        Host.ChangeCharacterState(CharacterStateEnum.COVER);
    }

    public override void Update()
    {
        // Applies the rotation built in the fixed steps once per change. The UseTransformRotation
        // flag chooses the transform or the Rigidbody.
        if (m_LookChanged)
        {
            if (UseTransformRotation)
            {
                transform.rotation = m_CurrentRotation;
            }else
            {
                rigbody.rotation = m_CurrentRotation;
            }
            
            m_LookChanged = false;
        }
    }

    private void ProcessLook()
    {
        if (IsLookPointReached) return;

        // On the first step of a turn, starts from the body's current rotation. Without this, the
        // turn would continue from a rotation that is out of date.
        if (!m_LookChanged)
        {
            m_LookChanged = true;
            m_CurrentRotation = rigbody.rotation;
        }
        
        m_CurrentRotation = Quaternion.Slerp(m_CurrentRotation, m_LookTarget, Time.fixedDeltaTime * Host.RotationSpeed);

        // Within 0.1 degrees the turn snaps straight onto the target and ends.
        if (Quaternion.Angle(m_CurrentRotation, m_LookTarget) < EPSILON_RUNAWAY)
        {
            IsLookPointReached = true;
            rigbody.rotation = m_LookTarget;
            
        }
    }

    private void ProcessGravity()
    {
        Boolean IsOnGround = true;


        // Only a move of more than 0.1 units (squared 0.01) since m_PrevPosition counts. It keeps
        // fall speed alive for another 0.1 s, and the step counts as on ground when the height
        // changed by less than 0.01.
        if ((rigbody.position - m_PrevPosition).sqrMagnitude > EPSILON_MOVE)
        {
            m_GravitySleepTime = Time.time + EPSILON_RUNAWAY;
            IsOnGround = (Mathf.Abs(rigbody.position.y - m_PrevPosition.y) < EPSILON_MOVE);
            m_PrevPosition = rigbody.position;            
            if (IsOnGround)
            {
                m_FallSpeed = FALL_SPEED_BOUND* Time.fixedDeltaTime;
            }
            else
            {
                // Off the ground, fall speed grows by 9.8 per second and is capped at 9.8.
                m_FallSpeed += FALL_SPEED_BOUND * Time.fixedDeltaTime;
                if (m_FallSpeed > FALL_SPEED_BOUND) 
                {
                    m_FallSpeed = FALL_SPEED_BOUND;                 
                }

            }   
        }
        // With no counted move for 0.1 s, fall speed drops to zero, so a character standing still
        // gets no extra force.
        if (Time.time > m_GravitySleepTime)
        {
            m_FallSpeed = 0;
        }

        if (!Host.AnimationController.Animator.applyRootMotion)
        {
            if (m_FallSpeed > EPSILON_MOVE)
            {
                Vector3 newForce = new Vector3(0f, -FALL_SPEED_BOUND, 0f);
                rigbody.AddForce(newForce, ForceMode.Acceleration);
            }
        }
        else
        {
            // With root motion on, the animation drives the body, so physics velocity is cleared
            // every step.
            rigbody.velocity = Vector3.zero;
            rigbody.angularVelocity = Vector3.zero;
        }
    }

    private void ProcessMotionGravity() 
    {
        // A disabled capsule outside deploy mode skips gravity and arms the landing sound for the
        // next touchdown.
        if (!Host.Capsule.enabled && !m_DeployMode)
        {
            m_NeedGroundHitSound = true;
            return;
        }        

        if (Host.AnimationController.Animator.applyRootMotion) 
        {
            // Keeps the most negative vertical velocity seen so far and uses its size as fall
            // speed. When the velocity is no longer falling faster, the body is moved down by hand
            // instead.
            if (m_PrevRigBodyFallSpeed > rigbody.velocity.y)
            {
                m_PrevRigBodyFallSpeed = rigbody.velocity.y;
                m_FallSpeed = -m_PrevRigBodyFallSpeed;
            }
            else if (m_FallSpeed > EPSILON_MOVE)
            {
                Vector3 CurrentMotionMove = new Vector3(0f, -m_FallSpeed, 0f);
                rigbody.position = rigbody.position + CurrentMotionMove * Time.fixedDeltaTime;
            }
            
            if ((!Host.Capsule.enabled) && m_DeployMode)
            {
                // Casts from 0.5 above the body down 1.1 units. A hit above the body's position
                // lifts the body onto it, and the landing sound plays once until it is armed
                // again.
                var newRay = new Ray(rigbody.position + 0.5f * Vector3.up, Vector3.down);
                RaycastHit newHit;
                if (Physics.Raycast(newRay, out newHit, 1.1f, Layers.DefaultLayerMask))
                {
                    Single HitHeight = rigbody.position.y - newHit.point.y;
                    if (HitHeight < 0)
                    {
                        rigbody.position = new Vector3(rigbody.position.x, newHit.point.y, rigbody.position.z);
                        if(m_NeedGroundHitSound)
                        {
                            Host.FootGroundHit(1f);
                            m_NeedGroundHitSound = false;
                        }                        
                    }
                }
            }
        }
        else
        {
            // Without root motion, the tracked vertical velocity starts again from zero.
            m_PrevRigBodyFallSpeed = 0;
        }
    }

    private Boolean m_DeployMode = false;    
    public override void DeployOperation()
    {
        // Read by ProcessMotionGravity, and consumed by the next moving step that gets past the
        // capsule and root-motion checks. That step finishes the move.
        m_DeployMode = true;
    } 

    private void ProcessMove()
    {
        // A character on transport or operating a weapon system gets no movement or gravity at
        // all.
        if (Host.TransportCaptured || Host.WeaponSystemOperator)
        {
            return;          
        }

        ProcessGravity();

        if (MoveState != MoveStateEnum.Moving)
        {
            if (m_RepeatOneMove)
            {
                // Carries the last step's movement into the first step after a stop that had no
                // idle animation.
                rigbody.position += m_LastMovingDelta;
                m_RepeatOneMove = false;
            }
            return;
        }

        ProcessMotionGravity();

        // These checks run after ProcessMotionGravity, so root-motion gravity still applies while
        // the manual move is skipped.
        if (!Host.Capsule.enabled || Host.AnimationController.Animator.applyRootMotion)
        {
            return;
        }       

        if (m_DeployMode)
        {
            m_DeployMode = false;
            StopMoving(m_MovingAutoIdle);
            MoveState = MoveStateEnum.Finished;
            return;
        }

        Host.ChangeCharacterState(CharacterStateEnum.MOVE);

        // Scales the host's run speed against the 4.0 speed the animations were made for. For
        // example, RunSpeed 4 with factor 1 gives 1.
        float moveSpeed = Host.RunSpeed * MoveSpeedFactor / BASE_ANIMATION_MOVE_SPEED;

        Vector3 ForwardVector = m_CurrentRotation * Vector3.forward;

        // The signed angle between facing and travel direction is negative when the travel
        // direction lies to the left, since the cross product's y is then negative.
        float ralative_angle = Vector3.Angle(ForwardVector, m_MovingDirection) * Mathf.Deg2Rad;

        if (Vector3.Cross(ForwardVector, m_MovingDirection).y < 0)
        {
            ralative_angle = -ralative_angle;
        }

        Host.AnimationController.SetStandState(true);

        // Sends the travel direction as a sideways and forward pair relative to facing. Travelling
        // straight ahead gives (0, 2*factor), and travelling to the right gives about (2*factor,
        // 0).
        Host.AnimationController.SetMoveDirection(2f * MoveSpeedFactor * Mathf.Sin(ralative_angle), 2f * MoveSpeedFactor * Mathf.Cos(ralative_angle));

        

        // The step speed is m*moveSpeed: moveSpeed squared times 4 when standing, or halved when
        // crouching. With moveSpeed 1 that is 4 units/s standing and 0.5 units/s crouched. Each
        // step also lifts the body by 0.1 units/s.
        float m = Host.AnimationController.IsCrouch() ? moveSpeed / 2.0f : moveSpeed * 4.0f;
        
        m_LastMovingDelta = (Vector3.up * EPSILON_RUNAWAY +
            m_MovingDirection * m * moveSpeed) * Time.fixedDeltaTime;
        
       
        rigbody.position += m_LastMovingDelta;

        m_OldMagnitude = m_CurMagnitude;

        float dis = rigbody.position.x - m_MovingDest.x;
        m_CurMagnitude = dis * dis;

        dis = rigbody.position.z - m_MovingDest.z;
        m_CurMagnitude += dis * dis;



        // Thresholds below 1 are used as they are. Thresholds of 1 or more are squared to match
        // the squared distance; for example, 3 becomes 9.
        float realThreshold = m_MovingThreshold < 1 ? m_MovingThreshold : m_MovingThreshold * m_MovingThreshold;

        if (m_CurMagnitude < realThreshold)
        {
            StopMoving(m_MovingAutoIdle);
            MoveState = MoveStateEnum.Finished;
            return;
        }

        float changeValue = m_CurMagnitude - m_OldMagnitude;

        if (moveSpeed > EPSILON_MOVE)
        {
            // Progress counts as stalled when the squared distance changes by no more than
            // 0.01*moveSpeed² in a step. Stalling for 0.2 s marks the move as Stucked, and any
            // larger change clears the timer.
            float stopRunawayValue = EPSILON_MOVE * moveSpeed * moveSpeed;

            if (m_StopStateTarget != 0)
            {
                if (Mathf.Abs(changeValue) > stopRunawayValue)
                {
                    m_StopStateTarget = 0;
                }
                else if (Time.time > m_StopStateTarget)
                {
                    StopMoving(true);
                    MoveState = MoveStateEnum.Stucked;
                    return;
                }
            }
            else if (Mathf.Abs(changeValue) <= stopRunawayValue)
            {
                m_StopStateTarget = Time.time + WAIT_TO_STOP;
            }
        }

        // If the squared distance grew by more than 0.1 in a step, the character has overshot or
        // been pushed aside, so it re-aims at the destination.
        if (m_CurMagnitude - EPSILON_RUNAWAY > m_OldMagnitude)
        {          
            UpdateDirection();
        }

        
    }

    private void UpdateDirection()
    {
        // The direction is normalized before y is cleared, so when the destination is at another
        // height the horizontal vector is shorter than 1.
        m_MovingDirection = (m_MovingDest - rigbody.position).normalized;
        m_MovingDirection.y = 0f;

        // With FireOnMoveAllowed set, the character keeps its current look target and can move
        // without facing where it goes.
        if (!FireOnMoveAllowed)
        {
            m_LookTarget = Quaternion.LookRotation(new Vector3(m_MovingDest.x, rigbody.position.y, m_MovingDest.z) - rigbody.position);
            IsLookPointReached = false;
        }
        
    }
}
