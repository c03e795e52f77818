/*
 * Represents an armor shop slot whose stats and price grow geometrically with an enhance level
 * that is stored in shop state. Each Buy raises that level by one. The current level drives the
 * armor value, the health value and the required character level, and the next level sets the sell
 * price.
 */
using UnityEngine;
using System;

public class ArmorySlotArmor : ArmorySlot
{
    public ArmorySlotArmor(ShopArmorTemplate armor, bool isNetworkInstance = false)
    {
        SlotKey = armor.Armor.ArmorName;
        SlotType = ArmorySlotType.ARMOR;
        ArmorTemplate = armor;
        // A network instance gets fresh default state rather than the saved shop entry, so
        // enhancing it does not change the player's saved armor.
        m_StateInfo = isNetworkInstance ?  new ArmorStateInfo() : MainController.GameStates.Shop.ArmorSlotInfo(SlotKey);
    }

    public ShopArmorTemplate ArmorTemplate { get; private set; }

    private ArmorStateInfo m_StateInfo;

    public override bool IsBuyed() { return false; }

    public override bool IsUnlocked() { return true; }

    /// <summary>
    /// The requirement is always one above the enhance level. For example, enhance level 0 requires
    /// level 1 and enhance level 4 requires level 5.
    /// </summary>
    public override int GetLevelRequired() { return GetEnhanceLevel() + 1; }

    public override ShopAbstractTemplate GetShopTemplate() { return ArmorTemplate; }

    /// <summary>
    /// Buying is how armor is enhanced. IsEnhanceable always returns true, so every purchase adds
    /// one level with no upper bound.
    /// </summary>
    public override void Buy(BonusSource source)
    {
        base.Buy(source);
        EnhanceSingle();
    }

    public override ShopSlotPricePair[] GetSellPrices()
    {
        // Quotes the price of the next level, the one the next Buy would reach, not the current
        // one.
        return new ShopSlotPricePair[] { GetCurrentPricePair(GetEnhanceLevel() + 1) };
    }

    public bool IsEnhanceable() { return true; }

    public int GetEnhanceLevel() { return m_StateInfo.EnhanceLevel; }

    public int GetEnhanceLevelMax() { return -1; }

    public int GetArmor(int level)
    {
        // Compounds the base value per level and truncates toward zero. For example, a base of
        // 100, a coefficient of 0.1 and level 2 give 100 × 1.1² = 121.
        return (int)Math.Truncate((ArmorTemplate.EnhanceSettings.AbsoluteArmorValue * Mathf.Pow(1 + ArmorTemplate.EnhanceSettings.ArmorCoeffPerLevel, level)));
    }

    public int GetArmor()
    {
        return GetArmor(GetEnhanceLevel());
    }

    public int GetHealth(int level)
    {
        return (int)Math.Truncate((ArmorTemplate.EnhanceSettings.AbsoluteHealthValue * Mathf.Pow(1 + ArmorTemplate.EnhanceSettings.HealthCoeffPerLevel, level)));
    }
    public int GetHealth()
    {
        return GetHealth(GetEnhanceLevel());
    }

    public ShopSlotPricePair GetCurrentPricePair(int level)
    {
        var pricePair = ArmorTemplate.PriceList[0];
        // Only the first price entry is used. Its amount compounds the same way: a price of 50, a
        // coefficient of 0.2 and level 2 give truncate(50 × 1.44) = 72. The price type is kept
        // unchanged.
        return new ShopSlotPricePair() { Price = (int)Math.Truncate((pricePair.Price * Mathf.Pow(1 + ArmorTemplate.EnhanceSettings.PriceCoeffPerLevel, level))), PriceType = pricePair.PriceType };
    }

    private void EnhanceSingle()
    {
        if (IsEnhanceable()) { ++m_StateInfo.EnhanceLevel; }
    }
}
