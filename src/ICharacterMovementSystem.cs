/*
 * Defines the shared base for character movement systems, and a factory that picks the subclass
 * from the host's MovementType, with ground movement for Ground and any value not listed. The base
 * holds the host, its Transform and Rigidbody, and a path follower. MoveState is stored on the
 * host itself. Its FixedUpdate, which subclasses call before their own work, eases MoveSpeedFactor
 * toward TargetSpeedFactor, ends timed waits and advances path following. The path follower may in
 * turn call the subclass's move orders.
 */
using System;
using UnityEngine;

public enum CharacterMovementSystemEnum
{
    Ground,
    Hover,
    Vehicle,
    JetPack,
    JetVehicle
}

public abstract class ICharacterMovementSystem
{
    public ICharacterMovementSystem(BaseCharacterController Host)
    {
        this.Host = Host;
        this.transform = Host.transform;
        this.rigbody = Host.GetComponent<Rigidbody>();
        this.HaveGizmoz = false;
        m_PathFollower = new CharacterMovementSystemPathFollower(this);
        IsPathFollowing = false;
    }

    public BaseCharacterController Host
    {
        get;
        protected set;
    }


    public Transform transform;
    public Rigidbody rigbody;

    public bool FireOnMoveAllowed = false;

    public Boolean IsPathFollowing
    {
        get;
        protected set;
    }

    public Boolean HaveGizmoz
    {
        get;
        protected set;
    }
    
    protected CharacterMovementSystemPathFollower m_PathFollower;

    /// <summary>
    /// The state lives on the host, so it is shared with anything else that reads the host's
    /// MoveState.
    /// </summary>
    public MoveStateEnum MoveState
    {
        get
        {

            return Host.MoveState;
        }

        set
        {
            Host.MoveState = value;
        }
    }

    public void WarpToPoint(Vector3 point, Boolean NeedIdleAnim = true)
    {
        transform.position = point;
        // Sets the transform directly and then stops, so a move in progress does not pull the
        // character back.
        StopMoving(NeedIdleAnim);
    }


    public float TargetSpeedFactor = 1f;
    protected float WaitTime = 0.0f;
    protected float BeforeWaitSpeedFactor = 1.0f;
    protected float MoveSpeedFactor = 1f;

    public abstract void  Update();
    public abstract float MovementSpeed();

    public abstract void RunToPoint(Vector3 point, float targetThreshold = 0f, Boolean GoIdleAtFinish = true);
    public abstract void RunToPoint(Transform point, float targetThreshold = 0f, Boolean GoIdleAtFinish = true);
    public virtual void IgnoreLookCommands(bool value, float time = 0f) { }

    public      abstract void StopMoving(Boolean NeedIdleAnim = true);

    public       abstract void LookToXZ(float x, float z, bool instant = false);

    public virtual void DeployOperation() { }

    public virtual void OnDrawGizmos()  { }


    

    public virtual void Reset()
    {
        IsPathFollowing = false;
        FireOnMoveAllowed = false;
        // StopMoving is virtual, so the subclass's version runs here, including when a subclass
        // calls Reset from its own constructor.
        StopMoving(true);
        IgnoreLookCommands(false, 0);
    }

    public virtual void FixedUpdate()
    {
        // When a wait ends, the speed target goes back to what it was before the wait began.
        if (WaitTime > 0 && Time.time > WaitTime)
        {
            TargetSpeedFactor = BeforeWaitSpeedFactor;
            WaitTime = 0;
        }

        // Moves the factor 5·deltaTime of the way to the target in each step. With a 0.02 s step,
        // a factor of 1 easing toward 0 becomes 0.9 after one step.
        MoveSpeedFactor = MoveSpeedFactor + (TargetSpeedFactor - MoveSpeedFactor) * Time.deltaTime * 5.0f;

        if (IsPathFollowing)
        {
            // A dead character stops path following at once and skips the follower.
            if (Host.CharacteristicsController.CurrentHp <= 0)
            {
                IsPathFollowing = false;
                return;
            }

            AIOpStatus status = m_PathFollower.Invoke();
            if (status != AIOpStatus.InWork)
                IsPathFollowing = false;            
        }
    }


    public void Wait(float time)
    {
        
        // The speed target is saved only when no wait is running, so a wait that overlaps another
        // restores the speed from before the first one.
        if (Time.time > WaitTime)
        {
            BeforeWaitSpeedFactor = TargetSpeedFactor;
        }
        
        WaitTime = Time.time + time;
        TargetSpeedFactor = 0;
    }

    public void FollowToPoint(WayPoint Dest, Boolean toTheEnd = true)
    {        
        // Stops first without the idle animation. The follower is prepared before the flag is set,
        // so it is ready for the next FixedUpdate.
        StopMoving(false);
        m_PathFollower.SetDestWayPoint(Dest, toTheEnd);
        m_PathFollower.Prepare();
        IsPathFollowing = true;
    }

    public void FollowPath(        
        WayPoint[] Path, Boolean toTheEnd = true)
    {
        StopMoving(false);
        m_PathFollower.SetPath(Path, toTheEnd);
        m_PathFollower.Prepare();
        IsPathFollowing = true;
    }

    public static ICharacterMovementSystem GetMovementSystem(BaseCharacterController controller)
    {
        switch (controller.MovementType)
        {
            case CharacterMovementSystemEnum.Hover:

                return new HoverMovementSystem(controller);

            case CharacterMovementSystemEnum.Vehicle:
                return new VehicleMovementSystem(controller);

            case CharacterMovementSystemEnum.JetPack:

                return new JetMovementSystem(controller);

            case CharacterMovementSystemEnum.JetVehicle:
                return new JetVehicleMovementSystem(controller);

            default:
                return new GroundMovementSystem(controller);
        }
    }
}
