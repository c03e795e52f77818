/*
 * Models a shop pack that bundles several weapon slots, which are looked up from the armory when
 * the pack is built. The pack's key, availability and discounted sell prices all come from those
 * member slots and the pack template.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmorySlotWeaponPack : ArmorySlot
{
    private ArmorySlotWeapon[] m_ArmorySlots;

    public ShopWeaponPackTemplate PackTemplate { get; private set; }

    public ArmorySlotWeaponPack(ShopWeaponPackTemplate template, Armory armory)
    {
        List<ArmorySlotWeapon> tmp = new List<ArmorySlotWeapon>();

        foreach (ShopWeaponPackTemplate.ShopPackElementTemplate slot in template.SlotTemplates)
        {
            // The cast throws if the armory returns a slot of another kind for a pack element.
            tmp.Add((ArmorySlotWeapon)armory.GetSlotByShopTemplate(slot.Weapon));
        }

        m_ArmorySlots = tmp.ToArray();

        SlotType = ArmorySlotType.WEAPON_PACK;
        PackTemplate = template;
        // Must run after PackTemplate is set, because the key reads the template's first price
        // entry.
        MakeSlotKey();
    }

    private void MakeSlotKey()
    {
        // Joins the member keys with dots and appends the first price type as an integer, so keys
        // A and B with price type 2 give A.B.2.
        SlotKey = string.Empty;
        foreach (ArmorySlotWeapon slot in m_ArmorySlots)
        {
            SlotKey += slot.SlotKey + ".";
        }
            
        SlotKey += System.Convert.ToString((int)PackTemplate.PriceList[0].PriceType);
    }

    public override bool IsBuyed()
    {
        // The pack counts as bought whenever it is not unlocked, including when the player's level
        // is too low.
        return !IsUnlocked();
    }

    public override bool IsUnlocked()
    {
        // True when at least one member weapon is unbought or still enhanceable, and the player
        // meets the level requirement; an empty pack is never unlocked.
        bool weaponsBuyed = false;
        foreach (ArmorySlotWeapon slot in m_ArmorySlots)
        {
            if (slot.IsBuyed() && !slot.IsEnhanceable())
                continue;
            else
            {
                weaponsBuyed = true;
                break;
            }
        }
        return weaponsBuyed && (PackTemplate.LevelRequired <= MainController.GameStates.Player.Funds.Level);
    }

    public override int GetLevelRequired()
    {
        return PackTemplate.LevelRequired;
    }

    public override ShopSlotPricePair[] GetSellPrices()
    {
        var ret = base.GetSellPrices();
        foreach (var price in ret)
        {
            // A 20 percent discount turns a price of 1000 into 800.
            price.Price = Mathf.RoundToInt(price.Price * (1.0f - GetCurrentDiscount() / 100.0f));
        }
        return ret;
    }

    public override ShopAbstractTemplate GetShopTemplate()
    {
        return PackTemplate;
    }

    public override void Buy(BonusSource source)
    {
        base.Buy(source);
    }

    public ArmorySlotWeapon[] GetWeapons()
    {
        // Returns a copy, so callers cannot replace entries in the pack's own array; GetPackSlots
        // returns the array itself.
        return (ArmorySlotWeapon[])m_ArmorySlots.Clone();
    }

    public int GetCurrentDiscount()
    {
        // The discount applies only after the template's prerequisite slot has been bought;
        // otherwise it is zero.
        if (PackTemplate.DiscountInfo.SlotToBuy != null && Armory.Instance.GetSlotByShopTemplate(PackTemplate.DiscountInfo.SlotToBuy).IsBuyed())
            return PackTemplate.DiscountInfo.DiscountInPercent;
        return 0;
    }

    public ArmorySlot[] GetPackSlots()
    {
        return m_ArmorySlots;
    }
}
