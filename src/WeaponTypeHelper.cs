/*
 * Extension that turns a WeaponType into translated text by building a key from the weapon_type\
 * prefix and passing it to Translator.Get.
 */
using UnityEngine;

public static class WeaponTypeHelper
{
    public static string GetWeaponName(this WeaponType weaponType)
    {
        // Types with no case leave typeName empty, so only the prefix reaches Translator.Get.
        string typeName = string.Empty;
        switch (weaponType)
        {
            case WeaponType.GRENADE:
                typeName = "grenade";
                break;
            case WeaponType.MACHINEGUN:
                typeName = "machine_gun";
                break;
            case WeaponType.NATURAL_POWER:
                typeName = "natural_power";
                break;
            case WeaponType.ROCKET_LAUNCHER:
                typeName = "rocket_launcher";
                break;
            case WeaponType.SHOTGUN:
                typeName = "shotgun";
                break;
            case WeaponType.SNIPER_RIFLE:
                typeName = "sniper_rifle";
                break;
            case WeaponType.ASSAULT:
                typeName = "assault";
                break;
        }
        // For example, MACHINEGUN yields the key weapon_type\machine_gun.
        return Translator.Get("weapon_type\\" + typeName);
    }
}
