/*
 * Shop template granting Count units of a currency (diamonds by default), with a name key and a
 * sprite; it builds an ArmorySlotCurrency.
 */
using System;

[Serializable]
public class ShopCurrencyTemplate : ShopAbstractTemplate
{
    public string NameKey;
    public ArmoryPriceType Currency = ArmoryPriceType.DIAMONDS;

    public int Count;

    public string SpriteName;

    public override ArmorySlot ConstructArmorySlot(Armory armory)
    {
        return new ArmorySlotCurrency(this);
    }
}
