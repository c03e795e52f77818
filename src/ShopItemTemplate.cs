/*
 * Shop template for one item type with a minimum level of 1 by default; it builds an
 * ArmorySlotItem.
 */
using System;

[Serializable]
public class ShopItemTemplate : ShopAbstractTemplate
{
    public ItemEnum ItemType;

    public int LevelRequired = 1;

    public override ArmorySlot ConstructArmorySlot(Armory armory)
    {
        return new ArmorySlotItem(this);
    }
}
