/*
 * Shop template for armor: which stats owner it belongs to, the armor data and the enhancement
 * settings. It builds an ArmorySlotArmor.
 */
using System;
using Vexe.Runtime.Types;

[Serializable]
public class ShopArmorTemplate : ShopAbstractTemplate
{
    public StatsOwnerType ArmorOwner;

    [Inline]
    public ArmorInfoContainer Armor;

    public ArmorEnhanceInfo EnhanceSettings;

    public override ArmorySlot ConstructArmorySlot(Armory armory)
    {
        return new ArmorySlotArmor(this);
    }
}
