/*
 * Loads all WeaponInfoContainer assets under WeaponsPath at construction. LoadUpgradeWeaponInfo
 * then hands out the general upgrade infos in turn to the containers that do not override them.
 */
using UnityEngine;

public class WeaponInfoData
{
    public static string WeaponsPath = "Weapons/";
    private readonly WeaponInfoContainer[] _weaponInfoContainers;
    public WeaponInfoData()
    {
        _weaponInfoContainers = Resources.LoadAll<WeaponInfoContainer>(WeaponsPath);
    }

    public WeaponInfoContainer[] GetWeaponInfoContainers()
    {
        return _weaponInfoContainers;
    }

    public void LoadUpgradeWeaponInfo()
    {
        UpgradeWeaponInfo[] upgradeWeaponInfos = StaticData.Instance.UpgradeWeaponInfoData.GetUpgradeWeaponInfos();

        int i = 0;

        foreach (WeaponInfoContainer weaponInfoContainer in _weaponInfoContainers)
        {
            if(weaponInfoContainer.OvverideUpgradeInfo) continue;

            // The counter advances only for assigned containers. With 3 infos and 5 such
            // containers, they get indices 0, 1, 2, 0, 1; with no infos, each gets null.
            weaponInfoContainer.UpgradeWeaponInfo = upgradeWeaponInfos.Length == 0 ? null : upgradeWeaponInfos[i%upgradeWeaponInfos.Length];
            i++;
        }
    }
}
