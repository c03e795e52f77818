/*
 * Drives an AI character's look-at IK: each fixed step it checks whether aiming is allowed, moves
 * the look-at point toward a locked target, and blends the IK weight in or out. LockTarget and
 * ReleaseTarget set the desired point and the lock flag. ProcessConditions turns these into
 * m_CanUseIK, and FixedUpdate starts a timed blend whenever that flag disagrees with the timer's
 * direction. Because the timer and m_BlendFrom serve both directions, a reversal mid-blend
 * continues from the current weight.
 */
using UnityEngine;

public class AIAimController{

    /// <summary>
    /// When true, FixedUpdate returns at once, so this class leaves the conditions, look-at point
    /// and weight untouched.
    /// </summary>
    public bool CustomControl;

    public const float BLEND_SPEED = 0.2f;
    /// <summary>
    /// Its IsReversed flag records which way the weight is heading, which is how FixedUpdate tells
    /// whether a new blend must start.
    /// </summary>
    private PhaseTimeController m_WeigthController = new PhaseTimeController(PhaseControllerTimerMode.ScaledTime,PhaseControllerWorkMode.Once,BLEND_SPEED,true); 

    //speed limit
    public const float CON_BOUND_SPEED = 1f;

    //angle limit
    public const float CON_BOUND_ANGLE = 45f;

    private bool m_CanUseIK = false;
    /// <summary>
    /// Weight captured when the current blend started; the blend interpolates from it toward 1 or
    /// scales it toward 0.
    /// </summary>
    private float m_BlendFrom = 0f;

    public AIAimController(AICharacterController host){

        this.Host = host;

        this.IsTargetLocked = false;

    }

    public AICharacterController Host {get; private set;}

    public bool IsTargetLocked {get; private set;}

    public Vector3 DesiredTarget { get; private set; }

    public Vector3 CurrentTarget { get; private set; }

    /// <summary>
    /// Drops the weight to 0 at once and marks the timer reversed, so the next step that allows
    /// aiming starts a fresh blend-in from 0.
    /// </summary>
    public void Reset(){

        this.IsTargetLocked = false;
        this.m_CanUseIK = false;

        this.Host.AnimationController.SetLookAtWeight(0f);

        m_WeigthController.IsReversed = true;
        m_WeigthController.Reset();

    }

    public void LockTarget(Vector3 target){

        this.IsTargetLocked = true;
        this.DesiredTarget = target;

        // With the weight near zero, the point jumps to the new target instead of sliding there
        // from a stale position.
        if(IsIKZero()){
            this.CurrentTarget = this.DesiredTarget;
        }

    }

    public void ReleaseTarget(){

        this.IsTargetLocked = false;

    }

    public bool CanFire(){

        return this.m_CanUseIK && this.Host.AnimationController.GetLookAtWeight() > 0.99f;

    }

    public bool IsIKZero(){

        return this.Host.AnimationController.GetLookAtWeight() < 0.01f;

    }

    public void FixedUpdate(){

        if(CustomControl){
            return;
        }

        ProcessConditions();

        // A blend starts only on a mismatch, so repeated steps in the same state leave a running
        // blend alone.
        if(m_CanUseIK){
            if(m_WeigthController.IsReversed){
                m_BlendFrom = this.Host.AnimationController.GetLookAtWeight();
                m_WeigthController.IsReversed = false;
                m_WeigthController.Reset();
                // Duration scales with the distance left: starting from weight 0.5, the blend-in
                // lasts 0.1 instead of 0.2.
                m_WeigthController.Length = BLEND_SPEED * (1f - m_BlendFrom);
                m_WeigthController.Play();
            }
        } else {
            if(!m_WeigthController.IsReversed){
                m_BlendFrom = this.Host.AnimationController.GetLookAtWeight();
                m_WeigthController.IsReversed = true;
                m_WeigthController.Reset();
                m_WeigthController.Length = BLEND_SPEED * m_BlendFrom;
                m_WeigthController.Play();
            }
        }
        if(m_WeigthController.IsActive){
            // Blend-in maps the phase onto m_BlendFrom..1, so from 0.5 at phase 0.5 the weight is
            // 0.75; blend-out multiplies the phase by m_BlendFrom.
            float noramlized_wieght = m_WeigthController.IsReversed ? m_WeigthController.GetPhase() * m_BlendFrom : (m_BlendFrom + ( m_WeigthController.GetPhase() * (1f - m_BlendFrom)));
            this.Host.AnimationController.SetLookAtWeight(noramlized_wieght);
        }

    }

    //invoke each frame
    //control runtime behavior based on conditions

    private void ProcessConditions(){

        // Starts allowed; each failing check below clears the flag and returns before the look-at
        // point moves.
        m_CanUseIK = true;

        //checks that must not be ignored in any cases
        if(!ConCheckTarget()){
            return;
        }

        //not valid for player
        if(!this.Host.IsRemoteControlled){

            if(!ConAngleCorrection()){
                return;
            }

            if(!ConCheckPanic()){
                return;
            }

            if(!ConCheckSpeed()){
                return;
            }

            //is valid only on state entering
            if(this.Host.AnimationController.GetLookAtWeight() < 0.01f && !ConCheckAngle()){
                return;
            }

        }

        // Eases toward the desired point by a fixed fraction per step, for example 0.08 with a
        // 0.02 s fixed step.
        this.CurrentTarget = Vector3.Lerp(this.CurrentTarget ,this.DesiredTarget,Time.fixedDeltaTime * 4.0f);
        this.Host.AnimationController.SetLookAtPosition(this.CurrentTarget);

    }

    //for skip this soft constraint check when in cover state
    private bool ConAngleCorrection(){

        if(this.Host.StandCoverToken) return true;

        if(this.Host.AnimationController.GetLookAtWeight() < 0.01f) return true;

        // Headings are compared on the horizontal plane only, so any height difference is ignored.
        Vector3 forward = this.Host.transform.forward;
        Vector3 own_forward = new Vector3(forward.x,0f,forward.z);

        Vector3 direction_target = new Vector3(DesiredTarget.x - Host.transform.position.x,0f,DesiredTarget.z - Host.transform.position.z);

        float diff_angle = Vector3.Angle(own_forward,direction_target);

        if(diff_angle > CON_BOUND_ANGLE){

            // Rotates the target direction toward forward by the excess over the limit, leaving it
            // exactly at 45°: a target at 70° turns back by 25°. A magnitude delta of 0 keeps its
            // distance unchanged.
            Vector3 corrected_target = this.Host.transform.position + Vector3.RotateTowards(direction_target,own_forward,Mathf.Deg2Rad * (diff_angle - CON_BOUND_ANGLE),0f);
            corrected_target.y = this.DesiredTarget.y;

            this.Host.AnimationController.SetLookAtPosition(corrected_target);

            // The clamped point is applied, but aiming is disallowed, so the weight blends out
            // while looking at that point.
            m_CanUseIK = false;

            return false;
        } else {
            return true;
        }

    }

    //is valid only on state entering
    private bool ConCheckAngle(){

        if(this.Host.StandCoverToken) return true;

        Vector3 forward = this.Host.transform.forward;
        Vector2 own_forward = new Vector2(forward.x,forward.z);

        Vector2 direction_target = new Vector2(DesiredTarget.x - Host.transform.position.x,DesiredTarget.z - Host.transform.position.z);

        float diff_angle = Vector2.Angle(own_forward,direction_target);

        if(diff_angle > CON_BOUND_ANGLE){
            m_CanUseIK = false;
            return false;
        } else {
            return true;
        }

    }

    private bool ConCheckPanic(){
        
        if((this.Host.RuntimeStates.IsPanic)){
            m_CanUseIK = false;
            return false;
        } else {
            return true;
        }
    }

    private bool ConCheckSpeed(){

        if(this.Host.MovementSystem.FireOnMoveAllowed) return true;

        // Aiming is refused above 1 unit of speed, unless the movement system allows firing while
        // moving.
        if(this.Host.MovementSystem.MovementSpeed() > CON_BOUND_SPEED){
            m_CanUseIK = false;
            return false;
        } else {
            return true;
        }

    }

    private bool ConCheckTarget(){
        
        if(!this.IsTargetLocked){
            m_CanUseIK = false;
            return false;
        } else {
            return true;
        }

    }

    //implicit == null == true => is false

    public static implicit operator bool(AIAimController foo){
        // Lets callers write if(aim) as a null check.
        return !(foo == null);
    }

}
