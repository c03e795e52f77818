using System;

/// <summary>
/// A weapon built into a character's model (turret, boss cannon), aimed by its own target system
/// and fired through WeaponController.
/// </summary>
[Serializable]
public class SkinnedWeapon
{
    public WeaponInfoContainer WeaponInfo;
    public WeaponScript WeaponScript;
    public BaseWeaponTargetSystem TargetSystem;

    [NonSerialized]
    public float ManualLastFireTime;

    [NonSerialized]
    private BaseWeapon m_Weapon;

    public BaseWeapon Weapon
    {
        get
        {
            if (m_Weapon == null)
            {
                m_Weapon = new BaseWeapon { WeaponInfoContainer = WeaponInfo, WeaponScript = WeaponScript };
                m_Weapon.Initialize();
            }
            return m_Weapon;
        }
    }
}
