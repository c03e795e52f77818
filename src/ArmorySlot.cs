using System.Linq;

/// <summary>
/// Base of every shop slot. A slot counts as true when it is there, so callers can test a slot
/// reference directly.
/// </summary>
public abstract class ArmorySlot
{
    public string SlotKey { get; protected set; }

    public ArmorySlotType SlotType { get; protected set; }

    public byte NetSlotId { get { return GetShopTemplate().NetSlotId; } }

    public abstract bool IsBuyed();

    public abstract bool IsUnlocked();

    public abstract int GetLevelRequired();

    public abstract ShopAbstractTemplate GetShopTemplate();

    public virtual void Buy(BonusSource source)
    {
    }

    /// <summary>
    /// Copies of the template's prices, so a caller may change them without touching the asset.
    /// </summary>
    public virtual ShopSlotPricePair[] GetSellPrices()
    {
        return GetShopTemplate().PriceList.Select(pair => new ShopSlotPricePair { PriceType = pair.PriceType, Price = pair.Price }).ToArray();
    }

    public static implicit operator bool(ArmorySlot slot)
    {
        return slot != null;
    }
}
