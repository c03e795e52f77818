/*
 * Loads every UpgradeWeaponInfo asset under Path in Resources once, at construction, and returns
 * that same array on each call. Later changes to Path do not reload it.
 */
using UnityEngine;

public class UpgradeWeaponInfoData
{
    private readonly UpgradeWeaponInfo[] _upgradeWeaponInfos;

    public UpgradeWeaponInfoData()
    {
        _upgradeWeaponInfos = Resources.LoadAll<UpgradeWeaponInfo>(Path);
    }

    public static string Path = "Weapons/UpgradeInfo/General/";

    public UpgradeWeaponInfo[] GetUpgradeWeaponInfos()
    {
        return _upgradeWeaponInfos;
    }
}
