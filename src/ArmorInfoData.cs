/*
 * Loads every ArmorInfoContainer asset under Resources/"Armors/" once, at construction, and
 * returns that same array on each request.
 */
using UnityEngine;

public class ArmorInfoData
{
    public static string ArmorsPath = "Armors/";
    ArmorInfoContainer[] _armorInfoContainers;

    public ArmorInfoData()
    {
        _armorInfoContainers = Resources.LoadAll<ArmorInfoContainer>(ArmorsPath);
    }

    public ArmorInfoContainer[] GetArmorInfoContainers()
    {
        return _armorInfoContainers;
    }
}
