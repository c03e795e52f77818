/*
 * Moves a character like a jetpack flyer by writing a rigidbody's position directly. Horizontal
 * motion accelerates toward a destination and brakes near it, height is pulled toward the higher
 * of the destination and the ground below, and facing is slerped toward a look target. FixedUpdate
 * runs ProcessMove, which calls ProcessJetPack first, and then ProcessLook; Update copies the
 * rotation worked out there to the rigidbody or the transform. RunToPoint sets MoveState to
 * Moving, and ProcessMove ends the run as Finished when close enough or as Stucked when the
 * distance stops changing.
 */
using UnityEngine;

public sealed class JetMovementSystem : ICharacterMovementSystem
{
    public const float BASE_ANIMATION_MOVE_SPEED = 4f;

    public JetMovementSystem( BaseCharacterController Host )
        : base( Host )
    {
        // Starts with no pending turn, so ProcessLook does nothing until a look command or a run
        // sets a target.
        IsLookPointReached = true;
    }

    public bool IsLookPointReached
    {
        get;
        private set;
    }
    public override void Reset()
    {
        base.Reset();

        HaveGizmoz = true;

        UseTransformRotation = false;

        // The destination is set to the current position, so vertical control aims at the present
        // height until a run begins.
        m_MovingDest = Host.transform.position;

        Speed = Vector3.zero;
    }

    public override void FixedUpdate()
    {
        // A nonzero m_IgnoreLookAutoEnd is the time at which an ignore set through
        // IgnoreLookCommands expires on its own.
        if (m_IgnoreLookAutoEnd != 0f)
        {
            if (Time.time > m_IgnoreLookAutoEnd)
            {
                m_IgnoreLookAutoEnd = 0f;
                m_IgnoreLookCommands = false;
            }
        }

        base.FixedUpdate();

        ProcessMove();
        ProcessLook();
    }

    public override float MovementSpeed()
    {
        // m_OldMagnitude and m_CurMagnitude hold squared XZ distances to the destination, so this
        // returns the change in squared distance per fixed step; outside Moving it is 0.
        return MoveState == MoveStateEnum.Moving ? Mathf.Abs( m_OldMagnitude - m_CurMagnitude ) / Time.fixedDeltaTime : 0f;
    }

    public override void LookToXZ( float x, float z, bool instant = false )
    {
        if ( instant )
        {
            IsLookPointReached = true;
            m_LookTarget = Quaternion.LookRotation( new Vector3( x, rigbody.position.y, z ) - rigbody.position );
            // An instant turn sets the target and current rotation alike and applies it at once,
            // bypassing both the slerp and m_IgnoreLookCommands.
            m_CurrentRotation = m_LookTarget;

            if ( Host.TransportCaptured )
                transform.rotation = m_LookTarget; // На Транспорте всегда не трогается Rigidbody
            else
                rigbody.rotation = m_LookTarget;
        }
        else
        {
            // Ignored look commands block only gradual turns.
            if ( m_IgnoreLookCommands )
                return;

            m_LookTarget = Quaternion.LookRotation( new Vector3( x, rigbody.position.y, z ) - rigbody.position );
            IsLookPointReached = false;
        }
    }

    public override void IgnoreLookCommands( bool value, float time = 0f )
    {
        m_IgnoreLookCommands = value;
        // A time of 0 makes the ignore last until it is changed; otherwise FixedUpdate lifts it,
        // so a time of 2 set at Time.time 10 ends after 12.
        m_IgnoreLookAutoEnd = time == 0f ? 0f : Time.time + time;
    }

    public override void RunToPoint( Transform point, float targetThreshold = 0f, bool GoIdleAtFinish = true )
    {
        RunToPoint( point.position, targetThreshold, GoIdleAtFinish );
    }

    public override void RunToPoint( Vector3 point, float targetThreshold = 0f, bool GoIdleAtFinish = true )
    {
        // Starting a run always lifts any look ignore.
        IgnoreLookCommands( false, 0f );

        m_MovingAutoIdle = GoIdleAtFinish;
        m_MovingDest = point;
        // A threshold of 0 means the host's TargetThreshold is used.
        m_MovingThreshold = targetThreshold == 0f ? Host.TargetThreshold : targetThreshold;

        // This early check compares the 3D squared distance with the threshold as given, so a
        // threshold of 0.25 finishes at once within 0.5 units.
        if ( Vector3.SqrMagnitude( rigbody.position - m_MovingDest ) <= m_MovingThreshold )
        {
            if ( MoveState == MoveStateEnum.Moving )
                StopMoving( m_MovingAutoIdle );

            MoveState = MoveStateEnum.Finished;

            return;
        }

        MoveState = MoveStateEnum.Moving;
        // Both magnitudes start at float.MaxValue, so the first step's distance change is huge and
        // cannot look like a stall.
        m_OldMagnitude = float.MaxValue;
        m_CurMagnitude = float.MaxValue;
        // A value of 0 means no stall timer is running.
        m_StopStateTarget = 0f;

        UpdateDirection();
    }

    public override void StopMoving( bool NeedIdleAnim = true )
    {
        // This also ends any gradual turn and puts the host back into the COVER state; callers
        // that need Finished or Stucked set it after this call.
        MoveState = MoveStateEnum.Idle;
        IsLookPointReached = true;

        if ( NeedIdleAnim )
            Host.AnimationController.SetMoveDirection( 0f, 0f );

        Host.ChangeCharacterState( CharacterStateEnum.COVER );
    }

    public override void Update()
    {
        // Rotation worked out in FixedUpdate is applied here once per change, to the transform
        // when UseTransformRotation is set.
        if ( m_LookChanged )
        {
            if ( UseTransformRotation )
                transform.rotation = m_CurrentRotation;
            else
                rigbody.rotation = m_CurrentRotation;

            m_LookChanged = false;
        }
    }

    void ProcessLook()
    {
        if ( IsLookPointReached )
            return;

        // The first step of a turn starts from the rigidbody's actual rotation and flags Update to
        // apply the result.
        if ( !m_LookChanged )
        {
            m_LookChanged = true;
            m_CurrentRotation = rigbody.rotation;
        }

        // With a RotationSpeed of 5 and a 0.02 s fixed step, the slerp parameter is 0.1, so each
        // step covers a tenth of the remaining angle.
        m_CurrentRotation = Quaternion.Slerp( m_CurrentRotation, m_LookTarget, Time.fixedDeltaTime * Host.RotationSpeed );

        // Once the remaining angle is below 0.1 degrees, the turn snaps to the target and stops.
        if ( Quaternion.Angle( m_CurrentRotation, m_LookTarget ) < EPSILON_RUNAWAY )
        {
            IsLookPointReached = true;
            rigbody.rotation = m_LookTarget;
        }
    }

    void ProcessJetPack()
    {
        // need is true when the body moved more than 0.1 units in XZ (0.01 squared) since the last
        // vertical update.
        bool need = EqualUtils.Vector3Equals.sqrMagnitudeXZ( rigbody.position - m_PrevPosition ) > EPSILON_MOVE;

        // Ground height is re-sampled only after horizontal movement; a missed ray keeps the old
        // m_GroundLevel.
        RaycastHit raycast_ground;

        // The raycast starts 0.1 above the body and has no distance limit downward.
        if ( need && Physics.Raycast( rigbody.position + EPSILON_RUNAWAY * Vector3.up, Vector3.down, out raycast_ground, Mathf.Infinity, Layers.GroundCastMask ) )
            m_GroundLevel = raycast_ground.point.y;

        if ( need || Mathf.Abs( rigbody.position.y - m_PrevPosition.y ) > EPSILON_MOVE )
        {
            // The height target is the destination height, raised to the ground level when the
            // ground is higher.
            float tg_val = m_MovingDest.y;

            if ( m_GroundLevel > m_MovingDest.y )
                tg_val = m_GroundLevel;

            // в случае удержания путника, кагбы приземляем персонажа
            if ( rigbody.position.y - m_GroundLevel < EPSILON_MOVE && Speed.y < 0f )
                Speed.y = 0f;

            float mag_y = Mathf.Abs( rigbody.position.y - tg_val );
            // Within 0.01 of the target height, vertical speed is zeroed.
            bool onSite = mag_y < EPSILON_MOVE;

            // Each update pushes the sleep time 0.1 s ahead; if the body then stays put that long,
            // the check further down zeroes vertical speed.
            m_GravitySleepTime = Time.time + EPSILON_RUNAWAY;
            m_PrevPosition = rigbody.position;

            if ( onSite )
                Speed.y = 0f;
            else
            {
                // Gravity of 9.8 is applied on every step, and the fall speed is clamped to 9.8.
                Speed.y -= FALL_SPEED_BOUND * Time.deltaTime;

                if ( Speed.y < -FALL_SPEED_BOUND )
                    Speed.y = -FALL_SPEED_BOUND;

                float DecelerationFactor = Speed.y > 0f ? -FALL_SPEED_BOUND : 4.2f;
                // Braking distance is v²/(2a), with a = 9.8 while rising and 4.2 while falling,
                // which is the 14 thrust below minus gravity; falling at 4.2 gives 0.5 * 17.64 /
                // 4.2 = 2.1 units.
                float path = 0.5f * Speed.y * Speed.y / Mathf.Abs( DecelerationFactor );

                // If the next step would overrun the remaining height, a falling body gets thrust
                // to slow it down; otherwise a body below the target gets upward thrust, capped at
                // 4.2.
                if ( path + Speed.y * Time.deltaTime > mag_y )
                {
                    if ( Speed.y < 0f )
                        Speed.y += 14f * Time.deltaTime; // Speed Factor on Deceleration
                }
                else if ( rigbody.position.y < tg_val )
                {
                    Speed.y += 14f * Time.deltaTime;   // Speed Factor on Acceleration

                    if ( Speed.y > 4.2f )
                        Speed.y = 4.2f;
                }
            }
        }

        // Vertical speed survives only while updates keep coming, and 0.1 s without one zeroes it.
        if ( Time.time > m_GravitySleepTime )
            Speed.y = 0f;

        // Vertical speeds within 0.01 of zero move nothing.
        if ( !EqualUtils.FloatEquals.isZero( Speed.y, EPSILON_MOVE ) )
        {
            Vector3 move = new Vector3( 0f, Speed.y, 0f );
            rigbody.position += move * Time.deltaTime;
        }
    }

    void ProcessMove()
    {
        ProcessJetPack();

        // Outside a run, horizontal speed bleeds off at 10 units/s² and the body coasts until its
        // squared speed drops to 0.01, then stops dead.
        if ( MoveState != MoveStateEnum.Moving )
        {
            if ( EqualUtils.Vector3Equals.sqrMagnitudeXZ( Speed ) > EPSILON_MOVE )
            {
                Speed = EqualUtils.Vector3Equals.AccelerateXZ( Speed, 10f * Time.deltaTime, Vector3.zero ); // Speed Factor on Acceleration
                Vector3 pos = rigbody.position + Speed * Time.deltaTime;
                rigbody.position = new Vector3( pos.x, rigbody.position.y, pos.z );
            }
            else
            {
                Speed.x = 0f;
                Speed.z = 0f;
            }
        }
        else
        {
            Host.ChangeCharacterState( CharacterStateEnum.MOVE );
            float sqrMagnitude = EqualUtils.Vector3Equals.getXZ( Speed ).sqrMagnitude;
            // The braking path is v²/(2*10) and is compared with the squared XZ distance, so at
            // speed 5 braking starts once m_CurMagnitude falls below 1.25.
            float BrackingPath = 0.5f * sqrMagnitude / 10f;

            // When the run should go idle at the end, braking aims at a tiny velocity of 0.1 along
            // the direction so the body still creeps in; otherwise it accelerates at 10 units/s²
            // toward full run speed.
            if ( m_MovingAutoIdle && m_CurMagnitude < BrackingPath )
                Speed = EqualUtils.Vector3Equals.AccelerateXZ( Speed, 10f * Time.deltaTime, m_MovingDirection * EPSILON_RUNAWAY ); // Speed Factor on Deceleration
            else
                Speed = EqualUtils.Vector3Equals.AccelerateXZ( Speed, 10f * Time.deltaTime, m_MovingDirection * Host.RunSpeed * MoveSpeedFactor ); // Speed Factor on Acceleration

            // MovingFactor scales the animation to run speed; a RunSpeed of 4 with a factor of 1
            // gives 1.
            float MovingFactor = Host.RunSpeed * MoveSpeedFactor / BASE_ANIMATION_MOVE_SPEED;
            Vector3 lookTarget = m_CurrentRotation * Vector3.forward;
            float lookTargetAngle = Vector3.Angle( lookTarget, m_MovingDirection ) * Mathf.Deg2Rad;

            // The sign of the cross product separates left from right, which makes the angle
            // signed.
            if ( Vector3.Cross( lookTarget, m_MovingDirection ).y < 0f )
                lookTargetAngle = -lookTargetAngle;

            Host.AnimationController.SetStandState( true );
            // The blend parameters give the moving direction relative to facing; at factor 1,
            // running straight ahead gives (0, 2) and running straight to the right gives (2, 0).
            Host.AnimationController.SetMoveDirection( 2 * MovingFactor * Mathf.Sin( lookTargetAngle ),
                                                       2 * MovingFactor * Mathf.Cos( lookTargetAngle ) );

            Vector3 putDelta = Speed * Time.deltaTime;
            // Only X and Z change here, because height belongs to ProcessJetPack.
            rigbody.position += new Vector3( putDelta.x, 0f, putDelta.z );
            m_OldMagnitude = m_CurMagnitude;
            float CondRad = rigbody.position.x - m_MovingDest.x; m_CurMagnitude = CondRad * CondRad;
            CondRad = rigbody.position.z - m_MovingDest.z; m_CurMagnitude += CondRad * CondRad;
            // Thresholds of 1 or more are squared to match the squared distance, so 2 finishes
            // within 2 units, while 0.5 stays 0.5 and finishes within about 0.71.
            float TargetThreshold = m_MovingThreshold < 1f ? m_MovingThreshold : m_MovingThreshold * m_MovingThreshold;

            if ( m_CurMagnitude < TargetThreshold )
            {
                StopMoving( m_MovingAutoIdle );

                // Finished is set after StopMoving, which would otherwise leave the state at Idle.
                MoveState = MoveStateEnum.Finished;
            }
            else
            {
                // For the stall check, Constant is 0.01 * MovingFactor². Once the squared distance
                // changes by no more than that, a 0.2 s timer starts and a larger change cancels
                // it; if the timer expires, the run ends as Stucked with the idle animation.
                float catetusСondition = m_CurMagnitude - m_OldMagnitude;

                if ( MovingFactor > EPSILON_MOVE )
                {
                    float Constant = EPSILON_MOVE * (MovingFactor * MovingFactor);

                    if ( m_StopStateTarget != 0f )
                    {
                        if ( Mathf.Abs( catetusСondition ) > Constant )
                            m_StopStateTarget = 0f;
                        else if ( Time.time > m_StopStateTarget )
                        {
                            StopMoving();
                            MoveState = MoveStateEnum.Stucked;
                            return;
                        }
                    }
                    else if ( Mathf.Abs( catetusСondition ) <= Constant )
                        m_StopStateTarget = Time.time + WAIT_TO_STOP;
                }

                // When the squared distance grows by more than 0.1 in one step, the body has
                // overshot or drifted, so it re-aims.
                if ( m_CurMagnitude - EPSILON_RUNAWAY > m_OldMagnitude )
                    UpdateDirection();
            }
        }
    }

    void UpdateDirection()
    {
        // The direction is normalized in 3D before its height is dropped, so a destination above
        // or below leaves a shorter XZ vector and a lower target speed.
        m_MovingDirection = (m_MovingDest - rigbody.position).normalized;
        m_MovingDirection.y = 0f;

        // Unless firing while moving is allowed, the character turns to face the destination.
        if ( !FireOnMoveAllowed )
        {
            m_LookTarget = Quaternion.LookRotation( new Vector3( m_MovingDest.x, rigbody.position.y, m_MovingDest.z ) - rigbody.position );
            IsLookPointReached = false;
        }
    }

    /// <summary>
    /// Draws red lines for the vertical speed, as a vertical segment, and for the horizontal
    /// direction scaled by total speed.
    /// </summary>
    public override void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine( new Vector3( rigbody.position.x, rigbody.position.y + Speed.y, rigbody.position.z ), rigbody.position );
        Gizmos.color = Color.red;
        Gizmos.DrawLine( rigbody.position + m_MovingDirection * Speed.magnitude, rigbody.position );
    }

    /// <summary>
    /// Time after which vertical speed is zeroed if no vertical update has run.
    /// </summary>
    private float m_GravitySleepTime;

    private bool m_MovingAutoIdle;
    private float m_MovingThreshold;
    private Vector3 m_MovingDest;
    private Vector3 m_MovingDirection;
    /// <summary>
    /// Time at which a suspected stall becomes Stucked; it is 0 while no stall is suspected.
    /// </summary>
    private float m_StopStateTarget;
    private float m_OldMagnitude;
    /// <summary>
    /// Squared XZ distance to the destination on this step, with m_OldMagnitude holding the
    /// previous step's value.
    /// </summary>
    private float m_CurMagnitude;
    private bool m_IgnoreLookCommands;
    private float m_IgnoreLookAutoEnd;
    private Quaternion m_LookTarget;
    private float m_GroundLevel;
    public bool UseTransformRotation;
    private Quaternion m_CurrentRotation;
    /// <summary>
    /// Set by ProcessLook and cleared by Update once the rotation has been applied.
    /// </summary>
    private bool m_LookChanged;

    private const float WAIT_TO_STOP = 0.2f; // Wait 0.2 seconds and see if we've actually stopped
    private const float EPSILON_RUNAWAY = 0.1f; // used for floating-point imprecision compensation
    private const float EPSILON_MOVE = 0.01f; // used for floating-point imprecision compensation
    private const float FALL_SPEED_BOUND = 9.8f; // gravity
    /// <summary>
    /// Position at the last vertical update, used to detect movement.
    /// </summary>
    private Vector3 m_PrevPosition = Vector3.zero;
    /// <summary>
    /// x and z are horizontal velocity, and y is the jetpack's vertical velocity.
    /// </summary>
    public Vector3 Speed;
}
