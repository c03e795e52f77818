/*
 * Turns armory operation results into player feedback and error text. IsError classifies a result
 * by its position in the enum. Feedback uses that test to choose between a success sound and an
 * error path that shows a message and plays an error sound. ToMessageString maps each result to a
 * translated message. Feedback returns the result it was given, so a call can wrap an armory
 * operation and still pass its result on.
 */
using System;
using UnityEngine;
using System.Linq;
using ArrayExtension;

public static class ArmoryOpResultExtensio
{
    /// <summary>
    /// Results listed here still play the error sound in Feedback but show no message text. The
    /// array starts empty, so by default every error shows its text.
    /// </summary>
    private static ArmoryOpResult[] m_dontShowMes = new ArmoryOpResult[0];
    /// <summary>
    /// Errors are the contiguous enum range from ERR_NOT_ENOUGH_CURRENCY up to, but not including,
    /// ERROR_SECTION_END, plus ERR_UNKNOWN. Reordering the enum changes which results count as
    /// errors.
    /// </summary>
    public static bool IsError(this ArmoryOpResult res) { return (res >= ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY && res < ArmoryOpResult.ERROR_SECTION_END) || res == ArmoryOpResult.ERR_UNKNOWN; }

    /// <summary>
    /// The error sound defaults to SoundSample.DefaultError. priceType only matters for
    /// ERR_NOT_ENOUGH_CURRENCY, where it names the missing currency; it defaults to FREE.
    /// </summary>
    public static ArmoryOpResult Feedback(this ArmoryOpResult res, SoundSample goodSound, SoundSample badSound = SoundSample.DefaultError, ArmoryPriceType priceType = ArmoryPriceType.FREE)
    {
        if (res.IsError())
        {
            if (!m_dontShowMes.Contains(res))
            {
                string resText = "";
                if (res == ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY)
                {
                    var priceTypeText = "";
                    // A gear price type is named after the armor bought with it, not after a
                    // generic currency label.
                    if (Armory.Instance.IsGear(priceType))
                    {
                        // Finds the first armor slot whose first price uses this price type. LINQ
                        // First throws InvalidOperationException if no armor slot matches.
                        var slot = Armory.Instance.GetArmorSlots().First((ArmorySlotArmor slotArmor) => slotArmor.ArmorTemplate.PriceList[0].PriceType == priceType);
                        priceTypeText = Translator.Get(slot.ArmorTemplate.Armor.ArmorNameKey);
                    }
                    else
                    {
                        priceTypeText = Gui.BaseGuiController.GetPriceTypeText(priceType);
                    }
                    // The translated "not enough" template is formatted with the currency or armor
                    // name as its argument, so this message is built here and not taken from
                    // ToMessageString.
                    resText = string.Format(Translator.Get("menu\\not_enough"), priceTypeText);
                }
                else
                {
                    resText = res.ToMessageString();
                }
                GUICommonGodVoice.ShowText(resText);
            }
            // Plays whether or not the text was suppressed, so results in m_dontShowMes still make
            // a sound.
            SoundController.Play2DSound(badSound);
        }
        else
        {
            SoundController.Play2DSound(goodSound);
        }

        return res;
    }

    public static string ToMessageString(this ArmoryOpResult res)
    {
        switch (res)
        {
            // This is the only case that returns a literal instead of a translation key.
            case ArmoryOpResult.OK_SUCCESS: return "Everything is OK";
            case ArmoryOpResult.ERR_NOT_ENOUGH_CURRENCY: return Translator.Get("menu\\not_enough_currency");
            case ArmoryOpResult.ERR_PURCHASE_CANCELED: return Translator.Get("menu\\purchase_canceled");
            case ArmoryOpResult.ERR_NOT_BUYED: return Translator.Get("menu\\need_to_buy");
            case ArmoryOpResult.ERR_INVENTORY_OVERLOADED: return Translator.Get("menu\\inventory_overloaded");
            case ArmoryOpResult.ERR_ALREADY_EQUIPPED: return Translator.Get("menu\\already_equipped");
            case ArmoryOpResult.ERR_ALREADY_BUYED: return Translator.Get("menu\\already_purchased");
            case ArmoryOpResult.ERR_HIGHER_LEVEL_REQUIRED: return Translator.Get("menu\\higher_level_required");
            case ArmoryOpResult.ERR_INVALID_CURRENCY: return Translator.Get("menu\\invalid_currency");
            case ArmoryOpResult.ERR_MAX_ENHANCE_LEVEL_REACHED: return Translator.Get("menu\\max_enhance");
            case ArmoryOpResult.ERR_WRONG_WEAPON_TYPE: return Translator.Get("menu\\wrong_weapon_type");
            case ArmoryOpResult.ERR_PROMO_ALREADY_USED: return Translator.Get("menu\\promo_already_used");
            case ArmoryOpResult.ERR_PROMO_INVALID: return Translator.Get("menu\\promo_invalid");
            case ArmoryOpResult.ERR_SLOT_LOCKED: return Translator.Get("menu\\slot_locked");
            case ArmoryOpResult.ERR_NOT_CONNECTED: return Translator.Get("menu\\not_connected");
            // Any result without its own case ends up here, including ERR_UNKNOWN.
            default: return Translator.Get("menu\\unknown_error");
        }
    }
}
