/*
 * Represents a bundle slot that resolves its element slots through the armory at construction. Its
 * key is built from those element keys and its sell price. Buying the pack buys each element the
 * number of times the template specifies and then marks the pack bought. If another slot has been
 * bought, the sell price can be discounted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArmorySlotPack : ArmorySlot
{
    private ArmorySlot[] m_ArmorySlots;
    private PackStateInfo m_StateInfo;

    public ArmorySlotPack(ShopPackTemplate template, Armory armory)
    {
        var elements = new List<ArmorySlot>();
        // Element slots keep the template's order, and the key built from them depends on that
        // order.
        foreach (ShopPackTemplate.ShopPackElementTemplate tpl in template.SlotTemplates)
        {
            elements.Add(armory.GetSlotByShopTemplate(tpl.Element));
        }
        m_ArmorySlots = elements.ToArray();

        SlotType = ArmorySlotType.PACK;
        PackTemplate = template;
        MakeSlotKey();
        // Shop state is looked up by the key, so MakeSlotKey must run after m_ArmorySlots and
        // PackTemplate are set.
        m_StateInfo = MainController.GameStates.Shop.PackSlotInfo(SlotKey);
    }

    public ShopPackTemplate PackTemplate { get; private set; }

    private void MakeSlotKey()
    {
        SlotKey = string.Empty;
        foreach (var slot in m_ArmorySlots)
        {
            // For example, elements "A" and "B" sold for price type 1 at 50 give the key
            // "A.B.1x50".
            SlotKey += slot.SlotKey + ".";
        }
        SlotKey += Convert.ToString((int)PackTemplate.SellPriceType) + "x" + Convert.ToString(PackTemplate.SellPrice);
    }

    public override bool IsBuyed() { return m_StateInfo.Buyed; }

    public override bool IsUnlocked()
    {
        // Compares against the level stored in player funds, unlike other slots, which use the
        // character level.
        return PackTemplate.LevelRequired <= MainController.GameStates.Player.Funds.Level;
    }

    public override int GetLevelRequired() { return PackTemplate.LevelRequired; }

    public override ShopSlotPricePair[] GetSellPrices()
    {
        var prices = base.GetSellPrices();
        foreach (var price in prices)
        {
            // Each base price is scaled and rounded. For example, 200 with a 25% discount becomes
            // round(200 × 0.75) = 150.
            price.Price = Mathf.RoundToInt(price.Price * (1 - GetCurrentDiscount() / 100.0f));
        }
        return prices;
    }

    public override ShopAbstractTemplate GetShopTemplate() { return PackTemplate; }

    public override void Buy(BonusSource source)
    {
        base.Buy(source);

        foreach (var element in GetPackSlots())
        {
            var turnIn = element;
            // Find returns the first template entry for this element, so an element listed twice
            // buys with the first entry's count each time.
            var count = PackTemplate.SlotTemplates.Find(t => t.Element == turnIn.GetShopTemplate()).Count;
            for (int i = 0; i < count; i++)
            {
                element.Buy(source);
            }
        }
        
        // The pack is flagged bought only after all element purchases have run.
        m_StateInfo.Buyed = true;
    }

    public int GetCurrentDiscount()
    {
        // The discount applies only when the template names a slot to buy and that slot reports
        // bought; otherwise it is 0%.
        if(PackTemplate.DiscountInfo.SlotToBuy != null && Armory.Instance.GetSlotByShopTemplate(PackTemplate.DiscountInfo.SlotToBuy).IsBuyed())
        {
            return PackTemplate.DiscountInfo.DiscountInPercent;
        }
        return 0;
    }

    public ArmorySlot[] GetPackSlots()
    {
        return m_ArmorySlots;
    }
}
