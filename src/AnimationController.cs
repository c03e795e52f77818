/*
 * Drives a character's Unity Animator and FinalIK components. Initialize caches component
 * references and parameter hashes, and Update must then run every frame. The public setters mostly
 * record targets, and Update eases look/aim weight, movement axes, layer-weight fades and
 * left-hand IK weight toward them. Gameplay calls set Animator triggers, bools and ints or play
 * states on the custom layer, while IsCustomPlaying, m_CustomLocked and m_IKLeftDisabledByCustom
 * decide when a custom clip ends and when left-hand IK comes back. AnimationParamsHolder snapshots
 * parameter values so SetOverrider can swap controllers and keep them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RootMotion.FinalIK;
using UnityEngine;
using VoiceSystem;

#pragma warning disable 0219

[Serializable]
public class AnimationController : BaseController
{
    /// <summary>
    /// When false, UpdateIKLeftParams drops the left-hand IK target weight to zero while the
    /// character is moving or crouching.
    /// </summary>
    public bool LHandIKOnMove = true;

    public AnimationControllerParametrs Parametrs;

    /// <summary>
    /// Set by SetOverrider whenever it swaps controllers; only Reset clears it.
    /// </summary>
    [NonSerialized]
    public bool OverridePerfomed;

    /// <summary>
    /// True while a play-and-hold traverse runs; it stops Update from ending the custom clip and
    /// fading the custom layer out, and only Reset clears it.
    /// </summary>
    private bool m_CustomLocked;

    /// <summary>
    /// Marks that left-hand IK was switched off by a custom or traverse animation, so Update can
    /// re-enable it once the custom layer weight is near zero.
    /// </summary>
    private bool m_IKLeftDisabledByCustom;

    /// <summary>
    /// Active timed layer-weight fades, at most one per layer, because ChangeLayerWeight retargets
    /// an existing entry for a layer instead of adding another.
    /// </summary>
    private readonly List<LayerWeightChangeParametrs> m_LayerWeightChangeParametrsList =
        new List<LayerWeightChangeParametrs>();

    private int m_AxisXHash;
    private int m_AxisZHash;
    private int m_FireHash;
    private int m_ReloadingHash;
    private int m_DeathHash;
    private int m_ThrowHash;
    private int m_StopReloadingHash;
    private int m_SwitchWeaponHash;
    private int m_CoverTypeHash;
    private int m_StartMoveHash;
    private int m_StopMoveHash;
    private int m_AimingHash;
    private int m_StandingHash;
    private int m_LeftHandIKHash;
    private int m_BaseSpeedHash;

    /// <summary>
    /// Static tables shared by every instance, indexed by the enum value (or attack index) they
    /// were built from.
    /// </summary>
    private static int[] m_CustomAttackHashes;
    private static int[] m_TraverseHashes;
    private static int[] m_CustomHashes;
    private static int[] m_CustomIdleHashes;

    /// <summary>
    /// Set only after an instance that has an Animator fills the tables, so they stay null until
    /// then.
    /// </summary>
    private static bool m_HashesInitiated = false;

    /// <summary>
    /// Presence flags cached once in Initialize so per-frame code can branch on plain bools.
    /// </summary>
    private bool m_IsAnimatorExist;
    private bool m_IsAimIKExist;
    private bool m_IsLookIKExist;
    private bool m_IsLeftHandLimbIKExist;

    /// <summary>
    /// While true, Update leaves the look/aim IK weight where it is.
    /// </summary>
    private bool m_IKLocked;
    /// <summary>
    /// Earliest Time.time at which the IK lock may end; LockIK only ever moves it later.
    /// </summary>
    private float m_DeadLockIKRelease;
    /// <summary>
    /// Set when ReleaseIK arrives before m_DeadLockIKRelease; Update performs the deferred unlock
    /// once that time has passed.
    /// </summary>
    private bool m_DeadUnlockIKReceived;
    private float m_TargetIKWeight;

    /// <summary>
    /// m_IKLeftTargetWeight is recomputed every frame, and m_IKLeftWeight eases toward it and is
    /// what the solvers receive.
    /// </summary>
    private Transform m_TargetLeftHandTransform;
    private float m_IKLeftTargetWeight;
    private float m_IKLeftWeight;
    private bool m_IKLeftHandEnable;

    /// <summary>
    /// The Invalidated flags mean ValidateAxis still has to ease the Animator float toward the
    /// target.
    /// </summary>
    private float m_TargetAxisX;
    private bool m_AxisXInvalidated;
    private float m_TargetAxisZ;
    private bool m_AxisZInvalidated;

    private bool m_LastMovingState;

    /// <summary>
    /// Base-layer fullPathHash seen on the previous frame, compared in Update to detect clip
    /// changes.
    /// </summary>
    private int m_LastClipHash;
    private bool m_TransitionDetected;

    private BaseCharacterController m_Host;
    private RuntimeAnimatorController m_BaseAnimator;

    public Animator Animator { get; private set; }
    public AimIK AimIk { get; private set; }
    public LookAtIK LookAtIk { get; private set; }
    public LimbIK LeftHandLimbIk { get; private set; }

    public bool IsCustomPlaying { get; private set; }

    /// <summary>
    /// Must run before Update or any setter, with Parametrs already assigned, since every parameter
    /// hash comes from its names. It ends with SetLookAtWeight(0) and Reset, which leave the
    /// Animator standing, still, not aiming and out of cover.
    /// </summary>
    public void Initialize(BaseCharacterController host)
    {
        base.Initialize();

        m_Host = host;
        Animator = host.GetComponent<Animator>();
        AimIk = host.GetComponent<AimIK>();
        LookAtIk = host.GetComponent<LookAtIK>();
        LeftHandLimbIk = host.GetComponent<LimbIK>();

        m_IsAnimatorExist = Animator != null;
        m_IsAimIKExist = AimIk != null;
        m_IsLookIKExist = LookAtIk != null;
        // The left-hand limb IK counts as present only when an Animator also exists.
        m_IsLeftHandLimbIKExist = m_IsAnimatorExist && LeftHandLimbIk != null;

        m_BaseAnimator = null;
        if (m_IsAnimatorExist)
        {
            // Kept so SetOverrider can return to the scene's controller after an override is
            // removed.
            m_BaseAnimator = Animator.runtimeAnimatorController;

            m_AxisXHash = Animator.StringToHash(Parametrs.AxisXParametrName);
            m_AxisZHash = Animator.StringToHash(Parametrs.AxisZParametrName);
            m_FireHash = Animator.StringToHash(Parametrs.FireParametrName);
            m_ReloadingHash = Animator.StringToHash(Parametrs.ReloadingParametrName);
            m_DeathHash = Animator.StringToHash(Parametrs.DeathParametrName);
            m_ThrowHash = Animator.StringToHash(Parametrs.ThrowParametrName);
            m_StopReloadingHash = Animator.StringToHash(Parametrs.StopReloadingName);
            m_SwitchWeaponHash = Animator.StringToHash(Parametrs.SwitchWeaponParametrName);
            m_CoverTypeHash = Animator.StringToHash(Parametrs.CoverTypeParametrName);
            m_StartMoveHash = Animator.StringToHash(Parametrs.StartMoveParametrName);
            m_StopMoveHash = Animator.StringToHash(Parametrs.StopMoveParametrName);
            m_AimingHash = Animator.StringToHash(Parametrs.AimingParametrName);
            m_StandingHash = Animator.StringToHash(Parametrs.StandingParametrName);
            m_BaseSpeedHash = Animator.StringToHash(Parametrs.BaseSpeedParametrName);
            // A state tag hash used by IsLayerNeedLeftHandIK; unlike the others, its name is fixed
            // rather than read from Parametrs.
            m_LeftHandIKHash = Animator.StringToHash("LeftHandIk");

            Animator.SetFloat(m_BaseSpeedHash, m_Host.BaseAnimSpeed);

            // The first instance with an Animator fills the static tables; later instances reuse
            // them.
            if (!m_HashesInitiated)
            {
                FillCustomAttackHashes();
                FillTraverseHashes();
                FillCustomHashes();
                FillCustomIdleHashes();
                m_HashesInitiated = true;
            }
        }

        SetLookAtWeight(0.0f);

        Reset();
    }

    public void Update()
    {
        if (m_IsAnimatorExist)
        {
            // A change of base-layer state or the start of a transition calls ClipChange once.
            // m_TransitionDetected stays true until the transition ends, so the state swap at the
            // end of that transition does not count again.
            var clip = Animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            if ((clip != m_LastClipHash) && !m_TransitionDetected)
            {
                m_TransitionDetected = true;
                ClipChange();
            }
            m_LastClipHash = clip;
            if (Animator.IsInTransition(0))
            {
                if (!m_TransitionDetected)
                {
                    m_TransitionDetected = true;
                    ClipChange();
                }
            }
            else
                m_TransitionDetected = false;

            // Completes a ReleaseIK that arrived before the minimum lock time.
            if (m_DeadUnlockIKReceived && Time.time > m_DeadLockIKRelease)
            {
                m_DeadUnlockIKReceived = false;
                m_IKLocked = false;
            }

            // Eases the look weight at 10 units per second and snaps to the target when a step
            // overshoots. For example, from 0 toward 1 at 60 fps each frame adds about 0.167, so
            // the weight reaches 1 after about six frames.
            if (!m_IKLocked)
            {
                var currentIk = GetLookAtWeight();
                if (!EqualUtils.FloatEquals.isZero(currentIk - m_TargetIKWeight, 0.001f))
                {
                    var way = currentIk > m_TargetIKWeight ? -1 : 1;
                    currentIk += way * Time.deltaTime * 10;
                    var guessway = currentIk > m_TargetIKWeight ? -1 : 1;
                    if (guessway != way)
                        currentIk = m_TargetIKWeight;
                    AssignLookAtWeight(currentIk);
                }
                else
                    AssignLookAtWeight(m_TargetIKWeight);
            }

            // While a custom clip drives root motion, the Animator updates in the physics step;
            // otherwise it uses the normal update.
            if (Animator.applyRootMotion)
                Animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
            else
                Animator.updateMode = AnimatorUpdateMode.Normal;

            // Unless a held traverse locks it, a custom clip counts as finished past normalized
            // time 0.99 outside a transition. The custom layer then fades out over 0.2 s, physics
            // comes back and root motion stops. Left-hand IK returns only on a later frame, once
            // that fade has brought the weight near zero.
            if (!m_CustomLocked)
            {
                if (IsCustomPlaying && !Animator.IsInTransition(Parametrs.CustomLayer))
                {
                    var stateInfo = Animator.GetCurrentAnimatorStateInfo(Parametrs.CustomLayer);
                    var normTime = stateInfo.normalizedTime;
                    if (normTime > 0.99f)
                    {
                        ChangeLayerWeight(Parametrs.CustomLayer, 0.0f, 0.2f);
                        m_Host.SetPhysic(true);
                        IsCustomPlaying = false;
                        Animator.applyRootMotion = false;
                    }
                }
                else if (m_IKLeftDisabledByCustom && EqualUtils.FloatEquals.isZero(Animator.GetLayerWeight(Parametrs.CustomLayer), 0.01f))
                {
                    m_IKLeftHandEnable = true;
                    m_IKLeftDisabledByCustom = false;
                }
            }

            ValidateAxis(ref m_AxisXInvalidated, m_AxisXHash, m_TargetAxisX);
            ValidateAxis(ref m_AxisZInvalidated, m_AxisZHash, m_TargetAxisZ);

            // Finished fades are collected and removed after the loop so the list is not changed
            // while it is being indexed.
            List<LayerWeightChangeParametrs> finishedLayerWeightChangeParametrsList =
                new List<LayerWeightChangeParametrs>();

            for (int i = 0; i < m_LayerWeightChangeParametrsList.Count; ++i)
            {
                var param = m_LayerWeightChangeParametrsList[i];
                // Linear fade by elapsed fraction. For example, From 1 to To 0 over 0.2 s, 0.05 s
                // in, gives a fraction of 0.25 and a layer weight of 0.75. At a fraction of 1 or
                // more the final value is written and the entry is dropped.
                var weight = (Time.time - param.StartTime) / (param.EndTime - param.StartTime);

                if (weight >= 1.0f)
                {
                    weight = 1.0f;
                    finishedLayerWeightChangeParametrsList.Add(param);
                }

                Animator.SetLayerWeight(param.Layer, param.From + (param.To - param.From) * weight);
            }

            foreach (var finishedLayerWeightChangeParametrs in finishedLayerWeightChangeParametrsList)
            {
                m_LayerWeightChangeParametrsList.Remove(finishedLayerWeightChangeParametrs);
            }

            UpdateIKLeftParams();

            UpdateLeftHandLimb();
        }
    }

    /// <summary>
    /// Same stepping as the look weight: 10 units per second, snapping and clearing the flag when a
    /// step crosses the target. For example, from 0.95 toward 1 with a deltaTime of 0.02, the step
    /// gives 1.15, the direction flips, so the value becomes 1 and the axis is settled.
    /// </summary>
    private void ValidateAxis(ref bool axisInvalidated, int axisHash, float targetAxis)
    {
        if (axisInvalidated)
        {
            float currentValue = Animator.GetFloat(axisHash);
            var way = currentValue > targetAxis ? -1 : 1;
            currentValue += way * Time.deltaTime * 10;
            var guessWay = currentValue > targetAxis ? -1 : 1;
            if (guessWay != way)
            {
                axisInvalidated = false;
                currentValue = targetAxis;
            }
            Animator.SetFloat(axisHash, currentValue);
        }
    }

    /// <summary>
    /// Computes the left-hand target weight from the enable flag, movement, crouch state and the
    /// body layers' tags.
    /// </summary>
    public void UpdateIKLeftParams()
    {
        if (m_IKLeftHandEnable)
        {
            m_IKLeftTargetWeight = 1.0f;

            // Test if left hand IK enabled on move.
            if (!LHandIKOnMove)
            {
                // On move isn't allowed.
                // Test if character is moving or is crouch.
                if (m_LastMovingState || IsCrouch())
                {
                    // Character is moving or is crouch.
                    m_IKLeftTargetWeight = 0.0f;
                }
            }

            // Test if body layers are available.
            if (!IsLayerNeedLeftHandIK(Parametrs.BodyAddLayer) ||
                !IsLayerNeedLeftHandIK(Parametrs.BodyOvrLayer))
            {
                // Some body layer isn't available.
                m_IKLeftTargetWeight = 0.0f;
            }
        }
        else
        {
            // Left hand IK disabled.
            m_IKLeftTargetWeight = 0.0f;
        }

        // MoveTowards never overshoots; at 10 per second a full blend in or out takes 0.1 s.
        m_IKLeftWeight = Mathf.MoveTowards(m_IKLeftWeight, m_IKLeftTargetWeight, Time.deltaTime * 10.0f);
    }

    /// <summary>
    /// Weights are written every frame, but the target pose is copied only while a target exists
    /// and the weight is positive, so a fading-out hand keeps its last IK pose.
    /// </summary>
    public void UpdateLeftHandLimb()
    {
        if (!m_IsLeftHandLimbIKExist)
            return;

        LeftHandLimbIk.solver.SetIKPositionWeight(m_IKLeftWeight);
        LeftHandLimbIk.solver.SetIKRotationWeight(m_IKLeftWeight);

        if ((m_TargetLeftHandTransform != null) && (m_IKLeftWeight > 0.0f))
        {
            LeftHandLimbIk.solver.SetIKPosition(m_TargetLeftHandTransform.position);
            LeftHandLimbIk.solver.SetIKRotation(m_TargetLeftHandTransform.rotation);
        }
    }

    /// <summary>
    /// Applies the same eased weight and target to the Animator's own left-hand IK goal, mirroring
    /// UpdateLeftHandLimb.
    /// </summary>
    public void OnAnimatorIK()
    {
        if (!m_IsAnimatorExist)
            return;

        Animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, m_IKLeftWeight);
        Animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, m_IKLeftWeight);

        if ((m_TargetLeftHandTransform != null) && (m_IKLeftWeight > 0.0f))
        {
            Animator.SetIKPosition(AvatarIKGoal.LeftHand, m_TargetLeftHandTransform.position);
            Animator.SetIKRotation(AvatarIKGoal.LeftHand, m_TargetLeftHandTransform.rotation);
        }
    }

    /// <summary>
    /// A layer allows left-hand IK only when its weight is nonzero and its current state carries
    /// the LeftHandIk tag; during a transition the destination state must carry it too.
    /// </summary>
    private bool IsLayerNeedLeftHandIK(int layer)
    {
        if (Animator.GetLayerWeight(layer) == 0.0f) return false;
        var stateTag = Animator.GetCurrentAnimatorStateInfo(layer).tagHash;
        if (Animator.IsInTransition(layer))
            return ((stateTag == m_LeftHandIKHash) &&
                    (Animator.GetNextAnimatorStateInfo(layer).tagHash == m_LeftHandIKHash));
        return stateTag == m_LeftHandIKHash;
    }

    /// <summary>
    /// Clears the IK locks, custom state and left-hand weights. With an Animator, it zeroes the
    /// custom layer at once and returns to standing, still, alive and out of cover.
    /// </summary>
    public override void Reset()
    {
        m_CustomLocked = false;
        OverridePerfomed = false;

        m_DeadLockIKRelease = 0.0f;
        m_DeadUnlockIKReceived = false;
        m_IKLocked = false;

        m_IKLeftDisabledByCustom = false;
        m_IKLeftWeight = 0.0f;
        m_IKLeftTargetWeight = 0.0f;

        IsCustomPlaying = false;

        if (m_IsAnimatorExist)
        {
            Animator.applyRootMotion = false;
            Animator.SetLayerWeight(Parametrs.CustomLayer, 0.0f);

            m_LastMovingState = false;

            Animator.SetTrigger(m_StopMoveHash);
            Animator.ResetTrigger(m_StartMoveHash);
            Animator.SetInteger(m_CoverTypeHash, 0);
            Animator.SetBool(m_DeathHash, false);
            Animator.SetBool(m_StandingHash, true);
            Animator.SetFloat(m_BaseSpeedHash, m_Host.BaseAnimSpeed);
            // Replaying the current base state from its start ends a transition in progress.
            if (Animator.IsInTransition(0))
                Animator.Play(Animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 0);
        }
    }

    /// <summary>
    /// Stores the axes for Update to ease toward. Start and stop triggers fire only when the input
    /// switches between zero and nonzero, and the opposite trigger is reset so a stale one cannot
    /// fire later. For example, (0, 0.5) after (0, 0) fires StartMove, and a following (0.3, 0.5)
    /// fires nothing.
    /// </summary>
    public void SetMoveDirection(float axisX, float axisZ)
    {
        
        if (m_IsAnimatorExist)
        {
            m_TargetAxisX = axisX;
            m_AxisXInvalidated = true;
            m_TargetAxisZ = axisZ;
            m_AxisZInvalidated = true;

            var moving = axisX != 0 || axisZ != 0;
            if (moving != m_LastMovingState)
            {
                m_LastMovingState = moving;
                if (moving)
                {
                    Animator.SetTrigger(m_StartMoveHash);
                    Animator.ResetTrigger(m_StopMoveHash);
                }
                else
                {
                    Animator.SetTrigger(m_StopMoveHash);
                    Animator.ResetTrigger(m_StartMoveHash);
                }
            }
        } 
    }

    /// <summary>
    /// Crouching is read as the Standing bool being false, which SetStandState and Reset write.
    /// </summary>
    public bool IsCrouch()
    {
        var res = !Animator.GetBool(m_StandingHash);
       
        return res;
    }

    public bool IsAiming()
    {
        return Animator.GetBool(m_AimingHash);
    }

    public int GetCoverType()
    {
        return Animator.GetInteger(m_CoverTypeHash);
    }

    public void SetStandState(bool value)
    {
        if (m_IsAnimatorExist)
        {
            Animator.SetBool(m_StandingHash, value);
        }
    }

    public void ToCover(CoverType coverType)
    {
        if (m_IsAnimatorExist)
        {
            // The cover enum is stored as its int value; ThrowGrenade writes -1 to the same
            // parameter.
            Animator.SetInteger(m_CoverTypeHash, (int) coverType);
        }
    }

    public void Fire()
    {
        if (m_IsAnimatorExist)
        {   
            Animator.SetTrigger(m_FireHash);
        }
    }

    public void Reloading()
    {
        // Characters other than the player also say the reload phrase, even when there is no
        // Animator.
        if (m_Host != CharacterManager.Player)
            m_Host.Say(Phrases.Reload);

        if (m_IsAnimatorExist)
            Animator.SetTrigger(m_ReloadingHash);
    }

    /// <summary>
    /// Aim and look-at solvers receive the same target point.
    /// </summary>
    public void SetLookAtPosition(Vector3 lookAtPosition)
    {
        if (m_IsAimIKExist)
        {
            AimIk.solver.IKPosition = lookAtPosition;
        }
        if (m_IsLookIKExist)
        {
            LookAtIk.solver.SetIKPosition(lookAtPosition);
        }
    }

    public Vector3 GetAimPosition()
    {
        return AimIk.solver.GetIKPosition();
    }

    /// <summary>
    /// Writes the weight directly; Update uses it for each eased step.
    /// </summary>
    private void AssignLookAtWeight(float weight)
    {
        if (m_IsAimIKExist)
        {
            AimIk.solver.IKPositionWeight = weight;
        }
        if (m_IsLookIKExist)
        {
            LookAtIk.solver.IKPositionWeight = weight;
        }
    }

    /// <summary>
    /// Records the target for Update to ease toward. Targets at or below 0.001 are applied at once,
    /// so turning aim off is immediate while turning it on eases in. The Aiming bool mirrors
    /// whether the target is above that threshold.
    /// </summary>
    public void SetLookAtWeight(float weight)
    {
        if (!m_IsAnimatorExist)
            return;

        m_TargetIKWeight = weight;

        if (m_TargetIKWeight <= 0.001f)
        {
            if (m_IsAimIKExist)
            {
                AimIk.solver.IKPositionWeight = weight;
            }
            if (m_IsLookIKExist)
            {
                LookAtIk.solver.IKPositionWeight = weight;
            }
        }

        Animator.SetBool(m_AimingHash, (m_TargetIKWeight > 0.001f));
    }

    /// <summary>
    /// With OnlyStand set and the character in left or right cover, looking to the camera waits
    /// until the look weight is above 0.999; in every other case it is allowed.
    /// </summary>
    public bool AllowLookToCam(bool OnlyStand)
    {
        var CoverT = (CoverType) Animator.GetInteger(m_CoverTypeHash);
        var CoverS = (CoverT == CoverType.CoverLeft || CoverT == CoverType.CoverRight);
        if (OnlyStand && CoverS)
            return GetLookAtWeight() > 0.999f;
        else
            return true;
    }

    /// <summary>
    /// Locks with no minimum time, so a later ReleaseIK unlocks at once unless an earlier LockIK
    /// set a later deadline.
    /// </summary>
    private void ClipChange()
    {
        LockIK(0);
    }

    /// <summary>
    /// Freezes the look-weight easing and cancels any deferred unlock. Math.Max keeps the latest
    /// deadline: LockIK(2) at t=10 followed by LockIK(0) at t=11 still holds until t=12.
    /// </summary>
    public void LockIK(float deadLockTime = 0.0f)
    {
        m_IKLocked = true;
        m_DeadUnlockIKReceived = false;

        m_DeadLockIKRelease = Math.Max(m_DeadLockIKRelease, Time.time + deadLockTime);
    }

    /// <summary>
    /// Before the deadline the release is only recorded, and Update unlocks once the deadline
    /// passes.
    /// </summary>
    public void ReleaseIK()
    {
        if (m_DeadLockIKRelease > Time.time)
        {
            m_DeadUnlockIKReceived = true;
            return;
        }

        m_IKLocked = false;
    }

    /// <summary>
    /// AimIK takes precedence when both solvers exist; the result is 0 when neither does.
    /// </summary>
    public float GetLookAtWeight()
    {
        if (m_IsAimIKExist)
        {
            return AimIk.solver.IKPositionWeight;
        }
        else if (m_IsLookIKExist)
        {
            return LookAtIk.solver.IKPositionWeight;
        }
        return 0.0f;
    }

    /// <summary>
    /// The look weight drops at once because 0 is under the threshold, and zero movement fires
    /// StopMove if the character was moving. Zero body-layer weights make IsLayerNeedLeftHandIK
    /// false, so left-hand IK fades out.
    /// </summary>
    public void Death()
    {
        SetLookAtWeight(0.0f);
        SetMoveDirection(0.0f, 0.0f);

        if (m_IsAnimatorExist)
        {
            Animator.SetLayerWeight(Parametrs.BodyAddLayer, 0.0f);
            Animator.SetLayerWeight(Parametrs.BodyOvrLayer, 0.0f);
            Animator.SetBool(m_DeathHash, true);
        }
    }

    /// <summary>
    /// Body layers return to full weight immediately, without a fade.
    /// </summary>
    public void Rise()
    {
        if (m_IsAnimatorExist)
        {
            Animator.SetLayerWeight(Parametrs.BodyAddLayer, 1.0f);
            Animator.SetLayerWeight(Parametrs.BodyOvrLayer, 1.0f);
            Animator.SetBool(m_DeathHash, false);
            Animator.SetTrigger(m_StopMoveHash);
        }
    }

    public void ThrowGrenade()
    {
        if (m_IsAnimatorExist)
        {
            // GetCoverType returns -1 from here until ToCover or Reset writes the parameter again.
            Animator.SetInteger(m_CoverTypeHash, -1);
            Animator.SetTrigger(m_ThrowHash);
        }
    }

    public void StopReloading()
    {
        if (m_IsAnimatorExist)
        {
            Animator.SetTrigger(m_StopReloadingHash);
        }
    }

    public void SwitchWeapon()
    {
        if (m_IsAnimatorExist)
        {
            Animator.SetTrigger(m_SwitchWeaponHash);
        }
    }

    /// <summary>
    /// Remaining seconds of the custom-layer clip, measured on the destination state during a
    /// transition. For example, a 2 s clip at normalized time 0.25 leaves 2 × 0.75 = 1.5 s.
    /// </summary>
    public float GetCustomActionLength()
    {
        AnimatorStateInfo clip;
        if (Animator.IsInTransition(Parametrs.CustomLayer))
        {
            clip = Animator.GetNextAnimatorStateInfo(Parametrs.CustomLayer);
        }
        else
        {
            clip = Animator.GetCurrentAnimatorStateInfo(Parametrs.CustomLayer);
        }
        return clip.length * (1 - clip.normalizedTime);
    }

    /// <summary>
    /// A non-null overrider replaces the controller; null restores the base controller if another
    /// one is active; null while already on the base does nothing. Parameter values and the playing
    /// states of the base and body-override layers are captured before the swap and reapplied after
    /// it, and Update(0) applies them at once.
    /// </summary>
    public void SetOverrider(AnimatorOverrideController overrider)
    {
        // UnityEngine.Object converts to true only for a live, non-null object.
        var needOverride = overrider || (Animator.runtimeAnimatorController != m_BaseAnimator);

        if (needOverride)
        {
            OverridePerfomed = true;

            var parametrs = new AnimationParamsHolder(Animator);
            var baseClip = Animator.GetCurrentAnimatorStateInfo(0);
            var overClip = Animator.GetCurrentAnimatorStateInfo(Parametrs.BodyOvrLayer);
            if (overrider)
            {
                Animator.runtimeAnimatorController = overrider;
            }
            else if (Animator.runtimeAnimatorController != m_BaseAnimator)
            {
                Animator.runtimeAnimatorController = m_BaseAnimator;
            }
            parametrs.Restore(Animator);
            Animator.Play(baseClip.fullPathHash, 0, baseClip.normalizedTime);
            // The override layer's normalized time is capped at 1, so 2.3 resumes at 1, while the
            // base layer keeps its raw value.
            Animator.Play(overClip.fullPathHash, Parametrs.BodyOvrLayer, overClip.normalizedTime > 1.0f ? 1.0f : overClip.normalizedTime);

            Animator.Update(0.0f);
        }
    }

    /// <summary>
    /// A null target turns left-hand IK off. A non-null target turns it on unless a custom clip is
    /// playing; in that case it stays off until Update sees the custom layer faded near zero.
    /// </summary>
    public void SetLeftHandIkTarget(Transform targetTransform)
    {
        m_TargetLeftHandTransform = targetTransform;
        m_IKLeftHandEnable = (m_TargetLeftHandTransform != null);

        if (m_IKLeftHandEnable)
        {
            if (IsCustomPlaying)
            {
                m_IKLeftDisabledByCustom = true;
                m_IKLeftHandEnable = false;
            }
        }
        else
        {
            m_IKLeftDisabledByCustom = false;
        }

        UpdateLeftHandLimb();
    }

    /// <summary>
    /// Fades the custom layer to 1 over 0.1 s, plays the traverse state from its start with root
    /// motion and turns physics off unless the traverse needs it. A play-and-hold traverse sets
    /// m_CustomLocked, so Update never ends it and only Reset releases it.
    /// </summary>
    public void PlayTraverseAnimation(TraverseAnimation anim)
    {
        if (anim == TraverseAnimation.None)
        {
            return;
        }

        if (m_IsAnimatorExist)
        {
            if (!anim.NeedPhysic())
            {
                m_Host.SetPhysic(false);
            }
            ChangeLayerWeight(Parametrs.CustomLayer, 1, 0.1f);
            Animator.Play(m_TraverseHashes[(int)anim], Parametrs.CustomLayer, 0.0f);
            // Evaluating at once makes state info and pose reflect the new state in this same
            // frame.
            Animator.Update(0.0f);
            Animator.applyRootMotion = true;
            IsCustomPlaying = true;
            m_CustomLocked = anim.PlayAndHold();
            m_IKLeftHandEnable = false;
            m_IKLeftDisabledByCustom = true;
        }
    }

    public int GetTraverseAnimationHash(TraverseAnimation anim)
    {
        // Indexed by the enum's int value; the table is null until an instance with an Animator
        // has initialized.
        return m_TraverseHashes[(int) anim];
    }

    public void PlayCustomAttack(int index)
    {
        // Index 0 to 4 selects SpecialAttack1 to SpecialAttack5 on the body-override layer; layer
        // weights and IK are left alone.
        Animator.Play(m_CustomAttackHashes[index], Parametrs.BodyOvrLayer, 0.0f);
    }

    public void PlayCustomAnimation(CustomAnimation anim)
    {
        if (anim == CustomAnimation.None)
        {
            return;
        }

        PlayCustomAnimation(m_CustomHashes[(int) anim], anim.NeedOverride(), anim.NeedPhysic());
        // Play-and-hold clips get IsCustomPlaying false here, so Update never ends them and the
        // custom layer keeps its weight.
        IsCustomPlaying = !anim.PlayAndHold();
    }

    public void PlayCustomAnimation(CustomIdleAnimation anim)
    {
        if (anim == CustomIdleAnimation.None)
        {
            return;
        }

        // Idle clips always take the custom-layer path with physics off, and IsCustomPlaying is
        // then cleared, so Update does not fade them out; left-hand IK stays off as
        // disabled-by-custom.
        PlayCustomAnimation(m_CustomIdleHashes[(int) anim], true, false);

        IsCustomPlaying = false;
    }

    /// <summary>
    /// With needOverride, the state goes on the custom layer at full weight with no fade time and
    /// root motion on, and left-hand IK is suspended; it crossfades over 0.1 s while
    /// TransportCaptured and otherwise jumps at once. Without needOverride, it is a plain 0.1 s
    /// crossfade by hash, and the custom layer and IK are left alone.
    /// </summary>
    public void PlayCustomAnimation(int hash, bool needOverride, bool needPhysic)
    {
        if (m_IsAnimatorExist)
        {
            if (needOverride)
            {
                if (!needPhysic)
                {
                    m_Host.SetPhysic(false);
                }
                ChangeLayerWeight(Parametrs.CustomLayer, 1, 0.0f);
                if (m_Host.TransportCaptured)
                {
                    Animator.CrossFade(hash, 0.1f, Parametrs.CustomLayer, 0.0f);
                }
                else
                {
                    Animator.Play(hash, Parametrs.CustomLayer);
                }
                Animator.applyRootMotion = true;
                IsCustomPlaying = true;
                m_IKLeftHandEnable = false;
                m_IKLeftDisabledByCustom = true;
            }
            else
            {
                Animator.CrossFade(hash, 0.1f);
            }

            Animator.Update(0.0f);
        }
    }

    /// <summary>
    /// If a fade for this layer exists, a target within 0.01 of it keeps that fade, and any other
    /// target restarts it from the current weight. Otherwise, a weight already within 0.01 of the
    /// target does nothing, a time under 0.0001 applies the target at once, and any longer time
    /// adds a fade. For example, a layer at 0.4 fading to 1 over 0.1 s starts from 0.4.
    /// </summary>
    private void ChangeLayerWeight(int layer, float to, float time)
    {
        float from = Animator.GetLayerWeight(layer);
        foreach (LayerWeightChangeParametrs changeParametrs in m_LayerWeightChangeParametrsList)
        {
            if (changeParametrs.Layer == layer)
            {
                if (EqualUtils.FloatEquals.isZero(changeParametrs.To - to, 0.01f))
                {
                    return;
                }
                changeParametrs.StartTime = Time.time;
                changeParametrs.EndTime = Time.time + time;
                changeParametrs.From = from;
                changeParametrs.To = to;
                return;
            }
        }
        if (EqualUtils.FloatEquals.isZero(from - to, 0.01f))
        {
            return;
        }

        if (time < 0.0001f) // 100 microseconds
        {
            Animator.SetLayerWeight(layer, to);
        }
        else
        {
            m_LayerWeightChangeParametrsList.Add(new LayerWeightChangeParametrs
            {
                Layer = layer,
                From = from,
                To = to,
                StartTime = Time.time,
                EndTime = Time.time + time
            });
        }
    }

    /// <summary>
    /// The array is sized by the largest enum value plus one so values index it directly; values
    /// missing from the enum leave zero entries.
    /// </summary>
    private void FillTraverseHashes()
    {
        var values = Enum.GetValues(typeof (TraverseAnimation));
        var maxValue = 0;
        for (var i = 0; i < values.Length; ++i)
        {
            if ((int) values.GetValue(i) > maxValue)
            {
                maxValue = (int) values.GetValue(i);
            }
        }
        m_TraverseHashes = new int[maxValue + 1];
        for (var i = 0; i < values.Length; ++i)
        {
            var val = (int) values.GetValue(i);
            m_TraverseHashes[val] = Animator.StringToHash(((TraverseAnimation) val).ToAnimationName());
        }
    }

    /// <summary>
    /// Same scheme as FillTraverseHashes, for CustomAnimation names.
    /// </summary>
    private void FillCustomHashes()
    {
        var values = Enum.GetValues(typeof (CustomAnimation));
        var maxValue = 0;
        for (var i = 0; i < values.Length; ++i)
        {
            if ((int) values.GetValue(i) > maxValue)
            {
                maxValue = (int) values.GetValue(i);
            }
        }
        m_CustomHashes = new int[maxValue + 1];
        for (var i = 0; i < values.Length; ++i)
        {
            var val = (int) values.GetValue(i);
            m_CustomHashes[val] = Animator.StringToHash(((CustomAnimation) val).ToAnimationName());
        }
    }

    /// <summary>
    /// Same scheme again, for CustomIdleAnimation names.
    /// </summary>
    private void FillCustomIdleHashes()
    {
        var values = Enum.GetValues(typeof (CustomIdleAnimation));
        var maxValue = 0;
        for (var i = 0; i < values.Length; ++i)
        {
            if ((int) values.GetValue(i) > maxValue)
            {
                maxValue = (int) values.GetValue(i);
            }
        }
        m_CustomIdleHashes = new int[maxValue + 1];
        for (var i = 0; i < values.Length; ++i)
        {
            var val = (int) values.GetValue(i);
            m_CustomIdleHashes[val] = Animator.StringToHash(((CustomIdleAnimation) val).ToAnimationName());
        }
    }

    private void FillCustomAttackHashes()
    {
        // Builds hashes for SpecialAttack1 through SpecialAttack5.
        var attackStr = "SpecialAttack";
        m_CustomAttackHashes = new int[5];
        for (int i = 0; i < m_CustomAttackHashes.Length; i++)
            m_CustomAttackHashes[i] = Animator.StringToHash(attackStr + (i + 1));
    }
}

/// <summary>
/// One linear fade; it is a class, so ChangeLayerWeight edits the listed entry in place from inside
/// its foreach.
/// </summary>
public class LayerWeightChangeParametrs
{
    public int Layer;
    public float From;
    public float To;
    public float StartTime;
    public float EndTime;
}

/// <summary>
/// Snapshot of an Animator's parameter values keyed by name hash, for writing back after a
/// controller swap.
/// </summary>
public class AnimationParamsHolder
{
    private class Param
    {
        public ParamVal Value;
        public AnimatorControllerParameterType Type;
        public int Hash;
    }

    /// <summary>
    /// The three fields overlap at offset 0, so each Param holds just the value matching its Type.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct ParamVal
    {
        [FieldOffset(0)]
        public bool Bool;
        [FieldOffset(0)]
        public int Int;
        [FieldOffset(0)]
        public float Float;
    }

    private bool m_Backuped = false;
    private Param[] m_Params;

    public AnimationParamsHolder(Animator animator)
    {
        Backup(animator);
    }

    /// <summary>
    /// Triggers are read with GetBool and stored like bools.
    /// </summary>
    public void Backup(Animator animator)
    {
        var parametrs = animator.parameters;
        m_Params = new Param[parametrs.Length];
        for (var i = 0; i < parametrs.Length; ++i)
        {
            var param = parametrs[i];

            m_Params[i] = new Param();
            m_Params[i].Type = param.type;
            m_Params[i].Hash = param.nameHash;

            switch (param.type)
            {
                case AnimatorControllerParameterType.Trigger:
                case AnimatorControllerParameterType.Bool:
                    m_Params[i].Value.Bool = animator.GetBool(param.nameHash);
                    break;
                case AnimatorControllerParameterType.Float:
                    m_Params[i].Value.Float = animator.GetFloat(param.nameHash);
                    break;
                case AnimatorControllerParameterType.Int:
                    m_Params[i].Value.Int = animator.GetInteger(param.nameHash);
                    break;
            }
        }
        m_Backuped = true;
    }

    /// <summary>
    /// Writes values back by hash, triggers through SetBool. It refuses with an error when nothing
    /// was backed up or when the parameter counts differ; only the count is compared, not the
    /// names.
    /// </summary>
    public void Restore(Animator animator)
    {
        if (!m_Backuped)
        {
            Debug.LogError("AnimationParamsHolder->Restore: have no backup");
            return;
        }

        if (m_Params.Length != animator.parameterCount)
        {
            Debug.LogError("AnimationParamsHolder->Restore: invalid params count");
            return;
        }

        for (var i = 0; i < m_Params.Length; ++i)
        {
            var param = m_Params[i];
            switch (param.Type)
            {
                case AnimatorControllerParameterType.Trigger:
                case AnimatorControllerParameterType.Bool:
                    animator.SetBool(param.Hash, param.Value.Bool);
                    break;
                case AnimatorControllerParameterType.Float:
                    animator.SetFloat(param.Hash, param.Value.Float);
                    break;
                case AnimatorControllerParameterType.Int:
                    animator.SetInteger(param.Hash, param.Value.Int);
                    break;
            }
        }
    }
}
