/*
 * Mounted weapon with its own health that the player can take over. AssumeManualControl attaches
 * the player, redirects the player's incoming damage to this system's CurrentHp, and hooks
 * CameraUpdate. CameraUpdate raycasts from the camera to compute look angles, and FixedUpdate
 * turns the joints toward those angles. ReleaseManualControl restores the camera, its rotation
 * bounds and the player's HUD values. Death starts a 0.6 s phase in which FixedUpdate tilts the X
 * joint, and releases control if the player is attached.
 */
using UnityEngine;

public class BaseWeaponSystem : MonoBehaviour
{
    public enum WeaponSystemType
    {
        None, 
        AntiAirGun
    }

    public int Hp;
    public int CurrentHp { get; protected set; }
    public AudioClip DeathSound;
    public bool IsHealthy
    {
        // Both getters read the host's characteristics once Host is set, and ReleaseManualControl
        // does not clear Host, so after a takeover this compares the player's health rather than
        // Hp.
        get { return GetCurrentHealth() == GetMaxHealth(); }
    }

    public Transform XJoint;
    public Transform YJoint;
    public float XRotationSpeed;
    public float YRotationSpeed;
    /// <summary>
    /// Set by CheckJointsLocalState when this joint is a direct child of the other joint; such a
    /// joint is rotated in local space.
    /// </summary>
    protected bool m_XJointIsLocal;
    protected bool m_YJointIsLocal;

    public float CameraFov = 0.8f;
    public Vector2 CameraMinBounds = new Vector2(-60, -20);
    public Vector2 CameraMaxBounds = new Vector2(60, 30);

    public Transform OperatorDock;
    public PlayerCover PlayerCoverAfterDeath;

    public BaseCharacterController Host { get; protected set; }

    public WeaponSystemType WeaponType;
    public WeaponController WeaponController;

    [HideInInspector]
    public WeaponHeatSystem WeaponHeatSystem;

    protected CameraController m_CamController;
    protected Vector3 m_LookAngles;
    protected Vector3 m_LookPoint;

    protected Vector2 m_CacheCameraMinBounds;
    protected Vector2 m_CacheCameraMaxBounds;
    protected float m_OldCamDist;

    protected Ray m_LastCameraRay;
    protected bool m_ManualControlled;

    /// <summary>
    /// One-shot timer over 0.6 s of scaled time; while it is active, FixedUpdate drives the death
    /// tilt instead of aiming.
    /// </summary>
    protected PhaseTimeController m_DeadController = new PhaseTimeController(PhaseControllerTimerMode.ScaledTime, PhaseControllerWorkMode.Once, 0.6f, true);

    public virtual void Start()
    {
        CurrentHp = Hp;
        // Until manual control, bullets hit the default layer and player hitboxes;
        // AssumeManualControl swaps this to the player's targets mask.
        WeaponController.BulletLayerMask = Layers.DefaultLayerMask | Layers.PlayerHitBoxLayerMask;
        WeaponController.ChangeWeaponStateAction = null;
        WeaponController.ReloadStartAction = null;
        WeaponController.SetAmmoAction = null;
        // Host may still be null here, since this class only assigns it in AssumeManualControl.
        WeaponController.Initialize(Host);
        
        WeaponHeatSystem = GetComponent<WeaponHeatSystem>();
        CheckJointsLocalState();
    }

    public virtual void AssumeManualControl(float FireFov = 0.8f)
    {
        // Hp of 0 means health is not tracked and the system can always be taken over; otherwise a
        // destroyed system refuses control.
        if (Hp != 0 && CurrentHp <= 0)
            return;

        var player = CharacterManager.Player;
        var camContr = player.CameraController;
        Host = player;

        player.AttachedWeaponSystem = this;

        camContr.DisableWalkShaker = true;

        WeaponController.SetRelationGroup(player.Relations.Group);
        WeaponController.CharacteristicsController = player.CharacteristicsController;
        WeaponController.BulletLayerMask = Layers.PlayerTargetsMask;
        // m_ManualControlled guards repeat calls, so the damage handler is subscribed once and the
        // original camera bounds are cached once.
        if (!m_ManualControlled)
            player.CharacteristicsController.OnPreReceiveDamage.Subscribe(AssumePlayerDamage);

        // The first takeover records the camera distance to restore on release; a repeat call
        // removes the old hook first so CameraUpdate is not subscribed twice.
        if (m_CamController == null)
        {
            m_OldCamDist = camContr.Distance;
        }
        else
        {
            m_CamController.OnCameraUpdate.Unsubscribe(CameraUpdate);
        }
        m_CamController = camContr;
        m_CamController.RootTransform = transform;
        m_CamController.OnCameraUpdate.Subscribe(GameEventFlag.Battle, CameraUpdate);
        

        if (OperatorDock != null)
        {
            // The dock's local z, negated, becomes camera distance (z = -3 gives 3). The remaining
            // x and y offset the pivot, and only the dock's world yaw is kept for rotation.
            Vector3 locPos = OperatorDock.localPosition;
            m_CamController.Distance = -locPos.z;
            locPos.z = 0;

            Vector3 locRot = OperatorDock.rotation.eulerAngles;
            locRot.x = locRot.z = 0;
            // 0.8 equals the default argument, so a call with the default uses the inspector's
            // CameraFov instead. With DefaultFov 60, FireFov 40 and multiplier 0.8, the fov
            // becomes 60 + (40 - 60) * 0.8 = 44.
            float fireFovMul = (FireFov == 0.8f)? CameraFov : FireFov;
            
            m_CamController.SetOffsetCameraPivot(locPos, locRot);
            m_CamController.SetNewFov(m_CamController.DefaultFov + (m_CamController.FireFov - m_CamController.DefaultFov) * fireFovMul, 0);
        }

        if (!m_ManualControlled)
        {
            m_CacheCameraMinBounds.x = CharacterManager.Player.CameraController.MinXRotation;
            m_CacheCameraMaxBounds.x = CharacterManager.Player.CameraController.MaxXRotation;
            m_CacheCameraMinBounds.y = CharacterManager.Player.CameraController.MinYRotation;
            m_CacheCameraMaxBounds.y = CharacterManager.Player.CameraController.MaxYRotation;
        }

        // The system's bounds are applied on every call; ReleaseManualControl restores the values
        // cached above.
        CharacterManager.Player.CameraController.MinXRotation = CameraMinBounds.x;
        CharacterManager.Player.CameraController.MaxXRotation = CameraMaxBounds.x;
        CharacterManager.Player.CameraController.MinYRotation = CameraMinBounds.y;
        CharacterManager.Player.CameraController.MaxYRotation = CameraMaxBounds.y;
        m_ManualControlled = true;

        GameEvents.WeaponSystemManualControl(this);
    }

    public virtual void ReleaseManualControl()
    {
        // Only a MainCharacterController host can be released; any other host leaves the camera
        // and bounds untouched.
        var player = Host as MainCharacterController;
        if (player == null) return;
        var cont = player.CharacteristicsController;

        Gui.GuiController.Instance.GetPanel<Gui.Panels.BattleActionPanel>().FireInput = false;

        player.AttachedWeaponSystem = null;

        player.CharacteristicsController.OnPreReceiveDamage.Unsubscribe(AssumePlayerDamage);
        // Puts the player's own health and armor back on the HUD, which showed this system's
        // values while attached.
        player.SetHealthAction(cont.CurrentHp, cont.GetMaxHp());
        player.SetArmorAction(cont.CurrentArmor, cont.GetMaxArmor());
        if (m_CamController != null)
        {
            m_CamController.OnCameraUpdate.Unsubscribe(CameraUpdate);
            m_CamController.DisableWalkShaker = false;
            m_CamController.Distance = m_OldCamDist;
            m_CamController.Unaim();
            m_CamController = null;
        }

        player.CameraController.MinXRotation = m_CacheCameraMinBounds.x;
        player.CameraController.MaxXRotation = m_CacheCameraMaxBounds.x;
        player.CameraController.MinYRotation = m_CacheCameraMinBounds.y;
        player.CameraController.MaxYRotation = m_CacheCameraMaxBounds.y;
        m_ManualControlled = false;

        GameEvents.WeaponSystemManualControl(null);
    }

    public virtual void AssumePlayerDamage(GameEvents.EventInfo e)
    {
	   	// While attached, a hit on the player is flagged to be ignored and is subtracted from
	   	// CurrentHp instead. For example, CurrentHp 100 and a 30-damage hit leave 70, shown as 70
	   	// of Hp.
	   	CharacterManager.Player.CharacteristicsController.IgnoreNextDamage = true;
        WeaponHitInfo lastHitInfo = CharacterManager.Player.CharacteristicsController.LastHitInfo;

        CurrentHp -= lastHitInfo.Damage;

        if (CurrentHp <= 0)
        {
            Death();
        }
        else
        {
            CharacterManager.Player.SetHealthAction(CurrentHp, Hp);
        }
    }

    public virtual void Death()
    {
        if (DeathSound != null)
        {
            AudioSource.PlayClipAtPoint(DeathSound, transform.position);
        }

        CurrentHp = 0;

        // Restarts the dead phase that FixedUpdate reads each step.
        m_DeadController.Reset();
        m_DeadController.Play();

        if (m_ManualControlled)
        {
            ReleaseManualControl();
            // Release runs first so the camera is restored, then the player moves to
            // PlayerCoverAfterDeath or stays in the current cover.
            CharacterManager.Player.SetNewCover((PlayerCoverAfterDeath != null) ? PlayerCoverAfterDeath : CharacterManager.Player.CurrentCover, false, ChangePlayerCoverInputSignal.Void);
        }
    }

    public virtual bool ManualFire()
    {
        // The base always reports a successful shot; subclasses override it to actually fire.
        return true;
    }

    public virtual void ManualReload()
    {
        // A reload request during a reload is ignored.
        if (WeaponController.WeaponState == WeaponStateEnum.RELOAD) return;
        WeaponController.Reload();
    }

    public virtual void Update()
    {
    }

    public virtual void FixedUpdate()
    {
        if (m_DeadController.IsActive)
        {
            // When one transform serves both axes, its current yaw is kept while pitch is set
            // directly from the dead controller's getSinValue(70).
            if (XJoint == YJoint)
            {
                RotateJoint(XJoint, m_DeadController.getSinValue(70), YJoint.rotation.eulerAngles.y, 0);
            }
            else
            {
                RotateJoint(XJoint, m_DeadController.getSinValue(70), 0, 0);
            }
        }
        else if (m_CamController != null)
        {
            // A shared joint turns toward both look angles in world space; separate joints each
            // take one axis, in local space if parented to the other.
            if (XJoint == YJoint)
            {
                RotateJoint(XJoint, false, m_LookAngles.x, m_LookAngles.y, 0, XRotationSpeed);
            }
            else
            {
                RotateJoint(XJoint, m_XJointIsLocal, m_LookAngles.x, 0, 0, XRotationSpeed);
                RotateJoint(YJoint, m_YJointIsLocal, 0, m_LookAngles.y, 0, YRotationSpeed);
            }
        }
	}

    public virtual int GetCurrentHealth()
    {
        // Once Host is set, health and armor come from the host's characteristics; without a host,
        // armor is 0 and health uses this system's values.
        return Host == null ? CurrentHp : Host.CharacteristicsController.CurrentHp;
    }

    public virtual int GetMaxHealth()
    {
        return Host == null ? Hp : Host.CharacteristicsController.GetMaxHp();
    }

    public virtual int GetCurrentArmor()
    {
        return Host == null ? 0 : Host.CharacteristicsController.CurrentArmor;
    }

    public virtual int GetMaxArmor()
    {
        return Host == null ? 0 : Host.CharacteristicsController.GetMaxArmor();
    }

    public virtual void GetHeal(int heal)
    {
        var Player = CharacterManager.Player;

        // Clamps healing to the range 0..Hp. The HUD is refreshed only when the player is attached
        // to this system, and then through the host-aware getters.
        CurrentHp = Mathf.Clamp(CurrentHp + heal, 0, Hp);
        if (Player && Player.AttachedWeaponSystem == this)
        {
            Player.SetHealthAction(GetCurrentHealth(), GetMaxHealth());
            Player.SetArmorAction(GetCurrentArmor(), GetMaxArmor());
        }
    }

    /// <summary>
    /// Returns 1 at the minimum bound and 0 at the maximum. Pitch uses the y bounds and yaw uses
    /// the x bounds. With y bounds -20..30 and pitch 10: shift is -20, (10 + 20) / (30 + 20) = 0.6,
    /// so the factor is 0.4. Angles above 180 wrap first, so 350 becomes -10. An unset joint gives
    /// 0.
    /// </summary>
    public float GetJointAngleFactor(bool x = true)
    {
        var joint = x ? XJoint : YJoint;
        float factor = 0;
        if (joint != null)
        {
            float angle, maxAngle, minAngle;
            if (x)
            {
                angle = m_XJointIsLocal ? joint.localEulerAngles.x : joint.eulerAngles.x;
                minAngle = CameraMinBounds.y;
                maxAngle = CameraMaxBounds.y;
            }
            else
            {
                angle = m_YJointIsLocal ? joint.localEulerAngles.y : joint.eulerAngles.y;
                minAngle = CameraMinBounds.x;
                maxAngle = CameraMaxBounds.x;
            }

            float shift = Mathf.Min(minAngle, maxAngle);
            if (angle > 180) angle -= 360;
            factor = 1 - (Mathf.Clamp(angle, minAngle, maxAngle) - shift) / (Mathf.Max(minAngle, maxAngle) - shift);
        }
        return factor;
    }

    protected void CameraUpdate(GameEvents.EventInfo e)
    {
        // Runs on each camera update. A hit within 200 units against the bullet mask aims from
        // YJoint to that point; a miss aims along the camera ray and takes the look point from
        // GetAimingPoint, which is zero in this base class.
        m_LastCameraRay = m_CamController.GetCameraRay();
        RaycastHit hit;
        if (Physics.Raycast(m_LastCameraRay, out hit, 200, WeaponController.BulletLayerMask))
        {
            m_LookPoint = hit.point;
            m_LookAngles = Quaternion.LookRotation(hit.point - YJoint.position).eulerAngles;
        }
        else
        {
            m_LookPoint = GetAimingPoint();
            m_LookAngles = Quaternion.LookRotation(m_LastCameraRay.direction * 100).eulerAngles;
        }
    }

    protected virtual Vector3 GetAimingPoint()
    {
        return Vector3.zero;
    }

    protected void RotateJoint(Transform joint, bool local, float x, float y, float z, float speed)
    {
        if (local)
        {
            // Lerp moves deltaTime * speed of the way toward the target each step; Quaternion.Lerp
            // clamps that factor to 1, so very high speeds snap.
            joint.localRotation = Quaternion.Lerp(joint.localRotation, 
                Quaternion.Euler(x, y, z), Time.deltaTime * speed);
        }
        else
        {
            joint.rotation = Quaternion.Lerp(joint.rotation, 
                Quaternion.Euler(x, y, z), Time.deltaTime * speed);
        }
    }

    protected void RotateJoint(Transform joint, float x, float y, float z)
    {
        // Sets world rotation immediately, with no interpolation.
        joint.rotation = Quaternion.Euler(x, y, z);
    }

    protected void CheckJointsLocalState()
    {
        // Only direct children are checked. A shared joint, or two unrelated joints, leave both
        // flags false, so those joints rotate in world space.
        if (XJoint != YJoint)
        {
            foreach (Transform child in XJoint.transform)
            {
                if (child == YJoint)
                {
                    m_YJointIsLocal = true;
                    break;
                }
            }

            foreach (Transform child in YJoint.transform)
            {
                if (child == XJoint)
                {
                    m_XJointIsLocal = true;
                    break;
                }
            }
        }
    }
}
