using System;

/// <summary>
/// Animator parameter names and layer indices that AnimationController drives.
/// </summary>
[Serializable]
public class AnimationControllerParametrs
{
    public string AxisXParametrName;
    public string AxisZParametrName;
    public string FireParametrName;
    public string ReloadingParametrName;
    public string DeathParametrName;
    public string ThrowParametrName;
    public string StopReloadingName;
    public string SwitchWeaponParametrName;
    public string CoverTypeParametrName;
    public string StartMoveParametrName;
    public string StopMoveParametrName;
    public string AimingParametrName;
    public string StandingParametrName;
    public string BaseSpeedParametrName;

    public int BodyAddLayer;
    public int BodyOvrLayer;
    public int CustomLayer;

    /// <summary>
    /// Seconds the change from cover to aim takes; the first shot waits for it.
    /// </summary>
    public float CrouchTime;
}
