/*
 * Mercenary shop data, plus extensions that map a MercenaryType to its stats owner and its default
 * weapon type. ShopMercenaryTemplate holds display keys, prefabs, the default weapon, armor owner
 * and level requirement. It resolves its name through Translator and builds an
 * ArmorySlotMercenary.
 */
using System;
using Vexe.Runtime.Types;

public static class MercenaryTypeExtensions
{
    public static StatsOwnerType ConvertToStatsOwnerType(this MercenaryType mercType)
    {
        switch (mercType)
        {
            case MercenaryType.MT_SNIPER:
                return StatsOwnerType.MERC1;
            case MercenaryType.MT_ASSAULT:
                return StatsOwnerType.MERC2;
            case MercenaryType.MT_MACHINEGUN:
                return StatsOwnerType.MERC3;
        }

        // Any type without a case maps to UNKNOWN.
        return StatsOwnerType.UNKNOWN;
    }

    public static WeaponType ConvertToWeaponType(this MercenaryType mercType)
    {
        switch (mercType)
        {
            case MercenaryType.MT_SNIPER:
                return WeaponType.SNIPER_RIFLE;
            case MercenaryType.MT_ASSAULT:
                return WeaponType.SHOTGUN;
            case MercenaryType.MT_MACHINEGUN:
                return WeaponType.MACHINEGUN;
        }

        // Types without a case fall back to MACHINEGUN, the same result as MT_MACHINEGUN.
        return WeaponType.MACHINEGUN;
    }
}

[Serializable]
public class ShopMercenaryTemplate : ShopAbstractTemplate
{
    public string NameKey;

    /// <summary>
    /// Looked up through Translator on every read; nothing is cached.
    /// </summary>
    public string Name { get { return Translator.Get(NameKey); } }

    public WeaponInfoContainer DefaultWeapon;

    public UnityEngine.GameObject Prefab;

    public UnityEngine.GameObject TownPrefab;

    public MercenaryType MercenaryType;

    public string MercenaryAvatarSpriteName;

    public string BiographyTextKey;

    public StatsOwnerType ArmorOwnerType;

    public int LevelRequired = 1;

    public override ArmorySlot ConstructArmorySlot(Armory armory)
    {
        return new ArmorySlotMercenary(this);
    }
}
