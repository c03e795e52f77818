/*
 * Shop template for one weapon with a level requirement, blueprint and enhance level counts, a
 * base-to-max power range, a tier and a rarity. Rarity drives both the glow color and the
 * localized rarity label. ConstructArmorySlot builds an ArmorySlotWeapon.
 */
using System;
using Vexe.Runtime.Types;

/// <summary>
/// The underlying int values run from 0 to 3 in declaration order.
/// </summary>
public enum ShopWeaponRarityType : int
{
    COMMON,
    UNCOMMON,
    RARE,
    EPIC
}

[Serializable]
public class ShopWeaponTemplate : ShopAbstractTemplate
{
    [Inline]
    public WeaponInfoContainer Weapon;

    public int LevelRequired = 1;

    public int BlueprintLevelsCount;

    /// <summary>
    /// By default power ranges from 100 to 150.
    /// </summary>
    public int BasePower = 100;
    public int MaxPower = 150;
    /// <summary>
    /// Defaults to 5 enhance levels.
    /// </summary>
    public int EnhanceLevelsCount = 5;

    public int Tier;
    public ShopWeaponRarityType Rarity;
    public WeaponEnhanceInfo EnhanceSettings;

    public UnityEngine.Color GetGlowColor()
    {
        // White, green, magenta and yellow from common to epic; any value outside the enum also
        // gives white.
        switch (this.Rarity)
        {
            case ShopWeaponRarityType.COMMON:
                {
                    return UnityEngine.Color.white;
                }
            case ShopWeaponRarityType.UNCOMMON:
                {
                    return UnityEngine.Color.green;
                }
            case ShopWeaponRarityType.RARE:
                {
                    return UnityEngine.Color.magenta;
                }
            case ShopWeaponRarityType.EPIC:
                {
                    return UnityEngine.Color.yellow;
                }
        }
        return UnityEngine.Color.white;
    }

    public string GetRarityName()
    {
        // Stays empty when Rarity matches no case.
        string name = string.Empty;
        switch (this.Rarity)
        {
            case ShopWeaponRarityType.COMMON:
                {
                    name = "rarity\\common";
                    break;
                }
            case ShopWeaponRarityType.UNCOMMON:
                {
                    name = "rarity\\uncommon";
                    break;
                }
            case ShopWeaponRarityType.RARE:
                {
                    name = "rarity\\rare";
                    break;
                }
            case ShopWeaponRarityType.EPIC:
                {
                    name = "rarity\\epic";
                    break;
                }
        }
        // The keys follow the rarity folder, e.g. RARE looks up "rarity\rare".
        return Translator.Get(name);
    }

    public override ArmorySlot ConstructArmorySlot(Armory armory)
    {
        return new ArmorySlotWeapon(this);
    }
}
