using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The third-person battle camera. It orbits a pivot set at an offset from RootTransform (the
/// player, a manned turret or the safe root), looks along a base rotation (the cover's) turned by
/// the drag angles within their limits (X is yaw, Y is pitch up), and stays Distance behind the
/// pivot. Aiming zooms in through the FOV and AimZoomFactor. LookTo and MoveTo take the camera
/// over for scripted shots until ReturnToPlayer blends it back. Blends run on unscaled time, so
/// they go on during a pause.
/// </summary>
public class CameraController
{
    private const float EXPLOSION_SHAKE_TIME = 0.8f;
    private const float HUGE_SHAKE_ANGLE = 3f;
    private const float SHAKE_ANGLE = 1f;
    // The walk shaker bobs the camera while the root moves faster than this, in units per second.
    private const float WALK_SHAKE_MIN_SPEED = 0.5f;
    private const float WALK_SHAKE_HEIGHT = 0.03f;
    private const float WALK_SHAKE_FREQUENCY = 10f;
    // Degrees per second the aim magnet turns the view towards its target.
    private const float MAGNET_SPEED = 20f;

    public float Distance;
    public float MinXRotation;
    public float MaxXRotation;
    public float MinYRotation;
    public float MaxYRotation;
    public float CamOffsetSpeed;
    public float DefaultFov;
    public float FireFov;
    public float SniperFov;
    public float FovTime;
    public float AimZoomFactor;
    public Vector3 StandartCameraOffset;
    public Transform RootTransform;
    public bool DisableWalkShaker;
    /// <summary>
    /// While set, SetNewFov does nothing, so a scripted FOV holds until Reset or ReturnToPlayer.
    /// </summary>
    public bool IgnoreFovSetInvoke;
    public Quaternion RecoilOffset = Quaternion.identity;

    /// <summary>
    /// Raised after every camera update.
    /// </summary>
    public GameEvent<GameEvents.EventInfo> OnCameraUpdate = new GameEvent<GameEvents.EventInfo>(false);
    public GameEvent<GameEvents.CameraOverrideEventInfo> OnCameraOverride = new GameEvent<GameEvents.CameraOverrideEventInfo>(false);
    public Action<bool> SniperScopeAction;

    private Camera m_Camera;
    private Vector3 m_Position;
    private Quaternion m_Rotation = Quaternion.identity;

    private Vector3 m_Offset;
    private Vector3 m_TargetOffset;
    private Quaternion m_BaseRotation = Quaternion.identity;
    private Quaternion m_TargetBaseRotation = Quaternion.identity;
    private float m_CurrentDistance;
    private float m_LookX;
    private float m_LookY;

    private bool m_Aimed;
    private bool m_SniperScope;
    private BaseCharacterController m_MagnetTarget;

    private float m_Fov;
    private float m_FovFrom;
    private float m_FovStartTime;
    private float m_FovBlendTime;

    // A LookTo that leaves aim control turns the drag angles towards its target.
    private Transform m_AimTarget;
    private Vector3 m_AimOffset;
    private float m_AimFromX;
    private float m_AimFromY;
    private float m_AimStartTime;
    private float m_AimBlendTime;

    private Transform m_LookTarget;
    private Vector3 m_LookOffset;
    private Transform m_MoveTarget;
    private bool m_Returning;
    private Vector3 m_BlendFromPosition;
    private Quaternion m_BlendFromRotation;
    private float m_BlendStartTime;
    private float m_BlendTime;

    private float m_ShakeAngle;
    private float m_ShakeTime;
    private float m_ShakeEndTime;

    private Vector3 m_LastRootPosition;
    private float m_RootSpeed;

    public bool IsOverrided { get; private set; }

    public float TargetFov { get; private set; }

    public Transform transform
    {
        get { return m_Camera != null ? m_Camera.transform : null; }
    }

    public void Initialize()
    {
        GameEvents.OnExplosion.Subscribe(GameEventFlag.Global, e => CameraShake(e.HugeExplo, EXPLOSION_SHAKE_TIME));
        Reset();
    }

    /// <summary>
    /// Ends every override, aim, shake and held FOV, and puts the view straight along the base
    /// rotation at the standard offset.
    /// </summary>
    public void Reset()
    {
        m_LookTarget = null;
        m_MoveTarget = null;
        m_AimTarget = null;
        m_Returning = false;
        SetOverride(false);

        m_MagnetTarget = null;
        m_ShakeEndTime = 0f;
        RecoilOffset = Quaternion.identity;
        IgnoreFovSetInvoke = false;
        m_Aimed = false;
        SetSniperScope(false);

        m_Offset = m_TargetOffset = StandartCameraOffset;
        m_CurrentDistance = Distance;
        m_LookX = m_LookY = 0f;
        TargetFov = m_Fov = m_FovFrom = DefaultFov;
        m_FovBlendTime = 0f;
    }

    public void Attach(Camera camera)
    {
        m_Camera = camera;
        m_Position = camera.transform.position;
        m_Rotation = camera.transform.rotation;
        camera.fieldOfView = m_Fov;
    }

    /// <summary>
    /// Sets the base rotation at once to the yaw of the given angles and centres the view.
    /// </summary>
    public void SetupInitialRotation(Vector3 eulerAngles)
    {
        m_BaseRotation = m_TargetBaseRotation = Quaternion.Euler(0f, eulerAngles.y, 0f);
        m_LookX = m_LookY = 0f;
    }

    /// <summary>
    /// The ray through the centre of the view.
    /// </summary>
    public Ray GetCameraRay()
    {
        return new Ray(m_Position, m_Rotation * Vector3.forward);
    }

    public void Aim(WeaponInfoContainer weaponInfo)
    {
        m_Aimed = true;
        bool sniper = weaponInfo != null && weaponInfo.WeaponType == WeaponType.SNIPER_RIFLE;
        SetNewFov(sniper ? SniperFov : FireFov, FovTime);
        SetSniperScope(sniper);
    }

    public void Unaim()
    {
        m_Aimed = false;
        SetNewFov(DefaultFov, FovTime);
        SetSniperScope(false);
    }

    public void SetNewFov(float fov, float blend)
    {
        if (IgnoreFovSetInvoke || fov == TargetFov)
        {
            return;
        }
        m_FovFrom = m_Fov;
        TargetFov = fov;
        m_FovStartTime = Time.unscaledTime;
        m_FovBlendTime = blend;
    }

    /// <summary>
    /// With overrideCamera the camera is taken over and turns to the target; otherwise the player
    /// keeps control and only the view is turned to the target over the blend.
    /// </summary>
    public void LookTo(Transform target, Vector3 offset, float blend, bool overrideCamera = true)
    {
        if (target == null)
        {
            return;
        }

        if (overrideCamera)
        {
            m_LookTarget = target;
            m_LookOffset = offset;
            BeginOverride(blend);
        }
        else
        {
            m_AimTarget = target;
            m_AimOffset = offset;
            m_AimFromX = m_LookX;
            m_AimFromY = m_LookY;
            m_AimStartTime = Time.unscaledTime;
            m_AimBlendTime = blend;
        }
    }

    /// <summary>
    /// Takes the camera over and flies it to the point, which it then follows.
    /// </summary>
    public void MoveTo(Transform point, float blend = 0f)
    {
        if (point == null)
        {
            return;
        }
        m_MoveTarget = point;
        BeginOverride(blend);
    }

    /// <summary>
    /// Drops a held FOV and the aim zoom, and blends a taken-over camera back to the player.
    /// </summary>
    public void ReturnToPlayer(float blend)
    {
        IgnoreFovSetInvoke = false;
        Unaim();
        if (!IsOverrided)
        {
            return;
        }
        m_LookTarget = null;
        m_MoveTarget = null;
        BeginOverride(blend);
        m_Returning = true;
    }

    public void SetLookVector(float x, float y)
    {
        m_LookX = Mathf.Clamp(x, MinXRotation, MaxXRotation);
        m_LookY = Mathf.Clamp(y, MinYRotation, MaxYRotation);
    }

    public void Drag(float deltaX, float deltaY)
    {
        if (IsOverrided)
        {
            return;
        }
        m_AimTarget = null;
        SetLookVector(m_LookX + deltaX, m_LookY + deltaY);
    }

    /// <summary>
    /// Moves the pivot to a new offset and base rotation, such as a cover's; the current view
    /// becomes the start of the blend and the view ends up straight along the new base.
    /// </summary>
    public void SetOffsetCameraPivot(Vector3 offset, Quaternion rotation)
    {
        m_BaseRotation = m_BaseRotation * Quaternion.Euler(-m_LookY, m_LookX, 0f);
        m_LookX = m_LookY = 0f;
        m_TargetOffset = offset;
        m_TargetBaseRotation = rotation;
    }

    public void SetOffsetCameraPivot(Vector3 offset, Vector3 eulerAngles)
    {
        SetOffsetCameraPivot(offset, Quaternion.Euler(eulerAngles));
    }

    public void SetCameraOffset(Vector3 offset)
    {
        m_TargetOffset = offset;
    }

    /// <summary>
    /// Turns the base rotation; the drag angles stay.
    /// </summary>
    public void SetCameraRotation(Quaternion rotation)
    {
        m_TargetBaseRotation = rotation;
    }

    public void SetCameraRotation(Vector3 eulerAngles)
    {
        SetCameraRotation(Quaternion.Euler(eulerAngles));
    }

    public void SetLookDefault(bool resetX, bool resetY)
    {
        if (resetX) m_LookX = 0f;
        if (resetY) m_LookY = 0f;
    }

    /// <summary>
    /// While aiming, the view is drawn towards the character until the magnet is removed.
    /// </summary>
    public void PlaceAimMagnet(BaseCharacterController target)
    {
        m_MagnetTarget = target;
    }

    public void RemoveAimMagnet()
    {
        m_MagnetTarget = null;
    }

    /// <summary>
    /// Shakes the view, fading over the given time; a later shake replaces it.
    /// </summary>
    public void CameraShake(bool huge, float time)
    {
        m_ShakeAngle = huge ? HUGE_SHAKE_ANGLE : SHAKE_ANGLE;
        m_ShakeTime = time;
        m_ShakeEndTime = Time.unscaledTime + time;
    }

    /// <summary>
    /// Samples the root's speed in step with the physics that moves it, for the walk shaker.
    /// </summary>
    public void FixedUpdate()
    {
        if (RootTransform == null || Time.fixedDeltaTime <= 0f)
        {
            return;
        }
        m_RootSpeed = (RootTransform.position - m_LastRootPosition).magnitude / Time.fixedDeltaTime;
        m_LastRootPosition = RootTransform.position;
    }

    public void LateUpdate()
    {
        if (RootTransform == null)
        {
            return;
        }

        float now = Time.unscaledTime;
        float follow = Mathf.Clamp01(CamOffsetSpeed * Time.unscaledDeltaTime);
        m_Offset = Vector3.Lerp(m_Offset, m_TargetOffset, follow);
        m_BaseRotation = Quaternion.Slerp(m_BaseRotation, m_TargetBaseRotation, follow);
        m_CurrentDistance = Mathf.Lerp(m_CurrentDistance, m_Aimed ? Distance * AimZoomFactor : Distance, follow);

        Vector3 pivot = RootTransform.position + m_BaseRotation * m_Offset;
        if (!IsOverrided)
        {
            UpdateLook(pivot);
        }

        Quaternion rotation = m_BaseRotation * Quaternion.Euler(-m_LookY, m_LookX, 0f) * RecoilOffset;
        Vector3 position = pivot - rotation * Vector3.forward * m_CurrentDistance;
        if (!DisableWalkShaker && m_RootSpeed > WALK_SHAKE_MIN_SPEED)
        {
            position += Vector3.up * Mathf.Sin(now * WALK_SHAKE_FREQUENCY) * WALK_SHAKE_HEIGHT;
        }

        if (IsOverrided)
        {
            Vector3 targetPosition = m_MoveTarget != null ? m_MoveTarget.position : position;
            Quaternion targetRotation = m_LookTarget != null
                ? Quaternion.LookRotation(m_LookTarget.position + m_LookOffset - targetPosition)
                : (m_MoveTarget != null ? m_MoveTarget.rotation : rotation);
            float blend = m_BlendTime > 0f ? Mathf.Clamp01((now - m_BlendStartTime) / m_BlendTime) : 1f;
            position = Vector3.Lerp(m_BlendFromPosition, targetPosition, blend);
            rotation = Quaternion.Slerp(m_BlendFromRotation, targetRotation, blend);
            if (m_Returning && blend >= 1f)
            {
                m_Returning = false;
                SetOverride(false);
            }
        }

        if (now < m_ShakeEndTime)
        {
            float angle = m_ShakeAngle * (m_ShakeEndTime - now) / m_ShakeTime;
            rotation *= Quaternion.Euler(Random.Range(-angle, angle), Random.Range(-angle, angle), 0f);
        }

        float fovBlend = m_FovBlendTime > 0f ? Mathf.Clamp01((now - m_FovStartTime) / m_FovBlendTime) : 1f;
        m_Fov = Mathf.Lerp(m_FovFrom, TargetFov, fovBlend);

        m_Position = position;
        m_Rotation = rotation;
        if (m_Camera != null)
        {
            m_Camera.transform.position = position;
            m_Camera.transform.rotation = rotation;
            m_Camera.fieldOfView = m_Fov;
        }

        OnCameraUpdate.Invoke(GameEvents.ZeroInfo);
    }

    /// <summary>
    /// Turns the drag angles towards a LookTo target that left aim control, or while aiming
    /// towards the aim magnet.
    /// </summary>
    private void UpdateLook(Vector3 pivot)
    {
        if (m_AimTarget != null)
        {
            float blend = m_AimBlendTime > 0f ? Mathf.Clamp01((Time.unscaledTime - m_AimStartTime) / m_AimBlendTime) : 1f;
            Vector2 angles = AnglesTo(pivot, m_AimTarget.position + m_AimOffset);
            SetLookVector(Mathf.LerpAngle(m_AimFromX, angles.x, blend), Mathf.LerpAngle(m_AimFromY, angles.y, blend));
            if (blend >= 1f)
            {
                m_AimTarget = null;
            }
        }
        else if (m_MagnetTarget != null && m_Aimed)
        {
            Transform bone = m_MagnetTarget.ChestBone != null ? m_MagnetTarget.ChestBone : m_MagnetTarget.transform;
            Vector2 angles = AnglesTo(pivot, bone.position);
            float step = MAGNET_SPEED * Time.unscaledDeltaTime;
            SetLookVector(Mathf.MoveTowardsAngle(m_LookX, angles.x, step), Mathf.MoveTowardsAngle(m_LookY, angles.y, step));
        }
    }

    /// <summary>
    /// The drag angles that point the view from the pivot at the point.
    /// </summary>
    private Vector2 AnglesTo(Vector3 pivot, Vector3 point)
    {
        Vector3 local = Quaternion.Inverse(m_BaseRotation) * (point - pivot);
        float yaw = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
        float pitch = Mathf.Atan2(local.y, new Vector2(local.x, local.z).magnitude) * Mathf.Rad2Deg;
        return new Vector2(yaw, pitch);
    }

    /// <summary>
    /// Every blend of a taken-over camera starts from the pose it shows now.
    /// </summary>
    private void BeginOverride(float blend)
    {
        m_Returning = false;
        m_BlendFromPosition = m_Position;
        m_BlendFromRotation = m_Rotation;
        m_BlendStartTime = Time.unscaledTime;
        m_BlendTime = blend;
        SetOverride(true);
    }

    private void SetOverride(bool isOverride)
    {
        if (IsOverrided == isOverride)
        {
            return;
        }
        IsOverrided = isOverride;
        OnCameraOverride.Invoke(new GameEvents.CameraOverrideEventInfo(isOverride));
        GameEvents.OnCameraOverride.Invoke(new GameEvents.CameraOverrideEventInfo(isOverride));
    }

    private void SetSniperScope(bool isActive)
    {
        if (m_SniperScope == isActive)
        {
            return;
        }
        m_SniperScope = isActive;
        if (SniperScopeAction != null)
        {
            SniperScopeAction(isActive);
        }
    }
}
