/*
 * Represents a shop slot that sells an amount of one currency for a price in another. Buy adds the
 * amount to the player's funds and reports the grant to NetStat. Energy is capped at 100.
 */
using System;
using UnityEngine;

public class ArmorySlotCurrency : ArmorySlot
{
    public ArmorySlotCurrency(ShopCurrencyTemplate _currency)
    {
        SlotType = ArmorySlotType.CURRENCY;
        CurrencyTemplate = _currency;
        MakeSlotKey();
    }

    public ShopCurrencyTemplate CurrencyTemplate { get; private set; }

    private void MakeSlotKey()
    {
        // The key joins the currency as an int, the count, the first price type as an int and the
        // price. For example, currency 1, count 500, price type 0 and price 10 give "1x500-0x10".
        // Two templates with the same four values get the same key.
        SlotKey = Convert.ToString((int)CurrencyTemplate.Currency) + "x" + Convert.ToString(CurrencyTemplate.Count) + "-" + Convert.ToString((int)CurrencyTemplate.PriceList[0].PriceType) + "x" + Convert.ToString(CurrencyTemplate.PriceList[0].Price);
    }

    public override bool IsBuyed() { return false; }

    public override bool IsUnlocked() { return true; }

    public override int GetLevelRequired() { return 0; }

    public override ShopAbstractTemplate GetShopTemplate() { return CurrencyTemplate; }

    public override void Buy(BonusSource source)
    {
        base.Buy(source);
        PlayerFund funds = MainController.GameStates.Player.Funds;
        string name = string.Empty;
        switch (CurrencyTemplate.Currency)
        {
            case ArmoryPriceType.DIAMONDS: {
                // Diamonds and gold are added with no cap.
                var fund = funds[ArmoryPriceType.DIAMONDS]; funds[ArmoryPriceType.DIAMONDS] = fund + CurrencyTemplate.Count; name = "Diamonds";
                break;
            }
            case ArmoryPriceType.GOLD: {
                var fund = funds[ArmoryPriceType.GOLD]; funds[ArmoryPriceType.GOLD] = fund + CurrencyTemplate.Count; name = "Gold";
                break;
            }
            // Energy is capped at 100. For example, 90 plus a pack of 20 stores 100, and the extra
            // 10 is lost.
            case ArmoryPriceType.ENERGY_PVE: funds[ArmoryPriceType.ENERGY_PVE] = Math.Min(100, funds[ArmoryPriceType.ENERGY_PVE] + CurrencyTemplate.Count); name = "Energy"; break;
            case ArmoryPriceType.ENERGY_PVP: funds[ArmoryPriceType.ENERGY_PVP] = Math.Min(100, funds[ArmoryPriceType.ENERGY_PVP] + CurrencyTemplate.Count); name = "Energy"; break;
        }
        // For a currency with no case above, funds are unchanged and the stat is still reported,
        // with an empty name.
        NetStat.Bonus(name, CurrencyTemplate.Count, 0, source);
    }
}
