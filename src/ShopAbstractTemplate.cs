/*
 * Base for all shop slot templates: a price list, a visibility flag, a network slot id and a store
 * product name. Each subclass overrides ConstructArmorySlot to build its matching armory slot;
 * here it returns null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ShopSlotPricePair
{
    public ArmoryPriceType PriceType;
    public int Price;
}

public class ShopAbstractTemplate : Vexe.Runtime.Types.BaseScriptableObject
{
    public List<ShopSlotPricePair> PriceList ;

    public bool Visible = true;

    public byte NetSlotId;

    public string StoreProductName;
    
    /// <summary>
    /// Determines whether this instance is visible.
    /// </summary>
    public virtual bool IsVisible()
    {
        // Virtual, so a subclass can add conditions; here only the Visible flag counts.
        return this.Visible;
    }

    public virtual ArmorySlot ConstructArmorySlot(Armory armory)
    {
        return null;
    }
}
