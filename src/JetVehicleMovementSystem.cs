/*
 * Flies a hovering vehicle toward a destination one fixed step at a time. RunToPoint stores the
 * destination and a threshold, then puts the system in Moving. Each FixedUpdate first moves the
 * vertical component toward the destination height, never going below the ground. It then
 * accelerates, brakes or coasts on the horizontal plane, turns and banks the body, and writes the
 * result to the rigidbody. Reaching the squared XZ threshold reports Finished. Speed and
 * m_PrevPosition carry over between steps; while Idle, leftover horizontal speed decays to zero.
 */
using UnityEngine;

public sealed class JetVehicleMovementSystem : ICharacterMovementSystem
{
    public JetVehicleMovementSystem( BaseCharacterController Host )
        : base( Host )
    {
        // Reset reads rigbody, so the host's rigidbody must already exist when the constructor
        // runs.
        Reset();
    }

    private float m_GravitySleepTime;
    private Vector3 m_CachedPosition;
    public Vector3 Speed;
    private Quaternion m_Rotation;

    private bool MovingAutoIdle;
    private float MovingThreshold;
    private Vector3 MovingDest;
    /// <summary>
    /// Squared XZ distance to MovingDest. RunToPoint sets it to MaxValue until the first Moving
    /// step computes it.
    /// </summary>
    private float CurMagnitude;

    private const float LINEAR_ACCEL = 4f;
    private const float LINEAR_STOP_DECEL = 4f;
    private const float FALL_SPEED_BOUND = 9.8f;

    private Quaternion LookTarget;
    private float m_GroundLevel;
    private Vector3 m_PrevPosition = Vector3.zero;

    public override void Reset()
    {
        base.Reset();
        m_PrevPosition = rigbody.position;
        // Destination equals position so a new jet does not move before orders.
        MovingDest = rigbody.position; // to stop movement on Hire
        Speed = Vector3.zero;
        HaveGizmoz = true;
    }

    public override float MovementSpeed()
    {
        return EqualUtils.Vector3Equals.getXZ( Speed ).magnitude;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // All movement is built on a cached position and written to the body once at the end of
        // the step.
        m_CachedPosition = rigbody.position;
        m_Rotation = rigbody.rotation;

        UpdateLift();
        
        if (MoveState != MoveStateEnum.Moving)
        {
            if (EqualUtils.Vector3Equals.sqrMagnitudeXZ(Speed) > 0.01f)
            {
                // Idle branch: leftover horizontal speed shrinks by LINEAR_ACCEL per second until
                // it is nearly zero, then snaps to zero.
                Speed = EqualUtils.Vector3Equals.AccelerateXZ(Speed, LINEAR_ACCEL * Time.fixedDeltaTime, Vector3.zero);
                Vector3 pos = m_CachedPosition + Speed * Time.fixedDeltaTime;
                m_CachedPosition = new Vector3(pos.x, m_CachedPosition.y, pos.z);
            }
            else
            {
                Speed.x = 0f;
                Speed.z = 0f;
            }

            UpdateRotation();
            // m_PrevPosition is read before the body is written, so it holds the position at the
            // start of this step. The next UpdateLift compares against it.
            m_PrevPosition = rigbody.position;
            rigbody.position = m_CachedPosition;

            return;
        }
        
        Vector3 Difference = MovingDest - m_CachedPosition;

        CurMagnitude = EqualUtils.Vector3Equals.sqrMagnitudeXZ( Difference );
        
        // Inside the threshold the target velocity becomes zero, so the acceleration branch slows
        // the vehicle to a halt.
        if ( CurMagnitude < MovingThreshold )
            Difference = Vector3.zero;

        Vector2 speedXZ = EqualUtils.Vector3Equals.getXZ( Speed );
        float speedXZmagnitude = speedXZ.magnitude;
        float stop_decel = speedXZmagnitude / LINEAR_ACCEL;
        // Distance covered while braking from the current speed at LINEAR_ACCEL: v²/2a; e.g. speed
        // 8 gives 8.
        float movingPath = speedXZmagnitude * stop_decel - LINEAR_ACCEL * stop_decel * stop_decel / 2f;

        // Both sides are squared. At speed 8 braking starts once CurMagnitude falls below 64,
        // which is 8 units away, and only when GoIdleAtFinish was requested.
        if ( CurMagnitude < movingPath*movingPath && MovingAutoIdle  )
        {
            // Braking removes LINEAR_ACCEL·dt per step, e.g. 0.08 per step with a 0.02 s step,
            // while keeping the current heading.
            speedXZmagnitude -= LINEAR_ACCEL * Time.fixedDeltaTime;

            // Speed never drops below 0.5 while braking, so the vehicle still reaches the
            // threshold.
            if ( speedXZmagnitude < 0.5f )
                speedXZmagnitude = 0.5f;

            speedXZ = speedXZ.normalized * speedXZmagnitude;

            Speed = new Vector3( speedXZ.x, Speed.y, speedXZ.y );
        }
        else
        {
            // Y is cleared before normalizing, so the horizontal direction keeps unit length and
            // the target speed is RunSpeed times MoveSpeedFactor.
            Difference.y = 0f;
            Speed = EqualUtils.Vector3Equals.AccelerateXZ( Speed, LINEAR_ACCEL * Time.fixedDeltaTime, Difference.normalized * Host.RunSpeed * MoveSpeedFactor );
        }

        Vector3 pos2 = m_CachedPosition + Speed * Time.fixedDeltaTime;

        Host.ChangeCharacterState( CharacterStateEnum.MOVE );

        // Only X and Z come from the step; height was already applied by UpdateLift.
        m_CachedPosition = new Vector3( pos2.x, m_CachedPosition.y , pos2.z );

        UpdateRotation();

        m_PrevPosition = rigbody.position;

        rigbody.position = m_CachedPosition;

        // Checked on the distance measured before this step's move.
        if ( CurMagnitude < MovingThreshold )
        {
            // Finished is set after StopMoving, because StopMoving sets Idle.
            StopMoving( MovingAutoIdle );

            MoveState = MoveStateEnum.Finished;
        }
    }

    private void UpdateRotation()
    {
        float sin = 0f;
        Transform mesh = Host.Root.transform;

        if ( MoveState == MoveStateEnum.Moving )
        {
            Vector3 fwd = m_Rotation * Vector3.forward;

            // Faces the direction actually travelled; a zero step gives a zero look vector.
            LookTarget = Quaternion.LookRotation( m_CachedPosition - m_PrevPosition, Vector3.up );

            // A non-zero bank is applied only while Moving. When Idle, LookTarget keeps its last
            // value, or the one set by LookToXZ.
            Vector3 destFwd = (MovingDest - m_CachedPosition);

            float fwdAngle = Mathf.Atan2( fwd.x, fwd.z ) * Mathf.Rad2Deg;
            float dstfwdAngle = Mathf.Atan2( destFwd.x, destFwd.z ) * Mathf.Rad2Deg;
            // Banks by the turn still needed to face the destination, capped at ±90 degrees.
            float deltaAngle = Mathf.Clamp( Mathf.DeltaAngle( dstfwdAngle, fwdAngle ), -90f, 90f );
            LookTarget = LookTarget * Quaternion.AngleAxis( deltaAngle, Vector3.forward );
        }

        // RotationSpeed works as degrees per second, since RotateTowards caps the turn at that
        // angle times the step.
        m_Rotation = Quaternion.RotateTowards( m_Rotation, LookTarget, Time.fixedDeltaTime * Host.RotationSpeed );

        // Mesh rocks up to 5 degrees on a sine of game time, apart from the body rotation.
        sin = Mathf.Sin( Time.time ) * 5;
        // The mesh's local rotation is set outright each step rather than added to, so the rocking
        // never builds up.
        mesh.localRotation = Quaternion.AngleAxis( sin, Vector3.forward );
        rigbody.rotation = m_Rotation;
    }

    private void UpdateLift()
    {
        // m_CachedPosition still equals the body here, so this tests whether the previous step
        // moved horizontally.
        bool moved = EqualUtils.Vector3Equals.sqrMagnitudeXZ(m_CachedPosition - m_PrevPosition) > 0.01f;

        RaycastHit raycast_ground;
        
        if (moved &&
            Physics.Raycast(m_CachedPosition + 0.1f * Vector3.up, Vector3.down, out raycast_ground, Mathf.Infinity, Layers.GroundCastMask) )
            m_GroundLevel = raycast_ground.point.y;

        if (moved ||
           Mathf.Abs(m_CachedPosition.y - m_PrevPosition.y) > 0.01f)
        {
            float tg_val = MovingDest.y;

            if ( m_GroundLevel > MovingDest.y )
                tg_val = m_GroundLevel;

            // в случае удержания путника, кагбы приземляем персонажа
            if ( m_CachedPosition.y - m_GroundLevel < 0.01f && Speed.y < 0f )
                Speed.y = 0f;

            float mag_y = Mathf.Abs( m_CachedPosition.y - tg_val );

            bool onSite = mag_y < 0.01f;

            // The grace time is renewed only while movement continues. Once the jet has been still
            // for 0.1 s, the check below zeroes the vertical speed.
            m_GravitySleepTime = Time.time + 0.1f;

            if ( onSite )
                Speed.y = 0f;
            else
            {
                // Speed.y falls by 9.8 per second and is clamped at -9.8.
                Speed.y -= FALL_SPEED_BOUND * Time.deltaTime;

                if ( Speed.y < -FALL_SPEED_BOUND )
                    Speed.y = -FALL_SPEED_BOUND;

                float DecelerationFactor = Speed.y > 0f ? -FALL_SPEED_BOUND : 4.2f;
                // Stopping distance v²/2a. Rising at 3 uses a = 9.8, giving about 0.46 units.
                // Falling uses a = 4.2.
                float path = 0.5f * Speed.y * Speed.y / Mathf.Abs( DecelerationFactor );

                if ( path + Speed.y * Time.deltaTime > mag_y )
                {
                    // Near the target, a falling jet gets 14·dt back against the 9.8·dt just
                    // removed, a net deceleration of 4.2 per second.
                    if ( Speed.y < 0f )
                        Speed.y += 14f * Time.deltaTime;
                }
                else if ( m_CachedPosition.y < tg_val )
                {
                    // Below the target and far from it, the net climb acceleration is 4.2 per
                    // second, capped at 4.2 upward.
                    Speed.y += 14f * Time.deltaTime;

                    if (Speed.y > 4.2f )
                        Speed.y = 4.2f;
                }
            }
        }

        if ( Time.time > m_GravitySleepTime )
            Speed.y = 0f;

        if ( !EqualUtils.FloatEquals.isZero(Speed.y, 0.01f) )
        {
            Vector3 move = new Vector3( 0f, Speed.y, 0f );
            m_CachedPosition += move * Time.deltaTime;
        }
    }

    public override void RunToPoint( Transform point, float targetThreshold = 0f, bool GoIdleAtFinish = true )
    {
        RunToPoint( point.position, targetThreshold, GoIdleAtFinish );
    }

    public override void RunToPoint( Vector3 point, float targetThreshold = 0f, bool GoIdleAtFinish = true )
    {
        MovingAutoIdle = GoIdleAtFinish;
        MovingDest = point;
        // A zero threshold means the host default.
        MovingThreshold = targetThreshold == 0f ? Host.TargetThreshold : targetThreshold;
        // Thresholds under 1 are multiplied by five, e.g. 0.5 becomes 2.5 against a squared
        // distance.
        MovingThreshold = MovingThreshold < 1f ? 5*MovingThreshold : MovingThreshold;

        // This check uses the full 3D squared distance, including height, and the position cached
        // at the last fixed step. FixedUpdate tests XZ only.
        if ( Vector3.SqrMagnitude( m_CachedPosition - MovingDest ) <= MovingThreshold )
        {
            if ( MoveState == MoveStateEnum.Moving )
                StopMoving( MovingAutoIdle );

            MoveState = MoveStateEnum.Finished;
            return;
        }

        MoveState = MoveStateEnum.Moving;
        CurMagnitude = float.MaxValue;
    }

    public override void StopMoving( bool NeedIdleAnim = true )
    {
        // Only the state changes here. Horizontal speed then decays in FixedUpdate's Idle branch,
        // so the vehicle glides to a stop.
        MoveState = MoveStateEnum.Idle;

        Host.ChangeCharacterState( CharacterStateEnum.COVER );
    }

    /// <summary>
    /// Nothing happens per frame; rotation and position are written in FixedUpdate.
    /// </summary>
    public override void Update()
    {
    }

    public override void LookToXZ( float x, float z, bool instant = false )
    {
        // The look is approached at RotationSpeed. While Moving, UpdateRotation replaces
        // LookTarget, so this takes effect only when not moving.
        LookTarget = Quaternion.LookRotation( new Vector3( x, rigbody.position.y, z ) - rigbody.position, Vector3.up );
    }

    public override void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Velocity is drawn at twice its length: one line for the vertical part and one for the
        // horizontal part.
        Gizmos.DrawLine( new Vector3( rigbody.position.x, rigbody.position.y + 2f * Speed.y, rigbody.position.z ), rigbody.position );
        Gizmos.color = Color.red;
        Gizmos.DrawLine( new Vector3( rigbody.position.x + 2f * Speed.x, rigbody.position.y, rigbody.position.z + 2f * Speed.z ), rigbody.position );
    }
}
